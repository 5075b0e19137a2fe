/*
 * Builds and drives the common dashboard screen: it lays out the background, menu, subscription
 * button, training-type and sport toggles, user panel, current-values panel, dialogs and start
 * indicator, and forwards their events to a DashboardScreenController added in Awake. Derived
 * screens supply the tutorial view and fill Content with a route dashboard, which
 * ConnectRouteDashboardController and ConnectVirtualPartnersTile then wire to the controller. The
 * controller's SelectedSportProfile decides the current-values panel, workout button, title and
 * subscription button text. Update fades the background toward a target alpha each frame, and
 * LayoutChildren positions everything and raises DashboardLayoutComplete one frame later.
 */
using System;
using System.Collections;
using Caliburn.Micro;
using Sydenor.Backend.Analytics.GoogleAnalytic;
using Sydenor.Backend.Career;
using Sydenor.Backend.Device.LorvaVo;
using Sydenor.Backend.Settings;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;
using Sydenor.Backend.User.Subscription;
using Sydenor.UI.Common;
using Sydenor.UI.Common.CurrentValues;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Dashboard.Event;
using Sydenor.UI.Dashboard.Tutorial;
using Sydenor.UI.Dashboard.User;
using Sydenor.UI.Dashboard.VirtualPartners;
using Sydenor.UI.Dialog;
using Sydenor.UI.Factories;
using Sydenor.UI.Subscription;
using PeldaRia;
using PeldaRia.UI;
using PeldaRia.UI.FlashMessage;
using PeldaRia.UI.ToggleBar;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Sydenor.UI.Dashboard
{
	public abstract class DashboardScreenBase : BaseScreen
	{
		public UIRawImage BackgroundImage { get; private set; }
		
		public UIRect Content { get; private set; }

		public UIButton SubscriptionButton { get; private set; }

		public UIToggleBar TrainingTypeToggleBar { get; private set; }

		public UIToggleBar SportProfileToggleBar { get; private set; }

		public UIView WorkoutsEventsRouteSwitchHolder { get; private set; }
		
		public UIButton WorkoutButton { get; private set; }

		/// <summary>
		/// Created in Awake; Initialize and almost every handler here dereference it, so it must
		/// exist before any of them runs.
		/// </summary>
		protected DashboardScreenController Controller { get; set; }

		/// <summary>
		/// False while LayoutChildren runs and until the frame after, when
		/// SetDashboardLayoutCompleteInNextFrame sets it.
		/// </summary>
		public bool DashboardLayoutComplete { get; private set; }

		/// <summary>
		/// Update recomputes this every frame, so a value set from outside lasts at most until the
		/// next Update.
		/// </summary>
		public float TargetBackgroundAlpha { get; set; }

		public Transform CurrentView { get; protected set; }

		protected UserView userView;

		protected CurrentValuesViewBase currentValuesView;

		protected UIWaitingIndicatorView startIndicator;

		protected UIButton menuButton;

		protected DialogsView dialogsView;

		private DashboardAltitudeChartView altitudeChart;

		private GoogleAnalytics googleAnalytics;

		public TutorialViewBase Tutorial { get; private set; }

		/// <summary>
		/// Created on first need in HandleSubscriptionTg and kept so later calls show the same
		/// message again.
		/// </summary>
		private UIFlashMessage tgSubscriptionFlashMessage;

		/// <summary>
		/// Cycling gives the upper-cased cycling label; any other profile falls to the running
		/// label.
		/// </summary>
		public override string DisplayName  {
			get {
				return Controller.SelectedSportProfile == SportProfile.Cycling ?
					I18n.General.Get("cyclingLabel").ToUpper() : I18n.General.Get("runningLabel").ToUpper();
			}
		}

		protected abstract TutorialViewBase CreateTutorialView();

		protected override void Awake()
		{
			base.Awake();

			// The analytics instance is taken from the Caliburn.Micro IoC container once and kept
			// for the screen's lifetime.
			googleAnalytics = IoC.Get<GoogleAnalytics>();
			
			Controller = AddComponent<DashboardScreenController>();
		}
		
		protected override void Initialize()
		{
			base.Initialize();

			BackgroundImage = UIRect.Create<UIRawImage>(transform, "BackgroundImage");

			BackgroundImage.Texture = Resources.Load<Texture>("Images/Backgrounds/background_login");

			// The chart's own controller is handed to the screen controller so both refer to the
			// same chart.
			altitudeChart = UIRect.Create<DashboardAltitudeChartView>(transform);
			Controller.AltitudeChartController = altitudeChart.Controller;

			menuButton = ButtonFactory.CreateBlack(transform, null, Resources.Load<Sprite>("Images/Icons/b-icon-menu"), ButtonSize.Plain, ButtonStyle.Round);
			// The icon is drawn at half its native sprite size.
			menuButton.Image.Size = menuButton.Image.NativeSize / 2f;
			menuButton.name = "menuButton";
			menuButton.OnClick.AddListener(Controller.ShowMenu);

			SubscriptionButton = ButtonFactory.CreateYellow(transform, null, null, ButtonSize.Plain, ButtonStyle.Plain);
			SubscriptionButton.name = "SubscriptionButton";
			SubscriptionButton.Hidden = true;

			WorkoutsEventsRouteSwitchHolder = UIRect.Create<UIView>(transform);
			
			WorkoutButton = ButtonFactory.CreateBlack(WorkoutsEventsRouteSwitchHolder.transform,
				I18n.Dashboard.Get("workoutButton"),
				Resources.Load<Sprite>("Images/Icons/new"),
				ButtonSize.Plain,
				ButtonStyle.Plain);
			WorkoutButton.name = "WorkoutButton";
            
			// ColorBlock is a struct, so it is copied, changed and assigned back; changing the
			// copy alone would leave the button unchanged.
			ColorBlock WorkoutButtonColors = WorkoutButton.ButtonComponent.colors;
			WorkoutButtonColors.highlightedColor = Colors.Black;
			WorkoutButtonColors.selectedColor = Colors.Black;
			WorkoutButton.ButtonComponent.colors = WorkoutButtonColors;
			WorkoutButton.Image.Size = new Vector2(35f, 18f);
			WorkoutButton.Image.Color = Colors.Workouts.Malachite;
			WorkoutButton.LeftInset = 16f;
			WorkoutButton.RightInset = 16f;
			WorkoutButton.SetPreferredWidth();
			// The workout button is rounded on the first and last corners and the toggle bar on
			// the two others, so side by side they read as one pill.
			WorkoutButton.CornerRadius = new Vector4(WorkoutButton.Height / 2, 0, 0, WorkoutButton.Height / 2);
			WorkoutButton.OnClick.AddListener(Controller.ShowWorkouts);
			
			TrainingTypeToggleBar = ToggleBarFactory.Create(WorkoutsEventsRouteSwitchHolder.transform,
				new string[] {
					I18n.Dashboard.Get("trainingTypeRoute"),
					I18n.Dashboard.Get("trainingTypeEvent")
				});
			TrainingTypeToggleBar.name = "TrainingTypeToggleBar";
			TrainingTypeToggleBar.SelectedIndex = 0;
			TrainingTypeToggleBar.Inset = 24f;
			TrainingTypeToggleBar.Width = 200f;
			TrainingTypeToggleBar.OnValueChanged.AddListener(ChangeTrainingType);
			TrainingTypeToggleBar.CornerRadius = new Vector4(0, TrainingTypeToggleBar.Height / 2, TrainingTypeToggleBar.Height / 2, 0);

			// Must run after TrainingTypeToggleBar exists, because it sets that bar's corner
			// radius.
			UpdateTrainingTypeToggle();

			// The sport toggle exists only outside the Lorvavo build, so every later use of
			// SportProfileToggleBar has to allow for null.
			if (!BuildConfig.IsLorvavoApp)
			{
				SportProfileToggleBar = ToggleBarFactory.Create(transform,
					new []{
						I18n.General.Get("cyclingLabel"),
						I18n.General.Get("runningLabel")
					});
				SportProfileToggleBar.name = "SportProfileToggleBar";
				SportProfileToggleBar.Inset = 24f;
				SportProfileToggleBar.Width = 228f;
				SportProfileToggleBar.OnValueChanged.AddListener(i =>
				{
					switch (i)
					{
						case 0:
							Controller.SelectedSportProfile = SportProfile.Cycling;
							break;
						case 1:
							Controller.SelectedSportProfile = SportProfile.Running;
							break;
						default:
							// The bar has only two entries, so any index other than 0 or 1 throws.
							throw new ArgumentOutOfRangeException();
					}
				});
			}

			// LayoutChildren lays out currentValuesView without a null check, so it has to be
			// created during Initialize.
			CreateCurrentValuesView();

			userView = UIRect.Create<UserView>(transform);
			userView.Size = new Vector2(368f, 96f);
			userView.SettingsButtonClicked += Controller.ShowUserSettings;
			// The whole user panel is clickable as well, with the same handler as its settings
			// button.
			userView.AddComponent<Button>().onClick.AddListener(Controller.ShowUserSettings);

			Content = UIRect.Create<UIRect>(transform, "Content");

			// Created after Content so it is a later sibling and is drawn above the dashboard
			// content.
			dialogsView = UIRect.Create<DialogsView>(transform);
			dialogsView.AllowsCloseOfOverlay = true;
			dialogsView.RaycastTarget = false;
			dialogsView.NumberOfDialogsChanged = NumberOfDialogsChanged;
			dialogsView.Z = -10000f;

			startIndicator = UIRect.Create<UIWaitingIndicatorView>(transform);
			startIndicator.Z = -500f;
			startIndicator.SetTarget(this);
		}
		
		/// <summary>
		/// Builds the tutorial only when Content already holds a route dashboard; otherwise
		/// Tutorial stays null and OnEscape and LayoutChildren skip it.
		/// </summary>
		public virtual void InitTutorial()
		{
			var routeDashboard = Content.GetComponentInChildren<RouteDashboardViewBase>();
			if (routeDashboard == null)
			{
				return;
			}
			
			Tutorial = CreateTutorialView();
			// On completion the tutorial is deactivated, navigation refreshed, the controller
			// told, and the view's GameObject destroyed, in that order.
			Tutorial.Controller.TutorialCompletedAction = () =>
			{
				Tutorial.Active = false;
				UpdateNavigation();
				Controller.TutorialCompleted();
				Destroy(Tutorial.gameObject);
			};
			// Steps are shown in the order added: user panel, route detail, challenges, virtual
			// partners, then the workouts/events switch.
			Tutorial.Controller.AddTutorialStep(new TutorialStep(userView, 
				I18n.Dashboard.Get("tutorialUserProfileTitle"),
				I18n.Dashboard.Get("tutorialUserProfileDescription")));

			Tutorial.Controller.AddTutorialStep(new TutorialStep(routeDashboard.RouteDetailView,
				I18n.Dashboard.Get("tutorialRoutesTitle"),
				I18n.Dashboard.Get("tutorialRoutesDescription")));

			Tutorial.Controller.AddTutorialStep(new TutorialStep(routeDashboard.ChallengesView,
				I18n.Dashboard.Get("tutorialChallengesTitle"),
				I18n.Dashboard.Get("tutorialChallengesDescription")));
			
			Tutorial.Controller.AddTutorialStep(new TutorialStep(routeDashboard.VirtualPartnersView,
				I18n.Dashboard.Get("tutorialVirtualPartnersTitle"),
				I18n.Dashboard.Get("tutorialVirtualPartnersDescription")));

			Tutorial.Controller.AddTutorialStep(new TutorialStep(WorkoutsEventsRouteSwitchHolder,
				I18n.Dashboard.Get("tutorialEventsWorkoutsTitle"),
				I18n.Dashboard.Get("tutorialEventsWorkoutsDescription")));

			// A sixth step with no target and no text follows the five highlighted ones.
			Tutorial.Controller.AddTutorialStep(new TutorialStep(null, string.Empty, string.Empty));

			Tutorial.Controller.TutorialStepAction = UpdateNavigation;
			
			// Built inactive; NeedsLayoutChildren makes the next layout pass size and centre it to
			// the screen.
			Tutorial.Active = false;
			NeedsLayoutChildren = true;
		}
		
		/// <summary>
		/// Called by dialogsView whenever its dialog count changes; derived screens override
		/// UpdateNavigation.
		/// </summary>
		protected virtual void NumberOfDialogsChanged()
		{
			UpdateNavigation();
		}

		public void UpdateDashboardView()
		{
			var routeDashboard = Content.GetComponentInChildren<RouteDashboardViewBase>();
			if (routeDashboard == null)
			{
				return;
			}
			
			routeDashboard.UpdateView();
		}

		/// <summary>
		/// tvOS always hides the workout button; otherwise cycling shows it and running hides it,
		/// and any other profile throws.
		/// </summary>
		public void UpdateTrainingTypeToggle()
		{
			if (BuildConfig.IsTvOs)
			{
				HideWorkoutsButton();
				return;
			}
			
			switch (Controller.SelectedSportProfile)
			{
				case SportProfile.Cycling:
					ShowWorkoutsButton();
					break;
				case SportProfile.Running:
					HideWorkoutsButton();
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(Controller.SelectedSportProfile));
			}
			
			void ShowWorkoutsButton()
			{
				WorkoutButton.Hidden = false;
				TrainingTypeToggleBar.CornerRadius =
					new Vector4(0, TrainingTypeToggleBar.Height / 2,
						TrainingTypeToggleBar.Height / 2, 0);
			}
			
			void HideWorkoutsButton()
			{
				WorkoutButton.Hidden = true;
				// Without the workout button the toggle bar is rounded on all corners instead of
				// only on its right half.
				TrainingTypeToggleBar.SetCornerRadius(TrainingTypeToggleBar.Height / 2);
			}
		}

		/// <summary>
		/// Replaces any existing panel with the one matching the current sport, so it can be called
		/// again after the sport changes.
		/// </summary>
		public void CreateCurrentValuesView()
		{
			if (currentValuesView != null)
			{
				Destroy(currentValuesView.gameObject);
			}

			switch (Controller.SelectedSportProfile)
			{
				case SportProfile.Cycling:
					currentValuesView = UIRect.Create<CurrentValuesViewCycling>(transform);
					break;
				case SportProfile.Running:
					currentValuesView = UIRect.Create<CurrentValuesViewRunning>(transform);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(Controller.SelectedSportProfile));
			}
	
			currentValuesView.ConnectTrainerAction = Controller.ShowDevicesScreen;
			NeedsLayoutChildren = true;
		}
		
		/// <summary>
		/// Wires a route dashboard's start button, training-mode bar, route callbacks and
		/// virtual-partner tile to the screen controller.
		/// </summary>
		protected virtual void ConnectRouteDashboardController(RouteDashboardViewBase routeDashboard)
		{
			Controller.RouteDashboardController = routeDashboard.Controller;

			var startButton = routeDashboard.StartButton;

			startButton.OnClick.AddListener(async () =>
			{
				// Disabling the button while the awaited check runs keeps a second tap from
				// starting it twice.
				startButton.Interactable = false;
				try
				{
					await Controller.CheckAndShowTrainingScreen();
				}
				finally
				{
					// The button may be destroyed while awaiting, for example if the screen
					// changes, so it is re-enabled only if it still exists.
					if (!startButton.IsDestroyed())
					{
						startButton.Interactable = true;
					}
				}
			});

			routeDashboard.TrainingModeToggleBar.OnValueChanged.AddListener(selectedIndex =>
			{
				// Index 1 of the training mode bar means race mode; setting SelectedIndex below maps
				// back the same way.
				Controller.RaceMode = selectedIndex == 1;
			});
			
			routeDashboard.RouteDetailView.Controller.DialogsView = dialogsView;
			
			routeDashboard.Controller.SetRouteAction = Controller.SetRoute;

			routeDashboard.RouteDetailView.Controller.ChangeRouteAction = Controller.ShowChangeRoute;

			// Restores the bar to the controller's current mode: race mode selects 1, otherwise 0.
			routeDashboard.TrainingModeToggleBar.SelectedIndex = Controller.RaceMode ? 1 : 0;
			routeDashboard.UpdateView();

			ConnectVirtualPartnersTile(routeDashboard);
		}

		public void ConnectVirtualPartnersTile(RouteDashboardViewBase routeDashboard)
		{
			if (routeDashboard.VirtualPartnersView != null)
			{
				var watchButton = routeDashboard.VirtualPartnersView.WatchButton;
				// Clearing listeners first lets this method run again for the same tile without
				// stacking duplicate handlers.
				watchButton.OnClick.RemoveAllListeners();
				watchButton.OnClick.AddListener(async () =>
				{
					watchButton.Interactable = false;
					try
					{
						await Controller.StartWatching();
					}
					finally
					{
						if (!watchButton.IsDestroyed())
						{
							watchButton.Interactable = true;
						}
					}
				});
			}

			// Only the cycling variant of the tile exposes ButtonClickAction.
			if (routeDashboard.VirtualPartnersView is VirtualPartnersViewCycling virtualPartnersView)
			{
				virtualPartnersView.ButtonClickAction = Controller.ShowVirtualPartners;
			}
		}

		/// <summary>
		/// Empty here; derived screens override these to switch what Content shows.
		/// </summary>
		public virtual void ShowRouteDashboard(bool immediate = false)
		{
		}

		public virtual void ShowEventDashboard()
		{
		}
		
		/// <summary>
		/// The toggle index is cast to DashboardTrainingType; values outside Route and OnlineRace
		/// throw.
		/// </summary>
		private void ChangeTrainingType(int trainingType)
		{
			switch ((DashboardTrainingType)trainingType)
			{
				case DashboardTrainingType.Route:
					ShowRouteDashboard(false);
					break;
				case DashboardTrainingType.OnlineRace:
					ShowEventDashboard();
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(trainingType), trainingType, null);
			}
		}

		public void SetUserData(UserData userData)
		{
			userView.SetUserData(userData.Username, userData.AvatarUrl);
		}

		public void SetCareerData(CareerMainLevelData careerMainLevelData, int currentCareerLevel)
		{
			// A null level hides the career info instead of showing stale data.
			if (careerMainLevelData == null)
			{
				userView.HideCareerInfo(true);
				return;
			}
			
			userView.SetCareerData(careerMainLevelData.BadgeData.Url, currentCareerLevel, careerMainLevelData.Title,
				careerMainLevelData.GetColor());
		}

		public void LayoutUserViewChildrenIfNeeded()
		{
			userView.LayoutChildrenIfNeeded();
		}

		/// <summary>
		/// Sets the button text and click target by sport, then hands over to the handler for the
		/// current build.
		/// </summary>
		public void SetSubscription(UserSubscriptionData subscription, TgSubscriptionState tgSubscription = TgSubscriptionState.Unknown)
		{
			// When subscriptions are not checked the button keeps its initial hidden state and no
			// Lorvavo message is shown.
			if (!AppConfig.CheckSubscription)
			{
				return;
			}
			
			SubscriptionButton.OnClick.RemoveAllListeners();

			switch (Controller.SelectedSportProfile)
			{
				case SportProfile.Cycling:
					
					// For cycling, a subscriber gets no button; otherwise the button offers a
					// trial or an upgrade and opens the platform's subscription flow.
					if (subscription.HasSubscription())
					{
						SubscriptionButton.Hidden = true;
					}
					else
					{
						SubscriptionButton.Active = true;
						SubscriptionButton.OnClick.AddListener(Controller.ShowSubscriptionByPlatform);

						if (subscription.HasTrial())
						{
							SubscriptionButton.Text = I18n.Dashboard.Get("subscriptionButtonTrialText");
						}
						else
						{
							SubscriptionButton.Text = I18n.Dashboard.Get("subscriptionButtonUpgradeText");
						}

						SubscriptionButton.SetPreferredWidth();
						NeedsLayoutChildren = true;
					}
					
					break;
				case SportProfile.Running:
					
					// Running always shows the button with the free beta text, whatever the
					// subscription state.
					SubscriptionButton.Active = true;
					
					SubscriptionButton.Text = I18n.Dashboard.Get("subscriptionButtonFreeRunningBetaText");
					SubscriptionButton.OnClick.AddListener(Controller.ShowRunningKbPage);
					SubscriptionButton.SetPreferredWidth();
					NeedsLayoutChildren = true;
					break;
			}
			
			SubscriptionButton.NeedsLayoutChildren = true;

			if (BuildConfig.IsLorvavoApp)
			{
				HandleSubscriptionTg(subscription, tgSubscription);
			}
			else
			{
				HandleSubscriptionRegular(subscription);
			}
		}

		public void ShowSubscriptionDialog(string localizedPrice)
		{
			// ShowRacePasswordDialog turns overlay closing off, so it is switched back on here.
			dialogsView.AllowsCloseOfOverlay = true;
			var dialog = dialogsView.ShowDialog<SubscriptionDialog>();
			// A null or empty price falls back to the text without a price.
			dialog.SetSubscribeButtonText(!string.IsNullOrEmpty(localizedPrice)
				? I18n.Dashboard.Get("subscribeForPriceDialogText", localizedPrice)
				: I18n.Dashboard.Get("subscribeDialogText"));
			dialog.MainButtonClickAction = () =>
			{
				Controller.PurchaseSubscription();
				dialog.Hide();
			};

			// A restore button is offered only on iOS and tvOS.
			if (BuildConfig.IsIOs || BuildConfig.IsTvOs)
			{
				dialog.ShowRestoreButton(true);
				dialog.RestorePurchaseClickAction = () =>
				{
					Controller.RestoreSubscription();
					dialog.Hide();
				};
			}
			else
			{
				dialog.ShowRestoreButton(false);
			}

			if (BuildConfig.IsIOs || BuildConfig.IsAndroid)
			{
				dialog.TermsOfUseAction = () =>
				{
					UIUtils.OpenUrl("https://links.example/terms-of-use");
				};
					
				dialog.PrivacyPolicyAction = () =>
				{
					UIUtils.OpenUrl("https://links.example/privacy-policy");
				};
			}
			else if (AppConfig.TvOsOrEditorTvOs)
			{
				dialog.TermsOfUseAction = () =>
				{
					FlashMessageFactory.Create(I18n.Dashboard.Get("subscriptionTermOfUseText", "https://links.example/terms-of-use"), FlashMessageType.Info, FlashMessageLocation.Bottom, 6f).Show();
				};
					
				dialog.PrivacyPolicyAction = () =>
				{
					FlashMessageFactory.Create(I18n.Dashboard.Get("subscriptionPrivacyPolicyText", "https://links.example/privacy-policy"), FlashMessageType.Info, FlashMessageLocation.Bottom, 6f).Show();
				};
			}
		}

		/// <summary>
		/// Reuses a race password dialog already on screen rather than stacking a second one;
		/// either way it becomes modal and overlay closing is disabled.
		/// </summary>
		public RacePasswordDialog ShowRacePasswordDialog()
		{
			RacePasswordDialog racePasswordDialog;
			if (dialogsView.IsDialogDisplayed<RacePasswordDialog>())
			{
				racePasswordDialog = dialogsView.GetDialog<RacePasswordDialog>();
			}
			else
			{
				racePasswordDialog = dialogsView.ShowDialog<RacePasswordDialog>();
			}

			racePasswordDialog.Modal = true;

			dialogsView.AllowsCloseOfOverlay = false;

			return racePasswordDialog;
		}

		protected override void Update()
		{
			base.Update();

			// The background is hidden only when the first training-type entry is selected and a
			// map exists and has finished loading; every other case targets full opacity.
			TargetBackgroundAlpha = TrainingTypeToggleBar.SelectedIndex == 0 ?
				Controller.Map == null ? 1 : Controller.Map.MapLoaded ? 0 : 1 : 1;
			
			if (BackgroundImage.Color.a != TargetBackgroundAlpha)
			{
				var color = BackgroundImage.Color;
				// Alpha moves 0.05 per frame toward the target, so a full fade from 1 to 0 takes
				// 20 frames; the clamps below keep it within 0 to 1.
				color.a = color.a + (TargetBackgroundAlpha > BackgroundImage.Color.a ? 0.05f : -0.05f);
                
				if (color.a < 0)
				{
					color.a = 0;
				}

				if (color.a > 1)
				{
					color.a = 1;
				}
				
				BackgroundImage.Color = color;
			}
		}

		protected override void LayoutChildren()
		{
			// Cleared before laying out and set again one frame later by the coroutine started
			// below.
			DashboardLayoutComplete = false;
			
			base.LayoutChildren();

			UIUtils.SetImageSizeToFill(BackgroundImage, Width, Height);
			BackgroundImage.Center = Size / 2;
			
			altitudeChart.Width = Width;
			altitudeChart.Layout(0.5f, 1, 0.5f, 1f, 0, 0, 0f, 0f);
			
			menuButton.SetScale(Controller.GetUIScale());
			menuButton.Layout(1, 0, 1, 0, 0, 10f, 10f, 0f);

			TrainingTypeToggleBar.SetPreferredWidth();
			// The bar never gets narrower than 200, even if its preferred width is smaller.
			if (TrainingTypeToggleBar.Width < 200)
			{
				TrainingTypeToggleBar.Width = 200;
			}
			
			// Holder width is the toggle width plus the visible workout button minus 2; with a 200
			// bar and a 120 button it is 318, the 2-unit overlap matching the +2 used below.
			WorkoutsEventsRouteSwitchHolder.Width = TrainingTypeToggleBar.Width + (WorkoutButton.Hidden ? 0 : WorkoutButton.Width - 2);
			WorkoutsEventsRouteSwitchHolder.Height = TrainingTypeToggleBar.Height;
			WorkoutsEventsRouteSwitchHolder.Right = Width - 11f;
			WorkoutsEventsRouteSwitchHolder.Bottom = Height - 35f;
			// The toggle sits flush with the holder's right edge and the workout button ends 2
			// units inside the toggle's left edge.
			TrainingTypeToggleBar.Right = WorkoutsEventsRouteSwitchHolder.Width;
			TrainingTypeToggleBar.CenterY = WorkoutsEventsRouteSwitchHolder.Height / 2;
			WorkoutButton.CenterY = TrainingTypeToggleBar.CenterY;
			WorkoutButton.Right = TrainingTypeToggleBar.Left + 2;
			
			if (SportProfileToggleBar != null)
			{
				SportProfileToggleBar.Layout(0, 1, 0, 1, 11, 0, 0, 35f);
			}

			// Width - menuButton.Left is the menu button's distance from the screen's right edge;
			// with Width 1920 and Left 1850 the offset passed is 80.
			SubscriptionButton.Layout(1, 0, 1, 0, 0, 10f, Width - menuButton.Left + 10f, 0f);
			
			userView.Layout(0.5f, 0, 0.5f, 0, 0, 10f, 0f, 0f);
			currentValuesView.Layout(0f, 0f, 0f, 0f, 10f, 10f, 0, 0);
			
			dialogsView.Size = Size;

			// A new coroutine starts on each layout pass, so DashboardLayoutComplete becomes true
			// one frame after the latest pass.
			StartCoroutine(SetDashboardLayoutCompleteInNextFrame());

			if (Tutorial != null)
			{
				Tutorial.Size = Size;
				Tutorial.Center = Size / 2;
			}
		}

		/// <summary>
		/// Escape does nothing while the screen is not on top or a tutorial exists; with dialogs
		/// open only a race password dialog receives it; a visible start indicator cancels the
		/// start; otherwise the menu opens.
		/// </summary>
		public override void OnEscape()
		{
			if (!IsOnTop)
			{
				return;
			}

			if (Tutorial != null)
			{
				return;
			}
			
			if (dialogsView.IsAnyDialogDisplayed)
			{
				var racePasswordDialog = dialogsView.GetDialog<RacePasswordDialog>();
				if (racePasswordDialog != null)
				{
					racePasswordDialog.OnEscape();
				}
				return;
			}
			
			if (!startIndicator.Hidden)
			{
				Controller.CancelStart();
				return;
			}

			Controller.ShowMenu();
		}

		public void SetProgressLabel(string progressLabel)
		{
			startIndicator.SetLabel(progressLabel);
		}
		
		public virtual void ShowWaitingIndicator(UnityAction cancelAction)
		{
			startIndicator.Show(cancelAction);
			// Selecting the cancel button gives it the focus, and moving the indicator to the last
			// sibling draws it above all other children.
			startIndicator.cancelButton.ButtonComponent.Select();
			startIndicator.SetAsLastSibling();
		}

		public virtual void HideWaitingIndicator()
		{
			startIndicator.Hide();
		}

		public virtual void UpdateNavigation()
		{
		
		}

		private IEnumerator SetDashboardLayoutCompleteInNextFrame()
		{
			// Yielding null suspends the coroutine until the next frame.
			yield return null;
			DashboardLayoutComplete = true;
		}

		/// <summary>
		/// Sets the button again for the current sport and refreshes navigation; Content is created
		/// in Initialize, so before that the refresh is skipped.
		/// </summary>
		private void HandleSubscriptionRegular(UserSubscriptionData subscription)
		{
			SubscriptionButton.OnClick.RemoveAllListeners();

			switch (Controller.SelectedSportProfile)
			{
				case SportProfile.Cycling:
					
					if (subscription.HasSubscription())
					{
						SubscriptionButton.Hidden = true;
					}
					else
					{
						SubscriptionButton.Active = true;
						SubscriptionButton.OnClick.AddListener(Controller.ShowSubscriptionByPlatform);

						if (subscription.HasTrial())
						{
							SubscriptionButton.Text = I18n.Dashboard.Get("subscriptionButtonTrialText");
						}
						else
						{
							SubscriptionButton.Text = I18n.Dashboard.Get("subscriptionButtonUpgradeText");
						}

						SubscriptionButton.SetPreferredWidth();
						NeedsLayoutChildren = true;
					}
					
					break;
				case SportProfile.Running:
					
					SubscriptionButton.Active = true;
					
					SubscriptionButton.Text = I18n.Dashboard.Get("subscriptionButtonFreeRunningBetaText");
					SubscriptionButton.OnClick.AddListener(Controller.ShowRunningKbPage);
					SubscriptionButton.SetPreferredWidth();
					NeedsLayoutChildren = true;
					break;
			}
			
			SubscriptionButton.NeedsLayoutChildren = true;

			if (Content != null)
			{
				UpdateNavigation();
			}
		}
		
		/// <summary>
		/// Shows the limited-access message when needed and hides the button, refreshing navigation
		/// only once Content exists.
		/// </summary>
		private void HandleSubscriptionTg(UserSubscriptionData subscription, TgSubscriptionState tgSubscription)
		{
			var limitedAccess = subscription.GetLimitedAccessType();

			// The limited-access error is shown only when the Lorvavo subscription is inactive
			// and access is limited. It is created once and then reused, and the 0 passed last is
			// used as its display duration.
			if (!tgSubscription.IsSubscribed() && limitedAccess != LimitedAccessType.None)
			{
				if (tgSubscriptionFlashMessage == null)
				{
					tgSubscriptionFlashMessage = FlashMessageFactory.CreateError(
						I18n.Dashboard.Get("subscriptionLimitedAccessLorvavo"),
						FlashMessageLocation.Bottom, 0);
				}

				tgSubscriptionFlashMessage.Show();
			}

			// The Lorvavo build never shows the upgrade button.
			SubscriptionButton.Hidden = true;

			if (Content != null)
			{
				UpdateNavigation();
			}
		}
	}
}
