// Stand-in for PIA.SpMikeCtrl.SpeechMikeControl (Philips SpeechMike SDK control). The device and
// its driver can't be had here: this control has no device attached, so it raises no events and
// sets no display.
namespace PIA.SpMikeCtrl;

public delegate void SPMEventButtonEventHandler(int lDeviceID, spmControlDeviceEvent EventId);

public delegate void SPMEventDeviceConnectedEventHandler(int lDeviceID);

public class SpeechMikeControl
{
	/// <summary>
	/// Raised when a button of a device is pressed or released.
	/// </summary>
	public event SPMEventButtonEventHandler? SPMEventButton;

	/// <summary>
	/// Raised when a device is connected.
	/// </summary>
	public event SPMEventDeviceConnectedEventHandler? SPMEventDeviceConnected;

	public void Initialize()
	{
	}

	public void Deinitialize()
	{
	}

	/// <summary>
	/// Starts delivering the device events.
	/// </summary>
	public void Activate()
	{
	}

	/// <summary>
	/// Stops delivering the device events.
	/// </summary>
	public void Deactivate()
	{
	}

	/// <summary>
	/// Sets the display (LEDs) of a device.
	/// </summary>
	public void DisplayState(int lDeviceID, spmDisplayState state)
	{
	}
}
