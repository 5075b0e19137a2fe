/*
 * Feeds rider positions from a RidersUpdateResolver into the training altitude chart view.
 * UpdateChart needs SetUpdateResolver to have been called first. While the view is active, it
 * updates the followed rider's pin, then the group leader's pin, then the cluster pins, in that
 * order. The drag and click settings here are read by the view when it builds and moves the main
 * rider pin.
 */
using System;
using Sydenor.Backend.Training;
using Sydenor.Backend.Training.Riders;
using Sydenor.UI.Common.AltitudeChart;
using PeldaRia.Utils.Units;

namespace Sydenor.UI.Training.AltitudeChart
{
    public class TrainingAltitudeChartController : AltitudeChartController
    {
        /// <summary>
        /// -1 until the first update stores a real id.
        /// </summary>
        private int followedRiderId = -1;
        private RidersUpdateResolver updateResolver;
        private int groupLeaderUserId = -1;

        public Action<double> MainRiderPositionChangedAction { get; set; }
        public bool AllowPinDrag { get; set; } = true;
        public bool AllowPinClick { get; set; }
        public double RouteLength { get; set; }

        private TrainingAltitudeChartView View => altitudeChartView as TrainingAltitudeChartView;

        protected override void Awake()
        {
            base.Awake();
            // Replaces the base view reference with this object's TrainingAltitudeChartView. View
            // casts it back and is null if none is attached.
            altitudeChartView = GetComponent<TrainingAltitudeChartView>();
        }

        public void SetUpdateResolver(RidersUpdateResolver updateResolver)
        {
            this.updateResolver = updateResolver;
        }

        public void UpdateChart(int followedRiderId, int groupLeaderUserId)
        {
            // An inactive view skips everything, including updating the stored ids.
            if (!View.Active)
            {
                return;
            }

            UpdateFollowedRider(followedRiderId);
            UpdateGroupRideLeader(groupLeaderUserId);

            // The cluster pins are rebuilt from the resolver's current SortedCluster on every
            // call.
            View.UpdatePins(updateResolver.SortedCluster);
        }

        protected override void UpdateUnitSystem(UnitSystem unitSystem)
        {
            base.UpdateUnitSystem(unitSystem);

            View.UpdateUnits();
        }

        private void UpdateFollowedRider(int riderId)
        {
            var rider = updateResolver.GetRider(riderId);

            // Both branches pass the same rider to the view; only the stored id differs.
            if (riderId != followedRiderId)
            {
                followedRiderId = riderId;
                View.UpdateFollowedRiderPin(rider);
            }
            else
            {
                View.UpdateFollowedRiderPin(rider);
            }
        }

        private void UpdateGroupRideLeader(int userId)
        {
            var rider = updateResolver.GetRiderWithUserId(userId);

            if (userId != groupLeaderUserId)
            {
                groupLeaderUserId = userId;
            }

            // When the resolver finds no rider for the user id, any existing leader pin is
            // destroyed.
            if (rider != null)
            {
                View.UpdateGroupLeaderPin(rider);
            }
            else
            {
                View.CleanGroupLeader();
            }
        }
    }
}
