using System;
using System.Collections.Generic;
using System.Linq;
using Mibevex.Sun.Shared.SpeechCommands;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.ViewModel
{
    /// <summary>
    /// The values the action editors offer in their drop-downs. Each call returns a new list, so an
    /// editor can append a stored value that is not offered without changing the other editors.
    /// </summary>
    public static class SpeechCommandPossibleOptions
    {
        /// <summary>
        /// The keys of a keyboard: editing and navigation keys, digits, letters, the numeric pad,
        /// function keys, modifiers, media keys and the layout-dependent (OEM) keys. Mouse buttons
        /// and IME keys are not offered.
        /// </summary>
        public static List<VirtualKeyCode> GetVirtualKeysOptions()
        {
            var keys = new List<VirtualKeyCode>
            {
                VirtualKeyCode.BACK,
                VirtualKeyCode.TAB,
                VirtualKeyCode.RETURN,
                VirtualKeyCode.PAUSE,
                VirtualKeyCode.CAPITAL,
                VirtualKeyCode.ESCAPE,
                VirtualKeyCode.SPACE,
                VirtualKeyCode.PRIOR,
                VirtualKeyCode.NEXT,
                VirtualKeyCode.END,
                VirtualKeyCode.HOME,
                VirtualKeyCode.LEFT,
                VirtualKeyCode.UP,
                VirtualKeyCode.RIGHT,
                VirtualKeyCode.DOWN,
                VirtualKeyCode.SNAPSHOT,
                VirtualKeyCode.INSERT,
                VirtualKeyCode.DELETE,
                VirtualKeyCode.SHIFT,
                VirtualKeyCode.CONTROL,
                VirtualKeyCode.MENU,
                VirtualKeyCode.LWIN,
                VirtualKeyCode.RWIN,
                VirtualKeyCode.APPS,
                VirtualKeyCode.NUMLOCK,
                VirtualKeyCode.SCROLL,
            };

            keys.AddRange(GetKeysBetween(VirtualKeyCode.VK_0, VirtualKeyCode.VK_Z));
            keys.AddRange(GetKeysBetween(VirtualKeyCode.NUMPAD0, VirtualKeyCode.DIVIDE));
            keys.AddRange(GetKeysBetween(VirtualKeyCode.F1, VirtualKeyCode.F24));
            keys.AddRange(GetKeysBetween(VirtualKeyCode.LSHIFT, VirtualKeyCode.LAUNCH_APP2));
            keys.AddRange(GetKeysBetween(VirtualKeyCode.OEM_1, VirtualKeyCode.OEM_102));

            return keys;
        }

        public static List<MoveType> GetMouseMoveOptions()
        {
            return Enum.GetValues<MoveType>().ToList();
        }

        public static List<MousepressTypes> GetMousePressOptions()
        {
            return Enum.GetValues<MousepressTypes>().ToList();
        }

        public static List<UiScrollDirection> GetScrollDirectionOptions()
        {
            return Enum.GetValues<UiScrollDirection>().ToList();
        }

        private static IEnumerable<VirtualKeyCode> GetKeysBetween(VirtualKeyCode first, VirtualKeyCode last)
        {
            return Enum.GetValues<VirtualKeyCode>().Where(key => key >= first && key <= last).Distinct();
        }
    }
}
