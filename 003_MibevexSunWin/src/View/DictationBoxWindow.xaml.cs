using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Mibevex.SunWin.Logic;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.ViewModel;

#pragma warning disable IDE0065 // Misplaced using directive
namespace Mibevex.SunWin.View;
#pragma warning restore IDE0065 // Misplaced using directive

public partial class DictationBoxWindow
{
    #region Properties

    /// <summary>
    /// Zero until Loaded runs; TakeFocus compares and sets the foreground window with it.
    /// </summary>
    public IntPtr WindowHandlerPtr { get; private set; }

    #endregion

    #region Members

    private DictationBoxViewModel? viewModel;
    private readonly SnapWindow snapWindow;

    #endregion

    public DictationBoxWindow()
    {
        InitializeComponent();

        snapWindow = new SnapWindow(this);
        textBox.TextChanged += TextBox_TextChanged;
        textBox.SelectionChanged += TextBox_SelectionChanged;
        DataContextChanged += Window_DataContextChanged;

        Unloaded += Dictate_Unloaded;
        Loaded += Dictate_Loaded;
    }

    private void Dictate_Loaded(object sender, RoutedEventArgs e)
    {
        var interopHelper = new WindowInteropHelper(this);
        // The handle is read on Loaded, when the window has its native handle.
        WindowHandlerPtr = interopHelper.Handle;

        textBox.Focus();
    }

    public void MoveToPosition(double left, double top)
    {
        snapWindow.MoveToPosition(left, top);
    }

    /// <summary>
    /// Detaches every handler this window added, including Loaded and DataContextChanged, and drops
    /// the view model.
    /// </summary>
    private void Dictate_Unloaded(object? sender, RoutedEventArgs e)
    {
        if (textBox != null)
        {
            textBox.TextChanged -= TextBox_TextChanged;
            textBox.SelectionChanged -= TextBox_SelectionChanged;
        }

        if (viewModel != null)
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        Unloaded -= Dictate_Unloaded;
        Loaded -= Dictate_Loaded;

        viewModel = null;
        DataContextChanged -= Window_DataContextChanged;
    }

    /// <summary>
    /// Moves the PropertyChanged subscription to the new view model; a non-DictationBoxViewModel
    /// leaves the old reference in place, unsubscribed.
    /// </summary>
    private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (viewModel != null)
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        if (e.NewValue is DictationBoxViewModel newViewModel)
        {
            this.viewModel = newViewModel;
            newViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // PropertyChanged might be triggered not from the main ui thread.
        // If this is the case, we need to use the main dispatcher to modify the textbox
        Application.Current.Dispatcher.Invoke(() =>
        {
            // The view model may have been cleared by Unloaded before this delegate runs.
            if (viewModel == null)
                return;

            // update caret
            if (e.PropertyName == nameof(viewModel.Caret) && viewModel.Caret != textBox.CaretIndex)
            {
                textBox.CaretIndex = viewModel.Caret;
                ScrollToCaret();
            }
            // update text
            else if (e.PropertyName == nameof(viewModel.Text) && viewModel.Text != textBox.Text)
            {
                // Grouping the replacement as one change makes it a single edit for the text box.
                textBox.BeginChange();
                textBox.SelectAll();
                textBox.SelectedText = viewModel.Text; // update in this way preseves the content of the clipboard
                // Caret is set after the text, since replacing everything moves the caret to the
                // end of the new text.
                textBox.CaretIndex = viewModel.Caret;

                ScrollToCaret();

                textBox.EndChange();

                // if the changes start at the beginning of the box, then its not visible but still scrolled from a previously larger string
                // due to some weird rendering delay we need to update the visibility a second time after processing the weird xaml event stuff
                ScrollToCaret();
            }

        });
    }

    private void ScrollToCaret()
    {
        try
        {
            // Scrolls so the line holding the caret is visible.
            textBox.ScrollToLine(textBox.GetLineIndexFromCharacterIndex(textBox.CaretIndex));
        }
        catch
        {
            // sometimes getting the linindex fails, but we can ignore this error
        }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Only pushes text that differs, which stops the echo from the view model's
        // PropertyChanged from looping.
        if (viewModel != null && viewModel.Text != textBox.Text)
        {
            viewModel.Text = textBox.Text;
            ScrollToCaret();
        }
    }

    private void TextBox_SelectionChanged(object sender, RoutedEventArgs e)
    {
        if (viewModel != null && viewModel.Caret != textBox.CaretIndex)
        {
            viewModel.Caret = textBox.CaretIndex;
        }
    }

    #region Click Events

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void CopyToClipbord_Click(object sender, RoutedEventArgs e)
    {
        Clipboard.SetText(textBox.Text);
    }

    #endregion

    /// <summary>
    /// Does nothing while this window is already in the foreground, so an active box keeps its
    /// caret and selection.
    /// </summary>
    internal void TakeFocus()
    {
        // only changes the focus if dictation window is not active, because we take focus away on opening the dictation box
        if (WindowUtility.GetForegroundWindow() != WindowHandlerPtr)
        {
            // Runs on the window's own thread because focus and native calls need the UI thread.
            Dispatcher?.Invoke(() =>
            {
                WindowUtility.SetForegroundWindow(WindowHandlerPtr);
                textBox.Focus();
            });
        }
    }
}
