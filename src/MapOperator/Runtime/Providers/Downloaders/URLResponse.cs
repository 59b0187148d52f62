/*
 * An HTTP answer with its request, full URL and status. Success means a 2xx status, and null data
 * becomes an empty array.
 */
namespace MapOperator.Runtime.Providers.Downloaders
{
    public class URLResponse
    {
        public URLRequest Request { get; }
        public long StatusCode { get; }
        public byte[] Data { get; }
        public string Url { get; }

        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

        public URLResponse(URLRequest request, string url, long statusCode, byte[] data)
        {
            Request = request;
            Url = url;
            StatusCode = statusCode;
            Data = data ?? new byte[0];
        }
    }
}
