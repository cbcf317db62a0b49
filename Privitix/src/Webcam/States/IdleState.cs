namespace Garsatra.Webcam.States
{
    /// <summary>
    /// Starting state. Leaving it builds the UI, which is why Enter only unsubscribes; the two
    /// report the dialog's opening and closing.
    /// </summary>
    class IdleState : IWebcamState
    {
        private WebCameraManager context;

        public IdleState(WebCameraManager theContext)
        {
            context = theContext;
        }

        public void Enter()
        {
            Analytics.AnalyticsCollector.WebcamClose();
            context.UnsubscribeFromUI();
        }

        /// <summary>
        /// The UI must be created before subscribing and before Open, because both use context.ui.
        /// </summary>
        public void Exit()
        {
            Analytics.AnalyticsCollector.WebcamOpen();
            context.CreateUI();
            context.SubscribeToUI();
            context.ui.Open();
        }

        /// <summary>
        /// Holds the manager's lock while changing state, so this change cannot interleave with the
        /// countdown timer's change.
        /// </summary>
        public void StartShooting()
        {
            lock (context.changeLockMarker)
            {
                context.ChangeState(context.PreviewState);
            }
        }
    }
}
