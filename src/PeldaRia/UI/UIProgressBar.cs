/*
 * Draws a horizontal progress bar as a gray background view with a dark child view, FillView,
 * whose width is Value times the bar's width. Setting Value stores it and flags a relayout, and
 * LayoutChildren then resizes and places the fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRia.UI
{
    public class UIProgressBar : UIView
    {
        public UIView FillView { get; private set; }

        private float value;

        public float Value
        {
            get { return value; }
            set
            {
                // Stored as given, without clamping.
                this.value = value;
                NeedsLayoutChildren = true;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            BackgroundColor = new Color(0.68f, 0.68f, 0.68f);
            FillView = Create<UIView>(transform, "FillView");
            FillView.BackgroundColor = new Color(0.1f, 0.1f, 0.1f);

            Size = new Vector2(160.0f, 20.0f);
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // Example: Value 0.25 on the default 160-wide bar gives a 40-wide fill at full height.
            FillView.Width = Value * Width;
            FillView.Height = Height;
            FillView.Layout(
                0f,
                0.5f,
                0f,
                0.5f,
                0f,
                0f,
                0f,
                0f
            );
        }
    }
}
