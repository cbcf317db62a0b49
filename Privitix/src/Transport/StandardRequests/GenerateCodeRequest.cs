/*
 * Asks the server to generate a code for a given access token. The token is sent unchanged through
 * one QueryXFormPostRequest that is created per instance and reused on each Send.
 */
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;

namespace Garsatra.Transport.StandardRequests
{
    class GenerateCodeRequest
    {
        private QueryXFormPostRequest request;

        public GenerateCodeRequest()
        {
            request = new QueryXFormPostRequest();
        }

        public ServerStandardAnswer Send(string token)
        {
            var answer = request.SendQuery("https://api.capture-cloud.example/rpc/login/token/generate_code",
                                     "access_token", token
                                     );
            return answer;
        }
    }
}
