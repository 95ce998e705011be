using Mibevex.Sun.Shared.Interface;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Logic
{
    /// <summary>
    /// Abstract base class for clients that use IAuthenticationTokenService
    /// This takes care hooking up a authentication token using the Bearer scheme when sending
    /// requests using the NSwag generated clients.
    /// </summary>
    public abstract class ApiClientBaseWithAuthenticationToken
    {
        /// <summary>
        /// Token service that holds and retrieves new authentication tokens.
        /// </summary>
        protected readonly IAuthenticationTokenService tokenService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiClientBaseWithAuthenticationToken"/> class.
        /// </summary>
        /// <param name="tokenService">The token service.</param>
        public ApiClientBaseWithAuthenticationToken(IAuthenticationTokenService tokenService)
        {
            this.tokenService = tokenService;
        }

        /// <summary>
        /// Helper function that prepare authentication token.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        private async Task Prepare(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A disabled or null service leaves the request untouched, so it goes out without an
            // Authorization header.
            if (tokenService == null || !tokenService.IsEnabled)
            {
                return;
            }

            var token = await tokenService.GetToken(cancellationToken);
            // An empty token does not fail the call; the request is simply sent without
            // credentials.
            if (!string.IsNullOrWhiteSpace(token.AccessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
            }
        }

        /// <summary>
        /// Callback to prepare the request.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="request">The request.</param>
        /// <param name="url">The url.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A <see cref="Task" /> that represents the asynchronous operation.
        /// </returns>
        public Task PrepareRequestAsync(HttpClient client, HttpRequestMessage request, string url, CancellationToken cancellationToken)
        {
            // Only this overload attaches the token; the StringBuilder overload does nothing, so
            // both must not be relied on together.
            return Prepare(request, cancellationToken);
        }


        /// <summary>
        /// Callback to prepare the request.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="request">The request.</param>
        /// <param name="urlBuilder">The URL builder.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A <see cref="Task" /> that represents the asynchronous operation.
        /// </returns>
        public Task PrepareRequestAsync(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder, CancellationToken cancellationToken)
        {
            // Do nothing - already prepared using other overload.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Callback for generated clients to process the returned response, this is the last step before returning the response.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="response">The response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A <see cref="Task" /> that represents the asynchronous operation.
        /// </returns>
        public Task ProcessResponseAsync(HttpClient client, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Do nothing.
            return Task.CompletedTask;
        }
    }
}
