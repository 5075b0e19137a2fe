using System;
using System.Linq;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Training;
using Sydenor.Backend.Training.Riders;
using Sydenor.Backend.Training.Riders.Settings;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;

namespace Sydenor.Backend.Activity
{
    /// <summary>
    /// Makes the activity of a finished ride from its main rider's values and samples.
    /// </summary>
    public static class ActivityBuilder
    {
        /// <summary>
        /// startTimeUtc: when the ride started (the total time runs from it to now); sydenorPoints: the
        /// points the ride earned, as shown to the user. The distance is the one ridden, also when the
        /// rider was moved along the route or rode it again.
        /// </summary>
        public static ActivityData Build(RouteTraining training, DateTime startTimeUtc, int sydenorPoints)
        {
            var rider = training.MainRider;
            return new ActivityData
            {
                Name = training.Name,
                RouteId = training.Route.Id,
                SportId = rider.Sport == SportProfile.Running ? ActivitySportId.ErgoRunning : ActivitySportId.ErgoCycling,
                StartTimeUtc = startTimeUtc,
                TotalTime = (DateTime.UtcNow - startTimeUtc).TotalSeconds,
                MovingTime = training.Time,
                Distance = rider.RiddenDistance,
                Climb = rider.Climb,
                Work = rider.Work,
                AveragePower = rider.SamplesBuffers[SydenorAttribute.Power].Average,
                SydenorPoints = sydenorPoints,
                Samples = rider.SamplesBuffers.ToDictionary(pair => pair.Key, pair => pair.Value.Samples.ToArray()),
            };
        }

        /// <summary>
        /// The user's rider of a saved activity, as it ended the ride: its samples, work and climb.
        /// </summary>
        public static RouteRider Rider(ActivityData activity, RouteDetailData route, UserData user)
        {
            var rider = new RouteRider(new RiderSettings
            {
                UserId = user.Id, UserName = user.Username, Gender = user.Gender, Ftp = user.Ftp, Weight = user.Weight,
                Sport = activity.SportId == ActivitySportId.ErgoRunning ? SportProfile.Running : SportProfile.Cycling, Route = route
            });
            foreach (var pair in activity.Samples)
                foreach (var value in pair.Value)
                    rider.SamplesBuffers[pair.Key].Add(value);
            rider.Work = activity.Work;
            rider.Climb = activity.Climb;
            return rider;
        }
    }
}
