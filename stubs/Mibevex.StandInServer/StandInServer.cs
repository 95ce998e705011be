// Stand-in for the Mibevex Sun master server, its Keycloak-style sign-in (realm MibevexSun), its
// speech websocket and the dictionary backend, none of which can be had. It answers the routes
// the clients in 009/012/013 and the code in 003/004 call, keeps everything in memory and works
// its answers out from what it was sent. It does not recognize speech (see SpeechSocket.cs).

using System.Net;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Model;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;

namespace Mibevex.StandInServer;

public static class StandInServer
{
    private const string Realm = "/auth/realms/MibevexSun/protocol/openid-connect";

    /// <summary>
    /// Builds the stand-in and starts it on 127.0.0.1 at the given port (0 takes a free one; see
    /// <see cref="GetBaseAddress"/>). Dispose or stop the returned application to end it.
    /// </summary>
    public static async Task<WebApplication> StartAsync(int port = 0, StandInOptions? options = null)
    {
        options ??= new StandInOptions();
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ApplicationName = typeof(StandInServer).Assembly.GetName().Name });
        builder.Logging.SetMinimumLevel(options.MinimumLogLevel);
        // The host's request-by-request lines stay out of the console.
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Listen(IPAddress.Loopback, port);
            // Crash reports carry their log files inline.
            kestrel.Limits.MaxRequestBodySize = 256 * 1024 * 1024;
        });
        builder.Services.AddSingleton(options);
        builder.Services.AddSingleton<StandInState>();

        var app = builder.Build();
        app.UseWebSockets();
        MapAuthentication(app);
        MapMaster(app);
        MapDictionaryBackend(app);
        app.Map("/client/ws/speech", (HttpContext context, StandInState state) => SpeechSocket.HandleAsync(context, state));
        app.MapGet("/help", () => Results.Content("<html><body><h1>Mibevex Sun</h1><p>Help is not part of the stand-in server.</p></body></html>", "text/html"));

        await app.StartAsync();
        return app;
    }

    /// <summary>The address the stand-in listens on, with a trailing '/', e.g. http://127.0.0.1:5080/.</summary>
    public static Uri GetBaseAddress(this WebApplication app)
    {
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new Uri(address.TrimEnd('/') + "/");
    }

    public static StandInState GetStandInState(this WebApplication app) => app.Services.GetRequiredService<StandInState>();

    /// <summary>The user of the request's valid bearer token, else null.</summary>
    public static string? GetUser(HttpContext context, StandInState state)
    {
        var header = context.Request.Headers.Authorization.ToString();
        var space = header.IndexOf(' ');
        if (space < 0 || !header[..space].Equals("Bearer", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        return state.GetUserName(header[(space + 1)..].Trim());
    }

    private static IResult Json(object? value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

    private static async Task<string> ReadBodyAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        return await reader.ReadToEndAsync();
    }

    /// <summary>Runs the handler for the bearer token's user; 401 without a valid token.</summary>
    private static Delegate Authorized(Func<HttpContext, StandInState, string, Task<IResult>> handler) =>
        async (HttpContext context, StandInState state) =>
            GetUser(context, state) is { } user ? await handler(context, state, user) : Results.Unauthorized();

    // ---- Keycloak look-alike ----------------------------------------------------------------

    private static void MapAuthentication(WebApplication app)
    {
        app.MapPost(Realm + "/token", async (HttpRequest request, StandInState state) =>
        {
            var form = await request.ReadFormAsync();
            if (form["client_id"] != state.Options.ClientId || form["client_secret"] != state.Options.ClientSecret)
            {
                return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status401Unauthorized);
            }
            TokenSession? session = null;
            switch (form["grant_type"].ToString())
            {
                case "password":
                    // Without a user table any user name signs in.
                    if (!string.IsNullOrWhiteSpace(form["username"]) && state.CheckPassword(form["username"].ToString(), form["password"].ToString()))
                    {
                        session = state.IssueTokens(form["username"].ToString());
                    }
                    break;
                case "authorization_code":
                    if (state.RedeemAuthorizationCode(form["code"].ToString(), form["redirect_uri"]) is { } codeUser)
                    {
                        session = state.IssueTokens(codeUser);
                    }
                    break;
                case "refresh_token":
                    session = state.Refresh(form["refresh_token"].ToString());
                    break;
                default:
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: StatusCodes.Status400BadRequest);
            }
            if (session is null)
            {
                return Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status400BadRequest);
            }
            return Results.Json(new
            {
                access_token = session.AccessToken,
                expires_in = (int)state.Options.AccessTokenLifetime.TotalSeconds,
                refresh_token = session.RefreshToken,
                refresh_expires_in = (int)state.Options.RefreshTokenLifetime.TotalSeconds,
                token_type = "Bearer",
                scope = "openid offline_access"
            });
        });

        // Code flow: a sign-in form; posting it sends the browser back with a code.
        app.MapGet(Realm + "/auth", (HttpRequest request) => Results.Content(LoginForm(request.Query), "text/html"));
        app.MapPost(Realm + "/auth", async (HttpRequest request, StandInState state) =>
        {
            var form = await request.ReadFormAsync();
            var redirectUri = form["redirect_uri"].ToString();
            if (form["client_id"] != state.Options.ClientId || !Uri.TryCreate(redirectUri, UriKind.Absolute, out _) || string.IsNullOrWhiteSpace(form["username"]))
            {
                return Results.BadRequest();
            }
            if (!state.CheckPassword(form["username"].ToString(), form["password"].ToString()))
            {
                // As a sign-in page does: the form again, no redirect.
                return Results.Content(LoginForm(form), "text/html", statusCode: StatusCodes.Status401Unauthorized);
            }
            var code = state.IssueAuthorizationCode(form["username"].ToString(), redirectUri);
            var separator = redirectUri.Contains('?') ? '&' : '?';
            return Results.Redirect($"{redirectUri}{separator}code={Uri.EscapeDataString(code)}&state={Uri.EscapeDataString(form["state"].ToString())}");
        });

        app.MapPost(Realm + "/logout", async (HttpRequest request, StandInState state) =>
        {
            var form = await request.ReadFormAsync();
            if (form["client_id"] != state.Options.ClientId || form["client_secret"] != state.Options.ClientSecret)
            {
                return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status401Unauthorized);
            }
            state.Revoke(form["refresh_token"].ToString());
            return Results.NoContent();
        });
    }

    private static string LoginForm(IEnumerable<KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>> values)
    {
        var fields = values.ToDictionary(x => x.Key, x => x.Value.ToString());
        var hidden = string.Concat(new[] { "client_id", "redirect_uri", "state", "response_type", "scope" }
            .Select(x => $"<input type=\"hidden\" name=\"{x}\" value=\"{WebUtility.HtmlEncode(fields.GetValueOrDefault(x))}\"/>"));
        return $"<html><body><form method=\"post\">{hidden}<input name=\"username\"/><input name=\"password\" type=\"password\"/><button type=\"submit\">Log ind</button></form></body></html>";
    }

    // ---- Master ---------------------------------------------------------------------------

    private static void MapMaster(WebApplication app)
    {
        // Anonymous: a stale bearer token the client still attaches is ignored, not refused.
        app.MapGet("/api/Status/Status", () => Results.Text("OK", "text/plain"));

        var userName = Authorized((context, state, user) => Task.FromResult(Results.Text(user, "text/plain")));
        app.MapMethods("/api/Account/GetUserName", ["GET", "POST"], userName);

        app.MapMethods("/api/Account/Logout", ["GET", "POST"], (HttpContext context, StandInState state) =>
        {
            var header = context.Request.Headers.Authorization.ToString();
            var user = GetUser(context, state);
            if (user is null)
            {
                return Results.Unauthorized();
            }
            state.Revoke(header[(header.IndexOf(' ') + 1)..].Trim());
            return Results.Ok();
        });

        app.MapGet("/api/Status/Recognizers", Authorized((context, state, user) => Task.FromResult(Json(state.GetRecognizers()))));

        app.MapGet("/api/SpeechCommands/GetClientApplicationSpeechCommands",
            Authorized((context, state, user) => Task.FromResult(Json(state.GetSpeechCommands(user)))));

        app.MapPost("/api/SpeechCommands/SaveClientApplicationSpeechCommands", Authorized(async (context, state, user) =>
        {
            Guid? postProcessId = null;
            if (!string.IsNullOrEmpty(context.Request.Query["postProcessId"]))
            {
                if (!Guid.TryParse(context.Request.Query["postProcessId"], out var parsed))
                {
                    return Results.BadRequest("postProcessId is not a Guid");
                }
                postProcessId = parsed;
            }
            string speechCommands;
            try
            {
                // The body is a JSON string that holds the JSON of a SpeechCommandFileContainer.
                speechCommands = JsonConvert.DeserializeObject<string>(await ReadBodyAsync(context.Request)) ?? "";
                AcousticPronunciations.ReadSpeechCommands(speechCommands);
            }
            catch (JsonException exception)
            {
                return Results.BadRequest(exception.Message);
            }
            var (id, status) = state.SaveSpeechCommands(user, postProcessId, speechCommands);
            return id is null ? Results.StatusCode(status) : Json(new SavedClientApplicationSpeechCommandsResult { PostProcessId = id.Value });
        }));

        app.MapGet("/api/PrivacyPolicy/GetLatestPrivacyPolicies", (StandInState state) => Json(state.GetLatestPrivacyPolicies()));

        app.MapGet("/api/PrivacyPolicy/GetUserPrivacyPolicyResponses",
            Authorized((context, state, user) => Task.FromResult(Json(state.GetPrivacyPolicyResponses(user)))));

        app.MapPost("/api/PrivacyPolicy/UpdatePrivacyPolicyUserResponse", Authorized((context, state, user) =>
        {
            var query = context.Request.Query;
            if (!Guid.TryParse(query["privacyPolicyId"], out var policyId) || !bool.TryParse(query["privacyPolicyResponse"], out var response) ||
                !Guid.TryParse(query["privacyPolicyTextId"], out var textId))
            {
                return Task.FromResult(Results.BadRequest());
            }
            return Task.FromResult(Results.StatusCode(state.AnswerPrivacyPolicy(user, policyId, response, textId)));
        }));

        app.MapGet("/api/Session/CountUserSessions", Authorized((context, state, user) =>
        {
            var query = context.Request.Query;
            DateTimeOffset? from = null, to = null;
            if ((!string.IsNullOrEmpty(query["from"]) && !TryParseTime(query["from"], out from)) ||
                (!string.IsNullOrEmpty(query["to"]) && !TryParseTime(query["to"], out to)))
            {
                return Task.FromResult(Results.BadRequest());
            }
            return Task.FromResult(Json(state.CountSessions(user, from, to)));
        }));

        // Anonymous: the crash reporter has no user; a resent report replaces the stored copy.
        app.MapPost("/api/CrashReport/Upload", async (HttpRequest request, StandInState state) =>
        {
            CrashReport? report;
            try
            {
                report = JsonConvert.DeserializeObject<CrashReport>(await ReadBodyAsync(request));
            }
            catch (JsonException exception)
            {
                return Results.BadRequest(exception.Message);
            }
            if (report is null || report.Id == Guid.Empty)
            {
                return Results.BadRequest("A crash report needs an Id");
            }
            state.StoreCrashReport(report);
            return Results.Ok();
        });

        app.MapGet("/api/WindowsClient/GetWindowsUpdates", (HttpRequest request, StandInState state) =>
        {
            int Part(string name) => int.TryParse(request.Query[name], out var value) ? Math.Max(0, value) : 0;
            var current = new Version(Part("major"), Part("minor"), Part("build"), Part("revision"));
            return Json(state.GetReleasesAfter(current).Select(x => new Mibevex.Master.ApiClient.WindowsClientUpdate
            {
                Id = x.Id,
                Version = x.Version.ToString(),
                IsMandatory = x.IsMandatory,
                ChangeLog = x.ChangeLog,
                ReleaseDate = x.ReleaseDate,
                DownloadUrl = $"api/WindowsClient/GetWindowsInstaller?id={x.Id}"
            }).ToList());
        });

        app.MapGet("/api/WindowsClient/GetWindowsInstaller", (HttpRequest request, StandInState state) =>
            Guid.TryParse(request.Query["id"], out var id) && state.FindRelease(id) is { } release
                ? Results.File(release.Installer, "application/octet-stream", $"Mibevex Sun v{release.Version}.msi")
                : Results.NotFound());
    }

    private static bool TryParseTime(string? value, out DateTimeOffset? time)
    {
        var parsed = DateTimeOffset.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var result);
        time = parsed ? result : null;
        return parsed;
    }

    // ---- Dictionary backend ---------------------------------------------------------------

    private static void MapDictionaryBackend(WebApplication app)
    {
        // A build of the stand-in is one of its recognizers.
        app.MapGet("/DictionaryApi/api/Builds/{build_id}/Exists", Authorized((context, state, user) =>
        {
            var recognizer = Guid.TryParse(context.Request.RouteValues["build_id"]?.ToString(), out var buildId) ? state.FindRecognizer(buildId) : null;
            return Task.FromResult(Json(new
            {
                exists = recognizer != null,
                recognizerBuild = recognizer is null ? null : new { id = recognizer.Id, recognizerId = recognizer.Id, name = recognizer.Name, created = recognizer.Date }
            }));
        }));

        // A word report must point at the word-report session the client recorded it in.
        app.MapPost("/DictionaryApi/api/Reports", Authorized(async (context, state, user) =>
        {
            Mibevex.DictionaryBackend.ApiClient.CreateReportDTO? report;
            try
            {
                report = JsonConvert.DeserializeObject<Mibevex.DictionaryBackend.ApiClient.CreateReportDTO>(await ReadBodyAsync(context.Request));
            }
            catch (JsonException exception)
            {
                return Results.BadRequest(exception.Message);
            }
            if (report is null || string.IsNullOrWhiteSpace(report.Word))
            {
                return Results.BadRequest("The report has no word");
            }
            if (state.FindRecognizer(report.RecognizerId) is null)
            {
                return Results.NotFound("Unknown recognizer");
            }
            var session = report.MasterSessionId is { } sessionId ? state.FindSession(sessionId) : null;
            if (session is null || !session.IsWordReport)
            {
                return Results.BadRequest("The master session is not a word-report session");
            }
            var end = (report.StartTimeInMasterSession ?? TimeSpan.Zero) + (report.LengthInMasterSession ?? TimeSpan.Zero);
            if (end > session.Duration + TimeSpan.FromMilliseconds(100))
            {
                return Results.BadRequest("The reported time lies outside the master session");
            }
            return Json(state.StoreWordReport(user, report));
        }));
    }
}
