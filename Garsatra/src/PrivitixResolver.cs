/*
 * Finds and loads the Privitix library. It scans Garsatra folders under the three application data
 * directories and the executable's folder, keeps files whose API version is in providedAPIs, and
 * loads the one with the highest file version. Only when none qualifies does it read update
 * metadata from the web, download a zip and unpack it into the first folder that accepts it.
 * Results are kept in static fields, so ResolvePrivitix must run before App reads the properties.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Collections.Generic;
using Ionic.Zip;
using Newtonsoft.Json;
using System.Text;

namespace Garsatra
{
	static class PrivitixResolver
	{
		
		const String GarsatraFolder = "Garsatra";
		static readonly List<int> providedAPIs =  new List<int>(new int[]{
			3
		});
 		
		static readonly List<string> FoldersToSearch =  new List<string>(new string[]{
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) , GarsatraFolder),
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GarsatraFolder),
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GarsatraFolder),
			Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)
		});

		static Assembly PrivitixAssembly = null;
		static int dllVersion = -1;
		static string dllPath = "";
		/// <summary>
		/// Tracks the highest file version in any parsed privitix file, whatever its API, so it can
		/// exceed PrivitixVersion. It stays -1 if no file parsed.
		/// </summary>
		static int latestDLLVersionFound = -1;
		static bool test = false;

		public static Assembly PrivitixDLL
		{
			get
			{
				return PrivitixAssembly;
			}
		}

		public static int PrivitixVersion{
			get{
				return dllVersion;
			}
		}

		public static string DLLPath{
			get{
				return dllPath;
			}
		}

		public static int LatestDLLVersionFound{
			get{ 
				return latestDLLVersionFound;
			}
		}
		
		public static void ResolvePrivitix(bool takeFromTest)
		{
			try{
				test = takeFromTest;
				// Any failure leaves PrivitixDLL null, which App treats as fatal.
				PrivitixAssembly = TryResolvePrivitix();
			}
			catch{
				PrivitixAssembly = null;
			}
		}

		
		static Assembly TryResolvePrivitix()
		{
			List<DLLfile> files = new List<DLLfile>();
			
			foreach (string folder in FoldersToSearch)
			{
				try{
					AddFoundFilesTolibrary(ref files, folder);
				}
				catch{}
			}
			
			// Because of DLLfile's descending CompareTo, files[0] is the newest compatible file.
			files.Sort();
			if(files.Count == 0)
			{
				try{
					TryResolveFromInternet(ref files);
				}
				catch{}
			}
			
			if(files.Count > 0){
				dllVersion = files[0].DLLVersion;
				dllPath = files[0].FilePath;
				return Assembly.LoadFile(files[0].FilePath);
			}
			return null;
			
		}
		
		static void AddFoundFilesTolibrary(ref List<DLLfile> files, string folderToSearch)
		{
			// Searches subfolders too. Names that DLLfile cannot parse are skipped silently.
			foreach (string file in Directory.GetFiles(folderToSearch, "privitix*.dll", SearchOption.AllDirectories))
			{
				try{						
					DLLfile  m = new DLLfile(file);
					if( m.DLLVersion > latestDLLVersionFound)
						latestDLLVersionFound = m.DLLVersion;
					if ( providedAPIs.Contains(m.APIVersion) )
						files.Add(m);
				} catch  {}
			}
		}

		
		static void TryResolveFromInternet(ref List<DLLfile> files)
		{
			Dictionary<string, Object> o = 
				JsonConvert.DeserializeObject<Dictionary<string, Object>>(DownloadJSON()); 
			// The lastlib value is parsed again as an object, and its url field gives the zip to
			// download.
			if(o["lastlib"] != null){
				Dictionary<string, Object> v = JsonConvert.DeserializeObject<Dictionary<String, Object>>(o["lastlib"].ToString());
				int lastLibVersionNumber = Convert.ToInt32(v["version"].ToString());
				String fileURL = v["url"].ToString();
				String pathToFile = Path.GetTempPath() + "privitix.zip";
				
				if(File.Exists(pathToFile))
					File.Delete(pathToFile);
	
				using (WebClient client = new WebClient()) {
					client.DownloadFile(fileURL, pathToFile);
				}
				
				// ZipFile below opens privitix.zip by relative name, so the current directory must
				// be the temp folder first. This change lasts for the rest of the process.
				Directory.SetCurrentDirectory(Path.GetDirectoryName(pathToFile));
				bool unzipped = false;
				using (ZipFile zip = new ZipFile("privitix.zip")){
					foreach (string folder in FoldersToSearch)
					{
						// Extraction goes only to the first folder where it succeeds. unzipped is
						// set before the file check, so later folders are skipped even if no
						// privitix file turns up.
						if(!unzipped)
						{
							try{
								if(!Directory.Exists(folder))
									Directory.CreateDirectory(folder);

								zip.ExtractAll(folder, ExtractExistingFileAction.OverwriteSilently);
								unzipped = true;

								// Only the folder's top level is listed, and the first name
								// matching privitix* is used.
								string[] unpacked = Directory.GetFiles(folder, "privitix*");
								if(unpacked.Length != 0)
								{
									DLLfile  m = new DLLfile(unpacked[0]);
									if( m.DLLVersion > latestDLLVersionFound)
										latestDLLVersionFound = m.DLLVersion;
									if ( providedAPIs.Contains(m.APIVersion) )
										files.Add(m);
								} 
							} catch {}
						}
					}
				}
			}
		}
		
		static String GARSATRA_UPDATE_JSON{
			get{
				if(test)
					return "https://updates.example/windows/update_beta.xml";
				return "https://updates.example/windows/update2.xml";
			}
		}

		static string DownloadJSON()
		{
			byte[] bytes = null;
			string content  = null;
			using (WebClient client = new WebClient()) {
				bytes = client.DownloadData(GARSATRA_UPDATE_JSON);
				content = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
			return content;
		}
		
	}
}
