/*
 * Requests the folder list for an access token, which is sent exactly as the caller passes it. The
 * answer comes from the one QueryXFormPostRequest this instance creates and reuses.
 */
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;

namespace Garsatra.Transport.StandardRequests
{
    class FoldersUploadRequest
    {
        private QueryXFormPostRequest request;

        public FoldersUploadRequest()
        {
            request = new QueryXFormPostRequest();
        }

        public ServerStandardAnswer Send(string token)
        {
            var answer = request.SendQuery("https://api.capture-cloud.example/folder/list",
                                     "access_token", token
                                     );
            return answer;
        }
    }
}
