/*
 * Shows a rounded panel with an activity's upload status. It has a title, a status line, a round
 * icon badge with a waiting indicator over it, and an action button that starts hidden. Set picks
 * one of the Importing, Error or Success states, chooses the icon, text and button for it, and
 * rebinds the button's click to the matching callback. It then re-runs the layout. Initialize ends
 * by calling Set with Importing, so the panel shows the waiting indicator before any caller sets a
 * state.
 */
using Sydenor.UI.Factories;
using Sydenor.UI.Common;
using System;
using UnityEngine;
using UnityEngine.UI;
using PeldaRia.UI;
using Sydenor.Backend.Settings;
using Sydenor.Backend.Activity;

namespace Sydenor.UI.Activity
{
    public class ActivityImportStateView : PeldaRia.UI.UIView
    {
        protected UILabel titleLabel;
        protected UILabel infoTextLabel;
		protected UIView importStateImageBackground;
		protected UIImage importStateImage;
		private UIWaitingIndicatorView waitingIndicator;


        /// <summary>
        /// The panel's fixed size, set in Initialize; the title's best-fit check also compares
        /// against ViewWidth.
        /// </summary>
        const int ViewHeight = 186;
        const int ViewWidth = 214;

        public UIButton ActionButton { get; private set; }

        /// <summary>
        /// Resource paths passed to Resources.Load for the badge icon in the Error and Success
        /// states.
        /// </summary>
        public const string IconSuccess = "Images/Icons/status-success";
        public const string IconError = "Images/Icons/status-error";

        protected override void Initialize()
        {
            base.Initialize();

            Size = new Vector2(ViewWidth, ViewHeight);
            BackgroundColor = Colors.DarkGray;
            SetCornerRadius(16);

            titleLabel = LabelFactory.Create(transform, 16, Fonts.WorkSansBlack);
            titleLabel.name = "titleLabel";
            titleLabel.Color = Colors.White;
            titleLabel.Text = I18n.Other.Get("activityDetailUploadStatusTitleLabel");
            titleLabel.Size = new Vector2(263, 16);
            titleLabel.Alignment = TextAnchor.MiddleCenter;

            // Best fit is enabled only when the translated title is wider than the view, whose
            // width the layout gives the label. Shorter titles keep their fixed font size of 16.
            if (titleLabel.GetTrimmedSize().x > ViewWidth)
			{
                titleLabel.ResizeTextForBestFit = true;
                titleLabel.VerticalOverflow = VerticalWrapMode.Truncate;
            }

            infoTextLabel = LabelFactory.Create(transform, 14, Fonts.WorkSansBold);
            infoTextLabel.name = "infoTextLabel";
            infoTextLabel.Color = Colors.White50;
            infoTextLabel.Size = new Vector2(262, 14);
            infoTextLabel.Alignment = TextAnchor.MiddleCenter;

            // Created with empty text and no handler; Set gives it text and a listener when it
            // becomes visible.
            ActionButton = ButtonFactory.CreateBlue(transform, string.Empty, null, ButtonSize.Plain);
            ActionButton.name = "ActionButton";
            ActionButton.Hidden = true;

			importStateImageBackground = Create<UIView>(transform, "importStateImageBackground");
			importStateImageBackground.Size = new Vector2(42, 42);
			importStateImageBackground.BackgroundColor = Colors.White;
			importStateImageBackground.SetCornerRadius(21);

			importStateImage = Create<UIImage>(importStateImageBackground.transform, "importStateImage");

			waitingIndicator = Create<UIWaitingIndicatorView>(transform, "waitingIndicator");
			// The waiting indicator is drawn over the round badge.
			waitingIndicator.SetTarget(importStateImageBackground);

			// Starts in the Importing state with id 0 and no callbacks, so the button stays hidden
			// until a real state arrives.
			Set(ActivityImportState.Importing, 0, null, null);
		}

		protected override void LayoutChildren()
		{
			base.LayoutChildren();

            // Both labels take the panel's full width, so their centred text is centred in the
            // panel.
            titleLabel.Width = Width;
            titleLabel.Layout(.5f, 0, .5f, 0, 0, 69, 0, 0);

            infoTextLabel.Width = Width;
            infoTextLabel.Layout(.5f, 0, .5f, 0, 0, 89, 0, 0);

            importStateImageBackground.Layout(.5f, 0, .5f, 0, 0, 15, 0, 0);
			// The icon is centred inside its round badge.
			importStateImage.Layout(.5f, .5f, .5f, .5f, 0, 0, 0, 0);

            ActionButton.Layout(.5f, 1, .5f, 1, 0, 0, 0, 16);
		}

		public void Set(ActivityImportState importState, int activityId, Action<int> showTrainingDiaryAction, Action reuploadAction)
        {
            // Importing keeps whatever sprite the icon already had and shows the waiting
            // indicator. The switch has no default case, so any other state leaves the labels and
            // button unchanged, while the icon resize and relayout below still run.
            switch (importState)
            {
                case ActivityImportState.Importing:
                    waitingIndicator.Show();
                    infoTextLabel.Text = I18n.Other.Get("activityDetailUploadingInfoLabel");
                    ActionButton.Hidden = true;
                    break;

                case ActivityImportState.Error:
                    importStateImage.Sprite = Resources.Load<Sprite>(IconError);
                    importStateImage.Color = Colors.Orange;
                    waitingIndicator.Hide();
                    infoTextLabel.Text = I18n.Other.Get("activityDetailErrorInfoLabel");
                    ActionButton.Hidden = false;
                    ActionButton.Text = I18n.Other.Get("activityUploadAgain");
                    // Old listeners are removed first, so repeated Set calls leave a single click
                    // handler.
                    ActionButton.OnClick.RemoveAllListeners();
                    // The callback is captured and null-checked, so a null reupload action makes
                    // the click do nothing.
                    ActionButton.OnClick.AddListener(() => reuploadAction?.Invoke());
                    // Recomputes the width after the text change, so the button fits its new
                    // label.
                    ActionButton.SetPreferredWidth();
                    break;

                case ActivityImportState.Success:
                    importStateImage.Sprite = Resources.Load<Sprite>(IconSuccess);
                    importStateImage.Color = Colors.Green;
                    waitingIndicator.Hide();
                    infoTextLabel.Text = I18n.Other.Get("activityDetailSuccessInfoLabel");
					// The training-diary button appears only when an external browser may be used;
					// otherwise the success state has no action.
					if (AppConfig.CanUseExternalBrowser)
					{
						ActionButton.Hidden = false;
						ActionButton.Text = I18n.Other.Get("activityDetailTrainingDiaryButton");
						ActionButton.OnClick.RemoveAllListeners();
						// Captures this call's activityId, so a click passes the id given in the
						// latest Set.
						ActionButton.OnClick.AddListener(() => showTrainingDiaryAction?.Invoke(activityId));
						ActionButton.SetPreferredWidth();
					}
					else
					{
						ActionButton.Hidden = true;
					}
					break;
            }

			// The icon is drawn at half its sprite's native size; for example, a 64x64 sprite
			// shows at 32x32.
			importStateImage.Size = importStateImage.NativeSize / 2.0f;
			// Re-runs layout so the new text, icon size and button width are positioned.
			LayoutChildren();
        }
    }
}
