using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.Tests.TextTransfer;

/// <summary>
/// TransferTextCommand.Execute and every text change after the command subscribed go through the
/// WPF dispatcher (Application.Current), which a test must not touch; these tests stay before
/// that point.
/// </summary>
public class DictationBoxViewModelTests
{
    [Fact]
    public void Dictated_text_opens_the_box_and_lets_TransferTextCommand_run()
    {
        var window = new FakeDictationBoxWindow();
        var viewModel = new DictationBoxViewModel(window);

        viewModel.Text = "Dictated text";
        viewModel.Caret = 13;
        viewModel.TransferTextCommand = new TransferTextCommand(new FakeTextTransferService(), window, viewModel);

        Assert.Equal(1, window.Opened);
        Assert.True(viewModel.IsOpen);
        Assert.True(viewModel.TransferTextCommand.CanExecute(null!));
    }

    [Fact]
    public void An_empty_box_stays_closed_and_TransferTextCommand_cannot_run()
    {
        var window = new FakeDictationBoxWindow();
        var viewModel = new DictationBoxViewModel(window);

        viewModel.Text = "";
        viewModel.TransferTextCommand = new TransferTextCommand(new FakeTextTransferService(), window, viewModel);

        Assert.Equal(0, window.Opened);
        Assert.False(viewModel.IsOpen);
        Assert.False(viewModel.TransferTextCommand.CanExecute(null!));
    }
}
