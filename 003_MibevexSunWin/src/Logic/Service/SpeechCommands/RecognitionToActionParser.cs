/*
 * Turns one recognized utterance into an ordered list of actions by matching it against speech
 * command triggers. The collections are first reordered by the active application. An
 * isolated-trigger pass can then replace the whole utterance with one command's actions, and a
 * second pass splits each remaining recognition piece around non-isolated trigger matches.
 * Leftover pieces become trimmed text actions, and adjacent texts are joined with a space.
 * OptimizeForClipboard is a separate pass a caller can run on the resulting action list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mibevex.Sun.Shared.SpeechCommands;
using WindowsInput.Native;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Controls;
using Mibevex.Sun.Shared;
using System.Windows;
using System.Windows.Input;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.SpeechCommands
{
    public class RecognitionToActionParser
    {
        public RecognitionToActionParser(ActiveSpeechCommands speechCommands)
        {
            SpeechCommands = speechCommands;
        }

        public ActiveSpeechCommands SpeechCommands { get; }

        /// <summary>
        /// Fetches the prioritized collections for this recognizer type and runs the main overload
        /// on them.
        /// </summary>
        public SpeechActionResults Parse(string recognition, Guid recognizerTypeId, ApplicationWindowInfo? activeApplication = null)
        {
            var prioritizedSpeechCommandCollections = SpeechCommands.GetSpeechCommands(recognizerTypeId);

            return Parse(recognition, prioritizedSpeechCommandCollections, activeApplication);
        }

        /// <summary>
        /// Collection order is priority order. In the isolated pass the first enabled matching
        /// command wins, and in the second pass earlier collections split the text before later
        /// ones see it.
        /// </summary>
        public SpeechActionResults Parse(string recognition, IEnumerable<SpeechCommandsCollection> prioritizedSpeechCommandCollections, ApplicationWindowInfo? activeApplication = null)
        {
            var filteredCollections = FilterByApplication(prioritizedSpeechCommandCollections, activeApplication);

            // The whole utterance starts as one recognition entry. Both passes replace recognition
            // entries in place, so unmatched text keeps its position among the command actions.
            var actions = new List<BaseAction>
            {
                new ActionRecognition { Recognition = recognition },
            };

            var speechActionCommandResults = new List<SpeechActionCommandResult>();

            var found = false;
            foreach (var collection in filteredCollections)
            {
                foreach (var speechCommand in collection.SpeechCommands)
                {
                    if (speechCommand.IsEnabled && speechCommand.IsTriggerIsolated)
                    {
                        // Only trigger when there is exactly one version of the input text in the recognition
                        // For the isolated triggers this is the trigger phrase itself.
                        foreach (var trigger in speechCommand.Triggers)
                        {
                            if (string.IsNullOrWhiteSpace(trigger))
                                continue;

                            string searchPattern;
                            // An acoustic trigger matches the escaped literal name built from the
                            // command and its audio id, not the trigger text.
                            if (AcousticPronunciationTrigger.TryGetAudio(trigger, out var audio) && audio != null)
                                searchPattern = Regex.Escape(AcousticPronunciationTrigger.CreateTriggerName(speechCommand, audio.Id.ToString()));
                            else
                                searchPattern = CreateRegex(trigger, speechCommand.IsFullWord);

                            // Check if there are multiple matches. This can occur if the action has multiple actions including the trigger
                            // In this case we do not want to triger that action multiple times.
                            searchPattern = "^" + searchPattern + "$";
                            // With the anchors the whole utterance must be the trigger, ignoring
                            // case, so "delete word please" does not fire an isolated "delete
                            // word".
                            var matches = Regex.Matches(recognition, searchPattern, RegexOptions.IgnoreCase);
                            if (GetSuccessfullMatches(matches).Count == 1)
                            {
                                // Drops the whole-utterance entry, so after an isolated hit none
                                // of the spoken text is kept unless the command's own actions
                                // supply it.
                                actions.RemoveAt(0);
                                actions.AddRange(speechCommand.Actions);

                                speechActionCommandResults.Add(new SpeechActionCommandResult(speechCommand, collection));

                                // found ends all three loops, so at most one isolated command
                                // fires per utterance.
                                found = true;
                                break;
                            }
                        }

                        if (found)
                            break;
                    }
                }

                if (found)
                    break;
            }

            // Handle speech commands in all the situations where they are not isolated, 
            // IE: after first filtering them from the input string they are not the only thing that was said. "Dette er en test|DELETE WORD_| af at slettet et ORD" -> "Dette er en test af at slettet et ORD"
            foreach (var collection in filteredCollections)
            {
                // Runs even after an isolated hit, but only entries that are still
                // ActionRecognition are searched.
                foreach (var speechCommand in collection.SpeechCommands.Where(x => !x.IsTriggerIsolated))
                {
                    if (speechCommand.IsEnabled)
                    { 
                        for (var i = 0; i < actions.Count; i++)
                        {
                            if (actions[i] is ActionRecognition actionRecognition)
                            {
                                foreach (var trigger in speechCommand.Triggers)
                                {
                                    if (string.IsNullOrEmpty(trigger))
                                        continue;

                                    string searchPattern;
                                    if (AcousticPronunciationTrigger.TryGetAudio(trigger, out var audio) && audio != null)
                                        searchPattern = Regex.Escape(AcousticPronunciationTrigger.CreateTriggerName(speechCommand, audio.Id.ToString()));
                                    else
                                        searchPattern = CreateRegex(trigger, speechCommand.IsFullWord);

                                    var matches = Regex.Matches(actionRecognition.Recognition, searchPattern, RegexOptions.IgnoreCase);

                                    var sucessfullMatches = GetSuccessfullMatches(matches);
                                    if (sucessfullMatches.Count > 0)
                                    {
                                        // Example: "test DELETE WORD af" with trigger "delete
                                        // word" becomes recognition "test", then the command's
                                        // actions, then recognition "af".
                                        actions.RemoveAt(i);

                                        var newActions = HandleMatches(speechCommand, actionRecognition, sucessfullMatches);

                                        actions.InsertRange(i, newActions);

                                        // One result is recorded per match, so a trigger said
                                        // twice is reported twice.
                                        for (var m = 0; m < sucessfullMatches.Count; m++)
                                        { 
                                            speechActionCommandResults.Add(new SpeechActionCommandResult(speechCommand, collection));
                                        }

                                        // Steps back so the loop revisits index i, which now holds
                                        // the first inserted entry, and tries this command's
                                        // triggers again on the new pieces.
                                        i--;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Any recognition no command consumed is typed as text, trimmed at both ends.
            ConvertActionRecognitionToActionText(actions);

            CombineActionTexts(actions);

            return new SpeechActionResults(actions, speechActionCommandResults);
        }

        /// <summary>
        /// Returns the collections unchanged when no command has an application filter. Otherwise
        /// it returns copies: first, per collection in order, only the commands matching the active
        /// application, skipping collections with none; then every collection again with only its
        /// unfiltered commands. App-specific commands thus outrank all general ones, and with no
        /// active application every filtered command is dropped.
        /// </summary>
        private static List<SpeechCommandsCollection> FilterByApplication(IEnumerable<SpeechCommandsCollection> prioritizedSpeechCommandCollections, ApplicationWindowInfo? activeApplication)
        {
            var allCollections = prioritizedSpeechCommandCollections.ToList();

            // Performance optimisation: skip all application-filter processing when no collection uses it
            if (!allCollections.Any(c => c.SpeechCommands.Any(x => x.HasTriggerOnlyInApplicationsFilter())))
                return allCollections;

            var result = new List<SpeechCommandsCollection>();

            if (activeApplication != null)
            {
                // First pass: add matching application-specific commands from every collection
                foreach (var collection in allCollections)
                {
                    var matchingCommands = collection.SpeechCommands
                        .Where(x => x.MatchesTriggerOnlyInApplications(activeApplication))
                        .ToList();

                    if (matchingCommands.Count > 0)
                        result.Add(collection with { SpeechCommands = matchingCommands });
                }
            }

            // Second pass: add commands that have no application filter, after all app-specific ones
            foreach (var collection in allCollections)
            {
                result.Add(collection with
                {
                    SpeechCommands = collection.SpeechCommands
                        .Where(x => !x.HasTriggerOnlyInApplicationsFilter())
                        .ToList()
                });
            }

            return result;
        }

        /// <summary>
        /// Edits the list in place for clipboard pasting. A RETURN keypress between two texts
        /// becomes a "\n" text, then adjacent texts are joined with no separator, so [Text "a",
        /// RETURN, Text "b"] ends as [Text "a\nb"].
        /// </summary>
        public void OptimizeForClipboard(List<BaseAction> actions)
        {
            for (var i = 1; i < actions.Count - 1; i++)
            {
                if (actions[i] is ActionKeypress actionKeypress && actions[i-1] is ActionText && actions[i+1] is ActionText && actionKeypress.Key == VirtualKeyCode.RETURN)
                {
                    actions.RemoveAt(i);
                    var textAction = new ActionText { Text = "\n" };
                    actions.Insert(i, textAction);
                }
            }

            // When sending text over the clipboard then it is not a problem adding many ctrl+v pastes in the same "text block"
            for (var i = 0; i < actions.Count - 1; i++)
            {
                if (actions[i] is ActionText actionText)
                {
                    if (actions[i + 1] is ActionText actionText2)
                    {
                        // The merged text goes in before the pair, both originals are removed at
                        // i+1, and i steps back so the merged entry is compared with the next one:
                        // ["a","b","c"] becomes ["ab","c"], then ["abc"].
                        actions.Insert(i, new ActionText { Text = actionText.Text + actionText2.Text });
                        actions.RemoveAt(i+1);
                        actions.RemoveAt(i+1);
                        i--;
                    }
                }
            }
        }

        private void ConvertActionRecognitionToActionText(List<BaseAction> actions)
        {
            for (var i = 0; i < actions.Count; i++)
            {
                if (actions[i] is ActionRecognition actionRecognition)
                {
                    actions.RemoveAt(i);
                    var actionText = new ActionText { Text = actionRecognition.Recognition.Trim() };
                    actions.Insert(i, actionText);
                }
            }
        }

        /// <summary>
        /// Does the same merge as OptimizeForClipboard, but each side is trimmed and they are
        /// joined with one space: ["Dette er", " en test "] becomes ["Dette er en test"].
        /// </summary>
        private void CombineActionTexts(List<BaseAction> actions)
        {
            for (var i = 0; i < actions.Count - 1; i++)
            {
                if (actions[i] is ActionText actionText)
                {
                    if (actions[i+1] is ActionText actionText2)
                    {
                        actions.Insert(i, new ActionText { Text = actionText.Text.Trim() + " " + actionText2.Text.Trim() });
                        actions.RemoveAt(i+1);
                        actions.RemoveAt(i+1);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the recognition at each match into the text before it, followed by the command's
        /// actions (the same instances each time), then adds the text after the last match. Empty
        /// or single-space pieces are dropped, and one space next to a match is removed. Example:
        /// "test DELETE WORD af", with the match at index 5 and length 11, gives "test", the
        /// actions, then "af".
        /// </summary>
        private List<BaseAction> HandleMatches(SpeechCommand speechCommand, ActionRecognition actionRecognition, List<Match> matches)
        {
            var newActions = new List<BaseAction>();
            var lastMatchedIndex = 0;
            foreach (var match in matches)
            {
                var recognitionPart = actionRecognition.Recognition.Substring(lastMatchedIndex, match.Index - lastMatchedIndex);

                if (!string.IsNullOrEmpty(recognitionPart) && recognitionPart != " ")
                {
                    // Only one trailing space is removed here; any further whitespace is trimmed
                    // when the piece becomes text.
                    if (recognitionPart.EndsWith(" "))
                        recognitionPart = recognitionPart.Substring(0, recognitionPart.Length-1);
                    newActions.Add(new ActionRecognition { Recognition = recognitionPart });
                }

                newActions.AddRange(speechCommand.Actions);

                lastMatchedIndex = match.Index + match.Length;
            }

            var lastRecognitionPart = actionRecognition.Recognition.Substring(lastMatchedIndex);
            if (!string.IsNullOrEmpty(lastRecognitionPart) && lastRecognitionPart != " ")
            {
                if (lastRecognitionPart.StartsWith(" "))
                    lastRecognitionPart = lastRecognitionPart.Substring(1);

                newActions.Add(new ActionRecognition { Recognition = lastRecognitionPart });
            }

            return newActions;
        }

        private List<Match> GetSuccessfullMatches(MatchCollection matches)
        {
            var successfullMatches = new List<Match>();

            foreach (Match match in matches)
            {
                if (match.Success)
                    successfullMatches.Add(match);
            }

            return successfullMatches;
        }

        /// <summary>
        /// Full-word triggers get guards so they match only where they do not touch a letter or
        /// digit, æøå included. So "ord" matches in "et ord her" but not in "ordet", where the
        /// lookahead fails on "e". A trigger that starts or ends with a space already delimits that
        /// side, so that guard is left out.
        /// </summary>
        private string CreateRegex(string trigger, bool isFullWord)
        {
            trigger = GetRecognizableTrigger(trigger);

            if (!isFullWord)
                return GetTriggerAsRegex(trigger);

            var pattern = "";

            if (!trigger.StartsWith(" "))
                pattern = @"(?<![a-zA-Z0-9æøåÆØÅ])";

            var regularTrigger = GetTriggerAsRegex(trigger);

            pattern += regularTrigger;

            if (!trigger.EndsWith(" "))
                pattern += @"(?![a-zA-Z0-9æøåÆØÅ])";

            return pattern;
        }

        private static string GetTriggerAsRegex(string trigger)
        {
            return Regex.Escape(GetRecognizableTrigger(trigger));
        }

        /// <summary>
        /// An acoustic trigger becomes its audio id string; any other trigger is returned as is.
        /// </summary>
        private static string GetRecognizableTrigger(string trigger)
        {
            if (!AcousticPronunciationTrigger.TryGetAudio(trigger, out var audio) || audio == null)
                return trigger;

            return audio.Id.ToString();
        }
    }
}
