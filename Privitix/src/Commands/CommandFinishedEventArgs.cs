/*
 * Event arguments for when a command finishes. The empty base is raised as is, while
 * LoadFoldersEnd carries a loaded folder list and DragMeFinishedArgs a success flag for handlers
 * that cast to them.
 */
using System;
using Garsatra.Editor.View.Components;
using System.Collections.Generic;

namespace Garsatra.Commands
{
    public class CommandFinishedEventArgs
        : EventArgs
    {
    }

    public class LoadFoldersEnd : CommandFinishedEventArgs
    {
        public List<Folder> folders;

        public LoadFoldersEnd(List<Folder> ifolders)
        {
            folders = ifolders;
        }
    }

    public class DragMeFinishedArgs : CommandFinishedEventArgs
    {
        public bool isSuccessful;

        public DragMeFinishedArgs(bool result)
        {
            isSuccessful = result;
        }
    }
}
