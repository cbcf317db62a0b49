using System.Windows.Input;
using System.Windows;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Класс управляющий курсором при ожидании любой работы с фигурами.
	/// </summary>
	public class ReadyInputState : InputState
	{
		/// <summary>
		/// Создает новый экземпляр объекта с заданным контроллером.
		/// </summary>
		/// <param name="controller">Контроллер</param>
		public ReadyInputState(EditorController controller):base(controller)
		{
		}

		/// <summary>
		/// Обрабатывает события клика по фрейму редактора и дает понять редактору что с ними делать: создавать, модифицировать выбранную фигуру или селектировать.
		/// </summary>
		/// <param name="position">Положение мыши в плоскости отрисовки на фрейме</param>
		/// <param name="mods">Нажатые кнопочки на клавиатуре</param>
		public override void OnceClick(Point position, ModifierKeys mods)
		{
			// Popups are closed before the click is handled, as DragStart also does.
			context.ForcePopupsClose(true);
			Point realpoint = context.frame.ScaledToReal(position);

			Shapes.Shape retShape = context.readyStage.GetVisualWithHit(realpoint);

			bool shouldSelect = false;
			bool shouldCreate = false;
			//проверить, а есть ли под курсором кто-нибудь (палата 6)
			if (retShape != null)
			{
				//Если можно перерисовывать фигуру И (если отключен статус для протягивания фигуры или фигура может создаватся одним кликом)
				if (retShape.CanBeOverdrawn && (!context.needDragState || context.canBeDrawnInOneClick))
				{
					shouldSelect = false;
					shouldCreate = true;
				}
				else
				{
					shouldSelect = true;
					shouldCreate = false;
				}
			}
			else
			{
				shouldSelect = false;
				//если погашен статус перетаскивания при создании фигуры ИЛИ фигуру можно нарисовать в 1 клик, то начать ее рисовать
				shouldCreate = !context.needDragState || context.canBeDrawnInOneClick;
			}
			//select
			if (shouldSelect)
			{
				context.InputState = new SelectInputState(context, retShape);
			}
			else
			{
				//create
				if (shouldCreate)
				{
					// shapeCreator is given the scaled position, since the creating state converts
					// it to real coordinates itself.
					context.InputState = context.shapeCreator(context, position, mods);
					//если рисуется фигура в 1 клик, то нужно сразу завершить её создание
					if (context.canBeDrawnInOneClick)
					{
						// A one-click shape has its drag finished at once with a zero-length move
						// at the same point, so it is committed right away.
						context.PassDragMoveToInput(position, mods);
						context.PassDragEndToInput(position, mods);
					}
				}
			}
		}

		/// <summary>
		/// Обрабатывает событие старта перетаскивания и передает контроллеру, что нужно либо начинать создавать, либо выделять фигуру.
		/// </summary>
		/// <param name="position">Положение мыши</param>
		/// <param name="mods">Комбинация кнопок клавиачуры</param>
		public override void DragStart(Point position, ModifierKeys mods)
		{
			context.ForcePopupsClose(true);
			Point realpoint = context.frame.ScaledToReal(position);
			Shapes.Shape retShape = context.readyStage.GetVisualWithHit(realpoint);
			bool shouldSelect = false;
			bool shouldCreate = false;
			//проверить, а есть ли под курсором кто-нибудь (палата 6)
			if (retShape != null)
			{
				//Если можно перерисовывать при создании фигуры (кликом на ней будет другая фигура) и необходимо жеста нажатия ЛКМ
				if (retShape.CanBeOverdrawn && context.needDragState)
				{
					shouldSelect = false;
					shouldCreate = true;
				}
				else
				{
					shouldSelect = true;
					shouldCreate = false;
				}
			}
			else
			{
				shouldSelect = false;
				//если нужно перетаскивать (для создания фигуры), то нужно создавать
				shouldCreate = context.needDragState;
			}
			//select
			if (shouldSelect)
			{
				context.InputState = new SelectInputState(context, retShape);
				// The drag start is passed on again so the new selection state records the grab
				// point and the move is not lost.
				context.PassDragStartToInput(position, mods);
			}
			else
			{
				//create
				if (shouldCreate)
				{
					context.InputState = context.shapeCreator(context, position, mods);
				}
			}
		}

		/// <summary>
		/// Погасить окна-помощники интерфейса редактора.
		/// </summary>
		public override void Enter()
		{
			// Unlike the clicks above, this passes false to ForcePopupsClose.
			context.ForcePopupsClose(false);
		}

	}
}
