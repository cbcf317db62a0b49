/*
 * Moves a group of shapes by one stored offset. Execute commits each shape's temporary drag offset
 * and keeps the reported values. Undo and Redo apply the offset negated or as stored. The offset
 * is saved as a point together with the shape list, and FromXML restores it through the write-only
 * XOffset and YOffset setters.
 */
using System.Collections.Generic;
using System.Windows;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Shapes;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Commands
{
    /// <summary>
    /// Команда движения
    /// </summary>
    public class MoveCommand : Command
    {
        // Фигуры для движения
        private List<Shape> shapes;
        // Смещение, которое следует применить
        public double XOffset { set { realXoffset = value; } }
        /// <summary>
        /// Write-only; used by FromXML to set the offset without running Execute.
        /// </summary>
        public double YOffset { set { realYoffset = value; } }

        private double realXoffset;
        private double realYoffset;

        /// <summary>
        /// Copies the list so later changes to the caller's list do not change which shapes move.
        /// </summary>
        public MoveCommand(List<Shape> shapesToMove)
        {
            shapes = new List<Shape>();
            foreach (Shape shape in shapesToMove)
            {
                shapes.Add(shape);
            }
        }

        public override void Execute(EditorController context)
        {
            foreach (Shape shape in shapes)
            {
                // The out parameters overwrite the stored offset on every pass, so the values kept
                // are those of the last shape; with no shapes the offset stays as it was.
                shape.FixTemporaryOffset(out realXoffset, out realYoffset);
            }
        }

        public override void Undo(EditorController context)
        {
            foreach (Shape shape in shapes)
            {
                // Undo shifts by the negated stored offset, e.g. (15, -4) becomes (-15, 4).
                shape.ApplyRealOffset(-realXoffset, -realYoffset);
            }
        }

        public override void Redo(EditorController context)
        {
            foreach (Shape shape in shapes)
            {
                shape.ApplyRealOffset(realXoffset, realYoffset);
            }
        }


        public override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs, ref List<Shape> shapesToWrite)
        {
            foreach (Shape shape in shapes)
            {
                if (!writtedIDs.Contains(shape.ShapeId) && !shapesToWrite.Contains(shape))
                {
                    shapesToWrite.Add(shape);
                }
            }

            writer.StartCommandWrite(Command.MoveCommand, ID);
            writer.WritePoint("Offset", new Point(realXoffset, realYoffset));
            writer.WriteShapesList(shapes);
            writer.EndCommandWrite();

        }

        public static MoveCommand FromXML(CommandHolder holder, Dictionary<uint, Shape> shapesByID)
        {
            Point offset = holder.GetPointFromFirstLevel("Offset");
            List<uint> ids = holder.GetShapeList();

            List<Shape> curShapes = new List<Shape>();
            // IDs with no loaded shape are skipped, so the restored command may move fewer shapes
            // than were saved.
            foreach (uint id in ids)
            {
                if (shapesByID.ContainsKey(id))
                {
                    curShapes.Add(shapesByID[id]);
                }
            }

            MoveCommand result = new MoveCommand(curShapes) { XOffset = offset.X, YOffset = offset.Y };
            result.ID = holder.GetCommandID();
            return result;
        }
    }
}
