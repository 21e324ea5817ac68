/*
 * Scheduled job that reads the base URL and API access token from app settings, asks the API
 * wrapper for my articles, and logs each article's title followed by the names of its authors. Any
 * exception from setup, the call or the loops is caught and written to the service log.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using CodeProjectAPI.Library;
using CodeProjectAPI.Library.CodeProjectEntities;
using Microsoft.WindowsAzure.Mobile.Service;

namespace CodeProjectAPIService
{
    public class CodeProjectMyArticlesJob : ScheduledJob
    {
        /// <summary>
        /// Read once, when the type is initialized, while the token is reread at the start of every
        /// run.
        /// </summary>
        private static readonly string BaseUrl = ConfigurationManager.AppSettings["BaseUrl"];
        private static string _accessToken;

        public override async Task ExecuteAsync()
        {
            try
            {
                _accessToken = ConfigurationManager.AppSettings["MyAPIAccessToken"];
                var api = new CodeProjectApiWrapper(BaseUrl, _accessToken);
                var listOfArticles = await api.GetMyArticles(1);
                foreach (Item article in listOfArticles)
                {
                    Services.Log.Info(string.Format("Title: {0}", article.title));
                    foreach (Author author in article.authors)
                    {
                        Services.Log.Info(string.Format("Authors: {0}", author.name));
                    }
                }
            }
            catch (Exception error)
            {
                Services.Log.Info(error.ToString());
            }

        }
    }
}
