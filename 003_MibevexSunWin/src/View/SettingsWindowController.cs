/*
 * Keeps at most one settings window open. The window is created on the UI thread from a shared
 * view model and forgotten again when it closes. TryDispose reports whether closing succeeded,
 * because the window can cancel its own close when there are unsaved changes.
 */
using System;
using System.Windows;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.View;

public class SettingsWindowController : ISettingsWindow, IDisposable
{
    public object ViewModel { get; set; }

    public SettingsWindow? CurrentWindow { get; private set; }

    public SettingsWindowController(SettingsWindowViewModel ViewModel)
    {
        this.ViewModel = ViewModel;
    }

    public void Open()
    {
        // Dispatcher.Invoke runs the block synchronously on the UI thread, so Open can be called
        // from any thread.
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            if (CurrentWindow == null)
            {
                CreateNewSettingsWindow();
            }
            else
            {
                if (CurrentWindow.WindowState == WindowState.Minimized)
                {
                    SystemCommands.RestoreWindow(CurrentWindow);
                }
                else
                {
                    CurrentWindow.Activate();
                }
            }
        }));
    }

    private void CreateNewSettingsWindow()
    {
        CurrentWindow = new SettingsWindow()
        {
            DataContext = ViewModel
        };

        CurrentWindow.Show();
        // Clearing CurrentWindow on Closed makes the next Open create a fresh window.
        CurrentWindow.Closed += SettingsWindow_Closed;
    }

    private void SettingsWindow_Closed(object? sender, EventArgs e)
    {
        CurrentWindow = null;
    }

    public bool TryDispose()
    {
        if (CurrentWindow != null)
        {
            // Close runs Window_Closing synchronously; if the close completes, the Closed handler
            // has already set CurrentWindow to null.
            CurrentWindow.Close();

            if (CurrentWindow != null && !CurrentWindow.IsClosed)
            {
                return false;
            }
        }

        return true;
    }

    public void Dispose()
    {
        if (CurrentWindow != null)
        {
            CurrentWindow.Close();
            CurrentWindow = null;
        }
    }
}
