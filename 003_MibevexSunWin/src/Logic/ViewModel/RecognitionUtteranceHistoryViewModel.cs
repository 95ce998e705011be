/*
 * Mirrors the live recognition history into a list of display items, optionally newest first, and
 * lets the user export selected or all items as JSON lines or copy them to the clipboard as text.
 * The list is filled only in development mode. Any change to the live history or to the ordering
 * flag rebuilds the whole list. For the clipboard, each item's top transcript is parsed into
 * actions in oldest-first order. Each action is formatted against the text already built, so the
 * insertion formatting sees what earlier items produced.
 */
using System.Windows.Input;
using Mibevex.Sun.Shared.Model;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.ViewModel;

public class RecognitionUtteranceHistoryViewModelItem
{
    private readonly RecognitionHistoryItem item;

    public RecognitionUtteranceHistoryViewModelItem(RecognitionHistoryItem item)
    {
        this.item = item;
    }

    public DateTimeOffset Timestamp => item.Timestamp;
    public AvailableRecognizerModel Model => item.Model;
    public RecognitionResult Recognition => item.Recognition;
    /// <summary>
    /// Top hypothesis transcript, or an empty string when the recognition has no hypotheses.
    /// </summary>
    public string Text => item.Recognition.Result.Hypotheses.Count > 0 ? item.Recognition.Result.Hypotheses[0].Transcript : "";
    /// <summary>
    /// Set by the view and read by the selected-item save and copy paths. Each rebuild creates new
    /// items, so any history change clears the selection.
    /// </summary>
    public bool IsSelected { get; set; } = false;
}

public class RecognitionUtteranceHistoryViewModel : ViewModelBase
{
    private readonly LiveRecognition liveRecognition;
    private readonly ILogger<RecognitionUtteranceHistoryViewModel> logger;
    private readonly IPrepareTextForInsertion prepareTextForInsertion;
    private readonly RecognitionToActionParser recognitionToActionParser;
    private readonly UserInformation userInformation;

    private List<RecognitionUtteranceHistoryViewModelItem> _History = new List<RecognitionUtteranceHistoryViewModelItem>();
    public List<RecognitionUtteranceHistoryViewModelItem> History
    {
        get { return _History; }
        // History is replaced as a whole rather than changed in place, so the SetField
        // notification is what refreshes bindings.
        set { SetField(ref _History, value); }
    }

    private bool _OrderDesending = true;
    public bool OrderDesending
    {
        get { return _OrderDesending; }
        set { SetField(ref _OrderDesending, value); }
    }

    public ICommand SaveSelectedItemsCommand { get; set; }
    public ICommand SaveAllItemsCommand { get; set; }
    public ICommand CopySelectedItemsCommand { get; set; }
    public ICommand CopyAllItemsCommand { get; set; }


    public RecognitionUtteranceHistoryViewModel(
        LiveRecognition liveRecognition,
        ILogger<RecognitionUtteranceHistoryViewModel> logger,
        IPrepareTextForInsertion prepareTextForInsertion,
        RecognitionToActionParser recognitionToActionParser,
        UserInformation userInformation)
    {
        this.liveRecognition = liveRecognition;
        this.logger = logger;
        this.prepareTextForInsertion = prepareTextForInsertion;
        this.recognitionToActionParser = recognitionToActionParser;
        this.userInformation = userInformation;

        // Every add, remove or reset in the live history triggers a full rebuild of the display
        // list.
        liveRecognition.History.CollectionChanged += History_CollectionChanged;
        SaveSelectedItemsCommand = new RelayCommand(_ => SaveSelectedItems());
        SaveAllItemsCommand = new RelayCommand(_ => SaveAllItems());
        CopySelectedItemsCommand = new RelayCommand(_ => CopySelectedItems());
        CopyAllItemsCommand = new RelayCommand(_ => CopyAllItems());
        // Toggling the ordering flag rebuilds the list so the view reflects the new order at once.
        this.PropertyChanged += (s, e) =>
        {
            if(e.PropertyName == nameof(OrderDesending))
            {
                UpdateItems();
            }
        };
    }

    private void History_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateItems();
    }

    private void UpdateItems()
    {
        // Outside development mode the list is never refilled, so History keeps its previous
        // contents (initially empty) and the save and copy commands act on those.
        if (!userInformation.DevelopmentMode)
        {
            return;
        }

        var items = liveRecognition.History.ToList();
        // When false, items keep the order of the live history collection.
        if (OrderDesending)
        {
            items = items.OrderByDescending(x => x.Timestamp).ToList();
        }
        
        var array = new List<RecognitionUtteranceHistoryViewModelItem>();
        foreach (var item in items)
        {
            array.Add(new RecognitionUtteranceHistoryViewModelItem(item));
        }

        History = array;
    }

    public void SaveAllItems()
    {
        logger.LogInformation($"Export all {History.Count} recognized text to file");
        SaveToFile(History);
    }

    public void SaveSelectedItems()
    {
        // Deferred query: Count() and SaveToFile each enumerate it separately.
        var selectedItems = History.Where(x => x.IsSelected);
        logger.LogInformation($"Exports {selectedItems.Count()} selected recognized text to file");
        SaveToFile(selectedItems);
    }

    private void SaveToFile(IEnumerable<RecognitionUtteranceHistoryViewModelItem> items)
    {
        var now = DateTime.Now;
        // The file name follows the pattern Recognitions_yyyy_MM_dd_HH_mm_ss.jsonl in local time.
        // Each item is passed with an empty label. The per-item callback writes one JSON line per
        // recognition, and the other two callbacks write nothing.
        ExportUtility.ExportRecognitions($"Recognitions_{now:yyyy}_{now:MM}_{now:dd}_{now:HH}_{now:mm}_{now:ss}.jsonl", "jsonl", "Json lines file", items.Select(x => ("", x.Recognition)),
            (output, info) =>
            {
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(info.RecognitionResult);
                output.AppendLine(json);
            },
            (output) =>
            {
            },
            (output) =>
            {
            });
    }

    public void CopySelectedItems()
    {
        var selectedItems = History.Where(x => x.IsSelected).ToList();
        logger.LogInformation($"Exports {selectedItems.Count()} selected recognized text to clipboard");
        
        var recrodedText = GetRecognizedText(selectedItems);
        SetClipBoard(recrodedText);
    }

    public void CopyAllItems()
    {
        logger.LogInformation($"Export all {History.Count} recognized text to clipboard");

        var recrodedText = GetRecognizedText(History);
        SetClipBoard(recrodedText);
    }

    private void SetClipBoard(string text)
    {
        // Bare line feeds become CRLF so Windows text consumers see separate lines.
        text = text.Replace("\n", "\r\n");
        logger.LogInformation($"Sets Clipboard text: '{text}'");
        // Clearing first means an empty or whitespace-only result leaves the clipboard empty
        // instead of keeping older content.
        System.Windows.Forms.Clipboard.Clear();
        if (!string.IsNullOrWhiteSpace(text))
        {
            var dataObject = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.UnicodeText, text);
            System.Windows.Forms.Clipboard.SetDataObject(dataObject);
            System.Windows.Forms.Clipboard.SetText(text, System.Windows.Forms.TextDataFormat.UnicodeText);
        }
    }

    private string GetRecognizedText(IEnumerable<RecognitionUtteranceHistoryViewModelItem> items)
    {
        // Always oldest first, whatever OrderDesending says, so copied text reads in spoken order.
        var sortedItems = items.OrderBy(x => x.Timestamp);
        var recognizedText = new System.Text.StringBuilder();

        foreach (var item in sortedItems)
        {
            var actionResults = recognitionToActionParser.Parse(item.Text, item.Model.Id, null);

            // The text built so far is passed in so the formatting of this item's first action can
            // depend on what precedes it.
            recognizedText.Append(GetText(actionResults.Actions, recognizedText.ToString()));
        }

        return recognizedText.ToString();
    }


    private string GetText(List<BaseAction> actions, string previousText)
    {
        // The caret starts at the end of the earlier text. Each formatted action is inserted at
        // the caret, and the caret moves past it. Only the newly added suffix is returned.
        // Example: previous "hello" (length 5) plus an action formatted to " world" gives "hello
        // world" with caret 11, and the method returns " world".
        var textBox = new SunTextBox(previousText, previousText.Length);
        foreach (var action in actions)
        {
            var text = GetText(action);

            text = prepareTextForInsertion.Format(text, textBox);
            textBox = new SunTextBox(textBox.Text.Insert(textBox.Caret, text), textBox.Caret + text.Length);
        }

        return textBox.Text[previousText.Length..];
    }

    /// <summary>
    /// Text actions yield their text, and the Return key yields a newline. Any other key yields its
    /// enum name, and any other action type yields an empty string.
    /// </summary>
    private static string GetText(BaseAction action)
    {
        var text = "";
        if (action is ActionText at)
        {
            text = at.Text;
        }
        else if (action is ActionKeypress kp)
        {
            if (kp.Key == VirtualKeyCode.RETURN)
            {
                text = Environment.NewLine;
            }
            else
            {
                text = kp.Key.ToString();
            }
        }

        return text;
    }
}
