using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Garsatra.Editor.View.Components;
using CursorType = Garsatra.Editor.View.Components.CursorType;
using Garsatra.Editor.Controller.Commands;

namespace Garsatra.Editor.Controller.InputStates
{
	/// <summary>
	/// Crop mode: it shows a crop frame with a confirm form, Enter or the button applies the crop,
	/// and Escape cancels it.
	/// </summary>
	public class CropInputState : Garsatra.Editor.Controller.InputState
	{
		/// <summary>
		/// Данные кропа
		/// </summary>
		private Garsatra.Editor.View.Components.Crop crop;
		/// <summary>
		/// Вид интерфейса кропа.
		/// </summary>
		private View.Components.CropForm cropForm;
		/// <summary>
		/// Индекс фигуры на фрейме, до включения кропа.
		/// </summary>
		private int prevShapeIndex;
		/// <summary>
		/// Если true, то номер фигуры уже восстановлен. Необходимо, чтобы не делать этого дважды.
		/// </summary>
		private bool restored;
		/// <summary>
		/// Курсор, который действовал до кропа. Восстановить по завершению кропа.
		/// </summary>
		private Garsatra.Editor.View.Components.CursorType curtype;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="context">Контроллер редактора</param>
		public CropInputState(EditorController context, int previousShapeIndex, CursorType currentType)
			: base(context)
		{
			curtype = currentType;
			// The frame is zoomed to fit before the crop is created, so the crop frame is built on
			// the whole image.
			context.frame.ZoomFit();
			crop = new Crop(context.frame.frontStage, context.markersLayer, context);
			prevShapeIndex = previousShapeIndex;
		}

		/// <summary>
		/// Считывает Enter или ESC - как единственный способ отменить кроп или применить кроварварство.
		/// </summary>
		/// <param name="key">Ключ</param>
		/// <param name="mods">Модификаторы - шифты, контролы etc.</param>
		public override void KeyDown(Key key, ModifierKeys mods)
		{
			if (key == Key.Escape)
			{
				// Cancelling only leaves the mode; Exit still restores the shape index and the
				// cursor.
				context.InputState = new ReadyInputState(context);
			}
			else if (key == Key.Return)
			{
				FixCrop();
			}
		}

		/// <summary>
		/// Применить кроп - вырезать и сдвинуть так, как предписывает рубильник кропа.
		/// </summary>
		public void FixCrop()
		{
			Rect cropped = crop.CurrentRect;
			// A crop of zero width or height is not applied and not recorded, but the mode is
			// still left.
			if ((cropped.Width > 0) && (cropped.Height > 0))
			{
				// The command keeps both the current frame rectangle and the new one, which lets
				// undo go back to the old one.
				CropCommand cropCommand = new Garsatra.Editor.Controller.Commands.CropCommand(context.frame.GetCurrentRect(), cropped);
				cropCommand.Execute(context);
				context.AddCommandToHistory(cropCommand);
			}
			context.InputState = new ReadyInputState(context);
		}

		/// <summary>
		/// Зацепится за события и создать интерфейс кропа.
		/// </summary>
		public override void Enter()
		{
			CreateForm();
		}

		/// <summary>
		/// Создать и встроить в дерево интерфейс формы кропа и сопутствующие события.
		/// </summary>
		private void CreateForm()
		{
			cropForm = new View.Components.CropForm(crop);
			cropForm.button.OnClick += new EventHandler(button_OnClick);
			context.frame.markersLayer.Children.Add(cropForm);
			crop.GeometryChanged += new EventHandler(crop_GeometryChanged);
			SetFormPosition();
		}

		private void button_OnClick(object sender, EventArgs e)
		{
			FixCrop();
		}

		private void crop_GeometryChanged(object sender, EventArgs e)
		{
			SetFormPosition();
		}

		/// <summary>
		/// Установить интерфейс форме в место, исходя из координат квадратика кропа.
		/// </summary>
		private void SetFormPosition()
		{
			double left, top;
			double scaledWidth = context.frame.RealToScaledX(crop.RealWidth);
			double scaledHeight = context.frame.RealToScaledY(crop.RealHeight);
			// The top and left edges are taken as the minimum of both corners, because the crop
			// can be dragged in any direction.
			double northY = context.frame.RealToScaledWithYoffset(Math.Min(crop.NorthWest.Y, crop.SouthEast.Y));
			double westX = context.frame.RealToScaledWithXoffset(Math.Min(crop.NorthWest.X, crop.SouthEast.X));
			var frameLeft = Canvas.GetLeft(context.frame);
			var frameTop = Canvas.GetTop(context.frame);

			// By default the form is centred inside the crop rectangle.
			left = westX + (scaledWidth - cropForm.Width) / 2;
			top = northY + (scaledHeight - cropForm.Height) / 2;
			// The form fits inside only with 10 pixels to spare, so a crop 110 wide holds a form
			// up to 100 wide.
			bool fitsWidth = scaledWidth >= cropForm.Width + 10;
			bool fitsHeight = scaledHeight >= cropForm.Height + 10;
			// если по вертикали больно мелко - двигаем в сторону.
			if (!fitsHeight)
			{
				// When the crop is too low, the form goes 10 pixels above it, or below it if that
				// would leave the top edge.
				top = northY - cropForm.Height - 10;
				if (top < 0)
				{
					top = northY + scaledHeight + 10;
				}
			}
			else if (!fitsWidth) // иначе пробуем по горизонтали выровнить
			{
				// When the crop is too narrow, the form goes 10 pixels to the left of it, or to
				// the right if that would go past the left edge.
				left = westX - cropForm.Width - 10;
				if (left < 0)
				{
					left = westX + scaledWidth + 10;
				}
			}
			// если фрейм может двигаться, а кроп ушел за него, то сдвигаем окно еще дальше
			if (!double.IsNaN(frameTop) && top < 0 && Math.Abs(top) > frameTop)
			{
				top = northY + scaledHeight + 10;
			}

			if (!double.IsNaN(frameLeft) && left < 0 && Math.Abs(left) > frameLeft)
			{
				left = westX + scaledWidth + 10;
			}

			Canvas.SetLeft(cropForm, left);
			Canvas.SetTop(cropForm, top);

		}

		/// <summary>
		/// Отцепиться от событий и убрать интерфейс. 
		/// </summary>
		public override void Exit()
		{
			crop.GeometryChanged -= new EventHandler(crop_GeometryChanged);
			context.frame.markersLayer.Children.Remove(cropForm);
			cropForm.button.OnClick -= new EventHandler(button_OnClick);
			// After this the crop object is not used any more; a new CropInputState builds a new
			// one.
			crop.Dispose();
			RestoreShape();
			context.frame.ZoomFit();
		}

		public override void ForceRestoreSavedShape()
		{
			RestoreShape();
		}

		/// <summary>
		/// Вернуть сохраненную, когда-то до включения кропа - фигуру.
		/// </summary>
		private void RestoreShape()
		{
			// Restore can run both through ForceRestoreSavedShape and through Exit; the flag makes
			// it happen only once.
			if (restored == false)
			{
				restored = true;
				context.ShapeIndex = prevShapeIndex;
				context.cursorShape.CurrentCursorType = curtype;
			}
		}

		/// <summary>
		/// Переключиться в резолвер статиса ReadyInputState - дефолтное для редактора состояние.
		/// </summary>
		public override void Close()
		{
			context.InputState = new ReadyInputState(context);
		}

		/// <summary>
		/// Запретить смену курсора - все позиции его указаны в CropInputState.
		/// </summary>
		/// <returns></returns>
		public override bool CanChangeCursor()
		{
			return false;
		}
	}
}
