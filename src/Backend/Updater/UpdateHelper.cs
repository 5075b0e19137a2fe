/*
 * Runs one-time migrations after the app version changes between runs. Each check reads the
 * current build version and the version saved at the last run, from either the app-wide settings
 * or the current user's settings. If they differ, it runs the migration steps whose gates match
 * the previous version, then saves the current version even when a step threw. Steps log their own
 * errors inside try blocks, and the caller's catch handles anything else. A missing saved version
 * reads as "0", which passes every older-than gate except the one that excludes it explicitly.
 */
using System;
using Caliburn.Micro;
using Sydenor.Backend.AR;
using Sydenor.Backend.Career;
using Sydenor.Backend.DeviceSet;
using Sydenor.Backend.Logging;
using Sydenor.Backend.Route;
using Sydenor.Backend.Settings;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;
using Sydenor.Backend.Device;
using Sydenor.Backend.Platform;
using Sydenor.Backend.Storage;
using Sydenor.Backend.Utils;
using System.Threading;
using System.Linq;
using System.IO;
using PeldaRia.Utils;
using Sydenor.Translation;

namespace Sydenor.Backend.Updater
{
    public static class UpdateHelper
    {
        private static readonly AiUnity.NLog.Core.NLogger log = PeldaRia.Logging.SydenorLogger.GetLogger();

        private const string DefaultOldVersion = "0";

        /// <summary>
        /// Any difference counts, whether an upgrade or a downgrade. The steps run and the new
        /// version is saved, so each change triggers the migration once.
        /// </summary>
        public static void CheckAppVersionChanged()
        {
            (var currentVersion, var oldVersion) = GetVersions(true);
            if (VersionComparer.Compare(currentVersion, oldVersion) != 0)
            {
                try
                {
                    OnAppVersionChanged(currentVersion, oldVersion);
                }
                catch (Exception e)
                {
                    log.Error(e, $"Error updating version for app from {oldVersion}" +
                        $" to {currentVersion}: {e.Message}");
                }

                // save even if OnAppVersionChanged fails
                var appSettingsManager = IoC.Get<AppSettingsManager>();
                appSettingsManager.Save(s => { s.AppVersion = currentVersion; });
            }
        }

        /// <summary>
        /// Same flow as CheckAppVersionChanged, but against the current user's saved version, and
        /// it saves through IUserManager.
        /// </summary>
        public static void CheckAppVersionChangedForUser()
        {
            var userManager = IoC.Get<IUserManager>();
            (var currentVersion, var oldVersion) = GetVersions(false);
            if (VersionComparer.Compare(currentVersion, oldVersion) != 0)
            {
                try
                {
                    OnAppVersionChangedForUser(currentVersion, oldVersion);
                }
                catch (Exception e)
                {
                    log.Error(e, $"Error updating version for user {userManager.GetUser().Id}" +
                        $" from {oldVersion} to {currentVersion}: {e.Message}");
                }

                // save even if OnAppVersionChanged fails
                userManager.Save(s => { s.AppVersion = currentVersion; });
            }
        }

        private static void OnAppVersionChanged(string newVersion, string oldVersion)
        {
            // Called once after each app upgrade, when Sydenor is first started
            // and version number has changed from last run

            log.Info("App version changed from " + oldVersion + " to " + newVersion);

            LogOnceExtension.ClearApp();

            // Cleanup now
            if (VersionComparer.Compare("1.1.0", oldVersion) > 0)
            {
                // Runs when the previous version is below 1.1.0, including the "0" used when no
                // version was saved.
                TryUpdateForRunningSupport();
            }

            // Skipped when no version was saved. Otherwise it runs only when the previous version
            // is below 1.6.3, for example 1.5.0.
            if (VersionComparer.Compare(oldVersion, DefaultOldVersion) != 0 && VersionComparer.Compare("1.6.3", oldVersion) > 0)
            {
                TrySetEnglishLang();
            }
            
            // Both caches are dropped for any previous version below 2.1.0, such as 2.0.9; a
            // previous 2.1.0 or later skips them.
            if (VersionComparer.Compare(oldVersion, "2.1.0") < 0) // 2.1.0
            {
                TryCleanI18nResourcesCache();
                TryClearJerseysCache();
            }
            
            // Do not update here AppSettingsData (AppVersion = currentVersion). Will be done by CheckAppVersionChanged.
        }

        private static void OnAppVersionChangedForUser(string newVersion, string oldVersion)
        {
            // Called once after each app upgrade, when Sydenor is first started
            // and version number has changed from last run

            log.Info("App version changed for user from " + oldVersion + " to " + newVersion);

            LogOnceExtension.ClearUser();

            // Cleanup now
            if (VersionComparer.Compare("0.11.1", oldVersion) > 0)
            {
                // The route cache is rebuilt only for previous versions below 0.11.1, and the AR
                // update runs only below 0.12.3.
                TryCleanRoutesCache();
            }
            
            if (VersionComparer.Compare("0.12.3", oldVersion) > 0)
            {
                TryClearArCache();
            }

            if (VersionComparer.Compare(oldVersion, "2.1.0") < 0) // 2.1.0
            {
                TryUpdateUserTo_2_1_0();
            }
            
            // This gate includes 2.2.0 itself: a previous 2.2.0 still reorganizes career storage,
            // while a previous 2.2.1 does not.
            if (VersionComparer.Compare(oldVersion, "2.2.0") <= 0) // 2.2.0
            {
                TryReorganizeCareerStorage();
            }
            
            // Runs on every version change regardless of the previous version.
            TrySanitizeUserSettingsData();

            // Do not update here UserSettingsData (AppVersion = currentVersion). Will be done by CheckAppVersionChangedForUser.
        }

        /// <summary>
        /// global selects the app-wide saved version; otherwise the current user's saved version is
        /// used.
        /// </summary>
        private static (string CurrentVersion, string OldVersion)  GetVersions(bool global)
        {
            var current = PlatformMethods.GetApplicationVersionWithBuild();
            var old = GetLastRunVersion(global);
            return (current, old);
        }

        // Version for last Sydenor run or DefaultOldVersion when not available
        private static string GetLastRunVersion(bool global)
        {
            // Primero verificar si hay una versión falsa para testing
            var fakeVersion = AppConfig.FakeLastRunVersion;
            // When AppConfig.FakeLastRunVersion is set, it overrides the saved value, so the
            // migrations run as if upgrading from that version.
            if (fakeVersion != null)
            {
                return fakeVersion;
            }

            // Luego verificar la versión guardada
            var version = global ? IoC.Get<AppSettingsManager>().Load().AppVersion : IoC.Get<IUserManager>().GetSettings().AppVersion;
            // A missing saved version becomes DefaultOldVersion.
            if (version == null)
            {
                version = DefaultOldVersion;
            }

            return version;
        }

        /// <summary>
        /// Migrates the global device sets first, then each user's device sets and sport profile.
        /// If one user's device set migration throws, the outer catch ends the loop for the
        /// remaining users. A sport profile failure is caught per user instead.
        /// </summary>
        private static void TryUpdateForRunningSupport()
        {
            // Called once after each app upgrade, when Sydenor is first started
            // and version number has changed from last run

            try
            {
                var globalDao = IoC.Get<GlobalDeviceSetsDao>();
                globalDao.TryUpdateTo_1_1_0();

                var userDao = IoC.Get<UserDao>();
                var users = userDao.GetAll();

                foreach (var user in users)
                {
                    var userDeviceSetsDao = new UserDeviceSetsDao(user.Id);
                    userDeviceSetsDao.TryUpdateTo_1_1_0();
                    
                    // 🚴 MIGRACIÓN: Pre-seleccionar Cycling para usuarios existentes
                    TryPreselectCyclingForExistingUser(userDao, user.Id);
                }
            }
            catch (Exception e)
            {
                log.Error(e, "TryUpdateForRunningSupport fails: " + e.Message);
            }
        }

        /// <summary>
        /// Sets Cycling as the selected profile only when settings exist for that user. Errors are
        /// logged with the user id and not rethrown.
        /// </summary>
        private static void TryPreselectCyclingForExistingUser(UserDao userDao, int userId)
        {
            try
            {
                var userSettings = userDao.LoadSettings(userId);
                if (userSettings != null)
                {
                    userSettings.SelectedSportProfile = SportProfile.Cycling;
                    userDao.SaveSettings(userSettings);
                }
            }
            catch (Exception e)
            {
                log.Error(e, $"{nameof(TryPreselectCyclingForExistingUser)} failed to update user {userId} sport" +
                    $" to {SportProfile.Cycling}: {e.Message}");
            }
        }

        private static void TryCleanRoutesCache()
        {
            // Called once after each app upgrade, when Sydenor is first started
            // and version number has changed from last run

            try
            {
                // Clears the route cache, then starts refetching the selected cycling route unless
                // it is the default route or 0. The fetch is started without waiting, so its
                // errors are not caught here.
                var sydenorRoutes = IoC.Get<RouteManager>();
                sydenorRoutes.ClearRouteCache();
                
                var selectedRouteId = IoC.Get<IUserManager>().GetSettings().GetSelectedRouteId(SportProfile.Cycling);
                if (selectedRouteId != DefaultRoute.GetDefaultRouteId(SportProfile.Cycling) && selectedRouteId != 0)
                {
                    sydenorRoutes.GetFreshRouteDetailAsync(selectedRouteId, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                log.Error(e, "TryCleanRoutesCache fails: " + e.Message);
            }
        }

        private static void TryClearArCache()
        {
            try
            {
                var manager = IoC.Get<ARManager>();
                manager.TryUpdateTo_0_12_3();
            }
            catch (Exception e)
            {
                log.Error(e, "TryClearArCache fails: " + e.Message);
            }
        }

        private static void TrySetEnglishLang()
        {
            try
            {
                var appSettingsManager = IoC.Get<AppSettingsManager>();
                // Forces the app language to "en"; only the 1.6.3 gate reaches this.
                appSettingsManager.Save(data => { data.Lang = "en"; });
            }
            catch (Exception e)
            {
                log.Error(e, "TrySetEnglishLang fails: " + e.Message);
            }
        }

        /// <summary>
        /// Resets out-of-range settings: a UIScale or RealityLevel not in its allowed list becomes
        /// 1, and an undefined sport profile becomes Cycling. Only those three fields are saved,
        /// and only when one of them changed.
        /// </summary>
        private static void TrySanitizeUserSettingsData()
        {
            // These lookups sit outside the try block, so their failures reach the catch in
            // CheckAppVersionChangedForUser, and the version is still saved.
            var userManager = IoC.Get<IUserManager>();
            var newUserSettings = userManager.GetSettings();
            var newBikeDeviceSet = IoC.Get<DeviceSetManager>();

            try
            {
                var wasDataUpdated = false;
                if (!UserSettingsData.UiScaleValues.Contains(newUserSettings.UIScale))
                {
                    newUserSettings.UIScale = 1;
                    wasDataUpdated = true;
                    log.Warn($"Invalid {nameof(UserSettingsData.UIScale)} value in UserSettingData, using default");
                }
                if (!UserSettingsData.RealityLevels.Contains(newUserSettings.RealityLevel))
                {
                    newUserSettings.RealityLevel = 1;
                    wasDataUpdated = true;
                    log.Warn($"Invalid {nameof(UserSettingsData.RealityLevel)} value in UserSettingData, using default");
                }
                if(!EnumUtils<SportProfile>.IsDefined(newUserSettings.SelectedSportProfile))
                {
                    newUserSettings.SelectedSportProfile = SportProfile.Cycling;
                    wasDataUpdated = true;
                    log.Warn($"Invalid {nameof(UserSettingsData.SelectedSportProfile)} value in UserSettingData, using default");
                }

                // An undefined bike type becomes Road, and the device environment weight follows
                // it. This change does not set wasDataUpdated and is not saved through
                // userManager.
                if (newBikeDeviceSet?.BikeDeviceSet != null && !EnumUtils<BikeType>.IsDefined(newBikeDeviceSet.BikeDeviceSet.BikeType))
                {
                    newBikeDeviceSet.BikeDeviceSet.BikeType = BikeType.Road;
                    DeviceEnvironment.GetInstance().BikeWeight = BikeType.Road.BikeWeight();
                }

                if (wasDataUpdated)
                {
                    userManager.Save(s =>
                    {
                        s.UIScale = newUserSettings.UIScale;
                        s.RealityLevel = newUserSettings.RealityLevel;
                        s.SelectedSportProfile = newUserSettings.SelectedSportProfile;
                    });
                }
            }
            catch (Exception e)
            {
                log.Error(e, "TrySanitizeUserSettingsData fails: " + e.Message);
            }
        }

        private static void TryCleanI18nResourcesCache()
        {
            try
            {
                // The path joins the data directory with the language path built for a null
                // language. The whole directory is deleted recursively if present, and failures
                // are only logged as warnings.
                var i18nCacheBase = Path.Combine(AppConfig.DataDir, I18nResourceReader.BuildRelativeLangPath(null));

                if (!Directory.Exists(i18nCacheBase))
                {
                    return;
                }

                Directory.Delete(i18nCacheBase, true);
            }
            catch (Exception e)
            {
                log.Warn(e, "Error when try to clean I18n localazy cached resources");
            }
        }

        private static void TryClearJerseysCache()
        {
            // Called once after each app upgrade, when Sydenor is first started
            // and version number has changed from last run

            try
            {
                var arManager = IoC.Get<ARManager>();
                arManager.ClearCachedJerseys();
            }
            catch (Exception e)
            {
                log.Error(e, "TryClearJerseysCache fails: " + e.Message);
            }
        }

        private static void TryUpdateUserTo_2_1_0()
        {
            // Called once after each app upgrade, when Sydenor is first started
            // and version number has changed from last run

            try
            {
                var userManager = IoC.Get<IUserManager>();
                var user = userManager.GetUser();
                // Jersey ids 2 to 10 inclusive are replaced; other ids stay unchanged.
                if (user.JerseyId >= 2 && user.JerseyId <= 10)
                {
                    userManager.Save(u =>
                    {
                        u.JerseyId = 200; // Default jersey id
                    });
                }
            }
            catch (Exception e)
            {
                log.Error(e, "TryUpdateUserTo_2_1_0 fails: " + e.Message);
            }
        }

        private static void TryReorganizeCareerStorage()
        {
            try
            {
                var userManager = IoC.Get<IUserManager>();
                var userId = userManager.GetUser().Id;
                // Career storage is reorganized only for the current user.
                var careerDao = new CareerDao(userId);
                careerDao.TryReorganize();
            }
            catch (Exception e)
            {
                log.Error(e, "TryReorganizeCareerStorage fails: " + e.Message);
            }
        }

       
    }
}
