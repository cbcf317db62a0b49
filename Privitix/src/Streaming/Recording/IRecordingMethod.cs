/*
 * Contract for one recording implementation covering its whole lifecycle: Init, listing audio
 * devices, Start with an area, two audio sources and quality and frame-rate indexes, Pause and
 * Resume, Stop, Postprocess and failure handling; Init and Start report success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Garsatra.PrivitixVideo;

namespace Garsatra.Streaming.Recording {
    internal interface IRecordingMethod : IDisposable {
        string FilePath { get; }
        string ExtensionWitoutDot { get; }
        string MimeType { get; }

        bool Init();
        IEnumerable<AudioCaptureDevice> GetCaptureDevices();
        bool Start(Int32Rect area, AudioCaptureDevice source1, AudioCaptureDevice source2, short qualityIndex, short fpsIndex);
        void Stop();

        void Pause();
        void Resume();

        void Postprocess();
        void MeasuresOnFail();
    }
}
