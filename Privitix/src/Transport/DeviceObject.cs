using System;

namespace Garsatra.Transport
{
    /// <summary>
    /// This computer and program as the service sees them: sent as JSON in "device_info" on login,
    /// and as one readable line in the feedback's "device_object".
    /// </summary>
    class DeviceObject
    {
        public string type = "windows";
        public string name = Environment.MachineName;
        public string os_version = Environment.OSVersion.VersionString;
        public string net_version = Environment.Version.ToString();
        public string app_version = string.Format("{0}.{1}", ApplicationManager.instance.EXEVersion, ApplicationManager.instance.DLLVersion);

        public static DeviceObject instance
        {
            get { return new DeviceObject(); }
        }

        public static string FriendlyInstance
        {
            get
            {
                var device = new DeviceObject();
                return string.Format("{0}; {1}; .NET {2}; Garsatra {3}", device.name, device.os_version, device.net_version, device.app_version);
            }
        }
    }
}
