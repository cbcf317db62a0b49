/*
 * Builds one shared context menu of capture, upload and app commands and keeps its captions
 * current. Each action item runs a new command object when clicked, and the latest-uploads item is
 * a submenu rebuilt from the upload list. Setting changes are routed through a name-to-routine
 * table, so only the affected captions are redrawn. A language change redraws all of them, and any
 * upload-list change rebuilds the submenu. OpenMenu anchors the menu to a hidden one-pixel form.
 */
using Garsatra.AppSettings;
using Garsatra.CommonContextMenu;
using Garsatra.Language;
using Garsatra.LatestUploads;
using Garsatra.Logs;
using Garsatra.Native;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Garsatra.TrayIcon
{
	public class NormalContextMenu
	{
		MenuItem itemRegion, itemFullscreen, itemOpenImage, itemLoadFile, itemBroadcast, itemWebcam, itemDropzone, itemOpenEditor, itemLatestUploads, itemSettings, itemFeedback, itemExit;
		/// <summary>
		/// Submenu entries; CreateRecentItems replaces the whole array rather than editing it.
		/// </summary>
		MenuItem[] recentItems;
		Form smallForm;

		public static NormalContextMenu instance
		{
			get { return _instance; }
		}


		/// <summary>
		/// Private, so the static field at the end of the class is the only instance. Items must
		/// exist before the handlers that set their Text are attached.
		/// </summary>
		NormalContextMenu()
		{
			CreateMenu();
			SubscribeEvents();
			CreateForm();
		}

		public ContextMenu Menu { get; private set; }

		/// <summary>
		/// Items go in display order with "-" separators. The streaming item is left out when
		/// VideoHelper.CanRecordVideo() is false, though RefreshMenuNames still sets its caption.
		/// </summary>
		private void CreateMenu()
		{
			Menu = new ContextMenu();

			// Must run before itemLatestUploads is built, because that item takes recentItems as
			// its submenu.
			CreateRecentItems();

			itemRegion = new MenuItem();
			itemRegion.Click += (obj, e) => new CropCommand().Execute(null);
			itemFullscreen = new MenuItem();
			itemFullscreen.Click += (obj, e) => new FullCommand().Execute(null);
			itemOpenImage = new MenuItem();
			itemOpenImage.Click += (obj, e) => new OpenCommand().Execute(null);
			itemLoadFile = new MenuItem();
			itemLoadFile.Click += (obj, e) => new UploadCommand().Execute(null);
			itemBroadcast = new MenuItem();
			itemBroadcast.Click += (obj, e) => new ScreencastCommand().Execute(null);
			itemWebcam = new MenuItem();
			itemWebcam.Click += (obj, e) => new WebcamCommand().Execute(null);
			itemDropzone = new MenuItem();
			itemDropzone.Click += (obj, e) => new DropzoneCommand().Execute(null);
			itemOpenEditor = new MenuItem();
			itemOpenEditor.Click += (obj, e) => new ShowEditorCommand().Execute(null);
			itemLatestUploads = new MenuItem(LanguageManager.Instance.Menu_LatestUploads, recentItems);
			itemSettings = new MenuItem();
			itemSettings.Click += (obj, e) => new SettingsCommand().Execute(null);
			itemFeedback = new MenuItem();
			itemFeedback.Click += (obj, e) => new FeedbackCommand().Execute(null);
			itemExit = new MenuItem();
			itemExit.Click += (obj, e) => new QuitCommand().Execute(null);

			Menu.MenuItems.Add(itemRegion);
			Menu.MenuItems.Add(itemFullscreen);
			Menu.MenuItems.Add(itemOpenImage);
			Menu.MenuItems.Add(itemLoadFile);
			Menu.MenuItems.Add(new MenuItem("-"));
			if (VideoHelper.CanRecordVideo())
			{
				Menu.MenuItems.Add(itemBroadcast);
			}
			Menu.MenuItems.Add(itemWebcam);
			Menu.MenuItems.Add(new MenuItem("-"));
			Menu.MenuItems.Add(itemDropzone);
			Menu.MenuItems.Add(itemOpenEditor);
			Menu.MenuItems.Add(itemLatestUploads);
			Menu.MenuItems.Add(itemSettings);
			Menu.MenuItems.Add(new MenuItem("-"));
			Menu.MenuItems.Add(itemFeedback);
			Menu.MenuItems.Add(itemExit);

			RefreshMenuNames();
		}

		/// <summary>
		/// Setting names missing from this table are ignored.
		/// </summary>
		private void SubscribeEvents()
		{
			settingsRefreshers = new Dictionary<string, RefreshDelegate>
			{
				{"CropHotKeyName", SetItemRegionName},
				{"CropIsKeyEnabled", SetItemRegionName},
				{"FullscreenHotKeyName", SetItemFullscreenName},
				{"FullscreenIsKeyEnabled", SetItemFullscreenName},
				{"DropzoneHotKeyName", SetItemDropzoneName},
				{"DropzoneIsKeyEnabled", SetItemDropzoneName},
				{"IsDropzoneShown", SetItemDropzoneName},
				{"ShowEditorHotKeyName", SetItemOpenEditorName},
				{"ShowEditorIsKeyEnabled", SetItemOpenEditorName},
				{"Language", LanguageRefresh}
			};

			SettingsManager.Instance.PropertyChanged += (obj, ea) =>
			{
				RefreshDelegate routine;
				if (settingsRefreshers.TryGetValue(ea.PropertyName, out routine))
				{
					routine();
				}
			};

			Uploads.Instance.PropertyChanged += (obj, ea) => RefreshRecentItems();
		}

		/// <summary>
		/// The submenu is rebuilt too, since its title and storage entry are localized.
		/// </summary>
		public void LanguageRefresh()
		{
			RefreshMenuNames();
			RefreshRecentItems();
		}

		public void RefreshMenuNames()
		{
			SetItemRegionName();
			SetItemFullscreenName();
			itemOpenImage.Text = LanguageManager.Instance.Menu_Open;
			itemLoadFile.Text = LanguageManager.Instance.Menu_UploadFile;
			itemBroadcast.Text = LanguageManager.Instance.Menu_StreamVideo;
			itemWebcam.Text = LanguageManager.Instance.Menu_Webcam;
			SetItemDropzoneName();
			SetItemOpenEditorName();
			itemLatestUploads.Text = LanguageManager.Instance.Menu_LatestUploads;
			itemSettings.Text = LanguageManager.Instance.Menu_Settings;
			itemFeedback.Text = LanguageManager.Instance.Menu_Feedback;
			itemExit.Text = LanguageManager.Instance.Menu_Quit;
		}

		/// <summary>
		/// Hotkey text appears only while the hotkey is enabled; otherwise an empty string leaves
		/// just the label.
		/// </summary>
		private void SetItemRegionName()
		{
			itemRegion.Text = FormatHotkeyItem(LanguageManager.Instance.Menu_Cropped,
				SettingsManager.Instance.CropIsKeyEnabled ? SettingsManager.Instance.CropHotKeyName : "");
		}

		private void SetItemFullscreenName()
		{
			itemFullscreen.Text = FormatHotkeyItem(LanguageManager.Instance.Menu_Full,
				SettingsManager.Instance.FullscreenIsKeyEnabled ? SettingsManager.Instance.FullscreenHotKeyName : "");
		}

		/// <summary>
		/// The label switches between hide and show wording according to IsDropzoneShown, which is
		/// why that setting is also in the refresh table.
		/// </summary>
		private void SetItemDropzoneName()
		{
			if (SettingsManager.Instance.IsDropzoneShown)
			{
				itemDropzone.Text = FormatHotkeyItem(LanguageManager.Instance.Menu_HideDropzone,
					SettingsManager.Instance.DropzoneIsKeyEnabled ? SettingsManager.Instance.DropzoneHotKeyName : "");
			}
			else
			{
				itemDropzone.Text = FormatHotkeyItem(LanguageManager.Instance.Menu_ShowDropzone,
					SettingsManager.Instance.DropzoneIsKeyEnabled ? SettingsManager.Instance.DropzoneHotKeyName : "");
			}
		}

		private void SetItemOpenEditorName()
		{
			itemOpenEditor.Text = FormatHotkeyItem(LanguageManager.Instance.Menu_Show,
				SettingsManager.Instance.ShowEditorIsKeyEnabled ? SettingsManager.Instance.ShowEditorHotKeyName : "");
		}

		/// <summary>
		/// The tab separates the label from the shortcut, which Windows menus draw right-aligned:
		/// "A" and "F2" give "A\tF2", and an empty hotkey leaves a trailing tab.
		/// </summary>
		private static string FormatHotkeyItem(string name, string hotkey)
		{
			return string.Format("{0}\t{1}", name, hotkey);
		}

		/// <summary>
		/// The submenu is fixed when the MenuItem is constructed, so the item is recreated and
		/// reinserted at its old index to keep its place. If it is not in the menu, only
		/// recentItems is rebuilt.
		/// </summary>
		private void RefreshRecentItems()
		{
			CreateRecentItems();
			int latestUploadIndex = Menu.MenuItems.IndexOf(itemLatestUploads);
			if (latestUploadIndex != -1)
			{
				Menu.MenuItems.Remove(itemLatestUploads);
				itemLatestUploads = new MenuItem(LanguageManager.Instance.Menu_LatestUploads, recentItems);
				Menu.MenuItems.Add(latestUploadIndex, itemLatestUploads);
			}
		}

		/// <summary>
		/// Real uploads become RecentItem entries, using the link overload only when Link is
		/// non-empty; any other item becomes a storage entry that runs OpenLinkCommand. On an
		/// exception the error is logged and the submenu is left empty.
		/// </summary>
		private void CreateRecentItems()
		{
			try
			{
                var recentItemsCount = Uploads.Instance.ItemsCount + 1;
				recentItems = new MenuItem[recentItemsCount];
				int index = 0;
				foreach (var item in Uploads.Instance.Items)
				{
					if (item.IsRealItem)
					{
						RecentItem menuItem;
						if (!string.IsNullOrEmpty(item.Link))
						{
							menuItem = new RecentItem(item.Title, item.Date, item.MiniaturePath, item.Link);
						}
						else
						{
							menuItem = new RecentItem(item.Title, item.Date, item.MiniaturePath);
						}
						recentItems[index] = menuItem;
					}
					else
					{
						var menuItem = new MenuItem(LanguageManager.Instance.Menu_GarsatraStorage);
						menuItem.Click += (obj, ea) => new Garsatra.CommonContextMenu.OpenLinkCommand().Execute("LinkLink");
						recentItems[index] = menuItem;
					}
					index++;
				}
			}
			catch (Exception e)
			{
				Logger.Instance.WriteExceptionToLog("NormalContextMenu.CreateRecentItems", e);
				recentItems = new MenuItem[0];
			}
		}

		private void CreateForm()
		{
			smallForm = new Form();
			smallForm.FormBorderStyle = FormBorderStyle.None;
			smallForm.ShowInTaskbar = false;
			smallForm.Opacity = 0;
		}

		/// <summary>
		/// The form is shown, moved to (formLeft, formTop) and sized 1x1 so it can act as the
		/// control Menu.Show needs, with x and y relative to it. Its zero opacity keeps it
		/// invisible, and it is hidden once Show returns.
		/// </summary>
		public void OpenMenu(int formLeft, int formTop, int x, int y)
		{
			smallForm.Show();
			smallForm.Left = formLeft;
			smallForm.Top = formTop;
			smallForm.Width = 1;
			smallForm.Height = 1;
			Menu.Show(smallForm, new Point(x, y));
			smallForm.Hide();
		}

		Dictionary<string, RefreshDelegate> settingsRefreshers;

		delegate void RefreshDelegate();


		#region Singleton
		/// <summary>
		/// Initialized with the type, so the menu, its subscriptions and the form exist by the time
		/// instance is read.
		/// </summary>
		static NormalContextMenu _instance = new NormalContextMenu();
		#endregion
	}
}
