/*
 * Provides a small square crop handle that is centred on a point stored in real image coordinates.
 * The constructor hands the caller this marker's SetPosition through an out delegate, so the
 * caller can place the marker. A left-button drag reports the pointer position, converted to real
 * coordinates, to the shape setter on every press, move and release. After the release it runs the
 * optional end actions. The marker listens for viewport geometry changes to redraw at its stored
 * real position. ReleaseMarker removes that subscription and takes the marker off the canvas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Editor.Controller;
using Garsatra.Editor.View.ProjectorComponents;

namespace Garsatra.Editor.View.Components
{
	public class CropMarker: Canvas
	{
		public delegate void MarkerPositionSetter(double left, double top);
		public delegate void ShapePositionSetter(Point point);
		public delegate void ExtraActions();
		
		private const double defHalfW = 6;
		private const double defHalfH = 6;
		
		private EditorController context;
		private ShapePositionSetter ssetter;
		private UIElement uielement;
		private ExtraActions endActions;
		
		double halfWidth = defHalfW;
		double halfHeight = defHalfH;
		
		/// <summary>
		/// Stored in real coordinates, so the scaled position can be worked out again whenever the
		/// viewport changes.
		/// </summary>
		private double realLeft;
		private double realTop;
		
		private Canvas parent;
		
		private bool isCaptured, isDragging;

		public CropMarker(Canvas iparent,
		                  UIElement positionHolder,
		                  EditorController icontroller,
		                  ShapePositionSetter shapeSetter,
		                  out MarkerPositionSetter markerSetter,
		                  Cursor cursor,
		                  ExtraActions endAct = null
		                 )
		{
			parent = iparent;
			parent.Children.Add(this);
			CreateBackground();
			ssetter = shapeSetter;
			markerSetter = SetPosition;
			uielement = positionHolder;
			Cursor = cursor;
			context = icontroller;
			endActions = endAct;
			// The frame keeps this marker referenced through this handler until ReleaseMarker
			// unsubscribes it.
			context.frame.ViewportGeometryChanged += Handle_FrameGeometryChanged;
		}
		
		public void ReleaseMarker()
		{
			context.frame.ViewportGeometryChanged -= Handle_FrameGeometryChanged;
			parent.Children.Remove(this);
		}
		
		private void CreateBackground()
		{
			Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Privitix;component/"+
			                                     "Editor/View/Images/markerActive.png")));
			Width = halfWidth*2;
			Height = halfHeight*2;
		}

		public void SetPosition(double left, double top)
		{
			realLeft = left;
			realTop = top;

			// Subtracting half the size centres the 12-by-12 square on the point. For example, a
			// scaled position of (50, 40) gives left 44 and top 34.
			SetLeft(this, context.frame.RealToScaledWithXoffset(realLeft)-halfWidth);
			SetTop(this, context.frame.RealToScaledWithYoffset(realTop)-halfHeight);
		}

		public void Handle_FrameGeometryChanged(object sender, ViewportEventArgs args)
		{
			SetPosition(realLeft, realTop);
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			// Only the left button starts a drag, but presses of any button are marked handled.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				isDragging = true;
				isCaptured = CaptureMouse();
				// The position is taken relative to the position holder, not to the marker, before
				// ScaledToReal converts it.
				ssetter(context.frame.ScaledToReal(e.GetPosition(uielement)));
			}
			e.Handled = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (isDragging)
			{
				ssetter(context.frame.ScaledToReal(e.GetPosition(uielement)));
			}
			e.Handled = true;
		}
		
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			if (isDragging)
			{
				ssetter(context.frame.ScaledToReal(e.GetPosition(uielement)));
				// The end actions run only after a drag, and after the final position has been
				// reported.
				if (endActions != null)
				{
					endActions();
				}
				
			}
			if (isCaptured)
			{
				ReleaseMouseCapture();
			}
			isDragging = isCaptured = false;
			e.Handled = true;
		}
	}
}
