/*
 * Backs a settings view for how recognized text is delivered. It exposes drop-down option lists
 * and pass-through properties that read and write the chosen values directly on two text transfer
 * services, a dedicated-application transfer object and the user information model. It holds no
 * setting state of its own and raises no change notifications; the values live in the injected
 * objects.
 */
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service.TextTransfer;
using Mibevex.SunWin.Model;
using System.Collections.Generic;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class TextTransferViewModel : ViewModelBase
    {
        private readonly ITextTransferService textTransferService;
        /// <summary>
        /// Second transfer service, whose TextTransferType SelectedTextTransferType keeps equal to
        /// the first one's.
        /// </summary>
        private readonly ITextTransferService forceTextTransferService;
        private readonly DedicatedApplicationTransfer dedicatedApplicationTransfer;
        private readonly UserInformation userInformation;

        /// <summary>
        /// Expression-bodied, so every read builds a new list, while TextTransferTypes and
        /// LiveRecognitionStoppingTypes below are built once per instance. Each item pairs an enum
        /// value with a resource-style key.
        /// </summary>
        public List<DropDownItemViewModel<DictationBoxBehavior>> DictationBoxBehaviors => new List<DropDownItemViewModel<DictationBoxBehavior>>
        {
            new DropDownItemViewModel<DictationBoxBehavior>( DictationBoxBehavior.NeverShow, "TextTransferView.DictationBox.NeverShow.Title", true),
            new DropDownItemViewModel<DictationBoxBehavior>( DictationBoxBehavior.UserFriendly, "TextTransferView.DictationBox.UserFriendly.Title", true),
            new DropDownItemViewModel<DictationBoxBehavior>( DictationBoxBehavior.SafeTextFormat, "TextTransferView.DictationBox.SafeTextFormat.Title", true),
            new DropDownItemViewModel<DictationBoxBehavior>( DictationBoxBehavior.AlwaysShow, "TextTransferView.DictationBox.AlwaysShow.Title", true),
        };

        public List<DropDownItemViewModel<TextTransferType>> TextTransferTypes { get; private set; } = new List<DropDownItemViewModel<TextTransferType>>
        {
            new DropDownItemViewModel<TextTransferType>( TextTransferType.Clipboard, "TextTransferView.TextTransfer.Clipboard.Title",true),
            new DropDownItemViewModel<TextTransferType>( TextTransferType.KeyboardBuffer, "TextTransferView.TextTransfer.KeyboardBuffer.Title", true),
        };

        public List<DropDownItemViewModel<LiveRecognitionStoppingType>> LiveRecognitionStoppingTypes { get; private set; } = new List<DropDownItemViewModel<LiveRecognitionStoppingType>>
        {
            new DropDownItemViewModel<LiveRecognitionStoppingType>( LiveRecognitionStoppingType.StopImmediately, "TextTransferView.StopRecognizer.StopImmediately.Title", true),
            new DropDownItemViewModel<LiveRecognitionStoppingType>( LiveRecognitionStoppingType.WaitForRecognition, "TextTransferView.StopRecognizer.WaitForRecognition.Title", true),
        };

        public DictationBoxBehavior SelectedDictationBoxBehavior
        {
            get => textTransferService.DictationBoxBehavior;
            set => textTransferService.DictationBoxBehavior = value;
        }

        /// <summary>
        /// Reads only from textTransferService but writes to both services, so the two stay in step
        /// as long as changes go through this property.
        /// </summary>
        public TextTransferType SelectedTextTransferType
        {
            get => textTransferService.TextTransferType;
            set
            {
                textTransferService.TextTransferType = value;
                forceTextTransferService.TextTransferType = value;
            }
        }

        /// <summary>
        /// Stored on userInformation rather than on a transfer service, like
        /// AutoAddNewLineAfterTextTransfer.
        /// </summary>
        public LiveRecognitionStoppingType SelectedLiveRecognitionStoppingType
        {
            get => userInformation.LiveRecognitionStoppingType;
            set => userInformation.LiveRecognitionStoppingType = value;
        }

        public bool AutoAddNewLineAfterTextTransfer
        {
            get => userInformation.AutoAddNewLineAfterTextTransfer;
            set => userInformation.AutoAddNewLineAfterTextTransfer = value;
        }

        public bool EnableWordTransfer
        {
            get => dedicatedApplicationTransfer.EnableWordTransfer;
            set => dedicatedApplicationTransfer.EnableWordTransfer = value;
        }


        /// <summary>
        /// All four dependencies are stored as given and only dereferenced by the properties, so a
        /// null argument fails only when a bound property is read or written.
        /// </summary>
        public TextTransferViewModel(ITextTransferService textTransferService,
            ITextTransferService forceTextTransferService,
            DedicatedApplicationTransfer dedicatedApplicationTransfer,
            UserInformation userInformation)
        {
            this.textTransferService = textTransferService;
            this.forceTextTransferService = forceTextTransferService;
            this.dedicatedApplicationTransfer = dedicatedApplicationTransfer;
            this.userInformation = userInformation;
        }

    }
}
