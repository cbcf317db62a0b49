/*
 * Provides the top-panel button family on top of MSEditorButton's drawCache. TopPanelButton paints
 * a three-slice background, with 3-unit caps around a stretched center, choosing image names by
 * ButtonState and slice rectangles by GroupPosition. TopImageButton and TopTextButton call that
 * first and then add a centered 16 by 16 icon or a two-pass text title. BlueTopButton paints its
 * own three-slice image set and ignores GroupPosition. All slices come from
 * MSImageFixer.imageNamed, and any exception while drawing them is swallowed, so a failure leaves
 * part of the button undrawn instead of breaking the render.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Language;
using System.Windows.Input;
using Binding = System.Windows.Data.Binding;

namespace Garsatra.Editor.View.Buttons
{
    public class TopImageButton : TopPanelButton
    {
        /// <summary>
        /// Loaded on the first draw and reused afterwards, so changing ImageName after that has no
        /// effect on this instance.
        /// </summary>
        ImageSource _image;

        public string ImageName { protected get; set; }



        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);
            var imageSize = new Size(16, 16);
            if (_image == null)
                _image = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/" + ImageName + ".png"));
            
            // Centered with small fixed nudges; Width 30 and Height 22 give x = 7 - 0.75 = 6.25
            // and y = 3 - 0.05 = 2.95.
            double xPos = (Width - imageSize.Width) / 2 - 0.75;
            double yPos = ((Height - imageSize.Height) / 2) - 0.05;

            // The Stroke state draws the icon one unit lower than every other state.
            if (ButtonState == MSButtonState.Stroke)
                dc.DrawImage(_image, new Rect(xPos, yPos+1, imageSize.Width, imageSize.Height));
            else
                dc.DrawImage(_image, new Rect(xPos, yPos, imageSize.Width, imageSize.Height));
        }
    }

    public class TopPanelButton : MSEditorButton
    {
        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            // A rect narrower or shorter than 6 cannot hold two 3-unit caps and a non-negative
            // center, so it is replaced by a fixed 10 by 22 area; a 4-wide rect would otherwise
            // give a center width of -2, which Rect rejects with an exception.
            if ((rect.Width < 6) || (rect.Height < 6))
                rect = new Rect(0, 0, 10, 22);
            dc.DrawRectangle(Brushes.Transparent, new Pen(), rect);

            var leftImageName = "btnTopLeft";
            var centerImageName = "btnTopCenter";
            var rightImageName = "btnTopRight";

            Rect leftRect = Rect.Empty;
            Rect rightRect = Rect.Empty;
            Rect centerRect = Rect.Empty;

            // Default AllRound layout: a 40-wide rect gives left 0 to 3, center 3 to 37 and right
            // 37 to 40; the AllRound case below repeats exactly this.
            leftRect = new Rect(0, 0, 3, rect.Height);
            centerRect = new Rect(3, 0, rect.Width - 6, rect.Height);
            rightRect = new Rect(rect.Width - 3, 0, 3, rect.Height);

            // Hovered, Stroke and Pressed each replace all three image names; any other state
            // keeps the plain btnTop images.
            if (ButtonState == MSButtonState.Hovered)
            {
                leftImageName = "btnTopHoverLeft";
                centerImageName = "btnTopHoverCenter";
                rightImageName = "btnTopHoverRight";
            }
            else if (ButtonState == MSButtonState.Stroke)
            {
                leftImageName = "Top_Left_Stroke";
                centerImageName = "Top_Center_Stroke";
                rightImageName = "Top_Right_Stroke";
               
            }
            else if (ButtonState == MSButtonState.Pressed)
            {
                leftImageName = "btnEditor_leftPressed";
                centerImageName = "btnEditor_centerPressed";
                rightImageName = "btnEditor_rightPressed";
            }

            // Left keeps its left cap and ends in a 1-unit border line inset one unit at top and
            // bottom; its center runs to the full right edge, under that border. Center has no cap
            // and only the border, and Right has no left cap but a normal 3-unit right cap.
            switch (GroupPosition)
            {
                case MSButtonPosInGroup.AllRound:
                    {
                        leftRect = new Rect(0, 0, 3, rect.Height);
                        centerRect = new Rect(3, 0, rect.Width - 6, rect.Height);
                        rightRect = new Rect(rect.Width - 3, 0, 3, rect.Height);
                        break;
                    }
                case MSButtonPosInGroup.Left:
                    {
                        leftRect = new Rect(0, 0, 3, rect.Height);
                        centerRect = new Rect(3, 0, rect.Width - 3, rect.Height);
                        rightRect = new Rect(rect.Width - 1, 1, 1, rect.Height - 2);
                        rightImageName = "btnEditor_border";
                        break;
                    }
                case MSButtonPosInGroup.Center:
                    {
                        leftRect = Rect.Empty;
                        centerRect = new Rect(0, 0, rect.Width, rect.Height);
                        rightRect = new Rect(rect.Width - 1, 1, 1, rect.Height-2);
                        rightImageName = "btnEditor_border";
                        break;
                    }
                case MSButtonPosInGroup.Right:
                    {
                        leftRect = Rect.Empty;
                        centerRect = new Rect(0, 0, rect.Width - 3, rect.Size.Height);
                        rightRect = new Rect(rect.Width - 3, 0, 3, rect.Height);
                        break;
                    }
            }
            // Slices are drawn left, center, right, so the right slice ends up on top wherever it
            // overlaps the center.
            try
            {
                var tmpImage = MSImageFixer.imageNamed("Buttons/Images/Generic/" + leftImageName + ".png");
                dc.DrawImage(tmpImage, leftRect);

                tmpImage = MSImageFixer.imageNamed("Buttons/Images/Generic/" + centerImageName + ".png");
                dc.DrawImage(tmpImage, centerRect);

                tmpImage = MSImageFixer.imageNamed("Buttons/Images/Generic/" + rightImageName + ".png");
                dc.DrawImage(tmpImage, rightRect);
            }
            catch { }
        }
    }

    public class BlueTopButton : MSEditorButton
    {
        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            // Uses the same minimum-size guard as TopPanelButton, but with a 10 by 25 fallback
            // area.
            if ((rect.Width < 6) || (rect.Height < 6))
                rect = new Rect(0, 0, 10, 25);
            dc.DrawRectangle(Brushes.Transparent, new Pen(), rect);

            var leftImageName = "btnUploadLeft";
            var centerImageName = "btnUploadCenter";
            var rightImageName = "btnUploadRight";

            Rect leftRect = Rect.Empty;
            Rect rightRect = Rect.Empty;
            Rect centerRect = Rect.Empty;

            leftRect = new Rect(0, 0, 3, rect.Height);
            centerRect = new Rect(3, 0, rect.Width - 6, rect.Height);
            rightRect = new Rect(rect.Width - 3, 0, 3, rect.Height);

            // Only Hovered and Stroke change the images; Pressed and every other state draw the
            // normal upload set, always with full 3-unit caps.
            if (ButtonState == MSButtonState.Hovered)
            {
                leftImageName = "btnUploadHoverLeft";
                centerImageName = "btnUploadHoverCenter";
                rightImageName = "btnUploadHoverRight";
            }
            else if (ButtonState == MSButtonState.Stroke)
            {
                leftImageName = "Blue_Left_Stroke";
                centerImageName = "Blue_Center_Stroke";
                rightImageName = "Blue_Right_Stroke";

            }

            try
            {
                var tmpImage = MSImageFixer.imageNamed("Buttons/Images/Generic/" + leftImageName + ".png");
                dc.DrawImage(tmpImage, leftRect);

                tmpImage = MSImageFixer.imageNamed("Buttons/Images/Generic/" + centerImageName + ".png");
                dc.DrawImage(tmpImage, centerRect);

                tmpImage = MSImageFixer.imageNamed("Buttons/Images/Generic/" + rightImageName + ".png");
                dc.DrawImage(tmpImage, rightRect);
            }
            catch { }
        }
    }



    public class TopTextButton : TopPanelButton
    {
        #region TitleDependency Property Declaration And Handling

        /// <summary>
        /// Registered as Title with a single-space default; it affects measure and arrange but not
        /// render, so the callback requests the repaint itself through Refresh.
        /// </summary>
        public static readonly DependencyProperty TitleDependencyProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TopTextButton), new FrameworkPropertyMetadata(" ", FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, Handle_TitleChanged));

        public static void Handle_TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (d as TopTextButton);


            // A null Title makes GetFText return null, and the callback then returns before
            // resizing, keeping the previous width.
            var ft = button.GetFText();

            if (ft == null)
                return;

            // Width is round(20 + text width), so text 41.6 wide gives 62.
            button.Width = Math.Round(20 + ft.Width);
            button.updateCache();
            button.Refresh();
        }

        public string Title
        {
            get { return (string)GetValue(TitleDependencyProperty); }
            set { SetValue(TitleDependencyProperty, value); }
        }

        #endregion

        public void Refresh()
        {
            InvalidateVisual();
        }

        public FormattedText GetFText()
        {
            if (Title == null)
                return null;
            return new FormattedText(
                Title,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Helvetica"),
                12,
                new SolidColorBrush(Color.FromArgb(255, 14, 40, 94))
           );
        }

        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);
            var ft = GetFText();
            if (ft == null)
                return;
            ft.TextAlignment = TextAlignment.Center;
            // With centered alignment and no maximum width, x is the center of the text, so Width
            // / 2 centers it; Height 22 and a text height of 14 give y = 4.
            var point = new Point(
                Math.Floor(Width / 2),
                Math.Floor((Height - ft.Height) / 2)
            );
            if (ButtonState == MSButtonState.Stroke)
                point.Y++;

            // The text is drawn twice: first in the dark color one unit higher, then in GhostWhite
            // at the base point, so the dark copy shows as an edge above the light text.
            var point2 = point;
            point2.Y--;

            dc.DrawText(ft, point2);

            ft.SetForegroundBrush(Brushes.GhostWhite);

            dc.DrawText(ft, point);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves are marked handled so they do not bubble to the panel behind the button.
            e.Handled = true;
        }
    }
}
