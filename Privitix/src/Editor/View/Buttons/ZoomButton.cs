/*
 * Provides a 70 by 25 zoom control that splits its width by the pointer's x position into three
 * zones: 0 to 25 is Minus, 45 to 70 is Plus, and anything else is Center. Mouse enter and move
 * update the zone and mouse leave resets it to Center. Each zone change triggers a redraw with one
 * of three preloaded full-size images. A left press sets canBeClicked and leaving clears it; a
 * release while it is set raises Click with the zone current at that moment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View.Buttons
{
    public class ZoomButton : Canvas
    {
        public delegate void ClickAction(ZoomButtonPosition position);

        #region Events
       
        public event ClickAction Click;
        protected virtual void OnClick()
        {
            if (Click != null)
                Click(position);
        }

        #endregion

        /// <summary>
        /// Zone edges in x; for example x = 30 falls between 25 and 45 and gives Center, the area
        /// with no zoom action image.
        /// </summary>
        const double minusBorder = 25;
        const double plusBorder = 45;

        const double width = 70;
        const double height = 25;

        #region Protected statics

        /// <summary>
        /// Static images shared by every instance, loaded once by the static constructor before the
        /// first ZoomButton is created.
        /// </summary>
        protected static ImageSource leftButtonElement;
        protected static ImageSource rightButtonElement;
        protected static ImageSource centerButtonElement;
        protected static ImageSource zoomNormal;
        protected static ImageSource zoomMinus;
        protected static ImageSource zoomPlus;

        #endregion

        #region Private fields

        /// <summary>
        /// rect is the fixed 70 by 25 area every image is drawn into; position is the zone
        /// currently shown and the value passed to Click.
        /// </summary>
        protected Rect rect;
        protected ZoomButtonPosition position;
        #endregion

        

        static ZoomButton()
        {
            leftButtonElement = MSImageFixer.imageNamed("Buttons/Images/Generic/btnEditor_left.png");
            rightButtonElement = MSImageFixer.imageNamed("Buttons/Images/Generic/btnEditor_right.png");
            centerButtonElement = MSImageFixer.imageNamed("Buttons/Images/Generic/btnEditor_center.png");

            zoomNormal = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/zoomNormal.png"));
            zoomPlus = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/zoomPlus.png"));
            zoomMinus = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/zoomMinus.png"));

        }

        public ZoomButton()
        {
            Width = width;

            Height = height;

            rect = new Rect(new Point(0,0), new Size(width, height));

            position = ZoomButtonPosition.Center;
        }

        #region Draw

        private void ChangeState(ZoomButtonPosition newPosition)
        {
            // Redraws only on an actual zone change, so moves within one zone cause no extra
            // rendering.
            if (position != newPosition)
            {
                position = newPosition;
                InvalidateVisual();
                
            }
        }

        #endregion

        #region Method Overrides

        #region Mouse Events

        private bool canBeClicked;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            canBeClicked = true;
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (canBeClicked)
                OnClick();
            // The release is marked handled whether or not it raised Click.
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var mousePos = e.GetPosition(this);
            DetectPosition(mousePos.X);
            e.Handled = true;

        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            var mousePos = e.GetPosition(this);
            DetectPosition(mousePos.X);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving resets the look to Center and cancels the pending press.
            ChangeState(ZoomButtonPosition.Center);
            canBeClicked = false;
        }

        private void DetectPosition(double X)
        {
            // Both edges are inclusive: x = 25 gives Minus and x = 45 gives Plus; negative x or x
            // above 70 gives Center.
            if (X >= 0 && X <=  minusBorder)
                ChangeState(ZoomButtonPosition.Minus);
            else if (X >= plusBorder && X <= width)
                ChangeState(ZoomButtonPosition.Plus);
            else
                ChangeState(ZoomButtonPosition.Center);
        }
        

        #endregion

        #region Render

        protected override void OnRender(DrawingContext dc)
        {
            // Any exception from drawing is swallowed, leaving the control blank for that pass
            // instead of breaking rendering.
            try
            {
                switch (position)
                {
                    case ZoomButtonPosition.Center:
                        dc.DrawImage(zoomNormal, rect);
                        break;
                    case ZoomButtonPosition.Plus:
                        dc.DrawImage(zoomPlus, rect);
                        break;
                    case ZoomButtonPosition.Minus:
                        dc.DrawImage(zoomMinus, rect);
                        break;
                }
            }
            catch { }

        }

        #endregion

        #endregion
    }
}
