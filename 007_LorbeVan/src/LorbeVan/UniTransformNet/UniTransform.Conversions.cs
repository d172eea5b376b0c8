/*
 * Wraps native pixel routines for System.Drawing bitmaps. Each wrapper checks the sizes and pixel
 * formats, locks the bitmap memory, and passes raw pointers, strides and counts to a Module1
 * routine. It then unlocks the bitmaps and turns any nonzero return code into a
 * UniTransformException. Short overloads fill in a default endianness, alignment or transport
 * format and forward to fuller overloads of the same name. Small helpers map a pixel format to
 * bits per pixel, give an 8bpp indexed image a gray palette, and check whether a GDI+ pixel format
 * matches a stream format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using LorbeVan.UniTransformNet;
using LorbeVan.UniFoundationNet;

namespace LorbeVan.UniTransformNet
{
	public partial class UniTransform
	{
		/// <summary>
		/// Converts a 24bpp RGB source into an 8bpp indexed destination of the same size, row by
		/// row; the first nonzero native code ends the loop and is thrown only after both bitmaps
		/// are unlocked.
		/// </summary>
		public static unsafe void RGB8ToY8(Bitmap Dst, Bitmap Src)
		{
			uint uiRet = 0;

			BitmapData BitmapDstData = null;
			BitmapData BitmapSrcData = null;

			if (Dst.Width != Src.Width || Dst.Height != Src.Height)
			{
				throw new UniTransformException("Source and Destination format missmatch ");
			}

			if (PixelFormat.Format8bppIndexed != Dst.PixelFormat)
			{
				throw new UniTransformException(0x88000002);
			}

			if (PixelFormat.Format24bppRgb != Src.PixelFormat)
			{
				throw new UniTransformException(0x88000003);
			}

			uiRet = 0;
			// One rectangle serves both locks because the checks above guarantee equal width and
			// height.
			Rectangle Rect = new Rectangle(0,0, Dst.Width, Dst.Height);

			BitmapDstData = Dst.LockBits(Rect,ImageLockMode.WriteOnly,Dst.PixelFormat);
			BitmapSrcData = Src.LockBits(Rect,ImageLockMode.ReadOnly,Src.PixelFormat);
			 
			// Converts one row of Width pixels per call, stepping each buffer by its own stride.
			for (int y = 0; y < Src.Height && 0 == uiRet; y++)
			{
				// The two strides differ. For a width of 10, the 8bpp destination row is padded to
				// 12 bytes, while the 30-byte RGB source row is padded to 32, since GDI+ rows are
				// 4-byte aligned.
				uiRet = (uint)Module1.UIT_RGB8ToY8((System.Byte*)BitmapDstData.Scan0.ToPointer() + y * BitmapDstData.Stride,
																	(System.Byte*)BitmapSrcData.Scan0.ToPointer() + y * BitmapSrcData.Stride,
                                                                   (System.UInt32)Src.Width);
			}

			// Unlocking happens before the return code is examined, so a failed conversion still
			// releases both bitmaps.
			Dst.UnlockBits(BitmapDstData);
			Src.UnlockBits(BitmapSrcData);

			if (0 != uiRet)
			{
				throw new UniTransformException(uiRet);
			}
		}

		/// <summary>
		/// Fills in big-endian byte order, MSB alignment and 0 for the last argument.
		/// </summary>
		public static void Y16ToBGR(Bitmap Dst, byte[] Src)
		{
			Y16ToBGR(Dst, Src, enUniEndianness.Big, enUniAlignment.MSB, 0);
		}

		/// <summary>
		/// In-place variant: the same locked buffer is passed as both destination and source.
		/// </summary>
		public static unsafe void InterlacedToProgressive(Bitmap SrcDst)
		{
			uint uiRet = 0;
			uint uiRowStride;
			BitmapData BitmapData = null;

			uiRet = 0;
			Rectangle Rect = new Rectangle(0, 0, SrcDst.Width, SrcDst.Height);

			BitmapData = SrcDst.LockBits(Rect, ImageLockMode.ReadWrite, SrcDst.PixelFormat);

			if (null == BitmapData)
			{
				throw new UniTransformException("error locking destination image");
			}

			// The native call gets only the stride and the row count, never the width or pixel
			// format, so the stride alone sets the bytes per row.
			uiRowStride = (uint)BitmapData.Stride;

			uiRet = (uint)Module1.UIT_InterlacedToProgressive((byte*)BitmapData.Scan0.ToPointer(),
				                                               (byte*)BitmapData.Scan0.ToPointer(),
				                                               uiRowStride, (uint)Rect.Height);
				        
			SrcDst.UnlockBits(BitmapData);

			if (0 != uiRet)
			{
				throw new UniTransformException(uiRet);
			}
		}

		/// <summary>
		/// Both bitmaps must match in format, width and height because one stride and one height
		/// describe both buffers.
		/// </summary>
		public static unsafe void InterlacedToProgressive(Bitmap Dst, Bitmap Src)
		{
			uint uiRet = 0;
			uint uiRowStride;
			BitmapData BitmapDstData = null;
			BitmapData BitmapSrcData = null;


			if (
				Src.PixelFormat != Dst.PixelFormat ||
				Src.Width != Dst.Width ||
				Src.Height != Dst.Height
			)
			{
				throw new UniTransformException(0x88000002);
			}

			uiRet = 0;
			Rectangle Rect = new Rectangle(0, 0, Dst.Width, Dst.Height);

			BitmapDstData = Dst.LockBits(Rect, ImageLockMode.ReadWrite, Dst.PixelFormat);

			if (null == BitmapDstData)
			{
				throw new UniTransformException("error locking destination image");
			}

			// This destination stride is passed for the source too, which holds because equal
			// format and width give equal strides.
			uiRowStride = (uint)BitmapDstData.Stride;

			BitmapSrcData = Src.LockBits(Rect, ImageLockMode.ReadOnly, Src.PixelFormat);
			if (null == BitmapSrcData)
			{
				throw new UniTransformException("error locking source image");
			}
			uiRet = (uint)Module1.UIT_InterlacedToProgressive((byte*)BitmapDstData.Scan0.ToPointer(), 
														(byte*)BitmapSrcData.Scan0.ToPointer(),
														uiRowStride, (uint)Rect.Height);
			
			Dst.UnlockBits(BitmapDstData);
			Src.UnlockBits(BitmapSrcData);

			if (0 != uiRet)
			{
				throw new UniTransformException(uiRet);
			}
		}

		/// <summary>
		/// Maps a GDI+ pixel format to its bits per pixel, for example Format24bppRgb to 24. Any
		/// format not listed, such as Format32bppRgb, gives 0.
		/// </summary>
		public static uint GetBitsPerPixel(PixelFormat pixel_format)
		{
			switch (pixel_format)
			{
				case PixelFormat.Format16bppArgb1555:
				case PixelFormat.Format16bppRgb555:
				case PixelFormat.Format16bppRgb565:
					return 16;

				case PixelFormat.Format16bppGrayScale:
					return 16;

				case PixelFormat.Format1bppIndexed:
					return 1;

				case PixelFormat.Format24bppRgb:
					return 24;

				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format32bppPArgb:
					return 32;

				case PixelFormat.Format48bppRgb:
					return 48;

				case PixelFormat.Format64bppArgb:
				case PixelFormat.Format64bppPArgb:
					return 64;

				case PixelFormat.Format8bppIndexed:
					return 8;

				default:
					return 0;
			}
		}

		/// <summary>
		/// Writes a linear gray ramp, so entry i becomes (i, i, i): index 0 is black and index 255
		/// is white in a 256-entry palette.
		/// </summary>
		public static void MakeGrayScalePalette(Bitmap Image)
		{

			if (PixelFormat.Format8bppIndexed != Image.PixelFormat)
			{
				throw new UniTransformException("only 8 bit indexed palette is supported");
			}
			ColorPalette Palette = Image.Palette;
			for (int i = 0; i < Palette.Entries.Length; i++)
			{
				Palette.Entries[i] = Color.FromArgb(i, i, i);
			}

			// Image.Palette returns a copy, so the edited palette takes effect only when it is
			// assigned back.
			Image.Palette = Palette;

		}

		public static void Y16ImageTransform(Bitmap Dst, byte[] Src, enUniSimpleImageFormat eImageFormat)
		{
			// Forwards with null as the final argument.
			Y16ImageTransform(Dst, Src, eImageFormat, null);
		}

		public static void Raw16ImageTransform(Bitmap Dst, byte[] Src, enUniSimpleImageFormat eImageFormat, enUniBayerPattern bayerPattern)
		{
			UniTransportFormatInfo transportFormatInfo = null;
			// RAW16 defaults to little-endian byte order, unlike the big-endian default used by
			// Y16ToBGR; only the Bayer pattern comes from the caller.
			transportFormatInfo = new UniTransportFormatInfo(enUniColorCode.RAW16,
															 enUniAlignment.MSB,
															 0,
															 enUniEndianness.Little,
															 bayerPattern);
			Raw16ImageTransform(Dst, Src, eImageFormat, transportFormatInfo);
		}


		/// <summary>
		/// Checks whether a target bitmap format can receive a given stream format. Undefined
		/// accepts any stream. The 16-bit gray and 48-bit RGB formats need bAllowDeepOutput, so
		/// Format48bppRgb with BGR48 and false gives false. The result and the flag are marshalled
		/// as one byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool TestCompatibility(PixelFormat pixel_format,
											  enUniSimpleImageFormat pixel_stream_type,
											  [MarshalAs(UnmanagedType.U1)] 
											  bool bAllowDeepOutput)
		{
			switch (pixel_format)
			{
				case PixelFormat.Undefined:
					return true;

				case PixelFormat.Format8bppIndexed:
					return (enUniSimpleImageFormat.MonoRec601 == pixel_stream_type || enUniSimpleImageFormat.MonoRec709 == pixel_stream_type);

				case PixelFormat.Format24bppRgb:
					return (enUniSimpleImageFormat.BGR24 == pixel_stream_type);

				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format32bppRgb:
					return (enUniSimpleImageFormat.BGRA32 == pixel_stream_type);

				case PixelFormat.Format16bppGrayScale:
					return ((enUniSimpleImageFormat.Mono16Rec601 == pixel_stream_type || enUniSimpleImageFormat.Mono16Rec709 == pixel_stream_type) && bAllowDeepOutput);

				case PixelFormat.Format48bppRgb:
					return enUniSimpleImageFormat.BGR48 == pixel_stream_type && bAllowDeepOutput;

				default:
					return false;
			}
		}
	}
}
