// Stand-in for the company's API server, which cannot be had here. It answers the routes that the
// Eldavel.Mobile library calls (Shared/Api), from the users, lookups and tasks of a data file
// (data.json), so the app and the tests can sign in, sync and upload against something real.
//
//   dotnet run --project stubs/ApiServer [-- --port N | --urls http://127.0.0.1:N] [--data PATH]
//
// It listens on 127.0.0.1 only (port 5080 unless told otherwise). Tests start it in-process with
// ApiServer.Create(port, dataPath).StartAsync().
//
// Rules:
// - Every answer under api/ is the ServiceResponse envelope {"Success","ErrorCode","Result","Message"}.
// - X-ACL-Key must be the data file's ApiKey, or "key:token" with a token issued by mobilelogin and
//   not signed off; otherwise HTTP 401. mobilelogin itself looks at the key part only, because the
//   app signs in again with the (stale) key it holds.
// - Sign-in (token) routes - getloggedinusermobile, mobilelogoff, NewTaskCount, every GetLatest and
//   SendCompleted - also need the auth cookie (.IMAUTH) set by the same sign-in; otherwise HTTP 401.
// - Sign-in: 801 wrong email or password, 802 account not active (locked, retired, not activated).
// - Password reset: 854 unknown address, 855 locked, 856 retired, 857 not activated; an active
//   account's request is appended to password-resets.log next to the data file.
// - "Changed since": data-file items carry Modified; GetLatest and NewTaskCount send what changed
//   after LastSyncDate (empty = everything). 901 when the date cannot be read.
// - Tasks (TM, LMV, AA) are the user's when AssignedTo is the user's PersonID; a task is open when it
//   is the user's, not Withdrawn and not completed by an upload. GetLatest sends the open tasks
//   changed since the date; RemoveTasks = the device's TaskIDs that are not open (withdrawn,
//   assigned elsewhere, completed or unknown). NewTaskCount = the user's open tasks of all three
//   apps changed since the date.
// - Uploads are stored as uploads/<im|tm|lmv|aa>/<id>.json next to the data file, wrapped as
//   {Received, PersonID, Payload}. An IncidentID is the device's local row number, so different
//   incidents share ids: a further IM upload with a stored id goes to <id>-2.json, <id>-3.json, ...
//   A body that is not a JSON object with its id gives 900.
//   Done-error codes:
//     IM  15251  duplicate: the very same payload is already stored
//         15253  no permission: Incident.BuildingID is above 0 (0 or none: an address without a building)
//                and is not one of the data file's buildings
//     TM, LMV, AA (checked in this order):
//         15115  duplicate: the very same payload is already stored for the task
//         15112  already completed: the task has a stored upload (for TM also as an associated task)
//         15114  not the user's: unknown task, assigned to someone else, or withdrawn
// - Report pages (no key): POST Pages/IncidentReporting/Index.aspx and Pages/AssetAuditor/Index.aspx
//   with the form field "report" holding the JSON answer an HTML page of the report's fields.
// - Anything else: HTTP 404 with an HTML page, as a real web server answers.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;
using static ServerState;

public static class ApiServer
{
    public const int DefaultPort = 5080;
    public const string AuthCookie = ".IMAUTH";
    private const string KeyHeader = "X-ACL-Key";
    private const string ImDateFormat = "dd/MM/yyyy HH:mm:ss";
    private const string LmvDateFormat = "dd-MM-yyyy HH:mm:ss";
    // Property names as they are (as ServiceResponse has them); "+", "<" and the like left readable.
    private static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly string[] SyncDateFormats =
        { "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy HH:mm:ss", "yyyy-MM-dd" };
    private static readonly string[] TmLookups =
        { "OrgLookups", "MapTaskObservations", "AssetAttributeValues", "AssetObservation", "AssetType", "EntitySchematic",
          "AssetSpace", "AssetArea", "NoAccessReason", "SysDocumentType", "AssetSample" };

    private sealed record TaskApp(string Section, string Folder);
    private static readonly TaskApp TM = new("TaskManager", "tm"), LMV = new("MonitoringVisit", "lmv"), AA = new("AssetAuditor", "aa");

    public static int Main(string[] args)
    {
        int port = DefaultPort;
        string dataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
        for (int i = 0; i < args.Length; i++)
        {
            string option = args[i];
            string value = i + 1 < args.Length ? args[++i] : null;
            switch (option)
            {
                case "--port" when int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var p): port = p; break;
                case "--urls" when value != null: port = new Uri(value.Split(';')[0].Replace("://*", "://localhost").Replace("://+", "://localhost")).Port; break;
                case "--data" when value != null: dataPath = Path.GetFullPath(value); break;
                default:
                    Console.Error.WriteLine($"usage: ApiServer [--port N | --urls http://127.0.0.1:N] [--data PATH]  (bad argument: {option})");
                    return 2;
            }
        }

        var app = Create(port, dataPath);
        Console.WriteLine($"ApiServer (stand-in for the company API) on http://127.0.0.1:{port}/ with data {dataPath}. Ctrl+C stops it.");
        app.Run();
        return 0;
    }

    /// <summary>The server, not started yet, on 127.0.0.1:port with the given data file.</summary>
    public static WebApplication Create(int port, string dataPath)
    {
        var state = new ServerState(dataPath);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = state.Folder });
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton(state);
        var app = builder.Build();

        app.Use(async (HttpContext ctx, RequestDelegate next) =>
        {
            try { await next(ctx); }
            catch (Exception ex) when (!ctx.Response.HasStarted)
            {
                ctx.Response.Clear();
                if (IsApi(ctx)) await Fail(500, "Server error: " + ex.Message, 500).ExecuteAsync(ctx);
                else await HtmlAsync(ctx, 500, Pages.Error(500, ex.Message));
            }
        });
        // Errors without a body of their own (405, 404 of file-like paths) get an HTML page too.
        app.UseStatusCodePages(async sc => await HtmlAsync(sc.HttpContext, sc.HttpContext.Response.StatusCode,
            Pages.Error(sc.HttpContext.Response.StatusCode, $"{sc.HttpContext.Request.Method} {sc.HttpContext.Request.Path} cannot be served.")));
        app.Use((HttpContext ctx, RequestDelegate next) => CheckKeyAsync(ctx, next, state));

        var api = app.MapGroup("/api");
        var user = app.MapGroup("/api").AddEndpointFilter(async (filter, next) =>
            SignedIn(filter.HttpContext) == null
                ? Fail(401, "Sign in first: the token of the key header and the auth cookie of the same sign-in are needed", 401)
                : await next(filter));

        // ---- account ----
        api.MapPost("/account/mobilelogin", async (HttpContext ctx) =>
        {
            var form = await ReadFormAsync(ctx);
            var account = FindUser(state.Data(), form["Email"]);
            if (account == null || Str(account, "Password") != form["Password"].ToString())
                return Fail(801, "Invalid email address or password");
            if (Str(account, "State") != "Active")
                return Fail(802, $"The account cannot sign in: it is {Str(account, "State")}");
            var session = state.NewSession(Int(account, "PersonID"));
            ctx.Response.Cookies.Append(AuthCookie, session.CookieId, new CookieOptions { Path = "/", HttpOnly = true });
            return Ok(session.Token);
        });
        user.MapGet("/account/getloggedinusermobile/{ticks}", (HttpContext ctx) =>
            Ok(Public(Items(state.Data(), "Users").First(u => Int(u, "PersonID") == Current(ctx).PersonID))));
        user.MapGet("/account/mobilelogoff", (HttpContext ctx) =>
        {
            state.Sessions.TryRemove(Current(ctx).Token, out _);
            ctx.Response.Cookies.Delete(AuthCookie, new CookieOptions { Path = "/" });
            return Ok(true);
        });

        // ---- registration ----
        api.MapPost("/registration/registerpasswordreset/{email}", (string email) =>
        {
            var account = FindUser(state.Data(), email);
            switch (account == null ? null : Str(account, "State"))
            {
                case null: return Fail(854, "That email address is not recognised");
                case "Locked": return Fail(855, "The account is locked");
                case "Retired": return Fail(856, "The account is retired");
                case "NotActivated": return Fail(857, "The account has not been activated");
                case "Active":
                    state.RecordPasswordReset(Str(account, "Email"));
                    return Ok(true);
                default: return Fail(853, "The password of this account cannot be reset");
            }
        });

        // ---- system ----
        api.MapGet("/system/rejectreasons", () => Ok(state.Data()["RejectReasons"] ?? new JsonArray()));
        api.MapGet("/system/contacttypes", () => Ok(state.Data()["ContactTypes"] ?? new JsonArray()));
        api.MapGet("/system/canconnect", () => Ok(true));

        // ---- tasks ----
        user.MapGet("/task/NewTaskCount/{since?}", (HttpContext ctx) =>
        {
            if (!TryParseSince(ctx.Request.RouteValues["since"] as string, out var since)) return BadSyncDate();
            var data = state.Data();
            var count = new[] { TM, LMV, AA }.Sum(app => OpenTasks(state, data, app, Current(ctx).PersonID).Count(t => Modified(t) > since));
            return Ok(count);
        });

        user.MapPost("/task/IncidentManager/GetLatest", async (HttpContext ctx) =>
        {
            var form = await ReadFormAsync(ctx);
            if (!TryParseSince(form["LastSyncDate"], out var since)) return BadSyncDate();
            var data = state.Data();
            var im = data["IncidentManager"];
            JsonArray Changed(JsonNode parent, string name) => ToArray(Items(parent, name).Where(i => Modified(i) > since).Select(Public));
            return Ok(new JsonObject
            {
                ["LastSyncDate"] = Now(ImDateFormat),
                ["IncidentTypes"] = Changed(im, "IncidentTypes"),
                ["SeverityTypes"] = Changed(im, "SeverityTypes"),
                ["PersonTypes"] = Changed(im, "PersonTypes"),
                ["Countries"] = Changed(im, "Countries"),
                ["Sites"] = Changed(data, "Sites"),
                ["Buildings"] = Changed(data, "Buildings"),
                ["Employees"] = Changed(im, "Employees")
            });
        });
        user.MapPost("/task/TaskManager/GetLatest", Task<IResult> (HttpContext ctx) => LatestTasksAsync(ctx, state, TM, ImDateFormat, TmTask, AddTmLookups));
        user.MapPost("/task/MonitoringVisit/GetLatest", Task<IResult> (HttpContext ctx) => LatestTasksAsync(ctx, state, LMV, LmvDateFormat, (t, _) => Public(t)));
        user.MapPost("/task/assetauditor/GetLatest", Task<IResult> (HttpContext ctx) => LatestTasksAsync(ctx, state, AA, ImDateFormat, (t, _) => Public(t)));

        user.MapPost("/task/IncidentManager/SendCompleted", async (HttpContext ctx) =>
        {
            var payload = await ReadJsonObjectAsync(ctx);
            int id = Int(payload, "IncidentID");
            if (id <= 0 || payload["Incident"] is not JsonObject incident)
                return Fail(900, "The upload is not an incident: IncidentID and Incident are needed");
            if (state.Payloads("im").Any(stored => JsonNode.DeepEquals(stored, payload)))
                return Fail(15251, $"Incident {id}: this upload has already been received");
            var buildingId = NullableInt(incident, "BuildingID");
            if (buildingId > 0 && !Items(state.Data(), "Buildings").Any(b => Int(b, "BuildingID") == buildingId))
                return Fail(15253, $"No permission to report incidents for building {buildingId}");
            state.SaveUpload("im", id, Current(ctx).PersonID, payload, keepOthers: true);
            return Ok(true);
        });
        user.MapPost("/task/TaskManager/SendCompleted", Task<IResult> (HttpContext ctx) => SendCompletedTaskAsync(ctx, state, TM));
        user.MapPost("/task/MonitoringVisit/SendCompleted/V1", Task<IResult> (HttpContext ctx) => SendCompletedTaskAsync(ctx, state, LMV));
        user.MapPost("/task/assetauditor/SendCompleted", Task<IResult> (HttpContext ctx) => SendCompletedTaskAsync(ctx, state, AA));

        // ---- report pages (no key) and the rest ----
        app.MapPost("/Pages/IncidentReporting/Index.aspx", (HttpContext ctx) => ReportAsync(ctx, "Incident report"));
        app.MapPost("/Pages/AssetAuditor/Index.aspx", (HttpContext ctx) => ReportAsync(ctx, "Asset audit report"));
        app.MapFallback("{*path}", (HttpContext ctx) =>
            HtmlAsync(ctx, 404, Pages.Error(404, $"{ctx.Request.Method} {ctx.Request.Path} was not found on this server.")));

        return app;
    }

    // ---- key, token and cookie ----

    private static bool IsApi(HttpContext ctx) => ctx.Request.Path.StartsWithSegments("/api");

    private static Task CheckKeyAsync(HttpContext ctx, RequestDelegate next, ServerState state)
    {
        if (!IsApi(ctx)) return next(ctx);

        string header = ctx.Request.Headers[KeyHeader];
        int colon = header?.IndexOf(':') ?? -1;
        string key = colon < 0 ? header : header[..colon];
        string token = colon < 0 ? null : header[(colon + 1)..];
        if (string.IsNullOrEmpty(key) || key != Str(state.Data(), "ApiKey"))
            return Fail(401, "The X-ACL-Key header is missing or holds a wrong API key", 401).ExecuteAsync(ctx);

        if (token != null && !ctx.Request.Path.StartsWithSegments("/api/account/mobilelogin"))
        {
            if (!state.Sessions.TryGetValue(token, out var session))
                return Fail(401, "The token is not valid (signed off or never issued); sign in again", 401).ExecuteAsync(ctx);
            ctx.Items[typeof(Session)] = session;
        }
        return next(ctx);
    }

    /// <summary>The session of the key's token when the request also carries that sign-in's cookie.</summary>
    private static Session SignedIn(HttpContext ctx) =>
        ctx.Items[typeof(Session)] is Session s && ctx.Request.Cookies[AuthCookie] == s.CookieId ? s : null;

    private static Session Current(HttpContext ctx) => (Session)ctx.Items[typeof(Session)];

    private static JsonObject FindUser(JsonObject data, string email) =>
        string.IsNullOrWhiteSpace(email) ? null
            : Items(data, "Users").FirstOrDefault(u => string.Equals(Str(u, "Email"), email.Trim(), StringComparison.OrdinalIgnoreCase));

    // ---- task sync ----

    private static IEnumerable<JsonObject> OpenTasks(ServerState state, JsonObject data, TaskApp app, int personId)
    {
        var completed = state.CompletedTaskIds(app.Folder);
        return Items(data[app.Section], "Tasks").Where(t =>
            Int(t, "AssignedTo") == personId && !Bool(t, "Withdrawn") && !completed.Contains(Int(t, "TaskID")));
    }

    private static async Task<IResult> LatestTasksAsync(HttpContext ctx, ServerState state, TaskApp app, string dateFormat,
        Func<JsonObject, JsonObject, JsonObject> shape, Action<JsonObject, JsonObject, DateTime, HashSet<int>, HashSet<int>> addLookups = null)
    {
        var form = await ReadFormAsync(ctx);
        if (!TryParseSince(form["LastSyncDate"], out var since)) return BadSyncDate();
        var held = form["TaskIDs"].Select(s => int.TryParse(s, out var id) ? id : 0).Where(id => id > 0).Distinct();

        var data = state.Data();
        var open = OpenTasks(state, data, app, Current(ctx).PersonID).ToList();
        var openIds = open.Select(t => Int(t, "TaskID")).ToHashSet();
        var sent = open.Where(t => Modified(t) > since).ToList();
        var result = new JsonObject
        {
            ["LastSyncDate"] = Now(dateFormat),
            ["Tasks"] = ToArray(sent.Select(t => shape(t, data))),
            ["RemoveTasks"] = ToArray(held.Where(id => !openIds.Contains(id)).Select(id => JsonValue.Create(id)))
        };
        addLookups?.Invoke(result, data, since, sent.Select(t => Int(t, "TaskID")).ToHashSet(), openIds);
        return Ok(result);
    }

    /// <summary>A TM task with its asset, the asset's building and the building's site.</summary>
    private static JsonObject TmTask(JsonObject task, JsonObject data)
    {
        var asset = Items(data["TaskManager"], "Assets").First(a => Int(a, "EntityID") == Int(task, "EntityID"));
        var building = Items(data, "Buildings").First(b => Int(b, "BuildingID") == Int(asset, "BuildingID"));
        var site = Items(data, "Sites").First(s => Int(s, "SiteID") == Int(building, "SiteID"));

        var taskAsset = Public(asset);
        taskAsset.Remove("EntityID");
        taskAsset["Building"] = Pick(building, "BuildingID", "AddressLine1", "AddressLine2", "City", "Postcode", "LongLat");
        taskAsset["Building"]["Site"] = Pick(site, "SiteID", "SiteName");

        var result = Public(task);
        result["MappedAssetEntity"] = new JsonObject { ["EntityID"] = Int(asset, "EntityID"), ["AssetID"] = Int(asset, "AssetID"), ["Asset"] = taskAsset };
        return result;
    }

    /// <summary>
    /// Every TM lookup array, always present (the app iterates them without null checks): the items
    /// changed since the date; a task's observations also come whenever the task itself is sent.
    /// </summary>
    private static void AddTmLookups(JsonObject result, JsonObject data, DateTime since, HashSet<int> sentIds, HashSet<int> openIds)
    {
        foreach (var name in TmLookups)
        {
            var items = Items(data["TaskManager"], name).Where(i => name == "MapTaskObservations"
                ? openIds.Contains(Int(i, "TaskID")) && (Modified(i) > since || sentIds.Contains(Int(i, "TaskID")))
                : Modified(i) > since);
            result[name] = ToArray(items.Select(Public));
        }
    }

    private static async Task<IResult> SendCompletedTaskAsync(HttpContext ctx, ServerState state, TaskApp app)
    {
        var payload = await ReadJsonObjectAsync(ctx);
        int id = TaskIdOf(payload);
        if (id <= 0) return Fail(900, "The upload is not a task: no TaskID found");

        var stored = state.ReadUpload(app.Folder, id);
        if (stored != null && JsonNode.DeepEquals(stored["Payload"], payload))
            return Fail(15115, $"Task {id}: this upload has already been received");
        if (state.CompletedTaskIds(app.Folder).Contains(id))
            return Fail(15112, $"Task {id} has already been completed");
        var task = Items(state.Data()[app.Section], "Tasks").FirstOrDefault(t => Int(t, "TaskID") == id);
        if (task == null || Int(task, "AssignedTo") != Current(ctx).PersonID || Bool(task, "Withdrawn"))
            return Fail(15114, $"Task {id} is not assigned to you");

        state.SaveUpload(app.Folder, id, Current(ctx).PersonID, payload);
        return Ok(true);
    }

    // ---- report pages ----

    private static async Task ReportAsync(HttpContext ctx, string title)
    {
        string body = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
        string value = QueryHelpers.ParseQuery(body)["report"].ToString();

        JsonNode report = null;
        try { report = string.IsNullOrWhiteSpace(value) ? null : JsonNode.Parse(value); }
        catch (JsonException) { }
        if (report == null)
        {
            await HtmlAsync(ctx, 400, Pages.Error(400, "The form field 'report' must hold the report as JSON."));
            return;
        }
        int id = Int(report as JsonObject, "IncidentID") is var i && i > 0 ? i : TaskIdOf(report as JsonObject);
        await HtmlAsync(ctx, 200, Pages.Report(id > 0 ? $"{title} {id}" : title, report));
    }

    // ---- plumbing ----

    public sealed record Envelope(bool Success, int ErrorCode, object Result, string Message);

    private static IResult Ok(object result) => Results.Json(new Envelope(true, 0, result, null), Json);

    private static IResult Fail(int errorCode, string message, int httpStatus = 200) => new Failure(errorCode, message, httpStatus);

    /// <summary>
    /// A failed answer. Its Result is the empty value of the route's result type (false, 0 or null),
    /// as a typed server sends it: the app's JSON reader cannot put a null into a bool or an int.
    /// </summary>
    private sealed record Failure(int ErrorCode, string Message, int HttpStatus) : IResult
    {
        public Task ExecuteAsync(HttpContext ctx)
        {
            string path = ctx.Request.Path.Value?.ToLowerInvariant() ?? "";
            object empty = path.Contains("/task/newtaskcount") ? 0
                : path.EndsWith("/canconnect") || path.EndsWith("/mobilelogoff") || path.Contains("/registerpasswordreset/") || path.Contains("/sendcompleted") ? false
                : null;
            ctx.Response.StatusCode = HttpStatus;
            return ctx.Response.WriteAsJsonAsync(new Envelope(false, ErrorCode, empty, Message), Json);
        }
    }

    private static IResult BadSyncDate() => Fail(901, "LastSyncDate is not a date this server can read");

    private static Task HtmlAsync(HttpContext ctx, int status, string html)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "text/html; charset=utf-8";
        return ctx.Response.WriteAsync(html);
    }

    private static async Task<IFormCollection> ReadFormAsync(HttpContext ctx) =>
        ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;

    private static async Task<JsonObject> ReadJsonObjectAsync(HttpContext ctx)
    {
        try { return JsonNode.Parse(await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync()) as JsonObject; }
        catch (JsonException) { return null; }
    }

    /// <summary>Null or empty means a first sync: everything has changed since.</summary>
    private static bool TryParseSince(string text, out DateTime since)
    {
        since = DateTime.MinValue;
        return string.IsNullOrWhiteSpace(text)
            || DateTime.TryParseExact(text.Trim(), SyncDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out since)
            || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out since);
    }

    private static string Now(string format) => DateTime.Now.ToString(format, CultureInfo.InvariantCulture);

    private static JsonArray ToArray(IEnumerable<JsonNode> items) => new(items.ToArray());

    private static JsonObject Pick(JsonObject item, params string[] names) =>
        new(names.Select(n => KeyValuePair.Create(n, item[n]?.DeepClone())));
}
