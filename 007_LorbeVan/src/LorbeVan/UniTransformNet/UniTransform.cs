/*
 * MultimediaTech holds six boolean SIMD feature flags, and its accessors are marshalled as
 * one-byte values. TechInfo keeps one such set for the operating system and one for the processor,
 * and hands out a fresh copy on every read.
 */
using System.Runtime.InteropServices;

namespace LorbeVan.UniTransformNet
{
	public class MultimediaTech
	{
		private bool m_IntelMMX;
		private bool m_IntelSSE;
		private bool m_IntelSSE2;
		private bool m_IntelSSE3;
		private bool m_IntelSSSE3;
		private bool m_AMD3DNow;

		/// <summary>
		/// Copies every flag from other, so the new instance shares no state with it.
		/// </summary>
		public MultimediaTech(MultimediaTech other)
		{
			m_IntelMMX = other.IntelMMX;
			m_IntelSSE = other.IntelSSE;
			m_IntelSSE2 = other.IntelSSE2;
			m_IntelSSE3 = other.IntelSSE3;
			m_IntelSSSE3 = other.IntelSSSE3;
			m_AMD3DNow = other.AMD3DNow; 
		}

		public MultimediaTech()
		{}

		public bool IntelMMX
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_IntelMMX; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_IntelMMX = value; }
		}
		public bool IntelSSE
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return m_IntelSSE;}
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_IntelSSE = value; }
		}
		public bool IntelSSE2
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_IntelSSE2; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_IntelSSE2 = value; }
		}
		public bool IntelSSE3
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_IntelSSE3; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_IntelSSE3 = value; }
		}
		public bool IntelSSSE3
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_IntelSSSE3; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_IntelSSSE3 = value; }
		}
		public bool AMD3DNow
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_AMD3DNow; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_AMD3DNow = value; }
		}
	};

	public class TechInfo
	{
		private readonly MultimediaTech m_OperationSystem;
		private readonly MultimediaTech m_Processor;

		public MultimediaTech OperationSystem
		{
			// Returns a copy on each read, so changes made by a caller never reach the stored
			// instance.
			get { return new MultimediaTech(m_OperationSystem); }
		}
		public MultimediaTech Processor
		{
			get { return new MultimediaTech(m_Processor); }
		}
	}
}
