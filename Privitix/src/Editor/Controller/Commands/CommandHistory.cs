/*
 * Keeps an ordered list of editor commands and a cursor, indexAfterLastCommand. Commands below the
 * cursor are applied, and those at or above it can be redone. AddCommand drops that redo tail
 * before appending and merges back-to-back edits of the same parameter on the same shapes.
 * DirectAddCommand appends loaded commands without moving the cursor. Undo, Redo and UndoAll move
 * the cursor and call each command with the shared EditorController.
 */
using System.Collections.Generic;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Shapes;

namespace Garsatra.Editor.Controller.Commands
{
    public class CommandHistory
    {
        /// <summary>
        /// Callback for EnumerateCommands; both lists are passed by reference through every call so
        /// commands can share which shape IDs are written and which shapes still need writing.
        /// </summary>
        public delegate void EnumerationMethod(Command command, ref List<uint> writtedIDs, ref List<Shape> shapeToWrite);
        private int indexAfterLastCommand;
        private List<Command> commands = new List<Command>();
        private EditorController context;
        private ulong commandID;
        private bool undoAllApplied;

        /// <summary>
        /// The setter clamps only the upper end: with 5 commands, setting 8 stores 5.
        /// </summary>
        public int IndexAfterLastCommand 
        { 
            get 
            {
                return indexAfterLastCommand;
            } 
            set 
            {
                indexAfterLastCommand = value > commands.Count ? commands.Count : value;
            } 
        }
        /// <summary>
        /// Each read advances the counter before returning it, so starting from 0 the first read
        /// gives 1 and the next 2.
        /// </summary>
        public ulong NextCommandID
        {
            get
            {
                return ++commandID;                                
            }
        }
        public ulong MaxCommandID
        {
            get
            {
                return commandID;
            }
            set
            {
                commandID = value;
            }
        }

        public CommandHistory(EditorController icontext)
        {
            context = icontext;
        }

        /// <summary>
        /// Leaves commandID and undoAllApplied unchanged, so IDs issued after clearing keep
        /// counting upward.
        /// </summary>
        public void Clear()
        {
            commands.Clear();
            indexAfterLastCommand = 0;
        }

        /// <summary>
        /// Add some command to command list without executing it
        /// </summary>
        /// <param name="command"></param>
        public void DirectAddCommand(Command command)
        {
            undoAllApplied = false;
            // Raises the counter to the largest ID seen so later NextCommandID values do not
            // repeat loaded ones; the cursor is not moved, so appended commands count as redoable
            // until IndexAfterLastCommand is set.
            if (command.ID > commandID) commandID = command.ID;
            commands.Add(command);
        }

        /// <summary>
        /// Add some command to command list with executing it
        /// </summary>
        /// <param name="command"></param>
        public void AddCommand(Command command)
        {
            command.ID = NextCommandID;

            undoAllApplied = false;

            // Adding after an undo discards the undone tail: with 5 commands and the cursor at 3,
            // entries 3 and 4 are removed.
            if (indexAfterLastCommand < commands.Count)
            {
                commands.RemoveRange(indexAfterLastCommand, commands.Count - indexAfterLastCommand);
            }

            if (command is ParameterChangeCommand && indexAfterLastCommand != 0 &&
                commands[indexAfterLastCommand - 1] is ParameterChangeCommand)
            {
                ParameterChangeCommand lastCommand = commands[indexAfterLastCommand - 1] as ParameterChangeCommand;
                if (lastCommand.IsAppliedSameParameterToSameShapes(command as ParameterChangeCommand))
                {
                    ParameterChangeCommand cmd = (ParameterChangeCommand)command;
                    // The new command takes over the predecessor's saved old values and replaces
                    // it, so one Undo restores the state from before the whole run of edits.
                    lastCommand.FillOldParametersToCommand(ref cmd);

                    commands.Remove(lastCommand);
                    commands.Add(cmd);
                }
                else
                {
                    commands.Add(command);
                }
            }
            else
            {
                commands.Add(command);
            }

            indexAfterLastCommand = commands.Count;
        }

        public bool CanUndo()
        {
            return indexAfterLastCommand > 0;
        }

        public bool CanRedo()
        {
            return indexAfterLastCommand < commands.Count;
        }

        public void Undo()
        {
            bool wasSlipping = true;

            // Undo steps back through slipping commands together with the first non-slipping one
            // below them.
            while (CanUndo() && wasSlipping != false)
            {
                --indexAfterLastCommand;
                wasSlipping = commands[indexAfterLastCommand].SlippingCommand;

                // An exception from a command's Undo is caught and ignored; the cursor has already
                // moved, so that command counts as undone.
                try
                {
                    commands[indexAfterLastCommand].Undo(context);
                }
                catch
                {
                }
            }
        }

        public void Redo()
        {
            // The flag stays set until a command is added, so every Redo after UndoAll replays all
            // remaining commands.
            if (undoAllApplied)
            {
                while (CanRedo())
                {
                    try
                    {
                        commands[indexAfterLastCommand].Redo(context);
                    }
                    catch
                    {
                    }
                    ++indexAfterLastCommand;
                }
            }
            else
            {
                // Replays forward and stops after the first non-slipping command: over [A
                // non-slipping, B slipping, C slipping] from cursor 0, one Redo replays only A and
                // the next replays B and C.
                bool wasSlipping = true;

                while (CanRedo() && wasSlipping != false)
                {
                    wasSlipping = commands[indexAfterLastCommand].SlippingCommand;
                    try
                    {
                        commands[indexAfterLastCommand].Redo(context);
                    }
                    catch
                    {
                    }

                    ++indexAfterLastCommand;
                }
            }
        }

        /// <summary>
        /// Ignores slipping flags and walks the cursor down to 0, undoing every applied command
        /// from newest to oldest.
        /// </summary>
        public void UndoAll()
        {
            undoAllApplied = true;
            while (CanUndo())
            {
                --indexAfterLastCommand;

                try
                {
                    commands[indexAfterLastCommand].Undo(context);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Visits every stored command in list order, including undone ones above the cursor.
        /// </summary>
        public void EnumerateCommands(CommandHistory.EnumerationMethod method, ref List<uint> writtedIDs, ref List<Shape> shapeToWrite)
        {
            foreach (var command in commands)
            {
                method(command, ref writtedIDs, ref shapeToWrite);
            }
        }
    }
}
