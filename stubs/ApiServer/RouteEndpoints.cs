// Stand-in for the app's API: route categories, the route list and recommendations, the user's
// favourite routes and ratings, and the riders currently on a route, counted in the
// multiplayer server's rooms.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class RouteEndpoints
    {
        // Kept in the state only, never sent.
        private static readonly string[] InternalFields = { "categories", "ratings", "favouriteof" };

        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/api/route/categories", (HttpRequest request) =>
            {
                lock (state.Lock)
                    return UserEndpoints.Json(new JsonArray(state.Array("routeCategories").Where(c => SuitsSport(c, request)).Select(c =>
                    {
                        var json = c.DeepClone();
                        json["picture"] = Url(request, c["picture"]);
                        return json;
                    }).ToArray()));
            });

            app.MapGet("/api/route/list", (HttpRequest request) =>
            {
                var q = request.Query;
                if (q["v"] != "2") return Results.BadRequest("unsupported version");
                var category = int.TryParse(q["category"], out var c) ? c : 0;
                string name = q["name"];
                var user = UserEndpoints.CurrentUser(request, state, create: false);
                lock (state.Lock)
                {
                    var routes = state.Array("routes").Where(r =>
                        SuitsSport(r, request)
                        && (category <= 0 || r["categories"].AsArray().Any(id => (int)id == category))
                        && (string.IsNullOrEmpty(name) || ((string)r["name"]).Contains(name, StringComparison.OrdinalIgnoreCase))
                        && (q["supportsar"] != "1" || (bool)r["supportsar"]));
                    if (q["arfirst"] == "1")
                        routes = routes.OrderByDescending(r => (bool)r["supportsar"]);
                    return UserEndpoints.Json(new JsonArray(routes.Select(r => RouteJson(r, user, request)).ToArray()));
                }
            });

            // Routes of the challenges that are not over, then the routes with riders on them, most first.
            app.MapGet("/api/route/recommended", (HttpRequest request) =>
            {
                var user = UserEndpoints.CurrentUser(request, state, create: false);
                lock (state.Lock)
                {
                    var routes = state.Array("routes");
                    var byChallenge = state.Array("challenges")
                        .Where(ch => ChallengeEndpoints.Status(ch) != "finished")
                        .Select(ch => ("challenge", routes.FirstOrDefault(r => (int)r["id"] == (int)ch["routeid"])))
                        .Where(x => x.Item2 != null);
                    var online = routes.Select(r => (r, riders: MultiplayerEndpoints.RidersCount(state, (int)r["id"])))
                        .Where(x => x.riders > 0).OrderByDescending(x => x.riders).Select(x => ("online", x.r));
                    return UserEndpoints.Json(new JsonArray(byChallenge.Concat(online).DistinctBy(x => x.Item2)
                        .Select(x => (JsonNode)new JsonObject { ["type"] = x.Item1, ["route"] = RouteJson(x.Item2, user, request) }).ToArray()));
                }
            });

            app.MapPut("/api/user/route/favourite", async (HttpRequest request) =>
                SetFavourite(request, state, (await request.ReadFormAsync())["routeid"], true));

            app.MapDelete("/api/user/route/favourite", (HttpRequest request) =>
                SetFavourite(request, state, request.Query["routeid"], false));

            app.MapPost("/api/user/route/rate", async (HttpRequest request) =>
            {
                var user = UserEndpoints.CurrentUser(request, state, create: false);
                if (user == null) return Results.Unauthorized();
                var form = await request.ReadFormAsync();
                if (!int.TryParse(form["rating"], out var rating) || rating < 1 || rating > 5)
                    return Results.BadRequest("rating must be 1 to 5");
                lock (state.Lock)
                {
                    var route = FindRoute(state, form["routeid"]);
                    if (route == null) return Results.NotFound();
                    route["ratings"][user["Id"].ToString()] = rating;
                    return Results.Ok();
                }
            });

            app.MapGet("/api/multiplayer/route/riderscount", (HttpRequest request) =>
            {
                lock (state.Lock)
                {
                    var route = FindRoute(state, request.Query["routeid"]);
                    return route == null ? Results.NotFound() : UserEndpoints.Json(JsonValue.Create(MultiplayerEndpoints.RidersCount(state, (int)route["id"])));
                }
            });
        }

        private static IResult SetFavourite(HttpRequest request, ServerState state, string routeId, bool add)
        {
            var user = UserEndpoints.CurrentUser(request, state, create: false);
            if (user == null) return Results.Unauthorized();
            lock (state.Lock)
            {
                var route = FindRoute(state, routeId);
                if (route == null) return Results.NotFound();
                var fans = route["favouriteof"].AsArray();
                var userId = (int)user["Id"];
                var fan = fans.FirstOrDefault(id => (int)id == userId);
                if (add && fan == null) fans.Add(userId);
                if (!add && fan != null) fans.Remove(fan);
                return Results.Ok();
            }
        }

        private static JsonObject FindRoute(ServerState state, string routeId) =>
            int.TryParse(routeId, out var id) ? state.Array("routes").FirstOrDefault(r => (int)r["id"] == id)?.AsObject() : null;

        /// <summary>The state keeps pictures as paths on this server (under /cdn).</summary>
        public static string Url(HttpRequest request, JsonNode path) => $"{request.Scheme}://{request.Host}{(string)path}";

        /// <summary>Without a sport filter every item suits.</summary>
        private static bool SuitsSport(JsonNode item, HttpRequest request) =>
            (request.Query["suitableforcycling"] != "1" || (bool)item["suitableforcycling"])
            && (request.Query["suitableforrunning"] != "1" || (bool)item["suitableforrunning"]);

        /// <summary>The route as the app reads it: its rating is the mean of the users' ratings, its favourite flag the user's.</summary>
        public static JsonObject RouteJson(JsonNode route, JsonObject user, HttpRequest request)
        {
            var json = route.DeepClone().AsObject();
            foreach (var field in InternalFields)
                json.Remove(field);
            json["videoscreen"] = Url(request, route["videoscreen"]);
            json["profile"] = Url(request, route["profile"]);
            var ratings = route["ratings"].AsObject().Select(r => (int)r.Value).ToList();
            json["rating"] = ratings.Count == 0 ? 0 : Math.Round(ratings.Average(), 2);
            json["isfavourite"] = user != null && route["favouriteof"].AsArray().Any(id => (int)id == (int)user["Id"]);
            return json;
        }
    }
}
