/*
 * Builds the speech command lists the app uses from four sources: a name-to-ICommand map of
 * application commands, built-in mouse grid voice triggers, a local commands JSON file, and
 * per-user, per-group and per-recognizer-type command sets carried as JSON strings in a
 * UserSpeechCommandsDto. GetApplicationExecuteCommands can only run once ForceTransferTextCommand
 * has been set. Its dictionary is then passed to the other methods, either into
 * SpeechCommandActionJsonConverter or, for mouse grid commands, indexed by name to bind each
 * trigger to a command. Numbered mouse grid triggers and numbered command keys both run from 1 to
 * MaxMouseGridNumbers, so the two stay in step. The DTO loaders log and skip any entry that fails,
 * so one bad entry does not stop the rest.
 */
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Command.MouseGrid;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Windows.Input;

namespace Mibevex.SunWin.Logic.Service.SpeechCommands
{
    /// <summary>
    /// Loads speech commands from the default speech commands json file into the speech commands object.
    /// </summary>
    public class SpeechCommandsLoader
    {
        /// <summary>
        /// Upper bound of the numbered mouse grid cells, used both for the command keys in
        /// GetApplicationExecuteCommands and for the triggers in GetMouseGridspeechCommands. With
        /// 99, the map gets 99 × 4 = 396 numbered keys and the trigger list gets 99 × 8 = 792
        /// numbered commands. Both loops must read this same constant: if the trigger loop ran
        /// higher than the key loop, CreateSpeechCommand would look up a key such as
        /// "Select100MouseGrid" that is not there and throw.
        /// </summary>
        private const int MaxMouseGridNumbers = 99;
        /// <summary>
        /// Supplies CommandsFile, the path LoadDictationCommands reads.
        /// </summary>
        private readonly ApplicationInformation _applicationInformation;
        /// <summary>
        /// Resolves every ICommand placed in the application command map, including a separate
        /// ClickOnMouseGridCommand or SelectMouseGridNumberCommand for each numbered entry.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger<SpeechCommandsLoader> _logger;

        public SpeechCommandsLoader(ApplicationInformation applicationInformation, IServiceProvider serviceProvider, ILogger<SpeechCommandsLoader> logger)
        {
            _applicationInformation = applicationInformation;
            _serviceProvider = serviceProvider;
            _logger = logger;
        }

        /// <summary>
        /// Must be set before GetApplicationExecuteCommands is called, which otherwise throws. The
        /// value is stored under the "TransferText" key; it is not obtained from the service
        /// provider like the other commands.
        /// </summary>
        public TransferTextCommand? ForceTransferTextCommand { get; set; }

        /// <summary>
        /// Reads the whole commands file synchronously and deserializes it as a list of
        /// SpeechCommand. A SpeechCommandActionJsonConverter built from the given map, which may be
        /// null, is passed along. A missing or unreadable file throws from File.ReadAllText, and
        /// malformed JSON throws from JsonConvert. Neither is caught here, so both reach the
        /// caller.
        /// </summary>
        public List<SpeechCommand> LoadDictationCommands(Dictionary<string, ICommand>? applicationCommands)
        {
            var commandsReadOnly = applicationCommands;
            _logger.LogInformation("Loads speech commands from: " + _applicationInformation.CommandsFile);
            var commands = JsonConvert.DeserializeObject<List<SpeechCommand>>(
                File.ReadAllText(_applicationInformation.CommandsFile),
                new SpeechCommandActionJsonConverter(commandsReadOnly));
            // DeserializeObject returns null when the file holds the JSON literal null. That case
            // is turned into an empty list, so callers always get a list back.
            commands ??= [];
            _logger.LogInformation($"Speech commands loaded: {commands.Count}");
            return commands;
        }

        public List<SpeechCommand> GetMouseGridspeechCommands(Dictionary<string, ICommand> applicationCommands)
        {
            // Widens the map to the read-only interface that CreateSpeechCommand expects; the same
            // dictionary instance is used, not a copy.
            IReadOnlyDictionary<string, ICommand> commands = applicationCommands;
            var speechCommands = new List<SpeechCommand>
            {
              CreateSpeechCommand("@vis_gitter#", "ShowMouseGrid", commands),
              CreateSpeechCommand("@vis_musegitter#", "ShowMouseGrid", commands),
              CreateSpeechCommand("@fortryd#", "UndoSelectionMouseGrid", commands),
              CreateSpeechCommand("@stop_aflytning#", "StopRecognizer", commands),
              CreateSpeechCommand("@sluk_mikrofon#", "StopRecognizer", commands),
              CreateSpeechCommand("@Luk_gitter#", "CloseMouseGrid", commands),
              CreateSpeechCommand("@Luk_musegitter#", "CloseMouseGrid", commands),
              CreateSpeechCommand("@Stop_gitter#", "CloseMouseGrid", commands),
              CreateSpeechCommand("@Stop_musegitter#", "CloseMouseGrid", commands),
              CreateSpeechCommand("@Annullér#", "CloseMouseGrid", commands),
              CreateSpeechCommand("@Afslut#", "CloseMouseGrid", commands),
              CreateSpeechCommand("@Klik#", "ClickMouseGrid", commands),
              CreateSpeechCommand("@Klik_her#", "ClickMouseGrid", commands),
              CreateSpeechCommand("@Dobbeltklik#", "DoubleClickMouseGrid", commands),
              CreateSpeechCommand("@Dobbeltklik_her#", "DoubleClickMouseGrid", commands),
              CreateSpeechCommand("@Højreklik#", "RightClickMouseGrid", commands),
              CreateSpeechCommand("@Højreklik_her#", "RightClickMouseGrid", commands)

            };

            // Adds eight triggers for each cell number, in pairs that share one command. For i =
            // 7: "@7#" and "@Nummer_7#" map to Select7MouseGrid, "@Klik_på_7#" and
            // "@Klik_på_nummer_7#" map to Click7MouseGrid, and the same pattern applies to
            // DoubleClick7MouseGrid and RightClick7MouseGrid.
            for (var i = 1; i <= MaxMouseGridNumbers; i++)
            {
                speechCommands.Add(CreateSpeechCommand($"@{i}#", $"Select{i}MouseGrid", commands));
                speechCommands.Add(CreateSpeechCommand($"@Nummer_{i}#", $"Select{i}MouseGrid", commands));
                speechCommands.Add(CreateSpeechCommand($"@Klik_på_{i}#", $"Click{i}MouseGrid", commands));
                speechCommands.Add(CreateSpeechCommand($"@Klik_på_nummer_{i}#", $"Click{i}MouseGrid", commands));
                speechCommands.Add(CreateSpeechCommand($"@Dobbeltklik_på_{i}#", $"DoubleClick{i}MouseGrid", commands));
                speechCommands.Add(CreateSpeechCommand($"@Dobbeltklik_på_nummer_{i}#", $"DoubleClick{i}MouseGrid", commands));
                speechCommands.Add(CreateSpeechCommand($"@Højreklik_på_{i}#", $"RightClick{i}MouseGrid", commands));
                speechCommands.Add(CreateSpeechCommand($"@Højreklik_på_nummer_{i}#", $"RightClick{i}MouseGrid", commands));
            }

            // With the 17 fixed triggers and 99 × 8 numbered ones, this logs 809.
            _logger.LogInformation($"Mouse grid Speech commands loaded: {speechCommands.Count}");
            return speechCommands;
        }

        /// <summary>
        /// Wraps one trigger and one named command into a SpeechCommand whose only action is an
        /// ActionExecuteCommand. The command is looked up once, here, and captured by the closure.
        /// Later changes to the map therefore do not affect a SpeechCommand that has already been
        /// built.
        /// </summary>
        private static SpeechCommand CreateSpeechCommand(string trigger, string commandName, IReadOnlyDictionary<string, ICommand> commands)
        {
            // The dictionary indexer throws KeyNotFoundException if the name is absent; the name
            // is not checked beforehand.
            var command = commands[commandName];

            return new SpeechCommand
            {
                Triggers = { trigger },
                Actions = new List<BaseAction>
                {
                    new ActionExecuteCommand
                    {
                        // The command key is kept on the action so LogSpeechCommands can print it
                        // after "kommando:".
                        Name = commandName,
                        Execute = () =>
                        {
                            // CanExecute is checked on every run with a null parameter. When it
                            // returns false the action does nothing and reports nothing.
                            if (command.CanExecute(null))
                            {
                                command.Execute(null);
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Builds the name-to-command map that JSON speech commands and the mouse grid triggers
        /// refer to by key. GetRequiredService throws if any command type is not registered, so one
        /// missing registration fails the whole call. With MaxMouseGridNumbers at 99 the result has
        /// 35 fixed keys plus 396 numbered keys, 431 in total.
        /// </summary>
        public Dictionary<string, ICommand> GetApplicationExecuteCommands()
        {
            // Checked first so the error names the missing setup step. Otherwise a null would be
            // stored under "TransferText".
            if (ForceTransferTextCommand == null)
            {
                throw new Exception("The ForceTransferTextCommand have not been initialized. Please initialize it before you get the application commands");
            }

            // Dictionary initializer entries call Add, so a duplicated key would throw
            // ArgumentException. Keys are case-sensitive and must match the names used in speech
            // command JSON and in GetMouseGridspeechCommands exactly, including the existing
            // spelling "DeletePreviousParagrah". The three unnumbered click entries pass a null
            // number to GetClickCommand.
            var commands = new Dictionary<string, ICommand>
            {
                { "TransferText", ForceTransferTextCommand },
                { "StopRecognizer", _serviceProvider.GetRequiredService<StopRecognizerCommand
            >() },
                { "Help", _serviceProvider.GetRequiredService<HelpCommand>() },
                { "LockRecognitionsToWindow", _serviceProvider.GetRequiredService<LockRecognitionsToWindowCommand>() },
                { "UnlockRecognitionsToWindow", _serviceProvider.GetRequiredService<UnlockRecognitionsToWindowCommand>() },
                { "OpenMicrophoneCheck", _serviceProvider.GetRequiredService<OpenMicrophoneCheckCommand>() },
                { "OpenSettings", _serviceProvider.GetRequiredService<OpenSettingsCommand>() },
                { "MinimizeWindow", _serviceProvider.GetRequiredService<MinimizeWindowCommand>() },
                { "MinimizeSpeechbar", _serviceProvider.GetRequiredService<MinimizeSpeechbarCommand>() },
                { "CloseDictationBox", _serviceProvider.GetRequiredService<CloseDictationBoxCommand>() },
                { "RestoreSpeechbar", _serviceProvider.GetRequiredService<RestoreSpeechbarCommand>() },
                { "UndoSelectionMouseGrid", _serviceProvider.GetRequiredService<UndoSelectionMouseGridCommand>() },
                { "ShowMouseGrid", _serviceProvider.GetRequiredService<ShowMouseGridCommand>() },
                { "CloseMouseGrid", _serviceProvider.GetRequiredService<CloseMouseGridCommand>() },
                { "ClickMouseGrid", GetClickCommand(_serviceProvider, null, MouseGridController.ClickType.LeftClick) },
                { "RightClickMouseGrid", GetClickCommand(_serviceProvider, null, MouseGridController.ClickType.RightClick) },
                { "DoubleClickMouseGrid", GetClickCommand(_serviceProvider, null, MouseGridController.ClickType.DoubleClick) },
                { "ToggleBold", _serviceProvider.GetRequiredService<ToggleBoldCommand>() },
                { "ToggleItalic", _serviceProvider.GetRequiredService<ToggleItalicCommand>() },
                { "MoveToEndOfParagraph", _serviceProvider.GetRequiredService<MoveToEndOfParagraphCommand>() },
                { "MoveToEndOfSentence", _serviceProvider.GetRequiredService<MoveToEndOfSentenceCommand>() },
                { "MoveToStartOfNextParagraph", _serviceProvider.GetRequiredService<MoveToStartOfNextParagraphCommand>() },
                { "MoveToStartOfNextSentence", _serviceProvider.GetRequiredService<MoveToStartOfNextSentenceCommand>() },
                { "MoveToStartOfParagraph", _serviceProvider.GetRequiredService<MoveToStartOfParagraphCommand>() },
                { "MoveToStartOfPreviousParagraph", _serviceProvider.GetRequiredService<MoveToStartOfPreviousParagraphCommand>() },
                { "MoveToStartOfPreviousSentence", _serviceProvider.GetRequiredService<MoveToStartOfPreviousSentenceCommand>() },
                { "MoveToStartOfSentence", _serviceProvider.GetRequiredService<MoveToStartOfSentenceCommand>() },
                { "SelectParagraph", _serviceProvider.GetRequiredService<SelectParagraphCommand>() },
                { "SelectSentence", _serviceProvider.GetRequiredService<SelectSentenceCommand>() },
                { "DeleteNextParagraph", _serviceProvider.GetRequiredService<DeleteNextParagraphCommand>() },
                { "DeleteNextSentence", _serviceProvider.GetRequiredService<DeleteNextSentenceCommand>() },
                { "DeleteParagraph", _serviceProvider.GetRequiredService<DeleteParagraphCommand>() },
                { "DeletePreviousParagrah", _serviceProvider.GetRequiredService<DeletePreviousParagrahCommand>() },
                { "DeletePreviousSentence", _serviceProvider.GetRequiredService<DeletePreviousSentenceCommand>() },
                { "DeleteSentence", _serviceProvider.GetRequiredService<DeleteSentenceCommand>() },

            };

            // Adds three click variants for each cell, each with its own ClickOnMouseGridCommand
            // carrying that number. For i = 5 this adds Click5MouseGrid as a left click,
            // RightClick5MouseGrid and DoubleClick5MouseGrid, all with Number 5. Add throws if one
            // of these names already exists among the fixed keys.
            for (var i = 1; i <= MaxMouseGridNumbers; i++)
            {
                commands.Add($"Click{i}MouseGrid", GetClickCommand(_serviceProvider, i, MouseGridController.ClickType.LeftClick));
                commands.Add($"RightClick{i}MouseGrid", GetClickCommand(_serviceProvider, i, MouseGridController.ClickType.RightClick));
                commands.Add($"DoubleClick{i}MouseGrid", GetClickCommand(_serviceProvider, i, MouseGridController.ClickType.DoubleClick));
            }

            // Adds a Select{i}MouseGrid entry for each cell. Number is set on the instance
            // returned for that iteration before it is stored.
            for (var i = 1; i <= MaxMouseGridNumbers; i++)
            {
                var command = _serviceProvider.GetRequiredService<SelectMouseGridNumberCommand>();
                command.Number = i;
                commands.Add($"Select{i}MouseGrid", command);
            }

            return commands;
        }

        /// <summary>
        /// Resolves a ClickOnMouseGridCommand and sets its cell number and click kind. Number is
        /// null for the unnumbered ClickMouseGrid, RightClickMouseGrid and DoubleClickMouseGrid
        /// entries, and 1 to MaxMouseGridNumbers for numbered ones. It uses the provider passed in
        /// rather than the field.
        /// </summary>
        private ClickOnMouseGridCommand GetClickCommand(IServiceProvider serviceProvider, int? number, MouseGridController.ClickType click)
        {
            var command = serviceProvider.GetRequiredService<ClickOnMouseGridCommand>();
            command.Number = number;
            command.Click = click;
            return command;
        }


        /// <summary>
        /// Writes one log line per speech command: name, description, the triggers in quotes, then
        /// each action prefixed by a comma with a Danish label. For a command with triggers "a" and
        /// "b" and one ActionText with text "hej", the line is "Name - Desc ['a', 'b'] ,skriv:
        /// hej". An action of an unlisted type throws NotSupportedException, which ends the loop,
        /// so later commands are not logged.
        /// </summary>
        private void LogSpeechCommands(List<SpeechCommand> speechCommands, ILogger logger)
        {
            foreach (var speechCommand in speechCommands)
            {
                // A new builder is used for each command, so each log entry covers exactly one
                // command.
                var log = new StringBuilder();
                log.Append($"{speechCommand.Name} - {speechCommand.Description} ");
                log.Append($"['{string.Join("', '", speechCommand.Triggers)}'] ");

                foreach (var action in speechCommand.Actions)
                {
                    log.Append(",");
                    switch (action)
                    {
                        // ActionRecognition and ActionText print the same "skriv:" label, so the
                        // two cannot be told apart in the log.
                        case ActionRecognition recognition:
                            log.Append("skriv: " + recognition.Recognition);
                            break;
                        case ActionText text:
                            log.Append("skriv: " + text.Text);
                            break;
                        case ActionKeypress keypress:
                            // Logs the key's ToString form.
                            log.Append("tryk på tast: " + keypress.Key.ToString());
                            break;
                        case ActionShortcut shortcut:
                            // Modifiers are joined with single spaces inside quotes; an empty
                            // modifier collection prints as ''.
                            log.Append($"tryk på genvej: Modifiers: '{string.Join(" ", shortcut.Modifiers)}' Key: '{shortcut.Key}'");
                            break;
                        case ActionRun run:
                            // Run and Arguments are printed with one space between them and no
                            // quoting.
                            log.Append($"kør: {run.Run} {run.Arguments}");
                            break;
                        case ActionWait wait:
                            log.Append($"vent: {wait.Time}");
                            break;
                        case ActionExecuteCommand actionExecuteCommand:
                            log.Append("kommando: " + actionExecuteCommand.Name);
                            break;
                        // Any action type not matched above ends up here and throws.
                        default:
                            throw new NotSupportedException($"Unsupported action type: {action}");
                    }
                }

                logger.LogInformation(log.ToString());
            }
        }

        /// <summary>
        /// Turns each user global entry's SpeechCommands JSON string into a
        /// SpeechCommandFileContainer and pairs its commands with the entry they came from. A null
        /// DTO or a null list gives an empty result. An entry that deserializes to null, or whose
        /// container has null SpeechCommands, is logged as an error and skipped. An entry that
        /// throws during deserialization is logged with its raw JSON and skipped. The result keeps
        /// input order, minus skipped entries.
        /// </summary>
        public List<UserGlobalSpeechCommandsWithInfo> LoadUserGlobalSpeechCommands(UserSpeechCommandsDto userSpeechCommandsDto, IReadOnlyDictionary<string, ICommand> applicationExecuteCommands)
        {
            if (userSpeechCommandsDto == null || userSpeechCommandsDto.UserGlobalSpeechCommands == null)
            {
                return [];
            }
            // One converter, built from the application command map, is shared by every entry in
            // this call.
            SpeechCommandActionJsonConverter speechCommandActionJsonConverter = new(applicationExecuteCommands);
            var result = new List<UserGlobalSpeechCommandsWithInfo>();
            foreach (var userGlobalSpeechCommands in userSpeechCommandsDto.UserGlobalSpeechCommands)
            {
                _logger.LogInformation("Loads user global speech commands from PostProcessId: {PostProcessId}, HasWriteAccess: {HasWriteAccess}", userGlobalSpeechCommands.PostProcessId, userGlobalSpeechCommands.HasWriteAccess);

                try
                {
                    var speechCommands = JsonConvert.DeserializeObject<SpeechCommandFileContainer>(userGlobalSpeechCommands.SpeechCommands, speechCommandActionJsonConverter);
                    // A container without a SpeechCommands list is treated the same as a null
                    // result and skipped, so every result item has a non-null command list.
                    if (speechCommands == null || speechCommands.SpeechCommands == null)
                    {
                        _logger.LogError("Failed to load user global speech commands, it resulted in null. Speech commands came from PostProcessId: {PostProcessId}, HasWriteAccess: {HasWriteAccess}, SpeechCommands: {SpeechCommands}", userGlobalSpeechCommands.PostProcessId, userGlobalSpeechCommands.HasWriteAccess, userGlobalSpeechCommands.SpeechCommands);
                        continue;
                    }
                    // Count() is the LINQ extension, so the count is taken over whatever
                    // enumerable the container holds.
                    _logger.LogInformation("Loaded {numberOfSpeechCommands} with timestamp {timestamp} user global speech commands from PostProcessId: {PostProcessId}, HasWriteAccess: {HasWriteAccess}", speechCommands.SpeechCommands.Count(), speechCommands.Timestamp, userGlobalSpeechCommands.PostProcessId, userGlobalSpeechCommands.HasWriteAccess);
                    // The source entry is kept alongside its commands, so later code can still see
                    // its PostProcessId and HasWriteAccess.
                    var userGlobalSpeechCommandsWithInfo = new UserGlobalSpeechCommandsWithInfo(speechCommands.SpeechCommands, userGlobalSpeechCommands);
                    result.Add(userGlobalSpeechCommandsWithInfo);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to load user global speech commands from post process id: {postProcessId}, speech commands: {speechCommands}", userGlobalSpeechCommands.PostProcessId, userGlobalSpeechCommands.SpeechCommands);
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as LoadUserGlobalSpeechCommands, but for
        /// UserRecognizerTypeSpecificSpeechCommands. Its logs also carry RecognizerTypeId and
        /// RecognizerTypeName, and each result wraps a
        /// UserRecognizerTypeSpecificSpeechCommandsWithInfo. A null DTO or list gives an empty
        /// result, and each entry that yields null or throws is logged and skipped.
        /// </summary>
        public List<UserRecognizerTypeSpecificSpeechCommandsWithInfo> LoadUserRecognizerTypeSpecificSpeechCommands(UserSpeechCommandsDto userSpeechCommandsDto, IReadOnlyDictionary<string, ICommand> applicationExecuteCommands)
        {
            if (userSpeechCommandsDto == null || userSpeechCommandsDto.UserRecognizerTypeSpecificSpeechCommands == null)
            {
                return [];
            }
            // Built once and reused for every entry in the loop.
            var speechCommandActionJsonConverter = new SpeechCommandActionJsonConverter(applicationExecuteCommands);
            var result = new List<UserRecognizerTypeSpecificSpeechCommandsWithInfo>();
            foreach (var userRecognizerTypeSpecificSpeechCommands in userSpeechCommandsDto.UserRecognizerTypeSpecificSpeechCommands)
            {
                _logger.LogInformation("Loads user recognizer type specific speech commands from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerName: {RecognizerName}, HasWriteAccess: {HasWriteAccess}",
                    userRecognizerTypeSpecificSpeechCommands.PostProcessId,
                    userRecognizerTypeSpecificSpeechCommands.RecognizerTypeId,
                    userRecognizerTypeSpecificSpeechCommands.RecognizerTypeName,
                    userRecognizerTypeSpecificSpeechCommands.HasWriteAccess);

                try
                {
                    var speechCommands = JsonConvert.DeserializeObject<SpeechCommandFileContainer>(userRecognizerTypeSpecificSpeechCommands.SpeechCommands, speechCommandActionJsonConverter);
                    // A null container or null command list is logged together with the raw JSON
                    // and skipped; it does not go into the result.
                    if (speechCommands == null || speechCommands.SpeechCommands == null)
                    {
                        _logger.LogError("Failed to load user recognizer type specific speech commands, it resulted in null. Speech commands came from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerName: {RecognizerName}, HasWriteAccess: {HasWriteAccess}, Speech commands: {SpeechCommands}",
                            userRecognizerTypeSpecificSpeechCommands.PostProcessId,
                            userRecognizerTypeSpecificSpeechCommands.RecognizerTypeId,
                            userRecognizerTypeSpecificSpeechCommands.RecognizerTypeName,
                            userRecognizerTypeSpecificSpeechCommands.HasWriteAccess,
                            userRecognizerTypeSpecificSpeechCommands.SpeechCommands);
                        continue;
                    }

                    _logger.LogInformation("Loaded {numberOfSpeechCommands} with timestamp {timestamp} user recognizer type specific speech commands from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerName: {RecognizerName}, HasWriteAccess: {HasWriteAccess}",
                        speechCommands.SpeechCommands.Count(),
                        speechCommands.Timestamp,
                        userRecognizerTypeSpecificSpeechCommands.PostProcessId,
                        userRecognizerTypeSpecificSpeechCommands.RecognizerTypeId,
                        userRecognizerTypeSpecificSpeechCommands.RecognizerTypeName,
                        userRecognizerTypeSpecificSpeechCommands.HasWriteAccess);

                    // Pairs the loaded commands with their source entry so its recognizer type and
                    // write access remain available.
                    var userRecognizerTypeSpecificSpeechCommandsWithInfo = new UserRecognizerTypeSpecificSpeechCommandsWithInfo(speechCommands.SpeechCommands, userRecognizerTypeSpecificSpeechCommands);
                    result.Add(userRecognizerTypeSpecificSpeechCommandsWithInfo);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to load user recognizer type specific speech commands from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerName: {RecognizerName}, HasWriteAccess: {HasWriteAccess}, Speech commands: {SpeechCommands}",
                        userRecognizerTypeSpecificSpeechCommands.PostProcessId,
                        userRecognizerTypeSpecificSpeechCommands.RecognizerTypeId,
                        userRecognizerTypeSpecificSpeechCommands.RecognizerTypeName,
                        userRecognizerTypeSpecificSpeechCommands.HasWriteAccess,
                        userRecognizerTypeSpecificSpeechCommands.SpeechCommands);
                }

            }

            return result;
        }

        /// <summary>
        /// Same flow as the other DTO loaders, applied to GroupSpeechCommands. GroupName is added
        /// to the start, null-result and failure log messages. A null DTO or list gives an empty
        /// result, and failing entries are logged and skipped.
        /// </summary>
        public List<GroupSpeechCommandsWithInfo> LoadGroupSpeechCommands(
            UserSpeechCommandsDto userSpeechCommandsDto,
            IReadOnlyDictionary<string, ICommand> applicationExecuteCommands)
        {
            if (userSpeechCommandsDto == null || userSpeechCommandsDto.GroupSpeechCommands == null)
            {
                return [];
            }
            // One converter is shared across all group entries in this call.
            var speechCommandActionJsonConverter = new SpeechCommandActionJsonConverter(applicationExecuteCommands);
            var result = new List<GroupSpeechCommandsWithInfo>();
            foreach (var groupSpeechCommands in userSpeechCommandsDto.GroupSpeechCommands)
            {
                _logger.LogInformation("Loads group speech commands from PostProcessId: {postProcessId}, GroupName: {GroupName}, RecognizerTypeId: {RecognizerTypeId}, RecognizerTypeName: {RecognizerTypeName}, HasWriteAccess: {HasWriteAccess}",
                    groupSpeechCommands.PostProcessId,
                    groupSpeechCommands.GroupName,
                    groupSpeechCommands.RecognizerTypeId,
                    groupSpeechCommands.RecognizerTypeName,
                    groupSpeechCommands.HasWriteAccess);

                try
                {
                    var speechCommands = JsonConvert.DeserializeObject<SpeechCommandFileContainer>(groupSpeechCommands.SpeechCommands, speechCommandActionJsonConverter);
                    // Entries whose JSON gives no container or no command list are skipped after
                    // the error log, so the result never holds null command lists.
                    if (speechCommands == null || speechCommands.SpeechCommands == null)
                    {
                        _logger.LogError("Failed to load group speech commands, it resulted in null. Speech commands came from PostProcessId: {postProcessId}, GroupName: {GroupName}, RecognizerTypeId: {RecognizerTypeId}, RecognizerTypeName: {RecognizerTypeName}, HasWriteAccess: {HasWriteAccess}, Speech commands: {SpeechCommands}",
                            groupSpeechCommands.PostProcessId,
                            groupSpeechCommands.GroupName,
                            groupSpeechCommands.RecognizerTypeId,
                            groupSpeechCommands.RecognizerTypeName,
                            groupSpeechCommands.HasWriteAccess,
                            groupSpeechCommands.SpeechCommands);
                        continue;
                    }

                    _logger.LogInformation("Loaded {numberOfSpeechCommands} with timestamp {timestamp} group speech commands from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerName: {RecognizerName}, HasWriteAccess: {HasWriteAccess}",
                        speechCommands.SpeechCommands.Count(),
                        speechCommands.Timestamp,
                        groupSpeechCommands.PostProcessId,
                        groupSpeechCommands.RecognizerTypeId,
                        groupSpeechCommands.RecognizerTypeName,
                        groupSpeechCommands.HasWriteAccess);

                    // Pairs the commands with the group entry they came from, keeping its metadata
                    // with them.
                    var groupSpeechCommandsWithInfo = new GroupSpeechCommandsWithInfo(speechCommands.SpeechCommands, groupSpeechCommands);
                    result.Add(groupSpeechCommandsWithInfo);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to load group speech commands from PostProcessId: {postProcessId}, GroupName: {GroupName}, RecognizerTypeId: {RecognizerTypeId}, RecognizerTypeName: {RecognizerTypeName},HasWriteAccess: {HasWriteAccess}, Speech commands: {SpeechCommands}",
                        groupSpeechCommands.PostProcessId,
                        groupSpeechCommands.GroupName,
                        groupSpeechCommands.RecognizerTypeId,
                        groupSpeechCommands.RecognizerTypeName,
                        groupSpeechCommands.HasWriteAccess,
                        groupSpeechCommands.SpeechCommands);
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as the other DTO loaders, applied to RecognizerTypeSpeechCommands, with
        /// recognizer type details in every log message. A null DTO or list gives an empty result,
        /// and each entry that yields null or throws is logged and skipped.
        /// </summary>
        public List<RecognizerTypeSpeechCommandsWithInfo> LoadRecognizerTypeSpeechCommands(
            UserSpeechCommandsDto userSpeechCommandsDto,
            IReadOnlyDictionary<string, ICommand> applicationExecuteCommands)
        {
            if (userSpeechCommandsDto == null || userSpeechCommandsDto.RecognizerTypeSpeechCommands == null)
            {
                return [];
            }
            // One converter is built from the application command map and reused for every entry.
            SpeechCommandActionJsonConverter speechCommandActionJsonConverter = new(applicationExecuteCommands);
            var result = new List<RecognizerTypeSpeechCommandsWithInfo>();
            foreach (var recognizerTypeSpeechCommands in userSpeechCommandsDto.RecognizerTypeSpeechCommands)
            {
                _logger.LogInformation("Loads recognizer type speech commands from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerTypeName: {RecognizerTypeName}, HasWriteAccess: {HasWriteAccess}",
                    recognizerTypeSpeechCommands.PostProcessId,
                    recognizerTypeSpeechCommands.RecognizerTypeId,
                    recognizerTypeSpeechCommands.RecognizerTypeName,
                    recognizerTypeSpeechCommands.HasWriteAccess);

                try
                {
                    SpeechCommandFileContainer? speechCommands = JsonConvert.DeserializeObject<SpeechCommandFileContainer>(
                        recognizerTypeSpeechCommands.SpeechCommands,
                        speechCommandActionJsonConverter);

                    // Null container or null command list: the entry is logged with its raw JSON
                    // and left out of the result.
                    if (speechCommands == null || speechCommands.SpeechCommands == null)
                    {
                        _logger.LogError("Failed to load recognizer type speech commands, it resulted in null. Speech commands came from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerTypeName: {RecognizerTypeName}, HasWriteAccess: {HasWriteAccess}, Speech commands: {SpeechCommands}",
                            recognizerTypeSpeechCommands.PostProcessId,
                            recognizerTypeSpeechCommands.RecognizerTypeId,
                            recognizerTypeSpeechCommands.RecognizerTypeName,
                            recognizerTypeSpeechCommands.HasWriteAccess,
                            recognizerTypeSpeechCommands.SpeechCommands);
                        continue;
                    }

                    _logger.LogInformation("Loaded {numberOfSpeechCommands} with timestamp {timestamp} recognizer type speech commands from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerName: {RecognizerName}, HasWriteAccess: {HasWriteAccess}",
                        speechCommands.SpeechCommands.Count(),
                        speechCommands.Timestamp,
                        recognizerTypeSpeechCommands.PostProcessId,
                        recognizerTypeSpeechCommands.RecognizerTypeId,
                        recognizerTypeSpeechCommands.RecognizerTypeName,
                        recognizerTypeSpeechCommands.HasWriteAccess);

                    // Keeps the source entry alongside its commands so its recognizer type and
                    // write access stay with them.
                    var recognizerTypeSpeechCommandsWithInfo = new RecognizerTypeSpeechCommandsWithInfo(speechCommands.SpeechCommands, recognizerTypeSpeechCommands);
                    result.Add(recognizerTypeSpeechCommandsWithInfo);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to load recognizer type speech commands from PostProcessId: {postProcessId}, RecognizerTypeId: {RecognizerTypeId}, RecognizerTypeName: {RecognizerTypeName},HasWriteAccess: {HasWriteAccess}, Speech commands: {SpeechCommands}",
                        recognizerTypeSpeechCommands.PostProcessId,
                        recognizerTypeSpeechCommands.RecognizerTypeId,
                        recognizerTypeSpeechCommands.RecognizerTypeName,
                        recognizerTypeSpeechCommands.HasWriteAccess,
                        recognizerTypeSpeechCommands.SpeechCommands);
                }
            }

            return result;
        }


    }
}
