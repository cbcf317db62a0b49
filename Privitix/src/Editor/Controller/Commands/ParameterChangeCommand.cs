/*
 * Applies one named parameter from a ShapeParameters set to a list of shapes and their siblings.
 * Execute stores each shape's old value for Undo and the resulting holder for Redo. Undo and Redo
 * write these holders back at the frame's current scale. CommandHistory.AddCommand uses
 * IsAppliedSameParameterToSameShapes and FillOldParametersToCommand to merge repeated edits.
 * FromXML sets both value fields directly, so a loaded command can be undone and redone without
 * Execute.
 */
using System.Collections.Generic;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.Shapes;
using System.Windows.Controls;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Commands
{
    /// <summary>
    /// Команда применения параметра к объекту
    /// </summary>
    public class ParameterChangeCommand : Command
    {
        // Фигуры, к которым применить параметр
        private List<Shape> shapes;
        // Имя параметра
        private string name;
        // Ссылки на значения параметров, Which must be set when executing
        private Dictionary<Shape, ParameterHolder> oldvalues;
        /// <summary>
        /// Holder from the last SetParameters call in Execute; Redo applies this one holder to
        /// every shape and sibling.
        /// </summary>
        private ParameterHolder newvalue;
        private ShapeParameters pars;
        private ShapeParameters lastParameters;

        public ParameterChangeCommand(List<Shape> ishapes, string iname, ShapeParameters ipars)
        {
            shapes = new List<Shape>();
            foreach (Shape shape in ishapes)
            {
                shapes.Add(shape);
            }
            name = iname;
            pars = ipars;
        }

        public override void Execute(EditorController context)
        {
            // Rebuilt on each Execute, so the old values are those present when the command ran.
            oldvalues = new Dictionary<Shape, ParameterHolder>();
            lastParameters = (ShapeParameters)context.lastParameters.Clone();
            for (int i = 0; i < shapes.Count; i++)
            {
                ParameterHolder ph;
                // Save old parameters
                oldvalues[shapes[i]] = shapes[i].GetParameter(name);
                // Set new parameters
                shapes[i].SetParameters(name, pars, context.frame.Scale, out ph);
                newvalue = ph;
                if (shapes[i].sibling != null) // that must be an arrow
                {
                    // Siblings get their own old-value entries, keyed by the sibling, which Undo
                    // looks up with the same key.
                    oldvalues[shapes[i].sibling] = shapes[i].sibling.GetParameter(name);
                    shapes[i].sibling.SetParameters(name, pars, context.frame.Scale, out ph);
                }
            }
            pars = null;
        }

        public override void Undo(EditorController context)
        {
            for (int i = 0; i < shapes.Count; i++)
            {
                // The dictionary indexer throws if a shape or sibling has no entry in oldvalues.
                shapes[i].SetOneParameter(oldvalues[shapes[i]], context.frame.Scale);
                if (shapes[i].sibling != null) // that must be an arrow
                {
                    shapes[i].sibling.SetOneParameter(oldvalues[shapes[i].sibling], context.frame.Scale);
                }
            }
            // Undo also resets the editor's input state after restoring values.
            context.InputState = new ReadyInputState(context);
        }

        public override void Redo(EditorController context)
        {
            for (int i = 0; i < shapes.Count; i++)
            {
                shapes[i].SetOneParameter(newvalue, context.frame.Scale);
                if (shapes[i].sibling != null) // that must be an arrow
                {
                    shapes[i].sibling.SetOneParameter(newvalue, context.frame.Scale);
                }
            }
        }

        public bool IsAppliedSameParameterToSameShapes(ParameterChangeCommand cmd)
        {
            bool IsEqualCommands = true;
            // A match needs the same name and the same shapes, compared by reference, in the same
            // order: [a, b] against [b, a] does not match.
            if (this.name != cmd.name || cmd.shapes.Count != this.shapes.Count)
            {
                IsEqualCommands = false;
            }
            else
            {
                for (int i = 0; i < this.shapes.Count; i++)
                {
                    if (this.shapes[i] != cmd.shapes[i])
                    {
                        IsEqualCommands = false;
                        break;
                    }
                }
            }
            return IsEqualCommands;
        }

        public void FillOldParametersToCommand(ref ParameterChangeCommand cmd)
        {
            // Both commands must already have oldvalues, from Execute or FromXML. When the counts
            // agree, cmd takes this command's dictionary object, so undoing cmd restores values
            // from before this command ran; otherwise cmd keeps its own.
            if (this.oldvalues.Count == cmd.oldvalues.Count)
            {
                cmd.oldvalues = this.oldvalues;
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
			writer.StartCommandWrite(Command.ParameterChangeCommand, ID);
            writer.WritePureString("Name", name);
            writer.WriteShapesAndParameters("Old", oldvalues);
            writer.WriteOneShapeParameter("New", newvalue);
            writer.EndCommandWrite();
        }

        public static ParameterChangeCommand FromXML(CommandHolder holder, Dictionary<uint, Shape> shapesById)
        {
            string name = holder.GetPureString("Name");
            Dictionary<uint, ParameterHolder> oldDict = holder.GetShapesAndParameters("Old");
            Dictionary<Shape, ParameterHolder> shapePhDict = new Dictionary<Shape, ParameterHolder>();
            List<Shape> cmdShapes = new List<Shape>();
            // Shapes come from the keys of the saved old values, and IDs with no loaded shape are
            // skipped. The ShapeParameters set is null because Undo and Redo use only the holders.
            foreach (KeyValuePair<uint, ParameterHolder> pair in oldDict)
            {
                if (shapesById.ContainsKey(pair.Key))
                {
                    cmdShapes.Add(shapesById[pair.Key]);
                    shapePhDict.Add(shapesById[pair.Key], pair.Value);
                }
            }
            ParameterHolder phNew = holder.GetParameterHolder("New");
            ParameterChangeCommand cmd = new ParameterChangeCommand(cmdShapes, name, null);
            cmd.ID = holder.GetCommandID();
            cmd.oldvalues = shapePhDict;
            cmd.newvalue = phNew;
            return cmd;
        }
    }
}
