/*
 * Fetches the user's folder list on a pool thread and raises LoadFoldersEnd through
 * CommandFinished on every path, even after an exception. When logged out the list is null. A
 * failed request leaves a single unsorted entry with a null id. A successful request replaces that
 * entry with the server's folders.
 */
using System;
using System.Collections.Generic;
using Garsatra.AppSettings;
using System.Threading;
using Garsatra.Logs;
using Garsatra.Editor.View.Components;
using Garsatra.Server;
using Garsatra.Language;
using Newtonsoft.Json;
using Garsatra.Transport.StandardRequests;
using Garsatra.Transport;

namespace Garsatra.Commands
{
	class LoadFoldersCommand : MainCommand
	{
		private class FolderListObject
		{
			public string access_token;
			public string additional = "";

			public FolderListObject(string theToken)
			{
				access_token = theToken;
			}
		}

		protected override void ImplementCommand()
		{
			ThreadPool.QueueUserWorkItem(Loader);
		}

		void Loader(object state)
		{
			List<Folder> folders = null;
			try
			{
				if (SettingsManager.Instance.IsLoggedIn)
				{
					Folder unsorted = new Folder();
					unsorted.displayName = LanguageManager.Instance.Folder_Unsorted;
					unsorted.folderId = null;
					folders = new List<Folder>() { unsorted };

					FoldersUploadRequest req = new FoldersUploadRequest();

					ServerStandardAnswer answer = req.Send(
						DataProtector.Decrypt(SettingsManager.Instance.Token)
						);

					if (answer.IsSucceded)
					{
						// Each server entry needs an 'id'; a missing one throws, the catch logs
						// it, and the event carries the folders parsed so far.
						List<Dictionary<string, object>> ds = answer.GetItemWithParsing<List<Dictionary<string, object>>>("folders");
						folders = new List<Folder>();
						foreach (Dictionary<string, object> d in ds)
						{
							var f = new Folder();

							f.folderId = d["id"].ToString();

							// Entries without a 'title' get the localized unsorted label.
							if (d.ContainsKey("title"))
							{
								f.displayName = d["title"].ToString();
							}
							else
							{
								f.displayName = LanguageManager.Instance.Folder_Unsorted;
							}

							folders.Add(f);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("LoadFoldersCommand.Loader", ex);
			}

			// Raised outside the try, so listeners hear back even after an exception.
			RaiseCommandFinished(new LoadFoldersEnd(folders));
		}
	}
}
