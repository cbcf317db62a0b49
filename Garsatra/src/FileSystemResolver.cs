/*
 * Resolves a requested assembly from a DLL file in Garsatra folders under the shared, roaming and
 * local application data directories. The folders are tried in that order, and the first file
 * found is loaded. Every failure ends in null, so App's resolve handler can return the result as
 * is.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace Garsatra
{
	class FileSystemResolver
	{
		const String GarsatraFolder = "Garsatra";
 		
		static readonly List<string> FoldersToSearch =  new List<string>(new string[]{
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) , GarsatraFolder),
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GarsatraFolder),
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GarsatraFolder)
		});

		public static Assembly ResolveFromFile(string requestedName)
		{
			try{
				return TryResolveFromFileSystem(requestedName);
			}
			catch{
				return null;
			}
		}

		
		static Assembly  TryResolveFromFileSystem(string requestedName)
		{
			string foundPath;
			if(IsFound(GetDLLname(requestedName), out foundPath))
				return Assembly.LoadFile(foundPath);
			return null;
		}

		static string GetDLLname(string requestedName)
		{
			return requestedName.Substring(0, requestedName.IndexOf(',')) + ".dll";
		}

		static bool IsFound(string filename, out string path )
		{
			path = null;
			foreach (string folder in FoldersToSearch)
			{
				if(TryFindFileInFolder(filename, folder, out path))
					return true;
			}
			return false;
		}

		static bool TryFindFileInFolder(string filename, string folder, out string foundPath)
		{
			bool found = false;
			foundPath = null;
			try{
				// Only the top level of the folder is searched. A missing folder throws and counts
				// as not found.
				string[] files =  Directory.GetFiles(folder, filename);
				if(files != null && files.Length != 0)
				{
					foundPath = files[0];
					found = true;
				}
			} 
			catch
			{
				found = false;
			}
			return found;
		}

	}
}
