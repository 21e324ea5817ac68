// Stand-in for the CodeProject API server (api.codeproject.com), which can't be reached here.
// It answers the requests that CodeProjectAPI.Library sends, computing every answer from a JSON
// data file: client-credentials tokens, articles, questions, forum messages and the member's
// own content. Start: CodeProjectApiServer.exe data.json [prefix], by default on
// http://127.0.0.1:5000/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CodeProjectApiServer
{
    public class ApiServer
    {
        private static readonly string[] MyLists = { "articles", "answers", "blogposts", "bookmarks", "messages", "questions", "tips" };

        private readonly JObject _data;
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// access tokens given out by /Token
        /// </summary>
        private readonly HashSet<string> _issuedTokens = new HashSet<string>();

        public ApiServer(string dataFile, string prefix)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add(prefix);
        }

        static void Main(string[] args)
        {
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:5000/";
            new ApiServer(args[0], prefix).Start();
            Console.WriteLine("CodeProject API stand-in listening on {0}", prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // the listener was stopped
                    return;
                }
                int status = 200;
                JObject body = Answer(context.Request, ref status);
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private JObject Answer(HttpListenerRequest request, ref int status)
        {
            string[] path = request.Url.AbsolutePath.ToLowerInvariant().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (request.HttpMethod == "POST" && path.Length == 1 && path[0] == "token")
            {
                return GetToken(request, ref status);
            }
            if (request.HttpMethod != "GET" || path.Length < 2 || path[0] != "v1")
            {
                status = 404;
                return Error("No such resource.");
            }

            // the member's own token opens everything; a client's token all but /v1/my
            string auth = request.Headers["Authorization"] ?? "";
            string token = auth.StartsWith("Bearer ") ? auth.Substring(7) : null;
            bool member = token == (string)_data["memberToken"];
            if (!member && (path[1] == "my" || !_issuedTokens.Contains(token)))
            {
                status = 401;
                return Error("Authorization has been denied for this request.");
            }

            int page;
            if (!int.TryParse(request.QueryString["page"], out page))
                page = 1;
            if (path[1] == "articles" && path.Length == 2)
                return Page(Tagged((JArray)_data["articles"], request.QueryString["tags"]), page);
            if (path[1] == "questions" && path.Length == 3)
                return Page(Tagged((JArray)_data["questions"], request.QueryString["include"]), page);
            if (path[1] == "forum" && path.Length == 4 && _data["forums"][path[2]] != null)
                return Page((JArray)_data["forums"][path[2]], page);
            if (path[1] == "my" && path.Length == 3)
            {
                if (path[2] == "notifications")
                    return new JObject(new JProperty("notifications", _data["notifications"]));
                if (path[2] == "profile" || path[2] == "reputation")
                    return (JObject)_data[path[2]];
                if (MyLists.Contains(path[2]))
                    return Page((JArray)_data["my"][path[2]], page);
            }
            status = 404;
            return Error("No such resource.");
        }

        /// <summary>
        /// client-credentials grant: a listed client gets a new access token
        /// </summary>
        private JObject GetToken(HttpListenerRequest request, ref int status)
        {
            string form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }
            var fields = form.Split('&').Select(f => f.Split('=')).ToLookup(f => WebUtility.UrlDecode(f[0]), f => WebUtility.UrlDecode(f.Skip(1).FirstOrDefault()));
            bool known = _data["clients"].Any(c => (string)c["clientId"] == fields["client_id"].FirstOrDefault() && (string)c["clientSecret"] == fields["client_secret"].FirstOrDefault());
            if (fields["grant_type"].FirstOrDefault() != "client_credentials" || !known)
            {
                status = 400;
                return new JObject(new JProperty("error", "invalid_client"));
            }
            string token = Guid.NewGuid().ToString("N");
            _issuedTokens.Add(token);
            return new JObject(new JProperty("access_token", token), new JProperty("token_type", "bearer"));
        }

        /// <summary>
        /// items that carry any of the comma-separated tags; no tags: all
        /// </summary>
        private static IEnumerable<JToken> Tagged(JArray items, string tags)
        {
            if (string.IsNullOrEmpty(tags))
                return items;
            var wanted = tags.Split(',').Select(t => t.Trim());
            return items.Where(i => i["tags"] != null && i["tags"].Any(t => wanted.Contains((string)t, StringComparer.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// one page of a list, newest first by modifiedDate
        /// </summary>
        private JObject Page(IEnumerable<JToken> items, int page)
        {
            int pageSize = (int)_data["pageSize"];
            var sorted = items.OrderByDescending(i => DateTime.Parse((string)i["modifiedDate"])).ToList();
            int totalPages = (sorted.Count + pageSize - 1) / pageSize;
            return new JObject(
                new JProperty("pagination", new JObject(
                    new JProperty("page", page),
                    new JProperty("pageSize", pageSize),
                    new JProperty("totalPages", totalPages),
                    new JProperty("totalItems", sorted.Count))),
                new JProperty("items", new JArray(sorted.Skip((page - 1) * pageSize).Take(pageSize))));
        }

        private static JObject Error(string message)
        {
            return new JObject(new JProperty("message", message));
        }
    }
}
