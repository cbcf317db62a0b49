extern alias Privitix;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Garsatra.Helpers;
using Garsatra.Update;
using Ionic.Zip;
using Microsoft.Win32;
using Xunit;
using LibrarySettings = Privitix::Garsatra.Properties.Settings;

namespace Garsatra.Tests
{
	/// The update check against a feed and files that the test puts on this machine, reached
	/// through the UpdateAddress setting and the addresses in the feed.
	public class UpdateTests : IDisposable
	{
		static UpdateTests()
		{
			Sandbox.Init();
			// .NET Framework 4.6.2 is installed.
			using (RegistryKey full = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
				full.SetValue("Release", 394802, RegistryValueKind.DWord);
		}

		private readonly string feedAddress = LibrarySettings.Default.UpdateAddress;

		public UpdateTests()
		{
			ApplicationManager.instance.EXEVersion = new Version(3, 0, 0, 0);
		}

		public void Dispose()
		{
			LibrarySettings.Default.AllowQuoteForUpdate = false;
			LibrarySettings.Default.UpdateAddress = feedAddress;
		}

		/// A file on offer; returns its address. It downloads to the temporary folder under its name.
		static string Serve(string name, byte[] content)
		{
			string path = Path.Combine(Sandbox.Root, "served", name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, content);
			return new Uri(path).AbsoluteUri;
		}

		static string MD5Of(byte[] content)
		{
			using (var md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(content)).Replace("-", "");
		}

		/// One entry of the feed, the same for Windows 8 and later and for older systems.
		static string Entry(string net, string exe, string exeUrl, string exeHash, string dll, string dllUrl, string dllHash)
		{
			string v = string.Format("<net_version><version>{0}</version></net_version>" +
				"<exe_version><version>{1}</version><url>{2}</url></exe_version><exe_hash><url>{3}</url></exe_hash>" +
				"<dll_version><version>{4}</version><url>{5}</url></dll_version><dll_hash><url>{6}</url></dll_hash>",
				net, exe, exeUrl, exeHash, dll, dllUrl, dllHash);
			return "<ActualAssemblyInfo><os_version><version Value=\"4.0\">" + v + "</version>" +
				"<version2 Value=\"4.0\">" + v + "</version2></os_version></ActualAssemblyInfo>";
		}

		static UpdateEventArgs Check(params string[] entries)
		{
			LibrarySettings.Default.UpdateAddress = Serve("update2.xml", System.Text.Encoding.UTF8.GetBytes(
				"<ArrayOfActualAssemblyInfo>" + string.Concat(entries) + "</ArrayOfActualAssemblyInfo>"));
			UpdateEventArgs result = null;
			var finished = new ManualResetEvent(false);
			EventHandler<UpdateEventArgs> handler = (sender, e) => { result = e; finished.Set(); };
			UpdateManager.UpdatesCheckFinished += handler;
			try
			{
				UpdateManager.BeginCheckUpdates();
				Assert.True(finished.WaitOne(30000));
			}
			finally
			{
				UpdateManager.UpdatesCheckFinished -= handler;
			}
			return result;
		}

		[Fact]
		public void CheckTakesTheEntryForTheInstalledNetAndTheLauncherFindsTheVerifiedLibrary()
		{
			byte[] zip;
			using (var archive = new ZipFile())
			using (var stream = new MemoryStream())
			{
				archive.AddFile(typeof(UpdateManager).Assembly.Location, "").FileName = "privitix3-2.dll";
				archive.Save(stream);
				zip = stream.ToArray();
			}
			string name = Guid.NewGuid().ToString("N") + ".zip";
			string url = Serve(name, zip);

			UpdateEventArgs result = Check(
				Entry("4.7.1", "3.0.0.0", "", "", "9.0.0.0", url, "0"),
				Entry("4.5", "3.0.0.0", "", "", "1.0.1.0", url, MD5Of(zip)));

			Assert.True(result.IsAbleToCheckUpdates);
			Assert.False(result.IsExeReadyToUpdate);
			Assert.True(result.IsLibraryReadyToUpdate);
			Assert.Equal(new Version(1, 0, 1, 0), UpdateManager.ActualPath.DllVersion.Version);

			// Unpacked as LibraryUpdater.UpdateDll does, into a folder named after the version in
			// one of the Garsatra folders: the launcher loads it, as the highest library there.
			string downloaded = Path.Combine(Path.GetTempPath(), name);
			string folder = Path.Combine(Sandbox.LocalAppData, "Garsatra", "1.0.1.0");
			try
			{
				ZipFileHelper.Extract(downloaded, folder);
				PrivitixResolver.ResolvePrivitix(false);
				Assert.Equal(2, PrivitixResolver.PrivitixVersion);
				Assert.Equal(Path.Combine(folder, "privitix3-2.dll"), PrivitixResolver.DLLPath);
			}
			finally
			{
				Directory.Delete(folder, true);
				File.Delete(downloaded);
			}
		}

		[Fact]
		public void AnInstallerWhoseMD5DiffersIsRefused()
		{
			// The service has already allowed this copy the update.
			LibrarySettings.Default.AllowQuoteForUpdate = true;
			byte[] installer = { 1, 2, 3 };
			string name = Guid.NewGuid().ToString("N") + ".msi";
			string url = Serve(name, installer);

			UpdateEventArgs result = Check(Entry("4.5", "3.1.0.0", url, MD5Of(new byte[] { 1, 2 }), "1.0.0.0", "", ""));

			Assert.True(result.IsAbleToCheckUpdates);
			Assert.False(result.IsExeReadyToUpdate);
			Assert.False(result.IsLibraryReadyToUpdate);
			Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), name)));
		}
	}
}
