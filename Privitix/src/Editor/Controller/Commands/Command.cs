/*
 * Base class for editor commands that change the document against an EditorController and can be
 * undone, redone and saved. Execute, Undo and Redo do nothing unless a subclass overrides them;
 * saving is always left to the subclass.
 */
using System.Collections.Generic;
using Garsatra.Editor.Shapes;
using Garsatra.Files;
using Garsatra.Editor;

namespace Garsatra.Editor.Controller.Commands
{
    public abstract class Command
    {
        public const string CropCommand = "Crop";
        public const string GeomChangedCommand = "GeoChng";
        public const string MoveCommand = "Move";
        public const string ParameterChangeCommand = "ParChange";
        public const string AddCommand = "Add";
        public const string DelCommand = "Del";
        public const string TextSetCommand = "TextSet";
        public const string ZOrderCommand = "Z";

        /// <summary>
        /// Identifier saved with the command and restored on load, as ResizeCommand does through
        /// StartCommandWrite and GetCommandID.
        /// </summary>
        public ulong ID;

        public abstract void InnerWriteToXML(PrivitixWriter writer, ref List<uint> writtedIDs, ref List<Shape> shapesToWrite);

        /// <summary>
        /// The default body is empty, so a subclass overrides only the steps it needs.
        /// </summary>
        public virtual void Execute(EditorController context)
        {
        }

        public virtual void Undo(EditorController context)
        {
        }

        public virtual void Redo(EditorController context)
        {
        }

        public virtual bool SlippingCommand
        {
            get { return false; }
        }
    }
}
