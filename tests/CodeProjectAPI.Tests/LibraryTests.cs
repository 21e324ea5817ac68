using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CodeProjectAPI.Library;
using CodeProjectAPI.Library.CodeProjectEntities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CodeProjectAPI.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Noon today, so taking off up to three hours still leaves an item on today's date and
        /// whole days move it cleanly to another date.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today.AddHours(12);

        /// <summary>
        /// Titles in the order the library returns them, so the assertions check order as well as
        /// content.
        /// </summary>
        private static string[] Titles(List<Item> items)
        {
            return items.Select(i => i.title).ToArray();
        }

        private static async Task<string> ClientToken(string secret)
        {
            return await new CodeProjectAccessToken(StandIn.BaseUrl, StandIn.ClientId, secret).GetAccessToken();
        }

        /// <summary>
        /// what a fetch through a client's token gives from a list of today's and yesterday's items
        /// </summary>
        private static async Task<string[]> FetchFromTodaysList(string list, Func<CodeProjectApiWrapper, Task<List<Item>>> fetch)
        {
            using (var standIn = new StandIn())
            {
                standIn.Data[list] = new JArray(
                    StandIn.Item("today in C#", Today),
                    StandIn.Item("today in SQL", Today, tag: "SQL"),
                    StandIn.Item("yesterday in C#", Today.AddDays(-1)));
                standIn.Start();
                // A client token is enough here because these paths lie outside /v1/my.
                return Titles(await fetch(new CodeProjectApiWrapper(StandIn.BaseUrl, await ClientToken(StandIn.ClientSecret))));
            }
        }

        [Fact]
        public async Task GetAccessToken_GivesATokenToAKnownClientAndNullForAWrongSecret()
        {
            using (new StandIn().Start())
            {
                Assert.False(string.IsNullOrEmpty(await ClientToken(StandIn.ClientSecret)));
                Assert.Null(await ClientToken("wrong-secret"));
            }
        }

        [Fact]
        public async Task GetCodeProjectQuestions_ListsTodaysQuestionsWithTheTag()
        {
            // DateTime.Now is passed as the created day, yet the noon item is kept, so the match
            // is by day, not by exact time; MinValue leaves the modified day unfiltered.
            Assert.Equal(new[] { "today in C#" }, await FetchFromTodaysList("questions", api => api.GetCodeProjectQuestions("c#", QuestionListMode.RecentQuestions, DateTime.Now, DateTime.MinValue)));
        }

        [Fact]
        public async Task GetCodeProjectArticles_ListsTodaysArticlesWithTheTag()
        {
            Assert.Equal(new[] { "today in C#" }, await FetchFromTodaysList("articles", api => api.GetCodeProjectArticles("c#", DateTime.Now, DateTime.MinValue)));
        }

        [Fact]
        public async Task GetCodeProjectForumMessages_ListsOneForumsMessagesOfTheDay()
        {
            using (var standIn = new StandIn())
            {
                var day = new DateTime(2012, 7, 2, 12, 0, 0);
                // Forum 1160 holds a message of the same day, so only the forum named in the
                // request may be read; in 1159 the messages one day after and one day before must
                // be dropped.
                standIn.Data["forums"] = new JObject(
                    new JProperty("1159", new JArray(StandIn.Item("after", day.AddDays(1)), StandIn.Item("on the day", day), StandIn.Item("before", day.AddDays(-1)))),
                    new JProperty("1160", new JArray(StandIn.Item("other forum", day))));
                standIn.Start();
                var api = new CodeProjectApiWrapper(StandIn.BaseUrl, StandIn.MemberToken);

                var messages = await api.GetCodeProjectForumMessages(1159, ForumDisplayMode.LimitedToDayOnly, day, DateTime.MinValue);

                Assert.Equal(new[] { "on the day" }, Titles(messages));
            }
        }

        [Fact]
        public async Task GetMyLists_GatherEachListFromEveryPage()
        {
            using (var standIn = new StandIn())
            {
                var my = (JObject)standIn.Data["my"];
                // Each my list gets one item named after its list, so a list fetched from the
                // wrong path would show the wrong title.
                foreach (var list in my.Properties())
                    list.Value = new JArray(StandIn.Item("my " + list.Name, Today));
                my["articles"] = new JArray(Enumerable.Range(1, 5).Select(n => StandIn.Item("my article " + n, Today.AddDays(-n))));
                standIn.Start();
                var api = new CodeProjectApiWrapper(StandIn.BaseUrl, StandIn.MemberToken);

                Assert.Equal(new[] { "my article 1", "my article 2", "my article 3", "my article 4", "my article 5" }, Titles(await api.GetMyArticles()));
                Assert.Equal(new[] { "my answers" }, Titles(await api.GetMyAnswers()));
                Assert.Equal(new[] { "my blogposts" }, Titles(await api.GetMyBlogPosts()));
                Assert.Equal(new[] { "my bookmarks" }, Titles(await api.GetMyBooksmarks()));
                Assert.Equal(new[] { "my messages" }, Titles(await api.GetMyMessages()));
                Assert.Equal(new[] { "my questions" }, Titles(await api.GetMyQuestions()));
                Assert.Equal(new[] { "my tips" }, Titles(await api.GetMyTips()));
            }
        }

        [Fact]
        public async Task GetMyNotifications_GivesTheMembersNotifications()
        {
            using (var standIn = new StandIn())
            {
                standIn.Data["notifications"] = JArray.FromObject(new[] { new { subject = "New comment", notificationDate = "2026-12-10T09:30:00" } });
                standIn.Start();

                // Notifications come back as one object that holds the list, not as a page.
                var notifications = (await new CodeProjectApiWrapper(StandIn.BaseUrl, StandIn.MemberToken).GetMyNotifications()).notifications;

                Assert.Equal("New comment", notifications.Single().subject);
                // The date string arrives as sent, with no parsing or reformatting.
                Assert.Equal("2026-12-10T09:30:00", notifications.Single().notificationDate);
            }
        }

        [Fact]
        public async Task GetMyProfile_GivesTheMembersProfile()
        {
            using (new StandIn().Start())
            {
                var profile = await new CodeProjectApiWrapper(StandIn.BaseUrl, StandIn.MemberToken).GetMyProfile();

                // Both values are StandIn's defaults.
                Assert.Equal("Test Member", profile.displayName);
                Assert.Equal("Test Company", profile.company);
            }
        }

        [Fact]
        public async Task GetMyReputation_GivesTheMembersPoints()
        {
            using (new StandIn().Start())
            {
                // 42 is StandIn's default reputation.
                Assert.Equal(42, (await new CodeProjectApiWrapper(StandIn.BaseUrl, StandIn.MemberToken).GetMyReputation()).totalPoints);
            }
        }

        [Fact]
        public async Task DayFilters_SkipOtherCreatedDays_EndAtAnOlderModifiedOne_AndMinValueKeepsAll()
        {
            using (var standIn = new StandIn())
            {
                // newest first by modifiedDate, two to a page; the second item, created earlier,
                // is skipped, and the fourth, on page 2, still matches the created day
                var list = new JArray(
                    StandIn.Item("created tomorrow", Today.AddDays(1)),
                    StandIn.Item("created today", Today, Today.AddHours(-1)),
                    StandIn.Item("created yesterday", Today.AddDays(-1), Today.AddHours(-2)),
                    StandIn.Item("created today, modified earlier", Today, Today.AddHours(-3)),
                    StandIn.Item("created last week", Today.AddDays(-7)));
                // The same list is served as questions, articles and forum 1, so all three fetches
                // see the same pages: [tomorrow, today], [yesterday, today modified earlier],
                // [last week].
                standIn.Data["questions"] = list;
                standIn.Data["articles"] = list;
                standIn.Data["forums"]["1"] = list;
                standIn.Start();
                var api = new CodeProjectApiWrapper(StandIn.BaseUrl, StandIn.MemberToken);
                // Created-day filter: the second match sits on page 2 behind "created yesterday",
                // so the wrapper must keep reading after an item that fails the filter.
                var createdToday = new[] { "created today", "created today, modified earlier" };

                Assert.Equal(createdToday, Titles(await api.GetCodeProjectQuestions("", QuestionListMode.RecentQuestions, Today, DateTime.MinValue)));
                Assert.Equal(createdToday, Titles(await api.GetCodeProjectArticles("", Today, DateTime.MinValue)));
                Assert.Equal(createdToday, Titles(await api.GetCodeProjectForumMessages(1, ForumDisplayMode.LimitedToDayOnly, Today, DateTime.MinValue)));
                // Modified-day filter: the three items modified at 11, 10 and 9 o'clock today come
                // back, while the one modified tomorrow and the one modified last week do not.
                Assert.Equal(new[] { "created today", "created yesterday", "created today, modified earlier" }, Titles(await api.GetCodeProjectQuestions("", QuestionListMode.RecentQuestions, DateTime.MinValue, Today)));
                // With both days at MinValue nothing is filtered, and all five items come back
                // from the three pages.
                Assert.Equal(5, (await api.GetCodeProjectQuestions("", QuestionListMode.RecentQuestions, DateTime.MinValue, DateTime.MinValue)).Count);
            }
        }

        [Fact]
        public async Task RatingRules_ExactMatchAlwaysKept_ThresholdOnlyWhenGiven()
        {
            using (var standIn = new StandIn())
            {
                standIn.Data["articles"] = new JArray(StandIn.Item("rated 4.8", Today, 4.8), StandIn.Item("rated 4", Today, 4), StandIn.Item("rated 3", Today, 3));
                standIn.Start();
                var api = new CodeProjectApiWrapper(StandIn.BaseUrl, StandIn.MemberToken);

                // An exact rating of 4 alone keeps only that match, even though 4.8 is higher.
                Assert.Equal(new[] { "rated 4" }, Titles(await api.GetCodeProjectArticles("", DateTime.MinValue, DateTime.MinValue, 4)));
                // A threshold of 4.5 also keeps 4.8, while the exact match 4 stays although it is
                // below the threshold; 3 meets neither rule.
                Assert.Equal(new[] { "rated 4.8", "rated 4" }, Titles(await api.GetCodeProjectArticles("", DateTime.MinValue, DateTime.MinValue, 4, 4.5)));
                // With the exact rating null, only the threshold applies.
                Assert.Equal(new[] { "rated 4.8" }, Titles(await api.GetCodeProjectArticles("", DateTime.MinValue, DateTime.MinValue, null, 4.5)));
            }
        }

        [Fact]
        public async Task ARefusedMemberToken_GivesAnEmptyList()
        {
            using (var standIn = new StandIn())
            {
                standIn.Data["my"]["articles"] = new JArray(StandIn.Item("mine", Today));
                standIn.Start();

                Assert.Empty(await new CodeProjectApiWrapper(StandIn.BaseUrl, "not-the-member").GetMyArticles());
            }
        }
    }
}
