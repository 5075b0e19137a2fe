using System.Collections.Generic;
using PeldaRia.AR;
using Sydenor.Backend.Activity;
using Sydenor.Backend.Event;
using Sydenor.Backend.Network;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Route.VirtualPartner;

namespace Sydenor.UI.Training
{
    /// <summary>
    /// What a training screen rides: the route, and the kind of ride (a free ride, a race against
    /// the route's times, an online race of an event, a group ride, the tutorial).
    /// </summary>
    public class TrainingScreenSettings
    {
        public RouteDetailData Route;
        public bool RaceMode;
        public bool TutorialMode;

        /// <summary>
        /// The online race's event; null otherwise.
        /// </summary>
        public EventData EventData;

        /// <summary>
        /// Null unless a group ride.
        /// </summary>
        public GroupRideData GroupRide;

        /// <summary>
        /// The route's best times at its splits, for a race.
        /// </summary>
        public IEnumerable<RouteSplitResultData> SplitResults;

        /// <summary>
        /// The chosen partners with their activities (null where it could not be loaded).
        /// </summary>
        public IDictionary<VirtualPartnerData, ActivityApiData> VirtualPartners;

        /// <summary>
        /// Null without a multiplayer server.
        /// </summary>
        public MultiplayerServerInfo MultiplayerServerInfo;

        /// <summary>
        /// The AR route's AR data; null for none.
        /// </summary>
        public ARData ArData;
    }
}
