/*
 * Builds a rounded black card that shows the user's avatar, name, a round settings button and an
 * optional career row (badge, level number and level name). Initialize creates all child views
 * once. SetUserData and SetCareerData fill them in and ask for a new layout, and LayoutChildren
 * places everything relative to the avatar at the top-left inset. The view listens to
 * MediaCache.ItemRefreshed from Awake until OnDestroy and reassigns the avatar URL when that URL's
 * cached item is refreshed. Settings clicks go out through the SettingsButtonClicked action.
 */
using UnityEngine;
using Sydenor.UI.Common.Avatar;
using Sydenor.UI.Common;
using Sydenor.Backend.Http;
using PeldaRia.UI;
using Sydenor.UI.Factories;

namespace Sydenor.UI.Dashboard.User
{
    public class UserView : UIView
    {
        /// <summary>
        /// Gap from the card's left and top edges to the avatar, and from the right edge to the
        /// settings circle.
        /// </summary>
        const float Inset = 20;

        const int CareerLogoSize = 24;
        const int AvatarSize = 56;
        const int SettingsButtonSize = 23;
        const int SettingsButtonBackgroundSize = 36;
        const string SettingsIconPath = "Images/Icons/icon-cog";

        AvatarView avatarImageView;
        UICachedRawImageView careerLogo;
        UILabel nameLabel;
        UILabel careerLevelLabel;
        UILabel careerLevelNameLabel;
        UIView settingsButtonBackground;

        /// <summary>
        /// Kept from SetUserData so refresh events can be matched against it.
        /// </summary>
        string avatarUrl;

        public UIButton SettingsButton { get; private set; }
        /// <summary>
        /// Read when the click happens, so it may be set or replaced after Initialize; while it is
        /// null, clicks do nothing.
        /// </summary>
        public System.Action SettingsButtonClicked { get; set; }

        protected override void Awake()
        {
            base.Awake();

            // Paired with the removal in OnDestroy, so a destroyed view stops getting refresh
            // callbacks.
            MediaCache.ItemRefreshed += MediaCache_ItemRefreshed;
        }

        protected override void Initialize()
        {
            base.Initialize();

            BackgroundColor = Colors.Black;
            SetCornerRadius(16);

            avatarImageView = UIRect.Create<AvatarView>(transform, "avatarImageView");
            avatarImageView.BorderWidth = 0;
            avatarImageView.Size = new Vector2(AvatarSize, AvatarSize);

            nameLabel = Factories.LabelFactory.Create(transform, 25, Fonts.WorkSansBlack);
            nameLabel.name = "nameLabel";
            nameLabel.Size = new Vector2(216f, 26f);
            nameLabel.Color = Colors.White;
            nameLabel.ResizeTextForBestFit = true;
            nameLabel.ResizeTextMaxSize = 25;
            nameLabel.ResizeTextMinSize = 19;
            nameLabel.Alignment = TextAnchor.MiddleLeft;

            settingsButtonBackground = UIRect.Create<UIView>(transform);
            settingsButtonBackground.name = "settingsButtonBackground";
            settingsButtonBackground.Size = new Vector2(SettingsButtonBackgroundSize, SettingsButtonBackgroundSize);
            // Half of the 36-unit side, 18, turns the background into a circle.
            settingsButtonBackground.SetCornerRadius(SettingsButtonBackgroundSize / 2);
            settingsButtonBackground.BackgroundColor = Colors.White25;

            // The button is a child of the circle, so centering it in LayoutChildren puts the cog
            // in the middle of that circle.
            SettingsButton = ButtonFactory.Create(settingsButtonBackground.transform, string.Empty, Resources.Load<Sprite>(SettingsIconPath), Factories.ButtonSize.Plain, Factories.ButtonStyle.Round);
            SettingsButton.name = "SettingsButton";
            SettingsButton.BackgroundColor = Colors.Clear;
            SettingsButton.Size = new Vector2(SettingsButtonSize, SettingsButtonSize);
            SettingsButton.Image.Size = SettingsButton.Size;
            SettingsButton.Image.Color = Colors.White;
            // The lambda looks up SettingsButtonClicked on every click instead of capturing its
            // value now.
            SettingsButton.OnClick.AddListener(() => SettingsButtonClicked?.Invoke());
            
            careerLogo = UIRect.Create<UICachedRawImageView>(transform, "careerLogo");
            // Loaded recolors the badge once its texture arrives. The direct call that follows
            // puts the badge in its not-loaded state until then.
            careerLogo.Loaded = UpdateCareerLevelImageColor;
            UpdateCareerLevelImageColor();
            careerLogo.Size = new Vector2(CareerLogoSize, CareerLogoSize);
            // Tinted with the card color so an unloaded badge blends into the background.
            careerLogo.Color = BackgroundColor;

            careerLevelLabel = Factories.LabelFactory.Create(transform, 19, Fonts.WorkSansBold);
            careerLevelLabel.name = "careerLevelLabel";

            careerLevelNameLabel = Factories.LabelFactory.Create(transform, 16, Fonts.WorkSansBold);
            careerLevelNameLabel.name = "careerLevelNameLabel";
            careerLevelNameLabel.Color = Colors.White;
        }

        /// <summary>
        /// A loaded badge gets a white tint, which leaves its texture unchanged. Otherwise the
        /// texture is cleared and the badge is tinted with the card color, so no stale image shows.
        /// </summary>
        void UpdateCareerLevelImageColor()
        {
            if (careerLogo.IsLoaded) {
                careerLogo.Color = Color.white;
            } else {
                careerLogo.Texture = null;
                careerLogo.Color = BackgroundColor;
            }
        }

        /// <summary>
        /// The URL is stored before UpdateAvatar so that later cache refreshes can be compared with
        /// it.
        /// </summary>
        public void SetUserData(string username, string avatarUrl)
        {
            this.avatarUrl = avatarUrl;
            UpdateAvatar();
            nameLabel.Text = username;
            NeedsLayoutChildren = true;
        }

        void UpdateAvatar()
        {
            avatarImageView.Url = avatarUrl;
        }

        /// <summary>
        /// Unhides the career row first, since an earlier HideCareerInfo(true) may have hidden it.
        /// The new badge URL is set before recoloring.
        /// </summary>
        public void SetCareerData(string careerBadgeUrl, int careerLevel, string careerLevelName, Color careerLevelColor)
        {
            HideCareerInfo(false);
            careerLogo.Url = careerBadgeUrl;
            UpdateCareerLevelImageColor();
            careerLevelLabel.Text = careerLevel.ToString();
            careerLevelLabel.Color = careerLevelColor;
            careerLevelNameLabel.Text = careerLevelName;
            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Passing true hides the badge, level number and level name; passing false shows them.
        /// </summary>
        public void HideCareerInfo(bool hide)
        {
            careerLogo.Hidden = hide;
            careerLevelLabel.Hidden = hide;
            careerLevelLabel.Hidden = hide;
            careerLevelNameLabel.Hidden = hide;
        }

        void MediaCache_ItemRefreshed(object sender, MediaCacheEventArgs e)
        {
            // Refreshes of other cached items are ignored.
            if (e.Url == avatarUrl) {
                UpdateAvatar();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            MediaCache.ItemRefreshed -= MediaCache_ItemRefreshed;
        }

        /// <summary>
        /// Order matters: the name and the career row read the avatar's edges, so the avatar has to
        /// be placed first.
        /// </summary>
        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            avatarImageView.Position = new Vector2(Inset, Inset);

            // The name and the career row share a left edge 10 units right of the avatar: 20 + 56
            // + 10 = 86.
            nameLabel.Left = avatarImageView.Right + 10;
            nameLabel.Top = avatarImageView.Top;

            // Vertically centered on the avatar, with its right edge Inset from the card's right
            // edge.
            settingsButtonBackground.CenterY = avatarImageView.CenterY;
            settingsButtonBackground.Right = Width - Inset;
            SettingsButton.Size = new Vector2(SettingsButtonSize, SettingsButtonSize);
            // Resets the button size and then centers it inside its circular parent.
            SettingsButton.Layout(0.5f, 0.5f, 0.5f, 0.5f, 0, 0, 0, 0);

            careerLogo.Left = avatarImageView.Right + 10;
            // The name is top-aligned and the career row bottom-aligned with the 56-unit avatar,
            // which stacks them.
            careerLogo.Bottom = avatarImageView.Bottom;

            // TrimSize runs before centering so that CenterY uses the text's real height. The
            // level name then starts 16 units after the number.
            careerLevelLabel.TrimSize();
            careerLevelLabel.CenterY = careerLogo.CenterY;
            careerLevelLabel.Left = careerLogo.Right;

            careerLevelNameLabel.TrimSize();
            careerLevelNameLabel.CenterY = careerLogo.CenterY;
            careerLevelNameLabel.Left = careerLevelLabel.Right + 16;
        }
    }
}
