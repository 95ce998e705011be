/*
 * Declares an IUnknown-based COM interface whose two methods map, in declared order, onto the
 * native vtable slots after IUnknown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace interop.SoltaRel
{
	[Guid("7ADC5F31-8AC6-415E-8F0C-4D62C6DAA608")]
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOADvrDevice
	{
		/// <summary>
		/// Returns a raw IntPtr, not a wrapped object, for the interface named by riid.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void QueryDvrFunctionInterface([In] ref Guid riid, out IntPtr ppObject);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void DisplayDownloadCompleted();
	}
}
