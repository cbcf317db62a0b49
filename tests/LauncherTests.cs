/*
 * These tests cover the launcher side: reading command-line switches, and PrivitixResolver's
 * choice of library file among candidates planted in roaming and local app data. The second test
 * then starts the chosen library by reflection: it creates GarsatraRun, subscribes Handle_Shutdown
 * to NeedShutdown and calls Run. It then checks that ApplicationManager's exit action raises that
 * event back into this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Garsatra;
using Xunit;

namespace Garsatra.Tests
{
	public class LauncherTests
	{
		static LauncherTests() { Sandbox.Init(); }

		[Fact]
		public void SwitchesAreReadFromTheCommandLine()
		{
			var args = CmdLineArgumentsReader.ParseCommandLineArguments(
				new[] { "/osrun", "/resnap", "garsatra://a", "b", "/", "stray", "/test" });
			Assert.Equal("", args["osrun"]);
			Assert.Equal("garsatra://a b", args["resnap"]);
			Assert.Equal("", args["test"]);
			Assert.Equal(3, args.Count);
		}

		[Fact]
		public void ResolverLoadsTheHighestLibraryOfItsApi()
		{
			string built = typeof(Privitix.Interop).Assembly.Location;
			string roaming = Path.Combine(Sandbox.AppData, "Garsatra");
			string local = Path.Combine(Sandbox.LocalAppData, "Garsatra");
			Directory.CreateDirectory(roaming);
			Directory.CreateDirectory(local);
			// The file names carry two numbers. Here 2-9 belongs to another API, 3-0 is an older
			// file, and 3-1 is the built assembly. The resolver loads 3-1 (version 1) and reports
			// 9, taken from the 2-9 file, as the latest version found.
			File.WriteAllText(Path.Combine(roaming, "privitix2-9.dll"), "another API");
			File.WriteAllText(Path.Combine(local, "privitix3-0.dll"), "an older file");
			File.Copy(built, Path.Combine(local, "privitix3-1.dll"));

			PrivitixResolver.ResolvePrivitix(false);

			Assert.NotNull(PrivitixResolver.PrivitixDLL);
			Assert.Equal(1, PrivitixResolver.PrivitixVersion);
			Assert.Equal(9, PrivitixResolver.LatestDLLVersionFound);
			Assert.Equal(Path.Combine(local, "privitix3-1.dll"), PrivitixResolver.DLLPath);
			Assert.Equal("Privitix", PrivitixResolver.PrivitixDLL.GetName().Name);

			// Then, as App.OnStartup: bind NeedShutdown, run; the library's Exit reaches the launcher.
			Type type = PrivitixResolver.PrivitixDLL.GetType("Privitix.GarsatraRun");
			object run = Activator.CreateInstance(type);
			EventInfo needShutdown = type.GetEvent("NeedShutdown");
			// The handler is bound by its method name, so Handle_Shutdown must keep that name and
			// an EventHandler signature.
			needShutdown.AddEventHandler(run, Delegate.CreateDelegate(needShutdown.EventHandlerType, this, "Handle_Shutdown"));
			string exe = Path.Combine(Sandbox.Root, "Garsatra.exe");
			type.GetMethod("Run").Invoke(run, new object[] {
				exe, new Dictionary<string, string> { { "osrun", "" } },
				PrivitixResolver.PrivitixVersion, PrivitixResolver.LatestDLLVersionFound, new Version(3, 0, 0, 0) });

			Type managerType = PrivitixResolver.PrivitixDLL.GetType("Garsatra.ApplicationManager");
			// Fields of the loaded library's types are read by reflection, because those types
			// come from the assembly the resolver loaded.
			object manager = managerType.GetField("instance").GetValue(null);
			Assert.Equal(exe, managerType.GetField("pathToExe").GetValue(manager));
			Assert.Equal(1, managerType.GetField("DLLVersion").GetValue(manager));
			Assert.False(shutdown);
			managerType.GetMethod("ActionExit").Invoke(manager, null);
			Assert.True(shutdown);
		}

		/// <summary>
		/// Set by Handle_Shutdown once the library raises NeedShutdown.
		/// </summary>
		bool shutdown;

		void Handle_Shutdown(object sender, EventArgs e)
		{
			shutdown = true;
		}
	}
}
