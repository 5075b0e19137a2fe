/*
 * Single pill-shaped bar whose fill spans value × Width. SetValue clamps to 0..1 and resizes the
 * fill only when the value changes. LayoutChildren re-applies the fill, so a width change keeps
 * the same proportion.
 */
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career
{
    public class CareerProgressBar : UIView
    {
        private const float ReferenceHeight = 8;

        private UIView progressView;

        private float value;

        protected override void Initialize()
        {
            base.Initialize();
            Height = ReferenceHeight;
            BackgroundColor = Colors.Workouts.White8;
            BorderColor = Colors.Workouts.White24;
            BorderWidth = 1f;
            
            progressView = Create<UIView>(transform);
            progressView.name = nameof(progressView);
            progressView.BackgroundColor = Colors.Workouts.Jonquil;
            
            // float.MaxValue marks a fully rounded bar, which SetCornerRadius turns into a
            // concrete radius for the fill.
            SetCornerRadius(float.MaxValue);
        }

        public void SetValue(float value)
        {
            value = Mathf.Clamp01(value);
            // Exact comparison after clamping skips redundant fill updates, e.g. repeated 1.2 and
            // 1.0 both become 1.
            if (this.value == value)
            {
                return;
            }

            this.value = value;
            UpdateProgress();
        }

        public override void SetCornerRadius(float radius)
        {
            base.SetCornerRadius(radius);
            if (radius == float.MaxValue)
            {
                // A pill radius is half the height, e.g. 4 for the default 8-unit height, so the
                // fill's ends stay round.
                radius = Height / 2;
            }
            progressView.SetCornerRadius(radius);
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            progressView.Position = new Vector2(0f, 0f);
            progressView.Height = Height;
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            progressView.Width = value * Width;
        }
    }
}
