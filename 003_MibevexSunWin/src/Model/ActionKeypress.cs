/*
 * Describes an action that presses a single virtual key. Equality compares the action type and the
 * key, and CreateCopy builds a separate instance holding the same two values.
 */
using Mibevex.Sun.Shared.SpeechCommands;
using WindowsInput.Native;

namespace Mibevex.SunWin.Model
{
    public class ActionKeypress : BaseAction
    {
        public VirtualKeyCode Key { get; set; }

        public ActionKeypress() : base()
        {
            this.Type = ActionType.Keypress;
        }

        public override bool Equals(object? obj)
        {
            var castedObj = obj as ActionKeypress;
            if (castedObj == null)
            {
                return false;
            }

            // Type is compared as well as Key because Type has a setter and is not fixed by the
            // constructor.
            return castedObj.Type == Type && castedObj.Key == Key;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return $"{"ActionKeypress"}: {Key}";
        }

        /// <summary>
        /// Only Type and Key are carried into the new instance.
        /// </summary>
        public ActionKeypress CreateCopy()
        {
            return new ActionKeypress
            {
                Type = Type,
                Key = Key
            };
        }
    }
}
