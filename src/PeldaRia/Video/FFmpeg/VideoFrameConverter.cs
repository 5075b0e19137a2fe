using System;
using FFmpeg.AutoGen;
using UnityEngine;

namespace PeldaRia.Video.FFmpeg
{
	/// <summary>
	/// Converts decoded frames (decoding thread) into a ring of RGB24 buffers, one a texture, and loads
	/// a buffer into its texture on the main thread when it holds a frame the texture does not have.
	/// </summary>
	public sealed unsafe class VideoFrameConverter : IDisposable
	{
		private const int BytesPerPixel = 3;

		private readonly object sync = new object();
		private readonly Vector2Int size;
		private readonly byte[][] buffers = new byte[FFmpegPlayer.TextureBufferingCount][];
		private readonly int[] bufferFrames = new int[FFmpegPlayer.TextureBufferingCount];
		private readonly int[] textureFrames = new int[FFmpegPlayer.TextureBufferingCount];
		private SwsContext* context;
		private int filled;

		/// <summary>
		/// One a ring buffer, of the destination size.
		/// </summary>
		public Texture2D[] textures;

		/// <summary>
		/// The frame converted last and its buffer.
		/// </summary>
		public int CurrentFrameIndex { get; private set; } = -1;
		public int CurrentBufferIndex { get; private set; } = -1;

		/// <summary>
		/// Every buffer holds a frame converted since the start or the last seek.
		/// </summary>
		public bool IsBufferReady => filled >= buffers.Length;

		/// <summary>
		/// The destination format is RGB24.
		/// </summary>
		public VideoFrameConverter(Vector2Int srcSize, AVPixelFormat srcFormat, Vector2Int dstSize, AVPixelFormat dstFormat)
		{
			size = dstSize;
			context = ffmpeg.sws_getContext(srcSize.x, srcSize.y, srcFormat, dstSize.x, dstSize.y, dstFormat, ffmpeg.SWS_BILINEAR, null, null, null);
			if (context == null)
				throw new ApplicationException($"Cannot convert {srcFormat} to {dstFormat}");
			for (int i = 0; i < buffers.Length; i++)
			{
				buffers[i] = new byte[size.x * size.y * BytesPerPixel];
				bufferFrames[i] = textureFrames[i] = -1;
			}
		}

		/// <summary>
		/// Into the buffer after the current one.
		/// </summary>
		public void Convert(AVFrame frame, int frameIndex)
		{
			lock (sync)
			{
				if (context == null) return;
				// A frame before the last one: the decoder started again from before it (the video's last
				// frames after a seek near its end), and the buffers fill again.
				if (frameIndex < CurrentFrameIndex) filled = 0;
				var slot = (CurrentBufferIndex + 1) % buffers.Length;
				var stride = size.x * BytesPerPixel;
				fixed (byte* buffer = buffers[slot])
				{
					var dst = buffer;
					ffmpeg.sws_scale(context, (byte**)&frame.data, frame.linesize, 0, frame.height, &dst, &stride);
				}
				bufferFrames[slot] = frameIndex;
				CurrentBufferIndex = slot;
				CurrentFrameIndex = frameIndex;
				filled++;
			}
		}

		/// <summary>
		/// Loads the buffers into their textures; -1 for none.
		/// </summary>
		public void ConvertTextures(int currentSlot, int previousSlot)
		{
			lock (sync)
			{
				Load(currentSlot);
				if (previousSlot >= 0) Load(previousSlot);
			}
		}

		private void Load(int slot)
		{
			if (textureFrames[slot] == bufferFrames[slot]) return;
			textures[slot].LoadRawTextureData(buffers[slot]);
			textures[slot].Apply();
			textureFrames[slot] = bufferFrames[slot];
		}

		/// <summary>
		/// The buffers fill again from the frame on.
		/// </summary>
		public void ResetAfterSeek(int frame)
		{
			lock (sync)
			{
				filled = 0;
				CurrentFrameIndex = frame - 1;
			}
		}

		public void Dispose()
		{
			lock (sync)
			{
				ffmpeg.sws_freeContext(context);
				context = null;
			}
		}
	}
}
