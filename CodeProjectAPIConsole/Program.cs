/*
 * Reads a client id, client secret, base URL and a personal access token from app settings, then
 * runs two phases of calls through a CodeProject API wrapper and prints selected fields. If the
 * configured token is empty, it only prints a prompt and waits for Enter. Otherwise the MyAPI
 * phase runs with that token, the program waits for Enter, and then the public API phase runs. The
 * public API phase first exchanges the client id and secret for a new token, which replaces the
 * shared static token field. Main blocks on each async phase with Wait, so the phases never
 * overlap.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using CodeProjectAPI.Library;

namespace CodeProjectAPIConsole
{
    class Program
    {
        #region class members
        /// <summary>
        /// Read once from app settings and shared by both phases; only the public API phase uses
        /// the id and secret.
        /// </summary>
        private static readonly string clientId = ConfigurationManager.AppSettings["ClientId"].ToString();
        private static readonly string clientSecret = ConfigurationManager.AppSettings["ClientSecretKey"].ToString();
        private static readonly string baseUrl = ConfigurationManager.AppSettings["BaseUrl"].ToString();
        /// <summary>
        /// Holds the MyAPI token until DoCodeProjectApi overwrites it with the token obtained from
        /// the client credentials.
        /// </summary>
        private static string _accessToken;
        #endregion

        static void Main(string[] args)
        {
            #region my client key :)
            _accessToken = ConfigurationManager.AppSettings["MyAPIAccessToken"].ToString();

            // Only an exactly empty value takes this branch; any other text is passed to the
            // wrapper as the token.
            if (_accessToken == string.Empty)
            {
                Console.WriteLine("Please specify a valid access key token in app.config");
                Console.ReadLine();
            }
            else
            {
                Console.WriteLine("Starting ...");
                Console.WriteLine("Getting my articles using CodeProject MyAPI");
                
                // Wait blocks until every MyAPI call has finished, so its output is complete
                // before the pause; a failure inside surfaces here wrapped in an
                // AggregateException.
                DoCodeProjectMyApi().Wait();

                // Pauses for Enter so the MyAPI output can be read before the second phase prints.
                Console.ReadLine();

                Console.WriteLine("Using CodeProject API to get Articles, Questions, Forum Messages");              
                DoCodeProjectApi().Wait();
            }
            #endregion
        }

        #region calls to CodeProject MyAPI
        /// <summary>
        /// Uses one wrapper for every call, and each await finishes before the next request starts,
        /// so the sections print in the order written. It always returns 0, which Main ignores.
        /// </summary>
        private static async Task<int> DoCodeProjectMyApi()
        {
            #region My Articles
            Console.WriteLine();
            Console.WriteLine("------ My C# Articles ------");
            var codeprojectApi = new CodeProjectApiWrapper(baseUrl, _accessToken);
            // The same argument, 1, is passed to each list call in this phase.
            var articlesResult = await codeprojectApi.GetMyArticles(1);
            foreach (var a in articlesResult)
            {
                Console.WriteLine("Title: {0}", a.title);
                // Each author is printed on its own line under the article title.
                foreach (var au in a.authors)
                {
                    Console.WriteLine("Authors: {0}", au.name);
                }
            }
            #endregion

            #region My Questions
            Console.WriteLine("Get all my Questions");
            var questionsResult = await codeprojectApi.GetMyQuestions(1);
            foreach (var q in questionsResult)
            {
                Console.WriteLine("Title: {0}", q.title);
                Console.WriteLine("Summary: {0}", q.summary);
            }
            #endregion

            #region My Answers
            Console.WriteLine("Get all my Answers");
            var answersResult = await codeprojectApi.GetMyAnswers(1);
            foreach (var a in answersResult)
            {
                Console.WriteLine("Title: {0}", a.title);
                Console.WriteLine("Summary: {0}", a.summary);
            }
            #endregion

            #region My Tips
            Console.WriteLine("Get all my Tips");
            var tipsResult = await codeprojectApi.GetMyTips(1);
            foreach (var t in tipsResult)
            {
                Console.WriteLine("Title: {0}", t.title);
                Console.WriteLine("Summary: {0}", t.summary);
            }
            #endregion

            #region My Bookmarks
            Console.WriteLine("Get all my Bookmarks");
            var bookmarksResult = await codeprojectApi.GetMyBooksmarks(1);
            foreach (var b in bookmarksResult)
            {
                Console.WriteLine("Title: {0}", b.title);
                Console.WriteLine("Summary: {0}", b.summary);
            }
            #endregion
            
            #region My Profile
            Console.WriteLine("Get all my Profile");
            // Profile and reputation come back as single objects, so they are printed without a
            // loop.
            var profileResult = await codeprojectApi.GetMyProfile();
            Console.WriteLine("Display Name: " + profileResult.displayName);
            Console.WriteLine("Company: " + profileResult.company);
            #endregion

            #region My Reputation
            Console.WriteLine("Get all my Reputation");
            var reputationResult = await codeprojectApi.GetMyReputation();
            Console.WriteLine("Total Points: " + reputationResult.totalPoints);
            #endregion

            #region My Notifications
            Console.WriteLine("Get all my Notifications");
            var notificationResults = await codeprojectApi.GetMyNotifications();
            // The notifications result is a container object, and its notifications collection is
            // what gets listed.
            foreach (var notification in notificationResults.notifications)
            {   
                Console.WriteLine("Subject: " + notification.subject);
                Console.WriteLine("Notification Date: " + notification.notificationDate);
            }
            #endregion

            return 0;
        }
        #endregion

        #region calls to CodeProject API
        /// <summary>
        /// Gets a token from the client credentials, then builds a new wrapper with it. It returns
        /// 0 early, with nothing listed, when no token comes back.
        /// </summary>
        private static async Task<int> DoCodeProjectApi()
        {
            var codeProjectToken = new CodeProjectAccessToken(baseUrl, clientId, clientSecret);
            // Overwrites the shared field, so any later use of _accessToken sees this token rather
            // than the configured one.
            _accessToken = await codeProjectToken.GetAccessToken();

            Console.WriteLine(_accessToken != null ? "Got Token" : "No Token found");
            if (_accessToken == null) return 0;

            #region New Articles
            Console.WriteLine();
            Console.WriteLine("------ New C# Articles ------");
            var codeprojectApi = new CodeProjectApiWrapper(baseUrl, _accessToken);
            // Passes the current time and DateTime.MinValue as the two date arguments; the
            // questions and forum calls below follow the same pattern.
            var articlesResult = await codeprojectApi.GetCodeProjectArticles("c#", DateTime.Now, DateTime.MinValue);
            foreach (var j in articlesResult)
            {
                Console.WriteLine("Title: {0}", j.title);
                foreach (var au in j.authors)
                {
                    Console.WriteLine("Authors: {0}", au.name);
                }
            }
            #endregion

            #region New Questions
            Console.WriteLine();
            Console.WriteLine("------ New c# Questions ------");
            var questionsResult = await codeprojectApi.GetCodeProjectQuestions("c#", QuestionListMode.RecentQuestions, DateTime.Now, DateTime.MinValue);
            foreach (var j in questionsResult)
            {
                Console.WriteLine("Title: {0}", j.title);
                Console.WriteLine("Date: {0}", j.createdDate);
            }
            #endregion

            #region New Forum messages
            // The year-month-day form parses the same under any current culture.
            DateTime date = DateTime.Parse("2012-07-02");
            Console.WriteLine("------ Forum Messages for {0}------", date.ToShortDateString());
            // The fixed forum number is used as given, with the mode limited to the single day
            // parsed above.
            var forumResults = await codeprojectApi.GetCodeProjectForumMessages(1159, ForumDisplayMode.LimitedToDayOnly, date, DateTime.MinValue);
            foreach (var j in forumResults)
            {
                Console.WriteLine("Title: {0}", j.title);
                Console.WriteLine("Date: {0}", j.createdDate);
            }
            #endregion

            return 0;
        }
        #endregion
    }
}
