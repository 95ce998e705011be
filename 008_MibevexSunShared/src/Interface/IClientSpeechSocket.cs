/*
 * Contract for a client speech connection over a WebSocket. It connects with a recognizer model,
 * sample rate, channel count, microphone and application name, an optional session id and a
 * word-report flag. It then runs a receive loop, streams audio bytes or text, signals end of
 * stream and closes. Open, error, close reason and recognition results come back as events, and
 * cookies and an authentication token can be set on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IClientSpeechSocket : IDisposable, INotifyPropertyChanged
    {
        event EventHandler OnOpen;
        event EventHandler<Exception> OnError;
        event EventHandler<string> OnClose;
        event EventHandler<RecognitionResult> OnRecognition;
        WebSocketState State { get; }
        IEnumerable<Cookie> Cookies { get; set; }
        SunAuthenticationToken AuthenticationToken { get; set; }
        Task ConnectAsync(string recognizerModelId, int sampleRate, int channels, string microphoneName, string application, CancellationToken cancellationToken, Guid? sessionId = null, bool isWordReport = false);
        Task RunAsync(CancellationToken cancellationToken);
        void SendAudio(byte[] bytes);
        void SendText(string text);
        void SendEndOfStream();
        Task CloseAsync(CancellationToken cancellationToken);
    }
}
