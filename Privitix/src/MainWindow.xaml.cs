/*
 * Sets up a hidden main window that the rest of the application uses as its anchor for the native
 * handle, hotkeys and cross-thread calls. The constructor hands the window to several managers and
 * creates and hides a zero-sized borderless window so a native handle exists. It then saves that
 * handle, registers the hotkeys enabled in settings, records the screen scale factors and finally
 * starts the application manager. When the handle is created, OnSourceInitialized attaches a
 * message server to it. Run lets other threads execute work on the window's dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace Garsatra
{
    #region dnd events

    /// <summary>
    /// Carries the paths of dropped files and a screen point; the path sequence is stored as
    /// passed, not copied.
    /// </summary>
    public class DroppedFilesEventArgs : EventArgs
    {
        IEnumerable<string> filePaths;
        System.Windows.Point basePoint;
        public DroppedFilesEventArgs(IEnumerable<string> filePaths, System.Windows.Point scrBase)
        {
            this.filePaths = filePaths;
            basePoint = scrBase;
        }

        public System.Windows.Point ScreenBasePoint
        {
            get
            {
                return basePoint;
            }
        }

        public IEnumerable<string> FilePaths
        {
            get
            {
                return filePaths;
            }
        }
    }

    #endregion 
    
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IRunInMainThread
    {
        System.Windows.Interop.WindowInteropHelper windowHelper;
        AppDataExchange.MessageServer server;

        /// <summary>
        /// Valid only once the constructor has assigned windowHelper.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return windowHelper.Handle;
            }
        }

        public MainWindow()
        {
            // Each of these managers keeps a reference to this instance, set before RegisterKeys
            // and ApplicationManager.start run below.
            WindowsManager.ApplicationMainWindow = this;

            AppSettings.KeyManager.ApplicationWindow = this;

            ApplicationManager.instance.Window = this;
            Commands.MainCommand.ApplicationMainWindow = this;
            SystemTools.ClipboardHelper.mainWindow = this;

            InitializeComponent();

            Width = 0;
            Height = 0;

            Top = 0;
            Left = 0;
            
            ResizeMode = System.Windows.ResizeMode.NoResize;
            WindowStyle = System.Windows.WindowStyle.None;
            ShowInTaskbar = false;
            // Showing and at once hiding creates the native window, which the handle,
            // OnSourceInitialized and PresentationSource.FromVisual below depend on. The zero
            // size, missing border and missing taskbar entry keep it out of sight.
            Show();
            Hide();

            windowHelper = new System.Windows.Interop.WindowInteropHelper(this);

            // The handle is narrowed to int before it is saved.
            AppDataExchange.MainWindowManager.SaveMainWindwHandle((int)windowHelper.Handle);

            RegisterKeys();

            // TransformToDevice maps device-independent units to physical pixels; at 144 DPI both
            // M11 and M22 are 1.5, so 100 units become 150 pixels.
            System.Windows.Media.Matrix m = System.Windows.PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            try 
            { 
                Garsatra.Measure.MeasuresProvider.XfromUnitsToPixelsFactor = m.M11;
                Garsatra.Measure.MeasuresProvider.YfromUnitsToPixelsFactor = m.M22;
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("MainWindow[Constructor]", ex);
            }

            // Started last, after the handle, hotkeys and scale factors are in place.
            ApplicationManager.instance.start();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
             base.OnSourceInitialized(e);         
             // Runs during the Show call in the constructor, when the native window is first
             // created, so the server exists before the handle is saved.
             server = new AppDataExchange.MessageServer(this);
        }

        /// <summary>
        /// Registers one global hotkey per action whose setting is enabled, taking its modifier and
        /// key from settings; disabled actions are skipped.
        /// </summary>
        private void RegisterKeys()
        {
            if(AppSettings.SettingsManager.Instance.CropIsKeyEnabled)
                AppSettings.KeyManager.RegisterKey((int)AppSettings.HotKey.KeyCrop, AppSettings.SettingsManager.Instance.CropModifier, AppSettings.SettingsManager.Instance.CropKey, ApplicationManager.ActionCrop_Key);
            if (AppSettings.SettingsManager.Instance.FullscreenIsKeyEnabled)
                AppSettings.KeyManager.RegisterKey((int)AppSettings.HotKey.KeyFullscreen, AppSettings.SettingsManager.Instance.FullscreenModifier, AppSettings.SettingsManager.Instance.FullscreenKey, ApplicationManager.ActionFullscreen_Key);
            if (AppSettings.SettingsManager.Instance.CropNUploadIsKeyEnabled)
                AppSettings.KeyManager.RegisterKey((int)AppSettings.HotKey.KeyCropNUpload, AppSettings.SettingsManager.Instance.CropNUploadModifier, AppSettings.SettingsManager.Instance.CropNUploadKey, ApplicationManager.ActionCropNUpload_Key);
            if (AppSettings.SettingsManager.Instance.ShowEditorIsKeyEnabled)
                AppSettings.KeyManager.RegisterKey((int)AppSettings.HotKey.KeyOpenEditor, AppSettings.SettingsManager.Instance.ShowEditorModifier, AppSettings.SettingsManager.Instance.ShowEditorKey, ApplicationManager.instance.ActionShowGarsatraEditor_Key);
            if (AppSettings.SettingsManager.Instance.DropzoneIsKeyEnabled)
                AppSettings.KeyManager.RegisterKey((int)AppSettings.HotKey.KeyDropzone, AppSettings.SettingsManager.Instance.DropzoneModifier, AppSettings.SettingsManager.Instance.DropzoneKey, ApplicationManager.instance.ActionShowHideDropZone_Key);
            if (AppSettings.SettingsManager.Instance.Fullscreen10IsKeyEnabled)
                AppSettings.KeyManager.RegisterKey((int)AppSettings.HotKey.KeyFullscreen10, AppSettings.SettingsManager.Instance.Fullscreen10Modifier, AppSettings.SettingsManager.Instance.Fullscreen10Key, ApplicationManager.instance.ActionFullscreenAfter10seconds_Key);
            if (AppSettings.SettingsManager.Instance.FrozenIsKeyEnabled)
                AppSettings.KeyManager.RegisterKey((int)AppSettings.HotKey.KeyFrozenCropped, AppSettings.SettingsManager.Instance.FrozenModifier, AppSettings.SettingsManager.Instance.FrozenKey, ApplicationManager.ActionFrozenCrop_Key);
        }

        #region IRunInMainThread Members

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the caller waits until method has finished on the
        /// window's thread. Exceptions from method are logged there and not passed back, and the
        /// outer catch logs failures of the dispatch itself.
        /// </summary>
        public void Run(MainThreadMethod method)
        {
            try
            {
                // The object parameter is unused; null is passed for it.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<object>(f =>
                    {
                        try
                        {
                            method();
                        }
                        catch (Exception ex)
                        {
                            Logs.Logger.Instance.WriteExceptionToLog("MainWindow.RunInMainThread", ex);
                        }
                    })
                    , null);
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("MainWindow.Run", ex);
            }
        }

        #endregion
    }
}
