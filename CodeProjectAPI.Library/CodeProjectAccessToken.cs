/*
 * Obtains a bearer token by the OAuth client-credentials grant. It posts the stored client id and
 * secret as a form to the Token path under the base URL and returns the access_token field of the
 * JSON reply.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace CodeProjectAPI.Library
{
    /// <summary>
    /// Get Access Token from the API. 
    /// </summary>
    public class CodeProjectAccessToken
    {
        /// <summary>
        /// api
        /// </summary>
        readonly string _baseUrl;
         /// <summary>
        /// client id
        /// </summary>
        readonly string _clientId;
        /// <summary>
        /// client secret
        /// </summary>
        readonly string _clientSecret;

        /// <summary>
        /// construktor
        /// </summary>
        /// <param name="url"></param>
        /// <param name="clientId"></param>
        /// <param name="clientSecret"></param>
        public CodeProjectAccessToken(string url, string clientId, string clientSecret)
        {
            // All three values are readonly and fixed at construction, so one instance can request
            // a fresh token any number of times.
            _baseUrl = url;
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        /// <summary>
        /// access token
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetAccessToken()
        {
            string retur;
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(_baseUrl);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The three fields are sent URL-encoded in the request body under the names the
                // client-credentials grant defines.
                var postData = new List<KeyValuePair<string, string>>();
                postData.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));
                postData.Add(new KeyValuePair<string, string>("client_id", _clientId));
                postData.Add(new KeyValuePair<string, string>("client_secret", _clientSecret));
                FormUrlEncodedContent content = new FormUrlEncodedContent(postData);

                // Token is a relative path, so the base URL needs a trailing slash for it to be
                // appended rather than replace the last segment.
                HttpResponseMessage response = await client.PostAsync("Token", content);
                string result = await response.Content.ReadAsStringAsync();
                // The reply is read through dynamic member access; when the body is a JSON object
                // without access_token, the result is null rather than an exception.
                dynamic o = JsonConvert.DeserializeObject(result);
                retur = o.access_token;

            }
            return retur;
        }
    }
}
