/*
 * Sends one batch of buffered analytics events to the statistics endpoint on a thread-pool thread.
 * The constructor snapshots the events from an EventsHolder together with device and session
 * strings and a Unix timestamp. Send posts them as a form request, and if the server reports
 * failure or anything throws, Keep puts the snapshot back into that holder.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Web;

using Garsatra.Logs;
using Garsatra.Transport;

namespace Garsatra.Analytics
{
    public class MSAnalyticsHandler
    {
        private const int _timeout = 5000;

        private List<object> _events;
        private EventsHolder _holder;
        private string _device;
        private string _session;
        private int _time;
        private QueryXFormPostRequest request;

	    public MSAnalyticsHandler(EventsHolder events, string device, string session)
        {
            // The events are copied at construction. Events added to the holder later are not part
            // of this batch, and clearing the holder does not empty it. A batch that fails goes
            // back to the holder, to be sent with the next one.
            _events = new List<object>(events.ToList());
            _holder = events;
            _device = device;
            _session = session;
		    // The timestamp is taken when the handler is built, not when Send runs.
		    _time = MSIdentifiers.unixTime();
        }

        public void Send()
        {
            try
            {
                // Send returns as soon as the work is queued; success or failure shows only in the
                // log.
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    try
                    {
                        request = new QueryXFormPostRequest();
						// Arguments are a flat array of alternating names and values: device,
						// session, events, type fixed to "windows", and time.
						ServerStandardAnswer result = request.SendQuery("https://api.garsatra.example/stat", new object[] { "device", _device, "session", _session, "events", _events, "type", "windows", "time", _time });
                        if (result.IsSucceded)
                        {
                            Logger.Instance.WriteMessageToLog("MSAnalyticsHandler.Send", "Analytics sent");
                        }
                        else
                        {
                            Keep();
                            Logger.Instance.WriteMessageToLog("MSAnalyticsHandler.Send", "Analytics failed");
                        }
                    }
                    catch (Exception ex)
                    {
                        Keep();
                        Logger.Instance.WriteExceptionToLog("Analytics thread [ins]", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("MSAnalyticsHandler.start", ex);
            }
        }

        /// <summary>
        /// Appends after whatever was added to the holder meanwhile, so returned events follow
        /// newer ones in order.
        /// </summary>
        private void Keep()
        {
            foreach (var item in _events)
                _holder.Add(item);
        }
    }
}
