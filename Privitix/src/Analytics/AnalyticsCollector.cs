/*
 * Static facade that turns application events (editor actions, hotkeys, logins, screenshots, image
 * save and upload, recording, settings) into calls on MSAnalyticsManager.Instance, most followed
 * by a line in Logger.Instance. Every method except EditorImageCopied takes the shared lockObject,
 * so calls into the manager from different threads run one at a time. Each body sits in a
 * try/catch that sends any exception to WriteExceptionToLog under a fixed "AnalyticsCollector.X"
 * source, so a failure inside the try does not reach the caller. Where the manager needs extra
 * data, the method packs it into a Dictionary<string, object> of string keys mapped to strings or
 * 0/1 integers.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;

using Garsatra.Logs;
using Garsatra.AppSettings;

namespace Garsatra.Analytics
{
    /*
     * All method calls do not affect on main functionality
     */
    public class AnalyticsCollector
    {
        /// <summary>
        /// One static lock shared by every locking method of this class, so only one of them at a
        /// time is inside MSAnalyticsManager or the logging after it; a slow manager call delays
        /// every other analytics event waiting here.
        /// </summary>
        static private object lockObject = new object();

        ////////////////////////////////////////////
        // EDITOR METHODS
        public static void EditorOpen(string method)
        {
            // The lock is taken outside the try, so the catch and its exception logging also run
            // while the lock is held.
            lock (lockObject)
            {
                try
                {
                    // The manager is notified before the log line is written; if editorOpen
                    // throws, the "Editor opened" message is skipped and only the exception is
                    // logged.
                    MSAnalyticsManager.Instance.editorOpen();
                    Logger.Instance.WriteMessageToLog(method, "Editor opened");
                }
                catch (Exception ex)
                {
                    // The source is a literal naming this method rather than the caller's method
                    // string, so exception entries point here and not at the caller.
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EditorOpen", ex);
                }
            }
        }

        /// <summary>
        /// method is the caller's name and becomes the source of the success log line, as in the
        /// other methods that take it.
        /// </summary>
        public static void EditorManuallyClosed(string method)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.editorManualClose();
                    Logger.Instance.WriteMessageToLog(method, "Editor manually closed");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EditorManuallyClosed", ex);
                }
            }
        }

        /// <summary>
        /// Runs without lockObject, so it can overlap with any other method of this class that is
        /// inside MSAnalyticsManager at the same time.
        /// </summary>
        public static void EditorImageCopied(string method)
        {
            // no need for sync
            try
            {
                MSAnalyticsManager.Instance.imageCopy(true);
                Logger.Instance.WriteMessageToLog(method, "The image is copied from the editor");
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EditorImageCopied", ex);
            }
        }


        /// <summary>
        /// Sends editorUndo the same "color" and "name" keys that EditorAddShape fills, but both as
        /// empty strings since no shape data is passed in; no log line is written on success.
        /// </summary>
        public static void EditorUndo(string method)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string, object>();
                    parameters["color"] = "";
                    parameters["name"] = "";
                    MSAnalyticsManager.Instance.editorUndo(parameters);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EditorUndo", ex);
                }
            }
        }

        /// <summary>
        /// Unlike EditorUndo, passes no parameter dictionary and writes an "Undo all" log line
        /// after the manager call.
        /// </summary>
        public static void EditorUndoAll(string method)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.editorUndoAll();
                    Logger.Instance.WriteMessageToLog(method, "Undo all");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EditorUndoAll", ex);
                }
            }
        }

        /// <summary>
        /// Reports a drawn shape with its name and its color as a six-digit uppercase hex RGB
        /// string.
        /// </summary>
        public static void EditorAddShape(string method, Color color, string name)
        {
            lock (lockObject)
            {
                try
                {
                    Dictionary<string, Object> parameters = new Dictionary<string, Object>();

                    // Set before the inner try so it is definitely assigned for the log line after
                    // that block, as the compiler requires.
                    string colorString = "";
                    try
                    {
                        // Each channel becomes two uppercase hex digits and alpha is dropped:
                        // R=255, G=128, B=0 gives "FF8000"; R=1, G=2, B=3 gives "010203".
                        colorString = String.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
                        parameters["color"] = colorString;
                    }
                    finally
                    {
                        // The finally stores name even if the color step throws; that exception
                        // still leaves this block and lands in the outer catch, so editorShape and
                        // the log line are then skipped.
                        parameters["name"] = name;
                    }
                    MSAnalyticsManager.Instance.editorShape(parameters);
                    Logger.Instance.WriteMessageToLog(method, "Added a shape: name = " + name + " color = " + colorString);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EditorAddShape", ex);
                }
            }
        }

        // HOTKEYS METHODS
        public static void EventCroppedHotkeyActivated(string method)
        {
            // The four hotkey methods differ only in the label given to hotkeyActivated: "cropped
            // shot", "fullscreen shot", "color copy" and "close crop".
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.hotkeyActivated("cropped shot");
                    Logger.Instance.WriteMessageToLog(method, "Cropped screenshot hot key activated");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EventCroppedHotkeyActivated", ex);
                }
            }
        }

        /// <summary>
        /// Same path as the cropped hotkey, under the "fullscreen shot" label.
        /// </summary>
        public static void EventFullscreenHotkeyActivated(string method)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.hotkeyActivated("fullscreen shot");
                    Logger.Instance.WriteMessageToLog(method, "Fulscreen shot hot key activated");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EventFullscreenHotkeyActivated", ex);
                }
            }
        }
        /// <summary>
        /// Reported through hotkeyActivated with the "color copy" label, though the log text
        /// describes it as a choice made in crop mode.
        /// </summary>
        public static void EventColorCopyHotkeyActivated(string method)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.hotkeyActivated("color copy");
                    Logger.Instance.WriteMessageToLog(method, "Color copy chosen in crop mode");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EventColorCopyHotkeyActivated", ex);
                }
            }
        }

        /// <summary>
        /// Uses the "close crop" hotkey label; CroppedShotCancelled reports a cancelled crop
        /// through screenshotCaptureCancel instead.
        /// </summary>
        public static void EventCropCloseHotkeyActivated(string method)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.hotkeyActivated("close crop");
                    Logger.Instance.WriteMessageToLog(method, "Crop closed");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.EventCropCloseHotkeyActivated", ex);
                }
            }
        }

        // LOGINS METHODS
        public static void Logout(string method)
        {
            // authLogout takes no arguments, unlike the login calls, which carry a "type" entry
            // naming the auth handler.
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.authLogout();
                    Logger.Instance.WriteMessageToLog(method, "Logging out");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.Logout", ex);
                }
            }
        }
        /// <summary>
        /// "MSFacebookAuthHandler" is the same type value sent by LoginViaFacebookPressed and
        /// LoginViaFacebookFailed, so all three Facebook login events carry one handler name.
        /// </summary>
        public static void LoginViaFacebookSuceeded(string method)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string, Object>{ { "type", "MSFacebookAuthHandler" }};
                    MSAnalyticsManager.Instance.authLoginSuccess(parameters);
                    Logger.Instance.WriteMessageToLog(method, "Successful login with Facebook");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.LoginViaFacebookSucceded", ex);
                }
            }
        }

        /// <summary>
        /// errorCode and errorDescription reach authLoginFail unchanged; only the description goes
        /// into the log line, so the code is seen only in the analytics event.
        /// </summary>
        public static void LoginViaFacebookFailed(string method, int errorCode, string errorDescription)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string, Object>{ { "type", "MSFacebookAuthHandler" }};
                    MSAnalyticsManager.Instance.authLoginFail(parameters, errorCode, errorDescription);
                    Logger.Instance.WriteMessageToLog(method, "Fail when facebook login: "+errorDescription);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.LoginViaFacebookFailed", ex);
                }
            }
        }

        /// <summary>
        /// API logins use "MSAuthentificationHandler" as the type, spelled the same in the Pressed,
        /// Succeeded and Failed methods; changing it in one place would give that event a different
        /// handler name from the other two.
        /// </summary>
        public static void LoginViaAPISucceeded(string method)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string, Object>{ { "type", "MSAuthentificationHandler" }};
                    MSAnalyticsManager.Instance.authLoginSuccess(parameters);
                    Logger.Instance.WriteMessageToLog(method, "Successful login with API");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.LoginViaAPISucceded", ex);
                }
            }
        }

        /// <summary>
        /// Mirror of LoginViaFacebookFailed for the API route: same authLoginFail call, different
        /// type value and log text.
        /// </summary>
        public static void LoginViaAPIFailed(string method, int errorCode, string errorDescription)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string, Object>{ { "type", "MSAuthentificationHandler" }};
                    MSAnalyticsManager.Instance.authLoginFail(parameters, errorCode, errorDescription);
                    Logger.Instance.WriteMessageToLog(method, "Fail when login with API: "+errorDescription);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.LoginViaAPIFailed", ex);
                }
            }
        }

        /// <summary>
        /// Reports the login window being closed through authForceClose, which takes no handler
        /// type.
        /// </summary>
        public static void AuthWindowManuallyClosed(string method)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.authForceClose();
                    Logger.Instance.WriteMessageToLog(method, "Login window closed");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.AuthWindowManuallyClosed", ex);
                }
            }
        }

        /// <summary>
        /// First of the three Facebook login events: authLogin with the handler type, sent before
        /// any success or failure is known.
        /// </summary>
        public static void LoginViaFacebookPressed(string method)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string , Object>{ { "type", "MSFacebookAuthHandler" }};
                    MSAnalyticsManager.Instance.authLogin(parameters);
                    Logger.Instance.WriteMessageToLog(method, "Login attempt with Facebook");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.LoginViafacebookPressed", ex);
                }
            }
        }

        /// <summary>
        /// API counterpart of LoginViaFacebookPressed, with the "MSAuthentificationHandler" type.
        /// </summary>
        public static void LoginViaAPIPressed(string method)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string , Object>{ { "type", "MSAuthentificationHandler" }};
                    MSAnalyticsManager.Instance.authLogin(parameters);
                    Logger.Instance.WriteMessageToLog(method, "Login attempt with API");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.LoginViaAPIPressed", ex);
                }
            }
        }

        // SCREENSHOT METHODS
        public static void StartCroppedScreenshot(string method, bool isRealTime)
        {
            // is_realtime is sent as an int, 1 for true and 0 for false; the start is tagged
            // "custom", while the success events use "crop" or "window".
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string , Object>{ { "is_realtime", isRealTime ? 1 : 0 }};
                    MSAnalyticsManager.Instance.screenshotCapture("custom", parameters);
                    Logger.Instance.WriteMessageToLog(method, "Starting cropped screenshot");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.StartCroppedScreenshot", ex);
                }
            }
        }

        /// <summary>
        /// size is a display string built from the two ints, e.g. 1920 and 1080 give "1920 x 1080";
        /// the values are not checked for zero or negatives.
        /// </summary>
        public static void CroppedShotOfAreaSucceded(string method, bool isRealTime, int pixelWidth, int pixelHeight)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string , Object>
                    {
                        { "is_realtime", isRealTime ? 1 : 0 },
                        { "size", String.Format("{0} x {1}", pixelWidth, pixelHeight)}
                    };
                    MSAnalyticsManager.Instance.screenshotCaptureSuccess("crop", parameters);
                    Logger.Instance.WriteMessageToLog(method, String.Format("Cropped screenshot of area done. Size is {0} x {1}", pixelWidth, pixelHeight));
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.CroppedShotOfAreaSucceded", ex);
                }
            }
        }

        /// <summary>
        /// Same payload as CroppedShotOfAreaSucceded, reported under the "window" type instead of
        /// "crop".
        /// </summary>
        public static void CroppedShotOfWindowSucceded(string method, bool isRealTime, int pixelWidth, int pixelHeight)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string , Object>
                    {
                        { "is_realtime", isRealTime ? 1 : 0 },
                        { "size", String.Format("{0} x {1}", pixelWidth, pixelHeight)}
                    };
                    MSAnalyticsManager.Instance.screenshotCaptureSuccess("window", parameters);
                    Logger.Instance.WriteMessageToLog(method, String.Format("Cropped screenshot of window done. Size is {0} x {1}", pixelWidth, pixelHeight));
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.CroppedShotOfWindowSucceded", ex);
                }
            }
        }

        /// <summary>
        /// Full-screen captures send only size, with no is_realtime entry, under the "fullscreen"
        /// type.
        /// </summary>
        public static void FullscreenShot(string method, int pixelWidth, int pixelHeight)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string , Object>
                    {
                        { "size", String.Format("{0} x {1}", pixelWidth, pixelHeight)}
                    };
                    MSAnalyticsManager.Instance.screenshotCaptureSuccess("fullscreen", parameters);
                    Logger.Instance.WriteMessageToLog(method, String.Format("Full screenshot made. Size = {0} x {1}", pixelWidth, pixelHeight));
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.FullscreenShot", ex);
                }

            }
        }

        /// <summary>
        /// Reports the cancel under the same "crop" type as a successful area capture, with
        /// is_realtime as 1 or 0; nothing is logged on success.
        /// </summary>
        public static void CroppedShotCancelled(string method, bool isRealTime)
        {
            lock (lockObject)
            {
                try
                {
                    var parameters = new Dictionary<string, Object>{ { "is_realtime", isRealTime ? 1 : 0 }};
                    MSAnalyticsManager.Instance.screenshotCaptureCancel("crop", parameters);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.CroppedShotCancelled", ex);
                }
            }
        }

        // IMAGE METHODS
        public static void ImageSavedInFile(string method, bool savedByDefault, bool fromEditor)
        {
            // Both flags go straight to imageSave; like EditorUndo and CroppedShotCancelled, no
            // log line is written on success.
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.imageSave(savedByDefault, fromEditor);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.ImageSavedInFile", ex);
                }
            }
        }

        /// <summary>
        /// fromEditor is the only data sent with an upload success; the log line does not include
        /// it.
        /// </summary>
        public static void ImageUploadSuccess(string method, bool fromEditor)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.imageUploadSuccess(fromEditor);
                    Logger.Instance.WriteMessageToLog(method, "Image has been successfully uploaded");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.ImageUploadSuccess", ex);
                }
            }
        }
        /// <summary>
        /// All three arguments reach imageUploadFail unchanged; the log line joins code and
        /// description by string concatenation, so a null description prints as empty text.
        /// </summary>
        public static void ImageUploadFail(string method, bool fromEditor, int errorCode, string errorDescription)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.imageUploadFail(fromEditor, errorCode, errorDescription);
                    Logger.Instance.WriteMessageToLog(method, "Upload failed with code: " + errorCode + " and description " + errorDescription);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.ImageUploadFail", ex);
                }
            }
        }

        // EXCEPTIONS METHODS
        public static void ImportantException(string method, string message)
        {
            // Only message is forwarded to ImportantExceptionRaised and nothing is logged on
            // success, so any log record of the original exception has to come from the caller.
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.ImportantExceptionRaised(message);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.ImportantException", ex);
                }
            }
        }

        // APPLICATION METHODS
        public static void ApplicationStart(string method)
        {
            // Sent as appInstall and logged as the first start, separate from the appRun event of
            // ApplicationRun; the log line adds the .NET Framework version from SystemInfoHelper.
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.appInstall();
                    Logger.Instance.WriteMessageToLog(method, "Application first start. (.NET Version: " + Helpers.SystemInfoHelper.GetNetFrameworkVersion() + ")");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.ApplicationStart", ex);
                }
            }
        }

        /// <summary>
        /// The log line reads DLLVersion and EXEVersion from ApplicationManager.instance; if either
        /// lookup throws, appRun has already been sent and only the exception is logged.
        /// </summary>
        public static void ApplicationRun(string method)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.appRun();
                    Logger.Instance.WriteMessageToLog(method, "Application start. (.NET Version: " + Helpers.SystemInfoHelper.GetNetFrameworkVersion() + ", Library version: " + ApplicationManager.instance.DLLVersion.ToString() + ", EXE version: " + ApplicationManager.instance.EXEVersion.ToString() + ")");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.ApplicationRun", ex);
                }
            }
        }

        /// <summary>
        /// Serializes current SettingsManager values into one text block, sends it through
        /// settingsFlush and logs the same text.
        /// </summary>
        public static void FlushSettings(string method)
        {
            lock (lockObject)
            {
                try
                {
                    var sb = new System.Text.StringBuilder();
                    // The block starts and ends with "|||" and each entry ends in "\n"; entries
                    // are "Key::value" except the first, which is written as "Save Directory:
                    // value".
                    sb.Append("|||");
                    sb.AppendFormat("Save Directory: {0}\n", SettingsManager.Instance.AlwaysSaveFolder);
                    sb.AppendFormat("AfterShot::{0}\n", SettingsManager.Instance.IndexAfterScreenshot);
                    sb.AppendFormat("AfterUploadIndex::{0}\n", SettingsManager.Instance.CopyLinkIndex);
                    // Booleans are written as 1 or 0, e.g. CheckOpenInBrowser set to true gives
                    // "AfterUploadOpenBrowser::1".
                    sb.AppendFormat("AfterUploadOpenBrowser::{0}\n", SettingsManager.Instance.CheckOpenInBrowser ? 1 : 0);
                    // Fixed text, so this entry reads 0 whatever the settings hold.
                    sb.Append("nRealTimeCrop::0\n");
                    sb.AppendFormat("SaveAlways::{0}\n", SettingsManager.Instance.CheckAlwaysSaveToFolder ? 1 : 0);
                    sb.AppendFormat("JPEGQuality::{0}\n", SettingsManager.Instance.JpegQuality);
                    sb.AppendFormat("HotKeyFullScreen::{0}\n", SettingsManager.Instance.FullscreenHotKeyName);
                    sb.AppendFormat("HotKeyCroppedScreen::{0}\n", SettingsManager.Instance.CropHotKeyName);
                    sb.Append("|||");

                    // Example: the result begins "|||Save Directory:
                    // <folder>\nAfterShot::<index>\n" and ends "HotKeyCroppedScreen::<name>\n|||".
                    string parameters = sb.ToString();
                    MSAnalyticsManager.Instance.settingsFlush(parameters);
                    Logger.Instance.WriteMessageToLog(method, "Saved settings: " + parameters);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.FlushSettings", ex);
                }
            }
        }

        // OTHER METHODS
        public static void Print()
        {
            // Print and the methods after it take no caller name and log under their own fixed
            // "AnalyticsCollector.X" source instead.
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.Print();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.Print", "Print");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.Print", ex);
                }
            }
        }
        /// <summary>
        /// Paired with CastEnd, which reports the duration in seconds.
        /// </summary>
        public static void CastStart()
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.ScreencastStart();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.CastStart", "Casting started");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.CastStart", ex);
                }
            }
        }
        /// <summary>
        /// seconds is an int passed unchanged to ScreencastFinished; the log line does not include
        /// it.
        /// </summary>
        public static void CastEnd(int seconds)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.ScreencastFinished(seconds);
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.CastEnd", "Casting finished");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.CastEnd", ex);
                }
            }
        }
        /// <summary>
        /// WebcamOpen and WebcamClose report the webcam control through WebcamControlOpen and
        /// WebcamControlClose.
        /// </summary>
        public static void WebcamOpen()
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.WebcamControlOpen();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.WebcamOpen", "Webcam opened");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.WebcamOpen", ex);
                }
            }
        }
        /// <summary>
        /// Closing counterpart of WebcamOpen, logged as "Webcam closed".
        /// </summary>
        public static void WebcamClose()
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.WebcamControlClose();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.WebcamClose", "Webcam closed");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.WebcamClose", ex);
                }
            }
        }
        /// <summary>
        /// WebcamPhotoAccepted and WebcamPhotoCancel map one to one onto the manager methods of the
        /// same names.
        /// </summary>
        public static void WebcamPhotoAccepted()
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.WebcamPhotoAccepted();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.WebcamPhotoAccepted", "Photo accepted");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.WebcamPhotoAccepted", ex);
                }
            }
        }
        public static void WebcamPhotoCancel()
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.WebcamPhotoCancel();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.WebcamPhotoCancel", "Photo cancel");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.WebcamPhotoCancel", ex);
                }
            }
        }
        /// <summary>
        /// Pairs with RecordFinished, which reports a length in seconds.
        /// </summary>
        public static void RecordStart()
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.RecordStart();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.RecordStart", "Record start");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.RecordStart", ex);
                }
            }
        }
        /// <summary>
        /// Takes seconds as uint, unlike CastEnd's int, so a negative duration cannot be passed;
        /// the value is not logged.
        /// </summary>
        public static void RecordFinished(uint seconds)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.RecordFinished(seconds);
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.RecordFinished", "Record finished");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.RecordFinished", ex);
                }
            }
        }
        /// <summary>
        /// The link goes to the manager only; the log line is the fixed text "Youtube upload".
        /// </summary>
        public static void YoutubeUpload(string link)
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.YoutubeUpload(link);
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.YoutubeUpload", "Youtube upload");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.YoutubeUpload", ex);
                }
            }
        }
        /// <summary>
        /// Takes no arguments and calls VideoLocallySaved with none.
        /// </summary>
        public static void VideoLocallySaved()
        {
            lock (lockObject)
            {
                try
                {
                    MSAnalyticsManager.Instance.VideoLocallySaved();
                    Logger.Instance.WriteMessageToLog("AnalyticsCollector.VideoLocallySaved", "Video locally saved");
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("AnalyticsCollector.VideoLocallySaved", ex);
                }
            }
        }
    }
}
