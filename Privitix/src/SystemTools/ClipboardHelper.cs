/*
 * Writes text or an image to the Windows clipboard on the UI thread, making up to three attempts
 * because clipboard calls can throw. Both methods return true on success and log instead of
 * throwing on failure. SetText marshals its work through mainWindow's dispatcher, so that field
 * must be assigned before SetText is called. SetImage goes through MainCommand.ExecuteInMainThread
 * instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Garsatra.Commands;
using Garsatra.Logs;

namespace Garsatra.SystemTools
{
    public class ClipboardHelper
    {
        /// <summary>
        /// Static and shared by all callers. SetText dereferences it, so while it is null the
        /// resulting exception ends in the outer catch, which logs it and returns false.
        /// </summary>
        public static Window mainWindow = null;

        public static bool SetText(string text)
        {
            var result = false;
            var attempts = 3;
            try
            {
                // Stops on the first success or after three passes. The result flag is set inside
                // the lambda, and Invoke runs that lambda synchronously, so the flag is already
                // updated when the loop condition is checked.
                while (attempts>0 && !result) 
                {
                    attempts--;
                    mainWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action<object>((q) =>
                    {
                        try
                        {
                            Clipboard.Clear();
                            Clipboard.SetText(text);
                            result = true;
                        }
                        catch
                        {
                            // Any exception type leads to another attempt after a 100 ms pause,
                            // and that pause runs on the UI thread.
                            Thread.Sleep(100);
                        }
                    }
                    ), null);                    
                }
                if (result == false) Logger.Instance.WriteMessageToLog("ClipboardHelper.SetText", "Unable to write into clipboard");
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ClipboardHelper.SetText", ex);
            }
            return result;
        }

        public static bool SetImage(BitmapSource picture)
        {
            var result = false;
            var attempts = 3;
            try
            {
                while (attempts > 0 && !result)
                {
                    attempts--;
                    MainCommand.ExecuteInMainThread(() =>
                    {
                        try
                        {
                            Clipboard.Clear();
                            Clipboard.SetImage(picture);
                            result = true;
                        }
                        catch (COMException)
                        {
                            // Only COMException triggers a retry, after a 300 ms pause. Other
                            // exception types are not caught inside the lambda.
                            Thread.Sleep(300);
                        }
                    }
                    );                    
                }
                if (result == false) Logger.Instance.WriteMessageToLog("ClipboardHelper.SetImage", "Unable to write into clipboard");
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ClipboardHelper.SetImage", ex);
            }
            return result;
        }
    }
}
