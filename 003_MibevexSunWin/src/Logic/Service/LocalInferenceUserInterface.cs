/*
 * Presents local inference prompts as dialogs in the settings window's dialog host and falls back
 * to message boxes where that fails. ShowAsync queues each dialog behind any open one by polling,
 * and Owner ties the file and folder pickers to the active settings window. Any dialog result that
 * is not a bool counts as a refusal.
 */
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.View;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace Mibevex.SunWin.Logic.Service;

public sealed class LocalInferenceUserInterface : ILocalInferenceUserInterface
{
	private readonly ILogger<LocalInferenceUserInterface> logger;

	public LocalInferenceUserInterface(ILogger<LocalInferenceUserInterface> logger)
	{
		this.logger = logger;
	}

	/// <summary>
	/// The confirm label is upper-cased and the cancel label is fixed; closing the dialog with a
	/// result that is not a bool returns false.
	/// </summary>
	public async Task<bool> ConfirmAsync(string title, string message, string confirmText, bool isDestructive)
	{
		LocalInferenceDialogViewModel localInferenceDialogViewModel = new LocalInferenceDialogViewModel(title, message, confirmText.ToUpperInvariant(), "CANCEL", isDestructive, IsError: false);
		object result = await ShowAsync(new LocalInferenceDialogView
		{
			DataContext = localInferenceDialogViewModel
		});
		if (result is bool)
		{
			return (bool)result;
		}
		return false;
	}

	/// <summary>
	/// If the dialog host throws InvalidOperationException, the error is shown in a plain message
	/// box instead, so the message still reaches the user.
	/// </summary>
	public async Task ShowErrorAsync(string title, string message)
	{
		LocalInferenceDialogViewModel localInferenceDialogViewModel = new LocalInferenceDialogViewModel(title, message, "OK", null, false, IsError: true);
		try
		{
			await ShowAsync(new LocalInferenceDialogView
			{
				DataContext = localInferenceDialogViewModel
			});
		}
		catch (InvalidOperationException ex)
		{
			logger.LogInformation(ex, "Shows a local inference error in a message box");
			MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Hand);
		}
	}

	public async Task<bool> ShowStartWorkerDialogAsync(StartLocalWorkerViewModel viewModel)
	{
		object obj = await ShowAsync(new StartLocalWorkerView
		{
			DataContext = viewModel
		});
		if (obj is bool)
		{
			return (bool)obj;
		}
		return false;
	}

	/// <summary>
	/// Returns null when the user cancels; CheckFileExists makes the dialog accept only an existing
	/// file.
	/// </summary>
	public string? PickZipFile()
	{
		OpenFileDialog openFileDialog = new OpenFileDialog
		{
			Title = "Install a worker",
			Filter = "Worker zip files (*.zip)|*.zip",
			CheckFileExists = true
		};
		if (!openFileDialog.ShowDialog(Owner()).GetValueOrDefault())
		{
			return null;
		}
		return openFileDialog.FileName;
	}

	/// <summary>
	/// A null initial folder becomes an empty string; cancelling returns null.
	/// </summary>
	public string? PickFolder(string title, string initialFolder)
	{
		OpenFolderDialog openFolderDialog = new OpenFolderDialog
		{
			Title = title,
			InitialDirectory = (initialFolder ?? "")
		};
		if (!openFolderDialog.ShowDialog(Owner()).GetValueOrDefault())
		{
			return null;
		}
		return openFolderDialog.FolderName;
	}

	/// <summary>
	/// Shell execution opens a file path in its associated application and a URL in the default
	/// browser; start failures are logged and shown to the user.
	/// </summary>
	public void Open(string pathOrUrl)
	{
		try
		{
			Process.Start(new ProcessStartInfo(pathOrUrl)
			{
				UseShellExecute = true
			});
		}
		catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
		{
			logger.LogWarning(ex, "Failed to open '{PathOrUrl}'", pathOrUrl);
			MessageBox.Show("Could not open " + pathOrUrl + "\n\n" + ex.Message, "Local inference", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}
	}

	/// <summary>
	/// Clipboard failures are logged and swallowed, so the caller never sees an error.
	/// </summary>
	public void CopyToClipboard(string text)
	{
		try
		{
			Clipboard.SetText(text);
		}
		catch (System.Runtime.InteropServices.COMException ex)
		{
			logger.LogWarning(ex, "Failed to copy to the clipboard");
		}
	}

	/// <summary>
	/// Waits in 200 ms steps until no dialog is open on the named host, since a host shows one
	/// dialog at a time, then returns the value the dialog closes with.
	/// </summary>
	private static async Task<object?> ShowAsync(object content)
	{
		while (DialogHost.IsDialogOpen("SettingsWindowDialogHost"))
		{
			await Task.Delay(200);
		}
		return await DialogHost.Show(content, "SettingsWindowDialogHost");
	}

	/// <summary>
	/// Returns the settings window only while it is active; otherwise returns null, and the pickers
	/// open without an owner.
	/// </summary>
	private static Window? Owner()
	{
		WindowCollection windows = Application.Current.Windows;
		for (int i = 0; i < windows.Count; i++)
		{
			Window window = windows[i];
			if (window is SettingsWindow && window.IsActive)
			{
				return window;
			}
		}
		return null;
	}
}
