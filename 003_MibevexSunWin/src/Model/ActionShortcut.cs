/*
 * Describes a keyboard shortcut made of a main key and an ordered list of modifier keys. Equality
 * requires the same type, the same key and the same modifiers in the same order. CreateCopy gives
 * the new instance its own modifier list.
 */
using System.Collections.Generic;
using System.Linq;
using Mibevex.Sun.Shared.SpeechCommands;
using WindowsInput.Native;

namespace Mibevex.SunWin.Model
{
    public class ActionShortcut : BaseAction
    {
        public VirtualKeyCode Key { get; set; }
        public List<VirtualKeyCode> Modifiers { get; set; } = new List<VirtualKeyCode>();

        public ActionShortcut() : base()
        {
            this.Type = ActionType.Shortcut;
        }

        public override bool Equals(object? obj)
        {
            var castedObj = obj as ActionShortcut;
            if (castedObj == null)
            {
                return false;
            }

            // Modifiers are compared by position, so a list of CONTROL,SHIFT does not equal
            // SHIFT,CONTROL. A count mismatch returns early, before the loop.
            if (Modifiers.Count != castedObj.Modifiers.Count)
            {
                return false;
            }

            for (int i = 0; i < Modifiers.Count; i++)
            {
                if (Modifiers[i] != castedObj.Modifiers[i])
                {
                    return false;
                }
            }

            return castedObj.Type == Type && castedObj.Key == Key;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // For example, key VK_A with modifiers CONTROL and SHIFT gives "ActionShortcut: 'VK_A'
            // 'CONTROL,SHIFT'".
            return $"{"ActionShortcut"}: '{Key}' '{string.Join(",", Modifiers)}'";
        }

        /// <summary>
        /// ToList gives the copy a new list, so adding or removing modifiers on the copy leaves
        /// this instance unchanged.
        /// </summary>
        public ActionShortcut CreateCopy()
        {
            return new ActionShortcut
            {
                Type = Type,
                Key = Key,
                Modifiers = Modifiers.ToList()
            };
        }
    }
}
