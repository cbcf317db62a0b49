// Stand-in for the DirectShowLib library, which no package registry serves here. It holds only the
// DirectShow types and members that Streaming/Recording/RecordGraph.cs uses: the COM interfaces
// carry their real interface ids from the Windows SDK, with their methods in vtable order up to the
// last one called, and the helpers do their work through those interfaces. On Windows the same code
// drives the real DirectShow components; elsewhere creating them fails and RecordGraph logs it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public enum PinDirection
    {
        Input = 0,
        Output = 1
    }

    /// <summary>
    /// Event codes that IMediaEvent reports (EC_*).
    /// </summary>
    public enum EventCode
    {
        /// <summary>
        /// Only three codes are named here; the library's EventCode lists many more, so other codes
        /// that GetEvent reports have no member in this stub.
        /// </summary>
        Complete = 0x01,
        UserAbort = 0x02,
        ErrorAbort = 0x03
    }

    /// <summary>
    /// AM_MEDIA_TYPE; the graph calls here pass null for it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)] public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)] public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }

    /// <summary>
    /// PIN_INFO: the owning filter (released by the reader), the direction and the pin name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PinInfo
    {
        [MarshalAs(UnmanagedType.Interface)] public IBaseFilter filter;
        public PinDirection dir;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string name;
    }

    /// <summary>
    /// This stub holds one category; the library's FilterCategory has many more.
    /// </summary>
    public static class FilterCategory
    {
        /// <summary>CLSID_AudioInputDeviceCategory.</summary>
        public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11d0-BD43-00A0C911CE86");
    }

    public static class PinCategory
    {
        /// <summary>PIN_CATEGORY_CAPTURE.</summary>
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
    }

    /// <summary>
    /// IBaseFilter with the IPersist and IMediaFilter methods before its own.
    /// </summary>
    [ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBaseFilter
    {
        /// <summary>
        /// This stub ends at EnumPins; the library also declares FindPin, QueryFilterInfo,
        /// JoinFilterGraph and QueryVendorInfo. It also types GetState's state as FilterState and
        /// the clock arguments as IReferenceClock, not int and IntPtr.
        /// </summary>
        [PreserveSig] int GetClassID(out Guid pClassID);
        [PreserveSig] int Stop();
        [PreserveSig] int Pause();
        [PreserveSig] int Run(long tStart);
        [PreserveSig] int GetState(int dwMilliSecsTimeout, out int filtState);
        [PreserveSig] int SetSyncSource(IntPtr pClock);
        [PreserveSig] int GetSyncSource(out IntPtr pClock);
        [PreserveSig] int EnumPins(out IEnumPins ppEnum);
    }

    [ComImport, Guid("56a86892-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumPins
    {
        /// <summary>
        /// This stub has only Next; the library's IEnumPins also has Skip, Reset and Clone.
        /// </summary>
        [PreserveSig] int Next(int cPins, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IPin[] ppPins, IntPtr pcFetched);
    }

    [ComImport, Guid("56a86891-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPin
    {
        /// <summary>
        /// This stub ends at QueryDirection; the library's IPin continues with QueryId,
        /// QueryAccept, EnumMediaTypes and more.
        /// </summary>
        [PreserveSig] int Connect(IPin pReceivePin, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int ReceiveConnection(IPin pReceivePin, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int Disconnect();
        [PreserveSig] int ConnectedTo(out IPin ppPin);
        [PreserveSig] int ConnectionMediaType(IntPtr pmt);
        [PreserveSig] int QueryPinInfo(out PinInfo pInfo);
        [PreserveSig] int QueryDirection(out PinDirection pPinDir);
    }

    /// <summary>
    /// Reads a pin's category (AMPROPSETID_Pin / AMPROPERTY_PIN_CATEGORY).
    /// </summary>
    [ComImport, Guid("31EFAC30-515C-11d0-A9AA-00AA0061BE93"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IKsPropertySet
    {
        [PreserveSig] int Set(ref Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData);
        [PreserveSig] int Get(ref Guid guidPropSet, int dwPropID, IntPtr pInstanceData, int cbInstanceData, IntPtr pPropData, int cbPropData, out int pcbReturned);
    }

    /// <summary>
    /// IGraphBuilder, whose first methods are IFilterGraph's.
    /// </summary>
    [ComImport, Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGraphBuilder
    {
        [PreserveSig] int AddFilter(IBaseFilter pFilter, [MarshalAs(UnmanagedType.LPWStr)] string pName);
        [PreserveSig] int RemoveFilter(IBaseFilter pFilter);
        [PreserveSig] int EnumFilters(out IntPtr ppEnum);
        [PreserveSig] int FindFilterByName([MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);
        [PreserveSig] int ConnectDirect(IPin ppinOut, IPin ppinIn, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
    }

    /// <summary>
    /// IFilterGraph2: the IFilterGraph and IGraphBuilder methods, then its own.
    /// </summary>
    [ComImport, Guid("36b73882-c2c8-11cf-8b46-00805f6cef60"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFilterGraph2
    {
        [PreserveSig] int AddFilter(IBaseFilter pFilter, [MarshalAs(UnmanagedType.LPWStr)] string pName);
        [PreserveSig] int RemoveFilter(IBaseFilter pFilter);
        [PreserveSig] int EnumFilters(out IntPtr ppEnum);
        [PreserveSig] int FindFilterByName([MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);
        [PreserveSig] int ConnectDirect(IPin ppinOut, IPin ppinIn, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int Reconnect(IPin ppin);
        [PreserveSig] int Disconnect(IPin ppin);
        [PreserveSig] int SetDefaultSyncSource();
        [PreserveSig] int Connect(IPin ppinOut, IPin ppinIn);
        [PreserveSig] int Render(IPin ppinOut);
        [PreserveSig] int RenderFile([MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFile, [MarshalAs(UnmanagedType.LPWStr)] string lpcwstrPlayList);
        [PreserveSig] int AddSourceFilter([MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFileName, [MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFilterName, out IBaseFilter ppFilter);
        [PreserveSig] int SetLogFile(IntPtr hFile);
        [PreserveSig] int Abort();
        [PreserveSig] int ShouldOperationContinue();
        [PreserveSig] int AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, [MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFilterName, out IBaseFilter ppFilter);
    }

    [ComImport, Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICaptureGraphBuilder2
    {
        /// <summary>
        /// This stub declares only SetFiltergraph; the library also has GetFiltergraph,
        /// SetOutputFileName, FindInterface, RenderStream and more.
        /// </summary>
        [PreserveSig] int SetFiltergraph(IGraphBuilder pfg);
    }

    [ComImport, Guid("a2104830-7c70-11cf-8bce-00aa00a3f1a6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFileSinkFilter
    {
        [PreserveSig] int SetFileName([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
    }

    [ComImport, Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaControl
    {
        /// <summary>
        /// This stub has only Run, Pause and Stop; the library's IMediaControl also has GetState,
        /// RenderFile, StopWhenReady and others.
        /// </summary>
        [PreserveSig] int Run();
        [PreserveSig] int Pause();
        [PreserveSig] int Stop();
    }

    [ComImport, Guid("56a868b6-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaEvent
    {
        [PreserveSig] int GetEventHandle(out IntPtr hEvent);
        [PreserveSig] int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
        [PreserveSig] int WaitForCompletion(int msTimeout, out EventCode pEvCode);
    }

    /// <summary>CLSID_FilterGraph.</summary>
    [ComImport, Guid("e436ebb3-524f-11ce-9f53-0020af0ba770")]
    public class FilterGraph
    {
    }

    /// <summary>CLSID_CaptureGraphBuilder2.</summary>
    [ComImport, Guid("BF87B6E1-8C27-11d0-B3F0-00AA003761C5")]
    public class CaptureGraphBuilder2
    {
    }

    [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ICreateDevEnum
    {
        [PreserveSig] int CreateClassEnumerator(ref Guid clsidDeviceClass, out IEnumMoniker ppEnumMoniker, int dwFlags);
    }

    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IPropertyBag
    {
        [PreserveSig] int Read([MarshalAs(UnmanagedType.LPWStr)] string pszPropName, out object pVar, IntPtr pErrorLog);
    }

    public static class DsError
    {
        /// <summary>
        /// Throws the exception that a failed HRESULT stands for; success codes pass.
        /// </summary>
        public static void ThrowExceptionForHR(int hr)
        {
            // The library first looks up DirectShow's error text and throws a COMException
            // carrying it; this stub goes straight to Marshal.ThrowExceptionForHR, so messages can
            // differ.
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }

    /// <summary>
    /// A device of one category, as the system device enumerator lists it.
    /// </summary>
    public class DsDevice
    {
        private static readonly Guid SystemDeviceEnum = new Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86");

        /// <summary>
        /// Unlike the library's DsDevice, this one has no DevicePath, ClassID or Dispose.
        /// </summary>
        public IMoniker Mon { get; private set; }
        public string Name { get; private set; }

        private DsDevice(IMoniker moniker)
        {
            Mon = moniker;
            Name = ReadFriendlyName(moniker);
        }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            var devices = new List<DsDevice>();
            var enumerator = (ICreateDevEnum)Activator.CreateInstance(Type.GetTypeFromCLSID(SystemDeviceEnum));
            try
            {
                IEnumMoniker monikers;
                // S_FALSE with no enumerator means the category is empty.
                if (enumerator.CreateClassEnumerator(ref category, out monikers, 0) == 0 && monikers != null)
                {
                    var one = new IMoniker[1];
                    while (monikers.Next(1, one, IntPtr.Zero) == 0)
                    {
                        devices.Add(new DsDevice(one[0]));
                    }
                    Marshal.ReleaseComObject(monikers);
                }
            }
            finally
            {
                Marshal.ReleaseComObject(enumerator);
            }
            return devices.ToArray();
        }

        private static string ReadFriendlyName(IMoniker moniker)
        {
            object bag;
            Guid bagId = typeof(IPropertyBag).GUID;
            moniker.BindToStorage(null, null, ref bagId, out bag);
            try
            {
                object name;
                return ((IPropertyBag)bag).Read("FriendlyName", out name, IntPtr.Zero) == 0 ? name as string : null;
            }
            finally
            {
                Marshal.ReleaseComObject(bag);
            }
        }
    }

    /// <summary>
    /// Finds a filter's pin by direction, name or category; null when there is none.
    /// </summary>
    public static class DsFindPin
    {
        private static readonly Guid PinPropertySet = new Guid("9b00f101-1567-11d1-b3f1-00aa003761c5");

        public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index)
        {
            return Find(filter, index, pin =>
            {
                PinDirection pinDirection;
                return pin.QueryDirection(out pinDirection) == 0 && pinDirection == direction;
            });
        }

        public static IPin ByName(IBaseFilter filter, string name)
        {
            return Find(filter, 0, pin =>
            {
                PinInfo info;
                if (pin.QueryPinInfo(out info) != 0)
                {
                    return false;
                }
                if (info.filter != null)
                {
                    Marshal.ReleaseComObject(info.filter);
                }
                return info.name == name;
            });
        }

        public static IPin ByCategory(IBaseFilter filter, Guid category, int index)
        {
            return Find(filter, index, pin => GetCategory(pin) == category);
        }

        /// <summary>
        /// Walks the filter's pins and returns the index-th one that matches (counting from 0).
        /// </summary>
        private static IPin Find(IBaseFilter filter, int index, Func<IPin, bool> matches)
        {
            IEnumPins pins;
            if (filter == null || filter.EnumPins(out pins) != 0 || pins == null)
            {
                return null;
            }
            try
            {
                var one = new IPin[1];
                while (pins.Next(1, one, IntPtr.Zero) == 0)
                {
                    if (matches(one[0]) && index-- == 0)
                    {
                        return one[0];
                    }
                    Marshal.ReleaseComObject(one[0]);
                }
            }
            finally
            {
                Marshal.ReleaseComObject(pins);
            }
            return null;
        }

        private static Guid GetCategory(IPin pin)
        {
            var properties = pin as IKsPropertySet;
            if (properties == null)
            {
                return Guid.Empty;
            }
            IntPtr buffer = Marshal.AllocCoTaskMem(16);
            try
            {
                Guid propertySet = PinPropertySet;
                int returned;
                // Property 0 of the pin set is AMPROPERTY_PIN_CATEGORY, a GUID.
                if (properties.Get(ref propertySet, 0, IntPtr.Zero, 0, buffer, 16, out returned) != 0 || returned != 16)
                {
                    return Guid.Empty;
                }
                return (Guid)Marshal.PtrToStructure(buffer, typeof(Guid));
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }
    }
}
