/*
 * Desktop version of the nearby riders list: nine rows by default, with fewer rows at larger UI
 * scales.
 */
namespace Sydenor.UI.Training.NearbyRiders
{
    public class NearbyRidersViewDesktop : NearbyRidersViewBase
    {
        protected override int DefaultItemDisplayLimit
        {
            get { return 9; }
        }

        public override int GetItemDisplayLimit(float globalScale)
        {
            // Only exact scale values match. 1.1 gives 7 rows, then one fewer per step down to 3
            // at 1.5. Any other scale, including values between the steps, gives 9.
            return globalScale switch
            {
                1.0f => DefaultItemDisplayLimit,
                1.1f => DefaultItemDisplayLimit -2,
                1.2f => DefaultItemDisplayLimit - 3,
                1.3f => DefaultItemDisplayLimit - 4,
                1.4f => DefaultItemDisplayLimit - 5,
                1.5f => DefaultItemDisplayLimit - 6,
                _ => DefaultItemDisplayLimit
            };
        }
    }
}
