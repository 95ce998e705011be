using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.Sun.TextBoxReader;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using WindowsInput;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.Service.TextTransfer
{
    /// <summary>
    /// Runs recognised actions in order. It reads the focused text box before each action and
    /// remembers that reading, so derived classes can tell when focus has moved to another field.
    /// </summary>
    public abstract class BaseTransfer
    {
        private DedicatedApplicationTransfer dedicatedApplicationTransfer;

        protected readonly ITextBoxReader textBlockReader;
        protected readonly IPrepareTextForInsertion prepareTextForInsertion;
        protected readonly IDictationBox dictationBox;
        protected readonly ILogger logger;
        protected readonly InputSimulator inputSimulator;

        /// <summary>
        /// This holds the reading taken before the last action that completed. An action that
        /// throws leaves it unchanged.
        /// </summary>
        private TextBoxResult? previousTextBoxResult;

        public ITextTransfer TextTransfer { get; set; }

        public bool TakesDictationBoxFocus { get; set; }

        protected abstract void ExecuteTextAction(TextBoxResult existingText, ActionText actionText);

        protected BaseTransfer(
            ITextBoxReader textBlockReader,
            IPrepareTextForInsertion prepareTextForInsertion,
            IDictationBox dictationBox,
            ITextTransfer textTransfer,
            DedicatedApplicationTransfer dedicatedApplicationTransfer,
            ILogger logger)
        {
            this.dedicatedApplicationTransfer = dedicatedApplicationTransfer;
            
            this.textBlockReader = textBlockReader;
            this.prepareTextForInsertion = prepareTextForInsertion;
            this.dictationBox = dictationBox;
            this.logger = logger;
            inputSimulator = new InputSimulator();
            TextTransfer = textTransfer;
            TakesDictationBoxFocus = true;
        }

        /// <summary>
        /// Actions run one at a time in the given order. If an action throws, the actions after it
        /// are not run.
        /// </summary>
        public void Transfer(IEnumerable<BaseAction> actions)
        {
            foreach (var action in actions)
            {
                Execute(action);
            }
        }

        protected void Execute(BaseAction action)
        {
            // The text box is read before the dictation box takes focus, so the reading reflects
            // the field the user was working in.
            var textInformation = textBlockReader.GetTextBox();

            if (TakesDictationBoxFocus && dictationBox.IsOpen)
            {
                dictationBox.TakeFocus();
            }

            switch (action)
            {
                case ActionText actionText:
                    ExecuteTextAction(textInformation, actionText);
                    break;

                case ActionKeypress actionKeypress:
                    ExecuteKeypressAction(textInformation, actionKeypress);
                    break;

                case ActionMousepress actionMousepress:
                    ExecuteMousepressAction(actionMousepress);
                    break;
                        
                case ActionMouseMove actionMouseMove:
                    ExecuteMouseMoveAction(actionMouseMove);
                    break;

                case ActionMouseScroll actionMouseScroll:
                    ExecuteMouseScrollAction(actionMouseScroll);
                    break;
                        
                case ActionShortcut actionShortcut:
                    logger.LogInformation("Executes Shortcut Action - Simulates the shortcut: Modifiers: '{@modifiers}', Key: '{@key}'", actionShortcut.Modifiers, actionShortcut.Key);
                    inputSimulator.Keyboard.ModifiedKeyStroke(actionShortcut.Modifiers, actionShortcut.Key);
                    break;

                case ActionRun actionRun:
                    logger.LogInformation($"Executes run command: '{actionRun.Run} {actionRun.Arguments}'");

                    Process.Start(new ProcessStartInfo
                    {
                        UseShellExecute = true,
                        FileName = actionRun.Run,
                        Arguments = actionRun.Arguments
                    });
                    break;
                        
                case ActionExecuteCommand actionExecuteCommand:
                    logger.LogInformation($"Executes execute command: '{actionExecuteCommand.Name}'");
                    actionExecuteCommand.Execute();
                    break;

                case ActionWait actionWait:
                    Thread.Sleep(actionWait.Time);
                    break;

                default:
                    throw new NotSupportedException($"Unsupported action type: {action}");
            }

            // This is stored only after the action succeeds, including for non-text actions, so a
            // key press or click still counts as the last seen text box.
            previousTextBoxResult = textInformation;

            return;
        }
        
        /// <summary>
        /// Two readings count as the same text box when they have the same window handle, process
        /// id and process name. Two nulls, or the same instance twice, count as the same box.
        /// </summary>
        protected bool IsNewTextBox(TextBoxResult textBoxResult)
        {
            if (ReferenceEquals(textBoxResult, previousTextBoxResult))
            {
                return false;
            }
            if (previousTextBoxResult is null && textBoxResult is not null)
            {
                return true;
            }
            if (previousTextBoxResult is not null && textBoxResult is null)
            {
                return true;
            }
            if (previousTextBoxResult is not null && textBoxResult is not null 
                && (previousTextBoxResult.NativeWindowHandle != textBoxResult.NativeWindowHandle || previousTextBoxResult.ProcessId != textBoxResult.ProcessId || previousTextBoxResult.ProcessName != textBoxResult.ProcessName))
            {
                return true;
            }
            return false;
        }

        protected void WriteToDictationBox(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            
            // A null dictation box text is treated as empty, so Insert always has a string to work
            // on.
            var sunTextBox = new SunTextBox(dictationBox.Text ?? "", dictationBox.Caret);
            var formattedText = prepareTextForInsertion.Format(text, sunTextBox);
            logger.LogInformation("Writes text to Dictation Box, length: {@length}, at caret position {@caret}", formattedText?.Length ?? 0, dictationBox.Caret);
            // The caret must lie within the text's length, or Insert throws.
            dictationBox.Text = sunTextBox.Text.Insert(dictationBox.Caret, formattedText);
            // The caret moves to just past the inserted text. For example, a caret at 4 with 6
            // formatted characters inserted ends at 10.
            dictationBox.Caret = sunTextBox.Caret + formattedText.Length;
        }

        /// <summary>
        /// A null text box skips formatting and sends the text unchanged. The returned string is
        /// exactly what was sent, whichever route was taken.
        /// </summary>
        protected string TransferText(string text, SunTextBox? textBox)
        {
            var finalText = new StringBuilder();
            
            if (textBox != null)
            {
                finalText.Append(prepareTextForInsertion.Format(text, textBox));
            }
            else
            {
                finalText.Append(text);
            }

            var finalTextAsString = finalText.ToString();

            // Send the word to the dedicated application plugin and abort the rest of processing if true
            bool transferedToDedicatedApplication = dedicatedApplicationTransfer.Transfer(finalTextAsString);
            
            // When the dedicated application accepts the text, the normal transfer is skipped, so
            // the text is never delivered twice.
            if (transferedToDedicatedApplication)
            {
                return finalTextAsString;
            }

            TextTransfer.Transfer(finalTextAsString);

            return finalTextAsString;
        }
        
        protected void ExecuteKeypressAction(TextBoxResult? existingText, ActionKeypress actionKeypress)
        {
            logger.LogInformation("Executes keyboard keypress: '{@key}'", actionKeypress.Key);
            inputSimulator.Keyboard.KeyPress(actionKeypress.Key);
        }

        protected void ExecuteMousepressAction(ActionMousepress actionMousepress)
        {
            logger.LogInformation("Executes mouse press: '{@pressType}'", actionMousepress.Mouse);

            switch (actionMousepress.Mouse)
            {
                case MousepressTypes.LeftClick:
                    inputSimulator.Mouse.LeftButtonClick();
                    break;

                case MousepressTypes.LeftDown:
                    inputSimulator.Mouse.LeftButtonDown();
                    break;

                case MousepressTypes.LeftUp:
                    inputSimulator.Mouse.LeftButtonUp();
                    break;

                case MousepressTypes.LeftDoubleClick:
                    inputSimulator.Mouse.LeftButtonDoubleClick();
                    break;

                case MousepressTypes.RightClick:
                    inputSimulator.Mouse.RightButtonClick();
                    break;

                case MousepressTypes.RightDown:
                    inputSimulator.Mouse.RightButtonDown();
                    break;

                case MousepressTypes.RightUp:
                    inputSimulator.Mouse.RightButtonUp();
                    break;

                case MousepressTypes.RightDoubleClick:
                    inputSimulator.Mouse.RightButtonDoubleClick();
                    break;

                case MousepressTypes.MiddleClick:
                    inputSimulator.Mouse.MiddleButtonClick();
                    break;

                case MousepressTypes.MiddleDown:
                    inputSimulator.Mouse.MiddleButtonDown();
                    break;

                case MousepressTypes.MiddleUp:
                    inputSimulator.Mouse.MiddleButtonUp();
                    break;

                case MousepressTypes.MiddleDoubleClick:
                    inputSimulator.Mouse.MiddleButtonDoubleClick();
                    break;

                case MousepressTypes.XClick:
                    inputSimulator.Mouse.XButtonClick(actionMousepress.XButton);
                    break;

                case MousepressTypes.XDown:
                    inputSimulator.Mouse.XButtonDown(actionMousepress.XButton);
                    break;

                case MousepressTypes.XUp:
                    inputSimulator.Mouse.XButtonUp(actionMousepress.XButton);
                    break;

                case MousepressTypes.XDoubleClick:
                    inputSimulator.Mouse.XButtonDoubleClick(actionMousepress.XButton);
                    break;
            }
        }
        
        protected void ExecuteMouseMoveAction(ActionMouseMove actionMouseMove)
        {
            logger.LogInformation("Moves the mouse. Move type: '{@moveType}', X: {@X}, Y: {@Y}", actionMouseMove.Move, actionMouseMove.X, actionMouseMove.Y);

            // To end coordinates
            if (actionMouseMove.Move == MoveType.Absolute)
            {
                // The coordinates are truncated to int, so any fraction is dropped.
                WindowUtility.SetCursorPosition((int)actionMouseMove.X, (int)actionMouseMove.Y);
            }
            
            // To relative coordiantes 
            else
            {
                // For relative moves the offset is added to the current cursor position and only
                // then truncated. For example, a cursor at 100,200 moved by 5.7,-3.2 ends at
                // 105,196.
                var cursor = WindowUtility.GetCursorPosition();
                cursor.X += actionMouseMove.X;
                cursor.Y += actionMouseMove.Y;
                WindowUtility.SetCursorPosition((int)cursor.X, (int)cursor.Y);
            }
        }

        protected void ExecuteMouseScrollAction(ActionMouseScroll actionMouseScroll)
        {
            logger.LogInformation("Scrolls the mouse. Clicks: {@clicks}, Direction: {@direction}", actionMouseScroll.Clicks, actionMouseScroll.Direction);

            if (actionMouseScroll.Direction == ScrollDirection.Horizontal)
            {
                inputSimulator.Mouse.HorizontalScroll(actionMouseScroll.Clicks);
            } 
            else 
            {
                inputSimulator.Mouse.VerticalScroll(actionMouseScroll.Clicks);
            }
            
        }
    }
}
