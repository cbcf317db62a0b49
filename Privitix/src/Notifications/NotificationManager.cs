using Garsatra.Measure;

namespace Garsatra.Notifications
{
    /// <summary>
    /// Notification Manager
    /// </summary>
    public class NotificationManager
    {
        /// <summary>
        /// Gap in units between the stack and the right edge of the work area.
        /// </summary>
        private const double xOffset = 15;
        /// <summary>
        /// Gap in units between the stack and the bottom of the work area.
        /// </summary>
        private const double windowFields = 3;

        static NotificationManager manager = new NotificationManager();

        /// <summary>
        /// Instance
        /// </summary>
        public static NotificationManager Instance { get { return manager; } }

        private const double NotifyWindowWidth = 500;
        object marker = new object();
        private NotificationsFront frontWindow;

        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
            // One shared window holds every notification. All Show methods use it, so Init must
            // run before any of them.
            frontWindow = new NotificationsFront();
            InitWindows();
            // Showing and then hiding the window creates it once, so later size changes can
            // position it without a first-show delay. Calling Init again creates another window.
            frontWindow.Show();
            frontWindow.Visibility = System.Windows.Visibility.Hidden;
            // Re-anchoring on each size change keeps the stack's bottom edge fixed while items are
            // added or removed.
            frontWindow.SizeChanged += new System.Windows.SizeChangedEventHandler(frontWindow_SizeChanged);
        }

        private void frontWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs ea)
        {
            SetWindowsPositions();
        }

        private void InitWindows()
        {
            double windowWidth = MeasuresProvider.FromPixelsToUnitsX(NotifyWindowWidth);

            System.Windows.Point bottomRightPoint = System.Windows.SystemParameters.WorkArea.BottomRight;
            frontWindow.Width = windowWidth;
            // Starts at zero height, so the first measured size raises a SizeChanged event that
            // runs positioning.
            frontWindow.Height = 0;
            frontWindow.Left = bottomRightPoint.X - frontWindow.Width - xOffset;
            frontWindow.Top = bottomRightPoint.Y - 0;
        }

        private void SetWindowsPositions()
        {
            // With no notifications left, the window is hidden, not closed, so the next
            // notification can reuse it.
            if (frontWindow.panelNotifications.Children.Count == 0)
            {
                frontWindow.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            if (frontWindow.Visibility != System.Windows.Visibility.Visible)
            {
                frontWindow.Visibility = System.Windows.Visibility.Visible;
            }
            // This value is never used; positioning depends only on ActualHeight.
            double oneWindowHeight = MeasuresProvider.FromPixelsToUnitsX(270); // затычка, т.к. высота еще не определена
            double frontH = frontWindow.ActualHeight;
            if (!double.IsNaN(frontH))
            {
                System.Windows.Point bottomRightPoint = System.Windows.SystemParameters.WorkArea.BottomRight;
                frontWindow.Left = bottomRightPoint.X - frontWindow.Width - xOffset;
                // Puts the window's bottom just above the work area's bottom edge, so a taller
                // stack grows upward.
                frontWindow.Top = bottomRightPoint.Y - frontH - windowFields;
            }
        }

        /// <summary>
        /// Показать информационное текстовое уведомление
        /// </summary>
        /// <param name="text"></param>
        /// <param name="seconds"></param>
        /// <param name="add"></param>
        public void ShowSimpleText(string text, int seconds = 2, AdditionalBehaviour add = null)
        {
            frontWindow.ShowSimpleText(text, seconds, add);
        }

        /// <summary>
        /// A text notice of the INFO kind with the given action.
        /// </summary>
        public void ShowSimpleText(string text, NotificationActionType action, AdditionalBehaviour add)
        {
            ShowSimpleText(text, (int)NotificationType.INFO, add);
        }

        /// <summary>
        /// Показать результат загрузки
        /// </summary>
        /// <param name="mainText"></param>
        /// <param name="hint"></param>
        /// <param name="url"></param>
        /// <param name="seconds"></param>
        public void ShowUploadResult(string mainText, string hint, string url, int seconds = 3)
        {
            frontWindow.ShowUploadResult(mainText, hint, url, seconds);
        }

        /// <summary>
        /// Показать прогресс
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public int ShowProgress(string text = "")
        {
            return frontWindow.ShowProgress(text);
        }

        /// <summary>
        /// Установить прогресс
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetProgress(int key, double value)
        {
            frontWindow.SetProgress(key, value);
        }

        /// <summary>
        /// Установить бесконечный прогресс
        /// </summary>
        /// <param name="key"></param>
        public void SetInfiniteProgress(int key)
        {
            frontWindow.SetInfiniteProgress(key);
        }

        /// <summary>
        /// Скрыть прогресс
        /// </summary>
        /// <param name="key"></param>
        public void HideProgress(int key)
        {
            frontWindow.HideProgress(key);
        }

        /// <summary>
        /// Показать уведомление из Инбокс
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <param name="title"></param>
        /// <param name="desc"></param>
        /// <param name="actionUrl"></param>
        public void ShowInboxMessage(string imageUrl, string title, string desc, string actionUrl)
        {
            frontWindow.ShowInboxMessage(imageUrl, title, desc, actionUrl);
        }

        /// <summary>
        /// Показать уведомление из Push-канала
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <param name="text"></param>
        /// <param name="description"></param>
        /// <param name="actionUrl"></param>
        public void ShowNotification(string imageUrl, string text, string description, string actionUrl)
        {
            frontWindow.ShowNotification(imageUrl, text, description, actionUrl);
        }

        /// <summary>
        /// Показать уведомление из Push-канала с кнопкой
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <param name="text"></param>
        /// <param name="description"></param>
        /// <param name="actionUrl"></param>
        /// <param name="buttonText"></param>
        /// <param name="buttonUrl"></param>
        public void ShowNotificationWithButton(string imageUrl, string text, string description, string actionUrl, string buttonText, string buttonUrl)
        {
            frontWindow.ShowNotificationWithButton(imageUrl, text, description, actionUrl, buttonText, buttonUrl);
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
        }
    }
}
