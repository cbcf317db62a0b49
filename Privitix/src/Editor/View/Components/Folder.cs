/*
 * Holds a folder's display name and identifier as settable strings.
 */
namespace Garsatra.Editor.View.Components
{
    public class Folder
    {
        public string displayName { get; set; }
        public string folderId { get; set; }
    }
}
