using WK.Libraries.HotkeyListenerNS;

namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// Detects and resolves global hotkeys which are bound to several actions at once.
///
/// Equal hotkeys conflict. In addition, a dictation hotkey conflicts with a text field lock
/// hotkey on the same key whose modifiers include all of the dictation's modifiers, since
/// pressing the lock combination also fires the dictation.
/// </summary>
public static class HotkeyConflicts
{
    /// <param name="candidate">The hotkey for the list of <paramref name="kind"/>, replacing the
    /// entry at position <paramref name="index"/>; an index past the end skips no entry.</param>
    public static bool IsInUse(Hotkey candidate, HotkeyListKind kind, int index,
        IReadOnlyList<Hotkey> dictation, IReadOnlyList<Hotkey> textFieldLock)
    {
        for (int i = 0; i < dictation.Count; i++)
        {
            // The entry being replaced is skipped only within its own list; an index past the end
            // skips nothing, so the candidate is checked against every entry.
            if (kind == HotkeyListKind.Dictation && i == index) continue;
            if (dictation[i] == candidate) return true;
            // The candidate here is a lock hotkey. Example: dictation Ctrl+D is hit by the lock
            // Ctrl+Shift+D, because {Ctrl} is a subset of {Ctrl,Shift}.
            if (kind == HotkeyListKind.TextFieldLock && FiresOnLockCombination(dictation[i], candidate)) return true;
        }

        for (int i = 0; i < textFieldLock.Count; i++)
        {
            if (kind == HotkeyListKind.TextFieldLock && i == index) continue;
            if (textFieldLock[i] == candidate) return true;
            // The roles swap: the candidate is the dictation hotkey, which fires when an existing
            // lock combination is pressed.
            if (kind == HotkeyListKind.Dictation && FiresOnLockCombination(candidate, textFieldLock[i])) return true;
        }

        return false;
    }

    /// <summary>
    /// <paramref name="dictation"/> also fires whenever <paramref name="lockHotkey"/> is
    /// pressed: same key and a <b>subset</b> of its modifiers.
    /// </summary>
    private static bool FiresOnLockCombination(Hotkey dictation, Hotkey lockHotkey)
    {
        return dictation.KeyCode == lockHotkey.KeyCode
            && (dictation.Modifiers & lockHotkey.Modifiers) == dictation.Modifiers;
    }

    /// <summary>
    /// Keeps the text field lock hotkeys which are neither duplicates nor in conflict with
    /// a dictation hotkey.
    /// </summary>
    public static List<Hotkey> RemoveConflicts(IReadOnlyList<Hotkey> textFieldLock, IReadOnlyList<Hotkey> dictation)
    {
        var keptHotkeys = new List<Hotkey>();
        foreach (var hotkey in textFieldLock)
        {
            // Later duplicates are dropped; the first occurrence is kept, so the order of the
            // input is preserved.
            if (keptHotkeys.Contains(hotkey)) continue;
            if (dictation.Any(d => d == hotkey || FiresOnLockCombination(d, hotkey))) continue;
            keptHotkeys.Add(hotkey);
        }
        return keptHotkeys;
    }

    /// <summary>
    /// Falls back to the default Control + Shift + X when nothing is stored, and skips
    /// blank entries.
    /// </summary>
    public static List<Hotkey> LoadTextFieldLockHotkeys(List<string>? stored)
    {
        // Only null falls back to the default; an empty stored list stays empty, so the user may
        // deliberately have no lock hotkeys.
        if (stored == null) return new List<Hotkey> { new("Control + Shift + X") };
        return stored.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => new Hotkey(s)).ToList();
    }
}
