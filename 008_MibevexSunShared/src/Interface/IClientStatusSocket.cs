/*
 * Contract for a client status WebSocket: connect, run the receive loop and close. Each received
 * Status raises OnNewStatus and is available as LatestStatus; open, error and close events,
 * cookies and an authentication token are also exposed.
 */
using Mibevex.Sun.Shared.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IClientStatusSocket : IDisposable, INotifyPropertyChanged
    {
        event EventHandler OnOpen;
        event EventHandler<Exception> OnError;
        event EventHandler<Status> OnNewStatus;
        event EventHandler<string> OnClose;
        WebSocketState State { get; }
        Status LatestStatus { get; }
        IEnumerable<Cookie> Cookies { get; set; }
        SunAuthenticationToken AuthenticationToken { get; set; }
        Task ConnectAsync(CancellationToken cancellationToken);
        Task RunAsync(CancellationToken cancellationToken);
        Task CloseAsync(CancellationToken cancellationToken);
    }
}
