/*
 * Wraps one HttpClient, created per instance, for JSON requests. Request bodies are serialized
 * with Newtonsoft.Json as UTF-8 application/json, and GET responses are deserialized into the
 * caller's type. Every method shares that client, so a token set through SetAuthToken is sent as
 * the Authorization header on all later requests from the same instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CyvaZa.Services.Api
{
    public sealed class ApiClient : IApiClient
    {
        const string JsonMediaType = "application/json";

        private readonly HttpClient _httpClient;

        public ApiClient()
        {
            _httpClient = new HttpClient();
        }

        static StringContent CreateJsonContent<T>(T data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, JsonMediaType);
        }

        /// <summary>
        /// Passes null settings, so the default Newtonsoft.Json settings apply when reading the
        /// body.
        /// </summary>
        public Task<T> GetAsync<T>(Uri uri) => GetAsync<T>(uri, null);

        public async Task<T> GetAsync<T>(Uri uri, JsonSerializerSettings serializerSettings)
        {
            HttpResponseMessage response = await _httpClient.GetAsync(uri);

            // A non-success status returns default(T) without reading the body. For reference
            // types this is null, not an exception.
            if (!response.IsSuccessStatusCode)
            {
                return default(T);
            }

            string json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(json, serializerSettings);
        }

        public Task<HttpResponseMessage> PostAsync<T>(Uri uri, T data)
        {
            // The type is checked at run time, so an HttpContent passed as any T is sent unchanged
            // instead of being wrapped in JSON.
            if (data is HttpContent httpContent)
                return PostAsync(uri, httpContent);
            var content = CreateJsonContent(data);
            return _httpClient.PostAsync(uri, content);
        }

        public Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent data)
        {
            if (data is null)
            {
                return null;
            }
            else
            {
                return _httpClient.PostAsync(uri, data);
            }
        }

        public Task<HttpResponseMessage> PutAsync<T>(Uri uri, T data)
        {
            var content = CreateJsonContent(data);
            return _httpClient.PutAsync(uri, content);
        }

        public Task<HttpResponseMessage> DeleteAsync(Uri uri)
        {
            return _httpClient.DeleteAsync(uri);
        }

        public void SetAuthToken(string token)
        {
            // The scheme is "Token" and the parameter is "token=" plus the value. For example, abc
            // gives the header "Token token=abc".
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", $"token={token}");
        }
    }
}
