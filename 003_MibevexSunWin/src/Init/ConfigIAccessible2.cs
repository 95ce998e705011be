/*
 * Sets up IAccessible2 text reading. SetupProxyFiles makes sure the 32-bit and 64-bit proxy DLLs
 * exist in the configured proxy folder, copying them from the executable directory when they are
 * missing, and returns their paths. SetupIAccessible2 then builds a TextReaderController from
 * those paths on the WPF dispatcher thread.
 */
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.TextBoxReader.IAccessible2;
using Mibevex.Sun.TextBoxReader.Tsf;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace Mibevex.SunWin.Init;

public class ConfigIAccessible2
{
  public static TextReaderController SetupIAccessible2(IAccessible2ProxyFiles files, ILogger<TextReaderController> logger,
      TsfTextReader? tsfTextReader = null)
  {
    TextReaderController? textBoxReader = null;
    // Dispatcher.Invoke runs the constructor synchronously on the UI thread, so the assignment has
    // happened by the time Invoke returns.
    Application.Current.Dispatcher.Invoke(() => textBoxReader = new TextReaderController(files, logger, tsfTextReader));

    if (textBoxReader == null)
    {
      throw new Exception("Failed to create the IAccessible2 TextReaderController");
    }

    return textBoxReader;
  }

  public static IAccessible2ProxyFiles SetupProxyFiles(ApplicationInformation applicationInformation)
  {
    var proxy32 = Path.Combine(applicationInformation.IAccessible2ProxyFolder, "IAccessible2Proxy32.dll");
    var proxy64 = Path.Combine(applicationInformation.IAccessible2ProxyFolder, "IAccessible2Proxy64.dll");

    if (!Directory.Exists(applicationInformation.IAccessible2ProxyFolder))
    {
      Directory.CreateDirectory(applicationInformation.IAccessible2ProxyFolder);
    };
    // An existing proxy file is left as it is, and only missing files are copied.
    if (!File.Exists(proxy32))
    {
      File.Copy(Path.Combine(applicationInformation.ExeDirectory, "IAccessible2Proxy32.dll"), proxy32);
    }
    if (!File.Exists(proxy64))
    {
      File.Copy(Path.Combine(applicationInformation.ExeDirectory, "IAccessible2Proxy64.dll"), proxy64);
    }

    return new IAccessible2ProxyFiles()
    {
      Proxy32File = proxy32,
      Proxy64File = proxy64
    };
  }
}
