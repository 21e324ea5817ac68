/*
 * Scheduled job that fetches my notifications through the API wrapper and logs each one's subject
 * and date, or a single line saying there are none. Settings are read as in the other jobs: the
 * base URL once per type, the access token on every run. Errors end in the catch and are logged as
 * text. This includes a null notifications list, which throws at the count check.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Web;
using CodeProjectAPI.Library;
using CodeProjectAPI.Library.CodeProjectEntities;
using Microsoft.WindowsAzure.Mobile.Service;

namespace CodeProjectAPIService
{
    public class CodeProjectMyNotificationJob : ScheduledJob
    {
        private static readonly string BaseUrl = ConfigurationManager.AppSettings["BaseUrl"];
        private static string _accessToken;

        public override async Task ExecuteAsync()
        {
            try
            {
                _accessToken = ConfigurationManager.AppSettings["MyAPIAccessToken"];
                var api = new CodeProjectApiWrapper(BaseUrl, _accessToken);
                Services.Log.Info("Reading all my Notifications");
                var notificationRoot = await api.GetMyNotifications();
                // An empty list still gets an explicit log line, so a run with nothing new leaves
                // a trace.
                if (notificationRoot.notifications.Count == 0)
                {
                    Services.Log.Info("There are no new Notifications");
                }
                else
                {
                    foreach (Notification notification in notificationRoot.notifications)
                    {
                        Services.Log.Info(string.Format("Subject: {0}", notification.subject));
                        Services.Log.Info(string.Format("Notification Date: {0}", notification.notificationDate));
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
