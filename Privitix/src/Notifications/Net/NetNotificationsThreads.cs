/*
 * Maintains a long-lived subscription to a notification server and turns its pushed messages into
 * desktop notifications. The constructor starts a main thread that connects, sends a plain-text
 * greeting, upgrades to TLS, subscribes with the decrypted token and then reads length-prefixed
 * messages until the connection or the run flag ends. A ping thread runs beside each subscribed
 * connection, and a watchdog thread restarts the main thread whenever it has died. All three share
 * a ThreadsContext whose event and flag Stop sets. Each received notification is decoded and
 * dispatched by its type string to one of three static handlers.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TransportMessage = Garsatra.Streaming.Translation.Message;
using ProtoLanguage = com.garsatra.notificationcontrol.connectorserver.protobuf.Language;
using ProtoBuf;
using com.garsatra.notificationcontrol.connectorserver.protobuf;
using Garsatra.Streaming.Translation;
using System.Security.Authentication;

namespace Garsatra.Notifications.Net
{
    public class NetNotificationsThreads
    {
        #region private methods

        #region Connections

        /// <summary>
        /// Used as the SslStream validation callback. A certificate passes only when the platform
        /// reports no policy errors; any error is logged and rejects the handshake, which makes
        /// AuthenticateAsClient throw.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if(sslPolicyErrors == SslPolicyErrors.None)
                return true;

            Logs.Logger.Instance.WriteMessageToLog("ValidateCertificate","Notifications subscriptions validation error: "+sslPolicyErrors);
            return false;
        }

        /*
         * 1) Коннектимся к серверу, соединение не шифруется
         * 2) Посылаем сразу greeting - приветсвие.
         * 3) После этого пытаемся установить SSL-соединение с сервером
            * если не установили - отсоединяемся
            * если установили - переходим к п. 4
         * 4) отсылаем подписку
         * 5) Если подписка прошла - переходим к р. 6, если неудачно - разрываем соединение
         * 6) отправляем пинг в отдельном потоке
         * 7) ловим все пакеты в функции
         *      ProcessIncomingMessage(TransportMessage message)
         * 8) при разрыве соединения (не Ssl exception) заного начать все
         */

        public NetNotificationsThreads()
        {
            try
            {
                context = new ThreadsContext();
                // The main thread is stored in the context so the watchdog can check IsAlive and
                // replace it. The watchdog thread itself is not kept anywhere.
                context.mainThread = new Thread(MainThreadProc);
                // Background threads do not keep the process alive at exit.
                context.mainThread.IsBackground = true;
                context.mainThread.Start();

                Thread watchdogThread = new Thread(WatchdogThreadProc);
                watchdogThread.IsBackground = true;
                watchdogThread.Start();
            }
            catch (Exception ex)
            {
                Garsatra.Logs.Logger.Instance.WriteExceptionToLog("NetNotificationsThreads[Ctor]", ex);
            }
        }

        /// <summary>
        /// Stop only signals. The watchdog and ping loops wake at once from their waits, while the
        /// main thread sees doRun only after its current read returns, so it can remain blocked
        /// until the server sends data or the connection drops.
        /// </summary>
        public void Stop()
        {
            context.doRun = false;
            context.stopPing.Set();
        }

        /// <summary>
        /// Sent unencrypted as the first bytes on the connection, before the TLS handshake begins.
        /// </summary>
        private readonly Byte[] Greeting = System.Text.Encoding.ASCII.GetBytes("GARSATRA_PROTOBUF/2.0\n");

        private void MainThreadProc(Object state)
        {
            // Rechecked on every run, including runs restarted by the watchdog, so a logged-out
            // user ends the thread at once.
            if (!Garsatra.AppSettings.SettingsManager.Instance.IsLoggedIn)
                return;

            TcpClient client = null;
            NetworkStream stream = null;
            SslStream sslStream = null;

            try
            {
                // Pauses 1.5 seconds before every connection attempt, including attempts started
                // by the watchdog.
                Thread.Sleep(1500);
                // Read once per connection; the token stays encrypted until Subscribe decrypts it.
                string encryptedToken = AppSettings.SettingsManager.Instance.Token;
                client = new TcpClient();
                Connect(ref client, out stream);

                //просто делаем, без всяких проверок
                stream.Write(Greeting, 0, Greeting.Length);
                stream.Flush();

                // leaveInnerStreamOpen is true, so closing sslStream does not close stream. The
                // finally block therefore closes sslStream, stream and client one by one.
                sslStream = new SslStream(stream, true, ValidateServerCertificate);
                // The host name given here is matched against the server certificate. TLS 1.0
                // through 1.2 are allowed, and revocation is not checked.
                sslStream.AuthenticateAsClient("api.vendor.example", null, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);

                if (Subscribe(sslStream, encryptedToken))
                {
                    // One ping thread is started per successful subscription. It shares sslStream
                    // with this reader and ends when stopPing is set or a send throws.
                    Thread pingThread = new Thread(PingThreadProc);
                    pingThread.IsBackground = true;
                    pingThread.Start(sslStream);

                    while (context.doRun)
                    {

                        // Each message is a 4-byte big-endian length followed by that many bytes
                        // of protobuf, read from the TLS stream. The call blocks until a full
                        // message arrives.
                        var message = Serializer.DeserializeWithLengthPrefix<TransportMessage>(sslStream, PrefixStyle.Fixed32BigEndian);

                        if (message != null)
                        {
                            // Only transport messages of type notification are processed; any
                            // other type is read and dropped.
                            if (message.message_type == "notification")
                            {
                                ProcessIncomingMessage(message);
                            }
                        }
                        else
                        {
                            // A null message ends the loop and the connection, and the watchdog
                            // later starts a new main thread.
                            Logs.Logger.Instance.WriteMessageToLog("NetNotificationsThreads.MainthreadProc", "Registered null message!");
                            break;
                        }

                    }
                }
                else
                {
                    // Reached when the server refused the subscription or sent no status in 20
                    // reads. The connection is then closed, and only the watchdog reconnects.
                    if (client.Connected)
                        Garsatra.Logs.Logger.Instance.WriteMessageToLog("NetNotifications[NotSuscribed]", "Client connected");
                    else
                        Garsatra.Logs.Logger.Instance.WriteMessageToLog("NetNotifications[NotSuscribed]", "Client NOT connected");
                }


            }
            catch (Exception ex)
            {
                // Connection, handshake and read failures all end here. The thread then exits and
                // waits for the watchdog to restart it.
                Logs.Logger.Instance.WriteExceptionToLog("NetNotificationsThreads.MainThreadProc",ex);
            }
            finally
            {
                // Each close has its own try, so one failing close does not skip the others.
                if (sslStream != null)
                {
                    try
                    {
                        sslStream.Close();
                    }
                    catch (Exception ex)
                    {
                        Garsatra.Logs.Logger.Instance.WriteExceptionToLog("NetNotificationsThreads[f1]", ex);
                    }
                }

                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (Exception ex)
                    {
                        Garsatra.Logs.Logger.Instance.WriteExceptionToLog("NetNotificationsThreads[f2]", ex);
                    }
                }

                if (client != null)
                {
                    try
                    {
                        client.Close();
                    }
                    catch (Exception ex)
                    {
                        Garsatra.Logs.Logger.Instance.WriteExceptionToLog("NetNotificationsThreads[f3]", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Tries ports 4510, 443 and 80 in that order and stops at the first that connects. The
        /// same client object is reused for each try.
        /// </summary>
        private bool Connect(ref TcpClient client, out NetworkStream stream)
        {
            return
                TryConnect(ref client, "nfc.vendor.example", 4510, out stream) ||
                TryConnect(ref client, "nfc.vendor.example", 443, out stream) ||
                TryConnect(ref client, "nfc.vendor.example", 80, out stream)
            ;
        }

        private bool TryConnect(ref TcpClient client, string address, int port, out NetworkStream stream)
        {
            bool result = false;
            // As an out parameter, stream must be assigned on every path; it stays null when the
            // connection fails.
            stream = null;

            try
            {
                client.Connect(address, port);
                stream = client.GetStream();
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                Garsatra.Logs.Logger.Instance.WriteExceptionToLog(String.Format("NetNotifications.TryConnect. Port: {0}", port), ex);
            }

            return result;
        }

        /// <summary>
        /// Parses and processes incoming messages
        /// </summary>
        /// <param name="message"></param>
        private static void ProcessIncomingMessage(TransportMessage message)
        {
            // The handlers run inside this try. A missing parameter key, a null parameters map or
            // any exception from a handler is therefore logged here, and the reader thread keeps
            // running.
            try
            {
                using (MemoryStream ms = new MemoryStream(message.message_body))
                {
                    // message_body holds a second protobuf layer, a NotificationMessage, whose
                    // type field selects the handler.
                    NotificationMessage msg = Serializer.Deserialize<NotificationMessage>(ms);
        
                    if (msg != null)
                    {

                        MessageProcessor messageProcessor;

                        // For example, type button_notification maps to ProcessButtonNotification,
                        // while an unknown type is only logged.
                        if (processors.TryGetValue(msg.type, out messageProcessor))
                        {
                            messageProcessor(msg);
                        }
                        else
                        {
                            Garsatra.Logs.Logger.Instance.WriteMessageToLog("Notifications",  "Notification of unknown type has come. Type: " + msg.type);
                        }
                    }
                    else
                    {
                        Garsatra.Logs.Logger.Instance.WriteMessageToLog("NetNotificationsThreads.ProcessIncomingMessages", "Notification in NotificationMessage is null");
                    }
                }
            }
            catch (Exception ex)
            {
                Garsatra.Logs.Logger.Instance.WriteExceptionToLog("NetNotificationsThreads.ProcessIncomingMessages", ex);
            }
        }

        /// <summary>
        /// The notification carries only an inbox message id. The text and links are fetched from
        /// the server using the decrypted token and a language of russian for the RU setting,
        /// english otherwise.
        /// </summary>
        private static void ProcessNewInboxMessage(NotificationMessage message)
        {
            var parameters = ParseAllStringNotificationParameters(message.parameters.entries);
            string message_id = parameters[Param_InboxMessageId];

            Garsatra.Transport.StandardRequests.InboxRequest request = new Transport.StandardRequests.InboxRequest();


            Transport.ServerStandardAnswer answer = request.Send(Garsatra.AppSettings.DataProtector.Decrypt(Garsatra.AppSettings.SettingsManager.Instance.Token), message_id, Garsatra.AppSettings.SettingsManager.Instance.Language == AppSettings.Language.RU ? "russian" : "english");

            // On an unsuccessful answer nothing is shown and nothing is logged.
            if (answer.IsSucceded)
            {
                // The answer's parameters item must contain all four keys, or the indexers below
                // throw.
                var incomParam = answer.GetItemWithParsing<Dictionary<string, string>>("parameters");

                string image_url = incomParam[Param_ImageUrl];
                string title = incomParam[Param_Title];
                string action_url = incomParam[Param_ActionUrl];
                string description = incomParam[Param_Description];

                NotificationManager.Instance.ShowInboxMessage(image_url, title, description, action_url);
            }
            
        }

        private static void ProcessNotification(NotificationMessage message)
        {
            // All four keys are required. A missing one throws KeyNotFoundException, which
            // ProcessIncomingMessage catches, and the notification is not shown.
            var parameters = ParseAllStringNotificationParameters(message.parameters.entries);

            string image_url = parameters[Param_ImageUrl];
            string title = parameters[Param_Title];
            string description = parameters[Param_Description];
            string action_url = parameters[Param_ActionUrl];

            NotificationManager.Instance.ShowNotification(
                image_url,
                title,
                description,
                action_url);
        }

        private static void ProcessButtonNotification(NotificationMessage message)
        {
            var parameters = ParseAllStringNotificationParameters(message.parameters.entries);

            string image_url = parameters[Param_ImageUrl];
            string title = parameters[Param_Title];
            string description = parameters[Param_Description];
            string button_url = parameters[Param_ButtonUrl];
            // button_text is the only optional parameter and defaults to Click. button_url and the
            // four shared keys are required.
            string button_text = "Click";
            if (parameters.ContainsKey(Param_ButtonText))
            {
                button_text = parameters[Param_ButtonText];
            }
            string action_url = parameters[Param_ActionUrl];

            NotificationManager.Instance.ShowNotificationWithButton(
                image_url,
                title,
                description,
                action_url,
                button_text,
                button_url
                );
        }

        /// <summary>
        /// Builds a name-to-string map from the protobuf entries, using only string_value. When a
        /// name repeats, the last entry wins: title=A followed by title=B gives title=B.
        /// </summary>
        private static Dictionary<string, string> ParseAllStringNotificationParameters(List<MapEntry> entries)
        {
            var result = new Dictionary<string, string>();

            foreach (var entry in entries)
            {
                result[entry.name] = entry.string_value;
            }

            return result;
        }

        #endregion

        #region Authorization

        /// <summary>
        /// Sends subscription message and recieves answer
        /// </summary>
        /// <param name="stream">Connection stream</param>
        /// <returns>True if subscription was successfull</returns>
        private bool Subscribe(SslStream stream, string encryptedToken)
        {
            bool isSubscribed = false;
            int attempt = 0;

            NotificationSubscribeMessage subscribeMessage = new NotificationSubscribeMessage();

            // The token is decrypted here, so the plain token travels only inside the TLS stream.
            subscribeMessage.access_token = AppSettings.DataProtector.Decrypt(encryptedToken);

            // Any language other than RU is sent as ENGLISH.
            subscribeMessage.language = Garsatra.AppSettings.SettingsManager.Instance.Language == AppSettings.Language.RU ? ProtoLanguage.RUSSIAN : ProtoLanguage.ENGLISH;

            TransportWrapper<NotificationSubscribeMessage>.Send(MessageTypes.NotificationSubscribe, subscribeMessage, stream);

            NotificationSubsriptionStatusMessage subscribeAnswer = TransportWrapper<NotificationSubsriptionStatusMessage>.Receive(stream);
            // A null status is read again: the first read plus up to 19 retries makes 20 reads in
            // total before giving up with false. Only the first null is logged.
            while (object.Equals(subscribeAnswer, null))
            {
                if (attempt == 0)
                {
                    Logs.Logger.Instance.WriteMessageToLog("NetNotificationsThreads", "Null status has come !");
                }

                attempt++;
                if (attempt == 20)
                {
                    return false;
                }
                else
                {
                    subscribeAnswer = TransportWrapper<NotificationSubsriptionStatusMessage>.Receive(stream);
                }
            }

            // A non-null status alone decides the result, and the reader loop starts only when it
            // is true.
            isSubscribed = subscribeAnswer.is_succed;

            if (isSubscribed)
            {
                Garsatra.Logs.Logger.Instance.WriteMessageToLog("NetNotificationsThreads.Subscribe", "Subscribed to notifications");
            }
            else
            {
                Garsatra.Logs.Logger.Instance.WriteMessageToLog("NetNotificationsThreads.Subscribe", "NOT subscribed to notifications");
            }

            return isSubscribed;
        }

        #endregion

        #region Service threads

        /// <summary>
        /// Sends one ping at once, then one every 30 seconds. WaitOne returns true as soon as
        /// stopPing is set, which ends the loop.
        /// </summary>
        private void PingThreadProc(Object state)
        {
            try
            {
                Stream stream = (Stream)state;

                TransportWrapper<object>.SendPing(stream);

                while (!context.stopPing.WaitOne(MsecPingInterval, false))
                {
                    TransportWrapper<object>.SendPing(stream);
                }
            }
            catch (Exception ex)
            {
                // Any send failure ends this thread, and each new connection starts its own ping
                // thread.
                Garsatra.Logs.Logger.Instance.WriteExceptionToLog("NetNotifications.PingThreadProc", ex);
            }
        }

        private void WatchdogThreadProc(Object state)
        {
            try
            {
                // Checks every five minutes until stopPing is set. After a failure, a new
                // connection can therefore take up to five minutes plus the 1.5-second start
                // delay.
                while (!context.stopPing.WaitOne(MsecWatchdogInterval, false))
                {
                    if (!context.mainThread.IsAlive)
                    {
                        Garsatra.Logs.Logger.Instance.WriteMessageToLog("NetNotificationThreads.WatchdogthreadProc", "Notification watchdog: Main thread stopped");
                        // The replacement is stored back in the context, so the next check looks
                        // at the new thread.
                        context.mainThread = new Thread(MainThreadProc);
                        context.mainThread.IsBackground = true;
                        context.mainThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Garsatra.Logs.Logger.Instance.WriteExceptionToLog("NetNotifications.WatchdogThreadProc", ex);
            }
        }

        #endregion

        #region Private static

        private delegate void MessageProcessor(NotificationMessage message);

        /// <summary>
        /// Maps NotificationMessage.type to its handler. The table is static, shared by all
        /// instances and only read after type initialization.
        /// </summary>
        private static readonly Dictionary<string, MessageProcessor> processors = new Dictionary<string, MessageProcessor>() 
        {
            {"new_inbox_message", ProcessNewInboxMessage},
            {"notification", ProcessNotification},
            {"button_notification", ProcessButtonNotification}
        };


        //Constants

        const int MsecPingInterval = 30000;
        /// <summary>
        /// Both intervals are WaitOne timeouts in milliseconds; the ping interval is 30 seconds.
        /// </summary>
        const int MsecWatchdogInterval = 300000;//Aждем пять минут

        /// <summary>
        /// Key read by ProcessNewInboxMessage; the keys below name parameters of notifications and
        /// of the inbox answer.
        /// </summary>
        const string Param_InboxMessageId = "inbox_message_id";

        private const string Param_ImageUrl = "image_url";
        private const string Param_Title = "title";
        private const string Param_Description = "description";
        private const string Param_ActionUrl = "action_url";

        private const string Param_ButtonUrl = "button_url";
        private const string Param_ButtonText = "button_text";

        #endregion

        #region Private Members

        /// <summary>
        /// Stores all context which is used by threads. Needs for final destroy of all network machinery
        /// </summary>
        class ThreadsContext
        {
            /// <summary>
            /// One event serves both the ping and watchdog loops, so Stop ends both with a single
            /// Set. Nothing here resets it.
            /// </summary>
            public ManualResetEvent stopPing;//Probe whether we need to suspend pinging or not
            public Thread mainThread;
            /// <summary>
            /// Starts true and is cleared by Stop. The main read loop checks it only between
            /// messages.
            /// </summary>
            public bool doRun;

            public ThreadsContext()
            {
                stopPing = new ManualResetEvent(false);
                doRun = true;
            }
        }
        /// <summary>
        /// Created in the constructor and shared by the main, ping and watchdog threads.
        /// </summary>
        private ThreadsContext context;

        #endregion

        #endregion
    }
}
