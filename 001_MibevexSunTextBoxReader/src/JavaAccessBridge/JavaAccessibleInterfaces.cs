namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge;

/// <summary>
/// The interface flags of AccessibleContextInfo.accessibleInterfaces in the Java Access Bridge API
/// (cValueInterface ... cHypertextInterface).
/// </summary>
[Flags]
public enum JavaAccessibleInterfaces
{
    None = 0,
    Value = 1,
    Action = 2,
    Component = 4,
    Selection = 8,
    Table = 16,
    AccessibleText = 32,
    Hypertext = 64
}
