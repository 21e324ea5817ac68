using System;
using System.Reflection;
using CodeProjectAPIService;
using Microsoft.WindowsAzure.Mobile.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CodeProjectAPI.Tests
{
    public class JobTests
    {
        /// <summary>
        /// what a job logs and texts in one run against the stand-in, as the host runs it
        /// </summary>
        private static string Run(ScheduledJob job, StandIn standIn)
        {
            using (standIn.Start())
            {
                // A fresh ApiServices on each run, as the host hands one to each job; the last
                // test runs the same job object twice.
                job.Services = new ApiServices();
                // Wait blocks until the job ends, and a faulted job throws here, so a test that
                // gets text back also shows that the job did not throw.
                return StandIn.Printed(() => job.ExecuteAsync().Wait());
            }
        }

        private static StandIn WithNotifications()
        {
            var standIn = new StandIn();
            // Two notifications in the order the jobs must report them; their date strings
            // reappear unchanged in the expected output.
            standIn.Data["notifications"] = JArray.FromObject(new[]
            {
                new { subject = "New comment", notificationDate = "2026-12-10T09:30:00" },
                new { subject = "Answer accepted", notificationDate = "2026-12-11T17:05:00" }
            });
            return standIn;
        }

        [Fact]
        public void HostStart_RunsApplicationStart_ThenSampleJobLogsHello()
        {
            Assert.Equal("Hello from scheduled job!" + Environment.NewLine, StandIn.Printed(() => Assembly.Load("MobileServiceHost").GetType("MobileServiceHost.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "SampleJob" } })));
        }

        [Fact]
        public void CodeProjectMyArticlesJob_LogsEachArticleWithItsAuthors()
        {
            var standIn = new StandIn();
            standIn.Data["my"]["articles"] = new JArray(StandIn.Item("my article", DateTime.Today));

            // Each item gives a Title line and an Authors line; StandIn.Item names the one author
            // after the title.
            Assert.Equal("Title: my article" + Environment.NewLine + "Authors: Author of my article" + Environment.NewLine, Run(new CodeProjectMyArticlesJob(), standIn));
        }

        [Fact]
        public void CodeProjectMyNotificationJob_LogsEachSubjectAndDate()
        {
            // Joining with a last empty string ends the expected text with a line break, as the
            // last log line has one.
            Assert.Equal(string.Join(Environment.NewLine, "Reading all my Notifications", "Subject: New comment", "Notification Date: 2026-12-10T09:30:00",
                "Subject: Answer accepted", "Notification Date: 2026-12-11T17:05:00", ""), Run(new CodeProjectMyNotificationJob(), WithNotifications()));
        }

        [Fact]
        public void CodeProjectMyNotificationWithTwilioSmsJob_TextsEachNotification()
        {
            // One text per notification, with the date first, then a dash, then the subject.
            Assert.Equal(string.Join(Environment.NewLine, "Reading all my Notifications", "SMS from +15550000002 to +15550000001: 2026-12-10T09:30:00 - New comment",
                "SMS from +15550000002 to +15550000001: 2026-12-11T17:05:00 - Answer accepted", ""), Run(new CodeProjectMyNotificationWithTwilioSmsJob(), WithNotifications()));
        }

        [Fact]
        public void NotificationJobs_SayWhenThereAreNone_AndLogARefusedToken()
        {
            foreach (ScheduledJob job in new ScheduledJob[] { new CodeProjectMyNotificationJob(), new CodeProjectMyNotificationWithTwilioSmsJob() })
            {
                // The default StandIn has an empty notification list, so each job must end with
                // this line.
                Assert.EndsWith("There are no new Notifications" + Environment.NewLine, Run(job, new StandIn()));

                var refused = WithNotifications();
                refused.Data["memberToken"] = "another-member";
                string logged = Run(job, refused);
                // The job must log the NullReferenceException rather than let it escape, since Run
                // would then throw, and it must send no text.
                Assert.Contains("NullReferenceException", logged);
                Assert.DoesNotContain("SMS", logged);
            }
        }
    }
}
