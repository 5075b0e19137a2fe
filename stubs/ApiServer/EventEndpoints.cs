// Stand-in for the app's API: the online races and group rides (the state's "events"), each starting
// again every "everyseconds" on the server's clock so that its next start always lies ahead, and
// joining one, whose "password", if it has one, must be given.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class EventEndpoints
    {
        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/api/event/list", (HttpRequest request) =>
            {
                lock (state.Lock)
                {
                    var now = MultiplayerEndpoints.Now(state);
                    return UserEndpoints.Json(new JsonArray(state.Array("events").Where(e => (string)e["sport"] == request.Query["sport"]).Select(e =>
                    {
                        var every = (long)e["everyseconds"] * 1000;
                        var json = e.DeepClone().AsObject();
                        json.Remove("password");
                        json.Remove("everyseconds");
                        json["protected"] = e["password"] != null;
                        json["starttime"] = DateTimeOffset.FromUnixTimeMilliseconds((now + every - 1) / every * every).UtcDateTime.ToString("o");
                        json["routename"] = state.Array("routes").FirstOrDefault(r => (int)r["id"] == (int)e["routeid"])?["name"]?.DeepClone();
                        return (JsonNode)json;
                    }).OrderBy(e => (string)e["starttime"]).ToArray()));
                }
            });

            app.MapPost("/api/event/join", async (HttpRequest request) =>
            {
                if (UserEndpoints.CurrentUser(request, state, create: false) == null) return Results.Unauthorized();
                var form = await request.ReadFormAsync();
                lock (state.Lock)
                {
                    var found = state.Array("events").FirstOrDefault(e => e["id"].ToString() == form["eventid"]);
                    if (found == null) return Results.NotFound();
                    return found["password"] == null || (string)found["password"] == form["password"] ? Results.Ok() : Results.StatusCode(403);
                }
            });
        }
    }
}
