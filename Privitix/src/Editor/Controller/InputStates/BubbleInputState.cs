using System.Windows.Input;
using System.Windows;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Управление курсором при создании фигуры "Облако с текстом"
	/// </summary>
	public class BubbleInputState : ShapeDragCreateInputState
	{
		/// <summary>
		/// The arrow is created first; the caption text shape is created only once the arrow drag
		/// ends.
		/// </summary>
		public BubbleInputState(EditorController controller, Point position, ModifierKeys mods)
			: base(controller, new Shapes.ArrowForBubble(controller.shapeParameters, controller.frame.Scale, controller.frame.ResizeScaleX, controller.frame.ResizeScaleY, controller, controller.NextIDForShape), position, mods)
		{
		}

		/// <summary>
		/// Переключиться на управлением фигуры текста после создания основной - стрелки.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="mods"></param>
		public override void DragEnd(Point position, ModifierKeys mods)
		{
			// Unlike the base DragEnd, this does not switch to ReadyInputState; it hands control
			// to text input for the caption.
			Point realpoint = context.frame.ScaledToReal(position);
			shape.DragEnd(realpoint, mods);
			isCompleted = true;
			Point origin;
			Shapes.TextShape.TextAnchor alignment;
			(shape as Shapes.ArrowForBubble).GetOriginAndAlignment(out origin, out alignment);
			Shapes.TextShapeForBubble newbie = new Shapes.TextShapeForBubble(context.shapeParameters, context.frame.Scale, context.frame.ResizeScaleX, context.frame.ResizeScaleY, context, alignment, context.NextIDForShape, context.frame.markersLayer);
			// Arrow and text are linked both ways so that moves and parameter changes reach both
			// of them.
			shape.sibling = newbie;
			newbie.sibling = shape;
			// ForceFocus in order to type text.
			context.InputState = new BubbleTextInputState(context, newbie, origin, mods, false);
		}
	}
}
