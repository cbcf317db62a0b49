/*
 * Logs in with e-mail and password, sending them together with the shared DeviceObject.instance as
 * device_info. The answer is whatever the reused QueryXFormPostRequest returns.
 */
using Garsatra.Server;

namespace Garsatra.Transport.StandardRequests
{
    public class LoginRequest
    {
        private QueryXFormPostRequest request;

        public LoginRequest()
        {
            request = new QueryXFormPostRequest();
        }

        public ServerStandardAnswer Send(string mail, string password)
        {
            var answer = request.SendQuery("https://api.capture-cloud.example/login",
                                     "mail", mail,
                                     "pass", password,
                                     "device_info", DeviceObject.instance
                                     );
            return answer;
        }
    }
}
