namespace Sydenor.Backend.Event
{
    /// <summary>
    /// An event of the event list: an online race, or a group ride when Event is a GroupRideData, on
    /// a route; a protected one is joined with its password.
    /// </summary>
    public class EventInfoData
    {
        public int Id;
        public int RouteId;
        public string RouteName;
        public bool Protected;
        public EventData Event;

        public bool IsGroupRide => Event is GroupRideData;
    }
}
