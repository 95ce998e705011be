/*
 * Builds concrete action objects while reading speech command JSON. The "Type" property picks the
 * subclass, and the serializer then fills in the remaining properties. ExecuteCommand actions are
 * bound by their "Name" to an entry in the command dictionary given to the constructor. This
 * produces a delegate that runs the command only if it can execute at that moment. The converter
 * only reads: it claims exactly BaseAction, and writing throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mibevex.Sun.Shared.SpeechCommands;
using WindowsInput.Native;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.SpeechCommands
{
    public class SpeechCommandActionJsonConverter : JsonConverter
    {
        private IReadOnlyDictionary<string, ICommand> _commands;

        public SpeechCommandActionJsonConverter(IReadOnlyDictionary<string, ICommand> commands)
        {
            _commands = commands;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var json = JToken.ReadFrom(reader);

            // A missing or null "Type" yields null, which falls through to the default case and
            // throws.
            var actionType = json["Type"]?.ToObject<ActionType>();

            Action? executeCommandDelegate = null;
            BaseAction action;
            switch (actionType)
            {
                case ActionType.Text:
                    action = new ActionText();
                    break;
                case ActionType.Keypress:
                    action = new ActionKeypress();
                    break;
                case ActionType.Shortcut:
                    action = new ActionShortcut();
                    break;
                case ActionType.Mousepress:
                    action = new ActionMousepress();
                    break;
                case ActionType.MouseMove:
                    action = new ActionMouseMove();
                    break;
                case ActionType.MouseScroll:
                    action = new ActionMouseScroll();
                    break;
                case ActionType.Run:
                    action = new ActionRun();
                    break;
                case ActionType.Wait:
                    action = new ActionWait();
                    break;
                case ActionType.ExecuteCommand:
                    var token = json["Name"];
                    // Here "IsEnabled" decides whether an unknown name fails the load. When true
                    // the load throws; when false or absent the action is bound to a command that
                    // never runs.
                    var requireNameCorrectness = json["IsEnabled"]?.ToObject<bool>() ?? false;
                    var commandName = token?.ToObject<string>();
                    if (commandName == null)
                        throw new JsonException($"For type {actionType} the required 'Name' attribute was not set. " +
                            $"Valid values for the 'Name' attribute are: {string.Join(", ", _commands.Keys)}");

                    ICommand? command;
                    if (_commands.ContainsKey(commandName))
                    {
                        command = _commands[commandName];
                    }
                    else
                    {
                        if (requireNameCorrectness)
                        {
                            throw new JsonException($"For type {actionType} the required 'Name' attribute was set to an unsupported value: '{commandName}'. " +
                                $"Valid values for the 'Name' attribute are: {string.Join(", ", _commands.Keys)}");
                        }
                        else
                        {
                            command = new DummyCommand();
                        }
                    }

                    // CanExecute is checked at each invocation, not while reading, so the
                    // command's state at that moment decides.
                    executeCommandDelegate = () =>
                    {
                        if (command.CanExecute(null))
                            command.Execute(null);
                    };

                    action = new ActionExecuteCommand { Name = commandName, Execute = executeCommandDelegate };
                    break;
                default:
                    throw new JsonException($"Type {actionType} is not supported");
            }

            // Populate sets the other JSON properties on the new object. Because CanConvert
            // accepts only BaseAction itself, this does not re-enter the converter for the
            // subclass.
            serializer.Populate(json.CreateReader(), action);

            // If populating left Execute null, the delegate built above is put back.
            if (action is ActionExecuteCommand executeAction && executeAction.Execute == null)
            {
                if (executeCommandDelegate != null)
                {
                    executeAction.Execute = executeCommandDelegate;
                }
            }

            return action;
        }
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BaseAction);
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            // Serializing a BaseAction with this converter registered throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Bound to unknown command names when IsEnabled is false. CanExecute always returns false,
        /// so the delegate never calls Execute, which does nothing anyway.
        /// </summary>
        private class DummyCommand : ICommand
        {
            public event EventHandler? CanExecuteChanged;

            public bool CanExecute(object? parameter)
            {
                return false;
            }

            public void InvokeCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            public void Execute(object? parameter)
            {
            }
        }
    }
}
