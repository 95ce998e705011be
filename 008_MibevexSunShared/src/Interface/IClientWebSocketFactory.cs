/*
 * Builds a WebSocket handler for a URL, with an optional token, cookies and log prefix.
 */
using Mibevex.Sun.Shared.Model;
using System.Collections.Generic;
using System.Net;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IClientWebSocketFactory
    {
        IClientWebSocketHandler Create(string url, SunAuthenticationToken authenticationToken = null, IEnumerable<Cookie> cookies = null, string logPrefix = "");
    }
}
