/*
 * Counts whole seconds since the Unix epoch, for UTC now or for a given DateTime, truncating
 * fractions.
 */
using System;

namespace Garsatra.Server
{
	public static class TimeProvider
	{
		public static int GetUnixTimestamp()
		{
			return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		public static int GetUnixTimestamp(DateTime pictureDateTime)
		{
			return (int)(pictureDateTime - new DateTime(1970, 1, 1)).TotalSeconds;
		}	
	}
}
