/*
 * A quality choice tile: a round white button with a large abbreviation and a smaller quality text
 * inside it, and a caption label below it. The whole tile is fixed at 90 by 145. Abbreviation,
 * font size and quality setters trim their labels at once, so the text fits before the next
 * layout.
 */
using System;
using Sydenor.UI.Factories;
using PeldaRia.UI;

namespace Sydenor.UI.Dashboard.RouteDetail
{
    public class VideoQualityButtonView: UIView
    {
        /// <summary>
        /// Looked up on each click, so it can be replaced after Initialize.
        /// </summary>
        public Action ButtonClickAction { get; set; }
        public UIButton Button { get; private set; }
        
        private UILabel label;
        private UILabel AbbreviationLabel;
        private UILabel quality;

        /// <summary>
        /// Vertical gap between the button and the caption below it.
        /// </summary>
        private const int LabelOffset = 15;
        
        protected override void Initialize()
        {
            base.Initialize();

            Button = ButtonFactory.CreateWhite(transform, null, null,
                ButtonSize.Large, ButtonStyle.Round);
            Button.OnClick.AddListener(delegate() { ButtonClickAction?.Invoke(); });
            
            label = LabelFactory.Create(transform);
            label.name = nameof(label);
            label.Color = Colors.LightGray;
            label.Alignment = UnityEngine.TextAnchor.UpperCenter;

            // The abbreviation and quality labels are children of the button, so they are laid out
            // within it.
            AbbreviationLabel = LabelFactory.Create(Button.transform);
            AbbreviationLabel.name = nameof(AbbreviationLabel);
            AbbreviationLabel.Color = Colors.Black;
            AbbreviationLabel.Alignment = UnityEngine.TextAnchor.UpperCenter;
            AbbreviationLabel.FontSize = 30;
            
            quality = LabelFactory.Create(Button.transform);
            quality.name = nameof(quality);
            quality.Color = Colors.Black;
            quality.Alignment = UnityEngine.TextAnchor.UpperCenter;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            Size = new UnityEngine.Vector2(90, 145);
            
            Button.Layout(0.5f, 0.0f, 0.5f, 0.0f, 0, 0, 0, 0);

            label.Width = Button.Width;
            // The caption takes the height left over below the button. For example, a 100-unit
            // button leaves 145 - 100 - 15 = 30 units.
            label.Height = Height - Button.Height - LabelOffset;
            UnityEngine.Vector2 labelPosition = label.Position;
            // The caption's y is the button's y plus its height plus 15, and its x matches the
            // button, so the caption sits under it.
            labelPosition.y = Button.Position.y + Button.Height + LabelOffset;
            labelPosition.x = Button.Position.x;
            label.Position = labelPosition;

            AbbreviationLabel.Width = Button.Width;
            quality.Width = Button.Width;
            
            AbbreviationLabel.Layout(0.5f, 0.65f, 0.5f, 1, 0, 0, 0, 0);
            quality.Layout(0.5f, 0.6f, 0.5f, 0, 0, 0, 0, 0);
        }

        public void SetButtonIcon(UnityEngine.Sprite icon)
        {
            Button.Image.Color = Colors.Black;
            Button.Icon = icon;
            // The icon is shown at half its native size, in black.
            Button.Image.Size = Button.Image.NativeSize / 2.0f;
        }

        public string Abbreviation
        {
            get { return  AbbreviationLabel.Text; }
            set
            {
                AbbreviationLabel.Text = value;
                AbbreviationLabel.TrimSize();
            }
        }

        public int AbbreviationFontSize
        {
            get { return  AbbreviationLabel.FontSize; }
            set
            {
                AbbreviationLabel.FontSize = value;
                AbbreviationLabel.TrimSize();
            }
        }
        
        public void SetQuality(string name)
        {
            quality.Text = name;
            quality.TrimSize();
        }
        
        public void SetButtonLabel(string label)
        {
            // The caption is not trimmed; its width is set to the button's width in
            // LayoutChildren.
            this.label.Text = label;
        }
    }
}
