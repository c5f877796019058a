/*
 * HTTP transport contract that can attach an auth token to later requests and send, post
 * serialized objects or delete.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace EvviTo.Shared
{
    public interface IHttpClient
    {
        void AddAuthTokenToHeaders(string token);
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage requestMessage);
        Task<HttpResponseMessage> PostAsync(string requestUri, object objectToSerialize);
        Task<HttpResponseMessage> DeleteAsync(string deleteUri);
    }
}
