/*
 * Contract for a server API: check the connection, and fetch the user name and the recognizer
 * models as tuples that carry a success flag. It can also request the audio of a session for a
 * time window, returning the raw HTTP response.
 */
using Mibevex.Sun.Shared.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Interface
{
    public interface ISunMasterApi
    {
        Task<(bool success, string name)> GetUserName(SunAuthenticationToken token, CancellationToken cancellationToken = default);
        Task<(bool success, List<RecognizerModel> recognizers)> GetRecognizers(SunAuthenticationToken token, CancellationToken cancellationToken = default);
        Task ValidateServerConnection(CancellationToken cancellationToken = default);
        Task<HttpResponseMessage> GetSessionAudioResponse(Guid session, string requestee, TimeSpan startTime, TimeSpan duration, SunAuthenticationToken authenticationToken, CancellationToken cancellationToken);
    }
}
