using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CyvaZa.Services.Api
{
    public interface IApiClient
    {
        Task<T> GetAsync<T>(Uri uri);
        Task<T> GetAsync<T>(Uri uri, JsonSerializerSettings serializerSettings);
        Task<HttpResponseMessage> PostAsync<T>(Uri uri, T data);
        Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent data);
        Task<HttpResponseMessage> PutAsync<T>(Uri uri, T data);
        Task<HttpResponseMessage> DeleteAsync(Uri uri);
        /// <summary>
        /// App passes null here on logout and a token after sign-in.
        /// </summary>
        void SetAuthToken(string token);
    }
}
