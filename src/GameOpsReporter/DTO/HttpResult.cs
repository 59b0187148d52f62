namespace GameOpsReporter.DTO
{
    /// <summary>
    /// The outcome of sending a report: its status, the server's HTTP code (0 without an answer)
    /// and the server's or the error's message.
    /// </summary>
    public class HttpResult
    {
        public HttpStatus status;
        public int code;
        public string message;

        public HttpResult(HttpStatus status, int code, string message)
        {
            this.status = status;
            this.code = code;
            this.message = message;
        }
    }
}
