using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Garsatra.Editor.View;
using Garsatra.Editor.View.Components;
using Garsatra.Files;

namespace Garsatra.Native
{
	/// <summary>
	/// Opens the editor window on a picture and reaches an open one by the handle it returned.
	/// Handles count up from 1 and are not reused; a closed editor's handle reaches nothing.
	/// </summary>
	public static class Editor
	{
		private static readonly Dictionary<int, EditorWindow> editors = new Dictionary<int, EditorWindow>();
		private static int lastHandle;

		/// <summary>
		/// Shows a new editor; called on the main thread. The fonts, the language and the
		/// close-after-upload choice are the program's own settings here, which the editor reads
		/// itself, and the responders' answers close it. A project puts its drawings and undo
		/// history over the picture.
		/// </summary>
		public static int ShowEditor(BitmapSource picture, string externalEditorPath, string title, byte[] fontBold, byte[] fontFallback,
			EditorLanguage language, bool closeAfterUpload, bool isPNG, EditorInputProperties properties, Responders responders, AreaAdvising advising,
			PrivitixReader project = null)
		{
			int handle = ++lastHandle;
			EditorWindow window = new EditorWindow(handle, picture, title, externalEditorPath, properties, responders, project);
			lock (editors)
				editors[handle] = window;
			window.Closed += delegate { lock (editors) editors.Remove(handle); };
			window.Show();
			return handle;
		}

		/// <summary>
		/// Hands the account's folders, as (id, name) pairs, to the editor's share list.
		/// </summary>
		public static void SetGarsatraFolders(int handle, List<Tuple<string, string>> folders)
		{
			List<Folder> list = new List<Folder>();
			foreach (Tuple<string, string> folder in folders)
			{
				list.Add(new Folder { folderId = folder.Item1, displayName = folder.Item2 });
			}
			OnEditor(handle, window => window.SetFolders(list));
		}

		/// <summary>
		/// Adds the second screenshot to the editor's picture.
		/// </summary>
		public static void SetAdditionalImage(int handle, BitmapSource picture)
		{
			OnEditor(handle, window => window.SetAdditionalImage(picture));
		}

		/// <summary>
		/// Shows again the editor that hid itself for a second screenshot.
		/// </summary>
		public static void ShowEditorAfterCrop(int handle)
		{
			OnEditor(handle, window => window.ShowAfterCrop());
		}

		/// <summary>
		/// Runs the action on the editor's thread, which may be called from any thread.
		/// </summary>
		private static void OnEditor(int handle, Action<EditorWindow> action)
		{
			EditorWindow window;
			bool found;
			lock (editors)
				found = editors.TryGetValue(handle, out window);
			if (found)
			{
				window.Dispatcher.BeginInvoke(action, window);
			}
		}
	}
}
