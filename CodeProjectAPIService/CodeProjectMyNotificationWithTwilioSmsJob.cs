/*
 * Scheduled job that fetches my notifications and sends each one as an SMS through Twilio instead
 * of logging it. The Twilio credentials and the sender and recipient numbers are read from app
 * settings on each run, along with the API token. One message is sent per notification, in list
 * order. An empty list is logged instead, and any exception is logged by the catch.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using CodeProjectAPI.Library;
using Microsoft.WindowsAzure.Mobile.Service;
using Twilio;

namespace CodeProjectAPIService
{
    public class CodeProjectMyNotificationWithTwilioSmsJob: ScheduledJob
    {
        private static readonly string BaseUrl = ConfigurationManager.AppSettings["BaseUrl"];
        private static string _accessToken;

        public override async Task ExecuteAsync()
        {
            try
            {
                _accessToken = ConfigurationManager.AppSettings["MyAPIAccessToken"];
                var twilioAccountSid = ConfigurationManager.AppSettings["AccountSid"];
                var twilioAuthToken = ConfigurationManager.AppSettings["AuthToken"];
                var twilioToNumber = ConfigurationManager.AppSettings["SmsToSendNumber"];
                var twilioFromNumber = ConfigurationManager.AppSettings["TwilioNumber"];

                var twilio = new TwilioRestClient(twilioAccountSid, twilioAuthToken);
                var api = new CodeProjectApiWrapper(BaseUrl, _accessToken);
                Services.Log.Info("Reading all my Notifications");
                var notificationRoot = await api.GetMyNotifications();
                var listOfNotifications = notificationRoot.notifications;
                if (listOfNotifications.Count == 0)
                {
                    Services.Log.Info("There are no new Notifications");
                }
                else
                {
                    foreach (var notification in listOfNotifications)
                    {
                        // The message body is the notification date, a spaced dash, then the
                        // subject.
                        var message = string.Format("{0} - {1}", notification.notificationDate, notification.subject);
                        // A send that throws ends the loop, so later notifications in that run are
                        // not texted; the exception is logged below.
                        twilio.SendMessage(twilioFromNumber, twilioToNumber, message);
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
