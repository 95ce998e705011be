/*
 * An immutable snapshot of a text box's text and caret position.
 */
namespace Mibevex.SunWin.Model
{
    public class SunTextBox
    {
        public string Text { get; }
        public int Caret { get; }

        public SunTextBox(string Text, int Caret)
        {
            // Null text throws before the caret is checked. The caret may range from 0 to
            // Text.Length inclusive, so for "abc" the values 0 to 3 are accepted, while 4 or -1
            // throw.
            this.Text = Text ?? throw new ArgumentNullException(nameof(Text));
            if (Caret > Text.Length || Caret < 0) throw new ArgumentException($"{nameof(Caret)} is not valid, it has to be bigger than 0 but smaller than {nameof(Text)}.{nameof(Text.Length)}. " +
                    $"Text: '{Text}', " +
                    $"Text.Length: {Text.Length}, " +
                    $"CaretIndex {Caret}", nameof(Caret));
            this.Caret = Caret;
        }
    }
}
