using System.Collections.Generic;
using System.Linq;

namespace Sydenor.Backend.Workout
{
    /// <summary>
    /// A workout of the API: its intervals, ridden one after the other, and the route recommended
    /// for it.
    /// </summary>
    public class WorkoutData
    {
        public int Id;
        public string Name;
        public int RouteId;
        public List<WorkoutIntervalData> Intervals = new List<WorkoutIntervalData>();

        /// <summary>
        /// Seconds.
        /// </summary>
        public double Duration => Intervals.Sum(i => i.Duration);

        /// <summary>
        /// Seconds from the workout's start to the end of the interval.
        /// </summary>
        public double GetIntervalEnd(int index) => Intervals.Take(index + 1).Sum(i => i.Duration);

        /// <summary>
        /// The interval ridden at the time (seconds from the start); Intervals.Count after the last.
        /// </summary>
        public int GetIntervalIndex(double time)
        {
            var index = 0;
            while (index < Intervals.Count && GetIntervalEnd(index) <= time)
                index++;
            return index;
        }
    }
}
