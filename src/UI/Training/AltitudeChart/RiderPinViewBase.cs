/*
 * Draws an altitude-chart pin that shows either one rider or a group. A single rider appears as a
 * full-size white icon on a pin tinted in the rider's colour; a group appears as a white pin with
 * a half-size black icon and a count label. textValue tracks the mode, 1 or less for the icon and
 * above 1 for the count, and both setters restyle the children only when the mode changes.
 * Subclasses supply the sizes and inset used here.
 */
using PeldaRia.UI;
using PeldaRia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Training.AltitudeChart
{
    public abstract class RiderPinViewBase : UIImage
    {
        private const string RiderPinPath = "Images/AltitudeChart/pin-rider";
        private const string RiderIconPath = "Images/AltitudeChart/icon-rider";

        /// <summary>
        /// 0 until first set, 1 in icon mode, otherwise the rider count shown.
        /// </summary>
        private int textValue;

        protected UIImage icon;
        protected UILabel text;

        public int Index { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            Sprite = Resources.Load<Sprite>(RiderPinPath);
            Size = GetSize();
            
            icon = UIRect.Create<UIImage>(transform);
            icon.Sprite = Resources.Load<Sprite>(RiderIconPath);
            icon.Size = GetIconSize();

            text = UIRect.Create<UILabel>(transform);
            text.Size = Size;
            text.Hidden = true;
            text.HorizontalOverflow = HorizontalWrapMode.Overflow;
            text.Color = Color.black;
            text.Font = Fonts.WorkSansBold;
            // The label is drawn at half scale and shifted right by a quarter of the pin width,
            // next to the icon.
            text.transform.localScale = Vector3.one * 0.5f;
            text.Position = Vector2.right * Size.x * 0.25f;
        }

        public void SetTextContent(int ridersCount)
        {
            if (textValue != ridersCount)
            {
                // Restyling happens only when leaving icon mode (0 or 1); a change such as 3 to 5
                // just updates the text.
                if (textValue <= 1)
                {
                    NeedsLayoutChildren = true;
                    icon.Size = GetIconSize() * 0.5f;
                    icon.Color = Color.black;
                    text.Hidden = false;
                    SetColor(Color.white);
                }

                textValue = ridersCount;

                text.Text = textValue.ToString();
            }
        }

        public void SetIconContent(Color riderColor)
        {
            // The colour is applied on every call, since a single rider's colour can differ
            // between updates even when the mode stays the same.
            if (textValue != 1)
            {
                textValue = 1;
                icon.Color = Color.white;
                text.Hidden = true;
                icon.Size = GetIconSize();
                NeedsLayoutChildren = true;
            }

            SetColor(riderColor);
        }

        public virtual void SetColor(Color color)
        {
            Color = color;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // The two modes differ only in the fourth Layout argument, 0.5 for icon mode and 0 for
            // count mode.
            if (textValue <= 1)
            {
                icon.Layout(0.5f, 0.5f, 0.5f, 0.5f, 0, 0, 0, GetIconInset());
            }
            else
            {
                icon.Layout(0.5f, 0.5f, 0.5f, 0f, 0, 0, 0, GetIconInset());
            }
        }

        protected abstract Vector2 GetSize();
        protected abstract Vector2 GetIconSize();
        protected abstract int GetIconInset();
    }
}
