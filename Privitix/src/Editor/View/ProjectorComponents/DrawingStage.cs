/*
 * Holds the editor's shapes as WPF visual children in a SortedList keyed by a ulong z-order, so
 * list index is also drawing order for rendering, hit testing and DrawStage. New shapes get a key
 * one above the largest key seen so far. Pushing a shape to the front removes it and re-adds it
 * with a fresh key, and records a ZorderCommand in history. Each insert or removal invalidates the
 * caches of shapes from that index upward, giving each its new index. Offset and zoom act on the
 * layer's RenderTransform, while a separate resize ScaleTransform is handed to every shape.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using System;
using Garsatra.Editor.Shapes;
using Garsatra.Editor.Controller;
using Garsatra.Editor.Controller.Commands;

namespace Garsatra.Editor.View.ProjectorComponents
{
    /// <summary>
    /// A stage for visual container (each shape is a visual in it 
    /// with a z-order taken from the sorted list)
    /// A layer which is responsible for shapes drawing
    /// </summary>
    public class DrawingStage : LayerWithScaleOffset
    {
        /// <summary>
        /// Ascending key order is bottom-to-top drawing order; SortedList.Add rejects duplicate
        /// keys.
        /// </summary>
        protected SortedList<ulong, Shape> shapes = new SortedList<ulong, Shape>();
        /// <summary>
        /// Highest z-order issued or registered so far; generated keys are pre-incremented, so they
        /// start at 1.
        /// </summary>
        protected ulong newZorderValue = 0;
        
        /// <summary>
        /// Resize scale handed to the shapes rather than applied to the layer; null until
        /// SetResizeTransform runs, and also used to map hit-test points.
        /// </summary>
        protected ScaleTransform transformForShapes;


        public DrawingStage()
        {
        }

        /// <summary>
        /// In this class resizeTransform stays null because SetResizeTransform is overridden, so
        /// the group applied here holds translate then scale.
        /// </summary>
        protected override void RefreshTransform()
        {
            base.RefreshTransform();
            this.RenderTransform = compositeTransform;
        }

        /// <summary>
        /// Each read advances the counter, e.g. from 3 it returns 4 and stores 4, so read it once
        /// per new shape.
        /// </summary>
        protected ulong ZorderForNewShape { get { return ++newZorderValue; } }
        
        /// <summary>
        /// Setting this below an existing key makes a later generated key clash with it, and that
        /// add then fails inside AddEditorDrawingVisual's catch.
        /// </summary>
        public ulong MaxZOrder
        {
            get { return this.newZorderValue; }
            set { this.newZorderValue = value; }
        }

        public delegate void EnumerationMethod(ulong zorder, Shape shape, ref List<uint> listOfShapes);

        /// <param name="method">Each shape calls this function in the process of enumeration</param>
        /// <param name="listOfShapes">Any data for this function</param>
        public void EnumerateShapes(EnumerationMethod method, ref List<uint> listOfShapes)
        {
            // The callback sees shapes bottom to top, and the same list reference is passed to
            // every call so the callback can fill it.
            foreach (KeyValuePair<ulong, Shape> pair in shapes)
                method(pair.Key, pair.Value, ref listOfShapes);
        }

        /// <summary>
        /// Linear scan by reference; returns null when the shape is not in the stage.
        /// </summary>
        public ulong? GetShapeZorder(Shape shape)
        {
            ulong? res = null;
            foreach(KeyValuePair<ulong, Shape> item in shapes)
            {
                if (item.Value == shape) res = item.Key;
            }
            return res;
        }

        #region VisualContainer members

        protected override int VisualChildrenCount
        {
            get { return shapes.Count; }
        }
        
        /// <summary>
        /// Index 0, the lowest z-order, is drawn first and later children paint over it.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return shapes.Values[index];
        }
        
        /// <summary>
        /// Returns the key so callers such as DoPushShape can record it.
        /// </summary>
        public ulong AddEditorDrawingVisual(Shape visual)
        {
            // assign a zorder to this visual
            ulong newzorder = ZorderForNewShape;
            // Before any resize has been set there is no shape scale to apply.
            if(transformForShapes!=null)
            {
                visual.SetScaleTransform(transformForShapes);
            }
            AddEditorDrawingVisual(visual, newzorder);
            return newzorder;
        }

        public void AddEditorDrawingVisual(Shape visual, ulong zorder)
        {
            try
            {
                // Keeps the counter at least as high as any explicit key, e.g. adding with key 10
                // while the counter is 7 moves it to 10, so the next new shape gets 11.
                if (zorder > this.newZorderValue)
                {
                    this.newZorderValue = zorder;
                }
                // A duplicate key throws here and the catch swallows it, so the shape is neither
                // stored nor shown.
                shapes.Add(zorder, visual);
                this.AddVisualChild(visual);
                this.AddLogicalChild(visual);
                // Shapes at and above the insert point each move up one index, e.g. inserting at
                // index 2 of 5 shapes re-invalidates indices 2 to 5.
                int indexOfJustInsertedItem = shapes.IndexOfKey(zorder);
                //Need to invalidate the caches of shapes over this
                for (int i = indexOfJustInsertedItem; i < shapes.Count; i++)
                {
                    shapes.Values[i].InvalidateCache(i);
                }
            }
            catch (System.Exception)
            {
            }
        }

        // Remove a visual from the Z-ordered collection and mark it for re-render.
        public ulong DeleteEditorDrawingVisual(Shape visual)
        {
            // Zero is returned when the shape is not found; generated keys start at 1.
            ulong zorder = 0;
            int index=-1;
            try
            {
                for (int i = 0; i < shapes.Count; i++)
                {
                    //Let's check for the visual under index
                    if (shapes.Values[i] == visual)
                    {
                        zorder = shapes.Keys[i];
                        shapes.RemoveAt(i);
                        index = i;
                        break;
                    }
                }
                // Only on a match is the shape detached, and later shapes, each moved down one
                // index, get their caches invalidated from the vacated index upward.
                if (index != -1)
                {
                    this.RemoveVisualChild(visual);
                    this.RemoveLogicalChild(visual);
                    //Need to invalidate the caches of shapes over this
                    for (int i = index; i < shapes.Count; i++)
                    {
                        shapes.Values[i].InvalidateCache(i);
                    }
                }

            }
            catch (System.Exception)
            {
            }

            return zorder;

        }

        #endregion

        /// <summary>
        /// Detaches every shape and resets the counter so the next new shape gets key 1; unlike
        /// DeleteAll, it records no history.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<ulong, Shape> pair in shapes)
            {
                this.RemoveVisualChild(pair.Value);
                this.RemoveLogicalChild(pair.Value);
            }
            shapes.Clear();
            newZorderValue = 0;
        }

        public void DeleteAll(EditorController context)
        {
            // All shapes go into one ShapeDeleteCommand, so the whole deletion is a single history
            // entry, added only if Execute does not throw.
            List<Shape> listOfShapes = new List<Shape>();
            foreach (KeyValuePair<ulong, Shape> pair in shapes)
            {
                listOfShapes.Add(pair.Value);
            }
            ShapeDeleteCommand command = new ShapeDeleteCommand(listOfShapes);
            try
            {
                command.Execute(context);
                context.AddCommandToHistory(command);
            }
            catch (System.Exception )
            {
            }
        }


        public Shape GetVisualWithHit(Point position)
        {
            // The point is passed through the same scale the shapes were given before the hit
            // test.
            if (transformForShapes != null)
            {
                position = transformForShapes.Transform(position);
            }
            HitTestResult result = VisualTreeHelper.HitTest(this, position);

            if (result != null)
            {
                DependencyObject dO = result.VisualHit;
                // Only a direct Shape hit counts; any other visual yields null.
                Shape shape = dO as Shape;
                if (shape == null)
                    return null;
                return shape;
            }
            return null;
        }

        /// <summary>
        /// The shape and then its sibling are pushed, each with its own history entry; an exception
        /// is swallowed, so a failure on the first push skips the sibling.
        /// </summary>
        public void PushShapeToFirstPlan(Shape shape, EditorController controller)
        {
            try
            {
                DoPushShape(shape, controller);

                if (shape.sibling != null)
                {
                    DoPushShape(shape.sibling, controller);
                }
            }
            catch
            { }
        }

        private void DoPushShape(Shape shape, EditorController controller)
        {
            // Shapes that are not pushable stay in place and record nothing.
            if (shape.IsPushableToFront)
            {
                // Removing and re-adding gives a key above all others, e.g. a shape at 2 with the
                // counter at 5 moves to 6, and both keys go into the command.
                ulong oldZorder = DeleteEditorDrawingVisual(shape);
                ulong newZorder = AddEditorDrawingVisual(shape);

                // add Push To Front command to History
                ZorderCommand command = new ZorderCommand(shape, oldZorder, newZorder);
                controller.AddCommandToHistory(command);
            }
        }

        public void DrawStage(DrawingContext dc, int tillShapeIndex)
        {
            // -1 draws every shape; any other value draws that many from the bottom, e.g. 3 draws
            // indices 0 to 2.
            int num = (tillShapeIndex == -1) ? shapes.Count : tillShapeIndex;
            for (int i = 0; i < num; i++)
            {
                shapes.Values[i].DrawOnContext(dc);
            }
        }

        protected override void SetTranslateTransform(double dx, double dy, double scaleX, double scaleY)
        {
            // The offset is pre-multiplied by the resize scale because this layer's group has no
            // resize step, e.g. offset 10 at scale 2 becomes 20.
            translateTransform = new TranslateTransform(dx*scaleX, dy*scaleY);
        }

        protected override void SetResizeTransform(double scaleX, double scaleY)
        {
            // Each existing shape gets the new scale now, and shapes added later get it in
            // AddEditorDrawingVisual.
            this.transformForShapes = new ScaleTransform(scaleX, scaleY);
            foreach (KeyValuePair<ulong, Shape> pair in shapes)
                pair.Value.SetScaleTransform(this.transformForShapes);
        }

        public override void SetClip(Point NW, Point SE, double scaleX, double scaleY)
        {
            // Corners are scaled by the resize factors, e.g. NW (10,10) at scale 2 becomes
            // (20,20).
            ScaleTransform sT = new ScaleTransform(scaleX, scaleY);
            this.Clip = new RectangleGeometry(new Rect(sT.Transform(NW), sT.Transform(SE)));
        }

        public void RedrawCached()
        {
            for (int i = 0; i < shapes.Count; i++)
            {
                // Each shape is given its current index before it redraws from its cache.
                shapes.Values[i].InvalidateCache(i);
                shapes.Values[i].RedrawCached();
            }
        }

        public void FreezeCache()
        {
            // Freezing and unfreezing just forward the call to every shape in z-order.
            foreach(KeyValuePair<ulong,Shape> item in shapes)
            {
                item.Value.FreezeCache();
            }
        }
        public void UnfreezeCache()
        {
            foreach (KeyValuePair<ulong, Shape> item in shapes)
            {
                item.Value.UnfreezeCache();
            }
        }
    }
}
