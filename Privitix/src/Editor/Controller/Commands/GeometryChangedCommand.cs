/*
 * Undoable change of one shape's geometry between two stored ShapeGeometry values. It overrides
 * only Undo and Redo, which apply the old or new geometry directly to the shape. On save, the
 * shape is also queued for writing, and FromXML resolves it again by its saved ID.
 */
using System.Windows.Controls;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.Shapes;
using Garsatra.Files;
using System.Collections.Generic;

namespace Garsatra.Editor.Controller.Commands
{
    /// <summary>
    /// Команда изменения геометрии фигуры
    /// </summary>
    public class GeometryChangedCommand : Command
    {
        private Shape shape;
        private ShapeGeometry oldGeometry;
        private ShapeGeometry newGeometry;

        public GeometryChangedCommand(Shape ishape, ShapeGeometry ioldGeometry, ShapeGeometry inewGeometry)
        {
            shape = ishape;
            oldGeometry = ioldGeometry;
            newGeometry = inewGeometry;
        }

        public override void Undo(EditorController context)
        {
            shape.ApplyGeometry(oldGeometry);
        }

        public override void Redo(EditorController context)
        {
            shape.ApplyGeometry(newGeometry);
        }

        public override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs, ref List<Shape> shapesToWrite)
        {
            // The shape is queued only if its ID is not already written and it is not already
            // queued, so a shape shared by several commands goes out once.
            if (!writtedIDs.Contains(shape.ShapeId) && !shapesToWrite.Contains(shape))
            {
                shapesToWrite.Add(shape);
            }

            writer.StartCommandWrite(GeomChangedCommand, ID);
            writer.WriteOneShapeID(shape.ShapeId);

            oldGeometry.SaveToXML("Old", writer);
            newGeometry.SaveToXML("New", writer);

            writer.EndCommandWrite();
        }

        public static GeometryChangedCommand FromXML(CommandHolder holder, Dictionary<uint, Shape> shapesById)
        {
            uint shapeId = holder.GetShapeID();
            ShapeGeometry oldGeom = holder.GetShapeGeometry("Old");
            ShapeGeometry newGeom = holder.GetShapeGeometry("New");

            // The dictionary indexer throws KeyNotFoundException if the saved shape ID was not
            // loaded, whereas MoveCommand.FromXML skips unknown IDs.
            GeometryChangedCommand cmd = new GeometryChangedCommand(shapesById[shapeId], oldGeom, newGeom);
            cmd.ID = holder.GetCommandID();

            return cmd;
        }
    }
}
