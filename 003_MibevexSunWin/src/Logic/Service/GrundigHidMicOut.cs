/*
 * Declares the dual COM interface of a HID dictation microphone driver, plus named arguments for
 * its SetOut call. Through this interface a caller opens a port, reads strings, characters and mic
 * status, starts and ends recording and mute, reads device identity and configuration, and sets
 * outputs or reads inputs by channel.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// ComImport together with this Guid binds the declaration to an existing COM interface, so the
/// GUID must match the registered interface for a cast to succeed.
/// </summary>
[ComImport]
[Guid("5F954152-BA13-4848-BA52-655B29CF3F04")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
internal interface IGrundigHidMic3
{
  /// <summary>
  /// When a dual interface is called through its vtable, the order in which methods are declared
  /// must match the COM layout. The DispId values serve IDispatch callers and do not set that
  /// order.
  /// </summary>
  [DispId(1)] void Close();
  [DispId(2)] void Open([MarshalAs(UnmanagedType.BStr)] string portString, int pcstatInit);
  [DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] string ReceiveString(int pcstat);
  [DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] string MicStatName(int micstatOrPcstat);
  [DispId(5)] void SendString([MarshalAs(UnmanagedType.BStr)] string str);
  [DispId(6)] void SendChar(int pcstat);
  [DispId(8)] int ReceiveChar(int pcstat);
  [DispId(10)] int GetLastPlayButtonMicStat();
  [DispId(11)] int GetLastMicStat();
  [DispId(12)] [return: MarshalAs(UnmanagedType.BStr)] string GetLastString();
  [DispId(13)] [return: MarshalAs(UnmanagedType.BStr)] string GetLastID();
  [DispId(14)] int BeginRecord();
  [DispId(15)] int EndRecord();
  [DispId(19)] void SetRecord(int newVal);
  [DispId(17)] int BeginMute();
  [DispId(18)] int EndMute();
  [DispId(16)] int GetMute();
  /// <summary>
  /// Get and Set pairs share a DispId because they are the read and write sides of one COM
  /// property. The same holds for DispIds 56, 57, 58 and 115.
  /// </summary>
  [DispId(16)] void SetMute(int newVal);
  [DispId(50)] void Configure(int a, int b, int c);
  [DispId(51)] int GetIsOpen();
  [DispId(54)] int GetIsConnected();
  [DispId(52)] int GetIsRecHardware();
  [DispId(53)] int BeginRecordEx(int a, int b);
  [DispId(56)] int GetLongClickSpan();
  [DispId(56)] void SetLongClickSpan(int newVal);
  [DispId(57)] int GetDoubleClickSpan();
  [DispId(57)] void SetDoubleClickSpan(int newVal);
  [DispId(58)] int GetChangeRewindForwardForFootPedal();
  [DispId(58)] void SetChangeRewindForwardForFootPedal(int newVal);
  [DispId(60)] int GetVendorID();
  [DispId(61)] int GetProductID();
  [DispId(62)] int GetVersionNumber();
  [DispId(63)] [return: MarshalAs(UnmanagedType.BStr)] string GetManufacturerString();
  [DispId(64)] [return: MarshalAs(UnmanagedType.BStr)] string GetProductString();
  [DispId(65)] [return: MarshalAs(UnmanagedType.BStr)] string GetSerialNumberString();
  [DispId(66)] int GetDeviceProperties();
  [DispId(113)] [return: MarshalAs(UnmanagedType.IUnknown)] object GetIScanBarcode();
  [DispId(115)] int GetEnablePlayRepeat();
  [DispId(115)] void SetEnablePlayRepeat(int newVal);
  [DispId(104)] void SetOut(int channel, int mode);
  [DispId(112)] short GetIn(short channel);
  [DispId(120)] [return: MarshalAs(UnmanagedType.IUnknown)] object GetLab();
  [DispId(121)] int SetConfiguration(int configurationId, int a, int b);
  [DispId(122)] void GetConfiguration(int configurationId, int a, int b, out int c, out int d);
  [DispId(123)] void ExecuteCommand(int commandId);
}

/// <summary>
/// Named arguments for SetOut: SetOut(ChannelLedRed, ModeOn) turns the red LED channel on, and
/// ModeOff turns it off.
/// </summary>
internal static class GrundigHidMicOut
{
  public const int ChannelLedRed = 0;
  public const int ModeOff = 0;
  public const int ModeOn = 1;
}
