using System;
using System.Collections.Generic;
using System.Windows.Media;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.Shapes;
using Garsatra.Files;

namespace Garsatra.Editor.Controller.Factories
{
	/// <summary>
	/// Rebuilds the shapes of a project file. Each element name stands for one kind of shape; a
	/// Bubble element holds both the arrow and its caption.
	/// </summary>
	public static class FromXMLFactory
	{
		/// <summary>
		/// Creates the shape (and a bubble's caption), puts it on the drawing stage at its saved
		/// z-order and records it by id.
		/// </summary>
		public static void ApplyShape(ShapeHolder holder, EditorController controller, ref Dictionary<uint, Shape> shapesById)
		{
			Shape shape = AddShapeToDicOnly(holder, controller, ref shapesById);
			controller.readyStage.AddEditorDrawingVisual(shape, holder.GetZOrder());
			if (shape.sibling != null)
			{
				controller.readyStage.AddEditorDrawingVisual(shape.sibling, holder.GetUInt64("TextZ"));
			}
		}

		/// <summary>
		/// Creates the shape (and a bubble's caption) and records it by id without showing it, for
		/// shapes that only the undo history still holds.
		/// </summary>
		public static Shape AddShapeToDicOnly(ShapeHolder holder, EditorController controller, ref Dictionary<uint, Shape> shapesById)
		{
			double realWidth;
			bool modified;
			ShapeParameters pars = holder.GetParameters(out realWidth, out modified);
			uint id = holder.GetID();
			Shape shape;
			switch (holder.GetName())
			{
				case "Pen":
					shape = new FreePen(pars, realWidth, id, true, controller.markersLayer);
					break;
				case "Rect":
					shape = new Shapes.Rectangle(pars, realWidth, id, true);
					break;
				case "Line":
					shape = new Shapes.Line(pars, realWidth, id, true);
					break;
				case "Oval":
					shape = new Oval(pars, realWidth, id, true);
					break;
				case "Arrow":
					shape = new Arrow(pars, realWidth, id, true);
					break;
				case "Text":
					shape = new TextShape(pars, realWidth, controller, id, true, controller.markersLayer);
					break;
				case "Blur":
					shape = new Blur(pars, realWidth, new CacheUpdater(controller.frame.DrawFullScene), id, true, controller.markersLayer);
					break;
				case "Bubble":
					shape = new ArrowForBubble(pars, realWidth, controller, id, true);
					break;
				default:
					throw new NotSupportedException(holder.GetName());
			}
			shape.modified = modified;
			shape.ReadStateFromXML(holder);
			ScaleTransform resize = new ScaleTransform(controller.frame.ResizeScaleX, controller.frame.ResizeScaleY);
			shape.SetScaleTransform(resize);
			shapesById[shape.ShapeId] = shape;

			ArrowForBubble arrow = shape as ArrowForBubble;
			if (arrow != null)
			{
				System.Windows.Point origin;
				TextShape.TextAnchor anchor;
				arrow.GetOriginAndAlignment(out origin, out anchor);
				TextShapeForBubble caption = new TextShapeForBubble(pars, realWidth, controller, anchor, 0, true, controller.markersLayer);
				caption.ReadStateFromXML(holder);
				arrow.sibling = caption;
				caption.sibling = arrow;
				caption.SetScaleTransform(resize);
				caption.RefreshOriginAndAnchor(origin, anchor);
				shapesById[caption.ShapeId] = caption;
			}
			return shape;
		}
	}
}
