using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Logic
{
    /// <summary>
    /// Configuration token service.
    /// </summary>
    public class AuthenticationTokenServiceConfiguration
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AuthenticationTokenServiceConfiguration" /> is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if enable; otherwise, <c>false</c>.
        /// </value>
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the realm URL.
        /// </summary>
        /// <value>
        /// The realm URL.
        /// </value>
        public string RealmUrl { get; set; }

        /// <summary>
        /// Gets or sets the client identifier.
        /// </summary>
        /// <value>
        /// The client identifier.
        /// </value>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets the client secret.
        /// </summary>
        /// <value>
        /// The client secret.
        /// </value>
        public string ClientSecret { get; set; }
        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public string User { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the login interval.
        /// </summary>
        /// <value>
        /// The login interval.
        /// </value>
        public TimeSpan LoginInterval { get; set; } = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Gets the authorization endpoint.
        /// </summary>
        /// <value>
        /// The authorization endpoint.
        /// </value>
        public string AuthorizationEndpoint
        {
            // RealmUrl must not end in a slash, or the path gets a double slash.
            get { return RealmUrl + "/protocol/openid-connect/auth"; }
        }

        /// <summary>
        /// Gets the logout endpoint.
        /// </summary>
        /// <value>
        /// The logout endpoint.
        /// </value>
        public string LogoutEndpoint
        {
            get { return RealmUrl + "/protocol/openid-connect/logout"; }
        }

        /// <summary>
        /// Gets the token endpoint.
        /// </summary>
        /// <value>
        /// The token endpoint.
        /// </value>
        public string TokenEndpoint 
        { 
            get { return RealmUrl + "/protocol/openid-connect/token"; }
        }
    }

    /// <summary>
    /// Authentication token service to retrieve authentication tokens and refresh them when required.
    /// It's a default implementation for Keycloak, but works in all OpenID based authentication providers that support
    /// password grant type.
    /// </summary>
    /// <seealso cref="IAuthenticationTokenService" />
    public class AuthenticationTokenService : IAuthenticationTokenService
    {
        private readonly IHttpClientFactory httpClientFactory;
        private readonly AuthenticationTokenServiceConfiguration config;
        private readonly ILogger<AuthenticationTokenService> logger;

        /// <summary>
        /// When set to false the service will not try to get a token, and the clients that relay on it will not
        /// sent any token to the webservices.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled { get { return config.Enable; } }

        /// <summary>
        /// Starts empty so a disabled service still returns a non-null token with a null
        /// AccessToken.
        /// </summary>
        private SunAuthenticationToken token = new SunAuthenticationToken();
        private readonly SemaphoreSlim updateLock = new SemaphoreSlim(1);

        /// <summary>
        /// MinValue makes the first validity check fail, which forces a login.
        /// </summary>
        private DateTimeOffset lastLoginTime = DateTimeOffset.MinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationTokenService" /> class.
        /// </summary>
        /// <param name="httpClientFactory">The HTTP client factory.</param>
        public AuthenticationTokenService(IHttpClientFactory httpClientFactory, AuthenticationTokenServiceConfiguration config, ILogger<AuthenticationTokenService> logger)
        {
            this.httpClientFactory = httpClientFactory;
            this.config = config;
            this.logger = logger;
        }

        /// <summary>
        /// Gets a JWT-token
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public async Task<SunAuthenticationToken> GetToken(CancellationToken cancellationToken)
        {

            // Disabled mode returns the cached token without any network call.
            if (!config.Enable)
            {
                return token;
            }

            // A fast path without the lock, so most calls never wait.
            if (IsTokenStillValid())
            {
                return token;
            }

            await updateLock.WaitAsync(cancellationToken);
            try
            {
                // Checked again under the lock, so callers that queued behind one login reuse its
                // token instead of logging in again.
                if (IsTokenStillValid())
                {
                    return token;
                }

                token = await RequestNewToken(cancellationToken);
                // Set only after a successful request. A thrown login keeps the old time, so the
                // next call retries.
                lastLoginTime = DateTimeOffset.Now;
                return token;
            }
            finally
            {
                updateLock.Release();
            }
        }

        private bool IsTokenStillValid()
        {
            // Age is measured from when the login ended, not from the token's own expiry. With the
            // 5 minute default, a login at 10:00 is reused until 10:05.
            return DateTimeOffset.Now - lastLoginTime < config.LoginInterval;
        }

        /// <summary>
        /// Requests the new authentication token.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        private async Task<SunAuthenticationToken> RequestNewToken(CancellationToken cancellationToken)
        {
            // Password grant with the client credentials; offline_access asks for a refresh token,
            // which the check below requires.
            var requestParams = new List<KeyValuePair<string, string>>(
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("grant_type", "password"),                    
                    new KeyValuePair<string, string>("client_id", config.ClientId),
                    new KeyValuePair<string, string>("client_secret", config.ClientSecret),
                    new KeyValuePair<string, string>("username", config.User),
                    new KeyValuePair<string, string>("password", config.Password),
                    new KeyValuePair<string, string>("scope", "offline_access"),
                });

            var httpClient = httpClientFactory.CreateClient();
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(config.TokenEndpoint),
                Method = HttpMethod.Post,
                Content = new FormUrlEncodedContent(requestParams)
            };

            logger.LogInformation($"Requests JWT token from url: {request.RequestUri}");

            // Cancellation stops the send, but the body read that follows does not take the token.
            var result = await httpClient.SendAsync(request, cancellationToken);

            var responseString = await result.Content.ReadAsStringAsync();
            // A failed status is only logged. Parsing still goes ahead, and the missing fields
            // then cause the throw.
            if (!result.IsSuccessStatusCode)
            {
                logger.LogInformation("Login failed - Result: {@result} Response: {@response}", result, responseString);
            }

            logger.LogDebug("Login attempt response received with status code: {statusCode}", result.StatusCode);

            var jsonObject = JsonConvert.DeserializeObject<SunAuthenticationToken>(responseString);
            // All three fields must be present; a response without a refresh token counts as a
            // failed login.
            if (jsonObject == null
                || string.IsNullOrWhiteSpace(jsonObject?.TokenType)
                || string.IsNullOrWhiteSpace(jsonObject?.AccessToken)
                || string.IsNullOrWhiteSpace(jsonObject?.RefreshToken))
            {
                throw new System.Exception(
                    "Failed to login, did not recieve a JWT-token as response from the login server. Response: '" +
                    responseString + "'");
            }

            logger.LogInformation($"Successfully received a new JWT token from url: {request.RequestUri}");
            return jsonObject;
        }
    }
}
