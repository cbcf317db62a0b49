/*
 * Posts a login callback's redirect URI, state and code, together with device information, as a
 * form request to a fixed API endpoint and returns the server's standard answer.
 */
using Garsatra.AppSettings;
using Garsatra.Server;

namespace Garsatra.Transport.StandardRequests
{
    public class FacebookLoginRequest
    {
        /// <summary>
        /// Created once in the constructor and reused by every Send call on this instance.
        /// </summary>
        private QueryXFormPostRequest request;

        public FacebookLoginRequest()
        {
            request = new QueryXFormPostRequest();
        }

        /// <summary>
        /// Keys and their order follow the API's form fields. DeviceObject.instance is sent as JSON.
        /// </summary>
        public ServerStandardAnswer Send(string iredirect_uri, string istate, string icode)
        {
            // Arguments alternate name then value, so each field name must stay directly before
            // its value.
            return request.SendQuery("https://api.capture-cloud.example/facebook_login",
                                     "redirect_uri", iredirect_uri,
                                     "device_info", DeviceObject.instance,
                                     "state", istate,
                                     "code", icode
                                     );
        }
    }
}
