// Stand-in for the enums of the Grundig DigtaSDK AdapterServer that the code uses. The MICSTAT
// and click-type values are the ones GrundigButtonInterpreter works with; the device property
// values are not known here.
namespace Mibevex.SunWin.Logic.Service;

public enum tagDEVICEPROPERTIES
{
	DP_PUSH_BUTTONS = 1,
	DP_INTERNATIONAL_MODE = 2,
}

public enum tagMICSTAT
{
	MICSTAT_STOP = 128,
	MICSTAT_REWIND = 129,
	MICSTAT_FORWARD = 130,
	MICSTAT_PLAY = 131,
	MICSTAT_REC = 134,
	MICSTAT_RECPLAYSTOP = 155,
}

public enum tagMICSTAT_CLICKTYPE
{
	MICSTAT_CLICKTYPE_CLICK = 0,
	MICSTAT_CLICKTYPE_BUTTONDOWN = 3,
	MICSTAT_CLICKTYPE_BUTTONUP = 4,
}
