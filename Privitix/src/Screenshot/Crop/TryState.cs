/*
 * Briefly brings up a topmost CropWindow over each big screen, then closes them all and switches
 * the manager to ReadyState. The state itself fills all three handler roles passed to each window.
 * Every input, cancel and force-square method is empty, so input arriving while the state is
 * active has no effect. CanStart is false, and Start answers with CropResult.EmptyResult.
 */
using System.Collections.Generic;

using System.Windows;
using Garsatra.Logs;
using Garsatra.Measure;

namespace Garsatra.Screenshot.Crop
{
    /// <summary>
    /// Перед началом скриншота мы пробуем, удастся ли нам его осуществить
    /// работа этого класса заключается в том, чтобы попробовать сделать скриншот и выдать ошибку в случае ее возникновения
    /// </summary>
    class TryState : CropState, IFormManager, ICancellable, IForceSquare
    {
        public TryState(CropManager manager)
            : base(manager)
        {
        }

        public override bool CanStart
        {
            get { return false; }
        }

        public override void Enter()
        {
            List<CropWindow> cws = new List<CropWindow>();

            foreach (var screenParams in ScreenProvider.EnumerateBigScreens())
            {
                CropWindow cropWindow = new CropWindow(this, this, this);

                cropWindow.Left = screenParams.LeftInUnits;
                cropWindow.Top = screenParams.TopInUnits;
                cropWindow.Width = screenParams.WidthInUnits;
                cropWindow.Height = screenParams.HeightInUnits;

                ProcessCropWindow(cropWindow, true);

                cws.Add(cropWindow);
            }

            // перегоняем окна вперед
            foreach (CropWindow cw in cws)
            {
                cw.Show();
            }

            // Closing begins only after every window has been shown, so each screen gets a window
            // before any is closed.
            foreach (CropWindow cw in cws)
            {
                cw.Close();
            }

            // Enter ends by switching straight to ReadyState, so this state never waits for input.
            context.ChangeState(new ReadyState(context));
        }

        private void ProcessCropWindow(CropWindow window, bool onInit = false)
        {
            window.Topmost = true;
        }

        public override void InitRun()
        {
            // Only logs the call; nothing else changes.
            Logger.Instance.WriteMessageToLog("TryState.InitRun", "Someone called InitRun under InitRun()");
        }

        public override void Start()
        {
            context.SendResponse(CropResult.EmptyResult);
        }

        #region Methods for IFormManager
        
        /// <summary>
        /// The interface members below leave the state unchanged.
        /// </summary>
        public void MoveOneUnitUp()
        {
        }

        public void MoveOneUnitDown()
        {
        }

        public void MoveOneUnitLeft()
        {
        }

        public void MoveOneUnitRight()
        {
        }

        private void PerformFirstPointOffset(int dx, int dy)
        {
        }

        public void RightButtonUp(Point position)
        {
        }

        public void MouseMove(Point position)
        {
        }

        public void LeftButtonDown(Point position)
        {
        }

        public void LeftButtonUp(Point position)
        {
        }

        public void CancelSelecting()
        {
        }

        public void ForceSquare()
        {
        }

        public void ReleaseForceSquare()
        { }

        public void QuietlyReleaseForceSquare()
        { }

        #endregion
    }
}
