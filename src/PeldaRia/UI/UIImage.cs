/*
 * Wraps a Unity UI Image added to a UIRect and exposes its color, sprite, fill and aspect settings
 * as properties that read and write the component directly. Initialize must run before any
 * property is used, because ImageComponent is only assigned there. Color changes can be animated
 * by handing a ColorAnimation to the base class under the "Color" key. Tinting swaps the image
 * material for one shared material that is loaded once. TrimSize shrinks the rect to the sprite's
 * aspect ratio.
 */
using System;
using PeldaRia.UI.Animations;
using PeldaRia.UI.Interactions;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRia.UI
{
    public class UIImage : UIRect
    {
        public UnityEngine.UI.Image ImageComponent { get; private set; }

        public Color Color
        {
            get { return ImageComponent.color; }
            set { ImageComponent.color = value; }
        }

        /// <summary>
        /// Animates from the current Color to the target over the given duration, registered under
        /// the key "Color" in AddAnimation.
        /// </summary>
        public void SetColorAnimated(Color color, float duration = 0.3f, System.Action completed = null)
        {
            var animation = new ColorAnimation(
                Color,
                color,
                duration,
                completed
            );
            
            AddAnimation("Color", animation);
        }

        public Sprite Sprite
        {
            get { return ImageComponent.sprite; }
            set { ImageComponent.sprite = value; }
        }

        /// <summary>
        /// Sprite pixel size divided by the image's pixelsPerUnit, e.g. a 200x100 rect at
        /// pixelsPerUnit 2 gives 100x50; zero when there is no sprite.
        /// </summary>
        public Vector2 NativeSize
        {
            get
            {
                return Sprite == null ? Vector2.zero : Sprite.rect.size / ImageComponent.pixelsPerUnit;
            }
        }

        public UnityEngine.UI.Image.Type ImageType
        {
            get { return ImageComponent.type; }
            set { ImageComponent.type = value; }
        }

        public bool PreserveAspect
        {
            get { return ImageComponent.preserveAspect; }
            set { ImageComponent.preserveAspect = value; }
        }

        public float FillAmount
        {
            get { return ImageComponent.fillAmount; }
            set { ImageComponent.fillAmount = value; }
        }

        public UnityEngine.UI.Image.FillMethod FillMethod
        {
            get { return ImageComponent.fillMethod; }
            set { ImageComponent.fillMethod = value; }
        }

        public int FillOrigin
        {
            get { return ImageComponent.fillOrigin; }
            set { ImageComponent.fillOrigin = value; }
        }

        public bool FillClockwise
        {
            get { return ImageComponent.fillClockwise; }
            set { ImageComponent.fillClockwise = value; }
        }

        /// <summary>
        /// True only while the shared tinted material is assigned; setting false clears the
        /// material override rather than restoring any earlier custom material.
        /// </summary>
        public bool Tinted
        {
            get { return ImageComponent.material == TintedSpriteMaterial; }
            set { ImageComponent.material = value ? TintedSpriteMaterial : null; }
        }
        
        /// <summary>
        /// Shared by every UIImage, so all tinted images use the same material instance.
        /// </summary>
        static Material tintedSpriteMaterial;

        private static Material TintedSpriteMaterial
        {
            get
            {
                if (tintedSpriteMaterial == null)
                {
                    // Loaded on first access and cached; a null result is retried on the next
                    // access.
                    tintedSpriteMaterial = Resources.Load<Material>("Materials/TintedImageMaterial");
                }
                return tintedSpriteMaterial;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            ImageComponent = AddComponent<UnityEngine.UI.Image>();
            // Starts opaque white, so the sprite shows in its own colors until tinted.
            ImageComponent.color = new Color(1, 1, 1, 1);
        }

        /// <summary>
        /// Shrinks one dimension so the rect matches the sprite's aspect ratio, keeping the other
        /// dimension; it only acts when a sprite is set and PreserveAspect is on.
        /// </summary>
        public void TrimSize()
        {
            if (Sprite == null || !PreserveAspect)
            {
                return;
            }

            var width = Width;
            var height = Height;
            var spriteWidth = Sprite.rect.width;
            var spriteHeight = Sprite.rect.height;
            if (width == 0.0f || height == 0.0f || spriteWidth == 0.0f || spriteHeight == 0.0f)
            {
                Size = new Vector2(0.0f, 0.0f);
            }

            var spriteAspectRatio = spriteWidth / spriteHeight;
            var viewAspectRatio = width / height;

            // Example: a 300x100 view (ratio 3) with a 200x100 sprite (ratio 2) narrows Width by
            // 2/3 to 200; a narrower view reduces Height instead, and equal ratios change nothing.
            if (viewAspectRatio > spriteAspectRatio)
            {
                Width *= spriteAspectRatio / viewAspectRatio;
            }
            else if (viewAspectRatio < spriteAspectRatio)
            {
                Height *= viewAspectRatio / spriteAspectRatio;
            }
        }

        public void SetNativeSize()
        {
            ImageComponent.SetNativeSize();
        }
    }
}
