using Sydenor.Backend.Route.Info;
using Sydenor.Backend.User.Settings;

namespace Sydenor.Backend.Route
{
  public static class DefaultRoute
  {
    //-- multiplayer
    // 56964 A journey from Bilbao to Pen˜as de Amaya | 127.7 km | 1,892 m D+ Rank 58
    // 76055 Legs of the Greatest | 63.4 km | 540 m D+ Rank 70
    // 86624 The Ride of Monuments | 19,8 km | 283m D+ R95
    // 79218 100 Tours of Spain | 143.1 km | 2,325 m D+ Rank 52
    // 87388 PNV Plains of Bilbao | 26.6 km | 76 m D+ R85

    //-- single
    // 63541 Islets of Nice | 23.2 km | 284m D+ Rank 88
    // 82569 La Planta Cycling Tour | 24.4 km | 452m D+
    // 79273 Chasing Mars in Arizona | 27.9 km | 564m D+ Rank 116
    // 80727 Causeways of L.A. | 31.3 km | 224m D+
    // 86540 Cycles of Nice | 25 km | 800m D+ Rank 83
    public const int TutorialRouteId = 86624; // this is not an offline route, you need to download it (wifi required)

    /// <summary>
    /// These ids must match the Id and CDN paths in GetDefaultRouteInfo.
    /// </summary>
    public static int GetDefaultRouteId(User.Settings.SportProfile activeSportProfile) =>
      activeSportProfile == SportProfile.Running
        ? 55362
        : 78174;

    /// <summary>
    /// Built locally so a default route can be shown without an API call. Length is in metres, so
    /// 12580 is 12.58 km; Upclimb is most likely metres of climb.
    /// </summary>
    public static RouteInfoData GetDefaultRouteInfo(User.Settings.SportProfile activeSportProfile) =>
      activeSportProfile == SportProfile.Running
        ? new RouteInfoData
          {
            Name = "Barcelona Running Course",
            VideoScreen = "https://cdn.example/routes/55362/video/thumbnail_313x147.png",
            Length = 12580,
            Upclimb = 17,
            Id = GetDefaultRouteId(activeSportProfile)
          }
        : new RouteInfoData
          {
            Name = "Swiss countryside",
            VideoScreen = "https://cdn.example/routes/78174/profile/profile_313x147.png",
            Length = 25580,
            Upclimb = 213,
            Id = GetDefaultRouteId(activeSportProfile),
          };
  }
}
