using System;
using System.Xml.Serialization;

namespace Garsatra.Update
{
    [Serializable]
    public class ActualAssemblyInfo
    {
        [XmlElement("os_version")]
        public OperationSystem OSVersion { get; set; }
    }

}
