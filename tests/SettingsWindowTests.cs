/*
 * Tests two settings-window jobs that run without WPF. The first builds the list of programs
 * offered for opening images from registry entries. The second checks the side files that the
 * game-capture program reads, which are written when settings change. Both tests use the sandbox's
 * registry and folders, set up by Sandbox.Init in the static constructor.
 */
using System;
using System.IO;
using System.Text;
using Garsatra.AppSettings;
using Garsatra.SystemTools;
using Microsoft.Win32;
using Xunit;

namespace Garsatra.Tests
{
	/// The settings window's jobs that load without WPF: the external editors offered for images,
	/// and the side files that the game-capture program reads.
	public class SettingsWindowTests
	{
		static SettingsWindowTests() { Sandbox.Init(); }

		/// <summary>
		/// Writes the default value of key\shell\open\command under the classes root, which holds
		/// the command line of a file class or an application entry.
		/// </summary>
		static void SetCommand(string key, string command)
		{
			using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(key + @"\shell\open\command"))
				k.SetValue(null, command);
		}

		[Fact]
		public void OpenWithProgramsComeFromTheUserListThenTheFileClass()
		{
			// Explorer's per-user .png list: OpenWithProgids names a file class, and OpenWithList
			// names executables ordered by the letters in MRUList, so "ba" puts viewer.exe before
			// paint.exe.
			using (RegistryKey ext = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.png"))
			{
				using (RegistryKey progids = ext.CreateSubKey("OpenWithProgids"))
					progids.SetValue("Draw.Png", "");
				using (RegistryKey list = ext.CreateSubKey("OpenWithList"))
				{
					list.SetValue("a", "paint.exe");
					list.SetValue("b", "viewer.exe");
					list.SetValue("MRUList", "ba");
				}
			}
			// photos.exe is named only by an empty subkey of the class-wide .png list.
			using (RegistryKey png = Registry.ClassesRoot.CreateSubKey(@".png\OpenWithList\photos.exe")) { }
			SetCommand("Draw.Png", "\"C:\\Tools\\Draw Pro\\draw.exe\" \"%1\"");
			SetCommand(@"Applications\viewer.exe", "C:\\Tools\\viewer.exe %1");
			// paint.exe has no command; photos.exe runs through rundll32, and names a program that is gone.
			SetCommand(@"Applications\photos.exe", "C:\\Windows\\rundll32.exe \"C:\\Tools\\Photos\\photos.dll\", Show %1");

			// The programs are drive-letter paths, which are plain file names here.
			string cwd = Directory.GetCurrentDirectory();
			string folder = Path.Combine(Sandbox.Root, "programs");
			Directory.CreateDirectory(folder);
			// Files written below land in the sandbox folder, and the finally block restores the
			// old directory for later tests.
			Directory.SetCurrentDirectory(folder);
			try
			{
				File.WriteAllText("C:\\Tools\\Draw Pro\\draw.exe", "");
				File.WriteAllText("C:\\Tools\\viewer.exe", "");

				ApplicationInfo[] apps = OpenWithAppsEnumerator.GetApplications(".png");

				// Of the four entries, only those whose program file exists are kept, with the
				// file-class entry ahead of the user list.
				Assert.Equal(2, apps.Length);
				// "%1" becomes "{0}" and the quotes stay, while componentPath is the bare
				// executable path.
				Assert.Equal("\"C:\\Tools\\Draw Pro\\draw.exe\" \"{0}\"", apps[0].pathToExecute);
				Assert.Equal("C:\\Tools\\Draw Pro\\draw.exe", apps[0].componentPath);
				Assert.Equal("C:\\Tools\\viewer.exe {0}", apps[1].pathToExecute);
				Assert.Equal("C:\\Tools\\viewer.exe", apps[1].componentPath);

				// Once the program's file is there, the rundll32 entry names it, not rundll32.
				File.WriteAllText("C:\\Tools\\Photos\\photos.dll", "");
				apps = OpenWithAppsEnumerator.GetApplications(".png");
				// photos.exe, from the class-wide list, comes after the user-list entries.
				Assert.Equal(3, apps.Length);
				Assert.Equal("C:\\Tools\\Photos\\photos.dll", apps[2].componentPath);
			}
			finally
			{
				Directory.SetCurrentDirectory(cwd);
			}
		}

		static string SideFile(string name)
		{
			return Path.Combine(Sandbox.LocalAppData, "Garsatra", name);
		}

		[Fact]
		public void GameCaptureSideFilesFollowTheSettings()
		{
			SettingsManager settings = SettingsManager.Instance;
			string shots = Path.Combine(Sandbox.Root, "Game shots");
			Directory.CreateDirectory(shots);

			settings.PathForPrivitixGames = shots;
			settings.MFGKey = 0x7B;
			settings.MFGModifier = 6;
			// The path is written as UTF-16 with only one byte of its closing zero character: a
			// path of n characters gives 2n + 2 − 1 = 2n + 1 bytes.
			Assert.Equal(Encoding.Unicode.GetBytes(shots + "\0").Length - 1, File.ReadAllBytes(SideFile("gamesave.pth")).Length);
			Assert.Equal(shots, Encoding.Unicode.GetString(File.ReadAllBytes(SideFile("gamesave.pth")), 0, shots.Length * 2));
			// Each key file holds the setting in its first byte, followed by four zero bytes.
			Assert.Equal(new byte[] { 0x7B, 0, 0, 0, 0 }, File.ReadAllBytes(SideFile("key")));
			Assert.Equal(new byte[] { 6, 0, 0, 0, 0 }, File.ReadAllBytes(SideFile("key.mod")));

			// A change of the image format refreshes all three from the settings.
			foreach (string name in new[] { "gamesave.pth", "key", "key.mod" })
				File.Delete(SideFile(name));
			// Setting the format index to its own value is enough to rewrite the files.
			settings.FileFormatIndex = settings.FileFormatIndex;
			Assert.Equal(shots, Encoding.Unicode.GetString(File.ReadAllBytes(SideFile("gamesave.pth")), 0, shots.Length * 2));
			Assert.Equal(new byte[] { 0x7B, 0, 0, 0, 0 }, File.ReadAllBytes(SideFile("key")));
			Assert.Equal(new byte[] { 6, 0, 0, 0, 0 }, File.ReadAllBytes(SideFile("key.mod")));
		}
	}
}
