/*
 * Holds the latest and minimal versions, installer location, release notes, CDN flag and fetch
 * time that AppVersionManager caches and saves.
 */
using System;
using Sydenor.Backend.Storage;

namespace Sydenor.Backend.Updater
{
    public class VersionUpdateInfo
    {
        public string LatestVersion { get; set; }

        public string MinimalVersion { get; set; }

        public string Url { get; set; }

        public string Description { get; set; }

        public bool CdnInstallation { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
