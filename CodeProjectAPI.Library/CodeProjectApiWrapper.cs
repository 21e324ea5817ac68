/*
 * Collects questions, articles, forum messages and "My" content lists from the CodeProject API by
 * walking result pages through a helper object. Each public list method clears one shared list,
 * then calls a private recursive method that requests a page, appends the items that pass its
 * filters and calls itself with the next page number. Every recursion level returns that same list
 * object, so callers receive the instance's own list, not a copy. The notification, profile and
 * reputation methods instead make a single request and deserialize the JSON body.
 */
using CodeProjectAPI.Library.CodeProjectEntities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CodeProjectAPI.Library
{
    public class CodeProjectApiWrapper
    {
        private readonly string _baseUrl;
        private readonly string _accessToken;
        /// <summary>
        /// Accumulator shared by every paged fetch. A later call on this instance clears and
        /// refills the list an earlier caller was given, and overlapping calls would mix their
        /// items in it.
        /// </summary>
        private readonly List<Item> _allItems;
        /// <summary>
        /// Built once from the same URL and token. It serves the paged requests and also sets up
        /// the HttpClient and URL for the single-request methods.
        /// </summary>
        private readonly CodeProjectAPIHelper codeProjectApiHelper;

        public CodeProjectApiWrapper(string baseUrl, string accessToken)
        {
            _baseUrl = baseUrl;
            _accessToken = accessToken;
            _allItems = new List<Item>();
            // The helper receives the stored values, so every request from this instance uses the
            // same base URL and token.
            codeProjectApiHelper = new CodeProjectAPIHelper(_baseUrl, _accessToken);
        }

        public async Task<List<Item>> GetCodeProjectQuestions(string tags, QuestionListMode mode, DateTime createdDate, DateTime modifiedDate)
        {
            // Clearing is needed because the recursive method only appends; without it, items from
            // the previous call would stay in the result.
            _allItems.Clear();
            return await GetQuestions(tags, mode, createdDate, modifiedDate);
        }

        /// <summary>
        /// pageCount starts at 1 and grows by one at each recursion level. Every level adds to
        /// _allItems and returns it, so the outer call's result holds all pages fetched.
        /// </summary>
        private async Task<List<Item>> GetQuestions(string tags, QuestionListMode mode, DateTime createdDate, DateTime modifiedDate, int pageCount = 1)
        {
            CodeProjectRoot _codeProjectRoot = await codeProjectApiHelper.GetQuestions(pageCount, mode, tags);
            if (_codeProjectRoot.items != null)
            {
                foreach (Item item in _codeProjectRoot.items)
                {
                    DateTime modifiedDt, createdDt;
                    // DateTime.Parse reads the string with the current culture and throws on text
                    // it cannot read. That exception ends the whole fetch.
                    modifiedDt = DateTime.Parse(item.modifiedDate);
                    // A MinValue modifiedDate turns this filter off. Otherwise items are compared
                    // by day: an item modified after the wanted day is skipped, and one modified
                    // before it ends the fetch at once. For example, with the wanted day 10 and
                    // items modified on days 12, 10 and 9 in that order, 12 is skipped, 10 goes on
                    // to the creation check, and 9 stops everything.
                    if (((modifiedDt.Date != modifiedDate.Date) && (modifiedDate != DateTime.MinValue)))
                    {
                        if (modifiedDt.Date > modifiedDate.Date)
                            continue;
                        // This returns from one recursion level only. Each outer level then just
                        // returns the same list, so no further page is requested.
                        if (modifiedDt.Date < modifiedDate.Date)
                            return _allItems;
                    }

                    createdDt = DateTime.Parse(item.createdDate);
                    // Same day-level filter for creation date, applied only after the
                    // modified-date check passes. A MinValue createdDate turns it off. Items are
                    // not listed in creation order, so one from another day is skipped and never
                    // ends the fetch.
                    if (((createdDt.Date != createdDate.Date) && (createdDate != DateTime.MinValue)))
                        continue;

                    _allItems.Add(item);
                }
                // Recursion stops once the page number is greater than the totalPages the response
                // reports. A response whose items are null also stops it, through the else branch
                // below.
                if (pageCount > _codeProjectRoot.pagination.totalPages)
                    return _allItems;
                else
                {
                    pageCount = pageCount + 1;
                    // The result is not used because it is the same _allItems object this level
                    // returns next.
                    await GetQuestions(tags, mode, createdDate, modifiedDate, pageCount);
                    return _allItems;
                }
            }
            else
                return _allItems;
        }

        /// <summary>
        /// Works like the question search, but the helper call takes no mode, and two optional
        /// rating rules are applied after the date filters.
        /// </summary>
        public async Task<List<Item>> GetCodeProjectArticles(string tags, DateTime createdDate, DateTime modifiedDate, double? minRating = null, double? minRatingGreaterThanEqual = null)
        {
            _allItems.Clear();
            return await GetArticles(tags, createdDate, modifiedDate, minRating, minRatingGreaterThanEqual);
        }

        /// <summary>
        /// Same page walk, date filters and early stop as GetQuestions, with one rating check added
        /// per item.
        /// </summary>
        private async Task<List<Item>> GetArticles(string tags, DateTime createdDate, DateTime modifiedDate, double? minRating = null, double? minRatingGreaterThanEqual = null, int pageCount = 1)
        {
            CodeProjectRoot _codeProjectRoot = await codeProjectApiHelper.GetArticles(pageCount, tags);
            if (_codeProjectRoot.items != null)
            {
                foreach (Item item in _codeProjectRoot.items)
                {
                    DateTime modifiedDt, createdDt;
                    modifiedDt = DateTime.Parse(item.modifiedDate);
                    if (((modifiedDt.Date != modifiedDate.Date) && (modifiedDate != DateTime.MinValue)))
                    {
                        if (modifiedDt.Date > modifiedDate.Date)
                            continue;
                        if (modifiedDt.Date < modifiedDate.Date)
                            return _allItems;
                    }

                    createdDt = DateTime.Parse(item.createdDate);
                    if (((createdDt.Date != createdDate.Date) && (createdDate != DateTime.MinValue)))
                        continue;

                    // The rating rules are checked in order. An exact match on minRating always
                    // keeps the item. With neither rule set, every item is kept. For example, with
                    // minRating 4 and no threshold, only items rated exactly 4 are kept. With a
                    // threshold of 4.5 as well, an item rated 4 or at least 4.5 is kept.
                    if (minRating.HasValue && item.rating == minRating.GetValueOrDefault())
                        _allItems.Add(item);
                    else if (!minRating.HasValue && !minRatingGreaterThanEqual.HasValue)
                        _allItems.Add(item);
                    else if (minRatingGreaterThanEqual.HasValue && item.rating >= minRatingGreaterThanEqual.GetValueOrDefault())
                        _allItems.Add(item);
                }
                if (pageCount > _codeProjectRoot.pagination.totalPages)
                    return _allItems;
                else
                {
                    pageCount = pageCount + 1;
                    await GetArticles(tags, createdDate, modifiedDate, minRating, minRatingGreaterThanEqual, pageCount);
                    return _allItems;
                }
            }
            else
                return _allItems;
        }

        /// <summary>
        /// Clears the shared list and starts the forum walk at page 1.
        /// </summary>
        public async Task<List<Item>> GetCodeProjectForumMessages(int forumId, ForumDisplayMode mode, DateTime createdDate, DateTime modifiedDate)
        {
            _allItems.Clear();
            return await GetForumMessages(forumId, mode, createdDate, modifiedDate);
        }

        /// <summary>
        /// Same page walk, date filters and early stop as GetQuestions. The forum id and display
        /// mode go to the helper with each page number.
        /// </summary>
        private async Task<List<Item>> GetForumMessages(int forumId, ForumDisplayMode mode, DateTime createdDate, DateTime modifiedDate, int pageCount = 1)
        {
            CodeProjectRoot _codeProjectRoot = await codeProjectApiHelper.GetForumMessages(forumId, mode, pageCount);
            if (_codeProjectRoot.items != null)
            {
                foreach (Item item in _codeProjectRoot.items)
                {
                    DateTime modifiedDt, createdDt;
                    modifiedDt = DateTime.Parse(item.modifiedDate);
                    if (((modifiedDt.Date != modifiedDate.Date) && (modifiedDate != DateTime.MinValue)))
                    {
                        if (modifiedDt.Date > modifiedDate.Date)
                            continue;
                        if (modifiedDt.Date < modifiedDate.Date)
                            return _allItems;
                    }

                    createdDt = DateTime.Parse(item.createdDate);
                    if (((createdDt.Date != createdDate.Date) && (createdDate != DateTime.MinValue)))
                        continue;

                    _allItems.Add(item);
                }
                if (pageCount > _codeProjectRoot.pagination.totalPages)
                    return _allItems;
                else
                {
                    pageCount = pageCount + 1;
                    await GetForumMessages(forumId, mode, createdDate, modifiedDate, pageCount);
                    return _allItems;
                }
            }
            else
                return _allItems;
        }

        #region My Content

        /// <summary>
        /// pageCount is the first page requested, not a count, so earlier pages are never fetched.
        /// The other My content methods below work the same way, each with its own MyAPIEnum kind.
        /// </summary>
        public async Task<List<Item>> GetMyArticles(int pageCount = 1)
        {
            _allItems.Clear();
            return await GetMyContent(pageCount, MyAPIEnum.Articles);
        }

        public async Task<List<Item>> GetMyAnswers(int pageCount = 1)
        {
            _allItems.Clear();
            return await GetMyContent(pageCount, MyAPIEnum.Answers);
        }

        public async Task<List<Item>> GetMyBlogPosts(int pageCount = 1)
        {
            _allItems.Clear();
            return await GetMyContent(pageCount, MyAPIEnum.BlogPosts);
        }

        public async Task<List<Item>> GetMyBooksmarks(int pageCount = 1)
        {
            _allItems.Clear();
            return await GetMyContent(pageCount, MyAPIEnum.Bookmarks);
        }

        public async Task<List<Item>> GetMyMessages(int pageCount = 1)
        {
            _allItems.Clear();
            return await GetMyContent(pageCount, MyAPIEnum.Messages);
        }

        public async Task<List<Item>> GetMyQuestions(int pageCount = 1)
        {
            _allItems.Clear();
            return await GetMyContent(pageCount, MyAPIEnum.Questions);
        }

        public async Task<List<Item>> GetMyTips(int pageCount = 1)
        {
            _allItems.Clear();
            return await GetMyContent(pageCount, MyAPIEnum.Tips);
        }

        /// <summary>
        /// Makes one request with a new HttpClient that the helper configures, passing -1 where the
        /// paged calls pass a page number. The body is deserialized as NotificationRoot, and
        /// _allItems is not touched.
        /// </summary>
        public async Task<NotificationRoot> GetMyNotifications()
        {
            string content;
            using (var httpClient = new HttpClient())
            {
                codeProjectApiHelper.SetHttpClientProperties(httpClient);
                var httpResponse = await httpClient.GetAsync(codeProjectApiHelper.GetMyAPIUrl(-1, MyAPIEnum.Notifications));
                content = await httpResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<NotificationRoot>(content);
            }
        }

        /// <summary>
        /// Same single-request pattern as GetMyNotifications, with the body read as Profile.
        /// </summary>
        public async Task<Profile> GetMyProfile()
        {
            string content;
            using (var httpClient = new HttpClient())
            {
                codeProjectApiHelper.SetHttpClientProperties(httpClient);
                var httpResponse = await httpClient.GetAsync(codeProjectApiHelper.GetMyAPIUrl(-1, MyAPIEnum.Profile));
                content = await httpResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<Profile>(content);
            }
        }

        /// <summary>
        /// Same single-request pattern as GetMyNotifications, with the body read as Reputation.
        /// </summary>
        public async Task<Reputation> GetMyReputation()
        {
            string content;
            using (var httpClient = new HttpClient())
            {
                codeProjectApiHelper.SetHttpClientProperties(httpClient);
                var httpResponse = await httpClient.GetAsync(codeProjectApiHelper.GetMyAPIUrl(-1, MyAPIEnum.Reputation));
                content = await httpResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<Reputation>(content);
            }
        }

        /// <summary>
        /// Same page walk as GetQuestions but with no filters: every item of each fetched page is
        /// appended, and there is no early stop.
        /// </summary>
        private async Task<List<Item>> GetMyContent(int pageCount, MyAPIEnum myAPIEnum)
        {
            CodeProjectRoot _codeProjectRoot = await codeProjectApiHelper.GetMyContent(pageCount, myAPIEnum);
            if (_codeProjectRoot.items != null)
            {
                foreach (Item item in _codeProjectRoot.items)
                {
                    _allItems.Add(item);
                }
                if (pageCount > _codeProjectRoot.pagination.totalPages)
                    return _allItems;
                else
                {
                    pageCount = pageCount + 1;
                    // As in the other walks, the result is the shared list, so only the recursion
                    // matters here.
                    await GetMyContent(pageCount, myAPIEnum);
                    return _allItems;
                }
            }
            else
                return _allItems;
        }

        #endregion       
    }
}
