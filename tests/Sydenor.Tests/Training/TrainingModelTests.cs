/*
 * Tests the training model directly, without its screen, by driving the booted app one engine
 * frame at a time. SignUpWithTrainer signs a user up, pairs the simulated trainer as the cycling
 * power source and fetches the route. It must run first in every test, because it sets the static
 * trainer and route fields that the tests read later. StartRide builds and starts a route training
 * on top of it. Ride advances the engine and the training 60 frames per simulated second, so every
 * time, distance and points assertion is expressed in seconds ridden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using Sydenor.Backend;
using Sydenor.Backend.Activity;
using Sydenor.Backend.Career;
using Sydenor.Backend.Device;
using Sydenor.Backend.DeviceSet;
using Sydenor.Backend.Login;
using Sydenor.Backend.Route;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Route.VirtualPartner;
using Sydenor.Backend.Training;
using Sydenor.Backend.Training.Riders;
using Sydenor.Backend.Training.Riders.Checkers;
using Sydenor.Backend.Training.Riders.Settings;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Device;
using UnityEngine;
using Xunit;

namespace Sydenor.Tests.Training
{
    /// <summary>
    /// The training model in the booted app: a signed-up user riding with the simulated trainer paired,
    /// on "Cycles of Nice" (25 km, one hill climbing 800 m to the middle) as the API server sends it.
    /// </summary>
    public class TrainingModelTests
    {
        /// <summary>
        /// Route id requested from the server; the split distances asserted later (6250, 12500,
        /// 18750, 25000 m) are the quarters of its 25 km length.
        /// </summary>
        private const int NiceRouteId = 86540;

        /// <summary>
        /// Written again by every SignUpWithTrainer call and shared by all tests of the class, so
        /// only the current test's values are meaningful.
        /// </summary>
        private static BaseDevice trainer;
        private static RouteDetailData route;

        /// <summary>
        /// The steps depend on each other in order: the app must be booted before IoC resolves
        /// anything, and the user data must be initialised before devices are searched. The trainer
        /// must also be found before it can become the power source.
        /// </summary>
        private static TrainingManager SignUpWithTrainer()
        {
            TestApp.Boot();
            TestApp.Await(IoC.Get<ILoginManager>().SignUpAsync("rider@example.com", "secret12", false));
            Assert.True(TestApp.Await(IoC.Get<UserContainer>().MandatoryDataInit(CancellationToken.None)));
            var devices = IoC.Get<DeviceManager>();
            devices.StartSearch();
            // RunUntil keeps running frames until the trainer is listed; it returns false if it
            // never appears, which fails the test here rather than later.
            Assert.True(EngineLoop.RunUntil(() => devices.GetDevice("ant-trainer") != null));
            trainer = devices.GetDevice("ant-trainer");
            // From here on the rider's power in every test comes from this simulated trainer,
            // which is why about 200 W is expected.
            Assert.True(TestApp.Await(IoC.Get<DeviceSetManager>().SetSource(SportProfile.Cycling, DeviceSourceType.CyclingPower, trainer, false)));
            route = TestApp.Await(IoC.Get<RouteManager>().GetFreshRouteDetailAsync(NiceRouteId, CancellationToken.None));
            return IoC.Get<TrainingManager>();
        }

        private static RouteTraining StartRide()
        {
            var training = SignUpWithTrainer().CreateRouteTraining(route, SportProfile.Cycling, BikeType.Road, false, Guid.NewGuid());
            // Asserting IsPrepared before and after Start makes a failed preparation show up here
            // instead of as a wrong speed or time later.
            Assert.True(training.IsPrepared);
            Assert.True(training.Start());
            Assert.False(training.IsPrepared);
            return training;
        }

        /// <summary>
        /// Frames as the training screen runs them: the training updates once each.
        /// </summary>
        private static void Ride(ITraining training, double seconds, Action eachFrame = null)
        {
            // Sixty frames per second: Ride(training, 2) runs 120 frames, and a fractional value
            // such as 1.5 runs 90.
            for (var i = 0; i < seconds * 60; i++)
            {
                EngineLoop.Frame();
                training.Update();
                // Runs after the training's update, so a checker sees the rider's values of that
                // same frame.
                eachFrame?.Invoke();
            }
        }

        [Fact]
        public void TheRiderMovesAlongTheRouteSlowerOnTheClimbAndTheTrainerGetsTheSlope()
        {
            var training = StartRide();
            var rider = training.MainRider;

            // About 40 s at roughly 200 W on the flat start should give 7 to 12 m/s and 150 to 480
            // m ridden. Feeding speed back to the trainer shows in trainer.Speed.
            Ride(training, 40);
            Assert.InRange(rider.Speed, 7, 12);
            Assert.InRange(rider.RouteDistance, 150, 480);
            Assert.InRange(rider.GetCurrentValue(SydenorAttribute.Power), 180, 220);
            Assert.True(trainer.Speed > 7);

            // The steepest of the hill, 10 %.
            rider.RouteDistance = route.Length / 4.0;
            // Another 40 s on the 10 % section; both the rider's and the trainer's speed drop
            // below 4 m/s, showing the slope reaches the trainer, and 5 to 30 m of climb are
            // gained.
            Ride(training, 40);
            Assert.InRange(rider.Speed, 1.5, 4);
            Assert.True(trainer.Speed < 4);
            Assert.InRange(rider.Climb, 5, 30);
        }

        [Fact]
        public void TimeCountsOnlyWhileTheTrainingRunsUnpaused()
        {
            var training = StartRide();
            Ride(training, 2);
            // Assert.Equal with a precision of 1 compares rounded to one decimal: 120 frames give
            // 2.0 s.
            Assert.Equal(2, training.Time, 1);

            training.Pause();
            var distance = training.MainRider.RouteDistance;
            // Frames and updates keep running while paused, yet both time and distance must stay
            // as they were.
            Ride(training, 3);
            Assert.True(training.IsPaused);
            Assert.Equal(2, training.Time, 1);
            Assert.Equal(distance, training.MainRider.RouteDistance);

            training.Resume();
            Ride(training, 1);
            // 2 s before the pause plus 1 s after resuming gives 3; the 3 paused seconds are not
            // counted.
            Assert.Equal(3, training.Time, 1);
            Assert.True(training.MainRider.RouteDistance > distance);

            training.Finish();
            // A further second after Finish leaves the clock at 3 and the training stopped.
            Ride(training, 1);
            Assert.False(training.IsRunning);
            Assert.Equal(3, training.Time, 1);
        }

        [Fact]
        public void TheMainRiderCrossesTheFinishLineOnce()
        {
            var training = StartRide();
            var crossed = new List<IRouteRider>();
            // Handlers run in subscription order: the crossing is recorded first, then the
            // training is finished. That stops further crossings, so the list must hold the rider
            // exactly once.
            training.MainRider.FinishLineCrossed += crossed.Add;
            training.MainRider.FinishLineCrossed += _ => training.Finish();

            // Moved 30 m before the finish: the activity has the 30 m ridden, to the finish (a race's ride ends there).
            training.MainRider.RouteDistance = route.Length - 30;
            Ride(training, 20);
            Assert.Equal(new IRouteRider[] { training.MainRider }, crossed);
            Assert.True(training.MainRider.IsAtFinish);
            // The rider stops exactly at the route length rather than beyond it.
            Assert.Equal(route.Length, training.MainRider.RouteDistance);
            // Only the 30 m actually ridden from the moved position count, compared to six
            // decimals.
            Assert.Equal(30, ActivityBuilder.Build(training, DateTime.UtcNow, 0).Distance, 6);

            // BackToStart clears the finish state, so the rider can cross again.
            training.MainRider.BackToStart();
            Assert.False(training.MainRider.IsAtFinish);
        }

        [Fact]
        public void LapsLastFromTheLastLap()
        {
            var training = StartRide();
            Ride(training, 3);
            // Each lap's duration counts from the previous lap: 3 s, then 2 s rather than 5.
            Assert.Equal(3, training.Lap().Duration, 1);
            Ride(training, 2);
            Assert.Equal(2, training.Lap().Duration, 1);
        }

        [Fact]
        public void CareerPointsGrowWithTheWorkAndAreSavedAtTheFinish()
        {
            var training = StartRide();
            var careers = IoC.Get<CareerManager>();
            Ride(training, 30);
            var halfway = training.CareerSession.SydenorPoints;
            Ride(training, 30);

            // 200 W for a minute: 12 kJ, a point each.
            Assert.InRange(halfway, 5, 7);
            Assert.InRange(training.CareerSession.SydenorPoints, 11, 13);
            // While the session is active, the overall career total already equals the session
            // points as CareerHelper rounds them.
            Assert.Equal(CareerHelper.RoundSydenorPoints(training.CareerSession.SydenorPoints), careers.GetCareerInfo().SydenorPointsOverall);

            training.Finish();
            training.Dispose();
            Assert.False(careers.IsSessionActive);
            // Finish and Dispose close the career session and leave the rounded minute's worth,
            // 12, saved.
            Assert.Equal(12, careers.GetCareerInfo().SydenorPointsOverall);
        }

        [Fact]
        public void AVirtualPartnerRidesWhereItsActivityWas()
        {
            var training = StartRide();
            var added = new List<IRider>();
            training.RiderAdded += added.Add;
            // The test expects one distance entry per second: entries 0, 5, 10 … 495 m put the
            // partner at entry 10, 50 m, after 10 s, at 5 m/s. Its power, 210 W, is 3 W/kg times
            // the 70 kg weight.
            var partner = new VirtualRider(new VirtualRiderSettings
            {
                Route = route,
                Weight = 70,
                PartnerData = new VirtualPartnerData { UserName = "alena", AveragePowerPerKg = 3 },
                ActivityData = new ActivityApiData { UserWeight = 70, Distances = Enumerable.Range(0, 100).Select(s => 5.0 * s).ToArray() }
            });
            training.AddVirtualRider(partner);

            Ride(training, 10);
            // The handler was attached before AddVirtualRider, so exactly one RiderAdded event for
            // the partner must be recorded.
            Assert.Equal(new IRider[] { partner }, added);
            Assert.Equal(50, partner.RouteDistance, 0);
            Assert.Equal(5, partner.Speed, 1);
            Assert.Equal(210, partner.GetCurrentValue(SydenorAttribute.Power));
            Assert.Contains(partner, training.AllRiders);
        }

        [Fact]
        public void AWarmUpAndACoolDownRideOnTheFlatAndFinish()
        {
            var trainings = SignUpWithTrainer();
            // Warm-up and cool-down take no route, only a title, and are created from the same
            // manager that built the route rides.
            var warmUp = trainings.CreateWarmUpTraining(SportProfile.Cycling, BikeType.Road, "Warm Up - Cycles of Nice", Guid.NewGuid());
            Assert.True(warmUp.Start());
            Ride(warmUp, 5);
            Assert.Equal(5, warmUp.Time, 1);
            Assert.InRange(warmUp.MainRider.GetCurrentValue(SydenorAttribute.Power), 180, 220);
            Assert.True(warmUp.MainRider.RouteDistance > 10);
            warmUp.Finish();
            Assert.False(warmUp.IsRunning);

            var coolDown = trainings.CreateCoolDownTraining(SportProfile.Cycling, BikeType.Road, "Cool Down - Cycles of Nice", Guid.NewGuid());
            Assert.True(coolDown.Start());
            Ride(coolDown, 3);
            Assert.Equal(3, coolDown.Time, 1);
            // ClearAllTrainings must stop the running cool-down; its career session keeps the
            // points it earned.
            trainings.ClearAllTrainings();
            Assert.False(coolDown.IsRunning);
            Assert.True(coolDown.CareerSession.SydenorPoints > 0);
        }

        [Fact]
        public void TheMovingCheckerReportsStoppedAfterThePowerStops()
        {
            var training = StartRide();
            var changes = new List<bool>();
            var checker = new MovingChecker(training.MainRider, IoC.Get<DeviceSetManager>()) { MovingChangedAction = changes.Add };

            // Within the first second of power the checker reports moving once.
            Ride(training, 1, checker.Update);
            Assert.Equal(new[] { true }, changes);

            // Removing the trainer as the power source cuts the rider's power. The checker still
            // reports moving after 2 s and reports stopped only within 4 s, and 4 s is not yet
            // long inactivity.
            IoC.Get<DeviceSetManager>().RemoveSource(SportProfile.Cycling, trainer.DeviceInfo);
            Ride(training, 2, checker.Update);
            Assert.True(checker.IsMoving);
            Ride(training, 2, checker.Update);
            Assert.Equal(new[] { true, false }, changes);
            Assert.False(checker.IsLongInactive);
        }

        [Fact]
        public void TheSplitsArePassedInOrder()
        {
            var training = StartRide();
            var splits = RouteUtils.InitSplitsFromRoute(route);
            Assert.Equal(new[] { 6250.0, 12500, 18750, 25000 }, splits.Select(s => s.Distance));
            var passed = new List<int>();
            // The checker starts at the rider's distance, 0, so its current split is the first
            // one.
            var checker = new SplitsChecker(splits, null, training.MainRider.RouteDistance) { SplitPassed = passed.Add };
            Assert.Equal(0, checker.CurrentSplitIndex);

            foreach (var split in splits)
            {
                // Each pass puts the rider 20 m before a split and rides 15 s, enough to cross it;
                // splits are visited in order so each is passed once.
                training.MainRider.RouteDistance = split.Distance - 20;
                Ride(training, 15, () => checker.Update(training.MainRider.RouteDistance));
            }

            Assert.Equal(new[] { 0, 1, 2, 3 }, passed);
            // After the last split there is no current split (-1), and the finish split is the
            // fourth, index 3.
            Assert.Equal(-1, checker.CurrentSplitIndex);
            Assert.Equal(3, checker.FinishSplitIndex);
        }
    }
}
