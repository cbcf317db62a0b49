/*
 * Starts the WPF application by finding the Privitix library through PrivitixResolver and handing
 * control to it by reflection. The constructor hooks assembly resolution first. OnStartup parses
 * the command line, lets the test switch pick the update source, and calls the library's Run. If
 * no library was found, it shows a message and shuts down.
 */
using System;
using System.Windows;
using System.Reflection;
using Garsatra.Properties;



namespace Garsatra
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		readonly Version AppVersion = new Version(3,0,0,0);
		
		public App ()
		{
			// Registered in the constructor so that Newtonsoft, Ionic and Privitix references can
			// be resolved by the time OnStartup needs them.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(Handle_ResolveAssembly);
		}
		
		private Assembly Handle_ResolveAssembly(object sender, ResolveEventArgs e)
		{
			// Privitix names get the already loaded library, which is null before or after a
			// failed ResolvePrivitix. Names containing "resources" go on to the embedded-resource
			// lookup and then the folder lookup.
			if(e.Name.ToLower().StartsWith("privitix") && !e.Name.ToLower().Contains("resources"))
				return PrivitixResolver.PrivitixDLL;
			
			Assembly dll = null;
			dll = ResourceResolver.ResolveFromResource(e.Name);
			if(dll == null)
				dll = FileSystemResolver.ResolveFromFile(e.Name);
			return dll;
				
		}

		protected override void OnStartup (StartupEventArgs e)
		{
			var arguments = CmdLineArgumentsReader.ParseCommandLineArguments(e.Args);
			PrivitixResolver.ResolvePrivitix(arguments.ContainsKey("test"));
			
			if(PrivitixResolver.PrivitixDLL == null)
			{
				MessageBox.Show("Can't find Garsatra libary to load", "Garsatra error", MessageBoxButton.OK, MessageBoxImage.Error);
				App.Current.Shutdown();
				return;
			}
			
			Type type = PrivitixResolver.PrivitixDLL.GetType("Privitix.GarsatraRun");
			Object o = Activator.CreateInstance(type);
			MethodInfo m = type.GetMethod("Run");
			EventInfo needShutdown = type.GetEvent("NeedShutdown");
			// The handler is bound by its method name, so renaming Handle_Shutdown makes
			// CreateDelegate throw here.
			needShutdown.AddEventHandler(o, Delegate.CreateDelegate(needShutdown.EventHandlerType, this, "Handle_Shutdown"));
			// The argument order must match Run's parameters: executable path, parsed arguments,
			// loaded version, newest version found, AppVersion.
			m.Invoke(o, new Object[]{
			         	System.Reflection.Assembly.GetExecutingAssembly().Location,
			         	arguments,
			         	PrivitixResolver.PrivitixVersion,
			         	PrivitixResolver.LatestDLLVersionFound,
			         	AppVersion
			         });
		}
		
		private  void Handle_Shutdown(object sender, EventArgs e)
		{
			App.Current.Shutdown();
		}
		
		void Handle_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			try{
				// If showing the box itself fails, the error text goes to the console instead.
				MessageBox.Show("Sorry, Garsatra work has been interrupted by an unexpected error: \n" 
				                + e.Exception.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			catch(Exception ex){
				Console.WriteLine(ex.ToString());
			}
		}

	}
}
