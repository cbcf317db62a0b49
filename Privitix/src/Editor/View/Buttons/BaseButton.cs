/*
 * Canvas-based button that turns a left press followed by a release into an OnClick event. A press
 * with the left button down and the right button up arms the button, leaving the button disarms
 * it, and the next mouse-up raises OnClick only if the button is still armed. Mouse down, up and
 * move events are marked handled, so they go no further than this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garsatra.Editor.View.Buttons
{
    public class BaseButton : Canvas
    {
        public BaseButton() : base() { }

        /// <summary>
        /// Armed by a qualifying press, and cleared on mouse leave and after every mouse-up.
        /// </summary>
        private bool canBeClicked = false;

        public delegate void ButtonMouseEntered();
        public event ButtonMouseEntered MouseEntered;
        private void OnMouseEntered()
        {
            if (MouseEntered != null)
            {
                MouseEntered();
            }
        }

        public event EventHandler OnClick;
        protected virtual void Click()
        {
            if (OnClick != null)
            {
                OnClick(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if(e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released) {
                canBeClicked = true;
            }

            e.Handled = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            canBeClicked = false;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (canBeClicked)
            {
                Click();
            }
            canBeClicked = false;
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // MouseEntered is raised here, so it fires on each mouse move over the button and not
            // only on entry. The overridable move handling runs first.
            MouseMovingBehaviour(e);
            OnMouseEntered();
        }

        protected virtual void MouseMovingBehaviour(MouseEventArgs e)
        {
            e.Handled = true;
        }
    }
}
