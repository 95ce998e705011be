// Stand-in for the enums of PIA.SpMikeCtrl (Philips SpeechMike SDK control) that the code uses;
// the SDK's numeric values are not known here.
namespace PIA.SpMikeCtrl;

public enum spmDisplayState
{
	spmDISPLAY_ALLOFF,
	spmDISPLAY_RSSIDOTS1,
}

public enum spmControlDeviceEvent
{
	spmCDE_BTN1_DOWN,
	spmCDE_BTN1_UP,
}
