/*
 * Contract for a streaming speech recognition socket. ConnectAsync opens it, SendBytes and
 * SendText push audio and text, SendEndOfStream marks the end of input, and CloseAsync shuts it
 * down. Recognition results and log entries are pulled from channel readers, and Completion
 * finishes with close information.
 */
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.OnlineService;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Interface;

public interface ISpeechRecognizerSocket : IAsyncDisposable
{
  public Uri Url { get; }
  public SpeechRecognizerSocketOptions Options { get; }
  public SpeechRecognizerSocketState State { get; }
  public SpeechRecognizerSocketStatistics Statistics { get; }

  public ChannelReader<RecognitionResult> Results { get; }
  public ChannelReader<SpeechRecognizerSocketLogEntry> Logs { get; }

  public LogLevel MinimumLogLevel { get; set; }

  public Task<SpeechRecognizerSocketCloseInfo> Completion { get; }

  public Task ConnectAsync(CancellationToken cancellationToken = default);

  public void SendBytes(ReadOnlyMemory<byte> audio);
  public void SendText(string text);
  public void SendEndOfStream();
  public Task CloseAsync();
}
