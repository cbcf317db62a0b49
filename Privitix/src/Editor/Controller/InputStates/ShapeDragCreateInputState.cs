using System.Windows.Input;
using System.Windows;
using Garsatra.Editor.Shapes;
using Garsatra.Editor.Controller.Commands;
using Garsatra.Editor.View.Components;
using CursorType = Garsatra.Editor.View.Components.CursorType;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Класс управления созданием любой фигуры по типу геометрических примитивов перетаскиванием. Также является базовым классом для более сложных создателей фигур.
	/// </summary>
	public class ShapeDragCreateInputState : Garsatra.Editor.Controller.InputState
	{
		/// <summary>
		/// Holds the shape being built; it is added to the ready stage in the constructor and
		/// either committed or removed again in Exit.
		/// </summary>
		protected Shape shape;
		/// <summary>
		/// Set only by DragEnd; Exit uses it to choose between recording the shape for undo and
		/// discarding it.
		/// </summary>
		protected bool isCompleted;
		/// <summary>
		/// Конструктор создателя фигуры перетаскиванием.
		/// </summary>
		/// <param name="controller">Контроллер редактора</param>
		/// <param name="creatingShape">Фигура, которую необходимо создать</param>
		/// <param name="position">Положение мыши в начале создания</param>
		/// <param name="mods">Нажатые одновременно с кликом кнопки клавиатуры</param>
		public ShapeDragCreateInputState(EditorController controller, Shape creatingShape, Point position, ModifierKeys mods)
			: base(controller)
		{
			shape = creatingShape;
			// The handler is removed again in Exit only when the drag completed.
			shape.NeedDoubleShape += new Shape.Simple(shape_NeedDoubleShape);
			// Mouse positions arrive in scaled frame coordinates, while shapes store real image
			// coordinates.
			Point realpoint = context.frame.ScaledToReal(position);
			// The visual is added before CreateShape so the shape draws on the stage from the very
			// first point.
			context.readyStage.AddEditorDrawingVisual(shape);
			shape.CreateShape(realpoint, mods, context.frame.Scale, context.glowLayer);

		}

		/// <summary>
		/// Проверяет, нужно ли изменить тип курсора на курсор задвоенной фигуры и делает это.
		/// </summary>
		/// <param name="need">Нужен ли курсор задвоенной фигуры</param>
		private void shape_NeedDoubleShape(bool need)
		{
			if (need)
				context.cursorShape.CurrentCursorType = CursorType.DoubleRound;
			else
				context.cursorShape.CurrentCursorType = CursorType.Round;
		}

		/// <summary>
		/// Пока продолжается перемещение, продолжать работу создателя фигуру сообразно перемещению мыши.
		/// </summary>
		/// <param name="position">Положение мыши при перемещении</param>
		/// <param name="mods">Значения комбинации кнопок клавиатуры</param>
		public override void DragMove(Point position, ModifierKeys mods)
		{
			Point realpoint = context.frame.ScaledToReal(position);
			shape.DragMove(realpoint, mods);
		}

		/// <summary>
		/// По окончанию перемещения мыши. Устанавливает конечный размер фигуры и переключается обратно в состояние ожидания.
		/// </summary>
		/// <param name="position">Конечное положение мыши</param>
		/// <param name="mods">Значения комбинации нажатых клавиш клавиатуры</param>
		public override void DragEnd(Point position, ModifierKeys mods)
		{
			Point realpoint = context.frame.ScaledToReal(position);
			shape.DragEnd(realpoint, mods);
			isCompleted = true;
			// Setting the new state triggers Exit on this one, so isCompleted must already be true
			// here or the finished shape would be deleted.
			context.InputState = new ReadyInputState(context);
		}

		/// <summary>
		/// Запрещает смену курсора, пока работает данный создатель.
		/// </summary>
		/// <returns></returns>
		public override bool CanChangeCursor()
		{
			return false;
		}

		/// <summary>
		/// Закрыть всплывающие окна редактора.
		/// </summary>
		public override void Enter()
		{
			context.ForcePopupsClose(true);
		}

		/// <summary>
		/// Сделать чистку.
		/// </summary>
		public override void Exit()
		{
			// A drag that never reached DragEnd leaves a partial shape, which is removed rather
			// than recorded.
			if (isCompleted)
			{
				//Это необходимо, чтобы стек команд запомнил фигуру с финальной геометрией
				ShapeAddCommand shapeAddCommand = new Commands.ShapeAddCommand(shape);
					shape.NeedDoubleShape -= new Shape.Simple(shape_NeedDoubleShape);
					// FreePen may have switched the cursor to the double form during the drag, so
					// it is reset to the plain round cursor.
					if (shape is FreePen)
					{
						context.cursorShape.CurrentCursorType = CursorType.Round;
					}
				try
				{
					// If Execute throws, the command is not added to history and the error is
					// swallowed.
					shapeAddCommand.Execute(context);
					context.AddCommandToHistory(shapeAddCommand);
				}
				catch
				{

				}
				
			}
			else
			{
				context.readyStage.DeleteEditorDrawingVisual(shape);
			}
			// Reset so that a second Exit does not record the same shape twice.
			isCompleted = false;
		}

		public override void KeyDown(Key key, ModifierKeys mods)
		{
			ForceCheckKey(mods);
		}

		public override void KeyUp(Key key, ModifierKeys mods)
		{
			ForceCheckKey(mods);
		}

		private void CheckChangeCursor()
		{
		}

		private void ForceCheckKey(ModifierKeys mods)
		{
			// Modifier changes after completion are ignored because the shape is no longer being
			// built.
			if (!isCompleted)
				shape.ForceModificationCheck(mods);
		}

	}
}
