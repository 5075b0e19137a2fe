/*
 * One sublevel row of the career timeline. It adds two value-over-title column pairs to the base
 * level row: the days taken to complete and the date the sublevel was gained. Both pairs are
 * visible only for completed sublevels. The value color marks the current sublevel (Jonquil),
 * other completed ones (White80), and incomplete ones (White40). The setters fill in text and
 * request a layout, and layout right-aligns the columns at fixed distances from the row's right
 * edge.
 */
using Sydenor.UI.Factories;
using PeldaRia.UI;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career.Timeline
{
    public class CareerTimelineSublevelView : BaseCareerTimelineLevelView
    {
        /// <summary>
        /// Initial width only; CareerTimelineView resets Width to its own width minus 120 during
        /// layout.
        /// </summary>
        private const float ReferenceWidth = 1420;

        private UILabel daysToCompleteValueLabel;
        private UILabel daysToCompleteTitleLabel;
        private UILabel gainedDateValueLabel;
        private UILabel gainedDateTitleLabel;

        protected override void Initialize()
        {
            base.Initialize();

            Width = ReferenceWidth;

            daysToCompleteValueLabel = CreateValueLabel();
            daysToCompleteValueLabel.name = "daysToCompleteValueLabel";
            daysToCompleteValueLabel.Color = Colors.Workouts.White80;
            daysToCompleteTitleLabel = CreateTitleLabel();
            daysToCompleteTitleLabel.name = "daysToCompleteTitleLabel";

            gainedDateValueLabel = CreateValueLabel();
            gainedDateValueLabel.name = "gainedDateValueLabel";
            gainedDateValueLabel.Color = Colors.Workouts.White80;
            gainedDateTitleLabel = CreateTitleLabel();
            gainedDateTitleLabel.name = "gainedDateTitleLabel";

            // Runs after the labels exist, so they pick up the visibility and colors that match
            // the inherited state fields.
            UpdateState();
        }

        public void SetDaysToComplete(int days)
        {
            // Values below one, including 0 from a duration under a day truncated by the caller,
            // show as "< 1"; for example, 0 gives "< 1" and 5 gives "5".
            var text = days < 1 ? "< 1" : days.ToString();
            daysToCompleteValueLabel.Text = text;
            // The title is set together with the value, so both labels stay empty until data
            // arrives.
            daysToCompleteTitleLabel.Text = I18n.Other.Get("careerDaysToComplete").ToUpper();

            NeedsLayoutChildren = true;
        }

        public void SetGainedDate(System.DateTime dateUtc)
        {
            // FormatDate is inherited from the base row.
            gainedDateValueLabel.Text = FormatDate(dateUtc);
            gainedDateTitleLabel.Text = I18n.Other.Get("careerGained").ToUpper();

            NeedsLayoutChildren = true;
        }

        protected override void UpdateState()
        {
            base.UpdateState();

            // Visibility follows the completed flag alone, so incomplete rows show neither column
            // pair.
            daysToCompleteValueLabel.Hidden = !isCompleted;
            daysToCompleteTitleLabel.Hidden = !isCompleted;

            gainedDateValueLabel.Hidden = !isCompleted;
            gainedDateTitleLabel.Hidden = !isCompleted;

            // The current completed sublevel is highlighted in Jonquil, earlier completed ones use
            // White80, and incomplete ones use the dimmer White40.
            if (isCompleted)
            {
                if (isCurrent)
                {
                    daysToCompleteValueLabel.Color = Colors.Workouts.Jonquil;
                    gainedDateValueLabel.Color = Colors.Workouts.Jonquil;
                }
                else
                {
                    daysToCompleteValueLabel.Color = Colors.Workouts.White80;
                    gainedDateValueLabel.Color = Colors.Workouts.White80;
                }
            }
            else
            {
                daysToCompleteValueLabel.Color = Colors.Workouts.White40;
                gainedDateValueLabel.Color = Colors.Workouts.White40;
            }
        }

        protected override Color GetSeparatorColor()
        {
            return Colors.Workouts.White8;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // Three right edges step leftward from the row's edge: the date column ends 48 in, the
            // days column 240 in, and the points view 520 in.
            var right1 = Width - 48;
            gainedDateValueLabel.TrimSize();
            gainedDateValueLabel.Right = right1;
            // Values sit above titles at 37.5% and 62.5% of the height; a row 80 high centers them
            // at 30 and 50.
            gainedDateValueLabel.CenterY = 0.375f * Height;
            gainedDateTitleLabel.TrimSize();
            gainedDateTitleLabel.Right = right1;
            gainedDateTitleLabel.CenterY = 0.625f * Height;

            var right2 = Width - 240;
            daysToCompleteValueLabel.TrimSize();
            daysToCompleteValueLabel.Right = right2;
            // The days labels reuse the date labels' centers so both columns share their rows.
            daysToCompleteValueLabel.CenterY = gainedDateValueLabel.CenterY;
            daysToCompleteTitleLabel.TrimSize();
            daysToCompleteTitleLabel.Right = right2;
            daysToCompleteTitleLabel.CenterY = gainedDateTitleLabel.CenterY;

            var right3 = Width - 520;
            // sydenorPointsView is inherited; here it is trimmed and vertically centered at the
            // third right edge.
            sydenorPointsView.TrimSize();
            sydenorPointsView.Right = right3;
            sydenorPointsView.CenterY = Height / 2;
        }

        private UILabel CreateTitleLabel()
        {
            // Title labels wrap horizontally, cut off extra lines vertically, and align right so
            // they line up under their values; the font and size are set explicitly after
            // creation.
            var label = LabelFactory.Create(transform, 16, FontTypeFace.Proportional);
            label.Color = Colors.Workouts.White40;
            label.HorizontalOverflow = HorizontalWrapMode.Wrap;
            label.VerticalOverflow = VerticalWrapMode.Truncate;
            label.Alignment = TextAnchor.MiddleRight;
            label.Font = Fonts.Workouts.Roboto500;
            label.FontSize = 16;
            return label;
        }
    }
}
