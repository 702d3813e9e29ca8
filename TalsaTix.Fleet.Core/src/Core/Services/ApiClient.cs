/*
 * Sends the app's JSON requests to the fleet server. ApiClient builds an HttpClient for the
 * current ServerUrl and adds the stored access token as a bearer header. It serialises bodies and
 * replies with one shared set of options, and it turns any non-success status into an ApiException
 * that callers such as AppStart inspect. RequestLoggerHandler is a delegating handler that times
 * the requests passing through it.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Utilities.Platform.Application;

namespace TalsaTix.Fleet.Core.Services
{
    public class ApiException : Exception
    {
        public ApiException(HttpStatusCode statusCode, string message) : base(message) { StatusCode = statusCode; }
        public HttpStatusCode StatusCode { get; }
        public bool IsUnauthorized => StatusCode == HttpStatusCode.Unauthorized;
        /// <summary>The server refuses the call because the account's trial or subscription has expired.</summary>
        public bool IsSubscriptionExpired => StatusCode == HttpStatusCode.PaymentRequired;
    }

    public interface IApiClient
    {
        Task<T> GetAsync<T>(string path);
        Task<T> SendAsync<T>(HttpMethod method, string path, object body = null);
    }

    /// <summary>JSON over HTTP against the fleet server named by the ServerUrl setting, with the signed-in user's bearer token.</summary>
    public class ApiClient : IApiClient
    {
        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reading; enums travel as their
        /// names rather than numbers.
        /// </summary>
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
        readonly IUserSettings _settings;
        HttpClient _http;
        string _baseUrl;

        public ApiClient(IUserSettings settings) { _settings = settings; }

        HttpClient Http
        {
            get
            {
                // The client is rebuilt whenever the ServerUrl setting changes, so a switched
                // server takes effect on the next call.
                if (_http == null || _baseUrl != _settings.ServerUrl)
                {
                    _baseUrl = _settings.ServerUrl;
                    // A native handler from the platform configuration is used when one is
                    // registered; otherwise a default HttpClientHandler.
                    var handler = Mvx.IoCProvider.TryResolve<IApplicationConfiguration>(out var config) ? config.GetNativeHandler() : null;
                    _http = new HttpClient(handler ?? new HttpClientHandler()) { BaseAddress = new Uri(_baseUrl + "/"), Timeout = TimeSpan.FromSeconds(30) };
                }
                return _http;
            }
        }

        public Task<T> GetAsync<T>(string path) => SendAsync<T>(HttpMethod.Get, path);

        public async Task<T> SendAsync<T>(HttpMethod method, string path, object body = null)
        {
            using var request = new HttpRequestMessage(method, path.TrimStart('/'));
            // With no token there is no header, so calls made before sign-in go out anonymous.
            if (_settings.AccessToken is string token)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (body != null)
                request.Content = new StringContent(JsonSerializer.Serialize(body, Json), Encoding.UTF8, "application/json");
            using var response = await Http.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new ApiException(response.StatusCode, string.IsNullOrWhiteSpace(text) ? response.ReasonPhrase : text.Trim('"'));
            // An empty body, or T of object, returns default without parsing.
            return string.IsNullOrWhiteSpace(text) || typeof(T) == typeof(object) ? default : JsonSerializer.Deserialize<T>(text, Json);
        }
    }
}

namespace TalsaTix.Fleet.Core.Services.Handlers
{
    /// <summary>Writes each request's method, address, status and time to the debug output.</summary>
    public class RequestLoggerHandler : DelegatingHandler
    {
        public RequestLoggerHandler(HttpMessageHandler innerHandler) : base(innerHandler) { }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var watch = Stopwatch.StartNew();
            // A request that throws is not logged, because the line below is never reached.
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            Debug.WriteLine($"{request.Method} {request.RequestUri} -> {(int)response.StatusCode} in {watch.ElapsedMilliseconds} ms");
            return response;
        }
    }
}
