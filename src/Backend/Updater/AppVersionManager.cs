/*
 * Checks a remote version list for the running platform, decides whether an update is optional or
 * required, and on macOS and Windows downloads and launches an installer. The scheduler built in
 * the constructor calls CheckForUpdateAsync when RefreshAsync finds it due. Each check fetches the
 * list, validates the platform entry and turns it into a VersionUpdateInfo. It then saves that
 * info through the DAO and recomputes the two update flags, which publishes a message for the UI.
 * UpdateApp moves the installer from None or Failed to DownloadInProgress and then Downloaded,
 * after which it starts the installer and quits. CheckInProgress and InstallerDownloadStatus
 * together keep checks and downloads from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AiUnity.Common.Extensions;
using AiUnity.Common.InternalLog;
using AiUnity.NLog.Core;
using Caliburn.Micro;
using JetBrains.Annotations;
using PeldaRia;
using PeldaRia.Utils;
using Sydenor.Backend.Http;
using Sydenor.Backend.Platform;
using Sydenor.Backend.Refreshing;
using Sydenor.Backend.Updater.Api;
using Sydenor.Backend.Http.RequestManager;
using Sydenor.Backend.Settings;
using Sydenor.Backend.Utils;
using Sydenor.Backend.Utils.DateTimeHelper;
using Sydenor.Backend.Utils.Threading;
using PeldaRia.Logging;
using Sydenor.Utils;
using UnityEngine;

namespace Sydenor.Backend.Updater
{
    [UsedImplicitly]
    public class AppVersionManager : EventAggregatorSubscriber, IRefreshable
    {
        /// <summary>
        /// Returned by ExtractReleaseNotesByLang whenever no notes exist for the requested language
        /// or the default language.
        /// </summary>
        public const string EmptyReleaseNotes = "No release notes available";

        /// <summary>
        /// Fallback installer locations, used by DefaultInstallUrl when the platform entry gives no
        /// InstallUrl.
        /// </summary>
        private const string DefaultOsxInstallationUrl = "https://cdn.updates.example/update/SydenorInstaller.dmg";
        private const string DefaultWinInstallationUrl = "https://cdn.updates.example/update/update_sydenor_ar.exe";

        private static readonly NLogger log = SydenorLogger.GetLogger();

        /// <summary>
        /// Serves both as the scheduler period and as the retry delay after a busy or failed check:
        /// 600 seconds normally, or 5 seconds when AppConfig.AlwaysSchedule is set.
        /// </summary>
        private static readonly TimeSpan refreshRepeatInterval = AppConfig.AlwaysSchedule ? TimeSpan.FromSeconds(5) : TimeSpan.FromMinutes(10);

        /// <summary>
        /// How long saved update info counts as fresh in IsUpdateInfoFreshForStartup. It is zero
        /// when AppConfig.AlwaysRefreshFromApi is set, so saved info is then never fresh unless its
        /// timestamp lies ahead of now.
        /// </summary>
        private static readonly TimeSpan versionCheckValidity = AppConfig.AlwaysRefreshFromApi ? TimeSpan.Zero : TimeSpan.FromDays(30);

        private readonly VersionUpdateInfoDao versionUpdateInfoDao;

        private readonly SchedulePolicyAsync simpleScheduler;

        /// <summary>
        /// Stays null when AppConfig.UpdaterInstallerFileName is empty.
        /// </summary>
        private readonly string installerFileLocalPath;

        private readonly HttpRequestManager requestManager;

        private readonly ICurrentDateTimeProvider currentDateTimeProvider;

        /// <summary>
        /// Set only while DownloadInstaller runs and cleared afterwards, so the two size properties
        /// read 0 before and after a download.
        /// </summary>
        private DownloaderToFile installerDownloader;

        /// <summary>
        /// Guards CheckForUpdateAsync against a scheduled check and a forced check overlapping.
        /// </summary>
        private AtomicBool checkInProgressAtomic;

        public VersionUpdateInfo UpdateInfo { get; private set; }

        public bool IsUpdateInfoDownloaded => UpdateInfo != null;

        public bool IsNewVersionAvailable { get; private set; }

        public bool IsRequiredUpdate { get; private set; }

        public long InstallerFullFileSize => installerDownloader?.ContentLength ?? 0;

        public long InstallerDownloadedSize => installerDownloader?.DownloadedBytes ?? 0;

        /// <summary>
        /// DownloadInstaller moves this from None or Failed to DownloadInProgress, then to
        /// Downloaded or Failed. TryRemoveInstaller resets it to None.
        /// </summary>
        public InstallerFileDownloadStatus InstallerDownloadStatus { get; private set; }

        public bool CheckInProgress
        {
            get => checkInProgressAtomic.Value;

            private set => checkInProgressAtomic.Value = value;
        }

        /// <summary>
        /// Any null dependency is resolved from the IoC container instead. The saved update info is
        /// loaded and its flags are computed here, so CheckVersions may publish an update message
        /// before the first network check.
        /// </summary>
        public AppVersionManager(HttpRequestManager requestManager, ICurrentDateTimeProvider currentDateTimeProvider, 
            VersionUpdateInfoDao versionUpdateInfoDao) : base(null, true)
        {
            this.requestManager = requestManager ?? IoC.Get<HttpRequestManager>();
            this.currentDateTimeProvider = currentDateTimeProvider ?? IoC.Get<ICurrentDateTimeProvider>();
            this.versionUpdateInfoDao = versionUpdateInfoDao ?? IoC.Get<VersionUpdateInfoDao>();

            if (!AppConfig.UpdaterInstallerFileName.IsNullOrEmpty())
            {
                installerFileLocalPath = Path.Combine(AppConfig.DataDir, AppConfig.UpdaterInstallerFileName);
            }

            // The period is passed in whole seconds taken from refreshRepeatInterval.
            simpleScheduler = SchedulePolicyFactory.ClockSchedulePolicyAsync((int) refreshRepeatInterval.TotalSeconds, CheckForUpdateAsync);
            
            UpdateInfo = this.versionUpdateInfoDao?.Load();
            if (UpdateInfo != null)
            {
                (IsRequiredUpdate, IsNewVersionAvailable) = CheckVersions(UpdateInfo, AppConfig.Version);
            }
        }

        /// <summary>
        /// Starts a check outside the schedule without waiting for it; the busy guard in
        /// CheckForUpdateAsync still applies.
        /// </summary>
        public void ForceCheckForUpdate()
        {
            CheckForUpdateAsync(CancellationToken.None);
        }

        /// <summary>
        /// Returns Successful after a completed check. It returns a reschedule after
        /// refreshRepeatInterval when another check or a download is running, when the check
        /// reports false, or when it throws. CheckInProgress is cleared on every path.
        /// </summary>
        public async Task<ScheduledActionResult> CheckForUpdateAsync(CancellationToken token)
        {
            // Builds with IsLorvavoApp set skip the check and report success without contacting
            // the server.
            if (BuildConfig.IsLorvavoApp)
            {
                return ScheduledActionResultFactory.Successful;
            }
            
            if (CheckInProgress || InstallerDownloadStatus == InstallerFileDownloadStatus.DownloadInProgress)
            {
                return ScheduledActionResultFactory.FailedWithCustomSchedule((int)refreshRepeatInterval.TotalSeconds);
            }

            CheckInProgress = true;

            try
            {
                log.Info("Checking of possible update.");
                if (!await CheckForUpdateInternal())
                {
                    CheckInProgress = false;
                    return ScheduledActionResultFactory.FailedWithCustomSchedule((int)refreshRepeatInterval.TotalSeconds);
                }
            }
            catch (Exception e)
            {
                log.Error("The check of new update has failed.", e);
                CheckInProgress = false;
                return ScheduledActionResultFactory.FailedWithCustomSchedule((int)refreshRepeatInterval.TotalSeconds);
            }

            CheckInProgress = false;
            return ScheduledActionResultFactory.Successful;
        }

        /// <summary>
        /// True when saved info exists and its TimeStamp plus versionCheckValidity is after now.
        /// Under the 30-day window, info fetched 10 days ago is fresh and info fetched 31 days ago
        /// is not.
        /// </summary>
        public bool IsUpdateInfoFreshForStartup()
        {
            if (UpdateInfo == null)
            {
                return false;
            }

            return (UpdateInfo.TimeStamp + versionCheckValidity) > currentDateTimeProvider.GetNow();
        }

        /// <summary>
        /// Does nothing unless a newer version is known. Otherwise it downloads the installer, or
        /// runs it once downloaded. A Failed status leads to a new download attempt.
        /// </summary>
        public void UpdateApp()
        {
            if (!IsNewVersionAvailable)
            {
                log.Warn("Trying to download or install current APP version!");
                return;
            }

            switch (InstallerDownloadStatus)
            {
                case InstallerFileDownloadStatus.None:
                case InstallerFileDownloadStatus.Failed:
                    DownloadInstaller();
                    break;

                case InstallerFileDownloadStatus.Downloaded:
                    StartInstaller();
                    break;

                case InstallerFileDownloadStatus.DownloadInProgress:
                    log.Warn("Trying to update app when download in progress!");
                    break;
            }
        }

        /// <summary>
        /// Runs the scheduler only when it is due, which in turn calls CheckForUpdateAsync.
        /// </summary>
        async Task IRefreshable.RefreshAsync()
        {
            await simpleScheduler.RunIfScheduled(CancellationToken.None);
        }

        private void StartInstaller()
        {
            if (InstallerDownloadStatus != InstallerFileDownloadStatus.Downloaded)
            {
                return;
            }

            // Launches the downloaded file through the operating system, then quits the app
            // immediately.
            System.Diagnostics.Process.Start(installerFileLocalPath);
            ApplicationUtils.Quit();
        }

        /// <summary>
        /// Async void, so UpdateApp returns before the download finishes and sees the outcome only
        /// through InstallerDownloadStatus.
        /// </summary>
        private async void DownloadInstaller()
        {
            if (InstallerDownloadStatus == InstallerFileDownloadStatus.Downloaded ||
                InstallerDownloadStatus == InstallerFileDownloadStatus.DownloadInProgress)
            {
                return;
            }

            // Any previous installer file is deleted first when the saved info marks a CDN
            // install.
            TryRemoveInstaller();
            InstallerDownloadStatus = InstallerFileDownloadStatus.DownloadInProgress;

            // Uses a retry policy with a count of 5 and the exponential delay generator, and a
            // 15-second timeout per request.
            installerDownloader = new DownloaderToFile(this.UpdateInfo.Url, installerFileLocalPath)
            {
                RetryPolicy = new DownloaderRetryPolicy(5, DownloaderRetryPolicy.ExpDelayGenerator),
                RequestTimeout = TimeSpan.FromSeconds(15),
            };

            var result = await installerDownloader.DownloadAsync(QueueId.Main);
            installerDownloader = null;

            // NotModified is treated as a successful download too.
            if (result.Status == DownloaderResultStatus.Downloaded || result.Status == DownloaderResultStatus.NotModified)
            {
                InstallerDownloadStatus = InstallerFileDownloadStatus.Downloaded;
            }
            else
            {
                InstallerDownloadStatus = InstallerFileDownloadStatus.Failed;
            }
        }

        /// <summary>
        /// Returns false when the request throws, when no entry exists for this platform, or when
        /// the entry fails validation. Otherwise it replaces and saves UpdateInfo and returns true,
        /// whether or not an update is needed.
        /// </summary>
        private async Task<bool> CheckForUpdateInternal()
        {
            // Only macOS and Windows builds install from a downloaded file. The flag is stored
            // with the info and gates installer deletion in TryRemoveInstaller.
            var isCdnInstall = BuildConfig.IsOsx || BuildConfig.IsWin;

            CdnVersionInfoResult allVersions;
            try
            {
                var apiRequest = new AppVersionInfoApiGatewayOperation(CancellationToken.None);
                allVersions = await apiRequest.SendAsync(requestManager, QueueId.ServiceRequests);
            }
            catch
            {
                // Any exception from the request, whatever its cause, ends the check as failed.
                log.Warn("Update information has not been read in app-versions.json.");
                return false;
            }
            
            // Picks the entry for the running platform. Unlisted platforms get null, which the
            // validity check rejects.
            var cdnAppVersion = ExtractVersionUpdateInfo(Application.platform, allVersions);
            if (!IsAppVersionInfoValid(AppConfig.Version, cdnAppVersion))
            {
                return false;
            }

            // Convert api gateway result to VersionUpdateInfo
            UpdateInfo = new VersionUpdateInfo
            {
                LatestVersion = cdnAppVersion.LatestVersion,
                MinimalVersion = cdnAppVersion.MinimalVersion,
                Description = ExtractReleaseNotesByLang(cdnAppVersion.ReleaseNotes, I18n.Instance.Lang, I18n.Instance.DefaultLang),
                Url = cdnAppVersion.InstallUrl ?? DefaultInstallUrl(),
                CdnInstallation = isCdnInstall,
                TimeStamp = currentDateTimeProvider.GetNow()
            };

            // Saved before the flags are recomputed, so the next start loads this info even when
            // no update is needed.
            versionUpdateInfoDao.Save(UpdateInfo);

            (IsRequiredUpdate, IsNewVersionAvailable) = CheckVersions(UpdateInfo, AppConfig.Version);
            if (IsNewVersionAvailable || IsRequiredUpdate)
            {
                return true;
            }

            // The app is up to date, so a leftover installer from an earlier update is deleted.
            TryRemoveInstaller();

            log.Info("App is up to date version: " + AppConfig.Version);
            return true;
        }

        /// <summary>
        /// Deletes the installer file and resets the status to None, but only when UpdateInfo marks
        /// a CDN install; otherwise the status is left unchanged.
        /// </summary>
        private void TryRemoveInstaller()
        {
            if (UpdateInfo != null && UpdateInfo.CdnInstallation)
            {
                FileUtils.DeleteFile(installerFileLocalPath);
                InstallerDownloadStatus = InstallerFileDownloadStatus.None;
            }
        }

        /// <summary>
        /// Required takes precedence over available. With app 1.2.0, minimal 1.3.0 and latest
        /// 1.4.0, it returns (true, true) and publishes only UpdateRequiredMessage. With minimal
        /// 1.0.0 instead, it returns (false, true) and publishes UpdateAvailableMessage. With
        /// latest 1.2.0, it returns (false, false) and publishes nothing. Messages go out only when
        /// messenger is set.
        /// </summary>
        internal (bool RequiredUpdate, bool NewVersionAvailable) CheckVersions(VersionUpdateInfo versionUpdateInfo, string appVersion)
        {
            if (IsNewer(versionUpdateInfo.MinimalVersion, appVersion))
            {
                messenger?.BeginPublishOnUIThread(new UpdateRequiredMessage(versionUpdateInfo));
                return (true, true);
            }

            if (IsNewer(versionUpdateInfo.LatestVersion, appVersion))
            {
                messenger?.BeginPublishOnUIThread(new UpdateAvailableMessage(versionUpdateInfo));
                return (false, true);
            }

            return (false, false);
        }

        /// <summary>
        /// Returns null outside macOS and Windows, so UpdateInfo.Url stays null there when the
        /// entry has no InstallUrl.
        /// </summary>
        internal static string DefaultInstallUrl()
        {
            if (BuildConfig.IsOsx)
            {
                return DefaultOsxInstallationUrl;
            }

            if (BuildConfig.IsWin)
            {
                return DefaultWinInstallationUrl;
            }

            return null;
        }

        /// <summary>
        /// A build with IsLorvavoApp set always takes the TG entry regardless of platform. Editor
        /// platforms map to the same entry as their players.
        /// </summary>
        internal static CdnVersionInfo ExtractVersionUpdateInfo(RuntimePlatform platform, CdnVersionInfoResult cdnVersions)
        {
            if (BuildConfig.IsLorvavoApp)
            {
                return cdnVersions.TG;
            }
            
            switch (platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return cdnVersions.IOs;
                case RuntimePlatform.Android:
                    return cdnVersions.Android;
                case RuntimePlatform.tvOS:
                    return cdnVersions.TvOs;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return cdnVersions.Windows;
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return cdnVersions.Osx;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks up lang first, and falls back to defaultLang when lang is null, missing or maps to
        /// an empty list. Lines are joined with line breaks and trimmed. With {"en": ["Fix A", "Fix
        /// B"]}, lang "de" and default "en", the result is the two English lines separated by one
        /// line break.
        /// </summary>
        internal static string ExtractReleaseNotesByLang(IReadOnlyDictionary<string, List<string>> allNotes, string lang, string defaultLang)
        {
            if (allNotes.IsNullOrEmpty())
            {
                log.Error("Release notes not available in app-versions.json");
                return EmptyReleaseNotes;
            }

            List<string> notesInLanguage = null;
            if (lang != null)
            {
                allNotes.TryGetValue(lang, out notesInLanguage);
            }
            if (notesInLanguage.IsNullOrEmpty() && defaultLang != null)
            {
                allNotes.TryGetValue(defaultLang, out notesInLanguage);
            }
            if (notesInLanguage.IsNullOrEmpty())
            {
                log.Error($"Release notes not available for [{lang}] neither for default language in app-version.json");
                return EmptyReleaseNotes;
            }

            return notesInLanguage.Aggregate(new StringBuilder(), (current, message) => current.AppendLine(message)).ToString().Trim();
        }

        /// <summary>
        /// Checks in order that an entry exists, that the current version is known, that minimal is
        /// not above latest, and that the current version is not above latest. Minimal 2.0.0 with
        /// latest 1.9.0 fails, and so does current 3.0.0 against latest 2.5.0; either failure makes
        /// the caller reschedule the check.
        /// </summary>
        internal static bool IsAppVersionInfoValid(string currentAppVersion, CdnVersionInfo appVersionInfo)
        {
            // This platform label is used only in log messages.
            var currentPlatform = EnumUtils<RuntimePlatform>.GetDescriptionFromEnumValue(Application.platform);
            if (BuildConfig.IsLorvavoApp)
            {
                currentPlatform = "TG";
            }
            
            if (appVersionInfo == null)
            {
                log.Error("Update version for platform " + currentPlatform + " has not been found in app-versions.json.");
                return false;
            }

            if (currentAppVersion == null)
            {
                log.Error("Update check not possible, current app version not provided");
                return false;
            }

            if (IsNewer(appVersionInfo.MinimalVersion, appVersionInfo.LatestVersion))
            {
                log.Error("Mismatch of minimal and latest version for platform " + currentPlatform + " in app-versions.json.");
                return false;
            }

            if (IsNewer(currentAppVersion, appVersionInfo.LatestVersion))
            {
                log.Warn("The current version is higher then latest version for platform " + currentPlatform + " in app-versions.json.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls VersionComparer.Compare with all parts counted, so 1.2.0 is newer than 1.2.
        /// </summary>
        private static bool IsNewer(string first, string second)
        {
            return VersionComparer.Compare(first, second) > 0;
        }
    }
}
