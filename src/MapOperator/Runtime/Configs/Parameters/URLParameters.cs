/*
 * Fills a request's path template through a builder. Add stores each placeholder value as
 * invariant text, and Build replaces every {key} in the template with its escaped value, giving an
 * immutable result that holds the request and its relative URL.
 */
using System;
using System.Collections.Generic;
using MapOperator.Runtime.Configs;

namespace MapOperator.Runtime.Configs.Parameters
{
    /// <summary>
    /// A request with its placeholders filled in: the relative URL sent to a server.
    /// </summary>
    public class URLParameters
    {
        public RequestSpecification Request { get; }
        public string RelativeUrl { get; }

        private URLParameters(RequestSpecification request, string relativeUrl)
        {
            Request = request;
            RelativeUrl = relativeUrl;
        }

        public class Builder
        {
            private readonly RequestSpecification _request;
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public Builder(RequestSpecification request)
            {
                _request = request;
            }

            public Builder Add(string key, object value)
            {
                // The invariant culture keeps numbers such as 55.75 with a dot whatever the system
                // locale; adding the same key again replaces its value.
                _values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                return this;
            }

            public URLParameters Build()
            {
                string url = _request.PathTemplate;
                foreach (var pair in _values)
                {
                    // Values are escaped, so "new york" becomes new%20york. Placeholders that were
                    // given no value stay in the URL as written.
                    url = url.Replace("{" + pair.Key + "}", Uri.EscapeDataString(pair.Value ?? string.Empty));
                }

                return new URLParameters(_request, url);
            }
        }
    }
}
