using System;
using System.Runtime.InteropServices;

/// <summary>
/// The slot order of this COM interface must match the native vtable; reordering, inserting or
/// removing a member shifts every later call to the wrong native method.
/// </summary>
[ComImport, ComVisible(true), Guid("4F063B3A-B397-4c22-AFF4-2F8DB96D292A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface ITheoraEncodeSettings
{
    /// <summary>
    /// This bool has no MarshalAs, so it is marshaled as a 4-byte Win32 BOOL, unlike the U1 returns
    /// below.
    /// </summary>
    [PreserveSig()]
    bool canModifySettings();

    [PreserveSig()]
    uint targetBitrate();

    [PreserveSig()]
    uint keyFrameDataBitrate();

    //this varies from 0 (quite rough q coding) to 63 (max quality)
    [PreserveSig()]
    byte quality();

    [PreserveSig()]
    int sharpness();

    [PreserveSig()]
    int noiseSensitivity();

    //how many frames have to pass between keyframes (if we are forcing 
    // a fixed interval)
    // this is actually the minimum keyframe frequency in variable keyframe frequency mode
    [PreserveSig()]
    uint keyframeFreq();

    // is keyframe interval fixed (if we force the keyframe interval) */
    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool isFixedKeyframeInterval();

    //allow dropped frames in order to conserve live bandwidth
    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool allowDroppedFrames();

    //use variable quality for variable bitrate in legacy rate control mode
    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool isUsingQualityMode();

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool isUsingQuickMode();

    [PreserveSig()]
    uint keyframeFreqMin();

    [PreserveSig()]
    int keyframeAutoThreshold();

    //setters

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setTargetBitrate([In] uint inBitrate);

    /// <summary>
    /// Setters return whether the value was accepted.
    /// </summary>
    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setKeyframeDataBitrate([In] uint inBitrate);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setQuality([In] byte inQuality);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setSharpness([In] int inSharpness);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setNoiseSensitivity([In] int inNoiseSensitivity);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setKeyframeFreq([In] uint inKeyframeFreq);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setIsFixedKeyframeInterval([In, MarshalAs(UnmanagedType.U1)] bool inIsFixedKeyframeInterval);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setAllowDroppedFrames([In, MarshalAs(UnmanagedType.U1)] bool inAllowDroppedFrames);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setIsUsingQualityMode([In, MarshalAs(UnmanagedType.U1)] bool inIsUsingQualityMode);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setIsUsingQuickMode([In, MarshalAs(UnmanagedType.U1)] bool inIsUsingQuickMode);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setKeyframeFreqMin([In] uint inKeyframeFreqMin);

    [PreserveSig()]
    [return: MarshalAs(UnmanagedType.U1)]
    bool setKeyframeAutoThreshold([In] int inKeyframeAutoThreshold);

    /// <summary>
    /// This is the only member here that returns nothing.
    /// </summary>
    [PreserveSig]
    void setFlipImageVerticaly([In, MarshalAs(UnmanagedType.U1)] bool flipImageVerticaly);

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.U1)]
    bool getFlipImageVerticaly();
};
