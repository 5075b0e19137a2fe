/*
 * Row of CareerProgressBar segments that spreads one fractional value across them: 3.4 fills three
 * bars and 40% of the fourth. Segment reference widths grow with index while spacing stays fixed,
 * and LayoutChildren scales both by Width divided by the total reference width, so the row fits
 * any width. Setting ProgressBarCount adds or destroys bars and requests a relayout.
 */
using System.Collections.Generic;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career
{
    public class CareerProgressView : UIRect
    {
        public const int DefaultProgressBarCount = 10;
        private const float ReferenceHeight = 8;
        private const float ReferenceSpace = 12;
        
        private readonly List<CareerProgressBar> progressBars = new List<CareerProgressBar>();

        private float value;

        private int progressBarCount;

        public int ProgressBarCount
        {
            get => progressBarCount;
            set
            {
                if (progressBarCount != value)
                {
                    progressBarCount = value;
                    UpdateProgressBars();
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The count is set before the size because the reference width depends on it.
            ProgressBarCount = DefaultProgressBarCount;
            Size = new Vector2(GetReferenceWidth(), ReferenceHeight);
        }

        public void SetValue(float value)
        {
            // The value is in bar units, so it is clamped to the bar count, e.g. 0..10 for ten
            // bars.
            value = Mathf.Clamp(value, 0, ProgressBarCount);
            if (this.value == value)
            {
                return;
            }

            this.value = value;
            UpdateProgress();
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            var referenceWidth = GetReferenceWidth();
            // Scales widths and spacing together; e.g. a width of 1116 against the 558 ten-bar
            // reference gives ratio 2 and 24-unit gaps.
            var ratio = Width / referenceWidth;
            var space = ratio * ReferenceSpace;
            var x = 0f;
            for (var i = 0; i < progressBars.Count; i++)
            {
                var progressBar = progressBars[i];
                progressBar.Width = ratio * GetProgressBarReferenceWidth(i);
                progressBar.Height = Height;
                progressBar.Position = new Vector2(x, 0f);
                x = progressBar.Right + space;
            }
        }

        private void UpdateProgressBars()
        {
            // Extra bars are removed from the end so the remaining ones keep their indices and
            // names.
            while (progressBars.Count > ProgressBarCount)
            {
                var index = progressBars.Count - 1;
                var progressBar = progressBars[index];
                progressBars.RemoveAt(index);
                Destroy(progressBar.gameObject);
            }

            for (var i = progressBars.Count; i<ProgressBarCount; i++)
            {
                var progressBar = Create<CareerProgressBar>(transform);
                // Names are one-based: progressBar1, progressBar2 and so on.
                progressBar.name = $"{nameof(progressBar)}{i + 1}";
                progressBars.Add(progressBar);
            }
            NeedsLayoutChildren = true;
        }

        private void UpdateProgress()
        {
            // Resetting every bar first clears bars above the new value when it drops.
            foreach (var progressBar in progressBars)
            {
                progressBar.SetValue(0f);
            }

            // Integer part counts full bars, remainder fills the next. For example, 3.4 gives
            // index 3 and 0.4, so bars 0–2 are full and bar 3 is at 0.4. A value equal to the
            // count fills all bars and skips the partial step.
            var index = (int)value;
            var progress = value - index;

            for (var i = 0; i < index && i < ProgressBarCount; i++)
            {
                progressBars[i].SetValue(1f);    
            }

            if (index < ProgressBarCount)
            {
                progressBars[index].SetValue(progress);
            }
        }

        private float GetReferenceWidth()
        {
            // Total reference width is gaps plus bar widths. For ten bars: 9 × 12 = 108, plus bar
            // widths summing to 450, gives 558.
            var width = (ProgressBarCount - 1) * ReferenceSpace;
            for (var i = 0; i < ProgressBarCount; i++)
            {
                width += GetProgressBarReferenceWidth(i);
            }

            return width;
        }
        
        private float GetProgressBarReferenceWidth(int index)
        {
            // Width grows as i(i + 1) + 12, e.g. 12 for bar 0, 14 for bar 1 and 102 for bar 9.
            var width = index * (index + 1) + 12;
            return width;
        }
    }
}
