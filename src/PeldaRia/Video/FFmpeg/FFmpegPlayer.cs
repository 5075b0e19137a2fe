/*
 * Plays a video by decoding it with FFmpeg on a background thread and showing it on a generated
 * quad whose shader can blend two buffered frames. OpenVideo only stores the URL. Update on the
 * main thread then stops any running decoder and starts a new thread, which opens a hardware
 * decoder, falls back to software, and loops Decode until told to stop. The first decoded frame
 * raises needPrepare, and the next Update builds the converter, textures and shader values before
 * decoding goes on. LateUpdate picks the buffered textures that match targetVideoFrame and blends
 * them when measured playback is slow.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;
using PeldaRia.UI;
using PeldaRia.UI.Controller;
using UnityEngine;
using Vector2Int = UnityEngine.Vector2Int;
using System.Threading;
 
namespace PeldaRia.Video.FFmpeg
{
	internal static class FFmpegHelper
	{
		internal static void RegisterFFmpegBinaries()
		{
			// Derives the native library folder from the streaming assets path by replacing its
			// StreamingAssets segment with Plugins/x86_64.
			ffmpeg.RootPath = Application.streamingAssetsPath.Replace("StreamingAssets", "Plugins/x86_64");
		}

		/// <summary>
		/// Negative FFmpeg return codes become an exception carrying FFmpeg's error text; zero and
		/// positive values are returned unchanged so the call can wrap an FFmpeg call inline.
		/// </summary>
		internal static int ThrowExceptionIfError(this int error)
		{
			if (error < 0) throw new ApplicationException(av_strerror(error));

			return error;
		}

		private static unsafe string av_strerror(int error)
		{
			var bufferSize = 1024;
			// FFmpeg writes the message into a 1024-byte stack buffer, which is read back as a
			// null-terminated ANSI string.
			var buffer = stackalloc byte[bufferSize];
			ffmpeg.av_strerror(error, buffer, (ulong)bufferSize);
			var message = Marshal.PtrToStringAnsi((IntPtr)buffer);
			return message;
		}
	}

	public class FFmpegPlayer : MonoBehaviourWithLog,
								IVideoPlayer
	{
		private Vector2Int videoResolution = Vector2Int.zero;
		private Vector2Int textureResolution = Vector2Int.zero;

		public Renderer VideoRenderer { get; private set; }

		public bool HasOpticalFlow { get; private set; }

		/// <summary>
		/// This setter and the UseFlow setter only touch the material keywords when the value
		/// changes, so LateUpdate can assign both every frame.
		/// </summary>
		private bool Interpolate
		{
			get => interpolate;
			set
			{
				if (interpolate == value) return;
				interpolate = value;
				SetShaderKeywords();
			}
		}

		private bool UseFlow
		{
			get => useFlow;
			set
			{
				if (useFlow == value) return;
				useFlow = value;
				SetShaderKeywords();
			}
		}

		private struct ShaderID
		{
			public static int previousFrame = Shader.PropertyToID("_PreviousFrame");
			public static int currentFrame = Shader.PropertyToID("_CurrentFrame");
			public static int displacement = Shader.PropertyToID("_MaxDisplacement");
			public static int shift = Shader.PropertyToID("_Shift");
			public static int flip = Shader.PropertyToID("_Flip");
			public static int videoResolution = Shader.PropertyToID("_VideoResolution");
			public static int textureResolution = Shader.PropertyToID("_TextureResolution");
			public static int screenResolution = Shader.PropertyToID("_ScreenResolution");
		}

		/// <summary>
		/// Number of decoded frames kept as textures; frame indices map onto these slots modulo
		/// this count.
		/// </summary>
		public const int TextureBufferingCount = 5;
		private const float FrameRateForSydenorH264Videos = 29.97f;
		private int displacement;
		private bool interpolate;

		private bool useFlow;

		private Texture2D[] textures = new Texture2D[TextureBufferingCount];

		private bool firstInit = true;
		private string urlToLoad;

		/// <summary>
		/// Frame to display, possibly fractional; the fraction becomes the blend amount. It is set
		/// by Seek or directly by VideoPlayerControl.
		/// </summary>
		public float targetVideoFrame;
		private AVHWDeviceType hwdeviceLoaded;

		private void Awake()
		{
			Initialize();

			var plane = GameObject.CreatePrimitive(PrimitiveType.Quad);
			plane.name = "VideoMesh";
			plane.layer = 9;

			Destroy(plane.GetComponent<MeshCollider>());

			VideoRenderer = plane.GetComponent<MeshRenderer>();
			plane.transform.parent = transform;

			this.VideoRenderer.material = new Material(Shader.Find("Sydenor/FrameInterpolation"));
		}

		private void Initialize()
		{
			if (firstInit)
			{
				FFmpegHelper.RegisterFFmpegBinaries();
				log.Info("FFmpeg libs folder: " + ffmpeg.RootPath);
				log.Info("FFmpeg version info: " + ffmpeg.av_version_info());

				firstInit = false;
			}
		}

		/// <summary>
		/// Runs from Update on the main thread after the decoding thread has met its first frame,
		/// because it creates the textures and sets material values. A hardware decoder delivers
		/// frames in its device format, so that format is the converter's source; the output is
		/// RGB24 at the decoded size.
		/// </summary>
		private void VideoPrepareAction()
		{
			var srcSize = vsd.DecodedFrameSize;

			var srcPF = (hwdeviceLoaded == AVHWDeviceType.AV_HWDEVICE_TYPE_NONE) ? vsd.PixelFormat : GetHWPixelFormat(hwdeviceLoaded);
			var dstSize = srcSize;
			var dstPF = AVPixelFormat.AV_PIX_FMT_RGB24;

			log.Info($"First frame decoded w:{vsd.DecodedFrameSize.x} h:{vsd.DecodedFrameSize.y}");

			vfc = new VideoFrameConverter(srcSize, srcPF, dstSize, dstPF);

			for (int i = 0; i < TextureBufferingCount; i++)
			{
				textures[i] = new Texture2D(vsd.DecodedFrameSize.x, vsd.DecodedFrameSize.y, TextureFormat.RGB24, false, false);
				textures[i].wrapMode = TextureWrapMode.Clamp;
			}

			vfc.textures = textures;
			// Cleared once the converter is there: a frame decoded before would start a second one.
			needPrepare = false;

			// Only the listed encoded widths get optical flow. Each sets a smaller video width and
			// a displacement for the shader, so videoResolution and textureResolution then differ.
			// Any other width shows the whole frame without flow.
			int width = vsd.FrameSize.x;
			switch (width)
			{
				case 1688:
					videoResolution = new Vector2Int(1280, vsd.DecodedFrameSize.y);
					this.displacement = 40;
					this.HasOpticalFlow = true;
					break;
				case 2528:
					videoResolution = new Vector2Int(1920, vsd.DecodedFrameSize.y);
					this.displacement = 64;
					this.HasOpticalFlow = true;
					break;
				case 3372:
					videoResolution = new Vector2Int(2560, vsd.DecodedFrameSize.y);
					this.displacement = 128;
					this.HasOpticalFlow = true;
					break;
				case 1264:
					videoResolution = new Vector2Int(960, vsd.DecodedFrameSize.y);
					this.HasOpticalFlow = true;
					this.displacement = 32;
					break;
				default:
					videoResolution = new Vector2Int(vsd.DecodedFrameSize.x, vsd.DecodedFrameSize.y);
					this.HasOpticalFlow = false;
					break;
			}

			textureResolution = vsd.DecodedFrameSize;
			VideoRenderer.material.SetVector(ShaderID.textureResolution, new Vector2(vsd.DecodedFrameSize.x, vsd.DecodedFrameSize.y));
			VideoRenderer.material.SetVector(ShaderID.videoResolution, new Vector2(videoResolution.x, videoResolution.y));
			VideoRenderer.material.SetVector(ShaderID.screenResolution, new Vector2(Screen.width, Screen.height));
			VideoRenderer.material.SetInt(ShaderID.flip, 1);
			VideoRenderer.material.SetInt(ShaderID.displacement, displacement);

			SetShaderKeywords();

			// Both start on only for optical-flow videos; LateUpdate overrides them every frame.
			Interpolate = UseFlow = HasOpticalFlow;
		}

		private struct ShaderKeyword
		{
			public static string interpolate = "INTERPOLATE";
			public static string useFlow = "USE_FLOW";
		}

		private void StartDecoding(string url)
		{
			videoUrlToDecode = url;
			if (SystemInfo.operatingSystem.ToLower().StartsWith("windows 7"))
				IsWin7 = true;
			decodingThread = new Thread(DecodingThreadRun);
			decodingThread.Start();
		}

		private AVHWDeviceType GetHWDevice()
		{
			return IsWin7 ? AVHWDeviceType.AV_HWDEVICE_TYPE_NONE : AVHWDeviceType.AV_HWDEVICE_TYPE_D3D11VA;
		}

		private void DecodingThreadRun()
		{
			// Waits for an earlier thread that was told to stop; that thread sets stopped back to
			// false after disposing its decoder.
			needPrepare = false;
			while (stopped)
				Thread.Sleep(1);

			// StopVideo clears the field on the main thread, also while a stream is still opening.
			var url = videoUrlToDecode;
			if (string.IsNullOrEmpty(url))
				return;

			// The first attempt uses D3D11VA unless running on Windows 7; a failure retries once
			// without hardware acceleration.
			hwdeviceLoaded = GetHWDevice();

			try
			{
				log.Info($"loading hwdecoder:{hwdeviceLoaded}...");
				vsd = new VideoStreamDecoder(url, hwdeviceLoaded);
				log.Info($"loaded hwdecoder:{hwdeviceLoaded} video size w:{vsd.FrameSize.x} h:{vsd.FrameSize.y}");
			}
			catch (Exception ex)
			{
				vsd = null;
				log.Info(ex, $"Canot load decoder {hwdeviceLoaded}");
			}

			if (vsd == null && hwdeviceLoaded != AVHWDeviceType.AV_HWDEVICE_TYPE_NONE)
			{
				try
				{
					hwdeviceLoaded = AVHWDeviceType.AV_HWDEVICE_TYPE_NONE;
					log.Info($"loading hwdecoder without hw acceleration...");
					vsd = new VideoStreamDecoder(url, hwdeviceLoaded);
					log.Info($"loaded hwdecoder:{hwdeviceLoaded} video size w:{vsd.FrameSize.x} h:{vsd.FrameSize.y}");
				}
				catch (Exception ex)
				{
					vsd = null;
					log.Info(ex, $"Canot load decoder {hwdeviceLoaded}");
					// A stop that came while the decoder was loading is done.
					stopped = false;
					return;
				}
			}

			if (vsd == null)
			{
				stopped = false;
				return;
			}

			log.Info("codec name: " + vsd.CodecName);

			vsd.GetContextInfo().ToList().ForEach(x => log.Info(x.Key + " = " + x.Value));

			// Decode runs in a tight loop and returns without work while paused, while the buffer
			// is full, or while the main thread is preparing.
			while (!stopped)
				Decode();

			vsd.Dispose();
			// No converter when no frame was ever decoded (a file cut short).
			vfc?.Dispose();
			vsd = null;
			vfc = null;
			stopped = false;
		}

		/// <summary>
		/// The converter is given the new frame so its buffer restarts from there.
		/// </summary>
		private void Seek(int frame)
		{
			vsd.Seek(frame);
			vfc.ResetAfterSeek(frame);
		}

		private void DecodeNextFrame()
		{
			// While needPrepare is set no frame is decoded, so this thread idles until
			// VideoPrepareAction has built the converter.
			if (vsd == null || needPrepare) return;
			if (vsd.TryDecodeNextFrame(out var frame))
			{
				// The first decoded frame is dropped; it only signals the main thread to build the
				// converter and textures.
				if (vfc == null)
				{
					needPrepare = true;
					return;
				}
				vfc.Convert(frame, vsd.FrameIndex);
			}
		}
		/// <summary>
		/// D3D11VA, DXVA2 and VideoToolbox all map to NV12; unlisted devices map to no format.
		/// </summary>
		private static AVPixelFormat GetHWPixelFormat(AVHWDeviceType hWDevice)
		{
			switch (hWDevice)
			{
				case AVHWDeviceType.AV_HWDEVICE_TYPE_NONE:
					return AVPixelFormat.AV_PIX_FMT_NONE;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_VDPAU:
					return AVPixelFormat.AV_PIX_FMT_VDPAU;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_CUDA:
					return AVPixelFormat.AV_PIX_FMT_CUDA;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_VAAPI:
					return AVPixelFormat.AV_PIX_FMT_VAAPI_VLD;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_DXVA2:
					return AVPixelFormat.AV_PIX_FMT_NV12;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_QSV:
					return AVPixelFormat.AV_PIX_FMT_QSV;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_VIDEOTOOLBOX:
					return AVPixelFormat.AV_PIX_FMT_NV12;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_D3D11VA:
					return AVPixelFormat.AV_PIX_FMT_NV12;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_DRM:
					return AVPixelFormat.AV_PIX_FMT_DRM_PRIME;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_OPENCL:
					return AVPixelFormat.AV_PIX_FMT_OPENCL;
				case AVHWDeviceType.AV_HWDEVICE_TYPE_MEDIACODEC:
					return AVPixelFormat.AV_PIX_FMT_MEDIACODEC;
				default:
					return AVPixelFormat.AV_PIX_FMT_NONE;
			}
		}

		private void OpenVideoUrl(string videoUrl)
		{
			// Opening clears pause. A running decoder is told to stop first, and the new thread
			// waits until the old one has finished.
			paused = false;
			if (!stopped && decodingThread != null)
			{
				((IVideoPlayer)this).StopVideo();
			}

			StartDecoding(videoUrl);
		}

		VideoFrameConverter vfc;
		IVideoStreamDecoder vsd;

		Thread decodingThread;

		private unsafe void SetupLogging()
		{
			ffmpeg.av_log_set_level(ffmpeg.AV_LOG_VERBOSE);
			av_log_set_callback_callback logCallback = (p0, level, format, vl) =>
			{
				// Messages above the current FFmpeg level are dropped; the rest are formatted with
				// their prefix into a stack buffer and logged.
				if (level > ffmpeg.av_log_get_level()) return;

				var lineSize = 1024;
				var lineBuffer = stackalloc byte[lineSize];
				var printPrefix = 1;
				ffmpeg.av_log_format_line(p0, level, format, vl, lineBuffer, lineSize, &printPrefix);
				var line = Marshal.PtrToStringAnsi((IntPtr)lineBuffer);
				log.Info(line);
			};

			ffmpeg.av_log_set_callback(logCallback);
		}

		private float lastUpdateFpsTime;
		private float lastUpdateFpsFrame;
		private float fps;
		

		/// <summary>
		/// Blend factor: the fractional part of targetVideoFrame when that frame is behind the
		/// newest decoded one, else 1. Target 9.4 with newest frame 12 gives 0.4.
		/// </summary>
		private float Shift => targetVideoFrame < vfc.CurrentFrameIndex ? targetVideoFrame - (int)targetVideoFrame : 1.0f;

		void Update()
		{
			if (!string.IsNullOrEmpty(urlToLoad))
			{
				OpenVideoUrl(urlToLoad);
				urlToLoad = null;
			}

			if(needPrepare) VideoPrepareAction();
		}

		/// <summary>
		/// One step per call: fill the buffer until it is ready, seek to target + 1 when the target
		/// is over 150 frames away, hold while the decoder is TextureBufferingCount - 1 frames past
		/// the target, else decode a frame unless paused. Target 9.4 with newest frame 13 holds,
		/// since 13 &gt;= 9 + 4.
		/// </summary>
		public void Decode()
		{
			if (vfc == null || vfc.IsBufferReady == false)
			{
				DecodeNextFrame();
			}
			else if (Math.Abs(targetVideoFrame - vfc.CurrentFrameIndex) > 150f)
			{
				Seek((int)targetVideoFrame + 1);
			}
			else if (vfc.CurrentFrameIndex >= (int)targetVideoFrame + TextureBufferingCount - 1)
			{
				// Pause decoding
			}
			else if (!paused)
			{
				DecodeNextFrame();
			}
		}

		private void LateUpdate()
		{
			if (vfc == null || stopped) return;
			if (vfc.IsBufferReady == false) return;

			// Estimating playback frames per second
			if (Time.time - lastUpdateFpsTime > 0.5f)
			{
				// Target frames passed per second over at least half a second; samples outside 0
				// to 500, such as after a backward jump, are discarded.
				float sample = (targetVideoFrame - lastUpdateFpsFrame) / (Time.time - lastUpdateFpsTime);
				if (sample >= 0 && sample < 500) fps = sample;

				lastUpdateFpsFrame = targetVideoFrame;
				lastUpdateFpsTime = Time.time;
			}

            // The shown frame is the one after the target's integer part, so it can blend back
            // toward its predecessor. main means the decoder has not reached it yet, and the
            // newest buffer is shown unblended.
            int currentBufferIndex = ((int)targetVideoFrame + 1);

			bool main = vfc.CurrentFrameIndex < currentBufferIndex;
            // Counts back from the newest slot. With newest frame 12 in slot 2 and target 9.4,
            // frame 10 sits in slot (2 - 2) % 5 = 0. A C# remainder can be negative, hence the
            // correction below.
            if (vfc.CurrentFrameIndex >= currentBufferIndex)
                currentBufferIndex = (vfc.CurrentBufferIndex - (vfc.CurrentFrameIndex - currentBufferIndex)) % TextureBufferingCount;
            else
                currentBufferIndex = vfc.CurrentBufferIndex;
            if (currentBufferIndex < 0)
                currentBufferIndex += TextureBufferingCount;

			float shift = Shift;

			// Only fps < 30
			if (!main && fps < 30)
			{
				// Flow and blending happen only when the frame is already buffered and playback is
				// below 30 frames per second.
				UseFlow = videoResolution != textureResolution;
				shift = Mathf.Clamp01(shift);
				VideoRenderer.material.SetFloat(ShaderID.shift, Mathf.Clamp01(shift));
			}
			else
			{
				UseFlow = false;
			}

			if (!main && fps < 30)
			{
                // Same wrap as above: slot 0 gives previous slot 4.
                var previousBufferIndex = (currentBufferIndex - 1) % TextureBufferingCount;
                if (previousBufferIndex < 0)
                    previousBufferIndex += TextureBufferingCount;
                
                vfc.ConvertTextures(currentBufferIndex, previousBufferIndex);
                

				Interpolate = true;
				VideoRenderer.material.SetTexture(ShaderID.currentFrame, textures[currentBufferIndex]);
				VideoRenderer.material.SetTexture(ShaderID.previousFrame, textures[previousBufferIndex]);
			}
			else
			{
				Interpolate = false;
				// -1 asks for the current slot only, and both shader inputs get the same texture.
				vfc.ConvertTextures(currentBufferIndex, -1);
				VideoRenderer.material.SetTexture(ShaderID.currentFrame, textures[currentBufferIndex]);
				VideoRenderer.material.SetTexture(ShaderID.previousFrame, textures[currentBufferIndex]);
			}
		}


		public bool Initialized => vfc != null && !needPrepare;

		float IVideoPlayer.CurrentFrame
		{
			get
			{
				// Reports 0 until the buffer is ready. A target more than TextureBufferingCount
				// frames past the decoded position reports that position instead.
				if (vfc == null || vfc.IsBufferReady == false) return 0;

				if (targetVideoFrame <= vfc.CurrentFrameIndex + TextureBufferingCount)
					return targetVideoFrame;
				return vfc.CurrentFrameIndex;
			}
		}

		float IVideoPlayer.FrameRate => FrameRateForSydenorH264Videos;

		/// <summary>
		/// Measured frames per second divided by the fixed 29.97.
		/// </summary>
		float IVideoPlayer.PlaybackSpeed => fps / FrameRateForSydenorH264Videos;

		bool IVideoPlayer.IsPaused => paused;

		bool IVideoPlayer.IsSeeking => false;
		private bool paused;

		private void SetShaderKeywords()
		{
			// Interpolation
			if (Interpolate) VideoRenderer.material.EnableKeyword(ShaderKeyword.interpolate);
			else VideoRenderer.material.DisableKeyword(ShaderKeyword.interpolate);
			// Optical flow
			if (UseFlow && videoResolution != textureResolution) VideoRenderer.material.EnableKeyword(ShaderKeyword.useFlow);
			else VideoRenderer.material.DisableKeyword(ShaderKeyword.useFlow);
		}

		void IVideoPlayer.OpenVideo(string videoUrl)
		{
			urlToLoad = videoUrl;
		}

		void IVideoPlayer.Resume()
		{
			this.paused = false;
		}

		void IVideoPlayer.Pause()
		{
			this.paused = true;
		}

		void IVideoPlayer.StopVideo()
		{
			videoUrlToDecode = null;
			if (decodingThread != null && decodingThread.IsAlive)
			{
				// The thread is only told to stop, not joined. It disposes its own decoder, and
				// the next OpenVideo waits on stopped. A thread that has ended has nothing to stop.
				stopped = true;
				decodingThread = null;
			}

			foreach (var texture in textures)
			{
				GameObjectExtensions.Destroy(texture, false);
			}
		}

		bool IVideoPlayer.SetPlaybackSpeed(float playbackSpeed)
		{
			return true;
		}

		bool IVideoPlayer.Seek(long frame, bool force)
		{
			// Only moves the target; the decoding thread seeks once the gap exceeds 150 frames.
			this.targetVideoFrame = (int)frame;
			return true;
		}

		private string videoUrlToDecode;
		private bool needPrepare;
		bool IsWin7;

		bool stopped = false;
	}
}
