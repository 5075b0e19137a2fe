/*
 * Shows one achievement badge as a square logo with its completion date centered below it.
 * Initialize builds the logo and a hidden date label. Set fills both and shows the label, and
 * TrimHeight then sizes the view to fit the logo and label. The logo keeps the background tint
 * until its image finishes loading.
 */
using Sydenor.Backend.Career;
using Sydenor.UI.Common;
using Sydenor.UI.Factories;
using PeldaRia.UI;
using System;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career.Achievement
{
    public class AchievementBadgeView : UIView
    {
        public const int ReferenceWidth = 120;
        /// <summary>
        /// Passed to LabelFactory.Create as its size argument, and also used as the vertical gap
        /// between the logo's bottom and the label's top.
        /// </summary>
        private const int LabelOffset = 16;

        private UICachedRawImageView logoImage;
        private UILabel dateCompletedLabel;

        protected override void Initialize()
        {
            base.Initialize();

            BackgroundColor = Colors.Workouts.Surface;
            Width = ReferenceWidth;

            logoImage = UIRect.Create<UICachedRawImageView>(transform);
            logoImage.name = "logoImage";
            // Starting with the background tint makes the empty logo blend into the tile until an
            // image arrives.
            logoImage.Color = BackgroundColor;
            logoImage.Loaded = OnLogoImageLoaded;

            dateCompletedLabel = LabelFactory.Create(transform, LabelOffset, Fonts.Workouts.Roboto700);
            dateCompletedLabel.name = "dateCompletedLabel";
            dateCompletedLabel.Color = Colors.Workouts.White40;
            dateCompletedLabel.Hidden = true;
        }

        private void OnLogoImageLoaded()
        {
            // A white tint leaves the loaded texture's colors unchanged; if loading did not
            // succeed, the tile falls back to the plain background tint.
            logoImage.Color = logoImage.IsLoaded ? Color.white : BackgroundColor;
        }

        public void Set(string logoUrl, DateTime dateCompleted)
        {
            logoImage.Url = logoUrl;
            dateCompletedLabel.Text = CareerHelper.FormatDate(dateCompleted);
            // Trimming here keeps the label height current, because TrimHeight reads it.
            dateCompletedLabel.TrimSize();
            dateCompletedLabel.Hidden = false;

            NeedsLayoutChildren = true;
        }

        public void TrimHeight()
        {
            // Call this after Set, since it depends on the label's trimmed height; with width 120
            // and a 20-high label the result is 120 + 16 + 20 = 156.
            Height = Width + LabelOffset + dateCompletedLabel.Height;

            NeedsLayoutChildren = true;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            logoImage.Size = new Vector2(Width, Width);
            logoImage.CenterX = Width / 2;

            dateCompletedLabel.CenterX = logoImage.CenterX;
            dateCompletedLabel.Top = logoImage.Bottom + LabelOffset;
        }
    }
}
