/*
 * Assembles the desktop activity detail screen by supplying a desktop view for each of the base
 * screen's factory hooks, and adds an upload-status panel and a UINavigation component. The
 * navigation links buttons to their left, right, up and down neighbours. Setters that can add,
 * remove, show or hide buttons (import state, rating view, route detail) rebuild those links
 * afterwards. Initialize must run before any of these setters, because the import panel and the
 * navigation component only exist after it. Career and result views are swapped or created on
 * demand, and LayoutChildren places them beside one another.
 */
using Sydenor.UI.Common;
using Sydenor.UI.Common.Title;
using Sydenor.UI.Common.Navigation;
using Sydenor.UI.Activity.MultiLap;
using Sydenor.UI.Activity.GroupRide;
using PeldaRia.UI;
using Sydenor.UI.Activity.Career;

namespace Sydenor.UI.Activity
{
    public class ActivityDetailScreenDesktop : ActivityDetailScreenBase
    {
		/// <summary>
		/// Holds the focus links between the screen's buttons; UpdateNavigation clears and refills
		/// it.
		/// </summary>
		UINavigation navigation;
		/// <summary>
		/// Desktop-only panel for the upload status; the mobile screen shows that state inside its
		/// info view instead.
		/// </summary>
		ActivityImportStateView importStateView;

		protected override TitleViewBase CreateTitleView() => Create<TitleViewDesktop>(transform);
		protected override ActivityInfoViewBase CreateActivityInfoView() => Create<ActivityInfoViewDesktop>(transform);
		protected override ActivityRouteViewBase CreateRouteView() => Create<ActivityRouteViewDesktop>(transform);
		protected override ActivityZonesViewBase CreateZonesView() => Create<ActivityZonesViewDesktop>(transform);
		protected override ActivityRatingViewBase CreateRatingView() => Create<ActivityRatingViewDesktop>(transform);
		protected override ActivityCareerViewBase CreateCareerView() => Create<ActivityCareerViewDesktop>(transform);

		protected override void Initialize()
		{
			// The base setup runs before the import panel and navigation component are added.
			base.Initialize();

			importStateView = Create<ActivityImportStateView>(transform);

			navigation = AddComponent<UINavigation>();
		}

		public override void SetCareerPoints(int ridePoints, int bonusPoints)
		{
			// When compact views are requested, the regular career view is replaced once; later
			// calls already find the compact type and skip this block.
			if (Controller.UseCompactViews && !(careerView is ActivityCareerViewDesktopCompact))
			{
				Destroy(careerView.gameObject);
				careerView = Create<ActivityCareerViewDesktopCompact>(transform);
				// Flags a relayout so the new career view gets a position.
				NeedsLayoutChildren = true;
			}

			// The base fills whichever career view is current at this point, including a freshly
			// swapped one.
			base.SetCareerPoints(ridePoints, bonusPoints);
		}

		public override void SetImportState(Sydenor.Backend.Activity.ActivityImportState state, int activityId, System.Action<int> showTrainingDiaryAction, System.Action reuploadAction)
		{
			importStateView.Set(state, activityId, showTrainingDiaryAction, reuploadAction);
			// The panel's action button may have just been shown or hidden, so the focus links are
			// rebuilt.
			UpdateNavigation();
		}
		public override void SetRatingView(System.Action<int> ratingChangedAction)
		{
			base.SetRatingView(ratingChangedAction);
			// The rating view's buttons may have changed, so navigation is rebuilt after the base
			// sets them up.
			UpdateNavigation();
		}
        public override void SetMultiLapResult(MultiLapResultData resultData)
        {
            // The result view is assigned before the base call, so the base fills this new
            // instance.
            resultView = Create<MultiLapResultViewBase>(transform);
            base.SetMultiLapResult(resultData);
        }

        public override void SetGroupRideResult(GroupRideResultData resultData)
        {
            resultView = Create<GroupRideResultViewBase>(transform);
            base.SetGroupRideResult(resultData);
        }

		public override void SetRouteDetail(Sydenor.Backend.Route.Detail.RouteDetailData route, PeldaRia.Utils.Units.UnitSystem unitSystem, System.Action<bool> favouriteAction)
		{
			base.SetRouteDetail(route, unitSystem, favouriteAction);
			// Route detail can add the favourite button, which takes part in navigation.
			UpdateNavigation();
		}

		protected override void LayoutChildren()
        {
            base.LayoutChildren();
            
			// Zones, rating and import panels are placed after the base layout, so these
			// placements take precedence over any earlier ones.
			activityZones.Layout(.5f, 0, 1, 0, 0, 509, 20, 0);
			ratingView.Layout(.5f, 0, 0, 0, 20, 509, 0, 0);
			importStateView.Layout(.5f, 0, 0, 0, 488, 509, 0, 0);

			// Result views exist only after a multi-lap or group-ride result was set. When one
			// exists, it is centred on the career view's height and placed 20 units to its right.
			if (resultView != null)
            {
                resultView.CenterY = careerView.CenterY;
                resultView.Left = careerView.Right + 20;
            }
        }

		void UpdateNavigation()
		{
			// With the component disabled, the existing links are left untouched.
			if (!navigation.enabled)
				return;
			
			navigation.Clear();

			// The close button is always added; it is the fallback target that most neighbour
			// chains below end on.
			var closeButton = navigation.Add(title.CloseButton.ButtonComponent);
			// The previous and next buttons join only while active in the hierarchy, and the
			// favourite and import buttons only when present and visible. An absent button stays
			// null.
			var leftButton = activityZones.PrevButton.ActiveInHierarchy ? navigation.Add(activityZones.PrevButton.ButtonComponent) : null;
			var rightButton = activityZones.NextButton.ActiveInHierarchy ? navigation.Add(activityZones.NextButton.ButtonComponent) : null;
			var favouriteButton = routeView.FavouriteButton == null ? null : navigation.Add(routeView.FavouriteButton.ButtonComponent);
			var importButton = importStateView.ActionButton == null || importStateView.ActionButton.Hidden ? null : navigation.Add(importStateView.ActionButton.ButtonComponent);
            var (ratingViewNodes, ratingViewBottomNode) = NavigationNodesFactory.GetRatingViewNodes(navigation, ratingView.RatingView);


            // Each ?? chain picks the nearest button that exists. For example, with no favourite
            // button and no rating bottom node, the close button's left, right and down links
            // point back to itself.
            var ratingViewAndActionButtonTopNode = favouriteButton ?? closeButton;
            var ratingViewAndActionButtonAndFavouriteButtonBottomNode = ratingViewBottomNode ?? closeButton;
            var ratingViewAndFavouriteButtonBottomNode = favouriteButton ?? ratingViewBottomNode ?? closeButton;
            // This chain has no close-button fallback, so it can be null when none of these
            // buttons exist.
            var ratingViewAndActionButtonAndFavouriteButtonTopNode = importButton ?? ratingViewBottomNode ?? favouriteButton ?? rightButton ?? leftButton;
            var ratingBottomNode = rightButton ?? leftButton ?? closeButton;

            closeButton.Left(ratingViewAndFavouriteButtonBottomNode).Right(ratingViewAndFavouriteButtonBottomNode).Down(ratingViewAndFavouriteButtonBottomNode).Up(ratingViewAndActionButtonAndFavouriteButtonTopNode);
            // The null-conditional calls skip linking for buttons that were not added.
            favouriteButton?.Left(ratingBottomNode).Right(closeButton).Down(ratingViewAndActionButtonAndFavouriteButtonBottomNode).Up(closeButton);
            NavigationNodesFactory.CreateRatingViewNavigation(ratingViewNodes, ratingBottomNode, importButton, closeButton, ratingViewAndActionButtonTopNode);
			importButton?.Left(ratingViewBottomNode).Right(closeButton).Down(closeButton).Up(favouriteButton);
			rightButton?.Left(leftButton ?? importButton).Right(ratingViewBottomNode).Down(closeButton).Up(closeButton);
			leftButton?.Left(importButton).Right(rightButton).Down(closeButton).Up(closeButton);

			// Focus starts on the close button. The topology is updated only after every link is
			// set.
			navigation.Default = closeButton;
			navigation.UpdateTopology();
		}
    }
}
