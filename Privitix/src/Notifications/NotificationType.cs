namespace Garsatra.Notifications
{
    /// <summary>
    /// The kinds of simple text notices; the number is how many seconds such a notice stays.
    /// </summary>
    public enum NotificationType
    {
        INFO = 2
    }

    /// <summary>
    /// What a text notice does besides showing its text.
    /// </summary>
    public enum NotificationActionType
    {
        NONE
    }
}
