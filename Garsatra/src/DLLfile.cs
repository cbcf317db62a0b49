/*
 * Wraps a Privitix file path and reads the API and file versions from a name such as
 * privitix3-12.dll. Sorting a list of these puts the highest file version first, which
 * PrivitixResolver relies on when it takes the first entry.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Garsatra
{
	class DLLfile: IComparable
	{
		private const string APIVersionGroup = "API";
		private const string FileVersionGroup = "FILE";
		public readonly string fileNamePattern = String.Format("privitix(?<{0}>\\d+)-(?<{1}>\\d+).dll", APIVersionGroup, FileVersionGroup);
		private int apiVersion = -1;
		private int fileVersion = -1;
		private string pathToFile;
		
		
		public DLLfile(string filePath)
		{
			try {
				this.pathToFile = filePath;
				ParseFileName();
			}
			catch {
				// Any parse failure becomes this exception, including a name that fails the
				// pattern and leaves empty groups for Convert. Callers catch it and skip the file.
				throw new CantCreateDLLFileException();
			}
		}
		
		public int DLLVersion{
			get{
				return fileVersion;
			}
		}
		
		public int APIVersion{
			get{
				return apiVersion;
			}
		}
		
		public string FilePath{
			get{
				return pathToFile;
			}
		}
		
		private void ParseFileName()
		{
			Match m = Regex.Match(GetDLLfileName(), fileNamePattern, RegexOptions.IgnoreCase);
			apiVersion = Convert.ToInt32(m.Groups[APIVersionGroup].Value);
				fileVersion = Convert.ToInt32(m.Groups[FileVersionGroup].Value);
		}

		private string GetDLLfileName()
		{
			return Path.GetFileName(pathToFile);
		}

		public int CompareTo(object dllFile)
		{      
			// The result is negated so that List.Sort orders descending. For versions 5 and 9, 5
			// compares as 1, which puts 9 first.
			return -(fileVersion.CompareTo((dllFile as DLLfile).fileVersion));
		}
		
	}
	
	class CantCreateDLLFileException: Exception
	{
		public CantCreateDLLFileException():base("Can't create an instance of DLL file wrapper")
		{}
	}
}
