// Stand-in for the Robot API, the GraphQL test-results service that GraphQlTestEventLogger
// records events in. It keeps rows in memory only.
//   dotnet run --project stubs/RobotApi -- http://127.0.0.1:8090/
// GET /healthz answers 200; POST /v1/graphql runs a request against the schema below and
// prints each stored row as one JSON line on stdout.
using System.Net;
using System.Text;
using GraphQL;
using GraphQL.Resolvers;
using GraphQL.SystemTextJson;
using GraphQL.Transport;
using GraphQL.Types;

const string Fields = """
      fullMessageBytesBase64: String!
      humanReadableMessage: String!
      receiverAddress: String!
      panelEventType: String!
      sequenceNumber: Int!
      receiverNumber: Int!
      lineNumber: Int!
      accountNumber: String
      payload: String
      errorCode: String!
      errorMessage: String
      replyBytesBase64: String!
      humanReadableReply: String!
      replyResult: String!
    """;

var rows = new List<Dictionary<string, object?>>();
var schema = Schema.For($$"""
    type Query { automationEvent: [automationEvent!]! }
    type Mutation { insert_automationEvent_one(object: automationEvent_insert_input!): automationEvent }
    input automationEvent_insert_input { {{Fields}} }
    type automationEvent { id: Int! {{Fields}} }
    """, builder =>
{
    // Rows are dictionaries, so each field of a row is read by its name.
    foreach (var field in Fields.Split('\n').Select(line => line.Split(':')[0].Trim()).Where(name => name.Length > 0).Append("id"))
        builder.Types.For("automationEvent").FieldFor(field).Resolver = new FuncFieldResolver<object?>(context => ((Dictionary<string, object?>)context.Source!).GetValueOrDefault(field));
    builder.Types.For("Query").FieldFor("automationEvent").Resolver = new FuncFieldResolver<object>(_ => rows);
    builder.Types.For("Mutation").FieldFor("insert_automationEvent_one").Resolver = new FuncFieldResolver<object>(context =>
    {
        var row = new Dictionary<string, object?>(context.GetArgument<Dictionary<string, object?>>("object"));
        lock (rows)
        {
            row["id"] = rows.Count + 1;
            rows.Add(row);
        }
        Console.WriteLine(System.Text.Json.JsonSerializer.Serialize(row));
        return row;
    });
});

var serializer = new GraphQLSerializer();
var executer = new DocumentExecuter();
var listener = new HttpListener();
listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8090/");
listener.Start();
Console.Error.WriteLine($"Robot API stand-in listening on {listener.Prefixes.First()}");

while (true)
{
    var context = await listener.GetContextAsync();
    var response = context.Response;
    var path = context.Request.Url!.AbsolutePath;
    if (context.Request.HttpMethod == "GET" && path == "/healthz")
    {
        response.StatusCode = 200;
    }
    else if (context.Request.HttpMethod == "POST" && path == "/v1/graphql")
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        var request = serializer.Deserialize<GraphQLRequest>(await reader.ReadToEndAsync());
        var result = await executer.ExecuteAsync(options =>
        {
            options.Schema = schema;
            options.Query = request?.Query;
            options.OperationName = request?.OperationName;
            options.Variables = request?.Variables;
        });
        response.ContentType = "application/json";
        await serializer.WriteAsync(response.OutputStream, result);
    }
    else
    {
        response.StatusCode = 404;
    }
    response.Close();
}
