/*
 * Wraps a TextMeshPro UGUI text on a UIRect, mirroring UILabel's properties and trimming methods
 * on the TMP component. When the label takes raycasts, it also handles links. LateUpdate hit-tests
 * the pointer against the text's links each frame and sets a hover cursor over them. A click on a
 * link passes that link's ID to OnLinkClicked. The camera used for these hit tests is chosen in
 * Start from the parent canvas's render mode.
 */
using System;
using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;


namespace PeldaRia.UI
{
    public class UILabelTextMeshPro : UIRect, IPointerClickHandler
    {
        /// <summary>
        /// The font asset is loaded from Resources on first use and shared by every instance.
        /// </summary>
        private static readonly Lazy<TMP_FontAsset> defaultFont = new Lazy<TMP_FontAsset>(
            () => Resources.Load<TMP_FontAsset>("Fonts/TextMeshPro/WorkSans-Bold SDF_LatinAll")
        );

        public const int DefaultFontSize = 18;
        
        public static TMP_FontAsset DefaultFont
        {
            get { return defaultFont.Value; }
        }

        
        /// <summary>
        /// Receives the ID of a clicked link; no call is made when it is unset.
        /// </summary>
        public Action<string> OnLinkClicked { get; set; }
        
        
        protected Canvas canvas;
        protected Camera camera;
        protected Texture2D hoverTexture;

        public TextMeshProUGUI TextMeshProUGUIComponent { get; private set; }
        public string Text
        {
            get { return TextMeshProUGUIComponent.text; }
            set { TextMeshProUGUIComponent.text = value; }
        }

        public TMP_FontAsset Font
        {
            get { return TextMeshProUGUIComponent.font; }
            set { TextMeshProUGUIComponent.font = value; }
        }

        public float FontSize
        {
            get { return TextMeshProUGUIComponent.fontSize; }
            set { TextMeshProUGUIComponent.fontSize = value; }
        }

        public FontStyles FontStyles
        {
            get { return TextMeshProUGUIComponent.fontStyle; }
            set { TextMeshProUGUIComponent.fontStyle = value; }
        }

        public Color Color
        {
            get { return TextMeshProUGUIComponent.color; }
            set { TextMeshProUGUIComponent.color = value; }
        }

        public TextAlignmentOptions Alignment
        {
            get { return TextMeshProUGUIComponent.alignment; }
            set { TextMeshProUGUIComponent.alignment = value; }
        }

        public TextOverflowModes OverflowMode
        {
            get { return TextMeshProUGUIComponent.overflowMode; }
            set { TextMeshProUGUIComponent.overflowMode = value; }
        }

        public bool AutoSizeTextContainer
        {
            get { return TextMeshProUGUIComponent.enableAutoSizing; }
            set { TextMeshProUGUIComponent.enableAutoSizing = value; }
        }

        /// <summary>
        /// Controls the same TMP enableAutoSizing flag as AutoSizeTextContainer.
        /// </summary>
        public bool ResizeTextForBestFit
        {
            get { return TextMeshProUGUIComponent.enableAutoSizing; }
            set { TextMeshProUGUIComponent.enableAutoSizing = value; }
        }

        public float ResizeTextMaxSize
        {
            get { return TextMeshProUGUIComponent.fontSizeMax; }
            set { TextMeshProUGUIComponent.fontSizeMax = value; }
        }

        public float ResizeTextMinSize
        {
            get { return TextMeshProUGUIComponent.fontSizeMin; }
            set { TextMeshProUGUIComponent.fontSizeMin = value; }
        }

        public bool RichText
        {
            get { return TextMeshProUGUIComponent.richText; }
            set { TextMeshProUGUIComponent.richText = value; }
        }

        /// <summary>
        /// Also gates hover checks and link clicks, since both need the component to take raycasts.
        /// </summary>
        public bool Raycast
        {
            get { return TextMeshProUGUIComponent.raycastTarget; }
            set { TextMeshProUGUIComponent.raycastTarget = value; }
        }

        /// <summary>
        /// Turns on autoSizeTextContainer and leaves it on, then returns the rendered width and
        /// height of the text.
        /// </summary>
        public Vector2 GetTrimmedSize()
        {
            TextMeshProUGUIComponent.autoSizeTextContainer = true;
            return new Vector2(TextMeshProUGUIComponent.renderedWidth, TextMeshProUGUIComponent.renderedHeight);
        }

        /// <summary>
        /// Sets the rect to the given width with zero height, then reads TMP's preferred height for
        /// text wrapped at that width.
        /// </summary>
        public Vector2 GetTrimmedSize(float width)
        {
            TextMeshProUGUIComponent.rectTransform.sizeDelta = new Vector2(width, 0f);
            var height = TextMeshProUGUIComponent.preferredHeight;
            return new Vector2(width, height);
        }

        public void TrimSize()
        {
            Size = GetTrimmedSize();
        }

        public void TrimSize(float width)
        {
            Size = GetTrimmedSize(width);
        }

        protected override void Awake()
        {
            base.Awake();

            // Loaded once per label, and shown as the cursor while the pointer is over a link.
            hoverTexture = Resources.Load<Texture2D>("Images/pointers/PointerButtonHover");
        }

        protected override void Start()
        {
            base.Start();
            
            // This assumes a parent Canvas exists; its render mode decides which camera the link
            // hit tests use.
            canvas = GetComponentInParent<Canvas>();

            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                // Screen-space overlay canvases are hit-tested in screen coordinates, so no camera
                // is passed.
                camera = null;
            }
            else
            {
                camera = Camera.main;
            }
        }

        /// <summary>
        /// Runs every frame, but only for labels that take raycasts.
        /// </summary>
        void LateUpdate()
        {
            if (Raycast)
            {
                CheckHover();
            }
        }

        protected void CheckHover()
        {
            // Skipped on Android device builds but still run in the editor.
            if (BuildConfig.IsAndroid && !BuildConfig.IsEditor)
            {
                return;
            }
            
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(TextMeshProUGUIComponent, Input.mousePosition, camera);

            // Sets the hover cursor over a link and resets to the default cursor otherwise, so
            // this call runs every frame for each raycast-enabled label.
            Cursor.SetCursor(linkIndex == -1 ? null : hoverTexture, Vector2.zero, CursorMode.Auto);
        }

        /// <summary>
        /// Looks up the link under the click position and passes its ID to OnLinkClicked; clicks
        /// outside any link (index -1) are ignored.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(TextMeshProUGUIComponent, eventData.position, camera);

            if (linkIndex == -1)
            {
                return;
            }
            
            var linkInfo = TextMeshProUGUIComponent.textInfo.linkInfo[linkIndex];
            
            OnLinkClicked?.Invoke(linkInfo.GetLinkID());
        }

        protected override void Initialize()
        {
            base.Initialize();

            TextMeshProUGUIComponent = AddComponent<TextMeshProUGUI>();
            TextMeshProUGUIComponent.font = DefaultFont;
            TextMeshProUGUIComponent.fontSize = DefaultFontSize;
            TextMeshProUGUIComponent.color = Color.black;
            TextMeshProUGUIComponent.overflowMode = TextOverflowModes.Overflow;
            TextMeshProUGUIComponent.alignment = TextAlignmentOptions.Center;
            TextMeshProUGUIComponent.raycastTarget = false;
            TextMeshProUGUIComponent.richText = false;
            TextMeshProUGUIComponent.raycastTarget = false;

        }
    }
}
