// Stand-in for the Word enumerations the code uses (Word primary interop assembly, not served
// here), with Word's values.
namespace Microsoft.Office.Interop.Word
{
    public enum WdProtectionType
    {
        wdNoProtection = -1,
        wdAllowOnlyRevisions = 0,
        wdAllowOnlyComments = 1,
        wdAllowOnlyFormFields = 2,
        wdAllowOnlyReading = 3
    }

    public enum WdUnits
    {
        wdCharacter = 1,
        wdWord = 2,
        wdSentence = 3,
        wdParagraph = 4,
        wdLine = 5,
        wdStory = 6
    }

    public enum WdMovementType
    {
        wdMove = 0,
        wdExtend = 1
    }

    public enum WdCollapseDirection
    {
        wdCollapseEnd = 0,
        wdCollapseStart = 1
    }

    public enum WdConstants
    {
        wdToggle = 9999998
    }
}
