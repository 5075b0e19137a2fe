/*
 * Runs the in-ride training screen's UI. Initialize builds the child views and registers each
 * one's sub-controller on the TrainingScreenController, and LayoutChildren positions them relative
 * to each other. Every frame, Update copies two layout flags from user settings, recomputes state
 * derived from open dialogs and the pause button's interactability, and refreshes the find-rider
 * list at a throttled rate. The dialog methods open, update and hide the start, pause, warm-up,
 * cool-down, end and results dialogs, and their buttons call back into the controller. Many end
 * flows run FinishTraining and then either StartCoolDown or Close. Most methods set
 * NeedsLayoutChildren to request a relayout instead of calling LayoutChildren directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sydenor.Backend.Analytics.GoogleAnalytic;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Training;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Career;
using Sydenor.UI.Common.CurrentValues;
using Sydenor.UI.Dialog;
using Sydenor.UI.Factories;
using Sydenor.UI.Training.AltitudeChart;
using Sydenor.UI.Training.Common;
using Sydenor.UI.Training.Dialog;
using Sydenor.UI.Training.Dialog.Results;
using Sydenor.UI.Training.Drafting;
using Sydenor.UI.Training.Magnet;
using Sydenor.UI.Training.MultiLap;
using Sydenor.UI.Training.NearbyRiders;
using Sydenor.UI.Training.RidersList;
using Sydenor.UI.Training.Splits;
using Sydenor.UI.Training.Statistics;
using Sydenor.UI.Training.Tutorial;
using Sydenor.Utils;
using Sydenor.Utils.HWME;
using PeldaRia.UI;
using PeldaRia.UI.Animations;
using PeldaRia.Utils.Clocks;
using PeldaRia.Utils.Formatters;
using UnityEngine;
using FlashMessageFactory = Sydenor.UI.Factories.FlashMessageFactory;
using FlashMessageLocation = PeldaRia.UI.FlashMessage.FlashMessageLocation;
using FlashMessageType = PeldaRia.UI.FlashMessage.FlashMessageType;

namespace Sydenor.UI.Training
{
    /// <summary>
    /// Subclasses supply the concrete views through the Create… factories and decide visibility in
    /// UpdateViewsVisibility. Initialize calls four of the five factories; CreateTutorialView runs
    /// only through InitTutorialView.
    /// </summary>
    public abstract class TrainingScreenBase : BaseRouteTrainingScreen
    {
        private const string PauseButtonIconPath = "Images/Icons/icon-pause";
        private const string StopButtonIconPath = "Images/Icons/icon-stop";
        private const string CloseButtonIconPath = "Images/Icons/close";
        /// <summary>
        /// The "GO" animation runs from 0 to this value, so the scale that LayoutCountDown applies
        /// goes from 1.0 down to 0.9 over StartCountDownTextEffectDuration.
        /// </summary>
        private const float StartCountDownTextEffectSizeChange = -0.1f;
        private const float StartCountDownTextEffectDuration = 1f;
        /// <summary>
        /// This is multiplied by the fractional part of the remaining seconds. For example, 2.4 s
        /// left gives 0.4 × 0.5 = 0.2, a scale of 1.2, which shrinks toward 1.0 as that second runs
        /// out.
        /// </summary>
        private const float CountDownTextEffectSizeChange = 0.5f;
        /// <summary>
        /// Seconds between refreshes of the find-rider list while it is visible; checked in
        /// UpdateFindRider.
        /// </summary>
        private const double UpdateFindRiderListInterval = 0.5;

        /// <summary>
        /// Set to Clock.Now on each refresh and compared with UpdateFindRiderListInterval to
        /// throttle refreshes.
        /// </summary>
        private TimeSpan findRiderLastUpdateTimestamp;
        private bool showDetailAltitudeChart;
        private bool showNearbyRidersList;
        private GoogleAnalytics googleAnalytics;
        /// <summary>
        /// Created lazily by ShowSplitsView and destroyed by HideSplitsView; LayoutChildren skips
        /// it while absent.
        /// </summary>
        private SplitResultsView splitResultsView;

        protected abstract NearbyRidersViewBase CreateNearbyRidersView();
        protected abstract StatisticsViewBase CreateStatisticsView();
        protected abstract RidersViewBase CreateRidersView();
        protected abstract MagnetViewBase CreateMagnetView();
        protected abstract TutorialViewBase CreateTutorialView();
        protected abstract void UpdateViewsVisibility();

        public DraftingIndicatorView DraftingIndicatorView { get; private set; }
        public TrainingAltitudeChartView AltitudeChart { get; private set; }
        public DetailAltitudeChartView DetailAltitudeChart { get; private set; }
        public NearbyRidersViewBase NearbyRidersView { get; private set; }
        public MagnetViewBase MagnetView { get; private set; }
        public TrainingTimeView TrainingTimeView { get; private set; }
        public TutorialViewBase TutorialView { get; private set; }

        protected bool ShowDetailAltitudeChart
        {
            get { return showDetailAltitudeChart; }
            // The early return matters because Update assigns this from UserSettings every frame.
            // Without it, a full relayout would be requested every frame instead of only when the
            // setting changes.
            set
            {
                if (showDetailAltitudeChart == value)
                {
                    return;
                }

                showDetailAltitudeChart = value;
                NeedsLayoutChildren = true;
            }
        }

        protected bool ShowNearbyRidersList
        {
            get { return showNearbyRidersList; }
            // Same guard as ShowDetailAltitudeChart: a relayout is requested only when the
            // per-frame setting actually changes.
            set
            {
                if (showNearbyRidersList == value)
                {
                    return;
                }

                showNearbyRidersList = value;
                NeedsLayoutChildren = true;
            }
        }
        public StatisticsViewBase StatisticsView { get; private set; }
        public RidersViewBase FindRiderView { get; private set; }

        /// <summary>
        /// Null until CreateCurrentValuesView runs; LayoutChildren checks for null before laying it
        /// out.
        /// </summary>
        protected CurrentValuesViewBase currentValuesView;

        /// <summary>
        /// Casts the base controller field. CreateController adds a TrainingScreenController, so
        /// the cast yields that component; any other controller type would give null here.
        /// </summary>
        public TrainingScreenController Controller
        {
            get { return controller as TrainingScreenController; }
        }

        /// <summary>
        /// Recomputed each frame in Update from whether an EndTrainingConfirmationDialog is shown.
        /// </summary>
        public bool EndRideConfirmationDialogDisplayed { get; private set; }
        /// <summary>
        /// Recomputed each frame in Update. It is also true while an EndRaceConfirmationDialog is
        /// shown, not only a TrainingPausedDialog.
        /// </summary>
        public bool TrainingPausedDialogDisplayed { get; private set; }

        protected PeldaRia.UI.UIButton pauseButton;
        /// <summary>
        /// Set by ShowWarmUpDialog and cleared by HideWarmUpDialog; SetWarmUpData does nothing
        /// while it is null.
        /// </summary>
        private WarmUpDialog warmUpDialog;
        /// <summary>
        /// Set by ShowCooldownDialog and cleared by HideCoolDownDialog; SetCoolDownData does
        /// nothing while it is null.
        /// </summary>
        private CoolDownDialog coolDownDialog;
        /// <summary>
        /// Once assigned, UpdateEventStartCountdownDialog reuses this dialog instead of opening a
        /// new one.
        /// </summary>
        private EventStartCountdownDialog eventStartCountdownDialog;

        private PeldaRia.UI.UILabel countDownLabel;
        /// <summary>
        /// Replaced on each ShowLap call that takes lap data, and destroyed by HideLapView.
        /// </summary>
        private LapCreatedView lapCreatedView;
        
        private RouteTrainingSydenorPointsView sydenorPointsView;

        public override float ScreenScale
        {
            get { return UserSettings.UIScale; }
        }

        protected override void Awake()
        {
            base.Awake();

            googleAnalytics = Caliburn.Micro.IoC.Get<GoogleAnalytics>();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Placed as first sibling so the statistics view is drawn behind the other screen
            // children; it starts hidden and is toggled by ToggleStatistics.
            StatisticsView = CreateStatisticsView();
            Controller.StatisticsController = StatisticsView.Controller;
            StatisticsView.Active = false;
            StatisticsView.SetAsFirstSibling();

            // Created without an icon or action label; UpdatePauseButton later sets its icon and
            // visibility depending on race and tutorial mode.
            pauseButton = ButtonFactory.CreateBlack(transform, null, null, ButtonSize.Plain, ButtonStyle.Round);
            pauseButton.name = "pauseButton";
            pauseButton.OnClick.AddListener(PauseButtonClicked);

            DetailAltitudeChart = UIRect.Create<DetailAltitudeChartView>(transform);
            Controller.DetailAltitudeChartController = DetailAltitudeChart.Controller as DetailAltitudeChartController;

            TrainingTimeView = UIRect.Create<TrainingTimeView>(transform);

            DraftingIndicatorView = UIRect.Create<DraftingIndicatorView>(transform, "DraftingIndicatorView");
            // The drafting indicator's visibility feeds LayoutChildren, where the detail magnet
            // view's Top depends on its Alpha and Bottom. Any change therefore requests a
            // relayout.
            DraftingIndicatorView.VisibilityChangedAction = () => { NeedsLayoutChildren = true; };
            DraftingIndicatorView.Hide(false);

            MagnetView = CreateMagnetView();
            MagnetView.Active = false;

            NearbyRidersView = CreateNearbyRidersView();
            Controller.NearbyRidersController = NearbyRidersView.Controller;
            // The nearby-riders list gets its rank lookup from the same Controller.GetRiderRank
            // that the find-rider list uses.
            Controller.NearbyRidersController.GetOnlineRaceRiderRankFunc = Controller.GetRiderRank;

            AltitudeChart = UIRect.Create<TrainingAltitudeChartView>(transform);
            Controller.AltitudeChartController = AltitudeChart.Controller as TrainingAltitudeChartController;

            FindRiderView = CreateRidersView();
            // Each edit of the search field calls Controller.SearchRiders with the new text;
            // clicking a listed rider calls Controller.SkipToRider.
            FindRiderView.SearchInputField.OnValueChanged.AddListener(Controller.SearchRiders);
            FindRiderView.Active = false;
            FindRiderView.RidersListView.RiderClickedAction = Controller.SkipToRider;
            FindRiderView.RidersListView.GetRiderRankFunc = Controller.GetRiderRank;

            // dialogsView is in the bottom of the tree so all UI can be displayed under its dialogs
            dialogsView.SetAsLastSibling();

            // Large centred label that shows the start countdown digits and then "GO"; hidden
            // until ShowCountDown runs.
            countDownLabel = UIRect.Create<PeldaRia.UI.UILabel>(transform, "countDownLabel");
            countDownLabel.FontSize = 300;
            countDownLabel.FontStyle = FontStyle.Bold;
            countDownLabel.Color = Color.white;
            countDownLabel.Active = false;

            sydenorPointsView = UIRect.Create<RouteTrainingSydenorPointsView>(transform);
            sydenorPointsView.name = nameof(sydenorPointsView);
            sydenorPointsView.AllowsCoinAutoRotation = true;
            // Visible only for the cycling profile while the find-rider view is closed;
            // UpdateSydenorPointsViewVisibility reapplies this rule after toggles.
            sydenorPointsView.Active = ShouldShowSydenorPoints;
        }

        /// <summary>
        /// Must be called separately from Initialize; TutorialView stays null until it is, and
        /// LayoutChildren checks for null.
        /// </summary>
        public void InitTutorialView()
        {
            TutorialView = CreateTutorialView();
        }

        protected override BaseTrainingScreenController CreateController()
        {
            return AddComponent<TrainingScreenController>();
        }

        /// <summary>
        /// The view type follows the selected sport profile: cycling and running each have their
        /// own view, and any other profile throws. Call this after the profile is known, because
        /// the view is wired into the controller and the screen is relaid out.
        /// </summary>
        public void CreateCurrentValuesView()
        {
            switch (Controller.SelectedSportProfile)
            {
                case SportProfile.Cycling:
                    currentValuesView = UIRect.Create<CurrentValuesViewCycling>(transform);
                    break;

                case SportProfile.Running:
                    currentValuesView = UIRect.Create<CurrentValuesViewRunning>(transform);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("SelectedSportProfile");
            }
            
            Controller.CurrentValuesViewController = currentValuesView.Controller;
            currentValuesView.ConnectTrainerAction = Controller.ShowDeviceScreen;

            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Coroutine that shows the "GO" text while shrinking it, then hides the label. The label
        /// is checked every frame because the screen may be destroyed mid-animation; in that case
        /// the coroutine stops without touching the label.
        /// </summary>
        private IEnumerator ShowStartText()
        {
            countDownLabel.Text = I18n.Training.Get("trainingCountdownGoLabel");
            var floatAnim = new FloatAnimation(0f,
                StartCountDownTextEffectSizeChange,
                StartCountDownTextEffectDuration,
                null,
                null);
            while (floatAnim.IsFinished == false)
            {
                if (countDownLabel.IsDestroyed())
                {
                    yield break;
                }

                LayoutCountDown(floatAnim.GetValue());
                yield return null;
            }

            if (countDownLabel.IsDestroyed())
            {
                yield break;
            }

            countDownLabel.Active = false;
        }

        /// <summary>
        /// The label's scale is 1 + ratio, so a ratio of 0 means normal size and negative values
        /// shrink it; the label is re-centred on the screen each time.
        /// </summary>
        private void LayoutCountDown(float ratio)
        {
            countDownLabel.gameObject.transform.localScale = Vector3.one * (1 + ratio);
            countDownLabel.Layout(0.5f, 0.5f, 0.5f, 0.5f);
        }

        /// <summary>
        /// The shown digit is the whole-seconds part plus one. For example, 2.4 s shows "3", and
        /// 0.3 s shows "1".
        /// </summary>
        public void ShowCountDown(float timeToStart)
        {
            countDownLabel.Active = true;
            countDownLabel.Text = $"{(int)timeToStart + 1}";
            float val = (timeToStart - (int)timeToStart) * CountDownTextEffectSizeChange;
            LayoutCountDown(val);

            // Every call with timeToStart at or below zero starts another ShowStartText, which
            // immediately replaces the digit with the "GO" text.
            if (timeToStart <= 0)
            {
                StartCoroutine(ShowStartText());
            }
        }

        /// <summary>
        /// The first call opens the dialog and marks it for group rides when needed; later calls
        /// only update the formatted countdown text.
        /// </summary>
        public void UpdateEventStartCountdownDialog(double time)
        {
            if (eventStartCountdownDialog == null)
            {
                eventStartCountdownDialog = dialogsView.ShowDialog<EventStartCountdownDialog>();
                if (Controller.GroupRideMode)
                {
                    eventStartCountdownDialog.SetGroupRide();
                }
            }

            eventStartCountdownDialog.SetCountdownValue(TimeFormatter.Format(time, TimeFormat.Style4));
        }

        /// <summary>
        /// Only hides the dialog; the field keeps its reference.
        /// </summary>
        public void HideOnlineRaceCountdownDialog()
        {
            if (eventStartCountdownDialog == null)
            {
                return;
            }

            eventStartCountdownDialog.Hide();
        }

        /// <summary>
        /// Acts only in tutorial mode. It replaces all menu button listeners with SkipTutorial and
        /// swaps in the close icon, and nothing in this class restores the original behaviour.
        /// </summary>
        public void UpdateMainButton(bool tutorial)
        {
            if (tutorial == false)
            {
                return;
            }

            menuButton.OnClick.RemoveAllListeners();
            menuButton.Image.Sprite = Resources.Load<Sprite>(CloseButtonIconPath);
            menuButton.Image.Size = new Vector2(20, 20);
            menuButton.OnClick.AddListener(Controller.SkipTutorial);
        }

        /// <summary>
        /// In tutorial mode the pause button is hidden. Otherwise it shows a pause icon for
        /// ordinary rides or a stop icon in races, drawn at half its native size.
        /// </summary>
        public void UpdatePauseButton(bool race, bool tutorial)
        {
            if (tutorial)
            {
                pauseButton.Active = false;
                return;
            }

            pauseButton.Active = true;
            string iconPath = race == false ? PauseButtonIconPath : StopButtonIconPath;
            pauseButton.Image.Sprite = Resources.Load<Sprite>(iconPath);
            pauseButton.Image.Size = pauseButton.Image.NativeSize / 2;
        }

        /// <summary>
        /// Clicks are ignored in tutorial mode. In race mode the button ends the ride; otherwise it
        /// toggles between paused and resumed.
        /// </summary>
        private void PauseButtonClicked()
        {
            if (Controller.TutorialMode)
            {
                return;
            }

            if (Controller.RaceMode)
            {
                Controller.EndRide(true);
            }
            else
            {
                Controller.PauseOrResume();
            }
        }

        protected override void Update()
        {
            base.Update();

            ShowNearbyRidersList = UserSettings.ShowNearbyRiders;
            ShowDetailAltitudeChart = UserSettings.ShowAltitudeDetail;
            
            TrainingPausedDialogDisplayed = dialogsView.IsDialogDisplayed<TrainingPausedDialog>() || dialogsView.IsDialogDisplayed<EndRaceConfirmationDialog>();
            EndRideConfirmationDialogDisplayed = dialogsView.IsDialogDisplayed<EndTrainingConfirmationDialog>();

            // The button is disabled while warm-up is shown unless in race mode, and always while
            // the cool-down or either end confirmation dialog is open. For example, a warm-up
            // dialog during a race leaves it clickable.
            pauseButton.Interactable = (!dialogsView.IsDialogDisplayed<WarmUpDialog>() || Controller.RaceMode) &&
                !dialogsView.IsDialogDisplayed<CoolDownDialog>() &&
                !dialogsView.IsDialogDisplayed<EndTrainingConfirmationDialog>() &&
                !dialogsView.IsDialogDisplayed<EndRaceConfirmationDialog>();
            
            UpdateViewsVisibility();

            // FindRiderView is null-checked throughout the class, so a screen without a find-rider
            // view still runs.
            if (FindRiderView != null)
            {
                UpdateFindRider();
            }
        }

        /// <summary>
        /// Refreshes at most once per UpdateFindRiderListInterval, and only while the view is open.
        /// The controller updates its rider list first, then the view receives the whole list and
        /// redraws its visible rows.
        /// </summary>
        private void UpdateFindRider()
        {
            if (!FindRiderView.Active)
            {
                return;
            }

            if (Clock.SecondsSince(findRiderLastUpdateTimestamp) < UpdateFindRiderListInterval)
            {
                return;
            }

            findRiderLastUpdateTimestamp = Clock.Now;

            Controller.UpdateRidersListIfNeeded();
            FindRiderView.AllRiders = Controller.GetRidersList();
            FindRiderView.UpdateVisibleRiders();
        }

        private bool ShouldShowSydenorPoints => controller.SelectedSportProfile == SportProfile.Cycling && !IsFindRiderViewVisible;

        private bool IsFindRiderViewVisible => FindRiderView != null && FindRiderView.Active;

        /// <summary>
        /// Statistics and find-rider are mutually exclusive, so toggling statistics always closes
        /// the find-rider view. Layout runs immediately here rather than through
        /// NeedsLayoutChildren.
        /// </summary>
        public virtual void ToggleStatistics()
        {
            StatisticsView.Active = !StatisticsView.Active;
            
            if (FindRiderView != null)
            {
                FindRiderView.Active = false;
            }

            UpdateSydenorPointsViewVisibility();
            LayoutChildren();
        }

        /// <summary>
        /// Opening the find-rider view reloads it with the current rider list. Statistics is always
        /// closed, and the points view is re-evaluated because its visibility depends on this view.
        /// </summary>
        public virtual void ToggleFindRider()
        {
            if (FindRiderView != null)
            {
                FindRiderView.Active = !FindRiderView.Active;
                if (FindRiderView.Active)
                {
                    ReloadRidersList(Controller.GetRidersList());
                }
            }

            StatisticsView.Active = false;

            UpdateSydenorPointsViewVisibility();
        }

        /// <summary>
        /// Ignored while the find-rider view is missing or closed, so the controller can call this
        /// freely.
        /// </summary>
        public void ReloadRidersList(List<RiderWrapper> riders)
        {
            if (FindRiderView == null || !FindRiderView.Active)
            {
                return;
            }

            FindRiderView.ReloadRidersList(riders);
        }

        public bool IsAnyDialogDisplayed => dialogsView.IsAnyDialogDisplayed;
        
        public void InitCurrentLapView(int currentLap, int totalLaps)
        {
            TrainingTimeView.SetLapIndicator(currentLap, totalLaps);
        }
        
        /// <summary>
        /// Positions every child after the base layout. Some positions depend on others computed
        /// earlier in this method (menu button, training time view, drafting indicator, detail
        /// altitude chart), so the order of steps matters.
        /// </summary>
        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            if (currentValuesView != null)
            {
                currentValuesView.Layout(0, 0, 0, 0, 10, 10);
            }

            dialogsView.Size = Size;

            TrainingTimeView.Layout(0.5f, 0, 0.5f, 0);
            // The menu button sits 10 units in from the top-right corner.
            menuButton.Layout(1, 0f, 1f, 0f, 0, 10f, 10f);
            // The right offset is the menu button's distance from the right edge plus 10, placing
            // the pause button just left of it. For example, width 1000 and menu Left 950 give an
            // offset of 60.
            pauseButton.Layout(1, 0f, 1f, 0f, 0, 10f, Width - menuButton.Left + 10f);

            // Shifted right by the safe-area left offset; the y of 100 is also the baseline used
            // for the nearby-riders offset below.
            DetailAltitudeChart.Position = new Vector2(10 + UIUtils.GetSafeLeftOffset(), 100);

            DraftingIndicatorView.CenterX = Width / 2;
            DraftingIndicatorView.Top = TrainingTimeView.Bottom + 17f;

            // Default position below the menu button; overridden when a simple magnet view is
            // active.
            sydenorPointsView.Top = menuButton.Bottom + 10f;
            sydenorPointsView.Right = Width - 10f;
            
            if (MagnetView != null)
            {
                if (MagnetView is DetailMagnetView detailMagnetView)
                {
                    detailMagnetView.CenterX = Width / 2;
                    // When the drafting indicator is effectively invisible (Alpha below 0.1), the
                    // magnet view takes the fixed top of 50; otherwise it sits 10 units below the
                    // indicator.
                    detailMagnetView.Top = (DraftingIndicatorView.Alpha < 0.1 ? 50 : DraftingIndicatorView.Bottom + 10);
                }
                else if (MagnetView is SimpleMagnetView simpleMagnetView)
                {
                    simpleMagnetView.Layout(1, 0f, 1f, 0f, 0, 80, 10f);
                    if (simpleMagnetView.Active)
                    {
                        // An active simple magnet view occupies the spot under the menu button, so
                        // the points view moves below it.
                        sydenorPointsView.Top = simpleMagnetView.Bottom + 10f;
                    }
                }
            }

            // The top offset is 193 when the detail altitude chart is shown, clearing the chart
            // placed at y 100, and 100 otherwise.
            NearbyRidersView.Layout(0f, 0f, 0f, 0f, 10 + UIUtils.GetSafeLeftOffset(), DetailAltitudeChart.Active ? 193 : 100);

            AltitudeChart.Width = Width;
            // The altitude chart spans the full width and is anchored to the bottom edge.
            AltitudeChart.Layout(0f, 1f, 0f, 1f);

            countDownLabel.Size = Size;
            if (splitResultsView != null)
            {
                splitResultsView.Layout(0f, 1f, 0f, 1f, 10, 0, 0, 10);
            }
            
            if (FindRiderView != null)
            {
                FindRiderView.Layout(0, 0, 0, 0, 230, 0, 0, 0);
                // The width leaves 240 units: the 230 left offset plus a 10-unit margin. The
                // height comes from the view's own content.
                FindRiderView.Size = new Vector2(Size.x - 240, FindRiderView.GetViewHeight());
            }
            
            if (lapCreatedView != null)
            {
                lapCreatedView.Layout(0.5f, 0.5f, 0.5f, 0.5f, 0, 0, 0, 0);
                // Moved to the second-to-last sibling position, just before the last child, so it
                // is drawn above the other screen views and below that last child.
                lapCreatedView.transform.SetSiblingIndex(transform.childCount - 2);
            }
            
            if (TutorialView != null && TutorialView.Active)
            {
                TutorialView.Size = Size;
            }
            
            // The statistics view is centred one frame later by a separate coroutine; every
            // LayoutChildren call starts another one.
            StartCoroutine(LayoutInNextFrame());
        }
        
        private IEnumerator LayoutInNextFrame()
        {
            yield return null;
            if (StatisticsView != null)
            {
                StatisticsView.Layout(0.5f, 0.5f, 0.5f, 0.5f);
            }
        }
        
        /// <summary>
        /// Idempotent: a second call while the view exists does nothing. The new view's controller
        /// is registered on the controller for split updates.
        /// </summary>
        public void ShowSplitsView()
        {
            if (splitResultsView != null)
            {
                return;
            }

            splitResultsView = UIRect.Create<SplitResultsView>(transform);
            Controller.SplitsController = splitResultsView.Controller;

            NeedsLayoutChildren = true;
        }

        public void HideSplitsView()
        {
            if (splitResultsView == null)
            {
                return;
            }

            // Unity's overloaded == treats a destroyed object as null, so after this
            // ShowSplitsView and LayoutChildren behave as if no splits view exists.
            Destroy(splitResultsView.gameObject);
        }

        /// <summary>
        /// Not shown in tutorial mode. The dialog is modal, and its right button starts warm-up
        /// only when warm-up is enabled.
        /// </summary>
        public void ShowStartTrainingDialog()
        {
            if (Controller.TutorialMode)
            {
                return;
            }

            var dialog = dialogsView.ShowDialog<StartTrainingDialog>();
            dialog.Modal = true;
            dialog.SetWarmUpEnabled(Controller.WarmUpEnabled);
            dialog.SetRaceMode(Controller.RaceMode);
            dialog.MainButtonClickAction = () => { Controller.StartTraining(); };
            dialog.RightButtonClickAction = () =>
            {
                if (Controller.WarmUpEnabled)
                {
                    Controller.StartWarmUp();
                }
            };
        }

        public void ShowTrainingPausedDialog()
        {
            if (Controller.TutorialMode)
            {
                return;
            }

            // Any open end-training confirmation is hidden first so the two dialogs never appear
            // together.
            var endTrainingDialog = dialogsView.GetDialog<EndTrainingConfirmationDialog>();
            if (endTrainingDialog != null)
            {
                endTrainingDialog.Hide();
            }

            var pausedDialog = dialogsView.ShowDialog<TrainingPausedDialog>();
            pausedDialog.MainButtonClickAction = () =>
            {
                Controller.ResumeTraining();
            };
            // Ending from the pause dialog finishes the training, then goes to cool-down if
            // enabled or closes the screen.
            pausedDialog.RightButtonClickAction = () =>
            {
                Controller.FinishTraining();
                if (Controller.CoolDownEnabled)
                {
                    Controller.StartCoolDown();
                }
                else
                {
                    Controller.Close();
                }
            };
        }

        /// <summary>
        /// Does nothing while the dialog is already shown. Confirming finishes the training and
        /// closes the screen.
        /// </summary>
        public void ShowSkipTutorialConfirmationDialog()
        {
            if (dialogsView.IsDialogDisplayed<SkipTutorialDialog>())
            {
                return;
            }

            var dialog = dialogsView.ShowDialog<SkipTutorialDialog>();
            dialog.MainButtonClickAction = () =>
            {
                Controller.FinishTraining();
                Controller.Close();
            };
        }

        public void ShowGroupRideLeaderDisconnectedDialog()
        {
            if (dialogsView.IsDialogDisplayed<GroupRideLeaderDisconnectedDialog>())
            {
                return;
            }

            dialogsView.ShowDialog<GroupRideLeaderDisconnectedDialog>();

            // Auto-hides after 10 seconds. Invoke needs the method by name, so
            // HideGroupRideLeaderDisconnectedDialog must keep that name.
            Invoke(nameof(HideGroupRideLeaderDisconnectedDialog), 10);
        }

        public void HideGroupRideLeaderDisconnectedDialog()
        {
            dialogsView.HideDialog<GroupRideLeaderDisconnectedDialog>();
        }

        /// <summary>
        /// Escape action of the event-mode warm-up dialog: ends warm-up and leaves the screen.
        /// </summary>
        private void CancelWarmupAction()
        {
            Controller.FinishWarmUp();
            Controller.Close();
        }

        /// <summary>
        /// In event mode the countdown dialog opens alongside a warm-up dialog with no main button
        /// or footer, so the warm-up can only be left by escape, which closes the screen. Otherwise
        /// the main button ends warm-up and starts the training.
        /// </summary>
        public void ShowWarmUpDialog(bool eventMode)
        {
            if (eventMode)
            {
                eventStartCountdownDialog = dialogsView.ShowDialog<EventStartCountdownDialog>();
                if (Controller.GroupRideMode)
                {
                    eventStartCountdownDialog.SetGroupRide();
                }

                warmUpDialog = dialogsView.ShowDialog<WarmUpDialog>();
                warmUpDialog.MainButton.Active = false;
                warmUpDialog.FooterInfoTextLabel.Active = false;
                warmUpDialog.EscapeAction = CancelWarmupAction;
            }
            else
            {
                warmUpDialog = dialogsView.ShowDialog<WarmUpDialog>();
                warmUpDialog.MainButtonClickAction = () =>
                {
                    Controller.FinishWarmUp();
                    Controller.StartTraining();
                };
            }
        }

        /// <summary>
        /// The base version only requests a relayout; overrides can react to isMultiLap.
        /// </summary>
        public virtual void UpdateLapButton(bool isMultiLap)
        {
            NeedsLayoutChildren = true;
        }

        public void HideDialog<T>() where T : BaseDialog
        {
            dialogsView.HideDialog<T>();
        }
        
        public void HideWarmUpDialog()
        {
            if (warmUpDialog == null)
            {
                return;
            }

            warmUpDialog.Hide();
            warmUpDialog = null;
        }

        /// <summary>
        /// Escape is ignored unless this screen is on top and no dialog is shown. It then closes
        /// statistics first, then find-rider, and only otherwise opens the menu.
        /// </summary>
        public override void OnEscape()
        {
            if (!IsOnTop)
            {
                return;
            }

            if (dialogsView.IsAnyDialogDisplayed)
            {
                return;
            }

            if (StatisticsView != null && StatisticsView.Active)
            {
                ToggleStatistics();
                return;
            }

            if (FindRiderView != null && FindRiderView.Active)
            {
                ToggleFindRider();
                return;
            }

            Controller.ShowMenu();
        }

        public void ShowCooldownDialog()
        {
            coolDownDialog = dialogsView.ShowDialog<CoolDownDialog>();
            // Finishing cool-down always closes the screen.
            coolDownDialog.MainButtonClickAction = () =>
            {
                Controller.FinishCoolDown();
                Controller.Close();
            };
        }

        public void HideCoolDownDialog()
        {
            if (coolDownDialog == null)
            {
                return;
            }

            coolDownDialog.Hide();
            coolDownDialog = null;
        }

        public void ShowTrainingFinishedDialog()
        {
            // Tutorial mode gets its own finished dialog, which simply closes. Otherwise the user
            // can ride again, or finish and go to cool-down or close.
            if (Controller.TutorialMode)
            {
                var tutorialFinishedDialog = dialogsView.ShowDialog<TutorialFinishedDialog>();
                tutorialFinishedDialog.MainButtonClickAction = Controller.Close;
            }
            else
            {
                var dialog = dialogsView.ShowDialog<TrainingFinishedDialog>();
                dialog.MainButtonClickAction = () => { Controller.RideAgain(); };

                dialog.RightButtonClickAction = () =>
                {
                    Controller.FinishTraining();
                    if (Controller.CoolDownEnabled)
                    {
                        Controller.StartCoolDown();
                    }
                    else
                    {
                        Controller.Close();
                    }
                };
            }
        }

        public void ShowResultsDialog(List<UserSplitResultData> splitResults, UserSplitResultData userResult)
        {
            // Skipped only when splitResults is an empty list and userResult is null. An already
            // open results dialog is reused and just receives the new results.
            if (splitResults?.Count == 0 && userResult == null)
            {
                return;
            }

            var dialog = dialogsView.GetDialog<ResultsDialog>();
            if (dialog == null)
            {
                dialog = dialogsView.ShowDialog<ResultsDialog>();
            }
            dialog.Controller.SetResults(splitResults, userResult);
        }

        /// <summary>
        /// For races, group rides get the group-ride wording, and races that are not online races
        /// get the time-trial wording; online races keep the dialog's default. Either dialog
        /// resumes on its main button and finishes on its right button.
        /// </summary>
        public virtual void ShowEndTrainingConfirmationDialog(bool race)
        {
            TwoButtonDialog dialog;
            if (race)
            {
                dialog = dialogsView.ShowDialog<EndRaceConfirmationDialog>();
                if (Controller.GroupRideMode)
                {
                    ((EndRaceConfirmationDialog)dialog).SetGroupRideMode();
                }
                else if (!Controller.OnlineRaceMode)
                {
                    ((EndRaceConfirmationDialog)dialog).SetTimeTrialMode();
                }
            }
            else
            {
                dialog = dialogsView.ShowDialog<EndTrainingConfirmationDialog>();
            }

            dialog.MainButtonClickAction = () => { Controller.ResumeTraining(); };
            dialog.RightButtonClickAction = () =>
            {
                Controller.FinishTraining();
                if (Controller.CoolDownEnabled)
                {
                    Controller.StartCoolDown();
                }
                else
                {
                    Controller.Close();
                }
            };
        }

        /// <summary>
        /// Does nothing if the dialog is already open. Confirming force-closes the screen.
        /// </summary>
        public void ShowEndOnlineRaceConfirmationDialog()
        {
            var endOnlineRaceConfirmationDialog = dialogsView.GetDialog<EndOnlineRaceConfirmationDialog>();
            if (endOnlineRaceConfirmationDialog != null)
            {
                return;
            }

            var dialog = dialogsView.ShowDialog<EndOnlineRaceConfirmationDialog>();
            dialog.MainButtonClickAction = () => { Controller.ForceClose(); };
        }

        /// <summary>
        /// Returns whether a dialog was found and hidden, so the caller can tell whether escape was
        /// consumed.
        /// </summary>
        public bool HideEndOnlineRaceConfirmationDialog()
        {
            var dialog = dialogsView.GetDialog<EndOnlineRaceConfirmationDialog>();
            if (dialog == null)
            {
                return false;
            }

            dialog.Hide();
            return true;
        }

        public void ShowEndTimeTrialDialog()
        {
            var dialog = dialogsView.ShowDialog<EndTimeTrialDialog>();
            dialog.MainButtonClickAction = () => { Controller.Close(); };
        }

        public void ShowEndRaceDialog()
        {
            var dialog = dialogsView.ShowDialog<EndRaceDialog>();
            dialog.MainButtonClickAction = () => { Controller.Close(); };
        }

        /// <summary>
        /// Opened with its button disabled; UpdateEndGroupRideDialog enables it later. Clicking
        /// hides the dialog, then starts cool-down if enabled or closes the screen.
        /// </summary>
        public void ShowEndGroupRideDialog()
        {
            if (dialogsView.IsDialogDisplayed<EndGroupRideDialog>())
            {
                return;
            }

            var dialog = dialogsView.ShowDialog<EndGroupRideDialog>();
            dialog.MainButtonClickAction = () =>
            {
                dialog.Hide();
                if (Controller.CoolDownEnabled)
                {
                    Controller.StartCoolDown();
                }
                else
                {
                    Controller.Close();
                }
            };

            dialog.MainButton.Interactable = false;
        }

        public void UpdateEndGroupRideDialog(bool enableButton)
        {
            var dialog = dialogsView.GetDialog<EndGroupRideDialog>();
            if (dialog != null)
            {
                dialog.MainButton.Interactable = enableButton;
            }
        }

        /// <summary>
        /// Shows a six-second flash message at the bottom announcing a new lap.
        /// </summary>
        public void ShowLap(Lap lap)
        {
            FlashMessageFactory.Create(
                I18n.Training.Get("trainingLapCreatedMessageText"),
                FlashMessageType.Info,
                FlashMessageLocation.Bottom,
                6f
            ).Show();
        }

        public void ShowLap(Lap last, Lap best, int currentLap, int totalLaps)
        {
            // Each call replaces the view shown and restarts its 10 s hide.
            HideLapView();
            CancelInvoke(nameof(HideLapView));
            lapCreatedView = UIRect.Create<LapCreatedView>(transform);
            lapCreatedView.Set(last, best, currentLap, totalLaps);

            NeedsLayoutChildren = true;
            Invoke(nameof(HideLapView), 10);
        }
        
        /// <summary>
        /// Unity's overloaded == makes a destroyed view compare equal to null, so repeated calls
        /// and the null checks in LayoutChildren are harmless.
        /// </summary>
        private void HideLapView()
        {
            if (lapCreatedView != null)
            {
                Destroy(lapCreatedView.gameObject);
            }
        }

        public void ShowTimeTrialBikeNotAllowed()
        {
            FlashMessageFactory.Create(
                I18n.Training.Get("timeTrialBikeNotAllowedForRace"),
                FlashMessageType.Info,
                FlashMessageLocation.Bottom,
                6f
            ).Show();
        }

        public void SetTrainingTime(double time)
        {
            TrainingTimeView.SetTrainingTime(time, double.MinValue);
        }

        /// <summary>
        /// No-op when no warm-up dialog is open. Values go through the same formatting as
        /// cool-down.
        /// </summary>
        public void SetWarmUpData(double resistance, double heartRate, double time)
        {
            if (warmUpDialog == null)
            {
                return;
            }

            var (power, hr, t) = FormatWarmupCooldownData(resistance, heartRate, time);

            warmUpDialog.SetPower(power);
            warmUpDialog.SetHeartRate(hr);
            warmUpDialog.SetTrainingTime(t);
        }

        /// <summary>
        /// No-op when no cool-down dialog is open.
        /// </summary>
        public void SetCoolDownData(double resistance, double heartRate, double time)
        {
            if (coolDownDialog == null)
            {
                return;
            }

            var (power, hr, t) = FormatWarmupCooldownData(resistance, heartRate, time);

            coolDownDialog.SetPower(power);
            coolDownDialog.SetHeartRate(hr);
            coolDownDialog.SetTrainingTime(t);
        }

        public void SetSydenorPoints(int points, float levelProgress, Color currentLevelColor)
        {
            sydenorPointsView.SetProgress(points, levelProgress, currentLevelColor);
        }
        
        /// <summary>
        /// Reapplies ShouldShowSydenorPoints after statistics or find-rider toggles.
        /// </summary>
        private void UpdateSydenorPointsViewVisibility()
        {
            sydenorPointsView.Active = ShouldShowSydenorPoints;
        }

        /// <summary>
        /// Formats warm-up and cool-down readings. A NaN resistance or heart rate becomes "N/A",
        /// while the time is always formatted.
        /// </summary>
        private static (string power, string hr, string time) FormatWarmupCooldownData(double resistance,
            double heartRate, double time)
        {
            string power = !double.IsNaN(resistance) ? Units.FormatPowerValue(resistance) : "N/A";
            string hr = !double.IsNaN(heartRate) ? Units.FormatHeartRateValue(heartRate) : "N/A";
            string timeStr = TimeFormatter.Format(time, TimeFormat.Style1);

            return (power, hr, timeStr);
        }
    }
}
