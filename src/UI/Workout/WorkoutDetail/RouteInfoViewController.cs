/*
 * Connects a RouteInfoView to the RouteVideoManager for one route at a time. SetRoute stores the
 * route and passes it to the view, and while the component is enabled UpdateVideoDownload pushes
 * status and progress into the view every half second. The view's button calls back into
 * DownloadVideo, ResumeVideoDownload or ShowVideoManager. Starting and resuming both check free
 * space first and raise NotEnoughSpaceForVideoDownloadAction when it is short.
 */
using System;
using Caliburn.Micro;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.Info;
using Sydenor.Backend.Route.Video;
using Sydenor.UI.Dashboard.RouteDetail;
using Sydenor.UI.Video;
using PeldaRia.UI;
using PeldaRia.UI.Controller;
using PeldaRia.Utils.Units;
using UnityEngine;

namespace Sydenor.UI.Workout.WorkoutDetail
{
    public class RouteInfoViewController : ViewController
    {
        /// <summary>
        /// Invoked, if set, when the free space check fails on a start or resume.
        /// </summary>
        public Action NotEnoughSpaceForVideoDownloadAction { get; set; }

        private RouteVideoManager videoManager;
        private RouteInfoView view;
        private RouteInfoData routeInfo;

        protected override void Awake()
        {
            base.Awake();
            videoManager = IoC.Get<RouteVideoManager>();
            view = GetComponent<RouteInfoView>();
        }

        private void OnEnable()
        {
            // The method is found by its name string, and polling starts immediately and repeats
            // every 0.5 s, so renaming UpdateVideoDownload stops polling silently.
            InvokeRepeating("UpdateVideoDownload", 0, 0.5f);
        }

        private void OnDisable()
        {
            CancelInvoke("UpdateVideoDownload");
        }

        public void SetRoute(RouteInfoData routeInfo, UnitSystem unitSystem, bool isSelectedRoute)
        {
            // A null route is ignored and the previous route stays shown.
            if (routeInfo == null)
                return;

            this.routeInfo = routeInfo;
            view.SetRoute(routeInfo, unitSystem, isSelectedRoute);

            // Refreshes the button before applying the layout that view.SetRoute marked as needed,
            // so the new button text is measured in the same pass.
            UpdateVideoDownload();
            view.LayoutChildrenIfNeeded();
        }

        public void ShowVideoManager()
        {
            var videoManagerScreen = VideoManagerScreenBase.CreateScreen();
            videoManagerScreen.AllowsRouteSelection = false;
            GetComponentInParent<ScreensController>().Push(videoManagerScreen);
        }

        public void DownloadVideo()
        {
            if (routeInfo == null)
                return;
            if (!routeInfo.HasVideo)
                return;

            var qualityScreen = UIRect.Create<VideoQualityScreen>();
            GetComponentInParent<ScreensController>().Push(qualityScreen);

            // The quality screen calls DownloadVideoWithData with the chosen quality.
            qualityScreen.VideoQualityChosen = DownloadVideoWithData;
            qualityScreen.SetRouteInfo(routeInfo);
        }

        public bool ResumeVideoDownload()
        {
            // Video info supplies the size for the space check; without it the resume returns
            // false.
            var videoInfo = videoManager.GetVideoInfo(routeInfo.Id);

            if (videoInfo == null)
                return false;

            if (!CheckFreeSpace(videoInfo.Size))
            {
                NotEnoughSpaceForVideoDownloadAction?.Invoke();
                return false;
            }

            bool success = videoManager.ResumeVideoDownloadAsync(routeInfo.Id);
            // Refreshes the view at once instead of waiting for the next poll.
            UpdateVideoDownload();

            return success;
        }

        public RouteVideoDownloadStatus GetVideoDownloadStatus()
        {
            if (routeInfo == null)
                return RouteVideoDownloadStatus.None;

            return videoManager.GetVideoDownloadStatus(routeInfo.Id);
        }

        public RouteVideoDownloadProgress GetVideoDownloadProgress()
        {
            if (routeInfo == null)
                return RouteVideoDownloadProgress.None;

            return videoManager.GetVideoDownloadProgress(routeInfo.Id);
        }

        private void DownloadVideoWithData(RouteVideoData videoData)
        {
            if (videoData == null)
                return;

            if (!CheckFreeSpace(videoData.Size))
            {
                NotEnoughSpaceForVideoDownloadAction?.Invoke();
                return;
            }

            var supportedSports = RouteUtils.GetSupportedSportsForRoute(routeInfo);

            videoManager.StartVideoDownloadAsync(routeInfo.Id, videoData, supportedSports, routeInfo.Name);
            UpdateVideoDownload();
        }

        private void UpdateVideoDownload()
        {
            if (routeInfo == null)
                return;

            var status = GetVideoDownloadStatus();
            var progress = GetVideoDownloadProgress();

            view.SetDownloadStatus(status);

            // Clamped for the fill amount, so a progress value of 1.3 becomes 1 and -0.2 becomes
            // 0.
            float progressValue = Mathf.Clamp01((float)progress.Value);
            view.SetDownloadProgress(progressValue);
        }

        private bool CheckFreeSpace(long videoSize)
        {
            long remainingSpace = videoManager.GetFreeSpaceForVideoDownload();

            // A free space value of -1 or less always passes. Otherwise, with 500 free and a size
            // of 800, the check fails.
            return remainingSpace <= -1 || remainingSpace >= videoSize;
        }
    }
}
