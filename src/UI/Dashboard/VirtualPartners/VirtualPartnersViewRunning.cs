/*
 * Running card, identical to the base except that the live count is labeled as runners.
 */
namespace Sydenor.UI.Dashboard.VirtualPartners
{
    public class VirtualPartnersViewRunning : VirtualPartnersViewBase
    {
        protected override void Initialize()
        {
            base.Initialize();

            liveRacersLabel.Text = I18n.Dashboard.Get("virtualPartnersLiveRunners");
        }
    }
}
