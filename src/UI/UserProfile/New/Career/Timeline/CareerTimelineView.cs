/*
 * Builds and lays out the career timeline: a vertical stack of main-level rows, each of which can
 * unfold to show its sublevel rows indented beneath it. SetTimelineData rebuilds everything from a
 * CareerManager. PrepareData numbers all sublevels with one running index and compares it with the
 * current level index to get the completed, current and in-progress flags, then rolls those flags
 * up into the main levels. Main views are then created, and levels holding a current or
 * in-progress sublevel are unfolded. Sublevel views exist only while their main level is unfolded,
 * and every fold or unfold rebuilds them and raises ItemsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sydenor.Backend.Career;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career.Timeline
{
    public class CareerTimelineView : UIView
    {
        /// <summary>
        /// Raised after every fold or unfold, including the automatic unfolds done in
        /// SetTimelineData, so the owner can resize or refresh its navigation.
        /// </summary>
        public Action ItemsChanged { get; set; }

        private readonly List<MainLevel> levels = new List<MainLevel>();

        public void SetTimelineData(CareerManager careerManager)
        {
            // Destroys the previous rows first so repeated calls do not stack stale views.
            ClearLevels();

            PrepareData(careerManager);
            CreateMainLevelViews();

            // Can unfold two levels when the current sublevel is the last of its level and the
            // in-progress one starts the next level.
            for (var i = 0; i < levels.Count; i++)
            {
                var level = levels[i];
                if (level.IsCurrent || level.IsInProgress)
                    UnfoldLevel(i);
            }

            NeedsLayoutChildren = true;
        }

        public void SetPreferredHeight()
        {
            Height = GetPreferredHeight();
            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Sums the main row heights, plus sublevel rows only for unfolded levels; rows without a
        /// view add nothing.
        /// </summary>
        public float GetPreferredHeight()
        {
            var height = 0f;
            foreach (var level in levels)
            {
                if (level.View == null)
                    continue;

                height += level.View.Height;
                if (!level.View.IsUnfolded)
                    continue;

                foreach (var sublevel in level.Sublevels)
                {
                    if (sublevel.View != null)
                        height += sublevel.View.Height;
                }
            }
            return height;
        }

        private void PrepareData(CareerManager careerManager)
        {
            // The index counts over all sublevels in order; -1 leaves levels empty, so nothing is
            // shown.
            careerManager.GetCurrentLevel(out var currentLevelIndex);

            if (currentLevelIndex == -1)
                return;

            var mainLevelDataList = careerManager.GetMainLevels()?.ToList();
            if (mainLevelDataList == null)
                return;

            // i runs across sublevels of every main level. With levels of 3 and 4 sublevels and
            // current index 4, flat indices 0–4 are completed, 4 is current (second level, k = 1),
            // and 5 is in progress (k = 2).
            var i = 0;
            for (var j = 0; j < mainLevelDataList.Count; j++)
            {
                var level = new MainLevel();
                var mainLevelData = mainLevelDataList[j];

                level.Data = mainLevelData;
                level.CompletionData = careerManager.GetLevelHistory(mainLevelData.Id);
                levels.Add(level);

                for (var k = 0; k < level.Data.Sublevels.Count; k++)
                {
                    var sublevel = new Sublevel();
                    var sublevelData = level.Data.Sublevels[k];
                    sublevel.Data = sublevelData;
                    sublevel.CompletionData = careerManager.GetLevelHistory(sublevelData.Id);
                    sublevel.IsCompleted = i <= currentLevelIndex;
                    sublevel.IsCurrent = i == currentLevelIndex;
                    sublevel.IsInProgress = i == currentLevelIndex + 1;
                    level.Sublevels.Add(sublevel);

                    i++;
                }
            }

            // Roll-up: a level is completed only if every sublevel is, and a level with no
            // sublevels stays completed. It is current or in progress if any sublevel is. In the
            // example above, the first level is completed and the second is current and in
            // progress.
            for (var j = 0; j < levels.Count; j++)
            {
                var level = levels[j];
                var prevLevel = j > 0 ? levels[j - 1] : null;

                level.IsCompleted = true;
                level.IsCurrent = false;
                level.IsInProgress = false;
                level.IsNextLevel = false;

                for (var k = 0; k < level.Sublevels.Count; k++)
                {
                    var sublevel = level.Sublevels[k];
                    if (!sublevel.IsCompleted)
                        level.IsCompleted = false;
                    if (sublevel.IsCurrent)
                        level.IsCurrent = true;
                    if (sublevel.IsInProgress)
                        level.IsInProgress = true;
                }

                if (prevLevel == null)
                    continue;

                // IsNextLevel is taken only from the immediately preceding level being in
                // progress.
                if (prevLevel.IsInProgress)
                    level.IsNextLevel = true;
            }
        }

        private void CreateMainLevelViews()
        {
            for (int i = 0; i < levels.Count; i++)
            {
                var level = levels[i];
                var view = GetMainLevelView();
                SetMainLevelView(view, i);
                level.View = view;
            }
        }

        private void SetMainLevelView(CareerTimelineMainLevelView view, int index)
        {
            var level = levels[index];
            var nextLevel = index < levels.Count - 1 ? levels[index + 1] : null;
            // Only the first main row shows a top separator.
            view.TopSeparatorHidden = index != 0;
            view.SetState(level.IsCompleted, level.IsCurrent, level.IsInProgress, level.IsNextLevel);
            view.SetLevelIcon(level.Data.BadgeData.Url);
            view.SetLevelName(level.Data.Title);
            // A completed level that has a successor shows a points range up to the next level,
            // and a date range when both histories exist; otherwise only its own points are shown.
            if (level.IsCompleted && nextLevel != null)
            {
                view.SetSydenorPoints(level.SydenorPoints, nextLevel.SydenorPoints);
                if (level.CompletionData != null && nextLevel.CompletionData != null)
                    view.SetDate(level.CompletionData.ReachedAt, nextLevel.CompletionData.ReachedAt);
            }
            else
            {
                view.SetSydenorPoints(level.SydenorPoints);
            }

            // Only completed, non-current rows toggle folding on click. Clearing the listeners
            // first keeps repeated setup from stacking handlers, and the lambda captures index.
            var isButtonActive = level.IsCompleted && !level.IsCurrent;
            if (isButtonActive)
            {
                view.OnClick.RemoveAllListeners();
                view.OnClick.AddListener(() =>
                {
                    if (view.IsUnfolded)
                        FoldLevel(index);
                    else
                        UnfoldLevel(index);
                });
            }
            // The mouse-over pointer matches whether the row is clickable.
            view.HasMouseOverPointer = isButtonActive;
        }

        private void CreateSublevelViews(MainLevel mainLevel)
        {
            for (int i = 0; i < mainLevel.Sublevels.Count; i++)
            {
                var sublevel = mainLevel.Sublevels[i];
                var view = GetSublevelView();
                SetSublevelView(view, sublevel, i);
                sublevel.View = view;
            }
        }

        private void SetSublevelView(CareerTimelineSublevelView view, Sublevel sublevel, int index)
        {
            // The first sublevel row in each group hides its top separator.
            view.TopSeparatorHidden = index != 0;
            view.SetState(sublevel.IsCompleted, sublevel.IsCurrent, sublevel.IsInProgress);
            view.SetLevelIcon(sublevel.Data.BadgeData.Url);
            view.SetSydenorPoints(sublevel.Data.SydenorPoints);
            if (sublevel.CompletionData != null)
            {
                // The cast truncates, so 0.9 days becomes 0 and is shown as "< 1".
                var days = (int)sublevel.CompletionData.Duration.TotalDays;
                view.SetDaysToComplete(days);
                view.SetGainedDate(sublevel.CompletionData.ReachedAt);
            }
        }

        private CareerTimelineMainLevelView GetMainLevelView()
        {
            // New rows are parented to this view, so layout positions them in its space.
            return UIRect.Create<CareerTimelineMainLevelView>(transform);
        }

        private CareerTimelineSublevelView GetSublevelView()
        {
            return UIRect.Create<CareerTimelineSublevelView>(transform);
        }

        private void ClearLevels()
        {
            foreach (var level in levels)
                ClearMainLevel(level);
            levels.Clear();
        }

        /// <summary>
        /// Destroys the row's view and resets every flag before its sublevels are cleared as well.
        /// </summary>
        private void ClearMainLevel(MainLevel level)
        {
            if (level.View != null)
            {
                Destroy(level.View.gameObject);
                level.View = null;
            }
            level.Data = null;
            level.IsCompleted = false;
            level.IsCurrent = false;
            level.IsInProgress = false;
            level.IsNextLevel = false;
            ClearSublevels(level);
        }

        private void ClearSublevels(MainLevel mainLevel)
        {
            foreach (var sublevel in mainLevel.Sublevels)
                ClearSublevel(sublevel);
            mainLevel.Sublevels.Clear();
        }

        private void ClearSublevel(Sublevel level)
        {
            if (level.View != null)
            {
                Destroy(level.View.gameObject);
                level.View = null;
            }
            level.Data = null;
            level.IsCompleted = false;
            level.IsCurrent = false;
            level.IsInProgress = false;
        }

        /// <summary>
        /// Removes only the sublevel views and keeps their data, so the level can be unfolded again
        /// later.
        /// </summary>
        private void DestroySublevelViews(MainLevel mainLevel)
        {
            foreach (var sublevel in mainLevel.Sublevels)
            {
                if (sublevel.View != null)
                {
                    Destroy(sublevel.View.gameObject);
                    sublevel.View = null;
                }
            }
        }

        private void UnfoldLevel(int index)
        {
            // Indices past the end are ignored.
            if (index >= levels.Count)
                return;

            var level = levels[index];
            // The unfolded flag is set before rebuilding because layout and GetPreferredHeight
            // read IsUnfolded. Destroying first keeps a repeated unfold from duplicating rows.
            level.View.SetUnfolded(true);
            DestroySublevelViews(level);
            CreateSublevelViews(level);
            NeedsLayoutChildren = true;
            ItemsChanged?.Invoke();
        }

        private void FoldLevel(int index)
        {
            if (index >= levels.Count)
                return;

            var level = levels[index];
            level.View.SetUnfolded(false);
            DestroySublevelViews(level);
            NeedsLayoutChildren = true;
            ItemsChanged?.Invoke();
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // One shared right edge lines up the points column across all main rows.
            var mainLevelSydenorPointsViewRigth = GetMainLevelSydenorPointsViewRigth();

            float y = 0;
            foreach (var level in levels)
            {
                var view = level.View;
                if (view == null)
                    continue;

                view.Width = Width;
                // Main rows span the full width and stack from y = 0; sublevel rows below are
                // shifted right by 120 and made 120 narrower.
                view.Position = new Vector2(0, y);
                view.SetSydenorPointsViewRight(mainLevelSydenorPointsViewRigth);
                y = view.Bottom;

                if (!view.IsUnfolded)
                    continue;

                foreach (var sublevel in level.Sublevels)
                {
                    var sublevelView = sublevel.View;
                    if (sublevelView == null)
                        continue;

                    sublevelView.Width = Width - 120;
                    sublevelView.Position = new Vector2(120, y);
                    y = sublevelView.Bottom;
                }
            }
        }

        private float GetMainLevelSydenorPointsViewRigth()
        {
            // Takes the smallest preferred edge so every row's points view fits; with no main
            // views the result stays float.MaxValue.
            var minPreferredRigth = float.MaxValue;
            foreach (var level in levels)
            {
                if (level.View != null)
                    minPreferredRigth = Mathf.Min(level.View.GetPreferredSydenorPointsViewRight(), minPreferredRigth);
            }

            return minPreferredRigth;
        }

        public List<UnityEngine.UI.Button> GetNavigationButtons()
        {
            var buttons = new List<UnityEngine.UI.Button>();
            foreach (var level in levels)
            {
                // Navigation order puts each main row's button first, followed by the buttons of
                // its currently shown sublevels.
                buttons.Add(level.View.ButtonComponent);

                if (level.Sublevels.Count > 0)
                {
                    buttons.AddRange(level.Sublevels.Where(l => l.View != null).Select(l => l.View.ButtonComponent));
                }
            }

            return buttons;
        }

        private class BaseLevel
        {
            public bool IsCompleted;
            public bool IsCurrent;
            public bool IsInProgress;
            /// <summary>
            /// Comes from GetLevelHistory and may be null; callers check it before reading dates or
            /// durations.
            /// </summary>
            public CareerLevelCompletionData CompletionData;
        }

        private class MainLevel : BaseLevel
        {
            public CareerMainLevelData Data;
            public CareerTimelineMainLevelView View;
            /// <summary>
            /// Set when the previous main level is in progress.
            /// </summary>
            public bool IsNextLevel;
            /// <summary>
            /// A main level's points are taken from its first sublevel, or 0 when it has none.
            /// </summary>
            public int SydenorPoints => Sublevels.Count > 0 ? Sublevels[0].Data.SydenorPoints : 0;
            public readonly List<Sublevel> Sublevels = new List<Sublevel>();
        }

        private class Sublevel : BaseLevel
        {
            public CareerLevelData Data;
            public CareerTimelineSublevelView View;
        }
    }
}
