/*
 * Code-behind for the drawing window. It routes mouse, key and wheel input to the editor
 * controller or its EditorWindow, and fills the folder list from a LoadFoldersCommand, reloading
 * it whenever the login setting changes. Each scrollbar shows when the pointer enters a 50-pixel
 * strip along the right or bottom edge and fades out after three idle seconds, and showing one
 * starts hiding the other. A Win32 hook installed by WatchTilt turns horizontal wheel tilt into
 * bottom-scroll movement, and sharing from the folder list starts an upload through EditorWindow.
 * Closing is refused unless ForceClosing has been set.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Editor.Controller;
using Garsatra.Editor.View.Components;
using Garsatra.Logs;
using System.Windows.Interop;

namespace Garsatra.Editor.View
{
    public partial class DrawingWindow : Window
    {
        EditorController controller;
        EditorWindow editorWindow;
        HintManager hintManager;

        /// <summary>
        /// When true, a later change of the login setting also opens the share group in the editor
        /// window.
        /// </summary>
        public bool IntendShare;

        // constructor
        public DrawingWindow(EditorController theController, EditorWindow window)
        {
            controller = theController;
            // The controller becomes the DataContext before InitializeComponent, so XAML bindings
            // resolve against it as they load.
            this.DataContext = controller;
            editorWindow = window;
            
            InitializeComponent();

            // The hint manager reaches the hint popup only through these three callbacks.
            hintManager = new HintManager(SetHintContent, ShowHint, HideHint);

            InitBottomTimer();
            InitRightTimer();

            // This subscription is removed only on a forced close in Window_Closing.
            SettingsManager.Instance.PropertyChanged += Handle_SettingsChanged;
            LoadFolders();
        }

        private void Handle_SettingsChanged(Object sender, PropertyChangedEventArgs ea)
        {
            if (ea.PropertyName == "IsLoggedIn")
            {
                // Any change to IsLoggedIn fetches the folder list again; other settings are
                // ignored.
                LoadFolders();

                if (IntendShare == true)
                    editorWindow.ShowShareGroup();
            }
        }

        private void LoadFolders()
        {
            var command = new LoadFoldersCommand();
            // Each call creates a new command with its own subscription; the list is filled only
            // when that command raises CommandFinished.
            command.CommandFinished += Handle_LoadCommandFinished;
            command.Execute();
        }

        void Handle_LoadCommandFinished(object sender, CommandFinishedEventArgs e)
        {
            try
            {
                // If e is not a LoadFoldersEnd, args is null and the assignment inside the
                // delegate throws; Dispatcher.Invoke rethrows it here, where it is logged.
                var args = e as LoadFoldersEnd;
                // fList is a UI element, so the assignment runs on the window's dispatcher, and
                // Invoke waits for it to finish.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action<object>)delegate(object obj)
                {
                    this.fList.Folders = args.folders;
                }, null);
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("DrawingWindow", exc);
            }
        }

        /// <summary>
        /// All three hint callbacks swallow every exception, so a failed popup update never reaches
        /// the hint manager.
        /// </summary>
        private void SetHintContent(String title, String text, double left) 
        {
            try
            {
                this.hintPopup.Title = title;
                this.hintPopup.Description = text;
                Canvas.SetLeft(this.hintPopup, left);
            }
            catch
            { }
        }

        private void ShowHint()
        {
            try
            {
                this.hintPopup.Visibility = Visibility.Visible;
            }
            catch
            { }
        }

        private void HideHint()
        {
            try
            {
                this.hintPopup.Visibility = Visibility.Hidden;
            }
            catch
            { }
        }

        public void SetScrolls()
        {
            projector.SetScrolls(bottomScroll, rightScroll);
        }
        
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Positions are taken relative to projector.frame, so the controller receives frame
            // coordinates rather than window ones.
            controller.MouseMove(e.GetPosition(projector.frame));
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var left = e.LeftButton == MouseButtonState.Pressed;
            var right = e.RightButton == MouseButtonState.Pressed;

            // Both button states are passed as flags, so a press with left and right held reports
            // both.
            controller.MouseDown(e.GetPosition(projector.frame), projector, left, right);

            // Marking the event handled makes later handlers that are not registered for handled
            // events skip it.
            e.Handled = true;
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            controller.MouseUp(e.GetPosition(projector.frame), projector);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            editorWindow.ProcessKey(e);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Unless ForceClosing is set, every close request is cancelled and the window stays
            // open.
            if (ForceClosing == false)
            {
                e.Cancel = true;
                return;
            }
            else
            {
                // Only a forced close detaches the settings handler; otherwise it keeps reloading
                // folders.
                SettingsManager.Instance.PropertyChanged -= Handle_SettingsChanged;
            }
        }

        /// <summary>
        /// Any caller can set the flag, but only this class and its subclasses can read it.
        /// </summary>
        public Boolean ForceClosing
        { protected get; set; }

        private void Handle_CustomColorButtonClick(object sender, EventArgs e)
        {
            // The sender must be an MSEditorDefinedColorButton; with any other sender the as-cast
            // gives null and reading Color throws.
            var color = (sender as Garsatra.Editor.View.Buttons.MSEditorDefinedColorButton).Color;
            controller.SetColor(color);
        }

        private void Handle_ColorDialogButtonClick(object sender, EventArgs e)
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            var current = editorWindow.btnColorChooser.ShapeColor;
            // The dialog is seeded with only the current color's red, green and blue, so it opens
            // with a fully opaque color.
            dialog.Color = System.Drawing.Color.FromArgb(current.R, current.G, current.B);
            dialog.FullOpen = true;
            
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
            {
                var color = System.Windows.Media.Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                controller.SetColor(color);
            }
            // Focus is requested back on this window after the modal dialog closes, whether or not
            // a color was chosen.
            this.Focus();
        }

        private void Handle_SolidClick(object sender, EventArgs e)
        {
            controller.SetSolid();
        }

        private void Handle_DashedClick(object sender, EventArgs e)
        {
            controller.SetDashed();
        }
        
        // Scroll Bottom AutoHideShow
        private Boolean bottomScrollShown = false;
        /// <summary>
        /// Idle time before an auto-shown scrollbar hides: three seconds.
        /// </summary>
        private readonly TimeSpan scrollTimerSpan = new TimeSpan(0, 0, 3);
        private readonly TimeSpan scrollShowHideSpan = new TimeSpan(3000000);
        /// <summary>
        /// Fade step interval: 300000 ticks is 30 ms. Opacity falls by 0.1 per tick, so a full fade
        /// takes about ten ticks, roughly 300 ms.
        /// </summary>
        private readonly TimeSpan scrollHideAnimationSpan = new TimeSpan(300000);

        private DispatcherTimer timerForBottom = new DispatcherTimer();
        private void bottomScrollPanel_MouseEnter()
        {
            // The bottom scrollbar's Tag text acts as its enable flag: only text that parses as
            // true shows the bar and starts the idle timer, and a Tag that is not boolean text
            // makes Boolean.Parse throw.
            var vis = Boolean.Parse(this.bottomScroll.Tag.ToString());
            if (vis == true)
            {
                ShowBottomScroll();
                timerForBottom.Start();
            }
        }
        private void bottomScrollPanel_MouseLeave()
        {
            // Leaving the strip starts the fade at once and stops the idle timer, which then has
            // nothing left to hide.
            HideBottomScroll();
            timerForBottom.Stop();
        }
        private void InitBottomTimer()
        {
            timerForBottom.Interval = scrollTimerSpan;
            timerForBottom.Tick += timerForBottom_Tick;
            animationTimerForBottom.Interval = scrollHideAnimationSpan;
            animationTimerForBottom.Tick += animationTimerForBottom_Tick;
        }
        private DispatcherTimer animationTimerForBottom = new DispatcherTimer();
        void animationTimerForBottom_Tick(object sender, EventArgs e)
        {
            // Each tick lowers opacity by 0.1; at or below zero the bar is collapsed and the fade
            // timer stops itself.
            var ops = this.bottomScroll.Opacity - 0.1;
            if (ops <= 0)
            {
                this.bottomScroll.Opacity = 0;
                this.bottomScroll.Visibility = System.Windows.Visibility.Collapsed;
                animationTimerForBottom.Stop();
            }
            else
                this.bottomScroll.Opacity = ops;
        }
        private void timerForBottom_Tick(object sender, EventArgs e)
        {
            // The idle timer stops itself before starting the fade, so it fires once per start.
            timerForBottom.Stop();
            HideBottomScroll();
        }
        private void ShowBottomScroll()
        {
            // Showing the bottom bar first starts fading the right one.
            HideRightScroll();
            // The flag keeps repeated calls from resetting opacity and visibility while the bar is
            // already shown.
            if (bottomScrollShown == false)
            {
                bottomScrollShown = true;
                this.bottomScroll.Opacity = 1;
                this.bottomScroll.Visibility = System.Windows.Visibility.Visible;
            }
        }
        private void HideBottomScroll()
        {
            // Only a shown bar starts a fade, and the flag is cleared at once, before the fade
            // ends.
            if (bottomScrollShown == true)
            {
                bottomScrollShown = false;
                AnimateHideBottom();
            }
        }

        void bottomScroll_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Stop followed by Start restarts the interval, so each move over the bar pushes the
            // hide back another three seconds.
            timerForBottom.Stop();
            timerForBottom.Start();
        }
        void AnimateHideBottom()
        {
            animationTimerForBottom.Start();
        }

        // Scroll Right AutoHideShow
        private Boolean rightScrollShown = false;
        private DispatcherTimer timerForRight = new DispatcherTimer();
        void animationTimerForRight_Tick(object sender, EventArgs e)
        {
            // Same fade as the bottom bar: opacity drops by 0.1 per 30 ms tick until the bar
            // collapses.
            var ops = this.rightScroll.Opacity - 0.1;
            if (ops <= 0)
            {
                this.rightScroll.Opacity = 0;
                this.rightScroll.Visibility = System.Windows.Visibility.Collapsed;
                animationTimerForRight.Stop();
            }
            else
                this.rightScroll.Opacity = ops;
        }
        private void rightScrollPanel_MouseEnter()
        {
            // Same enable rule as the bottom bar: the right scrollbar's Tag text must parse as
            // true.
            var vis = Boolean.Parse(this.rightScroll.Tag.ToString());
            if (vis == true)
            {
                ShowRightScroll();
                timerForRight.Start();
            }
        }
        private void rightScrollPanel_MouseLeave()
        {
            HideRightScroll();
            timerForRight.Stop();
        }
        private void InitRightTimer()
        {
            timerForRight.Interval = scrollTimerSpan;
            timerForRight.Tick += timerForRight_Tick;
            animationTimerForRight.Interval = scrollHideAnimationSpan;
            animationTimerForRight.Tick += animationTimerForRight_Tick;
        }
        private DispatcherTimer animationTimerForRight = new DispatcherTimer();
        private void timerForRight_Tick(object sender, EventArgs e)
        {
            timerForRight.Stop();
            HideRightScroll();
        }
        private void ShowRightScroll()
        {
            // Mirrors ShowBottomScroll: the bottom bar starts fading before the right one shows.
            HideBottomScroll();
            if (rightScrollShown == false)
            {
                rightScrollShown = true;
                this.rightScroll.Opacity = 1;
                this.rightScroll.Visibility = System.Windows.Visibility.Visible;
            }
        }
        private void HideRightScroll()
        {
            if (rightScrollShown == true)
            {
                rightScrollShown = false;
                AnimateHideRight();
            }
        }

        void rightScroll_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            timerForRight.Stop();
            timerForRight.Start();
        }

        void AnimateHideRight()
        {
            animationTimerForRight.Start();
        }


        // autohide scrolls
        private Boolean isMouseOverRightPanel;
        /// <summary>
        /// Together with isMouseOverRightPanel, records whether the pointer was inside each edge
        /// strip on the last move, so the enter and leave methods run only on transitions.
        /// </summary>
        private Boolean isMouseOverBottomPanel;

        private void Window_MouseMove_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            var width = this.ActualWidth;
            var height = this.ActualHeight;

            // The right strip is the last 50 pixels of the window's width. Example: with
            // ActualWidth 1000, X 960 is inside and X 940 is outside.
            if (point.X >= width - 50 && point.X <= width)
            {
                if (isMouseOverRightPanel == false)
                {
                    rightScrollPanel_MouseEnter();
                    isMouseOverRightPanel = true;
                }
            }
            else
            {
                if (isMouseOverRightPanel == true)
                {
                    rightScrollPanel_MouseLeave();
                    isMouseOverRightPanel = false;
                }
            }

            // In the bottom-right corner both strips match; the bottom check runs second, so when
            // both bars are enabled the bottom one ends up shown.
            if (point.Y >= height - 50 && point.Y <= height)
            {
                if (isMouseOverBottomPanel == false)
                {
                    bottomScrollPanel_MouseEnter();
                    isMouseOverBottomPanel = true;
                }
            }
            else
            {
                if (isMouseOverBottomPanel == true)
                {
                    bottomScrollPanel_MouseLeave();
                    isMouseOverBottomPanel = false;
                }
            }
        }

        private void Window_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press in the window asks the controller to close open popups.
            controller.ForcePopupsClose(true);
        }

        private void bottomScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // Scrolling with the bar itself keeps it shown.
            ShowBottomScroll();
        }

        public void WatchTilt()
        {
            try
            {
                // The window handle exists only once the window's native source is created, so
                // this must be called after that; any failure is logged, and tilt is then not
                // watched.
                System.Windows.Interop.HwndSource source = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
                source.AddHook(WndProc);
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteExceptionToLog("DrawingWindow.WatchTilt()", exc);
            }
        }

        private abstract class Win32Messages
        {
            /// <summary>
            /// Win32 message sent for horizontal wheel tilt.
            /// </summary>
            public const int WM_MOUSEHWHEEL = 0x20E;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case Win32Messages.WM_MOUSEHWHEEL:
                    this.MouseWheelTilt(wParam, lParam);
                    // Marked handled so the message goes no further once the bottom bar has moved.
                    handled = true;
                    break;
            }

            // Zero is returned for every message; messages other than tilt keep handled false and
            // go on to normal processing.
            return IntPtr.Zero;
        }

        private void MouseWheelTilt(IntPtr wParam, IntPtr lParam)
        {
            // The high word of wParam is the signed wheel delta, and the short cast restores its
            // sign, so 0xFF88 becomes -120. The delta is added directly to the bottom scrollbar's
            // value.
            int wheelDelta = (short)Utils.HIWORD(wParam);
            int pressedButtons = Utils.LOWORD(wParam);
            int xPos = Utils.LOWORD(lParam);
            int yPos = Utils.HIWORD(lParam);

            this.bottomScroll.Value = this.bottomScroll.Value + (double)wheelDelta;
        }
        
        private abstract class Utils
        {
            /// <summary>
            /// Pointer values are cut to 32 bits, so the word split works the same for 64-bit
            /// pointers. Example: 0x00780005 gives a high word of 0x78 and a low word of 5.
            /// </summary>
            internal static int HIWORD(IntPtr ptr)
            {
                int val32 = unchecked((int)ptr.ToInt64());
                return ((val32 >> 0x10) & 0xffff);
            }


            internal static int LOWORD(IntPtr ptr)
            {
                int val32 = unchecked((int)ptr.ToInt64());
                return (val32 & 0xffff);
            }
        }
        
        private void Window_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Only Control on its own zooms, and a zero delta then does nothing. Otherwise the
            // wheel scrolls vertically: a forward roll with delta 120 lowers the right scrollbar's
            // value by 120.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Delta < 0)
                    editorWindow.ZoomMinus();
                else if (e.Delta > 0)
                    editorWindow.ZoomPlus();
            }
            else
                this.rightScroll.Value -= e.Delta;
        }

        private void rightScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            ShowRightScroll();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        public void RequestHint(HintIndex index, double left)
        {
            this.hintManager.RequestHint(index, left);
        }

        public void CancelHint(HintIndex index)
        {
            this.hintManager.CancelHint();
        }

        public void CloseHints()
        {
            this.hintManager.CloseHints();
        }

        private void fList_Share_1(object sender, ShareEventArgs e)
        {
            // A plain share records an analytics event and uploads into the chosen folder, with no
            // share-page prefix.
            Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("share_view", "Garsatra", "upload");
            editorWindow.DoUpload(e.FolderId, null);
        }

        private void fList_SpecialShare_1(object sender, SpecialShareEventArgs e)
        {
            // The two social targets upload with no folder and pass a share-page URL prefix
            // instead; any other target does nothing.
            switch (e.Target)
            {
                case SpecialShareTarget.Facebook:
                    Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("share_view", "Facebook", "share");
                    editorWindow.DoUpload(null, "https://www.facebook.com/sharer/sharer.php?u=");
                    break;
                case SpecialShareTarget.Twitter:
                    Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("share_view", "Twitter", "share");
                    editorWindow.DoUpload(null, "http://www.twitter.com/share?url=");
                    break;
            }
        }
    }
}
