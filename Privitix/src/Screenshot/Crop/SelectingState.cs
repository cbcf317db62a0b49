/*
 * Drives the crop selection while the user picks a point or an area on screen. Enter resets the
 * selection flags, prepares the magnifier's back screenshot, and collects the rectangles of open
 * windows. It then opens a topmost CropWindow on every big screen and subscribes each window to
 * the context's broadcast events. Mouse and arrow-key input goes through the IFormManager methods.
 * A release answers with a point or an area and returns to ReadyState. With Alt held, the
 * selection is instead frozen and the state moves to HoldOnState.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;
using Garsatra.Logs;
using Garsatra.Measure;

namespace Garsatra.Screenshot.Crop
{
    /// <summary>
    /// looking for a place where he can draw rectangle
    /// </summary>
    public class SelectingState : CropState, IFormManager
    {
        /// <summary>
        /// хранит информацию: стоит ли нам ожидать щелчка мышью или мы ожидаем анализируем перетаскивание
        /// </summary>
        private bool canOnceClick = false;
        /// <summary>
        /// хранит информацию, где было нажатие кнопки мыши
        /// </summary>
        private Point onceClickPosition;

        /// <summary>
        /// hold window rectangles
        /// </summary>
        private List<WindowsRectInfo> windowsRects = null;

        public SelectingState(CropManager manager)
            : base(manager)
        {
        }

        /// <summary>
        /// No capture starts from this state; Start answers with CropResult.EmptyResult instead.
        /// </summary>
        public override bool CanStart
        {
            get { return false; }
        }

        public override void Enter()
        {
            context.QuietlyReleaseForceSquare();
            context.isPositionSet = false;
            canOnceClick = false;
            context.isSelecting = false;

            MagnifierImage.Instance.PrepareBackScreenshot();
            // Window rectangles are collected before any crop window exists, so they are ready
            // when the first input arrives.
            CreateRectangles();
            CreateForms();
        }

        private void CreateForms()
        {
            // Bounds start from the primary screen, so it is always included. With a primary
            // screen spanning 0..1920 by 0..1080 and another at -1280..0 by 0..1024, the result is
            // Int32Rect(-1280, 0, 3200, 1080).
            int xmin = ScreenProvider.PrimaryScreen.LeftInPixels;
            int xmax = ScreenProvider.PrimaryScreen.RightInPixels;
            int ymin = ScreenProvider.PrimaryScreen.TopInPixels;
            int ymax = ScreenProvider.PrimaryScreen.BottomInPixels;

            context.windows = new List<CropWindow>();

            foreach (var screenParams in ScreenProvider.EnumerateBigScreens())
            {
                CropWindow cropWindow = new CropWindow(this, context, context);
                // Windows are placed in unit coordinates while the bounds collect pixel
                // coordinates of the same screens.
                cropWindow.Left = screenParams.LeftInUnits;
                cropWindow.Top = screenParams.TopInUnits;
                cropWindow.Width = screenParams.WidthInUnits;
                cropWindow.Height = screenParams.HeightInUnits;

                ProcessCroppingWindow(cropWindow);

                context.windows.Add(cropWindow);

                if (screenParams.LeftInPixels < xmin) xmin = screenParams.LeftInPixels;
                if (screenParams.RightInPixels > xmax) xmax = screenParams.RightInPixels;
                if (screenParams.TopInPixels < ymin) ymin = screenParams.TopInPixels;
                if (screenParams.BottomInPixels > ymax) ymax = screenParams.BottomInPixels;
            }

            context.screenBounds = new Int32Rect(xmin, ymin, xmax - xmin, ymax - ymin);

            // перегоняем окна вперед
            foreach (CropWindow cw in context.windows)
            {
                cw.Show();
            }

            // стартуем в два прохода для более моментального показа
            foreach (CropWindow cw in context.windows)
            {
                cw.Start();
            }

        }

        private void ProcessCroppingWindow(CropWindow window)
        {
            window.Topmost = true;

            // Each window subscribes to the context's events, so one raise on the context reaches
            // every window.
            context.FromManagerToForms_Outline += window.Outline;
            context.FromManagerToForms_RefreshPosition += window.RefreshPosition;
            context.FromManagerToForms_StartSelecting += window.StartSelecting;
            context.FromManagerToForms_Freeze += window.Freeze;

        }

        private void CreateRectangles()
        {
            // Fills windowsRects through the ref parameter; while it is null,
            // FindRectInfoToOutline finds nothing.
            NativeHelper.GetWindowsRects(ref windowsRects);
        }

        public override void InitRun()
        {
            Logger.Instance.WriteMessageToLog("SelectingState.InitRun", "Someone called InitRun when selecting");
        }

        public override void Start()
        {
            context.SendResponse(CropResult.EmptyResult);
        }

        /// <summary>
        /// Gives the matching entry's rectangle, or null when none contains the point.
        /// </summary>
        public override Nullable<Rect> FindRectToOutline(Point p)
        {
            Nullable<WindowsRectInfo> maybeRectInfo = FindRectInfoToOutline(p);
            return maybeRectInfo.HasValue ? (Nullable<Rect>)maybeRectInfo.Value.wndRect : null;
        }

        /// <summary>
        /// Returns the first entry in windowsRects order whose rectangle contains the point; once
        /// found is set, later matches are ignored though the loop runs to the end.
        /// </summary>
        public Nullable<WindowsRectInfo> FindRectInfoToOutline(Point p)
        {
            Nullable<WindowsRectInfo> result = null;
            bool found = false;

            if (windowsRects != null)
            {
                foreach (var rectInfo in windowsRects)
                {
                    if (!found && IsPointInRect(rectInfo.wndRect, ref p))
                    {
                        found = true;
                        result = rectInfo;
                    }
                }
             
            }

            return result;
        }

        /// <summary>
        /// Edges count as inside: for Rect(10, 20, 100, 50), the point (110, 70) matches.
        /// </summary>
        private bool IsPointInRect(Rect r, ref Point p)
        {
            return p.X >= r.Left && p.X <= r.Right && p.Y >= r.Top && p.Y <= r.Bottom;            
        }

        #region Methods for IFormManager

        public void MoveOneUnitUp()
        {
            PerformFirstPointOffset(0, -1);
        }

        public void MoveOneUnitDown()
        {
            PerformFirstPointOffset(0, 1);
        }

        public void MoveOneUnitLeft()
        {
            PerformFirstPointOffset(-1, 0);
        }

        public void MoveOneUnitRight()
        {
            PerformFirstPointOffset(1, 0);
        }

        /// <summary>
        /// Arrow keys do nothing until a position is set. Then currentPosition moves one unit and
        /// is applied only if the new point is on screen: from (100, 50), MoveOneUnitUp tries (100,
        /// 49).
        /// </summary>
        private void PerformFirstPointOffset(int dx, int dy)
        {
            if (context.isPositionSet)
            {
                Point a = context.currentPosition;
                a.X += dx;
                a.Y += dy;

                if (context.IsPointInScreen(a))
                {
                    context.OnRefreshPositionAndForceMouse(a);
                }
            }
        }

        public void RightButtonUp(Point position)
        {
            context.CancelSelecting();
        }

        public void MouseMove(Point position)
        {
            // Any move away from the press point, even one unit, turns the gesture from a click
            // into a drag.
            if (canOnceClick && onceClickPosition != position)
                canOnceClick = false;

            context.OnRefreshPosition(position);
        }

        public void LeftButtonDown(Point position)
        {
            // Arms the click test at the press position; MouseMove disarms it.
            canOnceClick = true;
            onceClickPosition = position;

            context.OnStartSelecting(position);
        }

        /// <summary>
        /// При отпускании кнопки мыши мы решаем, что ответить - область или точку
        /// </summary>
        /// <param name="position"></param>
        public void LeftButtonUp(Point position)
        {
            context.OnRefreshPosition(position);

            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // An Alt-click snaps the selection to the window under the pointer; an Alt-drag
                // keeps the dragged area.
                if (canOnceClick)
                {
                    Nullable<WindowsRectInfo> maybeInfo = FindRectInfoToOutline(position);
                    Rect maybeRect = Rect.Empty;
                    IntPtr maybeHandle = IntPtr.Zero;

                    if (maybeInfo.HasValue)
                    {
                        WindowsRectInfo info = maybeInfo.Value;
                        maybeRect = info.wndRect;
                        maybeHandle = info.wndHandle;
                        // The found window is brought to the foreground even if its rectangle
                        // turns out to be empty.
                        NativeHelper.SetForegroundWindow(maybeHandle);
                    }

                    if (maybeInfo.HasValue && maybeRect.Width > 0 && maybeRect.Height > 0)
                    {
                        // The corner moves in by one unit so the selection ends on the window's
                        // last row and column: Rect(10, 20, 100, 50) selects (10, 20) to (109,
                        // 69).
                        Point br = maybeRect.BottomRight;
                        br.X -= 1;
                        br.Y -= 1;

                        context.QuietlyReleaseForceSquare();
                        context.OnStartSelecting(maybeRect.TopLeft);
                        context.OnRefreshPosition(br);
                    }
                    else
                    {
                        Logger.Instance.WriteMessageToLog("SelectingState.LeftButtonUp", "No appropriate rectangle found!");
                        // With no usable window, the state returns to ReadyState and skips
                        // freezing.
                        context.ChangeState(new ReadyState(context));
                        return;
                    }
                }

                context.OnFreeze();
                context.ChangeState(new HoldOnState(context));

                return;
            }

            // Without Alt, a click answers with one point and a drag answers with the area from
            // basePosition to currentPosition.
            if (canOnceClick)
            {
                SendOnceClickAnswer();
            }
            else
            {
                SendAreaAnswer();
            }
        }

        private void SendAreaAnswer()
        {
            // Crop windows are freed before the response is sent, and both answers then return to
            // ReadyState.
            context.FreeWindows();

            CropResult result = new CropResult();
            result.type = CropResultType.Area;
            result.position = context.basePosition;
            result.secondPosition = context.currentPosition;

            context.SendResponse(result);
            context.ChangeState(new ReadyState(context));
        }

        private void SendOnceClickAnswer()
        {
            context.FreeWindows();

            CropResult result = new CropResult();
            result.type = CropResultType.Point;
            result.position = context.currentPosition;

            context.SendResponse(result);
            context.ChangeState(new ReadyState(context));
        }

        #endregion
    }
}
