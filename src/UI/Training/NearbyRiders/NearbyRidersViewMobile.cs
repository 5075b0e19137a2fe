/*
 * Mobile version of the nearby riders list: four rows by default, with fewer rows at larger UI
 * scales.
 */
namespace Sydenor.UI.Training.NearbyRiders
{
    public class NearbyRidersViewMobile : NearbyRidersViewBase
    {
        protected override int DefaultItemDisplayLimit
        {
            get { return 4; }
        }
        
        public override int GetItemDisplayLimit(float globalScale)
        {
            // 1.1 gives 3 rows, and 1.2 and 1.3 both give 2. Any other exact or in-between scale
            // gives 4.
            return globalScale switch
            {
                1.0f => DefaultItemDisplayLimit,
                1.1f => DefaultItemDisplayLimit - 1,
                1.2f => DefaultItemDisplayLimit - 2,
                1.3f => DefaultItemDisplayLimit - 2,
                _ => DefaultItemDisplayLimit
            };
        }
    }
}
