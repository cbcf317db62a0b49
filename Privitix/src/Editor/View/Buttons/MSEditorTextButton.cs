/*
 * Draws a text title centred over the button chrome that MSEditorButton caches per state. When
 * TitleProperty changes, the callback copies the value into the plain Title property, measures it
 * with GetFText, sets Width and rebuilds the cache for every state. drawCache then draws the base
 * chrome and adds the title on top of it.
 */
using System;
using System.Windows;
using System.Windows.Media.TextFormatting;
using System.Windows.Media;
using System.Windows.Controls;

namespace Garsatra.Editor.View.Buttons
{
    /// <summary>
    /// Text toolbar button. Its width always follows the title width plus 20.
    /// </summary>
    public class MSEditorTextButton : MSEditorButton
    {
        /// <summary>
        /// The empty-string default means the callback runs only once the value differs from "", so
        /// Title stays null until then.
        /// </summary>
        public static readonly DependencyProperty TitleDependencyProperty =
        DependencyProperty.Register("TitleProperty", typeof(string), typeof(MSEditorTextButton),
            new FrameworkPropertyMetadata("",
              FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(Handle_TitleChanged)));

        public string TitleProperty
        {
            get { return (string)GetValue(TitleDependencyProperty); }
            set { SetValue(TitleDependencyProperty, value); }
        }

        /// <summary>
        /// Title is set before measuring, and the cache is rebuilt after Width changes, since
        /// cached drawings use the width at the time they were drawn.
        /// </summary>
        public static void Handle_TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MSEditorTextButton).Title = (string)e.NewValue;
            var button = (d as MSEditorTextButton);
            FormattedText ft = button.GetFText();

            // Example: a title 57.4 units wide gives Width = Math.Round(77.4) = 77.
            button.Width = Math.Round(20 + ft.Width);
           
            button.updateCache();
            button.Refresh();
        }

        public void Refresh()
        {
            base.InvalidateVisual();
        }

        public FormattedText GetFText()
        {
            // A null Title measures as empty text, so setting TitleProperty to null gives Width
            // 20.
            return new FormattedText(this.Title ?? "",
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Helvetica"),
                            12,
                            Brushes.White);
        }

       
        public string Title { get; set; }

        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);
            // A null Title draws chrome only, because FormattedText cannot take null text.
            if (Title != null)
            {
                FormattedText formattedText = this.GetFText();
                formattedText.TextAlignment = TextAlignment.Center;
                if (ButtonState == MSButtonState.Stroke)
                {

                    // Centre alignment makes x the midpoint of the text. Position comes from Width
                    // and Height, not from rect, and the Stroke state moves the title one unit
                    // lower to follow the pressed chrome.
                    dc.DrawText(formattedText, new Point(Math.Floor(this.Width / 2), Math.Floor((this.Height - formattedText.Height) / 2) + 1));
                }
                else
                {
                    dc.DrawText(formattedText, new Point(Math.Floor(this.Width / 2), Math.Floor((this.Height - formattedText.Height) / 2)));
                }
            }
        }
    }
}
