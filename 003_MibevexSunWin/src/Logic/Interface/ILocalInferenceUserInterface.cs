/*
 * User interface hooks for local inference: confirmations that can be marked destructive, error
 * messages, the start-worker dialog, zip and folder pickers with nullable results, opening a path
 * or URL, and copying to the clipboard.
 */
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.Logic.Interface;

public interface ILocalInferenceUserInterface
{
  Task<bool> ConfirmAsync(
    string title,
    string message,
    string confirmText,
    bool destructive = false);

  Task ShowErrorAsync(string title, string message);
  Task<bool> ShowStartWorkerDialogAsync(StartLocalWorkerViewModel viewModel);
  string? PickZipFile();
  string? PickFolder(string title, string? initialFolder);
  void Open(string pathOrUrl);
  void CopyToClipboard(string text);
}
