using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;
using UnityEngine;

namespace PeldaRia.Video.FFmpeg
{
	/// <summary>
	/// Opens a video file or URL and decodes its video stream, on the given hardware device if not
	/// NONE (frames are then copied back to memory). A frame's index comes from its time stamp, so it
	/// stays right after a seek.
	/// </summary>
	public sealed unsafe class VideoStreamDecoder : IVideoStreamDecoder
	{
		private AVFormatContext* formatContext;
		private AVCodecContext* codecContext;
		private AVStream* stream;
		private AVPacket* packet;
		private AVFrame* frame;
		private AVFrame* receivedFrame;
		private double framesPerTimeUnit;
		private long startTime;
		// Frames before the last seek's frame are decoded and dropped.
		private int firstFrame;
		// Frames given out since the last seek.
		private int decodedSinceSeek;

		public Vector2Int FrameSize { get; private set; }
		public Vector2Int DecodedFrameSize { get; private set; }
		public AVPixelFormat PixelFormat { get; private set; }
		public string CodecName { get; private set; }
		public int FrameIndex { get; private set; } = -1;

		/// <summary>
		/// Throws when the video or the device cannot be opened.
		/// </summary>
		public VideoStreamDecoder(string url, AVHWDeviceType hwDevice)
		{
			try
			{
				Open(url, hwDevice);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private void Open(string url, AVHWDeviceType hwDevice)
		{
			AVFormatContext* context = null;
			ffmpeg.avformat_open_input(&context, url, null, null).ThrowExceptionIfError();
			formatContext = context;
			ffmpeg.avformat_find_stream_info(context, null).ThrowExceptionIfError();
			AVCodec* codec = null;
			var index = ffmpeg.av_find_best_stream(context, AVMediaType.AVMEDIA_TYPE_VIDEO, -1, -1, &codec, 0).ThrowExceptionIfError();
			stream = context->streams[index];
			framesPerTimeUnit = ffmpeg.av_q2d(stream->time_base) * ffmpeg.av_q2d(stream->avg_frame_rate);
			startTime = stream->start_time == ffmpeg.AV_NOPTS_VALUE ? 0 : stream->start_time;

			codecContext = ffmpeg.avcodec_alloc_context3(codec);
			if (hwDevice != AVHWDeviceType.AV_HWDEVICE_TYPE_NONE)
				ffmpeg.av_hwdevice_ctx_create(&codecContext->hw_device_ctx, hwDevice, null, null, 0).ThrowExceptionIfError();
			ffmpeg.avcodec_parameters_to_context(codecContext, stream->codecpar).ThrowExceptionIfError();
			ffmpeg.avcodec_open2(codecContext, codec, null).ThrowExceptionIfError();

			CodecName = Marshal.PtrToStringUTF8((IntPtr)codec->name);
			FrameSize = DecodedFrameSize = new Vector2Int(codecContext->width, codecContext->height);
			PixelFormat = codecContext->pix_fmt;
			packet = ffmpeg.av_packet_alloc();
			frame = ffmpeg.av_frame_alloc();
			receivedFrame = ffmpeg.av_frame_alloc();
		}

		/// <summary>
		/// False at the end of the video or on a read or decoding error.
		/// </summary>
		public bool TryDecodeNextFrame(out AVFrame decoded)
		{
			decoded = default;
			while (true)
			{
				ffmpeg.av_frame_unref(frame);
				ffmpeg.av_frame_unref(receivedFrame);
				var error = ffmpeg.avcodec_receive_frame(codecContext, frame);
				if (error == ffmpeg.AVERROR(ffmpeg.EAGAIN))
				{
					SendNextPacket();
					continue;
				}
				if (error < 0)
				{
					// A seek near the end gives fewer frames than the player buffers before it shows
					// one: the last frames are decoded again from before the seek.
					if (decodedSinceSeek >= FFmpegPlayer.TextureBufferingCount || firstFrame == 0)
						return false;
					// Up to the last frame given out; each time from before the last seek's frame.
					var end = decodedSinceSeek > 0 ? Math.Min(FrameIndex + 1, firstFrame + FFmpegPlayer.TextureBufferingCount - 1) : firstFrame;
					Seek(Math.Max(0, end - FFmpegPlayer.TextureBufferingCount));
					continue;
				}

				var index = (int)Math.Round((frame->best_effort_timestamp - startTime) * framesPerTimeUnit);
				if (index < firstFrame)
					continue;
				FrameIndex = index;
				decodedSinceSeek++;
				if (codecContext->hw_device_ctx != null)
				{
					if (ffmpeg.av_hwframe_transfer_data(receivedFrame, frame, 0) < 0)
						return false;
					decoded = *receivedFrame;
				}
				else
				{
					decoded = *frame;
				}
				DecodedFrameSize = new Vector2Int(decoded.width, decoded.height);
				return true;
			}
		}

		// At the end of the video (or on a read error) an empty packet lets the decoder give out the
		// frames it holds.
		private void SendNextPacket()
		{
			do
			{
				ffmpeg.av_packet_unref(packet);
				if (ffmpeg.av_read_frame(formatContext, packet) < 0)
				{
					ffmpeg.avcodec_send_packet(codecContext, null);
					return;
				}
			} while (packet->stream_index != stream->index);
			// A packet that does not decode is left out.
			ffmpeg.avcodec_send_packet(codecContext, packet);
		}

		/// <summary>
		/// Seeks to the key frame at or before the frame; decoding then drops the frames before it.
		/// </summary>
		public void Seek(int frame)
		{
			ffmpeg.av_seek_frame(formatContext, stream->index, startTime + (long)(frame / framesPerTimeUnit), ffmpeg.AVSEEK_FLAG_BACKWARD);
			ffmpeg.avcodec_flush_buffers(codecContext);
			firstFrame = frame;
			decodedSinceSeek = 0;
		}

		public IReadOnlyDictionary<string, string> GetContextInfo()
		{
			var info = new Dictionary<string, string>();
			AVDictionaryEntry* tag = null;
			while ((tag = ffmpeg.av_dict_get(formatContext->metadata, "", tag, ffmpeg.AV_DICT_IGNORE_SUFFIX)) != null)
				info[Marshal.PtrToStringUTF8((IntPtr)tag->key)] = Marshal.PtrToStringUTF8((IntPtr)tag->value);
			return info;
		}

		public void Dispose()
		{
			var f = frame;
			ffmpeg.av_frame_free(&f);
			f = receivedFrame;
			ffmpeg.av_frame_free(&f);
			var p = packet;
			ffmpeg.av_packet_free(&p);
			var c = codecContext;
			ffmpeg.avcodec_free_context(&c);
			var fc = formatContext;
			ffmpeg.avformat_close_input(&fc);
			frame = receivedFrame = null;
			packet = null;
			codecContext = null;
			formatContext = null;
		}
	}
}
