using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Analytics;
using Garsatra.AppSettings;
using Garsatra.Logs;
using Garsatra.Measure;

namespace Garsatra.Screenshot.Crop
{
	/// <summary>
	/// The overlay over one screen while a region is chosen. It hands the mouse and the keys to
	/// the state in screen pixels, and draws what the manager broadcasts: crosshair, magnifier,
	/// the outline of the window under the cursor, the selection, the countdown of a frozen
	/// selection, and for a frozen crop the picture of the screens taken at the start.
	/// </summary>
	public class CropWindow : Window, IDisposable
	{
		private readonly IFormManager formManager;
		private readonly ICancellable cancellable;
		private readonly IForceSquare forceSquare;
		private readonly DrawnElements elements = new DrawnElements();
		private readonly Canvas badges = new Canvas();
		private readonly Surface surface;
		private readonly Pen outlinePen = new Pen(new SolidColorBrush(Color.FromArgb(200, 0x33, 0x99, 0xFF)), 3);
		private readonly bool isOutlineShown = SettingsManager.Instance.Settings_CheckCropOutline;
		private Rect outline = Rect.Empty;
		private ImageSource frozenPicture;
		private Rect frozenRect;
		/// <summary>
		/// Screen pixel at the top-left corner of the window.
		/// </summary>
		private Point origin;
		private Point basePosition;
		private Point currentPosition;
		private bool isFrozen;

		public CropWindow(IFormManager manager, ICancellable cancelHandler, IForceSquare squareHandler)
		{
			formManager = manager;
			cancellable = cancelHandler;
			forceSquare = squareHandler;

			WindowStyle = WindowStyle.None;
			AllowsTransparency = true;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			// Almost transparent: a fully transparent window would let the mouse through.
			Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
			Cursor = Cursors.Cross;

			Grid grid = new Grid();
			surface = new Surface(this);
			grid.Children.Add(surface);
			grid.Children.Add(badges);
			Content = grid;
		}

		/// <summary>
		/// Called once the window is shown: drawing starts, and the window under the cursor takes
		/// the keyboard and reports where the cursor is.
		/// </summary>
		public void Start()
		{
			origin = PointToScreen(new Point(0, 0));
			BitmapSource back = MagnifierImage.Instance.BackScreenshot;
			if (MagnifierImage.Instance.Frozen && back != null)
			{
				frozenPicture = back;
				frozenRect = new Rect(ToClient(new Point(ScreenMeasures.Xmin, ScreenMeasures.Ymin)),
					new Size(MeasuresProvider.FromPixelsToUnitsX(back.PixelWidth), MeasuresProvider.FromPixelsToUnitsY(back.PixelHeight)));
			}
			elements.StartDrawing(Width, Height);

			System.Drawing.Point cursor = System.Windows.Forms.Cursor.Position;
			Point cursorPosition = new Point(cursor.X, cursor.Y);
			if (IsOnWindow(cursorPosition))
			{
				Activate();
				formManager.MouseMove(cursorPosition);
			}
			InvalidateSurface();
		}

		public void Stop()
		{
			elements.StopDrawing();
			ReleaseMouseCapture();
		}

		public void Dispose()
		{
			badges.Children.Clear();
			frozenPicture = null;
		}

		#region Handlers of the manager's broadcasts

		public void Outline(Rect rectangle, bool performOutline)
		{
			outline = performOutline && isOutlineShown ? rectangle : Rect.Empty;
			InvalidateSurface();
		}

		public void RefreshPosition(Point position)
		{
			currentPosition = position;
			elements.SetPosition(ToClient(position));
			elements.SetMagnifierText(string.Format("{0}, {1}", position.X, position.Y), ColorText(MagnifierImage.Instance.CenterColor));
			InvalidateSurface();
		}

		public void StartSelecting(Point position)
		{
			basePosition = position;
			outline = Rect.Empty;
			elements.StartSelecting(ToClient(position));
			InvalidateSurface();
		}

		/// <summary>
		/// The selection stays as it is; the window that holds its middle shows the countdown.
		/// </summary>
		public void Freeze()
		{
			isFrozen = true;
			elements.HideLines();
			elements.HideMagnifier();

			Point middle = new Point((basePosition.X + currentPosition.X) / 2, (basePosition.Y + currentPosition.Y) / 2);
			if (IsOnWindow(middle))
			{
				CountdownVisibleTimer countdown = new CountdownVisibleTimer(HoldOnState.Seconds);
				Point client = ToClient(middle);
				Canvas.SetLeft(countdown, client.X - CountdownVisibleTimer.Dimension / 2);
				Canvas.SetTop(countdown, client.Y - CountdownVisibleTimer.Dimension / 2);
				badges.Children.Add(countdown);
				countdown.Start();
			}
			InvalidateSurface();
		}

		#endregion

		#region Input

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!isFrozen)
				formManager.MouseMove(ToScreen(e));
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			if (!isFrozen)
			{
				// The drag may go on over the other screens' windows.
				CaptureMouse();
				formManager.LeftButtonDown(ToScreen(e));
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			if (!isFrozen)
			{
				formManager.LeftButtonUp(ToScreen(e));
				ReleaseMouseCapture();
			}
		}

		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonUp(e);
			if (isFrozen)
				cancellable.CancelSelecting();
			else
				formManager.RightButtonUp(ToScreen(e));
		}

		/// <summary>
		/// Esc cancels; before a freeze the arrows move the point by one pixel, Shift holds the
		/// selection square and Ctrl+C copies the colour under the cursor. Every key is taken, so
		/// that Alt+F4 cannot close one overlay alone.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			e.Handled = true;
			Key key = e.Key == Key.System ? e.SystemKey : e.Key;
			if (key == Key.Escape)
			{
				AnalyticsCollector.EventCropCloseHotkeyActivated("CropWindow.OnKeyDown");
				cancellable.CancelSelecting();
			}
			else if (isFrozen)
				return;
			else if ((key == Key.LeftShift || key == Key.RightShift) && !e.IsRepeat)
				forceSquare.ForceSquare();
			else if (key == Key.Left)
				formManager.MoveOneUnitLeft();
			else if (key == Key.Right)
				formManager.MoveOneUnitRight();
			else if (key == Key.Up)
				formManager.MoveOneUnitUp();
			else if (key == Key.Down)
				formManager.MoveOneUnitDown();
			else if (key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
				CopyColor();
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			e.Handled = true;
			if (!isFrozen && (e.Key == Key.LeftShift || e.Key == Key.RightShift))
				forceSquare.ReleaseForceSquare();
		}

		#endregion

		private void CopyColor()
		{
			try
			{
				Clipboard.SetText(ColorText(MagnifierImage.Instance.CenterColor));
				AnalyticsCollector.EventColorCopyHotkeyActivated("CropWindow.CopyColor");
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("CropWindow.CopyColor", ex);
			}
		}

		private static string ColorText(Color color)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}

		private bool IsOnWindow(Point screenPoint)
		{
			return screenPoint.X >= origin.X && screenPoint.Y >= origin.Y
				&& screenPoint.X < origin.X + MeasuresProvider.FromUnitsToPixelsX(Width)
				&& screenPoint.Y < origin.Y + MeasuresProvider.FromUnitsToPixelsY(Height);
		}

		private Point ToClient(Point screenPoint)
		{
			return new Point(MeasuresProvider.FromPixelsToUnitsX(screenPoint.X - origin.X), MeasuresProvider.FromPixelsToUnitsY(screenPoint.Y - origin.Y));
		}

		private Point ToScreen(MouseEventArgs e)
		{
			Point p = PointToScreen(e.GetPosition(this));
			return new Point(Math.Round(p.X), Math.Round(p.Y));
		}

		private void InvalidateSurface()
		{
			surface.InvalidateVisual();
		}

		private void Draw(DrawingContext dc)
		{
			if (frozenPicture != null)
				dc.DrawImage(frozenPicture, frozenRect);
			if (!outline.IsEmpty)
				dc.DrawRectangle(null, outlinePen, new Rect(ToClient(outline.TopLeft), ToClient(outline.BottomRight)));
			elements.Draw(dc);
		}

		/// <summary>
		/// Fills the window and draws it.
		/// </summary>
		private class Surface : FrameworkElement
		{
			private readonly CropWindow owner;

			public Surface(CropWindow theOwner)
			{
				owner = theOwner;
			}

			protected override void OnRender(DrawingContext drawingContext)
			{
				owner.Draw(drawingContext);
			}
		}
	}
}
