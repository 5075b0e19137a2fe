/*
 * Draws a small blue badge with a multilap icon, a localized "LAP:"-style caption and a
 * current-over-total lap count. Initialize builds the icon and labels. Set writes the numbers,
 * widens the badge for higher lap numbers and flags a relayout. LayoutChildren then chains the
 * labels from the caption's right edge.
 */
using Sydenor.UI.Factories;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.Training.MultiLap
{
    public class CurrentLapIndicatorView : UIView
    {
        private const string iconMultilap = "Images/Icons/icon-multilap";

        private UIImage multilapIcon;
        private UILabel lapsLabel;
        private UILabel currentLapLabel;
        private UILabel totalLapsLabel;

        protected override void Initialize()
        {
            base.Initialize();

            Size = new Vector2(131, 33);
            
            // Only the last component is non-zero, so a single corner gets a radius of 16 and the
            // other three stay square.
            CornerRadius = new Vector4(0,0,0, 16);

            BackgroundColor = Colors.Blue;

            multilapIcon = UIRect.Create<UIImage>(transform, nameof(multilapIcon));
            multilapIcon.Sprite = Resources.Load<Sprite>(iconMultilap);
            multilapIcon.Size = new Vector2(24, 24);
            multilapIcon.Color = Colors.White;
                       
            lapsLabel = LabelFactory.Create(transform, 14, Fonts.WorkSansBold);
            lapsLabel.name = nameof(lapsLabel);
            lapsLabel.Size = new Vector2(33, 18);
            lapsLabel.Text = I18n.Training.Get("lapLabel").ToUpper()+":";
            
            currentLapLabel = LabelFactory.Create(transform, 18, Fonts.DriveMonoExtraBold);
            currentLapLabel.ResizeTextForBestFit = true;
            currentLapLabel.ResizeTextMaxSize = 18;
            currentLapLabel.name = nameof(currentLapLabel);
            
            totalLapsLabel = LabelFactory.Create(transform, 14, Fonts.DriveMonoExtraBold);
            totalLapsLabel.ResizeTextForBestFit = true;
            totalLapsLabel.ResizeTextMaxSize = 14;
            totalLapsLabel.name = nameof(totalLapsLabel);
            totalLapsLabel.Size = new Vector2(27, 15);
            totalLapsLabel.Alignment = TextAnchor.MiddleLeft;
        }


        public void Set(int currentLap, int totalLaps)
        {
            currentLapLabel.Text = currentLap.ToString();
            totalLapsLabel.Text = $"/{totalLaps}";
            // Shrinks the label to its text so that LayoutChildren can use currentLapLabel.Right
            // to place the "/total" label right after the number.
            currentLapLabel.TrimSize();
            // Lap 9 keeps a width of 131, and lap 10 or any higher lap gives 141. The total lap
            // count has no effect on the width.
            Width = currentLap < 10 ? 131 : 141;
            NeedsLayoutChildren = true;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            multilapIcon.Layout(0, 0.5f, 0, 0.5f, 16, 0, 0, 0);
            lapsLabel.Layout(0, 0.5f, 0, 0.5f, 43, 0, 0, 0);
            
            // These steps depend on their order. The caption must be placed before the number can
            // be put 5 units to its right, and totalLapsLabel must have its final Bottom before
            // the number is centered on it.
            currentLapLabel.Left = lapsLabel.Right + 5;
            totalLapsLabel.Bottom = lapsLabel.Bottom;
            totalLapsLabel.Left = currentLapLabel.Right + 1;
            currentLapLabel.CenterY = totalLapsLabel.CenterY;
        }
    }
}
