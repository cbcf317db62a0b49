using System;
using Garsatra.Editor.Parameters;
using System.Windows;
using Garsatra.Editor.Controller;
using Garsatra.Files;

namespace Garsatra.Editor.Shapes
{
	/// <summary>
	/// Класс обобщения стрелки для всплывающей фигуры "Облако с текстом".
	/// </summary>
	public class ArrowForBubble : Arrow
	{
		Controller.EditorController context;

		public ArrowForBubble(ShapeParameters pars, double scale, double scaleX, double scaleY, EditorController controller, uint shapeid)
			: base(pars, scale, scaleX, scaleY, shapeid)
		{
			context = controller;
		}

		/// <summary>
		/// ctor for full scale frame only
		/// </summary>
		public ArrowForBubble(ShapeParameters pars, double realWidth, EditorController controller, uint shapeid, bool useRealWidth )
			:base( pars, realWidth, shapeid, useRealWidth)
		{
			context = controller;
		}

		/// <summary>
		/// алгоритм для задания точки originky и alignmenta
		/// </summary>
		public void GetOriginAndAlignment(out Point origin, out TextShape.TextAnchor anchor)
		{
			// When modified is set, start and end are swapped before the angle is measured.
			Point start = modified ? realEnd : realStart;
			Point end = modified ? realStart : realEnd;
			double angle = Math.Atan2(end.Y - start.Y, end.X - start.X);
			// A quarter of pi is 45 degrees, so the four branches split the circle into 90-degree
			// sectors.
			double quarterPi = Math.PI / 4;
			origin = new Point();
			// Atan2 returns values from minus pi to pi; anything beyond 135 degrees either way
			// means the arrow points left from start.
			if (angle > 3 * quarterPi || angle < -3 * quarterPi)
			{
				anchor = TextShape.TextAnchor.MiddleLeft;
				// The text is offset 10 units sideways or 3 units vertically from the start point,
				// away from the arrow.
				origin.X = start.X + 10;
				origin.Y = start.Y;
			}
			else if (angle > quarterPi)
			{
				anchor = TextShape.TextAnchor.MiddleBottom;
				origin.X = start.X;
				origin.Y = start.Y - 3;
			}
			else if (angle > -quarterPi)
			{
				anchor = TextShape.TextAnchor.MiddleRight;
				origin.X = start.X - 10;
				origin.Y = start.Y;
			}
			else
			{
				anchor = TextShape.TextAnchor.MiddleTop;
				origin.X = start.X;
				origin.Y = start.Y + 3;
			}
		}

		/// <summary>
		/// установить новый temporary offset - с учетом sibling
		/// </summary>
		/// <param name="Xoffset"></param>
		/// <param name="Yoffset"></param>
		public override void SetNewTemporaryPosition(double Xoffset, double Yoffset)
		{
			base.SetNewTemporaryPosition(Xoffset, Yoffset);
			if (sibling != null)
			{
				TextShapeForBubble siblingHolder = sibling as TextShapeForBubble;
				// Moving the arrow also moves its caption; the caption is moved through the
				// FromSibling method so it does not call back into the arrow without end.
				siblingHolder.SetNewTemporaryPositionFromSibling(Xoffset, Yoffset);
			}
		}
		/// <summary>
		/// Установка смещения от sibling - иначе будет бесконечный цикл
		/// </summary>
		/// <param name="Xoffset"></param>
		/// <param name="Yoffset"></param>
		public void SetNewTemporaryPositionFromSibling(double Xoffset, double Yoffset)
		{
			base.SetNewTemporaryPosition(Xoffset, Yoffset);
		}

		/// <summary>
		/// зафиксировать смещение - сделать его постоянным с учетом sibling
		/// </summary>
		/// <param name="realDX"></param>
		/// <param name="realDY"></param>
		public override void FixTemporaryOffset(out double realDX, out double realDY)
		{
			base.FixTemporaryOffset(out realDX, out realDY);
			if (sibling != null)
			{
				double fake, fake2;
				TextShapeForBubble siblingHolder = sibling as TextShapeForBubble;
				// The caption's own offset is not reported; only the arrow's offset is returned.
				siblingHolder.FixTemporaryOffset(out fake, out fake2);
			}
		}

		/// <summary>
		/// Зафиксировать смещение - сделать его постоянным, но без учета sibling
		/// </summary>
		/// <param name="realDX"></param>
		/// <param name="realDY"></param>
		public void FixTemporaryOffsetFromSibling(out double realDX, out double realDY)
		{
			base.FixTemporaryOffset(out realDX, out realDY);
		}

		/// <summary>
		/// Переписать точки - внести в текст изменения
		/// </summary>
		protected override void PointsChanged()
		{
			// Any change to the arrow points moves the caption and changes its anchor, so the text
			// stays on the far side of the arrow start.
			if (sibling != null)
			{
				TextShapeForBubble siblingHolder = sibling as TextShapeForBubble;
				Point origin;
				TextShape.TextAnchor anchor;
				GetOriginAndAlignment(out origin, out anchor);
				siblingHolder.RefreshOriginAndAnchor(origin, anchor);
			}
		}

		public override String ToString()
		{
			return "bubble";
		}

		/// <summary>
		/// Записать состояние о себе в XML
		/// </summary>
		/// <param name="writer">Указатель конца записи XML</param>
		/// <returns>Записал ли я себя в XML?</returns>
		protected override bool StartWriteSelfToXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder )
		{
			writer.StartWriteShape( "Bubble", zorder, id );
			writer.WritePoint("Start", realStart);
			writer.WritePoint("End", realEnd);

			var textshape = (this.sibling as TextShapeForBubble );
			// The text's id, content and z-order are written inside the Bubble entry, so the two
			// shapes are saved together.
			writer.WritePureString("TextID", textshape.ShapeId.ToString() );
			writer.WriteTextIn64("Text", textshape.Text);
			// When no sibling z-order is given, the arrow's own z-order is used.
			writer.WritePureString("TextZ", (siblingZorder ?? zorder).ToString() );
			return true;
		}

		public override void ReadStateFromXML(ShapeHolder holder)
		{
			// Only the points are read here; the caption text is not restored by this method.
			realStart = holder.GetPoint("Start");
			realEnd = holder.GetPoint("End");
		}
	}
}
