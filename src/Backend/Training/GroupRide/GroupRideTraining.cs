using System;
using System.Collections.Generic;
using System.Linq;
using Sydenor.Backend.Career;
using Sydenor.Backend.Event;
using Sydenor.Backend.Network;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Training.Riders;

namespace Sydenor.Backend.Training.GroupRide
{
    /// <summary>
    /// A group ride: an event ridden behind its leader. In a magnet ride, a rider other than the leader
    /// rides the easier a road the further behind the leader, down to a flat one at MaxMagnetTimeGap
    /// seconds behind, and has completed the ride once the leader finished. In a reality ride everyone
    /// rides their own reality level.
    /// </summary>
    public class GroupRideTraining : EventTraining
    {
        private bool completed;

        public GroupRideTraining(string name, Guid sessionId, RouteRider mainRider, CareerManager careerManager, RouteDetailData route,
            GroupRideData groupRide, EventManager eventManager)
            : base(name, sessionId, mainRider, careerManager, route, true, groupRide, eventManager)
        {
            GroupRide = groupRide;
        }

        public event EventHandler TrainingCompleted;

        public GroupRideData GroupRide { get; }

        public bool LeaderFinished { get; set; }

        /// <summary>
        /// Seconds since the ride's start.
        /// </summary>
        public double TotalTime => EventTime;

        public double MaxMagnetTimeGap => 30;

        public RideReality RideReality { get; } = new RideReality();

        /// <summary>
        /// The main rider or a rider of the network; null while the leader is not connected.
        /// </summary>
        public IRouteRider Leader => AllRiders.FirstOrDefault(r => r.UserId == GroupRide.LeaderId);

        public IEnumerable<IRouteRider> GroupRiders => AllRiders;

        public bool IsLeader(NetRider rider) => rider.UserId == GroupRide.LeaderId;

        protected override void UpdateRiders(double deltaTime)
        {
            var leader = Leader;
            var magnet = GroupRide.Mode == GroupRideMode.Magnet && leader != MainRider;
            RideReality.TimeGap = leader == null ? 0 : (leader.RouteDistance - MainRider.RouteDistance) / Math.Max(MainRider.Speed, 1);
            RideReality.RealityLevel = magnet ? 100 * (1 - Math.Clamp(RideReality.TimeGap / MaxMagnetTimeGap, 0, 1)) : MainRider.RealityLevel;
            MainRider.RealityLevel = RideReality.RealityLevel;
            base.UpdateRiders(deltaTime);

            if (magnet && LeaderFinished && !completed)
            {
                completed = true;
                TrainingCompleted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
