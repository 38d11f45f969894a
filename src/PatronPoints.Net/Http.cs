using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace PatronPoints.Net
{
    /// <summary>
    /// Builds the POST requests of the web API: the payload goes as JSON.
    /// </summary>
    public static class Http
    {
        public static HttpRequestMessage GeneratePostRequestMessage<T>(string url, T body, ref HttpClient client)
        {
            return new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
        }
    }
}
