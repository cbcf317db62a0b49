namespace Garsatra.Editor.View.Buttons
{
    public enum ZoomButtonPosition
    {
        /// <summary>
        /// Minus and Plus are the side buttons, and Center is the middle one.
        /// </summary>
        Minus, Plus, Center // Defines the position of the zoom button: left/right/center.
    }
}
