using System;
using System.Runtime.InteropServices;

namespace FM.IceLink.Vpx
{
	/// <summary>
	/// Encapsulates base IceLink native operations.
	/// </summary>
	internal class Native : FM.IceLink.Native
	{
		/// <summary>
		/// The DLL name.
		/// </summary>
		protected const string DllName = "libvpxfm";

		/// <summary>
		/// The native decoder state.
		/// </summary>
		private IntPtr _decoderState;

		/// <summary>
		/// The native encoder state.
		/// </summary>
		private IntPtr _encoderState;

		/// <summary>
		/// Whether to use VP9. By default, this is false, which means VP8 will be used.
		/// </summary>
		private bool _isVP9 = false;

		/// <summary>
		/// Whether this is an encoder or not. If not, it is a decoder.
		/// </summary>
		private bool _isEncoder = false;

		#region Encoder Wrappers

		/// <summary>
		/// Creates an encoder.
		/// </summary>
		/// <param name="alloc_callback">The allocator callback.</param>
		/// <param name="release_callback">The release callback.</param>
		/// <param name="error_log_callback">The error log callback.</param>
		/// <param name="debug_log_callback">The debug log callback.</param>
		/// <returns>An encoder state.</returns>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderCreate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr VpxFMEncoderCreate(AllocCallbackDelegate alloc_callback, ReleaseCallbackDelegate release_callback, ErrorLogCallbackDelegate error_log_callback, DebugLogCallbackDelegate debug_log_callback);

		/// <summary>
		/// Destroys an encoder.
		/// </summary>
		/// <param name="state">An encoder state.</param>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderDestroy", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern void vpxfm_encoder_destroy(IntPtr state);

		/// <summary>
		/// Encodes I420 to VP8.
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="plane_datas">The plane datas.</param>
		/// <param name="plane_strides">The plane strides.</param>
		/// <param name="plane_indexes">The plane indexes.</param>
		/// <param name="plane_lengths">The plane lengths.</param>
		/// <param name="encoded_length">The encoded length.</param>
		/// <returns>The VP8 encoded data.</returns>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderEncodei420", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr vpxfm_encoder_encode_i420(IntPtr state, int width, int height, IntPtr[] plane_datas, int[] plane_strides, int[] plane_indexes, int[] plane_lengths, int[] encoded_length);

		/// <summary>
		/// Gets whether to force key frames or not. 
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <returns>Whether to force key frames or not.</returns>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderGetForceKeyFrame", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern int vpxfm_encoder_get_force_key_frame(IntPtr state);

		/// <summary>
		/// Sets whether to force key frames or not. 
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <param name="force_key_frame">Whether to force key frames or not.</param>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderSetForceKeyFrame", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern void vpxfm_encoder_set_force_key_frame(IntPtr state, int force_key_frame);

		/// <summary>
		/// Gets the encoder bitrate in kilobits per second.
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <returns>The encoder bitrate in kilobits per second.</returns>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderGetBitrate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern int vpxfm_encoder_get_bitrate(IntPtr state);

		/// <summary>
		/// Sets the encoder bitrate in kilobits per second.
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <param name="bitrate">The encoder bitrate in kilobits per second.</param>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderSetBitrate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern void vpxfm_encoder_set_bitrate(IntPtr state, int bitrate);

		/// <summary>
		/// Gets the encoder quality (0-100).
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <returns>The encoder quality (0-100).</returns>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderGetQuality", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern double vpxfm_encoder_get_quality(IntPtr state);

		/// <summary>
		/// Sets the encoder quality (0-100).
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <param name="quality">The encoder quality (0-100).</param>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderSetQuality", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern void vpxfm_encoder_set_quality(IntPtr state, double quality);

		/// <summary>
		/// Sets whether or not to use VP9.
		/// </summary>
		/// <param name="state">An encoder state.</param>
		/// <param name="setVP9">Whether or not to use VP9.</param>
		[DllImport(DllName, EntryPoint = "VpxFMEncoderSetVP9", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern void VpxFMEncoderSetVP9(IntPtr state, int setVP9);

		#endregion

		#region Decoder Wrappers

		/// <summary>
		/// Creates a decoder.
		/// </summary>
		/// <param name="alloc_callback">The allocator callback.</param>
		/// <param name="release_callback">The release callback.</param>
		/// <param name="error_log_callback">The error log callback.</param>
		/// <param name="debug_log_callback">The debug log callback.</param>
		/// <returns>A decoder state.</returns>
		[DllImport(DllName, EntryPoint = "VpxFMDecoderCreate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr VpxFMDecoderCreate(AllocCallbackDelegate alloc_callback, ReleaseCallbackDelegate release_callback, ErrorLogCallbackDelegate error_log_callback, DebugLogCallbackDelegate debug_log_callback);

		/// <summary>
		/// Destroys a decoder.
		/// </summary>
		/// <param name="state">A decoder state.</param>
		[DllImport(DllName, EntryPoint = "VpxFMDecoderDestroy", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern void vpxfm_decoder_destroy(IntPtr state);

		/// <summary>
		/// Decodes VP8 into I420.
		/// </summary>
		/// <param name="state">A decoder state.</param>
		/// <param name="encoded_data">The encoded data.</param>
		/// <param name="encoded_length">The encoded length.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="plane_strides">The plane strides.</param>
		/// <param name="plane_indexes">The plane indexes.</param>
		/// <param name="plane_lengths">The plane lengths.</param>
		/// <param name="plane_count">The plane count.</param>
		/// <returns>I420 planar data.</returns>
		[DllImport(DllName, EntryPoint = "VpxFMDecoderDecode", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr vpxfm_decoder_decode(IntPtr state, IntPtr encoded_data, int encoded_length, int[] width, int[] height, int[] plane_strides, int[] plane_indexes, int[] plane_lengths, int[] plane_count);

		/// <summary>
		/// Gets whether the decoder needs a keyframe.
		/// </summary>
		/// <param name="state">A decoder state.</param>
		/// <returns>Whether the decoder needs a keyframe.</returns>
		[DllImport(DllName, EntryPoint = "VpxFMDecoderGetNeedsKeyFrame", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern int vpxfm_decoder_get_needs_key_frame(IntPtr state);

		/// <summary>
		/// Sets whether the decoder needs a keyframe.
		/// </summary>
		/// <param name="state">A decoder state.</param>
		/// <param name="needs_key_frame">Whether the decoder needs a keyframe.</param>
		[DllImport(DllName, EntryPoint = "VpxFMDecoderSetNeedsKeyFrame", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern void vpxfm_decoder_set_needs_key_frame(IntPtr state, int needs_key_frame);

		/// <summary>
		/// Sets whether or not to use VP9.
		/// </summary>
		/// <param name="state">A decoder state.</param>
		/// <param name="setVP9">Whether or not to use VP9.</param>
		[DllImport(DllName, EntryPoint = "VpxFMDecoderSetVP9", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		private static extern void VpxFMDecoderSetVP9(IntPtr state, int setVP9);

		#endregion

		/// <summary>
		/// Initializes a new instance that wraps native operations.
		/// </summary>
		/// <param name="encoder">Whether this wrapper is for an encoder or not.</param>
		public Native(bool encoder)
		{
			// Recorded before either native state is created so the Codec setter later knows which
			// native SetVP9 call to route to.
			_isEncoder = encoder;

			// Exactly one of the two native states is ever created; the other stays IntPtr.Zero,
			// so encoder-only members on a decoder instance (and the reverse) pass a null state to
			// native code.
			if (encoder)
			{
				// The static callbacks hand the native library its allocator, release and logging
				// hooks; buffers it returns are later taken over through PullBuffer.
				_encoderState = VpxFMEncoderCreate(Native.AllocCallback, Native.ReleaseCallback, Native.ErrorLogCallback, Native.DebugLogCallback);
				_decoderState = IntPtr.Zero;
				// A zero handle means native creation failed; throwing here keeps every later call
				// from running against a null state.
				if (_encoderState == IntPtr.Zero)
				{
					throw new Exception("Could not create VPX encoder.");
				}
			}
			else
			{
				_encoderState = IntPtr.Zero;
				_decoderState = VpxFMDecoderCreate(Native.AllocCallback, Native.ReleaseCallback, Native.ErrorLogCallback, Native.DebugLogCallback);
				if (_decoderState == IntPtr.Zero)
				{
					throw new Exception("Could not create VPX decoder.");
				}
			}
		}

		/// <summary>
		/// Gets whether the decoder needs a keyframe. 
		/// </summary>
		public bool NeedsKeyFrame
		{
			get
			{
				// The native side reports flags as ints; any non-zero value counts as true.
				return vpxfm_decoder_get_needs_key_frame(_decoderState) == 0 ? false : true;
			}
			set
			{
				vpxfm_decoder_set_needs_key_frame(_decoderState, value == false ? 0 : 1);
			}
		}

		/// <summary>
		/// Gets whether to force key frames or not. 
		/// </summary>
		public bool ForceKeyFrame
		{
			get
			{
				return vpxfm_encoder_get_force_key_frame(_encoderState) == 0 ? false : true;
			}
			set
			{
				vpxfm_encoder_set_force_key_frame(_encoderState, value == false ? 0 : 1);
			}
		}

		/// <summary>
		/// Gets or sets the Codec used for encoding and decoding.
		/// </summary>
		public FM.IceLink.Vpx.Codec Codec
		{
			get
			{
				return _isVP9 ? FM.IceLink.Vpx.Codec.Vp9 : FM.IceLink.Vpx.Codec.Vp8;
			}
			set
			{
				// Any value other than Vp9, including an undefined enum value, selects VP8.
				bool vp9 = (value == FM.IceLink.Vpx.Codec.Vp9);
				_isVP9 = vp9;
				// Only the state that was created in the constructor receives the codec change.
				if (_isEncoder)
				{
					VpxFMEncoderSetVP9(_encoderState, vp9 == false ? 0 : 1);
				}
				else
				{
					VpxFMDecoderSetVP9(_decoderState, vp9 == false ? 0 : 1);
				}
			}
		}

		/// <summary>
		/// Gets the encoder bitrate in kilobits per second.
		/// </summary>
		public int Bitrate
		{
			get
			{
				return vpxfm_encoder_get_bitrate(_encoderState);
			}
			set
			{
				vpxfm_encoder_set_bitrate(_encoderState, value);
			}
		}

		/// <summary>
		/// Gets the encoder quality (0-100).
		/// </summary>
		public double Quality
		{
			get
			{
				return vpxfm_encoder_get_quality(_encoderState);
			}
			set
			{
				vpxfm_encoder_set_quality( _encoderState, value);
			}
		}

		/// <summary>
		/// Destroys this wrapper.
		/// </summary>
		public void Destroy()
		{
			// Each handle is zeroed after release, so calling Destroy twice never frees a native
			// state twice.
			if (IntPtr.Zero != _encoderState)
			{
				vpxfm_encoder_destroy(_encoderState);
				_encoderState = IntPtr.Zero;
			}
			if (IntPtr.Zero != _decoderState)
			{
				vpxfm_decoder_destroy(_decoderState);
				_decoderState = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Encodes I420 to VP8.
		/// </summary>
		/// <param name="buffer">The I420 buffer.</param>
		/// <param name="outputFormat">The output buffer format.</param>
		/// <returns>A VP8 buffer.</returns>
		public VideoBuffer Encode(VideoBuffer buffer, VideoFormat outputFormat)
		{
			// The handle array is sized before the try block so the finally loop can release
			// whatever handles were pinned, even when an exception stops the loop partway.
			int count = buffer.DataBuffers.Length;
			GCHandle[] pinnedDataBuffers = new GCHandle[count];
			try
			{
				// The native encoder takes fixed four-slot plane arrays; a buffer with more than
				// four data buffers would overrun them, and unused slots stay zero.
				IntPtr[] plane_datas = new IntPtr[4];
				int[] plane_strides = new int[4];
				int[] plane_indexes = new int[4];
				int[] plane_lengths = new int[4];
				for (int i = 0; i < buffer.DataBuffers.Length; i++)
				{
					//get data buffer
					DataBuffer dataBuffer = buffer.DataBuffers[i];

					//pin it
					GCHandle pinnedDataBuffer = GCHandle.Alloc(dataBuffer.Data, GCHandleType.Pinned);
					// Storing the handle right away lets the finally block unpin it if a later
					// step in this iteration throws.
					pinnedDataBuffers[i] = pinnedDataBuffer;

					//set plane data
					plane_datas[i] = pinnedDataBuffer.AddrOfPinnedObject();
					plane_strides[i] = buffer.Strides[i];
					plane_indexes[i] = dataBuffer.Index;
					plane_lengths[i] = dataBuffer.Length;
				}
				int[] encoded_length = new int[1];
				IntPtr encoded_data = vpxfm_encoder_encode_i420(_encoderState, buffer.Width, buffer.Height, plane_datas, plane_strides, plane_indexes, plane_lengths, encoded_length);
				// A zero pointer means the encoder produced no output for this frame; the method
				// then falls through and returns null.
				if (encoded_data != IntPtr.Zero)
				{
					// PullBuffer copies the native result into a managed DataBuffer; the caller
					// frees it after raising the frame.
					VideoBuffer outputFrame = new VideoBuffer(buffer.Width, buffer.Height, this.PullBuffer(encoded_data), outputFormat);
					return outputFrame;
				}
			}
			finally
			{
				// Handles left at their default value were never allocated and throw on Free, so
				// each release is guarded and one failure never skips the rest.
				foreach (GCHandle pinnedDataBuffer in pinnedDataBuffers)
				{
					try
					{
						pinnedDataBuffer.Free();
					}
					catch { }
				}
			}
			return null;
		}

		/// <summary>
		/// Decodes VP8 to I420.
		/// </summary>
		/// <param name="encodedFrame">The VP8 buffer.</param>
		/// <param name="outputFormat">The output buffer format.</param>
		/// <returns>An I420 buffer.</returns>
		public VideoBuffer Decode(VideoBuffer encodedFrame, VideoFormat outputFormat)
		{
			// Only the first data buffer is decoded; an encoded frame is expected to hold one
			// contiguous buffer.
			GCHandle pinnedEncodedData = GCHandle.Alloc(encodedFrame.DataBuffers[0].Data, GCHandleType.Pinned);
			try
			{
				//pass the input buffer to the engine
				IntPtr pinnedEncodedDataPtr = pinnedEncodedData.AddrOfPinnedObject();
				int[] outputFrameWidth = new int[1];
				int[] outputFrameHeight = new int[1];
				int[] outputFrameStrides = new int[4];
				int[] outputFramePlaneIndexes = new int[4];
				int[] outputFramePlaneLengths = new int[4];
				int[] outputPlaneCount = new int[1];
				// Unlike Encode, the plane offset is added to the pinned address here, because the
				// native decoder takes a single pointer and length. Example: base 0x1000 with
				// Index 12 passes 0x100C.
				IntPtr dataPtr = vpxfm_decoder_decode(_decoderState, (IntPtr)(((long)pinnedEncodedDataPtr) + ((long)encodedFrame.DataBuffers[0].Index)), encodedFrame.DataBuffers[0].Length, outputFrameWidth, outputFrameHeight, outputFrameStrides, outputFramePlaneIndexes, outputFramePlaneLengths, outputPlaneCount);
				if (dataPtr != IntPtr.Zero)
				{
					int outputWidth = outputFrameWidth[0];
					int outputHeight = outputFrameHeight[0];
					// Sized for four slots to match the native output arrays, while only the first
					// plane-count entries get filled.
					int[] strides = new int[outputFrameStrides.Length];
					DataBuffer dataBuffer = this.PullBuffer(dataPtr);
					int outputPlaneCount2 = outputPlaneCount[0];
					DataBuffer[] planeBuffers = new DataBuffer[outputPlaneCount2];
					int planeBuffersIndex = 0;
					for (int planeIndex = 0; planeIndex < outputPlaneCount2; planeIndex++)
					{
						strides[planeIndex] = outputFrameStrides[planeIndex];
						// Planes sit back to back in the returned block. Example: lengths 76800,
						// 19200 and 19200 give offsets 0, 76800 and 96000.
						planeBuffers[planeIndex] = dataBuffer.Subset(planeBuffersIndex, outputFramePlaneLengths[planeIndex]);
						planeBuffersIndex += outputFramePlaneLengths[planeIndex];
					}
					VideoBuffer outputFrame = new VideoBuffer(outputWidth, outputHeight, planeBuffers, outputFormat);
					outputFrame.Strides = strides;
					return outputFrame;
				}
				else
				{
					// A null result means the decoder could not produce a picture, so it flags for
					// a keyframe; the caller checks this flag after every decode and sends a PLI.
					this.NeedsKeyFrame = true;
				}
			}
			catch (Exception ex)
			{
				Log.Error("Decode failed with exception. Attempting to recover with keyframe request.", ex);
				// Exceptions are swallowed and turned into a keyframe request, so a bad frame ends
				// with null instead of stopping the pipeline.
				this.NeedsKeyFrame = true;
			}
			finally
			{
				try
				{
					pinnedEncodedData.Free();
				}
				catch { }
			}
			return null;
		}
	}
}
