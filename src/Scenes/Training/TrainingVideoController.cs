using PeldaRia.Video;
using PeldaRia.Video.FFmpeg;
using Sydenor.Backend.Training.Riders;
using Sydenor.UI.Video;
using UnityEngine;

namespace Sydenor.Scenes.Training
{
    /// <summary>
    /// The route's video, downloaded or streamed, behind the training screen: the FFmpeg player, kept by
    /// VideoPlayerControl a few metres behind the followed rider, and the camera that draws the
    /// video's layer (9), off until the screen shows the video.
    /// </summary>
    public class TrainingVideoController : MonoBehaviour, IDistanceSource, ISpeedSource
    {
        private const float CameraFollowDistance = 5;

        private FFmpegPlayer player;
        private RouteRider rider;
        private double lapLength;

        public Camera UnityCamera { get; private set; }

        public IVideoPlayer VideoPlayer => player;

        public VideoPlayerControl VideoPlayerControl { get; private set; }

        public VideoSource VideoSource { get; private set; }

        /// <summary>
        /// The first picture is decoded.
        /// </summary>
        public bool Prepared => player.Initialized;

        public RouteRider Rider
        {
            set => rider = value;
        }

        float IDistanceSource.LapDistance => (float)(VideoPlayerControl.IsMultilap ? RiderDistance % lapLength : RiderDistance);

        float IDistanceSource.RouteDistance => (float)RiderDistance;

        float ISpeedSource.Speed => (float)(rider?.Speed ?? 0);

        private double RiderDistance => rider?.RouteDistance ?? 0;

        /// <summary>
        /// A controller on a new object playing the video file or address, in step with the rider by the sync.
        /// </summary>
        public static TrainingVideoController Create(string file, IVideoSync sync, VideoSource source)
        {
            var video = new GameObject("TrainingVideo").AddComponent<TrainingVideoController>();
            video.VideoSource = source;
            video.player = video.gameObject.AddComponent<FFmpegPlayer>();
            video.VideoPlayerControl = new VideoPlayerControl
            {
                VideoPlayer = video.player, VideoSyncSource = sync, RiderDistance = video, RiderSpeed = video,
                CameraFollowDistance = CameraFollowDistance
            };
            video.UnityCamera = new GameObject("VideoCamera").AddComponent<Camera>();
            video.UnityCamera.transform.parent = video.transform;
            video.UnityCamera.cullingMask = 1 << 9;
            video.UnityCamera.enabled = false;
            video.VideoPlayer.OpenVideo(file);
            return video;
        }

        public void SetMultiLap(int laps, double lapLength)
        {
            this.lapLength = lapLength;
            VideoPlayerControl.SetMultiLap(laps, lapLength);
        }

        private void Update()
        {
            if (rider != null)
                VideoPlayerControl.UpdatePlayer();
        }

        private void OnDestroy()
        {
            VideoPlayer.StopVideo();
        }
    }
}
