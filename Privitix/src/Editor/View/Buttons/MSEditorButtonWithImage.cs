/*
 * Extends MSEditorButton by drawing a 16 by 16 icon and an optional text title on top of whatever
 * the base drawCache paints. Setting the TitleProperty dependency property copies the value into
 * the plain Title property and resizes the button to the measured text width plus 36, then calls
 * updateCache and Refresh. Setting Title directly does none of that. The icon is PressedImageName
 * when the button is pressed or IsBlue, and NormalImageName otherwise, loaded by name as a .png
 * from a fixed resource folder.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Language;
using Binding = System.Windows.Data.Binding;

namespace Garsatra.Editor.View.Buttons
{
    public class MSEditorButtonWithImage : MSEditorButton
    {
        public string NormalImageName { protected get; set; }
        public string PressedImageName { protected get; set; }
        public double ExtraOffset { protected get; set; }

        #region TitleDependency Property Declaration And Handling

        /// <summary>
        /// Registered under the name TitleProperty to match its CLR wrapper; the default is an
        /// empty string, and the callback runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty TitleDependencyProperty =
            DependencyProperty.Register("TitleProperty", typeof(string), typeof(MSEditorButtonWithImage),
                                        new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender, Handle_TitleChanged));

        public static void Handle_TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MSEditorButtonWithImage).Title = (string)e.NewValue;
            var b = (d as MSEditorButtonWithImage);

            var ft = b.Title != null ? b.GetFText() : null;
            // Width is round(36 + text width), so a title 50.4 wide gives 86; a null title skips
            // measuring and gives 36.
            b.Width = Math.Round(36 + (ft != null ? ft.Width : 0));
            b.updateCache();
            b.Refresh();
        }

        public string TitleProperty
        {
            get { return (string)GetValue(TitleDependencyProperty); }
            set { SetValue(TitleDependencyProperty, value); }
        }

        #endregion

        public void Refresh()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Callers check Title for null before calling this, since FormattedText does not accept
        /// null text.
        /// </summary>
        public FormattedText GetFText()
        {
            return new FormattedText(
                Title,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Helvetica"),
                12,
                Brushes.White
           );
        }

        public string Title { get; set; }

        #region Building button content

        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);

            string imageName;
            // The pressed image also serves as the highlighted look whenever IsBlue is set,
            // regardless of the button state.
            if (ButtonState == MSButtonState.Pressed || IsBlue)
                imageName = PressedImageName;
            else
                imageName = NormalImageName;

            ImageSource image;
            // A null or empty name draws no icon, leaving only the title, or nothing at all when
            // the title is null too.
            if (!string.IsNullOrEmpty(imageName))
                image = new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Editor/View/Buttons/Images/Specific/" + imageName + ".png"));
            else
                image = null;

            // draw label

            if (Title != null)
            {
                var ft = GetFText();
                ft.TextAlignment = TextAlignment.Left;

                var imageAndPadding = 20;

                double width = imageAndPadding + ft.Width;

                // Centers the icon-plus-text block, which is 20 + text width wide. For example,
                // Width 86 and text 50 wide give an icon at (86 - 70) / 2 = 8 and text at 8 + 16 +
                // ExtraOffset = 24 when there is no offset.
                var imagePos = (Width - width) / 2;
                var titlePos = imagePos + 16 + ExtraOffset;



                // In the Stroke state the icon and text are drawn one unit lower than in every
                // other state; vertical centering uses the image's natural height even though it
                // is drawn into a 16-unit box.
                if (ButtonState == MSButtonState.Stroke)
                {
                    if (image != null) dc.DrawImage(image, new Rect(imagePos, Math.Floor((Height - image.Height) / 2) + 1, 16, 16));
                    dc.DrawText(ft, new Point(titlePos, Math.Floor((Height - ft.Height) / 2) + 1));
                }
                else
                {
                    if (image != null) dc.DrawImage(image, new Rect(imagePos, Math.Floor((Height - image.Height) / 2), 16, 16));
                    dc.DrawText(ft, new Point(titlePos, Math.Floor((Height - ft.Height) / 2)));
                }
            }
            else
            {
                // Without a title the icon is centered in both directions, with no rounding and no
                // Stroke offset.
                if (image != null) dc.DrawImage(image, new Rect((Width - 16) / 2, (Height - 16) / 2, 16, 16));
            }
        }

        #endregion
    }



}
