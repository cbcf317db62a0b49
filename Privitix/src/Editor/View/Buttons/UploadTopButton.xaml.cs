/*
 * Top-bar button whose width follows its title text. Setting TitleProperty copies the text into
 * Title, measures it with GetFText, sets Width to the text width plus 20 rounded, rebuilds the
 * cache and redraws. drawCache draws the title centered twice, first one pixel higher in
 * GetFText's brush as a shadow, then in ghost white on top. Mouse enter and leave also raise
 * ButtonEnter and ButtonLeave.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Globalization;

namespace Garsatra.Editor.View.Buttons
{
    public class UploadTopButton : BlueTopButton
    {
        public static readonly DependencyProperty TitleDependencyProperty =
        DependencyProperty.Register("TitleProperty", typeof(string), typeof(UploadTopButton),
            new FrameworkPropertyMetadata("",
              FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure,
                new PropertyChangedCallback(Handle_TitleChanged)));        
        
        public string TitleProperty
        {
            get { return (string)GetValue(TitleDependencyProperty); }
            set { SetValue(TitleDependencyProperty, value); }
        }

        /// <summary>
        /// Title has to be set before GetFText runs, because GetFText reads it. Example: a title
        /// measuring 57.3 pixels gives a Width of round(77.3) = 77.
        /// </summary>
        public static void Handle_TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UploadTopButton).Title = (string)e.NewValue;
            var button = (d as UploadTopButton);
            FormattedText ft = button.GetFText();

            button.Width = Math.Round(20 + ft.Width);
            button.updateCache();
            button.Refresh(); 
        }

        public void Refresh() {
            base.InvalidateVisual();
        }

        public event EventHandler ButtonEnter;
        private void OnButtonEnter()
        {
            if (ButtonEnter != null)
            {
                ButtonEnter(this, EventArgs.Empty);
            }
        }

        public event EventHandler ButtonLeave;
        private void OnButtonLeave()
        {
            if (ButtonLeave != null)
            {
                ButtonLeave(this, EventArgs.Empty);
            }
        }

        public FormattedText GetFText()
        {
            // Both the width calculation and the drawing use this text, so the measured size
            // matches what is drawn. A null Title measures as empty.
            return new FormattedText(this.Title ?? "",
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Helvetica"),
                            12,
                            new SolidColorBrush(Color.FromArgb(255, 14, 40, 94)));
        }


        /// <summary>
        /// Plain copy of TitleProperty. Setting it directly skips the resize and the redraw.
        /// </summary>
        public string Title { get; set; }

        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);

            FormattedText formattedText = this.GetFText();
            // Center alignment makes X the middle of the text, so half the button width centers
            // it.
            formattedText.TextAlignment = TextAlignment.Center;
            Point textPosition = new Point(Math.Floor(this.Width / 2), Math.Floor((this.Height - formattedText.Height) / 2));
            if (ButtonState == MSButtonState.Stroke)
            {
                textPosition.Y += 1;
            }

            Point shadowPosition = textPosition;
            shadowPosition.Y -= 1;

            dc.DrawText(formattedText, shadowPosition);
            // The foreground is changed only after the shadow pass, so the shadow keeps GetFText's
            // brush.
            formattedText.SetForegroundBrush(Brushes.GhostWhite);
            dc.DrawText(formattedText, textPosition);

        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            OnButtonEnter();
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            OnButtonLeave();
        }
    }
}
