/*
 * Gathers the data for an activity detail screen and pushes it into the ActivityDetailScreenBase
 * on the same object. SetActivityData is the entry point. It checks its inputs, resolves the route
 * from the RouteManager and stores the route id and activity. It then fills in the title, info,
 * route, rating, zones, import state, optional results and career points in turn. The rating,
 * favourite, diary and reupload callbacks handed to the screen call back into RouteManager,
 * IActivityManager and SydenorUris. Both Handle methods refresh a view only for a matching message
 * and rely on SetActivityData having stored routeId and activityData.
 */
using Caliburn.Micro;
using Sydenor.Backend;
using Sydenor.Backend.Api;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.Messages;
using Sydenor.Backend.Training.Riders;
using Sydenor.UI.Common.Screens;
using PeldaRia.Utils;
using PeldaRia.Utils.Units;
using Sydenor.Backend.Activity;
using Sydenor.Backend.Training.Sample;
using Sydenor.Backend.User;
using Sydenor.UI.Activity.GroupRide;
using Sydenor.UI.Activity.MultiLap;
using System;
using System.Collections.Generic;
using Sydenor.Backend.Route.Detail;

namespace Sydenor.UI.Activity {
	public class ActivityDetailScreenController : BaseScreenController, IHandle<RouteDetailRefreshedMessage>, IHandle<ActivityImportRefreshedMessage> {
		private ActivityDetailScreenBase screen;
		private RouteManager routeManager;
		private IActivityManager activityManager;
		private UserData user;
		private ActivityData activityData;
		private SydenorUris sydenorUris;

		private int routeId;
		/// <summary>
		/// Reads UnitSystem from the user fetched in Awake on each access.
		/// </summary>
		private UnitSystem unitSystem => user.UnitSystem;

		/// <summary>
		/// True when a multi-lap or group-ride result was supplied.
		/// </summary>
		public bool UseCompactViews { get; private set; }

		protected override void Awake() {
			base.Awake();
			// Services and the user are fetched from the IoC container once and kept for units,
			// zones and callbacks.
			screen = this.GetScreen<ActivityDetailScreenBase>();

			routeManager = IoC.Get<RouteManager>();
			activityManager = IoC.Get<IActivityManager>();
			user = IoC.Get<IUserManager>().GetUser();
			sydenorUris = IoC.Get<SydenorUris>();
		}

		public void SetActivityData(ActivityData data, ActivityImportState importState, RouteRider rider, double trainingTime, int sydenorPoints, int bonusSydenorPoints, MultiLapResultData multiLapResult = null, GroupRideResultData groupRideResult = null) {
			// A null activity or rider, or a route id unknown to the RouteManager, throws before
			// any view is touched.
			activityData = data ?? throw new ArgumentNullException(nameof(data));
			if (rider == null) {
				throw new ArgumentNullException(nameof(rider));
			}

			var route = routeManager.GetRouteDetail(activityData.RouteId);
			if (route == null) {
				throw new ArgumentException("Unable to get route from manager", nameof(data));
			}

			UseCompactViews = multiLapResult != null || groupRideResult != null;
			
			// Stored before the setters run because the favourite and rating callbacks and the
			// route-refresh filter all use routeId.
			routeId = route.Id;
			SetActivityTitle(route);
			SetActivityInfo(rider, trainingTime);
			SetRouteData(route);
			SetRating();
			SetZonesData(rider);
			SetImportState(importState);

			if (multiLapResult != null) {
				SetMultiLapResult(multiLapResult);
			}

			if (groupRideResult != null) {
				SetGroupRideResult(groupRideResult);
			}
			
			screen.SetCareerPoints(sydenorPoints, bonusSydenorPoints);
		}

		private void SetMultiLapResult(MultiLapResultData resultData) {
			screen.SetMultiLapResult(resultData);
		}

		private void SetGroupRideResult(GroupRideResultData resultData) {
			screen.SetGroupRideResult(resultData);
		}


		private void SetActivityTitle(RouteDetailData route) {
			// Falls back to the route's name when the activity has no name.
			screen.SetTitle(route.RouteInfo.CountryCode, string.IsNullOrEmpty(activityData.Name) ? route.RouteInfo.Name : activityData.Name);
		}

		private void SetRating() {
			screen.SetRatingView(UpdateRouteRating);
		}

		private void SetActivityInfo(RouteRider rider, double trainingTime) {
			var averageHr = GetAverageValue(rider, SydenorAttribute.HeartRate);
			var averagePower = GetAverageValue(rider, SydenorAttribute.Power);
			var averageSpeed = GetAverageValue(rider, SydenorAttribute.Speed);
			var maxAltitude = GetMaxValue(rider, SydenorAttribute.Altitude);
			var work = rider.Work;

			// Only the two ergo sports are handled; any other sport id throws
			// ArgumentOutOfRangeException.
			switch (activityData.SportId) {
				case ActivitySportId.ErgoCycling:
					// cycling parameters
					var averageCadence = GetAverageValue(rider, SydenorAttribute.Cadence);

					// The training time is passed as moving time, while total time comes from the
					// activity.
					screen.SetActivityInfoCycling(activityData.StartTimeUtc.ToLocalTime(), GetDifficulty(work), rider.TrainingStressScore, rider.IntensityFactor, averageHr, averageCadence, averagePower, averageSpeed, unitSystem, activityData.TotalTime, trainingTime, activityData.Distance, maxAltitude, rider.Climb, work);
					break;
				case ActivitySportId.ErgoRunning:
					// Pace is minutes per kilometre of training time: 1800 s gives 30 min and 6000
					// m gives 6 km, so pace is 5; zero distance gives NaN.
					var trainingMinutes = UnitConverter.ConvertTime(trainingTime, Unit.Second, Unit.Minute);
					var distanceKm = UnitConverter.ConvertLength(activityData.Distance, Unit.Meter, Unit.Kilometer);
					var pace = distanceKm > 0 ? trainingMinutes / distanceKm : double.NaN;
					var stepsPerMinute = GetAverageValue(rider, SydenorAttribute.Cadence);

					screen.SetActivityInfoRunning(activityData.StartTimeUtc.ToLocalTime(), GetDifficulty(work), averageHr, stepsPerMinute, pace, unitSystem, activityData.TotalTime, trainingTime, activityData.Distance, maxAltitude, rider.Climb, work);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void SetImportState(ActivityImportState importState) {
			screen.SetImportState(importState, activityData.Id, ShowTrainingDiary, Reupload);
		}

		private (List<double> TimeInZone, List<double> PercentTimeInZone) GetZonesTimeAndPercent(RouteRider rider, SydenorAttribute attribute) {
			List<double> timeInZone = null;
			List<double> percentTimeInZone = null;

			var buffer = rider.GetSamplesBuffer(attribute);
			var zones = user.GetZonesForAttribute(attribute);

			// Zone figures are computed only when the attribute has a buffer with at least one
			// valid sample and the user has zones for it; otherwise both lists stay null.
			if (buffer != null && buffer.ValidCount > 0 && zones != null) {
				timeInZone = ActivityHelper.GetTimeInZones(zones, buffer.Samples);
				percentTimeInZone = ActivityHelper.GetPercentTimeInZones(zones, buffer.Samples);
			}

			return (timeInZone, percentTimeInZone);
		}

		private void SetZonesData(RouteRider rider) {
			var (timeInPowerZone, percentInPowerZone) = GetZonesTimeAndPercent(rider, SydenorAttribute.Power);
			var (timeInHrZone, percentInHrZone) = GetZonesTimeAndPercent(rider, SydenorAttribute.HeartRate);
			screen.SetZones(timeInPowerZone, percentInPowerZone, timeInHrZone, percentInHrZone);
		}

		private void SetFavouriteRoute(bool favourite) {
			if (favourite) {
				routeManager.AddToFavourites(routeId);
			}
			else {
				routeManager.RemoveFromFavourites(routeId);
			}
		}

		private void UpdateRouteRating(int rating) {
			routeManager.RateRoute(routeId, rating);
		}

		private void SetRouteData(RouteDetailData route) {
			if (screen == null) {
				return;
			}

			screen.SetRouteDetail(route, unitSystem, SetFavouriteRoute);
		}

		private async void ShowTrainingDiary(int activityId) {
			// The URL is awaited and then opened; as an async void method, no caller waits for it
			// to finish.
			UIUtils.OpenUrl(await sydenorUris.GetUrlForActivityDetail(activityId));
		}

		private void Reupload() {
			activityManager.StartImport(activityData);
		}

		public void Handle(RouteDetailRefreshedMessage message) {
			// Refreshes for other routes are ignored; a matching one goes through the same path as
			// the first fill.
			if (message.RouteId != routeId) {
				return;
			}

			SetRouteData(message.RouteDetail);
		}

		public void Handle(ActivityImportRefreshedMessage message) {
			// Matched on LocalId; the diary callback then receives the ActivityId carried by the
			// message.
			if (message.LocalId != activityData.LocalId) {
				return;
			}
			
			screen.SetImportState(message.Import.State, message.ActivityId, ShowTrainingDiary, Reupload);
		}

		private static int GetDifficulty(double work) {
			// Missing work gives difficulty 0.
			if (double.IsNaN(work)) {
				return 0;
			}

			// Returns the index of the first threshold above work / 1000. Work of 500000 gives
			// 500, which is past 0, 227.27 and 454.55 but below 681.82, so the result is 3. Zero
			// work gives 1, negative work gives 0, and work past every threshold gives the array
			// length, 10.
			var diffPoints = new[] { 0, 227.27272727272725, 454.5454545454545, 681.8181818181818, 909.090909090909, 1136.3636363636363, 1818.181818181818, 2272.7272727272725, 2727.272727272727, 112232.72727272726 };
			for (var i = 0; i < diffPoints.Length; i++) {
				if (work / 1000.0 < diffPoints[i]) {
					return i;
				}
			}

			return diffPoints.Length;
		}

		private static double GetAverageValue(RouteRider rider, SydenorAttribute attribute) {
			var avgBuffer = rider.GetSamplesBuffer(attribute);
			// NaN when the rider has no buffer for the attribute; the views receive it unchanged.
			return avgBuffer?.Average ?? double.NaN;
		}

		private static double GetMaxValue(RouteRider rider, SydenorAttribute attribute) {
			var maxBuffer = rider.GetSamplesBuffer(attribute);
			return maxBuffer?.Maximum ?? double.NaN;
		}
	}
}
