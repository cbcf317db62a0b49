/*
 * Records moving a shape from one stacking position to another in the ready stage, keeping both Z
 * values so undo and redo can reinsert the shape at either one. Undo and Redo delete the shape's
 * drawing visual and then add it back at the chosen Z. Writing saves the shape ID and both Z
 * values, and FromXML finds the shape by that ID in the map of loaded shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garsatra.Editor.Shapes;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Commands
{
    public class ZorderCommand:Command
    {
        Shape shape;

        private ulong oldZ;

        private ulong newZ;
        public override bool SlippingCommand
        {
            get
            {
                return true;
            }
            
        }
        public ZorderCommand(Shape ishape, ulong oldZorder, ulong newZorder)
        {
            shape = ishape;
            oldZ = oldZorder;
            newZ = newZorder;
            
        }
        public override void Execute(EditorController context)
        {
            
        }

        public override void Undo(EditorController context)
        {
            context.readyStage.DeleteEditorDrawingVisual(shape);
            context.readyStage.AddEditorDrawingVisual(shape, oldZ);
        }

        public override void Redo(EditorController context)
        {
            context.readyStage.DeleteEditorDrawingVisual(shape);
            context.readyStage.AddEditorDrawingVisual(shape, newZ);
            
        }

        public  override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs,ref List<Shape> shapesToWrite)
        {
             if (!writtedIDs.Contains(shape.ShapeId) && !shapesToWrite.Contains(this.shape))
             {
                 shapesToWrite.Add(shape);
             }
            writer.StartCommandWrite(ZOrderCommand, ID);

            writer.WriteOneShapeID(shape.ShapeId);

            // Z values are stored as decimal text, for example 42 becomes "42", and FromXML reads
            // them back with GetUint64.
            writer.WritePureString("Old", oldZ.ToString());

            writer.WritePureString("New", newZ.ToString());

            writer.EndCommandWrite();

        }
         public static ZorderCommand FromXML(CommandHolder holder, Dictionary<uint, Shape> shapesById)
        {
            uint shapeId = holder.GetShapeID();
            ulong oldZ = holder.GetUint64("Old");
            ulong newZ = holder.GetUint64("New");
            // The indexer throws KeyNotFoundException when the saved shape ID is not in
            // shapesById.
            return new ZorderCommand(shapesById[shapeId], oldZ, newZ){ID=holder.GetCommandID()};

        }
    }
}
