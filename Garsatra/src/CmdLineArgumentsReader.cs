/*
 * Turns command-line tokens into a name-to-value map. A token starting with / opens a key, and the
 * plain tokens after it are joined to that key with single spaces.
 */
using System;
using System.Collections.Generic;

namespace Garsatra
{
	class CmdLineArgumentsReader
	{
		internal static Dictionary<string, string> ParseCommandLineArguments(string[] args)
		{
			try
			{ 
				return TryParse(args);
			}
			catch {
				return new Dictionary<string, string>();
			}
		}

		private static Dictionary<string, string> TryParse(string[] args)
		{
			var launchSettings = new Dictionary<string, string>();
			string name = "";
			foreach (string item in args)
			{
				if (IsParameterName(item))
				{
					name = ExtractParameterName(item);
					// A repeated key starts over, so "/a x /a y" gives a = y.
					launchSettings[name] = "";
				}
				else if(IsWrong(item))
				{
					// A bare / closes the current key, so "/test a / b" gives test = a and drops
					// b.
					name = "";
				}
				else 
				{
					if (name != "")
					{
						launchSettings[name] = (launchSettings[name] + " " + item.Trim()).Trim();
					}
				}
			}
			return launchSettings;
		}

		private static bool IsParameterName(string item)
		{
			return (item.Length > 1) && (item[0] == '/');
		}

		static bool IsWrong(string item)
		{
			return item == "/";
		}
		
		
		private static string ExtractParameterName(string key) 
		{
			return key.Substring(1);
		} 
	}
}
