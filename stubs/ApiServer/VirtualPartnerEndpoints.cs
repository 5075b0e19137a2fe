// Stand-in for the app's API: the virtual partners of a route (the activities of it), searched by user
// name, sorted by name or duration and paged, and the ride of each.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class VirtualPartnerEndpoints
    {
        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/api/route/virtualpartners", (HttpRequest request) =>
            {
                var q = request.Query;
                if (!int.TryParse(q["routeid"], out var routeId)) return Results.BadRequest("routeid missing");
                var offset = int.TryParse(q["offset"], out var o) ? o : 0;
                var limit = int.TryParse(q["limit"], out var l) ? l : 100;
                string name = q["username"];
                lock (state.Lock)
                {
                    var partners = state.Array("activities").Where(a => (int)a["RouteId"] == routeId
                        && (string.IsNullOrEmpty(name) || ((string)a["UserName"]).Contains(name, StringComparison.OrdinalIgnoreCase)))
                        .Select(a => (JsonNode)new JsonObject
                        {
                            ["activityid"] = (int)a["Id"],
                            ["username"] = (string)a["UserName"],
                            ["duration"] = ActivityEndpoints.Number(a["MovingTime"]),
                            ["averagepowerperkg"] = ActivityEndpoints.Number(a["AveragePower"]) / Weight(a),
                        });
                    partners = Sort(Sort(partners, q["sortduration"], p => (double)p["duration"]), q["sortusername"], p => (string)p["username"]);
                    return UserEndpoints.Json(new JsonArray(partners.Skip(offset).Take(limit).ToArray()));
                }
            });

            // The partner rides where the activity was at each second.
            app.MapGet("/api/route/virtualpartner/activity", (HttpRequest request) =>
            {
                if (!int.TryParse(request.Query["activityid"], out var activityId)) return Results.BadRequest("activityid missing");
                lock (state.Lock)
                {
                    var activity = state.Array("activities").FirstOrDefault(a => (int)a["Id"] == activityId);
                    if (activity == null) return Results.NotFound();
                    return UserEndpoints.Json(new JsonObject
                    {
                        ["userweight"] = Weight(activity),
                        ["distances"] = new JsonArray(ActivityEndpoints.Distances(activity).Select(d => (JsonNode)d).ToArray())
                    });
                }
            });
        }

        /// <summary>The rider's weight; 75 kg, as the app's riders, when the user gave none.</summary>
        private static double Weight(JsonNode activity)
        {
            var weight = ActivityEndpoints.Number(activity["UserWeight"]);
            return weight > 0 ? weight : 75;
        }

        private static System.Collections.Generic.IEnumerable<JsonNode> Sort<T>(System.Collections.Generic.IEnumerable<JsonNode> items, string order, Func<JsonNode, T> key) =>
            order == "asc" ? items.OrderBy(key) : order == "desc" ? items.OrderByDescending(key) : items;
    }
}
