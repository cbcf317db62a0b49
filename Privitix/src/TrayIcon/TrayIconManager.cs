using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Garsatra.AppSettings;
using Garsatra.CommonContextMenu;
using Garsatra.Properties;

namespace Garsatra.TrayIcon
{
	/// <summary>
	/// The program's icon in the notification area. The right button opens the tray menu; the left
	/// one does what ClickOnIconAction says: 1 a region shot, 2 a full shot, else the menu.
	/// </summary>
	public class TrayIconManager : IDisposable
	{
		NotifyIcon icon;
		Action balloonClick;

		public TrayIconManager()
		{
			icon = new NotifyIcon();
			icon.Icon = new Icon(new MemoryStream(Resources.ProgramIcon));
			icon.Text = "Garsatra";
			icon.MouseUp += Icon_MouseUp;
			icon.BalloonTipClicked += (sender, e) => balloonClick?.Invoke();
			icon.BalloonTipClosed += (sender, e) => balloonClick = null;
			icon.Visible = true;
		}

		/// <summary>
		/// Shows a balloon over the icon; onClick (may be null) runs if the user clicks it.
		/// </summary>
		public void ShowBalloon(string message, string title, Action onClick, int timeout)
		{
			balloonClick = onClick;
			icon.ShowBalloonTip(timeout, title, message, ToolTipIcon.Info);
		}

		void Icon_MouseUp(object sender, MouseEventArgs e)
		{
			int action = SettingsManager.Instance.ClickOnIconAction;
			if (e.Button == MouseButtons.Left && action == 1)
				new CropCommand().Execute(null);
			else if (e.Button == MouseButtons.Left && action == 2)
				new FullCommand().Execute(null);
			else if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
				NormalContextMenu.instance.OpenMenu(Cursor.Position.X, Cursor.Position.Y, 0, 0);
		}

		/// <summary>
		/// Takes the icon off the notification area; a process that ends without this leaves it there
		/// until the pointer passes over it.
		/// </summary>
		public void Dispose()
		{
			icon.Visible = false;
			icon.Dispose();
		}
	}
}
