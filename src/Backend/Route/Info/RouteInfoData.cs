using System.Collections.Generic;

namespace Sydenor.Backend.Route.Info
{
    /// <summary>
    /// A route as the route list shows it.
    /// </summary>
    public class RouteInfoData
    {
        public int Id;
        public string Name;

        /// <summary>
        /// ISO 3166 code of the route's country, for its flag.
        /// </summary>
        public string CountryCode;

        /// <summary>
        /// The route's picture (URL).
        /// </summary>
        public string VideoScreen;

        /// <summary>
        /// The altitude profile's picture (URL).
        /// </summary>
        public string Profile;

        /// <summary>
        /// Metres.
        /// </summary>
        public int Length;

        /// <summary>
        /// Metres of climb.
        /// </summary>
        public int Upclimb;

        /// <summary>
        /// Metres of a lap of a multi-lap route (Length is all the laps); 0 for a route of one lap.
        /// </summary>
        public double LapLength;

        /// <summary>
        /// Percent.
        /// </summary>
        public double AvgSlope;
        public double MaxSlope;

        /// <summary>
        /// The mean of the users' ratings.
        /// </summary>
        public double Rating;

        /// <summary>
        /// In the logged user's favourites.
        /// </summary>
        public bool IsFavourite;

        public bool HasVideo;

        /// <summary>
        /// The route has AR data: riders and objects over its video.
        /// </summary>
        public bool SupportsAr;

        public bool SuitableForCycling;
        public bool SuitableForRunning;

        public List<RouteVideoData> Videos = new List<RouteVideoData>();
    }
}
