/*
 * Shows the update-available window and lets callers wait until the user accepts an update or
 * closes the window. WaitForUserAcceptance builds the view model and window on the UI dispatcher,
 * then polls every 50 ms for acceptance. Closing the window cancels the token, so the wait ends
 * with OperationCanceledException and holders of GetUserRejectToken see the rejection. Close
 * detaches that handler first, so a close from code is not treated as a rejection.
 */
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Mibevex.SunWin.Logic.Service;

public class UpdateAvailableUserInterface(UserInformation userInformation) : IUpdateAvailableUserInterface, IDisposable
{
    private CancellationTokenSource cancellationTokenSource;
    private readonly UserInformation userInformation = userInformation;

    /// <summary>
    /// Null until WaitForUserAcceptance has created the view model.
    /// </summary>
    public IProgress<float> DownloadProgress => ViewModel;

    private UpdateAvailableWindow Window { get; set; }

    private UpdateAvailableViewModel ViewModel { get; set; }

    public async Task WaitForUserAcceptance(IEnumerable<WindowsClientUpdate> updates, bool isPerUserInstallation, Version fromVersion)
    {
        cancellationTokenSource = new CancellationTokenSource();
        CancellationToken cancellationToken = cancellationTokenSource.Token;

        Application.Current.Dispatcher.Invoke(() =>
        {
            ViewModel = new(updates, fromVersion, userInformation, isPerUserInstallation);
            Window = new UpdateAvailableWindow
            {
                DataContext = ViewModel
            };
            Window.Closed += Window_Closed;
            Window.Show();
            Window.Activate();
            WindowUtility.MakeWindowTopMost(this.Window.WindowHandlerPtr);
        });

        while (ViewModel?.Accepted != true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await Task.Delay(50);
        }
    }

    public CancellationToken GetUserRejectToken()
    {
        // Before the first wait there is no source, so the default token is returned, and that
        // token never cancels.
        return cancellationTokenSource?.Token ?? default;
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        if (this.Window != null)
        {
            this.Window.Closed -= Window_Closed;
        }
        cancellationTokenSource?.Cancel();
    }

    public void Close()
    {
        if (this.Window != null)
        {
            this.Window.Closed -= Window_Closed;
        }
        Application.Current.Dispatcher.Invoke(() =>
        {
            Window?.Close();
        });
    }

    public void Dispose()
    {
        Close();
    }
}
