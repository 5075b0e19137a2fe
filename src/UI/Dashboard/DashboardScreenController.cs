using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using PeldaRia;
using PeldaRia.UI;
using Sydenor.Backend.Activity;
using Sydenor.Backend.Api;
using Sydenor.Backend.Career;
using Sydenor.Backend.Challenge;
using Sydenor.Backend.Device.LorvaVo;
using Sydenor.Backend.Event;
using Sydenor.Backend.LorvaVo;
using Sydenor.Backend.Network;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.Info;
using Sydenor.Backend.Route.Video;
using Sydenor.Backend.Route.VirtualPartner;
using Sydenor.Backend.Settings;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Dashboard.Event;
using Sydenor.UI.Dashboard.RouteList;
using Sydenor.UI.Dashboard.VirtualPartners;
using Sydenor.UI.Device;
using Sydenor.UI.Factories;
using Sydenor.UI.Map;
using Sydenor.UI.Menu;
using Sydenor.UI.Training;
using Sydenor.UI.UserProfile.New;
using Sydenor.UI.Workout.WorkoutList;
using UnityEngine.Purchasing;

namespace Sydenor.UI.Dashboard
{
    /// <summary>
    /// The dashboard's logic: the logged user's card and subscription button, the sport, the selected
    /// route of the sport (kept in the user's settings) with its detail, the recommended routes and the
    /// challenges, the store's subscription, and the screens the dashboard opens.
    /// </summary>
    public class DashboardScreenController : BaseScreenController, IHandle<UserRefreshedMessage>, IStoreListener,
        IHandle<ChallengesRefreshedMessage>, IHandle<CareerInfoRefreshedMessage>, IHandle<CareerLevelChangedMessage>
    {
        private const string SubscriptionProductId = "com.sydenor.subscription.monthly";

        private DashboardScreenBase screen;
        private IUserManager userManager;
        private RouteManager routeManager;
        private RouteInfoData route;
        private IStoreController store;
        private IExtensionProvider storeExtensions;
        private CancellationTokenSource startCancellation;

        public DashboardAltitudeChartController AltitudeChartController { private get; set; }

        public bool RaceMode { get; set; }

        public RouteMapController Map { get; private set; }

        public SportProfile SelectedSportProfile
        {
            get => userManager.GetSettings().SelectedSportProfile;
            set
            {
                if (value == SelectedSportProfile)
                    return;

                userManager.Save(settings => settings.SelectedSportProfile = value);
                screen.UpdateTrainingTypeToggle();
                screen.CreateCurrentValuesView();
                screen.SetSubscription(userManager.GetUser().Subscription, TgSubscriptionState);
                ShowSportProfileRoutes();
                if (screen.TrainingTypeToggleBar.SelectedIndex == (int)DashboardTrainingType.OnlineRace)
                    screen.ShowEventDashboard();
            }
        }

        public RouteDashboardViewController RouteDashboardController { private get; set; }

        private TgSubscriptionState TgSubscriptionState => IoC.Get<TgManager>()?.TgSubscriptionState ?? TgSubscriptionState.Unknown;

        protected override void Awake()
        {
            base.Awake();
            SetCrashHandlerScreenName("dashboard");
            screen = GetScreen<DashboardScreenBase>();
            userManager = IoC.Get<IUserManager>();
            routeManager = IoC.Get<RouteManager>();
            Map = FindObjectOfType<RouteMapController>();
        }

        protected override void Start()
        {
            base.Start();

            ShowUser(userManager.GetUser());
            ShowCareer();
            if (screen.SportProfileToggleBar != null)
                screen.SportProfileToggleBar.SelectedIndex = (int)SelectedSportProfile;
            screen.ShowRouteDashboard(true);
            RouteDashboardController.SetChallenges(IoC.Get<IChallengeManager>()?.GetChallenges() ?? Array.Empty<ChallengeData>());
            ShowSportProfileRoutes();
        }

        public void Handle(UserRefreshedMessage message) => ShowUser(message.User);

        public void Handle(ChallengesRefreshedMessage message) => RouteDashboardController.SetChallenges(message.Challenges);

        /// <summary>
        /// Without the career levels (their fetch failed) the card keeps what it shows: asking for the
        /// level would fetch them once more.
        /// </summary>
        public void Handle(CareerInfoRefreshedMessage message)
        {
            if (IoC.Get<CareerManager>()?.GetMainLevels() != null)
                ShowCareer();
        }

        public void Handle(CareerLevelChangedMessage message) => ShowCareer();

        public float GetUIScale() => userManager.GetSettings().UIScale;

        /// <summary>
        /// Selects the route for the sport: its info from the route list shows at once, its detail
        /// when fetched (the stored one without a connection).
        /// </summary>
        public async void SetRoute(int routeId)
        {
            var sport = SelectedSportProfile;
            userManager.Save(settings => settings.SelectedRouteIds[sport] = routeId);
            var unitSystem = userManager.GetUser().UnitSystem;

            RouteInfoData info = null;
            try
            {
                info = (await routeManager.GetRoutesAsync(new RouteSearchFilter { SportProfile = sport })).FirstOrDefault(r => r.Id == routeId);
            }
            catch (Exception e)
            {
                log.Warn($"Route list not loaded: {e.Message}");
            }

            if (IsDestroyed || !IsSelected(sport, routeId))
                return;
            route = info ?? routeManager.GetRouteDetail(routeId) ?? DefaultRoute.GetDefaultRouteInfo(sport);
            RouteDashboardController.SetRoute(route, unitSystem);
            AltitudeChartController?.SetRoute(route);

            var detail = await routeManager.GetRouteDetailAsync(route.Id);
            if (!IsDestroyed && IsSelected(sport, routeId))
                RouteDashboardController.SetRouteDetail(detail, unitSystem);
        }

        public void ShowMenu()
        {
            ScreensController.Push(UIRect.Create<MenuScreen>());
        }

        public void ShowChangeRoute()
        {
            var routeList = UIRect.Create<RouteListScreen>();
            routeList.Controller.SportProfile = SelectedSportProfile;
            routeList.Controller.RouteSelectedAction = routeId =>
            {
                routeList.Close();
                SetRoute(routeId);
            };
            ScreensController.Push(routeList);
        }

        public void ShowVirtualPartners()
        {
            var partnersScreen = UIScreen.CreateScreen<VirtualPartnersScreenBase, VirtualPartnersScreenDesktop, VirtualPartnersScreenMobile, VirtualPartnersScreenDesktop>();
            partnersScreen.Controller.SelectedRouteId = route.Id;
            partnersScreen.Controller.RouteDashboardController = RouteDashboardController;
            ScreensController.Push(partnersScreen);
        }

        public void ShowWorkouts()
        {
            ScreensController.Push(UIRect.Create<WorkoutListScreen>());
        }

        /// <summary>
        /// The user's profile; with focus navigation where there is no touch.
        /// </summary>
        public void ShowUserSettings()
        {
            ScreensController.Push(UIScreen.CreateScreen<ProfileScreen, ProfileScreenWithNavigation, ProfileScreen, ProfileScreenWithNavigation>());
        }

        /// <summary>
        /// The sensors of the selected sport.
        /// </summary>
        public void ShowDevicesScreen()
        {
            ScreensController.Push(PairedDevicesScreenFactory.CreateScreen(SelectedSportProfile, false));
        }

        /// <summary>
        /// The tutorial ride (DefaultRoute.TutorialRouteId) follows the dashboard's tutorial.
        /// </summary>
        public void TutorialCompleted() => _ = ShowTrainingScreen(DefaultRoute.TutorialRouteId, new TrainingScreenSettings { TutorialMode = true });

        /// <summary>
        /// Rides the selected route in the chosen training mode.
        /// </summary>
        public Task CheckAndShowTrainingScreen() =>
            ShowTrainingScreen(userManager.GetSettings().GetSelectedRouteId(SelectedSportProfile), new TrainingScreenSettings { RaceMode = RaceMode });

        /// <summary>
        /// The online races and group rides of the sport ahead; the server's clock, by which they
        /// start, is fetched again.
        /// </summary>
        public async void ShowEvents(EventDashboardView view)
        {
            view.JoinAction = item => _ = JoinEvent(item, null);
            IoC.Get<EventManager>().StartServerTimeSynchronization();
            var sport = SelectedSportProfile;
            try
            {
                var events = await new ApiOperationGetEvents(sport).SendAsync();
                if (IsDestroyed || sport != SelectedSportProfile)
                    return;
                view.SetEvents(events);
                screen.UpdateNavigation();
            }
            catch (Exception e)
            {
                log.Warn($"Events not loaded: {e.Message}");
            }
        }

        /// <summary>
        /// Watches the riders on the selected route live.
        /// </summary>
        public async Task StartWatching()
        {
            var settings = new TrainingScreenSettings();
            if (!await FetchRide(userManager.GetSettings().GetSelectedRouteId(SelectedSportProfile), settings, false))
                return;
            if (settings.MultiplayerServerInfo == null)
            {
                FlashMessageFactory.CreateWarning(I18n.Other.Get("netMultiplayerInitializeFail")).Show();
                return;
            }

            var watch = UIRect.Create<WatchScreen>();
            watch.Controller.Watch(settings.Route, settings.MultiplayerServerInfo);
            ScreensController.Push(watch);
        }

        /// <summary>
        /// Stops a starting training; the waiting indicator goes.
        /// </summary>
        public void CancelStart()
        {
            startCancellation?.Cancel();
            screen.HideWaitingIndicator();
        }

        /// <summary>
        /// Running is a free beta: its page tells about it.
        /// </summary>
        public void ShowRunningKbPage()
        {
            UIUtils.OpenUrl("https://links.example/running-beta");
        }

        /// <summary>
        /// The stores of iOS, tvOS and Android sell the subscription in the app, in the subscription
        /// dialog with the store's price; elsewhere it is sold on the account web.
        /// </summary>
        public void ShowSubscriptionByPlatform()
        {
            if (!BuildConfig.IsIOs && !BuildConfig.IsTvOs && !BuildConfig.IsAndroid)
            {
                UIUtils.OpenUrl(AppConfig.MyWeb + "/subscription");
                return;
            }

            if (store != null)
            {
                screen.ShowSubscriptionDialog(store.products.WithID(SubscriptionProductId)?.metadata.localizedPriceString);
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(SubscriptionProductId, ProductType.Subscription);
            UnityPurchasing.Initialize(this, builder);
        }

        public void PurchaseSubscription()
        {
            store?.InitiatePurchase(SubscriptionProductId);
        }

        public void RestoreSubscription()
        {
            storeExtensions?.GetExtension<IAppleExtensions>().RestoreTransactions(done =>
            {
                log.Info($"Subscription restore ended: {done}");
                // A restore that found no subscription is told, as a failed purchase is.
                if (store?.products.WithID(SubscriptionProductId)?.hasReceipt != true)
                    FlashMessageFactory.CreateError(I18n.Dashboard.Get("subscriptionRestoreFailed")).Show();
            });
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            store = controller;
            storeExtensions = extensions;
            ShowSubscriptionByPlatform();
        }

        /// <summary>
        /// Without the store the dialog shows no price.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            log.Warn($"Store not available: {error}");
            screen.ShowSubscriptionDialog(null);
        }

        /// <summary>
        /// The API learns of the purchase from the store; the user's refresh then brings the subscription.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) => PurchaseProcessingResult.Complete;

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            log.Info($"Subscription purchase failed: {failureReason}");
            FlashMessageFactory.CreateError(I18n.Dashboard.Get("subscriptionPurchaseFailed")).Show();
        }

        private void ShowUser(UserData user)
        {
            screen.SetUserData(user);
            screen.SetSubscription(user.Subscription, TgSubscriptionState);
        }

        /// <summary>
        /// The user card's career level; hidden while the career is not known.
        /// </summary>
        private void ShowCareer()
        {
            var careerManager = IoC.Get<CareerManager>();
            var levelIndex = -1;
            var mainLevel = careerManager?.GetCurrentLevel(out levelIndex) != null ? careerManager.GetCurrentMainLevel() : null;
            screen.SetCareerData(mainLevel, levelIndex + 1);
        }

        /// <summary>
        /// The sport's riders tile, its selected route and the recommended routes of the sport.
        /// </summary>
        private async void ShowSportProfileRoutes()
        {
            RouteDashboardController.SetSportProfile(SelectedSportProfile);
            screen.ConnectVirtualPartnersTile(RouteDashboardController.GetComponent<RouteDashboardViewBase>());
            SetRoute(userManager.GetSettings().GetSelectedRouteId(SelectedSportProfile));
            try
            {
                var sport = SelectedSportProfile == SportProfile.Cycling ? SportFlags.Cycling : SportFlags.Running;
                var recommendations = await routeManager.GetRecommendedRoutesAsync();
                if (!IsDestroyed)
                    RouteDashboardController.SetRecommendedRoutes(
                        recommendations.Where(r => r.Route != null && RouteUtils.GetSupportedSportsForRoute(r.Route).HasFlag(sport)),
                        userManager.GetUser().UnitSystem);
            }
            catch (Exception e)
            {
                log.Warn($"Recommended routes not loaded: {e.Message}");
            }
        }

        /// <summary>
        /// Joins the event on the server, which checks a protected one's password (asked for in the
        /// password dialog, which stays open on a refusal), and rides it.
        /// </summary>
        private async Task JoinEvent(EventInfoData item, RacePasswordDialog dialog)
        {
            if (item.Protected && dialog == null)
            {
                dialog = screen.ShowRacePasswordDialog();
                dialog.MainButtonClickAction = () => _ = JoinEvent(item, dialog);
                return;
            }

            try
            {
                await new ApiOperationJoinEvent(item.Id, dialog?.Password).SendAsync(true);
            }
            catch (ApiWrongResponseException e) when (e.StatusCode == HttpStatusCode.Forbidden)
            {
                screen.ShowRacePasswordDialog().ShowWrongPassword();
                return;
            }
            catch (Exception e)
            {
                log.Warn($"Event {item.Id} not joined: {e.Message}");
                FlashMessageFactory.CreateError(I18n.General.Get("internetConnectionError")).Show();
                return;
            }

            if (dialog != null)
                dialog.Hide();
            await ShowTrainingScreen(item.RouteId, new TrainingScreenSettings
            {
                RaceMode = true, EventData = item.IsGroupRide ? null : item.Event, GroupRide = item.Event as GroupRideData
            });
        }

        private async Task ShowTrainingScreen(int routeId, TrainingScreenSettings settings)
        {
            if (!await FetchRide(routeId, settings, true))
                return;

            var training = UIScreen.CreateScreen<TrainingScreenBase, TrainingScreenDesktop, TrainingScreenMobile, TrainingScreenDesktop>();
            training.Controller.Initialize(settings);
            ScreensController.Push(training);
        }

        /// <summary>
        /// Fetches what a ride needs under the waiting indicator, which cancels it: the route's detail
        /// (the stored one without a connection), an AR route's AR data and, but for the tutorial, the
        /// multiplayer server and, with partners, the rides of the route's chosen virtual partners
        /// (cycling), in a time trial the route's best split times; a part not loaded is left out. False
        /// when cancelled or without the route.
        /// </summary>
        private async Task<bool> FetchRide(int routeId, TrainingScreenSettings settings, bool partners)
        {
            var cancellation = startCancellation = new CancellationTokenSource();
            screen.ShowWaitingIndicator(CancelStart);
            settings.Route = await routeManager.GetRouteDetailAsync(routeId, cancellation.Token);
            if (!settings.TutorialMode)
                settings.MultiplayerServerInfo = await Fetch(() => new ApiOperationMultiplayerServerInfo(routeId).SendAsync());
            settings.ArData = await IoC.Get<RouteVideoManager>().GetARDataAsync(settings.Route);
            if (partners && !settings.TutorialMode && SelectedSportProfile == SportProfile.Cycling)
            {
                settings.VirtualPartners = new Dictionary<VirtualPartnerData, ActivityApiData>();
                foreach (var partner in routeManager.LoadChosenVirtualPartners(routeId))
                    settings.VirtualPartners[partner] = await Fetch(() => RouteManager.GetVirtualPartnerActivity(partner.ActivityId));
            }
            if (settings.RaceMode && settings.EventData == null && settings.GroupRide == null)
                settings.SplitResults = await Fetch(() => new ApiOperationGetRouteSplitResults(routeId).SendAsync());

            if (IsDestroyed || cancellation.IsCancellationRequested)
                return false;
            screen.HideWaitingIndicator();
            if (settings.Route == null)
                FlashMessageFactory.CreateError(I18n.General.Get("internetConnectionError")).Show();
            return settings.Route != null;
        }

        private async Task<T> Fetch<T>(Func<Task<T>> fetch) where T : class
        {
            try
            {
                return await fetch();
            }
            catch (Exception e)
            {
                log.Warn($"Not loaded for the ride: {e.Message}");
                return null;
            }
        }

        private bool IsSelected(SportProfile sport, int routeId) =>
            SelectedSportProfile == sport && userManager.GetSettings().GetSelectedRouteId(sport) == routeId;
    }
}
