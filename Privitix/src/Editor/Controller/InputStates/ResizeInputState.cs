using System;
using System.Windows;
using System.Windows.Input;
using Garsatra.Editor.View.Components;
using Garsatra.Editor.Controller.Commands;
using CursorType = Garsatra.Editor.View.Components.CursorType;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Resize mode: corner handles and a form with width and height change the picture's size
	/// while it is shown. OK, Enter or leaving the mode keeps the new size as one undoable step;
	/// Escape puts the old size back.
	/// </summary>
	public class ResizeInputState : Garsatra.Editor.Controller.InputState
	{
		private ResizeShapes resizeShapes;
		private int prevShapeIndex;
		private CursorType curtype;
		private bool restored;
		private bool cancelled;
		private Size oldSize;

		public ResizeInputState(EditorController context, int previousShapeIndex, CursorType currentType)
			: base(context)
		{
			curtype = currentType;
			prevShapeIndex = previousShapeIndex;
			context.frame.ZoomFit();
			oldSize = context.frame.FrameRealSize;
			// The ratio the form keeps when proportions are preserved is the size on entry.
			context.frame.RememberRatio();
		}

		public override void Enter()
		{
			resizeShapes = new ResizeShapes(context.markersLayer, context, Handle_OK);
		}

		private void Handle_OK(object sender, EventArgs e)
		{
			context.InputState = new ReadyInputState(context);
		}

		public override void KeyDown(Key key, ModifierKeys mods)
		{
			if (key == Key.Escape)
			{
				cancelled = true;
				context.InputState = new ReadyInputState(context);
			}
			else if (key == Key.Return)
			{
				context.InputState = new ReadyInputState(context);
			}
		}

		/// <summary>
		/// Removes the handles and the form, then records the size change, or undoes it when
		/// cancelled.
		/// </summary>
		public override void Exit()
		{
			resizeShapes.Dispose();
			Size newSize = context.frame.FrameRealSize;
			if (newSize != oldSize)
			{
				if (cancelled)
				{
					context.SetNewFrameSize(oldSize);
				}
				else
				{
					ResizeCommand resizeCommand = new ResizeCommand(oldSize, newSize);
					resizeCommand.Execute(context);
					context.AddCommandToHistory(resizeCommand);
				}
			}
			RestoreShape();
			context.frame.ZoomFit();
		}

		public override void ForceRestoreSavedShape()
		{
			RestoreShape();
		}

		/// <summary>
		/// Gives back the tool and cursor that were active before, once.
		/// </summary>
		private void RestoreShape()
		{
			if (!restored)
			{
				restored = true;
				context.ShapeIndex = prevShapeIndex;
				context.cursorShape.CurrentCursorType = curtype;
			}
		}

		public override void Close()
		{
			context.InputState = new ReadyInputState(context);
		}

		public override bool CanChangeCursor()
		{
			return false;
		}
	}
}
