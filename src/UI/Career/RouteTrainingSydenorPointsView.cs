/*
 * Draws a pill-shaped points badge aligned to the view's right edge: a black rounded background,
 * the formatted point total, and a circular level-progress ring around an animated coin.
 * SetProgress updates the text, ring fill and ring colour, and can spin the coin when the total
 * grows. LayoutChildren then sizes the background to the label's trimmed width.
 */
using System;
using Sydenor.Backend.Career;
using Sydenor.UI.Factories;
using Sydenor.UI.Workout.Common;
using PeldaRia.UI;
using PeldaRia.Utils;
using UnityEngine;
using UnityEngine.UI;
using AnimatedSydenorCoinView = Sydenor.UI.Workout.Career.AnimatedSydenorCoinView;

namespace Sydenor.UI.Career {
	public class RouteTrainingSydenorPointsView : UIView {
		private const float DefaultHeight = 44;
		private const float HorizontalInset = 8.5f;
		private const float HorizontalSpacer = 10f;
		private const float CoinSize = 28f;
		private const int ProgressBarDiameter = 40;
		private const float ProgressBarWidth = 3f;

		private UIView background;
		private UILabel pointsLabel;
		private AnimatedSydenorCoinView coinView;
		private UIImage progressBarImage;
		/// <summary>
		/// -1 marks that no points have been shown yet, so the first SetProgress never spins the
		/// coin.
		/// </summary>
		private int lastPoints = -1;
		
		public bool AllowsCoinAutoRotation { get; set; }

		protected override void Initialize() {
			base.Initialize();

			Size = new Vector2(0f, DefaultHeight);
			
			background = UIRect.Create<UIView>(transform, null);
			background.BackgroundColor = Colors.Black;
			background.Height = Height;
			// The largest possible radius makes both ends fully round.
			background.SetCornerRadius(float.MaxValue);

			coinView = UIRect.Create<AnimatedSydenorCoinView>(transform, "coinView");
			coinView.Size = new Vector2(CoinSize, CoinSize);

			pointsLabel = LabelFactory.Create(transform, null, 19, Fonts.WorkSansBold);
			pointsLabel.name = "pointsLabel";
			pointsLabel.HorizontalOverflow = HorizontalWrapMode.Overflow;
			pointsLabel.Alignment = TextAnchor.MiddleLeft;

			progressBarImage = UIRect.Create<UIImage>(transform, null);
			progressBarImage.name = "progressBarImage";
			// Stays clear until the first SetProgress supplies the level colour.
			progressBarImage.Color = Colors.Clear;
			progressBarImage.Size = new Vector2(ProgressBarDiameter, ProgressBarDiameter);
			progressBarImage.Sprite = UIUtils.CreateSprite(ProgressBarDiameter, ProgressBarDiameter, Vector4.one * (ProgressBarDiameter * 0.5f), ProgressBarWidth);
			progressBarImage.ImageType = Image.Type.Filled;
			// Radial fill from the right, clockwise, so FillAmount shows how much of the level is
			// done.
			progressBarImage.FillMethod = Image.FillMethod.Radial360;
			progressBarImage.FillOrigin = (int)Image.Origin360.Right;
			progressBarImage.FillClockwise = true;
			progressBarImage.FillAmount = 0f;
		}

		/// <summary>
		/// Update data.
		/// </summary>
		public void SetProgress(int points, float levelProgress, Color currentLevelColor) {
			if (AllowsCoinAutoRotation) {
				// Spins only when the total rises; equal or lower totals just update the label.
				if (lastPoints != -1 && points > lastPoints) {
					RotateCoin();
				}
			}

			pointsLabel.Text = CareerHelper.FormatSydenorPoints(points);
			// Trimmed to its text so the background width in LayoutChildren follows the number of
			// digits.
			pointsLabel.TrimSize();
			lastPoints = points;
			NeedsLayoutChildren = true;

			progressBarImage.FillAmount = levelProgress;
			progressBarImage.Color = currentLevelColor;
		}

		/// <summary>
		/// Adds little spin effect to the coin.
		/// </summary>
		public void RotateCoin() {
			coinView.Play(1);
		}

		protected override void LayoutChildren() {
			base.LayoutChildren();

			// A 60-wide label gives 8.5 + 10 + 8.5 + 40 + 60 = 127; the background is
			// right-aligned, so it grows leftward.
			background.Width = HorizontalInset + HorizontalSpacer + HorizontalInset + progressBarImage.Width + pointsLabel.Width;
			float centerY = Height * 0.5f;
			background.Right = Width;

			coinView.CenterY = centerY;
			coinView.Right = Width - HorizontalInset;
			// The ring is centred on the coin, and the label sits 10 to the left of the ring.
			progressBarImage.Center = coinView.Center;
			pointsLabel.CenterY = centerY;
			pointsLabel.Right = progressBarImage.Left - HorizontalSpacer;
		}
	}
}
