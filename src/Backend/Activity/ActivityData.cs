using System;
using System.Collections.Generic;

namespace Sydenor.Backend.Activity
{
    /// <summary>
    /// A recorded activity (a ride or a run).
    /// </summary>
    public class ActivityData
    {
        /// <summary>
        /// The server's id; 0 until it was uploaded.
        /// </summary>
        public int Id;

        /// <summary>
        /// The id in the user's storage (users/&lt;user id&gt;/activities/&lt;LocalId&gt;); 0 until saved.
        /// </summary>
        public int LocalId;

        public string Name;
        public int RouteId;
        public ActivitySportId SportId;
        public DateTime StartTimeUtc;

        /// <summary>
        /// Seconds from the start to the end, pauses included.
        /// </summary>
        public double TotalTime;

        /// <summary>
        /// Seconds ridden, without the pauses.
        /// </summary>
        public double MovingTime;

        /// <summary>
        /// Metres.
        /// </summary>
        public double Distance;

        /// <summary>
        /// Metres climbed.
        /// </summary>
        public double Climb;

        /// <summary>
        /// Joules.
        /// </summary>
        public double Work;

        /// <summary>
        /// Of the ride's samples; NaN without any.
        /// </summary>
        public double AveragePower;

        public int SydenorPoints;

        /// <summary>
        /// Each value of the ride once a second (NaN where there was none).
        /// </summary>
        public Dictionary<SydenorAttribute, double[]> Samples;
    }
}
