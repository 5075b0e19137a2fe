/*
 * Maps route distance to video frame and back by linear interpolation between recorded points of
 * distance and seconds, with frames being seconds times fps. Both arrays are binary searched, so
 * times must rise with distance. Outside the points the end values are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PeldaRia.Video
{
	public class VideoPointsSync : IVideoSync
	{
		private const float DefaultFps = 29.97f;
		
		protected float[] videoDistances;
		protected float[] videoTimes;
		protected float fps;
		public int Count => videoDistances.Length;
		public float LastVideoFrame => videoTimes[videoTimes.Length - 1] * fps;

		public VideoPointsSync(IEnumerable<VideoPoint> videoPoints, float fps = DefaultFps)
		{
			// At least one point is needed, because list[0] throws on an empty list. After
			// sorting, points that share a distance are reduced to one.
			var list = videoPoints.ToList();
			list.Sort((x, y) => x.Distance.CompareTo(y.Distance));
			
			// remove points with duplicate distances
			var prevVP = list[0];
			for (int i = 1; i < list.Count; i++)
			{
				var curr = list[i];
				if (curr.Distance == prevVP.Distance)
				{
					list.RemoveAt(i);
					--i;
					continue;
				}
				prevVP = curr;
			}
			
			videoDistances = list.Select(x => x.Distance).ToArray();
			videoTimes = list.Select(x => x.Time).ToArray();
			this.fps = fps;
		}

		public float GetVideoSpeedAtDistance(float distance)
		{
			var nextPoint = IndexOfVideoPointForDistance(distance);
			// Zero at or before the first point and beyond the last; otherwise meters per second
			// of the enclosing segment.
			if (nextPoint == 0)
			{
				return 0f;
			}
			if (nextPoint == Count)
			{
				return 0f;
			}
			float distancePerRatio = (videoDistances[nextPoint] - videoDistances[nextPoint - 1]) / (videoTimes[nextPoint] - videoTimes[nextPoint - 1]);
			return distancePerRatio;
		}

		/// <summary>
		/// Find the index of the first element in distances which is not less than distance. If no such element is found, returns Count
		/// </summary>
		public int IndexOfVideoPointForDistance(float distance)
		{
			var index = Array.BinarySearch(videoDistances, distance);
			if (index < 0)
			{
				// A miss returns the complement of the insertion point, which ~ turns back into
				// the first larger element's index.
				return ~index;
			}
			return index;
		}

		public int IndexOfVideoPointForTime(float time)
		{
			var index = Array.BinarySearch(videoTimes, time);
			if (index < 0)
			{
				return ~ index;
			}

			return index;
		}

		public float GetVideoFrameAtDistance(float distance)
		{
			var nextPoint = IndexOfVideoPointForDistance(distance);
			if (nextPoint == 0)
			{
				return videoTimes[0] * fps;
			}
			if (nextPoint == Count)
			{
				return videoTimes[Count - 1] * fps;
			}
			// At 29.97 fps with points (0 m, 0 s) and (100 m, 10 s), 25 m gives index 1, fraction
			// 0.25, 2.5 s and frame 74.925.
			float lerpValue = Mathf.InverseLerp(videoDistances[nextPoint - 1], videoDistances[nextPoint], distance);
			return Mathf.Lerp(videoTimes[nextPoint - 1], videoTimes[nextPoint], lerpValue) * fps;
		}

		public float GetDistanceForVideoFrame(float frame)
		{
			float time = frame / fps;
			var nextPoint = IndexOfVideoPointForTime(time);
			if (nextPoint == 0)
			{
				return videoDistances[0];
			}
			if (nextPoint == Count)
			{
				return videoDistances[Count - 1];
			}
			float lerpValue = Mathf.InverseLerp(videoTimes[nextPoint - 1], videoTimes[nextPoint], time);
			return Mathf.Lerp(videoDistances[nextPoint - 1], videoDistances[nextPoint], lerpValue);
		}

		public float AverageVideoSpeed(float startFrame, float endFrame)
		{
			// Equal frames fall back to the segment speed at that point.
			if (startFrame == endFrame)
			{
				return GetVideoSpeedAtDistance(GetDistanceForVideoFrame(startFrame));
			}
			var distanceChange = GetDistanceForVideoFrame(endFrame) - GetDistanceForVideoFrame(startFrame);
			// Meters per second: distance change times fps over frame change. Frames 0 to 299.7
			// across 100 m give 10.
			var videoPlaybackSpeed = distanceChange * (fps / (endFrame - startFrame));
			return videoPlaybackSpeed;
		}
	}
}
