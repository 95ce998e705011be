// Stand-in for the enums of the Olympus Audio SDK (type library SoltaRel) that the code uses; the
// SDK's numeric values are not known here.
using System;

namespace interop.SoltaRel
{
	[Flags]
	public enum oaDeviceType
	{
		oaDeviceRMBaseDevice = 1,
		oaDeviceKFBaseDevice = 2,
	}

	public enum oaDeviceEvent
	{
		oaDeviceConnected,
		oaDeviceDisconnected,
	}

	public enum oaButtonID
	{
		oaButtonID_Rec,
		oaButtonID_2,
	}

	public enum oaFunctionID
	{
		oaFunctionID_None,
		oaFunctionID_m_Record,
	}

	public enum oaButtonEvent
	{
		oaButtonEvent_Down,
		oaButtonEvent_Up,
	}

	public enum oaLEDControlMode
	{
		oaLEDControlDefault,
		oaLEDControlCommand,
	}

	public enum oaRmLEDColor
	{
		oaRmLEDColor_Rec,
	}

	public enum oaRmLEDMode
	{
		oaRmLEDOff,
		oaRmLEDOn,
	}
}
