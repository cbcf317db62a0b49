namespace Garsatra.AppDataExchange
{
    /// <summary>
    /// What a second start hands to the running copy; it travels as the message's wParam, and the
    /// number of the file that holds the link as its lParam.
    /// </summary>
    public enum ExchangeKind
    {
        /// <summary>A start with no link: the running copy only shows that it is there.</summary>
        Here = 0,
        /// <summary>/resnap: a garsatra:// link.</summary>
        Resnap = 1,
        /// <summary>/msnapscheme: a privitix: link.</summary>
        PrivitixScheme = 2,
        /// <summary>/frombrowser: the social sign-in redirect.</summary>
        FromBrowser = 3,
        /// <summary>/upload: a path from the Explorer menu item.</summary>
        Upload = 4
    }
}
