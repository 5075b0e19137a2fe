/*
 * Builds a modal subscription dialog with a title, a description, a green subscribe button, a blue
 * restore-purchase button, and two small terms-of-use and privacy-policy links with a dot between
 * them. Initialize creates every child and forwards each click to a settable Action, so callers
 * can assign behaviour after the dialog exists. SetSubscribeButtonText and ShowRestoreButton
 * change content and flag NeedsLayoutChildren. LayoutChildren then picks a single bottom row or a
 * stacked column, depending on whether the three small buttons fit the inner width, and afterwards
 * tells a parent DashboardScreenDesktop, if Start found one, to refresh its navigation.
 */
using System;
using Sydenor.UI.Dashboard;
using Sydenor.UI.Dialog;
using Sydenor.UI.Factories;
using PeldaRia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Subscription
{
    public class SubscriptionDialog : BaseDialog
    {
        /// <summary>
        /// Set by LayoutChildren: true when the three small buttons did not fit one row and were
        /// stacked, false for the row layout. It reflects only the most recent layout pass.
        /// </summary>
        public bool IsVerticalLayout { get; private set; }

        public UIButton TermsOfUseButton { get; private set; }
        public UIButton PrivacyPolicyButton { get; private set; }
        public UIButton RestorePurchaseButton { get; private set; }

        public Action RestorePurchaseClickAction { get; set; }
        public Action TermsOfUseAction { get; set; }
        public Action PrivacyPolicyAction { get; set; }

        /// <summary>
        /// GetDialogSize returns DialogWidth by DialogHeight, but in the stacked layout
        /// LayoutChildren overwrites Height with the sum of the paddings and child heights.
        /// </summary>
        private const int DialogHeight = 256;
        private const int DialogWidth = 430;
        private const int TitleHeight = 56;
        /// <summary>
        /// A quarter of Padding, 5 units, is the gap between the two links, which matches the
        /// 5-unit width of the separator dot centred in that gap.
        /// </summary>
        private const int Padding = 20;
        private const int Spacing = 20;
        
        private UILabel titleLabel;
        private UILabel descriptionLabel;
        private UIView separatorView;
        /// <summary>
        /// Looked up among the parents in Start. It stays null when the dialog has no such parent,
        /// and LayoutChildren checks for that before using it.
        /// </summary>
        private DashboardScreenDesktop dashboardScreenDesktop;
        
        protected override void Start()
        {
            base.Start();
            dashboardScreenDesktop = GetComponentInParent<DashboardScreenDesktop>();
        }

        protected override void Initialize()
        {
            base.Initialize();

            titleLabel = LabelFactory.Create(transform, 16, Fonts.WorkSansBlack);
            titleLabel.name = "titleLabel";
            titleLabel.Color = Colors.White;
            titleLabel.Text = I18n.Other.Get("subscriptionDialogTitle");
            titleLabel.Size = new Vector2(DialogWidth, TitleHeight);

            descriptionLabel = LabelFactory.Create(transform, 14, Fonts.WorkSansBold);
            descriptionLabel.name = "descriptionLabel";
            descriptionLabel.Color = Colors.White;
            descriptionLabel.Text = I18n.Other.Get("subscriptionDialogDescription");
            descriptionLabel.TrimSize(350);

            separatorView = UIRect.Create<UIView>(transform, "separatorView");
            // A 5 by 5 square with the largest possible corner radius serves as the dot between
            // the two links. Its width also enters the row fit test in LayoutChildren.
            separatorView.Size = new Vector2(5, 5);
            separatorView.BackgroundColor = Colors.White;
            separatorView.SetCornerRadius(float.MaxValue);

            MainButton = CreateMainButton(transform);
            MainButton.name = "MainButton";
            // The action is read at click time, so it can be assigned or replaced after
            // Initialize; a null action makes the click do nothing.
            MainButton.OnClick.AddListener(() =>
            {
                MainButtonClickAction?.Invoke();
            });

            RestorePurchaseButton = ButtonFactory.CreateBlue(transform, I18n.Other.Get("subscriptionDialogRestorePurchaseButton"), size: ButtonSize.Small, style: ButtonStyle.Plain);
            RestorePurchaseButton.name = "RestorePurchaseButton";
            RestorePurchaseButton.OnClick.AddListener(() =>
            {
                RestorePurchaseClickAction?.Invoke();
            });

            // The minimum width and insets are set before SetPreferredWidth so the button is sized
            // around its localized label, and that width feeds the row fit test.
            RestorePurchaseButton.MinWidth = 120;
            RestorePurchaseButton.LeftInset = 15;
            RestorePurchaseButton.RightInset = 15;
            RestorePurchaseButton.SetPreferredWidth();

            TermsOfUseButton = ButtonFactory.CreateTransparent(transform, I18n.Other.Get("termsOfUseLabel"), size: ButtonSize.Small, style: ButtonStyle.Plain);
            TermsOfUseButton.name = "TermsOfUseButton";
            TermsOfUseButton.OnClick.AddListener(() =>
            {
                TermsOfUseAction?.Invoke();
            });

            TermsOfUseButton.MinWidth = 60;
            TermsOfUseButton.LeftInset = 6;
            TermsOfUseButton.RightInset = 6;
            TermsOfUseButton.SetPreferredWidth();
            
            PrivacyPolicyButton = ButtonFactory.CreateTransparent(transform, I18n.Other.Get("privacyPolicyLabel"), size: ButtonSize.Small, style: ButtonStyle.Plain);
            PrivacyPolicyButton.name = "PrivacyPolicyButton";
            PrivacyPolicyButton.OnClick.AddListener(() =>
            {
                PrivacyPolicyAction?.Invoke();
            });

            PrivacyPolicyButton.MinWidth = 60;
            PrivacyPolicyButton.LeftInset = 6;
            PrivacyPolicyButton.RightInset = 6;
            PrivacyPolicyButton.SetPreferredWidth();
            
            Modal = true;
        }

        /// <summary>
        /// Each child is null-checked because the fields stay null until Initialize has run. Modal
        /// dialogs get black text, dot and links; otherwise the text is white and the links are 60
        /// percent white.
        /// </summary>
        protected override void SetDialogColors()
        {
            base.SetDialogColors();

            if (titleLabel != null)
            {
                titleLabel.Color = Modal ? Colors.Black : Colors.White;
            }

            if (descriptionLabel != null)
            {
                descriptionLabel.Color = Modal ? Colors.Black : Colors.White;
            }

            if (separatorView != null)
            {
                separatorView.BackgroundColor = Modal ? Colors.Black : Colors.White;
            }

            if (TermsOfUseButton != null)
            {
                TermsOfUseButton.Label.Color = Modal ? Colors.Black : Colors.White60;
            }
            
            if (PrivacyPolicyButton != null)
            {
                PrivacyPolicyButton.Label.Color = Modal ? Colors.Black : Colors.White60;
            }
        }
        
        protected override Vector2 GetDialogSize()
        {
            return new Vector2(DialogWidth, DialogHeight);
        }

        protected override UIButton CreateMainButton(Transform parent)
        {
            return ButtonFactory.CreateGreen(parent, string.Empty, size: ButtonSize.Plain, style: ButtonStyle.Plain);
        }

        /// <summary>
        /// The new text changes the preferred width, and LayoutChildren calls SetPreferredWidth on
        /// the main button, so flagging a layout is what resizes it.
        /// </summary>
        public void SetSubscribeButtonText(string text)
        {
            MainButton.Text = text;
            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// Visibility also affects the layout choice: the stacked layout needs this button active,
        /// and the row layout centres the links when it is inactive.
        /// </summary>
        public void ShowRestoreButton(bool show)
        {
            RestorePurchaseButton.Active = show;
            NeedsLayoutChildren = true;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            float centerX = Width / 2f;
            
            titleLabel.Layout(0.5f, 0, 0.5f, 0, 0, 0, 0, 0);
            descriptionLabel.Layout(0.5f, 0, 0.5f, 0, 0, TitleHeight, 0, 0);

            // Fit test against the inner width 430 - 2*20 - 5 = 385. For example, widths 160 + 120
            // + 120 = 400 exceed 385, so the column is used; with the restore button hidden the
            // row is always chosen.
            if (RestorePurchaseButton.Active && RestorePurchaseButton.Width + TermsOfUseButton.Width + PrivacyPolicyButton.Width > DialogWidth - Padding * 2 - separatorView.Width)
            {
                IsVerticalLayout = true;

                // The height is rebuilt from three paddings plus every child's height, counting
                // both links although they share one line.
                Height = Padding * 3 + titleLabel.Height + descriptionLabel.Height + TermsOfUseButton.Height + PrivacyPolicyButton.Height + RestorePurchaseButton.Height + MainButton.Height;
                
                float widthForTermsAndPrivacy = TermsOfUseButton.Width + Padding / 4f + PrivacyPolicyButton.Width;
            
                TermsOfUseButton.Left = (Width - widthForTermsAndPrivacy) / 2f;
                // The column is built upward from the bottom edge: the links sit Padding above the
                // bottom, the restore button Spacing above the links, and the main button Spacing
                // above that.
                TermsOfUseButton.Bottom = Height - Padding;
            
                PrivacyPolicyButton.Left = TermsOfUseButton.Right + Padding / 4f;
                PrivacyPolicyButton.CenterY = TermsOfUseButton.CenterY;
            
                separatorView.CenterX = (TermsOfUseButton.Right + PrivacyPolicyButton.Left) / 2f;
                separatorView.CenterY = PrivacyPolicyButton.CenterY;
            
                RestorePurchaseButton.CenterX = centerX;
                RestorePurchaseButton.Bottom = TermsOfUseButton.Top - Spacing;
            
                MainButton.SetPreferredWidth();
                MainButton.Bottom = RestorePurchaseButton.Top - Spacing;
                MainButton.CenterX = centerX;
            }
            else
            {
                IsVerticalLayout = false;
                
                // Positioned from the dialog edges with Padding insets. Its vertical centre then
                // sets the row the links sit on, even when the button is hidden.
                RestorePurchaseButton.Layout(1, 1, 1, 1, 0, 0, Padding, Padding);
                
                float terms_and_restore = RestorePurchaseButton.CenterY;
                
                // With the restore button shown, the links start at the left padding. Without it
                // the pair is centred; for example, widths 80 and 90 in 430 give (430 - 80 - 90 -
                // 5) / 2 = 127.5.
                TermsOfUseButton.Left = RestorePurchaseButton.Active ? Padding : (Width - TermsOfUseButton.Width - PrivacyPolicyButton.Width - Padding / 4f) / 2f;
                TermsOfUseButton.CenterY = terms_and_restore;
            
                PrivacyPolicyButton.Left = TermsOfUseButton.Right + Padding / 4f;
                PrivacyPolicyButton.CenterY = terms_and_restore;
            
                separatorView.CenterX = (TermsOfUseButton.Right + PrivacyPolicyButton.Left) / 2f;
                separatorView.CenterY = PrivacyPolicyButton.CenterY;
            
                MainButton.SetPreferredWidth();
                MainButton.Bottom = RestorePurchaseButton.Top - Spacing;
                MainButton.CenterX = centerX;
            }

            // Unity's bool conversion is false for null or destroyed objects, so a missing
            // dashboard is skipped.
            if (dashboardScreenDesktop)
            {
                dashboardScreenDesktop.UpdateNavigation();
            }
        }
    }
}
