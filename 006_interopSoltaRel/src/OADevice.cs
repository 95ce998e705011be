// Stand-in for the OADevice coclass of the Olympus Audio SDK (type library SoltaRel): a device with
// the interfaces the code casts it to. The stand-in OADeviceManager hands out none.
using System;

namespace interop.SoltaRel
{
	public class OADevice : IOARmDevice, IOARmDevice2, IOAButtonEvent_Event
	{
		internal OADevice()
		{
		}

		public event IOAButtonEvent_OnButtonNotifyEventHandler OnButtonNotify;

		// Stand-in members for what AttachDevice reads of a device; the SDK's own names for them
		// are not known here.

		/// <summary>
		/// The handle the device manager reports the device under.
		/// </summary>
		public uint Handle { get; }

		/// <summary>
		/// The model name, e.g. "RM-4010P" or "DR-2200".
		/// </summary>
		public string ModelName { get; } = "";

		public oaDeviceType DeviceType { get; }

		/// <summary>
		/// True when the record button is a push button, false for a slide switch.
		/// </summary>
		public bool IsPushButton { get; }

		public string SerialNumber { get; } = "";

		public uint VendorID { get; }

		public uint ProductID { get; }

		public oaLEDControlMode LEDControlMode { get; set; }

		public void set_ControlLED(oaRmLEDColor color, oaRmLEDMode mode)
		{
		}

		/// <summary>
		/// The stand-in has no function interfaces: ppv stays zero.
		/// </summary>
		public void QueryRmFunctionInterface(ref Guid riid, ref IntPtr ppv)
		{
		}
	}
}
