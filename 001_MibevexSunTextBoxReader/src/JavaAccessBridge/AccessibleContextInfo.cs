using System.Runtime.InteropServices;

namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge;

/// <summary>
/// AccessibleContextInfo of the Java Access Bridge API (AccessBridgePackages.h): strings of
/// MAX_STRING_SIZE (1024) and SHORT_STRING_SIZE (256) wide characters, then jints and BOOLs.
/// AccessibleInterfaces holds <see cref="JavaAccessibleInterfaces"/> flags.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct AccessibleContextInfo
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JavaAccessBridgeApi.MaxStringSize)]
    public string Name;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JavaAccessBridgeApi.MaxStringSize)]
    public string Description;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JavaAccessBridgeApi.ShortStringSize)]
    public string Role;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JavaAccessBridgeApi.ShortStringSize)]
    public string RoleEnglish;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JavaAccessBridgeApi.ShortStringSize)]
    public string States;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = JavaAccessBridgeApi.ShortStringSize)]
    public string StatesEnglish;

    public int IndexInParent;
    public int ChildrenCount;
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public int AccessibleComponent;
    public int AccessibleAction;
    public int AccessibleSelection;
    public int AccessibleText;
    public int AccessibleInterfaces;
}
