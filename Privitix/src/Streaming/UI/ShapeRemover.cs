/*
 * Removes one shape from a canvas five seconds after Start. The removal runs on the timer's ticks,
 * which run on the thread of the dispatcher passed in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Garsatra.Editor.Shapes;

namespace Garsatra.Streaming.UI
{
	internal class ShapeRemover
	{
		private DrawingCanvas canvas;
		private Shape shape;
		private DispatcherTimer timer;

		public ShapeRemover (DrawingCanvas theCanvas, Shape theShape)
		{
			this.canvas = theCanvas;
			this.shape = theShape;
		}

		public void Start (Dispatcher disp)
		{
			timer = new DispatcherTimer (DispatcherPriority.Normal, disp);
			timer.Interval = new TimeSpan (0, 0, 5);
			timer.Tick += new EventHandler (timer_Tick);
			timer.Start ();
		}

		private void timer_Tick (object sender, EventArgs ea)
		{
			// Detaching the handler and stopping the timer makes the removal happen only once.
			timer.Tick -= new EventHandler (timer_Tick);
			timer.Stop ();
			canvas.RemoveVisual (shape);
		}
	}
}
