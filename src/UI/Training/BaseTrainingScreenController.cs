using System;
using System.IO;
using Caliburn.Micro;
using PeldaRia.AR;
using PeldaRia.Video;
using Sydenor.Backend.Activity;
using Sydenor.Backend.Analytics;
using Sydenor.Backend.Career;
using Sydenor.Backend.Logging;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Route.Video;
using Sydenor.Backend.Training;
using Sydenor.Backend.Training.Riders;
using Sydenor.Backend.Training.Riders.Checkers;
using Sydenor.Backend.User;
using Sydenor.Backend.User.Settings;
using Sydenor.Scenes.Training;
using Sydenor.UI.Common.Screens;
using Sydenor.UI.Video;
using UnityEngine;

namespace Sydenor.UI.Training
{
    /// <summary>
    /// The life of a ride on a training screen. Initialize makes the training (InitTraining), its
    /// moving checker, the route video (downloaded, else streamed) and the AR over it. Start, Pause, Resume and
    /// Finish change the training's state, each once, and run their Do*. The moving checker starts
    /// the ride (TryAutoStartTraining), pauses it when the rider stops (CheckAndPerformAutoPause,
    /// once a stop) and resumes an automatic pause when the rider moves again (OnMovingChanged).
    /// </summary>
    public abstract class BaseTrainingScreenController : BaseScreenController, IHandle<CareerLevelChangedMessage>
    {
        protected TrainingScreenSettings settings;
        protected ITraining training;
        protected BaseTrainingScreen screen;
        protected TrainingVideoController video;
        protected TrainingARController arController;
        protected RidersUpdateResolver updateResolver;
        protected IUserManager userManager;
        protected UserSettingsData userSettings;
        protected TrainingManager trainingManager;
        protected LoggingManager loggingManager;
        protected IEventAggregator messenger;
        protected TrainingScreenAnalytics analytics;
        protected MovingChecker movingChecker;
        protected TrainingPlaybackHelper playbackHelper;
        private DateTime startTimeUtc;

        /// <summary>
        /// The pause was automatic: moving again resumes the ride.
        /// </summary>
        protected bool autoResume;

        /// <summary>
        /// The ride was paused for this stop of the rider.
        /// </summary>
        protected bool autoPaused;

        /// <summary>
        /// Frames updated before this one.
        /// </summary>
        protected int frameCounter;

        /// <summary>
        /// The route the multiplayer server places the riders on.
        /// </summary>
        protected object trajectory => RouteData;

        protected RouteDetailData RouteData => settings.Route;

        /// <summary>
        /// The route's AR riders' data, fetched with the ride; null for none.
        /// </summary>
        protected ARData ArData => settings.ArData;

        /// <summary>
        /// The Sydenor points of the ride's activity, as the results show them.
        /// </summary>
        protected virtual int RoundedSydenorPoints => CareerHelper.RoundSydenorPoints(training?.CareerSession?.SydenorPoints ?? 0);

        /// <summary>
        /// The user's sport, known from Awake on.
        /// </summary>
        public SportProfile SelectedSportProfile { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            screen = GetScreen<BaseTrainingScreen>();
            userManager = IoC.Get<IUserManager>();
            userSettings = userManager.GetSettings();
            SelectedSportProfile = userSettings.SelectedSportProfile;
            trainingManager = IoC.Get<TrainingManager>();
            loggingManager = IoC.Get<LoggingManager>();
            messenger = IoC.Get<IEventAggregator>();
        }

        public virtual void Initialize(TrainingScreenSettings settings)
        {
            this.settings = settings;
            updateResolver = new RidersUpdateResolver();
            InitAnalytics();
            InitTraining();
            InitMovingChekcer();
            InitVideo();
            InitAR();
        }

        public void StartTraining() => DoStartTraining();

        public void PauseTraining()
        {
            if (training == null || !training.IsRunning || training.IsPaused)
                return;

            training.Pause();
            autoResume = autoPaused;
            DoPauseTraining();
        }

        public void ResumeTraining()
        {
            if (training == null || !training.IsPaused)
                return;

            training.Resume();
            playbackHelper?.Resume();
            DoResumeTraining();
        }

        public void FinishTraining()
        {
            if (training == null || !training.IsRunning)
                return;

            training.Finish();
            DoFinishTraining();
        }

        public abstract void ShowMenu();

        /// <summary>
        /// Takes the screen off the stack.
        /// </summary>
        public virtual void Close()
        {
            screen.Close();
        }

        protected abstract void InitAnalytics();

        protected abstract void InitTraining();

        protected abstract void InitMovingChekcer();

        /// <summary>
        /// The route's video when the route has its video points: the downloaded file, else streamed
        /// from the CDN.
        /// </summary>
        protected virtual void InitVideo()
        {
            var videos = IoC.Get<RouteVideoManager>();
            var info = videos.GetVideoInfo(RouteData.Id);
            if (RouteData.VideoPoints.Count < 2)
                return;

            var file = info == null || videos.GetVideoDownloadStatus(RouteData.Id) != RouteVideoDownloadStatus.Done ? null : videos.GetFile(info);
            if (File.Exists(file))
                video = TrainingVideoController.Create(file, new VideoPointsSync(RouteData.VideoPoints), VideoSource.Downloaded);
            else if (videos.GetStreamUrl(RouteData) is string url)
                video = TrainingVideoController.Create(url, new VideoPointsSync(RouteData.VideoPoints), VideoSource.Stream);
        }

        /// <summary>
        /// The AR riders over the video, when the route has AR data.
        /// </summary>
        protected virtual void InitAR()
        {
            if (ArData == null || video == null)
                return;

            arController = new GameObject("TrainingAR").AddComponent<TrainingARController>();
            arController.Initialize(ArData, video.VideoPlayerControl.VideoSyncSource, video.VideoPlayer, training as RouteTraining);
        }

        /// <summary>
        /// Starts the ride once the rider moves.
        /// </summary>
        protected virtual void TryAutoStartTraining()
        {
            if (movingChecker.IsMoving)
                StartTraining();
        }

        protected abstract void DoStartTraining();

        protected virtual void DoPauseTraining()
        {
            playbackHelper?.Pause();
        }

        protected abstract void DoResumeTraining();

        protected abstract void DoFinishTraining();

        protected abstract void CreateActivityAndShowDetailScreen();

        /// <summary>
        /// The ride's activity, saved and uploaded, its upload importing; false for a ride that never
        /// started.
        /// </summary>
        protected bool CreateActivity(out ActivityData activity, out ActivityImportState importState)
        {
            activity = null;
            importState = ActivityImportState.Importing;
            if (!(training is RouteTraining ride) || ride.IsPrepared)
                return false;

            activity = ActivityBuilder.Build(ride, startTimeUtc, RoundedSydenorPoints);
            IoC.Get<IActivityManager>()?.StartImport(activity);
            return true;
        }

        protected abstract void OnMovingChanged(bool isMoving);

        /// <summary>
        /// The logged user reached a new level with the ride's points: the level-up view plays the
        /// animation of the main level reached.
        /// </summary>
        void IHandle<CareerLevelChangedMessage>.Handle(CareerLevelChangedMessage message)
        {
            if (message.UserId != userManager.GetUser()?.Id)
                return;

            IoC.Get<CareerManager>().GetCurrentMainLevel(out var mainLevelIndex);
            screen.LevelUpView.PlayAnimation(mainLevelIndex);
        }

        protected virtual void CheckAndPerformAutoPause()
        {
            if (autoPaused || movingChecker.IsMoving || !training.IsRunning || training.IsPaused)
                return;

            autoPaused = true;
            PauseTraining();
        }

        protected virtual void Update()
        {
            movingChecker?.Update();
            if (startTimeUtc == default && training is { IsRunning: true })
                startTimeUtc = DateTime.UtcNow;
        }

        private void LateUpdate()
        {
            frameCounter++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (arController != null)
                Destroy(arController.gameObject);
            if (video != null)
                Destroy(video.gameObject);
        }
    }
}
