/*
 * Requests the user's account information with an access token that the caller supplies. Unlike
 * FeedbackRequest, nothing is decrypted here.
 */
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;

namespace Garsatra.Transport.StandardRequests
{
    class UserInfoRequest
    {
        private QueryXFormPostRequest request;

        public UserInfoRequest()
        {
            request = new QueryXFormPostRequest();
        }

        public ServerStandardAnswer Send(string token)
        {
            var answer = request.SendQuery("https://api.capture-cloud.example/rpc/user",
                                     "access_token", token
                                     );
            return answer;
        }
    }
}
