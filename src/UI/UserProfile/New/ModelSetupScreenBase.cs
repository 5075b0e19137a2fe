using System;
using System.Linq;
using Caliburn.Micro;
using PeldaRia.UI;
using Sydenor.Backend.User;
using Sydenor.UI.Common;
using Sydenor.UI.Factories;
using Sydenor.UI.UserProfile.New.Career;
using Sydenor.UI.Workout.Common;
using Sydenor.Utils;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New
{
    /// <summary>
    /// The appearance settings of the user's rider: a back arrow, the title, the model as the
    /// avatar card shows it and a skin and a jersey colour slider, which recolour the model at
    /// once. Save stores the colours on the user's account; leaving without it keeps the old look.
    /// </summary>
    public class ModelSetupScreenBase : BaseWorkoutScreen
    {
        private UIIconButton backButton;
        private UILabel titleLabel;
        private AvatarView avatarView;
        private UIColorSlider skinColorSlider;
        private UIColorSlider jerseyColorSlider;
        private UIButton saveButton;
        // What Save stores: the user's own colours until a slider moves.
        private string skinColor;
        private string jerseyColor;

        public override string DisplayName => I18n.Other.Get("profileAppearanceSettings");

        public static UIScreen CreateScreen() => Create<ModelSetupScreenBase>();

        protected override void Initialize()
        {
            base.Initialize();

            CloseOnEscape = true;

            backButton = ButtonFactory.CreateIconButton(transform, Resources.Load<Sprite>(BackButtonPath));
            backButton.name = "BackButton";
            backButton.OnClick.AddListener(Close);

            titleLabel = LabelFactory.Create(transform, DisplayName.ToUpper(), 80, Fonts.Workouts.BarlowCondensed600);
            titleLabel.name = "titleLabel";
            titleLabel.Color = Colors.Workouts.White;

            avatarView = Create<AvatarView>(transform);
            avatarView.AppearanceSettingsButton.Hidden = true;

            skinColorSlider = CreateColorSlider("skinColorSlider");
            skinColorSlider.SetGradient(Colors.SkinColors, Colors.SkinColors.Select((color, i) => (float)i / (Colors.SkinColors.Length - 1)).ToArray());
            jerseyColorSlider = CreateColorSlider("jerseyColorSlider");

            saveButton = ButtonFactory.Workouts.CreateJonquil(transform, I18n.Other.Get("save"), null, ButtonSize.Plain, ButtonFactory.Workouts.ButtonStyle.Plain);
            saveButton.name = "SaveButton";
            saveButton.OnClick.AddListener(Save);
        }

        protected override void Start()
        {
            base.Start();

            var user = IoC.Get<IUserManager>().GetUser();
            skinColor = user.SkinColor;
            jerseyColor = user.JerseyColor;
            SetColor(skinColorSlider, skinColor, color =>
            {
                avatarView.SetModelSkinColor(color);
                skinColor = ColorUtils.ToHex(color);
            });
            SetColor(jerseyColorSlider, jerseyColor, color =>
            {
                avatarView.SetModelJerseyColor(color);
                jerseyColor = ColorUtils.ToHex(color);
            });
        }

        private UIColorSlider CreateColorSlider(string name)
        {
            var slider = Create<UIColorSlider>(transform, name);
            slider.Size = new Vector2(640f, 40f);
            slider.HandleSize = 40f;
            slider.BackgroundThickness = 16f;
            return slider;
        }

        /// <summary>
        /// A slider stops on its gradient's colours only: it follows the colour as it can, and the
        /// model and Save keep the user's own until the slider moves.
        /// </summary>
        private static void SetColor(UIColorSlider slider, string hex, Action<Color> colorChanged)
        {
            // The slider has its gradient, and so can take a colour, after its first layout.
            slider.LayoutChildrenIfNeeded();
            slider.ColorValue = ColorUtils.FromHex(hex);
            slider.ColorChanged = colorChanged;
        }

        private void Save()
        {
            IoC.Get<IUserManager>().Save(user =>
            {
                user.SkinColor = skinColor;
                user.JerseyColor = jerseyColor;
            });
            Close();
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            backButton.CenterX = 80f;
            backButton.CenterY = topBar.Bottom + 120f;

            titleLabel.TrimSize();
            titleLabel.Left = 160f;
            titleLabel.CenterY = backButton.CenterY;

            avatarView.Left = 160f;
            avatarView.Top = topBar.Bottom + 208f;

            skinColorSlider.Left = avatarView.Right + 160f;
            skinColorSlider.Top = avatarView.Top + 160f;
            jerseyColorSlider.Left = skinColorSlider.Left;
            jerseyColorSlider.Top = skinColorSlider.Bottom + 96f;
            saveButton.Left = skinColorSlider.Left;
            saveButton.Top = jerseyColorSlider.Bottom + 96f;
        }
    }
}
