/*
 * Hosts a single UIImage inside a view with insets around it, and forwards the color, sprite,
 * type, aspect and tint settings to that image. Layout stretches the image to fill the view minus
 * the insets. The sizing methods work the other way: they size the image first and then grow the
 * view by the insets. Each sizing method flags a relayout afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRia.UI
{
    public class UIImageView : UIView
    {
        public UIImage Image { get; private set; }

        public Color Color
        {
            get { return Image.Color; }
            set { Image.Color = value; }
        }

        public void SetColorAnimated(Color color, float duration = 0.3f, System.Action completed = null)
        {
            Image.SetColorAnimated(color, duration, completed);
        }

        public Sprite Sprite
        {
            get { return Image.Sprite; }
            set { Image.Sprite = value; }
        }

        public UnityEngine.UI.Image.Type ImageType
        {
            get { return Image.ImageType; }
            set { Image.ImageType = value; }
        }

        public bool PreserveAspect
        {
            get { return Image.PreserveAspect; }
            set { Image.PreserveAspect = value; }
        }

        public bool Tinted
        {
            get { return Image.Tinted; }
            set { Image.Tinted = value; }
        }

        /// <summary>
        /// Starts at zero; changing it does not flag a relayout by itself.
        /// </summary>
        public Insets Insets { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            Image = Create<UIImage>(transform);
            Image.PreserveAspect = true;
            Insets = PeldaRia.UI.Insets.zero;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            // Example: a 100x60 view with leftRight 20 and topBottom 10 gives an 80x50 image.
            Image.Width = Width - Insets.leftRight;
            Image.Height = Height - Insets.topBottom;
            Image.Position = new Vector2(Insets.left, Insets.top);
        }

        /// <summary>
        /// Fits the image to its sprite's aspect ratio inside its current size, then wraps the view
        /// around it with the insets added back.
        /// </summary>
        public void TrimSize()
        {
            Image.TrimSize();
            Width = Image.Width + Insets.leftRight;
            Height = Image.Height + Insets.topBottom;
            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Treats the given size as an outer bound: insets are removed first (clamped at 0), the
        /// image is aspect-trimmed inside that space, and the view is sized from the result.
        /// </summary>
        public void TrimSize(float width, float height)
        {
            var targetWidth = Mathf.Max(0, width - Insets.leftRight);
            var targetHeight = Mathf.Max(0, height - Insets.topBottom);
            
            Image.Size = new Vector2(targetWidth, targetHeight);
            Image.TrimSize();
            
            Width = Image.Width + Insets.leftRight;
            Height = Image.Height + Insets.topBottom;
            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Sizes the image to its sprite's pixel size via the Unity Image, then wraps the view
        /// around it.
        /// </summary>
        public void SetNativeSize()
        {
            Image.SetNativeSize();
            Width = Image.Width + Insets.leftRight;
            Height = Image.Height + Insets.topBottom;
            NeedsLayoutChildren = true;
        }
    }
}
