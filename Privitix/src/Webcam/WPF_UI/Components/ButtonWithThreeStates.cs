/*
 * Canvas-based button that draws one of three bitmaps, for normal, hovered and pressed. It
 * switches between them on mouse enter, leave, down and up and redraws through InvalidateVisual.
 * Click is raised only when a press and a release both happen on the button without the pointer
 * leaving in between. Subclasses pass the image URIs through either constructor and can read the
 * protected images and rects. Each mouse override marks its event handled, so parents do not
 * receive it.
 */
namespace Garsatra.Webcam.WPF_UI.Components
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Garsatra.Measure;

    public abstract class ButtonWithThreeStates : Canvas
    {
        /// <summary>
        /// Chooses which image OnRender draws; the mouse overrides set it.
        /// </summary>
        protected ButtonState state;

        protected BitmapImage normalStateBackground;

        protected Rect normalRect;

        protected BitmapImage hoveredStateBackground;

        protected Rect hoveredRect;

        protected BitmapImage pressedStateBackground;

        protected Rect pressedRect;

        /// <summary>
        /// Set by a press and cleared on leave or after a click, so pressing, dragging out and
        /// releasing raises no Click.
        /// </summary>
        private bool canBeClicked;

        /// <summary>
        /// One image serves all three states. An error while loading it or sizing the rects is
        /// swallowed, and the button is left without working images.
        /// </summary>
        public ButtonWithThreeStates(Uri normal)
        {
            try
            {
                this.normalStateBackground = new BitmapImage(normal);
                this.hoveredStateBackground = this.normalStateBackground;
                this.pressedStateBackground = this.normalStateBackground;
                this.Init();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Unlike the single-image constructor, this one lets load errors reach the caller.
        /// </summary>
        public ButtonWithThreeStates(Uri normal, Uri hovered, Uri pressed)
        {
            this.normalStateBackground = new BitmapImage(normal);
            this.hoveredStateBackground = new BitmapImage(hovered);
            this.pressedStateBackground = new BitmapImage(pressed);
            this.Init();
        }

        public event EventHandler Click;

        /// <summary>
        /// Computes the rects before the first render, because OnRender draws into them.
        /// </summary>
        private void Init()
        {
            this.CountRects();
            this.SetMode();
            this.Redraw();
            this.canBeClicked = false;
        }

        /// <summary>
        /// Each rect starts at the origin and is sized from its own bitmap's pixel width and
        /// height, converted by FromPixelsToUnitsX, so the three states can differ in size.
        /// </summary>
        private void CountRects()
        {
            this.normalRect = new Rect(
                0, 0, this.normalStateBackground.PixelWidth.FromPixelsToUnitsX(), this.normalStateBackground.PixelHeight.FromPixelsToUnitsX());
            this.hoveredRect = new Rect(
                0, 0, this.hoveredStateBackground.PixelWidth.FromPixelsToUnitsX(), this.hoveredStateBackground.PixelHeight.FromPixelsToUnitsX());
            this.pressedRect = new Rect(
                0, 0, this.pressedStateBackground.PixelWidth.FromPixelsToUnitsX(), this.pressedStateBackground.PixelHeight.FromPixelsToUnitsX());
        }

        private void SetMode()
        {
            this.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.HighQuality);
        }

        protected void Redraw()
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// A state value outside the three cases draws nothing.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            switch (this.state)
            {
                case ButtonState.Normal:
                    dc.DrawImage(this.normalStateBackground, this.normalRect);
                    break;
                case ButtonState.Hovered:
                    dc.DrawImage(this.hoveredStateBackground, this.hoveredRect);
                    break;
                case ButtonState.Pressed:
                    dc.DrawImage(this.pressedStateBackground, this.pressedRect);
                    break;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.state = ButtonState.Hovered;
            this.Redraw();
            e.Handled = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.canBeClicked = false;
            this.state = ButtonState.Normal;
            this.Redraw();
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            this.canBeClicked = true;
            this.state = ButtonState.Pressed;
            this.Redraw();
            e.Handled = true;
        }

        /// <summary>
        /// The pointer is still over the button on release, so the state returns to Hovered rather
        /// than Normal. canBeClicked is cleared after OnClick, so one press yields at most one
        /// Click.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.canBeClicked)
            {
                this.OnClick();
                this.canBeClicked = false;
            }

            this.state = ButtonState.Hovered;
            this.Redraw();
            e.Handled = true;
        }

        protected virtual void OnClick()
        {
            if (this.Click != null)
            {
                this.Click(this, EventArgs.Empty);
            }
        }
    }
}
