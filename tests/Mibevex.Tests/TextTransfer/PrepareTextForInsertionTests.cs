using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;

namespace Mibevex.Tests.TextTransfer;

public class PrepareTextForInsertionTests
{
    private readonly PrepareTextForInsertion prepare = new();

    [Fact]
    public void Text_between_two_words_gets_a_space_before_it_and_keeps_the_one_after()
    {
        // "This is|day" and "This is| day": the caret sits right after a word.
        Assert.Equal(" good ", prepare.Format("good", new SunTextBox("This isday", 7)));
        Assert.Equal(" good", prepare.Format("good", new SunTextBox("This is day", 7)));
    }

    [Fact]
    public void Text_after_a_full_stop_starts_a_capitalised_sentence()
    {
        Assert.Equal(" Then sun", prepare.Format("then sun", new SunTextBox("It rains.", 9)));
    }

    [Fact]
    public void Text_in_an_empty_field_is_capitalised_and_loses_the_model_suffix()
    {
        Assert.Equal("Word test", prepare.Format("word_005 test", new SunTextBox("", 0)));
    }
}
