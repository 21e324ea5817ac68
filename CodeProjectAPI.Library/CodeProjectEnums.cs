namespace CodeProjectAPI.Library
{
    /// <summary>
    /// question list, sent by name in the path: v1/Questions/{mode}
    /// </summary>
    public enum QuestionListMode
    {
        RecentQuestions
    }

    /// <summary>
    /// forum display, sent by name in the path: v1/Forum/{id}/{mode}
    /// </summary>
    public enum ForumDisplayMode
    {
        LimitedToDayOnly
    }

    /// <summary>
    /// my api content; list names go lower case into the path: v1/my/{name}
    /// </summary>
    public enum MyAPIEnum
    {
        Articles,
        Answers,
        BlogPosts,
        Bookmarks,
        Messages,
        Questions,
        Tips,
        Notifications,
        Profile,
        Reputation
    }
}
