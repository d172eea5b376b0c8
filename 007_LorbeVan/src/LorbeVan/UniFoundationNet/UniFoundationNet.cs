/*
 * Named integer codes for status results, color and image formats, processing modes, Bayer
 * patterns, and flip, alignment, byte-order and stop options. Every type is an enum with
 * explicitly assigned values, so each member keeps its number even if the declarations are
 * reordered. Several enums give one value two names.
 */
namespace LorbeVan.UniFoundationNet {
	/// <summary>
	/// Backed by uint so that its single member can hold 4294967295, which exceeds int.MaxValue.
	/// </summary>
	public enum enUniDefinitions : uint {
		AllCameras = 4294967295u,
	}

	public enum enUniEndianness : int {
		Last = 255,
		Big = 1,
		Little = 0,
	}

	public enum enUniProcessingMode : int {
		Raw12ToBGR16_CC = 30,
		Raw12ToBGR16 = 29,
		Raw12ToBGR_CC = 28,
		Raw12ToBGR = 27,
		Packed12BitTo16Bit = 26,
		Packed12BitTo8Bit = 25,
		IRaw8CYGMToMono = 24,
		IRaw8CYGMToBGR_Bin = 23,
		IRaw8CYGMToBGR_3x3 = 22,
		IRaw8CYGMToBGR = 21,
		InterlacedToProgressive = 20,
		Raw16ToY16_CC = 19,
		Raw16ToY16 = 18,
		Raw16ToBGR16_CC = 17,
		Raw16ToBGR16 = 16,
		Raw16ToBGR = 15,
		Y16ToY8_MMX = 14,
		Y16ToY8 = 13,
		Y16ToBGR = 12,
		Raw8ToY8_CC = 11,
		Raw8ToY8 = 10,
		Raw8ToBGR_CC = 9,
		Raw8ToBGR_IntLCAAV = 8,
		Raw8ToBGR_IntLCAA = 7,
		Raw8ToBGR_IntYUV422 = 6,
		Raw8ToBGR_3x3 = 5,
		Raw8ToBGR_mono = 4,
		Raw8ToBGR = 3,
		RGB8ToBGR = 2,
		YUV422ToBGR = 1,
		YUV411ToBGR = 0,
	}

	/// <summary>
	/// Values 3 and 4 have no name, so casting either one yields an undefined enum value whose
	/// ToString is just the digit.
	/// </summary>
	public enum enUniSimpleImageFormat : int {
		Mono16Rec709 = 8,
		Mono16Rec601 = 7,
		BGR48 = 9,
		UYVY = 6,
		BGRA32 = 2,
		BGR24 = 1,
		MonoRec709 = 5,
		MonoRec601 = 0,
	}

	/// <summary>
	/// Backed by uint because the error codes exceed int.MaxValue; cast to int, API_ERROR becomes
	/// -2013265920. Only OK is zero, and MORE_DATA is small, so it lies outside the high error
	/// range.
	/// </summary>
	public enum enUniReturn : uint {
		FIREGRAB_ERROR = 2315255808u,
		UNDEFINED = 4294967295u,
		COMMAND_ABORTED = 2281701406u,
		MORE_DATA = 234u,
		API_ALREADY_INITIALIZED = 2281701405u,
		CAMERA_TIMEOUT = 2281701404u,
		NOT_ALLOWED_IN_THIS_MODE = 2281701403u,
		OUT_OF_MEMORY = 2281701402u,
		INSUFFICIENT_RESOURCES = 2281701401u,
		INVALID_SETTINGS = 2281701400u,
		CAMERA_BUSY = 2281701399u,
		GRAB_NOT_INITIALIZED = 2281701398u,
		API_NOT_INITIALIZED = 2281701397u,
		INVALID_FEATURECAPABILITY = 2281701396u,
		FEATURE_NOT_SUPPORTED = 2281701395u,
		FEATURE_NOT_IMPLEMENTED = 2281701394u,
		GARVIDEX_CAMERA_NOT_FOUND = 2281701393u,
		CAMERA_NOT_FOUND = 2281701392u,
		PARAMETER_INVALID_12 = 2281701389u,
		PARAMETER_INVALID_11 = 2281701388u,
		PARAMETER_INVALID_10 = 2281701387u,
		PARAMETER_INVALID_9 = 2281701386u,
		PARAMETER_INVALID_8 = 2281701385u,
		PARAMETER_INVALID_7 = 2281701384u,
		PARAMETER_INVALID_6 = 2281701383u,
		PARAMETER_INVALID_5 = 2281701382u,
		PARAMETER_INVALID_4 = 2281701381u,
		PARAMETER_INVALID_3 = 2281701380u,
		PARAMETER_INVALID_2 = 2281701379u,
		PARAMETER_INVALID_1 = 2281701378u,
		UNKNOWN_ERROR = 2281701377u,
		API_ERROR = 2281701376u,
		OK = 0u,
	}

	public enum enUniStopOption : int {
		Immediately = 1,
		DeliverAllPending = 0,
	}

	public enum enUniSISType : int {
		Pike = 2,
		Marlin = 1,
		NotPresent = 0,
	}

	public enum enUniRopMode : int {
		LinInterpol = 1,
		SrcCpy = 0,
	}

	public enum enUniAlignment : int {
		Last = 255,
		LSB = 1,
		MSB = 0,
	}

	/// <summary>
	/// Vertical is an alias of TopDown and Horizontal of LeftRight; Both is 3, equal to 1 | 2,
	/// though the enum has no Flags attribute.
	/// </summary>
	public enum enUniFlipMode : int {
		Both = 3,
		TopDown = 2,
		Vertical = 2,
		LeftRight = 1,
		Horizontal = 1,
		None = 0,
	}

	public enum enUniBayerPattern : int {
		LAST = 255,
		MGCY = 131,
		CYMG = 130,
		GMCY = 129,
		CYGM = 128,
		BGGR = 3,
		GRBG = 2,
		GBRG = 1,
		RGGB = 0,
		Auto = -1,
	}

	/// <summary>
	/// End and Last share 255, so ToString on that value may return either name.
	/// </summary>
	public enum enUniColorCode : int {
		End = 255,
		Last = 255,
		RGBA8 = 141,
		RAW12 = 136,
		SRGB12 = 135,
		SMono12 = 134,
		RGB12 = 133,
		Mono12 = 132,
		MonoB = 130,
		MonoG = 129,
		MonoR = 128,
		RAW16 = 10,
		RAW8 = 9,
		SRGB16 = 8,
		SMono16 = 7,
		RGB16 = 6,
		Mono16 = 5,
		RGB8 = 4,
		YUV444 = 3,
		YUV422 = 2,
		YUV411 = 1,
		Mono8 = 0,
	}
}
