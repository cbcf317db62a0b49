using System;
using Garsatra.Logs;

namespace Garsatra.CommonContextMenu
{
	/// <summary>
	/// A tray menu command. Execute runs it and logs what it throws, so a failing item never takes
	/// the menu down.
	/// </summary>
	public abstract class TrayCommand
	{
		public void Execute(object parameter)
		{
			try
			{
				Run(parameter);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog(GetType().Name + ".Execute", ex);
			}
		}

		protected abstract void Run(object parameter);
	}
}
