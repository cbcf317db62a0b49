using System;
using System.IO;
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
			File.WriteAllText(Path.Combine(roaming, "privitix2-9.dll"), "another API");
			File.WriteAllText(Path.Combine(local, "privitix3-0.dll"), "an older file");
			File.Copy(built, Path.Combine(local, "privitix3-1.dll"));

			PrivitixResolver.ResolvePrivitix(false);

			Assert.NotNull(PrivitixResolver.PrivitixDLL);
			Assert.Equal(1, PrivitixResolver.PrivitixVersion);
			Assert.Equal(9, PrivitixResolver.LatestDLLVersionFound);
			Assert.Equal(Path.Combine(local, "privitix3-1.dll"), PrivitixResolver.DLLPath);
			Assert.Equal("Privitix", PrivitixResolver.PrivitixDLL.GetName().Name);
		}
	}
}
