/*
 * Usage events are collected as small dictionaries in a shared EventsHolder, guarded by one lock
 * because events come from callers' threads while batches are taken from a timer thread. Start
 * records the run (and the install on a first run), stamps the date into the settings and starts
 * the timer. Each tick runs Send, which moves the pending events into an MSAnalyticsHandler and
 * clears the holder. Stop ends the timer and sends what remains once more. The public methods each
 * map one event name onto Add, giving flags as 1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Garsatra.AppSettings;
using Garsatra.GoogleAnalytics.NET;

namespace Garsatra.Analytics
{
    /// <summary>
    /// Keeps the usage events that AnalyticsCollector reports and, once started, posts them in
    /// batches to the statistics endpoint (MSAnalyticsHandler) every minute and on Stop.
    /// Each event is { name, time, parameters }; flags are sent as 1 or 0, like the collector's.
    /// </summary>
    public class MSAnalyticsManager
    {
        /// <summary>
        /// In milliseconds, used as both the first delay and the period, so the first batch goes
        /// out one minute after Start.
        /// </summary>
        private const int SendInterval = 60 * 1000;

        /// <summary>
        /// Created with the class, so the session id below is fixed for the whole process.
        /// </summary>
        private static readonly MSAnalyticsManager instance = new MSAnalyticsManager();

        /// <summary>
        /// Guards events: Add runs on callers' threads while Send runs on a pool thread or in Stop.
        /// </summary>
        private readonly object sync = new object();
        private readonly EventsHolder events = new EventsHolder();
        /// <summary>
        /// One session a run; the device is the install's id that Google Analytics keeps too.
        /// </summary>
        private readonly string session = MSIdentifiers.uuid();
        /// <summary>
        /// Null before Start and after Stop; Stop checks for null, so it can run even if Start
        /// never did.
        /// </summary>
        private Timer timer;

        public static MSAnalyticsManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Reports the run, and the install on the first one (no analytics date stored yet), and
        /// starts the periodic posts.
        /// </summary>
        public void Start()
        {
            if (string.IsNullOrEmpty(SettingsManager.Instance.AnalyticsLastDate))
                AnalyticsCollector.ApplicationStart("MSAnalyticsManager.Start");
            AnalyticsCollector.ApplicationRun("MSAnalyticsManager.Start");
            // Written only after the check above has read the empty value, and saved at once, so
            // the next start is counted as a run, not an install.
            SettingsManager.Instance.AnalyticsLastDate = DateTime.Today.ToString("yyyy-MM-dd");
            SettingsManager.Instance.Save();
            // Timer callbacks run on pool threads; Send takes the lock itself.
            timer = new Timer(Send, null, SendInterval, SendInterval);
        }

        /// <summary>
        /// Stops the timer and posts what is left.
        /// </summary>
        public void Stop()
        {
            // Disposing does not wait for a tick already running, so that Send may overlap the one
            // below; the lock keeps them from taking the same events.
            if (timer != null)
                timer.Dispose();
            timer = null;
            // Runs on the caller's thread, after the timer is gone.
            Send(null);
        }

        private void Send(object state)
        {
            MSAnalyticsHandler handler;
            // Building the handler and clearing the holder happen under one lock, and handler.Send
            // runs outside it, so Add never waits on the sending.
            lock (sync)
            {
                // An empty holder sends nothing and creates no handler.
                if (events.IsEmpty)
                    return;
                handler = new MSAnalyticsHandler(events, GoogleAnalyticsId.ClientId, session);
                events.Clear();
            }
            handler.Send();
        }

        /// <summary>
        /// Adds one event; keyValues are name, value pairs added to a copy of parameters.
        /// </summary>
        private void Add(string name, Dictionary<string, object> parameters = null, params object[] keyValues)
        {
            // A copy, so the caller's dictionary is left unchanged; a key in keyValues replaces a
            // same-named key from parameters.
            var all = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            // Pairs are read two at a time and an odd last item is ignored: imageSave(true, false)
            // gives by_default = 1 and from_editor = 0. Each key must be a string, or the cast
            // throws.
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
                all[(string)keyValues[i]] = keyValues[i + 1];
            var item = new Dictionary<string, object> { { "name", name }, { "time", MSIdentifiers.unixTime() } };
            // Left out when empty, so editorOpen yields only name and time.
            if (all.Count > 0)
                item["parameters"] = all;
            lock (sync)
                events.Add(item);
        }

        private static int Flag(bool value)
        {
            return value ? 1 : 0;
        }

        public void editorOpen() { Add("editorOpen"); }
        public void editorManualClose() { Add("editorManualClose"); }
        public void imageCopy(bool fromEditor) { Add("imageCopy", null, "from_editor", Flag(fromEditor)); }
        public void editorUndo(Dictionary<string, object> parameters) { Add("editorUndo", parameters); }
        public void editorUndoAll() { Add("editorUndoAll"); }
        public void editorShape(Dictionary<string, object> parameters) { Add("editorShape", parameters); }
        public void hotkeyActivated(string hotkey) { Add("hotkeyActivated", null, "hotkey", hotkey); }

        public void authLogout() { Add("authLogout"); }
        public void authLoginSuccess(Dictionary<string, object> parameters) { Add("authLoginSuccess", parameters); }
        public void authLoginFail(Dictionary<string, object> parameters, int errorCode, string errorDescription) { Add("authLoginFail", parameters, "error_code", errorCode, "error_description", errorDescription); }
        public void authForceClose() { Add("authForceClose"); }
        public void authLogin(Dictionary<string, object> parameters) { Add("authLogin", parameters); }

        public void screenshotCapture(string kind, Dictionary<string, object> parameters) { Add("screenshotCapture", parameters, "kind", kind); }
        public void screenshotCaptureSuccess(string kind, Dictionary<string, object> parameters) { Add("screenshotCaptureSuccess", parameters, "kind", kind); }
        public void screenshotCaptureCancel(string kind, Dictionary<string, object> parameters) { Add("screenshotCaptureCancel", parameters, "kind", kind); }

        public void imageSave(bool savedByDefault, bool fromEditor) { Add("imageSave", null, "by_default", Flag(savedByDefault), "from_editor", Flag(fromEditor)); }
        public void imageUploadSuccess(bool fromEditor) { Add("imageUploadSuccess", null, "from_editor", Flag(fromEditor)); }
        public void imageUploadFail(bool fromEditor, int errorCode, string errorDescription) { Add("imageUploadFail", null, "from_editor", Flag(fromEditor), "error_code", errorCode, "error_description", errorDescription); }
        public void ImportantExceptionRaised(string message) { Add("ImportantExceptionRaised", null, "message", message); }
        public void appInstall() { Add("appInstall"); }
        public void appRun() { Add("appRun"); }
        public void settingsFlush(string settings) { Add("settingsFlush", null, "settings", settings); }
        public void Print() { Add("Print"); }

        public void ScreencastStart() { Add("ScreencastStart"); }
        public void ScreencastFinished(int seconds) { Add("ScreencastFinished", null, "seconds", seconds); }
        public void WebcamControlOpen() { Add("WebcamControlOpen"); }
        public void WebcamControlClose() { Add("WebcamControlClose"); }
        public void WebcamPhotoAccepted() { Add("WebcamPhotoAccepted"); }
        public void WebcamPhotoCancel() { Add("WebcamPhotoCancel"); }
        public void RecordStart() { Add("RecordStart"); }
        public void RecordFinished(uint seconds) { Add("RecordFinished", null, "seconds", seconds); }
        public void YoutubeUpload(string link) { Add("YoutubeUpload", null, "link", link); }
        public void VideoLocallySaved() { Add("VideoLocallySaved"); }
    }
}
