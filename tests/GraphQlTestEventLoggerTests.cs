/*
 * Runs GraphQlTestEventLogger through MessageProcessor against a local HttpListener that answers
 * one request per AnswerOnce call, with a chosen status and body. Each test starts AnswerOnce
 * before the call under test, so the listener is already waiting when the logger posts. It then
 * awaits AnswerOnce to get the path and body that arrived. The tests cover the mutation variables
 * sent for a CRC-failing frame, service errors turning into an exception, and the health check
 * probing /healthz.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using CsrListener;
using Trinity.TestingLogger;
using Xunit;

namespace Tests;

/// <summary>
/// GraphQlTestEventLogger against an HttpListener on 127.0.0.1 that stands where the Robot API
/// stands.
/// </summary>
public sealed class GraphQlTestEventLoggerTests : IDisposable
{
    readonly HttpListener _service = new();
    readonly string _root;

    public GraphQlTestEventLoggerTests()
    {
        // Binding a TcpListener to port 0 lets the OS choose a free port. Stopping it releases
        // that port so HttpListener can take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _root = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _service.Prefixes.Add(_root);
        _service.Start();
    }

    public void Dispose() => _service.Close();

    /// <summary>
    /// Waits up to 10 seconds for one request, reads its body before replying, answers with the
    /// given status and JSON, and returns the request path and body.
    /// </summary>
    async Task<(string Path, string Body)> AnswerOnce(HttpStatusCode status, string json)
    {
        var context = await _service.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
        var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
        context.Response.StatusCode = (int)status;
        await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(json));
        context.Response.Close();
        return (context.Request.Url!.AbsolutePath, body);
    }

    static MessageProcessor Processor(GraphQlTestEventLogger logger)
    {
        var crc = new SiaDc07CrcCalculator();
        return new MessageProcessor(new SiaMessageParser(crc, ListenerJobTests.Options()), new SiaReplyBuilder(crc), logger);
    }

    [Fact]
    public async Task EachEventIsSentAsTheMutationsVariables()
    {
        // The CRC field 0000 does not match the body, so the parser reports CrcError and the reply
        // is a Nak. The variables must carry both values.
        var frame = Encoding.ASCII.GetBytes("\n00001Ba00010102#1234|1131 01 015]\r");
        var answer = AnswerOnce(HttpStatusCode.OK, """{"data":{"insert_automationEvent_one":{"id":7}}}""");

        // AnswerOnce was started first, so the logger's POST made during Evaluate finds the
        // listener waiting.
        var reply = Processor(new GraphQlTestEventLogger(_root + "v1/graphql")).Evaluate(frame, "127.0.0.1");

        var (path, body) = await answer;
        Assert.Equal("/v1/graphql", path);
        using var request = JsonDocument.Parse(body);
        Assert.Contains("insert_automationEvent_one", request.RootElement.GetProperty("query").GetString());
        var variables = request.RootElement.GetProperty("variables");
        Assert.Equal("CrcError", variables.GetProperty("errorCode").GetString());
        Assert.Equal("Nak", variables.GetProperty("replyResult").GetString());
        Assert.Equal(Convert.ToBase64String(frame), variables.GetProperty("fullMessageBytesBase64").GetString());
        Assert.Equal(Convert.ToBase64String(reply), variables.GetProperty("replyBytesBase64").GetString());
        Assert.Equal("127.0.0.1", variables.GetProperty("receiverAddress").GetString());
    }

    [Fact]
    public async Task ServiceErrorsAbortTheReplyWithTheServicesMessages()
    {
        var answer = AnswerOnce(HttpStatusCode.OK,
            """{"errors":[{"message":"field 'payload' not found"},{"message":"bad value","extensions":{"code":"INVALID"}}]}""");

        var error = Assert.Throws<InvalidOperationException>(() =>
            Processor(new GraphQlTestEventLogger(_root + "v1/graphql")).Evaluate(Encoding.ASCII.GetBytes("\nEB071Ba00010102#1234|1131 01 015]\r"), "127.0.0.1"));

        // Awaiting answer confirms the request really reached the listener before the message is
        // checked.
        await answer;
        Assert.Contains("field 'payload' not found", error.Message);
        Assert.Contains("code:INVALID", error.Message);
    }

    [Fact]
    public async Task HealthCheckPassesOnTheHostsHealthzAndFailsWhereNothingListens()
    {
        var answer = AnswerOnce(HttpStatusCode.OK, "");

        // The health check is given the v1/graphql address but probes /healthz on the same host,
        // as the path assertion shows.
        var result = await new GraphQlTestEventLogger(_root + "v1/graphql").HealthCheck();

        Assert.Equal("/healthz", (await answer).Path);
        Assert.Equal(AutomationSim.Interfaces.HealthCheckResult.Pass, result);
        // Once the listener is stopped nothing answers on the port, so the same probe must return
        // Fail rather than throw.
        _service.Stop();
        Assert.Equal(AutomationSim.Interfaces.HealthCheckResult.Fail, await new GraphQlTestEventLogger(_root + "v1/graphql").HealthCheck());
    }
}
