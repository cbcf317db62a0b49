/*
 * Keeps one notification connection alive for the lifetime of the app and ties it to the login
 * state. Start subscribes to the settings object's PropertyChanged event and then creates a
 * NetNotificationsThreads worker, which begins connecting inside its own constructor. Stop
 * unsubscribes and then stops the worker. Whenever Token or IsLoggedIn changes, the current worker
 * is stopped and a fresh one is created, so the next subscription uses the current token.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TransportMessage = Garsatra.Streaming.Translation.Message;

namespace Garsatra.Notifications.Net
{
    public class NetNotificationsManager
    {
        public static NetNotificationsManager Instance
        {
            get { return instance; }
        }

        private NetNotificationsManager()
        {
            threads = null;
        }


        public void Start()
        {
            StartListeningState();
            StartThreads();
        }

        public void Stop()
        {
            StopListeningState();
            StopThreads();
        }


        #region ListeningChangeState

        private void StartListeningState()
        {
            Garsatra.AppSettings.SettingsManager.Instance.PropertyChanged += SettingsInstance_PropertyChanged;
        }

        private void StopListeningState()
        {
            Garsatra.AppSettings.SettingsManager.Instance.PropertyChanged -= SettingsInstance_PropertyChanged;
        }

        /// <summary>
        /// Any other property change is ignored. Both checked names lead to a full stop-then-start,
        /// even on logout, where StartThreads then creates nothing.
        /// </summary>
        void SettingsInstance_PropertyChanged(object sender, PropertyChangedEventArgs ea)
        {
            if (ea.PropertyName == "Token" || ea.PropertyName == "IsLoggedIn")
            {
                RestartThreads();
            }
        }

        private void RestartThreads()
        {
            StopThreads();
            StartThreads();
        }

        private void StopThreads()
        {
            try
            {
                // Null means no worker is running, either before the first start or because the
                // user was logged out when threads were last started.
                if (threads != null)
                {
                    threads.Stop();
                    threads = null;
                }
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("NetNotificationManager.StopThreads",ex);
            }
        }

        private void StartThreads()
        {
            try
            {
                // Only a logged-in user gets a worker. Otherwise threads stays null and nothing
                // connects until a later Token or IsLoggedIn change.
                if (Garsatra.AppSettings.SettingsManager.Instance.IsLoggedIn)
                {
                    threads = new NetNotificationsThreads();
                }
            } 
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("NetNotificationsManager.StartThreads",ex);
            }
        }

        #endregion


        #region Static

        /// <summary>
        /// Created eagerly by the static initializer, so Instance never returns null.
        /// </summary>
        private static NetNotificationsManager instance = new NetNotificationsManager();

        #endregion

        #region Private fields

        private NetNotificationsThreads threads;

        #endregion

    }
}
