/*
 * Helpers that read and write raw memory laid out as 32-bit records. Wide string buffers keep
 * their length at byte offset 16 and their capacity at offset 20, and store the text inline below
 * capacity 8. Narrow buffers use the same fields with a threshold of 16. Vectors of 4-byte
 * elements are three pointer slots (first, used end, storage end) at +0, +4 and +8.
 * PushBackElement and InsertTag grow storage through ReserveElements or ReserveTags before
 * writing, and the Allocate helpers cap requests at 1073741823 elements and call iko when
 * allocation fails. ToAsciiSymbol and AppendCode turn two-byte code values into chars pushed onto
 * a string buffer, splitting values above 65535 into surrogate pairs; the binding initialisers
 * pack a statement, a target and a stream into three-slot records used by the SQL layer.
 */
using System.Runtime.InteropServices;

internal partial class Module1 {
    /// <summary>
    /// Treats the handle as a record whose first field is an element pointer and returns that
    /// pointer. The six Read...Ptr helpers here differ only in element type.
    /// </summary>
    internal static unsafe global::descriptor.content.nibble_t* ReadNibblePtr(
      [global::System.Runtime.InteropServices.In()]
        global::std.NibbleHandle* h)
    {
        return *(descriptor.content.nibble_t**)h;
    }

    internal static unsafe global::descriptor.event_group.event45_t* ReadEvent45Ptr(
      [global::System.Runtime.InteropServices.In()]
        global::std.EventGroupHandle* h)
    {
        return *(descriptor.event_group.event45_t**)h;
    }

    internal static unsafe byte* ReadBytePtr(
      [global::System.Runtime.InteropServices.In()]
        global::std.ByteHandle* h)
    {
        return *(byte**)h;
    }

    internal static unsafe global::descriptor.extended_event.item_t* ReadExtendedItemPtr(
      [global::System.Runtime.InteropServices.In()]
        global::std.ExtendedItemHandle* h)
    {
        return *(descriptor.extended_event.item_t**)h;
    }

    internal static unsafe global::descriptor.ldt_linkage.description_t* ReadLdtDescriptionPtr(
      [global::System.Runtime.InteropServices.In()]
        global::std.LdtLinkageHandle* h)
    {
        return *(descriptor.ldt_linkage.description_t**)h;
    }

    internal static unsafe global::descriptor.parental_rating.country_rating_t* ReadCountryRatingPtr(
      [global::System.Runtime.InteropServices.In()]
        global::std.ParentalRatingHandle* h)
    {
        return *(descriptor.parental_rating.country_rating_t**)h;
    }

    internal static unsafe global::descriptor.event_group.event_t* ReadEventPtr(
      [global::System.Runtime.InteropServices.In()]
        global::std.EventHandle* h)
    {
        return *(descriptor.event_group.event_t**)h;
    }

    /// <summary>
    /// Returns a default tag and never reads the pointers. Only the tag's type carries meaning:
    /// this one is the nonscalar tag, while ByteIteratorTag and GetScalarIteratorTag yield the
    /// scalar tag that CopyBytes and CopyScalarRange take as their last argument.
    /// </summary>
    internal static unsafe global::std._Nonscalar_ptr_iterator_tag NibbleIteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.content.nibble_t* _First,
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.content.nibble_t* _Last)
    {
        global::std._Nonscalar_ptr_iterator_tag retval = default(global::std._Nonscalar_ptr_iterator_tag);
        return retval;
    }

    internal static unsafe global::std._Nonscalar_ptr_iterator_tag EventIteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.event_group.event_t* _First,
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.event_group.event_t* _Last)
    {
        global::std._Nonscalar_ptr_iterator_tag retval = default(global::std._Nonscalar_ptr_iterator_tag);
        return retval;
    }

    internal static unsafe global::std._Nonscalar_ptr_iterator_tag Event45IteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.event_group.event45_t* _First,
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.event_group.event45_t* _Last)
    {
        global::std._Nonscalar_ptr_iterator_tag retval = default(global::std._Nonscalar_ptr_iterator_tag);
        return retval;
    }

    /// <summary>
    /// Scalar variant for byte ranges; its result type matches the _Tag parameter of CopyBytes.
    /// </summary>
    internal static unsafe global::std._Scalar_ptr_iterator_tag ByteIteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        byte* _First,
      [global::System.Runtime.InteropServices.Out()]
        byte* _Last)
    {
        global::std._Scalar_ptr_iterator_tag retval = default(global::std._Scalar_ptr_iterator_tag);
        return retval;
    }

    /// <summary>
    /// Copies the byte span [_First, _Last) to _Dest with memmove, so overlapping spans are
    /// handled, and returns one past the last byte written. _Al and _Tag are not read. Example: a
    /// 6-byte span copied to address D returns D + 6, and an empty span copies nothing and returns
    /// _Dest.
    /// </summary>
    internal static unsafe byte* CopyBytes(
      [global::System.Runtime.InteropServices.In()]
        byte* _First,
      [global::System.Runtime.InteropServices.In()]
        byte* _Last,
      [global::System.Runtime.InteropServices.In()]
        byte* _Dest,
      [global::System.Runtime.InteropServices.Out()]
        global::std.ByteAllocator* _Al,
      [global::System.Runtime.InteropServices.In()]
        global::std._Scalar_ptr_iterator_tag _Tag)
    {
        // Because the elements are bytes, the pointer difference is already the byte count; it is
        // truncated to uint for memmove.
        uint count = (uint)((nint)_Last - (nint)_First);
        // memmove returns its destination, so adding count gives the end of the copied range.
        return (byte*)((nint)memmove((void*)_Dest, (void*)_First, count) + (int)count);
    }

    internal static unsafe global::std._Nonscalar_ptr_iterator_tag ExtendedItemIteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.extended_event.item_t* _First,
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.extended_event.item_t* _Last)
    {
        global::std._Nonscalar_ptr_iterator_tag retval = default(global::std._Nonscalar_ptr_iterator_tag);
        return retval;
    }

    internal static unsafe global::std._Nonscalar_ptr_iterator_tag LdtDescriptionIteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.ldt_linkage.description_t* _First,
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.ldt_linkage.description_t* _Last)
    {
        global::std._Nonscalar_ptr_iterator_tag retval = default(global::std._Nonscalar_ptr_iterator_tag);
        return retval;
    }

    internal static unsafe global::std._Nonscalar_ptr_iterator_tag CountryRatingIteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.parental_rating.country_rating_t* _First,
      [global::System.Runtime.InteropServices.Out()]
        global::descriptor.parental_rating.country_rating_t* _Last)
    {
        global::std._Nonscalar_ptr_iterator_tag retval = default(global::std._Nonscalar_ptr_iterator_tag);
        return retval;
    }

    /// <summary>
    /// Returns the pointer unchanged; the five Unwrap helpers here do the same for their element
    /// types.
    /// </summary>
    internal static unsafe global::descriptor.content.nibble_t* UnwrapNibblePtr(
      [global::System.Runtime.InteropServices.In()]
        global::descriptor.content.nibble_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe global::descriptor.event_group.event_t* UnwrapEventPtr(
      [global::System.Runtime.InteropServices.In()]
        global::descriptor.event_group.event_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe global::descriptor.event_group.event45_t* UnwrapEvent45Ptr(
      [global::System.Runtime.InteropServices.In()]
        global::descriptor.event_group.event45_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe global::descriptor.ldt_linkage.description_t* UnwrapLdtDescriptionPtr(
      [global::System.Runtime.InteropServices.In()]
        global::descriptor.ldt_linkage.description_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe global::descriptor.parental_rating.country_rating_t* UnwrapCountryRatingPtr(
      [global::System.Runtime.InteropServices.In()]
        global::descriptor.parental_rating.country_rating_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignIterator(
      [global::System.Runtime.InteropServices.Out()]
        global::std.CharPointer* _Left,
      [global::System.Runtime.InteropServices.Out()]
        global::std.CharPointer* _Right)
    {
    }

    /// <summary>
    /// Reads both pointers as 32-bit ints and halves the byte difference, giving a distance in
    /// 2-byte chars. Example: left 0x1010 and right 0x1000 give 16 &gt;&gt; 1 = 8. The result is
    /// negative when _Left lies before _Right, and the arithmetic shift keeps that sign.
    /// </summary>
    internal static unsafe int IteratorDistance(
      [global::System.Runtime.InteropServices.In()]
        global::std.CharPointer* _Left,
      [global::System.Runtime.InteropServices.In()]
        global::std.CharPointer* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) >> 1;
    }

    /// <summary>
    /// Stores the start of the wide string's characters in *r and returns r. At capacity 8 or more,
    /// the first slot holds a heap pointer; below that, the record itself is the character data.
    /// </summary>
    internal static unsafe global::std.StringPointer* GetStringData(
      [global::System.Runtime.InteropServices.In()]
        global::std.StringBuffer* h,
      [global::System.Runtime.InteropServices.Out()]
        global::std.StringPointer* r)
    {
        char* _Ptr;
        // The 16 bytes before the length field hold 8 chars, which is up to 7 chars plus a
        // terminator. A capacity below 8 therefore means the text is stored inline.
        if (8 <= *(uint*)((nint)h + 20))
        {
            _Ptr = *(char**)h;
        }
        else
        {
            _Ptr = (char*)h;
        }
        *(char**)r = _Ptr;
        return r;
    }

    /// <summary>
    /// Points the iterator at _Parg. _Pstring is accepted but not stored, so no owning string is
    /// recorded.
    /// </summary>
    internal static unsafe global::std.CharPointer* SetCharPointer(
      [global::System.Runtime.InteropServices.In()]
        global::std.CharPointer* h,
      [global::System.Runtime.InteropServices.In()]
        char* _Parg,
      [global::System.Runtime.InteropServices.In()]
        global::std._Container_base0* _Pstring)
    {
        *(char**)h = _Parg;
        return h;
    }

    /// <summary>
    /// Same store as SetCharPointer, for StringPointer handles.
    /// </summary>
    internal static unsafe global::std.StringPointer* SetStringPointer(
      [global::System.Runtime.InteropServices.In()]
        global::std.StringPointer* h,
      [global::System.Runtime.InteropServices.In()]
        char* _Parg,
      [global::System.Runtime.InteropServices.In()]
        global::std._Container_base0* _Pstring)
    {
        *(char**)h = _Parg;
        return h;
    }

    /// <summary>
    /// Computes one past the last char, choosing between inline and heap data the same way as
    /// GetStringData.
    /// </summary>
    internal static unsafe global::std.StringPointer* GetStringEnd(
      [global::System.Runtime.InteropServices.In()]
        global::std.StringBuffer* h,
      [global::System.Runtime.InteropServices.Out()]
        global::std.StringPointer* r)
    {
        char* _Ptr;
        if (8 <= *(uint*)((nint)h + 20))
        {
            _Ptr = *(char**)h;
        }
        else
        {
            _Ptr = (char*)h;
        }
        *(char**)r = (char*)(*(uint*)((nint)h + 16) * 2 + (nint)_Ptr);
        return r;
    }

    /// <summary>
    /// Forwards to the four-argument overload with 0 and uint.MaxValue as the extra arguments.
    /// </summary>
    internal static unsafe global::std.DeferredBase* SearchFull(
      [global::System.Runtime.InteropServices.In()]
        global::std.DeferredBase* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.DeferredBase* _Right)
    {
        return SearchFull(h, _Right, 0u, uint.MaxValue);
    }

    internal static unsafe void AssignPosition(
      [global::System.Runtime.InteropServices.Out()]
        global::std.PositionValue* _Left,
      [global::System.Runtime.InteropServices.Out()]
        global::std.PositionValue* _Right)
    {
    }

    /// <summary>
    /// Byte difference of two narrow positions. Unlike IteratorDistance there is no halving,
    /// because each unit is one byte: 0x2005 minus 0x2000 gives 5.
    /// </summary>
    internal static unsafe int PositionDifference(
      [global::System.Runtime.InteropServices.In()]
        global::std.PositionValue* _Left,
      [global::System.Runtime.InteropServices.In()]
        global::std.PositionValue* _Right)
    {
        return *(int*)_Left - *(int*)_Right;
    }

    /// <summary>
    /// Moves the stored sbyte pointer by _Off bytes in place and returns the same handle so calls
    /// can chain; a negative offset moves backward.
    /// </summary>
    internal static unsafe global::std.PositionValue* AdvancePosition(
      [global::System.Runtime.InteropServices.In()]
        global::std.PositionValue* h,
      [global::System.Runtime.InteropServices.In()]
        int _Off)
    {
        *(sbyte**)h += _Off;
        return h;
    }

    /// <summary>
    /// Same in-place byte step as AdvancePosition, for offset-style pointers.
    /// </summary>
    internal static unsafe global::std.CharOffsetPointer* AdvanceOffsetPtr(
      [global::System.Runtime.InteropServices.In()]
        global::std.CharOffsetPointer* h,
      [global::System.Runtime.InteropServices.In()]
        int _Off)
    {
        *(sbyte**)h += _Off;
        return h;
    }

    /// <summary>
    /// Gives the end pointer of a narrow string buffer. It shares the +16 length and +20 capacity
    /// fields with the wide layout. The heap threshold is 16 because each unit is one byte, so the
    /// 16 inline bytes hold 15 chars plus a terminator.
    /// </summary>
    internal static unsafe global::std.CharOffsetPointer* GetBufferEnd(
      [global::System.Runtime.InteropServices.In()]
        global::std.DeferredBase* h,
      [global::System.Runtime.InteropServices.Out()]
        global::std.CharOffsetPointer* r)
    {
        sbyte* _Ptr;
        if (16 <= *(uint*)((nint)h + 20))
        {
            _Ptr = *(sbyte**)h;
        }
        else
        {
            _Ptr = (sbyte*)h;
        }
        *(sbyte**)r = (sbyte*)(*(uint*)((nint)h + 16) + (nint)_Ptr);
        return r;
    }

    /// <summary>
    /// Writes _Ch into _Count consecutive chars starting at _First and returns _First, not the end.
    /// The caller must own at least _Count chars at that address.
    /// </summary>
    internal static unsafe char* FillChars(char* _First, uint _Count, 
        [MarshalAs(UnmanagedType.U2)] char _Ch)
    {
        char* r;
        uint _Grow = _Count;
        r = _First;
        // A count of 0 skips the do-while. Without the guard the loop would run once, and --_Grow
        // would wrap to uint.MaxValue and keep writing.
        if (0 < _Count)
        {
            do
            {
                *r = _Ch;
                // Steps two bytes, which is one char.
                r = (char*)((nint)r + 2);
            } while (--_Grow > 0);
        }
        return _First;
    }

    /// <summary>
    /// Overwrites _Count chars of the string's data with _Ch, starting at index _Off, and picks
    /// inline or heap storage the same way as GetStringData. It changes neither the length at +16
    /// nor any terminator, and it does not check that _Off + _Count stays within the buffer's
    /// capacity.
    /// </summary>
    internal static unsafe void FillStringRange(
      [global::System.Runtime.InteropServices.In()]
        global::std.StringBuffer* h,
      [global::System.Runtime.InteropServices.In()]
        uint _Off,
      [global::System.Runtime.InteropServices.In()]
        uint _Count,
      [global::System.Runtime.InteropServices.In()]
        [MarshalAs(UnmanagedType.U2)] char _Ch)
    {
        char* r;
        uint _Grow;
        char* t;
        // A single char is written directly at _Ptr_1[_Off]; the general loop below would give the
        // same result.
        if (_Count == 1)
        {
            char* _Ptr_1;
            if (8 <= *(uint*)((nint)h + 20))
            {
                _Ptr_1 = *(char**)h;
            }
            else
            {
                _Ptr_1 = (char*)h;
            }
            _Ptr_1[_Off] = _Ch;
        }
        else
        {
            if (8 <= *(uint*)((nint)h + 20))
            {
                t = *(char**)h;
            }
            else
            {
                t = (char*)h;
            }
            _Grow = _Count;
            r = &t[_Off];
            // A zero count writes nothing; the guard keeps the unsigned countdown from wrapping.
            if (0 < _Count)
            {
                do
                {
                    *r = _Ch;
                    r = (char*)((nint)r + 2);
                } while (--_Grow > 0);
            }
        }
    }

    /// <summary>
    /// Uses typed char* arithmetic, so _Off counts chars: an offset of 3 moves the address by 6
    /// bytes.
    /// </summary>
    internal static unsafe global::std.CharPointer* AdvanceCharPointer(
      [global::System.Runtime.InteropServices.In()]
        global::std.CharPointer* h,
      [global::System.Runtime.InteropServices.In()]
        int _Off)
    {
        *(char**)h += _Off;
        return h;
    }

    /// <summary>
    /// Same char-unit step as AdvanceCharPointer, for StringPointer handles.
    /// </summary>
    internal static unsafe global::std.StringPointer* AdvanceStringPointer(
      [global::System.Runtime.InteropServices.In()]
        global::std.StringPointer* h,
      [global::System.Runtime.InteropServices.In()]
        int _Off)
    {
        *(char**)h += _Off;
        return h;
    }

    /// <summary>
    /// Maps selected two-byte code values to single-byte values and returns every other input
    /// unchanged. Codes of 8993 and up keep only their low byte when they fall in 9008–9017,
    /// 9025–9050 or 9057–9082. Codes from 8481 to 8574 go through the table below, and anything
    /// else, including 8575–8992, is returned as is.
    /// </summary>
    internal static ushort ToAsciiSymbol(ushort code)
    {
        if (code >= 8993)
        {
            if ((9008 <= code && code <= 9017) ||
                (9025 <= code && code <= 9050) || 
                unchecked((ushort)(code + 56479)) <= 25)
            {
                // Example: 9008 is 0x2330, so the mask leaves 48.
                code = (ushort)(code & 255);
            }
        }
        else
        {
            if (code <= 8574)
            {
                // Codes below 8481 give a negative case value and fall to default, so they pass
                // through. Example: 8484 is case 3 and becomes 44, while 8482 has no case and
                // stays 8482.
                switch (code - 8481)
                {
                case 0:
                    code = 32;
                    break;
                case 3:
                    code = 44;
                    break;
                case 4:
                    code = 46;
                    break;
                case 6:
                    code = 58;
                    break;
                case 7:
                    code = 59;
                    break;
                case 8:
                    code = 63;
                    break;
                case 9:
                    code = 33;
                    break;
                case 13:
                    code = 96;
                    break;
                case 15:
                    code = 94;
                    break;
                case 16:
                    code = 126;
                    break;
                case 17:
                    code = 95;
                    break;
                case 30:
                    code = 47;
                    break;
                case 34:
                    code = 124;
                    break;
                case 38:
                    code = 39;
                    break;
                case 40:
                    code = 34;
                    break;
                case 41:
                    code = 40;
                    break;
                case 42:
                    code = 41;
                    break;
                case 45:
                    code = 91;
                    break;
                case 46:
                    code = 93;
                    break;
                case 47:
                    code = 123;
                    break;
                case 48:
                    code = 125;
                    break;
                case 59:
                    code = 43;
                    break;
                case 60:
                    code = 45;
                    break;
                case 64:
                    code = 61;
                    break;
                case 66:
                    code = 60;
                    break;
                case 67:
                    code = 62;
                    break;
                case 78:
                    code = 92;
                    break;
                case 79:
                    code = 36;
                    break;
                case 82:
                    code = 37;
                    break;
                case 83:
                    code = 35;
                    break;
                case 84:
                    code = 38;
                    break;
                case 85:
                    code = 42;
                    break;
                case 86:
                    code = 64;
                    break;
                default:
                    break;
                }
            }
        }
        return code;
    }

    /// <summary>
    /// Gives correct results only for codepoints from 65536 to 1114111; AppendCode calls it only
    /// when the value exceeds 65535. Example: 128512 gives (62976 &gt;&gt; 10) | 55296 = 55357.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U2)]
    internal static char HighSurrogate(uint codepoint)
    {
        // 55296 is 0xD800, the base of the high-surrogate range. 65536 is subtracted first, and
        // the bits above the low ten are ORed into it.
        return (char)((codepoint - 65536) >> 10 | 55296);
    }

    /// <summary>
    /// Keeps the low ten bits and ORs in 56320, the base of the low-surrogate range. Example:
    /// 128512 &amp; 1023 = 512, giving 56832. Together with HighSurrogate this yields the two
    /// UTF-16 units of one codepoint.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U2)]
    internal static char LowSurrogate(uint codepoint)
    {
        return (char)((int)(codepoint & 1023) | 56320);
    }

    /// <summary>
    /// Appends one decoded character to strout. A value whose high byte is zero is pushed as a
    /// single char. Otherwise the two bytes go to LookupSpecialSymbol when is_special_symbol is
    /// set, or to AppendJisChar when it is not. Passing code by pointer lets the second path
    /// rewrite the caller's value.
    /// </summary>
    internal static unsafe void AppendCode(
      [global::System.Runtime.InteropServices.In()]
        global::std.StringBuffer* strout,
      [global::System.Runtime.InteropServices.In()]
        [MarshalAs(UnmanagedType.U1)] bool is_special_symbol,
      [global::System.Runtime.InteropServices.In()]
        ushort* code)
    {
        ushort val = *code;
        // 65280 masks the high byte. For example, 65 has a zero high byte and is appended as char
        // 65.
        if ((val & 65280) != 0)
        {
            if (is_special_symbol)
            {
                // The high byte is passed first and the low byte second.
                uint _Ch = LookupSpecialSymbol((byte)(val >> 8), (byte)val);
                // A zero result appends nothing, so a symbol without a mapping is dropped.
                if (_Ch != 0)
                {
                    // Values above 65535 need a surrogate pair: 128512 is appended as 55357
                    // followed by 56832.
                    if (_Ch <= 65535)
                    {
                        PushBackChar(strout, (char)_Ch);
                    }
                    else
                    {
                        PushBackChar(strout, HighSurrogate(_Ch));
                        PushBackChar(strout, LowSurrogate(_Ch));
                    }
                }
            }
            else
            {
                // Both 8541 and 8509 are rewritten to 8508 before conversion. The new value is
                // written through the pointer, so the caller also sees 8508 afterwards.
                if (val == 8541 || val == 8509)
                {
                    *code = 8508;
                }
                AppendJisChar(strout, code);
            }
        }
        else
        {
            PushBackChar(strout, (char)val);
        }
    }

    /// <summary>
    /// Requests storage for _Newcap chars through GrowString, then restores the length and the
    /// terminator. The field read into _Oldcap is the length at offset 16; the capacity is at
    /// offset 20.
    /// </summary>
    internal static unsafe void ReserveString(
      [global::System.Runtime.InteropServices.In()]
        global::std.StringBuffer* h,
      [global::System.Runtime.InteropServices.In()]
        uint _Newcap)
    {
        char* r;
        uint _Size;
        uint _Oldcap;
        _Oldcap = *(uint*)((nint)h + 16);
        // A request below the current length does nothing, and so does a request equal to the
        // current capacity.
        if (_Oldcap <= _Newcap)
        {
            if (*(uint*)((nint)h + 20) != _Newcap)
            {
                _Size = _Oldcap;
                // Only when GrowString reports success is the saved length written back and a zero
                // char placed at that index. The data pointer is read again after the call because
                // it depends on the capacity at +20. Example: length 3, capacity 7 and a request
                // of 20 end with length 3 and char 3 set to 0.
                if (GrowString(h, _Newcap, true))
                {
                    *(uint*)((nint)h + 16) = _Size;
                    if (8 <= *(uint*)((nint)h + 20))
                    {
                        r = *(char**)h;
                    }
                    else
                    {
                        r = (char*)h;
                    }
                    *(short*)&r[_Size] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Empties a three-slot vector record: first element at +0, end of used elements at +4 and end
    /// of storage at +8. Nothing is allocated, and FreeStorage treats a null first slot as nothing
    /// to free.
    /// </summary>
    internal static unsafe global::std.VectorStorage* InitializeBuffer(
      [global::System.Runtime.InteropServices.Out()]
        global::std.VectorStorage* h)
    {
        *(uint*)h = 0;
        *(uint*)((nint)h + 4) = 0;
        *(uint*)((nint)h + 8) = 0;
        return h;
    }

    /// <summary>
    /// Frees through FreeStorage, which also resets the slots, so a released vector reads as empty.
    /// </summary>
    internal static unsafe void ReleaseBuffer(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h)
    {
        FreeStorage(h);
    }

    /// <summary>
    /// Counts the 4-byte elements in use as (+4 minus +0) &gt;&gt; 2. Example: first 0x1000 and
    /// last 0x1010 give 4. A never-allocated vector, with both slots 0, gives 0.
    /// </summary>
    internal static unsafe uint GetElementCount(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h)
    {
        return unchecked((uint)((*(int*)((nint)h + 4) - *(int*)h) >> 2));
    }

    /// <summary>
    /// Returns the address of element _Pos counted from the first slot. _Pos is not compared with
    /// the count, so callers must keep it below GetElementCount.
    /// </summary>
    internal static unsafe uint* GetElementAt(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h,
      [global::System.Runtime.InteropServices.In()]
        uint _Pos)
    {
        return *(uint**)h + _Pos;
    }

    /// <summary>
    /// Appends *_Val to the vector, calling ReserveElements first when the used end has reached the
    /// storage end.
    /// </summary>
    internal static unsafe void PushBackElement(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h,
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        uint* t;
        uint* _Last = *(uint**)((nint)h + 4);
        // When _Val points into this vector's own used elements, growing could move them. Its
        // index is therefore saved and the source is rebuilt from the new first slot after the
        // reserve. Example: if _Val is element 2, the copy is read from first + 2 after
        // reallocation.
        if (_Val < _Last && *(uint**)h <= _Val)
        {
            long _Idx = _Val - *(uint**)h;
            if (_Last == *(uint**)((nint)h + 8))
            {
                ReserveElements(h, 1);
            }
            uint* _Val_copy = *(uint**)h + _Idx;
            t = *(uint**)((nint)h + 4);
            // The store is guarded against a null end slot, but the end pointer moves by one
            // element either way.
            if (t != null)
            {
                *t = *_Val_copy;
            }
            *(uint**)((nint)h + 4) += 1;
        }
        else
        {
            if (_Last == *(uint**)((nint)h + 8))
            {
                ReserveElements(h, 1);
            }
            t = *(uint**)((nint)h + 4);
            if (t != null)
            {
                *t = *_Val;
            }
            *(uint**)((nint)h + 4) += 1;
        }
    }

    /// <summary>
    /// True when _Ptr lies in [first, last), the used elements; a pointer into spare capacity
    /// beyond last gives false. PushBackElement makes the same test inline.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsPointerInRange(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr)
    {
        return _Ptr < *(uint**)((nint)h + 4) && *(uint**)h <= _Ptr;
    }

    /// <summary>
    /// Calls ilw with the record, deletes the element block and then zeroes the three slots. The
    /// null check on the first slot makes a second call, or a call on a freshly initialised vector,
    /// do nothing.
    /// </summary>
    internal static unsafe void FreeStorage(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h)
    {
        if (*(uint**)h != null)
        {
            ilw((global::std._Container_base0*)h);
            delete((void*)*(uint**)h);
            *(uint*)h = 0;
            *(uint*)((nint)h + 4) = 0;
            *(uint*)((nint)h + 8) = 0;
        }
    }

    internal static unsafe void ClearRange(
      [global::System.Runtime.InteropServices.Out()]
        global::std.VectorStorage* h,
      [global::System.Runtime.InteropServices.Out()]
        uint* _First,
      [global::System.Runtime.InteropServices.Out()]
        uint* _Last)
    {
    }

    internal static unsafe global::std.AllocatorBase* GetAllocator(
      [global::System.Runtime.InteropServices.In()]
        global::std.AllocatorBase* h)
    {
        return h;
    }

    internal static unsafe global::std.VectorBase2* InitializeVector(
      [global::System.Runtime.InteropServices.Out()]
        global::std.VectorBase2* h,
      [global::System.Runtime.InteropServices.Out()]
        global::std.AllocatorBase* _Al)
    {
        *(uint*)h = 0;
        *(uint*)((nint)h + 4) = 0;
        *(uint*)((nint)h + 8) = 0;
        return h;
    }

    /// <summary>
    /// Returns r unchanged and never reads h.
    /// </summary>
    internal static unsafe global::std.Allocator* GetVectorBase(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorBase2* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.Allocator* r)
    {
        return r;
    }

    /// <summary>
    /// Counts the free 4-byte slots between the used end (+4) and the storage end (+8), not the
    /// total size. Example: last 0x1010 and end 0x1020 give 4.
    /// </summary>
    internal static unsafe uint GetElementCapacity(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h)
    {
        return unchecked((uint)((*(int*)((nint)h + 8) -
            *(int*)((nint)h + 4)) >> 2));
    }

    /// <summary>
    /// 1073741823 is the largest count whose byte size, count &lt;&lt; 2, still fits in a uint. The
    /// allocation helpers below reject anything larger.
    /// </summary>
    internal static unsafe uint GetMaxElementCount(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h)
    {
        return 1073741823;
    }

    internal static unsafe void InsertRange(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h,
      [global::System.Runtime.InteropServices.In()]
        uint* _First,
      [global::System.Runtime.InteropServices.In()]
        uint* _Last)
    {
    }

    /// <summary>
    /// Picks a new storage size, in elements, for a request of _Count. The current size is read as
    /// (+8 minus +0) &gt;&gt; 2, and the candidate is that size plus half of it.
    /// </summary>
    internal static unsafe uint GrowCapacity(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h,
      [global::System.Runtime.InteropServices.In()]
        uint _Count)
    {
        uint _Newsize;
        uint _Oldsize = unchecked((uint)((*(int*)((nint)h + 8) - *(int*)h) >> 2));
        uint _Masked = _Oldsize >> 1;
        uint _Minsize;
        // If adding half would pass 1073741823, the candidate becomes 0, so _Count alone decides.
        if (1073741823 - _Masked < _Oldsize)
        {
            _Minsize = 0;
        }
        else
        {
            _Minsize = _Oldsize + _Masked;
        }
        _Newsize = _Minsize;
        uint _Size;
        // The larger of the candidate and _Count wins. Example: a size of 10 gives a candidate of
        // 15, so a request of 12 yields 15 and a request of 20 yields 20. An empty vector yields
        // the request itself.
        if (_Minsize >= _Count)
        {
            _Size = _Newsize;
        }
        else
        {
            _Size = _Count;
        }
        _Newsize = _Size;
        return _Newsize;
    }

    internal static unsafe global::std.Allocator* GetAllocatorBase(
      [global::System.Runtime.InteropServices.In()]
        global::std.Allocator* h)
    {
        return h;
    }

    /// <summary>
    /// Releases the block with delete in one call; _Al and _Count are not read.
    /// </summary>
    internal static unsafe void DeallocateBlock(
      [global::System.Runtime.InteropServices.In()]
        global::std.Allocator* _Al,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint _Count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Same zeroed three-slot layout as InitializeBuffer, for a raw storage record.
    /// </summary>
    internal static unsafe global::std.RawVectorStorage* InitializeStorage(
      [global::System.Runtime.InteropServices.Out()]
        global::std.RawVectorStorage* h)
    {
        *(uint*)h = 0;
        *(uint*)((nint)h + 4) = 0;
        *(uint*)((nint)h + 8) = 0;
        return h;
    }

    /// <summary>
    /// Gives the total storage size in elements, measured from first (+0) to storage end (+8), so
    /// spare capacity is included. GrowCapacity uses the same formula.
    /// </summary>
    internal static unsafe uint GetSize(
      [global::System.Runtime.InteropServices.In()]
        global::std.VectorStorage* h)
    {
        return unchecked((uint)((*(int*)((nint)h + 8) - *(int*)h) >> 2));
    }

    /// <summary>
    /// Same single delete as DeallocateBlock; the count is ignored.
    /// </summary>
    internal static unsafe void DeallocateArray(
      [global::System.Runtime.InteropServices.In()]
        global::std.AllocatorBase* _Al,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint _Count)
    {
        delete((void*)_Ptr);
    }

    internal static unsafe uint* AllocateArray(
      global::std.Allocator* h,
      [global::System.Runtime.InteropServices.In()]
        uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            // A count above 1073741823 is rejected before the shift, so _Count << 2 cannot
            // overflow. That case and a null from @new both call iko and return null. Example: a
            // count of 5 requests 20 bytes.
            if (1073741823 < _Count || (_Ptr = (void*)@new(_Count << 2)) == null)
            {
                iko();
                return null;
            }
        }
        return (uint*)_Ptr;
    }

    internal static unsafe uint GetMaxAllocation(
      global::std.Allocator* h)
    {
        return 1073741823;
    }

    /// <summary>
    /// Same rules as AllocateArray, reached through an AllocatorBase: a count of 0 yields null, and
    /// an oversize or failed request calls iko.
    /// </summary>
    internal static unsafe uint* AllocateBlock(
      global::std.AllocatorBase* h,
      [global::System.Runtime.InteropServices.In()]
        uint _Count)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if (1073741823 < _Count || (_Ptr = (void*)@new(_Count << 2)) == null)
            {
                iko();
                return null;
            }
        }
        return (uint*)_Ptr;
    }

    internal static unsafe uint GetMaxAllocator(
      global::std.AllocatorBase* _Al)
    {
        return (uint)1073741823;
    }

    internal static unsafe uint GetMaxCount(
      global::std.AllocatorBase* h)
    {
        return 1073741823;
    }

    internal static unsafe uint* IdentityPointer(
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Copies *_Val into *_Ptr, and skips the copy without reading _Val when the target is null.
    /// ConstructElement, AssignElement, ConstructAt, AssignAt, StoreElement and ConstructCopy all
    /// perform this same copy.
    /// </summary>
    internal static unsafe void ConstructElement(
      global::std.Allocator* h,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_Val;
        }
    }

    internal static unsafe void AssignElement(
      global::std.Allocator* _Al,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_Val;
        }
    }

    /// <summary>
    /// Leaves the range as it is, because uint elements hold nothing to release.
    /// </summary>
    internal static unsafe void DestroyRange(
      [global::System.Runtime.InteropServices.In()]
        uint* _First,
      [global::System.Runtime.InteropServices.In()]
        uint* _Last,
      [global::System.Runtime.InteropServices.In()]
        global::std.Allocator* _Al)
    {
    }

    /// <summary>
    /// Copies whole uint elements from [_First, _Last) to _Ptr with memmove and returns the end of
    /// the destination range.
    /// </summary>
    internal static unsafe uint* CopyToBuffer(
      global::std.VectorStorage* h,
      [global::System.Runtime.InteropServices.In()]
        uint* _First,
      [global::System.Runtime.InteropServices.In()]
        uint* _Last,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr)
    {
        // Shifting right and then multiplying by 4 rounds the byte span down to whole elements, so
        // a 14-byte span copies 12 bytes. For aligned pointers the result equals the span.
        uint count = unchecked((uint)((nint)_Last - (nint)_First) >> 2) * 4;
        return (uint*)((nint)memmove((void*)_Ptr, (void*)_First, count) + (int)count);
    }

    /// <summary>
    /// Same rules as AllocateArray; _Hint is not read.
    /// </summary>
    internal static unsafe uint* AllocateUnits(
      [global::System.Runtime.InteropServices.In()]
        uint _Count,
      [global::System.Runtime.InteropServices.In()]
        uint* _Hint)
    {
        void* _Ptr = null;
        if (_Count != 0)
        {
            if ((uint)1073741823 < _Count || (_Ptr = (void*)@new(_Count << 2)) == null)
            {
                iko();
                return null;
            }
        }
        return (uint*)_Ptr;
    }

    internal static unsafe uint* ForwardPointer(
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void ConstructAt(
      global::std.AllocatorBase* _Al,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_Val;
        }
    }

    internal static unsafe void AssignAt(
      [global::System.Runtime.InteropServices.In()]
        global::std.AllocatorBase* _Al,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_Val;
        }
    }

    internal static unsafe global::std._Scalar_ptr_iterator_tag GetScalarIteratorTag(
      [global::System.Runtime.InteropServices.Out()]
        uint* _First,
      [global::System.Runtime.InteropServices.Out()]
        uint* _Last)
    {
        global::std._Scalar_ptr_iterator_tag retval = 
            default(global::std._Scalar_ptr_iterator_tag);
        return retval;
    }

    /// <summary>
    /// Does nothing; the scalar tag only selects this variant, and the elements need no teardown.
    /// </summary>
    internal static unsafe void DestroyScalarRange(
      [global::System.Runtime.InteropServices.In()]
        uint* _First,
      [global::System.Runtime.InteropServices.In()]
        uint* _Last,
      [global::System.Runtime.InteropServices.In()]
        global::std.Allocator* _Al,
      [global::System.Runtime.InteropServices.In()]
        global::std._Scalar_ptr_iterator_tag _Tag)
    {
    }

    /// <summary>
    /// Same whole-element memmove as CopyToBuffer; _Al is not read.
    /// </summary>
    internal static unsafe uint* CopyArrayData(
      [global::System.Runtime.InteropServices.In()]
        uint* _First,
      [global::System.Runtime.InteropServices.In()]
        uint* _Last,
      [global::System.Runtime.InteropServices.In()]
        uint* _Dest,
        global::std.Allocator* _Al)
    {
        uint count = unchecked((uint)((nint)_Last - (nint)_First) >> 2) * 4;
        return (uint*)((nint)memmove((void*)_Dest, (void*)_First, count) + (int)count);
    }

    internal static unsafe void StoreElement(
      [global::System.Runtime.InteropServices.In()]
        global::std.AllocatorBase* _Al,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_Val;
        }
    }

    internal static unsafe void ConstructCopy(
      [global::System.Runtime.InteropServices.In()]
        global::std.AllocatorBase* _Al,
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint* _Val)
    {
        if (_Ptr != null)
        {
            *_Ptr = *_Val;
        }
    }

    internal static unsafe uint* GetSourcePointer(
      [global::System.Runtime.InteropServices.In()]
        uint* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Same whole-element memmove as CopyToBuffer, returning the end of the destination range.
    /// </summary>
    internal static unsafe uint* CopyRangeTo(
          [global::System.Runtime.InteropServices.In()]
        uint* _First,
          [global::System.Runtime.InteropServices.In()]
        uint* _Last,
          [global::System.Runtime.InteropServices.In()]
        uint* _Dest,
        global::std.Allocator* _Al)
    {
        uint count = unchecked((uint)((nint)_Last - (nint)_First) >> 2) * 4;
        return (uint*)((nint)memmove((void*)_Dest, (void*)_First, count) + (int)count);
    }

    /// <summary>
    /// Stores _Src into *_Dest and returns _Dest so the call can be chained.
    /// </summary>
    internal static unsafe uint** AssignPointer(
          [global::System.Runtime.InteropServices.Out()]
        uint** _Dest,
          [global::System.Runtime.InteropServices.In()]
        uint* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    /// <summary>
    /// Ignores _Ptr and returns null.
    /// </summary>
    internal static unsafe uint* NullPointer(
      [global::System.Runtime.InteropServices.In()]
        uint* _Ptr)
    {
        uint* retval = default(uint*);
        return retval;
    }

    /// <summary>
    /// Same whole-element memmove as CopyToBuffer; the allocator, hint and tag arguments are not
    /// read.
    /// </summary>
    internal static unsafe uint* CopyScalarRange(
          [global::System.Runtime.InteropServices.In()]
        uint* _First,
          [global::System.Runtime.InteropServices.In()]
        uint* _Last,
          [global::System.Runtime.InteropServices.In()]
        uint* _Dest,
          [global::System.Runtime.InteropServices.In()]
        global::std.Allocator* _Al,
          [global::System.Runtime.InteropServices.In()]
        uint* _Hint,
        global::std._Scalar_ptr_iterator_tag _Tag)
    {
        uint count = unchecked((uint)((nint)_Last - (nint)_First) >> 2) * 4;
        return (uint*)((nint)memmove((void*)_Dest, (void*)_First, count) + (int)count);
    }

    /// <summary>
    /// Delegates to AppendRepeated with a count of 1 and returns the same buffer.
    /// </summary>
    internal static unsafe global::std.StringBuffer* AppendChar(
          [global::System.Runtime.InteropServices.Out()]
        global::std.StringBuffer* h,
        [MarshalAs(UnmanagedType.U2)] char _Ch)
    {
        return AppendRepeated(h, 1u, _Ch);
    }

    /// <summary>
    /// Reinterprets the database exception as an EPGParserException and throws it through
    /// ThrowParserException, so both share the parser's throw path. The cast requires the record to
    /// begin with the EPGParserException layout.
    /// </summary>
    internal static unsafe void ThrowDatabaseError(
      [global::System.Runtime.InteropServices.In()]
        global::DBException* h)
    {
        ThrowParserException((global::EPGParserException*)h);
    }

    /// <summary>
    /// Same throw path as ThrowDatabaseError, for zlib failures.
    /// </summary>
    internal static unsafe void ThrowZlibError(
      [global::System.Runtime.InteropServices.In()]
        global::ZlibException* h)
    {
        ThrowParserException((global::EPGParserException*)h);
    }

    /// <summary>
    /// Tidies the record as a narrow string, with arguments true and 0.
    /// </summary>
    internal static unsafe void DisposeStream(
      [global::System.Runtime.InteropServices.Out()]
        global::std.NodePointer* h)
    {
        TidyNarrowString((global::std.DeferredBase*)h, true, 0u);
    }

    /// <summary>
    /// Packs three 32-bit slots: the statement at +0, the address of the caller's string pointer at
    /// +4 and the stream at +8. Only addresses are stored, so the statement, the string pointer and
    /// the stream must outlive the binding.
    /// </summary>
    internal static unsafe global::g.__l197.StatementBinding* InitStatementBinding(
      [global::System.Runtime.InteropServices.Out()]
        global::g.__l197.StatementBinding* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStatement* __pStat,
      [global::System.Runtime.InteropServices.In()]
        char** __str,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStream* __sqlstream)
    {
        *(global::std.SqlStatement**)h = __pStat;
        *(char***)((nint)h + 4) = __str;
        *(global::std.SqlStream**)((nint)h + 8) = __sqlstream;
        return h;
    }

    /// <summary>
    /// Same layout with the address of a 64-bit value at +4. The value is not copied now; it is
    /// reached later through that address.
    /// </summary>
    internal static unsafe global::g.__l203.Int64Binding* InitInt64Binding(
      [global::System.Runtime.InteropServices.Out()]
        global::g.__l203.Int64Binding* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStatement* __pStat,
      [global::System.Runtime.InteropServices.In()]
        long* __i64,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStream* __sqlstream)
    {
        *(global::std.SqlStatement**)h = __pStat;
        *(long**)((nint)h + 4) = __i64;
        *(global::std.SqlStream**)((nint)h + 8) = __sqlstream;
        return h;
    }

    /// <summary>
    /// Works on the sub-object at byte offset 80 of the stream: DestroyStringBuf runs first, then
    /// ilt on the same address treated as a stream buffer base.
    /// </summary>
    internal static unsafe void ResetSqlStream(
      [global::System.Runtime.InteropServices.Out()]
        global::std.SqlStream* h)
    {
        global::std.SqlStream* p = (global::std.SqlStream*)((nint)h + 80);
        DestroyStringBuf(p);
        ilt((global::std.StreamBufferBase*)p);
    }

    /// <summary>
    /// Same three-slot layout as InitStatementBinding.
    /// </summary>
    internal static unsafe global::f.__l165.VariantBinding* InitVariantBinding(
      [global::System.Runtime.InteropServices.Out()]
        global::f.__l165.VariantBinding* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStatement* __pStat,
      [global::System.Runtime.InteropServices.In()]
        char** __str,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStream* __sqlstream)
    {
        *(global::std.SqlStatement**)h = __pStat;
        *(char***)((nint)h + 4) = __str;
        *(global::std.SqlStream**)((nint)h + 8) = __sqlstream;
        return h;
    }

    /// <summary>
    /// Same three-slot layout as InitInt64Binding.
    /// </summary>
    internal static unsafe global::f.__l171.VariantInt64Binding* InitVariantInt64Binding(
      [global::System.Runtime.InteropServices.Out()]
        global::f.__l171.VariantInt64Binding* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStatement* __pStat,
      [global::System.Runtime.InteropServices.In()]
        long* __i64,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStream* __sqlstream)
    {
        *(global::std.SqlStatement**)h = __pStat;
        *(long**)((nint)h + 4) = __i64;
        *(global::std.SqlStream**)((nint)h + 8) = __sqlstream;
        return h;
    }

    /// <summary>
    /// Same three-slot layout as InitStatementBinding.
    /// </summary>
    internal static unsafe global::i.__l154.CursorBinding* InitCursorBinding(
      [global::System.Runtime.InteropServices.Out()]
        global::i.__l154.CursorBinding* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStatement* __pStat,
      [global::System.Runtime.InteropServices.In()]
        char** __str,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStream* __sqlstream)
    {
        *(global::std.SqlStatement**)h = __pStat;
        *(char***)((nint)h + 4) = __str;
        *(global::std.SqlStream**)((nint)h + 8) = __sqlstream;
        return h;
    }

    /// <summary>
    /// Same three-slot layout as InitInt64Binding.
    /// </summary>
    internal static unsafe global::i.__l160.CursorInt64Binding* InitCursorInt64Binding(
      [global::System.Runtime.InteropServices.Out()]
        global::i.__l160.CursorInt64Binding* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStatement* __pStat,
      [global::System.Runtime.InteropServices.In()]
        long* __i64,
      [global::System.Runtime.InteropServices.In()]
        global::std.SqlStream* __sqlstream)
    {
        *(global::std.SqlStatement**)h = __pStat;
        *(long**)((nint)h + 4) = __i64;
        *(global::std.SqlStream**)((nint)h + 8) = __sqlstream;
        return h;
    }

    /// <summary>
    /// pdbobj arrives untyped and is cast to CObrinixDBWrapper, so callers must pass that object.
    /// The option passed on is always false here.
    /// </summary>
    internal static unsafe int ParseEPGMayThrow(
      void* pdbobj,
      byte* epg_data,
      uint epg_data_len,
      char* pdatainfo,
      global::ParseEPGTestSummary_t* ptestinfo)
    {
        bool? option = false;
        // Reorders the arguments so the data buffer and its length come first and the wrapper
        // third; the parser's return value is passed back unchanged.
        return ParseEPGThrowError(epg_data, epg_data_len, (global::Obrinix.Data.ObrinixDBWrapper.CObrinixDBWrapper*)pdbobj,
            pdatainfo, ptestinfo, option);
    }

    /// <summary>
    /// Treats h as uninitialised. Length and capacity are zeroed first so the tidy call sees an
    /// empty inline string, and then AssignWideChars copies the _Count chars at _Ptr into it.
    /// </summary>
    internal static unsafe global::std.StringBuffer* AssignChars(
      [global::System.Runtime.InteropServices.Out()]
        global::std.StringBuffer* h,
      [global::System.Runtime.InteropServices.In()]
        char* _Ptr,
      [global::System.Runtime.InteropServices.In()]
        uint _Count)
    {
        *(uint*)((nint)h + 16) = 0;
        *(uint*)((nint)h + 20) = 0;
        TidyWideString(h, false, 0);
        AssignWideChars(h, _Ptr, _Count);
        return h;
    }

    /// <summary>
    /// Counts chars up to the first zero and assigns that many; the terminator is not included.
    /// </summary>
    internal static unsafe global::std.StringBuffer* AssignCString(
      [global::System.Runtime.InteropServices.Out()]
        global::std.StringBuffer* h,
      [global::System.Runtime.InteropServices.In()]
        char* _Ptr)
    {
        char* _Ptr2;
        uint _Count;
        // An empty string gives a count of 0 without entering the loop, which would otherwise step
        // past the first char before testing.
        if (*_Ptr == 0)
        {
            _Count = 0;
        }
        else
        {
            _Ptr2 = _Ptr;
            do
            {
                _Ptr2 = (char*)((nint)_Ptr2 + 2);
            } while (*(short*)_Ptr2 != 0);
            // Halves the byte span to get chars: for "abc" the scan stops 6 bytes on, giving 3.
            _Count = unchecked((uint)((nint)_Ptr2 - (nint)_Ptr) >> 1);
        }
        return (global::std.StringBuffer*)AssignWideChars(h, _Ptr, _Count);
    }

    /// <summary>
    /// Copies the record's first slot into r and returns r. The readers below differ only in record
    /// type and in whether the slot is read as a pointer or as a uint.
    /// </summary>
    internal static unsafe global::std.IteratorTarget* ReadIteratorValue(global::std.ContentRecordLr* h, 
        global::std.IteratorTarget* r)
    {
        *(byte**)r = *(byte**)h;
        return r;
    }

    internal static unsafe global::std.ValueTarget* ReadValueIndex(global::std.ValueSource* h,
        global::std.ValueTarget* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    /// <summary>
    /// Reads the second slot, at +4, instead of the first.
    /// </summary>
    internal static unsafe global::std.ValueTarget* ReadSecondValue(global::std.ValueSource* h,
        global::std.ValueTarget* r)
    {
        *(uint*)r = *(uint*)((nint)h + 4);
        return r;
    }

    internal static unsafe byte* GetBufferPointer(global::std.BufferHandle* h)
    {
        return *(byte**)h;
    }

    internal static unsafe global::std.RangeTagMh* GetMutableIterator(global::std.ShortEventTraits* h,
        global::std.RangeTagMh* r)
    {
        *(byte**)r = *(byte**)h;
        return r;
    }

    /// <summary>
    /// Empty when the first two pointer slots are equal, that is, when the range's start equals its
    /// end.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsEmpty(global::std.ShortEventTraits* h)
    {
        return *(byte**)h == *(byte**)((nint)h + 4);
    }

    internal static unsafe global::std.ComponentPointerCell* GetBeginIterator(global::std.ComponentTraits* h,
        global::std.ComponentPointerCell* r)
    {
        *(byte**)r = *(byte**)h;
        return r;
    }

    internal static unsafe global::std.AudioComponentPointerCell* GetLinkIterator(global::std.AudioComponentTraits* h,
        global::std.AudioComponentPointerCell* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    internal static unsafe global::std.ContentPointerCell* GetCursorIterator(global::std.ContentTraits* h,
        global::std.ContentPointerCell* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    internal static unsafe global::std.EventGroupPointerCell* GetIteratorPosition(global::std.EventGroupTraits* h,
        global::std.EventGroupPointerCell* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    /// <summary>
    /// Same equality test as IsEmpty, reading both slots as uint.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsIteratorEmpty(global::std.EventGroupTraits* h)
    {
        return *(uint*)h == *(uint*)((nint)h + 4);
    }

    internal static unsafe global::std.ExtendedEventPointerCell* GetTailIterator(global::std.ExtendedEventTraits* h,
        global::std.ExtendedEventPointerCell* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    internal static unsafe global::std.LdtLinkagePointerCell* GetHeadIterator(global::std.LdtLinkageTraits* h,
        global::std.LdtLinkagePointerCell* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    internal static unsafe global::std.RangeTagMx* GetSliceIterator(global::std.SeriesTraits* h,
        global::std.RangeTagMx* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    internal static unsafe global::std.ParentalRatingPointerCell* GetRangeIterator(global::std.ParentalRatingTraits* h,
        global::std.ParentalRatingPointerCell* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    /// <summary>
    /// Same empty three-slot layout as InitializeBuffer, for a vector of tag_header_t pointers.
    /// </summary>
    internal static unsafe global::std.TagVector* InitTagVector(
      [global::System.Runtime.InteropServices.Out()]
        global::std.TagVector* h)
    {
        *(uint*)h = 0;
        *(uint*)((nint)h + 4) = 0;
        *(uint*)((nint)h + 8) = 0;
        return h;
    }

    /// <summary>
    /// Frees the tag storage through FreeTagStorage.
    /// </summary>
    internal static unsafe void DestroyTagVector(
      [global::System.Runtime.InteropServices.In()]
        global::std.TagVector* h)
    {
        FreeTagStorage(h);
    }

    internal static unsafe global::std.TagIterator* GetTagBegin(global::std.TagVector* h,
        global::std.TagIterator* r)
    {
        *(uint*)r = *(uint*)h;
        return r;
    }

    /// <summary>
    /// Reads +4, the end of the used slots, where GetTagBegin reads +0.
    /// </summary>
    internal static unsafe global::std.TagIterator* GetTagEnd(global::std.TagVector* h,
        global::std.TagIterator* r)
    {
        *(uint*)r = *(uint*)((nint)h + 4);
        return r;
    }

    /// <summary>
    /// Counts elements the same way as GetElementCount; the tag pointers are 4-byte slots too.
    /// </summary>
    internal static unsafe uint GetTagCount(
      [global::System.Runtime.InteropServices.In()]
        global::std.TagVector* h)
    {
        return unchecked((uint)((*(int*)((nint)h + 4) - *(int*)h) >> 2));
    }

    /// <summary>
    /// Returns the address of slot _Pos, with no check against the count.
    /// </summary>
    internal static unsafe global::SiTables.tag_header_t** GetTagAt(
      [global::System.Runtime.InteropServices.In()]
        global::std.TagVector* h,
      [global::System.Runtime.InteropServices.In()]
        uint _Pos)
    {
        return *(global::SiTables.tag_header_t***)h + _Pos;
    }

    /// <summary>
    /// Appends *_Val with the same aliasing handling as PushBackElement. If _Val lies inside the
    /// vector, its index is kept across ReserveTags and the source is rebuilt from the new first
    /// slot.
    /// </summary>
    internal static unsafe void InsertTag(
      [global::System.Runtime.InteropServices.In()]
        global::std.TagVector* h,
      [global::System.Runtime.InteropServices.In()]
        global::SiTables.tag_header_t** _Val)
    {
        global::SiTables.tag_header_t** _Tmp;
        global::SiTables.tag_header_t** _Last = *(global::SiTables.tag_header_t***)((nint)h + 4);
        if (_Val < _Last && *(global::SiTables.tag_header_t***)h <= _Val)
        {
            long _Idx = _Val - *(global::SiTables.tag_header_t***)h;
            if (_Last == *(global::SiTables.tag_header_t***)((nint)h + 8))
            {
                ReserveTags(h, 1);
            }
            global::SiTables.tag_header_t** _Val_copy = *(global::SiTables.tag_header_t***)h + _Idx;
            _Tmp = *(global::SiTables.tag_header_t***)((nint)h + 4);
            if (_Tmp != null)
            {
                *_Tmp = *_Val_copy;
            }
            *(global::SiTables.tag_header_t***)((nint)h + 4) += 1;
        }
        else
        {
            if (_Last == *(global::SiTables.tag_header_t***)((nint)h + 8))
            {
                ReserveTags(h, 1);
            }
            _Tmp = *(global::SiTables.tag_header_t***)((nint)h + 4);
            if (_Tmp != null)
            {
                *_Tmp = *_Val;
            }
            *(global::SiTables.tag_header_t***)((nint)h + 4) += 1;
        }
    }

    /// <summary>
    /// Clears both slots, then stores the head node returned by AllocateHeadNode in the first; the
    /// second slot stays 0.
    /// </summary>
    internal static unsafe global::std.CollectionHolder* InitCollection(
      [global::System.Runtime.InteropServices.Out()]
        global::std.CollectionHolder* h)
    {
        *(uint*)h = 0;
        *(uint*)((nint)h + 4) = 0;
        *(uint*)h = (uint)AllocateHeadNode((global::std.NodeOwner*)h);
        return h;
    }

    /// <summary>
    /// Hands _Newstr to SetString on the string holder at byte offset 4 of the stream.
    /// </summary>
    internal static unsafe void AssignNewString(
      [global::System.Runtime.InteropServices.Out()]
        global::std.SqlStream* h,
      [global::System.Runtime.InteropServices.In()]
        global::std.StringBuffer* _Newstr)
    {
        SetString((global::std.StringHolder*)((nint)h + 4), _Newstr);
    }
}
