/*
 * Holds the currently active speech command sets from each source, plus built-in commands and a
 * map of named application commands. The two setter methods replace the stored sets and raise
 * SpeechCommandsChanged. GetSpeechCommands merges the sets for one recognizer type into named,
 * ordered collections. Earlier sources claim each trigger first, and later sources lose that
 * trigger within the same application scope. InitializeBuiltInCommands must run before
 * GetSpeechCommands, because the merge reads ApplicationExecuteCommands, and its getter throws
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Model
{
    public class ActiveSpeechCommands
    {
        /// <summary>
        /// Each private list is only cleared and refilled by the setter methods. The matching
        /// public property exposes the same list as read-only.
        /// </summary>
        private List<UserGlobalSpeechCommandsWithInfo> _UserGlobalSpeechCommands { get; set; } = new List<UserGlobalSpeechCommandsWithInfo>();
        public IReadOnlyCollection<UserGlobalSpeechCommandsWithInfo> UserGlobalSpeechCommands { get { return _UserGlobalSpeechCommands; } }

        private List<UserRecognizerTypeSpecificSpeechCommandsWithInfo> _UserRecognizerTypeSpecificSpeechCommands { get; set; } = new List<UserRecognizerTypeSpecificSpeechCommandsWithInfo>();
        public IReadOnlyCollection<UserRecognizerTypeSpecificSpeechCommandsWithInfo> UserRecognizerTypeSpecificSpeechCommands { get { return _UserRecognizerTypeSpecificSpeechCommands; } }

        private List<GroupSpeechCommandsWithInfo> _GroupSpeechCommands { get; set; } = new List<GroupSpeechCommandsWithInfo>();
        public IReadOnlyCollection<GroupSpeechCommandsWithInfo> GroupSpeechCommands { get { return _GroupSpeechCommands; } }

        private List<RecognizerTypeSpeechCommandsWithInfo> _RecognizerTypeSpeechCommands { get; set; } = new List<RecognizerTypeSpeechCommandsWithInfo>();
        public IReadOnlyCollection<RecognizerTypeSpeechCommandsWithInfo> RecognizerTypeSpeechCommands { get { return _RecognizerTypeSpeechCommands; } }

        /// <summary>
        /// Mouse grid commands are stored and exposed here but are not merged by GetSpeechCommands.
        /// </summary>
        private List<SpeechCommand> _MouseGridCommands { get; set; } = new List<SpeechCommand>();
        public IReadOnlyCollection<SpeechCommand> MouseGridCommands { get { return _MouseGridCommands; } }

        private List<SpeechCommand> _BuiltInDictationCommands { get; set; } = new List<SpeechCommand>();
        public IReadOnlyCollection<SpeechCommand> BuiltInDictationCommands { get { return _BuiltInDictationCommands; } }

        /// <summary>
        /// This stays null until InitializeBuiltInCommands runs, which is why the getter below
        /// throws.
        /// </summary>
        private Dictionary<string, ICommand>? _ApplicationExecuteCommands { get; set; }
        public IReadOnlyDictionary<string, ICommand> ApplicationExecuteCommands
        {
            get
            {
                if (_ApplicationExecuteCommands == null)
                {
                    throw new Exception("The ApplicationExecuteCommands have not been initialized.");
                }

                return _ApplicationExecuteCommands;
            }
        }

        /// <summary>
        /// Raised at the end of both InitializeBuiltInCommands and SetDictionSpeechCommands, after
        /// the new contents are in place.
        /// </summary>
        public event EventHandler? SpeechCommandsChanged;

        /// <summary>
        /// The fixed source order sets the priority: personal global, then personal for this
        /// recognizer type, then group, then recognizer type, then built-in. One shared set of used
        /// trigger keys runs through all calls, so each trigger is kept only by its first command
        /// in each application scope. One collection is added per matching set, even when all its
        /// commands were dropped.
        /// </summary>
        public IReadOnlyCollection<SpeechCommandsCollection> GetSpeechCommands(Guid recognizerTypeId)
        {
            var collections = new List<SpeechCommandsCollection>();
            var existingTriggerWords = new HashSet<string>();

            foreach (var x in UserGlobalSpeechCommands)
            {
                var collectionName = Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.Personal.Title");
                collections.Add(AddSpeechCommands(x.SpeechCommands, collectionName, existingTriggerWords));
            }

            foreach (var x in UserRecognizerTypeSpecificSpeechCommands.Where(x => x.Information.RecognizerTypeId == recognizerTypeId))
            {
                var collectionName = Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.PersonalLanguageModel.Title") + x.Information.RecognizerTypeName;
                collections.Add(AddSpeechCommands(x.SpeechCommands, collectionName, existingTriggerWords));
            }

            // A group set with no recognizer type applies to every recognizer type. A set with a
            // type applies only when that type matches.
            foreach (var x in GroupSpeechCommands.Where(x => x.Information.RecognizerTypeId == null || x.Information.RecognizerTypeId == recognizerTypeId))
            {
                var collectionName = "";
                // The language-model suffix is appended only when the group set carries a
                // recognizer type name.
                if (string.IsNullOrEmpty(x.Information.RecognizerTypeName))
                {
                    collectionName = Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.Group.Title") + x.Information.GroupName;
                }
                else
                {
                    collectionName = Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.Group.Title") + x.Information.GroupName + Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.ForLanguageModel.Title") + x.Information.RecognizerTypeName;
                }
                collections.Add(AddSpeechCommands(x.SpeechCommands, collectionName, existingTriggerWords));
            }

            foreach (var x in RecognizerTypeSpeechCommands.Where(x => x.Information.RecognizerTypeId == recognizerTypeId))
            {
                var collectionName = Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.LanguageModel.Title") + x.Information.RecognizerTypeName;
                collections.Add(AddSpeechCommands(x.SpeechCommands, collectionName, existingTriggerWords));
            }

            // BuiltInCommands always have the lowest priority
            collections.Add(AddSpeechCommands(BuiltInDictationCommands, Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.BuiltIn.Title"), existingTriggerWords));

            return collections;
        }

        /// <summary>
        /// Filters one command sequence against the trigger keys already claimed and claims the new
        /// ones. A command that keeps none of its triggers is dropped. A command that keeps some of
        /// its triggers is replaced by a copy holding just those. For example, if an earlier set
        /// claimed "open" in scope X, a command here with "open" and "close" in scope X becomes a
        /// copy with only "close".
        /// </summary>
        private SpeechCommandsCollection AddSpeechCommands(IEnumerable<SpeechCommand> speechCommands, string collectionName, HashSet<string> existingTriggerWords)
        {
            var speechCommandsNew = new List<SpeechCommand>();
            // Reading ApplicationExecuteCommands here throws when InitializeBuiltInCommands has
            // not run, even if no command needs copying.
            var speechCommandActionJsonConverter = new SpeechCommandActionJsonConverter(ApplicationExecuteCommands);
            
            foreach (var speechCommand in speechCommands)
            {
                var appKey = speechCommand.GetApplicationScopeKey();
                var allowedTriggerWords = new List<string>();
                
                foreach (var triggerWord in speechCommand.Triggers)
                {
                    // The separator keeps the scope key and the trigger apart, so pairs such as
                    // "ab"+"c" and "a"+"bc" produce different keys.
                    var key = appKey + "\u001F" + triggerWord;
                    
                    // A trigger repeated within the same command is also kept only once.
                    if (!existingTriggerWords.Contains(key))
                    {
                        allowedTriggerWords.Add(triggerWord);
                        existingTriggerWords.Add(key);
                    }
                }
                
                if (allowedTriggerWords.Count != 0)
                {
                    // The JSON round trip creates a separate copy, so trimming its triggers does
                    // not change the stored command. The converter is passed so the command's
                    // actions can be read back from JSON.
                    if (allowedTriggerWords.Count != speechCommand.Triggers.Count)
                    {
                        var newSpeechCommand = Newtonsoft.Json.JsonConvert.DeserializeObject<SpeechCommand>(Newtonsoft.Json.JsonConvert.SerializeObject(speechCommand), speechCommandActionJsonConverter)!;
                        newSpeechCommand.Triggers = allowedTriggerWords;
                        speechCommandsNew.Add(newSpeechCommand);
                    }
                    else
                    {
                        // A command that keeps all its triggers is reused as is, not copied.
                        speechCommandsNew.Add(speechCommand);
                    }
                }
            }
            return new SpeechCommandsCollection(speechCommandsNew, collectionName);
        }

        /// <summary>
        /// Replaces the built-in and mouse grid commands and stores the given dictionary itself,
        /// not a copy of it.
        /// </summary>
        public void InitializeBuiltInCommands(Dictionary<string, ICommand> applicationExecuteCommands, IReadOnlyCollection<SpeechCommand> builtInDictationCommands, IReadOnlyCollection<SpeechCommand> mouseGridCommands)
        {
            _ApplicationExecuteCommands = applicationExecuteCommands;
            _BuiltInDictationCommands.Clear();
            _MouseGridCommands.Clear();
            _BuiltInDictationCommands.AddRange(builtInDictationCommands);
            _MouseGridCommands.AddRange(mouseGridCommands);

            SpeechCommandsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces all four stored sets at once. The elements are copied into the internal lists,
        /// so later changes to the argument lists are not seen here.
        /// </summary>
        public void SetDictionSpeechCommands(
            List<UserGlobalSpeechCommandsWithInfo> userGlobalSpeechCommands,
            List<UserRecognizerTypeSpecificSpeechCommandsWithInfo> userRecognizerTypeSpecificSpeechCommands,
            List<GroupSpeechCommandsWithInfo> groupSpeechCommands,
            List<RecognizerTypeSpeechCommandsWithInfo> recognizerTypeSpeechCommands)
        {
            _UserGlobalSpeechCommands.Clear();
            _UserRecognizerTypeSpecificSpeechCommands.Clear();
            _GroupSpeechCommands.Clear();
            _RecognizerTypeSpeechCommands.Clear();

            _UserGlobalSpeechCommands.AddRange(userGlobalSpeechCommands);
            _UserRecognizerTypeSpecificSpeechCommands.AddRange(userRecognizerTypeSpecificSpeechCommands);
            _GroupSpeechCommands.AddRange(groupSpeechCommands);
            _RecognizerTypeSpeechCommands.AddRange(recognizerTypeSpeechCommands);

            SpeechCommandsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
