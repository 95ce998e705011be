/*
 * Declares structs with sequential layout that match the Win32 RECT, POINT and GUITHREADINFO
 * layouts, so they can be marshalled to native calls.
 */
using System.Runtime.InteropServices;

namespace Mibevex.Sun.TextBoxReader.Ocr;

#pragma warning disable SA1201

[StructLayout(LayoutKind.Sequential)]
internal struct RECT
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}

[StructLayout(LayoutKind.Sequential)]
internal struct POINT
{
    public int X;
    public int Y;
}

[StructLayout(LayoutKind.Sequential)]
internal struct GUITHREADINFO
{
    /// <summary>
    /// Win32 expects this to hold the structure's byte size before the struct is passed in.
    /// </summary>
    public int cbSize;
    public uint flags;
    public nint hwndActive;
    public nint hwndFocus;
    public nint hwndCapture;
    public nint hwndMenuOwner;
    public nint hwndMoveSize;
    public nint hwndCaret;
    public RECT rcCaret;
}
