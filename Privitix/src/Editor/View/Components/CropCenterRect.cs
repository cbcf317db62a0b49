/*
 * Shows a nearly invisible, draggable rectangle over the crop area and turns mouse drags on it
 * into moves of the crop corners. SetNewPositions places it from real image coordinates and stores
 * those corners. A mouse press saves them together with the pointer position. Each later move or
 * release sends both corners, shifted by the pointer's travel converted to real units, through the
 * setter supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Garsatra.Editor.Controller;

namespace Garsatra.Editor.View.Components
{
	public class CropCenterRect : Canvas
	{
		public delegate void NewPointsSetter(Point newNW, Point newSE);
		
		Canvas parent;
		private EditorController context;
		private NewPointsSetter setter;
		
		private double lastXmin, lastXmax, lastYmin, lastYmax;
		
		private bool isCaptured, isDragging;
			  
		private double rxmin, rxmax, rymin, rymax, rx, ry;

		public CropCenterRect(Canvas iparent,
							  EditorController controller,
		                      NewPointsSetter isetter)
		{
			parent = iparent;
			context = controller;
			setter = isetter;
			parent.Children.Add(this);
			
			this.Cursor = Cursors.SizeAll;
	
			// An alpha of 1 keeps the area visually clear but still gives the canvas a background
			// brush, so WPF hit-tests it and mouse events reach it.
			this.Background = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));

			// Register the event handlers
			this.MouseDown   += Handle_MouseDown;
			this.MouseUp     += Handle_MouseUp;
			this.MouseMove   += Handle_MouseMove;
		}
		
		/// <summary>
		/// The real corners are kept because a later press uses them as the starting point for a
		/// drag.
		/// </summary>
		public void SetNewPositions(double xmin, double ymin, double xmax, double ymax)
		{
			SetLeft(this, context.frame.RealToScaledWithXoffset(xmin));
			SetTop(this, context.frame.RealToScaledWithYoffset(ymin));
			// Math.Abs keeps the size non-negative if the minimum and maximum are passed in
			// reverse order.
			Width = context.frame.RealToScaledX(Math.Abs(xmax - xmin));
			Height = context.frame.RealToScaledY(Math.Abs(ymax - ymin));
		    lastXmin = xmin;
		    lastXmax = xmax;
		    lastYmin = ymin;
		    lastYmax = ymax;
		}

		public void Release()
		{
			MouseRightButtonDown -= Handle_MouseDown;
			MouseRightButtonUp   -= Handle_MouseUp;
			MouseMove -= Handle_MouseMove;			
			// Removes the rectangle from the canvas it added itself to in the constructor.
			parent.Children.Remove(this);
		}
		
		
		public void Handle_MouseDown(object sender, MouseButtonEventArgs e)
		{
			RememberPositions(e.GetPosition(context.frame));
			// The capture result is stored so that mouse-up releases capture only if it was
			// actually obtained.
			isCaptured = CaptureMouse();
			isDragging = true;
			e.Handled = true;
		}
		/// <summary>
		/// Takes a snapshot at the press, so each move is measured from the drag start rather than
		/// added up step by step.
		/// </summary>
		private void RememberPositions(Point mousePos)
		{
			rxmin = lastXmin;
			rxmax = lastXmax;
			rymin = lastYmin;
			rymax = lastYmax;
			rx = mousePos.X;
			ry = mousePos.Y;

		}
		
		public void Handle_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (isDragging)
			{
				SetNewPosition(e.GetPosition(context.frame));
			}
			if (isCaptured)
			{
				ReleaseMouseCapture();
			}
			isDragging = false;
			isCaptured = false;
			e.Handled = true;
		}
		
		public void Handle_MouseMove(object sender, MouseEventArgs e)
		{
			if (isDragging)
			{
				SetNewPosition(e.GetPosition(context.frame));		
			}
			e.Handled = true;
		}
		/// <summary>
		/// The pointer's travel is measured in scaled units and converted to real units. Both saved
		/// corners are then shifted by the same amount, so the rectangle keeps its size. For
		/// example, moving 30 scaled units to the right shifts both corner X values by
		/// ScaledToRealX(30). This method does not move the component itself. It moves only if the
		/// setter's work ends in a call to SetNewPositions.
		/// </summary>
		private void SetNewPosition (Point mousePos)
		{
			double deltaX = context.frame.ScaledToRealX(mousePos.X - rx);
			double deltaY = context.frame.ScaledToRealY(mousePos.Y - ry);
			setter(new Point(rxmin+deltaX, rymin+deltaY), new Point(rxmax+deltaX, rymax+deltaY));
		}
	}
}
