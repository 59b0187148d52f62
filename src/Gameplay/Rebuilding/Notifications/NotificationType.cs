namespace Gameplay.Rebuilding.Notifications
{
    /// <summary>
    /// Values are fixed numbers; keep them stable.
    /// </summary>
    public enum NotificationType
    {
        None = 0,
        Night = 1,
        NoWorkers = 2, // notification icon above structure
        NoResources = 3, // notification icon above structure
        NoStockroomSpace = 4, // no space in stockroom
        NoPath = 5
    }
}
