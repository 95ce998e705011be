// Stand-in for the IOARmDevice interface of the Olympus Audio SDK (type library SoltaRel): the LED
// control of an RM device.
namespace interop.SoltaRel
{
	public interface IOARmDevice
	{
		oaLEDControlMode LEDControlMode { get; set; }

		void set_ControlLED(oaRmLEDColor color, oaRmLEDMode mode);
	}
}
