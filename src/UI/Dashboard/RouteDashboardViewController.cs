using System;
using System.Collections.Generic;
using Caliburn.Micro;
using PeldaRia.UI.Controller;
using PeldaRia.Utils.Units;
using Sydenor.Backend.Challenge;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Route.Info;
using Sydenor.Backend.Route.Recommendation;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Factories;

namespace Sydenor.UI.Dashboard
{
    /// <summary>
    /// Fills the route tab for the selected route: its panel, whose favourite and rating go to the
    /// API, and the count of riders on the route and of the chosen virtual partners. A click on a
    /// recommended route asks SetRouteAction to select it.
    /// </summary>
    public class RouteDashboardViewController : ViewController
    {
        private RouteDashboardViewBase view;
        private RouteManager routeManager;
        private RouteInfoData route;

        public Action<int> SetRouteAction { private get; set; }

        protected override void Awake()
        {
            base.Awake();
            view = GetComponent<RouteDashboardViewBase>();
            routeManager = IoC.Get<RouteManager>();
        }

        protected override void Start()
        {
            view.RouteDetailView.FavouriteChanged = SetFavourite;
            view.RouteDetailView.RatingChanged = rating => Send(routeManager.RateRoute(route.Id, rating));
            ((Challenge.ChallengesView)view.ChallengesView).JoinAction = JoinChallenge;
        }

        public void SetSportProfile(SportProfile sportProfile)
        {
            view.CreateVirtualPartnersView(sportProfile);
        }

        public void SetRoute(RouteInfoData route, UnitSystem unitSystem)
        {
            this.route = route;
            view.RouteDetailView.Controller.SetInfoData(route, unitSystem);
            RefreshVirtualPartnersAndLiveRidersCount();
        }

        public void SetRouteDetail(RouteDetailData routeDetail, UnitSystem unitSystem)
        {
            view.RouteDetailView.Controller.SetDetailData(routeDetail, unitSystem);
        }

        public void SetRecommendedRoutes(IEnumerable<RouteRecommendationData> recommendations, UnitSystem unitSystem)
        {
            view.SetRecommendedRoutes(recommendations, unitSystem, id => SetRouteAction?.Invoke(id));
        }

        public void SetChallenges(IEnumerable<ChallengeData> challenges)
        {
            ((Challenge.ChallengesView)view.ChallengesView).SetChallenges(challenges);
        }

        /// <summary>
        /// The tile shows its spinner until both counts are known; a failed riders count shows 0.
        /// </summary>
        public async void RefreshVirtualPartnersAndLiveRidersCount()
        {
            var tile = view.VirtualPartnersView;
            if (route == null || tile == null)
                return;

            tile.ShowWaitingIndicator(true);
            var partners = routeManager.LoadChosenVirtualPartners(route.Id).Count;
            var riders = 0;
            try
            {
                riders = await routeManager.GetRidersCount(route.Id);
            }
            catch (Exception e)
            {
                log.Warn($"Riders of route {route.Id} not counted: {e.Message}");
            }

            if (tile != null)
                tile.SetRidersCount(riders, partners);
        }

        /// <summary>
        /// Signs the user up; the list fetched again after it (ChallengesRefreshedMessage) shows the
        /// sign-up and the riders. A refused sign-up (a challenge that is over) shows an error.
        /// </summary>
        private async void JoinChallenge(ChallengeData challenge)
        {
            var challenges = IoC.Get<IChallengeManager>();
            try
            {
                await challenges.Register(challenge.Id);
            }
            catch (Exception e)
            {
                log.Warn($"Challenge {challenge.Id} not joined: {e.Message}");
                FlashMessageFactory.CreateError(I18n.Dashboard.Get("challengeJoinFailed")).Show();
                return;
            }

            // The registration expired the stored list: reading it fetches it again.
            challenges.GetChallenges();
        }

        private void SetFavourite(bool favourite)
        {
            route.IsFavourite = favourite;
            Send(favourite ? routeManager.AddToFavourites(route.Id) : routeManager.RemoveFromFavourites(route.Id));
        }

        private async void Send(System.Threading.Tasks.Task request)
        {
            try
            {
                await request;
            }
            catch (Exception e)
            {
                log.Warn($"Route {route?.Id} not updated: {e.Message}");
            }
        }
    }
}
