/*
 * Tests whether recording can work by looking up three COM classes by fixed CLSIDs, creating one
 * instance of each and then releasing them at once. It returns true only when all three types are
 * found and all three instances are created; any exception is logged and gives false.
 */
using System;
using System.Runtime.InteropServices;
using Garsatra.Logs;

namespace Garsatra.Streaming.Recording
{
    class RecordingChecker
    {
        public bool CheckRecordAvailable()
        {
            bool success = false;
            Type sourceGraphFilterType;
            Type muxerType;
            Type destinationFilterType;
            object sourceGraphFilterObj = null;
            object muxerObj = null;
            object destinationFilterObj = null;

            try
            {
                Guid clsid = new Guid("4590AD1A-070A-45E2-832A-DFF98BB99BFA");
                sourceGraphFilterType = Type.GetTypeFromCLSID(clsid);

                clsid = new Guid("5C769985-C3E1-4F95-BEE7-1101C465F5FC");
                muxerType = Type.GetTypeFromCLSID(clsid);

                clsid = new Guid("1F3EFFE4-0E70-47C7-9C48-05EB99E20011");
                destinationFilterType = Type.GetTypeFromCLSID(clsid);
                
                success = sourceGraphFilterType != null && muxerType != null && destinationFilterType != null;

                if (success)
                {
                    // Creating the instances is the actual check. Activator.CreateInstance throws,
                    // commonly a COMException, when a class is not registered or cannot start, and
                    // any objects created before the failure are still released in finally.
                    sourceGraphFilterObj = Activator.CreateInstance(sourceGraphFilterType);
                    muxerObj = Activator.CreateInstance(muxerType);
                    destinationFilterObj = Activator.CreateInstance(destinationFilterType);

                    success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("RecordingChecker.CheckRecordAvailable", ex);
                success = false;
            }
            finally
            {
                // ReleaseComObject drops the runtime wrapper's reference right away instead of
                // leaving the COM objects alive until garbage collection.
                if (sourceGraphFilterObj != null)
                {
                    Marshal.ReleaseComObject(sourceGraphFilterObj);
                    sourceGraphFilterObj = null;
                }

                if (muxerObj != null)
                {
                    Marshal.ReleaseComObject(muxerObj);
                    muxerObj = null;
                }

                if (destinationFilterObj != null)
                {
                    Marshal.ReleaseComObject(destinationFilterObj);
                    destinationFilterObj = null;
                }
            }

            return success;
        }
    }
}
