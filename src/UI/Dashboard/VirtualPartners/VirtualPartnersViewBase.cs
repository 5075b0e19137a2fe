/*
 * Base for a rounded dashboard card with a heading, a live-rider row (icon, count and label), a
 * watch button, and a waiting indicator over the card. Initialize builds the children and shows
 * the indicator right away. SetRidersCount writes the count, asks for a new layout and hides the
 * indicator, so the indicator stays until the first count arrives. LayoutChildren pins the heading
 * to the top-left and the rider row to the bottom. Subclasses add content through the protected
 * fields.
 */
using Sydenor.UI.Common;
using PeldaRia;
using PeldaRia.UI;
using PeldaRia.UI.Util;
using UnityEngine;

namespace Sydenor.UI.Dashboard.VirtualPartners
{
    public abstract class VirtualPartnersViewBase : UIView
    {
        const string LiveRacersIconPath = "Images/Icons/icon-racer";

        public UIButton WatchButton { get; private set; }

        UILabel currentlyOnRouteLabel;
        /// <summary>
        /// Protected so that subclasses can relabel these views or line up their own rows with
        /// them.
        /// </summary>
        protected UILabel liveRacersValueLabel;
        protected UIImage liveRacersImage;
        protected UILabel liveRacersLabel;
        protected UIWaitingIndicatorView waitingIndicatorView;

        protected override void Initialize()
        {
            base.Initialize();

            BackgroundColor = Colors.Black80;
            SetCornerRadius(16);

            currentlyOnRouteLabel = Factories.LabelFactory.Create(transform, I18n.Dashboard.Get("virtualPartnersCurrentlyOnTheRoute"), 25, FontTypeFace.Proportional);
            currentlyOnRouteLabel.name = "currentlyOnRouteLabel";
            currentlyOnRouteLabel.Alignment = TextAnchor.MiddleLeft;
            currentlyOnRouteLabel.Color = Colors.White;

            liveRacersImage = UIRect.Create<UIImage>(transform);
            liveRacersImage.name = "liveRacersImage";
            liveRacersImage.Sprite = Resources.Load<Sprite>(LiveRacersIconPath);
            liveRacersImage.Size = new Vector2(20, 20);
            liveRacersImage.Color = Colors.LightGray;

            liveRacersValueLabel = Factories.LabelFactory.Create(transform, 19, Fonts.WorkSansBlack);
            liveRacersValueLabel.name = "liveRacersValueLabel";
            liveRacersValueLabel.Color = Colors.White;
            liveRacersValueLabel.Text = "0";

            liveRacersLabel = Factories.LabelFactory.Create(transform, I18n.Dashboard.Get("virtualPartnersLiveRiders"), 19, Fonts.WorkSansBlack);
            liveRacersLabel.name = "liveRacersLabel";
            liveRacersLabel.Color = Colors.LightGray;
            liveRacersLabel.Alignment = TextAnchor.MiddleLeft;

            WatchButton = Factories.ButtonFactory.CreateWhite25(transform, I18n.Dashboard.Get("watchButton"));
            WatchButton.name = "WatchButton";
            // On Windows, or when the build config flag is set, the button is only hidden; it
            // still exists and keeps its position, which subclasses read.
            if (UIScreenUtil.Platform() == SystemPlatform.Windows || BuildConfig.IsLorvavoApp) {
                WatchButton.Hidden = true;
            }

            waitingIndicatorView =  UIRect.Create<UIWaitingIndicatorView>(transform);
            waitingIndicatorView.name = "waitingIndicatorView";
            waitingIndicatorView.SetTarget(this);
            // Stays visible until SetRidersCount hides it.
            ShowWaitingIndicator(true);
        }
        
        public void ShowWaitingIndicator(bool show)
        {
            if (show) {
                waitingIndicatorView.Show();
            } else {
                waitingIndicatorView.Hide();
            }
        }

        /// <summary>
        /// The base ignores virtualPartners; subclasses use it.
        /// </summary>
        public virtual void SetRidersCount(int liveRiders, int virtualPartners = 0)
        {
            liveRacersValueLabel.Text = liveRiders.ToString();
            NeedsLayoutChildren = true;
            ShowWaitingIndicator(false);
        }
        
 
        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            currentlyOnRouteLabel.TrimSize();
            // The heading sits 24 units from the card's left and top edges.
            currentlyOnRouteLabel.Layout(0, 0, 0, 0, 24, 24, 0, 0);

            liveRacersLabel.TrimSize();
            // The icon is centered 32 units from the left, with its bottom 28 units above the
            // card's bottom. The count starts at 62, and the label follows 8 units after the
            // count's trimmed width.
            liveRacersImage.CenterX = 32;
            liveRacersImage.Bottom = Height - 28;

            liveRacersValueLabel.TrimSize();
            liveRacersValueLabel.CenterY = liveRacersImage.CenterY;
            liveRacersValueLabel.Left = 62;

            liveRacersLabel.CenterY = liveRacersValueLabel.CenterY;
            liveRacersLabel.Left = liveRacersValueLabel.Right + 8;

            WatchButton.CenterY = liveRacersLabel.CenterY;
            // The watch button's right edge is 24 units from the card's right edge, centered on
            // the rider row.
            WatchButton.Right = Width - 24;
        }
    }
}
