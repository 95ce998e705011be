namespace Mibevex.Sun.TextBoxReader.Ocr;

/// <summary>
/// Spacing thresholds for deciding when a gap between symbols becomes a space.
/// </summary>
public static class OcrConstants
{
    /// <summary>
    /// Once [whitespace width] is >= [average digit width * <see cref="WHITESPACE_RATIO_PERCENTAGE"/>] whitespace will be added to the string
    /// </summary>
    public const double WHITESPACE_RATIO_PERCENTAGE = 0.33f;

    /// <summary>
    /// Once [whitespace width] goes above <see cref="WHITESPACE_MIN_WIDTH"/>, whitespace will be added to the string
    /// </summary>
    public const double WHITESPACE_MIN_WIDTH = 3;
}
