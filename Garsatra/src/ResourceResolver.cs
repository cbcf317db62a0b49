/*
 * Loads Newtonsoft and Ionic assemblies from resources embedded in this executable. It finds the
 * first manifest resource whose name ends with the requested DLL file name and loads its bytes.
 * Other names, missing resources and exceptions give null, so App then tries the file system.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace Garsatra
{
	class ResourceResolver
	{
		static readonly List<string> allowedDLLbeginnings =  new List<string>(new string[]{
			"newtonsoft", 
			"ionic"
		});

		public static Assembly ResolveFromResource(string requestedName)
		{
			try{
				return TryResolveFromResource(requestedName);
			}
			catch{
				return null;
			}
		}
		
		static Assembly TryResolveFromResource(string requestedName)
		{
			if(WeCanTryResolveFromResource(requestedName))
				return GetAssembly(requestedName);
			
			return null;
			
		}

		static bool WeCanTryResolveFromResource(string requestedName)
		{
			var name = requestedName.ToLower();
			bool can = false;
			foreach (string beginning in allowedDLLbeginnings)
			{
				// The prefix test ignores case because name was lowered, so "Newtonsoft.Json,
				// Version=..." qualifies.
				if(name.StartsWith(beginning))
					can = true;
			}
			return can;
		}

		static Assembly GetAssembly(string requestedName)
		{
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			var names = GetMatchingResourceNames(GetDLLname(requestedName), thisAssembly);
			if(names.MoveNext())
				return LoadAssemblyFromResource(names.Current, thisAssembly);
			return null;
		}
		
		
		static string GetDLLname(string requestedName)
		{
			return requestedName.Substring(0, requestedName.IndexOf(',')) + ".dll";
		}
		
		static List<string>.Enumerator GetMatchingResourceNames(string DLLName, Assembly assembly)
		{
			var _resourceNames = new List<string>();
			foreach (string name in assembly.GetManifestResourceNames()){
				// Suffix matching accepts any prefix, e.g. X.Newtonsoft.Json.dll. Unlike the
				// prefix check, this match is case-sensitive.
				if(name.EndsWith(DLLName)){
					_resourceNames.Add(name);
				}
			}
			return _resourceNames.GetEnumerator();
		}
		
		static Assembly LoadAssemblyFromResource(string resourceName, Assembly thisAssembly)
		{
			using (Stream stream = thisAssembly.GetManifestResourceStream(resourceName)){
				if (stream == null)
					return null;
				var block = new byte[stream.Length];
				// The resource is copied into a buffer sized from the stream length and loaded as
				// an assembly image from memory.
				stream.Read(block, 0, block.Length);
				return Assembly.Load(block);
			}
		}

	}
}
