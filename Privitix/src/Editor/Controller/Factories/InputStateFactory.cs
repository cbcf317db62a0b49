/*
 * Turns a tool choice and pointer press into the input state that begins drawing with that tool.
 * Each factory method builds a shape from the controller's current shape parameters and the
 * frame's scale and resize factors, then wraps it in an input state seeded with the pointer
 * position and held modifier keys. The shape's identifier comes from the controller's
 * NextIDForShape at the moment of the call.
 */
using System.Windows;
using System.Windows.Input;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Shapes;

namespace Garsatra.Editor.Controller.Factories
{
    public class InputStateFactory
    {
        /// <summary>
        /// Every static Create method below has this exact signature, so any of them can be stored
        /// as a ShapeCreator and called later without knowing which tool it builds.
        /// </summary>
        public delegate InputState ShapeCreator(EditorController context, Point position, ModifierKeys mods);

        public static InputState CreatePenState(EditorController context, Point position, ModifierKeys mods)
        {
            // Scale and ResizeScaleX/Y are read when the tool starts, so the shape is built
            // against the frame's current zoom and resize state; the pen also receives the frame's
            // markers layer.
            return new ShapeDragCreateInputState(context, new FreePen(context.shapeParameters, context.frame.Scale,
                context.frame.ResizeScaleX, context.frame.ResizeScaleY,
                context.frame.markersLayer, context.NextIDForShape), position, mods);
        }

        public static InputState CreateRectState(EditorController context, Point position, ModifierKeys mods)
        {
            return new ShapeDragCreateInputState(context, new Rectangle(context.shapeParameters, context.frame.Scale,
                context.frame.ResizeScaleX, context.frame.ResizeScaleY, context.NextIDForShape),
                position, mods);
        }

        public static InputState CreateLineState(EditorController context, Point position, ModifierKeys mods)
        {
            return new ShapeDragCreateInputState(context, new Line(context.shapeParameters, context.frame.Scale,
                context.frame.ResizeScaleX, context.frame.ResizeScaleY, context.NextIDForShape),
                position, mods);
        }

        public static InputState CreateOvalState(EditorController context, Point position, ModifierKeys mods)
        {
            return new ShapeDragCreateInputState(context, new Oval(context.shapeParameters, context.frame.Scale,
                context.frame.ResizeScaleX, context.frame.ResizeScaleY, context.NextIDForShape),
                position, mods);
        }

        public static InputState CreateArrowState(EditorController context, Point position, ModifierKeys mods)
        {
            return new ShapeDragCreateInputState(context, new Arrow(context.shapeParameters, context.frame.Scale,
                context.frame.ResizeScaleX, context.frame.ResizeScaleY, context.NextIDForShape),
                position, mods);
        }

        public static InputState CreateTextState(EditorController context, Point position, ModifierKeys mods)
        {
            // The controller is passed twice, once to the state and once into the TextShape
            // itself, and a literal true is passed as an extra state argument.
            return new TextCreateState(context, new TextShape(context.shapeParameters, context.frame.Scale,
                context.frame.ResizeScaleX, context.frame.ResizeScaleY,
                context, context.NextIDForShape, context.frame.markersLayer),
                position, mods, true);
        }

        public static InputState CreateBubbleState(EditorController context, Point position, ModifierKeys mods)
        {
            // No shape is built here; the bubble state receives only the controller, position and
            // modifier keys.
            return new BubbleInputState(context, position, mods);
        }


        public static InputState CreateBlurState(EditorController context, Point position, ModifierKeys mods)
        {
            // The blur gets a CacheUpdater delegate bound to the frame's DrawFullScene method,
            // alongside the markers layer.
            return new ShapeDragCreateInputState(context, new Blur(context.shapeParameters, context.frame.Scale,
                context.frame.ResizeScaleX, context.frame.ResizeScaleY,
                new CacheUpdater(context.frame.DrawFullScene), context.frame.markersLayer, context.NextIDForShape),
                position, mods);
        }
    }
}
