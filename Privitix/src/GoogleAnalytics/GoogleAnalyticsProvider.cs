/*
 * Holds a process-wide analytics object that starts as a no-op NullAnalytics and is replaced by a
 * started NET.GoogleAnalytics only when Start succeeds. Callers read it through the
 * GoogleAnalytics property, so they can report events whether or not startup worked. Failures in
 * Start and Stop are logged rather than thrown.
 */
using System;
using Garsatra.GoogleAnalytics.NET;
using Garsatra.Logs;

namespace Garsatra.GoogleAnalytics
{
    public class GoogleAnalyticsProvider
    {
        private static INETGoogleAnalytics ga = new NullAnalytics();

        public static IGoogleAnalytics GoogleAnalytics
        {
            get
            {
                return ga;
            }
        }

        public static void Start()
        {
            try
            {
                INETGoogleAnalytics analytics = new NET.GoogleAnalytics();
                analytics.Start();
                ga = analytics;
            }
            catch (Exception e)
            {
                Logger.Instance.WriteExceptionToLog("GoogleAnalyticsProvider.Start()", e);
            }
        }

        public static void Stop()
        {
            try
            {
                ga.Stop();
            }
            catch (Exception e)
            {
                Logger.Instance.WriteExceptionToLog("GoogleAnalyticsProvider.Stop()", e);
            }
        }
    }
}
