/*
 * Wraps a Unity UI Text on a UIRect, with a default font and size and properties that pass through
 * to the component. GetTrimmedSize uses the component's layout text generator to measure the
 * current text, either on one unbounded line or wrapped at a given width. It pads non-empty
 * results and converts them by pixelsPerUnit. TrimSize applies the measured size to the rect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRia.UI
{
    public class UILabel : UIRect
    {
        public const int DefaultFontSize = 18;

        /// <summary>
        /// The built-in Arial font is loaded on first use and shared by every label.
        /// </summary>
        private static readonly Lazy<Font> defaultFont = new Lazy<Font>(
            () => Resources.GetBuiltinResource<Font>("Arial.ttf")
        );

        public static Font DefaultFont
        {
            get { return defaultFont.Value; }
        }

        public UnityEngine.UI.Text TextComponent { get; private set; }

        public string Text
        {
            get { return TextComponent.text; }
            set { TextComponent.text = value; }
        }

        public Font Font
        {
            get { return TextComponent.font; }
            set { TextComponent.font = value; }
        }

        public int FontSize
        {
            get { return TextComponent.fontSize; }
            set { TextComponent.fontSize = value; }
        }

        public FontStyle FontStyle
        {
            get { return TextComponent.fontStyle; }
            set { TextComponent.fontStyle = value; }
        }

        public Color Color
        {
            get { return TextComponent.color; }
            set { TextComponent.color = value; }
        }

        public TextAnchor Alignment
        {
            get { return TextComponent.alignment; }
            set { TextComponent.alignment = value; }
        }

        public VerticalWrapMode VerticalOverflow
        {
            get { return TextComponent.verticalOverflow; }
            set { TextComponent.verticalOverflow = value; }
        }

        public HorizontalWrapMode HorizontalOverflow
        {
            get { return TextComponent.horizontalOverflow; }
            set { TextComponent.horizontalOverflow = value; }
        }

        public bool ResizeTextForBestFit
        {
            get { return TextComponent.resizeTextForBestFit; }
            set { TextComponent.resizeTextForBestFit = value; }
        }

        public int ResizeTextMaxSize
        {
            get { return TextComponent.resizeTextMaxSize; }
            set { TextComponent.resizeTextMaxSize = value; }
        }

        public int ResizeTextMinSize
        {
            get { return TextComponent.resizeTextMinSize; }
            set { TextComponent.resizeTextMinSize = value; }
        }

        /// <summary>
        /// Measures the text with an unbounded width, so it is sized without wrapping; empty text
        /// yields 0x0 because the padding is added only to non-zero sizes.
        /// </summary>
        public Vector2 GetTrimmedSize()
        {
            // The width is Single.MaxValue and the height 0, so only the width bound is set for
            // the generator.
            var settings = TextComponent.GetGenerationSettings(new Vector2(Single.MaxValue, 0));

            // The generator reports sizes in pixels; dividing by pixelsPerUnit converts them to
            // rect units.
            var scale = TextComponent.pixelsPerUnit;
            var width = TextComponent.cachedTextGeneratorForLayout.GetPreferredWidth(Text, settings) / scale;
            var height = TextComponent.cachedTextGeneratorForLayout.GetPreferredHeight(Text, settings) / scale;
            if (width > 0)
            {
                width += 1.5f; // make up for loss of precision in the line above.
            }
            if (height > 0)
            {
                // One unit of extra height, added only when there is text to measure.
                height += 1.0f;
            }
            return new Vector2(width, height);
        }

        /// <summary>
        /// Keeps the given width and measures the height of the text wrapped at that width; an
        /// empty text gives height 0.
        /// </summary>
        public Vector2 GetTrimmedSize(float width)
        {
            var settings = TextComponent.GetGenerationSettings(new Vector2(width, 0));

            var scale = TextComponent.pixelsPerUnit;
            var height = TextComponent.cachedTextGeneratorForLayout.GetPreferredHeight(Text, settings) / scale;
            if (height > 0)
            {
                height += 1.0f;
            }
            return new Vector2(width, height);
        }

        /// <summary>
        /// Sets both dimensions from the unwrapped measurement.
        /// </summary>
        public void TrimSize()
        {
            Size = GetTrimmedSize();
        }

        /// <summary>
        /// Keeps the given width and takes the wrapped height.
        /// </summary>
        public void TrimSize(float width)
        {
            Size = GetTrimmedSize(width);
        }

        protected override void Initialize()
        {
            base.Initialize();

            TextComponent = AddComponent<UnityEngine.UI.Text>();
            TextComponent.font = DefaultFont;
            TextComponent.fontSize = DefaultFontSize;
            TextComponent.color = Color.black;
            // Wraps horizontally and lets text run past the bottom by default; UIImageLabel and
            // UIInputField change these settings on their own labels.
            TextComponent.horizontalOverflow = HorizontalWrapMode.Wrap;
            TextComponent.verticalOverflow = VerticalWrapMode.Overflow;
            TextComponent.alignment = TextAnchor.MiddleCenter;
            // Labels do not take raycasts, so clicks pass through to what lies behind them.
            TextComponent.raycastTarget = false;
            // Rich-text tags are shown as plain characters unless this is changed.
            TextComponent.supportRichText = false;
        }
    }
}
