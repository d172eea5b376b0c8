/*
 * Public factory methods hand out internal implementations of the library's interfaces, so callers
 * work only with Fits, FitsKeyValue, FitsImagePoint and the other interface types. A CFits object
 * holds a native fitsfile handle and a 1-based collection of units. Each unit keeps its file
 * object as a FitsIO and serves its own header and key names by returning itself from the Header
 * and KeyName accessors. Images and tables turn 1-based points, column names and row numbers into
 * buffer lengths and index-based calls. CFitsData and CFitsKeyValue hold the values as typed
 * native memory, and failures surface as FitsException carrying a FitsError code plus an extended
 * integer.
 */
using System;
using FitsLib;

namespace FitsLib
{
	using System;

	public partial class FitsException : System.Exception
	{
		/// <summary>
		/// Extra integer detail for the error: the code here passes a native status for
		/// CFitsIOError, the rejected index for FitsInconsistancy, or the DataType code for
		/// InvalidDataType.
		/// </summary>
		protected int m_nExtendedError;
		protected FitsError m_obError;

		public FitsError Error
		{
			get 
			{
				return m_obError;
			}
		}

		public int ExtendedError
		{
			get 
			{
				return m_nExtendedError;
			}
		}

		/// <summary>
		/// Compares the runtime type's GUID against that of a throwaway FitsException(Success, 0),
		/// so it is true for an exception whose type is exactly FitsException.
		/// </summary>
		public static bool IsFitsException(System.Exception e)
		{
			return (e.GetType().GUID == (new FitsException(FitsError.Success,0)).GetType().GUID);
		}
	}

	/// <summary>
	/// Entry points that construct the internal classes; each call returns a new object.
	/// </summary>
	public class FitsFactory
	{
		public static Fits CreateFits()
		{
			return new FitsLibImplementation.CFits();
		}

		/// <summary>
		/// The key's type is fixed here, and its typed getters later throw InvalidDataType when it
		/// is read as any other type.
		/// </summary>
		public static FitsKeyValue CreateKeyValue(DataType type)
		{
			return new FitsLibImplementation.CFitsKeyValue(type);
		}

		/// <summary>
		/// Returns a point with Dimensions coordinates, all zero until set; image code treats the
		/// coordinates as 1-based.
		/// </summary>
		public static FitsImagePoint CreateImagePoint(int Dimensions)
		{
			return new FitsLibImplementation.CFitsImagePoint(Dimensions);
		}
	}
}

namespace FitsLibImplementation
{
	using System;
	using System.Collections;

	internal partial class CFitsUnit: FitsUnit, FitsUnitHeader, FitsKeyNameCollection
	{
		/// <summary>
		/// The file object this unit belongs to, handed back unchanged by GetFitsPointer.
		/// </summary>
		protected FitsIO	m_pFits;
		protected HduType	m_obType;
		protected int		m_nIndex;

		public virtual HduType Type
		{
			get 
			{
				return m_obType;
			}
		}
		public virtual int Index
		{
			get 
			{
				return m_nIndex;
			}
		}

		public CFitsUnit(FitsIO pFits, int Index, HduType obType)
		{
			m_pFits  = pFits;
			m_nIndex = Index;
			m_obType = obType;
		}

		/// <summary>
		/// Header and KeyName both return this same object, so header and key-name calls land on
		/// this unit's own methods.
		/// </summary>
		public virtual FitsUnitHeader Header
		{
			get 
			{
				return this;
			}
		}
		public virtual FitsKeyNameCollection KeyName
		{
			get 
			{
				return this;
			}
		}
		/// <summary>
		/// Without a type, the key is read as DataType.String by the two-argument overload.
		/// </summary>
		public virtual FitsKeyValue get_Key(string KeyName)
		{
			return get_Key(KeyName,DataType.String);
		}
		/// <summary>
		/// The index is first mapped to a key name through get_KeyNameAt, then read as a string
		/// like the name overload.
		/// </summary>
		public virtual FitsKeyValue get_Key(int Index)
		{
			string KeyName = this.get_KeyNameAt(Index);
			return get_Key(KeyName);
		}

		public FitsIO GetFitsPointer()
		{
			return m_pFits;
		}
	}

	/// <summary>
	/// Holds one value per axis; image code uses it both for an image's axis lengths and for
	/// 1-based pixel positions.
	/// </summary>
	internal class CFitsImagePoint: FitsImagePoint
	{
		protected int[]	m_lAxis;
		protected int	m_nDim;

		public CFitsImagePoint(int nDim)
		{
			m_nDim	= nDim;
			int[] lAxis = new int[nDim];
			lAxis.Initialize();
			m_lAxis = lAxis;
		}

		/// <summary>
		/// IndexerName makes the indexer appear as Coordinate to other .NET languages; Dim is
		/// 0-based, and out-of-range values throw IndexOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Coordinate")]
		public virtual int this[int Dim]
		{
			get 
			{
				return m_lAxis[Dim];
			}

			set 
			{
				m_lAxis[Dim] = value;
			}
		}

		public virtual int Dimensions
		{
			get 
			{
				return m_nDim;
			}
		}

		/// <summary>
		/// Treats this point as the axis lengths and returns false if any coordinate of Point is
		/// larger than the matching length. The walk runs from axis Point.Dimensions-1 down to 0,
		/// so this point needs at least that many axes. Example: lengths {4,3} and Point {5,2} give
		/// false.
		/// </summary>
		public bool CheckClosure(FitsImagePoint Point)
		{
			bool		blnClose = true;
			int	ctr;
			int i;

			for (ctr = Point.Dimensions-1,i = Point.Dimensions;i>0;i--,ctr--)
			{
				ref int ilen	= ref m_lAxis[ctr];
				if (Point[ctr] > ilen)
					blnClose = false;
			}
			return blnClose;
		}

		/// <summary>
		/// Turns a 1-based point into its 1-based position in a flat buffer, last axis first, with
		/// this point as the axis lengths. Example: lengths {4,3}, Point {2,3}: axis 1 gives
		/// 3*(1-1)+3=3, then axis 0 gives 4*(3-1)+2=10, the same as (3-1)*4+2.
		/// </summary>
		public int GetScalarLocation(FitsImagePoint Point)
		{
			int		lLocation = 1;
			int		ctr;
			int i;

			for (ctr = Point.Dimensions-1,i = Point.Dimensions;i>0;i--,ctr--)
			{
				lLocation = this.m_lAxis[ctr]*(lLocation-1)+Point[ctr];
			}
			return lLocation;
		}
	}

	internal class CFitsImageInfo: FitsImageInfo
	{
		protected FitsImagePoint	m_obSize;
		protected ImageType			m_obType;
		public CFitsImageInfo(FitsImagePoint obSize, ImageType imType)
		{
			m_obSize = obSize;
			m_obType = imType;
		}

		/// <summary>
		/// Each read builds a new CFitsImagePoint from the stored size's dimension count and the
		/// pointer from GetValuePointer; the cast requires m_obSize to be a CFitsImagePoint.
		/// </summary>
		public unsafe virtual FitsImagePoint Size
		{
			get 
			{
				return new CFitsImagePoint(m_obSize.Dimensions,((CFitsImagePoint)m_obSize).GetValuePointer());
			}
		}
		public virtual ImageType Type
		{
			get 
			{
				return m_obType;
			}
		}
	}

	/// <summary>
	/// Pairs a root name with an integer index; constructors that omit either leave the index at 0
	/// and the root null.
	/// </summary>
	internal class FitsTableKey
	{
		private string 	m_strRoot;
		private int	m_nIndex;

		public FitsTableKey(string strRoot,int nIndex)
		{
			m_strRoot  = strRoot;
			m_nIndex   = nIndex;
		}

		public FitsTableKey(string strRoot)
		{
			m_strRoot = strRoot;
		}

		public FitsTableKey()
		{
			;
		}

		public void set_Index(int nIndex)
		{
			m_nIndex = nIndex;
		}

		public int get_Index()
		{
			return m_nIndex;
		}
	}

	/// <summary>
	/// Slot 0 of m_obUnits is a null placeholder, so units are stored and fetched by 1-based index.
	/// </summary>
	internal class CFitsUnitCollection: FitsUnitCollection
	{
		protected ArrayList	m_obUnits;

		public virtual int Count
		{
			get 
			{
				int Count = 0;
		
				if (m_obUnits != null) 
				{
					// Leaves out the placeholder: a list of four entries reports three units.
					Count = m_obUnits.Count-1;
				}
				return Count;
			}
		}
		public virtual FitsUnit get_Unit(int Index)
		{
			FitsUnit ciUnit = null;

			if (m_obUnits != null) 
			{
				// Index 0 returns the null placeholder; an index past the list throws
				// ArgumentOutOfRangeException.
				ciUnit = (FitsUnit)m_obUnits[Index];
			}
			return ciUnit;
		}

		public CFitsUnitCollection(CFitsUnit[] Units, int Count)
		{
			m_obUnits = new ArrayList();
			m_obUnits.Add(null);
			int i;
			// Copies only the first Count entries of Units, in order, into slots 1 to Count.
			for (i=0;i<Count;i++)
			{
				m_obUnits.Add(Units[i]);
			}
		}

		/// <summary>
		/// Only appends: Index must equal the current list length, which is the next free 1-based
		/// slot. Example: with three units the list holds four entries, so only Index 4 succeeds
		/// and any other Index throws FitsInconsistancy with Index as the extended error.
		/// </summary>
		public void InsertUnit(CFitsUnit pUnit, int Index)
		{
			if (m_obUnits.Count == Index)
			{
				m_obUnits.Add(pUnit);
			}
			else
			{
				throw new FitsException(FitsError.FitsInconsistancy,Index);
			}
		}
	}

	internal class CFitsImage: CFitsUnit, FitsImage
	{
		protected CFitsImageInfo m_obInfo;
		public virtual FitsImageInfo Info
		{
			get 
			{
				return m_obInfo;
			}
		}

		/// <summary>
		/// Length counts elements, not bytes; type and count go into a fresh CFitsDataInfo.
		/// </summary>
		public virtual FitsData CreateImageBuffer(DataType Type, int Length)
		{
			CFitsDataInfo obDataInfo = new CFitsDataInfo(Type, Length);
			return new CFitsData(obDataInfo);
		}

		/// <summary>
		/// Sizes a buffer covering every element from Start to End in flat order, so it includes
		/// the wrapped parts of rows between them, not only a rectangle.
		/// </summary>
		public virtual FitsData CreateImageBuffer(DataType Type, FitsImagePoint Start, FitsImagePoint End)
		{
			CFitsImagePoint pSize = (CFitsImagePoint)this.m_obInfo.Size;
			if (pSize.CheckClosure(Start) && pSize.CheckClosure(End))
			{
				// Example: size {4,3}, Start {2,1} at location 2 and End {4,3} at location 12 give
				// 11 elements.
				int Length = pSize.GetScalarLocation(End)-pSize.GetScalarLocation(Start)+1;
				return CreateImageBuffer(Type, Length);
			}
			else
			{
				throw new FitsException(FitsError.OutOfRange, 0);
			}
		}

		public virtual FitsData CreateImageSectionBuffer(DataType Type, FitsImagePoint Start, FitsImagePoint End)
		{
			int ctr;
			CFitsImagePoint pSize = (CFitsImagePoint)this.m_obInfo.Size;

			
			if (pSize.CheckClosure(Start) && pSize.CheckClosure(End))
			{
				// Multiplies the per-axis extents End-Start+1. Example: Start {2,1} and End {4,3}
				// give 3*3=9 elements, a rectangular section.
				int Length = 1;
				for (ctr = 0;ctr < Start.Dimensions; ctr++)
				{
					Length = (1 - Start[ctr] + End[ctr])*Length;
				}
				return CreateImageBuffer(Type, Length);
			}
			else
			{
				throw new FitsException(FitsError.OutOfRange, 0);
			}
		}
	}

	/// <summary>
	/// Column metadata; Index can be reassigned while Name and Data stay as constructed.
	/// </summary>
	internal class CFitsColumnInfo: FitsColumnInfo
	{
		protected int		m_nIndex;
		protected string	m_obName;
		protected CFitsDataInfo m_pInfo;

		public CFitsColumnInfo(int nIndex, string strName, CFitsDataInfo pInfo)
		{
			m_nIndex = nIndex;
			m_obName = strName;
			m_pInfo = pInfo;
		}

		public virtual int Index
		{
			get 
			{
				return m_nIndex;
			}
			set
			{
				m_nIndex = value;
			}
		}
		public virtual string Name
		{
			get 
			{
				return m_obName;
			}
		}
		public virtual FitsDataInfo Data
		{
			get 
			{
				return m_pInfo;
			}
		}
	}

	internal partial class CFitsTable: CFitsUnit, FitsTable, FitsColumnInfoCollection, FitsTableElementCollection, FitsColumnCollection
	{
		protected System.Int32			m_lRows;
		protected int			m_nColumns;

		/// <summary>
		/// ColumnInfo, Cell and Column all return this table, so each collection's calls go to this
		/// class's overloads.
		/// </summary>
		public virtual FitsColumnInfoCollection ColumnInfo
		{
			get 
			{
				return this;
			}
		}
		public virtual FitsTableElementCollection Cell
		{
			get 
			{
				return this;
			}
		}

		/// <summary>
		/// ExtractColumnInfo is the single source of column metadata; the name overload first maps
		/// the name through GetColumnIndex.
		/// </summary>
		public virtual FitsColumnInfo get_ColumnInfoAt(int Index)
		{
			return ExtractColumnInfo(Index);
		}
		public virtual FitsColumnInfo get_ColumnInfoAt(string Name)
		{
			int Index = this.GetColumnIndex(Name);
			return this.get_ColumnInfoAt(Index);
		}

		public virtual FitsData get_CellAt(int Row, string Column, DataType type)
		{
			int Index = GetColumnIndex(Column);
			return get_CellAt(Row, Index, type);
		}
		/// <summary>
		/// Reads the cell in the column's declared data type, with the column looked up by name.
		/// </summary>
		public virtual FitsData get_CellAt(int Row, string Column)
		{
			FitsColumnInfo pInfo = get_ColumnInfoAt(Column);
			return get_CellAt(Row, pInfo.Index, pInfo.Data.Type);
		}
		public virtual FitsData get_CellAt(int Row, int Column)
		{
			FitsColumnInfo pInfo = get_ColumnInfoAt(Column);
			// The index passed on comes from the column's metadata rather than from the argument.
			return get_CellAt(Row, pInfo.Index, pInfo.Data.Type);
		}

		public virtual void set_CellAt(int Row, string Column, FitsData Cell)
		{
			int Index = GetColumnIndex(Column);
			set_CellAt(Row, Index, Cell);
		}
		public virtual FitsData CreateFitsCell(string Column, DataType type)
		{
			int Index = GetColumnIndex(Column);
			return CreateFitsCell(Index, type);
		}
		/// <summary>
		/// Reuses the column's own CFitsDataInfo when the requested type matches; otherwise builds
		/// one with the requested type and the column's Repeat count, so the cell holds as many
		/// elements either way.
		/// </summary>
		public virtual FitsData CreateFitsCell(int Column, DataType type)
		{
			CFitsDataInfo obDataInfo;
			FitsColumnInfo  pInfo = get_ColumnInfoAt(Column);
			if (pInfo.Data.Type == type)
			{
				obDataInfo = (CFitsDataInfo)pInfo.Data;
			}
			else
			{
				obDataInfo = new CFitsDataInfo(type, pInfo.Data.Repeat);
			}

			return new CFitsData(obDataInfo);
		}
		public virtual FitsData CreateFitsCell(string Column)
		{
			return new CFitsData((CFitsDataInfo)(get_ColumnInfoAt(Column).Data));
		}
		public virtual FitsData CreateFitsCell(int Column)
		{
			return new CFitsData((CFitsDataInfo)(get_ColumnInfoAt(Column).Data));
		}

		/// <summary>
		/// Returns a holder with a fresh CFitsData in every row 1 to NumberOfRows, each sharing the
		/// column's CFitsDataInfo; slot 0 stays null.
		/// </summary>
		public virtual FitsColumnCells CreateColumnCells(int Column)
		{
			int ctr;

			int nRows = this.NumberOfRows;
			CFitsColumnCells	obCells = new CFitsColumnCells(nRows);
			CFitsDataInfo		obInfo	= (CFitsDataInfo)(get_ColumnInfoAt(Column).Data);
			for (ctr = 1;ctr<=nRows;ctr++)
			{
				CFitsData	obData = new CFitsData(obInfo);
				obCells.set_Cell(ctr,obData);
			}
			return obCells;
		}

		public virtual int NumberOfRows
		{
			get 
			{
				return m_lRows;
			}
		}
		public virtual int NumberOfColumns
		{
			get 
			{
				return m_nColumns;
			}
		}
		public virtual FitsColumnCollection Column
		{
			get 
			{
				return this;
			}
		}

		public virtual FitsColumnCells get_ColumnCells(string Column, DataType type)
		{
			int Index = GetColumnIndex(Column);
			return get_ColumnCells(Index, type);
		}

		/// <summary>
		/// Uses the column's declared data type for the typed overload.
		/// </summary>
		public virtual FitsColumnCells get_ColumnCells(int Column)
		{
			FitsColumnInfo  pInfo = get_ColumnInfoAt(Column);
			return get_ColumnCells(Column, pInfo.Data.Type);
		}

		public virtual FitsColumnCells get_ColumnCells(string Column)
		{
			int Index = GetColumnIndex(Column);
			return get_ColumnCells(Index);
		}

		public virtual void set_ColumnCells(string Column, FitsColumnCells ColumnCells)
		{
			set_ColumnCells(GetColumnIndex(Column), ColumnCells);
		}
	}

	/// <summary>
	/// Wraps a native fitsfile handle; Handle starts as a null pointer and Units returns null until
	/// m_obUnits is assigned.
	/// </summary>
	unsafe internal class CFits : Fits, FitsIO
	{
		unsafe protected fitsfile** m_ppfits;
		protected CFitsUnitCollection m_obUnits;

		public virtual FitsUnitCollection Units
		{
			get 
			{
				return m_obUnits;	
			}
		}

		public CFits()
		{
			m_ppfits = (fitsfile**)0;
		}
		public unsafe virtual fitsfile** Handle
		{
			get 
			{
				return m_ppfits;
			}
		}

		/// <summary>
		/// Never returns: the native status code becomes a FitsException with CFitsIOError and the
		/// status as extended error.
		/// </summary>
		public virtual void ReportError(int nStatus)
		{
			throw new FitsException(FitsError.CFitsIOError, nStatus);
		}
	}

	/// <summary>
	/// Stores cells by 1-based row number in a list one longer than the row count.
	/// </summary>
	internal class CFitsColumnCells : FitsColumnCells
	{
		protected System.Int32	m_lRows;
		protected ArrayList		m_pCells;

		public CFitsColumnCells(int Rows)
		{
			m_lRows   = Rows;	
			m_pCells  = new ArrayList();
			// Adds Rows+1 null slots so that row Rows is a valid index; for Rows 3 the loop starts
			// at i=4 and adds four slots, while a negative Rows adds none.
			uint i = (uint)Rows;
			if (Rows >= 0)
			{
				for (i++;i > 0;i--)
				{
					m_pCells.Add(null);
				}
			}
		}
		public virtual FitsData get_Cell(int Row)
		{
			return (FitsData)(m_pCells[Row]);
		}
		public virtual void set_Cell(int Row, FitsData Cell)
		{
			// The cast requires a CFitsData, and Row must already lie within 0 to Rows.
			m_pCells[Row] = (CFitsData)Cell;
		}
		public virtual int Count
		{
			get 
			{
				return m_lRows;
			}
		}
	}

	unsafe internal partial class CFitsData: FitsData
	{
		/// <summary>
		/// m_pVector backs SafeArray for non-string types, m_pStringArray holds string data and
		/// m_pData points at the element buffer.
		/// </summary>
		protected System.Array  m_pVector;
		unsafe protected void*	m_pData;
		protected String[]		m_pStringArray;
		protected CFitsDataInfo m_pInfo;

		public CFitsData(CFitsDataInfo pInfo)
		{
			// AllocBuffer receives type and Repeat as arguments and runs before m_pInfo is set, so
			// it must not read Info.
			AllocBuffer(pInfo.Type, pInfo.Repeat);
			m_pInfo = pInfo;
		}
		
		public virtual FitsDataInfo Info
		{
			get 
			{
				return m_pInfo;
			}
		}
		public unsafe void* Void
		{
			get 
			{
				return m_pData;
			}
		}
		public System.Array StringArray
		{
			get 
			{
				return m_pStringArray;
			}
		}
		
		/// <summary>
		/// Each typed pointer below returns the buffer only when Info.Type matches and a null
		/// pointer otherwise, so callers must check for null.
		/// </summary>
		public unsafe virtual byte* Byte
		{
			get 
			{
				if (Info.Type == DataType.Byte)
				{
					return (byte*)m_pData;
				}
				else
				{
					return (byte*)0;
				}
			}
		}
		public unsafe virtual short* Short
		{
			get 
			{
				if (Info.Type == DataType.Short)
				{
					return (short*)m_pData;
				}
				else
				{
					return (short*)0;
				}
			}
		}
		public unsafe virtual ushort* Ushort
		{
			get 
			{
				if (Info.Type == DataType.Ushort)
				{
					return (ushort*)m_pData;
				}
				else
				{
					return (ushort*)0;
				}
			}
		}
		public unsafe virtual int* Int
		{
			get 
			{
				// Int, Uint, Long and Ulong all share this 32-bit view and accept any of the four
				// integer types.
				if (Info.Type == DataType.Int || Info.Type == DataType.Uint || Info.Type == DataType.Long || Info.Type == DataType.Ulong)
				{
					return (int*)m_pData;
				}
				else
				{
					return (int*)0;
				}
			}
		}
		public unsafe virtual uint* Uint
		{
			get 
			{
				if (Info.Type == DataType.Int || Info.Type == DataType.Uint || Info.Type == DataType.Long || Info.Type == DataType.Ulong )
				{
					return (uint*)m_pData;
				}
				else
				{
					return (uint*)0;
				}
			}
		}
		public unsafe virtual int* Long
		{
			get 
			{
				if (Info.Type == DataType.Int || Info.Type == DataType.Uint || Info.Type == DataType.Long || Info.Type == DataType.Ulong)
				{
					return (int*)m_pData;
				}
				else
				{
					return (int*)0;
				}
			}
		}
		public unsafe virtual uint* Ulong
		{
			get 
			{
				if (Info.Type == DataType.Int || Info.Type == DataType.Uint || Info.Type == DataType.Long || Info.Type == DataType.Ulong)
				{
					return (uint*)m_pData;
				}
				else
				{
					return (uint*)0;
				}
			}
		}
		public unsafe virtual float* Float
		{
			get 
			{
				if (Info.Type == DataType.Float)
				{
					return (float*)m_pData;
				}
				else
				{
					return (float*)0;
				}
			}
		}
		public unsafe virtual double* Double
		{
			get 
			{
				if (Info.Type == DataType.Double)
				{
					return (double*)m_pData;
				}
				else
				{
					return (double*)0;
				}
			}
		}
		public unsafe virtual long* LongLong
		{
			get 
			{
				if (Info.Type == DataType.LongLong)
				{
					return (long*)m_pData;
				}
				else
				{
					return (long*)0;
				}
			}
		}
		public unsafe virtual float* Complex
		{
			get 
			{
				if (Info.Type == DataType.Complex)
				{
					return (float*)m_pData;
				}
				else
				{
					return (float*)0;
				}
			}
		}

		public unsafe virtual double* DoubleComplex
		{
			get 
			{
				if (Info.Type == DataType.DoubleComplex)
				{
					return (double*)m_pData;
				}
				else
				{
					return (double*)0;
				}
			}
		}

		public virtual String[] String
		{
			get 
			{
				if (Info.Type == DataType.String)
				{
					return m_pStringArray;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Strings come from m_pStringArray; every other type returns m_pVector.
		/// </summary>
		public virtual System.Array SafeArray
		{
			get 
			{
				if (Info.Type == DataType.String)
				{
					return m_pStringArray;
				}
				else
				{
					return m_pVector;
				}
			}
		}
	}

	unsafe internal partial class CFitsKeyValue: FitsKeyValue
	{
		/// <summary>
		/// m_pData and m_strComments start null and point to native memory once a value or comment
		/// is set.
		/// </summary>
		protected DataType	m_Type;
		unsafe protected void*		m_pData;
		unsafe protected sbyte* 		m_strComments;

		public unsafe CFitsKeyValue(DataType type)
		{
			m_Type = type;
			m_pData = null;
			m_strComments = null;
		}

		public unsafe virtual string Comments
		{
			get 
			{
				// Reads a null-terminated 8-bit string from the native comment buffer.
				return new string(m_strComments);
			}
			set
			{
				// Module.getcharfromString supplies the native buffer that is stored as the
				// comment.
				sbyte* pvalue = Module.getcharfromString(value);
				m_strComments = pvalue;
			}
		}
		public unsafe virtual string String
		{
			get 
			{
				// Every typed getter checks m_Type first and throws InvalidDataType with the type
				// code as extended error, so a key is read only in its own type.
				if (m_Type == DataType.String)
				{
					return new string((sbyte*)(m_pData));
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
			set 
			{
				if (m_Type == DataType.String)
				{
					sbyte* pvalue = Module.getcharfromString(value);
					m_pData = pvalue;
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual byte Byte
		{
			get 
			{
				if (m_Type == DataType.Byte)
				{
					// Reads through an sbyte pointer and casts to byte, keeping the same bit
					// pattern in the default unchecked context.
					return (System.Byte)(*((sbyte*)(m_pData)));
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual short Short
		{
			get 
			{
				if (m_Type == DataType.Short)
				{
					return *((short*)m_pData);
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual ushort Ushort
		{
			get 
			{
				if (m_Type == DataType.Ushort)
				{
					return *((ushort*)m_pData);
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual int Int
		{
			get 
			{
				if (m_Type == DataType.Int)
				{
					return *((int*)m_pData);
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual uint Uint
		{
			get 
			{
				if (m_Type == DataType.Uint)
				{
					// Reads 32 bits as int and reinterprets them as unsigned; Ulong below does the
					// same.
					return (uint)(*((int*)m_pData));
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual int Long
		{
			get 
			{
				if (m_Type == DataType.Long)
				{
					return *((int*)m_pData);
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		
		public unsafe virtual uint Ulong
		{
			get 
			{
				if (m_Type == DataType.Ulong)
				{
					return (uint)(*((int*)m_pData));
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual float Float
		{
			get 
			{
				if (m_Type == DataType.Float)
				{
					return *((float*)m_pData);
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual double Double
		{
			get 
			{
				if (m_Type == DataType.Double)
				{
					return *((double*)m_pData);
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}
		public unsafe virtual bool Logical
		{
			get 
			{
				if (m_Type == DataType.Logical)
				{
					// Any nonzero byte counts as true.
					return (*((byte*)m_pData) != 0);
				}
				else
				{
					throw new FitsException(FitsError.InvalidDataType, (int)m_Type);
				}
			}
		}

		/// <summary>
		/// lpData must point to a value of this key's type. The value is copied into storage sized
		/// for m_Type, and types with no case, such as LongLong or Complex, raise
		/// NotImplemented.
		/// </summary>
		public unsafe void set_Value(void* lpData)
		{
			switch (m_Type)
			{
				case DataType.Long:
					// Long is stored in 4 bytes, as is Ulong below, matching the 32-bit Long
					// getter.
					StoreValue(lpData, sizeof(int));
					break;
				case DataType.Byte:
					StoreValue(lpData, sizeof(byte));
					break;
				case DataType.Short:
					StoreValue(lpData, sizeof(short));
					break;
				case DataType.Int:
					StoreValue(lpData, sizeof(int));
					break;
				case DataType.Logical:
					StoreValue(lpData, sizeof(byte));
					break;
				case DataType.String:
					// Strings go through the String setter instead of a fixed-size copy, since
					// their length comes from the terminator in lpData.
					this.String = new string((sbyte*)lpData);
					break;
				case DataType.Float:
					StoreValue(lpData, sizeof(float));
					break;
				case DataType.Double:
					StoreValue(lpData, sizeof(double));
					break;
				case DataType.Ushort:
					StoreValue(lpData, sizeof(ushort));
					break;
				case DataType.Uint:
					StoreValue(lpData, sizeof(uint));
					break;
				case DataType.Ulong:
					StoreValue(lpData, sizeof(uint));
					break;
				default:
					throw new FitsException(FitsError.NotImplemented, (int)m_Type);
			}
		}

		/// <summary>
		/// Returns the raw stored pointer, null before any value is set; Type tells how to read it.
		/// </summary>
		public unsafe void* get_Value()
		{
			return m_pData;
		}

		/// <summary>
		/// Allocates nSize bytes of unmanaged memory with AllocHGlobal, copies that many bytes from
		/// lpData and points m_pData at the copy, so later changes at lpData do not reach the key.
		/// </summary>
		private unsafe void StoreValue(void* lpData, int nSize)
		{
			byte* pCopy = (byte*)System.Runtime.InteropServices.Marshal.AllocHGlobal(nSize);
			Buffer.MemoryCopy(lpData, pCopy, nSize, nSize);
			m_pData = pCopy;
		}

		public virtual DataType Type
		{
			get 
			{
				return m_Type;
			}
		}

	}
}
