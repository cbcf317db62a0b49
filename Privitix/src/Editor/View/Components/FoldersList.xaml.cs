using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Garsatra.Language;

namespace Garsatra.Editor.View.Components
{
    /// <summary>
    /// Where to share a file or picture: the account's folders (shown only while there are any)
    /// and the share pages. A choice raises Share with the folder id, or SpecialShare with the page.
    /// </summary>
    public partial class FoldersList : UserControl
    {
        public event EventHandler<ShareEventArgs> Share;
        public event EventHandler<SpecialShareEventArgs> SpecialShare;

        public FoldersList()
        {
            InitializeComponent();
            tbFolders.Text = LanguageManager.Instance.Text(Phrases.FolderList_Folders);
            tbShare.Text = LanguageManager.Instance.Text(Phrases.FolderList_Share);
        }

        /// <summary>
        /// The folders to offer; null or empty hides the folder part.
        /// </summary>
        public List<Folder> Folders
        {
            get { return folderItems.ItemsSource as List<Folder>; }
            set { folderItems.ItemsSource = value; }
        }

        private void Folder_Click(object sender, RoutedEventArgs e)
        {
            var handler = Share;
            if (handler != null)
                handler(this, new ShareEventArgs((string)((Button)sender).Tag));
        }

        private void Special_Click(object sender, RoutedEventArgs e)
        {
            var handler = SpecialShare;
            if (handler != null)
                handler(this, new SpecialShareEventArgs((SpecialShareTarget)((Button)sender).Tag));
        }
    }
}
