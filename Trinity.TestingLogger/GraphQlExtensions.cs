using System.Text;
using GraphQL;

namespace Trinity.TestingLogger;

public static class GraphQlExtensions
{
    /// <summary>
    /// Builds one multi-line text: the message, then each error's message followed by its extension
    /// entries indented two spaces. An error without extensions lists just its message.
    /// </summary>
    public static string FormatGqlErrors(this GraphQLError[] errors, string message)
    {
        var gqlErrors = new StringBuilder($"{message}\n");

        foreach (var error in errors)
        {
            gqlErrors.AppendLine($"{error.Message}");
            var extensions = error.Extensions;
            if (extensions == null)
                continue;
            foreach (var item in extensions)
            {
                gqlErrors.AppendLine($"  {item.Key}:{item.Value}");
            }
        }

        return gqlErrors.ToString();
    }
}
