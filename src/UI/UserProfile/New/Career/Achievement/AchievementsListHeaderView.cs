/*
 * Header for the achievements list: a back icon button, an uppercase localized title level with
 * it, and a description below. A click on the back button is forwarded to BackButtonAction.
 * Initialize runs one layout pass so the header's Height can end at the description's bottom.
 */
using Sydenor.UI.Factories;
using Sydenor.UI.Workout.Common;
using PeldaRia.UI;
using System;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career.Achievement
{
    public class AchievementsListHeaderView : UIView
    {
        /// <summary>
        /// Same value as the side inset of the achievement rows, so the header text starts where
        /// the first card column starts.
        /// </summary>
        private const int SideInset = 160;

        private UILabel titleLabel;
        private UILabel descriptionLabel;

        public UIIconButton BackButton;
        public Action BackButtonAction { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            BackButton = ButtonFactory.CreateIconButton(transform, Resources.Load<Sprite>("Images/Workouts/Icons/icon-back"));
            BackButton.name = "BackButton";
            // The property is read at click time, so BackButtonAction can be assigned or replaced
            // after Initialize; while it is null, a click does nothing.
            BackButton.OnClick.AddListener(() => BackButtonAction?.Invoke());

            titleLabel = LabelFactory.Create(transform, I18n.Other.Get("profileAchievementsTitle").ToUpper(), 80, Fonts.Workouts.BarlowCondensed600);
            titleLabel.name = "titleLabel";
            titleLabel.Color = Colors.Workouts.White;
            titleLabel.Alignment = TextAnchor.MiddleLeft;

            descriptionLabel = LabelFactory.Create(transform, I18n.Other.Get("achievementsDescription"), 18, Fonts.Workouts.Roboto400);
            descriptionLabel.name = "descriptionLabel";
            descriptionLabel.Color = Colors.Workouts.Light;
            descriptionLabel.Alignment = TextAnchor.MiddleLeft;

            // Laying out first gives descriptionLabel.Bottom a real value before Height is derived
            // from it; this uses whatever Width the view has at that point.
            LayoutChildren();
            Height = descriptionLabel.Bottom;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // The x center of 80 is half of SideInset, which centers the icon in the left margin.
            BackButton.CenterX = 80;
            BackButton.Top = 80;

            titleLabel.TrimSize();
            titleLabel.Left = SideInset;
            titleLabel.CenterY = BackButton.CenterY;

            // Half of the content width between the insets; at width 1920 this is (1920 - 320) / 2
            // = 800.
            descriptionLabel.TrimSize((Width - 2 * SideInset) / 2); //Two column layout
            descriptionLabel.Left = SideInset;
            descriptionLabel.Top = titleLabel.Bottom + 48;
        }
    }
}
