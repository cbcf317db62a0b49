/*
 * Base class for commands: Execute runs a subclass's ImplementCommand only when
 * ApplicationMainWindow is set. Subclasses report completion through CommandFinished, which is
 * raised on whatever thread finishes the work. ExecuteInMainThread runs a procedure on the main
 * window's dispatcher and waits for it to finish.
 */
using System.Windows;
using System;

using Garsatra.Logs;
using System.Windows.Threading;

namespace Garsatra.Commands
{
	public abstract class MainCommand
	{
		public delegate void MainThreadProcedure();

		protected abstract void ImplementCommand();

		public event EventHandler<CommandFinishedEventArgs> CommandFinished;
		protected virtual void RaiseCommandFinished(CommandFinishedEventArgs finishedArgs)
		{
			CommandFinished?.Invoke(this, finishedArgs);
		}

		protected virtual void RaiseCommandFinished()
		{
			RaiseCommandFinished(new CommandFinishedEventArgs());
		}

		public void Execute()
		{
			// Without the main window nothing runs and no CommandFinished is raised; the refusal
			// is logged and reported to analytics.
			if (ApplicationMainWindow != null)
			{
				ImplementCommand();
			}
			else
			{
				Logger.Instance.WriteMessageToLog("MainCommand.Execute", "(SERIOUS ERROR) No pointer to main window. Execution denied");
				Analytics.AnalyticsCollector.ImportantException("MainCommand.Execute", "No pointer to main window. Execution denied");
			}
		}

		public static void ExecuteInMainThread(MainThreadProcedure mainThreadProc)
		{
			if (ApplicationMainWindow != null)
			{
				try
				{
					// Invoke is synchronous, so the caller blocks until the procedure ends;
					// exceptions from the procedure are logged here and never reach the caller.
					ApplicationMainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
					{
						try
						{
							mainThreadProc();
						}
						catch (Exception ex)
						{
							Logger.Instance.WriteExceptionToLog("MainCommand.ExecuteInMainThread", ex);
						}
					}
					), null);
				}
				catch (Exception ex)
				{
					Logger.Instance.WriteExceptionToLog("MainCommand.ExecuteInMainThread", ex);
				}
			}
			else
			{
				Logger.Instance.WriteMessageToLog("MainCommand.ExecuteInMainThread", "(SERIOUS ERROR) No pointer to main window. Execution denied");
			}
		}

		/// <summary>
		/// Must be set before any command is executed.
		/// </summary>
		public static MainWindow ApplicationMainWindow { get; set; }
	}
}
