/*
 * Records a change of the frame size from an old value to a new one so the change can be applied,
 * undone, redone and saved. Execute only sets the new size. Undo and Redo also reset the input
 * state and zoom the frame to fit. Loading reads both sizes back from points.
 */
using System.Collections.Generic;
using System.Windows;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Shapes;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Commands
{
    public class ResizeCommand : Command
    {
        private readonly Size _oldSize;
        private readonly Size _newSize;

        public ResizeCommand(Size theOldSize, Size theNewSize)
        {
            _newSize = theNewSize;
            _oldSize = theOldSize;
        }

        public override void Execute(EditorController context)
        {
            context.SetNewFrameSize(_newSize);
        }

        public override void Undo(EditorController context)
        {
            // Replaces whatever input state was active with a fresh ready state before the frame
            // is resized.
            context.InputState = new ReadyInputState(context);
            context.SetNewFrameSize(_oldSize);
            context.frame.ZoomFit();
        }
 
        public override void Redo(EditorController context)
        {
            context.InputState = new ReadyInputState(context);
            context.SetNewFrameSize(_newSize);
            context.frame.ZoomFit();
        }

        /// <summary>
        /// Each size is written as a point holding width and height.
        /// </summary>
        public override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs, ref List<Shape> shapesToWrite)
        {
            writer.StartCommandWrite("Resize", ID);
            writer.WritePoint("Old", new Point(_oldSize.Width, _oldSize.Height));
            writer.WritePoint("New", new Point(_newSize.Width, _newSize.Height));
            writer.EndCommandWrite();
        }

        public static ResizeCommand FromXML(CommandHolder holder)
        {
            Point oldSize = holder.GetPointFromFirstLevel("Old");
            Point newSize = holder.GetPointFromFirstLevel("New");
            // X is read back as width and Y as height, matching InnerWriteToXML: an old size of
            // 800 by 600 is saved as the point (800, 600) and rebuilt as Size(800, 600).
            return new ResizeCommand(new Size(oldSize.X, oldSize.Y), new Size(newSize.X, newSize.Y)) { ID = holder.GetCommandID() };
        }
    }
}
