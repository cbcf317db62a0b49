namespace Garsatra.Editor.View.Buttons
{
    public enum MSButtonState
    {
        /// <summary>
        /// The visual state used to choose how a button is painted.
        /// </summary>
        Inactive, Active, Hovered, Pressed, Stroke // Defines current button state.
    }
}
