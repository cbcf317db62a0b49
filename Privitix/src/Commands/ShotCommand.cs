/*
 * Abstract base for shot commands; adds only a protected constructor.
 */
using Garsatra.Notifications;
using Garsatra.Files;
using Garsatra.Native;

namespace Garsatra.Commands
{
	public abstract class ShotCommand : MainCommand
	{
		protected ShotCommand()
		{}
	}
}
