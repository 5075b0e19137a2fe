using System.Collections.Generic;
using Sydenor.Backend.Api;

namespace Sydenor.Backend.Workout
{
    /// <summary>
    /// The workouts to choose from.
    /// </summary>
    public class ApiOperationGetWorkouts : ApiOperation<List<WorkoutData>>
    {
        protected override string Uri => "/workout/list";
    }
}
