/*
 * Exception for failed conversions; the numeric constructor keeps the return code and builds the
 * message from it.
 */
using System;

using LorbeVan.UniTransformNet;

namespace LorbeVan.UniTransformNet
{
	public class UniTransformException : Exception
	{
		private uint m_ReturnCode;

		public UniTransformException(uint error)
			: base(Module1.hn(error))
		{
			m_ReturnCode = error;
		}

		public UniTransformException(String s) :
			base(s)
		{}

		public UniTransformException()
		{
		}

		/// <summary>
		/// Stays 0 when the exception is built from a string or with no arguments.
		/// </summary>
		public uint ReturnCode
		{
			get
			{
				return m_ReturnCode;
			}
		}
	}
}
