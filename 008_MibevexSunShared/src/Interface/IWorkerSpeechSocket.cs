/*
 * Contract for a worker-side speech connection: connect with an id, name, description, date and
 * tag, then run the receive loop. Decode requests, audio bytes and end of stream arrive as events,
 * recognition results go back through SendRecognition, and the connection is then closed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IWorkerSpeechSocket : IDisposable
    {
        event EventHandler OnOpen;
        event EventHandler<Exception> OnError;
        event EventHandler<string> OnClose;
        event EventHandler OnEOS;
        event EventHandler<DecodeRequest> OnNewDecodeRequest;
        event EventHandler<byte[]> OnAudio;
        WebSocketState State { get; }
        IEnumerable<Cookie> Cookies { get; set; }
        Task ConnectAsync(string id, string name, string description, DateTime date, string tag, CancellationToken cancellationToken);
        Task RunAsync(CancellationToken cancellationToken);
        void SendRecognition(RecognitionResult recognition);
        Task CloseAsync(CancellationToken cancellationToken);
    }
}
