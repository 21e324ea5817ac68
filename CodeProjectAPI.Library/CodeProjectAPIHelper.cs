/*
 * Wraps authenticated GET calls to a JSON web API and turns each response body into a
 * CodeProjectRoot. The constructor stores a base URL and bearer token. Each public fetch method
 * creates its own HttpClient, configures it through SetHttpClientProperties, builds a relative
 * path, then reads and deserializes the body before the client is disposed. GetMyContent takes its
 * path from GetMyAPIUrl, while the other fetch methods format theirs inline. The fields are not
 * changed after construction, so one instance can serve any number of calls.
 */
using CodeProjectAPI.Library.CodeProjectEntities;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CodeProjectAPI.Library
{
    /// <summary>
    /// Utility class. Used only in the class itself.
    /// </summary>
    class CodeProjectAPIHelper
    {
        /// <summary>
        /// base url
        /// </summary>
        private string _baseUrl;
        /// <summary>
        /// access token
        /// </summary>
        private string _accessToken;

        /// <summary>
        /// construktor
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="accessToken"></param>
        public CodeProjectAPIHelper(string baseUrl, string accessToken)
        {
            _baseUrl = baseUrl;
            _accessToken = accessToken;
        }

        /// <summary>
        /// questions helper method
        /// </summary>
        /// <param name="page"></param>
        /// <param name="mode"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public async Task<CodeProjectRoot> GetQuestions(int page, QuestionListMode mode, string tags)
        {
            CodeProjectRoot retur;
            using (HttpClient client = new HttpClient())
            {
                SetHttpClientProperties(client);
                // The mode enum is written by name into the path, and tags are URL-encoded, so
                // c#,sql becomes c%23%2Csql; a null tags value gives an empty include parameter.
                string url = string.Format("v1/Questions/{0}?page={1}&include={2}", mode, page, WebUtility.UrlEncode(tags));
                HttpResponseMessage response = await client.GetAsync(url);
                string result = await response.Content.ReadAsStringAsync();
                // The body is parsed in full; malformed JSON makes JsonConvert throw, which faults
                // the returned task.
                retur = JsonConvert.DeserializeObject<CodeProjectRoot>(result);
            }
            return retur;
        }

        /// <summary>
        /// article helper method
        /// </summary>
        /// <param name="page"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public async Task<CodeProjectRoot> GetArticles(int page, string tags)
        {
            CodeProjectRoot retur;
            using (HttpClient client = new HttpClient())
            {
                SetHttpClientProperties(client);
                string url = string.Format("v1/Articles?page={0}&tags={1}", page, WebUtility.UrlEncode(tags));
                HttpResponseMessage response = await client.GetAsync(url);
               
                string result = await response.Content.ReadAsStringAsync();
                retur = JsonConvert.DeserializeObject<CodeProjectRoot>(result);
            }
            return retur;
        }

        /// <summary>
        /// get forum messages
        /// </summary>
        /// <param name="forumId"></param>
        /// <param name="mode"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public async Task<CodeProjectRoot> GetForumMessages(int forumId, ForumDisplayMode mode, int page)
        {
            CodeProjectRoot retur;
            using (HttpClient client = new HttpClient())
            {
                SetHttpClientProperties(client);
                // The leading slash makes this path resolve from the root of the base address's
                // host, so any path segments in the base URL are not kept for this call.
                string url = string.Format("/v1/Forum/{0}/{1}?page={2}", forumId, mode.ToString(), page);
                HttpResponseMessage response = await client.GetAsync(url);
               
                string result = await response.Content.ReadAsStringAsync();
                retur = JsonConvert.DeserializeObject<CodeProjectRoot>(result);
            }
            return retur;
        }

        /// <summary>
        /// set httpClient properties
        /// </summary>
        /// <param name="client"></param>
        public void SetHttpClientProperties(HttpClient client)
        {
            // BaseAddress can only be set before the client sends a request, and the Authorization
            // header is added rather than replaced, so this must run once on a fresh client before
            // any call.
            client.BaseAddress = new Uri(_baseUrl);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + _accessToken);
        }

        /// <summary>
        /// Builds my api url
        /// </summary>
        /// <param name="page"></param>
        /// <param name="myAPIEnum"></param>
        /// <returns></returns>
        public string GetMyAPIUrl(int page, MyAPIEnum myAPIEnum)
        {
            // Notifications, profile and reputation get fixed paths with no paging, so page is
            // ignored for them. Every other member maps to its name in lower case plus the page,
            // so page 3 with a member named X gives v1/my/x?page=3.
            if (myAPIEnum == MyAPIEnum.Notifications)
            {
                return string.Format("v1/my/notifications");
            }
            else if (myAPIEnum == MyAPIEnum.Profile)
            {
                return string.Format("v1/my/profile");
            }
            else if (myAPIEnum == MyAPIEnum.Reputation)
            {
                return string.Format("v1/my/reputation");
            }
            else
                return string.Format("v1/my/{0}?page={1}", myAPIEnum.ToString().ToLower(), page);
        }


        /// <summary>
        /// my page - private content
        /// </summary>
        /// <param name="page"></param>
        /// <param name="myAPIEnum"></param>
        /// <returns></returns>
        public async Task<CodeProjectRoot> GetMyContent(int page, MyAPIEnum myAPIEnum)
        {
            CodeProjectRoot retur;
            using (HttpClient client = new HttpClient())
            {
                SetHttpClientProperties(client);
                // The path comes from GetMyAPIUrl, so adding a member to MyAPIEnum changes what
                // this method requests without any edit here.
                string url = GetMyAPIUrl(page, myAPIEnum);
                HttpResponseMessage response = await client.GetAsync(url);
             
                string result = await response.Content.ReadAsStringAsync();
                retur = JsonConvert.DeserializeObject<CodeProjectRoot>(result);
            }
            return retur;
        }
    }
}
