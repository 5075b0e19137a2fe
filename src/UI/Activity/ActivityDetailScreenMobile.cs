/*
 * Lays out the mobile activity detail screen: each factory hook returns a mobile view, and the
 * regular career view is swapped for the compact one when the controller asks for compact views.
 * Multi-lap and group-ride results get mobile result views. Import state is passed to the info
 * view rather than a separate panel, and no focus navigation is built.
 */
using Sydenor.UI.Common;
using Sydenor.UI.Common.Title;
using Sydenor.UI.Activity.Career;
using Sydenor.UI.Activity.MultiLap;
using Sydenor.UI.Activity.GroupRide;

namespace Sydenor.UI.Activity
{
    public class ActivityDetailScreenMobile : ActivityDetailScreenBase
    {
        protected override TitleViewBase CreateTitleView() => Create<TitleViewMobile>(transform);
        protected override ActivityInfoViewBase CreateActivityInfoView() => Create<ActivityInfoViewMobile>(transform);
        protected override ActivityRouteViewBase CreateRouteView() => Create<ActivityRouteViewMobile>(transform);
        protected override ActivityZonesViewBase CreateZonesView() => Create<ActivityZonesViewMobile>(transform);
        protected override ActivityRatingViewBase CreateRatingView() => Create<ActivityRatingViewMobile>(transform);
        protected override ActivityCareerViewBase CreateCareerView() => Create<ActivityCareerViewMobile>(transform);

		public override void SetCareerPoints(int ridePoints, int bonusPoints)
		{
			// The swap happens at most once, because afterwards the current view is already of the
			// compact type.
			if (Controller.UseCompactViews && !(careerView is ActivityCareerViewMobileCompact))
			{
				Destroy(careerView.gameObject);
				careerView = Create<ActivityCareerViewMobileCompact>(transform);
				NeedsLayoutChildren = true;
			}

			base.SetCareerPoints(ridePoints, bonusPoints);
		}

        public override void SetMultiLapResult(MultiLapResultData resultData)
        {
            // Assigned before the base call so the base populates this view.
            resultView = Create<MultiLapResultViewMobile>(transform);
            base.SetMultiLapResult(resultData);
        }

        public override void SetGroupRideResult(GroupRideResultData resultData)
        {
            resultView = Create<GroupRideResultViewMobile>(transform);
            base.SetGroupRideResult(resultData);
        }

        public override void SetImportState(Sydenor.Backend.Activity.ActivityImportState state, int activityId, System.Action<int> showTrainingDiaryAction, System.Action reuploadAction)
        {
            // Import status is shown inside the mobile info view, so this screen keeps no panel of
            // its own.
            var infoView = activityInfo as ActivityInfoViewMobile;
            infoView.SetImportState(state, activityId, showTrainingDiaryAction, reuploadAction);
        }

        protected override void LayoutChildren()
        {
            // After the base layout, the zones and rating views are placed 20 units right of the
            // info view. Zones are centred on its height and rating is aligned to its bottom.
            base.LayoutChildren();

            activityZones.CenterY = activityInfo.CenterY;
            activityZones.Left = activityInfo.Right + 20;

            ratingView.Bottom = activityInfo.Bottom;
            ratingView.Left = activityInfo.Right + 20;

            // Reads ratingView's position, so this must stay after the rating placement above.
            routeView.CenterY = ratingView.CenterY;
            routeView.Left = ratingView.Right + 20;

            // The career view starts right below the title.
            careerView.Top = title.GetHeight();

            // Placed after the career view is positioned, since it reads careerView's centre and
            // right edge.
            if (resultView != null)
            {
                resultView.CenterY = careerView.CenterY;
                resultView.Left = careerView.Right + 20;
            }
        }
    }
}
