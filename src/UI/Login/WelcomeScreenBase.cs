using PeldaRia.UI;
using PeldaRia.UI.Controller;
using Sydenor.UI.Factories;
using Sydenor.UI.Login.SignUp;

namespace Sydenor.UI.Login
{
    /// <summary>
    /// Greets a user whose account is not set up yet, over the dashboard; Continue goes on to set it up.
    /// </summary>
    public abstract class WelcomeScreenBase : BaseSignUpScreen
    {
        protected UILabel titleLabel;
        protected UILabel textLabel;

        public UIButton ContinueButton { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            titleLabel = LabelFactory.Create(transform, I18n.Other.Get("welcomeTitle"), 36, Fonts.WorkSansBlack);
            titleLabel.Color = Colors.White;
            textLabel = LabelFactory.Create(transform, I18n.Other.Get("welcomeText"));
            textLabel.Color = Colors.White;
            textLabel.Alignment = UnityEngine.TextAnchor.UpperCenter;

            ContinueButton = CreateContinueButton(transform);
            ContinueButton.name = "ContinueButton";
            ContinueButton.OnClick.AddListener(Continue);
        }

        /// <summary>
        /// On to the form that sets the account up, the same form on every platform.
        /// </summary>
        protected virtual void Continue()
        {
            var screens = GetComponentInParent<ScreensController>();
            Close();
            screens.Push(UIRect.Create<EditUserProfileScreenMobile>());
        }

        /// <summary>
        /// The logo, title, text and button in a centred column of the given width.
        /// </summary>
        protected void LayoutColumn(float width)
        {
            SydenorLogoImage.Layout(.5f, 0f, .5f, 0f, 0f, 80);
            titleLabel.TrimSize(width);
            titleLabel.Layout(.5f, 0f, .5f, 0f, 0f, SydenorLogoImage.Bottom + 48);
            textLabel.TrimSize(width);
            textLabel.Layout(.5f, 0f, .5f, 0f, 0f, titleLabel.Bottom + 16);
            ContinueButton.Width = width;
            ContinueButton.Layout(.5f, 0f, .5f, 0f, 0f, textLabel.Bottom + 32);
        }
    }
}
