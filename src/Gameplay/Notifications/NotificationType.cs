/*
 * Reasons for a notification, with None as the zero default.
 */
namespace Gameplay.Notifications
{
    public enum NotificationType
    {
        None,
        Night,
        NoWorkers,
        NoResources,
        NoStockroomSpace,
        NoPath,
        Winter,
        RegularNoWarnings,
    }
}
