/*
 * Owns a native color-correction handle wrapper and releases both the handle and the wrapper on
 * Dispose.
 */
using System;
using System.Runtime.InteropServices;
using LorbeVan.UniFoundationNet;

namespace LorbeVan.UniTransformNet
{
    public class UniColorCorrection : IDisposable
{
    public enum enUniColorCorrectionType
    {
        MatrixInt8,
        MatrixInt16
    }

    unsafe public CC_HANDLE_WRAP* m_ccHandle;


    unsafe void DestroyHandle()
	{
		if (m_ccHandle == null)
		{
			return;
		}
		// The inner handle is read from the wrapper, so it is released before the wrapper is
		// deleted.
		Module1.UIT_DestroyColorCorrection(m_ccHandle->m_handle);
		Module1.delete(m_ccHandle);
		// A second Dispose then returns early at the null check.
		m_ccHandle = null;
	}


    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bDisposing)
    {
    if (bDisposing)
    {
    	DestroyHandle();
    }
    }
    public void Dispose()
    {
    Dispose(true);
    GC.SuppressFinalize(this);
    }


};

}
