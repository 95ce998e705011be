using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.ViewModel;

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
}
