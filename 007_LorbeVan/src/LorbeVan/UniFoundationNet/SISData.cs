/*
 * Owns a pointer to a native S_SIS_DATA block, reads its first field as a cycle counter and frees
 * the block on Dispose.
 */
using System;
using System.Runtime.InteropServices;
using LorbeVan.UniTransformNet;

namespace LorbeVan.UniFoundationNet
{
    public class SISData : IDisposable
    {
        public unsafe S_SIS_DATA* m_sis_data;


        public unsafe uint CycleCounter
        {
            get {
                // Reads the first four bytes as an int and then casts it, so -1 yields 4294967295.
                return (uint)(*(int*)m_sis_data);
            }
        }


        unsafe void DeleteNativeData()
	{
		if (m_sis_data != null)
		{
			Module1.delete(m_sis_data);
			m_sis_data = null;
		}
	}
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
		if (bDisposing)
		{
			DeleteNativeData();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}



    }
}
