using System;
using System.Windows.Automation;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.TextBoxReader.UiAutomation;

/// <summary>
/// Listens to UI Automation focus changes for the lifetime of the client. Chromium- and
/// Electron-based applications build their accessibility tree only once a UI Automation client
/// listens to them, so without this listener their text fields cannot be read.
/// </summary>
public sealed class UIAutomationFocusChanged : IDisposable
{
    private readonly ILogger<UIAutomationFocusChanged> logger;
    private readonly AutomationFocusChangedEventHandler handler;
    private bool disposed;

    public UIAutomationFocusChanged(ILogger<UIAutomationFocusChanged> logger)
    {
        this.logger = logger;
        handler = OnFocusChanged;
        try
        {
            Automation.AddAutomationFocusChangedEventHandler(handler);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not listen to UI Automation focus changes");
        }
    }

    private void OnFocusChanged(object sender, AutomationFocusChangedEventArgs e)
    {
        logger.LogTrace("UI Automation focus changed");
    }

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }
        disposed = true;
        try
        {
            Automation.RemoveAutomationFocusChangedEventHandler(handler);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not stop listening to UI Automation focus changes");
        }
    }
}
