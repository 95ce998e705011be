// Stand-in for the AdapterControl coclass of the Grundig DigtaSDK AdapterServer, whose COM server
// and devices can't be had here. No device is ever found: Open leaves it closed, nothing is
// connected and no event is raised.
namespace Mibevex.SunWin.Logic.Service;

public delegate void _IAdapterControlEvents_MicStatExEventHandler(int micStat, int micStatClickType, string description);

public delegate void _IAdapterControlEvents_MicStatHWEventHandler(string hardware, string lastHardware);

public class AdapterControl
{
	/// <summary>
	/// A button of the device changed; micStat is a <see cref="tagMICSTAT"/> and
	/// micStatClickType a <see cref="tagMICSTAT_CLICKTYPE"/>.
	/// </summary>
	public event _IAdapterControlEvents_MicStatExEventHandler? MicStatEx;

	/// <summary>
	/// The connected hardware changed.
	/// </summary>
	public event _IAdapterControlEvents_MicStatHWEventHandler? MicStatHW;

	/// <summary>
	/// 1 while a device is open, else 0.
	/// </summary>
	public int IsOpen { get; private set; }

	/// <summary>
	/// 1 lets Open find the device itself.
	/// </summary>
	public int AutoDetect { get; set; }

	/// <summary>
	/// 1 while a device is connected, else 0.
	/// </summary>
	public int IsConnected { get; private set; }

	/// <summary>
	/// The identification of the last connected device.
	/// </summary>
	public string LastID { get; private set; } = "";

	/// <summary>
	/// The USB properties of the connected device.
	/// </summary>
	public IUsbAdapter IUsbAdapter => throw new InvalidOperationException("No Grundig device is connected.");

	/// <summary>
	/// The device's own control interface, null when there is none.
	/// </summary>
	public object? InnerInterfaceEx => null;

	public void Open(string device, int flags)
	{
	}

	/// <summary>
	/// Registers the process as the one that gets the device events; 0 when another one is
	/// registered.
	/// </summary>
	public int RegisterApp(int processId)
	{
		return 1;
	}
}
