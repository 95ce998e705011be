/*
 * Carries one text box reading: a found flag, the text, an optional caret, the owning process, the
 * window handle and an optional log.
 */
namespace Mibevex.Sun.TextBoxReader;

public class TextBoxResult
{
    public bool FoundResult { get; set; }
    public string Text { get; set; } = default!;
    public int? Caret { get; set; }
    public string? ProcessName { get; set; }
    public int ProcessId { get; set; }
    public nint NativeWindowHandle { get; set; }
    public string? Log { get; set; }

    /// <summary>
    /// Returns a new instance with each property assigned from this one, so later setter changes on
    /// either object do not affect the other.
    /// </summary>
    public TextBoxResult Copy() => new()
        {
        Caret = Caret,
        FoundResult = FoundResult,
        Log = Log,
        NativeWindowHandle = NativeWindowHandle,
        ProcessId = ProcessId,
        ProcessName = ProcessName,
        Text = Text
        };
}
