using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Garsatra.Editor.Shapes;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.Controller.Commands;
using Garsatra.Editor.View.Components;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Класс управляющий выбором фигуры курсором. Также держит стек параметров, позволяет делать выделение с помощью ctrl.
	/// </summary>
	public class SelectInputState : InputState
	{
		/// <summary>
		/// Фигуры, с которыми будет работать редактор.
		/// </summary>
		private List<Shape> shapesToSelect;
		/// <summary>
		/// Точка захвата фигур при перетаскивании. По ней будет позиция фигур относительно курсора мыши.
		/// </summary>
		private Point dragPoint;
		/// <summary>
		/// Выбранные фигуры на редакторе.
		/// </summary>
		private List<Shape> selectedShapes = new List<Shape>();
		/// <summary>
		/// Если нельзя менять курсор, то нужно запретить менять.
		/// </summary>
		private bool allowChangeCursor = true;

		/// <summary>
		/// Можно менять курсор.
		/// </summary>
		/// <returns>Да/нет</returns>
		public override bool CanChangeCursor()
		{
			return allowChangeCursor;
		}

		/// <summary>
		/// Конструктор класса управления выделением для совместного управления несколькими фигурами.
		/// </summary>
		/// <param name="controller">Контроллер</param>
		/// <param name="hitShape">Фигура, по которой был сделан клик - хит сет.</param>
		public SelectInputState(EditorController controller, Shape hitShape)
			: base(controller)
		{
			// The shapes are only stored here; they are selected in Enter, once the state is
			// active.
			shapesToSelect = new List<Shape>();
			shapesToSelect.Add(hitShape);
		}

		/// <summary>
		/// Конструктор класса управления выделения для совместного управления несколькими фигурами. Список таких фигур передается в момент создания управления.
		/// </summary>
		/// <param name="controller">Контроллер</param>
		/// <param name="shapesList">Список фигур, которыми необходимо управлять совместно.</param>
		public SelectInputState(EditorController controller, List<Shape> shapesList)
			: base(controller)
		{
			shapesToSelect = new List<Shape>();
			foreach (var i in shapesList)
			{
				shapesToSelect.Add(i);
			}
		}


		/// <summary>
		/// Обновить параметры - удалить текущий и перезаписать.
		/// </summary>
		/// <param name="pars">Параметры</param>
		private void RenewParameters(ShapeParameters pars)
		{
			//ищем и удаляем обработчик изменения параметров
			context.shapeParameters.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Handle_ParametersChanged);
			//удаляем старый наборы в stack параметров и записываем в него новый набор параметров
			//необходимо удалить, ибо копирование не избавляет от события

			context.PopParameters();
			context.PushNewParameters(pars);
			//ставим обработчик обработки параметров.
			context.shapeParameters.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Handle_ParametersChanged);
		}

		/// <summary>
		/// Обработать событие, когда внесены изменения в параметры текущего контекста.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="e">Имя параметра, что был изменен</param>
		private void Handle_ParametersChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			//обработали изменение параметров - сделали команду на изменение.
			ParameterChangeCommand parameterChange = new Garsatra.Editor.Controller.Commands.ParameterChangeCommand(selectedShapes, e.PropertyName, context.shapeParameters);
			// Each property change becomes one undo entry for all selected shapes; if Execute
			// throws, nothing is recorded.
			try
			{
				parameterChange.Execute(context);
				context.AddCommandToHistory(parameterChange);
			}
			catch
			{ }
		}

		/// <summary>
		/// Обработка события: фигура может быть хитнутой либо нужно сбросить выделение.
		/// </summary>
		/// <param name="position">Координаты клика</param>
		/// <param name="mods">Нажатые клавиши клавиатуры</param>
		public override void OnceClick(Point position, ModifierKeys mods)
		{
			Point realpoint = context.frame.ScaledToReal(position);
			Shape retShape = context.readyStage.GetVisualWithHit(realpoint);

			// Contains(null) is false, so a click on empty space never counts as inside the
			// selection.
			bool inSelection = selectedShapes.Contains(retShape);
			//нашли фигуру-хитсет
			if (retShape != null)
			{
				//если выделена одна фигура в контексте и это теже самые фигуры И она является фигурой с текстом И она не открыта
				if (selectedShapes.Count == 1 && selectedShapes[0] == retShape && selectedShapes[0].NeedText == true && selectedShapes[0].IsOpened == false)
				{
					selectedShapes[0].Open(context.frame.ScaledToReal(position));
				}
				else if (selectedShapes.Count == 1 && selectedShapes[0] == retShape && selectedShapes[0].NeedText == true && selectedShapes[0].IsOpened == true)
				{
					selectedShapes[0].OnceClick(context.frame.ScaledToReal(position), mods);
				}
				//отменить сброс параметров клавой
				else if ((mods & ModifierKeys.Control) == ModifierKeys.Control)
				{
					//входит ли в состав выделенных фигур фигура?
					if (inSelection)
					{
						//снимаем выделение с фигуры. если выделенных фигур осталось 0, то резолвим управление на READY
						DeleteShapeFromSelection(retShape);
						// Removing the last shape with Ctrl leaves selection mode altogether.
						if (selectedShapes.Count == 0)
						{
							context.InputState = new ReadyInputState(context);
						}
					}
					else
					{
						//просто выделили. копаем дальше.
						AddShapeToSelection(retShape);
					}
				}
				else
				{
					// A plain click replaces the whole selection and takes on the parameters of
					// the clicked shape.
					DeleteAll();
					AddShapeToSelection(retShape);
					//выставляем параметры выделенных фигур
					RenewParameters(retShape.parameters);
				}
			}
			//хит сет пуст
			else
			{
				//если контрола нет
				if ((mods & ModifierKeys.Control) != ModifierKeys.Control)
				{
					//чистим все готовое
					DeleteAll();
					//переключаемся в ready 
					context.InputState = new ReadyInputState(context);
				}
			}
		}

		/// <summary>
		/// Обработка события начала перетаскивания фигуры.
		/// </summary>
		/// <param name="position">Положение мыши</param>
		/// <param name="mods">Комбинация нажатых кнопок клавиатуры</param>
		public override void DragStart(Point position, ModifierKeys mods)
		{
			//запретить менять изображение курсора извне.
			allowChangeCursor = false;
			context.projector.Cursor = System.Windows.Input.Cursors.SizeAll;
			Point realpoint = context.frame.ScaledToReal(position);
			Shape retShape = context.readyStage.GetVisualWithHit(realpoint);

			bool inSelection = selectedShapes.Contains(retShape);
			//если хит не попал в выделенные фигуры
			if (retShape == null || inSelection == false)
			{
				//то нужно ресетнуть
				context.InputState = new ReadyInputState(context);
				context.PassDragStartToInput(position, mods);
			}
			else
			{
				//запомним смещение для перетаскивания фигуры
				dragPoint = position;
			}
		}

		/// <summary>
		/// Обработка события когда контэкст передает совместному управлению перетаскивание.
		/// </summary>
		/// <param name="position">Положение мыши</param>
		/// <param name="mods">Комбинация кнопок клавиатуры</param>
		public override void DragMove(Point position, ModifierKeys mods)
		{
			double shiftX;
			double shiftY;
			// The shift is measured from the grab point each time, not from the last move, and
			// converted to real units: at a scale of 0.5, 20 scaled pixels give 40 real ones.
			shiftX = context.frame.ScaledToRealX(position.X - dragPoint.X);
			shiftY = context.frame.ScaledToRealY(position.Y - dragPoint.Y);
			//перемещение избранных фигур
			foreach (Shape i in selectedShapes)
			{
				// The offset is only temporary; MoveCommand in DragEnd makes it permanent and
				// records it for undo.
				i.SetNewTemporaryPosition(shiftX, shiftY);
			}
		}

		/// <summary>
		/// Обработка события окончания перетаскивания фигур.
		/// </summary>
		/// <param name="position">Положение мыши</param>
		/// <param name="mods">Горячие кнопочки</param>
		public override void DragEnd(Point position, ModifierKeys mods)
		{
			allowChangeCursor = true;
			//перемещение избранных фигур в команду
			Garsatra.Editor.Controller.Commands.MoveCommand moveCommand = new MoveCommand(selectedShapes);
			try
			{
				moveCommand.Execute(context);
				context.AddCommandToHistory(moveCommand);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Обработать нажатие клавиш клавиатуры.
		/// </summary>
		/// <param name="key">Нажатая клавиша</param>
		/// <param name="mods">Кнопки-модификаторы</param>
		public override void KeyDown(Key key, ModifierKeys mods)
		{
			// While a single text shape is open, every key goes to the text, so Delete and
			// Backspace edit text instead of deleting the shape.
			if (selectedShapes.Count == 1 && selectedShapes[0].NeedText == true && selectedShapes[0].IsOpened == true)
			{
				selectedShapes[0].KeyDown(key, mods);
				return;
			}
			if (key == Key.Delete || key == Key.Back)
			{
				// Delete with any modifier held does nothing.
				if (mods == ModifierKeys.None)
				{
					ShapeDeleteCommand shapeDeleteCommand = new Commands.ShapeDeleteCommand(selectedShapes);
					try
					{
						shapeDeleteCommand.Execute(context);
						context.AddCommandToHistory(shapeDeleteCommand);
					}
					catch
					{

					}
				}
			}
		}

		public override void Exit()
		{
			DeleteAll();
			// This pops the parameter set that Enter pushed, keeping the controller's stack
			// balanced.
			context.PopParameters();
		}

		public override void Enter()
		{
			// With an empty list there is nothing to select, so the state switches straight back
			// to ready.
			if (shapesToSelect.Count > 0)
			{
				foreach (Shape i in shapesToSelect)
				{
					AddShapeToSelection(i);
				}
				// Parameters come from the first shape only, even when several shapes are
				// selected.
				context.PushNewParameters(shapesToSelect[0].parameters);
				context.shapeParameters.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Handle_ParametersChanged);
				// The list is cleared so that a second Enter does not select the same shapes
				// again.
				shapesToSelect.Clear();
			}
			else
			{
				context.InputState = new ReadyInputState(context);
			}
		}

		/// <summary>
		/// Добавить фигуру в список выделенных.
		/// </summary>
		/// <param name="shape">Фигура, которую необходимо добавить в выделение</param>
		private void AddShapeToSelection(Shape shape)
		{
			try
			{
				//выключить текст, если только один выбран в селекции
				if (selectedShapes.Count == 1 && selectedShapes[0].IsOpened == true)
				{
					selectedShapes[0].Close(true);
				}
				//выдручка фигуры в front в зависимости от того, выбрана ли она
				context.readyStage.PushShapeToFirstPlan(shape, context);
				shape.CreateGlow(context.glowLayer, true);
				shape.CreateMarkers(context.markersLayer, context.projector.frame, context);
				//запишем фигуру в выделенные
				selectedShapes.Add(shape);
			}
			catch { }

		}

		/// <summary>
		/// Фигура больше не выделена - удалить из визуального контекста и контекста селектора.
		/// </summary>
		/// <param name="shape">Шейп, который необходимо удалить из выделения</param>
		/// <param name="deleteFromCollection">Если True, то необходимо удалить фигуру из списка выделенных фигур</param>
		private void DeleteShapeFromSelection(Shape shape, bool deleteFromCollection = true)
		{
			try
			{
				shape.ReleaseGlow();
				shape.ReleaseMarkers();
				shape.Close(true);
				// DeleteAll passes false because it is iterating selectedShapes and clears the
				// list afterwards; removing inside the loop would break the enumeration.
				if (deleteFromCollection)
					selectedShapes.Remove(shape);
			}
			catch { }
		}

		/// <summary>
		/// Сбросить выбранную фигуру в заглушенное состояние если это она.
		/// </summary>
		public override void Close()
		{
			if (selectedShapes.Count == 1)
			{
				selectedShapes[0].Close(true);
			}
		}


		/// <summary>
		/// Удалить все выбранные фигуры из состава визуального компонента, к котоому они приаттачены.
		/// </summary>
		private void DeleteAll()
		{
			foreach (Shape i in selectedShapes)
			{
				DeleteShapeFromSelection(i, false);
			}
			selectedShapes.Clear();
		}
	}
}
