namespace GameOpsReporter.DTO
{
    /// <summary>
    /// How sending a report ended.
    /// </summary>
    public enum HttpStatus
    {
        Ok,
        ClientError,
        ServerError,
        NetworkError,
        NotConfigured
    }
}
