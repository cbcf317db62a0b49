/*
 * Asks the server to shorten a URL and falls back to the original URL whenever that fails.
 */
using Garsatra.Logs;
using Garsatra.Transport;
using System;
using Garsatra.AppSettings;
using Garsatra.Transport.StandardRequests;

namespace Garsatra.Server
{
    class LinkShortener
    {
        const int Timeout = 5000;

        public static string ShortenUrl(string url)
        {
            string shorten = url;

            try
            {
                ShortenLinkRequest request = new ShortenLinkRequest();

                ServerStandardAnswer answer = request.ShortenLink(url);

                // On success the short form is taken from the answer's short_url item; otherwise
                // the error code and description are logged and the input is returned unchanged.
                if (answer.IsSucceded)
                {
                    shorten = answer.GetItem<string>("short_url");
                }
                else
                {
                    Logger.Instance.WriteMessageToLog("LinkShortener", string.Format("Can't shorten link. Error: {0} {1}", answer.ErrorCode, answer.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("LinkShortener.ShortenURL",  ex);
                
                // Any exception also gives back the input.
                shorten = url;
            }

            return shorten;
        }
    }
}
