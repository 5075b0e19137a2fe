using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AiUnity.NLog.Core;
using Caliburn.Micro;
using JetBrains.Annotations;
using PeldaRia.AR;
using PeldaRia.Logging;
using PeldaRia.Utils;
using Sydenor.Backend.Http;
using Sydenor.Backend.Http.RequestManager;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Route.Info;
using Sydenor.Backend.Settings;
using Sydenor.Backend.Storage;
using Sydenor.Backend.User.Settings;
using Sydenor.Backend.Utils.IO;
using Sydenor.UI.Dialog;
using Sydenor.UI.Video;

namespace Sydenor.Backend.Route.Video
{
    /// <summary>
    /// Route videos kept for offline riding, one a route: downloaded from the CDN into the large-data
    /// folder (videos/&lt;route id&gt;/), paused with the downloaded part kept, resumed, cancelled and
    /// deleted. The list of videos is stored, so a paused download can be resumed after a restart.
    /// An AR route's AR data is downloaded with its video and kept beside it.
    /// </summary>
    [UsedImplicitly]
    public class RouteVideoManager
    {
        private const string VideosKey = "videos";
        private static readonly NLogger log = SydenorLogger.GetLogger();

        private readonly IStorageManager storage;
        private readonly Dictionary<int, Download> downloads = new Dictionary<int, Download>();
        private List<RouteVideoInfo> videos;

        public RouteVideoManager(IStorageManager storage)
        {
            this.storage = storage;
        }

        public IReadOnlyList<RouteVideoInfo> GetVideos() => Videos;

        public RouteVideoInfo GetVideoInfo(int routeId) => Videos.FirstOrDefault(v => v.RouteId == routeId);

        /// <summary>
        /// Bytes that downloads may take from the large-data drive, less what the app keeps free.
        /// </summary>
        public long GetFreeSpaceForVideoDownload() => FilesystemUtils.GetFreeSpace(AppConfig.LargeDataDir) - AppConfig.KeepDriveSpaceBytes;

        /// <summary>
        /// Without room for the video, shows the free space dialog, whose Manage button opens the video
        /// manager.
        /// </summary>
        public bool CheckFreeSpaceForVideoDownload(long size, DialogsView dialogsView, Action openVideoManager)
        {
            if (GetFreeSpaceForVideoDownload() >= size)
                return true;

            dialogsView.ShowDialog<FreeSpaceVideoDownloadDialog>().RightButtonClickAction = openVideoManager;
            return false;
        }

        /// <summary>
        /// Replaces the route's earlier video.
        /// </summary>
        public async Task StartVideoDownloadAsync(int routeId, RouteVideoData video, SportFlags sports, string routeName)
        {
            if (downloads.ContainsKey(routeId))
                return;

            Remove(routeId);
            var info = new RouteVideoInfo
            {
                RouteId = routeId, RouteName = routeName, Sports = sports, Quality = video.Quality, IsOFlow = video.IsOFlow,
                Size = video.Size, Path = video.Path, Status = RouteVideoDownloadStatus.Paused
            };
            Videos.Add(info);
            Save();
            await DownloadAsync(info, false);
        }

        /// <summary>
        /// Goes on with a paused or failed download; false when there is none.
        /// </summary>
        public bool ResumeVideoDownloadAsync(int routeId)
        {
            var info = GetVideoInfo(routeId);
            if (info == null || info.Status == RouteVideoDownloadStatus.Done || downloads.ContainsKey(routeId))
                return false;

            _ = DownloadAsync(info, true);
            return true;
        }

        public void PauseVideoDownload(int routeId)
        {
            if (downloads.TryGetValue(routeId, out var download) && download.Status == RouteVideoDownloadStatus.Running)
            {
                download.Status = RouteVideoDownloadStatus.Pausing;
                download.Cancellation.Cancel();
            }
        }

        /// <summary>
        /// The routes whose downloads were running.
        /// </summary>
        public List<int> PauseAllVideoDownloads()
        {
            var running = downloads.Where(d => d.Value.Status == RouteVideoDownloadStatus.Running).Select(d => d.Key).ToList();
            running.ForEach(PauseVideoDownload);
            return running;
        }

        /// <summary>
        /// Stops the download and removes what it downloaded.
        /// </summary>
        public void CancelVideoDownload(int routeId)
        {
            if (downloads.TryGetValue(routeId, out var download))
            {
                download.Status = RouteVideoDownloadStatus.Cancelling;
                download.Cancellation.Cancel();
            }
            else if (GetVideoInfo(routeId)?.Status != RouteVideoDownloadStatus.Done)
            {
                Remove(routeId);
            }
        }

        /// <summary>
        /// False when the route has no video that is not downloading.
        /// </summary>
        public bool DeleteVideo(int routeId)
        {
            if (downloads.ContainsKey(routeId) || GetVideoInfo(routeId) == null)
                return false;

            Remove(routeId);
            return true;
        }

        public RouteVideoDownloadStatus GetVideoDownloadStatus(int routeId) =>
            downloads.TryGetValue(routeId, out var download) ? download.Status : GetVideoInfo(routeId)?.Status ?? RouteVideoDownloadStatus.None;

        public RouteVideoDownloadProgress GetVideoDownloadProgress(int routeId)
        {
            var info = GetVideoInfo(routeId);
            if (info == null)
                return RouteVideoDownloadProgress.None;

            long bytes;
            if (downloads.TryGetValue(routeId, out var download))
                bytes = download.Downloader.DownloadedBytes;
            else if (info.Status == RouteVideoDownloadStatus.Done)
                bytes = info.Size;
            else
                bytes = File.Exists(GetFile(info) + ".part") ? new FileInfo(GetFile(info) + ".part").Length : 0;
            return new RouteVideoDownloadProgress(info.Size > 0 ? (double)bytes / info.Size : 0);
        }

        /// <summary>
        /// Where the video is kept.
        /// </summary>
        public string GetFile(RouteVideoInfo info) =>
            System.IO.Path.Combine(AppConfig.LargeDataDir, VideosKey, info.RouteId.ToString(), System.IO.Path.GetFileName(info.Path));

        /// <summary>
        /// The address to stream the route's video from, in the quality the user prefers (the best one
        /// not above it, else the lowest); null for a route without a video.
        /// </summary>
        public string GetStreamUrl(RouteInfoData route)
        {
            var preferred = IoC.Get<AppSettingsManager>().Load()?.VideoQuality ?? AppSettingsData.DefaultVideoQuality;
            var videos = route.Videos.OrderBy(v => v.Quality).ToList();
            var video = videos.LastOrDefault(v => v.Quality <= preferred) ?? videos.FirstOrDefault();
            return video == null ? null : CdnUrl(video.Path);
        }

        /// <summary>
        /// The AR data of a route that supports AR, for its ride: the file beside its downloaded video,
        /// else fetched from the CDN; null for another route and when not loaded.
        /// </summary>
        public async Task<ARData> GetARDataAsync(RouteDetailData route)
        {
            if (route?.SupportsAr != true)
                return null;

            try
            {
                if (File.Exists(GetARDataFile(route.Id)))
                    return ARData.LoadFromFile(GetARDataFile(route.Id));

                var request = new HttpRequestOperation(new HttpRequestMessage(HttpMethod.Get, CdnUrl(ARDataPath(route.Id))));
                using var response = await IoC.Get<HttpRequestManager>().AddOperation(request, QueueId.Main);
                return response.IsSuccessStatusCode ? ARData.LoadFromByteData(await response.Content.ReadAsByteArrayAsync()) : null;
            }
            catch (Exception e)
            {
                log.Warn($"AR data of route {route.Id} not loaded: {e.Message}");
                return null;
            }
        }

        private static string CdnUrl(string path) => AppConfig.CdnUrl.TrimEnd('/') + "/" + path;

        private static string ARDataPath(int routeId) => $"routes/{routeId}/ar/ardata.json.gz";

        private static string GetARDataFile(int routeId) =>
            System.IO.Path.Combine(AppConfig.LargeDataDir, VideosKey, routeId.ToString(), System.IO.Path.GetFileName(ARDataPath(routeId)));

        private List<RouteVideoInfo> Videos => videos ??= storage.LoadJson<List<RouteVideoInfo>>(VideosKey) ?? new List<RouteVideoInfo>();

        private async Task DownloadAsync(RouteVideoInfo info, bool resume)
        {
            var download = new Download();
            download.Downloader = new DownloaderToFile(CdnUrl(info.Path), GetFile(info))
            {
                Resume = resume,
                CancellationToken = download.Cancellation.Token,
            };
            downloads[info.RouteId] = download;
            var result = await download.Downloader.DownloadAsync(QueueId.ServiceRequests);
            if (result.Status == DownloaderResultStatus.Downloaded && download.Status == RouteVideoDownloadStatus.Running
                && IoC.Get<RouteManager>().GetRouteDetail(info.RouteId)?.SupportsAr == true)
                await new DownloaderToFile(CdnUrl(ARDataPath(info.RouteId)), GetARDataFile(info.RouteId)).DownloadAsync(QueueId.ServiceRequests);
            downloads.Remove(info.RouteId);

            if (download.Status == RouteVideoDownloadStatus.Cancelling)
            {
                Remove(info.RouteId);
                return;
            }

            info.Status = result.Status == DownloaderResultStatus.Cancelled ? RouteVideoDownloadStatus.Paused
                : result.Status == DownloaderResultStatus.Failed ? RouteVideoDownloadStatus.Failed
                : RouteVideoDownloadStatus.Done;
            Save();
        }

        private void Remove(int routeId)
        {
            var info = GetVideoInfo(routeId);
            if (info == null)
                return;

            FileUtils.DeleteFile(GetFile(info));
            FileUtils.DeleteFile(GetFile(info) + ".part");
            FileUtils.DeleteFile(GetARDataFile(routeId));
            Videos.Remove(info);
            Save();
        }

        private void Save() => storage.SaveJson(VideosKey, Videos);

        private class Download
        {
            public readonly CancellationTokenSource Cancellation = new CancellationTokenSource();
            public DownloaderToFile Downloader;
            public RouteVideoDownloadStatus Status = RouteVideoDownloadStatus.Running;
        }
    }
}
