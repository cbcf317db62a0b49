using System;
using System.Windows;

namespace Garsatra.Editor.Controller
{
	/// <summary>
	/// Класс, передающий в контроллер события мыши
	/// </summary>
	public class MouseController
	{
		/// <summary>
		/// Событие "Клик"
		/// </summary>
		public event EventHandler<PointArgs> OnOnceClick;
		/// <summary>
		/// Срабатывает, когда на контроллер приходится событие клика
		/// </summary>
		/// <param name="point">Позиция курсора мыши при его осуществлении</param>
		protected virtual void OnceClick(Point point)
		{
			if (OnOnceClick != null)
			{
				OnOnceClick(this, new PointArgs(point));
			}
		}
		/// <summary>
		/// Событие "начало перетаскивания"
		/// </summary>
		public event EventHandler<PointArgs> OnDragStart;
		/// <summary>
		/// Срабатывает, когда на контроллер приходится событие начала перетаскивания мыши
		/// </summary>
		/// <param name="point">Позиция курсора при начале перетаскивания</param>
		protected virtual void DragStart(Point point)
		{
			if (OnDragStart != null)
			{
				OnDragStart(this, new PointArgs(point));
			}
		}
		/// <summary>
		/// Событие "Перетаскивание"
		/// </summary>
		public event EventHandler<PointArgs> OnDragMove;
		/// <summary>
		/// Срабатывает, когда на контроллер приходится событие перетаскивания
		/// </summary>
		/// <param name="point">Позиция курсора при перетаскивании</param>
		protected virtual void DragMove(Point point)
		{
			if (OnDragMove != null)
			{
				OnDragMove(this, new PointArgs(point));
			}
		}
		/// <summary>
		/// Событие "Конец перетаскивания"
		/// </summary>
		public event EventHandler<PointArgs> OnDragEnd;
		/// <summary>
		/// Срабатывает, когда на контроллер приходится событие окончания перетаскивания
		/// </summary>
		/// <param name="point">Позиция курсора при окончании перетаскивания</param>
		protected virtual void DragEnd(Point point)
		{
			if (OnDragEnd != null)
			{
				OnDragEnd(this, new PointArgs(point));
			}
		}

		/// <summary>
		/// Показывает, можно ли обрабатывать событие "клик"
		/// </summary>
		private bool canOnce;
		/// <summary>
		/// Показывает, происходит ли сейчас перетаскивание
		/// </summary>
		private bool isDragging;
		/// <summary>
		/// Хранение стартовой позиции мыши
		/// </summary>
		private Point startPoint;
		/// <summary>
		/// Зафиксирована ли мышь
		/// </summary>
		private bool isCaptured;
		/// <summary>
		/// Обрабатывает событие, когда кнопка мыши нажата.
		/// </summary>
		/// <param name="point">Позиция курсора при нажатии кнопки мыши</param>
		/// <param name="isLeftPressed">Нажата ли ЛКМ</param>
		/// <param name="isRightPressed">Нажата ли ПКМ</param>
		public void MouseDown(Point point, UIElement mouseholder, bool isLeftPressed, bool isRightPressed)
		{
			// Only a left button press without the right button starts a click or a drag.
			if (isLeftPressed && !isRightPressed)
			{
				canOnce = true;
				startPoint = point;
				isDragging = true;
				try
				{
					// The mouse is captured so that the release is received even outside the
					// element; if capture fails, it is not released later.
					isCaptured = mouseholder.CaptureMouse();
				}
				catch
				{
					isCaptured = false;
				}

			}
		}
		/// <summary>
		/// Обрабатывает событие, когда кнопка мыши отпущена
		/// </summary>
		/// <param name="point">Позиция курсора при отпускании кнопки мыши</param>
		public void MouseUp(Point point, UIElement mouseholder)
		{
			if (isCaptured)
				mouseholder.ReleaseMouseCapture();
			// Not moving between press and release gives a click; any movement turns it into a
			// drag, which ends here.
			if (canOnce)
			{
				OnceClick(point);
			}
			else if (isDragging)
			{
				DragEnd(point);
			}
			canOnce = false;
			isDragging = false;

		}
		/// <summary>
		/// Обрабатывает событие, когда мышь перемещается.
		/// </summary>
		/// <param name="point">Позиция курсора мыши при перемещении</param>
		public void MouseMove(Point point)
		{
			if (canOnce)
			{
				// Any change of position, even one pixel, turns a pending click into a drag.
				if (point.X != startPoint.X || point.Y != startPoint.Y)
				{
					canOnce = false;
					if (isDragging)
					{
						// DragStart receives the first moved point, not the press point, which is
						// kept in startPoint.
						DragStart(point);
					}
				}
			}
			else if (isDragging)
			{
				DragMove(point);
			}
		}

		/// <summary>
		/// Прерывает режим перетаскивания, когда пользователь переходит на UI кнопки мыши.
		/// </summary>
		public void InterruptDrag()
		{
			// Nothing is sent after this, so the current input state receives no DragEnd for a
			// drag that had already started.
			canOnce = false;
			isDragging = false;
		}
	}

	/// <summary>
	/// Класс, используемый для обработки событий мыши
	/// </summary>
	public class PointArgs : EventArgs
	{
		///<summary>
		///Создание экземпляра класса с заданным Point
		///</summary>
		///<param name="newpoint">Нужный Point</param>
		public PointArgs(Point newpoint)
		{
			this.point = newpoint;
		}
		///<summary>
		///Хранит Point
		///</summary>
		public Point point;
	}
}
