using System.Windows.Input;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;

namespace Mibevex.Tests.SpeechCommands;

public class SpeechCommandActionViewModelTests
{
    [Fact]
    public void MouseScrollEditorShowsDirectionAndCountAndGivesBackTheSignedScroll()
    {
        var viewModel = new SpeechCommandActionMouseScrollViewModel(new ActionMouseScroll { Direction = ScrollDirection.Horizontal, Clicks = -3 });

        Assert.Equal(UiScrollDirection.Left, viewModel.Direction);
        Assert.Equal(3, viewModel.Clicks);

        viewModel.Direction = UiScrollDirection.Down;
        var scroll = Assert.IsType<ActionMouseScroll>(Assert.Single(viewModel.GetActions()));

        Assert.Equal(ScrollDirection.Vertical, scroll.Direction);
        Assert.Equal(-3, scroll.Clicks);
    }

    [Fact]
    public void ANewBuiltInCommandActionStartsWithoutACommandAndRunsTheOneChosen()
    {
        var stopRecognizer = new CountingCommand();
        var activeSpeechCommands = new ActiveSpeechCommands();
        activeSpeechCommands.InitializeBuiltInCommands(new Dictionary<string, ICommand> { ["StopRecognizer"] = stopRecognizer }, [], []);

        var viewModel = new SpeechCommandActionExecuteCommandViewModel(new ActionExecuteCommand(), activeSpeechCommands);
        viewModel.SelectedApplicationCommand = "StopRecognizer";
        var action = Assert.IsType<ActionExecuteCommand>(Assert.Single(viewModel.GetActions()));
        action.Execute!();

        Assert.Equal("StopRecognizer", action.Name);
        Assert.Equal(1, stopRecognizer.Executed);
    }

    private class CountingCommand : ICommand
    {
        public int Executed { get; private set; }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => Executed++;
    }
}
