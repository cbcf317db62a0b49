/*
 * Turns each click into a toggle. After Click is raised, isSelected flips, Refresh runs, and Push
 * is raised when the button became selected or Release when it became unselected. Nothing else
 * sets isSelected, so it starts false and changes only through clicks.
 */
using System;

namespace Garsatra.Editor.View.NewButtons
{
    public abstract class SelectableButton : ClickableButton
    {
        #region Events

        public event EventHandler Push;
        public event EventHandler Release;

        #endregion

        #region Private fields

        private bool isSelected;

        #endregion

        #region Constructor

        public SelectableButton()
        {
        }

        #endregion

        #region Properties

        public bool IsSelected { get { return this.isSelected; } }

        #endregion

        #region Protected methods

        protected override void OnClick()
        {
            base.OnClick();

            // For example, the first click gives selected and Push, and the second gives
            // unselected and Release.
            this.isSelected = !this.isSelected;
            this.Refresh();

            if (this.isSelected)
            {
                this.OnPush();
            }
            else
            {
                this.OnRelease();
            }
        }

        protected virtual void OnPush()
        {
            if (this.Push != null)
            {
                this.Push(this, EventArgs.Empty);
            }
        }

        protected virtual void OnRelease()
        {
            if (this.Release != null)
            {
                this.Release(this, EventArgs.Empty);
            }
        }

        #endregion

    }
}
