/*
 * One update branch from the XML. Its Value attribute is the minimum OS version, and its children
 * give the required .NET version, the installer and library versions with their URLs, and the
 * expected hashes carried in Url.
 */
using System;
using System.Xml.Serialization;

namespace Garsatra.Update
{
    public class VersionName
    {
        [XmlIgnore]
        public Version Version { get; set; }

		[XmlAttribute]
		public string Value
		{
			get
			{
				if (Version != null)
					return Version.ToString();

				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					Version = new Version(value);
				}
			}
		}

		[XmlElement("net_version")]
        public ActualVersion NetVersion { get; set; }

		[XmlElement("exe_version")]
		public ActualVersion ExeVersion { get; set; }

		[XmlElement("dll_version")]
		public ActualVersion DllVersion { get; set; }

		[XmlElement("exe_hash")]
		public ActualVersion ExeHash { get; set; }

		[XmlElement("dll_hash")]
		public ActualVersion DllHash { get; set; }
    }
}
