using Mibevex.Sun.TextBoxReader;
using Mibevex.SunWin.Logic.Service.TextTransfer;

namespace Mibevex.Tests.TextTransfer;

public class AssumptionTests
{
    [Fact]
    public void NoInformationAssumption_puts_the_caret_after_everything_sent_since_the_reset()
    {
        var assumption = new NoInformationAssumption();
        assumption.UpdateAssumption("Hello");
        assumption.UpdateAssumption(" world");

        var textBox = assumption.CreateAssumption();
        Assert.Equal("Hello world", textBox.Text);
        Assert.Equal(11, textBox.Caret);

        assumption.Reset();
        textBox = assumption.CreateAssumption();
        Assert.Equal("", textBox.Text);
        Assert.Equal(0, textBox.Caret);
    }

    [Fact]
    public void OnlyTextAssumption_finds_the_caret_after_the_inserted_text()
    {
        var assumption = new OnlyTextAssumption();

        // Nothing known yet: the caret is assumed at the end of the field.
        Assert.Equal(9, assumption.CreateAssumption(new TextBoxResult { FoundResult = true, Text = "Some text" }).Caret);

        // " more" went in after "Some"; the caret lands after "more", before the old space.
        assumption.UpdateAssumption("Some text");
        var textBox = assumption.CreateAssumption(new TextBoxResult { FoundResult = true, Text = "Some more text" });
        Assert.Equal("Some more text", textBox.Text);
        Assert.Equal(9, textBox.Caret);
    }
}
