/*
 * Tests the training screens end to end through the real UI, driven one engine frame at a time.
 * TrainingScene and DashboardScene open screens, press buttons by name, read labels by name and
 * wait for dialogs, while EngineLoop advances frames. TrainingScene.Frames(600) shows as about ten
 * seconds on the ride clock. The test server's data is changed or read only while holding
 * TestApp.Server.Lock. The tests follow the ride from the dashboard through start, pause, menu,
 * warm-up, cool-down and race flows to the uploaded activity. They also cover the altitude chart,
 * tutorial, video view and multiplayer version check.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Caliburn.Micro;
using PeldaRia.UI;
using Sydenor.Backend.Career;
using Sydenor.Backend.Device;
using Sydenor.Backend.User;
using Sydenor.Tests.Dashboard;
using Sydenor.Tests.Start;
using Sydenor.UI.Activity;
using Sydenor.UI.Career;
using Sydenor.UI.Common.CurrentValues;
using Sydenor.UI.Device;
using Sydenor.UI.Training;
using Sydenor.UI.Training.Dialog;
using Sydenor.UI.Training.Dialog.Results;
using Sydenor.UI.Training.NearbyRiders;
using Sydenor.UI.Training.Splits;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using MenuScreen = Sydenor.UI.Training.Menu.MenuScreen;

namespace Sydenor.Tests.Training
{
    public class TrainingScreenTests
    {
        [Fact]
        public void StartOpensTheRideOfTheSelectedRouteWithItsChartValuesAndStartDialog()
        {
            // Open lands on the desktop screen with the start dialog up, and the altitude chart
            // shows the selected route's name.
            var screen = TrainingScene.Open();
            Assert.IsType<TrainingScreenDesktop>(screen);
            TrainingScene.Dialog<StartTrainingDialog>(screen);
            Assert.Equal("Swiss countryside", DashboardScene.Label(screen.AltitudeChart, "routeNameLabel"));
            Assert.NotNull(screen.GetComponentInChildren<CurrentValuesViewCycling>());
            // Nothing runs until the start dialog is accepted.
            Assert.False(TrainingScene.Training(screen).IsRunning);

            TrainingScene.Press(screen, "ConnectTrainerButton");
            StartScene.WaitFor<PairedDevicesScreen>();
            // No exception may have been logged by the engine anywhere along this flow.
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ACancelledStartStaysOnTheDashboard()
        {
            var dashboard = DashboardScene.Start();
            TrainingScene.Press(dashboard, "StartButton");
            TrainingScene.Press(dashboard, "Cancel");
            // With a limit of 600 frames, RunUntil returning false means no training screen
            // appeared within ten seconds of cancelling.
            Assert.False(EngineLoop.RunUntil(() => Object.FindObjectOfType<TrainingScreenBase>() != null, 600));
        }

        [Fact]
        public void TheStartedRideMovesTheRiderWithTheTrainersPowerAndRunsTheClock()
        {
            var screen = TrainingScene.Open();
            TrainingScene.StartRide(screen);
            var rider = TrainingScene.Training(screen).MainRider;
            TrainingScene.Frames(600);
            // About ten seconds of the trainer's power gives 150 to 250 W and 20 to 150 m.
            Assert.InRange(rider.Power, 150, 250);
            Assert.InRange(rider.RouteDistance, 20, 150);
            // The clock may show 9 or 10 s, depending on the frame on which it started counting.
            Assert.Matches("0:00:(09|10)", DashboardScene.Label(screen.TrainingTimeView, "timeLabel"));
            Assert.False(TrainingScene.Shows<StartTrainingDialog>(screen));
            // The slope has one decimal, a percent sign and may be negative; the points label is a
            // whole number.
            Assert.Matches(@"^-?\d+\.\d%$", DashboardScene.Label(screen.DetailAltitudeChart, "slopeLabel"));
            Assert.Matches(@"^\d+$", DashboardScene.Label(screen, "pointsLabel"));
        }

        [Fact]
        public void PauseStopsTheRideUntilResumedAndAStopPausesItUntilTheRiderPedalsAgain()
        {
            var screen = TrainingScene.Open();
            TrainingScene.StartRide(screen);
            var training = TrainingScene.Training(screen);
            TrainingScene.Press(screen, "pauseButton");
            var distance = training.MainRider.RouteDistance;
            // A second of frames while paused must not move the rider.
            TrainingScene.Frames(60);
            Assert.True(training.IsPaused);
            Assert.Equal(distance, training.MainRider.RouteDistance);
            // The paused dialog's main button resumes the ride.
            TrainingScene.Press(TrainingScene.Dialog<TrainingPausedDialog>(screen), "MainButton");
            Assert.False(training.IsPaused);

            var devices = IoC.Get<DeviceManager>();
            var trainer = devices.Devices.Single(d => d.State == DeviceConnectionState.Connected);
            // The only connected device is the trainer; disconnecting it makes the paused dialog
            // appear without any press.
            devices.Disconnect(trainer);
            TrainingScene.Dialog<TrainingPausedDialog>(screen);
            Assert.True(training.IsPaused);
            devices.Connect(trainer);
            // Reconnecting must both resume the ride and close the dialog on its own.
            Assert.True(EngineLoop.RunUntil(() => !training.IsPaused && !TrainingScene.Shows<TrainingPausedDialog>(screen)));
        }

        [Fact]
        public void TheMenuOpensTheStatisticsAndTheRiderSearchTakesALapAndChangesTheView()
        {
            var screen = TrainingScene.Open();
            TrainingScene.StartRide(screen);
            // Two seconds of riding give the statistics values to show.
            TrainingScene.Frames(120);
            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(StartScene.WaitFor<MenuScreen>(), "statisticsButton");
            // Waits until the menu has closed back to the training screen and the row exists
            // before its text is checked.
            Assert.True(EngineLoop.RunUntil(() => StartScene.Top == screen && screen.StatisticsView.Active && DashboardScene.Label(screen.StatisticsView, "statisticsRow3") != null));
            Assert.Matches(@"^Average power +\d+ W$", DashboardScene.Label(screen.StatisticsView, "statisticsRow3"));
            // The key stays held until the view closes and is released afterwards, so later input
            // does not see it held.
            Input.SimulateKeyDown(KeyCode.Escape);
            Assert.True(EngineLoop.RunUntil(() => !screen.StatisticsView.Active));
            Input.SimulateKeyUp(KeyCode.Escape);

            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(StartScene.WaitFor<MenuScreen>(), "findRiderButton");
            // The rider search replaces the statistics view rather than opening beside it.
            Assert.True(EngineLoop.RunUntil(() => screen.FindRiderView.Active && !screen.StatisticsView.Active));
            // The first row starts with rank 1.
            Assert.StartsWith("1. ", screen.FindRiderView.RidersListView.GetComponentInChildren<UIButton>().Text);

            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(StartScene.WaitFor<MenuScreen>(), "lapButton");
            Assert.True(StartScene.ShowsFlash("Lap created"));

            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(StartScene.WaitFor<MenuScreen>(), "videoButton");
            // In video view the change-view button offers the map as the way back.
            Assert.True(EngineLoop.RunUntil(() => screen.Controller.ViewMode == TrainingViewMode.Video));
            Assert.Equal("Map", ((TrainingScreenDesktop)screen).ChangeViewButton.Text);
        }

        [Fact]
        public void EndingTheRideAsksThenCoolsDownAndShowsTheActivity()
        {
            var screen = TrainingScene.Open();
            TrainingScene.StartRide(screen);
            TrainingScene.Frames(300);
            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(StartScene.WaitFor<MenuScreen>(), "endRideButton");
            // RightButton confirms ending; the training stops before the cool-down dialog appears.
            TrainingScene.Press(TrainingScene.Dialog<EndTrainingConfirmationDialog>(screen), "RightButton");
            Assert.False(TrainingScene.Training(screen).IsRunning);

            var coolDown = TrainingScene.Dialog<CoolDownDialog>(screen);
            // The label is null until the dialog has filled it, hence the null-tolerant comparison
            // against the "Power" prefix with two spaces.
            Assert.True(EngineLoop.RunUntil(() => DashboardScene.Label(coolDown, "PowerLabel")?.StartsWith("Power  ") == true));
            TrainingScene.Press(coolDown, "MainButton");
            StartScene.WaitFor<ActivityDetailScreenBase>();
        }

        [Fact]
        public void TheUploadedActivityCarriesTheWarmUpRideAndCoolDownPointsThatTheSummaryShows()
        {
            var screen = TrainingScene.Open();
            // RightButton on the start dialog leads into the warm-up, not straight into the ride.
            TrainingScene.Press(TrainingScene.Dialog<StartTrainingDialog>(screen), "RightButton");
            TrainingScene.Frames(600);
            TrainingScene.Press(TrainingScene.Dialog<WarmUpDialog>(screen), "MainButton");
            Assert.True(EngineLoop.RunUntil(() => TrainingScene.Training(screen).IsRunning));
            TrainingScene.Frames(600);
            // The ride's own points, rounded as the career rounds them, taken before the cool-down
            // adds more.
            var ridePoints = CareerHelper.RoundSydenorPoints(TrainingScene.Training(screen).CareerSession.SydenorPoints);
            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(StartScene.WaitFor<MenuScreen>(), "endRideButton");
            TrainingScene.Press(TrainingScene.Dialog<EndTrainingConfirmationDialog>(screen), "RightButton");
            TrainingScene.Frames(600);
            TrainingScene.Press(TrainingScene.Dialog<CoolDownDialog>(screen), "MainButton");

            var summary = StartScene.WaitFor<ActivityDetailScreenBase>();
            JsonNode uploaded = null;
            // The single activity with an Id above 6000 is taken as this ride's upload. It is
            // deep-cloned inside the lock so it can be read after the lock is released.
            Assert.True(EngineLoop.RunUntil(() => { lock (TestApp.Server.Lock) return (uploaded = TestApp.Server.Array("activities").SingleOrDefault(a => (int)a["Id"] > 6000)?.DeepClone()) != null; }));
            // The summary label must show exactly the uploaded points.
            Assert.Equal(DashboardScene.Label(summary, "sydenorPointsValueLabel"), uploaded["SydenorPoints"].ToString());
            // More than 2 points above the ride's own show that warm-up and cool-down points were
            // added to the upload.
            Assert.True((int)uploaded["SydenorPoints"] > ridePoints + 2);
        }

        [Fact]
        public void ReachingANewLevelInTheRidePlaysTheLevelUp()
        {
            var screen = TrainingScene.Open();
            var animator = Object.FindObjectOfType<AnimatedModelComponent>().GetComponent<Animator>();
            // Raising the saved total before starting makes the points earned in the ride reach a
            // new level, as the test expects.
            IoC.Get<CareerManager>().Save(career => career.SydenorPointsOverall = 99);
            TrainingScene.StartRide(screen);
            // The state that the app's Play call gives the engine's animator.
            var state = typeof(Animator).GetField("state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // No animation state is set before the ride; within 1200 frames, twenty seconds, the
            // level-up state must appear.
            Assert.Null(state.GetValue(animator));
            Assert.True(EngineLoop.RunUntil(() => (string)state.GetValue(animator) == "LevelUp1", 1200));
        }

        [Fact]
        public void TheWarmUpShowsThePowerAndItsButtonStartsTheRide()
        {
            var screen = TrainingScene.Open();
            TrainingScene.Press(TrainingScene.Dialog<StartTrainingDialog>(screen), "RightButton");
            var warmUp = TrainingScene.Dialog<WarmUpDialog>(screen);
            // "Power" plus two spaces is 7 characters; the rest of the label is parsed as watts
            // and must exceed 150.
            Assert.True(EngineLoop.RunUntil(() => DashboardScene.Label(warmUp, "PowerLabel") is { Length: > 7 } power && int.TryParse(power.Substring(7), out var watts) && watts > 150));
            Assert.True(EngineLoop.RunUntil(() => DashboardScene.Label(warmUp, "TimeLabel") == "Time  0:00:02"));
            // The warm-up clock runs while the training itself is not yet running.
            Assert.False(TrainingScene.Training(screen).IsRunning);

            TrainingScene.Press(warmUp, "MainButton");
            // The main button starts the ride and closes the warm-up dialog together.
            Assert.True(EngineLoop.RunUntil(() => TrainingScene.Training(screen).IsRunning && !TrainingScene.Shows<WarmUpDialog>(screen)));
        }

        [Fact]
        public void TheChosenVirtualPartnersRideInTheNearbyRidersList()
        {
            var dashboard = DashboardScene.Start();
            TrainingScene.PairTrainer(dashboard);
            Object.FindObjectOfType<Sydenor.UI.Dashboard.VirtualPartners.VirtualPartnersViewCycling>().EditButton.OnClick.Invoke();
            var partners = StartScene.WaitFor<Sydenor.UI.Dashboard.VirtualPartners.VirtualPartnersScreenBase>();
            // The partner list fills asynchronously, so the first card is pressed only once a
            // button exists.
            Assert.True(EngineLoop.RunUntil(() => partners.transform.Find("availablePartnersList").GetComponentInChildren<Button>() != null));
            DashboardScene.Press(partners.transform.Find("availablePartnersList"), "VirtualPartnerCard0");
            TrainingScene.Press(partners, "CloseButton");
            TrainingScene.Press(StartScene.WaitFor<Sydenor.UI.Dashboard.DashboardScreenBase>(), "StartButton");
            var screen = StartScene.WaitFor<TrainingScreenBase>();

            TrainingScene.StartRide(screen);
            // A local function, so each call reads the nearby list afresh as its views are
            // rebuilt.
            string[] Names() => screen.NearbyRidersView.GetComponentsInChildren<RiderView>().Select(r => DashboardScene.Label(r, "riderNameLabel")).ToArray();
            Assert.True(EngineLoop.RunUntil(() => Names().Contains("carla") && Names().Contains("rider")));
            // The chosen partner must actually move along the route, not just be listed.
            Assert.True(EngineLoop.RunUntil(() => TrainingScene.Training(screen).AllRiders.Any(r => r.Name == "carla" && r.RouteDistance > 5)));
            Assert.Contains("Near you", screen.NearbyRidersView.GetComponentsInChildren<UILabel>().Select(l => l.Text));

            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(StartScene.WaitFor<MenuScreen>(), "findRiderButton");
            // An upper-case part of the name still finds the partner, so the search ignores case.
            screen.FindRiderView.SearchInputField.Text = "CAR";
            TrainingScene.Press(screen.FindRiderView, "RiderRow0");
            var training = TrainingScene.Training(screen);
            // Pressing the found row moves the main rider to the partner's distance, within 1 m.
            Assert.Equal(training.AllRiders.Single(r => r.Name == "carla").RouteDistance, training.MainRider.RouteDistance, 1);
            // Only one rider matches, so there is no second row.
            Assert.Null(DashboardScene.Button(screen.FindRiderView, "RiderRow1"));
        }

        [Fact]
        public void TheAltitudeChartPinFollowsTheRiderAndDraggingItMovesTheRider()
        {
            var screen = TrainingScene.Open();
            TrainingScene.StartRide(screen);
            TrainingScene.Frames(60);
            var pin = screen.AltitudeChart.MainRiderPin;
            var x = pin.Position.x;
            TrainingScene.Frames(1200);
            // Twenty seconds of riding must move the pin to the right.
            Assert.True(pin.Position.x > x);

            var rider = TrainingScene.Training(screen).MainRider;
            var distance = rider.RouteDistance;
            var dragger = pin.GetComponent<Sydenor.UI.Training.AltitudeChart.MainRiderPositionDragger>();
            dragger.OnBeginDrag(new PointerEventData(EventSystem.current));
            // A tenth of the chart's width, converted to screen pixels by the canvas scale factor.
            // The asserted 2400 to 2700 m is what a tenth of this route gives.
            var pixels = screen.AltitudeChart.Width / 10 * screen.GetComponentInParent<Canvas>().scaleFactor;
            dragger.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(pixels, 0) });
            dragger.OnEndDrag(new PointerEventData(EventSystem.current));
            Assert.InRange(rider.RouteDistance, distance + 2400, distance + 2700);
            TrainingScene.Frames(2);
            // After two frames the pin is redrawn just past a tenth of the chart, since the rider
            // started near the beginning.
            Assert.InRange(pin.Center.x / screen.AltitudeChart.Width, 0.1, 0.12);
        }

        [Fact]
        public void ARaceStartsAfterItsCountdownCannotBePausedAndItsResultsShowThisRide()
        {
            var screen = TrainingScene.Open(race: true, setUp: () =>
            {
                lock (TestApp.Server.Lock)
                    TestApp.Server.Array("activities").Add(new JsonObject { ["UserId"] = IoC.Get<IUserManager>().GetUser().Id, ["UserName"] = "rider", ["RouteId"] = 78174, ["MovingTime"] = 1, ["Distance"] = 25580 });
            });
            TrainingScene.Press(TrainingScene.Dialog<StartTrainingDialog>(screen), "MainButton");
            TrainingScene.Frames(2);
            // Two frames after starting, the countdown shows 5. After four more seconds the race
            // is still not running; it must start within the next two seconds, showing GO!.
            Assert.Equal("5", DashboardScene.Label(screen, "countDownLabel"));
            TrainingScene.Frames(240);
            Assert.False(TrainingScene.Training(screen).IsRunning);
            Assert.True(EngineLoop.RunUntil(() => TrainingScene.Training(screen).IsRunning, 120));
            Assert.Equal("GO!", DashboardScene.Label(screen, "countDownLabel"));
            Assert.Equal("Next split in 6.4 km", DashboardScene.Label(screen.GetComponentInChildren<SplitResultsView>(), "titleLabel"));

            TrainingScene.Press(screen, "pauseButton");
            // In a race the pause button does not pause; it asks to end the race instead, and the
            // main button keeps racing so the following steps can finish it.
            Assert.False(TrainingScene.Training(screen).IsPaused);
            TrainingScene.Press(TrainingScene.Dialog<EndRaceConfirmationDialog>(screen), "MainButton");

            // Moving the rider near the end of the route brings up the results dialog.
            TrainingScene.Training(screen).MainRider.RouteDistance = 25575;
            TrainingScene.Dialog<ResultsDialog>(screen);
            // This ride takes its place among the route's times (the slower ones a place down), in the results and the split view.
            foreach (var rows in new[] { "ResultRow", "splitRow" })
                Assert.Equal(new[] { "1. rider", "2. rider*", "3. carla" }, screen.GetComponentsInChildren<UILabel>().Where(l => l.name.StartsWith(rows))
                    .Select(l => l.Text.Trim()[..8] + (l.Color == Sydenor.UI.Colors.Blue ? "*" : "")).Take(3));

            // The chart set again with one split, then as no time trial, shows one split marker, then none.
            var route = TrainingScene.Training(screen).Route;
            route.Splits = route.Splits.Take(1).ToList();
            screen.AltitudeChart.SetRoute(route, true);
            TrainingScene.Frames(2);
            Assert.Single(screen.AltitudeChart.GetComponentsInChildren<Sydenor.UI.Common.AltitudeChart.AltitudeChartSplitMarker>());
            screen.AltitudeChart.SetRoute(route);
            TrainingScene.Frames(2);
            Assert.Empty(screen.AltitudeChart.GetComponentsInChildren<Sydenor.UI.Common.AltitudeChart.AltitudeChartSplitMarker>());
        }

        [Fact]
        public void TheTutorialRideFollowsTheDashboardsTutorialWithItsMessagesAndDemoRiders()
        {
            var dashboard = DashboardScene.Start(RuntimePlatform.Android);
            TrainingScene.PairTrainer(dashboard);
            TrainingScene.Press(dashboard, "menuButton");
            DashboardScene.Press(StartScene.WaitFor<Sydenor.UI.Menu.MenuScreen>(), "tutorialButtonView");
            Assert.True(EngineLoop.RunUntil(() => dashboard.Tutorial != null && dashboard.Tutorial.Active));
            for (var step = 0; step < 6; step++)
            {
                EngineLoop.Frame();
                TrainingScene.Press(dashboard.Tutorial, "NextButton");
            }

            var screen = StartScene.WaitFor<TrainingScreenMobile>();
            // The tutorial ride waits for pedalling instead of showing the start dialog, and
            // offers no pause button.
            Assert.True(EngineLoop.RunUntil(() => DashboardScene.Label(screen.TutorialView, "messageLabel") == "Start pedalling to begin the tutorial ride"));
            Assert.False(TrainingScene.Shows<StartTrainingDialog>(screen));
            Assert.Null(DashboardScene.Button(screen, "pauseButton"));
            // Up to 1500 frames, twenty-five seconds, for the demo riders to arrive.
            Assert.True(EngineLoop.RunUntil(() => DashboardScene.Label(screen.TutorialView, "messageLabel") == "Here come other riders: try to keep up with them", 1500));
            // Skip(1) passes over the main rider, which comes first among all riders.
            Assert.Equal(new[] { "Lauren", "Frank", "David" }, TrainingScene.Training(screen).AllRiders.Skip(1).Select(r => r.Name));

            TrainingScene.Press(screen, "menuButton");
            TrainingScene.Press(TrainingScene.Dialog<SkipTutorialDialog>(screen), "MainButton");
            // A destroyed screen compares equal to null in the engine; skipping must both close it
            // and upload the activity.
            Assert.True(EngineLoop.RunUntil(() => screen == null && TestApp.Server.Requests.Any(r => r.StartsWith("POST /api/activity/upload"))));
        }

        [Fact]
        public void AtTheFinishOfAFreeRideTheRouteCanBeRiddenAgain()
        {
            var screen = TrainingScene.Open();
            TrainingScene.StartRide(screen);
            var dragger = screen.AltitudeChart.MainRiderPin.GetComponent<Sydenor.UI.Training.AltitudeChart.MainRiderPositionDragger>();
            // A drag as wide as the screen pushes the rider past the end, which brings up the
            // finished dialog.
            dragger.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(Screen.width, 0) });
            var training = TrainingScene.Training(screen);
            TrainingScene.Press(TrainingScene.Dialog<TrainingFinishedDialog>(screen), "MainButton");
            Assert.True(training.IsRunning && !training.IsPaused);
            // The main button restarts the same ride from the start, within 5 m, running and
            // unpaused.
            Assert.InRange(training.MainRider.RouteDistance, 0, 5);
        }

        [Fact]
        public void TheDownloadedRouteVideoFollowsTheRiderAndTheViewTurnsToIt()
        {
            Video.VideoScene.DownloadRouteVideo();
            var dashboard = StartScene.WaitFor<Sydenor.UI.Dashboard.DashboardScreenBase>();
            TrainingScene.PairTrainer(dashboard);
            TrainingScene.Press(dashboard, "StartButton");
            var screen = StartScene.WaitFor<TrainingScreenBase>();
            // With the video downloaded, the screen turns to video view by itself within five
            // seconds and enables the video camera.
            Assert.True(EngineLoop.RunUntil(() => screen.Controller.ViewMode == TrainingViewMode.Video, 300));
            var video = Object.FindObjectOfType<Sydenor.Scenes.Training.TrainingVideoController>();
            Assert.True(video.UnityCamera.enabled);

            TrainingScene.StartRide(screen);
            TrainingScene.Frames(300);
            // Riding advances the video past its first frame.
            Assert.True(video.VideoPlayer.CurrentFrame > 0);
            TrainingScene.Press(screen, "changeViewButton");
            // Switching back to the map must disable the video camera.
            Assert.True(EngineLoop.RunUntil(() => !video.UnityCamera.enabled && screen.Controller.ViewMode == TrainingViewMode.Map));
        }

        [Fact]
        public void TheRideTellsWhenTheMultiplayerServerRefusesThisVersion()
        {
            var dashboard = DashboardScene.Start();
            lock (TestApp.Server.Lock)
                TestApp.Server.Data["multiplayerMinClientVersion"] = "99.0";
            TrainingScene.Press(dashboard, "StartButton");
            StartScene.WaitFor<TrainingScreenBase>();
            Assert.True(StartScene.ShowsFlash("Update the app to ride with the others."));
        }
    }
}
