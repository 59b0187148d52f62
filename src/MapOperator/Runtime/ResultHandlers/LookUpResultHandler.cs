/*
 * Fetches and decodes an IP lookup result. The constructor builds the request URL once from the
 * "ip-query" specification, and GetURLRequest wraps that URL in a new request on each call.
 * ProcessURLResponse and ProcessBytes both read UTF-8 JSON into a LookUp through JsonUtility.
 * ValidateResult accepts any non-null result, and RepeatNum is only stored for callers to read.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers.Interfaces;
using MapTiler;
using UnityEngine;

namespace MapOperator.Runtime.ResultHandlers
{
    public class LookUpResultHandler: IResultHandler<IPLookUpDownloader.LookUp>, IServerResultHandler<IPLookUpDownloader.LookUp>, ICacheResultHandler<IPLookUpDownloader.LookUp>
    {
        private readonly URLParameters _url;
        
        public CacheParameters CacheParameters { get; }
        public int RepeatNum { get; }

        public LookUpResultHandler(int repeatNum)
        {
            RepeatNum = repeatNum;
            var request = RequestSpecification.GetRequest("ip-query");
            _url = new URLParameters.Builder(request).Build();
            CacheParameters = new CacheParameters("", "", "");
        }

        /// <summary>
        /// This method is not async, so a JsonUtility parse error is thrown from the call itself
        /// rather than carried by the returned task.
        /// </summary>
        public Task<IPLookUpDownloader.LookUp> ProcessURLResponse(URLResponse response, CancellationToken cancellationToken)
        {
            var text = Encoding.UTF8.GetString(response.Data);
            var bytes = JsonUtility.FromJson<IPLookUpDownloader.LookUp>(text);
            return Task.FromResult(bytes);
        }

        public URLRequest GetURLRequest()
        {
	        return new URLRequest(_url);
        }
		
		public async ValueTask<bool> ValidateResult(IPLookUpDownloader.LookUp result)
        {
	        return result != null;
        }

        public string GetFileName()
        {
            return "";
        }

        /// <summary>
        /// Decodes exactly as ProcessURLResponse does, but starts from bytes passed in directly
        /// rather than from a URLResponse.
        /// </summary>
        public Task<IPLookUpDownloader.LookUp> ProcessBytes(byte[] bytes, CancellationToken cancellationToken)
        {
            var text = Encoding.UTF8.GetString(bytes);
            var jsonBytes = JsonUtility.FromJson<IPLookUpDownloader.LookUp>(text);
            return Task.FromResult(jsonBytes);
        }
    }
}
