/*
 * Holds a pixel transport format as five fields (color code, alignment, bit depth, endianness and
 * Bayer pattern), each exposed through a get/set property. No native resource is held, so Dispose
 * reaches only the empty ReleaseResources.
 */
using System;
using System.Runtime.InteropServices;
using LorbeVan.UniFoundationNet;

namespace LorbeVan.UniTransformNet
{
    public class UniTransportFormatInfo : IDisposable
{
    enUniColorCode m_eColorCode;
    enUniAlignment m_eAlignment;
    uint m_nBitDepth;
    enUniEndianness m_eEndianness;
    enUniBayerPattern m_eBayerPattern;


	/// <summary>
	/// Stores each argument unchanged, and no combination is checked here.
	/// </summary>
	public UniTransportFormatInfo(enUniColorCode colorcode,
		enUniAlignment alignment, uint bitdepth, enUniEndianness endianness, enUniBayerPattern bayerpattern)
	{
		m_eColorCode = colorcode;
		m_eAlignment = alignment;
		m_nBitDepth = bitdepth;
		m_eEndianness = endianness;
		m_eBayerPattern = bayerpattern;
	}
	/// <summary>
	/// Sets each enum to its End, Last or LAST member and bit depth to 0, instead of leaving the
	/// fields at their zero defaults.
	/// </summary>
	public UniTransportFormatInfo()
	{
		m_eColorCode = enUniColorCode.End;
		m_eAlignment = enUniAlignment.Last;
		m_nBitDepth = 0;
		m_eEndianness = enUniEndianness.Last;
		m_eBayerPattern = enUniBayerPattern.LAST;
	}

	void ReleaseResources()
	{
	}

    public enUniColorCode ColorCode
    {
        get
        {
            return m_eColorCode;
        }
        set
        {
            m_eColorCode = value;
        }
    }
    public enUniAlignment Alignment
    {
        get
        {
            return m_eAlignment;
        }
        set
        {
            m_eAlignment = value;
        }
    }
    /// <summary>
    /// Accepts any uint, and 0 is what the parameterless constructor leaves.
    /// </summary>
    public uint BitDepth
    {
        get
        {
            return m_nBitDepth;
        }
        set
        {
            m_nBitDepth = value;
        }
    }
    public enUniEndianness Endianness
    {
        get
        {
            return m_eEndianness;
        }
        set
        {
            m_eEndianness = value;
        }
    }
    public enUniBayerPattern BayerPattern
    {
        get
        {
            return m_eBayerPattern;
        }
        set
        {
            m_eBayerPattern = value;
        }
    }
	/// <summary>
	/// Dispose(false) does nothing, and with true it calls the empty ReleaseResources, so disposing
	/// changes no field and the properties still work afterwards.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bDisposing)
	{
		if (bDisposing)
		{
			ReleaseResources();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}


};
}
