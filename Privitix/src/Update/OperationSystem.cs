/*
 * Holds two update branches from the XML. UpdateManager uses Version1 on Windows 8 or later and
 * Version2 on older systems.
 */
using System;
using System.Xml.Serialization;

namespace Garsatra.Update
{
    [Serializable]
    public class OperationSystem
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        [XmlElement("version")]
		public VersionName Version1 { get; set; }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		[XmlElement("version2")]
		public VersionName Version2 { get; set; }
    }
}
