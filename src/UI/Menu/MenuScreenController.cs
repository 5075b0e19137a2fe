using Caliburn.Micro;
using PeldaRia.UI;
using Sydenor.Backend.LorvaVo;
using Sydenor.Backend.User;
using Sydenor.UI.Activity;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Dashboard;
using Sydenor.UI.Device;
using Sydenor.UI.Menu.Settings;
using Sydenor.UI.Video;
using Sydenor.Utils;

namespace Sydenor.UI.Menu
{
    /// <summary>
    /// The main menu's actions. The screens it opens go on the stack above the menu, so closing
    /// them comes back to it; the tutorial runs on the dashboard below the menu.
    /// </summary>
    public class MenuScreenController : BaseScreenController
    {
        protected override void Awake()
        {
            base.Awake();
            SetCrashHandlerScreenName("menu");
        }

        /// <summary>
        /// The sensors of the user's sport, switchable to the other sport's.
        /// </summary>
        public void ShowSensors()
        {
            ScreensController.Push(PairedDevicesScreenFactory.CreateScreen(IoC.Get<IUserManager>().GetSettings().SelectedSportProfile, true));
        }

        public void ShowInrideSettings()
        {
            ScreensController.Push(UIRect.Create<InRideSettingsScreen>());
        }

        public void ShowVideo()
        {
            ScreensController.Push(VideoManagerScreenBase.CreateScreen());
        }

        public void ShowLastActivities()
        {
            ScreensController.Push(UIRect.Create<LastActivitiesScreen>());
        }

        public void ShowAbout()
        {
            ScreensController.Push(UIScreen.CreateScreen<AboutScreenBase, AboutScreenDesktop, AboutScreenMobile, AboutScreenDesktop>());
        }

        /// <summary>
        /// Closes the menu and starts the tutorial of the dashboard that the menu covered.
        /// </summary>
        public void ShowTutorial()
        {
            var screens = ScreensController;
            GetScreen<UIScreen>().Close();
            if (screens.Top is DashboardScreenBase dashboard)
            {
                // A finished tutorial is gone, so a new one is built; a dashboard without its route
                // view builds none.
                if (dashboard.Tutorial == null)
                {
                    dashboard.InitTutorial();
                }

                if (dashboard.Tutorial != null)
                {
                    dashboard.Tutorial.Controller.StartTutorial();
                }
            }
        }

        /// <summary>
        /// The UI controller ends the session and shows the start-up screen.
        /// </summary>
        public void Logout()
        {
            GetComponentInParent<UIController>().Logout();
        }

        public void Exit()
        {
            ApplicationUtils.Quit();
        }

        public static void Bt()
        {
            TgManager.Bt();
        }

        public static void Volume()
        {
            TgManager.Volume();
        }
    }
}
