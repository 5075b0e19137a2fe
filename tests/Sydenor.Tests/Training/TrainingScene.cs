using System.Linq;
using PeldaRia.UI;
using Sydenor.Tests.Dashboard;
using Sydenor.Tests.Start;
using Sydenor.UI.Dashboard;
using Sydenor.UI.Device;
using Sydenor.UI.Dialog;
using Sydenor.UI.Training;
using Sydenor.UI.Training.Dialog;
using UnityEngine;
using Xunit;

namespace Sydenor.Tests.Training
{
    /// <summary>
    /// A ride as the player starts it: signed in, the simulated trainer paired on the dashboard,
    /// the Start pressed; what the training screen shows.
    /// </summary>
    internal static class TrainingScene
    {
        public static TrainingScreenBase Open(RuntimePlatform platform = RuntimePlatform.WindowsPlayer, bool race = false, System.Action setUp = null)
        {
            var dashboard = DashboardScene.Start(platform);
            PairTrainer(dashboard);
            setUp?.Invoke();
            if (race)
                Object.FindObjectOfType<RouteDashboardViewBase>().TrainingModeToggleBar.SelectedIndex = 1;
            Press(dashboard, "StartButton");
            return StartScene.WaitFor<TrainingScreenBase>();
        }

        public static void PairTrainer(DashboardScreenBase dashboard)
        {
            Press(dashboard, "ConnectTrainerButton");
            var sensors = StartScene.WaitFor<PairedDevicesScreen>();
            Press(sensors, "SourceCyclingPower");
            Press(sensors, "Simulated Trainer · ANT+");
            Assert.True(EngineLoop.RunUntil(() => DashboardScene.Label(sensors, "connectionStatusLabel") == "Connected"));
            Press(sensors, "CloseButton");
            StartScene.WaitFor<DashboardScreenBase>();
        }

        /// <summary>
        /// Presses the start dialog's Start and runs frames until the ride runs.
        /// </summary>
        public static void StartRide(TrainingScreenBase screen)
        {
            Press(Dialog<StartTrainingDialog>(screen), "MainButton");
            Assert.True(EngineLoop.RunUntil(() => Training(screen).IsRunning));
        }

        public static Sydenor.Backend.Training.RouteTraining Training(TrainingScreenBase screen) =>
            (Sydenor.Backend.Training.RouteTraining)typeof(BaseTrainingScreenController)
                .GetField("training", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(screen.Controller);

        /// <summary>
        /// The dialog of the type shown on the screen, once it shows.
        /// </summary>
        public static T Dialog<T>(Component screen) where T : BaseDialog
        {
            Assert.True(EngineLoop.RunUntil(() => screen.GetComponentInChildren<DialogsView>(true).GetDialog<T>() != null), typeof(T).Name + " not shown");
            return screen.GetComponentInChildren<DialogsView>(true).GetDialog<T>();
        }

        public static bool Shows<T>(Component screen) where T : BaseDialog => screen.GetComponentInChildren<DialogsView>(true).IsDialogDisplayed<T>();

        /// <summary>
        /// Clicks the button shown under the component with the name or text, once it shows.
        /// </summary>
        public static void Press(Component parent, string nameOrText)
        {
            UIButton Find() => parent.GetComponentsInChildren<UIButton>().FirstOrDefault(b => b.name == nameOrText || b.Text == nameOrText);
            Assert.True(EngineLoop.RunUntil(() => Find() != null), nameOrText + " not shown");
            Find().OnClick.Invoke();
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
                EngineLoop.Frame();
        }
    }
}
