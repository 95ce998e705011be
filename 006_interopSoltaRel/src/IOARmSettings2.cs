// Stand-in for the IOARmSettings2 interface of the Olympus Audio SDK (type library SoltaRel): the
// button functions of an RM device, written to the device by Transfer.
namespace interop.SoltaRel
{
	public interface IOARmSettings2
	{
		oaFunctionID get_Basic_CustomButton_Function(oaButtonID buttonID);

		void set_Basic_CustomButton_Function(oaButtonID buttonID, oaFunctionID functionID);

		void Transfer();
	}
}
