/*
 * Declares the public contract of a FITS file library, plus one internal interface for native
 * access. A Fits object opens or creates a file and adds image or table units, handing back
 * FitsImage and FitsTable interfaces for pixel and column access through FitsData buffers. The
 * enums supply buffer data types, image types, unit kinds, open modes and error codes.
 */
using System;

namespace FitsLibImplementation
{
    /// <summary>
    /// Internal, so only this assembly sees the raw native handle and the integer status reporting.
    /// </summary>
    internal interface FitsIO
    {
        /// <summary>
        /// Returns a pointer to a pointer, so any caller needs an unsafe context and a project that
        /// allows unsafe code.
        /// </summary>
        unsafe fitsfile** get_Handle();
        void ReportError(int nStatus);
    }
}

namespace FitsLib
{
    public interface FitsUnitHeader
    {
        /// <summary>
        /// Takes the source as the interface type, so any FitsUnitHeader implementation can be
        /// passed.
        /// </summary>
        void Copy(FitsUnitHeader Src);
        
    }

    public interface FitsTable
    {
        void InsertColumn( int At, string Name, DataType type, int Repeat );

        void InsertRows(int At, int Count);

        int GetColumnIndex(string Name);

        /// <summary>
        /// Each cell or column is chosen by name or index, and CreateFitsCell also has overloads
        /// with or without an explicit DataType.
        /// </summary>
        FitsData CreateFitsCell(string Column, DataType type);
        FitsData CreateFitsCell(int Column, DataType type);

        FitsData CreateFitsCell(string Column);
        FitsData CreateFitsCell(int Column);

        FitsColumnCells CreateColumnCells(int Column);
    }

    public interface FitsImage
    {
        /// <summary>
        /// Start and End are both FitsImagePoint values; the read methods return a new FitsData of
        /// BufferType, while the write methods take a caller-built buffer.
        /// </summary>
        FitsData ReadStrechOfPixels(
                                    FitsImagePoint Start,
                                    FitsImagePoint End,
                                    DataType BufferType);


        void WriteStrechOfPixels(
                                FitsImagePoint Start,
                                FitsImagePoint End,
                                FitsData Buffer
                                );

        FitsData ReadSectionOfPixels(
                                   FitsImagePoint Start,
                                   FitsImagePoint End,
                                   DataType BufferType);

        void WriteSectionOfPixels(
                                   FitsImagePoint Start,
                                   FitsImagePoint End,
                                   FitsData Buffer);


        FitsData CreateImageBuffer(DataType Type, int Length);
        FitsData CreateImageBuffer(DataType Type, FitsImagePoint Start, FitsImagePoint End);
        FitsData CreateImageSectionBuffer(DataType Type, FitsImagePoint Start, FitsImagePoint End);
    }

    /// <summary>
    /// Defines the Data Buffer Types that can be passed to and from the FITS IO
    /// </summary>
    public enum DataType
    {
        Byte = 11,
        Ushort = 20,
        Short = 21,
        Uint = 30,
        Int = 31,
        Ulong = 40,
        Long = 41,
        /// <summary>
        /// Int32 shares value 41 with Long, so the two are the same value: they cannot be told
        /// apart at run time, and separate switch cases for both fail to compile.
        /// </summary>
        Int32 = 41, 
        Float = 42,
        Double = 82,
        LongLong = 81,  // Signed integer ( = 64 bits (a.k.a, long longs). Equivalent to TLONGLONG (preferred 64-bit Int)
        DoubleComplex = 163, // double complex == double[2]
        Complex = 83, // Complex composed of 2 singles (float) (real and complex part)
        String = 16,
        Logical = 14,
        Bit = 1
    }

    public enum ImageType
    {
        Byte = 8,
        Short = 16,
        Ushort = 20,
        Long = 32,
        Ulong = 40,
        Float = -32,
        Double = -64
    }

    public enum HduType
    {
        /// <summary>
        /// Any is the only negative HduType member.
        /// </summary>
        Any = -1,
        Image = 0,
        AsciiTable = 1,
        BinaryTable = 2
    }

    public enum FileMode
    {
        Read = 1,
        ReadWrite = 2,
        Create = 3,
        CreateOverWrite = 4
    }

    public enum FitsError
    {
        /// <summary>
        /// Success is 1 rather than 0, so default(FitsError) matches no named member.
        /// </summary>
        Success = 1,
        Unknown = 2,
        FileAlreadyOpen = 3,
        FileOpen = 4,
        FileNotOpen = 5,
        FileCreate = 6,
        NotATable = 7,
        InvalidDataType = 8,
        FileChangedAfterLoading = 9,
        CFitsIOError = 10,
        FitsInconsistancy = 11,
        OperationNotSupported = 12,
        OutOfRange = 13,
        NotImplemented = 14
    }

    public interface Fits
    {
        void Open(string FileName, FileMode Mode);

        void Close();

        FitsImage AddNewImage(ImageType type, FitsImagePoint Size);

        FitsTable AddNewTable(HduType TableType);

        FitsUnit CopyUnit(FitsUnit Src);
    }
}
