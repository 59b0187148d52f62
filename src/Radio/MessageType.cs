/*
 * Severity of a radio message: information, warning or danger.
 */
namespace Radio
{
    [System.Serializable]
    public enum MessageType
    {
        information,
        warning,
        danger
    }
}
