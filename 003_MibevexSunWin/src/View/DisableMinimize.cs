/*
 * Undoes the minimizing of a window while its SpeechbarViewModel asks for it to stay topmost. The
 * constructor hooks StateChanged and starts a background loop. Once a second, unless UserMinimized
 * is set, that loop restores a minimized window on the window's dispatcher. Returning the window
 * to Normal clears the flag again. The loop ends only once the window's dispatcher has begun
 * shutting down.
 */
using System.Windows;
using System.Threading.Tasks;
using System;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.View;

/// <summary>
/// Restores the window in case of minimize in some scnenarios (speech bar: always on top)
/// </summary>
public class DisableMinimize
{
    private readonly Window window;

    public DisableMinimize(Window window)
    {
        this.window = window;
        window.StateChanged += Window_StateChanged;

        Task.Run(KeepWindowOntop);
    }

    private void Window_StateChanged(object? sender, EventArgs e)
    {
        if (window.WindowState == WindowState.Normal)
        {
            UserMinimized = false;
        }
    }

    public bool UserMinimized { get; set; } = false;

    private async Task KeepWindowOntop()
    {
        while (true)
        {
            try
            {
                await Task.Delay(1000);

                // Message loop was closed
                if (window.Dispatcher.HasShutdownStarted || window.Dispatcher.HasShutdownFinished)
                    break;

                // Callers set this to let a deliberate minimize stand until the window is next
                // restored to Normal.
                if (UserMinimized)
                    continue;

                await window.Dispatcher.InvokeAsync(() =>
                {
                    if (window.DataContext is SpeechbarViewModel viewModel)
                    {
                        if (viewModel.IsWindowTopmost && window.WindowState == WindowState.Minimized)
                        {
                            window.WindowState = WindowState.Normal;
                        }
                    }
                });
            }
            catch
            {
            }
        }
    }
}
