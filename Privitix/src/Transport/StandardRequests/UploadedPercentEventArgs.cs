using System;

namespace Garsatra.Transport.StandardRequests
{
    public class UploadedPercentEventArgs : EventArgs
    {
        public UploadedPercentEventArgs(double percent)
        {
            Percent = percent;
        }

        /// <summary>
        /// The part of the upload done, from 0 to 1.
        /// </summary>
        public double Percent { get; private set; }
    }
}
