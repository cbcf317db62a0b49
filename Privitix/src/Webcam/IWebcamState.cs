namespace Garsatra.Webcam
{
    /// <summary>
    /// One state of the webcam dialog: Enter and Exit run as WebCameraManager switches to and from
    /// it, StartShooting when the webcam command is given again.
    /// </summary>
    interface IWebcamState
    {
        void Enter();
        void Exit();
        void StartShooting();
    }
}
