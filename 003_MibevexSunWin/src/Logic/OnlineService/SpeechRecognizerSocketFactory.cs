/*
 * Creates a speech recognizer socket whose log level comes from the monitor, overriding the
 * caller's options, then registers it with the monitor under the model name.
 */
using Mibevex.SunWin.Logic.Interface;

namespace Mibevex.SunWin.Logic.OnlineService;

public sealed class SpeechRecognizerSocketFactory(
    SpeechRecognizerSocketMonitor monitor) : ISpeechRecognizerSocketFactory
{
    public ISpeechRecognizerSocket Create(
        Uri url,
        SpeechRecognizerSocketOptions options,
        string modelName)
    {
        var result = new SpeechRecognizerSocket(
            url, options with { MinimumLogLevel = monitor.DefaultMinimumLogLevel });
        monitor.Track(result, modelName);
        return result;
    }
}
