/*
 * Records a change to a text shape's text as a pair of old and new strings, so the editor can
 * switch between them on undo and redo. Undo and Redo both close the shape and then set the stored
 * string, and Execute does no work. Serialization writes the shape ID and both strings in base-64
 * form. FromXML rebuilds the command by looking up the shape by that ID in a map of shapes that
 * are already loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garsatra.Editor.Shapes;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Commands
{
    public class TextSetCommand:Command
    {
        TextShape textShape;
        string oldLine;
        string newLine;
        
        public TextSetCommand(TextShape shape,string oldtext,string newtext)
        {
            this.textShape = shape;
            this.oldLine = oldtext;
            this.newLine = newtext;
        }
        #region Command Members

        public override void Execute(EditorController context)
        {
            
        }

        public override void Redo(EditorController context)
        {
            this.textShape.Close(true);
            this.textShape.SetText(newLine);
        }

        public override void Undo(EditorController context)
        {
            this.textShape.Close(true);
            this.textShape.SetText(oldLine);
        }

        #endregion
        public  override void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs,ref List<Shape> shapesToWrite)
        {
            // The shape is queued for writing only when it has not been written and is not already
            // queued, so each shape is saved once even if many commands refer to it.
            if (!writtedIDs.Contains(this.textShape.ShapeId) && !shapesToWrite.Contains(this.textShape))
            {
                shapesToWrite.Add(textShape);
            }
            
            writer.StartCommandWrite(Command.TextSetCommand, ID);
            writer.WriteOneShapeID(textShape.ShapeId);
            writer.WriteTextIn64("Old", oldLine);
            writer.WriteTextIn64("New", newLine);
            writer.EndCommandWrite();

        }

         public static TextSetCommand FromXML(CommandHolder holder, Dictionary<uint, Shape> shapesById)
        {
            uint textShapeId = holder.GetShapeID();
            string old = holder.GetStringFrom64("Old");
            string news = holder.GetStringFrom64("New");
            return new TextSetCommand(shapesById[textShapeId] as TextShape, old, news){ID=holder.GetCommandID()};

        }
    }
}
