// Stand-in for the GraphQL.Client packages (GraphQL.Client, its Newtonsoft serializer and the
// GraphQL request and response types), which no registry here serves. Only what
// GraphQlTestEventLogger and GraphQlExtensions call: a real HTTP POST of {query, variables} as
// JSON, read back as {data, errors}.
using System.Text;
using GraphQL.Client.Serializer.Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GraphQL
{
    public class GraphQLRequest
    {
        public string Query { get; set; }
        public object? Variables { get; set; }
    }

    public class GraphQLResponse<T>
    {
        public T Data { get; set; }
        public GraphQLError[]? Errors { get; set; }
    }

    public class GraphQLError
    {
        public string Message { get; set; }
        public Dictionary<string, object>? Extensions { get; set; }
    }
}

namespace GraphQL.Client.Serializer.Newtonsoft
{
    public class NewtonsoftJsonSerializer
    {
        // Enums go out as their names.
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };

        public string SerializeRequest(GraphQLRequest request) =>
            JsonConvert.SerializeObject(new { query = request.Query, variables = request.Variables }, _settings);

        public GraphQLResponse<T> DeserializeResponse<T>(string json) =>
            JsonConvert.DeserializeObject<GraphQLResponse<T>>(json, _settings);
    }
}

namespace GraphQL.Client.Http
{
    public class GraphQLHttpClientOptions
    {
        public Uri EndPoint { get; set; }
    }

    public class GraphQLHttpClient : IDisposable
    {
        private readonly NewtonsoftJsonSerializer _serializer;

        public GraphQLHttpClient(GraphQLHttpClientOptions options, NewtonsoftJsonSerializer serializer)
        {
            Options = options;
            _serializer = serializer;
        }

        public GraphQLHttpClientOptions Options { get; }

        /// <summary>A plain client, with no base address.</summary>
        public HttpClient HttpClient { get; } = new HttpClient();

        /// <summary>
        /// POSTs the request to Options.EndPoint. GraphQL errors come back in the response's
        /// Errors; an HTTP failure without a JSON body throws HttpRequestException.
        /// </summary>
        public async Task<GraphQLResponse<T>> SendQueryAsync<T>(GraphQLRequest request, CancellationToken cancellationToken = default)
        {
            using var content = new StringContent(_serializer.SerializeRequest(request), Encoding.UTF8, "application/json");
            using var response = await HttpClient.PostAsync(Options.EndPoint, content, cancellationToken);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode && !body.TrimStart().StartsWith("{"))
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase} from {Options.EndPoint}");
            return _serializer.DeserializeResponse<T>(body);
        }

        public void Dispose() => HttpClient.Dispose();
    }
}
