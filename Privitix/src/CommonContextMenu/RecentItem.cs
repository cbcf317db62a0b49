using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Server;
using Garsatra.SystemTools;

namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// One entry of the tray's latest uploads: the miniature, title and date, and, when the upload
	/// has a link, a submenu to open it or copy it (full or shortened).
	/// </summary>
	public class RecentItem : MenuItem
	{
		const int MiniatureSize = 32;
		const int Gap = 4;
		Image miniature;

		public RecentItem(string title, string date, string miniaturePath, string link)
			: this(title, date, miniaturePath)
		{
			MenuItems.Add(LanguageManager.Instance.Text(Phrases.Menu_Sub_GoToUrl), (s, e) => new OpenLinkCommand().Execute(link));
			MenuItems.Add(LanguageManager.Instance.Text(Phrases.Menu_Sub_CopyLink), (s, e) => ClipboardHelper.SetText(link));
			// Shortening asks the server, so it runs off the menu's thread.
			MenuItems.Add(LanguageManager.Instance.Text(Phrases.Menu_Sub_CopyShortLink),
				(s, e) => ThreadPool.QueueUserWorkItem(state => ClipboardHelper.SetText(LinkShortener.ShortenUrl(link))));
		}

		public RecentItem(string title, string date, string miniaturePath)
			: base(title + "\t" + date)
		{
			try
			{
				// Read through a copy, so the file is not held open.
				if (File.Exists(miniaturePath))
					using (var stream = new MemoryStream(File.ReadAllBytes(miniaturePath)))
					using (var image = Image.FromStream(stream))
						miniature = new Bitmap(image);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("RecentItem", ex);
			}
			OwnerDraw = true;
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			Size text = TextRenderer.MeasureText(e.Graphics, Text, SystemInformation.MenuFont, Size.Empty, TextFormatFlags.ExpandTabs);
			e.ItemWidth = MiniatureSize + 3 * Gap + text.Width;
			e.ItemHeight = Math.Max(MiniatureSize, text.Height) + 2 * Gap;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (miniature != null)
				e.Graphics.DrawImage(miniature, e.Bounds.Left + Gap, e.Bounds.Top + Gap, MiniatureSize, MiniatureSize);
			var textBounds = new Rectangle(e.Bounds.Left + MiniatureSize + 2 * Gap, e.Bounds.Top, e.Bounds.Width - MiniatureSize - 2 * Gap, e.Bounds.Height);
			TextRenderer.DrawText(e.Graphics, Text, SystemInformation.MenuFont, textBounds, e.ForeColor,
				TextFormatFlags.ExpandTabs | TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}
}
