/*
 * Tracks whether the pointer is over the button: mouse enter sets isHighlighted and mouse leave
 * clears it, with Refresh called after each change. IsHighlighted exposes the flag to derived
 * classes.
 */
using System.Windows.Input;

namespace Garsatra.Editor.View.NewButtons
{
    public abstract class HighlightableButton : BaseButton
    {
        private bool isHighlighted;

        public HighlightableButton()
        {
        }

        #region Properties

        public bool IsHighlighted { get { return this.isHighlighted; } }

        #endregion

        #region Protected methods

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Derived handlers call this base first, so the flag is already updated when their own
            // code runs.
            this.isHighlighted = true;
            this.Refresh();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            this.isHighlighted = false;
            this.Refresh();
        }

        #endregion

    }
}
