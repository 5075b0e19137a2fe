/*
 * Lays out an optional image and an optional label side by side on one row inside a view,
 * separated by Space. The row as a whole is aligned left, centered or right according to
 * HorizontalAlignment. Each part counts only when it is visible and has content or a non-zero
 * size. GetContentSize measures the parts that count, and both LayoutChildren and TrimSize depend
 * on that measurement.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRia.UI
{
    public class UIImageLabel : UIView
    {
        public const float DefaultSpace = 10.0f;

        public UIImage Image { get; private set; }

        public UILabel Label { get; private set; }

        public Sprite Sprite
        {
            get { return Image.Sprite; }
            set { Image.Sprite = value; }
        }

        public string Text
        {
            get { return Label.Text; }
            set { Label.Text = value; }
        }

        public float Space { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            Image = Create<UIImage>(transform);
            // Keeps the sprite undistorted, which also lets TrimSize below shrink the image to the
            // sprite's aspect ratio.
            Image.PreserveAspect = true;
            Label = Create<UILabel>(transform);
            Label.HorizontalOverflow = HorizontalWrapMode.Wrap;
            Label.VerticalOverflow = VerticalWrapMode.Truncate;
            Space = DefaultSpace;
            HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Places the image first and the label after it, both starting from a shared x offset that
        /// aligns the whole row.
        /// </summary>
        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            var factor = 0.5f;
            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    factor = 0.0f;
                    break;
                case HorizontalAlignment.Center:
                    factor = 0.5f;
                    break;
                case HorizontalAlignment.Right:
                    factor = 1.0f;
                    break;
            }

            // Example: Width 200 with a 40-wide image, a 100-wide label and Space 10 gives content
            // 150; centered, the row starts at 0.5 * 50 = 25.
            var xOffset = factor * (Width - GetContentSize().x);

            if (HasImage)
            {
                Image.Layout(
                    0f, 0.5f,
                    0f, 0.5f,
                    xOffset, 0.0f,
                    0.0f, 0.0f
                );
                // The label then starts from the image's right edge plus Space.
                xOffset = Image.Right;
            }

            if (HasImage && HasLabel)
            {
                xOffset += Space;
            }

            if (HasLabel)
            {
                Label.Layout(
                    0f, 0.5f,
                    0f, 0.5f,
                    xOffset, 0.0f,
                    0.0f, 0.0f
                );
            }
        }

        protected bool HasImage
        {
            // An image with no sprite still counts if it has been given a non-zero size.
            get { return !Image.Hidden && (Image.Sprite != null || Image.Size != Vector2.zero); }
        }

        protected bool HasLabel
        {
            // Whitespace-only text does not count unless the label has a non-zero size.
            get { return !Label.Hidden && (!String.IsNullOrWhiteSpace(Label.Text) || Label.Size != Vector2.zero); }
        }

        /// <summary>
        /// Sums the widths of the parts that count and adds Space only when both count; the height
        /// is the taller of the two, or zero when neither counts.
        /// </summary>
        private Vector2 GetContentSize()
        {
            var width = 0.0f;
            var height = 0.0f;
            if (HasImage)
            {
                width += Image.Width;
                height = Mathf.Max(height, Image.Height);
            }
            if (HasLabel)
            {
                width += Label.Width;
                height = Mathf.Max(height, Label.Height);
            }
            if (HasImage && HasLabel)
            {
                width += Space;
            }
            return new Vector2(width, height);
        }

        /// <summary>
        /// The children are trimmed first so that the content size is measured from their fitted
        /// sizes.
        /// </summary>
        public void TrimSize()
        {
            Label.TrimSize();
            Image.TrimSize();
            var size = GetContentSize();
            Size = new Vector2(size.x, size.y);
        }
    }
}
