using System.Windows.Input;
using System.Windows;
using Garsatra.Editor.Shapes;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Используется при создании фигуры текста и заправляет условиями для ввода текста, созданного вбивкой с клавиатуры.
	/// </summary>
	public class TextCreateState : InputState
	{
		protected TextShape shape;
		/// <summary>
		/// Конструктор класса управления курсором при создании фигуры текста.
		/// </summary>
		/// <param name="controller">Контроллер редактора</param>
		/// <param name="textShape">Фигура текста</param>
		/// <param name="position">Положение мыши после клика по фрейму редактора</param>
		/// <param name="mods">Нажатые одновременно с кликом клавиши клавиатуры</param>
		public TextCreateState(EditorController controller, Shapes.TextShape textShape, Point position, ModifierKeys mods, bool makeScale = true)
			: base(controller)
		{
			shape = textShape;
			// делаем обратный перевод из отрисованных в реальные размеры.
			Point realpoint = makeScale ? context.frame.ScaledToReal(position) : position;
			context.readyStage.AddEditorDrawingVisual(shape);
			// The glow is created before CreateShape, which receives the same glow layer.
			shape.CreateGlow(context.glowLayer, false);
			shape.CreateShape(realpoint, mods, context.frame.Scale, context.glowLayer);
		}

		/// <summary>
		/// Поставить курсор текста в позицию клика, если фигура текста кликнута - в противном случае освобождение фигуры из под управления - создание завершено.
		/// </summary>
		/// <param name="position">Положение курсора мыши над фигурой</param>
		/// <param name="mods">Одновременно нажатые клавиши на клавиатуре</param>
		public override void OnceClick(Point position, ModifierKeys mods)
		{
			//обратный маштабу пересчет
			Point realpoint = context.frame.ScaledToReal(position);
			Shapes.Shape retShape = context.readyStage.GetVisualWithHit(realpoint);
			//если попали в фигуру с текстом
			if (retShape == shape)
			{
				shape.OnceClick(realpoint, mods);
			}
			else
			{
				context.InputState = new ReadyInputState(context);
			}
		}

		/// <summary>
		/// Вбивка с клавиатуры.
		/// </summary>
		/// <param name="key">Нажатая травиша</param>
		/// <param name="mods">Комбинация кнопок-модификаторов</param>
		public override void KeyDown(Key key, ModifierKeys mods)
		{
			shape.KeyDown(key, mods);
		}

		public override void DragStart(Point position, ModifierKeys mods)
		{
			// Dragging the new text hands it to selection, which then receives the same drag start
			// so the move begins at once.
			context.InputState = new SelectInputState(context, shape);
			context.PassDragStartToInput(position, mods);
		}

		/// <summary>
		/// Следить за изменением свойств состояния рисования (например, сбросившиеся цвета после новой работы с SelectInputState). Тогда фигура меняет активные свои цветовые параметры.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="e">Содержит имя свойства, что изменилось</param>
		protected void Handle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			ParameterHolder retholder;
			shape.SetParameters(e.PropertyName, context.shapeParameters, context.frame.Scale, out retholder);
			// A bubble caption also updates its arrow, so both parts keep the same colours.
			if (shape.sibling != null)
			{
				shape.sibling.SetParameters(e.PropertyName, context.shapeParameters, context.frame.Scale, out retholder);
			}
		}

		public override void Enter()
		{
			try
			{
				context.shapeParameters.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Handle_PropertyChanged);
			}
			catch { }
		}

		public override void Exit()
		{
			try
			{
				// The handler is removed before Close and commit so that later parameter changes
				// no longer reach this shape.
				context.shapeParameters.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Handle_PropertyChanged);
				shape.ReleaseGlow();
			}
			catch { }
			shape.Close(false);
			// Text with no content is dropped instead of being recorded as an empty shape.
			if (shape.IsCompleted())
			{
				Commands.ShapeAddCommand shapeAddCommand = new Commands.ShapeAddCommand(shape);
				try
				{
					shapeAddCommand.Execute(context);
					context.AddCommandToHistory(shapeAddCommand);
				}
				catch { }
			}
			else
			{
				context.readyStage.DeleteEditorDrawingVisual(shape);
			}
		}

		public override void Close()
		{
			context.InputState = new ReadyInputState(context);
		}
	}
}
