/*
 * Fetches the body of a URL as a string with HTTP GET through one HttpClient kept in a static
 * field and shared by every instance. The constructor only stores a URL, and Wykonaj takes its own
 * URL argument.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;


namespace landalor
{
    public class JSON_HTTP
    {
        private static readonly HttpClient clientHttp = new HttpClient();
        private string url_string;
        public JSON_HTTP(string url_string)
        {
            this.url_string = url_string;

            
        }
        public static async Task Wykonaj(string url)
        {
            string json = await GetJsonAsync(url);
        }

        static async Task<string> GetJsonAsync(string url)
        {
            HttpResponseMessage response = await clientHttp.GetAsync(url);
            // Throws HttpRequestException on any non-2xx status, so an error page's body is never
            // returned as if it were data.
            response.EnsureSuccessStatusCode();

            string responseBody = await response.Content.ReadAsStringAsync();
            return responseBody;
        }
    }
}
