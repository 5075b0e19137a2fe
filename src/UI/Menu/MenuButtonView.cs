/*
 * A fixed-size 90 x 145 menu tile with a large round icon button and a centred caption below it. A
 * click on the button invokes whatever ButtonClickAction holds at that moment.
 */
using System;
using Sydenor.UI.Factories;
using Sydenor.UI.Factories.Buttons;
using PeldaRia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Menu
{
    public class MenuButtonView : UIView
    {
        private const int LabelOffset = 15;
        private const float LabelWidthOffset = 10;
        
        private UILabel Label;
        public Action ButtonClickAction { get; set; }
        public UIButton Button { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            Button = ButtonFactory.CreateWhite(transform, null, null, ButtonSize.Large, ButtonStyle.Round);
            // The lambda reads ButtonClickAction when clicked, so the action may be assigned after
            // Initialize, as MenuScreen does.
            Button.OnClick.AddListener(() =>
            {
                ButtonClickAction?.Invoke();
            } );
            
            Label = LabelFactory.Create(transform, 16);
            Label.name = "Label";
            Label.Color = Colors.LightGray;
            Label.Alignment = TextAnchor.UpperCenter;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            
            Size = new Vector2(90, 145);
            
            Button.Layout(Widget.HCenter, Widget.Top);
            Button.Image.Layout(Widget.HCenter, Widget.VCenter);
            
            // The caption is 10 px wider than the button and shifted 5 px left, so it stays
            // centred under the button.
            Label.Width = Button.Width + LabelWidthOffset;
            // The caption fills the tile's remaining height; with a 70 px button it would be 145 -
            // 70 - 15 = 60 px.
            Label.Height = Height - Button.Height - LabelOffset;

            var position = Label.Position;
            position.y = Button.Position.y + Button.Height + LabelOffset;
            position.x = Button.Position.x - 5;
            Label.Position = position;
        }

        public void SetButtonIcon(Sprite icon)
        {
            Button.Image.Color = Colors.Black;
            Button.Icon = icon;
            // The icon is drawn at half its native pixel size.
            Button.Image.Size = Button.Image.NativeSize/2;
        }

        public void SetButtonLabel(string label)
        {
            Label.Text = label;
            SetOverflow();
        }
        
        private void SetOverflow()
        {
            // Short captions (under 1.25 x the button width, e.g. 87.5 px for a 70 px button) are
            // set not to wrap; this method only ever sets Overflow and never switches it back.
            if (Label.GetTrimmedSize().x < 1.25*Button.Width) 
            {
                Label.HorizontalOverflow = HorizontalWrapMode.Overflow;
            }
        }
    }
}
