using System;
using Mibevex.Sun.TextBoxReader;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

/// <summary>
/// Guesses the caret from a field that reports text but no caret, by diffing the text before and
/// after the last insertion.
/// </summary>
public class OnlyTextAssumption
{
    private string previousText = "";

    public void Reset()
    {
        previousText = "";
    }

    public SunTextBox CreateAssumption(TextBoxResult textBoxResult)
    {
        int position = GetEndOfInsertPosition(previousText, textBoxResult.Text ?? "");
        return new SunTextBox(textBoxResult.Text ?? "", position);
    }

    /// <summary>
    /// The text given here is the field's text from before this insertion. The next diff then picks
    /// out what the insertion changed.
    /// </summary>
    public void UpdateAssumption(string textBeforeInsertion)
    {
        previousText = textBeforeInsertion;
    }

    /// <summary>
    /// Finds the position right after the inserted text by comparing the text before and after the insertion.
    /// A trailing space at the end of the changed part is not counted.
    /// </summary>
    private int GetEndOfInsertPosition(string oldText, string newText)
    {
        // First, find the longest common prefix length between the 2 strings
        var firstDiff = FindFirstDifference(oldText, newText);

        // Extract the remaining text after the common prefix
        string remainingText1 = oldText.Substring(firstDiff);
        string remainingText2 = newText.Substring(firstDiff);

        // Find the length of the changed part of the remaining new text
        int lastDiff = FindLastDifference(remainingText1, remainingText2);

        // A trailing space in the changed part is excluded, so the caret lands before it. Old
        // "ab", new "ab cd " gives firstDiff 2 and lastDiff 4 (" cd "), so 5.
        var hasLastDiffPrefixTextSpaceSuffix = newText.Substring(firstDiff, lastDiff).EndsWith(" ");
        if (hasLastDiffPrefixTextSpaceSuffix)
        {
            return firstDiff + lastDiff - 1;
        }

        return firstDiff + lastDiff;
    }

    /// <summary>
    /// Returns the length of the common prefix. If one string is a prefix of the other, it returns
    /// the shorter length.
    /// </summary>
    private int FindFirstDifference(string s1, string s2)
    {
        for (int i = 0; i < s1.Length && i < s2.Length; i++)
        {
            if (s1[i] != s2[i])
            {
                return i;
            }
        }

        // If we reach here, the strings are the same in the shortest length
        // The difference will be up to the length of the shortest string
        if (s1.Length >= s2.Length)
        {
            return s2.Length;
        }
        else
        {
            return s1.Length;
        }
    }

    /// <summary>
    /// Returns how much of s2 remains changed after removing the common suffix. For "x" and "yzx"
    /// the suffix "x" matches, so the result is 2.
    /// </summary>
    private int FindLastDifference(string s1, string s2)
    {
        for (int i = 0; i < s1.Length && i < s2.Length; i++)
        {
            if (s1[s1.Length - 1 - i] != s2[s2.Length - 1 - i])
            {
                return s2.Length - i;
            }
        }

        // If we reach here, the strings are the same in the shortest length
        // The difference is the part of s2 that is longer than s1
        return Math.Max(0, s2.Length - s1.Length);
    }
}
