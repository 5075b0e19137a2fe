/*
 * Mobile tutorial view that narrows the info panel to 410 with a 16-point description font. When
 * the focused view sits inside a scroll view, the content is scrolled to bring that view to the
 * start. The overlay is then placed at the scroll view's position, and the info panel goes to the
 * right of it. A ChallengesViewMobile step is refocused on its first challenge view.
 * LayoutChildren repeats this on every layout pass so that the overlay and panel follow size
 * changes.
 */
namespace Sydenor.UI.Dashboard.Tutorial
{
    public class TutorialViewMobile : TutorialViewBase
    {
        private const int MobileInfoViewWidth = 410;

        protected override void Initialize()
        {
            base.Initialize();
            InfoView.ViewWidth = MobileInfoViewWidth;
            InfoView.DescriptionFontSize = 16;
        }

        public override void FocusChanged(TutorialStep tutorialStep)
        {
            if (tutorialStep.View == null)
            {
                // A step without a view clears the highlight overlay.
                overlayView.Clear();
            }
            else
            {
                // Replace scroll position to view leftmost part
                var scrollView = tutorialStep.View.GetComponentInParent<PeldaRia.UI.UIScrollView>();
                if (scrollView != null)
                {
                    // Shifting the content by the view's negative Left brings the view to the
                    // scroll view's origin.
                    scrollView.Content.Left = -tutorialStep.View.Left;
                    var challengesView = tutorialStep.View as Challenge.ChallengesViewMobile;
                    if (challengesView != null)
                    {
                        // This changes the step itself, so later calls, including layout,
                        // highlight the first challenge and not the whole list.
                        tutorialStep.View = challengesView.GetFirstChallengeView();
                    }

                    // Because the content was just scrolled, the highlight uses the scroll view's
                    // position together with the focused view's size and corner radius.
                    overlayView.Set(scrollView.Position, tutorialStep.View.Size,
                        tutorialStep.View.CornerRadius);
                }
                else
                {
                    overlayView.Set(tutorialStep.View);
                }
            }

            base.FocusChanged(tutorialStep);
        }

        /// <summary>
        /// Views inside a scroll view put the panel to the right. Otherwise the exact runtime type
        /// decides: UserView goes below and a plain UIView goes above. A subclass of UIView that is
        /// not UserView throws ArgumentException.
        /// </summary>
        protected override InfoViewLocation GetInfoViewLocation(PeldaRia.UI.UIView focusedView)
        {
            if (focusedView.GetComponentInParent<PeldaRia.UI.UIScrollView>() != null)
            {
                return InfoViewLocation.Right;
            }

            var type = focusedView.GetType();
            if (type == typeof(User.UserView))
            {
                return InfoViewLocation.Bottom;
            }
            else if (type == typeof(PeldaRia.UI.UIView))
            {
                return InfoViewLocation.Top;
            }
            throw new System.ArgumentException($"Unexpected view type {type}");
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            if (currentStep == null)
                return;

            // Recalculate step focus
            FocusChanged(currentStep);

            if (currentStep.View != null)
            {
                var location = GetInfoViewLocation(currentStep.View);
                var scrollView = currentStep.View.GetComponentInParent<PeldaRia.UI.UIScrollView>();
                if (scrollView == null)
                {
                    return;
                }

                if (location == InfoViewLocation.Right)
                {
                    // The panel's left edge is the scroll view's x plus the view's width plus 38.
                    // For example, x 100 and width 300 give 438.
                    var horizontalOffset = scrollView.Position.x + currentStep.View.Width;
                    const float InfoViewOffset = 38.0f;
                    InfoView.Top = scrollView.Top;
                    InfoView.Left = horizontalOffset + InfoViewOffset;
                    // The pointer is drawn on the panel's left side, toward the highlighted view.
                    InfoView.LayoutPointer(TutorialInfoView.PointerLocation.Left);
                }
            }
        }
    }
}
