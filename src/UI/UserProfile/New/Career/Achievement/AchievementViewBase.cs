/*
 * Abstract clickable card for achievement entries: a rounded surface with a fixed 160-square logo
 * near the top and a centered name label below it. Subclasses fill the card through Set(BaseData).
 * This base handles building the children, tinting the logo on load, and laying them out. The name
 * label is re-fitted to the card width on every layout pass.
 */
using Sydenor.Backend.Storage;
using Sydenor.UI.Common;
using Sydenor.UI.Factories;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career.Achievement
{
    public abstract class AchievementViewBase : UIButton
    {
        private const int LogoSize = 160;
        /// <summary>
        /// Horizontal padding kept on each side of the name label; it is also passed to
        /// LabelFactory.Create.
        /// </summary>
        protected const int Inset = 24;

        protected UICachedRawImageView logo;
        protected UILabel achievementNameLabel;

        public abstract void Set(BaseData data);

        protected override void Initialize()
        {
            base.Initialize();

            BackgroundColor = Colors.Workouts.Surface;
            SetCornerRadius(16);

            logo = UIRect.Create<UICachedRawImageView>(transform);
            logo.name = "logo";
            logo.Color = BackgroundColor;
            logo.Size = new Vector2(LogoSize, LogoSize);
            logo.Loaded = OnLogoLoaded;

            achievementNameLabel = LabelFactory.Create(transform, Inset, Fonts.Workouts.Roboto700);
            achievementNameLabel.name = "achievementNameLabel";
            achievementNameLabel.Color = Colors.Workouts.White;
            achievementNameLabel.Alignment = TextAnchor.MiddleCenter;
        }

        private void OnLogoLoaded()
        {
            // White shows the loaded texture as is; otherwise the logo keeps the card's background
            // tint.
            logo.Color = logo.IsLoaded ? Color.white : BackgroundColor;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            logo.CenterX = Width / 2;
            logo.Top = 40;

            // Fits the label to at most the card width minus both insets, so a 240-wide card gives
            // 240 - 48 = 192.
            achievementNameLabel.TrimSize(Width - Inset * 2);
            achievementNameLabel.CenterX = logo.CenterX;
            achievementNameLabel.Top = logo.Bottom + 16;
        }
    }
}
