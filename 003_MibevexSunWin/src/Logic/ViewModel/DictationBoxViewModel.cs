/*
 * Holds the dictated text and caret position for a dictation box and forwards open, focus and
 * open-state requests to the window behind IDictationBoxWindow. Setting non-empty text opens the
 * window before the new text is stored and announced; null or empty text leaves the window as it
 * is.
 */
using System.ComponentModel;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class DictationBoxViewModel : ViewModelBase, IDictationBox, INotifyPropertyChanged
    {
        private string _Text = "";
        private int _Caret = 0;
        private readonly IDictationBoxWindow dictationBoxWindow;

        public DictationBoxViewModel(IDictationBoxWindow dictationBoxWindow)
        {
            this.dictationBoxWindow = dictationBoxWindow;
        }

        public string Text
        {
            get => _Text;
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    dictationBoxWindow.Open();
                }

                SetField(ref _Text, value);
            }
        }

        public int Caret
        {
            get => _Caret;
            set => SetField(ref _Caret, value);
        }

        /// <summary>
        /// Not set in this class; whoever creates the view model must assign it before it is used.
        /// </summary>
        public TransferTextCommand TransferTextCommand { get; set; }

        public bool IsOpen => dictationBoxWindow.IsOpen;

        public void TakeFocus()
        {
            dictationBoxWindow.TakeFocus();
        }
    }
}
