/*
 * Event data carrying a folder identifier, set once in the constructor and read-only afterwards.
 */
using System;

namespace Garsatra.Editor.View.Components
{
    public class ShareEventArgs : EventArgs
    {
        private string fid;

        public ShareEventArgs(string folderId)
        {
            fid = folderId;
        }

        public string FolderId
        {
            get { return fid; }
        }
    }
}
