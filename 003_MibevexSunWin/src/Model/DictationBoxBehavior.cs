namespace Mibevex.SunWin.Model;

/// <summary>
/// Controls when text goes to the dictation box rather than straight into the text field.
/// </summary>
public enum DictationBoxBehavior
{
  /// <summary> shows the dictation box as long as the tool was unable to find a proper textbox. When a textbox is found, the text is transferred directly into the textbox </summary>
  UserFriendly,

  /// <summary> will show the dictation window always when the richtext format setting was active and not plaintext. Otherwise (or when in plaintext mode) the UserFriendly option is used </summary>
  SafeTextFormat,

  /// <summary> Never shows the dictation box. When a textbox is found, the text is transferred directly.</summary>
  NeverShow,

  /// <summary> Shows the dictation window and never directly transfers into a text field </summary>
  AlwaysShow,
}
