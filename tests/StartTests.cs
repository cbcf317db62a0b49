/*
 * Checks the per-user state the program leaves on this machine when it starts: the value under the
 * Run key, the command keys of its URL schemes under Software\Classes, and links handed between
 * copies as numbered files together with the saved main window handle. The static constructor runs
 * Sandbox.Init before any test. In the start-up test, each FixAppStartup call is expected to write
 * the entry from the exe path and switches of the latest Start call. The last test expects a
 * failed restart to still clear the saved handle and raise NeedShutdown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garsatra.AppDataExchange;
using Garsatra.SystemTools;
using Microsoft.Win32;
using Privitix;
using Xunit;

namespace Garsatra.Tests
{
	public class StartTests
	{
		static StartTests() { Sandbox.Init(); }

		/// <summary>
		/// Per-user Run key; the program's start command is kept in its value named Garsatra.
		/// </summary>
		const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

		/// <summary>
		/// Keys of args are switch names without the slash, with empty values; the other arguments
		/// are the same on every call.
		/// </summary>
		static void Start(string exe, Dictionary<string, string> args)
		{
			new GarsatraRun().Run(exe, args, 1, 1, new Version(3, 0, 0, 0));
		}

		[Fact]
		public void StartUpEntryFollowsWhereAndHowTheProgramWasStarted()
		{
			// Makes sure the Run key exists before the first OpenSubKey below, which would
			// otherwise return null; Dispose closes only the handle, and the key stays.
			Registry.CurrentUser.CreateSubKey(RunKey).Dispose();

			// Expected command: the quoted path, then each switch quoted with a leading slash, in
			// the order given.
			Start(@"C:\Program Files\Garsatra\Garsatra.exe", new Dictionary<string, string> { { "osrun", "" }, { "http10", "" } });
			RunOnWindowsStartup.FixAppStartup();
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
				Assert.Equal("\"C:\\Program Files\\Garsatra\\Garsatra.exe\" \"/osrun\" \"/http10\"", run.GetValue("Garsatra"));

			// The program moved, and HTTP/1.0 is no longer asked for: the entry is corrected.
			Start(@"D:\Garsatra\Garsatra.exe", new Dictionary<string, string>());
			// The second Start passed no switches, yet the entry is expected to keep /osrun and
			// lose only /http10.
			RunOnWindowsStartup.FixAppStartup();
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
				Assert.Equal("\"D:\\Garsatra\\Garsatra.exe\" \"/osrun\"", run.GetValue("Garsatra"));

			// Removal must report true and leave no entry, so the Run value is gone for later
			// tests.
			Assert.True(RunOnWindowsStartup.RemoveAppFromStartup());
			Assert.False(RunOnWindowsStartup.IsAppAlreadyInStartupSection());
		}

		[Fact]
		public void URLSchemesAreRegisteredAndCorrected()
		{
			string exe = @"C:\Garsatra\Garsatra.exe";
			// Each registry path below Software\Classes is paired with the scheme manager expected
			// to write it.
			var schemes = new Dictionary<string, URLschemeManager>
			{
				{ @"garsatra\shell\open\command", new GarsatraURLScheme(exe) },
				{ @"privitix\shell\open\command", new PrivitixURLScheme(exe) },
				{ @"fbYOUR_FACEBOOK_APP_ID\shell\open\command", new FacebookLoginURLScheme(exe) }
			};
			// Pairs by position with the three schemes as listed above.
			var switches = new[] { "resnap", "msnapscheme", "frombrowser" };
			int i = 0;
			foreach (var scheme in schemes)
			{
				string key = @"Software\Classes\" + scheme.Key;
				// On the first call the command value is expected to be written and true returned.
				Assert.True(scheme.Value.CheckAndCorrect());
				using (RegistryKey command = Registry.CurrentUser.OpenSubKey(key, true))
				{
					// For the first scheme this is "C:\Garsatra\Garsatra.exe" "/resnap" "%1".
					Assert.Equal("\"" + exe + "\" \"/" + switches[i++] + "\" \"%1\"", command.GetValue(""));
					// Points the command at another path, so the next CheckAndCorrect has
					// something to repair; only the start of the repaired value is checked.
					command.SetValue("", "\"C:\\Old\\Garsatra.exe\" \"%1\"");
				}
				Assert.True(scheme.Value.CheckAndCorrect());
				using (RegistryKey command = Registry.CurrentUser.OpenSubKey(key))
					Assert.StartsWith("\"" + exe + "\"", (string)command.GetValue(""));
			}
		}

		[Fact]
		public void LinkHandedOverIsReadOnceUnderItsNumber()
		{
			// Each Write is expected to return its own number, under which the link can be read
			// back.
			int first = ResponseManager.Write(ExchangeKind.Resnap, "garsatra://example/a.png");
			int second = ResponseManager.Write(ExchangeKind.Resnap, "garsatra://example/b.png");
			int scheme = ResponseManager.Write(ExchangeKind.PrivitixScheme, "privitix:/resnap/http//example/c.png");

			Assert.NotEqual(first, second);
			// Reading in reverse order shows a link is found by its number, not by the order of
			// writing.
			Assert.Equal("garsatra://example/b.png", ResnapResponseManager.ReadResnapResponse(second));
			Assert.Equal("garsatra://example/a.png", ResnapResponseManager.ReadResnapResponse(first));
			// A second read of the same number gives an empty string.
			Assert.Equal("", ResnapResponseManager.ReadResnapResponse(first));
			Assert.Equal("privitix:/resnap/http//example/c.png", PrivitixResponseManager.ReadPrivitixResponse(scheme));

			// A window that does not answer (here: no window messages at all) does not take the link,
			// and the link is not left behind.
			MainWindowManager.SaveMainWindwHandle(0x10010);
			Assert.False(MessageClient.HandOff(ExchangeKind.Resnap, "garsatra://example/d.png"));
			// Matches every Resnap file in the folder, so the reads above must not have left
			// theirs behind either.
			Assert.Empty(Directory.GetFiles(ResponseManager.Folder, "Resnap.*"));
		}

		[Fact]
		public void RestartLetsTheNewCopyStartOnItsOwn()
		{
			bool shutdown = false;
			EventHandler handler = (s, e) => shutdown = true;
			MainWindowManager.SaveMainWindwHandle(0x10010);
			// A path under the sandbox that the test never creates, so the new copy cannot start.
			ApplicationManager.instance.pathToExe = Path.Combine(Sandbox.Root, "missing", "Garsatra.exe");
			ApplicationManager.instance.NeedShutdown += handler;
			try
			{
				ApplicationManager.instance.ActionRestart();
			}
			finally
			{
				// Unsubscribes in finally so the singleton's event does not keep this handler for
				// later tests.
				ApplicationManager.instance.NeedShutdown -= handler;
			}
			// The saved handle is expected to be cleared even though the new copy could not start.
			Assert.Equal(IntPtr.Zero, MainWindowManager.ReadMainWindowHandle());
			Assert.True(shutdown);
		}
	}
}
