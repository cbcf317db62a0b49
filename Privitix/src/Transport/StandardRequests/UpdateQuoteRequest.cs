/*
 * Sends the given version string to the update quote endpoint and returns the resulting answer
 * object unchanged.
 */
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;

namespace Garsatra.Transport.StandardRequests
{
	public class UpdateQuoteRequest
	{
		private readonly QueryXFormPostRequest _request;

		public UpdateQuoteRequest()
		{
			_request = new QueryXFormPostRequest();
		}

		public ServerStandardAnswer UpdateQuote(string version)
		{
			var answer = _request.SendQuery("https://api.capture-cloud.example/update/get_quote",
											 "version", version
											 );
			return answer;
		}
	}
}
