/*
 * Posts user feedback to a fixed endpoint. The contact e-mail is appended to the message as HTML,
 * and the device description, an access token when logged in and, optionally, the activity and
 * error logs are sent with it.
 */
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Server;
using System.Collections.Generic;

namespace Garsatra.Transport.StandardRequests
{
    public class FeedbackRequest
    {
        private QueryXFormPostRequest request;

        public FeedbackRequest()
        {
            request = new QueryXFormPostRequest();
        }

        public ServerStandardAnswer Send(string message, string email, bool attachLogs)
        {
            var logDictionary = new Dictionary<string, string>();
            message += string.Format("<br/><br/><br/>E-mail to contact: {0}", email);
            if (attachLogs)
            {
                logDictionary["activity"] = string.Format("Game capture version: {0}<br/>{1}", GetGameCapturingVersion(), Logs.Logger.Instance.ReadActivity());
                logDictionary["error"] = Logs.Logger.Instance.ReadErrors();
            }
            else
            {
                logDictionary["activity"] = "";
                // Both log keys are always sent, and they are empty when logs are not attached.
                logDictionary["error"] = "";
            }

            // The cast to object lets the two branches differ in type: the decrypted token string
            // when logged in, otherwise the integer 0.
            var access_token = SettingsManager.Instance.IsLoggedIn ? DataProtector.Decrypt(SettingsManager.Instance.Token) : (object) 0;
            var answer = request.SendQuery(
                "https://www.capture-cloud.example/functions/feedback/app.php",
                "message", message,
                "device_object", DeviceObject.FriendlyInstance,
                "access_token", access_token,
                "log",logDictionary
                );
            return answer;
        }

        private string GetGameCapturingVersion()
        {
            return string.Empty;
        }
    }
}
