// Stand-in for the app's backend server: the REST endpoints GalneNix calls, served
// by ASP.NET Core's own web server (Kestrel) on 127.0.0.1 from the JSON files of the data folder. What the app
// posts is kept and served back. Sign-in is a plain stand-in: a web code of data/webcodes.json registers the
// password the app sent with it, /oauth/token exchanges that username and password for a bearer token, and
// every other /api and /app endpoint answers 401 without a token it issued.
//
//   dotnet run --project stubs/Backend -- [--port 5080] [--data <folder>] [--token-lifetime <seconds>]
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Backend;

var builder = WebApplication.CreateBuilder(args);
var port = int.TryParse(builder.Configuration["port"], out var portArgument) ? portArgument : 5080;
var dataDirectory = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
var tokenLifetime = int.TryParse(builder.Configuration["token-lifetime"], out var lifetimeArgument) ? lifetimeArgument : 3600;

if (builder.Configuration["urls"] == null)
{
    builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
}

// The framework's own logging only for warnings; each request gets one line of ours.
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var store = new Store(dataDirectory, tokenLifetime);
var app = builder.Build();

var writeOptions = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

app.Lifetime.ApplicationStarted.Register(() =>
{
    Console.WriteLine($"Backend stand-in listening on {string.Join(", ", app.Urls)}");
    Console.WriteLine($"data: {dataDirectory}");
    try
    {
        var codes = store.Object("webcodes.json")["webCodes"]?.AsArray().Select(code => code?.ToString());
        Console.WriteLine($"web codes: {string.Join(", ", codes ?? Enumerable.Empty<string>())} (sign in as {store.CustomerUsername()})");
    }
    catch (DataFileException exception)
    {
        Console.WriteLine("warning: " + exception.Message);
    }
});

#region Helpers

Hal HalFor(HttpContext context) => new Hal(store, $"{context.Request.Scheme}://{context.Request.Host}");

IResult Json(JsonNode node, int status = StatusCodes.Status200OK)
{
    Hal.AddLiteralLinks(node);
    return Results.Text(node?.ToJsonString(writeOptions) ?? "null", "application/json; charset=utf-8", null, status);
}

// The app reads an error body as {"content": message} (BackendErrorMessage).
IResult Error(HttpContext context, int status, string message)
{
    Summarize(context, message);
    return Json(new JsonObject { ["content"] = message }, status);
}

void Summarize(HttpContext context, string summary) => context.Items["summary"] = summary;

// The request body, read once by the middleware below.
JsonNode Body(HttpContext context)
{
    var text = context.Items["body"] as string;
    if (string.IsNullOrWhiteSpace(text))
    {
        return null;
    }

    try
    {
        return JsonNode.Parse(text);
    }
    catch (JsonException)
    {
        return null;
    }
}

string Short(string text, int length = 60)
{
    text = (text ?? string.Empty).Replace('\n', ' ');
    return text.Length <= length ? text : text.Substring(0, length) + "…";
}

// The last path segment of an href as a number (the app's ApiLink.GetIdFromLink).
int? IdFromHref(string href)
{
    if (string.IsNullOrEmpty(href))
    {
        return null;
    }

    var path = Uri.TryCreate(href, UriKind.Absolute, out var uri) ? uri.AbsolutePath : href;
    return int.TryParse(path.TrimEnd('/').Split('/').Last(), out var id) ? id : null;
}

bool NeedsToken(PathString path)
{
    return (path.StartsWithSegments("/api") || path.StartsWithSegments("/app"))
           && !path.Equals("/app/api/v1/webcode-login", StringComparison.OrdinalIgnoreCase);
}

#endregion

// One line per request; the bearer check; data file errors as 500.
app.Use(async (context, next) =>
{
    var request = context.Request;
    var isWrite = HttpMethods.IsPost(request.Method) || HttpMethods.IsPut(request.Method);
    if (isWrite)
    {
        using var reader = new StreamReader(request.Body);
        context.Items["body"] = await reader.ReadToEndAsync();
        request.Body = new MemoryStream(System.Text.Encoding.UTF8.GetBytes((string)context.Items["body"]));
    }

    var line = $"{request.Method} {request.Path}{request.QueryString}";
    try
    {
        var authorization = request.Headers.Authorization.ToString();
        var token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : null;
        if (NeedsToken(request.Path) && !store.IsValidToken(token))
        {
            context.Response.Headers.WWWAuthenticate = "Bearer";
            await Error(context, StatusCodes.Status401Unauthorized,
                token == null ? "Full authentication is required to access this resource" : "Invalid or expired access token").ExecuteAsync(context);
        }
        else
        {
            await next(context);
        }
    }
    catch (DataFileException exception)
    {
        await Error(context, StatusCodes.Status500InternalServerError, exception.Message).ExecuteAsync(context);
    }

    var summary = context.Items["summary"] as string;
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line} -> {context.Response.StatusCode}{(summary == null ? "" : "  " + summary)}");

    // Every post but the two sign-in ones (they carry passwords) goes to data/posted/requests.jsonl.
    if (isWrite && NeedsToken(request.Path))
    {
        store.LogPost($"{line} -> {context.Response.StatusCode}", context.Items["body"] as string);
    }
});

#region Sign-in

// OAuth password grant (AuthBackendService.Login): form username, password, grant_type=password, client_id=mobile-application.
app.MapPost("/oauth/token", async (HttpContext context) =>
{
    if (!context.Request.HasFormContentType)
    {
        return Error(context, StatusCodes.Status400BadRequest, "form-urlencoded body expected");
    }

    var form = await context.Request.ReadFormAsync();
    string username = form["username"], password = form["password"];
    if (form["grant_type"] != "password")
    {
        Summarize(context, $"refused: grant_type {form["grant_type"]}");
        return Json(new JsonObject { ["error"] = "unsupported_grant_type", ["error_description"] = "Unsupported grant type" }, StatusCodes.Status400BadRequest);
    }

    if (form["client_id"] != "mobile-application")
    {
        Summarize(context, $"refused: client_id {form["client_id"]}");
        return Json(new JsonObject { ["error"] = "invalid_client", ["error_description"] = "Unknown client" }, StatusCodes.Status401Unauthorized);
    }

    var token = store.IssueToken(username, password);
    if (token == null)
    {
        Summarize(context, $"refused: bad credentials for {username}");
        return Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Bad credentials" }, StatusCodes.Status400BadRequest);
    }

    Summarize(context, $"token for {username}, {store.TokenLifetimeSeconds} s");
    return Json(new JsonObject
    {
        ["access_token"] = token,
        ["token_type"] = "bearer",
        ["expires_in"] = store.TokenLifetimeSeconds
    });
});

// Web-code login (AuthBackendService.LoginWithWebCode): {"webCode", "password"} → the User to sign in as.
app.MapPost("/app/api/v1/webcode-login", (HttpContext context) =>
{
    var body = Body(context) as JsonObject;
    var webCode = Store.Text(body, "webCode");
    var password = Store.Text(body, "password");
    if (string.IsNullOrEmpty(webCode) || string.IsNullOrEmpty(password))
    {
        return Error(context, StatusCodes.Status400BadRequest, "webCode and password are required");
    }

    if (!store.IsWebCode(webCode))
    {
        return Error(context, StatusCodes.Status404NotFound, $"Unknown web code {webCode}");
    }

    var customer = store.Customer();
    var username = Store.Text(customer, "userName");
    store.RegisterPassword(username, password);
    Summarize(context, $"web code {webCode} -> {username} (password registered)");
    return Json(Hal.User(customer, HalFor(context).CustomerHref(Store.Id(customer))));
});

#endregion

#region Journey, app config, device registration

app.MapGet("/api/custom/customer/journey", (HttpContext context) => Json(HalFor(context).Journey()));

app.MapGet("/api/custom/app-config", (HttpContext context, string brandingType) =>
{
    var config = store.Object("app-config.json");
    config["appBrandingType"] = brandingType;
    return Json(config);
});

app.MapPost("/api/custom/customer/register-device", (HttpContext context) =>
{
    if (Body(context) is not JsonObject registration)
    {
        return Error(context, StatusCodes.Status400BadRequest, "JSON object expected");
    }

    store.RegisterDevice(registration);
    Summarize(context, $"{Store.Text(registration, "deviceType")} token {Short(Store.Text(registration, "deviceToken"), 16)} voip {Short(Store.Text(registration, "voipToken"), 16)} {Store.Text(registration, "locale")}");
    return Results.NoContent();
});

#endregion

#region Interactions

app.MapGet("/api/custom/customer/interactions", (HttpContext context) => Json(HalFor(context).Interactions()));

// {"type":"CHAT","text"} / {"type":"CALL"} / {"type":"SATISFACTION","rating","selectedOptions":[option hrefs]}
app.MapPost("/api/custom/customer/interactions", (HttpContext context) =>
{
    var body = Body(context) as JsonObject;
    var type = Store.Text(body, "type")?.ToUpperInvariant();
    var hal = HalFor(context);
    switch (type)
    {
        case "CHAT":
            var text = Store.Text(body, "text");
            if (string.IsNullOrEmpty(text))
            {
                return Error(context, StatusCodes.Status400BadRequest, "text is required");
            }

            var chat = store.AddInteraction(new JsonObject { ["type"] = "CHAT", ["from"] = "customer", ["text"] = text, ["readOn"] = null });
            Summarize(context, $"chat \"{Short(text)}\" -> interaction {Store.Id(chat)}");
            return Json(hal.Interaction(chat), StatusCodes.Status201Created);

        case "SATISFACTION":
            var rating = Store.Int(body, "rating");
            if (rating == null)
            {
                return Error(context, StatusCodes.Status400BadRequest, "rating is required");
            }

            var options = body["selectedOptions"] as JsonArray ?? new JsonArray();
            var satisfaction = store.AddInteraction(new JsonObject
            {
                ["type"] = "SATISFACTION", ["rating"] = rating, ["selectedOptions"] = options.DeepClone()
            });
            var optionIds = options.Select(option => IdFromHref(option?.ToString())?.ToString() ?? option?.ToString());
            Summarize(context, $"satisfaction {rating} options [{string.Join(",", optionIds)}] -> interaction {Store.Id(satisfaction)}");
            return Json(hal.Interaction(satisfaction), StatusCodes.Status201Created);

        case "CALL":
            Summarize(context, "call request (recorded in posted/requests.jsonl)");
            return Json(new JsonObject { ["interactionType"] = "CALL", ["createDate"] = Store.Now() }, StatusCodes.Status201Created);

        default:
            return Error(context, StatusCodes.Status400BadRequest, $"unknown interaction type {type ?? "(none)"}");
    }
});

// {"interaction": "<interaction self href>"}
app.MapPut("/api/custom/customer/read-interaction", (HttpContext context) =>
{
    var href = Store.Text(Body(context), "interaction");
    var id = IdFromHref(href);
    if (id == null)
    {
        return Error(context, StatusCodes.Status400BadRequest, "interaction (an interaction href) is required");
    }

    if (!store.MarkRead(id.Value))
    {
        return Error(context, StatusCodes.Status404NotFound, $"No interaction {id}");
    }

    Summarize(context, $"interaction {id} read");
    return Results.NoContent();
});

#endregion

#region Assignments, questions, lessons

// AssignmentRating {"rating","selectedOptions":[option ids],"fitbitIdLeft",...}
app.MapPost("/app/api/v1/assignments/{id}/rating", (HttpContext context, string id) =>
{
    var body = Body(context) as JsonObject;
    var rating = Store.Int(body, "rating");
    if (!int.TryParse(id, out var assignmentId) || rating == null)
    {
        return Error(context, StatusCodes.Status400BadRequest, "an assignment id and a rating are required");
    }

    if (!store.RateAssignment(assignmentId, rating.Value))
    {
        return Error(context, StatusCodes.Status404NotFound, $"No assignment {id}");
    }

    var options = (body["selectedOptions"] as JsonArray ?? new JsonArray()).Select(option => option?.ToString());
    Summarize(context, $"assignment {assignmentId} rated {rating} options [{string.Join(",", options)}]");
    return Results.NoContent();
});

// All questions page by page (?page=&size=, 3 a page unless size is given); ?category=DAILY_SATISFACTION gives the one
// question that starts the daily satisfaction quiz, as the app reads it.
app.MapGet("/api/rest/questions", (HttpContext context, string category, int? page, int? size) =>
{
    var questions = store.List("questions.json", "questions");
    var hal = HalFor(context);
    if (string.Equals(category, "DAILY_SATISFACTION", StringComparison.OrdinalIgnoreCase))
    {
        var start = questions.FirstOrDefault(question => string.Equals(Store.Text(question, "category"), category, StringComparison.OrdinalIgnoreCase));
        return start == null ? Error(context, StatusCodes.Status404NotFound, "No DAILY_SATISFACTION question") : Json(hal.Question(start));
    }

    if (category != null)
    {
        questions = questions.Where(question => string.Equals(Store.Text(question, "category"), category, StringComparison.OrdinalIgnoreCase)).ToList();
    }

    return Json(hal.QuestionPage(questions, Math.Max(0, page ?? 0), Math.Max(1, size ?? 3)));
});

app.MapGet("/api/rest/questions/{id:int}", (HttpContext context, int id) =>
{
    var question = store.Question(id);
    return question == null ? Error(context, StatusCodes.Status404NotFound, $"No question {id}") : Json(HalFor(context).Question(question));
});

app.MapGet("/api/rest/questions/{id:int}/options", (HttpContext context, int id) =>
{
    var question = store.Question(id);
    return question == null ? Error(context, StatusCodes.Status404NotFound, $"No question {id}") : Json(HalFor(context).OptionList(question));
});

// ?category=<LessonCategory>&hearingDevice=<hearing device href>; every lesson is for every device.
app.MapGet("/api/rest/lessons", (HttpContext context, string category) =>
{
    var lessons = store.List("lessons.json", "lessons")
        .Where(lesson => category == null || string.Equals(Store.Text(lesson, "category"), category, StringComparison.OrdinalIgnoreCase));
    return Json(HalFor(context).LessonList(lessons, $"{context.Request.Scheme}://{context.Request.Host}{context.Request.Path}{context.Request.QueryString}"));
});

app.MapGet("/api/rest/lessons/{id:int}", (HttpContext context, int id) =>
{
    var lesson = store.Lesson(id);
    return lesson == null ? Error(context, StatusCodes.Status404NotFound, $"No lesson {id}") : Json(HalFor(context).Lesson(lesson));
});

app.MapGet("/api/rest/contents/{id:int}/contents", (HttpContext context, int id) =>
{
    var content = store.Content(id);
    return content == null ? Error(context, StatusCodes.Status404NotFound, $"No content {id}") : Json(HalFor(context).Pager(content));
});

app.MapGet("/api/rest/educationLessons", (HttpContext context) =>
{
    var lessons = store.List("lessons.json", "lessons").Where(lesson => Store.Text(lesson, "type") == "EDUCATIONAL_LESSON");
    return Json(HalFor(context).LessonList(lessons, HalFor(context).Url("/api/rest/educationLessons")));
});

#endregion

#region Programs and presets

app.MapGet("/api/custom/customer/hearingDevicePrograms", (HttpContext context) =>
{
    var hal = HalFor(context);
    var presets = store.Presets();
    return Json(new JsonObject
    {
        ["_embedded"] = new JsonObject
        {
            ["hearingDeviceProgramHals"] = new JsonArray(store.Programs().Select(program => (JsonNode)hal.Program(program, presets)).ToArray())
        },
        ["_links"] = Hal.Links(hal.Url("/api/custom/customer/hearingDevicePrograms"))
    });
});

app.MapGet("/api/custom/customer/hearingDeviceSettings", (HttpContext context) =>
{
    var hal = HalFor(context);
    return Json(new JsonObject
    {
        ["_embedded"] = new JsonObject
        {
            ["hearingDeviceSettingHals"] = new JsonArray(store.Presets().Select(preset => (JsonNode)hal.Preset(preset, true)).ToArray())
        },
        ["_links"] = Hal.Links(hal.Url("/api/custom/customer/hearingDeviceSettings"))
    });
});

// PresetSend as the app serializes it: the preset's fields and "hearingDeviceProgram": "<program href>".
IResult SavePreset(HttpContext context, int? id)
{
    if (Body(context) is not JsonObject body)
    {
        return Error(context, StatusCodes.Status400BadRequest, "JSON object expected");
    }

    id ??= Store.Id(body) ?? IdFromHref(Store.Text(body, "_links.self.href") ?? Store.Text(body["_links"]?["self"], "href"));
    var existing = id == null ? null : store.Presets().FirstOrDefault(preset => Store.Id(preset) == id);
    var preset = existing ?? new JsonObject();
    foreach (var field in new[] { "title", "updateDate", "volume", "balance", "spatial", "intelliSideDirection", "tinitusVolume",
                 "equalizer1", "equalizer2", "equalizer3", "equalizer4", "accepted" })
    {
        if (body.ContainsKey(field))
        {
            preset[field] = body[field]?.DeepClone();
        }
    }

    var program = body["hearingDeviceProgram"];
    var programId = program is JsonObject programObject ? Store.Id(programObject) : IdFromHref(program?.ToString());
    programId ??= Store.Int(existing, "programId");
    if (programId == null || store.Programs().All(p => Store.Id(p) != programId))
    {
        return Error(context, StatusCodes.Status400BadRequest, "hearingDeviceProgram must be the href of a program");
    }

    preset["programId"] = programId;
    preset["accepted"] ??= true;
    preset["updateDate"] ??= Store.Now();
    var saved = store.SavePreset(id, preset);
    Summarize(context, $"preset {Store.Id(saved)} \"{Store.Text(saved, "title")}\" program {programId} volume {Store.Text(saved, "volume")} balance {Store.Text(saved, "balance")}");
    return Json(HalFor(context).Preset(saved, true), id == null ? StatusCodes.Status201Created : StatusCodes.Status200OK);
}

app.MapPost("/api/custom/customer/hearingDeviceSettings", (HttpContext context) => SavePreset(context, null));

// The app PUTs to .../hearingDeviceSettings/<Id>, with nothing after the slash when its preset has no id.
app.MapPut("/api/custom/customer/hearingDeviceSettings/{id?}", (HttpContext context, string id) =>
    SavePreset(context, int.TryParse(id, out var presetId) ? presetId : null));

#endregion

#region Prefitting quiz, tracking, statistics, video call

app.MapGet("/app/api/v1/prefitting/quiz", (HttpContext context) => Json(HalFor(context).PrefittingQuiz()));

app.MapPost("/app/api/v1/prefitting/quiz", (HttpContext context) =>
{
    if (Body(context) is not JsonObject quiz)
    {
        return Error(context, StatusCodes.Status400BadRequest, "JSON object expected");
    }

    store.SavePrefittingQuiz(quiz);
    Summarize(context, $"prefitting answers: options [{string.Join(",", Hal.SelectedOptionIds(quiz))}] selected");
    return Json(HalFor(context).PrefittingQuiz());
});

// active-program-info, fitbit: one record; active-program-infos, fitbits: a list. Kept in posted/requests.jsonl only.
app.MapPost("/app/api/v1/tracking/{kind}", (HttpContext context, string kind) =>
{
    if (kind is not ("active-program-info" or "active-program-infos" or "fitbit" or "fitbits"))
    {
        return Error(context, StatusCodes.Status404NotFound, $"No tracking endpoint {kind}");
    }

    var body = Body(context);
    var records = body is JsonArray array ? array.Count : body is JsonObject ? 1 : 0;
    if (records == 0 && body is not JsonArray)
    {
        return Error(context, StatusCodes.Status400BadRequest, "JSON object or list expected");
    }

    Summarize(context, $"{kind}: {records} record(s) recorded");
    return Json(new JsonObject { ["received"] = records }, StatusCodes.Status201Created);
});

app.MapGet("/app/api/v1/statistics", () => Json(store.Object("statistics.json")));

app.MapGet("/app/api/v1/config/video-call", (HttpContext context, string origin) =>
{
    var configs = store.Object("video-call.json");
    var config = configs.FirstOrDefault(entry => string.Equals(entry.Key, origin, StringComparison.OrdinalIgnoreCase)).Value;
    return config == null
        ? Error(context, StatusCodes.Status404NotFound, $"No video-call configuration for origin {origin ?? "(none)"}")
        : Json(config.DeepClone());
});

#endregion

app.MapFallback((HttpContext context) => Error(context, StatusCodes.Status404NotFound, "The backend stand-in serves no such endpoint"));

app.Run();
