/*
 * Static helpers that act on raw pointers to native-layout structs and hold no state of their own.
 * Any state is in the structs the caller passes in. Many helpers return their argument, a fixed
 * constant or a default tag unchanged. Others swap fields, replace or move a (_Ptr, _Rep) pair, or
 * clear a byte at a fixed offset. A few forward a pointer or owner value to dfh or dhp when it is
 * non-zero. The rest walk a range in 48-byte steps, grow a bucket count when a ratio exceeds its
 * limit, or tear down a node by clearing a byte before passing it to delete.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Returns the constant 268435455 and never reads _Al. hav and haw below do the same for their
    /// own argument types.
    /// </summary>
    internal static unsafe uint hau(std.aji* _Al)
    {
        return 268435455u;
    }

    internal static unsafe uint hav(std.ajl* _Al)
    {
        return 268435455u;
    }

    internal static unsafe uint haw(std.ajo* _Al)
    {
        return 268435455u;
    }

    /// <summary>
    /// Exchanges the contents of two std.aci objects field by field, _Rep first and then _Ptr.
    /// Nothing is passed to dfh or any other call, so the referenced objects see no change.
    /// </summary>
    internal static unsafe void hax(std.aci* _This, std.aci* _Right)
    {
        Garsatra.Native.NativeGarsatraImage* _Ptr;
        // Each field is swapped through a temporary. If _This and _Right point to the same object,
        // both swaps put back the values they read and the object is unchanged.
        std._Ref_count_base* _Rep = _This->_Rep;
        _This->_Rep = _Right->_Rep;
        _Right->_Rep = _Rep;
        _Ptr = _This->_Ptr;
        _This->_Ptr = _Right->_Ptr;
        _Right->_Ptr = _Ptr;
    }

    /// <summary>
    /// hay through hbc each return 268435455 no matter which struct pointer they get, the same
    /// value hau returns.
    /// </summary>
    internal static unsafe uint hay(std.ajc* _This)
    {
        return 268435455u;
    }

    internal static unsafe uint haz(std.ajf* _This)
    {
        return 268435455u;
    }

    internal static unsafe uint hba(std.aji* _This)
    {
        return 268435455u;
    }

    internal static unsafe uint hbb(std.ajl* _This)
    {
        return 268435455u;
    }

    internal static unsafe uint hbc(std.ajo* _This)
    {
        return 268435455u;
    }

    /// <summary>
    /// Returns _Arg unchanged. The many one-line helpers below that take and return the same
    /// pointer type work the same way; only the pointer type differs.
    /// </summary>
    internal static unsafe void** hbf(void** _Arg)
    {
        return _Arg;
    }

    internal static unsafe uint* hbg(uint* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ex* hbh(std.ex* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Replaces the (_Ptr, _Rep) pair held in _This with _Px and _Rx. The old _Rep, if non-null,
    /// goes to dfh before it is overwritten.
    /// </summary>
    internal static unsafe void hbj(std.zx* _This, Garsatra.Native.NativeEditorImage* _Px, std._Ref_count_base* _Rx)
    {
        // The pointer is converted to a 32-bit unsigned value, and a zero result is taken as "no
        // previous rep". dfh receives this integer, not the typed pointer.
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        // The new pair is stored as given: _Rx is not passed to dfh or any other call here.
        // Passing _This's own current pair as _Px and _Rx would send that rep to dfh and then
        // store it again.
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    internal static unsafe int* hbk(int* _Arg)
    {
        return _Arg;
    }

    internal static unsafe byte** hbl(byte** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same replace step as hbj, for a std.zy holding a NativeBinaryResource: call dfh on the old
    /// non-zero _Rep, then store _Rx and _Px.
    /// </summary>
    internal static unsafe void hbn(std.zy* _This, Garsatra.Native.NativeBinaryResource* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    internal static unsafe std.zy* hbo(std.zy* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same replace step for a std.zz holding a NativeEditorFonts pointer.
    /// </summary>
    internal static unsafe void hbq(std.zz* _This, Garsatra.Native.NativeEditorFonts* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    /// <summary>
    /// Same replace step for a std.aab holding a RussianDictionary pointer.
    /// </summary>
    internal static unsafe void hbs(std.aab* _This, Garsatra.Native.RussianDictionary* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    internal static unsafe std.aab* hbt(std.aab* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Moves the pair from _Right into _This and returns _This. Unlike the replace helpers, _This's
    /// previous pair is overwritten with no dfh call.
    /// </summary>
    internal static unsafe std.aaa* hbu(std.aaa* _This, std.aab* _Right)
    {
        _This->_Ptr = _Right->_Ptr;
        _This->_Rep = _Right->_Rep;
        // Clearing _Right after copying leaves exactly one of the two structs holding the pair. If
        // _This and _Right were the same object, these two lines would leave it holding nulls.
        _Right->_Ptr = null;
        _Right->_Rep = null;
        return _This;
    }

    /// <summary>
    /// Same replace step for a std.aac holding an EnglishDictionary pointer.
    /// </summary>
    internal static unsafe void hbw(std.aac* _This, Garsatra.Native.EnglishDictionary* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    internal static unsafe std.aac* hbx(std.aac* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same move as hbu, but the source is a std.aac. The destination is again a std.aaa, so both
    /// dictionary holders can be moved into the same target type.
    /// </summary>
    internal static unsafe std.aaa* hby(std.aaa* _This, std.aac* _Right)
    {
        _This->_Ptr = _Right->_Ptr;
        _This->_Rep = _Right->_Rep;
        _Right->_Ptr = null;
        _Right->_Rep = null;
        return _This;
    }

    /// <summary>
    /// Same replace step for a std.aad holding a NativeTelemetry pointer.
    /// </summary>
    internal static unsafe void hca(std.aad* _This, Garsatra.Native.NativeTelemetry* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    internal static unsafe garsatra.Color* hcb(garsatra.Color* _Arg)
    {
        return _Arg;
    }

    internal static unsafe garsatra.Tool* hcc(garsatra.Tool* _Arg)
    {
        return _Arg;
    }

    internal static unsafe byte* hcd(byte* _Arg)
    {
        return _Arg;
    }

    internal static unsafe bool* hce(bool* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same replace step for a std.aae holding a NativeInitialSettings pointer.
    /// </summary>
    internal static unsafe void hcg(std.aae* _This, Garsatra.Native.NativeInitialSettings* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    /// <summary>
    /// Same replace step for a std.aag holding a SystemUtils pointer.
    /// </summary>
    internal static unsafe void hci(std.aag* _This, Garsatra.Native.SystemUtils* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    /// <summary>
    /// Same replace step for a std.aaz holding a NativeGarsatraImage pointer, the same pointee type
    /// hax swaps.
    /// </summary>
    internal static unsafe void hcw(std.aaz* _This, Garsatra.Native.NativeGarsatraImage* _Px, std._Ref_count_base* _Rx)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Rx;
        _This->_Ptr = _Px;
    }

    /// <summary>
    /// The bool is marshalled as a single byte, 1 for true and 0 for false, when it crosses to
    /// native code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hcy(std.yg* _Left, void* __unnamed001)
    {
        return _Left->_Mycont == null;
    }

    /// <summary>
    /// Calls hcu(_Ptr, _Val) when _Ptr is non-null and does nothing for a null _Ptr. _Al is never
    /// read.
    /// </summary>
    internal static unsafe void hdb(std.acd* _Al, std.zs* _Ptr, std.zs* _Val)
    {
        std.zs* ptr = _Ptr;
        bool flag = false;
        try
        {
            // flag is set on both normal paths. It stays false only if hcu throws before the
            // assignment after it runs.
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                hcu(_Ptr, _Val);
                flag = true;
            }
        }
        finally
        {
            // This branch runs only on the exceptional path. delete then receives the saved
            // pointer and _Ptr, which are still the same value since neither is changed in the try
            // block.
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Returns _Result untouched and ignores the second argument. hft, hfx, hgb, hgf and hgj below
    /// follow the same pattern with other argument types.
    /// </summary>
    internal static unsafe std.afy* hdc(std.afy* _Result, std.abf* __unnamed001)
    {
        return _Result;
    }

    /// <summary>
    /// Does nothing with _Al or _Ptr; a call has no effect.
    /// </summary>
    internal static unsafe void hdd(std.ady* _Al, std.acm** _Ptr)
    {
    }

    /// <summary>
    /// Reads a 32-bit value at byte offset 8 inside *_Ptr and passes it to dfh only when it is
    /// non-zero. The struct itself is not modified.
    /// </summary>
    internal static unsafe void hde(std.ady* _Al, std.aax* _Ptr)
    {
        // The offset is fixed, so this depends on the std.aax layout. If that layout moves the
        // field, this read picks up the wrong bytes.
        uint num = *(uint*)((byte*)_Ptr + 8);
        if (num != 0u)
        {
            dfh(num);
        }
    }

    internal static unsafe garsatra.IEditor** hdf(garsatra.IEditor** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// hdg through hdk have empty bodies and take no arguments, so calling them changes nothing.
    /// </summary>
    internal static void hdg()
    {
    }

    internal static void hdh()
    {
    }

    internal static void hdi()
    {
    }

    internal static void hdj()
    {
    }

    internal static void hdk()
    {
    }

    /// <summary>
    /// Returns a default std._Nonscalar_ptr_iterator_tag and never reads either pointer. hdm and
    /// hed build the same default tag themselves.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag hdl(std.zs* __unnamed001, std.zs* __unnamed002)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Calls icu(element, 0) on each element from _First up to but not including _Last. An empty
    /// range, where _First equals _Last, makes no calls.
    /// </summary>
    internal static unsafe void gpr(std.zs* _First, std.zs* _Last, std.acf* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
    {
        if (_First != _Last)
        {
            do
            {
                icu(_First, 0u);
                // Elements are stepped through as 48-byte blocks, so a 96-byte range gives two icu
                // calls. The loop ends only on exact equality, so _Last must lie a whole number of
                // 48-byte steps past _First.
                _First = (std.zs*)((byte*)_First + 48);
            }
            while (_First != _Last);
        }
    }

    /// <summary>
    /// Forwards the range, destination and _Al to hxl with 0 and a default iterator tag, and
    /// returns whatever hxl returns.
    /// </summary>
    internal static unsafe std.zs* hdm(std.zs* _First, std.zs* _Last, std.zs* _Dest, std.acf* _Al)
    {
        std._Nonscalar_ptr_iterator_tag non_scalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
        return hxl(_First, _Last, _Dest, _Al, 0u, non_scalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Same as hdl, but for std.zc pointers: both arguments are ignored and a default tag comes
    /// back.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag hds(std.zc* __unnamed001, std.zc* __unnamed002)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Empty body: the range, _Al and tag are all ignored.
    /// </summary>
    internal static unsafe void gqd(std.zc* _First, std.zc* _Last, std.aea* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
    {
    }

    internal static unsafe std.aez* hdu(std.aez* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.afd* hdw(std.afd* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.afh* hdy(std.afh* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.afl* hea(std.afl* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.afp* hec(std.afp* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The std.zc counterpart of hdm. It forwards to hyh with 0 and a default tag and passes its
    /// result straight back.
    /// </summary>
    internal static unsafe std.zc* hed(std.zc* _First, std.zc* _Last, std.zc* _Dest, std.aea* _Al)
    {
        std._Nonscalar_ptr_iterator_tag non_scalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
        return hyh(_First, _Last, _Dest, _Al, 0u, non_scalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Returns _Src unchanged.
    /// </summary>
    internal static unsafe std.zc* hee(std.zc* _Src)
    {
        return _Src;
    }

    internal static unsafe boost.acz* heg(boost.acz* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Clears the byte at offset 4 inside *_Ptr. _Al is not used.
    /// </summary>
    internal static unsafe void hel(std.ahf* _Al, std.aeu* _Ptr)
    {
        boost.ky* ptr = (boost.ky*)((byte*)_Ptr + 4);
        // Writing 0 only when the byte is non-zero leaves the same final value as writing it
        // unconditionally: the byte is zero afterwards in every case.
        if (*(byte*)ptr != 0)
        {
            *(byte*)ptr = 0;
        }
    }

    internal static unsafe boost.ada* hem(boost.ada* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same clear of the byte at offset 4, for a std.aev.
    /// </summary>
    internal static unsafe void her(std.ahi* _Al, std.aev* _Ptr)
    {
        boost.ky* ptr = (boost.ky*)((byte*)_Ptr + 4);
        if (*(byte*)ptr != 0)
        {
            *(byte*)ptr = 0;
        }
    }

    internal static unsafe boost.adb* hes(boost.adb* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same clear of the byte at offset 4, for a std.aew.
    /// </summary>
    internal static unsafe void hex(std.ahl* _Al, std.aew* _Ptr)
    {
        boost.ky* ptr = (boost.ky*)((byte*)_Ptr + 4);
        if (*(byte*)ptr != 0)
        {
            *(byte*)ptr = 0;
        }
    }

    internal static unsafe boost.adc* hey(boost.adc* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same clear of the byte at offset 4, for a std.aex.
    /// </summary>
    internal static unsafe void hfd(std.aho* _Al, std.aex* _Ptr)
    {
        boost.ky* ptr = (boost.ky*)((byte*)_Ptr + 4);
        if (*(byte*)ptr != 0)
        {
            *(byte*)ptr = 0;
        }
    }

    internal static unsafe boost.ade* hfe(boost.ade* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same clear of the byte at offset 4, for a std.aey.
    /// </summary>
    internal static unsafe void hfj(std.ahr* _Al, std.aey* _Ptr)
    {
        boost.ky* ptr = (boost.ky*)((byte*)_Ptr + 4);
        if (*(byte*)ptr != 0)
        {
            *(byte*)ptr = 0;
        }
    }

    internal static unsafe std.acm** hfp(std.acm** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the pointer stored at _Val into the slot at _Ptr when _Ptr is non-null; a null _Ptr
    /// is left alone. The pointed-to std.acm object is shared, not duplicated.
    /// </summary>
    internal static unsafe void hfq(std.ady* _Al, std.acm** _Ptr, std.acm** _Val)
    {
        std.acm** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                // Reached only if the copy above throws, because flag is true on both normal
                // paths. hhi through hia below use the same structure for their own slot types.
                delete(ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Always returns null; the argument is ignored.
    /// </summary>
    internal static unsafe std.zc* hfr(std.zc* __unnamed001)
    {
        return null;
    }

    internal static unsafe std.bidirectional_iterator_tag* hft(std.bidirectional_iterator_tag* _Result, std.yn* __unnamed001)
    {
        return _Result;
    }

    internal static unsafe std.bidirectional_iterator_tag* hfx(std.bidirectional_iterator_tag* _Result, std.yp* __unnamed001)
    {
        return _Result;
    }

    internal static unsafe std.bidirectional_iterator_tag* hgb(std.bidirectional_iterator_tag* _Result, std.yr* __unnamed001)
    {
        return _Result;
    }

    internal static unsafe std.bidirectional_iterator_tag* hgf(std.bidirectional_iterator_tag* _Result, std.yt* __unnamed001)
    {
        return _Result;
    }

    internal static unsafe std.bidirectional_iterator_tag* hgj(std.bidirectional_iterator_tag* _Result, std.yv* __unnamed001)
    {
        return _Result;
    }

    /// <summary>
    /// Empty body. hgq, hgt, hgw and hgz below are empty in the same way for their own allocator
    /// and pointer types.
    /// </summary>
    internal static unsafe void hgn(std.ajc* _Al, std.ahe** _Ptr)
    {
    }

    /// <summary>
    /// Reads the _Owner field and, when it is non-zero as a 32-bit value, passes it to dhp. The
    /// struct is not changed and _Al is unused.
    /// </summary>
    internal static unsafe void hgo(std.ajc* _Al, boost.acz* _Ptr)
    {
        uint num = (uint)_Ptr->_Owner;
        if (num != 0u)
        {
            dhp(num);
        }
    }

    internal static unsafe void hgq(std.ajf* _Al, std.ahh** _Ptr)
    {
    }

    /// <summary>
    /// Same as hgo, for a boost.ada: a non-zero _Owner is passed to dhp.
    /// </summary>
    internal static unsafe void hgr(std.ajf* _Al, boost.ada* _Ptr)
    {
        uint num = (uint)_Ptr->_Owner;
        if (num != 0u)
        {
            dhp(num);
        }
    }

    internal static unsafe void hgt(std.aji* _Al, std.ahk** _Ptr)
    {
    }

    /// <summary>
    /// Same as hgo, for a boost.adb.
    /// </summary>
    internal static unsafe void hgu(std.aji* _Al, boost.adb* _Ptr)
    {
        uint num = (uint)_Ptr->_Owner;
        if (num != 0u)
        {
            dhp(num);
        }
    }

    internal static unsafe void hgw(std.ajl* _Al, std.ahn** _Ptr)
    {
    }

    /// <summary>
    /// Same as hgo, for a boost.adc.
    /// </summary>
    internal static unsafe void hgx(std.ajl* _Al, boost.adc* _Ptr)
    {
        uint num = (uint)_Ptr->_Owner;
        if (num != 0u)
        {
            dhp(num);
        }
    }

    internal static unsafe void hgz(std.ajo* _Al, std.ahq** _Ptr)
    {
    }

    /// <summary>
    /// Same as hgo, for a boost.ade.
    /// </summary>
    internal static unsafe void hha(std.ajo* _Al, boost.ade* _Ptr)
    {
        uint num = (uint)_Ptr->_Owner;
        if (num != 0u)
        {
            dhp(num);
        }
    }

    /// <summary>
    /// hhc through hhg have empty bodies and leave both arguments untouched.
    /// </summary>
    internal static unsafe void hhc(std.ahf* _Al, std.afc** _Ptr)
    {
    }

    internal static unsafe void hhd(std.ahi* _Al, std.afg** _Ptr)
    {
    }

    internal static unsafe void hhe(std.ahl* _Al, std.afk** _Ptr)
    {
    }

    internal static unsafe void hhf(std.aho* _Al, std.afo** _Ptr)
    {
    }

    internal static unsafe void hhg(std.ahr* _Al, std.afs** _Ptr)
    {
    }

    internal static unsafe std.ahe** hhh(std.ahe** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores *_Val into the slot at _Ptr unless _Ptr is null, with the same delete-on-throw path
    /// as hfq.
    /// </summary>
    internal static unsafe void hhi(std.ajc* _Al, std.ahe** _Ptr, std.ahe** _Val)
    {
        std.ahe** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.ahh** hhj(std.ahh** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hhk(std.ajf* _Al, std.ahh** _Ptr, std.ahh** _Val)
    {
        std.ahh** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.ahk** hhl(std.ahk** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hhm(std.aji* _Al, std.ahk** _Ptr, std.ahk** _Val)
    {
        std.ahk** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.ahn** hhn(std.ahn** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hho(std.ajl* _Al, std.ahn** _Ptr, std.ahn** _Val)
    {
        std.ahn** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.ahq** hhp(std.ahq** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hhq(std.ajo* _Al, std.ahq** _Ptr, std.ahq** _Val)
    {
        std.ahq** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.afc** hhr(std.afc** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hhs(std.ahf* _Al, std.afc** _Ptr, std.afc** _Val)
    {
        std.afc** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.afg** hht(std.afg** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hhu(std.ahi* _Al, std.afg** _Ptr, std.afg** _Val)
    {
        std.afg** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.afk** hhv(std.afk** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hhw(std.ahl* _Al, std.afk** _Ptr, std.afk** _Val)
    {
        std.afk** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.afo** hhx(std.afo** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hhy(std.aho* _Al, std.afo** _Ptr, std.afo** _Val)
    {
        std.afo** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    internal static unsafe std.afs** hhz(std.afs** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hia(std.ahr* _Al, std.afs** _Ptr, std.afs** _Val)
    {
        std.afs** ptr = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr == null)
            {
                flag = true;
            }
            else
            {
                *_Ptr = *_Val;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Returns _Arg unchanged. hic through hii below do the same for the other holder types.
    /// </summary>
    internal static unsafe std.zx* hib(std.zx* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.zy* hic(std.zy* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.zz* hid(std.zz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.aab* hie(std.aab* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.aac* hif(std.aac* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.aad* hig(std.aad* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.aae* hih(std.aae* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.aag* hii(std.aag* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Swaps two pointer slots. Only the stored pointers change places; the invocation_state
    /// objects themselves are untouched. hik through hin repeat this for the other invocation_state
    /// types.
    /// </summary>
    internal static unsafe void hij(boost.signals2.detail.aby.invocation_state** _Left, boost.signals2.detail.aby.invocation_state** _Right)
    {
        boost.signals2.detail.aby.invocation_state* invocation_state = *_Left;
        *_Left = *_Right;
        *_Right = invocation_state;
    }

    internal static unsafe void hik(boost.signals2.detail.abz.invocation_state** _Left, boost.signals2.detail.abz.invocation_state** _Right)
    {
        boost.signals2.detail.abz.invocation_state* invocation_state = *_Left;
        *_Left = *_Right;
        *_Right = invocation_state;
    }

    internal static unsafe void hil(boost.signals2.detail.aca.invocation_state** _Left, boost.signals2.detail.aca.invocation_state** _Right)
    {
        boost.signals2.detail.aca.invocation_state* invocation_state = *_Left;
        *_Left = *_Right;
        *_Right = invocation_state;
    }

    internal static unsafe void him(boost.signals2.detail.acb.invocation_state** _Left, boost.signals2.detail.acb.invocation_state** _Right)
    {
        boost.signals2.detail.acb.invocation_state* invocation_state = *_Left;
        *_Left = *_Right;
        *_Right = invocation_state;
    }

    internal static unsafe void hin(boost.signals2.detail.acc.invocation_state** _Left, boost.signals2.detail.acc.invocation_state** _Right)
    {
        boost.signals2.detail.acc.invocation_state* invocation_state = *_Left;
        *_Left = *_Right;
        *_Right = invocation_state;
    }

    internal static unsafe std.aaz* hio(std.aaz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.abh* hip(std.abh* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.abi* hiq(std.abi* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.abj* hir(std.abj* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Swaps the IEditorDictionary pointers stored in two slots. If both arguments name the same
    /// slot, its value is unchanged.
    /// </summary>
    internal static unsafe void his(garsatra.IEditorDictionary** _Left, garsatra.IEditorDictionary** _Right)
    {
        garsatra.IEditorDictionary* iEditorDictionary = *_Left;
        *_Left = *_Right;
        *_Right = iEditorDictionary;
    }

    internal static unsafe std.abl* hit(std.abl* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.abm* hiu(std.abm* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.abn* hiv(std.abn* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.abo* hiw(std.abo* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.abq* hix(std.abq* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.aci* hiy(std.aci* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Swaps two NativeEditorImage pointer slots. hja through hjh below repeat this for the other
    /// native types.
    /// </summary>
    internal static unsafe void hiz(Garsatra.Native.NativeEditorImage** _Left, Garsatra.Native.NativeEditorImage** _Right)
    {
        Garsatra.Native.NativeEditorImage* nativeEditorImage = *_Left;
        *_Left = *_Right;
        *_Right = nativeEditorImage;
    }

    internal static unsafe void hja(Garsatra.Native.NativeBinaryResource** _Left, Garsatra.Native.NativeBinaryResource** _Right)
    {
        Garsatra.Native.NativeBinaryResource* nativeBinaryResource = *_Left;
        *_Left = *_Right;
        *_Right = nativeBinaryResource;
    }

    internal static unsafe void hjb(Garsatra.Native.NativeEditorFonts** _Left, Garsatra.Native.NativeEditorFonts** _Right)
    {
        Garsatra.Native.NativeEditorFonts* nativeEditorFonts = *_Left;
        *_Left = *_Right;
        *_Right = nativeEditorFonts;
    }

    internal static unsafe void hjc(Garsatra.Native.RussianDictionary** _Left, Garsatra.Native.RussianDictionary** _Right)
    {
        Garsatra.Native.RussianDictionary* russianDictionary = *_Left;
        *_Left = *_Right;
        *_Right = russianDictionary;
    }

    internal static unsafe void hjd(Garsatra.Native.EnglishDictionary** _Left, Garsatra.Native.EnglishDictionary** _Right)
    {
        Garsatra.Native.EnglishDictionary* englishDictionary = *_Left;
        *_Left = *_Right;
        *_Right = englishDictionary;
    }

    internal static unsafe void hje(Garsatra.Native.NativeTelemetry** _Left, Garsatra.Native.NativeTelemetry** _Right)
    {
        Garsatra.Native.NativeTelemetry* nativeTelemetry = *_Left;
        *_Left = *_Right;
        *_Right = nativeTelemetry;
    }

    internal static unsafe void hjf(Garsatra.Native.NativeInitialSettings** _Left, Garsatra.Native.NativeInitialSettings** _Right)
    {
        Garsatra.Native.NativeInitialSettings* nativeInitialSettings = *_Left;
        *_Left = *_Right;
        *_Right = nativeInitialSettings;
    }

    internal static unsafe void hjg(Garsatra.Native.SystemUtils** _Left, Garsatra.Native.SystemUtils** _Right)
    {
        Garsatra.Native.SystemUtils* systemUtils = *_Left;
        *_Left = *_Right;
        *_Right = systemUtils;
    }

    internal static unsafe void hjh(Garsatra.Native.NativeGarsatraImage** _Left, Garsatra.Native.NativeGarsatraImage** _Right)
    {
        Garsatra.Native.NativeGarsatraImage* nativeGarsatraImage = *_Left;
        *_Left = *_Right;
        *_Right = nativeGarsatraImage;
    }

    /// <summary>
    /// Passes a non-zero _Rep to dfh. It does not clear _Rep or _Ptr afterwards, so _This still
    /// holds the old values.
    /// </summary>
    internal static unsafe void hki(std.aki* _This)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
    }

    /// <summary>
    /// Gets a node from fgy for the position in _Plist, then hands that node to fgz. _This is
    /// reinterpreted as a std.abg for the first call and as a std.acn for the second, so both views
    /// must match its layout.
    /// </summary>
    internal static unsafe void hkj(std.zw* _This, std.zc _Plist)
    {
        std.yj where = _Plist;
        // fgy must run first because its returned node is the input to fgz.
        std.acm* node = fgy((std.abg*)_This, where);
        fgz((std.acn*)_This, node);
    }

    /// <summary>
    /// Raises the bucket count when the load ratio exceeds the limit. The ratio is the count at
    /// offset 4 divided by the bucket count at offset 24, and the limit is the float at offset 28.
    /// </summary>
    internal static unsafe void hkl(std.zw* _This)
    {
        float maxLoadFactor = *(float*)((byte*)_This + 28);
        uint bucketCount = *(uint*)((byte*)_This + 24);
        // Example: 9 entries in 8 buckets with a limit of 1.0 gives 1.125, which exceeds 1.0 and
        // triggers growth. With 0 buckets and at least one entry the ratio is positive infinity
        // and growth runs; with both zero it is NaN and the test is false.
        if (maxLoadFactor < (float)*(uint*)((byte*)_This + 4) / (float)bucketCount)
        {
            uint num = bucketCount;
            // Below 512 buckets the count grows eightfold: 8 becomes 64. From 512 up to 536870910
            // it doubles: 512 becomes 1024. At 536870911 or more it stays as it is.
            if (num < 512u)
            {
                num <<= 3;
            }
            else if (num < 536870911u)
            {
                num <<= 1;
            }
            // fgt receives the new count before hmh runs on the same table. When the branch is not
            // taken, neither is called.
            fgt(_This, num);
            hmh(_This);
        }
    }

    /// <summary>
    /// Replaces the pair in a std.abh with _Other_ptr and _Other_rep, passing the old non-zero _Rep
    /// to dfh first. hko through hku below do the same for their own types.
    /// </summary>
    internal static unsafe void hkn(std.abh* _This, Garsatra.Native.NativeEditorImage* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    internal static unsafe void hko(std.abi* _This, Garsatra.Native.NativeBinaryResource* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    internal static unsafe void hkp(std.abj* _This, Garsatra.Native.NativeEditorFonts* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    internal static unsafe void hkq(std.abl* _This, Garsatra.Native.RussianDictionary* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    internal static unsafe void hkr(std.abm* _This, Garsatra.Native.EnglishDictionary* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    internal static unsafe void hks(std.abn* _This, Garsatra.Native.NativeTelemetry* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    internal static unsafe void hkt(std.abo* _This, Garsatra.Native.NativeInitialSettings* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    internal static unsafe void hku(std.abq* _This, Garsatra.Native.SystemUtils* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint num = (uint)_This->_Rep;
        if (num != 0u)
        {
            dfh(num);
        }
        _This->_Rep = _Other_rep;
        _This->_Ptr = _Other_ptr;
    }

    /// <summary>
    /// Returns the constant 134217727 and ignores _This. hlh, hlm and hlr below return the same
    /// value.
    /// </summary>
    internal static unsafe uint hlc(std.aef* _This)
    {
        return 134217727u;
    }

    /// <summary>
    /// Tears down one node. It clears the byte at offset 4 of the value that starts 16 bytes into
    /// the node, then passes the node to delete.
    /// </summary>
    internal static unsafe void gwo(std.aef* _This, std.afc* _Newnode)
    {
        // Taken together, the two offsets put the cleared byte at offset 20 from the start of
        // _Newnode.
        std.aeu* nodeValue = (std.aeu*)((byte*)_Newnode + 16);
        boost.ky* value = (boost.ky*)((byte*)nodeValue + 4);
        if (*(byte*)value != 0)
        {
            *(byte*)value = 0;
        }
        // The byte is cleared before the call so the node's memory is not read after delete. The
        // node must not be used once this returns.
        delete(_Newnode);
    }

    /// <summary>
    /// Passes _Pnode to delete without touching its contents first. This differs from gwo, which
    /// clears a byte before deleting.
    /// </summary>
    internal static unsafe void hle(std.aic* _This, std.afc* _Pnode)
    {
        delete(_Pnode);
    }

    internal static unsafe uint hlh(std.aeh* _This)
    {
        return 134217727u;
    }

    /// <summary>
    /// Same teardown as gwo for a std.afg node: clear the byte 20 bytes in, then delete.
    /// </summary>
    internal static unsafe void gwt(std.aeh* _This, std.afg* _Newnode)
    {
        std.aev* nodeValue = (std.aev*)((byte*)_Newnode + 16);
        boost.ky* value = (boost.ky*)((byte*)nodeValue + 4);
        if (*(byte*)value != 0)
        {
            *(byte*)value = 0;
        }
        delete(_Newnode);
    }

    /// <summary>
    /// Same as hle for a std.afg node: delete with no prior clearing.
    /// </summary>
    internal static unsafe void hlj(std.aid* _This, std.afg* _Pnode)
    {
        delete(_Pnode);
    }

    internal static unsafe uint hlm(std.aej* _This)
    {
        return 134217727u;
    }

    /// <summary>
    /// Same teardown as gwo for a std.afk node.
    /// </summary>
    internal static unsafe void gwy(std.aej* _This, std.afk* _Newnode)
    {
        std.aew* nodeValue = (std.aew*)((byte*)_Newnode + 16);
        boost.ky* value = (boost.ky*)((byte*)nodeValue + 4);
        if (*(byte*)value != 0)
        {
            *(byte*)value = 0;
        }
        delete(_Newnode);
    }

    /// <summary>
    /// Same as hle for a std.afk node.
    /// </summary>
    internal static unsafe void hlo(std.aie* _This, std.afk* _Pnode)
    {
        delete(_Pnode);
    }

    internal static unsafe uint hlr(std.ael* _This)
    {
        return 134217727u;
    }
}
