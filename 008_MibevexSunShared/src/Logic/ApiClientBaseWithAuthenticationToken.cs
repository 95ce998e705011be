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
        /// The HTTP client the generated client sends its requests with.
        /// </summary>
        protected abstract HttpClient HttpClient { get; }

        /// <summary>
        /// The settings the generated client writes and reads JSON bodies with.
        /// </summary>
        protected abstract Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings { get; }

        /// <summary>
        /// The generated client's own FileResponse type: an answer asked for as it is read as a file.
        /// </summary>
        protected abstract System.Type FileResponseType { get; }

        /// <summary>
        /// The generated client's own FileResponse over an answer's stream; it disposes the response.
        /// </summary>
        protected abstract object CreateFileResponse(int status, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.IO.Stream stream, HttpResponseMessage response);

        /// <summary>
        /// The generated client's own ApiException.
        /// </summary>
        protected abstract System.Exception CreateApiException(string message, int status, string? response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Exception? innerException);

        /// <summary>
        /// A value of the generated client's own FileParameter type as a file form part, else null.
        /// </summary>
        protected abstract (System.IO.Stream Data, string? FileName, string? ContentType)? AsFile(object value);

        /// <summary>
        /// Sends one request. A status outside 2xx throws the client's ApiException with the
        /// response text; a 2xx answer is read as <typeparamref name="T"/> (a file answer keeps the
        /// response open in the client's FileResponse).
        /// </summary>
        protected async System.Threading.Tasks.Task<T> SendAsync<T>(System.Net.Http.HttpMethod method, System.Text.StringBuilder urlBuilder_, System.Net.Http.HttpContent? content_, System.Collections.Generic.IDictionary<string, object?>? requestHeaders_, System.Threading.CancellationToken cancellationToken)
        {
            return await SendCoreAsync<T>(method, urlBuilder_, content_, requestHeaders_, true, cancellationToken).ConfigureAwait(false);
        }

        protected async System.Threading.Tasks.Task SendAsync(System.Net.Http.HttpMethod method, System.Text.StringBuilder urlBuilder_, System.Net.Http.HttpContent? content_, System.Collections.Generic.IDictionary<string, object?>? requestHeaders_, System.Threading.CancellationToken cancellationToken)
        {
            await SendCoreAsync<object>(method, urlBuilder_, content_, requestHeaders_, false, cancellationToken).ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task<T> SendCoreAsync<T>(System.Net.Http.HttpMethod method, System.Text.StringBuilder urlBuilder_, System.Net.Http.HttpContent? content_, System.Collections.Generic.IDictionary<string, object?>? requestHeaders_, bool readResponse, System.Threading.CancellationToken cancellationToken)
        {
            var client_ = HttpClient;
            var disposeResponse_ = true;
            using (var request_ = new System.Net.Http.HttpRequestMessage())
            {
                request_.Method = method;
                request_.Content = content_;
                if (requestHeaders_ != null)
                {
                    foreach (var header_ in requestHeaders_)
                    {
                        if (header_.Value != null)
                        {
                            request_.Headers.TryAddWithoutValidation(header_.Key, ConvertToString(header_.Value, System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse(typeof(T) == FileResponseType ? "application/octet-stream" : "application/json"));

                await PrepareRequestAsync(client_, request_, urlBuilder_, cancellationToken).ConfigureAwait(false);
                var url_ = urlBuilder_.ToString();
                request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);
                await PrepareRequestAsync(client_, request_, url_, cancellationToken).ConfigureAwait(false);

                var response_ = await client_.SendAsync(request_, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                try
                {
                    var headers_ = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>>();
                    foreach (var item_ in response_.Headers)
                        headers_[item_.Key] = item_.Value;
                    if (response_.Content != null && response_.Content.Headers != null)
                    {
                        foreach (var item_ in response_.Content.Headers)
                            headers_[item_.Key] = item_.Value;
                    }

                    await ProcessResponseAsync(client_, response_, cancellationToken).ConfigureAwait(false);

                    var status_ = (int)response_.StatusCode;
                    if (status_ >= 200 && status_ < 300)
                    {
                        if (!readResponse)
                        {
                            return default!;
                        }
                        if (typeof(T) == FileResponseType)
                        {
                            var responseStream_ = response_.Content == null ? System.IO.Stream.Null : await response_.Content.ReadAsStreamAsync().ConfigureAwait(false);
                            var fileResponse_ = CreateFileResponse(status_, headers_, responseStream_, response_);
                            disposeResponse_ = false; // response and stream are disposed by FileResponse object
                            return (T)fileResponse_;
                        }
                        return await ReadObjectResponseAsync<T>(response_, status_, headers_, cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                        throw CreateApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                    }
                }
                finally
                {
                    if (disposeResponse_)
                        response_.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads a JSON body; a string result sent as plain text is taken as it is.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task<T> ReadObjectResponseAsync<T>(System.Net.Http.HttpResponseMessage response, int status, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Threading.CancellationToken cancellationToken)
        {
            var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var mediaType = response.Content.Headers.ContentType?.MediaType;
            if (typeof(T) == typeof(string) && (mediaType == null || !mediaType.Contains("json")))
            {
                return (T)(object)responseText;
            }
            try
            {
                var typedBody = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText, JsonSerializerSettings);
                return typedBody!;
            }
            catch (Newtonsoft.Json.JsonException exception)
            {
                var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
                throw CreateApiException(message, status, responseText, headers, exception);
            }
        }

        protected System.Net.Http.HttpContent CreateJsonContent(object? body)
        {
            var json_ = Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings);
            var content_ = new System.Net.Http.StringContent(json_);
            content_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
            return content_;
        }

        protected void AppendForm(System.Net.Http.MultipartFormDataContent content_, string name, object? value)
        {
            if (value == null)
            {
                return;
            }
            if (AsFile(value) is { } file)
            {
                var content_file_ = new System.Net.Http.StreamContent(file.Data);
                if (!string.IsNullOrEmpty(file.ContentType))
                    content_file_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(file.ContentType);
                content_.Add(content_file_, name, file.FileName ?? name);
                return;
            }
            if (!(value is string) && value is System.Collections.IEnumerable items)
            {
                foreach (var item in items)
                {
                    AppendForm(content_, name, item);
                }
                return;
            }
            content_.Add(new System.Net.Http.StringContent(ConvertToString(value, System.Globalization.CultureInfo.InvariantCulture)), name);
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
