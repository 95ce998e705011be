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

        /// <summary>
        /// Appends name=value to the query, once per item for a sequence; null adds nothing.
        /// </summary>
        protected static void AppendQuery(System.Text.StringBuilder urlBuilder_, string name, object? value)
        {
            if (value == null)
            {
                return;
            }
            if (!(value is string) && value is System.Collections.IEnumerable items)
            {
                foreach (var item in items)
                {
                    AppendQuery(urlBuilder_, name, item);
                }
                return;
            }
            urlBuilder_.Append(urlBuilder_.ToString().Contains('?') ? '&' : '?');
            urlBuilder_.Append(System.Uri.EscapeDataString(name)).Append('=').Append(System.Uri.EscapeDataString(ConvertToString(value, System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Writes a value as the generated clients send it in a query, header or form field.
        /// </summary>
        protected static string ConvertToString(object? value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return "";
            }

            if (value is System.Enum)
            {
                var name = System.Enum.GetName(value.GetType(), value);
                if (name != null)
                {
                    var field = System.Reflection.IntrospectionExtensions.GetTypeInfo(value.GetType()).GetDeclaredField(name);
                    if (field != null)
                    {
                        var attribute = System.Reflection.CustomAttributeExtensions.GetCustomAttribute(field, typeof(System.Runtime.Serialization.EnumMemberAttribute))
                            as System.Runtime.Serialization.EnumMemberAttribute;
                        if (attribute != null)
                        {
                            return attribute.Value != null ? attribute.Value : name;
                        }
                    }

                    var converted = System.Convert.ToString(System.Convert.ChangeType(value, System.Enum.GetUnderlyingType(value.GetType()), cultureInfo));
                    return converted == null ? string.Empty : converted;
                }
            }
            else if (value is bool)
            {
                return System.Convert.ToString((bool)value, cultureInfo).ToLowerInvariant();
            }
            else if (value is byte[])
            {
                return System.Convert.ToBase64String((byte[]) value);
            }
            else if (value is System.DateTimeOffset)
            {
                return ((System.DateTimeOffset)value).ToString("o", cultureInfo);
            }
            else if (value is System.DateTime)
            {
                return ((System.DateTime)value).ToString("o", cultureInfo);
            }
            else if (value is System.TimeSpan)
            {
                return ((System.TimeSpan)value).ToString("c", cultureInfo);
            }

            var result = System.Convert.ToString(value, cultureInfo);
            return result == null ? "" : result;
        }
    }
}
