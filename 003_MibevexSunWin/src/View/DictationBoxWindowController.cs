using Mibevex.SunWin.Logic.Interface;
using System;
using System.ComponentModel;
using System.Windows;

#pragma warning disable IDE0065 // Misplaced using directive
namespace Mibevex.SunWin.View;
#pragma warning restore IDE0065 // Misplaced using directive

/// <summary>
/// Owns at most one dictation box at a time; IsOpen is true while that window is held.
/// </summary>
public class DictationBoxWindowController(ICaretXYPositionReader caretXYPositionReader, Speechbar speechbar) : IDictationBoxWindow, IDisposable
{

    /// <summary>
    /// ViewModel für das Fenster
    /// </summary>
    public object? ViewModel { get; set; }

    #region Window

    /// <summary>
    /// Status ob das Fenster offen ist oder nicht.
    /// </summary>
    public bool IsOpen
    {
        get { return dictationBoxWindow != null; }
    }

    private DictationBoxWindow? dictationBoxWindow;

    public event EventHandler? Closed;

    /// <summary>
    /// Öffnet das Fenster.
    /// </summary>
    public void Open()
    {
        // Creating, restoring and closing a WPF window must happen on the UI thread, so callers on
        // other threads are marshalled there.
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (dictationBoxWindow == null)
            {
                CreateNewDictationBoxWindow();
            }
            else if (dictationBoxWindow.WindowState == WindowState.Minimized)
            {
                // An existing box is reused; a minimized one is restored instead of opening a
                // second window.
                SystemCommands.RestoreWindow(dictationBoxWindow);
            }
        });
    }

    /// <summary>
    /// Schließt das Fenster
    /// </summary>
    public void Close()
    {
        Application.Current.Dispatcher.Invoke(() => 
        {
            dictationBoxWindow?.Close();
        });
    }

    /// <summary>
    /// Creates a new DictationBox from xaml and changes its layout based on the caret position
    /// </summary>
    private void CreateNewDictationBoxWindow()
    {
        // The view model must be assigned before Open, since it is only copied into the window
        // here.
        dictationBoxWindow = new DictationBoxWindow()
        {
            DataContext = ViewModel
        };

        // When set to top-most, the text box shows up over most other windows, however when the speechbar is placed under the main window, the dictation box will show up above the speechbar, which we want to avoid by not making the window top-most
        var (success, caretX, caretY) = caretXYPositionReader.TryRead();

        // App knows the position of the caret, lets snap next to it
        if (success)
        {
            dictationBoxWindow.MoveToPosition(caretX, caretY);
        }
        else
        {
            // Only the third snapping flag is used; it tells whether the speechbar sits below the
            // main window.
            var (_, _, snappedBottomMainWindow, _) = speechbar.GetSnappings();
            // The speechbar's position is in device-independent units; MoveToPosition takes
            // physical pixels.
            var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(speechbar);

            // if the speechbar is snapped to the bottom side of the main window, we open the box above the speechbar.
            if (snappedBottomMainWindow)
            {
                // Puts the box's bottom edge on the speechbar's top, e.g. with Top 500 and Height
                // 200 the box starts at 300.
                dictationBoxWindow.MoveToPosition(speechbar.Left * dpi.DpiScaleX, (speechbar.Top - dictationBoxWindow.Height) * dpi.DpiScaleY);
            }
            // If the speechbar is not snapped to the bottom side of the main window, then we assume it is snapped to the top size of the main window instead, which means we will open it below the speechbar.
            else
            {
                // The 17 pixels overlap the box with the speechbar's lower edge, e.g. Top 100 and
                // Height 60 place it at 143.
                dictationBoxWindow.MoveToPosition(speechbar.Left * dpi.DpiScaleX, (speechbar.Top + speechbar.Height - 17) * dpi.DpiScaleY);
            }
        }

        dictationBoxWindow.Show();
        // Closing is hooked after Show; this handler is what clears the field so IsOpen turns
        // false.
        dictationBoxWindow.Closing += DictationBoxWindow_Closing;
    }

    /// <summary>
    /// Wird beim Schließen des Fensters aufgerufen.
    /// </summary>
    private void DictationBoxWindow_Closing(object? sender, CancelEventArgs e)
    {
        // Raised while the window is closing, before the field is cleared, so listeners still see
        // IsOpen as true.
        Closed?.Invoke(sender, EventArgs.Empty);

        if (dictationBoxWindow != null)
        {
            dictationBoxWindow.Closing -= DictationBoxWindow_Closing;
            dictationBoxWindow = null;
        }
    }

    /// <summary>
    /// Schließt das Fenster wenn es noch offen ist beim Dispose des DictationBoxWindowControllers.
    /// </summary>
    public void Dispose()
    {
        // Closing here also runs the Closing handler, which clears the field and raises Closed.
        if (dictationBoxWindow != null)
        {
            dictationBoxWindow.Close();
            dictationBoxWindow = null;
        }
    }

    #endregion

    #region Button Commands

    public void TakeFocus()
    {
        dictationBoxWindow?.TakeFocus();
    }

    #endregion
}
