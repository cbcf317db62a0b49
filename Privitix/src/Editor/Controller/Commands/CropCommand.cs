/*
 * Records the frame rectangle before and after a crop and switches context.frame between them.
 * Execute and Redo apply the new rectangle and Undo restores the old one. The pair is saved under
 * the keys Old and New, which FromXML reads back.
 */
using System.Windows;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Shapes;
using Garsatra.Files;
using System.Collections.Generic;

namespace Garsatra.Editor.Controller.Commands
{
    public class CropCommand : Command
    {
        Rect oldRectangle;
        Rect newRectangle;

        public CropCommand(Rect oldRect, Rect newRect)
        {
            oldRectangle = oldRect;
            newRectangle = newRect;
        }

        public override void Execute(EditorController context)
        {
            context.frame.SetNewRect(newRectangle);
        }

        public override void Undo(EditorController context)
        {
            context.frame.SetNewRect(oldRectangle);
        }

        public override void Redo(EditorController context)
        {
            context.frame.SetNewRect(newRectangle);
        }

        public override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs, ref List<Shape> shapesToWrite)
        {
            writer.StartCommandWrite(Command.CropCommand, ID);

            writer.WriteRectangle("Old", oldRectangle);
            writer.WriteRectangle("New", newRectangle);

            writer.EndCommandWrite();
        }

        public static CropCommand FromXML(CommandHolder holder)
        {
            System.Windows.Rect oldRect = holder.GetRect("Old");
            System.Windows.Rect newRect = holder.GetRect("New");
            CropCommand result = new CropCommand(oldRect, newRect);
            // Takes the saved ID instead of drawing a new one.
            result.ID = holder.GetCommandID();
            return result;
        }
    }
}
