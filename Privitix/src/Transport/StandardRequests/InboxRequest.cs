/*
 * Fetches one inbox message by id for the given access token and language. The three values are
 * sent as form pairs through a QueryXFormPostRequest that this instance creates once and reuses.
 */
namespace Garsatra.Transport.StandardRequests
{
    public class InboxRequest
    {
        private QueryXFormPostRequest request;

        public InboxRequest()
        {
            request = new QueryXFormPostRequest();
        }

        public ServerStandardAnswer Send(string token, string message_id, string language)
        {
            var answer = request.SendQuery("https://api.capture-cloud.example/rpc/inbox_message",
                                     "access_token", token,
                                     "inbox_message_id", message_id,
                                     "language", language        
                                     );
            return answer;
        }
    }
}
