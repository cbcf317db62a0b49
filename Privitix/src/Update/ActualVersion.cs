/*
 * Holds one version and URL pair read from the update XML. Version is serialized through its
 * string form, and the hash entries reuse Url to carry an expected file hash.
 */
using System;
using System.Xml.Serialization;

namespace Garsatra.Update
{
    [Serializable]
    public class ActualVersion
    {
        [XmlIgnore]
        public Version Version { get; set; }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[XmlElement("version")]
		public string version
        {
            get
            {
                if (Version != null) return Version.ToString();
                return string.Empty;
            }
            // Null or empty input leaves Version unchanged.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Version = new Version(value);
                }
            }
        }
        [XmlElement("url")]
        public string Url { get; set; }
    }
}
