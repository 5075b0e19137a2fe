using Sydenor.Backend.Training.Riders;
using Sydenor.UI.Training;
using UnityEngine;

namespace Sydenor.UI.Map
{
    /// <summary>
    /// The map of the ridden route, drawn on its own layer (8) by its camera beside the UI; rides find
    /// it in the scene and give it the rider it follows (or the whole route in zoom-out
    /// mode) and how far it has turned towards the video's view (ZoomToVideoState, 0 map to 1 video).
    /// The route's map data to draw is not part of this cut of the app.
    /// </summary>
    public class RouteMapController : MonoBehaviour
    {
        /// <summary>
        /// The map of the selected route is drawn (the dashboard then fades its background out).
        /// </summary>
        public bool MapLoaded { get; private set; }

        public Camera UnityCamera { get; private set; }

        public bool ZoomOutMode { get; set; } = true;

        public float ZoomToVideoState { get; set; }

        /// <summary>
        /// -1 for none.
        /// </summary>
        public int GroupLeaderUserId { get; set; } = -1;

        public IRouteRider FollowedRider { get; set; }

        private void Awake()
        {
            UnityCamera = gameObject.AddComponent<Camera>();
            UnityCamera.cullingMask = 1 << 8;
        }

        public void Initialize(RidersUpdateResolver riders, BaseTrainingScreen screen)
        {
        }

        public void DeInitialize()
        {
            FollowedRider = null;
        }
    }
}
