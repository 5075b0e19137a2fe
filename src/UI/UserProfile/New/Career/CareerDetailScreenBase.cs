/*
 * Builds the career detail screen shared by every platform variant. Awake attaches a
 * CareerDetailScreenController, which later pushes data in through SetCareerLevel,
 * SetLifetimeCoins and SetCareerTimelineData. Initialize fills a vertical scroll view with a
 * header row, the description, the current-level row with its distribution card and coin count,
 * and the timeline. LayoutChildren stacks these top-down with a running y and sizes the scroll
 * content to end below the timeline. Whenever timeline data or items change, a relayout is
 * requested so the content height follows the timeline; subclasses hook into
 * OnTimelineViewItemsChanged.
 */
using System;
using Sydenor.Backend;
using Sydenor.Backend.Career;
using Sydenor.Backend.Settings;
using Sydenor.UI.Factories;
using Sydenor.UI.UserProfile.New.Career.Timeline;
using Sydenor.UI.Workout.Common;
using PeldaRia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.UserProfile.New.Career
{
    public abstract class CareerDetailScreenBase : BaseWorkoutScreen
    {
        private const string IconPath = "Images/Workouts/Icons/icon-launch";
        public override string DisplayName => I18n.Other.Get("myCareer");
        private CareerDetailScreenController controller;

        protected CurrentCareerLevelView CareerLevelView;

        protected CareerDistributionView DistributionViewPlaceholder;

        protected LifetimeCoinsView LifetimeCoinsView;

        protected UIIconButton BackButton;

        protected UIButton MoreInfoButton;

        private UIScrollView contentScrollView;

        private UILabel titleLabel;

        private UILabel descriptionLabel;

        private UILabel timelineLabel;

        protected CareerTimelineView CareerTimelineView;

        protected override void Awake()
        {
            base.Awake();
            // The controller looks this screen up with GetComponent in its own Awake and fills it
            // from its Start.
            controller = this.AddComponent<CareerDetailScreenController>();
        }

        protected override void Initialize()
        {
            base.Initialize();
            CloseOnEscape = true;

            contentScrollView = ScrollViewFactory.Create(transform);
            contentScrollView.name = nameof(contentScrollView);
            contentScrollView.Horizontal = false;
            // Only the vertical scroll bar's object is removed; vertical scrolling itself stays on
            // and horizontal scrolling is off.
            Destroy(contentScrollView.VerticalScrollBar.gameObject);

            BackButton = ButtonFactory.CreateIconButton(contentScrollView.Content.transform, Resources.Load<Sprite>(BackButtonPath));
            BackButton.name = nameof(BackButton);
            BackButton.OnClick.AddListener(Close);

            titleLabel = LabelFactory.Create(contentScrollView.Content.transform, I18n.Other.Get("myCareer").ToUpper(), 80, Fonts.Workouts.BarlowCondensed600);
            titleLabel.name = nameof(titleLabel);
            titleLabel.Color = Colors.Workouts.White;
            titleLabel.Alignment = TextAnchor.MiddleLeft;

            descriptionLabel = LabelFactory.Create(contentScrollView.Content.transform, I18n.Other.Get("careerDescription"), 18, Fonts.Workouts.Roboto400);
            descriptionLabel.name = nameof(descriptionLabel);
            descriptionLabel.Color = Colors.Workouts.Light;
            descriptionLabel.Alignment = TextAnchor.MiddleLeft;

            // With an external browser the button shows a launch icon on the right and opens the
            // career info page; otherwise it has no icon, is disabled, and stays visible as plain
            // text.
            if (AppConfig.CanUseExternalBrowser)
            {
                MoreInfoButton = ButtonFactory.Workouts.CreateBlack(contentScrollView.Content.transform, I18n.Other.Get("moreInfoAtSydenor"), Resources.Load<Sprite>(IconPath), ButtonSize.Plain, ButtonFactory.Workouts.ButtonStyle.Plain, IconPosition.Right);
                MoreInfoButton.OnClick.AddListener(controller.RedirectToCareerInfo);
            }
            else
            {
                MoreInfoButton = ButtonFactory.Workouts.CreateBlack(contentScrollView.Content.transform, I18n.Other.Get("moreInfoAtSydenor"), null, ButtonSize.Plain, ButtonFactory.Workouts.ButtonStyle.Plain, IconPosition.Left);
                MoreInfoButton.ButtonComponent.interactable = false;
            }
            MoreInfoButton.name = nameof(MoreInfoButton);
            // Halves the icon's native size before SetPreferredWidth, so the width is computed
            // from the smaller icon.
            MoreInfoButton.Image.Size = MoreInfoButton.Image.NativeSize / 2;
            MoreInfoButton.SetPreferredWidth();

            CareerLevelView = UIRect.Create<CurrentCareerLevelView>(contentScrollView.Content.transform);
            CareerLevelView.name = nameof(CareerLevelView);
            DistributionViewPlaceholder = UIRect.Create<CareerDistributionView>(contentScrollView.Content.transform);
            DistributionViewPlaceholder.name = nameof(DistributionViewPlaceholder);
            // Rounded, bordered card styling for the distribution view.
            DistributionViewPlaceholder.SetCornerRadius(16);
            DistributionViewPlaceholder.BackgroundColor = Colors.Workouts.Background;
            DistributionViewPlaceholder.BorderWidth = 1;
            DistributionViewPlaceholder.BorderColor = Colors.DarkGray;
            LifetimeCoinsView = UIRect.Create<LifetimeCoinsView>(contentScrollView.Content.transform);
            LifetimeCoinsView.name = nameof(LifetimeCoinsView);

            timelineLabel = LabelFactory.Create(contentScrollView.Content.transform, 16, FontTypeFace.Proportional);
            timelineLabel.name = nameof(timelineLabel);
            timelineLabel.HorizontalOverflow = HorizontalWrapMode.Overflow;
            timelineLabel.VerticalOverflow = VerticalWrapMode.Overflow;
            timelineLabel.Alignment = TextAnchor.MiddleLeft;
            timelineLabel.Font = Fonts.Workouts.BarlowCondensed500;
            timelineLabel.FontSize = 56;
            timelineLabel.Color = Colors.Workouts.White;
            timelineLabel.Text = I18n.Other.Get("careerTimeline").ToUpper();

            CareerTimelineView = UIRect.Create<CareerTimelineView>(contentScrollView.Content.transform);
            // Assigns rather than adds the callback, so this screen is the timeline view's only
            // items-changed listener.
            CareerTimelineView.ItemsChanged = OnTimelineViewItemsChanged;
        }

        public void SetCareerLevel(CareerMainLevelData currentMainLevel, int levelNumber, DateTime? completionDateUtc)
        {
            // The title is upper-cased, and completionDateUtc is null when no completion was
            // recorded.
            CareerLevelView.Set(currentMainLevel.BadgeData.Url, currentMainLevel.Title.ToUpper(), levelNumber, currentMainLevel.GetColor(), completionDateUtc);
        }

        public void SetLifetimeCoins(int value)
        {
            LifetimeCoinsView.Set(value);
        }

        public void SetCareerTimelineData(CareerManager careerManager)
        {
            CareerTimelineView.SetTimelineData(careerManager);
            // New timeline data changes its height, so the screen relays out to resize the scroll
            // content.
            NeedsLayoutChildren = true;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            // The scroll view fills the area below the top bar and is anchored just under it.
            contentScrollView.Size = new Vector2(Width, Height - topBar.Bottom);
            contentScrollView.Content.Width = Width;
            contentScrollView.Layout(0.5f, 0f, 0.5f, 0f, 0f, topBar.Bottom, 0f, 0f);

            // y holds the bottom of the previous row; each following row starts 48 below it, or 40
            // for the timeline.
            var y = 0f;
            BackButton.CenterX = 80;
            BackButton.CenterY = y + 120;

            // 160 is the horizontal margin on both sides of the content.
            MoreInfoButton.Right = Width - 160;
            MoreInfoButton.CenterY = BackButton.CenterY;

            titleLabel.TrimSize();
            titleLabel.Left = 160;
            titleLabel.CenterY = BackButton.CenterY;

            y = titleLabel.Bottom;
            // The description wraps at a scaled 784 reference width, matching the level view below
            // it.
            descriptionLabel.TrimSize(FromReferenceWidth(784));
            descriptionLabel.Left = 160;
            descriptionLabel.Top = y + 48;

            y = descriptionLabel.Bottom;
            CareerLevelView.Width = FromReferenceWidth(784);
            CareerLevelView.Left = 160;
            CareerLevelView.Top = y + 48;

            y = CareerLevelView.Bottom;
            LifetimeCoinsView.Width = FromReferenceWidth(240);
            // Lifetime coins share the level row, vertically centred on it and right-aligned at
            // the margin.
            LifetimeCoinsView.CenterY = CareerLevelView.CenterY;
            LifetimeCoinsView.Right = Width - 160;

            DistributionViewPlaceholder.Width = FromReferenceWidth(CareerDistributionView.ReferenceWidth);
            // Centres the distribution card in the gap between the level view and the coins. For
            // example, with a 1920-wide screen and unscaled widths, level right = 160 + 784 = 944,
            // coins left = 1760 - 240 = 1520, so CenterX = 1232.
            DistributionViewPlaceholder.CenterX = (CareerLevelView.Right + LifetimeCoinsView.Left) / 2;
            DistributionViewPlaceholder.CenterY = CareerLevelView.CenterY;

            // The timeline heading is placed below the level view's bottom, so a taller
            // distribution card or coin view is not taken into account.
            timelineLabel.TrimSize();
            timelineLabel.Position = new Vector2(160, y + 48);
            
            y = timelineLabel.Bottom;
            CareerTimelineView.Width = Width - 160 * 2;
            CareerTimelineView.CenterX = Width / 2f;
            CareerTimelineView.Top = y + 40;
            // Height comes from the timeline content, so it is set after the width.
            CareerTimelineView.SetPreferredHeight();

            // The content ends 96 below the timeline, so scrolling can reach its last items.
            contentScrollView.Content.Height = CareerTimelineView.Bottom + 96;
        }

        /// <summary>
        /// Runs whenever the timeline's items change; overrides must call this so layout still
        /// refreshes.
        /// </summary>
        protected virtual void OnTimelineViewItemsChanged()
        {
            NeedsLayoutChildren = true;
        }
    }
}
