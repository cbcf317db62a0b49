using System.Windows;
using Garsatra.Language;

namespace Garsatra.Dropzone
{
    /// <summary>
    /// Asks where a dropped file goes: a folder of the account or a share page (flist). It opens
    /// beside the drop point.
    /// </summary>
    public partial class ShareWindow : Window
    {
        public ShareWindow()
        {
            InitializeComponent();
            Title = LanguageManager.Instance.Text(Phrases.ShareWindow_UploadToGarsatra);
        }

        /// <summary>
        /// The name of the file that is to be sent, as shown to the user.
        /// </summary>
        public string FileName
        {
            get { return tbFileName.Text; }
            set { tbFileName.Text = value; }
        }
    }
}
