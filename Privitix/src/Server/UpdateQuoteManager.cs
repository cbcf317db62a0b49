/*
 * Sends the given version in an UpdateQuoteRequest and returns the boolean "result" item of a
 * successful response. An unsuccessful response is logged with its error code and description, and
 * any exception is also logged; both cases return false.
 */
using Garsatra.Logs;
using Garsatra.Transport;
using Garsatra.Transport.StandardRequests;
using System;

namespace Garsatra.Server
{
	class UpdateQuoteManager
	{

		public static bool UpdateQuote(string version)
		{
			var result = false;
			try
			{
				var request = new UpdateQuoteRequest();
				var serverResult = request.UpdateQuote(version);
				if (serverResult.IsSucceded)
				{
					result = serverResult.GetItem<bool>("result");
				}
				else
				{
					Logger.Instance.WriteMessageToLog("UpdateQuoteManager", String.Format("Can't check quote for update. Error: {0} {1}", serverResult.ErrorCode, serverResult.ErrorDescription));
				}
			}
			catch (Exception e)
			{
				Logger.Instance.WriteExceptionToLog("UpdateQuoteManager.UpdateQuote", e);
				result = false;
			}
			return result;
		}
	}
}
