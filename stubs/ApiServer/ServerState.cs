using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// What the stand-in API server knows: the data file (read again on every request, so a test or a
/// person can edit it while the server runs), the sign-in sessions (in memory only), and the
/// uploads and password-reset requests, kept as files next to the data file.
/// </summary>
public sealed class ServerState
{
    /// <summary>Fields of the data file that are the server's own and never sent to the app.</summary>
    private static readonly string[] PrivateFields = { "Modified", "AssignedTo", "Withdrawn", "Password", "State" };
    private static readonly JsonSerializerOptions Indented = new() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private readonly object _gate = new();

    public ServerState(string dataPath)
    {
        DataPath = Path.GetFullPath(dataPath);
        Folder = Path.GetDirectoryName(DataPath);
    }

    public string DataPath { get; }
    public string Folder { get; }
    public string UploadsFolder => Path.Combine(Folder, "uploads");
    public string PasswordResetLog => Path.Combine(Folder, "password-resets.log");

    /// <summary>Issued tokens; the value holds the auth cookie's session id and the user.</summary>
    public ConcurrentDictionary<string, Session> Sessions { get; } = new();

    public JsonObject Data()
    {
        lock (_gate) { return JsonNode.Parse(File.ReadAllText(DataPath)).AsObject(); }
    }

    public Session NewSession(int personId)
    {
        var session = new Session(RandomId(), RandomId(), personId);
        Sessions[session.Token] = session;
        return session;
    }

    public void RecordPasswordReset(string email)
    {
        lock (_gate) { File.AppendAllText(PasswordResetLog, $"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}\t{email}{Environment.NewLine}"); }
    }

    // ---- uploads: uploads/<app>/<id>.json = { Received, PersonID, Payload } ----

    public string UploadPath(string app, int id) => Path.Combine(UploadsFolder, app, id + ".json");

    public JsonObject ReadUpload(string app, int id)
    {
        var path = UploadPath(app, id);
        lock (_gate) { return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : null; }
    }

    /// <summary>
    /// Stores an upload as uploads/&lt;app&gt;/&lt;id&gt;.json; with keepOthers an upload already stored
    /// under that id stays and this one goes to the first free &lt;id&gt;-&lt;n&gt;.json.
    /// </summary>
    public void SaveUpload(string app, int id, int personId, JsonNode payload, bool keepOthers = false)
    {
        var record = new JsonObject { ["Received"] = DateTime.Now.ToString("s"), ["PersonID"] = personId, ["Payload"] = payload };
        lock (_gate)
        {
            Directory.CreateDirectory(Path.Combine(UploadsFolder, app));
            var path = UploadPath(app, id);
            for (int n = 2; keepOthers && File.Exists(path); n++) path = Path.Combine(UploadsFolder, app, $"{id}-{n}.json");
            File.WriteAllText(path, record.ToJsonString(Indented));
        }
    }

    /// <summary>The payloads of every upload stored for an app.</summary>
    public List<JsonNode> Payloads(string app)
    {
        var folder = Path.Combine(UploadsFolder, app);
        lock (_gate)
        {
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f))?["Payload"]).ToList()
                : new List<JsonNode>();
        }
    }

    /// <summary>
    /// Task ids completed through uploads of an app: each upload's own task and, for TM, the
    /// associated tasks completed with it.
    /// </summary>
    public HashSet<int> CompletedTaskIds(string app)
    {
        var ids = new HashSet<int>();
        foreach (var payload in Payloads(app))
        {
            ids.Add(TaskIdOf(payload));
            foreach (var associated in Items(payload, "AssociatedTasks")) ids.Add(Int(associated, "TaskID"));
        }
        ids.Remove(0);
        return ids;
    }

    // ---- small JSON helpers ----

    public static IEnumerable<JsonObject> Items(JsonNode parent, string name) =>
        (parent?[name] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();

    public static int Int(JsonNode node, string name) =>
        node?[name] is JsonValue v && v.TryGetValue<int>(out var i) ? i : 0;

    public static int? NullableInt(JsonNode node, string name) =>
        node?[name] is JsonValue v && v.TryGetValue<int>(out var i) ? i : null;

    public static bool Bool(JsonNode node, string name) =>
        node?[name] is JsonValue v && v.TryGetValue<bool>(out var b) && b;

    public static string Str(JsonNode node, string name) =>
        node?[name] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

    /// <summary>A task id at the top of a payload (TM, AA) or under its Task (LMV).</summary>
    public static int TaskIdOf(JsonNode payload) =>
        Int(payload, "TaskID") is var id && id > 0 ? id : Int(payload?["Task"], "TaskID");

    /// <summary>When an item last changed; items without a Modified stamp count as never changed.</summary>
    public static DateTime Modified(JsonNode item) =>
        DateTime.TryParse(Str(item, "Modified"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

    /// <summary>A copy of a data-file item without the server's own fields.</summary>
    public static JsonObject Public(JsonObject item)
    {
        var copy = item.DeepClone().AsObject();
        foreach (var field in PrivateFields) copy.Remove(field);
        return copy;
    }

    private static string RandomId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
}

public sealed record Session(string Token, string CookieId, int PersonID);
