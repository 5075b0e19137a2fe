/*
 * Binds the route detail view to route data and to the shared RouteVideoManager, which handles the
 * video download lifecycle. SetInfoData stores the basic route info and turns on the waiting
 * indicator; SetDetailData turns it off and replaces the stored info with the detail's own. While
 * the component is enabled, it polls download status and progress into the view every 0.2 seconds.
 * DownloadVideo opens a VideoQualityScreen, whose choice flows to DownloadVideoWithData for a
 * free-space check and then an async download. Resume, Pause, Cancel and Delete read routeInfo.Id
 * directly, so they expect route data to have been set first.
 */
using System;
using Caliburn.Micro;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Route.Info;
using Sydenor.Backend.Route.Video;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Common;
using Sydenor.UI.Common.Dashboard;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Dialog;
using Sydenor.UI.Video;
using Sydenor.Utils.Localization;
using PeldaRia.UI;
using PeldaRia.UI.Controller;
using PeldaRia.Utils.Units;
using UnityEngine;

namespace Sydenor.UI.Dashboard.RouteDetail
{
    public class RouteDetailViewController : ViewController
    {
        public Action ChangeRouteAction { private get; set; }
        public DialogsView DialogsView { private get; set; }

        public bool RouteLoaded { get; private set; } = false;

        private RouteVideoManager videoManager;
        private RouteDetailViewBase view;
        /// <summary>
        /// The route that all download calls act on. It is replaced by SetInfoData and again by
        /// SetDetailData.
        /// </summary>
        private RouteInfoData routeInfo;

        protected override void Awake()
        {
            base.Awake();
            // The video manager comes from the IoC container, and the view must be a component on
            // the same GameObject.
            videoManager = IoC.Get<RouteVideoManager>();
            view = GetComponent<RouteDetailViewBase>();
        }

        private void OnEnable()
        {
            // Polling starts immediately and repeats every 0.2 seconds. OnDisable cancels it, so a
            // hidden view does not poll.
            InvokeRepeating(nameof(UpdateVideoDownload), 0.0f, 0.2f);
        }

        private void OnDisable()
        {
            CancelInvoke(nameof(UpdateVideoDownload));
        }

        public void SetInfoData(RouteInfoData routeInfo, UnitSystem unitSystem)
        {
            if (routeInfo == null)
                return;

            // For another route id the view is first updated with null before the new data is
            // shown, so the previous route's detail does not stay.
            if (routeInfo.Id != (this.routeInfo?.Id))
                view.UpdateView(null, unitSystem);

            // Stored before the view is updated, so the polling that follows already reports
            // download state for the new route.
            this.routeInfo = routeInfo;
            // The indicator stays on until SetDetailData arrives.
            view.SetWaitingIndicator(true);
            view.UpdateView(routeInfo, unitSystem);
        }

        public void SetDetailData(RouteDetailData routeDetail, UnitSystem unitSystem)
        {
            // The indicator is turned off even when the detail is null, so a failed detail load
            // does not leave it spinning.
            view.SetWaitingIndicator(false);

            if (routeDetail == null)
                return;

            // The detail's own RouteInfo becomes the route that download calls use.
            routeInfo = routeDetail.RouteInfo;
            view.UpdateView(routeDetail, unitSystem);
        }
      
        public void ChangeRoute()
        {
            ChangeRouteAction?.Invoke();
        }

        public void ShowVideoManager()
        {
            // Opened when the free-space check needs to send the user to the video manager screen.
            var videoManagerScreen = VideoManagerScreenBase.CreateScreen();
            GetComponentInParent<ScreensController>().Push(videoManagerScreen);
        }

        private void DownloadVideoWithData(RouteVideoData videoData)
        {
            if (videoData == null)
                return;

            // Check free space for video
            if (!videoManager.CheckFreeSpaceForVideoDownload(videoData.Size, DialogsView, ShowVideoManager))
                return;

            // Get supported sports for route
            SportFlags supportedSports = RouteUtils.GetSupportedSportsForRoute(routeInfo);

            // Start download
            videoManager.StartVideoDownloadAsync(routeInfo.Id, videoData, supportedSports, routeInfo.Name);
        }

        public void DownloadVideo()
        {
            if (routeInfo == null)
                return;
            if (!routeInfo.HasVideo)
                return;

            // Get screen to choose video quality
            var screen = UIRect.Create<VideoQualityScreen>();
            // The screen is pushed before it is filled; SetRouteInfo then builds one button per
            // offered video.
            GetComponentInParent<ScreensController>().Push(screen);

            // Set up screen
            screen.VideoQualityChosen = DownloadVideoWithData;
            screen.SetRouteInfo(routeInfo);
        }

        public bool ResumeVideoDownload()
        {
            // The free-space check runs only when the manager has video info for this route;
            // otherwise the resume request goes straight to the manager.
            var videoInfo = videoManager.GetVideoInfo(routeInfo.Id);
            if (videoInfo != null)
            {
                // Check free space for video
                if (!videoManager.CheckFreeSpaceForVideoDownload(videoInfo.Size, DialogsView, ShowVideoManager))
                    return false;
            }

            return videoManager.ResumeVideoDownloadAsync(routeInfo.Id);
        }

        public void PauseVideoDownload()
        {
            videoManager.PauseVideoDownload(routeInfo.Id);
        }

        public void CancelVideoDownload()
        {
            videoManager.CancelVideoDownload(routeInfo.Id);
        }

        public bool DeleteVideo()
        {
            return videoManager.DeleteVideo(routeInfo.Id);
        }

        /// <summary>
        /// Cancels the download once the cancel dialog's Yes is pressed.
        /// </summary>
        public void AskCancelVideoDownload()
        {
            DialogsView.ShowDialog<CancelVideoDownloadDialog>().RightButtonClickAction = CancelVideoDownload;
        }

        /// <summary>
        /// Deletes the video once the delete dialog's Yes is pressed, as the video manager does.
        /// </summary>
        public void AskDeleteVideo()
        {
            // The lambda discards DeleteVideo's bool result so the call fits a parameterless click
            // action.
            DialogsView.ShowDialog<DeleteVideoDialog>().RightButtonClickAction = () => DeleteVideo();
        }

        public RouteVideoDownloadStatus GetVideoDownloadStatus()
        {
            // With no route set, status and progress report None, so polling is harmless before
            // data arrives.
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

        private void UpdateVideoDownload()
        {
            view.UpdateDownloadStatus(GetVideoDownloadStatus());
            // The progress Value is cast to float for the view's progress bar.
            view.UpdateDownloadProgress((float) GetVideoDownloadProgress().Value);
        }
    }
}
