/*
 * Wraps the master server's HTTP endpoints. Each method builds a GET request from a URL supplied
 * by the UrlFactory and sends it through the one HttpClient held by the instance. Where the
 * endpoint needs it, the token's type and access token are added as the Authorization header.
 * GetUserName reports failure in its returned tuple, GetRecognizers and ValidateServerConnection
 * throw on a non-success status, and GetSessionAudioResponse hands back the raw response.
 */
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Logic.Master
{
    public class SunMasterApi : ISunMasterApi
    {
        private readonly UrlFactory urlFactory;
        private readonly HttpClient client;

        public SunMasterApi(UrlFactory urlFactory)
        {
            client = new HttpClient();
            this.urlFactory = urlFactory;
        }

        /// <summary>
        /// Will return name of currently logged in user if availble.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<(bool success, string name)> GetUserName(SunAuthenticationToken token, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(urlFactory.GetUserNameUrl()),
                Method = HttpMethod.Get,
            };
            request.Headers.Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken);
            var response = await client.SendAsync(request, cancellationToken);
            // HttpClient follows redirects and updates RequestMessage, so after a redirect the
            // final URI differs from the one requested. Such a response counts as failure even
            // with a 200, so a page reached by redirection is never returned as the name.
            if (response.StatusCode == HttpStatusCode.OK && urlFactory.GetUserNameUrl() == response.RequestMessage.RequestUri.AbsoluteUri)
            {
                // The whole response body is taken as the name, without parsing.
                var name = await response.Content.ReadAsStringAsync();
                return (true, name);
            }
            return (false, null);
        }

        public async Task<(bool success, List<RecognizerModel> recognizers)> GetRecognizers(SunAuthenticationToken token, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(urlFactory.GetUsersRecognizersUrl()),
                Method = HttpMethod.Get,
            };
            request.Headers.Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken);
            var response = await client.SendAsync(request, cancellationToken);
            //Will throw if not authed.
            response.EnsureSuccessStatusCode();
            // A body of JSON null deserializes to null, which is reported as success false with a
            // null list; an empty JSON array gives success true with an empty list.
            var result = JsonConvert.DeserializeObject<List<RecognizerModel>>(await response.Content.ReadAsStringAsync());
            return (result != null, result);
        }

        public async Task ValidateServerConnection(CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(urlFactory.GetServerStatusUrl()),
                Method = HttpMethod.Get,
            };
            var response = await client.SendAsync(request, cancellationToken);
            //Will throw if not 200.
            response.EnsureSuccessStatusCode();
        }

        public async Task<HttpResponseMessage> GetSessionAudioResponse(Guid session, string requestee, TimeSpan startTime, TimeSpan duration, SunAuthenticationToken token, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(urlFactory.GetSessionAudioUrl(session, requestee, startTime, duration)),
                Method = HttpMethod.Get,
            };
            request.Headers.Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken);
            // ResponseHeadersRead makes the call return as soon as headers arrive, so the audio
            // body can be streamed. The status code is not checked here; the caller must check it
            // and dispose the response.
            return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }
    }
}
