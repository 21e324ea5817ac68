using System.Collections.Generic;

namespace CodeProjectAPI.Library.CodeProjectEntities
{
    /// <summary>
    /// One page of a list: articles, questions, forum messages or my content.
    /// Member names are the API's own JSON field names.
    /// </summary>
    public class CodeProjectRoot
    {
        public Pagination pagination { get; set; }
        public List<Item> items { get; set; }
    }

    public class Pagination
    {
        public int totalPages { get; set; }
    }

    public class Item
    {
        public string title { get; set; }
        public List<Author> authors { get; set; }
        public string summary { get; set; }
        /// <summary>
        /// kept as the API sends them; the wrapper parses them for the day filters
        /// </summary>
        public string createdDate { get; set; }
        public string modifiedDate { get; set; }
        public double rating { get; set; }
    }

    public class Author
    {
        public string name { get; set; }
    }

    public class NotificationRoot
    {
        public List<Notification> notifications { get; set; }
    }

    public class Notification
    {
        public string subject { get; set; }
        public string notificationDate { get; set; }
    }

    public class Profile
    {
        public string displayName { get; set; }
        public string company { get; set; }
    }

    public class Reputation
    {
        public int totalPoints { get; set; }
    }
}
