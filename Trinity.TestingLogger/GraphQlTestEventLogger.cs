/*
 * Records each test event and its reply on a GraphQL server as one insert mutation, and checks the
 * health of the server's host. The constructor builds a single HTTP client from the endpoint, and
 * both HealthCheck and Log reuse it. Log base64-encodes the raw message bytes and the reply bytes,
 * sends the mutation, and turns any GraphQL errors in the response into an exception. Log writes
 * every failure to the log and rethrows it. HealthCheck catches its own failures and reports Fail.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using AutomationSim.Interfaces;
using GraphQL;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using NLog;

namespace Trinity.TestingLogger;

public class GraphQlTestEventLogger : ITestEventLogger
{
    private GraphQLHttpClient _client;
    private readonly string _graphQlEndpoint;

    private readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The endpoint must be an absolute URI, because new Uri throws on a relative or malformed
    /// string, so a bad endpoint fails here rather than on the first Log.
    /// </summary>
    public GraphQlTestEventLogger(string graphQlEndpoint)
    {
        _graphQlEndpoint = graphQlEndpoint;
        _client = CreateGraphQlClient(graphQlEndpoint);
    }

    private GraphQLHttpClient CreateGraphQlClient(string graphQlEndpoint)
    {
        var options = new GraphQLHttpClientOptions
        {
            EndPoint = new Uri(graphQlEndpoint),
        };
        Logger.Info("Starting GQLCLient. Endpoint = " + graphQlEndpoint);
        return new GraphQLHttpClient(options, new NewtonsoftJsonSerializer());
    }

    public async Task<HealthCheckResult> HealthCheck()
    {
        try
        {
            // The client has no base address, so /healthz is asked of the GraphQL endpoint's host.
            var health = await _client.HttpClient.GetAsync(new Uri(new Uri(_graphQlEndpoint), "/healthz"));
            // Only 200 passes; any other status, including another 2xx such as 204, counts as
            // Fail.
            return health.StatusCode != HttpStatusCode.OK ? HealthCheckResult.Fail : HealthCheckResult.Pass;
        }
        catch (Exception e)
        { 
            // Network errors and timeouts are logged at Info and not rethrown, so a caller gets
            // Fail instead of an exception.
            Logger.Info("Monitor health check error:  " + e.Message);
        }

        return HealthCheckResult.Fail;
    }

    public async Task Log(EventDto eventDto, EventReplyDto eventReplyDto)
    {
        Logger.Info($"Log to ROBOT API. {eventDto}");
        try
        {
            // Each property name in Variables must match a $-name in the mutation, and the ones
            // declared with ! must carry non-null values. Convert.ToBase64String throws on a null
            // byte array; the catch below logs that and rethrows it. For example, the bytes 1, 2,
            // 3 are sent as "AQID".
            var request = new GraphQLRequest
            {
                Query = @"
                    mutation AddAutomationEvent(
                      $fullMessageBytesBase64 : String!,
                      $humanReadableMessage : String!,
                      $receiverAddress : String!,
                      $panelEventType : String!,
                      $sequenceNumber : Int!,
                      $receiverNumber : Int!,
                      $lineNumber : Int!,
                      $accountNumber : String,
                      $payload : String
                      $errorCode : String!,
                      $errorMessage : String,
                      $replyBytesBase64 : String!,
                      $humanReadableReply : String!,
                      $replyResult : String!
                    )
                    {
                      insert_automationEvent_one (object: {
                        fullMessageBytesBase64: $fullMessageBytesBase64
                        humanReadableMessage: $humanReadableMessage
                        receiverAddress: $receiverAddress
                        panelEventType: $panelEventType
                        sequenceNumber: $sequenceNumber
                        receiverNumber: $receiverNumber
                        lineNumber: $lineNumber
                        accountNumber: $accountNumber
                        payload: $payload
                        errorCode: $errorCode,
                        errorMessage : $errorMessage,
                        replyBytesBase64: $replyBytesBase64
                        humanReadableReply: $humanReadableReply
                        replyResult: $replyResult
                      })
                      {
                          id
                      }
                    }",
                Variables = new
                {
                    fullMessageBytesBase64 = Convert.ToBase64String(eventDto.FullMessage),
                    humanReadableMessage = eventDto.HumanReadableMessage,
                    receiverAddress = eventDto.ReceiverAddress,
                    panelEventType = eventDto.PanelEventType,
                    sequenceNumber = eventDto.SequenceNumber,
                    receiverNumber = eventDto.ReceiverNumber,
                    lineNumber = eventDto.LineNumber,
                    accountNumber = eventDto.AccountNumber,
                    payload = eventDto.Payload,
                    errorCode = eventDto.ErrorCode,
                    errorMessage = eventDto.ErrorMessage,
                    replyBytesBase64 = Convert.ToBase64String(eventReplyDto.ReplyBytes),
                    humanReadableReply = eventReplyDto.HumanReadableReply,
                    replyResult = eventReplyDto.ReplyType,
                }
            };

            // The stopwatch wraps only the send, so the logged time leaves out building the
            // request and handling errors.
            var sw = new Stopwatch();
            sw.Start();
            Logger.Debug("Calling GraphQL API with " + request.Query);

            var response = await _client.SendQueryAsync<AddAutomationEventResponse>(request);

            sw.Stop();

            // Any non-null Errors array is treated as a failure, even an empty one, which throws
            // with only the header line.
            if (response.Errors != null)
            {
                var gqlErrors = response.Errors.FormatGqlErrors(
                    "CreateCsrMessageLog");
                Logger.Error("GraphQL query problem: {GqlErrors}", gqlErrors);
                // This is thrown inside the try, so the catch below logs it a second time before
                // rethrowing.
                throw new InvalidOperationException("GraphQL query problem: " + gqlErrors);
            }

            // Timing is logged only when the server reported no errors.
            Logger.Trace(
                "GraphQL {Operation} in {Method} took {Elapsed} ms",
                "CreateHistoryEvent", "CreateCsrMessageLog",
                sw.ElapsedMilliseconds);

            // The returned data, which is the id the mutation asks for, is logged as indented JSON
            // at Info level.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(
                response.Data, Newtonsoft.Json.Formatting.Indented );

            Logger.Info("json: " + json);
        }
        catch (Exception e)
        {
            // The bare throw keeps the original stack trace, so every failure, including the
            // GraphQL error above, reaches the caller.
            Logger.Error(e, $"Attempting to create automation event for {eventDto}");
            throw;
        }
    }
}
