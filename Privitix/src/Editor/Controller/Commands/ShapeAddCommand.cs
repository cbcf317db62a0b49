/*
 * Undoable record of a shape, and its sibling if any, added to the stage. Execute does nothing.
 * Undo removes both from readyStage and keeps the z-orders the removal returns, and Redo reinserts
 * them at those z-orders. The z-orders are saved as Z and LinkedZ and restored through the
 * write-only setters.
 */
using System.Collections.Generic;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Shapes;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Commands
{
    public class ShapeAddCommand : Command
    {
        private Shape shape;
        private ulong zorder;
        private ulong siblingZorder;
        public ulong ShapeZorder 
        {
            set
            {
                zorder = value;
            }
        }

        public ulong SiblingZorder
        {
            set
            {
                siblingZorder = value;
            }
        }

        public ShapeAddCommand(Shape ishape)
        {
            shape = ishape;
        }

        public override void Execute(EditorController context)
        {
        }

        public override void Redo(EditorController context)
        {
            // Both Redo and Undo replace the input state with a fresh ReadyInputState before
            // changing the stage.
            context.InputState = new ReadyInputState(context);
            context.readyStage.AddEditorDrawingVisual(shape, zorder);
            if (shape.sibling != null)
            {
                context.readyStage.AddEditorDrawingVisual(shape.sibling, siblingZorder);
            }
        }

        public override void Undo(EditorController context)
        {
            context.InputState = new ReadyInputState(context);
            // The z-order is captured on each undo, so Redo puts the shape back at the layer it
            // held just before removal.
            zorder = context.readyStage.DeleteEditorDrawingVisual(shape);
            if (shape.sibling != null)
            {
                siblingZorder = context.readyStage.DeleteEditorDrawingVisual(shape.sibling);
            }
        }


        public override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs, ref List<Shape> shapesToWrite)
        {
            if (!writtedIDs.Contains(shape.ShapeId) && !shapesToWrite.Contains(shape))
            {
                shapesToWrite.Add(shape);
            }
			writer.StartCommandWrite(AddCommand, ID);
            writer.WriteOneShapeID(shape.ShapeId);

            // Z-orders are written as decimal strings; LinkedZ is written only when there is a
            // sibling, matching the conditional read in FromXML.
            writer.WritePureString("Z", zorder.ToString());
            if (shape.sibling != null)
            {
                writer.WritePureString("LinkedZ", siblingZorder.ToString());
            }
            writer.EndCommandWrite();
        }

        public static ShapeAddCommand FromXML(CommandHolder holder, Dictionary<uint, Shape> shapesById)
        {
            uint shapeId = holder.GetShapeID();
            // The indexer throws KeyNotFoundException if the shape ID was not loaded.
            Shape shape = shapesById[shapeId];
            ShapeAddCommand cmd = new ShapeAddCommand(shape);
            cmd.ShapeZorder = holder.GetUint64("Z");
            if (shape.sibling != null)
            {
                cmd.SiblingZorder = holder.GetUint64("LinkedZ");
            }
            cmd.ID = holder.GetCommandID();
            return cmd;

        }
    }
}
