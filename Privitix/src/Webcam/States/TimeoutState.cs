/*
 * Countdown state. Enter shows a 3000 ms countdown in the UI and starts a one-shot
 * System.Threading.Timer; its callback runs on a thread-pool thread, takes the manager's lock and
 * moves to PictureReadyState. Exit disposes the timer and swallows any error, such as a timer that
 * was never created.
 */
namespace Garsatra.Webcam.States
{
    using System.Threading;

    class TimeoutState : IWebcamState
    {
        private const int Timeout = 3000;
        private Timer timer;
        private WebCameraManager context;

        public TimeoutState(WebCameraManager theContext)
        {
            context = theContext;
        }

        public void Enter()
        {
            context.ui.SetTimeout(Timeout);
            CreateTimer();
        }

        private void CreateTimer()
        {
            // A period of Infinite makes the callback fire once, Timeout ms after creation.
            timer = new Timer(Timer_Tick, null, Timeout, System.Threading.Timeout.Infinite);
        }

        void Timer_Tick(object state)
        {
            lock (context.changeLockMarker)
            {
                context.ChangeState(context.PictureReadyState);
            }
        }

        public void Exit()
        {
            try
            {
                timer.Dispose();
            }
            catch
            {
            }
        }

        public void StartShooting()
        {
            context.ui.Activate();
        }


    }
}
