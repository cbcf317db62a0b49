using System;
using System.IO;
using Xunit;

// The program keeps its state in singletons (settings, language, logs): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garsatra.Tests
{
	/// Points the per-user folders (AppData, LocalAppData, Documents) and the machine-wide registry
	/// at a fresh temporary folder, before any class of the program reads them.
	static class Sandbox
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "garsatra-tests-" + Guid.NewGuid().ToString("N"));

		static Sandbox()
		{
			Directory.CreateDirectory(Root);
			Environment.SetEnvironmentVariable("HOME", Root);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "AppData"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "LocalAppData"));
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
		}

		public static string AppData { get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); } }
		public static string LocalAppData { get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); } }

		public static void Init() { }
	}
}
