/*
 * A drop-down entry that shows a folder name in a white label. When the base class reports it was
 * chosen, it raises FolderSelected with the folder id it was built with rather than the displayed
 * name.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Garsatra.Editor.View.Components
{
    public class FolderDropDownItem : DropDownItem
    {
        public delegate void FolderSelectedDelegate(string folderid);

        string id;

        public event FolderSelectedDelegate FolderSelected;

        public FolderDropDownItem(string theName, string theFolderId)
        {
            id = theFolderId;
            var label = new Label();
            label.Content = theName;
            label.Foreground = Brushes.White;
            label.Margin = new System.Windows.Thickness(10, 0, 10, 0);
            SetChild(label);
        }

        void OnFolderSelected(string folderid)
        {
            // With no subscribers, choosing the item does nothing.
            if (FolderSelected != null)
            {
                FolderSelected(folderid);
            }
        }

        protected override void ItemChosen()
        {
            OnFolderSelected(id);
        }
    }
}
