/*
 * Sends user feedback to the server and reports the outcome to the user as a notification.
 * SendFeedback delegates to DoSend, which builds a FeedbackRequest, records analytics events for
 * the attach-logs setting and for the result, logs the outcome, and turns any exception into a
 * plain false. The same SettingsManager.CheckAttachLogs value is read both for the analytics event
 * and for the request itself.
 */
using System;
using System.Windows;
using Garsatra.AppSettings;
using Garsatra.GoogleAnalytics;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;
using Ionic.Zip;
using Garsatra.Transport;

namespace Garsatra.Feedback
{
    public class FeedbackManager
    {
        private const int RequestTimeout = 10000;
        private static object lockObject = new object();
        public static void SendFeedback(string content, string email)
        {
            // Both the success and the failure text are shown with the INFO notification type;
            // only the message differs.
            if (DoSend(content, email))
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Feedback_ThankYou, (int)NotificationType.INFO);
            else
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Feedback_FailedToSendFeedback, (int)NotificationType.INFO);
        }
        
        /// <summary>
        /// Returns the server's IsSucceded flag when the request completes, and false when anything
        /// in the try block throws.
        /// </summary>
        private static bool DoSend(string line, string email)
        {
            bool retResult = true;

            try
            {
                var fr = new Transport.StandardRequests.FeedbackRequest();
                // Recorded before the send, so the attach-logs state is counted even when the
                // request later fails or throws.
                Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("preferences_feedback", "attach_logs",
                    Garsatra.AppSettings.SettingsManager.Instance.CheckAttachLogs ? "on" : "off");
                ServerStandardAnswer answer = fr.Send(line, email, Garsatra.AppSettings.SettingsManager.Instance.CheckAttachLogs);

                if (answer.IsSucceded)
                {
                    Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("preferences_feedback", "send_feedback",
                            "send_success");
                    Logger.Instance.WriteMessageToLog("FeedbackManager.DoSend", "Feedback sent OK");
                }
                else
                {
                    Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("preferences_feedback", "send_feedback",
                        "send_fail: " + answer.ErrorDescription);
                    Logger.Instance.WriteMessageToLog("FeedbackManager.DoSend",
                        string.Format("Feedback sent failed: {0} {1}",
                              answer.ErrorCode, answer.ErrorDescription));
                }

                return answer.IsSucceded;
            }
            catch (Exception e)
            {
                Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("preferences_feedback", "send_feedback",
                        "send_fail");
                // retResult starts true and is only ever set false here, so the final return is
                // reached only after an exception.
                retResult = false;
                Logger.Instance.WriteExceptionToLog("FeedbackManager.DoSend", e);
            }

            return retResult;
        }
    }
}
