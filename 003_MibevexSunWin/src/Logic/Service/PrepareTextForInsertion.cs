/*
 * Adjusts recognized text just before it is inserted at a text box caret, so that spacing, the
 * spacing around punctuation and capitalization fit the text around the caret. Format first strips
 * numeric word suffixes, then splits the box text at the caret and runs an ordered list of regex
 * rules. A rule fires only when its optional checks on the text before the caret, the new text and
 * the text after the caret all pass. Each rule sees the new text as changed by earlier rules,
 * while the surrounding text stays fixed, so reordering the list changes the results.
 */
using System;
using System.Collections.Generic;
using Mibevex.SunWin.Logic.Interface;
using System.Text.RegularExpressions;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service;

public class PrepareTextForInsertion : IPrepareTextForInsertion
{
    /// <summary>
    /// Uppercase versions of the extra letters in the lowercase set below, built once with ToUpper;
    /// these are used in character classes next to A-Z.
    /// </summary>
    static readonly string upperCaseSpecialLanguageCharacters = "æøåíðóáúýäö".ToUpper();
    const string lowerCaseSpecialLanguageCharacters = "æøåíðóáúýäö";

    /// <summary>
    /// Ordered rules that add a space between words at the caret boundary and remove spaces before
    /// punctuation or after an opening quote, bracket, '#' or dash. They also drop a trailing space
    /// when punctuation or nothing follows the caret, strip leading spaces after a line break, and
    /// uppercase the first letter after sentence-ending punctuation, a line break, an empty start
    /// or a dialogue dash. Example with "word" before the caret, nothing after it and new text ".":
    /// the first rule gives " .", then the leading-space-plus-punctuation rule turns it back into
    /// ".".
    /// </summary>
    readonly List<TextPreparation> textFormattings = [
            new TextPreparation
            {
                // Fires when the text before the caret ends in a non-whitespace character and the
                // new text starts with a visible character other than a closing quote; it prefixes
                // a space, so "Hello" plus "world" gives " world". Later rules may remove that
                // space again.
                PreviousMatching = "[^ \\n\\r\\t]\\z",
                NewMatching = "\\A[^ ”\\n\\r\\t]",
                TransformationSearch = "(\\A[^ \\n\\r\\t])",
                TransformationReplace = " $1"
            },
            new TextPreparation
            {
                NewMatching = "[^ “\\[\\(\\n\\r]\\z",
                SubsequentMatching = "\\A[^ \\n\\r]",
                TransformationSearch = "([^ \\n\\r]\\z)",
                TransformationReplace = "$1 "
            },
            new TextPreparation
            {
                PreviousMatching = "[,.…!?:;]\\z",
                NewMatching = "\\A[^ \\n\\r]",
                TransformationSearch = "(\\A[^ ])",
                TransformationReplace = " $1"
            },
            new TextPreparation
            {
                PreviousMatching = "[^ ]\\z",
                NewMatching = "\\A [,….!?:;\\-\\]\\)]",
                TransformationSearch = "\\A ([,.!?:;\\-\\]\\)])",
                TransformationReplace = "$1"
            },
            new TextPreparation
            {
                NewMatching = "[ ]\\z",
                SubsequentMatching = "\\A[,….!?”:;\\-]",
                TransformationSearch = "( )\\z",
                TransformationReplace = ""
            },
            new TextPreparation
            {
                PreviousMatching = "[#“\\-\\[\\(]\\z",
                NewMatching = "\\A[ +]",
                TransformationSearch = "(\\A[ +])",
                TransformationReplace = ""
            },
            new TextPreparation
            {
                NewMatching = $"# ([a-zA-Z{lowerCaseSpecialLanguageCharacters}{upperCaseSpecialLanguageCharacters}])",
                TransformationSearch = $"# ([a-zA-Z{lowerCaseSpecialLanguageCharacters}{upperCaseSpecialLanguageCharacters}])",
                TransformationReplace = "#$1"
            },
            new TextPreparation
            {
                NewMatching = "[ ]\\z",
                SubsequentMatching = "\\A\\z",
                TransformationSearch = "( )\\z",
                TransformationReplace = ""
            },
            new TextPreparation //new line
            {
                PreviousMatching = "(\\r\\n|\\r|\\n) *\\z",
                NewMatching = "\\A( +)",
                TransformationSearch = "\\A( +)",
                TransformationReplace = ""
            },

            new TextPreparation
            {
                PreviousMatching = "[.…!?:] *\\z", 
                NewMatching = $"\\A *[a-z{lowerCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"\\A *([a-z{lowerCaseSpecialLanguageCharacters}])",
                TransformationReplaceEvaluator = m => m.Value.ToUpper()
            },
            new TextPreparation //new line
            {
                PreviousMatching = "(\\r\\n|\\r|\\n) *\\z",
                NewMatching = $"\\A *[a-z{lowerCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"\\A *([a-z{lowerCaseSpecialLanguageCharacters}])",
                TransformationReplaceEvaluator = m => m.Value.ToUpper()
            },
            new TextPreparation
            {
                PreviousMatching = "\\A *\\z",
                NewMatching = $"\\A *[a-z{lowerCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"\\A *([a-z{lowerCaseSpecialLanguageCharacters}])",
                TransformationReplaceEvaluator = m => m.Value.ToUpper()
            },
            new TextPreparation
            {
                NewMatching = $"[.!?] [-–] [a-z{lowerCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"[.!?] [-–] ([a-z{lowerCaseSpecialLanguageCharacters}])",
                TransformationReplaceEvaluator = m => m.Value.ToUpper(),
            },
            new TextPreparation
            {
                PreviousMatching = "[.!?]\\z",
                NewMatching = $"\\A *[-–] [a-z{lowerCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"\\A *[-–] ([a-z{lowerCaseSpecialLanguageCharacters}])",
                TransformationReplaceEvaluator = m => m.Value.ToUpper(),
            },
            new TextPreparation
            {
                PreviousMatching = "[.!?] [-–]\\z",
                NewMatching = $"\\A *[a-z{lowerCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"\\A *([a-z{lowerCaseSpecialLanguageCharacters}])",
                TransformationReplaceEvaluator = m => m.Value.ToUpper(),
            },
            new TextPreparation
            {
                PreviousMatching = "[.!?]\\z",
                NewMatching = $"\\A[-–] [A-Z{upperCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"\\A([-–]) [A-Z{upperCaseSpecialLanguageCharacters}]",
                TransformationReplaceEvaluator = m => " " + m
            },
            new TextPreparation
            {
                PreviousMatching = "[.!?] [-–]\\z",
                NewMatching = $"\\A[A-Z{upperCaseSpecialLanguageCharacters}]",
                TransformationSearch = $"\\A([A-Z{upperCaseSpecialLanguageCharacters}])",
                TransformationReplaceEvaluator = m => " " + m,
            },
        ];

    /// <summary>
    /// Returns the text to insert at forBlock's caret, reading only forBlock's Text and Caret. Null
    /// or empty text is returned unchanged before any rule runs.
    /// </summary>
    public string Format(string text, SunTextBox forBlock)
    {
        if (text == null || text.Length == 0)
        {
            return text;
        }

        // Suffix removal comes first so that rules looking at the start or end of the new text see
        // each word without its "_digits" tail.
        text = RemoveWordsTxtFix(text);

        // Caret is used as an index into Text; for example, Text "Hi there" with Caret 2 gives
        // "Hi" before and " there" after.
        string previousText = forBlock.Caret == 0 ? "" : forBlock.Text[..forBlock.Caret];
        string subsequentText = forBlock.Caret == forBlock.Text.Length ? "" : forBlock.Text[forBlock.Caret..];

        foreach (TextPreparation textPreparation in textFormattings)
        {
            // A missing matcher counts as a match, so a rule with only NewMatching runs whatever
            // the surrounding text is.
            bool previousMatch = textPreparation.PreviousMatching != null ? Regex.IsMatch(previousText, textPreparation.PreviousMatching) : true;
            bool newMatch = textPreparation.NewMatching != null ? Regex.IsMatch(text, textPreparation.NewMatching) : true;
            bool subsequentMatch = textPreparation.SubsequentMatching != null ? Regex.IsMatch(subsequentText, textPreparation.SubsequentMatching) : true;

            if (previousMatch && newMatch && subsequentMatch)
            {
                // A plain replacement string takes precedence over the evaluator. Regex.Replace
                // replaces every match: \A- and \z-anchored rules change at most one place, but
                // the "# letter" and ". - a" rules change every occurrence in the new text.
                if (textPreparation.TransformationReplace != null)
                {
                    text = Regex.Replace(text, textPreparation.TransformationSearch, textPreparation.TransformationReplace);
                }
                else if (textPreparation.TransformationReplaceEvaluator != null)
                {
                    text = Regex.Replace(text, textPreparation.TransformationSearch, textPreparation.TransformationReplaceEvaluator);
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Greedy [0-9]+ backtracks against the lookahead, yet every shorter run is followed by a
    /// digit. So "is_005#" stays unchanged, while in "is_005 my" the "_005" is followed by a space
    /// and is removed, giving "is my".
    /// </summary>
    private string RemoveWordsTxtFix(string recognition)
    {
        // The model adds "_<nnn>" at the end of the word
        // This is a workaround so that the word is not written on to screen
        // As long as words are not added to the .arpa file (SunLM) where the words may end with "_<nnn>"
        // Before the fix there may be sequences like this:
        // - This is_005 my world.
        // - This is a test
        return Regex.Replace(recognition, "_[0-9]+(?![0-9#_])", "");
    }
}
