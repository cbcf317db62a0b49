using System;
using System.Collections.Generic;
using System.Windows;
using Garsatra.Logs;
using Garsatra.PrivitixVideo;
using Garsatra.Streaming.Recording;

namespace Garsatra.Native
{
    /// <summary>
    /// What the recording window drives: the screen recorder of NewRecordingMethod, with pause and
    /// resume reporting whether they took effect.
    /// </summary>
    public class RecordingFacade : IDisposable
    {
        private readonly IRecordingMethod method = new NewRecordingMethod();

        /// <summary>
        /// The finished clip, valid after Postprocess.
        /// </summary>
        public string FilePath
        {
            get { return method.FilePath; }
        }

        public string ExtensionWitoutDot
        {
            get { return method.ExtensionWitoutDot; }
        }

        public string MimeType
        {
            get { return method.MimeType; }
        }

        /// <summary>
        /// False when the recorder components cannot be created on this machine.
        /// </summary>
        public bool Init()
        {
            return method.Init();
        }

        public IEnumerable<AudioCaptureDevice> GetCaptureDevices()
        {
            return method.GetCaptureDevices();
        }

        public bool Start(Int32Rect area, AudioCaptureDevice source1, AudioCaptureDevice source2, short qualityIndex, short fpsIndex)
        {
            return method.Start(area, source1, source2, qualityIndex, fpsIndex);
        }

        public bool Pause()
        {
            return TryRun(method.Pause, "RecordingFacade.Pause");
        }

        public bool Resume()
        {
            return TryRun(method.Resume, "RecordingFacade.Resume");
        }

        public void Stop()
        {
            method.Stop();
        }

        /// <summary>
        /// Merges the recorded tracks into FilePath; blocks until the mixer is done.
        /// </summary>
        public void Postprocess()
        {
            method.Postprocess();
        }

        public void MeasuresOnFail()
        {
            method.MeasuresOnFail();
        }

        public void Dispose()
        {
            method.Dispose();
        }

        private static bool TryRun(Action action, string place)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog(place, ex);
                return false;
            }
        }
    }
}
