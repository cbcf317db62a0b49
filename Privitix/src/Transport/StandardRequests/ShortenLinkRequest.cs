/*
 * Asks the server to shorten a link, and adds the decrypted access token when a token is stored.
 */
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;

namespace Garsatra.Transport.StandardRequests
{
    public class ShortenLinkRequest
    {
        private readonly QueryXFormPostRequest _request;

        public ShortenLinkRequest()
        {
            _request = new QueryXFormPostRequest();
        }

        public ServerStandardAnswer ShortenLink(string link)
        {
            //Не залогинен
            if (SettingsManager.Instance.Token == "")
            {
                var answer = _request.SendQuery("https://api.capture-cloud.example/short_link/create/",
                                     "url", link);
                return answer;
            }
            else
            {
                // Any stored token other than an empty string lands here and is decrypted before
                // sending. Both branches post to the same address and differ only in this extra
                // access_token pair after url.
                var access_token = DataProtector.Decrypt(SettingsManager.Instance.Token);
                var answer = _request.SendQuery("https://api.capture-cloud.example/short_link/create/",
                                     "url", link, "access_token", access_token);
                return answer;
            }

                       
        }
    }
}
