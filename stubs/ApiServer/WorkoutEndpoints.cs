// Stand-in for the app's API: the workouts, each a name, intervals of a duration (seconds) and a
// target power (a share of the FTP), and its recommended route.
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    public static class WorkoutEndpoints
    {
        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/api/workout/list", () =>
            {
                lock (state.Lock)
                    return UserEndpoints.Json(state.Array("workouts").DeepClone());
            });
        }
    }
}
