namespace Garsatra.Webcam.WPF_UI.Components
{
    /// <summary>
    /// Which of its three bitmaps a ButtonWithThreeStates draws.
    /// </summary>
    public enum ButtonState
    {
        Normal,
        Hovered,
        Pressed
    }
}
