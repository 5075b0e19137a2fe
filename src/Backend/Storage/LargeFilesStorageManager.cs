/*
 * File storage that works like StorageManager but places its files under the configured large-data
 * directory.
 */
using JetBrains.Annotations;
using Sydenor.Backend.Settings;
using UnityEngine;

namespace Sydenor.Backend.Storage
{
    [UsedImplicitly]
    public class LargeFilesStorageManager : StorageManager
    {
        protected override void InitDir()
        {
            dir = AppConfig.LargeDataDir;
        }
    }
}
