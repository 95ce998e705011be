// Stand-in for the button event of the Olympus Audio SDK (type library SoltaRel): the event
// interface of a device and its handler.
namespace interop.SoltaRel
{
	public delegate void IOAButtonEvent_OnButtonNotifyEventHandler(oaButtonID buttonID, oaFunctionID functionID, oaButtonEvent buttonEvent);

	public interface IOAButtonEvent_Event
	{
		event IOAButtonEvent_OnButtonNotifyEventHandler OnButtonNotify;
	}
}
