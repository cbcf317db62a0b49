using System.Windows;
using System.Windows.Input;
using Garsatra.Language;

namespace Garsatra.Dropzone
{
    /// <summary>
    /// The file drop zone: a small box that stays on top, at the bottom right of the work area
    /// until it is dragged elsewhere. Files and folders dropped on it are raised with FilesDropped.
    /// </summary>
    public partial class DropzoneWindow : Window
    {
        /// <summary>
        /// The dropped paths, with the drop point on the screen in units.
        /// </summary>
        public event DroppedFilesEventHandler FilesDropped;

        public DropzoneWindow()
        {
            InitializeComponent();
            tbTitle.Text = LanguageManager.Instance.Text(Phrases.DropZone_MenuTitle);
            ToolTip = tbTitle.Text;
            Rect area = SystemParameters.WorkArea;
            Left = area.Right - Width - 20;
            Top = area.Bottom - Height - 20;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            var paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            var handler = FilesDropped;
            if (paths != null && handler != null)
            {
                Point point = e.GetPosition(this);
                handler(this, new DroppedFilesEventArgs(paths, new Point(Left + point.X, Top + point.Y)));
            }
        }
    }
}
