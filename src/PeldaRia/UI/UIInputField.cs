/*
 * Builds a text input from a Unity InputField that uses two UILabels as its text and placeholder
 * graphics, surrounded by configurable insets. Update runs each frame. While the field is the
 * selected object, it drops editing mode when an arrow key points to a navigation target and
 * resumes editing when the key is released. It also reports Enter presses. LayoutChildren either
 * overlays the placeholder and text in the inset area or, when AlwaysShowPlaceholder is on and
 * both have text, moves a smaller placeholder above the text. Value changes trigger relayout only
 * in that mode.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRia.UI
{
    public class UIInputField : UIView, ISelectHandler, IDeselectHandler
    {
        public class EnterPressEvent : UnityEvent<bool> { }
        public class InputSelectedEvent : UnityEvent<UIInputField> { }
        public class InputDeselectedEvent : UnityEvent<UIInputField> { }

        public InputField InputFieldComponent { get; private set; }
        public UILabel Label { get; private set; }
        public UILabel Placeholder { get; private set; }

        public string Text
        {
            get { return InputFieldComponent.text; }
            set { InputFieldComponent.text = value; }
        }

        public string PlaceholderText
        {
            get { return Placeholder.Text; }
            set { Placeholder.Text = value; }
        }

        public bool IsFocused => InputFieldComponent.isFocused;
        /// <summary>
        /// IsFocused as sampled at the end of the previous Update; read by the Enter handler before
        /// it is refreshed.
        /// </summary>
        public bool WasFocused { get; private set; }

        public EnterPressEvent OnEnterPressed = new EnterPressEvent();
        public InputSelectedEvent OnSelected = new InputSelectedEvent();
        public InputDeselectedEvent OnDeselected = new InputDeselectedEvent();

        public Navigation Navigation
        {
            get { return InputFieldComponent.navigation; }
            set { InputFieldComponent.navigation = value; }
        }

        public InputField.InputType InputType
        {
            get { return InputFieldComponent.inputType; }
            set { InputFieldComponent.inputType = value; }
        }

        public InputField.ContentType ContentType
        {
            get { return InputFieldComponent.contentType; }
            set { InputFieldComponent.contentType = value; }
        }

        public TouchScreenKeyboardType KeyboardType
        {
            get { return InputFieldComponent.keyboardType; }
            set { InputFieldComponent.keyboardType = value; }
        }

        public int CaretWidth
        {
            get { return InputFieldComponent.caretWidth; }
            set { InputFieldComponent.caretWidth = value; }
        }

        public InputField.OnChangeEvent OnValueChanged
        {
            get { return InputFieldComponent.onValueChanged; }
            set { InputFieldComponent.onValueChanged = value; }
        }

        /// <summary>
        /// Keeps the placeholder enabled even after text is typed; changing it schedules a relayout
        /// because the layout differs in this mode.
        /// </summary>
        public bool AlwaysShowPlaceholder
        {
            get => alwaysShowPlaceholder;
            set
            {
                if (alwaysShowPlaceholder != value)
                {
                    alwaysShowPlaceholder = value;
                    NeedsLayoutChildren = true;
                }
            }
        }

        /// <summary>
        /// Changes flag a relayout only when the new value differs.
        /// </summary>
        public Insets Insets
        {
            get => insets;
            set
            {
                if (insets != value)
                {
                    insets = value;
                    NeedsLayoutChildren = true;
                }
            }
        }

        public void ActivateInputField()
        {
            InputFieldComponent.ActivateInputField();
        }

        public void DeactivateInputField()
        {
            InputFieldComponent.DeactivateInputField();
        }

        private Insets insets;
        private bool alwaysShowPlaceholder;

        protected override void Initialize()
        {
            base.Initialize();

            BackgroundColor = Color.white;

            // The labels are created before the InputField is added, so their Text components can
            // be handed to it as placeholder and text graphics.
            Placeholder = Create<UILabel>(transform, "Placeholder");
            Placeholder.Alignment = TextAnchor.MiddleLeft;
            Placeholder.HorizontalOverflow = HorizontalWrapMode.Wrap;
            Placeholder.VerticalOverflow = VerticalWrapMode.Truncate;
            Placeholder.Color = new Color(0, 0, 0, 0.5f);
            Placeholder.FontStyle = FontStyle.Italic;

            Label = Create<UILabel>(transform, "Text");
            Label.Alignment = TextAnchor.MiddleLeft;
            // The typed text is not wrapped, so a single line can extend past the field width.
            Label.HorizontalOverflow = HorizontalWrapMode.Overflow;
            Label.VerticalOverflow = VerticalWrapMode.Truncate;

            InputFieldComponent = AddComponent<InputField>();
            InputFieldComponent.placeholder = Placeholder.TextComponent;
            InputFieldComponent.textComponent = Label.TextComponent;

            AlwaysShowPlaceholder = false;
            // Subscribed here so typing can reposition the placeholder when AlwaysShowPlaceholder
            // is on.
            OnValueChanged.AddListener(OnValueChange);

            Insets = new Insets(10.0f, 6.0f, 10.0f, 6.0f);
            Size = new Vector2(180.0f, 40.0f);
        }

        protected override void Update()
        {
            base.Update();
            
            if (AlwaysShowPlaceholder)
            {
                // Re-enabled every frame, since the InputField can switch the placeholder off once
                // text is present.
                InputFieldComponent.placeholder.enabled = true;
            }

            // Focus here means this object is the EventSystem's current selection, which differs
            // from IsFocused, the InputField's own editing state; with no EventSystem it is false.
            var isFocused = (EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject) == gameObject;

            if (Application.platform != RuntimePlatform.tvOS)
            {
                //Handle focus change with arrow key presses
                if (isFocused)
                {
                    // Leaving editing mode while an arrow key is held lets UI navigation move the
                    // selection; this only happens when a target exists in that direction.
                    if ((Input.GetKey(KeyCode.DownArrow) && Navigation.selectOnDown != null) ||
                        (Input.GetKey(KeyCode.UpArrow) && Navigation.selectOnUp != null) ||
                        (Input.GetKey(KeyCode.LeftArrow) && Navigation.selectOnLeft != null) ||
                        (Input.GetKey(KeyCode.RightArrow) && Navigation.selectOnRight != null))
                    {
                        DeactivateInputField();
                    }
                }

                //Restore input field focus when focus is moved with arrow keys
                if (isFocused)
                {
                    // If the selection did not move away, releasing the arrow key puts the field
                    // back into editing mode.
                    if (Input.GetKeyUp(KeyCode.DownArrow) ||
                        Input.GetKeyUp(KeyCode.UpArrow) ||
                        Input.GetKeyUp(KeyCode.LeftArrow) ||
                        Input.GetKeyUp(KeyCode.RightArrow))
                    {
                        ActivateInputField();
                    }
                }
            }

            if (isFocused)
            {
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                {
                    // Passes whether the field was editing in the previous frame, since WasFocused
                    // is refreshed only after this check.
                    OnEnterPressed.Invoke(WasFocused);
                }
            }

            WasFocused = IsFocused;
        }

        /// <summary>
        /// Fits both labels to the inset area; the split layout applies only when
        /// AlwaysShowPlaceholder is on and both the text and the placeholder text are non-empty.
        /// </summary>
        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            var size = new Vector2(Width - Insets.leftRight, Height - Insets.topBottom);
            var position = new Vector2(Insets.left, Insets.top);

            var hasText = !string.IsNullOrEmpty(Text);
            var hasPlaceholderText = !string.IsNullOrEmpty(PlaceholderText);

            if (AlwaysShowPlaceholder && hasPlaceholderText && hasText)
            {
                // The placeholder takes the top 75% of the inner height with a font 75% the size
                // of the text's, rounded up, e.g. 18 becomes 14.
                Placeholder.Size = new Vector2(size.x, 0.75f * size.y);
                Placeholder.Position = new Vector2(Insets.left, 0);
                Placeholder.FontSize = Mathf.CeilToInt(0.75f * Label.FontSize);

                Label.Size = size;
                // The y position works out to Insets.topBottom, since Height - (Height -
                // topBottom) = topBottom.
                Label.Position = new Vector2(Insets.left, Height - size.y);
            }
            else
            {
                Placeholder.Size = size;
                Placeholder.Position = position;
                Placeholder.FontSize = Label.FontSize;

                Label.Size = size;
                Label.Position = position;
            }

            // Only the first child is checked, and it is resized manually only when it is not a
            // UIRect; its y is negated so the top inset becomes a downward anchored offset.
            var textAreaTransform = transform.GetChild(0);
            if (textAreaTransform != null && textAreaTransform.GetComponent<UIRect>() == null)
            {
                var rectTransform = textAreaTransform.GetComponent<RectTransform>();
                rectTransform.sizeDelta = size;
                rectTransform.anchoredPosition = position * new Vector2(1, -1);
            }
        }

        private void OnValueChange(string text)
        {
            if (AlwaysShowPlaceholder)
            {
                NeedsLayoutChildren = true;
            }
        }

        #region ISelectableHandler and IDeselectHandler

        public virtual void OnSelect(BaseEventData eventData)
        {
            OnSelected.Invoke(this);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            OnDeselected.Invoke(this);
        }

        #endregion
    }
}
