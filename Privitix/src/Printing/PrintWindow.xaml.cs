using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Garsatra.Printing
{
    /// <summary>
    /// Интерактивная логика для PrintWindow.xaml
    /// </summary>
    public partial class PrintWindow : Window
    {
        PrintDialog printDialog;
        BitmapSource source;
        string title;
        PictureGrid pictureGrid;

        private const double RectMargins = 30; // Отступы в окне сверху и справа
        private double scale; // масштаб картинки
        private double width, height; // ширина и высота затемнения

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="picture">Картинка, которую нужно напечатать</param>
        public PrintWindow(BitmapSource picture, string theTitle)
        {
            InitializeComponent();
            source = picture;
            title = theTitle;
            printDialog = new PrintDialog();
        }

        // Рассчет границ затемняющего прямоугольника
        private void SetRectangleBounds()
        {
            // Масштабирование изображения, чтобы оно влезло в окно
            double MaxImageWidth = this.rootGrid.ActualWidth - 2 * RectMargins;
            // Window margin on both sides of each axis. If the grid is smaller than 60 units, this
            // is negative and the scale and box size come out negative.
            double MaxImageHeight = this.rootGrid.ActualHeight - 2 * RectMargins;

            // The preview box has the printable area's proportions, reduced by the smaller of the
            // two ratios so it fits the window both ways. Example: 740x540 space and a 816x1056
            // area give min(0.907, 0.511) = 0.511, a box about 417x540.
            double widthScale = MaxImageWidth / printDialog.PrintableAreaWidth;
            double heightScale = MaxImageHeight / printDialog.PrintableAreaHeight;

            scale = Math.Min(widthScale, heightScale);

            this.width = printDialog.PrintableAreaWidth * scale;
            this.height = printDialog.PrintableAreaHeight * scale;

            this.borderPicture.Width = this.width;
            this.borderPicture.Height = this.height;
        }

        // Обработка дополнительного масштабирования
        private void SetAdditionalScale()
        {
            if (Garsatra.AppSettings.SettingsManager.Instance.Printing_CheckFitWidth)
            {
                // Масштабирование, чтобы одна картинка целиком помещалась на страницу
                double widthScale = printDialog.PrintableAreaWidth / source.Width;
                double heightScale = printDialog.PrintableAreaHeight / source.Height;
                double newScale = Math.Min(widthScale, heightScale);
                pictureGrid.SetAdditionalScale(newScale);
            }
            else
            {
                // Without fit to page the image prints at its own size, and whatever falls outside
                // the page is clipped in the preview.
                pictureGrid.SetAdditionalScale(1);
            }
            // OnRender reads the scales only on a redraw, so changing the factor alone does not
            // update the preview.
            pictureGrid.InvalidateVisual();
        }

        /// <summary>
        /// Печать
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Print();
        }

        private void Print()
        {
            try
            {
                // Settings chosen here can change the printable area. The scale below is taken
                // after the dialog, so it uses the selected page.
                bool? result = printDialog.ShowDialog();
                if (result == true)
                {
                    // выделенная область печатается с выбранным разрешением, даже если картинка слишком большая
                    bool fitToWidth = false;
                    double newScale = 1;
                    if (Garsatra.AppSettings.SettingsManager.Instance.Printing_CheckFitWidth)
                    {
                        // Масштабирование, чтобы одна картинка целиком помещалась на страницу
                        double widthScale = printDialog.PrintableAreaWidth / source.Width;
                        double heightScale = printDialog.PrintableAreaHeight / source.Height;
                        newScale = Math.Min(widthScale, heightScale);
                        fitToWidth = true;
                    }
                    DrawingVisual drawingVisual = new DrawingVisual();
                    using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                    {
                        if (fitToWidth)
                        {
                            drawingContext.PushTransform(new ScaleTransform(newScale, newScale));
                        }
                        // Drawing happens in units of the image's Width and Height, which
                        // PrintVisual treats as 1/96 inch. The scale only shrinks or enlarges that
                        // size.
                        drawingContext.DrawImage(source, new Rect(0, 0, source.Width, source.Height));
                        if (fitToWidth)
                        {
                            drawingContext.Pop();
                        }
                    }
                    printDialog.PrintVisual(drawingVisual, title);

                    Close();
                }
            }
            catch (Exception ex)
            {
                // Print failures are only logged. The window stays open, so the user can try
                // again.
                Logs.Logger.Instance.WriteExceptionToLog("PrintWindows.Print", ex);
            }
        }

        /// <summary>
        /// Window Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Вложение картинки в окно предпросмотра (вместо предыдущего объекта Image)
            pictureGrid = new PictureGrid(source);
            this.borderPicture.Child = pictureGrid;

            // Runs in Loaded because ActualWidth and ActualHeight of rootGrid are zero before the
            // first layout pass. The box and main scale are set once, and resizing the window does
            // not recompute them.
            SetRectangleBounds();

            pictureGrid.SetMainScale(scale); // установка базового масштаба (чтобы целиком помещалась картинка)

            SetAdditionalScale();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Печать в одну страницу на всю ширину
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// События отметки и снятия отметки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Runs on Click and not on Checked, so unchecking also resets the scale. Click comes
            // after the binding has written the new value to the settings.
            SetAdditionalScale();
        }

    }
}
