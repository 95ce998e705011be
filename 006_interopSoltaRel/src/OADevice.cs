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
