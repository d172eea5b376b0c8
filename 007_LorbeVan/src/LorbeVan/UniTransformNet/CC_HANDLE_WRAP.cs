/*
 * Opaque eight-byte value type holding a single long, laid out sequentially.
 */
using System.Runtime.InteropServices;

namespace LorbeVan.UniTransformNet {
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct CC_HANDLE_WRAP {
		private long nativeData;
	}
}
