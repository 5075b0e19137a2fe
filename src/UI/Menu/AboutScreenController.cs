/*
 * Supplies the About screen's update state and link actions. It resolves an AppVersionManager
 * through IoC in Awake and exposes flags derived from it, each of which reads false when no
 * manager was obtained. The view polls these flags every frame and wires its buttons to the action
 * methods.
 */
using Caliburn.Micro;
using Sydenor.Backend.Platform;
using Sydenor.Backend.Updater;
using Sydenor.UI.Common;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Update;
using PeldaRia;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.Menu
{
    public class AboutScreenController : BaseScreenController
    {
        private AppVersionManager updater;

        /// <summary>
        /// The other three flags are guarded by this one, so without an updater
        /// IsApplicationUpToDate is false, not true.
        /// </summary>
        public bool UpdateSupported => updater != null;
        public bool UpdateCheckInProgress => UpdateSupported && updater.CheckInProgress;
        public bool UpdateDownloaded => UpdateSupported && updater.IsUpdateInfoDownloaded;
        public bool IsApplicationUpToDate => UpdateSupported && !updater.IsNewVersionAvailable;

        protected override void Awake()
        {
            base.Awake();
            SetCrashHandlerScreenName("about");
            // UpdateSupported depends only on whether this yields a non-null manager.
            updater = IoC.Get<AppVersionManager>();
        }

        public static void OpenSydenorWeb()
        {
            UIUtils.OpenUrl("https://links.example/product-home");
        }

        public void ForceCheckForUpdate()
        {
            // With no updater this does nothing.
            updater?.ForceCheckForUpdate();
        }

        public void OpenUpdateScreenOrStore()
        {
            // Does nothing until update info exists, i.e. before any check has downloaded it.
            if (!UpdateSupported || updater.UpdateInfo == null)
            {
                return;
            }
            
            // A CDN installation updates in-app through UpdateScreen; any other update opens the
            // URL from the update info.
            if (updater.UpdateInfo.CdnInstallation)
            {
                ScreensController.Push(UIRect.Create<UpdateScreen>());
            }
            else
            {
                Application.OpenURL(updater.UpdateInfo.Url);
            }
        }

        public static void OpenThirdPartyLibraries()
        {
             UIUtils.OpenUrl("https://links.example/third-party");
        }
    }
}
