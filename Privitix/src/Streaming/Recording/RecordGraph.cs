/*
 * Builds and drives a DirectShow filter graph from filters held as theoraEncoder, oggMuxer and
 * fileSink, with fileSink writing to the given file name. When an audio input device exists, the
 * graph also gets that device and a second encoder. Setup wraps CreateGraph, which creates each
 * filter from a fixed CLSID, adds it to the graph and connects the pins directly. Only a fully
 * built graph has its IMediaControl and IMediaEvent interfaces stored in fields. Start, Pause and
 * Stop act only through IMediaControl, Wait blocks on the event interface, and Dispose releases
 * the COM references.
 */
using System;
using System.Text;

using DirectShowLib;
using Garsatra.Logs;

namespace Garsatra.Streaming.Recording
{
    public class RecordGraph : IDisposable
    {
        /// <summary>
        /// Owns the graph created by CreateGraph. It is assigned before any filter is built, so it
        /// stays non-null even after a failed Setup, and Dispose must still be called.
        /// </summary>
        private IGraphBuilder graph = null;
        /// <summary>
        /// This field and mediaEvent are the graph object itself cast to other interfaces. They are
        /// set only at the end of a successful CreateGraph, so null means setup never finished.
        /// </summary>
        private IMediaControl mediaControl = null;
        private IMediaEvent mediaEvent = null;

        public RecordGraph()
        {
        }

        /// <summary>
        /// Returns true only if CreateGraph ran to the end. Any exception from COM activation, a
        /// failed HRESULT or a pin lookup is logged and becomes false instead of reaching the
        /// caller.
        /// </summary>
        public bool Setup(string filename)
        {
            bool result = false;
            try
            {
                CreateGraph(filename);
                result = true;
            }
            catch (Exception e)
            {
                Logger.Instance.WriteExceptionToLog("RecordGraph.Setup", e);
            }

            return result;
        }

        /// <summary>
        /// Works in a fixed order: create each filter, add it to the graph, then connect pins,
        /// because ConnectDirect joins pins of filters already in the same graph. Every failed
        /// HRESULT is thrown at once by DsError, which runs the finally block and stops before
        /// mediaControl is set.
        /// </summary>
        private void CreateGraph(string fileName)
        {
            ICaptureGraphBuilder2 capGraph = null;
            IBaseFilter theoraEncoder = null;
            IBaseFilter oggMuxer = null;
            IBaseFilter fileSink = null;
            IBaseFilter audioCaptureFilter = null;
            IBaseFilter vorbisEncoder = null;

            this.graph = (IGraphBuilder)new FilterGraph();
 
            try
            {
                capGraph = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
                capGraph.SetFiltergraph(graph);

                // Create some filters
                Guid guid = new Guid("4590AD1A-070A-45E2-832A-DFF98BB99BFA");
                // Each filter is instantiated through COM from its CLSID; an unregistered CLSID
                // makes GetTypeFromCLSID or CreateInstance throw, which fails Setup.
                Type t = Type.GetTypeFromCLSID(guid);
                theoraEncoder = (IBaseFilter)Activator.CreateInstance(t);


                guid = new Guid("5C769985-C3E1-4F95-BEE7-1101C465F5FC");
                t = Type.GetTypeFromCLSID(guid);
                oggMuxer = (IBaseFilter)Activator.CreateInstance(t);


                guid = new Guid("1F3EFFE4-0E70-47C7-9C48-05EB99E20011");
                t = Type.GetTypeFromCLSID(guid);
                fileSink = (IBaseFilter)Activator.CreateInstance(t);
                IFileSinkFilter iFileSinkFilter = (IFileSinkFilter)fileSink;
                // The output file name goes to the sink through IFileSinkFilter, with null passed
                // for the media type.
                iFileSinkFilter.SetFileName(fileName, null);


                DsDevice[] audioInputDevices = DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice);
                // This one flag decides both whether the audio filters are added here and whether
                // their pins are connected further down.
                bool isAvailable = audioInputDevices.Length > 0;

                if (isAvailable)
                {
                    // Only the first enumerated audio input device is used; with three microphones
                    // attached, index 0 is taken.
                    DsDevice audioCaptureDevice = audioInputDevices[0];
                    IFilterGraph2 ifg2 = (IFilterGraph2)graph;
                    int hr = ifg2.AddSourceFilterForMoniker(audioCaptureDevice.Mon, null, audioCaptureDevice.Name, out audioCaptureFilter);

                    // Only S_OK (0) goes on to create and add the audio encoder; any other result
                    // leaves vorbisEncoder null.
                    if (hr == 0)
                    {
                        guid = new Guid("5C94FE86-B93B-467F-BFC3-BD6C91416F9B");
                        t = Type.GetTypeFromCLSID(guid);
                        vorbisEncoder = (IBaseFilter)Activator.CreateInstance(t);

                        hr = graph.AddFilter(vorbisEncoder, "Sound Encoder");
                        DsError.ThrowExceptionForHR(hr);
                    }
                }

                int num = graph.AddFilter(theoraEncoder, "");
                DsError.ThrowExceptionForHR(num);

                num = graph.AddFilter(oggMuxer, "");
                DsError.ThrowExceptionForHR(num);

                num = graph.AddFilter(fileSink, "");
                DsError.ThrowExceptionForHR(num);

                // Connect the pins together
                IPin _out = DsFindPin.ByDirection(theoraEncoder, PinDirection.Output, 0);
                IPin _in = DsFindPin.ByDirection(oggMuxer, PinDirection.Input, 0);

                IPin videoOut = DsFindPin.ByDirection(oggMuxer, PinDirection.Output, 0);
                IPin filesinkIn = DsFindPin.ByDirection(fileSink, PinDirection.Input, 0);

                // ConnectDirect with a null media type joins the two pins without inserting
                // intermediate filters, so the pins must agree on a format themselves or the
                // HRESULT is thrown.
                num = graph.ConnectDirect(_out, _in, null);
                DsError.ThrowExceptionForHR(num);


                num = graph.ConnectDirect(videoOut, filesinkIn, null);
                DsError.ThrowExceptionForHR(num);

                if (isAvailable)
                {
                    // The capture-category pin of the audio device feeds the encoder pin found by
                    // the exact name "PCM In".
                    IPin audioOut = DsFindPin.ByCategory(audioCaptureFilter, PinCategory.Capture, 0);

                    IPin audioInput = DsFindPin.ByName(vorbisEncoder, "PCM In");
                    num = graph.ConnectDirect(audioOut, audioInput, null);
                    DsError.ThrowExceptionForHR(num);


                    IPin encodedAudioOutput = DsFindPin.ByName(vorbisEncoder, "Vorbis Out");
                    // The muxer's second input pin (index 1) takes the encoded audio; index 0
                    // already carries the output of theoraEncoder.
                    IPin muxerAudioInput = DsFindPin.ByDirection(oggMuxer, PinDirection.Input, 1);
                    num = graph.ConnectDirect(encodedAudioOutput, muxerAudioInput, null);
                    DsError.ThrowExceptionForHR(num);
                }

                // The encoder's settings interface is reached by an as-cast on the same COM
                // object, after all pins are connected.
                ITheoraEncodeSettings theoraEncSet = theoraEncoder as ITheoraEncodeSettings;
                theoraEncSet.setQuality(63);

                // Reached only when every earlier step succeeded, so non-null fields mark a
                // complete graph.
                mediaControl = graph as IMediaControl;
                mediaEvent = graph as IMediaEvent;
            }
            finally
            {
                // The graph keeps its own references to filters added to it, so releasing these
                // local wrappers does not remove them from the pipeline. The null checks cover
                // filters never created when an exception cut the build short.
                if (theoraEncoder != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(theoraEncoder);
                    theoraEncoder = null;
                }

                if (oggMuxer != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oggMuxer);
                    oggMuxer = null;
                }

                if (fileSink != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fileSink);
                    fileSink = null;
                }

                if (audioCaptureFilter != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(audioCaptureFilter);
                    audioCaptureFilter = null;
                }

                if (vorbisEncoder != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(vorbisEncoder);
                    vorbisEncoder = null;
                }

                if (capGraph != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(capGraph);
                    capGraph = null;
                }
            }
        }

        /// <summary>
        /// Start, Pause and Stop forward to IMediaControl and silently do nothing if Setup has not
        /// succeeded.
        /// </summary>
        public void Start()
        {
            if (mediaControl != null)
            {
                mediaControl.Run();
            }
        }

        public void Pause()
        {
            if (mediaControl != null)
            {
                mediaControl.Pause();
            }
        }

        public void Stop()
        {
            if (mediaControl != null)
            {
                mediaControl.Stop();
            }
        }

        public void Wait()
        {
            EventCode evCode;
            // Blocks for at most 15000 ms (15 seconds) until the graph reports completion; a
            // timeout or error HRESULT is turned into an exception by DsError.
            int num = mediaEvent.WaitForCompletion(15000, out evCode);
            DsError.ThrowExceptionForHR(num);
        }

        public void Dispose()
        {
            // Setting graph to null after release lets a second Dispose skip this step.
            if (graph != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(graph);
                graph = null;
            }
            
            if (mediaControl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mediaControl);
            }
        }
    }
}
