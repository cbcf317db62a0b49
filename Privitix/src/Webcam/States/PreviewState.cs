/*
 * Live-preview state of the webcam dialog: Enter switches the UI to preview, and StartShooting
 * only activates the UI without changing state.
 */
namespace Garsatra.Webcam.States
{
    class PreviewState : IWebcamState
    {
        private WebCameraManager context;

        public PreviewState(WebCameraManager theContext)
        {
            this.context = theContext;
        }

        public void Enter()
        {
            this.context.ui.SetPreview();
        }

        public void Exit()
        {
        }

        public void StartShooting()
        {
            this.context.ui.Activate();
        }
    }
}
