/*
 * Get and Post each build a request and pass it to Send, which adds the headers and waits for the
 * response.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace VelveZo.Models.ConnectedProjectClasses
{
    /// <summary>
    /// Blocking GET and POST with a bearer token, as RbacClient calls them.
    /// </summary>
    public static class HttpClientExtensions
    {
        public static HttpResponseMessage Get(this HttpClient client, string url, string token)
        {
            return Send(client, new HttpRequestMessage(HttpMethod.Get, url), token);
        }

        public static HttpResponseMessage Post(this HttpClient client, string url, string json, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            return Send(client, request, token);
        }

        private static HttpResponseMessage Send(HttpClient client, HttpRequestMessage request, string token)
        {
            // The token goes on each request, not on the client's default headers, so one shared
            // client can send different tokens.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Blocks until the response arrives. A non-success status comes back as the response
            // and is not thrown, and a failure is rethrown as its own exception rather than an
            // AggregateException.
            return client.SendAsync(request).GetAwaiter().GetResult();
        }
    }
}
