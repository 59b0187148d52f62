/*
 * Tracks a report's sending: unsent, in progress, sent or failed.
 */
namespace GameOpsReporter
{
    public enum ReportState
    {
        Unsent,
        InProgress,
        Sent,
        Failed
    }
}
