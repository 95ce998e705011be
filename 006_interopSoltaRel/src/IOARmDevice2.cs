// Stand-in for the IOARmDevice2 interface of the Olympus Audio SDK (type library SoltaRel): hands
// out the RM function interface asked for by riid as an interface pointer.
using System;

namespace interop.SoltaRel
{
	public interface IOARmDevice2
	{
		void QueryRmFunctionInterface(ref Guid riid, ref IntPtr ppv);
	}
}
