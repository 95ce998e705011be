/*
 * Declares a contract for reading a control's text box result and sending it text.
 */
using System.ComponentModel.Design;
using System.Security.Policy;

namespace Mibevex.Sun.TextBoxReader.UiAutomation
{
    public interface IPersistentTextControl
    {
        TextBoxResult GetTextBox();
        void SendText(string text);
    }
}
