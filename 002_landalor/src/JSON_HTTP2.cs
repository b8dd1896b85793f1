/*
 * Downloads a URL's body synchronously with HttpWebRequest and keeps it in the public field
 * odpowiedz, which Upo.PobierzStatus reads right after calling Wykonaj. The field holds an empty
 * string until Wykonaj succeeds, and a failed request throws from GetResponse and leaves it
 * unchanged.
 */
using System;
using System.Net;

namespace landalor
{
    public class JSON_HTTP2
    {

        public String odpowiedz; 
        public JSON_HTTP2()
        {
         odpowiedz="";
        }

        public void Wykonaj(string url_string)
        {
            

            odpowiedz = GetJson(url_string);

            
        }

        /// <summary>
        /// GetResponse throws WebException for protocol errors such as 404 or 500, so only a
        /// successful body is read.
        /// </summary>
        static string GetJson(string url)
        {
            // Utwórz żądanie
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            // Ustaw metodę na GET
            request.Method = "GET";

            // Pobierz odpowiedź
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
            {
                // Odczytaj odpowiedź
                return reader.ReadToEnd();
            }
        }
    }
}
