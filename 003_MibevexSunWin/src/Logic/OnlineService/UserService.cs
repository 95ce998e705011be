/*
 * Wraps calls to a master API client and to an OAuth token endpoint, turning their outcomes into
 * success flags or plain results for the caller. Token refresh posts a form to a URL built from
 * the connection settings and checks the returned token fields. The recognizer and speech command
 * calls share one retry pattern: any exception is caught and the call is repeated at once until
 * the counter passes the limit, after which the exception is rethrown. The user name lookup uses a
 * client created for a given token, while the other API calls use the injected client.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Model;
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Interface;

namespace Mibevex.SunWin.Logic.OnlineService
{
    public class UserService
    {
        /// <summary>
        /// Connection settings from which the token endpoint URL is built.
        /// </summary>
        private ConnectionSettings _sharedCommand;
        private IHttpClientFactory _httpClientFactory;
        private IMasterClient _masterClient;
        private IMasterClientFactory _masterClientFactory;
        /// <summary>
        /// With the check tryCount &lt;= RETRY_COUNT, failures at counts 0, 1, 2 and 3 are retried,
        /// so a call is tried up to five times before the fifth failure is rethrown.
        /// </summary>
        private const int RETRY_COUNT = 3;

        public UserService(
            ConnectionSettings connection,
            IHttpClientFactory httpClientFactory,
            IMasterClient masterClient,
            IMasterClientFactory masterClientFactory)
        {
            _sharedCommand = connection;
            _httpClientFactory = httpClientFactory;
            _masterClient = masterClient;
            _masterClientFactory = masterClientFactory;
        }

        /// <summary>
        /// Only ApiException is turned into (false, null); any other exception from the client
        /// propagates to the caller.
        /// </summary>
        public async Task<(bool Succeeded, string UserName)> GetUserName(SunAuthenticationToken token)
        {
            var authenticatedClient = _masterClientFactory.CreateForToken(token);

            try
            {
                var response = await authenticatedClient.GetUserNameGETAsync();
                return (true, response);
            }
            catch (ApiException)
            {
                return (false, null);
            }
        }

        /// <summary>
        /// Performs an OAuth refresh_token grant by posting form-encoded fields and deserialising
        /// the JSON reply into a token.
        /// </summary>
        public async Task<(bool Success, SunAuthenticationToken Token)> RefreshAuthenticationToken(
            string refreshToken)
        {
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "refresh_token"),
                new KeyValuePair<string, string>("client_id", "<client-id>"),
                new KeyValuePair<string, string>("client_secret", "<client-secret>"),
                new KeyValuePair<string, string>("refresh_token", refreshToken)
            };

            using (var request = new HttpRequestMessage
            {
                RequestUri = new System.Uri(ServerUrls.GetTokenUrl(_sharedCommand)),
                Method = HttpMethod.Post,
                Content = new FormUrlEncodedContent(values)
            })
            using (var response = await _httpClientFactory.CreateClient().SendAsync(request))
            {
                // Any status other than 200 is a failure, and the body is not read.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return (false, null);
                }

                var content = await response.Content.ReadAsStringAsync();
                var model = Newtonsoft.Json.JsonConvert.DeserializeObject<SunAuthenticationToken>(content);

                // Success needs all three of access token, refresh token and token type to be
                // non-blank; the parsed model is returned even when the flag is false.
                return (
                    model != null &&
                        !string.IsNullOrWhiteSpace(model.AccessToken) &&
                        !string.IsNullOrWhiteSpace(model.RefreshToken) &&
                        !string.IsNullOrWhiteSpace(model.TokenType),
                    model);
            }
        }

        /// <summary>
        /// Fetches the recognizers and copies each item field by field into the shared model type.
        /// </summary>
        public async Task<(bool Success, List<Sun.Shared.Model.RecognizerModel> Recognizers)> GetRecognizers()
        {
            int tryCount = 0;

            while (true)
            {
                try
                {
                    var result = await _masterClient.RecognizersAsync();
                    var model = new List<Sun.Shared.Model.RecognizerModel>();

                    foreach (var item in result)
                    {
                        model.Add(new Sun.Shared.Model.RecognizerModel()
                        {
                            Date = item.Date,
                            Description = item.Description,
                            Id = item.Id,
                            Language = item.Language,
                            Name = item.Name,
                            NumberOfAvailableWorkers = item.NumberOfAvailableWorkers,
                            RecognizerTypeId = item.RecognizerTypeId,
                            RecognizerTypeName = item.RecognizerTypeName,
                            Tag = item.Tag
                        });
                    }

                    // The list is always created above, so the flag is true whenever the call and
                    // the copy finish without an exception.
                    return (model != null, model);
                }
                catch
                {
                    // A failure in either the API call or the copying is retried immediately, with
                    // no delay between attempts.
                    if (tryCount <= RETRY_COUNT)
                    {
                        ++tryCount;
                        continue;
                    }
                    else
                    {
                        // A bare throw rethrows the last exception with its original stack trace.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the API result unchanged, using the same retry limit as the recognizer lookup.
        /// </summary>
        public async Task<UserSpeechCommandsDto> GetClientApplicationSpeechCommands()
        {
            int tryCount = 0;

            while (true)
            {
                try
                {
                    return await _masterClient.GetClientApplicationSpeechCommandsAsync();
                }
                catch
                {
                    if (tryCount <= RETRY_COUNT)
                    {
                        ++tryCount;
                        continue;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the optional post-process id and the command text through and returns the id from
        /// the response; the cancellation token goes only to the API call.
        /// </summary>
        public async Task<System.Guid> SaveClientApplicationSpeechCommands(
            System.Guid? postProcessId,
            string speechCommands,
            System.Threading.CancellationToken cancellationToken)
        {
            int tryCount = 0;

            while (true)
            {
                try
                {
                    var response = await _masterClient.SaveClientApplicationSpeechCommandsAsync(postProcessId, speechCommands, cancellationToken);
                    return response.PostProcessId;
                }
                catch
                {
                    if (tryCount <= RETRY_COUNT)
                    {
                        ++tryCount;
                        continue;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Makes a single status call with no retry, so any exception reaches the caller and serves
        /// as the failure signal.
        /// </summary>
        public async Task ValidateServerConnection()
        {
            await _masterClient.StatusAsync();
        }
    }
}
