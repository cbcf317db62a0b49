/*
 * Adds click handling on top of HighlightableButton. A left press sets canBeClicked and isStroke,
 * captures the mouse and refreshes. A release clears isStroke, gives up capture, and raises Click
 * only if leaving has not cleared canBeClicked in between. While capture is held, leaving keeps
 * the stroke look, and IsStroke exposes that held-press state to drawing code.
 */
using System;
using System.Windows.Input;

namespace Garsatra.Editor.View.NewButtons
{
    public abstract class ClickableButton : HighlightableButton
    {
        #region Events

        public event EventHandler Click;

        #endregion

        #region Private fields

        private bool canBeClicked;
        private bool isStroke;

        private bool isMouseCaptured;

        #endregion

        #region Constructor

        public ClickableButton()
        {
        }

        #endregion

        #region Properties

        public bool IsStroke { get { return this.isStroke; } }

        #endregion

        #region Protected methods

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            this.canBeClicked = true;
            this.isStroke = true;

            // CaptureMouse reports whether capture succeeded; that result decides whether leaving
            // later clears the stroke look and whether the release gives capture back.
            this.isMouseCaptured = this.CaptureMouse();

            e.Handled = true;
            this.Refresh();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving cancels the click; the stroke look is cleared here only when capture was not
            // obtained on press.
            this.canBeClicked = false;

            if (!this.isMouseCaptured)
            {
                this.isStroke = false;
                this.Refresh();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            this.isStroke = false;
            this.Refresh();

            // Capture is released only if it was taken on press.
            if (this.isMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            if (this.canBeClicked)
            {
                this.canBeClicked = false;
                this.OnClick();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Virtual so that SelectableButton can add its toggle after Click is raised.
        /// </summary>
        protected virtual void OnClick()
        {
            if (this.Click != null)
            {
                this.Click(this, EventArgs.Empty);
            }
        }

        #endregion

    }
}
