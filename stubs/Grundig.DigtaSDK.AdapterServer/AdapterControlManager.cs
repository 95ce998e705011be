// Stand-in for the AdapterControlManager coclass of the Grundig DigtaSDK AdapterServer, whose COM
// server can't be had here.
namespace Mibevex.SunWin.Logic.Service;

public class AdapterControlManager
{
	/// <summary>
	/// Stand-in member: hands out the control of the adapter; the SDK's own name for this is not
	/// known here.
	/// </summary>
	public AdapterControl GetAdapterControl()
	{
		return new AdapterControl();
	}
}
