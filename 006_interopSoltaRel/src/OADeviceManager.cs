// Stand-in for the OADeviceManager coclass of the Olympus Audio SDK (type library SoltaRel), whose
// COM server and declarations can't be had here. This manager sees no device: it never raises
// OnDeviceNotify, and GetDevice finds no handle.
using System;

namespace interop.SoltaRel
{
	public delegate void IOADeviceEvent_OnDeviceNotifyEventHandler(oaDeviceEvent eventType, uint deviceHandle);

	public class OADeviceManager : IOADeviceManager
	{
		/// <summary>
		/// Raised when a device is connected or disconnected; the handle identifies it in
		/// GetDevice.
		/// </summary>
		public event IOADeviceEvent_OnDeviceNotifyEventHandler OnDeviceNotify;

		public OADevice GetDevice(uint deviceHandle)
		{
			throw new ArgumentException($"No Olympus device has the handle {deviceHandle}.", nameof(deviceHandle));
		}

		public void Terminate()
		{
		}
	}
}
