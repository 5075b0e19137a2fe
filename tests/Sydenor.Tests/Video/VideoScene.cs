using System;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using PeldaRia.Video;
using PeldaRia.Video.FFmpeg;
using Sydenor.Backend.Route.Video;
using Sydenor.Tests.Dashboard;
using Sydenor.Tests.Start;
using Sydenor.UI.Dashboard.RouteDetail;
using UnityEngine;
using Xunit;

namespace Sydenor.Tests.Video
{
    /// <summary>
    /// A route video downloaded from the dashboard's route detail, played by the FFmpeg player with
    /// VideoPlayerControl steering it after a rider; what the picture shows.
    /// </summary>
    internal static class VideoScene
    {
        /// <summary>
        /// The Swiss countryside's 540p video (3 MB of 64x32 frames: 974), each frame showing its number.
        /// </summary>
        public static string DownloadRouteVideo()
        {
            DashboardScene.Start();
            var detail = DashboardScene.RouteDetail;
            DashboardScene.Press(detail, "DownloadButton");
            DashboardScene.Press(StartScene.WaitFor<VideoQualityScreen>(), "VideoQualityButton0");
            Assert.True(EngineLoop.RunUntil(() => DashboardScene.Button(detail, "DeleteButton") != null, 60000));
            var videos = IoC.Get<RouteVideoManager>();
            return videos.GetFile(videos.GetVideoInfo(78174));
        }

        public static FFmpegPlayer Open(string file)
        {
            var player = new GameObject("Video").AddComponent<FFmpegPlayer>();
            ((IVideoPlayer)player).OpenVideo(file);
            var opened = EngineLoop.RunUntil(() => player.Initialized && Picture(player) != null);
            if (!opened)
                ((IVideoPlayer)player).StopVideo();
            Assert.True(opened, "the video did not open");
            return player;
        }

        /// <summary>
        /// A 300 m route filmed at 10 m/s (30 s of video), the camera 5 m behind the rider.
        /// </summary>
        public static VideoPlayerControl Control(IVideoPlayer player, FakeRider rider) => new VideoPlayerControl
        {
            VideoPlayer = player, RiderDistance = rider, RiderSpeed = rider, CameraFollowDistance = 5,
            VideoSyncSource = new VideoPointsSync(new[] { new VideoPoint { Distance = 0, Time = 0 }, new VideoPoint { Distance = 300, Time = 30 } }),
        };

        /// <summary>
        /// Engine frames in which the rider goes on at its speed and the control steers the video; the
        /// decoder keeps up, as it does at the player's pace of frames.
        /// </summary>
        public static void Ride(VideoPlayerControl control, FakeRider rider, int frames)
        {
            var player = (FFmpegPlayer)control.VideoPlayer;
            for (var i = 0; i < frames; i++)
            {
                rider.LapDistance += rider.Speed * Time.deltaTime;
                rider.RouteDistance += rider.Speed * Time.deltaTime;
                control.UpdatePlayer();
                SpinWait.SpinUntil(() => control.VideoPlayer.IsPaused || control.VideoPlayer.CurrentFrame == player.targetVideoFrame, 1000);
                EngineLoop.Frame();
            }
        }

        public static Texture2D Picture(FFmpegPlayer player) =>
            (Texture2D)player.VideoRenderer.material.GetTexture(Shader.PropertyToID("_CurrentFrame"));

        /// <summary>
        /// The number the picture shows: four stripes of base-8 digits, luma 16 + 28 x digit (RGB 255/219 x 28 x digit).
        /// </summary>
        public static int Shown(FFmpegPlayer player) =>
            Enumerable.Range(0, 4).Aggregate(0, (n, i) => n * 8 + (int)Math.Round(Picture(player).GetPixel((2 * i + 1) * Picture(player).width / 8, 16).r * 219 / 28));

        /// <summary>
        /// Runs frames until the picture shows the frame.
        /// </summary>
        public static void WaitFor(FFmpegPlayer player, int frame) =>
            Assert.True(EngineLoop.RunUntil(() => Shown(player) == frame, 3000), $"the picture shows frame {Shown(player)}, not {frame}");
    }
}
