/*
 * An abstract dashboard card that shows one recommended route: a title and a reason line above a
 * rounded, clickable tile. The tile holds a thumbnail, two shade overlays, a tinted altitude
 * profile, a country flag, the route name, the distance and the climb. Initialize builds this
 * hierarchy once, and SetRoute relies on it having run, since it uses RouteButton. SetRoute and
 * SetRecommendationReason only fill in data and raise NeedsLayoutChildren, so LayoutChildren can
 * then size and place the children around the new text. A click anywhere on the tile passes the
 * route id from the latest SetRoute to RouteClickedAction.
 */
using System;
using Sydenor.Backend.Route.Recommendation;
using Sydenor.UI.Common;
using Sydenor.UI.Factories;
using Sydenor.Utils;
using PeldaRia.UI;
using PeldaRia.Utils.Units;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Dashboard.RecommendedRoutes
{
    /// <summary>
    /// Subclasses inherit the whole card; they add no layout that this base class depends on.
    /// </summary>
    public abstract class RecommendedRouteViewBase : UIView
    {
        private UILabel titleLabel;
        private UIView routeView;
        private UILabel routeNameLabel;
        private UIImageLabel routeLengthLabel;
        private UIImageLabel routeClimbLabel;
        /// <summary>
        /// Parent of every element on the tile, so the overlays, profile, flag and labels are
        /// positioned relative to the thumbnail rather than to the card.
        /// </summary>
        private UICachedRawImageView routeVideoImage;
        private UIImage overlayTop;
        private UIImage overlayBottom;

        private const string RouteLengthIcon = "Images/Icons/icon-dist";
        private const string RouteClimbIcon = "Images/Icons/icon-asc";
        private const string RoutePlaceholder = "Images/RoutePlaceholder";
        private const string RouteOverlayTop = "Images/Icons/shadow-change-route-box";
        private const string RouteOverlayBottom = "Images/Icons/shadow-bottom-change-route-box";
        
        public Button RouteButton { get; private set; }
        /// <summary>
        /// Read only when a click happens, so it can be assigned before or after SetRoute; if it is
        /// null, a click does nothing.
        /// </summary>
        public Action<int> RouteClickedAction { get; set; }
        private CountryFlagImage flagImage;
        private UICachedRawImageView routeAltitudeProfileImage;
        private UILabel recommendationReasonLabel;

        protected override void Initialize()
        {
            base.Initialize();
            // The card background is drawn behind both the title area and the tile.
            BackgroundColor = Colors.Black80;

            // The 25 passed here is the only font setting on this label; the reason label below
            // uses the factory default.
            titleLabel = LabelFactory.Create(transform, 25);
            titleLabel.name = nameof(titleLabel);
            titleLabel.Color = Colors.White;
            titleLabel.Size = new Vector2(260, 45);
            titleLabel.Alignment = TextAnchor.MiddleLeft;

            recommendationReasonLabel = LabelFactory.Create(transform);
            recommendationReasonLabel.name = nameof(recommendationReasonLabel);
            recommendationReasonLabel.Color = Colors.White;
            recommendationReasonLabel.Alignment = TextAnchor.MiddleLeft;
            recommendationReasonLabel.Size = new Vector2(260, 20);
            
            // The tile is a separate view so that masking, rounded corners and the click handler
            // apply only to it and not to the title text.
            routeView = UIRect.Create<UIView>(transform, "routeView");
            routeView.Size = new Vector2(220, 98);
            // Masking together with the 16-unit radius clips the thumbnail and everything parented
            // to it to the rounded shape.
            routeView.MaskChildren = true;
            routeView.SetCornerRadius(16.0f);
            // The Button sits on the tile itself, so any click inside the tile area counts as a
            // click on the route.
            RouteButton = routeView.AddComponent<UnityEngine.UI.Button>();
            routeView.AddComponent<MouseOverPointer>();

            routeVideoImage = UIRect.Create<UICachedRawImageView>(routeView.transform, "routeVideoImage");
            // The thumbnail is sized from the tile only here; LayoutChildren takes its width and
            // height from routeVideoImage when it sizes the overlays and the name label.
            routeVideoImage.Size = routeView.Size;
            // Until SetRoute supplies a URL, the tile shows this placeholder texture.
            routeVideoImage.Texture = Resources.Load<Texture2D>(RoutePlaceholder);
            
            overlayTop = UIRect.Create<UIImage>(routeVideoImage.transform, "overlayTop");
            overlayTop.Sprite = Resources.Load<Sprite>(RouteOverlayTop);

            overlayBottom = UIRect.Create<UIImage>(routeVideoImage.transform, "overlayBottom");
            overlayBottom.Sprite = Resources.Load<Sprite>(RouteOverlayBottom);

            routeAltitudeProfileImage = UIRect.Create<UICachedRawImageView>(routeVideoImage.transform, "routeAltitudeProfileImage");
            routeAltitudeProfileImage.BackgroundColor = Colors.Clear;
            // Yellow at alpha 0.8 is used as the tint, so the altitude profile lets the thumbnail
            // show through slightly.
            var imageColor = Colors.Yellow;
            imageColor.a = 0.8f;
            routeAltitudeProfileImage.Color = imageColor;
            routeAltitudeProfileImage.Tinted = true;

            flagImage = UIRect.Create<CountryFlagImage>(routeVideoImage.transform, "flagImage");
            flagImage.Size = new Vector2(24, 16);

            routeNameLabel = LabelFactory.Create(routeVideoImage.transform);
            routeNameLabel.name = nameof(routeNameLabel);
            routeNameLabel.Color = Colors.White;
            routeNameLabel.Alignment = TextAnchor.MiddleLeft;
            routeNameLabel.ResizeTextForBestFit = true;
            routeNameLabel.ResizeTextMaxSize = 16;
            routeNameLabel.ResizeTextMinSize = 12;
            routeNameLabel.HorizontalOverflow = HorizontalWrapMode.Wrap;
            routeNameLabel.VerticalOverflow = VerticalWrapMode.Truncate;

            routeLengthLabel = ImageLabelFactory.Create(routeVideoImage.transform);
            routeLengthLabel.name = nameof(routeLengthLabel);
            routeLengthLabel.Sprite = Resources.Load<Sprite>(RouteLengthIcon);
            // The icon is drawn at half its native size; for example, a 40 by 40 sprite is shown
            // at 20 by 20. The climb icon below does the same.
            routeLengthLabel.Image.Size = routeLengthLabel.Image.NativeSize / 2.0f;
            routeLengthLabel.Image.Color = Colors.White;
            routeLengthLabel.Label.Color = Colors.White;
            routeLengthLabel.Space = 5.0f;
            routeLengthLabel.Label.FontSize = 16;

            routeClimbLabel = ImageLabelFactory.Create(routeVideoImage.transform);
            routeClimbLabel.name = nameof(routeClimbLabel);
            routeClimbLabel.Sprite = Resources.Load<Sprite>(RouteClimbIcon);
            routeClimbLabel.Image.Size = routeClimbLabel.Image.NativeSize / 2.0f;
            routeClimbLabel.Image.Width = routeClimbLabel.Image.Width;
            routeClimbLabel.Image.PreserveAspect = false;
            routeClimbLabel.Image.Color = Colors.White;
            routeClimbLabel.Label.Color = Colors.White;
            routeClimbLabel.Space = 5.0f;
            routeClimbLabel.Label.FontSize = 16;
        }

        public void SetRoute(int routeId, string videoImageUrl, string altitudeProfileUrl, string routeName, 
            string countryCode, double length, double climb, UnitSystem unitSystem)
        {
            // Earlier listeners are removed first, so a click reports only the route id set last.
            RouteButton.onClick.RemoveAllListeners();
            // The lambda captures this call's routeId. RouteClickedAction is looked up only when
            // the click happens.
            RouteButton.onClick.AddListener(() => 
            {
                RouteClickedAction?.Invoke(routeId);
            });
            
            // Both image views receive only URLs here; the views do their own loading, and the
            // altitude profile is drawn over the thumbnail.
            routeVideoImage.Url = videoImageUrl;
            routeAltitudeProfileImage.Url = altitudeProfileUrl;
            flagImage.CountryCode = countryCode;
            routeNameLabel.Text = routeName;

            // Distance and climb are formatted for the caller's unit system, so switching units
            // needs another SetRoute call.
            routeLengthLabel.Text = Units.FormatDistance(length, unitSystem);
            routeClimbLabel.Text = Units.FormatClimb(climb, unitSystem);

            // The new text changes label sizes, so the next layout pass must trim them and
            // position them again.
            NeedsLayoutChildren = true;
        }

        public void SetRecommendationReason(RecommendationType reason)
        {
            // Title and reason come from the same recommendation type; Unknown or any unlisted
            // value clears both labels.
            titleLabel.Text = GetTitleLabelString(reason);
            recommendationReasonLabel.Text = GetRecommendationReasonString(reason);
            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Looks up a localized string in the Dashboard table for Challenge and Online; any other
        /// value gives an empty string.
        /// </summary>
        private string GetRecommendationReasonString(RecommendationType reason)
        {
            switch (reason)
            {
                case RecommendationType.Challenge:
                    return I18n.Dashboard.Get("recommendedRouteReasonChallengeLabel");
                case RecommendationType.Online:
                    return I18n.Dashboard.Get("recommendedRouteReasonOnlineLabel");
                case RecommendationType.Unknown:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Same mapping pattern as the reason text but with title keys; any value other than
        /// Challenge and Online gives an empty title.
        /// </summary>
        private string GetTitleLabelString(RecommendationType reason)
        {
            switch (reason)
            {
                case RecommendationType.Challenge:
                    return I18n.Dashboard.Get("recommendedRouteTitleRoutes");
                case RecommendationType.Online:
                    return I18n.Dashboard.Get("recommendedRouteTitleRecommended");
                case RecommendationType.Unknown:
                default:
                    return string.Empty;
            }
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            
            titleLabel.Layout(0, 0, 0, 0, 167, 20, 0, 0);
            // routeView is called with the same arguments as titleLabel except 90 in place of 20.
            routeView.Layout(0, 0, 0, 0, 167, 90, 0, 0);

            // Both overlays take the thumbnail's full width and half its height. They differ only
            // in the second and fourth Layout arguments (0 versus 1).
            overlayTop.Width = routeVideoImage.Width;
            overlayTop.Height = routeVideoImage.Height / 2.0f;
            overlayTop.Layout(0.5f, 0.0f, 0.5f, 0.0f, 0, 0, 0, 0);

            overlayBottom.Width = routeVideoImage.Width;
            overlayBottom.Height = routeVideoImage.Height / 2.0f;
            overlayBottom.Layout(0.5f, 1.0f, 0.5f, 1.0f, 0, 0, 0, 0);

            // The altitude profile uses the same size and the same Layout arguments as
            // overlayBottom, so both occupy the same area of the thumbnail.
            routeAltitudeProfileImage.Width = routeVideoImage.Width;
            routeAltitudeProfileImage.Height = routeVideoImage.Height / 2.0f;
            routeAltitudeProfileImage.Layout(0.5f, 1.0f, 0.5f, 1.0f, 0, 0, 0, 0);
            
            flagImage.Layout(0.0f, 1.0f, 0.0f, 1.0f, 16, 0, 0, 16);
            
            // The name's width budget is the thumbnail width minus the flag and 42 units of
            // spacing. With the 220-unit width set in Initialize and the 24-unit flag, the name
            // gets 154 units and best-fit shrinks its text between 16 and 12.
            routeNameLabel.TrimSize(routeVideoImage.Width - flagImage.Width - 32.0f - 10.0f);
            routeNameLabel.Height = 38;
            // The name starts 16 units right of the flag and is centered vertically on it, so the
            // flag must already be laid out.
            routeNameLabel.Left = flagImage.Right + 16.0f;
            routeNameLabel.CenterY = flagImage.CenterY;

            // Both labels are trimmed before positioning, because the climb label's Left depends
            // on the length label's trimmed Right.
            routeLengthLabel.TrimSize();
            routeClimbLabel.TrimSize();
            
            routeLengthLabel.Layout(0, 0, 0, 0, 16, 16, 0, 0);
            routeClimbLabel.CenterY = routeLengthLabel.CenterY;
            // The climb label follows the distance label with a 10-unit gap, on the same vertical
            // center.
            routeClimbLabel.Left = routeLengthLabel.Right + 10;

            recommendationReasonLabel.TrimSize();
            recommendationReasonLabel.Left = titleLabel.Left;
            // The reason line starts 5 units above the title's bottom edge, so titleLabel must be
            // laid out earlier in this method.
            recommendationReasonLabel.Top = titleLabel.Bottom - 5;
        }
    }
}
