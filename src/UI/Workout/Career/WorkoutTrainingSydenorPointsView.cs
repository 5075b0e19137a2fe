/*
 * A larger variant of the points badge with no background: a 71 px square holds the progress ring
 * with the coin centred inside, and the point total sits to the right. SetProgress follows the
 * same rules as the route badge. The label is not trimmed and no relayout is requested, because
 * the label's position depends only on the ring.
 */
using System;
using Sydenor.Backend.Career;
using Sydenor.UI.Factories;
using Sydenor.UI.Workout.Common;
using PeldaRia.UI;
using PeldaRia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Workout.Career {
	public class WorkoutTrainingSydenorPointsView : UIView {
		private const float CoinSize = 49f;
		private const int ProgressBarDiameter = 71;
		private const float ProgressBarWidth = 6f;
		private const float LabelIndent = 8f;

		private UILabel pointsLabel;
		private AnimatedSydenorCoinView coinView;
		private UIImage progressBarImage;
		/// <summary>
		/// -1 means nothing has been shown yet, so only later increases can spin the coin.
		/// </summary>
		private int lastPoints = -1;

		public bool AllowsCoinAutoRotation { get; set; }

		protected override void Initialize() {
			base.Initialize();

			// The view is exactly the ring's size; the label is placed past its right edge.
			Size = Vector2.one * ProgressBarDiameter;

			coinView = UIRect.Create<AnimatedSydenorCoinView>(transform, "coinView");
			coinView.Size = new Vector2(CoinSize, CoinSize);

			pointsLabel = LabelFactory.Create(transform, null, 28, Fonts.Workouts.FiraSansCondensed800);
			pointsLabel.name = "pointsLabel";
			// Zero width with overflow lets the left-aligned text run on to the right of its
			// anchor.
			pointsLabel.Size = new Vector2(0, 34);
			pointsLabel.HorizontalOverflow = HorizontalWrapMode.Overflow;
			pointsLabel.Alignment = TextAnchor.MiddleLeft;

			progressBarImage = UIRect.Create<UIImage>(transform, null);
			progressBarImage.name = "progressBarImage";
			progressBarImage.Color = Colors.Clear;
			progressBarImage.Size = new Vector2(ProgressBarDiameter, ProgressBarDiameter);
			progressBarImage.Sprite = UIUtils.CreateSprite(ProgressBarDiameter, ProgressBarDiameter, Vector4.one * (ProgressBarDiameter * 0.5f), ProgressBarWidth);
			progressBarImage.ImageType = Image.Type.Filled;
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
				// Spins only on a rise in points; equal or lower totals just update the label.
				if (lastPoints != -1 && points > lastPoints) {
					RotateCoin();
				}
			}

			pointsLabel.Text = CareerHelper.FormatSydenorPoints(points);
			lastPoints = points;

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

			float centerY = Height * 0.5f;
			progressBarImage.Left = 0;
			progressBarImage.CenterY = centerY;
			pointsLabel.Left = progressBarImage.Right + LabelIndent;
			pointsLabel.CenterY = centerY;
			coinView.Center = progressBarImage.Center;
		}
	}
}
