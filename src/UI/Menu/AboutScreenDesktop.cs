/*
 * Desktop About screen: uses the desktop title view and replaces the base navigation with a
 * vertical chain from the close button through the more-info link and third-party link to
 * whichever update button is visible.
 */
using Sydenor.UI.Common.Navigation;
using Sydenor.UI.Common.Title;
using Sydenor.UI.Common.Widgets;
using PeldaRia.UI;
using UnityEngine.UI;

namespace Sydenor.UI.Menu
{
    public class AboutScreenDesktop: AboutScreenBase
    {
        protected override TitleViewBase CreateTitleView()
        {
            var titleView = UIRect.Create<TitleViewDesktop>(transform);
            
            return titleView;
        }
        
        protected override void SetupNavigation()
        {
            if (!navigation.enabled)
            {
                return;
            }
            
            navigation.Clear();
            
            var closeButton = navigation.Add(title.CloseButton.ButtonComponent);
            var moreInfo = navigation.Add(moreInfoLinkLabel.GetComponent<Button>());
            var thirdParty = navigation.Add(thirdPartyLinkLabel.GetComponent<Button>());
            
            Node updateButtonNode = null;
            if (controller.UpdateSupported)
            {
                // Only one update button is linked, matching the one Update shows; the base class
                // rebuilds this map when that choice changes.
                updateButtonNode = checkForUpdateButton.Active
                    ? navigation.Add(checkForUpdateButton.ButtonComponent)
                    : navigation.Add(updateButton.ButtonComponent);
            }
            
            closeButton.Down(moreInfo);
            moreInfo.Up(closeButton).Down(thirdParty);
            thirdParty.Up(moreInfo).Down(updateButtonNode);
            // Pressing Right from the update button returns to the close button at the top of the
            // chain.
            updateButtonNode?.Up(thirdParty)?.Right(closeButton);
                
            navigation.Default = closeButton;

            navigation.UpdateTopology();
        }
    }
}
