using System.Windows;
using System.Windows.Input;
using Garsatra.Editor.Shapes;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Управление курсором при создании текста для фигуры "Облако с текстом".
	/// </summary>
	public class BubbleTextInputState : TextCreateState
	{
		public BubbleTextInputState(EditorController controller, TextShape textShape, Point position, ModifierKeys mods, bool makeScale = true)
			: base(controller, textShape, position, mods, makeScale)
		{
		}

		/// <summary>
		/// Убрать шейп текста, если текст пуст - в концепции облака с текстом не имеет смысла его рисовать.
		/// </summary>
		public override void Exit()
		{
			try
			{
				context.shapeParameters.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Handle_PropertyChanged);
				shape.ReleaseGlow();
			}
			catch
			{
			}
			shape.Close(false);
			// Unlike the base class, nothing is recorded for undo here, only the empty text is
			// removed.
			if (!shape.IsCompleted())
			{
				context.readyStage.DeleteEditorDrawingVisual(shape);
			}
		}
	}
}
