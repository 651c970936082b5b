// Stands in for the SelneNix backend and App Center's release API, which can't be had: serves their routes from seed.json and the state it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SelneNix.ApiServer
{
    public static class Program
    {
        public static void Main(string[] args) => ApiServerApp.Create(args).Run();
    }

    /// <summary>
    /// All state of one server instance; Flows records start-flow and stop-flows calls
    /// ("subject 1", "notification 2", "stop"). All but Seed is what the server keeps across starts.
    /// </summary>
    public class ApiState
    {
        [JsonIgnore]
        public JsonObject Seed;
        public Dictionary<string, User> Users = new Dictionary<string, User>();
        public List<string> Flows = new List<string>();
        public int NextUserId = 1001;
    }

    public class User
    {
        public string Token;
        public JsonObject Profile;
        public Dictionary<int, string> StepStatus = new Dictionary<int, string>();
        public Dictionary<int, DateTime> RemindAt = new Dictionary<int, DateTime>();
        public HashSet<int> DeliveredNotifications = new HashSet<int>();
    }

    public static class ApiServerApp
    {
        const int Expires = 31536000;

        // id -> (type, title, status it leads to)
        static readonly Dictionary<string, (string Type, string Title, string To)> Actions = new Dictionary<string, (string, string, string)>
        {
            ["finish"] = ("button", "Gedaan", "finished"),
            ["finish_already_done"] = ("button", "Had ik al gedaan", "finished"),
            ["schedule_reminder"] = ("schedule_reminder", "Herinner me later", "reminder"),
            ["skip"] = ("button", "Overslaan", "skipped"),
            ["reset"] = ("button", "Opnieuw", "new"),
        };

        static readonly Dictionary<string, string[]> Allowed = new Dictionary<string, string[]>
        {
            ["new"] = new[] { "finish", "finish_already_done", "schedule_reminder", "skip" },
            ["reminder"] = new[] { "finish", "finish_already_done", "skip" },
            ["finished"] = new[] { "reset" },
            ["skipped"] = new[] { "reset" },
        };

        /// <summary>
        /// Builds the server: `--urls` (default http://127.0.0.1:5080), `--seed PATH` (default
        /// seed.json next to this assembly), `--data FOLDER` (where the state is kept, in api-state.json, and
        /// read back on the next start there; none by default). After StartAsync, app.Urls holds the bound address.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var seedPath = builder.Configuration["seed"] ?? Path.Combine(Path.GetDirectoryName(typeof(ApiServerApp).Assembly.Location), "seed.json");
            var statePath = builder.Configuration["data"] is string data ? Path.Combine(data, "api-state.json") : null;
            var stateJson = new JsonSerializerOptions { IncludeFields = true };
            var state = statePath != null && File.Exists(statePath) ? JsonSerializer.Deserialize<ApiState>(File.ReadAllText(statePath), stateJson) : new ApiState();
            state.Seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            builder.Services.AddSingleton(state);
            var app = builder.Build();

            // One request at a time, so handlers need no locks; /api calls other than register
            // need a bearer token this server issued.
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    var path = context.Request.Path;
                    if (path.StartsWithSegments("/api") && !path.StartsWithSegments("/api/profile/register"))
                    {
                        var header = context.Request.Headers.Authorization.ToString();
                        if (!header.StartsWith("Bearer ") || !state.Users.TryGetValue(header.Substring(7), out var user))
                        {
                            context.Response.StatusCode = 401;
                            return;
                        }
                        context.Items["user"] = user;
                    }
                    await next();
                    if (statePath != null)
                        File.WriteAllText(statePath, JsonSerializer.Serialize(state, stateJson));
                }
                finally { gate.Release(); }
            });

            MapSelneNix(app, state);
            MapAppCenter(app, state);
            return app;
        }

        static User U(HttpContext context) => (User)context.Items["user"];
        static JsonArray Seed(ApiState state, string kind) => state.Seed[kind].AsArray();
        static JsonNode ById(JsonArray items, long id) => items.FirstOrDefault(item => (long)item["id"] == id);
        static JsonObject Token(User user) => new JsonObject { ["token"] = user.Token, ["tokenType"] = "Bearer", ["expires"] = Expires };

        static void MapSelneNix(WebApplication app, ApiState state)
        {
            var api = app.MapGroup("/api");

            api.MapPut("/profile/register", () =>
            {
                var user = new User { Token = Guid.NewGuid().ToString("N") };
                user.Profile = new JsonObject
                {
                    ["id"] = state.NextUserId++, ["firstName"] = null, ["infix"] = null, ["lastName"] = null,
                    ["phoneNumber"] = null, ["postalCode"] = null, ["houseNumber"] = null, ["email"] = null,
                };
                state.Users[user.Token] = user;
                return Results.Json(Token(user));
            });

            api.MapGet("/profile", (HttpContext c) => Results.Json(ProfileJson(state, U(c))));

            api.MapPost("/profile/update", (HttpContext c, JsonObject body) =>
            {
                var user = U(c);
                foreach (var key in new[] { "firstName", "postalCode", "email" })
                    if (body?[key] != null)
                        user.Profile[key] = body[key].DeepClone();
                return Results.Json(Token(user));
            });

            api.MapGet("/profile/prevention-subject/{id:int}", (HttpContext c, int id) =>
                ById(Seed(state, "subjects"), id) is JsonNode subject ? Results.Json(Progress(U(c), subject)) : Results.NotFound());

            api.MapPost("/profile/prevention-step/{id:int}/handle-action", (HttpContext c, int id, JsonObject body) =>
            {
                var user = U(c);
                if (!Seed(state, "subjects").Any(subject => ById(subject["steps"].AsArray(), id) != null))
                    return Results.NotFound();
                var actionId = (string)body?["actionId"];
                if (actionId == null || !Allowed[Status(user, id)].Contains(actionId))
                    return Results.BadRequest("Action not allowed");
                if (actionId == "schedule_reminder" && body["remindAt"] == null)
                    return Results.BadRequest("remindAt required");
                user.StepStatus[id] = Actions[actionId].To;
                if (actionId == "schedule_reminder")
                    user.RemindAt[id] = (DateTime)body["remindAt"];
                return Results.Text("OK");
            });

            api.MapGet("/messages", (long? offset) =>
                Results.Json(new JsonArray(Seed(state, "messages").Where(m => (long)m["id"] > (offset ?? 0)).Select(m => m.DeepClone()).ToArray())));

            api.MapGet("/prevention-subjects", () =>
                Results.Json(new JsonArray(Seed(state, "subjects").Select(s => (JsonNode)new JsonObject
                {
                    ["id"] = s["id"].DeepClone(), ["name"] = s["name"].DeepClone(), ["icon"] = s["icon"].DeepClone(), ["iconData"] = s["iconData"].DeepClone(),
                }).ToArray())));

            api.MapPut("/prevention-subject/{id:int}/start-flow", (int id) =>
                ById(Seed(state, "subjects"), id) == null ? Results.NotFound() : Flow(state, "subject " + id));

            api.MapGet("/notifications", (HttpContext c) =>
            {
                var user = U(c);
                var pending = Seed(state, "notifications").Where(n => user.DeliveredNotifications.Add((int)n["id"])).Select(n => n.DeepClone()).ToArray();
                return Results.Json(new JsonArray(pending));
            });

            api.MapPut("/notification/{id:int}/start-flow", (int id) =>
                ById(Seed(state, "notifications"), id) == null ? Results.NotFound() : Flow(state, "notification " + id));

            api.MapPut("/message/stop-flows", () => Flow(state, "stop"));

            api.MapGet("/prevention-tools", () => Results.Json(Seed(state, "tools").DeepClone()));
        }

        static IResult Flow(ApiState state, string flow)
        {
            state.Flows.Add(flow);
            return Results.Text("OK");
        }

        static string Status(User user, int stepId) => user.StepStatus.TryGetValue(stepId, out var status) ? status : "new";

        static JsonObject ProfileJson(ApiState state, User user)
        {
            var profile = user.Profile.DeepClone().AsObject();
            profile["registrationCompleted"] = !string.IsNullOrEmpty((string)profile["firstName"]);
            profile["subjectsProgress"] = new JsonArray(Seed(state, "subjects").Select(subject => (JsonNode)Progress(user, subject)).ToArray());
            return profile;
        }

        static JsonObject Progress(User user, JsonNode subject)
        {
            var steps = subject["steps"].AsArray().Select(seedStep =>
            {
                var step = seedStep.DeepClone().AsObject();
                var status = Status(user, (int)step["id"]);
                step["status"] = status;
                step["allowedActions"] = new JsonArray(Allowed[status].Select(id =>
                    (JsonNode)new JsonObject { ["id"] = id, ["type"] = Actions[id].Type, ["title"] = Actions[id].Title }).ToArray());
                return step;
            }).ToList();
            return new JsonObject
            {
                ["id"] = subject["id"].DeepClone(),
                ["progress"] = steps.Count == 0 ? 0 : steps.Count(step => (string)step["status"] == "finished") * 100.0 / steps.Count,
                ["averageProgress"] = subject["averageProgress"].DeepClone(),
                ["averageStepsFinished"] = subject["averageStepsFinished"].DeepClone(),
                ["steps"] = new JsonArray(steps.ToArray<JsonNode>()),
            };
        }

        static void MapAppCenter(WebApplication app, ApiState state)
        {
            var appCenter = app.MapGroup("/v0.1");

            appCenter.MapGet("/public/sdk/apps/{appSecret}/distribution_groups/{distributionGroupId}/releases/latest", (string appSecret, string distributionGroupId) =>
            {
                var release = Seed(state, "releases")
                    .Where(r => (string)r["app_secret"] == appSecret && r["distribution_groups"].AsArray().Any(g => (string)g["id"] == distributionGroupId))
                    .OrderByDescending(r => (int)r["id"]).FirstOrDefault()?.DeepClone().AsObject();
                if (release == null)
                    return Results.NotFound();
                release.Remove("app_secret");
                return Results.Json(release);
            });

            // Any non-empty X-API-Token is accepted here, and the owner and app name are fixed in
            // the path. App Center's recent_releases route instead takes the owner and app name as
            // parameters and rejects a token it did not issue.
            appCenter.MapGet("/apps/example-owner/example-app/recent_releases", (HttpContext c) =>
            {
                if (string.IsNullOrEmpty(c.Request.Headers["X-API-Token"]))
                    return Results.Unauthorized();
                return Results.Json(new JsonArray(Seed(state, "releases").OrderByDescending(r => (int)r["id"]).Select(r => (JsonNode)new JsonObject
                {
                    ["id"] = r["id"].DeepClone(), ["version"] = r["version"].DeepClone(), ["short_version"] = r["short_version"].DeepClone(),
                    ["distribution_groups"] = r["distribution_groups"].DeepClone(),
                }).ToArray()));
            });
        }
    }
}
