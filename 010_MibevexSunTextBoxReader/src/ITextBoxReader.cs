/*
 * Declares one operation that returns a text box reading as a TextBoxResult.
 */
namespace Mibevex.Sun.TextBoxReader;

public interface ITextBoxReader
{
    TextBoxResult GetTextBox();
}
