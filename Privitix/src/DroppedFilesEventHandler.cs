/*
 * Event handler shape taking a sender and dropped-files event arguments.
 */
namespace Garsatra
{
    public delegate void DroppedFilesEventHandler(object sender, DroppedFilesEventArgs e);
}
