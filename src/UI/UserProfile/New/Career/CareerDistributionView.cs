/*
 * Placeholder card that stands in for a career distribution chart. A comparison caption sits
 * top-left, a placeholder image fills the space below it, and an upper-cased coming-soon label is
 * centred over the whole card. Initialize sets a 512 × 240 reference size, which the parent screen
 * overrides only in width, so LayoutChildren derives every child size from the current Width and
 * Height.
 */
using Sydenor.UI.Factories;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career
{
    public class CareerDistributionView : UIView
    {
        public const int ReferenceWidth = 512;
        private const int SideInset = 24;
        public const int ReferenceHeight = 240;

        private UILabel comingSoonLabel;
        private UILabel comparisonLabel;
        private UIRawImage placeholderImage;
        
        protected override void Initialize()
        {
            base.Initialize();
            Size = new Vector2(ReferenceWidth, ReferenceHeight);

            placeholderImage = Create<UIRawImage>(transform);
            placeholderImage.name = nameof(placeholderImage);
            placeholderImage.Texture = Resources.Load<Texture2D>("Images/Career/DistributionPlaceholder");

            comingSoonLabel = LabelFactory.Create(transform, I18n.Other.Get("careerComingSoon").ToUpper(), 56, Fonts.Workouts.BarlowCondensed500);
            comingSoonLabel.name = nameof(comingSoonLabel);
            comingSoonLabel.Color = Colors.Gray;
            comingSoonLabel.HorizontalOverflow = HorizontalWrapMode.Overflow;

            comparisonLabel = LabelFactory.Create(transform, I18n.Other.Get("careerComparisonWithOthers"), 18, Fonts.Workouts.Roboto500);
            comparisonLabel.Color = Colors.DarkGray;
            comparisonLabel.name = nameof(comparisonLabel);
            comparisonLabel.Alignment = TextAnchor.MiddleLeft;
            comparisonLabel.HorizontalOverflow = HorizontalWrapMode.Overflow;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            
            // The caption wraps to the card width minus a 24-unit inset on each side and sits at
            // (24, 16).
            comparisonLabel.TrimSize(Width - 2 * SideInset);
            comparisonLabel.Position = new Vector2(SideInset, 16);
            
            placeholderImage.Width = Width - 2 * SideInset;
            // The image takes the height left after reserving 100 units and the caption. For
            // example, with height 240 and a 22-unit caption, the image is 118 tall.
            placeholderImage.Height = Height - 100 - comparisonLabel.Height;
            placeholderImage.Layout(0.5f, 0.5f, 0.5f, 0.5f, 0f, comparisonLabel.Height + 40, 0f, 0f);
            
            comingSoonLabel.TrimSize(Width - 2 * SideInset);
            // Centred on the card; created after the image, it is drawn over it.
            comingSoonLabel.Center = Size / 2f;
        }
    }
}
