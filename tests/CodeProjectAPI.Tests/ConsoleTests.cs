using System;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CodeProjectAPI.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void Main_ListsMyContent_ThenAfterEnterTodaysArticlesQuestionsAndTheForumDay()
        {
            // Noon today, so an item one day older still lies on yesterday's date and both stay
            // clear of midnight.
            var today = DateTime.Today.AddHours(12);
            // A fixed day for the forum: the test passes only if the console asks forum 1159 for
            // this day and leaves out the message from the day before.
            var day = new DateTime(2012, 7, 2, 12, 0, 0);
            string printed;
            using (var standIn = new StandIn())
            {
                standIn.Data["my"]["articles"] = new JArray(StandIn.Item("my article", today));
                standIn.Data["my"]["tips"] = new JArray(StandIn.Item("my tip", today));
                standIn.Data["notifications"] = JArray.FromObject(new[] { new { subject = "New comment", notificationDate = "2026-12-10" } });
                standIn.Data["articles"] = new JArray(StandIn.Item("new article", today), StandIn.Item("old article", today.AddDays(-1)));
                standIn.Data["questions"] = new JArray(StandIn.Item("new question", today));
                standIn.Data["forums"] = new JObject(new JProperty("1159", new JArray(StandIn.Item("message of the day", day), StandIn.Item("message before", day.AddDays(-1)))));
                standIn.Start();
                printed = StandIn.Printed(() => Assembly.Load("CodeProjectAPIConsole").GetType("CodeProjectAPIConsole.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] }));
            }
            // Each expected line is checked with its line break, so it must be printed as a whole
            // line, not just as the start of a longer one.
            foreach (string line in new[] { "Title: my article", "Authors: Author of my article", "Title: my tip", "Display Name: Test Member", "Total Points: 42", "Subject: New comment",
                                            "Got Token", "Title: new article", "Title: new question", "Title: message of the day" })
                Assert.Contains(line + Environment.NewLine, printed);
            // Both items are in the data, so their absence shows the console's day filters at
            // work.
            Assert.DoesNotContain("old article", printed);
            Assert.DoesNotContain("message before", printed);
            // Member content, ending with the reputation, must be printed before the token is
            // fetched.
            Assert.True(printed.IndexOf("Total Points") < printed.IndexOf("Got Token"));
        }
    }
}
