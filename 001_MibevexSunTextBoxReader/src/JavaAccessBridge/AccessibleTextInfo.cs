using System.Runtime.InteropServices;

namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge;

/// <summary>
/// AccessibleTextInfo of the Java Access Bridge API (AccessBridgePackages.h).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct AccessibleTextInfo
{
    public int CharacterCount;
    public int CaretIndex;
    public int IndexAtPoint;
}
