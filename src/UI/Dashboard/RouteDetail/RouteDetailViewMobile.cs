/*
 * Mobile route detail that reuses the desktop version with the Change button. It rounds and masks
 * the background image, moves the progress bar into it, and after the base layout fixes the
 * heights at 290 and 230.
 */
namespace Sydenor.UI.Dashboard.RouteDetail
{
    public class RouteDetailViewMobile : RouteDetailViewDesktop
    {
        protected override void Initialize()
        {
            base.Initialize();
            
            // Rounded thumbnail corners
            backgroundImageView.MaskChildren = true;
            backgroundImageView.SetCornerRadius(16.0f);
            videoDownloadProgressBar.Parent = backgroundImageView.transform;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            Height = 290.0f;
            backgroundImageView.Height = 230.0f;
            routeVideo.Layout(0, 1, 0, 1, 23, 0, 0, 78);
            ChangeButton.Layout(1, 1, 1, 1, 0, 0, 25, 80);
            // The bar's top is 230 minus its own height, which puts it at the bottom edge of the
            // background image.
            videoDownloadProgressBar.Top = backgroundImageView.Height - videoDownloadProgressBar.Height;
        }
    }
}
