/*
 * Wraps URL parameters. The relative URL and the server group both come from them, and the
 * relative URL is also the request's text form.
 */
using MapOperator.Runtime.Configs.Parameters;

namespace MapOperator.Runtime.Providers.Downloaders
{
    public class URLRequest
    {
        public URLParameters Parameters { get; }
        public bool UsesStorageServers => Parameters.Request.UsesStorageServers;
        public string RelativeUrl => Parameters.RelativeUrl;

        public URLRequest(URLParameters parameters)
        {
            Parameters = parameters;
        }

        public override string ToString() => RelativeUrl;
    }
}
