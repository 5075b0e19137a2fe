/*
 * Runs the route-training screen. It builds a training from the screen settings: an online race, a
 * group ride or a plain route ride, with an optional race flag. It then wires split checking,
 * virtual partners, tutorial riders and a multiplayer network controller around that training, and
 * each frame feeds their state to the charts, rider lists, splits, drafting and magnet views.
 * Start either joins an event that has begun, runs a warm-up until the event start, or shows a
 * start dialog while polling auto-start. Warm-up, main training and cool-down each add their
 * career session to one shared set, whose sum drives the points display. Closing finishes the
 * trainings, ends the network link, shows the activity detail screen and only then disposes the
 * trainings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using MPCommon;
using MPCommon.Messages;
using Sydenor.Backend;
using Sydenor.Backend.Activity;
using Sydenor.Backend.AR;
using Sydenor.Backend.Analytics;
using Sydenor.Backend.Analytics.GoogleAnalytic;
using Sydenor.Backend.Career;
using Sydenor.Backend.Device;
using Sydenor.Backend.DeviceSet;
using Sydenor.Backend.Event;
using Sydenor.Backend.Network;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Route.VirtualPartner;
using Sydenor.Backend.Training;
using Sydenor.Backend.Training.Drafting;
using Sydenor.Backend.Training.GroupRide;
using Sydenor.Backend.Training.Riders;
using Sydenor.Backend.Training.Riders.Checkers;
using Sydenor.Backend.Training.Riders.Settings;
using Sydenor.Backend.Training.Route;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Activity;
using Sydenor.UI.Activity.GroupRide;
using Sydenor.UI.Activity.MultiLap;
using Sydenor.UI.Common;
using Sydenor.UI.Common.CurrentValues;
using Sydenor.UI.Device;
using Sydenor.UI.Device.Lorvavo;
using Sydenor.UI.Factories;
using Sydenor.UI.Friends.Riders;
using Sydenor.UI.Training.AltitudeChart;
using Sydenor.UI.Training.Common;
using Sydenor.UI.Training.Dialog;
using Sydenor.UI.Training.Magnet;
using Sydenor.UI.Training.Menu;
using Sydenor.UI.Training.NearbyRiders;
using Sydenor.UI.Training.RidersList;
using Sydenor.UI.Training.Splits;
using Sydenor.UI.Training.Statistics;
using Sydenor.UI.Video;
using PeldaRia.Maths;
using PeldaRia.UI;
using PeldaRia.UI.FlashMessage;
using PeldaRia.Utils.Clocks;
using UnityEngine;

namespace Sydenor.UI.Training
{
    /// <summary>
    /// Fields such as training, screen, settings, networkController, video, arController, map and
    /// updateResolver come from the base class. The typed properties below cast them, so a cast
    /// that fails yields null.
    /// </summary>
    public class TrainingScreenController : BaseRouteTrainingScreenController
    {
        /// <summary>
        /// Career sessions of the warm-up, main training and cool-down. Because it is a set, adding
        /// the same session twice counts it once in SydenorPoints.
        /// </summary>
        private readonly HashSet<CareerTrainingSession> trainingCareerSessions = new HashSet<CareerTrainingSession>();

        /// <summary>
        /// Rounded points last pushed to the screen. -1 marks that nothing has been shown yet, so
        /// UpdateSydenorPoints compares against it before repainting.
        /// </summary>
        private int lastSydenorPoints = -1;

        /// <summary>
        /// Time of the last altitude-chart pin drag. DateTime.MinValue means no drag is pending.
        /// UpdateVideoPlayerControl re-enables video updates once 0.5 s have passed since this
        /// time.
        /// </summary>
        private DateTime lastDistanceChanged = DateTime.MinValue;

        /// <summary>
        /// Length of the countdown for a non-event race. For events it is also the number of
        /// seconds before the start at which the start dialog gives way to the countdown.
        /// </summary>
        private const int CountDownTimeSeconds = 5;

        /// <summary>
        /// Threshold compared against networkController.ClientLatency once per second.
        /// </summary>
        private const int MaxClientLatency = 600;

        /// <summary>
        /// The counter must exceed this value, so the warning appears on the 11th consecutive
        /// over-limit check.
        /// </summary>
        private const int LatencyWarningDisplayInterval = 10;

        /// <summary>
        /// float.MinValue means no countdown is armed. InitRaceCountdown arms it only from this
        /// value, and UpdateWarmup ends the warm-up as soon as it differs from it.
        /// </summary>
        private float countDown = float.MinValue;
        /// <summary>
        /// Tick count of the last latency check, used to throttle CheckNetworkLatency to one check
        /// per second.
        /// </summary>
        private long lastLatencyCheckTimestamp;
        private int latencyOverMaximumCounter;

        private DeviceSetManager deviceSetManager;

        private GoogleAnalytics googleAnalytics;
        private CareerManager careerManager;

        private bool resumeTrainingOnForeground;

        /// <summary>
        /// When the event start is more than 60 s away and the server time synchronization expires
        /// in less than this span, UpdateOnlineRaceTimeSync restarts it.
        /// </summary>
        private static readonly TimeSpan SyncTimeRefreshTrigger = TimeSpan.FromMinutes(10);

        private SplitsChecker splitsChecker;

        /// <summary>
        /// Route splits from RouteUtils.InitSplitsFromRoute. The online race network controller
        /// receives them as an array, and the last index is treated as the finish.
        /// </summary>
        private List<RouteDetailSplitData> splits;

        /// <summary>
        /// Non-null while a warm-up is running. Its presence, like that of coolDown, blocks
        /// auto-start and auto-resume.
        /// </summary>
        private WarmupTraining warmUp;
        private CooldownTraining coolDown;

        /// <summary>
        /// Shortest lap so far in a multi-lap race. It is used for the lap popup and for the result
        /// on the activity screen.
        /// </summary>
        private Lap multiLapBestLap;

        /// <summary>
        /// Filled once, when the tutorial shows message index 2. UpdateTutorial steers these
        /// riders' power.
        /// </summary>
        private readonly List<TutorialRider> tutorialRiders = new List<TutorialRider>();

        /// <summary>
        /// Dirty flag set by rider add and remove events. UpdateRidersListIfNeeded consumes it, so
        /// the list reloads at most once per frame.
        /// </summary>
        private bool needsUpdateRidersList;

        public float UIScale => userManager.GetSettings().UIScale;

        public TrainingAltitudeChartController AltitudeChartController { get; set; }

        public DetailAltitudeChartController DetailAltitudeChartController { get; set; }

        public CurrentValuesViewController CurrentValuesViewController { get; set; }

        public NearbyRidersController NearbyRidersController { get; set; }

        public StatisticsController StatisticsController { get; set; }

        public SplitResultsViewController SplitsController { get; set; }

        public Guid TrainingSessionId { get; private set; }

        public bool VideoAvailable => RouteData?.RouteInfo.HasVideo ?? false;

        private TrainingScreenBase Screen => screen as TrainingScreenBase;

        private RouteTraining Training => training as RouteTraining;

        private EventData OnlineRace => settings.EventData;

        private GroupRideData GroupRide => settings.GroupRide;

        private GroupRideTraining GroupRideTraining => training as GroupRideTraining;

        /// <summary>
        /// An online race takes precedence over a group ride. Both are null in a plain ride, and
        /// SecondsToStart then has nothing to read.
        /// </summary>
        private EventData EventData => OnlineRace ?? GroupRide;

        /// <summary>
        /// Parsed as (!EventMode &amp;&amp; RaceMode) ? true : (OnlineRace?.Drafting ?? false). A
        /// non-event race is a time trial. Otherwise the value is true only for an online race with
        /// drafting, and false without an online race.
        /// </summary>
        private bool TimeTrailMode => !EventMode && RaceMode ? true : OnlineRace?.Drafting ?? false;

        /// <summary>
        /// Positive before the event start and negative after it, measured against the event
        /// manager's server clock.
        /// </summary>
        private double SecondsToStart => (EventData.StartTimeUtc - eventManager.ServerTimeUtc).TotalSeconds;

        /// <summary>
        /// Sums the points of every collected career session. An empty set gives 0.
        /// </summary>
        private double SydenorPoints => trainingCareerSessions.Count <= 0 ? 0 : trainingCareerSessions.Sum(s => s.SydenorPoints);

        protected override int RoundedSydenorPoints => CareerHelper.RoundSydenorPoints(SydenorPoints);

        public bool RaceMode => settings.RaceMode;

        public bool OnlineRaceMode => settings.EventData != null;

        public bool GroupRideMode => settings.GroupRide != null;

        public bool TutorialMode => settings.TutorialMode;

        public bool WarmUpEnabled => userSettings.WarmUpEnabled;

        public bool CoolDownEnabled => userSettings.CoolDownEnabled;

        private BikeType SelectedBikeType => deviceSetManager.BikeDeviceSet?.BikeType ?? BikeType.Road;

        public (double Ftp, double CareerFtp, double CareerIntensityFactor) CareerInfoDebugValues =>
            (Training.MainRider.EstimatedFtp, Training.MainRider.CareerFtp, Training.MainRider.CareerIntensityFactor);

        /// <summary>
        /// Drafting needs the cycling profile. It applies to group rides, to online races with
        /// drafting, and to non-race rides outside online races. A non-event race (time trial)
        /// therefore has no drafting.
        /// </summary>
        private bool DraftingEnabled =>
            SelectedSportProfile == SportProfile.Cycling &&
            (GroupRideMode ||
             OnlineRaceMode && OnlineRace.Drafting ||
             !OnlineRaceMode && !RaceMode);

        /// <summary>
        /// True for a magnet-mode group ride in which the main rider is not the leader and the
        /// training really is a GroupRideTraining. Every magnet view, leader dialog and
        /// leader-finish branch keys off this.
        /// </summary>
        private bool UseMagnetMode =>
            GroupRideMode &&
            GroupRide.Mode == Sydenor.Backend.Event.GroupRideMode.Magnet &&
            !GroupRide.LeaderId.Equals(Training?.MainRider?.UserId) &&
            GroupRideTraining != null;

        /// <summary>
        /// Called by SplitsChecker.SplitPassed. It updates the split view with the passing flag
        /// set, stores the split time in the training and reports it to the race server. On
        /// multi-lap routes it also handles lap popups and the lap indicator.
        /// </summary>
        private void OnRiderPassSplit(int splitIndex)
        {
            // Without a checker no split data exists, so a stray callback is ignored.
            if (splitsChecker == null)
            {
                return;
            }

            var split = splitsChecker.GetSplit(splitIndex);
            var splitResults = splitsChecker.GetSplitResults(splitIndex);

            // Event trainings use the event clock, so split times in events are measured from the
            // event start.
            var trainingTime = GetTrainingTime();

            log.Info($"Rider passed split, index: {splitIndex}, time: {trainingTime}, results: {splitResults != null}");

            if (SplitsController != null)
            {
                SplitsController.UpdateSplit(split, splitResults, Training.MainRider, trainingTime, true, OnlineRaceMode);
            }

            Training.SetSplitResult(split.Distance, trainingTime);

            var onlineRaceController = networkController as NetworkControllerRaceRide;
            // Only the online race controller takes split results, and index -1 is never sent.
            if (onlineRaceController != null && splitIndex != -1)
            {
                onlineRaceController.SetSplitResult(splitIndex, Training.MainRider.UserId, TimeSpan.FromSeconds(trainingTime));
            }

            // LapFinishIndex is zero-based. With 3 laps, LapFinishIndex 2 is the last lap. After
            // lap 1 (index 0) the indicator shows lap 2 of 3.
            if (IsMultiLap && split.IsLapFinish)
            {
                var maxLaps = OnlineRace.Laps;
                var isLastLapFinish = split.LapFinishIndex + 1 == maxLaps;
                var lap = CreateLap();
                if (lap != null)
                {
                    // A new lap replaces the best lap only when it is shorter. On the first lap
                    // the best lap is still null, so that lap is shown without a best lap and is
                    // stored further down.
                    if (multiLapBestLap != null && multiLapBestLap.Duration > lap.Duration)
                    {
                        multiLapBestLap = lap;
                    }

                    Screen.ShowLap(lap, multiLapBestLap, split.LapFinishIndex + 1, maxLaps);
                }

                if (isLastLapFinish)
                {
                    Screen.TrainingTimeView.ShowLapIndicator(false);
                }
                else
                {
                    Screen.TrainingTimeView.SetLapIndicator(split.LapFinishIndex + 2, maxLaps);
                }

                // Runs after ShowLap, so the first completed lap becomes the reference for later
                // laps.
                if (multiLapBestLap == null)
                {
                    multiLapBestLap = lap;
                }
            }
        }

        protected override void Awake()
        {
            // Services are resolved from the Caliburn.Micro IoC container here. Start,
            // InitTraining and the finish and points code rely on them, and Unity runs Awake
            // before Start.
            base.Awake();

            SetCrashHandlerScreenName("training");

            deviceSetManager = IoC.Get<DeviceSetManager>();
            googleAnalytics = IoC.Get<GoogleAnalytics>();
            careerManager = IoC.Get<CareerManager>();
        }

        protected override void Start()
        {
            base.Start();

            if (screen is TrainingScreenDesktop desktop)
            {
                desktop.ChangeViewButton.OnClick.AddListener(() => analytics.ViewChangeClick());
            }

            var user = userManager.GetUser();
            DetailAltitudeChartController.SetData(RouteData, user.UnitSystem);
            AltitudeChartController.SetData(RouteData, user.UnitSystem, Training.Race);

            if (DraftingEnabled)
            {
                Screen.DraftingIndicatorView.SetDraftingPositions(1, 15, 3);
            }

            // If the server clock is already past the start time, the rider joins the running
            // event at once. Otherwise a warm-up runs, and UpdateCountDown later ends it and
            // starts the training.
            if (EventMode)
            {
                if ((EventData.StartTimeUtc - eventManager.ServerTimeUtc).TotalMilliseconds <= 0)
                {
                    StartTraining();
                }
                else
                {
                    StartWarmUp();
                }
            }
            else
            {
                // Outside events, TryAutoStartTraining is polled once a second from 5 s on.
                // StartTrainingInternal cancels the polling once the training has really started.
                Screen.ShowStartTrainingDialog();
                InvokeRepeating(nameof(TryAutoStartTraining), 5, 1);
            }

            ViewMode = TrainingViewMode.Map;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// The Lorvavo build gets its own device screen. Other builds get the paired-devices screen
        /// for the selected sport.
        /// </summary>
        public void ShowDeviceScreen()
        {
            ScreensController.Push(
                PeldaRia.BuildConfig.IsLorvavoApp ?
                    UIRect.Create<LorvaVoDeviceScreen>() :
                    PairedDevicesScreenFactory.CreateScreen(SelectedSportProfile, false));
        }

        public override void Initialize(TrainingScreenSettings settings)
        {
            // The session id is set before base.Initialize, so the trainings created later by this
            // class carry the new id.
            TrainingSessionId = Guid.NewGuid();

            base.Initialize(settings);

            // InitSplits reads Training.MainRider, so the training must exist once base.Initialize
            // returns. InitSplits also has to run before SetMultiplayer, because the race
            // controller copies the splits array.
            InitSplits();
            InitView();
            InitVirtualPartners();
            SetTestRiders();
            SetMultiplayer(settings.MultiplayerServerInfo);

            Screen.CreateCurrentValuesView();

            InitTutorial();

            // Created last, once the video and AR controller from initialization are in place.
            playbackHelper = new TrainingPlaybackHelper(video, arController);
        }

        protected override void InitAnalytics()
        {
            // Every flag starts false. StartWarmUp, StartCoolDown and CheckLongInactivityAndClose
            // later set their flag to true before analytics.Send runs in ForceClose.
            analytics = new TrainingScreenAnalytics("TrainingScreen");
            analytics.Race(RaceMode);
            analytics.AR(ArData != null);
            analytics.WarmUp(false);
            analytics.CoolDown(false);
            analytics.AutoStop(false);
        }

        private void InitSplits()
        {
            splits = RouteUtils.InitSplitsFromRoute(RouteData);

            // An online race starts with no stored results, since results arrive later through
            // OnlineRaceNetworkController_OnSplitDataChanged. A non-event time trial compares
            // against the results passed in the settings. Any other ride keeps splitsChecker null,
            // and all split handling is skipped.
            if (OnlineRace != null)
            {
                SetSplitResults(null);
            }
            else if (!EventMode && TimeTrailMode)
            {
                SetSplitResults(settings.SplitResults);
            }
        }

        private void InitTutorial()
        {
            if (!TutorialMode)
            {
                return;
            }

            Screen.InitTutorialView();
            Screen.TutorialView.Controller.Initialize(Training);
            Screen.TutorialView.Controller.MessageShown = OnTutorialMessageShown;
        }

        protected override void InitTraining()
        {
            // In a drafting online race a time-trial bike is swapped for a road bike, and the
            // global bike weight is changed to match. DoFinishTraining restores the weight for the
            // selected bike.
            if (OnlineRace != null)
            {
                var bikeType = SelectedBikeType;
                if (OnlineRace.Drafting && SelectedBikeType == BikeType.TimeTrial)
                {
                    bikeType = BikeType.Road;
                    DeviceEnvironment.GetInstance().BikeWeight = BikeType.Road.BikeWeight();
                    Screen.ShowTimeTrialBikeNotAllowed();
                }
                training = trainingManager.CreateOnlineRaceTraining(RouteData, OnlineRace, SelectedSportProfile, bikeType, TrainingSessionId);
            }
            else if (GroupRide != null)
            {
                training = trainingManager.CreateGroupRiderTraining(RouteData, GroupRide, SelectedBikeType, TrainingSessionId);
            }
            else
            {
                training = trainingManager.CreateRouteTraining(RouteData, SelectedSportProfile, SelectedBikeType, RaceMode, TrainingSessionId);
            }

            // These handlers only see riders added or removed later. The loop below registers the
            // riders that already exist with the update resolver.
            Training.RiderAdded += Training_RiderAdded;
            Training.RiderRemoved += Training_RiderRemoved;

            foreach (var r in this.Training.AllRiders)
            {
                updateResolver.AddRider(r);
            }
        }

        protected override void InitMovingChekcer()
        {
            // The checker watches the main rider. OnMovingChanged drives auto-resume.
            movingChecker = new MovingChecker(Training.MainRider, deviceSetManager)
            {
                MovingChangedAction = OnMovingChanged
            };
        }

        protected override void InitVideo()
        {
            base.InitVideo();

            if (video != null)
            {
                // Video playback follows the main rider. The view toggle button is active only
                // when a video exists.
                video.Rider = Training?.MainRider;
            }

            if (Screen is TrainingScreenDesktop desktop)
            {
                desktop.ChangeViewButton.Active = video != null;
            }
        }

        private void InitView()
        {
            // remove find rider view if it is online race
            if (OnlineRace != null)
            {
                Destroy(Screen.FindRiderView.gameObject);
            }

            // Pin dragging moves the main rider, so it is disabled in races and in the tutorial.
            AltitudeChartController.RouteLength = RouteData.RouteInfo.Length;
            AltitudeChartController.AllowPinDrag = !RaceMode && !TutorialMode;
            AltitudeChartController.SetUpdateResolver(updateResolver);

            NearbyRidersController.OnlineRaceMode = OnlineRaceMode;
            NearbyRidersController.SetUpdateResolver(updateResolver);

            Screen.UpdatePauseButton(RaceMode, TutorialMode);
            Screen.UpdateLapButton(IsMultiLap);
            Screen.UpdateMainButton(TutorialMode);

            // The current lap comes from distance. A 30000 route with 3 laps has a lap length of
            // 10000, so a distance of 12500 gives (int)1.25 + 1 = lap 2.
            if (IsMultiLap)
            {
                var trackLapLength = RouteData.RouteInfo.Length / OnlineRace.Laps;
                var currentLap = (int) (Training.MainRider.RouteDistance / trackLapLength) + 1;
                Screen.InitCurrentLapView(currentLap, OnlineRace.Laps);
            }
        }

        private void InitVirtualPartners()
        {
            // Virtual partners are not used in events, and nothing is set up when the settings
            // hold no partners.
            if (EventMode)
            {
                return;
            }

            if (settings.VirtualPartners == null ||
                settings.VirtualPartners.Count <= 0)
            {
                return;
            }

            analytics.VirtualPartners(settings.VirtualPartners?.Count ?? 0);
            loggingManager.SetUserMetadata("partners", settings.VirtualPartners?.Count.ToString());

            var index = 0;
            foreach (var pair in settings.VirtualPartners)
            {
                // Entries without activity data are skipped without advancing index, so the colors
                // cycle over the partners actually added.
                if (pair.Value == null)
                {
                    continue;
                }

                var vr = new VirtualRider(
                    new VirtualRiderSettings
                    {
                        Sport = SelectedSportProfile,
                        BikeType = BikeType.Road,
                        Weight = pair.Value.UserWeight,
                        Route = Training.Route,
                        PartnerData = pair.Key,
                        ActivityData = pair.Value
                    });

                // Colors wrap by modulo. With 4 colors, index 5 takes color 1.
                vr.SetSkinColor(Colors.SkinColors[index % Colors.SkinColors.Length]);
                vr.SetUserColor(Colors.RiderColors[index % Colors.RiderColors.Length]);

                Training.AddVirtualRider(vr);

                index++;
            }
        }

        public void SearchRiders(string s)
        {
            // The filter text is read from the find-rider view inside GetRidersList.
            Screen.ReloadRidersList(GetRidersList());
        }

        /// <summary>
        /// Rank is 1 plus the number of riders further along the route. In online races, riders
        /// already at the finish are counted through the finish split results rather than by
        /// distance, so they are not counted twice. Example: 2 finished and 3 ahead on course give
        /// rank 6. A rider at the finish ranks by its place among the finish results.
        /// </summary>
        public int GetRiderRank(int riderId, int userId, GenderFilter genderFilter)
        {
            // An unknown rider id gives rank 0.
            var watcher = Training.AllRiders.SingleOrDefault(r => r.Id == riderId);
            if (watcher == null)
            {
                return 0;
            }

            // The gender filter narrows the riders counted by distance.
            var ridersToSearch = genderFilter == GenderFilter.All ? Training.AllRiders :
                Training.AllRiders.Where(r =>
                    genderFilter == GenderFilter.Men
                        ? r.Gender == UserGender.Male
                        : r.Gender == UserGender.Female);

            if (OnlineRaceMode)
            {
                if (watcher.IsAtFinish)
                {
                    // Finish results are ordered by time. FindIndex gives -1 when the rider has no
                    // finish result yet, and the rank then falls back to the distance count below.
                    var place = splitsChecker?.FinishSplitResults?.OrderBy(r => r.Time).ToList().FindIndex(r => r.UserId == watcher.UserId) ?? -1;
                    if (place != -1)
                    {
                        return place + 1;
                    }
                }

                return 1 + ridersToSearch.Count(r => !r.IsAtFinish && r.RouteDistance > watcher.RouteDistance) +
                       (splitsChecker?.FinishSplitResults?.Count ?? 0);
            }

            return 1 + ridersToSearch.Count(r => r.RouteDistance > watcher.RouteDistance);
        }

        public void SkipToRider(int riderId)
        {
            // An unknown id leaves the main rider where it is. Otherwise the main rider jumps to
            // the target's route distance.
            var target = Training.AllRiders.SingleOrDefault(r => r.Id == riderId);

            if (target == null)
            {
                return;
            }

            Training.MainRider.RouteDistance = target.RouteDistance;
        }

        private void SetSplitResults(IEnumerable<RouteSplitResultData> splitResults)
        {
            // Splits and results are sorted by ascending distance before they reach the checker.
            var l1 = splits?.OrderBy(s => s.Distance).ToList();
            var l2 = splitResults?.OrderBy(r => r.Distance).ToList();

            // Each split's user results are reordered fastest first. This reassigns UserResults on
            // the passed result objects themselves.
            l2?.ForEach(r =>
            {
                r.UserResults = r.UserResults?.OrderBy(r => r.Time).ToList();
            });

            // The checker receives the main rider's current distance as its starting point. It
            // reports passed splits through OnRiderPassSplit.
            splitsChecker = new SplitsChecker(l1, l2, Training.MainRider.RouteDistance)
            {
                SplitPassed = OnRiderPassSplit
            };
        }

        public void SetTestRiders()
        {
        }

        private void SetMultiplayer(MultiplayerServerInfo serverInfo)
        {
            // The tutorial runs without any network controller.
            if (TutorialMode)
            {
                return;
            }

            // Without server info a warning is flashed and networkController is left unset, so the
            // network steps in Update, latency and close all skip it.
            if (serverInfo == null)
            {
                FlashMessageFactory
                    .Create(I18n.Other.Get("netMultiplayerInitializeFail"), FlashMessageType.Warning,
                        FlashMessageLocation.Bottom, 6)
                    .Show();
            }
            else
            {
                var netSets = GetNetworkControllerSettings(serverInfo);

                log.Info($"Multiplayer server info has been set: {netSets.MpEndPointUrl}");

                if (OnlineRaceMode)
                {
                    // Only the race controller gets the split array and raises SplitDataChanged.
                    // EndNetworkConnection removes every handler attached here.
                    var online = new NetworkControllerRaceRide(training as RaceTraining, splits.ToArray(), netSets,
                        messenger);
                    online.SplitDataChanged += OnlineRaceNetworkController_OnSplitDataChanged;

                    networkController = online;
                }
                else if (GroupRideMode)
                {
                    networkController = new NetworkControllerGroupRide(training as GroupRideTraining, eventManager,
                        netSets, messenger);
                }
                else
                {
                    networkController = new NetworkControllerRide(Training, netSets, messenger);
                }

                networkController.RiderConnected += NetworkController_OnRiderConnected;
                networkController.RiderDisconnected += NetworkController_OnRiderDisconnected;
                networkController.ClientConnectionStateChanged += NetworkController_ConnectionStateChanged;
            }
        }

        /// <summary>
        /// Raised by the race controller when a split's results arrive. The last split index is the
        /// finish.
        /// </summary>
        private void OnlineRaceNetworkController_OnSplitDataChanged(int splitIndex, List<UserSplitResultData> splitResults)
        {
            splitsChecker?.SetSplitResults(splitIndex, splitResults);

            var raceFinished = splitIndex == splits.Count - 1;

            if (Training.MainRider.IsAtFinish && raceFinished)
            {
                // If the server sent the rider's own result, its position is 1 plus its index in
                // time order. Times 50, 40 and 60 with the rider's own 50 sort to 40, 50, 60,
                // which gives position 2.
                var userResult = splitResults.Find(r => r.UserId == userManager.GetUser().Id);
                if (userResult != null)
                {
                    var position = splitResults.OrderBy(r => r.Time).ToList().IndexOf(userResult) + 1;
                    userResult.Position = position;
                    Screen.ShowResultsDialog(splitResults, userResult);
                }
                else
                {
                    // Without the rider's own entry, the rank is computed from the event time
                    // against the received results, and a result is built locally.
                    var trainingTime = (training as RaceTraining).EventTime;
                    var position = SplitsHelper.GetSplitRank(trainingTime, splitResults, true);
                    userResult = CreateUserResult(Training.MainRider, trainingTime, position);
                    Screen.ShowResultsDialog(splitResults, userResult);
                }
            }
        }

        private void NetworkController_OnRiderDisconnected(NetRider rider)
        {
            // When the magnet leader leaves after finishing, LeaderFinished suppresses the
            // leader-lost overlay. Any other departure shows the leader-disconnected dialog. The
            // rider is removed in both cases.
            if (UseMagnetMode && GroupRideTraining.IsLeader(rider))
            {
                if (rider.Status == RiderStatus.Finished)
                {
                    GroupRideTraining.LeaderFinished = true;
                }
                else
                {
                    Screen.ShowGroupRideLeaderDisconnectedDialog();
                }
            }

            Training.RemoveNetRider(rider);
        }

        private void NetworkController_OnRiderConnected(NetRider rider)
        {
            // A returning magnet leader closes the disconnected dialog before being added back.
            if (UseMagnetMode && GroupRideTraining.IsLeader(rider))
            {
                Screen.HideGroupRideLeaderDisconnectedDialog();
            }

            Training.AddNetRider(rider);
            loggingManager.SetUserMetadata("net_riders", Training.NetRiders.Count.ToString());
        }

        private void Training_RiderAdded(IRider rider)
        {
            // Only route riders are tracked by the update resolver. The rider list reload is
            // deferred to the next Update.
            if (rider is IRouteRider r)
            {
                updateResolver.AddRider(r);
            }

            needsUpdateRidersList = true;
        }

        private void Training_RiderRemoved(int riderId)
        {
            updateResolver.RemoveRider(riderId);
            needsUpdateRidersList = true;
        }

        protected override void DoStartTraining()
        {
            // A non-event race arms a countdown, and UpdateCountDown starts the training when it
            // runs out. Events and plain rides go straight to StartTrainingInternal and its
            // guards.
            if (Training.Race && !EventMode)
            {
                InitRaceCountdown();
            }
            else
            {
                StartTrainingInternal();
            }

            Screen.HideDialog<StartTrainingDialog>();
        }

        private void InitRaceCountdown()
        {
            // Arming only from float.MinValue means repeated start requests neither restart nor
            // extend a countdown already running.
            if (countDown == float.MinValue)
            {
                countDown = CountDownTimeSeconds;
            }
        }

        protected override void UpdateViewMode()
        {
            if (TutorialMode)
            {
                // In the tutorial the map switches to video once, as soon as the video is
                // prepared. Other modes use the base rule.
                if (ViewMode == TrainingViewMode.Map && video != null && video.Prepared)
                {
                    ViewMode = TrainingViewMode.Video;
                }
            }
            else
            {
                base.UpdateViewMode();
            }
        }

        /// <summary>
        /// Callers may run this many times. It returns with nothing changed until, in event mode,
        /// network data has arrived (when there is a network controller) and training.Start()
        /// succeeds. Only after that are the career session, the listeners and the auto-start timer
        /// touched.
        /// </summary>
        private void StartTrainingInternal()
        {
            if (EventMode && networkController?.DataReceived == false)
            {
                return;
            }

            if (!training.Start())
            {
                return;
            }

            // The main training's career session joins any warm-up session already collected.
            AddCareerSession(training);

            googleAnalytics.LogTrainingStart();
            loggingManager.SetUserMetadata("training", "YES");

            CancelInvoke(nameof(TryAutoStartTraining));

            // DoFinishTraining removes this handler.
            Training.MainRider.FinishLineCrossed += MainRider_FinishLineCrossed;

            playbackHelper?.Resume();

            map.ZoomOutMode = false;
            map.FollowedRider = Training.MainRider;

            if (GroupRideTraining != null)
            {
                GroupRideTraining.TrainingCompleted += OnTrainingCompleted;

                // A magnet rider whose leader is absent once TotalTime exceeds 5 sees the
                // disconnected dialog right away.
                if (UseMagnetMode && GroupRideTraining.Leader == null && GroupRideTraining.TotalTime > 5)
                {
                    Screen.ShowGroupRideLeaderDisconnectedDialog();
                }

                if (Screen.MagnetView is DetailMagnetView detailMagnet)
                {
                    detailMagnet.MaxGapSeconds = (float) GroupRideTraining.MaxMagnetTimeGap;
                }
            }

            AltitudeChartController.MainRiderPositionChangedAction = l =>
            {
                // The dragged pin distance is clamped to 0 to Length - 1. On a 20000 route, a drag
                // to 25000 becomes 19999 and a drag to -100 becomes 0.
                Training.MainRider.RouteDistance = Math.Max(0, Math.Min(RouteData.RouteInfo.Length - 1, l));

                if (screen is TrainingScreenDesktop d)
                {
                    d.UpdateNavigation();
                }

                // The timestamp and the disabled video updates are undone by
                // UpdateVideoPlayerControl once dragging has paused.
                lastDistanceChanged = DateTime.UtcNow;

                if (video != null)
                {
                    video.VideoPlayerControl.AllowUpdate = false;
                }

                analytics.PinDistanceChange();
            };

            CurrentValuesViewController.Rider = Training.MainRider;

            if (Screen is TrainingScreenDesktop d2)
            {
                d2.UpdateNavigation();
            }

            if (training is EventTraining eventTraining)
            {
                if (networkController is NetworkControllerRaceWatch netWatch)
                {
                    // fetch latest user split time to display for main rider
                    if (eventTraining.EventTime > 10)
                    {
                        // The last split is the finish. Its index is sent as a short.
                        netWatch.RequestSplitResults((short) (splits.Count - 1));
                    }
                }
            }
        }

        private void OnTrainingCompleted(object sender, EventArgs e)
        {
            FinishGroupRide();
        }

        protected override void TryAutoStartTraining()
        {
            // Auto-start is suppressed while a warm-up or cool-down is running.
            if (warmUp != null || coolDown != null)
            {
                return;
            }

            base.TryAutoStartTraining();
        }

        public void EndRide(bool race)
        {
            // A running training asks for confirmation first. Otherwise warm-up, training and
            // cool-down are finished in that order, and Close may still show the online race
            // confirmation instead of closing.
            if (training.IsRunning)
            {
                Screen.ShowEndTrainingConfirmationDialog(race);
                return;
            }

            FinishWarmUp();
            FinishTraining();
            FinishCoolDown();

            Close();
        }

        public void SkipTutorial()
        {
            if (!TutorialMode)
            {
                return;
            }

            Screen.ShowSkipTutorialConfirmationDialog();
        }

        public void PauseOrResume()
        {
            // Races cannot be paused or resumed here. A training that is neither paused nor
            // running is left unchanged.
            if (RaceMode)
            {
                return;
            }

            if (training.IsPaused)
            {
                ResumeTraining();
            }
            else if (training.IsRunning)
            {
                PauseTraining();
            }
        }

        protected override void DoPauseTraining()
        {
            // Races are never paused. The finished dialog appears instead of the paused one when
            // the main rider is already at the finish.
            if (Training.Race)
            {
                return;
            }

            base.DoPauseTraining();

            map.ZoomOutMode = true;

            if (Training.MainRider.IsAtFinish)
            {
                Screen.ShowTrainingFinishedDialog();
            }
            else
            {
                Screen.ShowTrainingPausedDialog();
            }
        }

        protected override void DoResumeTraining()
        {
            map.ZoomOutMode = false;
            Screen.HideDialog<TrainingPausedDialog>();
        }

        protected override void DoFinishTraining()
        {
            googleAnalytics.LogTrainingFinish();

            if (arController != null && arController.PassedPanorama)
            {
                googleAnalytics.LogPanoramaUsed(RouteData.Id, userManager.GetSettings().AllowPanorama, GaPanoramaUsedEventBuilder.GaPanoramaUseMode.Training);
            }

            if (arController != null)
            {
                arController.Pause();
            }

            if (video != null)
            {
                video.VideoPlayer.Pause();
            }

            // This undoes the bike weight swap from InitTraining. It applies when a drafting race
            // gave the main rider a different bike type from the one selected.
            if ((OnlineRace?.Drafting ?? false) && Training.MainRider.BikeType != SelectedBikeType)
            {
                DeviceEnvironment.GetInstance().BikeWeight = SelectedBikeType.BikeWeight();
            }

            // These unsubscribe the handlers attached in InitTraining and StartTrainingInternal.
            Training.MainRider.FinishLineCrossed -= MainRider_FinishLineCrossed;
            Training.RiderAdded -= Training_RiderAdded;
            Training.RiderRemoved -= Training_RiderRemoved;

            CurrentValuesViewController.Rider = null;

            if (GroupRideTraining != null)
            {
                GroupRideTraining.TrainingCompleted -= OnTrainingCompleted;
            }
        }

        public void RideAgain()
        {
            // Every rider, virtual and networked included, goes back to the start before the
            // training resumes.
            foreach (var r in Training.AllRiders)
            {
                r.BackToStart();
            }

            if (arController != null)
            {
                arController.RideAgain();
            }

            ResumeTraining();
        }

        public void StartWarmUp()
        {
            // Repeated calls while a warm-up runs do nothing. The warm-up is its own training,
            // sharing the session id and adding its own career session.
            if (warmUp != null)
            {
                return;
            }

            analytics.WarmUp(true);
            warmUp = trainingManager.CreateWarmUpTraining(SelectedSportProfile, SelectedBikeType, $"Warm Up - {RouteData.RouteInfo.Name}", TrainingSessionId);

            warmUp.Start();

            AddCareerSession(warmUp);

            Screen.ShowWarmUpDialog(EventMode);

            // The current-values panel shows the warm-up rider until FinishWarmUp detaches it.
            CurrentValuesViewController.Rider = warmUp.MainRider;
        }

        public void FinishWarmUp()
        {
            if (warmUp == null)
            {
                return;
            }

            warmUp.Finish();
            // Clearing the field lets a later StartWarmUp create a new warm-up and re-enables
            // auto-start and auto-resume.
            warmUp = null;

            Screen.HideWarmUpDialog();

            CurrentValuesViewController.Rider = null;
        }

        public void StartCoolDown()
        {
            // Works like StartWarmUp. It runs after a race finish when cool-down is enabled.
            if (coolDown != null)
            {
                return;
            }

            analytics.CoolDown(true);
            coolDown = trainingManager.CreateCoolDownTraining(SelectedSportProfile, SelectedBikeType, $"Cool Down - {RouteData.RouteInfo.Name}", TrainingSessionId);
            coolDown.Start();

            AddCareerSession(coolDown);

            Screen.ShowCooldownDialog();

            CurrentValuesViewController.Rider = coolDown.MainRider;
        }

        public void FinishCoolDown()
        {
            if (coolDown == null)
            {
                return;
            }

            coolDown.Finish();
            // Clearing the field re-enables auto-start and auto-resume.
            coolDown = null;

            Screen.HideCoolDownDialog();

            CurrentValuesViewController.Rider = null;
        }

        public void ForceClose()
        {
            log.Info("Closing training screen");

            base.Close();

            // The order matters. CreateActivityAndShowDetailScreen reads Training.MainRider and
            // the training time, so the trainings are disposed only after it.
            ResetCrashReporterHandler();
            FinishTrainings();
            EndNetworkConnection();
            CreateActivityAndShowDetailScreen();

            warmUp?.Dispose();
            Training?.Dispose();
            coolDown?.Dispose();

            analytics.Send();
        }

        public override void Close()
        {
            // An online race that has reached the finish waits for the server to confirm the
            // finish status before closing. ForceClose skips this check.
            if (ShowOnlineRaceConfirmDialog())
            {
                return;
            }

            ForceClose();
        }

        private bool ShowOnlineRaceConfirmDialog()
        {
            if (OnlineRaceMode && Training.MainRider.IsAtFinish &&
                networkController is NetworkControllerRaceRide l && !l.IsFinishStatusConfirmed)
            {
                Screen.ShowEndOnlineRaceConfirmationDialog();
                return true;
            }

            return false;
        }

        private void ResetCrashReporterHandler()
        {
            // Clears the crash-report metadata set in StartTrainingInternal, InitVirtualPartners
            // and NetworkController_OnRiderConnected.
            loggingManager.SetUserMetadata("training", "NO");
            loggingManager.SetUserMetadata("partners", null);
            loggingManager.SetUserMetadata("net_riders", null);
        }

        private void FinishTrainings()
        {
            trainingManager.ClearAllTrainings();
        }

        private void EndNetworkConnection()
        {
            if (networkController == null)
            {
                return;
            }

            // Handlers are removed before EndClient so that no callbacks reach this screen
            // afterwards. Setting the field to null makes Update and the latency check skip the
            // network.
            networkController.RiderConnected -= NetworkController_OnRiderConnected;
            networkController.RiderDisconnected -= NetworkController_OnRiderDisconnected;
            networkController.ClientConnectionStateChanged -= NetworkController_ConnectionStateChanged;

            if (networkController is NetworkControllerRaceRide controllerRide)
            {
                controllerRide.SplitDataChanged -= OnlineRaceNetworkController_OnSplitDataChanged;
            }

            networkController.EndClient();
            networkController = null;
        }

        protected override bool AnimateViewModeChange()
        {
            // The property pattern is true only for a non-null training that is running.
            return training is {IsRunning: true};
        }

        protected override void ChangeViewMode(TrainingViewMode mode)
        {
            base.ChangeViewMode(mode);

            if (Screen is TrainingScreenDesktop desktop)
            {
                desktop.UpdateChangeViewButton(mode);
            }
        }

        protected override void CreateActivityAndShowDetailScreen()
        {
            if (CreateActivity(out var activity, out var importState))
            {
                MultiLapResultData multiLapResult = null;
                GroupRideResultData groupRideResult = null;
                // For a group ride rider who is not the leader, the result holds average power and
                // 100 minus average reality. Reality defaults to 100 without samples, giving 0. An
                // average reality of 75 gives 25.
                if (training is GroupRideTraining l && l.GroupRide.LeaderId != l.MainRider.UserId)
                {
                    var avgPower = Training.MainRider.SamplesBuffers[SydenorAttribute.Power].Average;
                    var avgReality = 100;
                    if (Training.MainRider.SamplesBuffers.ContainsKey(SydenorAttribute.RealityLevel))
                    {
                        avgReality = (int) Training.MainRider.SamplesBuffers[SydenorAttribute.RealityLevel].Average;
                    }

                    groupRideResult = new GroupRideResultData(avgPower, 100 - avgReality, null, null);
                }
                else if (IsMultiLap && multiLapBestLap != null && Training.MainRider.IsAtFinish)
                {
                    // The average lap time is total time over laps. 3600 over 3 laps gives 1200.
                    multiLapResult = new MultiLapResultData(multiLapBestLap.Duration, training.Time / OnlineRace.Laps);
                }

                ShowActivityDetailScreen(activity, importState, multiLapResult, groupRideResult);
            }
        }

        private void ShowActivityDetailScreen(ActivityData activity, ActivityImportState importState,
            MultiLapResultData multiLapResult = null, GroupRideResultData groupRideResult = null)
        {
            // CreateScreen picks the desktop or mobile variant of the activity detail screen.
            var screen = UIScreen.CreateScreen<ActivityDetailScreenBase, ActivityDetailScreenDesktop, ActivityDetailScreenMobile, ActivityDetailScreenDesktop>();

            try
            {
                var sydenorPoints = RoundedSydenorPoints;
                // Career points are passed as 0. The Sydenor points come from the collected
                // sessions.
                var careerPoints = 0;

                screen.Controller.SetActivityData(activity, importState, Training.MainRider, training.Time, sydenorPoints, careerPoints, multiLapResult, groupRideResult);
                ScreensController.Push(screen);
            }
            catch (Exception e)
            {
                // A failing SetActivityData or Push is logged and shown as a flash error, and the
                // close carries on.
                log.Error(e, "Unable to show activity detail, SetActivityData failed");

                FlashMessageFactory.CreateError("Oops, something went wrong, unable to show activity detail.", FlashMessageLocation.Bottom)
                                   .Show();
            }
        }

        public Lap CreateLap()
        {
            // Returns null without a training. Callers such as OnRiderPassSplit check for it
            // before showing a lap.
            if (training == null)
            {
                return null;
            }

            var lap = Training.Lap();
            analytics.Lap();

            return lap;
        }

        public override void ShowMenu()
        {
            // The tutorial has no menu.
            if (TutorialMode)
            {
                return;
            }

            var screen = UIScreen.CreateScreen<MenuScreen, MenuScreenDesktop, MenuScreenMobile, MenuScreenDesktop>();
            var controller = screen.Controller;

            screen.Video.Active = RouteData.RouteInfo.HasVideo;
            controller.VideoAction = () => { ViewMode = TrainingViewMode.Video; };

            screen.Map.Active = RouteData.RouteInfo.HasVideo;
            controller.MapAction = () => { ViewMode = TrainingViewMode.Map; };

            // Races drop the find-rider button. Otherwise the button is disabled once the main
            // rider is at the finish, and its toggle mirrors the find-rider view.
            if (RaceMode)
            {
                screen.RemoveFindRiderButton();
            }
            else
            {
                screen.FindRider.Button.Interactable = !Training.MainRider.IsAtFinish;
                controller.FindRiderAction = Screen.ToggleFindRider;
                screen.FindRider.IsOn = Screen.FindRiderView != null && Screen.FindRiderView.Active;
            }

            screen.Statistics.IsOn = Screen.StatisticsView != null && Screen.StatisticsView.Active;

            controller.StatisticsAction = Screen.ToggleStatistics;

            // Multi-lap races take laps from lap-finish splits, so the manual lap button is
            // removed.
            if (IsMultiLap)
            {
                screen.RemoveLapButton();
            }
            else
            {
                controller.LapAction = () =>
                {
                    var lap = CreateLap();
                    Screen.ShowLap(lap);
                };
            }

            controller.EndRideAction = () => { EndRide(RaceMode); };

            controller.Race = Training.Race;

            ScreensController.Push(screen);
            // Buttons are disabled after the push, based on open dialogs, whether the training is
            // running, and the running sport profile.
            screen.Controller.SetDisabledButtons(Screen.EndRideConfirmationDialogDisplayed || Screen.TrainingPausedDialogDisplayed, 
                training == null || !training.IsRunning,
                SelectedSportProfile == SportProfile.Running);
        }

        protected override void OnMovingChanged(bool isMoving)
        {
            // Auto-resume applies only to a paused main training, with no warm-up or cool-down
            // running and autoResume set. Any movement clears autoPaused.
            if (warmUp == null && coolDown == null && training != null && training.IsPaused && isMoving && autoResume)
            {
                ResumeTraining();
            }

            if (isMoving)
            {
                autoPaused = false;
            }
        }

        protected override void Update()
        {
            base.Update();

            UpdateOnlineRaceTimeSync();

            CheckNetworkLatency();

            UpdateFinishedStatusConfirmed();

            UpdateCountDown();

            UpdateNetworkController();

            UpdateLapButton();

            UpdateRidersListIfNeeded();

            UpdateMagnetView();

            // UpdateTraining returns true only after long inactivity has finished and closed the
            // screen. The remaining steps are then skipped for this frame.
            if (UpdateTraining())
            {
                return;
            }

            UpdateWarmup();

            UpdateCooldown();

            UpdateVideoPlayerControl();

            UpdateSydenorPoints();

            UpdateTutorial();
        }

        private void UpdateOnlineRaceTimeSync()
        {
            // For example, with the start 30 minutes away and the time sync expiring in 8 minutes,
            // the sync restarts. Within 60 s of the start no resync is begun.
            if (EventMode && training.IsPrepared && SecondsToStart > 60 && eventManager.ServerTimeSynchronizationExpiresIn < SyncTimeRefreshTrigger)
            {
                eventManager.StartServerTimeSynchronization();
            }
        }

        private void CheckNetworkLatency()
        {
            if (networkController == null)
            {
                return;
            }

            // At most one check per second. Each check that is not over the limit resets the
            // counter.
            if (DateTime.UtcNow.Ticks - lastLatencyCheckTimestamp < TimeSpan.TicksPerSecond)
            {
                return;
            }

            lastLatencyCheckTimestamp = DateTime.UtcNow.Ticks;

            if (networkController.ClientLatency > MaxClientLatency)
            {
                latencyOverMaximumCounter++;

                if (latencyOverMaximumCounter > LatencyWarningDisplayInterval)
                {
                    // Streamed video gets a sport-specific message. The switch handles cycling and
                    // running, and any other profile throws ArgumentOutOfRangeException.
                    var uiMessage = video != null && video.VideoSource == VideoSource.Stream
                        ? SelectedSportProfile switch
                        {
                            SportProfile.Cycling => FlashMessageFactory.CreateWarning(
                                I18n.Training.Get(
                                    "latencyWarningDownloadVideoCycling"), FlashMessageLocation.Bottom, 6),
                            SportProfile.Running => FlashMessageFactory.CreateWarning(
                                I18n.Training.Get(
                                    "latencyWarningDownloadVideoRunning"), FlashMessageLocation.Bottom, 6),
                            _ => throw new ArgumentOutOfRangeException()
                        }
                        : FlashMessageFactory.CreateWarning(I18n.Training.Get("latencyWarning"),
                            FlashMessageLocation.Bottom, 6);


                    uiMessage.Show();

                    // After a warning the counter restarts, so a lasting high latency warns on
                    // every 11th check.
                    latencyOverMaximumCounter = 0;
                }
            }
            else
            {
                latencyOverMaximumCounter = 0;
            }
        }

        public List<RiderWrapper> GetRidersList()
        {
            // Riders are ordered by route distance, furthest first. The search is a
            // case-insensitive substring match on NameLong, and an empty or missing search returns
            // everyone.
            IEnumerable<RiderWrapper> ridersWrapper = Training.AllRiders.OrderByDescending(r => r.RouteDistance)
                   .Select(r => r.ConvertToWrapperClass());

            var searchText = Screen.FindRiderView != null
                ? Screen.FindRiderView.SearchInputField.Text
                : null;

            if (!string.IsNullOrEmpty(searchText))
            {
                ridersWrapper = ridersWrapper.Where(r => r.NameLong.ToLower().Contains(searchText.ToLower()));
            }

            return ridersWrapper.ToList();
        }

        private void UpdateFinishedStatusConfirmed()
        {
            if (OnlineRaceMode)
            {
                if (networkController is NetworkControllerRaceRide {IsFinishStatusConfirmed: true})
                {
                    // When hiding the confirmation dialog reports true, the end-race dialog
                    // replaces it.
                    if (Screen.HideEndOnlineRaceConfirmationDialog())
                    {
                        Screen.ShowEndRaceDialog();
                        return;
                    }
                }
            }

            // The group ride end dialog is enabled once the server confirms the finish, or once
            // more than 4 s have passed since the finish packet was sent. TimeSpan.MinValue means
            // no packet has been sent.
            if (GroupRideMode && networkController is NetworkControllerGroupRide l &&
                (l.FinishedConfirmed ||
                 l.FinishPacketTimeStamp != TimeSpan.MinValue && l.TimeSinceFinishPacketSend(Clock.Now).TotalSeconds > 4))
            {
                Screen.UpdateEndGroupRideDialog(true);
            }
        }

        private void UpdateNetworkController()
        {
            networkController?.Update();
        }

        private void UpdateLapButton()
        {
            if (screen is TrainingScreenDesktop d)
            {
                d.LapButton.Interactable = training != null && training.IsRunning;
            }
        }

        public void UpdateRidersListIfNeeded()
        {
            // However many riders changed this frame, the list is rebuilt once.
            if (needsUpdateRidersList)
            {
                Screen.ReloadRidersList(GetRidersList());
                needsUpdateRidersList = false;
            }
        }

        private bool UpdateTraining()
        {
            if (training == null)
            {
                return false;
            }

            // Closing for inactivity finishes and disposes the trainings, so nothing after it may
            // touch them this frame.
            if (CheckLongInactivityAndClose())
            {
                return true;
            }

            // Reality level and drafting are set before Training.Update runs.
            UpdateRealityLevel();

            UpdateDrafting();

            Training.Update();

            // The resolver takes the live group ride leader, or -1 when there is none. The charts
            // below take the configured LeaderId instead.
            updateResolver.Update(Training.MainRider.Id, GroupRideTraining?.Leader?.Id ?? -1);

            CheckAndPerformAutoPause();

            var trainingTime = GetTrainingTime();
            Screen.SetTrainingTime(trainingTime);

            var leaderId = GroupRide?.LeaderId ?? -1;

            AltitudeChartController.UpdateChart(Training.MainRider.Id, leaderId);
            DetailAltitudeChartController.UpdateChart(Training.MainRider);
            NearbyRidersController.UpdateList(Training.MainRider.Id, leaderId);

            // Statistics are computed only while that view is displayed.
            if (StatisticsController.StatisticsDisplayed)
            {
                StatisticsController.UpdateStatistics(Training.MainRider);
            }

            UpdateSplits(trainingTime);

            return false;
        }

        private void UpdateTutorial()
        {
            if (!TutorialMode)
            {
                return;
            }

            if (tutorialRiders.Count == 0)
            {
                return;
            }

            // A missing power value (NaN) counts as 0 watts, so tutorial riders stop pushing when
            // the rider does.
            var mainRiderPower = Training.MainRider.GetCurrentValue(SydenorAttribute.Power);
            if (double.IsNaN(mainRiderPower))
            {
                mainRiderPower = 0;
            }

            foreach (var tutorialRider in tutorialRiders)
            {
                tutorialRider.RealityLevel = Training.MainRider.RealityLevel;
                tutorialRider.DraftingParameter = Training.MainRider.DraftingController.Factor;

                // d is the main rider's lead over this tutorial rider. At d within -10 to 10 the
                // rider keeps its last power.
                var d = Training.MainRider.RouteDistance - tutorialRider.RouteDistance;

                if (d < -10)
                {
                    // A tutorial rider more than 10 ahead rides at 0.8 to 0.9 of the main rider's
                    // power. Lerp gets the points (-50, 0.8) and (-10, 0.9), and the clamp keeps
                    // the factor in that range.
                    var p = VTMath.Lerp(-50, 0.8, -10, 0.9, d);
                    p = VTMath.Clamp(p, 0.8, 0.9);
                    tutorialRider.Power = mainRiderPower * p;
                }
                else if (d > 10)
                {
                    // A tutorial rider more than 10 behind gets 1.1 to 1.2 of the main rider's
                    // power, from the points (10, 1.1) and (50, 1.2), clamped, so it catches up.
                    var p = VTMath.Lerp(10, 1.1, 50, 1.2, d);
                    p = VTMath.Clamp(p, 1.1, 1.2);
                    tutorialRider.Power = mainRiderPower * p;
                }
            }
        }

        private void OnTutorialMessageShown(int index)
        {
            // Message index 2 spawns the tutorial riders once.
            if (index == 2)
            {
                if (tutorialRiders.Count > 0)
                {
                    // tutorial riders were already created
                    return;
                }

                CreateTutorialRiders();

                var watcherSpeed = Training.MainRider.Speed;

                for (var i = 0; i < tutorialRiders.Count; i++)
                {
                    var tutorialRider = tutorialRiders[i];
                    // Riders start 15 behind the main rider, never before the route start. A main
                    // rider at 10 puts them at 0. Moving riders get the main rider's speed plus 1,
                    // 2 and 3.
                    tutorialRider.RouteDistance = Math.Max(Training.MainRider.RouteDistance - 15, 0);
                    if (watcherSpeed > 0)
                    {
                        tutorialRider.Speed = watcherSpeed + (i + 1);
                    }
                    else
                    {
                        tutorialRider.Speed = 0;
                    }
                }
            }
        }

        private void CreateTutorialRiders()
        {
            // Three scripted riders copy the main rider's FTP and weight, with fixed looks and
            // cadence. They join both the training and the local list that UpdateTutorial steers.
            var tutorialRider1 = new TutorialRider(new TutorialRiderSettings
                {
                    UserName = "Lauren",
                    Gender = UserGender.Female,
                    SkinColor = Colors.SkinSand,
                    UserColor = Colors.Yellow,
                    JerseyId = 1,
                    Ftp = Training.MainRider.Ftp,
                    Sport = SportProfile.Cycling,
                    BikeType = BikeType.Road,
                    Weight = Training.MainRider.Weight,
                    Route = Training.Route
                })
                {Cadence = 83};

            var tutorialRider2 = new TutorialRider(new TutorialRiderSettings
                {
                    UserName = "Frank",
                    Gender = UserGender.Male,
                    SkinColor = Colors.SkinWarmBeige,
                    UserColor = Colors.Purple,
                    JerseyId = 207,
                    Ftp = Training.MainRider.Ftp,
                    Sport = SportProfile.Cycling,
                    BikeType = BikeType.Road,
                    Weight = Training.MainRider.Weight,
                    Route = Training.Route
                })
                {Cadence = 80};

            var tutorialRider3 = new TutorialRider(new TutorialRiderSettings
                {
                    UserName = "David",
                    Gender = UserGender.Male,
                    SkinColor = Colors.SkinSand,
                    UserColor = Colors.Yellow,
                    JerseyId = 216,
                    Ftp = Training.MainRider.Ftp,
                    Sport = SportProfile.Cycling,
                    BikeType = BikeType.Road,
                    Weight = Training.MainRider.Weight,
                    Route = Training.Route
                })
                {Cadence = 78};

            Training.AddTutorialRider(tutorialRider1);
            Training.AddTutorialRider(tutorialRider2);
            Training.AddTutorialRider(tutorialRider3);

            tutorialRiders.Add(tutorialRider1);
            tutorialRiders.Add(tutorialRider2);
            tutorialRiders.Add(tutorialRider3);
        }

        private bool CheckLongInactivityAndClose()
        {
            // Long inactivity ends the ride, records auto-stop in analytics, and closes the
            // screen.
            if (!movingChecker.IsLongInactive)
            {
                return false;
            }

            analytics.AutoStop(true);
            FinishTraining();
            Close();

            return true;
        }

        protected override void CheckAndPerformAutoPause()
        {
            // Races never auto-pause.
            if (Training.Race)
            {
                return;
            }

            base.CheckAndPerformAutoPause();
        }

        private void UpdateRealityLevel()
        {
            // The user's reality setting applies to non-race rides and to reality-mode group
            // rides. Otherwise the training's reality level is left as it is.
            if (!RaceMode || GroupRide?.Mode == Sydenor.Backend.Event.GroupRideMode.Reality)
            {
                Training.RealityLevel = userManager.GetSettings().RealityLevel;
            }
        }

        private void UpdateDrafting()
        {
            // The indicator's visibility follows DraftingEnabled even when drafting is off.
            Screen.DraftingIndicatorView.Active = DraftingEnabled;

            if (!DraftingEnabled)
            {
                return;
            }

            var drafting = Training.MainRider.DraftingController;

            // The drafting factor needs the AR controller together with the route slope at the
            // rider's distance and the rider's speed. Without the AR controller, drafting is
            // reset.
            if (arController != null && DraftingEnabled)
            {
                var slope = Training.Route.GetSlope(Training.MainRider.RouteDistance);
                var speed = Training.MainRider.Speed;

                drafting.Update(slope, speed, arController);
            }
            else
            {
                drafting.Reset();
            }

            if (drafting.IsDraftingActive)
            {
                Screen.DraftingIndicatorView.Show(true);
                Screen.DraftingIndicatorView.SetDraftingValue(drafting, userSettings.DraftingDisplayUnit);
            }
            else
            {
                Screen.DraftingIndicatorView.Hide(true);
            }
            Screen.DraftingIndicatorView.SetDraftingValue(drafting, userSettings.DraftingDisplayUnit);
        }

        private void UpdateSplits(double trainingTime)
        {
            if (splitsChecker == null)
            {
                return;
            }

            splitsChecker.Update(Training.MainRider.RouteDistance);

            var splitIndex = splitsChecker.CurrentSplitIndex;
            // The splits view shows while the rider is in a split, either when the user wants
            // split info or always at the finish split. Outside a split it is hidden only when
            // split info is turned off.
            var splitsViewVisible = splitIndex != -1 && (userSettings.ShowSplitInfo || splitIndex == splitsChecker.FinishSplitIndex);
            if (splitsViewVisible)
            {
                Screen.ShowSplitsView();
                if (SplitsController != null)
                {
                    var split = splitsChecker.GetSplit(splitIndex);
                    var splitResults = splitsChecker.GetSplitResults(splitIndex);

                    SplitsController.UpdateSplit(split, splitResults, Training.MainRider, trainingTime, false, OnlineRaceMode);
                }
            }
            else
            {
                if (!userSettings.ShowSplitInfo)
                {
                    Screen.HideSplitsView();
                }
            }
        }

        private void UpdateMagnetView()
        {
            // The magnet view is hidden outside magnet mode.
            Screen.MagnetView.Active = UseMagnetMode;

            if (!UseMagnetMode)
            {
                return;
            }

            var mainRider = GroupRideTraining.MainRider;
            var reality = GroupRideTraining.RideReality;

            // The view receives the time gap and 100 minus the reality level.
            Screen.MagnetView.UpdateMainRider(reality.TimeGap, 100 - reality.RealityLevel);
            Screen.MagnetView.ShowLeaderDisconnectedOverlay(GroupRideTraining.Leader == null &&
                                                            !GroupRideTraining.LeaderFinished);

            if (Screen.MagnetView is DetailMagnetView detailMagnetView)
            {
                // The side list holds every group rider except the leader and the main rider.
                // Leader distance falls back to 0 while the leader is gone.
                var otherRiders = GroupRideTraining.GroupRiders
                                                   .Where(r => r.UserId != GroupRideTraining.GroupRide.LeaderId &&
                                                               r.UserId != GroupRideTraining.MainRider.UserId)
                                                   .ToList();

                detailMagnetView.UpdateOtherRiders(otherRiders, reality.TimeGap, mainRider.RouteDistance,
                    GroupRideTraining.Leader?.RouteDistance ?? 0);
            }
        }

        private void UpdateWarmup()
        {
            if (warmUp == null)
            {
                return;
            }

            // UpdateCountDown runs earlier in the frame. Once it arms the countdown, the warm-up
            // ends, so a countdown cuts a warm-up short.
            if (countDown != float.MinValue)
            {
                FinishWarmUp();
                return;
            }

            warmUp.Update();

            var power = warmUp.MainRider.GetCurrentValue(SydenorAttribute.Power);
            var pulse = warmUp.MainRider.GetCurrentValue(SydenorAttribute.HeartRate);
            var time = warmUp.Time;

            Screen.SetWarmUpData(power, pulse, time);
        }

        private void UpdateCooldown()
        {
            if (coolDown == null)
            {
                return;
            }

            coolDown.Update();

            var power = coolDown.MainRider.GetCurrentValue(SydenorAttribute.Power);
            var pulse = coolDown.MainRider.GetCurrentValue(SydenorAttribute.HeartRate);

            Screen.SetCoolDownData(power, pulse, coolDown.Time);
        }

        private void UpdateVideoPlayerControl()
        {
            // Update video only if mouse dragging stopped 0.5 s ago

            if (lastDistanceChanged == DateTime.MinValue)
            {
                return;
            }

            if (DateTime.UtcNow.Subtract(lastDistanceChanged).TotalSeconds <= 0.5)
            {
                return;
            }

            if (video != null)
            {
                video.VideoPlayerControl.AllowUpdate = true;
            }

            // Resetting the timestamp re-enables video updates once per drag.
            lastDistanceChanged = DateTime.MinValue;
        }

        private void UpdateSydenorPoints()
        {
            int rp = RoundedSydenorPoints;
            // Repaints only when the rounded points change. A progress of -1 shows as 0, and a
            // missing level shows a clear color.
            if (rp != lastSydenorPoints)
            {
                var progress = careerManager.GetCurrentProgress();

                Screen.SetSydenorPoints(rp,
                                      progress != -1 ? progress : 0, 
                                      careerManager.GetCurrentMainLevel()?.GetColor() ?? Colors.Clear);
                lastSydenorPoints = rp;
            }
        }

        private void MainRider_FinishLineCrossed(IRouteRider rider)
        {
            // In a group ride, crossing the line ends the whole group ride.
            if (GroupRideMode)
            {
                FinishGroupRide();
                return;
            }

            // A race finishes first. It then ranks the time against the finish results and shows
            // them, then starts a cool-down if enabled, or else shows the end dialog.
            if (Training.Race)
            {
                FinishTraining();

                if (splitsChecker != null)
                {
                    var trainingTime = GetTrainingTime();
                    var position = SplitsHelper.GetSplitRank(trainingTime, splitsChecker.FinishSplitResults, OnlineRaceMode);
                    var userResult = CreateUserResult(Training.MainRider, trainingTime, position);

                    Screen.ShowResultsDialog(splitsChecker.FinishSplitResults, userResult);
                }

                if (CoolDownEnabled)
                {
                    StartCoolDown();
                }
                else
                {
                    ShowEndRaceDialog();
                }
            }
            else
            {
                // A plain ride pauses at the finish. DoPauseTraining shows the finished dialog
                // because the main rider is at the finish.
                PauseTraining();

                if (Screen.FindRiderView != null && Screen.FindRiderView.Active)
                {
                    Screen.FindRiderView.Active = false;
                }
            }
        }

        private void FinishGroupRide()
        {
            Screen.MagnetView.Active = false;
            FinishTraining();
            Screen.ShowEndGroupRideDialog();
        }

        private void ShowEndRaceDialog()
        {
            // Same check as ShowOnlineRaceConfirmDialog. An unconfirmed online race finish waits
            // on the confirmation dialog.
            if (OnlineRaceMode && Training.MainRider.IsAtFinish &&
                networkController is NetworkControllerRaceRide l && !l.IsFinishStatusConfirmed)
            {
                Screen.ShowEndOnlineRaceConfirmationDialog();
                return;
            }

            if (OnlineRaceMode)
            {
                Screen.ShowEndRaceDialog();
            }
            else
            {
                Screen.ShowEndTimeTrialDialog();
            }
        }

        private void UpdateCountDown()
        {
            // Nothing counts down until the training is prepared.
            if (!training.IsPrepared)
            {
                return;
            }

            if (EventMode)
            {
                // Online event countdown
                var seconds = (float) SecondsToStart;

                // AR idle animations are locked from 45 s before the start.
                if (arController != null && seconds < 45)
                {
                    arController.LockIdleAnimations = true;
                }

                // show count down only previous 5 seconds
                if (seconds > CountDownTimeSeconds)
                {
                    // More than 5 s before the start, only the start dialog is updated.
                    Screen.UpdateEventStartCountdownDialog(seconds);
                    return;
                }

                Screen.HideOnlineRaceCountdownDialog();

                // Within 5 s of the start, the countdown follows the server clock and goes
                // negative after the start.
                countDown = seconds;
            }
            else
            {
                // A countdown that was never armed (float.MinValue) or has run out does nothing. A
                // non-event race therefore attempts StartTrainingInternal once, on the frame its
                // countdown crosses 0.
                if (countDown <= 0)
                {
                    return;
                }

                // The countdown is frozen while another screen covers this one.
                if (!screen.IsOnTop)
                {
                    return;
                }

                countDown -= UnityEngine.Time.deltaTime;
            }

            // For events the countdown is only drawn after the network controller has received
            // data (or when there is none, without a multiplayer server), which matches the guard
            // in StartTrainingInternal.
            if ((EventMode && networkController?.DataReceived != false) || !EventMode)
            {
                Screen.ShowCountDown(countDown);
            }

            // For events this runs on every frame from the start time on, and
            // StartTrainingInternal's guards decide whether anything happens.
            if (countDown <= 0)
            {
                StartTrainingInternal();
            }
        }

        private void AddCareerSession(ITraining training)
        {
            // Trainings without a career session add nothing to the points.
            if (training.CareerSession != null)
            {
                trainingCareerSessions.Add(training.CareerSession);
            }
        }

        private static UserSplitResultData CreateUserResult(IRider rider, double time, int position)
        {
            // The time is given in seconds. UpdateRiderInfo's return value is what callers
            // receive.
            var r = new UserSplitResultData
            {
                UserId = rider.UserId,
                Time = TimeSpan.FromSeconds(time),
                Position = position
            };

            return r.UpdateRiderInfo(rider);
        }

        private double GetTrainingTime()
        {
            // Event trainings report the event clock. Other trainings report their own time, and 0
            // is returned when there is no training.
            return training switch
            {
                EventTraining eventTraining => eventTraining.EventTime,
                _ => training?.Time ?? 0
            };
        }
    }
}
