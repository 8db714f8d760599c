using System.Net;
using System.Text;
using System.Text.Json.Nodes;

/// <summary>The server's HTML: report pages built from posted JSON, and error pages.</summary>
public static class Pages
{
    private const string Style = "body{font-family:sans-serif;margin:1.5em}table{border-collapse:collapse;margin:.2em 0}" +
                                 "th,td{border:1px solid #bbb;padding:.3em .5em;text-align:left;vertical-align:top}th{background:#eee}";

    public static string Report(string title, JsonNode report)
    {
        var body = new StringBuilder();
        body.Append("<h1>").Append(Encode(title)).Append("</h1>\n");
        Render(report, body);
        return Page(title, body.ToString());
    }

    public static string Error(int status, string message) =>
        Page($"{status} - {Encode(ReasonPhrase(status))}", $"<h1>{status} - {Encode(ReasonPhrase(status))}</h1>\n<p>{Encode(message)}</p>");

    private static string Page(string title, string body) =>
        $"<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n<title>{Encode(title)}</title>\n<style>{Style}</style>\n</head>\n<body>\n{body}\n</body>\n</html>\n";

    /// <summary>Objects become two-column tables, arrays numbered lists, values encoded text.</summary>
    private static void Render(JsonNode node, StringBuilder html)
    {
        switch (node)
        {
            case null:
                html.Append("<em>none</em>");
                break;
            case JsonObject obj:
                html.Append("<table>\n");
                foreach (var (name, value) in obj)
                {
                    html.Append("<tr><th>").Append(Encode(name)).Append("</th><td>");
                    Render(value, html);
                    html.Append("</td></tr>\n");
                }
                html.Append("</table>\n");
                break;
            case JsonArray array when array.Count == 0:
                html.Append("<em>none</em>");
                break;
            case JsonArray array:
                html.Append("<ol>\n");
                foreach (var item in array)
                {
                    html.Append("<li>");
                    Render(item, html);
                    html.Append("</li>\n");
                }
                html.Append("</ol>\n");
                break;
            default:
                html.Append(Encode(node.GetValueKind() == System.Text.Json.JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString()));
                break;
        }
    }

    private static string Encode(string text) => WebUtility.HtmlEncode(text);

    private static string ReasonPhrase(int status) =>
        Microsoft.AspNetCore.WebUtilities.ReasonPhrases.GetReasonPhrase(status) is { Length: > 0 } phrase ? phrase : "Error";
}
