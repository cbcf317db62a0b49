/*
 * Wraps two late-bound COM objects to record a screen region with up to two audio sources to MP4.
 * The recorder writes the video and audio files; the mixer then combines them into one result
 * file. The calls run in this order: Init creates the objects and reads the audio device list,
 * GetCaptureDevices exposes that list, and Start clamps the area and begins recording. Pause,
 * Resume and Stop are passed straight to the recorder. Postprocess then runs the mixer and blocks
 * until it finishes, after which FilePath points at the mixed output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using Garsatra.PrivitixVideo;

namespace Garsatra.Streaming.Recording
{
    public class NewRecordingMethod : IRecordingMethod, IDisposable
    {
        #region Data members
        /// <summary>
        /// Late-bound COM instances are created in CreateObjects, so a member name or argument type
        /// that doesn't match fails at run time, not at compile time.
        /// </summary>
        private dynamic recorder;
        private dynamic mixer;
        
        private string folderPath = string.Empty;
        private string fileName = string.Empty;

        /// <summary>
        /// Input paths for the mixer plus its output path, all filled by PreparePaths during Start.
        /// </summary>
        private string videoPath = string.Empty;
        private string audio1Path = string.Empty;
        private string audio2Path = string.Empty;
        private string resultPath = string.Empty;

        /// <summary>
        /// Parallel arrays filled by one recorder call in GetAudioDevices; index i describes the
        /// same device in each.
        /// </summary>
        private string[] audioIds;
        private string[] audioDeviceNames;
        private bool[] audioIsRenderValues;
        #endregion

        #region Properties
        public string FilePath
        {
            // Empty until Start has run PreparePaths.
            get { return resultPath; }
        }

        public string ExtensionWitoutDot
        {
            get { return "mp4"; }
        }

        public string MimeType
        {
            get { return "video/mp4"; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false instead of throwing if any step fails; the exception is logged.
        /// </summary>
        public bool Init()
        {
            bool result = false;

            try
            {
                CreatePath();

                CreateObjects();
                
                // The recorder is reset before it is asked for devices, and the objects must exist
                // first, which is why these steps run in this order.
                recorder.Reset();

                GetAudioDevices();

                result = true;
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("NewRecordingMethod.Init", ex);
            }

            return result;
        }

        private void CreatePath()
        {

            // The random name becomes the shared base for every file of this recording.
            folderPath = new RecordFolder().GetRecordFolder();

            fileName = Path.GetRandomFileName();

        }

        private void CreateObjects()
        {
            // create COM objects

            // recorder

            Type recorderType = Type.GetTypeFromCLSID(new Guid("945ABC47-433E-4B7D-BF9B-8CE846EC1ECE"));
            Type mixerType = Type.GetTypeFromCLSID(new Guid("6AED3745-A348-4CB0-A4C9-3B334FAE6BA3"));

            recorder = Activator.CreateInstance(recorderType);
            mixer = Activator.CreateInstance(mixerType);

        }


        void GetAudioDevices()
        {
            // get input audio devices

            string[] audioFormats = null;
            bool[] audioIsReadyValues = null;

            // This call sits outside the try, so a failure here reaches Init and makes it return
            // false; only the logging loop below is guarded.
            recorder.GetAudioDevices(out audioIds, out audioDeviceNames, out audioFormats, out audioIsRenderValues, out audioIsReadyValues);

            try
            {
                // The loop is bounded by the format array, so a shorter array elsewhere throws
                // inside the try and only cuts the log short.
                for (int i = 0; i < audioFormats.Length; i++)
                {
                    string message = string.Format("Device #{0}: Name: {1} Format: {2}, IsRender: {3}, IsReady: {4}", i, audioDeviceNames[i], audioFormats[i], audioIsRenderValues[i], audioIsReadyValues[i]);
                    Logs.Logger.Instance.WriteMessageToLog("NewRecordingMethod", message);
                }
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("NewRecordingMethod.GetaudioDevices", ex);
            }
        }

        /// <summary>
        /// This is a lazy iterator that needs Init to have filled audioIds first; any error appears
        /// only when the caller enumerates it.
        /// </summary>
        public IEnumerable<AudioCaptureDevice> GetCaptureDevices()
        {
            for (int i = 0; i < audioIds.Length; i++)
            {

                AudioCaptureDevice device;

                if (audioIsRenderValues[i])
                {
                    // Render devices get the localized default-sound name and the id "System"
                    // instead of their own name and id.
                    device = new AudioCaptureDevice(true, Garsatra.Language.LanguageManager.Instance.Video_DefaultSound, "System");
                }

                else
                {
                    device = new AudioCaptureDevice(false, audioDeviceNames[i], audioIds[i]);
                }

                yield return device;
            }

        }

        /// <summary>
        /// Turns a selection into the recorder's source code: 0 when nothing is selected, 1 for a
        /// render device, and 2 for a capture device, which is the only case that passes an id.
        /// </summary>
        private void GetCodeAndId(AudioCaptureDevice device, out short code, out string id)
        {
            if (!device.isFilled)
            {
                code = 0;
                id = "";
                return;
            }
            
            if (device.isRender)
            {
                code = 1;
                id = "";
                return;
            }

            else
            {
                code = 2;
                id = device.id;
                return;
            }


        }

        public bool Start(Int32Rect area, AudioCaptureDevice source1, AudioCaptureDevice source2, short qualityIndex, short fpsIndex)
        {

            bool result = false;

            try
            {

                // Only Width and Height change; X and Y stay, so the right and bottom edges move
                // with the new size.
                AdjustRect(ref area);

                // area.Width should be in [48 .. 1920]
                // area.Height should be in [48 .. 1080]
                // area.Width and area.Height should be multiples of 4

                PreparePaths(source1, source2);

                string _folderPath = folderPath;
                string _fileName = fileName;

                // selected area's location
                short _left = (short)area.X; // left
                short _top = (short)area.Y; // top
                // Example: X=100 and Width=50 become Width 48 after AdjustRect, so right = 148.
                short _right = (short)(area.X + area.Width); // right
                short _bottom = (short)(area.Y + area.Height); // bottom
            

                // first source
                short s1code;
                string s1id;
                GetCodeAndId(source1, out s1code, out s1id);

                //second source
                short s2code;
                string s2id;
                GetCodeAndId(source2, out s2code, out s2id);

                // index should be in [0..4]                    
                short _qualityIndex = qualityIndex;

                // converting measurement to fps
                // 0 -> 5 fps
                // 1 -> 10 fps
                // 2 -> 15 fps
                // 3 -> 30 fps
                // 4 -> 60 fps
                short _fps;

                switch (fpsIndex)
                {
                    case 0:
                        _fps = 5;
                        break;
                    case 1:
                        _fps = 10;
                        break;
                    case 2:
                        _fps = 15;
                        break;
                    case 3:
                        _fps = 30;
                        break;
                    case 4:
                        _fps = 60;
                        break;
                    // Any index outside 0..4 falls back to 30 fps, the same rate as index 3; for
                    // example, 7 gives 30.
                    default:
                        _fps = 30;
                        break;
                }
                
                recorder.Start(_folderPath, _fileName, _left, _top, _right, _bottom, s1code, s1id, s2code, s2id, _qualityIndex, _fps);

                result = true;

            }
            
                
            catch (Exception ex)
            {
               Logs.Logger.Instance.WriteExceptionToLog("NewRecordingMethod", ex);
            }

            return result;
        }

        /// <summary>
        /// Clamping comes before rounding down, and 48, 1080 and 1920 are all multiples of 4, so
        /// the result stays in range. Width 1921 becomes 1920, 47 becomes 48, and 50 becomes 48;
        /// Height 1083 becomes 1080.
        /// </summary>
        private void AdjustRect(ref Int32Rect area)
        {

            // Width and Height measurements (but not values) will be changed
            // so area will have sizes acceptable for the recorder backend

            // NOTE: UI desicision: restrict selected area size with 48 as minimum
            if (area.Width > 1920)
            {
                area.Width = 1920;
            }

            // ensure that values are in allowed range
            if (area.Width < 48)
            {
                area.Width = 48;
            }

            if (area.Height > 1080)
            {
                area.Height = 1080;
            }

            if (area.Height < 48)
            {
                area.Height = 48;
            }

            // force values to be multiple of 4 (required by H.264 codec)
            if ((area.Width % 4) != 0)
            {
                area.Width = (area.Width / 4) * 4;
            }

            if ((area.Height % 4) != 0)
            {
                area.Height = (area.Height / 4) * 4;
            }

        }
        
        /// <summary>
        /// If a source is not filled, its audio path keeps its earlier value, which is empty on
        /// first use. With base name N this gives N.mp4, N_1.mp4, N_2.mp4 and N_ready.mp4 in the
        /// record folder.
        /// </summary>
        private void PreparePaths(AudioCaptureDevice source1, AudioCaptureDevice source2)
        {

            // path for video
            videoPath = Path.Combine(folderPath, fileName + ".mp4");
            // path for 1st audio
            if (source1.isFilled)
            {
                audio1Path = Path.Combine(folderPath, fileName + "_1.mp4");
            }

            // path for 2nd audio
            if (source2.isFilled)
            {
                audio2Path = Path.Combine(folderPath, fileName + "_2.mp4");
            }

            // path to write result into
            resultPath = Path.Combine(folderPath, fileName + "_ready.mp4");
        }

        public void Stop()
        {
            recorder.Stop();
        }

        public void Pause()
        {
            recorder.Pause();
        }

        public void Resume()
        {
            recorder.Resume();
        }

        public void Postprocess()
        {
            // Get logs from recorder
            try
            {
                // Logs are read before DestroyObject below, while the recorder still exists.
                string[] logs = recorder.GetLogs();

                foreach (string log in logs)
                {
                    Logs.Logger.Instance.WriteMessageToLog("Recorder Logs", log);
                }
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("Postprocess.GetRecorderLogs", ex);
            }

            // destroy it
            recorder.DestroyObject();

            // reset mixer
            mixer.Reset();

            // set values for mixer
            mixer.Start(videoPath, audio1Path, audio2Path, resultPath);

            // waiting for the end of work
            bool worked = mixer.IsWorking;

            // Polls every 100 ms and blocks the calling thread until the mixer reports that it has
            // stopped working.
            while (worked == true)
            {
                System.Threading.Thread.Sleep(100);
                worked = mixer.IsWorking;
            }

            int result = mixer.FinalResult;

            try
            {
                // Mixer logs are collected after the mixer has finished and before it is
                // destroyed.
                string[] logs = mixer.GetLogs();

                foreach (string log in logs)
                {
                    Logs.Logger.Instance.WriteMessageToLog("Mixer Logs", log);
                }
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("Postprocess.GetMixerLogs", ex);
            }

            // destroy mixer
            mixer.DestroyObject();
        }

        public void MeasuresOnFail()
        {

        }

        public void Dispose()
        {
            try
            {
                // This only drops the references; it does not call DestroyObject, which runs only
                // in Postprocess.
                recorder = null;
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("NewRecordingMethod", ex);
            }

            try
            {
                mixer = null;
            }
            catch (Exception ex)
            {
                Logs.Logger.Instance.WriteExceptionToLog("NewRecordingMethod", ex);
            }

        }

        #endregion
    }
}
