/*
 * Keeps a video in step with a rider's position, driven by UpdatePlayer each frame. Distances and
 * frames are converted through IVideoSync. An FFmpegPlayer just gets its target frame set, while
 * for other players the playback speed is steered so the video trails the rider by
 * CameraFollowDistance. FixTimeByFrame holds the video at one frame until UnFixTime hands control
 * back.
 */
using System;
using AiUnity.NLog.Core;
using PeldaRia.Logging;
using UnityEngine;

namespace PeldaRia.Video
{
	public class VideoPlayerControl
	{
		private const float MinVideoPlaybackSpeedChangeInterval = 0.2f;
		private const float MaxPlaybackSpeed = 1.5f;
		private const float MaxCameraDistanceError = 200f;
		
		public IDistanceSource RiderDistance { get; set; }
		public IVideoPlayer VideoPlayer { get; set; }
		public ISpeedSource RiderSpeed { get; set; }
		public IVideoSync VideoSyncSource { get; set; }

		public int VideoFrameOffset { get; set; }
		public float CameraFollowDistance { get; set; }
		public bool AllowUpdate { get; set; } = true;
		public bool IsTimeFixed { get; private set; }

		private DateTime lastPlaybackSpeedChange = DateTime.MinValue;

		private DateTime fixedTimeSeekFinished = DateTime.MinValue;
		
		private float fixedTimeFrame;
		private int lapCount = 1;
		private double lapLength;

		public bool IsMultilap => lapCount > 1;

		public void SetMultiLap(int lapCount, double lapLength)
		{
			this.lapCount = lapCount;
			this.lapLength = lapLength;
		}

		public void FixTimeByDistance(float distance)
		{
			FixTimeByFrame(VideoSyncSource.GetVideoFrameAtDistance(distance));
		}

		/// <summary>
		/// The seek runs at quarter speed with the settle timer reset; UpdateVideoPlaybackSpeed
		/// pauses the player once it passes the frame.
		/// </summary>
		public void FixTimeByFrame(float frame)
		{
			IsTimeFixed = true;
			fixedTimeFrame = frame;
			fixedTimeSeekFinished = DateTime.MinValue;
			if (VideoPlayer.IsPaused)
			{
				VideoPlayer.Resume();
			}

			VideoPlayer.SetPlaybackSpeed(0.25f);
			VideoPlayer.Seek((long)frame, true);
		}

		public void UnFixTime()
		{
			IsTimeFixed = false;
			var tf = VideoSyncSource.GetVideoFrameAtDistance(RiderDistance.LapDistance);
			
			var avgSpeed = VideoSyncSource.AverageVideoSpeed(tf, tf);
			// Rider speed over the video's own speed at that frame, or 0 where the video does not
			// move.
			var playbackSpeed = avgSpeed != 0f ? RiderSpeed.Speed / avgSpeed : 0f;
			
			if (VideoPlayer.IsPaused)
			{
				VideoPlayer.Resume();
			}
			VideoPlayer.SetPlaybackSpeed(playbackSpeed);
			lastPlaybackSpeedChange = DateTime.UtcNow;
			
			VideoPlayer.Seek((long)tf, true);
		}
		

		public void UpdatePlayer()
		{
			if (VideoPlayer == null || VideoSyncSource == null || RiderDistance == null || RiderSpeed == null)
			{
				return;
			}
			if (AllowUpdate)
			{
				UpdateVideoPlaybackSpeed();
			}
		}

		private void SkipVideoToDistance(float distance)
		{
			var videoFrame = VideoSyncSource.GetVideoFrameAtDistance(distance);
			SkipVideoToFrame((long)videoFrame + VideoFrameOffset);
		}

		private void SkipVideoToFrame(long frame)
		{
			VideoPlayer.Seek(frame, false);
		}

		public float CameraDistanceError { get; private set; }

		private void UpdateVideoPlaybackSpeed()
		{
			if (IsTimeFixed)
			{
				if (VideoPlayer.IsSeeking)
				{
					return;
				}
				// The first check after the seek ends starts a 0.25 s settle period before frames
				// are compared.
				if (fixedTimeSeekFinished == DateTime.MinValue)
				{
					fixedTimeSeekFinished = DateTime.UtcNow;
				}
				if (DateTime.UtcNow.Subtract(fixedTimeSeekFinished).TotalSeconds < 0.25)
				{
					return;
				}
				if (VideoPlayer.CurrentFrame > fixedTimeFrame)
				{
					VideoPlayer.Pause();
				}
				return;
			}
			float currentFrame = VideoSyncSource.GetVideoFrameAtDistance(RiderDistance.LapDistance);
			float cameraDistanceProgress = RiderDistance.LapDistance - CameraFollowDistance;
			// On later laps a camera point before the lap start wraps to the previous lap's end;
			// on the first lap it clamps at 0.
			if (IsMultilap && RiderDistance.RouteDistance > RiderDistance.LapDistance && cameraDistanceProgress < 0)
			{
				cameraDistanceProgress += (float)lapLength;
			}
			cameraDistanceProgress = Math.Max(0, cameraDistanceProgress);

			if (VideoPlayer is FFmpeg.FFmpegPlayer x)
			{
				x.targetVideoFrame = VideoSyncSource.GetVideoFrameAtDistance(cameraDistanceProgress);
				return;
			}
			
			float currentCameraDistanceProgress = VideoSyncSource.GetDistanceForVideoFrame(this.VideoPlayer.CurrentFrame - this.VideoFrameOffset);
			CameraDistanceError =
				cameraDistanceProgress - currentCameraDistanceProgress;

			// Gaps over 200 m are closed by a seek instead of a speed change.
			if (Math.Abs(CameraDistanceError) > MaxCameraDistanceError)
			{
				SkipVideoToDistance(cameraDistanceProgress);
				return;
			}

			var sinceLastSpeedChange = DateTime.UtcNow.Subtract(this.lastPlaybackSpeedChange).TotalSeconds;
			// Speed changes are at least 0.2 s apart; a negative interval, from the clock going
			// back, does not block one.
			var isSpeedChange =
				sinceLastSpeedChange >= 0 && sinceLastSpeedChange < MinVideoPlaybackSpeedChangeInterval;
			if (isSpeedChange)
			{
				return;
			}

			float interval = 1f;
			float shift = interval * RiderSpeed.Speed;
			float shiftedCameraDistanceProgress = cameraDistanceProgress + shift;

			float shiftedCurrentCameraDistanceProgress = VideoSyncSource.GetDistanceForVideoFrame(this.VideoPlayer.CurrentFrame - this.VideoFrameOffset +
				interval * this.VideoPlayer.PlaybackSpeed * VideoPlayer.FrameRate);
			
			// Looks one second ahead and changes speed only when the predicted gap exceeds the
			// present one.
			if (Math.Abs(shiftedCameraDistanceProgress - shiftedCurrentCameraDistanceProgress) >
			    Math.Abs(CameraDistanceError))
			{
				var targetFrame = VideoSyncSource.GetVideoFrameAtDistance(RiderDistance.LapDistance + shift);
				
				// Rider speed over video speed, plus half the frame gap per second of video. With
				// 10 m/s over 8 m/s that is 1.25; a 30-frame gap adds 15/29.97 ≈ 0.5, and 1.75
				// clamps to 1.5.
				var videoSpeed = VideoSyncSource.AverageVideoSpeed(currentFrame, targetFrame);
				var newPlaybackSpeed = videoSpeed != 0f ? RiderSpeed.Speed / videoSpeed : 0f;
				var frameDifference =
					(VideoSyncSource.GetVideoFrameAtDistance(cameraDistanceProgress) - (VideoPlayer.CurrentFrame - VideoFrameOffset)) / 2f;
				newPlaybackSpeed += frameDifference / VideoPlayer.FrameRate;

				newPlaybackSpeed = Mathf.Clamp(newPlaybackSpeed, 0f, MaxPlaybackSpeed);

				if (newPlaybackSpeed != VideoPlayer.PlaybackSpeed && VideoPlayer.SetPlaybackSpeed(newPlaybackSpeed))
				{
					lastPlaybackSpeedChange = DateTime.UtcNow;
				}
			}
		}

		private static NLogger log = SydenorLogger.GetLogger();
	}
}
