using System.Windows;
using System.Windows.Input;

namespace Garsatra.Editor.Controller
{
	/// <summary>
	/// One mode of the editor's input (ready, drawing, selecting, cropping, resizing). The controller
	/// passes every mouse and key event to the active state; each handler does nothing unless a
	/// state overrides it.
	/// </summary>
	public abstract class InputState
	{
		protected EditorController context;

		protected InputState(EditorController controller)
		{
			context = controller;
		}

		public virtual void OnceClick(Point position, ModifierKeys mods)
		{
		}

		public virtual void DragStart(Point position, ModifierKeys mods)
		{
		}

		public virtual void DragMove(Point position, ModifierKeys mods)
		{
		}

		public virtual void DragEnd(Point position, ModifierKeys mods)
		{
		}

		public virtual void KeyDown(Key key, ModifierKeys mods)
		{
		}

		public virtual void KeyUp(Key key, ModifierKeys mods)
		{
		}

		/// <summary>
		/// Runs when the state becomes active.
		/// </summary>
		public virtual void Enter()
		{
		}

		/// <summary>
		/// Runs when another state replaces this one.
		/// </summary>
		public virtual void Exit()
		{
		}

		/// <summary>
		/// Finishes the work in progress, before undo or a new tool.
		/// </summary>
		public virtual void Close()
		{
		}

		/// <summary>
		/// Gives back the tool that was active before crop or resize.
		/// </summary>
		public virtual void ForceRestoreSavedShape()
		{
		}

		/// <summary>
		/// Whether the cursor may follow the shape under the pointer.
		/// </summary>
		public virtual bool CanChangeCursor()
		{
			return true;
		}
	}
}
