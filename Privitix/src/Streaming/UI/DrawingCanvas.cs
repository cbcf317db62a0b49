/*
 * A WPF canvas that renders DrawingVisual objects directly. Its own list backs the visual-child
 * count and index overrides, so WPF layout and rendering find exactly the visuals passed to
 * AddVisual and RemoveVisual.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Garsatra.Logs;
using System.Collections.Generic;

namespace Garsatra.Streaming.UI
{
	public class DrawingCanvas : System.Windows.Controls.Canvas
	{
		/// <summary>
		/// The order of this list is the index order that GetVisualChild returns to WPF.
		/// </summary>
		private List<DrawingVisual> visuals = new List<DrawingVisual> ();

		public DrawingCanvas ()
		{
		}
		
		protected override Int32 VisualChildrenCount {
			get { return visuals.Count; }
		}
		
		protected override Visual GetVisualChild (Int32 index)
		{
			return visuals [index];
		}
		
		public void AddVisual (DrawingVisual visual)
		{
			try {
				this.visuals.Add (visual);
				this.AddVisualChild (visual);
				this.AddLogicalChild (visual);
			} catch (Exception exc) {
				// Any exception is written to the log under this method's name and is not passed
				// on to the caller.
				Logger.Instance.WriteExceptionToLog ("DrawingCanvas.AddVisual", exc);
			}
		}
		
		public void RemoveVisual (DrawingVisual visual)
		{
			try {
				this.RemoveVisualChild (visual);
				this.RemoveLogicalChild (visual);
				this.visuals.Remove (visual);
			} catch (Exception exc) {
				Logger.Instance.WriteExceptionToLog ("DrawingCanvas.RemoveVisual", exc);
			}
		}
	}
}
