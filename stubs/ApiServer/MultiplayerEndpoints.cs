// Stand-in for the multiplayer server (its client is stubs/MPCommon/Client.cs) and the API's server
// clock. A room is a route, a sport and a kind of ride; its riders poll a few times a second with their
// state and get the others' states and the split results back. A rider silent for 5 s is dropped.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class MultiplayerEndpoints
    {
        private const long DropAfterMs = 5000;

        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/api/multiplayer/time", () => UserEndpoints.Json(JsonValue.Create(Now(state))));

            // Where the multiplayer server is: this one.
            app.MapGet("/api/multiplayer/server", (HttpRequest request) => UserEndpoints.Json(new JsonObject
            {
                ["ConnectionString"] = $"{request.Scheme}://{request.Host}/mp"
            }));

            app.MapPost("/mp/exchange", async (HttpRequest request) =>
            {
                var message = (await JsonNode.ParseAsync(request.Body)).AsObject();
                lock (state.Lock)
                    return OldClient(state, (string)message["AppId"]) ? Results.StatusCode(426) : UserEndpoints.Json(Exchange(state, message));
            });
        }

        /// <summary>
        /// The server's clock in ms since 1970: the machine's, moved by the state's
        /// "serverClockOffsetSeconds" when a test sets it.
        /// </summary>
        internal static long Now(ServerState state) =>
            DateTimeOffset.UtcNow.AddSeconds(ActivityEndpoints.Number(state.Data["serverClockOffsetSeconds"])).ToUnixTimeMilliseconds();

        /// <summary>
        /// The riders on the route now: those riding in its ride rooms ("route/sport/0"), which Watch shows,
        /// and not silent for longer than a rider is kept; watchers send no state.
        /// </summary>
        public static int RidersCount(ServerState state, int routeId)
        {
            var now = Now(state);
            return ((JsonObject)state.Data["multiplayerRooms"] ?? new JsonObject())
                .Where(room => room.Key.StartsWith(routeId + "/") && room.Key.EndsWith("/0"))
                .SelectMany(room => room.Value["riders"].AsObject())
                .Count(rider => rider.Value["state"] != null && now - (long)rider.Value["seen"] <= DropAfterMs);
        }

        /// <summary>
        /// A client ("platform//version") older than the state's "multiplayerMinClientVersion", when a test sets it.
        /// </summary>
        private static bool OldClient(ServerState state, string appId) =>
            Version.TryParse((string)state.Data["multiplayerMinClientVersion"], out var min)
            && Version.TryParse(appId.Split("//").Last(), out var version) && version < min;

        private static JsonObject Exchange(ServerState state, JsonObject message)
        {
            var now = Now(state);
            var join = message["Join"];
            var rooms = (JsonObject)(state.Data["multiplayerRooms"] ??= new JsonObject());
            var key = $"{join["RouteId"]}/{join["Sport"]}/{join["Room"]}";
            var room = (JsonObject)(rooms[key] ??= new JsonObject { ["riders"] = new JsonObject(), ["splits"] = new JsonObject() });
            var riders = room["riders"].AsObject();
            var splits = room["splits"].AsObject();
            var session = (string)message["Session"];
            if ((bool)message["Leave"])
            {
                riders.Remove(session);
                return new JsonObject();
            }

            var me = (JsonObject)(riders[session] ??= new JsonObject { ["pending"] = new JsonArray() });
            me["seen"] = now;
            if (message["State"] is JsonObject riderState)
            {
                riderState = riderState.DeepClone().AsObject();
                riderState["Time"] = now;
                me["state"] = riderState;
            }

            // A split result replaces the rider's earlier one; every rider in the room gets the split's results.
            foreach (var result in message["SplitResults"].AsArray())
            {
                var index = result["SplitIndex"].ToString();
                var results = (JsonArray)(splits[index] ??= new JsonArray());
                foreach (var old in results.Where(r => (int)r["UserId"] == (int)result["UserId"]).ToList())
                    results.Remove(old);
                results.Add(result.DeepClone());
                foreach (var rider in riders.Select(r => r.Value))
                    rider["pending"].AsArray().Add(int.Parse(index));
            }
            foreach (var index in message["SplitRequests"].AsArray())
                me["pending"].AsArray().Add((int)index);

            foreach (var silent in riders.Where(r => now - (long)r.Value["seen"] > DropAfterMs).Select(r => r.Key).ToList())
                riders.Remove(silent);

            var answer = new JsonObject
            {
                ["Time"] = now,
                ["Riders"] = new JsonArray(riders.Where(r => r.Key != session && r.Value["state"] != null)
                    .Select(r => r.Value["state"].DeepClone()).ToArray()),
                ["SplitResults"] = new JsonArray(me["pending"].AsArray().Select(i => (int)i).Distinct()
                    .SelectMany(i => Ranked(splits[i.ToString()])).ToArray()),
                ["FinishConfirmed"] = (bool)message["Finish"]
            };
            me["pending"] = new JsonArray();
            return answer;
        }

        /// <summary>
        /// A split's results by time, each with its 1-based position.
        /// </summary>
        private static JsonNode[] Ranked(JsonNode results) =>
            (results?.AsArray() ?? new JsonArray()).OrderBy(r => (long)r["TimeMs"]).Select((r, i) =>
            {
                var ranked = r.DeepClone();
                ranked["Position"] = i + 1;
                return ranked;
            }).ToArray();
    }
}
