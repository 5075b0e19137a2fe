namespace Sydenor.Backend.Workout
{
    public class WorkoutIntervalData
    {
        /// <summary>
        /// Seconds.
        /// </summary>
        public double Duration;

        /// <summary>
        /// The target power as a share of the rider's FTP (1 is the FTP).
        /// </summary>
        public double Power;
    }
}
