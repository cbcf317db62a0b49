using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using Garsatra.Analytics;
using Garsatra.AppSettings;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Server;
using Garsatra.Transport;
using Garsatra.Transport.StandardRequests;

namespace Garsatra.Login
{
    /// <summary>
    /// Signs in to the account service, by e-mail and password or through Facebook, and keeps the
    /// account in the settings.
    /// </summary>
    public static class LoginManager
    {
        public delegate void LoginSuccess(string token, string userName, string userId);
        public delegate void LoginIncorrect();
        public delegate void LoginFail(int errorCode, string errorDescription);

        /// <summary>
        /// Sends the e-mail and password, then calls one of the handlers on this thread: onSuccess
        /// with the account, onIncorrect when the service refuses them, onFail when it cannot be
        /// asked.
        /// </summary>
        public static void APILogin(string mail, string password, LoginSuccess onSuccess, LoginIncorrect onIncorrect, LoginFail onFail)
        {
            const string method = "LoginManager.APILogin";
            AnalyticsCollector.LoginViaAPIPressed(method);

            ServerStandardAnswer answer;
            string token = null, userName = null, userId = null;
            try
            {
                answer = new LoginRequest().Send(mail, password);
                if (answer.IsSucceded)
                    ReadAccount(answer, out token, out userName, out userId);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog(method, ex);
                AnalyticsCollector.LoginViaAPIFailed(method, ServerStandardAnswer.InvalidErrorCode, ex.Message);
                onFail(ServerStandardAnswer.InvalidErrorCode, ex.Message);
                return;
            }

            if (answer.IsSucceded)
            {
                AnalyticsCollector.LoginViaAPISucceeded(method);
                onSuccess(token, userName, userId);
            }
            else
            {
                AnalyticsCollector.LoginViaAPIFailed(method, answer.ErrorCode, answer.ErrorDescription);
                onIncorrect();
            }
        }

        /// <summary>
        /// Opens Facebook's sign-in page in the browser. Its answer comes back to the program as
        /// /frombrowser and ends in CompleteFacebookLogin.
        /// </summary>
        public static void FacebookLogin()
        {
            AnalyticsCollector.LoginViaFacebookPressed("LoginManager.FacebookLogin");
            try
            {
                Process.Start(string.Format(ServerConstants.GARSATRA_FACEBOOK_REQUEST,
                    ServerConstants.GARSATRA_FACEBOOK_APP_ID,
                    UrlCoder.Encode(ServerConstants.GARSATRA_AUTH_BASE),
                    UrlCoder.Encode(ServerConstants.GARSATRA_FACEBOOK_APP_SCOPE),
                    Guid.NewGuid().ToString("N")));
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("LoginManager.FacebookLogin", ex);
                Notify(LanguageManager.Instance.Notify_CantNavigate, "LoginManager.FacebookLogin");
            }
        }

        /// <summary>
        /// The end of the Facebook sign-in: the redirect handed over with /frombrowser carries the
        /// code and state (in its query or fragment), which the account service turns into an
        /// account. Runs the request on the calling thread.
        /// </summary>
        public static void CompleteFacebookLogin(string redirect)
        {
            const string method = "LoginManager.CompleteFacebookLogin";
            int errorCode = ServerStandardAnswer.InvalidErrorCode;
            string errorDescription;
            try
            {
                // Read by hand: the placeholder app id makes the scheme one that Uri refuses.
                int query = redirect.IndexOf('?');
                var values = HttpUtility.ParseQueryString(query < 0 ? redirect.Substring(redirect.IndexOf('#') + 1) : redirect.Substring(query + 1).Split('#')[0]);
                ServerStandardAnswer answer = new FacebookLoginRequest().Send(ServerConstants.GARSATRA_AUTH_BASE, values["state"], values["code"]);
                if (answer.IsSucceded)
                {
                    string token, userName, userId;
                    ReadAccount(answer, out token, out userName, out userId);
                    AnalyticsCollector.LoginViaFacebookSuceeded(method);
                    ActionLoginSuccess(token, userName, userId);
                    return;
                }
                errorCode = answer.ErrorCode;
                errorDescription = answer.ErrorDescription;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog(method, ex);
                errorDescription = ex.Message;
            }
            AnalyticsCollector.LoginViaFacebookFailed(method, errorCode, errorDescription);
            ActionLoginFail(errorCode, errorDescription);
        }

        /// <summary>
        /// Keeps the account: the token encrypted, the name and id, and IsLoggedIn; then says so.
        /// </summary>
        public static void ActionLoginSuccess(string token, string userName, string userId)
        {
            SettingsManager settings = SettingsManager.Instance;
            // IsLoggedIn changes last: a waiting drop and the editor's folder list read the token
            // as soon as it does.
            settings.Token = DataProtector.Encrypt(token);
            settings.UserName = userName;
            settings.UserID = userId;
            settings.IsLoggedIn = true;
            settings.Save();
            Notify(string.Format(LanguageManager.Instance.Text(Phrases.Login_SuccessfulLogin), userName), "LoginManager.ActionLoginSuccess");
        }

        /// <summary>
        /// A sign-in that could not be made: the user is told that they are not logged in.
        /// </summary>
        public static void ActionLoginFail(int errorCode, string errorDescription)
        {
            Logger.Instance.WriteMessageToLog("LoginManager.ActionLoginFail", errorCode + " " + errorDescription);
            Notify(LanguageManager.Instance.Text(Phrases.Login_Fail), "LoginManager.ActionLoginFail");
        }

        /// <summary>
        /// The token and the user's name and id from a sign-in answer.
        /// </summary>
        private static void ReadAccount(ServerStandardAnswer answer, out string token, out string userName, out string userId)
        {
            token = answer.GetItem<string>("access_token");
            var user = answer.GetItemWithParsing<Dictionary<string, object>>("user");
            userName = Convert.ToString(user["name"]);
            userId = Convert.ToString(user["id"]);
        }

        /// <summary>
        /// A toast; one that cannot be shown is only logged.
        /// </summary>
        private static void Notify(string text, string method)
        {
            try
            {
                ShowText(text);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog(method, ex);
            }
        }

        /// <summary>
        /// Kept apart from Notify, so that a notification window that cannot be loaded is caught
        /// there too.
        /// </summary>
        private static void ShowText(string text)
        {
            NotificationManager.Instance.ShowSimpleText(text);
        }
    }
}
