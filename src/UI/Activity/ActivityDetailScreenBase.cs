/*
 * Provides the shared frame of an overlay screen that shows a finished activity. Awake attaches an
 * ActivityDetailScreenController. Initialize asks subclasses to build the title, info, zones,
 * route, rating and career views, and the public setters pass values into those views. The
 * controller calls these setters once it has gathered the data, so every setter relies on
 * Initialize having created its target view. Multi-lap and group-ride results go through the
 * shared resultView field and are skipped while it is null. LayoutChildren spans the title across
 * the full width and places the other views relative to its height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sydenor.Backend.Activity;
using Sydenor.UI.Activity.Career;
using Sydenor.UI.Activity.GroupRide;
using Sydenor.UI.Activity.MultiLap;
using Sydenor.UI.Common;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Common.Title;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.Activity {
	public abstract class ActivityDetailScreenBase : OverlayScreen {
		protected ActivityInfoViewBase activityInfo;
		protected TitleViewBase title;
		protected ActivityZonesViewBase activityZones;
		protected ActivityRouteViewBase routeView;
		protected ActivityRatingViewBase ratingView;
		protected MultiLapResultViewBase multiLapResultView;
		protected ActivityCareerViewBase careerView;

		protected UIView resultView;

		protected abstract TitleViewBase CreateTitleView();
		protected abstract ActivityInfoViewBase CreateActivityInfoView();
		protected abstract ActivityRouteViewBase CreateRouteView();
		protected abstract ActivityZonesViewBase CreateZonesView();
		protected abstract ActivityRatingViewBase CreateRatingView();
		protected abstract ActivityCareerViewBase CreateCareerView();

		/// <summary>
		/// Implemented by subclasses; the controller passes callbacks that open the activity page
		/// for an id and restart the import.
		/// </summary>
		public abstract void SetImportState(ActivityImportState state, int activityId, Action<int> showTrainingDiaryAction, Action reuploadAction);

		public ActivityDetailScreenController Controller { get; private set; }

		protected override void Awake() {
			base.Awake();
			
			// Added during Awake so the controller exists as soon as the screen wakes; the
			// controller's own Awake then looks this screen up and keeps it.
			Controller = this.AddComponent<ActivityDetailScreenController>();
		}

		protected override void Initialize() {
			base.Initialize();

			title = CreateTitleView();
			// The title's close button closes the whole overlay.
			title.CloseButtonAction = Close;

			activityInfo = CreateActivityInfoView();

			activityZones = CreateZonesView();

			routeView = CreateRouteView();

			ratingView = CreateRatingView();

			careerView = CreateCareerView();

			CloseOnEscape = true;
		}

		public virtual void SetCareerPoints(int ridePoints, int bonusPoints) {
			careerView.Set(ridePoints, bonusPoints);
		}

		public void SetActivityInfoCycling(DateTime startTimeUtc, double difficulty, double tss, double intensity, double averageHr, double averageCadence, double averagePower, double averageSpeed, PeldaRia.Utils.Units.UnitSystem unitSystem, double totalTime, double movingTime, double distance, double maxAltitude, double climb, double work) {
			activityInfo.Set(startTimeUtc, difficulty, tss, intensity, averageHr, averageCadence, averagePower, averageSpeed, unitSystem, totalTime, movingTime, distance, maxAltitude, climb, work);
		}

		public void SetActivityInfoRunning(DateTime startTimeUtc, double difficulty, double avgHeartRate, double stepsPerMinute, double pace, PeldaRia.Utils.Units.UnitSystem unitSystem, double totalTime, double movingTime, double distance, double maxAltitude, double climb, double work) {
			// Uses the running overload of Set, which takes pace and steps per minute in place of
			// the TSS, intensity, power, cadence and speed figures.
			activityInfo.Set(startTimeUtc, difficulty, avgHeartRate, stepsPerMinute, pace, unitSystem, totalTime, movingTime, distance, maxAltitude, climb, work);
		}

		public void SetTitle(string countryCode, string activityName) {
			title.SetTitle(activityName);
			// The country code becomes a flag sprite, shown beside the name at a fixed 40 by 27
			// size.
			Sprite icon = CountryFlagImage.CreateSprite(countryCode);
			title.SetTitleIcon(icon, new Vector2(40, 27));
		}

		public virtual void SetRouteDetail(Backend.Route.Detail.RouteDetailData route, PeldaRia.Utils.Units.UnitSystem unitSystem, System.Action<bool> favouriteAction) {
			// The waiting indicators are cleared before the null check, so a refresh that carries
			// no route still stops both spinners and leaves the earlier route values in place.
			ratingView.SetWaitingIndicator(false);
			routeView.SetWaitingIndicator(false);

			if (route == null) {
				return;
			}

			var routeInfo = route.RouteInfo;
			// Video quality is the highest quality among the route's videos, or 0 when it has
			// none; Max is only reached when HasVideo is true.
			var quality = routeInfo.HasVideo ? routeInfo.Videos.Max(v => v.Quality) : 0;
			routeView.Set(routeInfo.Rating, routeInfo.Length, routeInfo.AvgSlope, routeInfo.MaxSlope, route.Record.TotalSeconds, routeInfo.IsFavourite, quality, unitSystem, routeInfo.VideoScreen, routeInfo.Profile, favouriteAction, routeInfo.Id == 86624);
		}

		public virtual void SetRatingView(System.Action<int> ratingChangedAction) {
			ratingView.Set(ratingChangedAction);
		}

		public virtual void SetMultiLapResult(MultiLapResultData resultData) {
			// Does nothing until a subclass has assigned resultView; the as cast below expects it
			// to be a MultiLapResultViewBase.
			if(resultView == null) {
				return;
			}

			(resultView as MultiLapResultViewBase).Set(resultData.BestLapTime, resultData.AverageLapTime);
			// Requests a relayout because the result view's content has changed.
			NeedsLayoutChildren = true;
		}

		public virtual void SetGroupRideResult(GroupRideResultData resultData) {
			// Same guard as SetMultiLapResult, but here resultView is expected to be a
			// GroupRideResultViewBase.
			if(resultView == null) {
				return;
			}

			(resultView as GroupRideResultViewBase).Set(resultData.AveragePower, resultData.TotalPowerSavings, resultData.PowerData, resultData.SavingsData);
			NeedsLayoutChildren = true;
		}

		/// <summary>
		/// The heart-rate lists are optional, and any list may be null when the controller found no
		/// samples or zones for that attribute.
		/// </summary>
		public void SetZones(List<double> powerZonesTime, List<double> powerZonesPercent, List<double> hrZonesTime = null, List<double> hrZonesPercent = null) {
			activityZones.AddZoneValues(powerZonesTime, powerZonesPercent, hrZonesTime, hrZonesPercent);
		}

		protected override void LayoutChildren() {
			base.LayoutChildren();

			title.Width = Width;
			title.Layout(0.5f, 0, 0.5f, 0, 0, 0, 0, 0);
			// The info and route views are pushed down by the title's height so they start below
			// it.
			activityInfo.Layout(0.5f, 0, 1, 0, 0, title.GetHeight(), 20, 0);
			routeView.Layout(0.5f, 0, 0, 0, 20, title.GetHeight(), 0, 0);
			careerView.Layout(0.5f, 0.5f, 0, 0.5f, 20, 28, 0, 0);
		}
	}
}
