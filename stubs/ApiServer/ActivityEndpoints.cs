// Stand-in for the app's API: the upload of a ride's activity, kept for its user under the next
// activity id (and imported at once: its Sydenor points are added to the user's career); a malformed
// activity, or one of a route the server does not have, is refused. The route's best split times,
// each rider's best from the activities of the route.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class ActivityEndpoints
    {
        public static void Map(WebApplication app, ServerState state)
        {
            app.MapPost("/api/activity/upload", async (HttpRequest request) =>
            {
                var user = UserEndpoints.CurrentUser(request, state, create: false);
                if (user == null) return Results.Unauthorized();
                var form = await request.ReadFormAsync();
                lock (state.Lock)
                {
                    JsonObject activity;
                    int points;
                    try
                    {
                        activity = JsonNode.Parse(form["activity"].ToString()).AsObject();
                        var routeId = (int)activity["RouteId"];
                        points = (int)activity["SydenorPoints"];
                        if (!state.Array("routes").Any(r => (int)r["id"] == routeId) || (double)activity["MovingTime"] <= 0)
                            return Results.BadRequest("unknown route or no time");
                    }
                    catch (Exception)
                    {
                        return Results.BadRequest("malformed activity");
                    }

                    var id = (int)state.Data["nextActivityId"];
                    state.Data["nextActivityId"] = id + 1;
                    activity["Id"] = id;
                    activity["UserId"] = (int)user["Id"];
                    activity["UserName"] = (string)user["Username"];
                    activity["UserWeight"] = Number(user["Weight"]);
                    state.Array("activities").Add(activity);
                    if (state.Data["careers"][((int)user["Id"]).ToString()] is JsonObject career)
                        foreach (var field in new[] { "SydenorPointsOverall", "SydenorPointsSpendable" })
                            career[field] = (int)career[field] + points;
                    return UserEndpoints.Json(new JsonObject { ["id"] = id });
                }
            });

            // At the route's splits and its finish, as the route detail gives them.
            app.MapGet("/api/route/splitresults", (HttpRequest request) =>
            {
                if (!int.TryParse(request.Query["routeid"], out var routeId)) return Results.BadRequest("routeid missing");
                lock (state.Lock)
                {
                    var route = state.Array("routes").FirstOrDefault(r => (int)r["id"] == routeId);
                    if (route == null) return Results.NotFound();
                    return UserEndpoints.Json(new JsonArray(UpdateEndpoints.Splits(route).Append((double)route["length"]).Select(distance => (JsonNode)new JsonObject
                    {
                        ["distance"] = distance,
                        ["userresults"] = new JsonArray(BestTimes(state, routeId, distance).Select(a => (JsonNode)new JsonObject
                        {
                            ["userid"] = (int)a.Activity["UserId"],
                            ["username"] = (string)a.Activity["UserName"],
                            ["time"] = TimeSpan.FromSeconds(a.Seconds).ToString("c"),
                        }).ToArray()),
                    }).ToArray()));
                }
            });
        }

        /// <summary>Each rider's fastest activity of the route to the distance, with its seconds to it, fastest first.</summary>
        public static IEnumerable<(JsonNode Activity, int Seconds)> BestTimes(ServerState state, int routeId, double distance) =>
            state.Array("activities").Where(a => (int)a["RouteId"] == routeId)
                .Select(a => (Activity: a, Seconds: Array.FindIndex(Distances(a), d => d >= distance)))
                .Where(a => a.Seconds >= 0)
                .GroupBy(a => (int)a.Activity["UserId"], (_, rides) => rides.MinBy(a => a.Seconds))
                .OrderBy(a => a.Seconds);

        /// <summary>
        /// Metres from the start at each second of the activity: the sum of its speed samples (one a
        /// whole second), and its distance at the next second where they fall short of it (the ride's
        /// last part-second); without samples, its distance at an even pace over its moving time.
        /// </summary>
        public static double[] Distances(JsonNode activity)
        {
            var speeds = activity["Samples"]?["Speed"]?.AsArray();
            if (speeds == null)
            {
                var seconds = (int)Number(activity["MovingTime"]);
                return Enumerable.Range(0, seconds + 1).Select(i => Number(activity["Distance"]) * i / seconds).ToArray();
            }

            var distances = new double[speeds.Count + 1];
            for (var i = 0; i < speeds.Count; i++)
                distances[i + 1] = distances[i] + Number(speeds[i]);
            return Number(activity["Distance"]) > distances[^1] ? distances.Append(Number(activity["Distance"])).ToArray() : distances;
        }

        /// <summary>0 for a missing value and for one that is no number (a sample without a value is sent as "NaN").</summary>
        public static double Number(JsonNode value) => value?.GetValueKind() == JsonValueKind.Number ? value.Deserialize<double>() : 0;
    }
}
