namespace Garsatra.Editor.View.Buttons
{
    public enum MSButtonPosInGroup
    {
        /// <summary>
        /// Decides which corners of the button are drawn rounded inside its group.
        /// </summary>
        AllRound, Left, Center, Right // Defines the position of the button in the button group: Left/center/right. 
    }
}
