/*
 * Builds a profile screen with two parts: a left column holding the back button, the user name and
 * the avatar, and a vertical scroll view holding the points, friends, career, achievements and
 * settings panels. ProfileScreen creates these views in Initialize and positions them in
 * LayoutChildren. ProfileScreenController is added to the same GameObject in Awake; it reads user,
 * career and challenge data from managers resolved through IoC and passes it to the screen through
 * the Set* methods. Career data that is not ready yet shows a loading indicator until refreshed
 * messages arrive, and data still missing after that shows an error view with a retry button.
 * ProfileScreenWithNavigation adds a directional focus graph and rebuilds it whenever the loading
 * or error state changes.
 */
using Caliburn.Micro;
using PeldaRia.UI;
using PeldaRia.UI.Controller;
using Sydenor.Backend.Career;
using Sydenor.UI.Factories;
using Sydenor.UI.UserProfile.New.Career;
using Sydenor.UI.UserProfile.New.Career.Achievement;
using Sydenor.UI.UserProfile.New.Info;
using Sydenor.UI.UserProfile.New.Settings;
using Sydenor.UI.Workout.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.UserProfile.New
{
    /// <summary>
    /// Initialize binds several view callbacks to methods of the controller created in Awake.
    /// Creating those delegates needs a non-null controller, so the controller must exist before
    /// Initialize runs.
    /// </summary>
    public class ProfileScreen : BaseWorkoutScreen
    {
        /// <summary>
        /// Both widths are converted with FromReferenceWidth in LayoutChildren. The left width
        /// sizes the title and the avatar, and the right width sizes every panel in the scroll
        /// view.
        /// </summary>
        private const int LeftColumnReferenceWidth = 544;
        private const int RightColumnReferenceWidth = 976;

        protected UIScrollView ContentScrollView;
        protected UIIconButton BackButton;

        private UILabel titleLabel;
        protected AvatarView AvatarView;

        protected CareerView CareerView;
        protected AchievementsView AchievementsView;
        private SydenorPointsInfoView sydenorPointsInfoView;
        private LabelInfoView friendsInfoView;
        protected SettingsView SettingsView;

        /// <summary>
        /// Non-null only while the error view is shown. UpdateContentVisibility and the navigation
        /// subclass use this null check as the error-state flag.
        /// </summary>
        protected ErrorView CareerErrorView;

        private ProfileScreenController controller;

        public override string DisplayName => I18n.Other.Get("profileTitle").ToUpper();

        protected override void Awake()
        {
            base.Awake();
            // The controller lives on the same GameObject, so its own Awake can find this screen
            // with GetComponent.
            controller = this.AddComponent<ProfileScreenController>();
        }

        protected override void Initialize()
        {
            base.Initialize();

            CloseOnEscape = true;

            BackButton = ButtonFactory.CreateIconButton(transform, Resources.Load<Sprite>(BackButtonPath));
            BackButton.name = "BackButton";
            // Back closes the screen, and Escape does the same because CloseOnEscape is set.
            BackButton.OnClick.AddListener(Close);

            titleLabel = LabelFactory.Create(transform, 80, Fonts.Workouts.BarlowCondensed600);
            titleLabel.name = "titleLabel";
            titleLabel.Color = Colors.Workouts.White;
            titleLabel.Alignment = TextAnchor.MiddleLeft;
            titleLabel.HorizontalOverflow = HorizontalWrapMode.Wrap;
            titleLabel.VerticalOverflow = VerticalWrapMode.Truncate;

            AvatarView = UIRect.Create<AvatarView>(transform);
            // The avatar's appearance button leads through the controller to the model setup
            // screen.
            AvatarView.AppearanceSettingsButtonClicked = controller.ShowAppearanceSettings;

            ContentScrollView = ScrollViewFactory.Create(transform);
            ContentScrollView.name = "ContentScrollView";
            ContentScrollView.Horizontal = false;

            // The vertical scroll bar object is destroyed, so content scrolls with no visible bar.
            // Horizontal scrolling is already turned off.
            var scrollBar = ContentScrollView.VerticalScrollBar;
            Destroy(scrollBar.gameObject);

            // The panels are children of the scroll content, so they scroll together.
            // LayoutChildren positions them in content coordinates, not screen coordinates.
            sydenorPointsInfoView = UIRect.Create<SydenorPointsInfoView>(ContentScrollView.Content.transform);
            sydenorPointsInfoView.SetTitle(I18n.Other.Get("lifetimeCoins"));

            friendsInfoView = UIRect.Create<LabelInfoView>(ContentScrollView.Content.transform, "friendsInfoView");
            friendsInfoView.SetTitle(I18n.Other.Get("profileFriends"));
            // SetFriends only sets the value and never clears Hidden. While the view stays hidden,
            // CheckContentHeight leaves it out of the content height.
            friendsInfoView.Hidden = true;

            CareerView = UIRect.Create<CareerView>(ContentScrollView.Content.transform);
            CareerView.CareerDetailAction = controller.ShowCareerDetail;

            AchievementsView = UIRect.Create<AchievementsView>(ContentScrollView.Content.transform);
            AchievementsView.ShowAllButton.OnClick.AddListener(controller.ShowAchievementsDetail);

            SettingsView = UIRect.Create<SettingsView>(ContentScrollView.Content.transform);
        }

        public void SetUserName(string userName)
        {
            titleLabel.Text = userName;
            // The title is trimmed to its text during layout, so a new name needs a new layout
            // pass.
            NeedsLayoutChildren = true;
        }

        public void SetSydenorPoints(int points)
        {
            sydenorPointsInfoView.SetSydenorPoints(points);
        }

        /// <summary>
        /// careerInfo, currentLevel and currentMainLevel are required, and any null among them
        /// shows the error view. nextLevel and nextMainLevel are optional. For example, if
        /// nextLevel needs 1500 points and the user has 1200 overall, 300 is shown as the points to
        /// the next level. When nextLevel is null, that value is not updated.
        /// </summary>
        public void SetCareer(CareerInfoData careerInfo, CareerLevelData currentLevel, CareerLevelData nextLevel, CareerMainLevelData currentMainLevel, CareerMainLevelData nextMainLevel, float careerProgress)
        {
            if (careerInfo == null || currentLevel == null || currentMainLevel == null)
            {
                ShowCareerErrorView();
                return;
            }

            HideCareerErrorView();

            // Lifetime points come from the career info, so they change only when the career is
            // set.
            SetSydenorPoints(careerInfo.SydenorPointsOverall);
            CareerView.SetCurrentLevelImage(currentLevel.BadgeData.Url);

            CareerView.SetCurrentMainLevelImage(currentMainLevel.BadgeData.Url);
            CareerView.SetCurrentMainLevelName(currentMainLevel.Title.ToUpper());
            CareerView.SetCurrentMainLevelSydenorPoints(currentMainLevel.SydenorPoints());
            if (nextLevel != null)
            {
                CareerView.SetPointsToNextLevel(nextLevel.SydenorPoints - careerInfo.SydenorPointsOverall);
            }

            int mainLevelSublevelCount = currentMainLevel.Sublevels.Count;
            // careerProgress is a sublevel index plus a fraction (see GetCareerProgress), passed
            // along with the number of sublevels in the current main level.
            CareerView.SetCareerProgress(mainLevelSublevelCount, careerProgress);

            // With no next main level, the view switches to last-level mode and the next-level
            // image, name and points are not set.
            if (nextMainLevel != null)
            {
                CareerView.SetNextMainLevelImage(nextMainLevel.BadgeData.Url);
                CareerView.SetNextMainLevelName(nextMainLevel.Title.ToUpper());
                CareerView.SetNextMainLevelSydenorPoints(nextMainLevel.SydenorPoints());
                CareerView.SetLastMainLevelMode(false);
            }
            else
            {
                CareerView.SetLastMainLevelMode(true);
            }
        }
        /// <summary>
        /// When called from the controller, this receives a deferred LINQ Where query. It is
        /// evaluated each time AchievementsView enumerates it.
        /// </summary>
        public void SetAchievements(IEnumerable<Sydenor.Backend.Challenge.ChallengeData> completedChallenges)
        {
            AchievementsView.DisplayBadges(completedChallenges);
        }

        public void SetFriends(int friends)
        {
            friendsInfoView.SetValue(friends.ToString());
        }

        /// <summary>
        /// The base call creates loadingIndicatorView, so visibility is updated after it. The same
        /// holds for the base call in HideLoadingIndicator.
        /// </summary>
        public override void ShowLoadingIndicator(string message = null, Action cancelAction = null)
        {
            base.ShowLoadingIndicator(message, cancelAction);
            UpdateContentVisibility();
        }

        public override void HideLoadingIndicator()
        {
            base.HideLoadingIndicator();
            UpdateContentVisibility();
        }

        /// <summary>
        /// Returns early if an error view already exists, so repeated failures do not stack views.
        /// Retry first removes the view and then asks the controller to load again, which may show
        /// a new one.
        /// </summary>
        protected virtual void ShowCareerErrorView()
        {
            if (CareerErrorView != null)
            {
                return;
            }

            CareerErrorView = UIRect.Create<ErrorView>(transform);
            CareerErrorView.SetButtonAction(() =>
            {
                HideCareerErrorView();
                controller.RetryLoadCareer();
            });

            CareerErrorView.TrimSize();

            UpdateContentVisibility();

            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Visibility and layout are updated even when there was no error view to remove.
        /// </summary>
        protected virtual void HideCareerErrorView()
        {
            if (CareerErrorView != null)
            {
                Destroy(CareerErrorView.gameObject);
                CareerErrorView = null;
            }

            UpdateContentVisibility();

            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// The avatar and all scrolled content are hidden while either a loading indicator or the
        /// career error view exists.
        /// </summary>
        private void UpdateContentVisibility()
        {
            var hidden = loadingIndicatorView != null || CareerErrorView != null;
            AvatarView.Hidden = hidden;
            ContentScrollView.Hidden = hidden;
        }

        /// <summary>
        /// Chooses between two layouts. If the avatar fits, the left column stays fixed and a
        /// narrower scroll view sits on the right. If not, the scroll view takes the full width and
        /// the left column scrolls inside it.
        /// </summary>
        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // With no top bar, everything is measured from the top of the screen.
            var topBarBottom = 0f;
            if (topBar != null)
            {
                topBarBottom = topBar.Bottom;
            }
            var leftColumnReferenceWidth = FromReferenceWidth(LeftColumnReferenceWidth);
            var rightColumnWidth = FromReferenceWidth(RightColumnReferenceWidth);
            var contentHeight = 0f;
            // Tracks the lowest bottom edge among visible views, which becomes the scroll content
            // height.
            void CheckContentHeight(UIRect rect)
            {
                if (rect != null && !rect.Hidden)
                {
                    contentHeight = Mathf.Max(rect.Bottom, contentHeight);
                }
            }
            // The avatar is placed 160 from the left and 208 below the given top. Its height
            // follows its reference aspect ratio.
            void LayoutAvatarView(float top)
            {
                AvatarView.Width = leftColumnReferenceWidth;
                AvatarView.Height = AvatarView.Width / AvatarView.ReferenceAspectRatio;
                AvatarView.Left = 160f;
                AvatarView.Top = top + 208f;
            }

            // The avatar is moved to the screen and laid out first, so its Bottom is in screen
            // coordinates for the fit test below.
            AvatarView.Parent = transform;
            LayoutAvatarView(topBarBottom);

            // Example: with Height 900 and the avatar bottom at 950, 950 + 24 > 900, so the
            // scrolling layout is used.
            bool nothingFitsIntoHalfScreenHeight = Height < AvatarView.Bottom + 24f;

            //контент всегда начинается ниже верхнего бара
            ContentScrollView.Height = Height - topBarBottom;
            ContentScrollView.Top = topBarBottom;
            // In the scrolling layout the content already starts below the top bar. topBarBottom
            // is reset to 0 so that later positions are relative to the content.
            if (nothingFitsIntoHalfScreenHeight)
            {
                // если нам необходима вертикальная прокрутка, то BackButton и titleLabel тоже скроллятся
                ContentScrollView.Width = Width;
                ContentScrollView.Left = 0f;
                BackButton.Parent = ContentScrollView.Content.transform;
                titleLabel.Parent = ContentScrollView.Content.transform;
                AvatarView.Parent = ContentScrollView.Content.transform;
                topBarBottom = 0f;
            }
            else
            {
                // In the side layout the scroll view is the right column plus a 160 margin,
                // aligned to the right edge.
                ContentScrollView.Width = rightColumnWidth + 160f;
                ContentScrollView.Right = Width;
                BackButton.Parent = transform;
                titleLabel.Parent = transform;
                AvatarView.Parent = transform;
            }

            // In the side layout this is always 0. In the scrolling layout it pushes the panels to
            // the right: with Width 1920 and a right column of 976, it is 784.
            float columnOffset = ContentScrollView.Width - rightColumnWidth - 160f;

            BackButton.CenterX = 80f;
            BackButton.CenterY = topBarBottom + 120f;

            titleLabel.TrimSize();
            titleLabel.Width = leftColumnReferenceWidth;
            titleLabel.Left = 160f;
            titleLabel.CenterY = BackButton.CenterY;

            // Laid out again because the avatar's parent and topBarBottom may have just changed.
            LayoutAvatarView(topBarBottom);
            if (nothingFitsIntoHalfScreenHeight)
            {
                // The avatar counts toward the content height only when it is inside the scroll
                // content.
                CheckContentHeight(AvatarView);
            }

            // In the side layout the avatar top is topBarBottom + 208 and the scroll view starts
            // at topBarBottom. That puts the panel at 208 in the content, level with the avatar on
            // screen.
            sydenorPointsInfoView.Top = AvatarView.Top - topBarBottom;
            sydenorPointsInfoView.Left = columnOffset;
            CheckContentHeight(sydenorPointsInfoView);

            friendsInfoView.Left = sydenorPointsInfoView.Right + 24f;
            friendsInfoView.Top = sydenorPointsInfoView.Top;
            CheckContentHeight(friendsInfoView);

            CareerView.Width = rightColumnWidth;
            CareerView.Left = columnOffset;
            // The panels stack below the points view with gaps of 48, 48 and then 80 before the
            // settings.
            CareerView.Top = sydenorPointsInfoView.Bottom + 48f;
            CheckContentHeight(CareerView);

            AchievementsView.Width = rightColumnWidth;
            AchievementsView.Left =  columnOffset;
            AchievementsView.Top = CareerView.Bottom + 48f;
            CheckContentHeight(AchievementsView);

            SettingsView.Width = rightColumnWidth;
            SettingsView.Left = columnOffset;
            SettingsView.Top = AchievementsView.Bottom + 80f;
            CheckContentHeight(SettingsView);

            // Adds 80 of padding below the lowest visible panel.
            ContentScrollView.Content.Height = contentHeight + 80f;

            if (CareerErrorView != null)
            {
                // The error view is centred on the whole screen, not on the scroll content.
                CareerErrorView.Center = Size / 2f;
            }
        }
    }

    /// <summary>
    /// Caliburn.Micro IHandle interfaces receive the career info, career levels and challenges
    /// refresh messages, and each handler re-pushes data to the screen.
    /// </summary>
    public class ProfileScreenController : ScreenController,
        IHandle<CareerInfoRefreshedMessage>,
        IHandle<CareerLevelsRefreshedMessage>,
        IHandle<Sydenor.Backend.Challenge.ChallengesRefreshedMessage>
    {
        private ProfileScreen screen;

        private Sydenor.Backend.User.IUserManager userManager;
        private Sydenor.Backend.Challenge.IChallengeManager challengeManager;
        private CareerManager careerManager;

        private Sydenor.Backend.User.UserData user;
        private CareerInfoData careerInfo;
        private IReadOnlyList<CareerLevelData> careerLevels;

        /// <summary>
        /// A flag is set when the manager returned null for that data. It is cleared only by the
        /// matching refresh message.
        /// </summary>
        private bool loadingCareerLevels;
        private bool loadingCareerInfo;

        /// <summary>
        /// True while either career info or career levels is still awaited.
        /// </summary>
        private bool LoadingCareer { get => loadingCareerInfo || loadingCareerLevels; }

        protected override void Awake()
        {
            base.Awake();
            screen = GetComponent<ProfileScreen>();

            userManager = IoC.Get<Sydenor.Backend.User.IUserManager>();
            challengeManager = IoC.Get<Sydenor.Backend.Challenge.IChallengeManager>();
            careerManager = IoC.Get<CareerManager>();

            // The user is read once, and only its name is used, in Start.
            user = userManager.GetUser();
        }

        protected override void Start()
        {
            base.Start();

            screen.SetUserName(user.Username);
            
            // Career is loaded before achievements. A loading indicator or error view from the
            // career load hides all content, including achievements.
            LoadCareer();
            LoadAchievements();
        }

        public void ShowCareerDetail()
        {
            var screen = UIScreen.CreateScreen<CareerDetailScreenBase, CareerDetailScreenDesktop, CareerDetailScreenMobile, CareerDetailScreenAppleTv>();
            ScreensController.Push(screen);
        }

        public void ShowAchievementsDetail()
        {
            var screen = UIScreen.CreateScreen<AchievementsScreen, AchievementsScreenWithNavigation, AchievementsScreen, AchievementsScreenWithNavigation>();
            ScreensController.Push(screen);
        }

        public void ShowAppearanceSettings()
        {
            var screen = ModelSetupScreenBase.CreateScreen();
            ScreensController.Push(screen);
        }

        /// <summary>
        /// Reads both pieces of data from the manager again and recomputes the loading flags.
        /// </summary>
        public void RetryLoadCareer()
        {
            LoadCareer();
        }

        /// <summary>
        /// A null from the manager means the data is not ready, not a failure. The loading
        /// indicator stays until a refresh message clears the flag.
        /// </summary>
        private void LoadCareer()
        {
            careerInfo = careerManager.GetCareerInfo();
            loadingCareerInfo = careerInfo == null;

            careerLevels = careerManager.GetCareerLevels();
            loadingCareerLevels = careerLevels == null;

            UpdateCareer();
        }

        private void LoadAchievements()
        {
            var completedChallenges = challengeManager.GetChallenges().Where(c => c.IsCompleted);
            screen.SetAchievements(completedChallenges);
        }

        /// <summary>
        /// There are three outcomes: still loading shows the indicator, whose cancel closes the
        /// screen. Loading finished but data missing passes all nulls, which shows the error view.
        /// Otherwise the current and next levels are gathered and the screen is filled.
        /// </summary>
        private void UpdateCareer()
        {
            if (LoadingCareer)
            {
                screen.ShowLoadingIndicator(cancelAction: screen.Close);
                return;
            }

            screen.HideLoadingIndicator();

            if (careerInfo == null || careerLevels == null)
            {
                screen.SetCareer(null, null, null, null, null, 0);
                return;
            }
            var currentMainLevel = careerManager.GetCurrentMainLevel();
            var nextMainLevel = careerManager.GetNextMainLevel();
            var currentLevel = careerManager.GetCurrentLevel();
            var nextLevel = careerManager.GetNextLevel();
            var careerProgress = GetCareerProgress();

            screen.SetCareer(careerInfo, currentLevel, nextLevel, currentMainLevel, nextMainLevel, careerProgress);
        }

        /// <summary>
        /// Returns the current sublevel index plus the fraction of points earned toward the next
        /// level. Example: index 2, current level at 1000, next at 1500, overall 1200 gives
        /// InverseLerp 0.4, so 2.4. Unity clamps InverseLerp to 0 to 1.
        /// </summary>
        private float GetCareerProgress()
        {
            if (careerInfo == null || careerLevels == null)
            {
                return 0;
            }

            var currentLevel = careerManager.GetCurrentLevel(out var currentMainLevelIndex, out var currentLevelIndex);
            // Returns 0 if there is no current level or its index is -1.
            if (currentLevel == null || currentLevelIndex == -1)
            {
                return 0;
            }

            var nextLevel = careerManager.GetNextLevel();
            if (nextLevel == null)
            {
                // With no next level there is no fraction, so the bare index is returned.
                return currentLevelIndex;
            }

            var sydenorPointsInLevel = careerInfo.SydenorPointsOverall;
            var fillAmount = Mathf.InverseLerp(currentLevel.SydenorPoints, nextLevel.SydenorPoints, sydenorPointsInLevel);
            var progress = currentLevelIndex + fillAmount;
            return progress;
        }

        /// <summary>
        /// Messages that arrive after destruction are ignored. The flag is cleared even when the
        /// message carries null, which keeps any earlier data, and leaves the career null if there
        /// was none, so the error view appears.
        /// </summary>
        void IHandle<CareerInfoRefreshedMessage>.Handle(CareerInfoRefreshedMessage message)
        {
            if (IsDestroyed) return;
            loadingCareerInfo = false;
            if (message.careerInfo != null)
            {
                careerInfo = message.careerInfo;
            }
            UpdateCareer();
        }

        /// <summary>
        /// Follows the same rules as the career info handler, applied to the level list.
        /// </summary>
        void IHandle<CareerLevelsRefreshedMessage>.Handle(CareerLevelsRefreshedMessage message)
        {
            if (IsDestroyed) return;
            loadingCareerLevels = false;
            if (message.Levels != null)
            {
                careerLevels = message.Levels;
            }
            UpdateCareer();
        }

        /// <summary>
        /// Rebuilds the achievements from the manager's current challenges rather than from the
        /// message.
        /// </summary>
        public void Handle(Sydenor.Backend.Challenge.ChallengesRefreshedMessage message)
        {
            if (IsDestroyed) return;
            LoadAchievements();
        }
    }

    /// <summary>
    /// Adds directional focus navigation. The graph is rebuilt after Start and after each loading
    /// indicator or error view change, so it only links controls that are currently shown.
    /// </summary>
    public class ProfileScreenWithNavigation : ProfileScreen
    {
        private Sydenor.UI.Common.Navigation.UINavigation navigation;
        /// <summary>
        /// Set only when the full graph is built, and used to scroll back to the top when this node
        /// gains focus.
        /// </summary>
        private Sydenor.UI.Common.Navigation.Node careerDetail;

        protected override void Initialize()
        {
            base.Initialize();

            navigation = this.AddComponent<Sydenor.UI.Common.Navigation.UINavigation>();
            navigation.FocusChanged = NavigationFocusChanged;
        }

        /// <summary>
        /// Before the full graph has been built there is no career detail node, so focus changes
        /// are ignored.
        /// </summary>
        private void NavigationFocusChanged()
        {
            if (careerDetail == null)
            {
                return;
            }

            if (navigation.Selected == careerDetail)
            {
                ContentScrollView.ScrollToTop(false);
            }
        }

        protected override void Start()
        {
            base.Start();

            UpdateNavigation();
        }

        public override void ShowLoadingIndicator(string message = null, Action cancelAction = null)
        {
            base.ShowLoadingIndicator(message, cancelAction);

            UpdateNavigation();
        }

        public override void HideLoadingIndicator()
        {
            base.HideLoadingIndicator();

            UpdateNavigation();
        }

        protected override void ShowCareerErrorView()
        {
            base.ShowCareerErrorView();

            UpdateNavigation();
        }

        protected override void HideCareerErrorView()
        {
            base.HideCareerErrorView();

            UpdateNavigation();
        }

        /// <summary>
        /// Clears and deselects, then builds one of three graphs. While loading there is only the
        /// cancel button. With an error there are the back and retry buttons, linked both ways.
        /// Otherwise every profile control is added.
        /// </summary>
        private void UpdateNavigation()
        {
            navigation.Clear();
            navigation.Deselect();
            if (loadingIndicatorView != null)
            {
                var loadingIndicatorViewButton = navigation.Add(loadingIndicatorView.GetCancelButton().ButtonComponent);
                navigation.Default = loadingIndicatorViewButton;
            }
            else if (CareerErrorView != null)
            {
                var backButton = navigation.Add(BackButton.ButtonComponent);

                var tryAgainButton = navigation.Add(CareerErrorView.GetButton().ButtonComponent);

                backButton
                    .Down(tryAgainButton)
                    .Right(tryAgainButton);

                tryAgainButton
                    .Up(backButton)
                    .Left(backButton);

                navigation.Default = tryAgainButton;
            }
            else
            {
                var backButton = navigation.Add(BackButton.ButtonComponent);
                var appearanceSettingsButton = navigation.Add(AvatarView.AppearanceSettingsButton.ButtonComponent);
                careerDetail = navigation.Add(CareerView.DetailsButton.ButtonComponent);
                var showAllAchievementButton = navigation.Add(AchievementsView.ShowAllButton.ButtonComponent);
                var usernameEditButton = navigation.Add(SettingsView.UsernameItem.ButtonComponent);
                var dateOfBirthEditButton = navigation.Add(SettingsView.DateOfBirthItem.ButtonComponent);
                var genderEditButton = navigation.Add(SettingsView.GenderItem.ButtonComponent);
                var weightEditButton = navigation.Add(SettingsView.WeightItem.ButtonComponent);
                var heightEditButton = navigation.Add(SettingsView.HeightItem.ButtonComponent);
                var ftpEditButton = navigation.Add(SettingsView.FtpItem.ButtonComponent);
                var weightEditField = navigation.Add(SettingsView.WeightItem.EditField.InputFieldComponent);
                var weightEditFieldSaveButton = navigation.Add(SettingsView.WeightItem.SaveButton.ButtonComponent);
                var ftpEditField = navigation.Add(SettingsView.FtpItem.EditField.InputFieldComponent);
                var ftpEditFieldSaveButton = navigation.Add(SettingsView.FtpItem.SaveButton.ButtonComponent);

                // The weight edit field and its save button use the same up and down targets as
                // the weight row. The inline editor therefore keeps the row's place in the
                // vertical order.
                weightEditField
                    .Down(genderEditButton)
                    .Up(ftpEditButton)
                    .Right(weightEditFieldSaveButton);
                weightEditFieldSaveButton
                    .Down(genderEditButton)
                    .Up(ftpEditButton)
                    .Left(weightEditField);

                // The FTP editor uses the same up and down targets as the FTP row.
                ftpEditField
                    .Down(weightEditButton)
                    .Up(showAllAchievementButton)
                    .Right(ftpEditFieldSaveButton);
                ftpEditFieldSaveButton
                    .Down(weightEditButton)
                    .Up(showAllAchievementButton)
                    .Left(ftpEditField);

                // The back and appearance buttons form the left column, and moving right goes to
                // career detail.
                backButton
                    .Down(appearanceSettingsButton)
                    .Right(careerDetail);

                appearanceSettingsButton
                    .Up(backButton)
                    .Right(careerDetail);

                careerDetail
                    .Left(backButton)
                    .Down(showAllAchievementButton);

                showAllAchievementButton
                    .Up(careerDetail)
                    .Left(appearanceSettingsButton)
                    .Down(ftpEditButton);

                // The vertical order follows these links, not the order in which the controls were
                // added: FTP, weight, gender, date of birth, height, username. Moving left from
                // any settings row goes to the appearance button.
                ftpEditButton
                    .Left(appearanceSettingsButton)
                    .Down(weightEditButton)
                    .Up(showAllAchievementButton);

                weightEditButton
                    .Left(appearanceSettingsButton)
                    .Down(genderEditButton)
                    .Up(ftpEditButton);

                genderEditButton
                    .Left(appearanceSettingsButton)
                    .Down(dateOfBirthEditButton)
                    .Up(weightEditButton);

                dateOfBirthEditButton
                    .Left(appearanceSettingsButton)
                    .Up(genderEditButton)
                    .Down(heightEditButton);

                heightEditButton
                    .Left(appearanceSettingsButton)
                    .Down(usernameEditButton)
                    .Up(dateOfBirthEditButton);

                usernameEditButton
                    .Left(appearanceSettingsButton)
                    .Up(heightEditButton);

                // In the full graph focus starts on the back button. In the error graph it starts
                // on retry.
                navigation.Default = backButton;
            }
            // Called once after every link is set, in each of the three cases.
            navigation.UpdateTopology();
        }
    }
}
