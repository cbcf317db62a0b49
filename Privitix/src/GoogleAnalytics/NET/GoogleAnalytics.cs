using System;
using System.Collections.Generic;
using System.Threading;
using Garsatra.Logs;
using Garsatra.Transport;

namespace Garsatra.GoogleAnalytics.NET
{
    /// <summary>
    /// The Google Analytics channel: each event is kept in the "ga" file (GoogleAnalyticsFile)
    /// until it has been posted, as a Measurement Protocol event hit with the install's client id,
    /// to Properties.Settings.GoogleAnalyticsAddress. Kept events go out at Start and every minute;
    /// a failed post leaves them for the next try, in this run or the next.
    /// </summary>
    public class GoogleAnalytics : INETGoogleAnalytics
    {
        private const int SendInterval = 60 * 1000;

        private readonly object sync = new object();
        private readonly object sending = new object();
        private readonly List<GoogleAnalyticsItem> items = new List<GoogleAnalyticsItem>();
        private string address;
        private Timer timer;

        /// <summary>
        /// Throws when no address is set, so the provider keeps its do-nothing channel.
        /// </summary>
        public void Start()
        {
            address = Properties.Settings.Default.GoogleAnalyticsAddress;
            if (string.IsNullOrEmpty(address))
                throw new InvalidOperationException("No Google Analytics address is set");
            GoogleAnalyticsItem[] kept = GoogleAnalyticsFile.ReadFromFile();
            lock (sync)
            {
                if (kept != null)
                    items.InsertRange(0, kept);
            }
            timer = new Timer(Send, null, 0, SendInterval);
        }

        /// <summary>
        /// Stops sending; what is not sent stays in the file.
        /// </summary>
        public void Stop()
        {
            if (timer != null)
                timer.Dispose();
            timer = null;
        }

        public void AppendToAnalytics(string category, string action, string label)
        {
            lock (sync)
            {
                items.Add(new GoogleAnalyticsItem(category, action, label));
                GoogleAnalyticsFile.SaveToFile(items.ToArray());
            }
        }

        /// <summary>
        /// Posts the kept items in order and drops those sent; the first failure ends the round.
        /// </summary>
        private void Send(object state)
        {
            if (!Monitor.TryEnter(sending))
                return;
            try
            {
                GoogleAnalyticsItem[] pending;
                lock (sync)
                    pending = items.ToArray();
                int sent = 0;
                try
                {
                    foreach (GoogleAnalyticsItem item in pending)
                    {
                        new SimplePostRequest().SendQuery(address, "v", "1", "t", "event", "cid", GoogleAnalyticsId.ClientId,
                            "ec", item.category, "ea", item.action, "el", item.label ?? "");
                        sent++;
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.WriteExceptionToLog("GoogleAnalytics.Send", e);
                }
                if (sent > 0)
                {
                    lock (sync)
                    {
                        items.RemoveRange(0, sent);
                        GoogleAnalyticsFile.SaveToFile(items.ToArray());
                    }
                }
            }
            finally
            {
                Monitor.Exit(sending);
            }
        }
    }
}
