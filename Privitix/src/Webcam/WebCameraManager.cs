/*
 * Singleton that runs the webcam flow as a state machine with four states: idle, preview,
 * countdown and picture-ready. ChangeState accepts only listed transitions, calling the old
 * state's Exit and then the new state's Enter. The UI handlers turn WPFInterface events into
 * transitions under changeLockMarker. CreateUI must run before SubscribeToUI, since both use the
 * ui field. An accepted picture closes the UI, returns to idle and opens the editor with the
 * image.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Interop;
using Garsatra.Commands;
using Garsatra.Editor;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Measure;
using Garsatra.Native;
using Garsatra.Webcam.States;
using Garsatra.Webcam.WPF_UI;
using Garsatra.Logs;
using Garsatra.Notifications;


namespace Garsatra.Webcam
{
    class WebCameraManager
    {
        public static readonly WebCameraManager Instance = new WebCameraManager();
        
        /// <summary>
        /// Starts as IdleState and is changed only through ChangeState.
        /// </summary>
        protected IWebcamState state;
        public IWebcamState State { get { return state; } }
	
        private IWebcamState idleState;
        private IWebcamState pictureReadyState;
        private IWebcamState previewState;
        private IWebcamState timeoutState; 
	
        public WPF_UI.WPFInterface ui;

        /// <summary>
        /// Every UI handler below takes this lock around its ChangeState call; ChangeState itself
        /// takes no lock.
        /// </summary>
        public object changeLockMarker;
        private WebCameraManager()
        {
            CreateStates();
            state = IdleState;
            changeLockMarker = new object();
        }
        private void CreateStates()
        {
            idleState = new IdleState(this);
            pictureReadyState = new PictureReadyState(this);
            previewState = new PreviewState(this);
            timeoutState = new TimeoutState(this);
        }
        
        /// <summary>
        /// Allowed moves are: Idle to Preview; Preview to Timeout or Idle; Timeout to Preview,
        /// PictureReady or Idle; and PictureReady to Preview or Idle. Any other request, such as
        /// Idle to Timeout or Idle to Idle, is ignored. Exceptions from Exit or Enter are
        /// swallowed.
        /// </summary>
        public void ChangeState(IWebcamState newState)
        {
            if (
                (
                    (state is IdleState) && (newState is PreviewState)
                ) ||
                (
                    (state is PreviewState) && ((newState is TimeoutState) || (newState is IdleState))
                ) ||
                (
                    (state is TimeoutState) && ((newState is PreviewState) || (newState is PictureReadyState) || (newState is IdleState))
                ) ||
                (
                    (state is PictureReadyState) && ((newState is PreviewState) || (newState is IdleState))
                )
            )
            {
                if (state != newState)
                {
                    // The switch is made before Exit, so a failure handled inside Exit (the camera
                    // does not open in IdleState.Exit) can move on to Idle. Enter of the state
                    // passed over is then skipped.
                    var oldState = state;
                    state = newState;
                    if (oldState != null)
                    {
                        try
                        {
                            oldState.Exit();
                        }
                        catch
                        { 
                        }
                    }
                    // Example: for Preview to Timeout, state becomes Timeout and Preview's Exit
                    // runs. If state is still Timeout afterwards, Timeout's Enter runs. A nested
                    // ChangeState(IdleState) from inside Exit passes the table because the switch
                    // has already been made.
                    if (state != newState)
                    {
                        return;
                    }
                    try
                    {
                        state.Enter();
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Delegates to the current state, so what starting does depends on which state is active.
        /// </summary>
        public void Start()
        {
            state.StartShooting();
        }
        
        public IWebcamState IdleState { get { return idleState; } }
        public IWebcamState PictureReadyState { get { return pictureReadyState; } }
        public IWebcamState PreviewState { get { return previewState; } }
        public IWebcamState TimeoutState { get { return timeoutState; } }
        
        public void CreateUI()
        {
            ui = new WPFInterface();
        }
        /// <summary>
        /// Each handler is added as a new delegate. UnsubscribeFromUI can still remove them with
        /// fresh delegates, because delegates with the same target and method compare equal.
        /// </summary>
        public void SubscribeToUI()
        {
            ui.Failed += new SimpleEvent(FailHandler);
            ui.StartTimeout += new SimpleEvent(StartTimeoutHandler);
            ui.CancelTimeout += new SimpleEvent(CancelTimeoutHandler);
            ui.Retry += new SimpleEvent(RetryHandler);
            ui.Closed += new SimpleEvent(CloseHandler);
            ui.PictureAccepted += new PictureEvent(PictureAcceptedHandler);
        }
        public void UnsubscribeFromUI()
        {
            ui.Failed -= new SimpleEvent(FailHandler);
            ui.StartTimeout -= new SimpleEvent(StartTimeoutHandler);
            ui.CancelTimeout -= new SimpleEvent(CancelTimeoutHandler);
            ui.Retry -= new SimpleEvent(RetryHandler);
            ui.Closed -= new SimpleEvent(CloseHandler);
            ui.PictureAccepted -= new PictureEvent(PictureAcceptedHandler);
        }

        #region UI Events

        /// <summary>
        /// The UI is closed before the state falls back to Idle.
        /// </summary>
        protected virtual void FailHandler()
        {
            ui.Close();
            lock (changeLockMarker)
            {
                ChangeState(IdleState);
            }
        }
        protected virtual void StartTimeoutHandler()
        {
            lock (changeLockMarker)
            {
                ChangeState(TimeoutState);
            }
        }
        protected virtual void CancelTimeoutHandler()
        {
            lock (changeLockMarker)
            {
                ChangeState(PreviewState);
            }
        }
        /// <summary>
        /// Retry is counted as a cancelled photo in analytics before the move back to preview.
        /// </summary>
        protected virtual void RetryHandler()
        {
            Analytics.AnalyticsCollector.WebcamPhotoCancel();
            lock (changeLockMarker)
            {
                ChangeState(PreviewState);
            }
        }
        /// <summary>
        /// Every non-idle state may move to Idle, so closing the window ends any flow; in Idle the
        /// request is ignored.
        /// </summary>
        protected virtual void CloseHandler()
        {
            lock (changeLockMarker)
            {
                ChangeState(IdleState);
            }
        }
        /// <summary>
        /// The steps run in order: analytics, close the UI, move to Idle under the lock, then open
        /// the editor outside the lock. The image is converted using MeasuresProvider's DPI values.
        /// </summary>
        protected virtual void PictureAcceptedHandler(MImage image, FileTitle title)
        {
            Analytics.AnalyticsCollector.WebcamPhotoAccepted();
            ui.Close();
            lock (changeLockMarker)
            {
                ChangeState(IdleState);
            }
            AreaAdvising area = new AreaAdvising();
            EditorOpenCommand editor = new EditorOpenCommand(image.ToBitmapSource(MeasuresProvider.DpiX, MeasuresProvider.DpiY), title, area);
            editor.Execute();
        }
        #endregion
    }
}
