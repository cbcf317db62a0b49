/*
 * Deletes a set of shapes, each together with its sibling, from readyStage and remembers the
 * z-order each one had. Execute and Redo both clear and refill that map from the deletion results.
 * Undo reinserts the shapes in the same order at the stored z-orders. Only the shape-to-z-order
 * map is saved, and FromXML rebuilds both the shape list and the orders from it.
 */
using System.Collections.Generic;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Shapes;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Commands
{
    public class ShapeDeleteCommand : Command
    {
        // Фигуры для удаления
        private List<Shape> shapesToDelete;
        /// <summary>
        /// Keyed by the listed shapes and by their siblings.
        /// </summary>
        private Dictionary<Shape, ulong> zorders;

        /// <summary>
        /// A shape is dropped when it is the sibling of a shape accepted earlier, since deleting
        /// the owner removes the sibling too. Only earlier entries are checked: [arrow,
        /// arrow.sibling] keeps just the arrow, while [arrow.sibling, arrow] keeps both.
        /// </summary>
        public ShapeDeleteCommand(List<Shape> shapes)
        {
            shapesToDelete = new List<Shape>();
            zorders = new Dictionary<Shape, ulong>();
            foreach (Shape shape in shapes)
            {
                if (!IsASibling(shape))
                {
                    shapesToDelete.Add(shape);
                }
            }
        }

        private bool IsASibling(Shape shape)
        {
            bool result = false;
            foreach (Shape delShape in shapesToDelete)
            {
                if (delShape.sibling == shape)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public override void Execute(EditorController context)
        {
            context.InputState = new ReadyInputState(context);
            zorders.Clear();
            foreach (Shape shape in shapesToDelete)
            {
                zorders[shape] = context.readyStage.DeleteEditorDrawingVisual(shape);
                if (shape.sibling != null)
                {
                    zorders[shape.sibling] = context.readyStage.DeleteEditorDrawingVisual(shape.sibling);
                }
            }
        }

        public override void Undo(EditorController context)
        {
            context.InputState = new ReadyInputState(context);
            foreach (Shape shape in shapesToDelete)
            {
                // Each shape and sibling needs an entry, filled by Execute, Redo or FromXML; the
                // indexer throws otherwise.
                context.readyStage.AddEditorDrawingVisual(shape, zorders[shape]);
                if (shape.sibling != null)
                {
                    context.readyStage.AddEditorDrawingVisual(shape.sibling, zorders[shape.sibling]);
                }
            }
        }

        public override void Redo(EditorController context)
        {
            context.InputState = new ReadyInputState(context);
            zorders.Clear();
            foreach (Shape shape in shapesToDelete)
            {
                zorders[shape] = context.readyStage.DeleteEditorDrawingVisual(shape);
                if (shape.sibling != null)
                {
                    zorders[shape.sibling] = context.readyStage.DeleteEditorDrawingVisual(shape.sibling);
                }
            }
        }

        public override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs, ref List<Shape> shapesToWrite)
        {
            foreach (Shape shape in shapesToDelete)
            {
                if (!writtedIDs.Contains(shape.ShapeId) && !shapesToWrite.Contains(shape))
                {
                    shapesToWrite.Add(shape);
                }
            }

            writer.StartCommandWrite(DelCommand, ID);
            // The written map includes siblings, so the loaded shape list does too; the
            // constructor then drops any sibling listed after its owner.
            writer.WriteShapesAndOrders(zorders);
            writer.EndCommandWrite();
        }

        public static ShapeDeleteCommand FromXML(CommandHolder holder, Dictionary<uint, Shape> shapesById)
        {
            Dictionary<uint, ulong> ids = holder.GetShapesAndOrders();
            Dictionary<Shape, ulong> shapesOrders = new Dictionary<Shape, ulong>();
            List<Shape> curShapes = new List<Shape>();

            foreach (KeyValuePair<uint, ulong> pair in ids)
            {
                if (shapesById.ContainsKey(pair.Key))
                {
                    curShapes.Add(shapesById[pair.Key]);
                    shapesOrders.Add(shapesById[pair.Key], pair.Value);
                }
            }

            ShapeDeleteCommand cmd = new ShapeDeleteCommand(curShapes);
            // Replaces the empty map made by the constructor, so Undo works on a loaded command
            // without Execute.
            cmd.zorders = shapesOrders;
            cmd.ID = holder.GetCommandID();

            return cmd;
        }

    }
}
