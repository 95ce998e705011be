/*
 * Declares a COM interface matched by GUID, giving managed callers one Terminate call through an
 * IUnknown-based vtable.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace interop.SoltaRel
{
	[ComImport]
	[Guid("D3EB6C25-2469-413A-BF4A-B94E7B8391C1")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOADeviceManager
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Terminate();
	}
}
