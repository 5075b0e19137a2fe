/*
 * Builds an About panel whose width and height are computed from its content, and keeps its update
 * area in step with an AboutScreenController. Awake adds the controller. Initialize creates every
 * child, widens the panel to fit the widest text, adds an update area only when the controller
 * reports update support, and then builds keyboard/gamepad navigation. Update polls the controller
 * each frame and shows one of the update widgets, rebuilding navigation when a button appears or
 * disappears. LayoutChildren places fixed-offset items at once and defers rows sized by layout
 * groups to the next frame. Subclasses supply the title view and may change the third-party row
 * and the navigation map.
 */
using System.Collections;
using Sydenor.Backend.Platform;
using Sydenor.UI.Common;
using Sydenor.UI.Common.Navigation;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Common.Title;
using Sydenor.UI.Factories;
using Sydenor.UI.Update;
using PeldaRia;
using PeldaRia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Menu
{
    /// <summary>
    /// Abstract because the title view differs per platform; subclasses must implement
    /// CreateTitleView and may override CreateThirdPartyLayout, CreateThirdPartyLinkLabel,
    /// SetupNavigation and LayoutChildren.
    /// </summary>
    public abstract class AboutScreenBase : ScreenWithBackground
    {
        /// <summary>
        /// Lower bound for the panel's content width; Initialize raises it to the widest measured
        /// label or row.
        /// </summary>
        private const int DefaultViewWidth = 500;
        /// <summary>
        /// Base content height; Initialize adds 50 to it when the update area is present.
        /// </summary>
        private const int DefaultViewHeight = 390;

        protected UIView background;
        protected TitleViewBase title;
        private UIImage logo;
        private UILabel developedTitleLabel;
        private UILabel companyLabel;

        private UILabel moreInfoTitleLabel;
        protected UILabel moreInfoLinkLabel;
        private UIRect moreInfo;
        private HorizontalLayoutGroup moreInfoLayout;

        private UILabel versionTitleLabel;
        private UILabel versionLabel;

        private Button linkButton;

        //update
        protected UIButton checkForUpdateButton;
        private UIRect updateCheckInProgress;
        private UIRect waitingIndicatorPlaceholder;
        private UIWaitingIndicatorView waitingIndicator;
        private UILabel updateCheckInProgressLabel;
        private UILabel upToDateLabel;
        private UIRect newVersionAvailable;
        protected UIButton updateButton;
        private UILabel newVersionLabel;

        //thirdparty
        protected UIRect thirdParty;
        protected HorizontalOrVerticalLayoutGroup thirdPartyLayout;
        private UILabel thirdPartyLibrariesLabel;
        protected UILabel thirdPartyLinkLabel;
        private Button thirdPartyButton;

        /// <summary>
        /// Added in Awake and read by Initialize, Update, LayoutChildren and subclass navigation,
        /// so it must exist before any of them runs.
        /// </summary>
        protected AboutScreenController controller;
        protected UINavigation navigation;

        /// <summary>
        /// Called once from Initialize before anything refers to title; the returned view must
        /// expose CloseButton, which SetupNavigation relies on.
        /// </summary>
        protected abstract TitleViewBase CreateTitleView();

        protected override void Awake()
        {
            base.Awake();
            controller = AddComponent<AboutScreenController>();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Running maximum of content widths; each measured element below replaces it only when
            // wider, so the result is the max of 500 and every measured width.
            float minViewWidth = DefaultViewWidth;
            // Stays 0 unless the update area is built, so the panel height is 390 or 440.
            var mountedBannerHeight = 0f;

            CloseOnEscape = true;

            background = UIRect.Create<UIView>(transform);
            background.SetCornerRadius(16);
            background.BackgroundColor = Colors.White15;

            title = CreateTitleView();
            // The title's close button closes this screen directly, the same as Escape through
            // CloseOnEscape.
            title.CloseButtonAction = Close;
            title.SetTitle(I18n.Other.Get("menuAbout"));

            logo = UIRect.Create<UIImage>(background.transform);
            logo.Size = new Vector2(224, 57);
            logo.Sprite = Resources.Load<Sprite>("Images/logoSydenorInverted");

            developedTitleLabel = LabelFactory.Create(background.transform, 25, Fonts.WorkSansBlack);
            developedTitleLabel.Color = Colors.White;
            developedTitleLabel.Text = I18n.Other.Get("aboutDevelopedByTitle");
            // TrimSize shrinks the label to its text before Width is read, so the comparison below
            // uses the real text width rather than a default size; the height is then forced to a
            // fixed row height.
            developedTitleLabel.TrimSize();
            developedTitleLabel.Height = 32;
            if (developedTitleLabel.Width > minViewWidth)
            {
                minViewWidth = developedTitleLabel.Width;
            }

            versionTitleLabel = LabelFactory.Create(background.transform, 25, Fonts.WorkSansBlack);
            versionTitleLabel.Color = Colors.White;
            versionTitleLabel.Text = I18n.Other.Get("aboutVersionNumberTitle");
            versionTitleLabel.TrimSize();
            versionTitleLabel.Height = 32;
            if (versionTitleLabel.Width > minViewWidth)
            {
                minViewWidth = versionTitleLabel.Width;
            }

            companyLabel = LabelFactory.Create(background.transform, 16, Fonts.WorkSansBold);
            companyLabel.Color = Colors.White;
            companyLabel.Text = I18n.Other.Get("aboutCompanyLabel");
            companyLabel.TrimSize();
            companyLabel.Height = 22;
            if (companyLabel.Width > minViewWidth)
            {
                minViewWidth = companyLabel.Width;
            }

            // ReSharper disable once UsePatternMatching
            moreInfo = UIRect.Create<UIRect>(background.transform);
            // The ContentSizeFitter plus HorizontalLayoutGroup make this row as wide as its two
            // labels plus 5 px spacing, so the row needs no manual sizing.
            var moreInfoRect = moreInfo.AddComponent<ContentSizeFitter>();
            moreInfoRect.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            moreInfoRect.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            moreInfoLayout = moreInfo.AddComponent<HorizontalLayoutGroup>();
            moreInfoLayout.spacing = 5;

            moreInfoTitleLabel = LabelFactory.Create(moreInfo.transform, 16, Fonts.WorkSansBold);
            moreInfoTitleLabel.Color = Colors.White;
            moreInfoTitleLabel.Text = I18n.Other.Get("aboutMoreInfoTitle");

            moreInfoLinkLabel = LabelFactory.Create(moreInfo.transform, 16, Fonts.WorkSansBold);
            moreInfoLinkLabel.Color = Colors.White50;
            moreInfoLinkLabel.Text = I18n.Other.Get("aboutMoreInfoLink");
            // Text is not clickable unless it is a raycast target, so this is needed for the
            // Button below to receive clicks.
            moreInfoLinkLabel.TextComponent.raycastTarget = true;
            // In the Lorvavo build the more-info label gets no Button, so clicking it does nothing.
            if (!BuildConfig.IsLorvavoApp)
            {
                linkButton = moreInfoLinkLabel.AddComponent<Button>();
                linkButton.onClick.AddListener(AboutScreenController.OpenSydenorWeb);
            }

            // Added in both builds, whether or not a Button exists on the label.
            moreInfoLinkLabel.AddComponent<MouseOverPointer>();

            if (moreInfo.Width > minViewWidth)
            {
                minViewWidth = moreInfo.Width;
            }

            // ReSharper disable once UsePatternMatching
            thirdParty = UIRect.Create<UIRect>(background.transform);
            var thirdPartyRect = thirdParty.AddComponent<ContentSizeFitter>();
            thirdPartyRect.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            thirdPartyRect.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // Virtual hook; the base version adds a HorizontalLayoutGroup to thirdParty, so the
            // title label below, parented to thirdPartyLayout.transform, lands inside the
            // thirdParty row.
            thirdPartyLayout = CreateThirdPartyLayout();
            thirdPartyLayout.spacing = 5;

            thirdPartyLibrariesLabel = LabelFactory.Create(thirdPartyLayout.transform, 16, Fonts.WorkSansBold);
            thirdPartyLibrariesLabel.Color = Colors.White;
            thirdPartyLibrariesLabel.Text = I18n.Other.Get("aboutThirdPartyTitle");

            // Parented to thirdParty directly, then filled and made clickable by the overridable
            // CreateThirdPartyLinkLabel.
            thirdPartyLinkLabel = LabelFactory.Create(thirdParty.transform, 16, Fonts.WorkSansBold);
            thirdPartyLinkLabel.Color = Colors.White50;
            CreateThirdPartyLinkLabel();
            if (thirdParty.Width > minViewWidth)
            {
                minViewWidth = thirdParty.Width;
            }

            versionLabel = LabelFactory.Create(background.transform, 16, Fonts.WorkSansBlack);
            versionLabel.Color = Colors.White;
            // Shows the platform's version string including the build number; its width also
            // counts toward the panel width.
            versionLabel.Text = PlatformMethods.GetApplicationVersionWithBuild();
            versionLabel.TrimSize();
            versionLabel.Height = 22;
            if (versionLabel.Width > minViewWidth)
            {
                minViewWidth = versionLabel.Width;
            }

            // Created before the optional update area so SetupNavigation at the end of Initialize
            // can use it.
            navigation = AddComponent<UINavigation>();

            // When the controller has no updater, none of the update fields are created and remain
            // null, which is why Update and LayoutChildren return or skip on the same check.
            if (controller.UpdateSupported)
            {
                mountedBannerHeight = 50;
                checkForUpdateButton = ButtonFactory.CreateGreen(background.transform,
                    I18n.Other.Get("aboutCheckForUpdateButton"));
                // Starts a forced check; Update then hides this button while the check runs.
                checkForUpdateButton.OnClick.AddListener(controller.ForceCheckForUpdate);

                updateCheckInProgress = UIRect.Create<UIRect>(background.transform);
                updateCheckInProgress.Size = new Vector2(background.Width, 44);
                updateCheckInProgress.AddComponent<ContentSizeFitter>().horizontalFit =
                    ContentSizeFitter.FitMode.PreferredSize;
                var layout = updateCheckInProgress.AddComponent<HorizontalLayoutGroup>();
                // Without this the group would stretch children to fill its width; turning it off
                // keeps the 33 x 33 placeholder at its own size.
                layout.childControlWidth = false;
                layout.spacing = 5;

                waitingIndicatorPlaceholder = UIRect.Create<UIRect>(updateCheckInProgress.transform);
                waitingIndicatorPlaceholder.Size = new Vector2(33, 33);
                // Created without the transform argument and attached to the placeholder through
                // SetTarget; shown once here, after which its visibility follows
                // updateCheckInProgress.Active in Update.
                waitingIndicator = UIRect.Create<UIWaitingIndicatorView>();
                waitingIndicator.SetTarget(waitingIndicatorPlaceholder);
                waitingIndicator.BackgroundColor = Colors.Clear;
                waitingIndicator.Show();

                updateCheckInProgressLabel = LabelFactory.Create(updateCheckInProgress.transform, 16, Fonts.WorkSansBold);
                updateCheckInProgressLabel.Text = I18n.Other.Get("aboutCheckForUpdateLabel");

                upToDateLabel = LabelFactory.Create(background.transform, 19, Fonts.WorkSansBlack);
                upToDateLabel.Text = I18n.Other.Get("aboutApplicationUpToDateLabel");
                upToDateLabel.Color = Colors.White;
                upToDateLabel.TrimSize();
                upToDateLabel.Height = 44;
                // The up-to-date message is the only update text that can widen the panel.
                if (upToDateLabel.Width > minViewWidth)
                {
                    minViewWidth = upToDateLabel.Width;
                }

                newVersionAvailable = UIRect.Create<UIRect>(background.transform);
                newVersionAvailable.Size = new Vector2(background.Width, 44);
                newVersionAvailable.AddComponent<ContentSizeFitter>().horizontalFit =
                    ContentSizeFitter.FitMode.PreferredSize;
                var newVersionAvailableLayout = newVersionAvailable.AddComponent<VerticalLayoutGroup>();
                // Keeps the vertical group from resizing the label and update button heights, so
                // they keep their own heights.
                newVersionAvailableLayout.childControlHeight = false;
                newVersionAvailableLayout.spacing = 5;

                newVersionLabel = LabelFactory.Create(newVersionAvailable.transform, 16, Fonts.WorkSansBold);
                newVersionLabel.Color = Colors.White;
                newVersionLabel.Text = I18n.Other.Get("aboutNewVersionAvailableLabel");

                updateButton = ButtonFactory.CreateGreen(newVersionAvailable.transform, I18n.General.Get("updateButton"));
                updateButton.OnClick.AddListener(controller.OpenUpdateScreenOrStore);
            }

            // 32 px is added to the content width for side margins; e.g. with the widest label at
            // 612 px and updates supported, the panel is 644 x 440, and with everything narrower
            // than 500 and no updates it is 532 x 390.
            background.Size = new Vector2(minViewWidth + 32, DefaultViewHeight + mountedBannerHeight);

            // Runs last because the navigation map refers to the buttons created above.
            SetupNavigation();
        }

        /// <summary>
        /// Override to lay the third-party row out differently; the returned group gets 5 px
        /// spacing in Initialize.
        /// </summary>
        protected virtual HorizontalOrVerticalLayoutGroup CreateThirdPartyLayout()
        {
            return thirdParty.AddComponent<HorizontalLayoutGroup>();
        }

        /// <summary>
        /// Fills the third-party link label; the raycast target and Button make it open the
        /// third-party page when clicked.
        /// </summary>
        protected virtual void CreateThirdPartyLinkLabel()
        {
            thirdPartyLinkLabel.Text = I18n.Other.Get("aboutThirdPartyLabel");
            thirdPartyLinkLabel.TextComponent.raycastTarget = true;
            thirdPartyButton = thirdPartyLinkLabel.AddComponent<Button>();
            thirdPartyButton.onClick.AddListener(AboutScreenController.OpenThirdPartyLibraries);

            thirdPartyLinkLabel.AddComponent<MouseOverPointer>();
        }

        /// <summary>
        /// Turns the controller's polled flags into visibility of the update widgets on every
        /// frame.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (!controller.UpdateSupported)
            {
                return;
            }

            var wasActive = checkForUpdateButton.Active;
            // Hidden while a check runs and once update info has been downloaded; e.g. after a
            // check finds a new version the button stays hidden and newVersionAvailable is shown
            // instead.
            checkForUpdateButton.Active = controller.UpdateSupported && !controller.UpdateCheckInProgress &&
                                          !controller.UpdateDownloaded;
            // Each visibility change is passed on so a subclass navigation map that depends on
            // which button is shown can be rebuilt.
            CheckUpdateNavigation(wasActive, checkForUpdateButton.Active);

            updateCheckInProgress.Active = controller.UpdateCheckInProgress;
            // Up-to-date and new-version are mutually exclusive, both require downloaded update
            // info, and both are hidden before any check has completed.
            upToDateLabel.Active = controller.IsApplicationUpToDate && controller.UpdateDownloaded;

            wasActive = newVersionAvailable.Active;
            newVersionAvailable.Active = !controller.IsApplicationUpToDate && controller.UpdateDownloaded;
            CheckUpdateNavigation(wasActive, newVersionAvailable.Active);
        }

        /// <summary>
        /// Rebuilds navigation only when a button's visibility actually changes, so the map is not
        /// cleared and rebuilt on every frame.
        /// </summary>
        private void CheckUpdateNavigation(bool wasActive, bool isActive)
        {
            if (wasActive == isActive)
            {
                return;
            }

            SetupNavigation();
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            title.Width = Width;
            // Title spans the full screen width at the top.
            title.Layout(Widget.HCenter, Widget.Top);

            background.Layout(Widget.HCenter, Widget.VCenter, Widget.AutoSize, Widget.VCenter, 0, 0, 0, 100);

            // The logo, developed-by title and company label sit at fixed offsets of 32, 120 and
            // 175 px from the panel top.
            logo.Layout(Widget.HCenter, Widget.Top, null, null, 0, 32);
            developedTitleLabel.Layout(Widget.HCenter, Widget.Top, Widget.AutoSize, Widget.Top, 0, 120);
            companyLabel.Layout(Widget.HCenter, Widget.Top, Widget.AutoSize, Widget.Top, 0, 175);
            // Only centred here; the vertical position of both version labels is set in
            // LayoutInNextFrame from the third-party row's bottom.
            versionTitleLabel.Layout(Widget.HCenter, Widget.Top);

            versionLabel.Layout(Widget.HCenter, Widget.Top);

            if (controller.UpdateSupported)
            {
                // Trims the labels inside layout groups so the groups measure them at their text
                // size before their rows are placed.
                updateCheckInProgressLabel.TrimSize();
                newVersionLabel.TrimSize();
                checkForUpdateButton.Layout(Widget.HCenter, Widget.Bottom, Widget.AutoSize, Widget.Bottom, 0, null,
                    null, 16);
                upToDateLabel.Layout(Widget.HCenter, Widget.Bottom, Widget.AutoSize, Widget.Bottom, 0, null, null, 16);
            }

            // Every LayoutChildren call starts a new coroutine to finish the layout one frame
            // later.
            StartCoroutine(LayoutInNextFrame());
        }

        /// <summary>
        /// Waits one frame so the sizes driven by ContentSizeFitter and the layout groups have been
        /// computed before these rows are centred and stacked.
        /// </summary>
        IEnumerator LayoutInNextFrame()
        {
            yield return null;
            moreInfo.Layout(Widget.HCenter, Widget.Top, null, null, 0, 215);
            thirdParty.Layout(Widget.HCenter, Widget.Top, null, null, 0, 252);
            // Must follow the thirdParty layout because it chains off that row's bottom: the
            // version title sits 18 px below it and the version number 5 px below the title.
            versionTitleLabel.Top = thirdParty.Bottom + 18;
            versionLabel.Top = versionTitleLabel.Bottom + 5;

            if (controller.UpdateSupported)
            {
                // The new-version row sits 40 px above the panel bottom, while the in-progress row
                // shares the 16 px bottom slot with the check button and up-to-date label, only
                // one of which is visible at a time.
                newVersionAvailable.Layout(Widget.HCenter, Widget.Bottom, Widget.AutoSize, Widget.Bottom,
                    null, null, null, 40);
                updateCheckInProgress.Layout(Widget.HCenter, Widget.Bottom, Widget.AutoSize, Widget.Bottom, 0, null,
                    null, 16);
            }
        }

        /// <summary>
        /// Base map holds only the title's close button as default; does nothing while the
        /// navigation component is disabled.
        /// </summary>
        protected virtual void SetupNavigation()
        {
            if (!navigation.enabled)
            {
                return;
            }

            navigation.Clear();

            var closeButton = navigation.Add(title.CloseButton.ButtonComponent);
            navigation.Default = closeButton;

            navigation.UpdateTopology();
        }
    }
}
