using System.Collections.Generic;
using Garsatra.Webcam.Source;

namespace Garsatra.Streaming
{
    /// <summary>
    /// The webcams the recording window offers for its overlay.
    /// </summary>
    public static class Webcam
    {
        /// <summary>
        /// The names of the capture drivers 0 to 9 that answer, in driver order.
        /// </summary>
        public static List<string> GetDevices()
        {
            var devices = new List<string>();
            for (short index = 0; index < 10; index++)
            {
                string name = "".PadRight(100);
                string version = "".PadRight(100);
                if (NativeAvicap.capGetDriverDescriptionA(index, ref name, 100, ref version, 100))
                {
                    devices.Add(name.Split('\0')[0].Trim());
                }
            }
            return devices;
        }
    }
}
