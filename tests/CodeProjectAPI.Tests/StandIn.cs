using System;
using System.Configuration;
using System.IO;
using CodeProjectApiServer;
using Newtonsoft.Json.Linq;
using Xunit;

// every test starts the stand-in server on the one BaseUrl of App.config
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CodeProjectAPI.Tests
{
    /// <summary>
    /// The CodeProject API stand-in with data that a test writes; Start it, then dispose it.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Read once, when the class is first used; a setting missing from App.config gives null.
        /// </summary>
        public static readonly string BaseUrl = ConfigurationManager.AppSettings["BaseUrl"];
        public static readonly string MemberToken = ConfigurationManager.AppSettings["MyAPIAccessToken"];
        public static readonly string ClientId = ConfigurationManager.AppSettings["ClientId"];
        public static readonly string ClientSecret = ConfigurationManager.AppSettings["ClientSecretKey"];

        public readonly JObject Data = JObject.FromObject(new
        {
            pageSize = 2,
            clients = new[] { new { clientId = ClientId, clientSecret = ClientSecret } },
            memberToken = MemberToken,
            articles = new object[0],
            questions = new object[0],
            forums = new { },
            my = new { articles = new object[0], answers = new object[0], blogposts = new object[0], bookmarks = new object[0], messages = new object[0], questions = new object[0], tips = new object[0] },
            notifications = new object[0],
            profile = new { displayName = "Test Member", company = "Test Company" },
            reputation = new { totalPoints = 42 }
        });

        private ApiServer _server;
        private string _file;

        public StandIn Start()
        {
            _file = Path.GetTempFileName();
            File.WriteAllText(_file, Data.ToString());
            _server = new ApiServer(_file, BaseUrl);
            _server.Start();
            return this;
        }

        /// <summary>
        /// Start must have run first: Dispose stops the server that Start created and deletes its
        /// file.
        /// </summary>
        public void Dispose()
        {
            _server.Stop();
            File.Delete(_file);
        }

        /// <summary>
        /// what a run prints, with Enter as its console input
        /// </summary>
        public static string Printed(Action run)
        {
            var output = new StringWriter();
            TextWriter consoleOut = Console.Out;
            TextReader consoleIn = Console.In;
            Console.SetOut(output);
            // One line break as input, so a single ReadLine, or a wait for Enter, in the run
            // returns at once.
            Console.SetIn(new StringReader(Environment.NewLine));
            try
            {
                run();
            }
            finally
            {
                // Restored in finally, so a run that throws leaves the console as it was; the
                // exception still reaches the caller, and no output is returned.
                Console.SetOut(consoleOut);
                Console.SetIn(consoleIn);
            }
            return output.ToString();
        }

        /// <summary>
        /// an item created and modified at the given time
        /// </summary>
        public static JObject Item(string title, DateTime date, double rating = 0, string tag = "C#")
        {
            return Item(title, date, date, rating, tag);
        }

        public static JObject Item(string title, DateTime created, DateTime modified, double rating = 0, string tag = "C#")
        {
            return JObject.FromObject(new
            {
                title,
                authors = new[] { new { name = "Author of " + title } },
                summary = "About " + title,
                tags = new[] { tag },
                createdDate = created.ToString("s"),
                modifiedDate = modified.ToString("s"),
                rating
            });
        }
    }
}
