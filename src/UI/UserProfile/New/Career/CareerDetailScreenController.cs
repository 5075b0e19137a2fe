/*
 * Fills the career detail screen from the career manager. Awake finds the screen on the same
 * object and resolves the manager; Start pushes current level, lifetime coins and timeline, in
 * that order. The level and coin steps return without touching the screen when the manager has no
 * data, leaving those views as initialised.
 */
using PeldaRia.UI.Controller;
using Sydenor.Backend.Career;

namespace Sydenor.UI.UserProfile.New.Career
{
    public class CareerDetailScreenController : ScreenController
    {
        private CareerDetailScreenBase screen;
        private CareerManager careerManager;

        protected override void Awake()
        {
            base.Awake();
            screen = GetComponent<CareerDetailScreenBase>();
            careerManager = Caliburn.Micro.IoC.Get<CareerManager>(null);
        }

        protected override void Start()
        {
            base.Start();
            UpdateCareerLevel();
            UpdateLifetimeCoins();
            UpdateCareerTimeline();
        }
        
        public void RedirectToCareerInfo()
        {
            // Opens the fixed career info page; this is wired only when an external browser is
            // available.
            UIUtils.OpenUrl("https://career-info.example/career");
        }

        private void UpdateCareerLevel()
        {
            var currentMainLevel = careerManager.GetCurrentMainLevel();
            if (currentMainLevel == null)
            {
                return;
            }

            var currentLevel = GetCurrentCareerLevel();
            // -1 means the manager reported no current level, so the level view is left as is.
            if (currentLevel == -1)
            {
                return;
            }
            // The completion date comes from the main level's history entry and is null when there
            // is no entry.
            var levelCompletion = careerManager.GetLevelHistory(currentMainLevel.Id);
            screen.SetCareerLevel(currentMainLevel, currentLevel, levelCompletion?.ReachedAt);
        }

        private void UpdateLifetimeCoins()
        {
            var info = careerManager.GetCareerInfo();
            if (info == null)
            {
                return;
            }
            screen.SetLifetimeCoins(info.SydenorPointsOverall);
        }

        private void UpdateCareerTimeline()
        {
            screen.SetCareerTimelineData(careerManager);
        }

        private int GetCurrentCareerLevel()
        {
            // The manager returns a zero-based level through the out parameter; it is made
            // one-based for display, e.g. 0 becomes 1, while -1 passes through unchanged.
            careerManager.GetCurrentLevel(out var currentLevel);
            if (currentLevel != -1)
            {
                return currentLevel + 1;
            }
            return -1;
        }

        /// <summary>
        /// Re-runs the same three updates as Start, so screen data can be refreshed on demand.
        /// </summary>
        public void UpdateCareerTest()
        {
            UpdateCareerLevel();
            UpdateLifetimeCoins();
            UpdateCareerTimeline();
        }
    }
}
