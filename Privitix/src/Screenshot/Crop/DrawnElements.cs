/*
 * Draws the crop overlay over a window: crosshair lines through the cursor, and a magnifier and a
 * hint box in two of the four corners around it. Once a selection has begun, it also draws a
 * dimming frame around the selected rectangle, with its size shown either on a label inside it or
 * in the magnifier. Callers set the window size with StartDrawing, feed the cursor with
 * SetPosition, fix the anchor corner with StartSelecting, then call Draw on each render. Nothing
 * is painted until both StartDrawing and SetPosition have run, and corner choices come from the
 * CanBe tests against the window bounds stored here.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Garsatra.Language;

namespace Garsatra.Screenshot.Crop
{
	public class DrawnElements
	{
		private const double areaTextOffset = 4;

		/// <summary>
		/// Lets FindPositionForMagnifier pick one of the four fit tests and run it once at the end.
		/// </summary>
		private delegate bool CanBeChecker(double width, double height);

		private Brush mainPenBrush;
		private Brush extraPenBrush;
		private Brush rectBrush;
		private Brush areaBrush;
		private Pen mainLinePen;
		private Pen extraLinePen;
		private DrawnMagnifier magnifier = new DrawnMagnifier();
		/// <summary>
		/// Read once from settings when the object is built. ShowMagnifier and ShowHint restore
		/// these values after a hide rather than forcing the items visible.
		/// </summary>
		private bool initialMagnifierVisible = AppSettings.SettingsManager.Instance.Settings_CheckCropShowMagnifier;
		private DrawnHint hint = new DrawnHint();
		private bool initialHintVisible = AppSettings.SettingsManager.Instance.Settings_CheckCropShowHint;

		/// <summary>
		/// cPos is the current cursor point and selPoint the fixed corner where selection started,
		/// both in client coordinates.
		/// </summary>
		private Point cPos;
		private Point selPoint;
		private bool isPosSet;
		private bool needToDraw;
		private double wWidth;
		private double wHeight;
		private Rect left = new Rect();
		private Rect right = new Rect();
		private Rect top = new Rect();
		private Rect bottom = new Rect();
		private bool areLinesDrawn;
		private bool areaTextDrawn;
		private bool isSelecting;
		/// <summary>
		/// Remembers whether the size text has moved into the magnifier, so ShowText and HideText
		/// are called only when that state changes.
		/// </summary>
		private bool isMagnifierTextShownWhileSelecting;

		public bool IsSelecting
		{
			get
			{
				return isSelecting;
			}
		}

		public DrawnElements()
		{
			mainPenBrush = new SolidColorBrush(Color.FromArgb(148, 0x00, 0x00, 0x00));
			extraPenBrush = new SolidColorBrush(Color.FromArgb(40, 0xFF, 0xFF, 0xFF));
			rectBrush = new SolidColorBrush(Color.FromArgb(100, 0x00, 0x00, 0x00));
			areaBrush = new SolidColorBrush(Color.FromArgb(200, 0x00, 0x00, 0x00));
			
			mainLinePen = new Pen(mainPenBrush, 1);
			extraLinePen = new Pen(extraPenBrush, 1);

			areLinesDrawn = true;
			areaTextDrawn = true;
		}

		public void StartDrawing(double width, double height)
		{
			wWidth = width;
			wHeight = height;
			needToDraw = true;
			ShowMagnifier();
			ShowHint();
			// Before a selection starts, the magnifier shows its coordinate and colour text.
			magnifier.ShowText();
		}
		
		public void StopDrawing()
		{
			magnifier.IsShown = false;
			needToDraw = false;
			HideMagnifier();
			HideHint();
		}
		
		public void ShowMagnifier()
		{
			magnifier.IsShown = initialMagnifierVisible;
		}
		
		public void HideMagnifier()
		{
			magnifier.IsShown = false;
		}

		public void SetMagnifierText(string coord, string color)
		{
			magnifier.SetText(coord, color);
		}

		public void ShowHint()
		{
			hint.IsShown = initialHintVisible;
		}

		public void HideHint()
		{
			hint.IsShown = false;
		}

		public void SetPosition(Point clientPosition)
		{
			cPos = clientPosition;
			isPosSet = true;
		}

		public void StartSelecting(Point clientPosition)
		{
			isSelecting = true;
			selPoint = clientPosition;
			HideHint();
			// The hint goes away and the magnifier text is hidden because the size label inside
			// the selection takes over. Draw turns the magnifier text back on if that label can't
			// be seen.
			magnifier.HideText();
			InitRects();
		}

		public void Draw(DrawingContext context)
		{
			if (needToDraw)
			{
				if (isPosSet)
				{
					DrawLines(context);
					FormattedText areaText = null;
					Point areaTextOrigin = new Point();
					Rect areaRectWithText = Rect.Empty;
					// Sizes count both end pixels: a cursor at x 10 and an anchor at x 3 give a
					// width of 8.
					double areaWidth = Math.Abs(cPos.X - selPoint.X) + 1;
					double areaHeight = Math.Abs(cPos.Y - selPoint.Y) + 1;
					if (isSelecting && areaTextDrawn)
					{
						string text = string.Format("{0} x {1}", areaWidth, areaHeight);
						areaRectWithText = PreprareRectForAreaText(text, out areaText, out areaTextOrigin);
						// The size text is also handed to the magnifier so it can appear there
						// when the label is dropped.
						magnifier.SetText(text);
					}
					DrawnPositions magnPos = FindPositionForMagnifier();
					bool magnDrawn;
					Rect magnifierRect;
					magnifier.Draw(context, cPos, magnPos, out magnDrawn, out magnifierRect);
					if (isSelecting)
					{
						DrawBlackRects(context);
						bool isLabelCovered = IsAreaRectOverlappedByMagnifier(magnifierRect, areaRectWithText);
						// The label is dropped when the magnifier covers one of its tested
						// corners, or when it is wider or taller than the selection itself.
						bool isLabelTooBig = areaWidth < areaRectWithText.Width || areaHeight < areaRectWithText.Height;
						if (isLabelCovered || isLabelTooBig)
						{
							if (!isMagnifierTextShownWhileSelecting)
							{
								isMagnifierTextShownWhileSelecting = true;
								magnifier.ShowText();
							}
						}
						else
						{
							if (isMagnifierTextShownWhileSelecting)
							{
								magnifier.HideText();
								isMagnifierTextShownWhileSelecting = false;
							}
							context.DrawRectangle(areaBrush, null, areaRectWithText);
							context.DrawText(areaText, areaTextOrigin);
						}
					}
					else
					{
						// The hint avoids the magnifier's corner; when the magnifier wasn't drawn,
						// NorthEast is treated as taken.
						DrawnPositions positionToChange = magnDrawn ? magnPos : DrawnPositions.NorthEast;
						DrawnPositions hintPos = FindDrawnPositionForHint(positionToChange);
						hint.Draw(context, cPos, hintPos);
					}
				}
			}
		}

		/// <summary>
		/// Sets the parts of the side rectangles that don't depend on the cursor. DrawBlackRects
		/// fills in the rest on every frame and sets bottom entirely.
		/// </summary>
		private void InitRects()
		{
			left.X = 0;
			left.Y = 0;
			left.Height = wHeight;
			right.Y = 0;
			right.Height = wHeight;
			top.Y = 0;
		}

		/// <summary>
		/// Dims everything outside the selection with four rectangles. Left and right span the full
		/// height, while top and bottom span only the selection's width, so none overlap.
		/// Coordinates are clamped to the window first, which keeps every width and height
		/// non-negative as Rect requires. Example: window width 800, anchor x 100 and cursor x 900
		/// give minX 100 and maxX 800, so the right strip has width 0.
		/// </summary>
		private void DrawBlackRects(DrawingContext dc)
		{
			double minX = FitX(Math.Min(cPos.X, selPoint.X));
			double maxX = FitX(Math.Max(cPos.X, selPoint.X));
			double minY = FitY(Math.Min(cPos.Y, selPoint.Y));
			double maxY = FitY(Math.Max(cPos.Y, selPoint.Y));
			left.Width = minX;
			right.X = maxX;
			right.Width = wWidth - maxX;
			top.X = minX;
			top.Width = maxX - minX;
			top.Height = minY;
			bottom.X = minX;
			bottom.Y = maxY;
			bottom.Width = maxX - minX;
			bottom.Height = wHeight - maxY;
			dc.DrawRectangle(rectBrush, null, left);
			dc.DrawRectangle(rectBrush, null, right);
			dc.DrawRectangle(rectBrush, null, top);
			dc.DrawRectangle(rectBrush, null, bottom);
		}

		private double FitX(double X)
		{
			return X >= 0 ? ((X <= wWidth) ? X : wWidth) : 0;
		}

		private double FitY(double Y)
		{
			return Y >= 0 ? ((Y <= wHeight) ? Y : wHeight) : 0;
		}

		private Rect PreprareRectForAreaText(string text, out FormattedText areaText, out Point origin)
		{
			areaText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Tahoma"), 11, Brushes.GhostWhite);
			// Centres the text on the midpoint between anchor and cursor. Example: cursor (200,
			// 100), anchor (100, 50) and text 40 by 14 give origin (130, 68); with 4 units of
			// padding the box sits at (126, 64) and measures 48 by 22.
			origin = new Point((cPos.X + selPoint.X - areaText.Width) / 2, (cPos.Y + selPoint.Y - areaText.Height) / 2);
			Rect areaTextRect = new Rect(new Point(origin.X - areaTextOffset, origin.Y - areaTextOffset), new Size(areaText.Width + 2 * areaTextOffset, areaText.Height + 2 * areaTextOffset));
			return areaTextRect;
		}

		private bool IsAreaRectOverlappedByMagnifier(Rect magnifierRect, Rect areaRect)
		{
			// Only the label's top-left and bottom-right corners are tested against the magnifier.
			return IsPointInsideRect(magnifierRect, areaRect.Left, areaRect.Top) || IsPointInsideRect(magnifierRect, areaRect.Right, areaRect.Bottom);
		}

		private bool IsPointInsideRect(Rect testRect, double X, double Y)
		{
			return X >= testRect.Left && X <= testRect.Right && Y >= testRect.Top && Y <= testRect.Bottom;
		}

		/// <summary>
		/// Tries NorthWest, NorthEast, SouthWest, then SouthEast, taking the first corner where the
		/// hint fits and the magnifier isn't. Returns None if all fail, and DrawnHint draws nothing
		/// for None.
		/// </summary>
		private DrawnPositions FindDrawnPositionForHint(DrawnPositions magnifierPos)
		{
			double hintWidth = hint.Width;
			double hintHeight = hint.Height;
			bool ok = false;
			DrawnPositions resultDp = DrawnPositions.None;
			if (CanBeNW(hintWidth, hintHeight) && magnifierPos != DrawnPositions.NorthWest)
			{
				resultDp = DrawnPositions.NorthWest;
				ok = true;
			}
			else if (!ok && CanBeNE(hintWidth, hintHeight) && magnifierPos != DrawnPositions.NorthEast)
			{
				resultDp = DrawnPositions.NorthEast;
				ok = true;
			}
			else if (!ok && CanBeSW(hintWidth, hintHeight) && magnifierPos != DrawnPositions.SouthWest)
			{
				resultDp = DrawnPositions.SouthWest;
				ok = true;
			}
			if (!ok && CanBeSE(hintWidth, hintHeight) && magnifierPos != DrawnPositions.SouthEast)
			{
				resultDp = DrawnPositions.SouthEast;
				ok = true;
			}
			return resultDp;
		}

		/// <summary>
		/// While selecting, the magnifier normally sits on the far side of the cursor from the
		/// anchor, outside the selection. It moves to the corner facing the anchor, inside the
		/// selection, once the selection is wide enough for two magnifiers plus the countdown badge
		/// plus 10, and tall enough for two magnifiers plus 40. If that corner doesn't fit, or no
		/// selection is active, it tries SouthEast, SouthWest, NorthWest, then NorthEast, and keeps
		/// SouthEast if none fits.
		/// </summary>
		private DrawnPositions FindPositionForMagnifier()
		{
			DrawnPositions freePos = DrawnPositions.SouthEast;
			// Sizes include the gap between cursor and magnifier, so the fit tests cover the whole
			// footprint.
			double magnWidth = DrawnMagnifier.OffsetFromCross + magnifier.Width;
			double magnHeight = DrawnMagnifier.OffsetFromCross + magnifier.Height;
			bool ok = false;
			if (isSelecting)
			{
				double diffX = cPos.X - selPoint.X;
				double diffY = cPos.Y - selPoint.Y;
				bool isOverlapped = Math.Abs(diffX) >= 2 * magnifier.Width + CountdownVisibleTimer.Dimension + 10 && Math.Abs(diffY) >= 2 * magnifier.Height + 40;
				DrawnPositions pos = DrawnPositions.SouthEast;
				CanBeChecker checker = CanBeSE;
				// Example: a cursor right of and below the anchor puts the magnifier SouthEast of
				// the cursor, or NorthWest once the selection is large.
				if (diffX >= 0 && diffY >= 0)
				{
					if (isOverlapped)
					{
						pos = DrawnPositions.NorthWest;
						checker = CanBeNW;
					}
					else
					{
						pos = DrawnPositions.SouthEast;
						checker = CanBeSE;
					}
				}
				else if (diffX < 0 && diffY >= 0)
				{
					if (isOverlapped)
					{
						pos = DrawnPositions.NorthEast;
						checker = CanBeNE;
					}
					else
					{
						pos = DrawnPositions.SouthWest;
						checker = CanBeSW;
					}
				}
				else if (diffX < 0 && diffY < 0)
				{
					if (isOverlapped)
					{
						pos = DrawnPositions.SouthEast;
						checker = CanBeSE;
					}
					else
					{
						pos = DrawnPositions.NorthWest;
						checker = CanBeNW;
					}
				}
				else if (diffX >= 0 && diffY < 0)
				{
					if (isOverlapped)
					{
						pos = DrawnPositions.SouthWest;
						checker = CanBeSW;
					}
					else
					{
						pos = DrawnPositions.NorthEast;
						checker = CanBeNE;
					}
				}
				if (checker(magnWidth, magnHeight))
				{
					ok = true;
					freePos = pos;
				}
			}

			if (!ok)
			{
				if (CanBeSE(magnWidth, magnHeight))
				{
					freePos = DrawnPositions.SouthEast;
				}
				else if (CanBeSW(magnWidth, magnHeight))
				{
					freePos = DrawnPositions.SouthWest;
				}
				else if (CanBeNW(magnWidth, magnHeight))
				{
					freePos = DrawnPositions.NorthWest;
				}
				else if (CanBeNE(magnWidth, magnHeight))
				{
					freePos = DrawnPositions.NorthEast;
				}
			}
			return freePos;
		}

		/// <summary>
		/// Each fit test asks whether a box of the given size fits between the cursor and the
		/// window edges in that corner; NW needs room to the left and above. Example: with window
		/// width 800 and a total width of 130, the east tests need the cursor x to be at most 670.
		/// All four return false until SetPosition has run.
		/// </summary>
		private bool CanBeNW(double totalWidth, double totalHeight)
		{
			bool result = false;
			if(isPosSet)
			{
				result = cPos.X >= totalWidth  &&  cPos.X <= wWidth   &&
					cPos.Y >= totalHeight       &&  cPos.Y <= wHeight;
			}
			return result;
		}

		private bool CanBeNE(double totalWidth, double totalHeight)
		{
			bool result = false;
			if(isPosSet)
			{
				result = cPos.X >= 0  &&  cPos.X <= wWidth - totalWidth   &&
					cPos.Y >= totalHeight       &&  cPos.Y <= wHeight;
			}
			return result;
		}

		private bool CanBeSE(double totalWidth, double totalHeight)
		{
			bool result = false;
			if(isPosSet)
			{
				result = cPos.X >= 0  &&  cPos.X <= wWidth - totalWidth   &&
					cPos.Y >= 0       &&  cPos.Y <= wHeight - totalHeight;
			}
			return result;
		}

		private bool CanBeSW(double totalWidth, double totalHeight)
		{
			bool result = false;
			if(isPosSet)
			{
				result = cPos.X >= totalWidth  &&  cPos.X <= wWidth   &&
					cPos.Y >= 0				   &&  cPos.Y <= wHeight - totalHeight;
			}
			return result;
		}

		/// <summary>
		/// Draws a dark one-unit line through the cursor with a light line on each side, so the
		/// crosshair stays visible on both light and dark backgrounds. Each direction is skipped
		/// when the cursor lies outside the window on that axis.
		/// </summary>
		private void DrawLines(DrawingContext dc)
		{
			if (areLinesDrawn)
			{
				double x = cPos.X;
				double y = cPos.Y;
				if (y >= 0 && y <= wHeight)
				{
					dc.DrawLine(extraLinePen, ShiftedPoint(0, y - 1), ShiftedPoint(wWidth, y - 1));
					dc.DrawLine(extraLinePen, ShiftedPoint(0, y + 1), ShiftedPoint(wWidth, y + 1));
					dc.DrawLine(mainLinePen, ShiftedPoint(0, y), ShiftedPoint(wWidth, y));
				}
				if (x >= 0 && x <= wWidth)
				{
					dc.DrawLine(extraLinePen, ShiftedPoint(x - 1, 0), ShiftedPoint(x - 1, wHeight));
					dc.DrawLine(extraLinePen, ShiftedPoint(x + 1, 0), ShiftedPoint(x + 1, wHeight));
					dc.DrawLine(mainLinePen, ShiftedPoint(x, 0), new Point(x, wHeight));
				}
			}
		}

		/// <summary>
		/// Moves a point by 0.4 so that, at one unit per pixel, a one-unit line on an integer
		/// coordinate sits mostly inside one device pixel instead of spreading over two.
		/// </summary>
		private static Point ShiftedPoint(double X, double Y)
		{
			return new Point(X + 0.4, Y + 0.4);
		}

		/// <summary>
		/// Nothing in this class turns the lines or the area text back on once hidden.
		/// </summary>
		public void HideLines()
		{
			areLinesDrawn = false;
		}

		public void HideAreaText()
		{
			areaTextDrawn = false;
		}
	}
}
