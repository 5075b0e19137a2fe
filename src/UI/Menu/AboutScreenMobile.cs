/*
 * Mobile About screen: uses the mobile title view and, after the base layout, moves the panel to
 * the top of the screen directly below the title.
 */
using Sydenor.UI.Common.Title;
using PeldaRia.UI;

namespace Sydenor.UI.Menu
{
    public class AboutScreenMobile: AboutScreenBase
    {
        protected override TitleViewBase CreateTitleView()
        {
            return UIRect.Create<TitleViewMobile>(transform);
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            background.Layout(Widget.HCenter, Widget.Top, null, null, 0, title.GetHeight());
        }
    }
}
