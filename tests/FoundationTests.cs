/*
 * These tests check the program's shared services through their singletons and static methods: the
 * activity and error logs, switching the phrase language, DataProtector, hotkey names and saved
 * settings. Because the singletons live across tests, the language test puts English back when it
 * finishes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Garsatra.AppSettings;
using Garsatra.Language;
using Garsatra.Logs;
using Xunit;

namespace Garsatra.Tests
{
	public class FoundationTests
	{
		static FoundationTests() { Sandbox.Init(); }

		[Fact]
		public void LogIsWrittenAndReadBackForFeedback()
		{
			Logger.Instance.WriteMessageToLog("Test.Activity", "upload <started>");
			Logger.Instance.WriteExceptionToLog("Test.Error", new InvalidOperationException("broken pipe"));

			string activity = Logger.Instance.ReadActivity();
			string errors = Logger.Instance.ReadErrors();
			Assert.Contains("Test.Activity", activity);
			// The message is escaped in the activity log, so "<started>" is stored as
			// "&lt;started&gt;".
			Assert.Contains("upload &lt;started&gt;", activity);
			// The exception is written only to the error log, never to the activity log.
			Assert.DoesNotContain("broken pipe", activity);
			Assert.Contains("InvalidOperationException: broken pipe", errors);
		}

		[Fact]
		public void PhrasesFollowTheLanguageSetting()
		{
			string changed = null;
			// The listener keeps the name of the last property that was reported as changed.
			PropertyChangedEventHandler listener = (s, e) => changed = e.PropertyName;
			LanguageManager.Instance.PropertyChanged += listener;
			try
			{
				SettingsManager.Instance.Language = (int)Dictionaries.English;
				Assert.Equal("Exit", LanguageManager.Instance.Menu_Quit);

				SettingsManager.Instance.Language = (int)Dictionaries.Russian;
				Assert.Equal("Выход", LanguageManager.Instance.Menu_Quit);
				// An empty property name is the usual data-binding signal that every property
				// changed, so all the phrases refresh together.
				Assert.Equal(string.Empty, changed);
			}
			finally
			{
				LanguageManager.Instance.PropertyChanged -= listener;
				// Putting English back in finally means later tests read English phrases even if
				// an assertion here fails.
				SettingsManager.Instance.Language = (int)Dictionaries.English;
			}
		}

		[Fact]
		public void SecretsSurviveEncryption()
		{
			string stored = DataProtector.Encrypt("p@ss wörd");
			Assert.NotEqual("p@ss wörd", stored);
			// The stored form is a single line.
			Assert.DoesNotContain("\n", stored);
			Assert.Equal("p@ss wörd", DataProtector.Decrypt(stored));
			// Null and text that was never encrypted both decrypt to an empty string rather than
			// throwing.
			Assert.Equal("", DataProtector.Decrypt(null));
			Assert.Equal("", DataProtector.Decrypt("not encrypted"));
		}

		[Fact]
		public void HotkeyNamesAreReadable()
		{
			// Modifiers are listed Alt before Control, and the key D4 is shown as "4".
			Assert.Equal("Alt + Control + 4", KeyManager.GetKeyName(Key.D4, ModifierKeys.Alt | ModifierKeys.Control));
			Assert.Equal("Shift + F11", KeyManager.GetKeyName(Key.F11, ModifierKeys.Shift));
			Assert.Equal("Alt + Control + 4", KeyManager.FormatKeyName("Alt+Control+D4"));
			// The hotkey setting in a fresh sandbox formats to the same readable name.
			Assert.Equal("Alt + Control + 4", SettingsManager.Instance.CropNUploadHotKeyName);
		}

		[Fact]
		public void SettingsAreKeptBetweenRuns()
		{
			SettingsManager.Instance.JpegQuality = 73;
			SettingsManager.Instance.FTP_folder = "/shots";
			SettingsManager.Instance.CheckOpenInBrowser = true;
			SettingsManager.Instance.Save();

			// Creating a new instance through the non-public constructor loads what Save wrote,
			// just as the next run would.
			var nextRun = (SettingsManager)Activator.CreateInstance(typeof(SettingsManager), true);

			Assert.Equal(73, nextRun.JpegQuality);
			Assert.Equal("/shots", nextRun.FTP_folder);
			Assert.True(nextRun.CheckOpenInBrowser);
			Assert.True(File.Exists(Path.Combine(Sandbox.LocalAppData, "Garsatra", "Settings", "settings.dat")));
		}
	}
}
