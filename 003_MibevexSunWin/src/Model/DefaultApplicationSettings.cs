/*
 * Holds default values for popup notifications, the topmost window, dictation box behavior and
 * text transfer type.
 */
namespace Mibevex.SunWin.Model
{
    public class DefaultApplicationSettings
    {
        public bool EnableSpeechCommandPopupNotification { get; set; }
        public bool IsWindowTopmost { get; set; }
        public DictationBoxBehavior DefaultDictationBoxBehavior { get; set; }
        public TextTransferType DefaultTextTransferType { get; set; }
    }
}
