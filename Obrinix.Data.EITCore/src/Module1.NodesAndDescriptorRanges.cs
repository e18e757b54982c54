/*
 * Pointer-level helpers for node containers and for arrays of fixed-size descriptor records. The
 * node helpers pass pointers through unchanged, make guarded slot writes that release the slot if
 * the write throws, copy byte-counted ranges with memmove, allocate with a ceiling that keeps the
 * byte size inside a uint, and report fixed maximum counts. Each descriptor record type has its
 * own group of iterator helpers: distance, advance, rotate and range copy. Each group uses one
 * fixed record size (16, 20, 32, 40, 44, 48, 60 or 64 bytes) to turn byte offsets into element
 * counts. The short event and component rotations shown use an in-place GCD cycle rotation built
 * on the type's swap helper.
 */
using System;
using Obrinix.Common;

partial class Module1
{
    /// <summary>
    /// Reinterprets the map-node allocator as a MapPoolAllocator and passes every argument to
    /// ConstructPooledNode, so the node at _Ptr is built by the same routine that
    /// ConstructNodeAtAbx calls directly.
    /// </summary>
    internal static unsafe void ConstructNodeAt(std.MapNodeAllocator* _Al, std.AabHandle* _Ptr, std.piecewise_construct_t* _Pc, std.TxAllocator* _Args1, std.GjTag* _Args2)
    {
        ConstructPooledNode((std.MapPoolAllocator*)_Al, _Ptr, _Pc, _Args1, _Args2);
    }

    /// <summary>
    /// Returns its argument unchanged, so the caller's node pointer flows through as is.
    /// </summary>
    internal static unsafe std.AabHandle* ForwardNodePointer(std.AabHandle* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignLongWithCleanup(std.LongAllocator* _Al, long* _Ptr, long* _Val)
    {
        long* _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            // _Done is still false only when the assignment threw, for example on a faulting read
            // of *_Val; the slot is released and the exception keeps propagating after the finally
            // block.
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Has an empty body, so the range at _Ptr and the allocator are left exactly as they were.
    /// </summary>
    internal static unsafe void DestroyElementRange(std.PackedKeyAllocator* _Al, std.PackedHandle* _Ptr)
    {
    }

    /// <summary>
    /// Reinterprets the tree as a LinkNodeList and lets CreateLinkNode build and return a node from
    /// the value at _Val.
    /// </summary>
    internal static unsafe std.LinkNode* CreateNodeFromValue(std.NodeTreeBase* _Tree, std._Nil _Unused, long* _Val)
    {
        return CreateLinkNode((std.LinkNodeList*)_Tree, _Val);
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal static unsafe std.TreeHandle* ForwardWordPointer(std.TreeHandle* _Arg)
    {
        return _Arg;
    }

    internal static unsafe si.tag_header_t** ForwardTagHeaderPointer(si.tag_header_t** _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Copies [_First, _Last) to _Dest with memmove, which tolerates overlapping ranges, and
    /// returns the address just past the last element written. The byte count is the distance
    /// rounded down to whole 4-byte elements: a 12-byte span gives 3 elements and 12 bytes, so the
    /// result is _Dest + 12. An empty range copies nothing and returns _Dest.
    /// </summary>
    internal static unsafe si.tag_header_t** CopyTagHeaderRange2(si.tag_header_t** _First, si.tag_header_t** _Last, si.tag_header_t** _Dest, std.TagHeaderAllocator* _Al)
    {
        uint _Bytes = (uint)(int)(((nint)_Last - (nint)_First >> 2) * 4);
        return (si.tag_header_t**)((nint)memmove(_Dest, _First, _Bytes) + (int)_Bytes);
    }

    /// <summary>
    /// Stores _Src into the pointer slot at _Dest and returns _Dest so the call can be chained.
    /// </summary>
    internal static unsafe si.tag_header_t*** AssignTagHeaderPointer(si.tag_header_t*** _Dest, si.tag_header_t** _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    /// <summary>
    /// Empty body; the slot at _Ptr is not touched.
    /// </summary>
    internal static unsafe void DestroyNodePointerSlot(std.YpAllocator* _Al, std.ValueNode** _Ptr)
    {
    }

    /// <summary>
    /// Empty body; the slot at _Ptr is not touched.
    /// </summary>
    internal static unsafe void DestroyNodeLinkSlot(std.AllocatorHandle* _Al, std.ExtendedNode** _Ptr)
    {
    }

    /// <summary>
    /// Empty body; the slot at _Ptr is not touched.
    /// </summary>
    internal static unsafe void DestroyNodeRefSlot(std.ZnAllocator* _Al, std.LinkNode** _Ptr)
    {
    }

    internal static unsafe long* ForwardLongPointer(long* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Same memmove copy as CopyTagHeaderRange2 with 8-byte elements: a 24-byte span gives 3
    /// elements and 24 bytes, and the result is _Dest + 3 elements. Overlapping source and
    /// destination are handled by memmove.
    /// </summary>
    internal static unsafe long* CopyLongRange2(long* _First, long* _Last, long* _Dest, std.LongPoolAllocator* _Al)
    {
        uint _Bytes = (uint)(int)(((nint)_Last - (nint)_First >> 3) * 8);
        return (long*)((nint)memmove(_Dest, _First, _Bytes) + (int)_Bytes);
    }

    /// <summary>
    /// Stores _Src into the slot at _Dest and returns _Dest for chaining.
    /// </summary>
    internal static unsafe long** AssignLongPointer(long** _Dest, long* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    /// <summary>
    /// Hands the block to DisposeDeferred as a DeferredBase with true and 0. Unlike
    /// ReleaseWordBlockAndFree, it never frees the block's own storage.
    /// </summary>
    internal static unsafe void ReleaseWordBlock(std.AllocatorHandle* _Al, std.NodePointer* _Ptr)
    {
        DisposeDeferred((std.DeferredBase*)_Ptr, true, 0u);
    }

    /// <summary>
    /// Empty body; the long at _Ptr keeps its value.
    /// </summary>
    internal static unsafe void DestroyLongSlot(std.ZnAllocator* _Al, long* _Ptr)
    {
    }

    internal static unsafe void AssignNodePointerWithCleanup(std.YpAllocator* _Al, std.ValueNode** _Ptr, std.ValueNode** _Val)
    {
        std.ValueNode** _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    internal static unsafe void AssignNodeLinkWithCleanup(std.AllocatorHandle* _Al, std.ExtendedNode** _Ptr, std.ExtendedNode** _Val)
    {
        std.ExtendedNode** _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Guarded write of a LinkNode pointer, following the same null and failure rules as the other
    /// cleanup assignments.
    /// </summary>
    internal static unsafe void AssignNodeRefWithCleanup(std.ZnAllocator* _Al, std.LinkNode** _Ptr, std.LinkNode** _Val)
    {
        std.LinkNode** _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Tags the range as non-scalar and passes it to CopyPackedRange with a null extra pointer.
    /// Returns the end position that CopyPackedRange reports. CopyElementRangeAlt does exactly the
    /// same.
    /// </summary>
    internal static unsafe std.PackedHandle* CopyElementRange(std.PackedHandle* _First, std.PackedHandle* _Last, std.PackedHandle* _Dest, std.PackedKeyAllocator* _Al)
    {
        std._Nonscalar_ptr_iterator_tag _Cat = new std._Nonscalar_ptr_iterator_tag();
        return CopyPackedRange(_First, _Last, _Dest, _Al, null, _Cat);
    }

    internal static unsafe std.SetNode** ForwardElementPointer(std.SetNode** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Guarded write of a SetNode pointer. Nothing is written when _Ptr is null, and a failed write
    /// releases the slot.
    /// </summary>
    internal static unsafe void AssignElementPointerWithCleanup(std.SetNodeAllocator* _Al, std.SetNode** _Ptr, std.SetNode** _Val)
    {
        std.SetNode** _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Empty body; the slot is left as is.
    /// </summary>
    internal static unsafe void DestroyElementPointerSlot(std.SetNodeAllocator* _Al, std.SetNode** _Ptr)
    {
    }

    /// <summary>
    /// Empty body; the node at _Ptr is left as is.
    /// </summary>
    internal static unsafe void DestroyNodeSlot(std.MapNodeAllocator* _Al, std.AabHandle* _Ptr)
    {
    }

    internal static unsafe std.MapNode** ForwardDescriptorPointer(std.MapNode** _Val)
    {
        return _Val;
    }

    internal static unsafe void AssignDescriptorPointerWithCleanup(std.MapNodeAllocator* _Al, std.MapNode** _Ptr, std.MapNode** _Val)
    {
        std.MapNode** _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Empty body; the slot is left as is.
    /// </summary>
    internal static unsafe void DestroyDescriptorPointerSlot(std.MapNodeAllocator* _Al, std.MapNode** _Ptr)
    {
    }

    /// <summary>
    /// Allocates raw storage for _Count set nodes of 28 bytes each. A zero count allocates nothing
    /// and returns null without calling iko(). Callers must treat null as either an empty request
    /// or a failure.
    /// </summary>
    internal static unsafe std.SetNode* AllocateElements(uint _Count, std.SetNode* _Hint)
    {
        void* _Mem = null;
        if (_Count != 0u)
        {
            // 153391689 is the largest count whose byte size fits a uint: 153391689 * 28 =
            // 4,294,967,292, while 153391690 * 28 = 4,294,967,320 would wrap past 4,294,967,295
            // and request a far smaller block than needed.
            if (153391689u < _Count)
            {
                iko();
                return null;
            }
            // The check above keeps this product from overflowing. A null result from @new goes
            // through the same iko() and null path.
            _Mem = @new(_Count * 28u);
            if (_Mem == null)
            {
                iko();
                return null;
            }
        }
        return (std.SetNode*)_Mem;
    }

    internal static unsafe std.MapNode* AllocateDescriptors(uint _Count, std.MapNode* _Hint)
    {
        void* _Mem = null;
        if (_Count != 0u)
        {
            // 178956970 * 24 = 4,294,967,280 still fits a uint, but one more element gives
            // 4,294,967,304, which would wrap.
            if (178956970u < _Count)
            {
                iko();
                return null;
            }
            _Mem = @new(_Count * 24u);
            if (_Mem == null)
            {
                iko();
                return null;
            }
        }
        return (std.MapNode*)_Mem;
    }

    /// <summary>
    /// Runs DisposeDeferred on the object, then frees its storage only when bit 0 of _Flags is set.
    /// With _Flags = 0, the object is torn down and its memory kept. It returns _Self either way;
    /// after a free, that address no longer refers to live memory.
    /// </summary>
    internal static unsafe void* ReleaseWordBlockAndFree(std.NodePointer* _Self, uint _Flags)
    {
        DisposeDeferred((std.DeferredBase*)_Self, true, 0u);
        if ((_Flags & 1u) != 0u)
            @delete(_Self);
        return _Self;
    }

    /// <summary>
    /// Returns the fixed ceiling 153391689, the same count that AllocateElements accepts at most
    /// for 28-byte nodes.
    /// </summary>
    internal static unsafe uint MaxNodeCountXl(std.SizedListBase* _Self)
    {
        return 153391689u;
    }

    /// <summary>
    /// Returns the fixed ceiling 97612893 whatever map is passed.
    /// </summary>
    internal static unsafe uint MaxNodeCountXp(std.TreeMap* _Self)
    {
        return 97612893u;
    }

    /// <summary>
    /// Initializes the object in place as a list header through InitListHeader and returns the same
    /// pointer so the call can be chained.
    /// </summary>
    internal static unsafe std.ArgPointerB* ResetXq(std.ArgPointerB* _Self)
    {
        InitListHeader((std.ListHeader*)_Self);
        return _Self;
    }

    /// <summary>
    /// Fixed ceiling 153391689, matching the limit in AllocateElements.
    /// </summary>
    internal static unsafe uint MaxNodeCountXt(std.SetBase* _Self)
    {
        return 153391689u;
    }

    /// <summary>
    /// Fixed ceiling 178956970, matching the limit in AllocateDescriptors for 24-byte nodes.
    /// </summary>
    internal static unsafe uint MaxNodeCountXu(std.MapBase* _Self)
    {
        return 178956970u;
    }

    /// <summary>
    /// Initializes the object in place through InitZyHandle and returns the same pointer.
    /// </summary>
    internal static unsafe std.ArgPointerA* ResetYo(std.ArgPointerA* _Self)
    {
        InitZyHandle((std.ZyHandle*)_Self);
        return _Self;
    }

    /// <summary>
    /// Initializes the object in place through InitTreeHeaderAaa and returns the same pointer.
    /// </summary>
    internal static unsafe std.ArgPointerC* ResetYx(std.ArgPointerC* _Self)
    {
        InitTreeHeaderAaa((std.TreeHeaderAaa*)_Self);
        return _Self;
    }

    /// <summary>
    /// Initializes the object in place through InitTreeHeaderAac and returns the same pointer.
    /// </summary>
    internal static unsafe std.ArgPointerD* ResetZb(std.ArgPointerD* _Self)
    {
        InitTreeHeaderAac((std.TreeHeaderAac*)_Self);
        return _Self;
    }

    /// <summary>
    /// Frees the pointer stored in the first word of _Self, not _Self itself. The holder still
    /// contains the freed address afterwards.
    /// </summary>
    internal static unsafe void FreeZaHandle(std.OwnedPointer* _Self)
    {
        @delete(*(void**)_Self);
    }

    /// <summary>
    /// Frees the pointer held in the first word of the allocator object; the object itself stays
    /// allocated.
    /// </summary>
    internal static unsafe void FreeAbkHandle(std.SetAllocator* _Self)
    {
        @delete(*(void**)_Self);
    }

    /// <summary>
    /// Fixed ceiling 153391689.
    /// </summary>
    internal static unsafe uint MaxNodeCountAat(std.AatAllocator* _Self)
    {
        return 153391689u;
    }

    /// <summary>
    /// Fixed ceiling 97612893.
    /// </summary>
    internal static unsafe uint MaxSizeAau(std.NodePointerAllocator* _Self)
    {
        return 97612893u;
    }

    /// <summary>
    /// Frees the pointer held in the first word of _Self, leaving the now-stale address in place.
    /// </summary>
    internal static unsafe void FreeAbrHandle(std.PairSlotSource* _Self)
    {
        @delete(*(void**)_Self);
    }

    /// <summary>
    /// Fixed ceiling 153391689, equal to the set-node allocation limit.
    /// </summary>
    internal static unsafe uint MaxNodeCountAbt(std.SetNodeAllocator* _Self)
    {
        return 153391689u;
    }

    /// <summary>
    /// Fixed ceiling 178956970, equal to the map-node allocation limit.
    /// </summary>
    internal static unsafe uint MaxSizeAbv(std.MapNodeAllocator* _Self)
    {
        return 178956970u;
    }

    /// <summary>
    /// Fixed ceiling 153391689, independent of the allocator passed.
    /// </summary>
    internal static unsafe uint MaxNodeCountAax(std.YpAllocator* _Al)
    {
        return 153391689u;
    }

    /// <summary>
    /// Fixed ceiling 97612893, independent of the allocator passed.
    /// </summary>
    internal static unsafe uint MaxSizeAay(std.AllocatorHandle* _Al)
    {
        return 97612893u;
    }

    /// <summary>
    /// Frees the node itself; _Self is not touched.
    /// </summary>
    internal static unsafe void FreeElementNode(std.PairSlotSource* _Self, std.SetNode* _Pnode)
    {
        @delete(_Pnode);
    }

    /// <summary>
    /// Fixed ceiling 153391689.
    /// </summary>
    internal static unsafe uint MaxNodeCountAbw(std.SetPoolAllocator* _Al)
    {
        return 153391689u;
    }

    /// <summary>
    /// Fixed ceiling 178956970.
    /// </summary>
    internal static unsafe uint MaxSizeAbx(std.MapPoolAllocator* _Al)
    {
        return 178956970u;
    }

    /// <summary>
    /// Same value as MaxNodeCountAax, 153391689.
    /// </summary>
    internal static unsafe uint MaxNodeCountAaxHandle(std.YpAllocator* _Self)
    {
        return 153391689u;
    }

    /// <summary>
    /// Same value as MaxSizeAay, 97612893.
    /// </summary>
    internal static unsafe uint MaxSizeAayHandle(std.AllocatorHandle* _Self)
    {
        return 97612893u;
    }

    /// <summary>
    /// Same value as MaxNodeCountAbw, 153391689.
    /// </summary>
    internal static unsafe uint MaxNodeCountAbwHandle(std.SetPoolAllocator* _Self)
    {
        return 153391689u;
    }

    /// <summary>
    /// Same value as MaxSizeAbx, 178956970.
    /// </summary>
    internal static unsafe uint MaxSizeAbxHandle(std.MapPoolAllocator* _Self)
    {
        return 178956970u;
    }

    /// <summary>
    /// Returns the tag pointer it was given; the iterator value plays no part in the result.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* ForwardShortEventIterator(std.random_access_iterator_tag* _Self, descriptor.short_event.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateShortEventsInPlace with null for the offset and extra pointer. Afterwards
    /// the record that was at _Mid sits at _First, and the records before _Mid follow the old tail.
    /// </summary>
    internal static unsafe void RotateShortEvents(descriptor.short_event.data_t* _First, descriptor.short_event.data_t* _Mid, descriptor.short_event.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateShortEventsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// Counts 60-byte short event records between the two addresses: a 180-byte gap gives 3, and
    /// _Last before _First gives a negative count.
    /// </summary>
    internal static unsafe int ShortEventDistance(descriptor.short_event.data_t* _First, descriptor.short_event.data_t* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 60);
    }

    /// <summary>
    /// Moves the address stored at _Where by _Off records of 60 bytes, adding _Off * 60 to the int
    /// at that location. For example, _Off = -2 moves back 120 bytes.
    /// </summary>
    internal static unsafe void AdvanceShortEventIterator(descriptor.short_event.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 60;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardComponentIterator(std.random_access_iterator_tag* _Self, descriptor.component.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateComponentsInPlace, which moves the record at _Mid to _First.
    /// </summary>
    internal static unsafe void RotateComponents(descriptor.component.data_t* _First, descriptor.component.data_t* _Mid, descriptor.component.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateComponentsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// The shift by 5 divides the byte gap by 32, the component record size: a 96-byte gap gives 3.
    /// </summary>
    internal static unsafe int ComponentDistance(descriptor.component.data_t* _First, descriptor.component.data_t* _Last)
    {
        return (int)((nint)_Last - (nint)_First >> 5);
    }

    /// <summary>
    /// Adds _Off * 32 to the int held at _Where, so _Off = 3 moves forward 96 bytes.
    /// </summary>
    internal static unsafe void AdvanceComponentIterator(descriptor.component.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 32;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardAudioComponentIterator(std.random_access_iterator_tag* _Self, descriptor.audio_component.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateAudioComponentsInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateAudioComponents(descriptor.audio_component.data_t* _First, descriptor.audio_component.data_t* _Mid, descriptor.audio_component.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateAudioComponentsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// Divides the byte gap by the 44-byte audio component record size: 132 bytes gives 3.
    /// </summary>
    internal static unsafe int AudioComponentDistance(descriptor.audio_component.data_t* _First, descriptor.audio_component.data_t* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 44);
    }

    /// <summary>
    /// Adds _Off * 44 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceAudioComponentIterator(descriptor.audio_component.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 44;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardContentIterator(std.random_access_iterator_tag* _Self, descriptor.content.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateContentsInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateContents(descriptor.content.data_t* _First, descriptor.content.data_t* _Mid, descriptor.content.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateContentsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// The shift by 4 divides by the 16-byte content record size: 48 bytes gives 3.
    /// </summary>
    internal static unsafe int ContentDistance(descriptor.content.data_t* _First, descriptor.content.data_t* _Last)
    {
        return (int)((nint)_Last - (nint)_First >> 4);
    }

    /// <summary>
    /// Adds _Off * 16 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceContentIterator(descriptor.content.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 16;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardDigitalCopyControlIterator(std.random_access_iterator_tag* _Self, descriptor.digital_copy_control.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateDigitalCopyControlsInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateDigitalCopyControls(descriptor.digital_copy_control.data_t* _First, descriptor.digital_copy_control.data_t* _Mid, descriptor.digital_copy_control.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateDigitalCopyControlsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// Divides the byte gap by the 20-byte record size: 60 bytes gives 3.
    /// </summary>
    internal static unsafe int DigitalCopyControlDistance(descriptor.digital_copy_control.data_t* _First, descriptor.digital_copy_control.data_t* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 20);
    }

    /// <summary>
    /// Adds _Off * 20 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceDigitalCopyControlIterator(descriptor.digital_copy_control.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 20;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardEventGroupIterator(std.random_access_iterator_tag* _Self, descriptor.event_group.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateEventGroupsInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateEventGroups(descriptor.event_group.data_t* _First, descriptor.event_group.data_t* _Mid, descriptor.event_group.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateEventGroupsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// Divides the byte gap by the 40-byte event group record size: 120 bytes gives 3.
    /// </summary>
    internal static unsafe int EventGroupDistance(descriptor.event_group.data_t* _First, descriptor.event_group.data_t* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 40);
    }

    /// <summary>
    /// Adds _Off * 40 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceEventGroupIterator(descriptor.event_group.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 40;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardExtendedEventIterator(std.random_access_iterator_tag* _Self, descriptor.extended_event.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateExtendedEventsInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateExtendedEvents(descriptor.extended_event.data_t* _First, descriptor.extended_event.data_t* _Mid, descriptor.extended_event.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateExtendedEventsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// Divides the byte gap by the 48-byte extended event record size: 144 bytes gives 3.
    /// </summary>
    internal static unsafe int ExtendedEventDistance(descriptor.extended_event.data_t* _First, descriptor.extended_event.data_t* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 48);
    }

    /// <summary>
    /// Adds _Off * 48 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceExtendedEventIterator(descriptor.extended_event.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 48;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardLdtLinkageIterator(std.random_access_iterator_tag* _Self, descriptor.ldt_linkage.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateLdtLinkagesInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateLdtLinkages(descriptor.ldt_linkage.data_t* _First, descriptor.ldt_linkage.data_t* _Mid, descriptor.ldt_linkage.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateLdtLinkagesInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// Divides the byte gap by the 20-byte linkage record size.
    /// </summary>
    internal static unsafe int LdtLinkageDistance(descriptor.ldt_linkage.data_t* _First, descriptor.ldt_linkage.data_t* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 20);
    }

    /// <summary>
    /// Adds _Off * 20 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceLdtLinkageIterator(descriptor.ldt_linkage.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 20;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardSeriesIterator(std.random_access_iterator_tag* _Self, descriptor.series.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateSeriesInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateSeries(descriptor.series.data_t* _First, descriptor.series.data_t* _Mid, descriptor.series.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateSeriesInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// Divides the byte gap by the 40-byte series record size.
    /// </summary>
    internal static unsafe int SeriesDistance(descriptor.series.data_t* _First, descriptor.series.data_t* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 40);
    }

    /// <summary>
    /// Adds _Off * 40 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceSeriesIterator(descriptor.series.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 40;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardParentalRatingIterator(std.random_access_iterator_tag* _Self, descriptor.parental_rating.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateParentalRatingsInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateParentalRatings(descriptor.parental_rating.data_t* _First, descriptor.parental_rating.data_t* _Mid, descriptor.parental_rating.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateParentalRatingsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// The shift by 4 divides by the 16-byte parental rating record size.
    /// </summary>
    internal static unsafe int ParentalRatingDistance(descriptor.parental_rating.data_t* _First, descriptor.parental_rating.data_t* _Last)
    {
        return (int)((nint)_Last - (nint)_First >> 4);
    }

    /// <summary>
    /// Adds _Off * 16 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceParentalRatingIterator(descriptor.parental_rating.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 16;
    }

    internal static unsafe std.random_access_iterator_tag* ForwardDataContentIterator(std.random_access_iterator_tag* _Self, descriptor.data_content.data_t** _Iter)
    {
        return _Self;
    }

    /// <summary>
    /// Forwards to RotateDataContentsInPlace with null offset and extra pointer.
    /// </summary>
    internal static unsafe void RotateDataContents(descriptor.data_content.data_t* _First, descriptor.data_content.data_t* _Mid, descriptor.data_content.data_t* _Last, std.random_access_iterator_tag _Cat)
    {
        RotateDataContentsInPlace(_First, _Mid, _Last, null, null);
    }

    /// <summary>
    /// The shift by 6 divides by the 64-byte data content record size: 192 bytes gives 3.
    /// </summary>
    internal static unsafe int DataContentDistance(descriptor.data_content.data_t* _First, descriptor.data_content.data_t* _Last)
    {
        return (int)((nint)_Last - (nint)_First >> 6);
    }

    /// <summary>
    /// Adds _Off * 64 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceDataContentIterator(descriptor.data_content.data_t** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 64;
    }

    /// <summary>
    /// Copies one ushort from *_This_arg into the first two bytes of the holder and returns the
    /// holder.
    /// </summary>
    internal static unsafe std.UshortHolder* AssignUshortFromThisArg(std.UshortHolder* _Self, ushort* _This_arg)
    {
        *(ushort*)_Self = *_This_arg;
        return _Self;
    }

    /// <summary>
    /// Copies one ushort from *_Arg into the first two bytes of the holder and returns the holder.
    /// </summary>
    internal static unsafe std.UshortArgHolder* AssignUshortFromArg(std.UshortArgHolder* _Self, ushort* _Arg)
    {
        *(ushort*)_Self = *_Arg;
        return _Self;
    }

    internal static unsafe void AssignElementWithCleanup(std.PackedKeyPoolAllocator* _Al, std.PackedHandle* _Ptr, std.PackedHandle* _Val)
    {
        std.PackedHandle* _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
            {
                *(ushort*)_Ptr = *(ushort*)_Val;
                *(ushort*)((nint)_Ptr + 2) = *(ushort*)((nint)_Val + 2);
                *(byte*)((nint)_Ptr + 4) = *(byte*)((nint)_Val + 4);
            }
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Passes all arguments unchanged to ConstructQxNode.
    /// </summary>
    internal static unsafe void ConstructQxAt(std.TvBase* _Al, std.QxNode* _Ptr, std.piecewise_construct_t* _Pc, std.AbcHandle* _Args1, std.GjTag* _Args2)
    {
        ConstructQxNode(_Al, _Ptr, _Pc, _Args1, _Args2);
    }

    /// <summary>
    /// Passes all arguments unchanged to ConstructZxEntry.
    /// </summary>
    internal static unsafe void ConstructZxAt(std.YpAllocator* _Al, std.ZeroedPairEntry* _Ptr, std.piecewise_construct_t* _Pc, std.AbdHandle* _Args1, std.GjTag* _Args2)
    {
        ConstructZxEntry(_Al, _Ptr, _Pc, _Args1, _Args2);
    }

    /// <summary>
    /// Returns _Node unchanged; _Self and the entry pointer do not affect the result.
    /// </summary>
    internal static unsafe std.ValueNode* ForwardNodePointerOverload(std.SizedListBase* _Self, std.ValueNode* _Node, std.ZeroedPairEntry* _Unused)
    {
        return _Node;
    }

    internal static unsafe void AssignWordWithCleanup(std.NodePointerAllocator* _Al, std.NodePointer* _Ptr, std.NodePointer* _Val)
    {
        std.NodePointer* _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                CopyNodePointer(_Ptr, _Val);
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Returns _Node unchanged.
    /// </summary>
    internal static unsafe std.ExtendedNode* ForwardNodeLinkPointer(std.TreeMap* _Self, std.ExtendedNode* _Node, std.NodePointer* _Unused)
    {
        return _Node;
    }

    /// <summary>
    /// Passes all arguments unchanged to ConstructZzEntry.
    /// </summary>
    internal static unsafe void ConstructZzAt(std.SetPoolAllocator* _Al, std.ZzHandle* _Ptr, std.piecewise_construct_t* _Pc, std.TxAllocator* _Args1, std.GjTag* _Args2)
    {
        ConstructZzEntry(_Al, _Ptr, _Pc, _Args1, _Args2);
    }

    /// <summary>
    /// Returns _Node unchanged.
    /// </summary>
    internal static unsafe std.SetNode* ForwardElementNodePointer(std.SetBase* _Self, std.SetNode* _Node, std.ZzHandle* _Unused)
    {
        return _Node;
    }

    /// <summary>
    /// Calls ConstructPooledNode directly with the pool allocator; ConstructNodeAt reaches the same
    /// routine through a cast.
    /// </summary>
    internal static unsafe void ConstructNodeAtAbx(std.MapPoolAllocator* _Al, std.AabHandle* _Ptr, std.piecewise_construct_t* _Pc, std.TxAllocator* _Args1, std.GjTag* _Args2)
    {
        ConstructPooledNode(_Al, _Ptr, _Pc, _Args1, _Args2);
    }

    /// <summary>
    /// Returns _Node unchanged.
    /// </summary>
    internal static unsafe std.MapNode* ForwardDescriptorNodePointer(std.MapBase* _Self, std.MapNode* _Node, std.AabHandle* _Unused)
    {
        return _Node;
    }

    /// <summary>
    /// Empty body; the element at _Ptr is left as is.
    /// </summary>
    internal static unsafe void DestroyElementSlot(std.PackedKeyPoolAllocator* _Al, std.PackedHandle* _Ptr)
    {
    }

    /// <summary>
    /// Always returns null whatever is passed.
    /// </summary>
    internal static unsafe si.tag_header_t** NullTagHeaderPointer(si.tag_header_t** _Unused)
    {
        return null;
    }

    /// <summary>
    /// Same byte-counted memmove copy as CopyTagHeaderRange2, returning _Dest plus the bytes
    /// copied; the scalar tag and extra pointer do not change the result.
    /// </summary>
    internal static unsafe si.tag_header_t** CopyTagHeaderRangeScalar(si.tag_header_t** _First, si.tag_header_t** _Last, si.tag_header_t** _Dest, std.TagHeaderAllocator* _Al, si.tag_header_t** _Unused, std._Scalar_ptr_iterator_tag _Cat)
    {
        uint _Bytes = (uint)(int)(((nint)_Last - (nint)_First >> 2) * 4);
        return (si.tag_header_t**)((nint)memmove(_Dest, _First, _Bytes) + (int)_Bytes);
    }

    /// <summary>
    /// Always returns null whatever is passed.
    /// </summary>
    internal static unsafe long* NullLongPointer(long* _Unused)
    {
        return null;
    }

    /// <summary>
    /// Same 8-byte memmove copy as CopyLongRange2; a 16-byte span copies 16 bytes and returns _Dest
    /// + 2 elements.
    /// </summary>
    internal static unsafe long* CopyLongRangeScalar(long* _First, long* _Last, long* _Dest, std.LongPoolAllocator* _Al, long* _Unused, std._Scalar_ptr_iterator_tag _Cat)
    {
        uint _Bytes = (uint)(int)(((nint)_Last - (nint)_First >> 3) * 8);
        return (long*)((nint)memmove(_Dest, _First, _Bytes) + (int)_Bytes);
    }

    internal static unsafe std.PackedHandle* ForwardElementSource(std.PackedHandle* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Identical to CopyElementRange: a non-scalar tag with a null extra pointer, delegated to
    /// CopyPackedRange.
    /// </summary>
    internal static unsafe std.PackedHandle* CopyElementRangeAlt(std.PackedHandle* _First, std.PackedHandle* _Last, std.PackedHandle* _Dest, std.PackedKeyAllocator* _Al)
    {
        std._Nonscalar_ptr_iterator_tag _Cat = new std._Nonscalar_ptr_iterator_tag();
        return CopyPackedRange(_First, _Last, _Dest, _Al, null, _Cat);
    }

    /// <summary>
    /// Stores _Src into the slot at _Dest and returns _Dest for chaining.
    /// </summary>
    internal static unsafe std.PackedHandle** AssignElementPointer(std.PackedHandle** _Dest, std.PackedHandle* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    internal static unsafe std.SetNode** ForwardElementArgPointer(std.SetNode** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignElementPointerWithCleanupAbw(std.SetPoolAllocator* _Al, std.SetNode** _Ptr, std.SetNode** _Val)
    {
        std.SetNode** _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Empty body; the slot is left as is.
    /// </summary>
    internal static unsafe void DestroyElementPointerSlotAbw(std.SetPoolAllocator* _Al, std.SetNode** _Ptr)
    {
    }

    /// <summary>
    /// Empty body; the node is left as is.
    /// </summary>
    internal static unsafe void DestroyNodeSlotAbx(std.MapPoolAllocator* _Al, std.AabHandle* _Ptr)
    {
    }

    internal static unsafe std.MapNode** ForwardDescriptorArgPointer(std.MapNode** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Guarded write of a MapNode pointer for the pool allocator, with the same rules as
    /// AssignDescriptorPointerWithCleanup.
    /// </summary>
    internal static unsafe void AssignDescriptorPointerWithCleanupAbx(std.MapPoolAllocator* _Al, std.MapNode** _Ptr, std.MapNode** _Val)
    {
        std.MapNode** _Raw = _Ptr;
        bool _Done = false;
        try
        {
            if (_Ptr != null)
                *_Ptr = *_Val;
            _Done = true;
        }
        finally
        {
            if (!_Done)
                @delete((void*)_Raw, (void*)_Ptr);
        }
    }

    /// <summary>
    /// Empty body; the slot is left as is.
    /// </summary>
    internal static unsafe void DestroyDescriptorPointerSlotAbx(std.MapPoolAllocator* _Al, std.MapNode** _Ptr)
    {
    }

    /// <summary>
    /// Reads the address held in the first int of each operand and turns the byte gap into 16-byte
    /// records with an arithmetic shift: a 48-byte gap gives 3. For a negative gap that is not a
    /// whole number of records, the shift rounds toward negative infinity while the divide-based
    /// siblings round toward zero.
    /// </summary>
    internal static unsafe int CompareNodeDistance16(std.ContentPointerCell* _Left, std.ContentIterator* _Right)
    {
        return *(int*)_Left - *(int*)_Right >> 4;
    }

    /// <summary>
    /// Byte gap between the stored addresses divided by 20, truncating toward zero.
    /// </summary>
    internal static unsafe int CompareNodeDistance20(std.DigitalCopyPointerCell* _Left, std.DigitalCopyIterator* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) / 20;
    }

    /// <summary>
    /// Byte gap divided by the 60-byte short event record size: 120 bytes gives 2.
    /// </summary>
    internal static unsafe int CompareNodeDistance60(std.RangeTagMh* _Left, std.ShortEventIterator* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) / 60;
    }

    /// <summary>
    /// The shift by 5 turns the byte gap into 32-byte component records.
    /// </summary>
    internal static unsafe int CompareNodeDistance32(std.ComponentPointerCell* _Left, std.ComponentIterator* _Right)
    {
        return *(int*)_Left - *(int*)_Right >> 5;
    }

    /// <summary>
    /// Byte gap divided by the 44-byte audio component record size.
    /// </summary>
    internal static unsafe int CompareNodeDistance44(std.AudioComponentPointerCell* _Left, std.AudioComponentIterator* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) / 44;
    }

    /// <summary>
    /// The shift by 4 turns the byte gap into 16-byte parental rating records.
    /// </summary>
    internal static unsafe int CompareNodeDistance16Alt(std.ParentalRatingPointerCell* _Left, std.ParentalRatingIterator* _Right)
    {
        return *(int*)_Left - *(int*)_Right >> 4;
    }

    /// <summary>
    /// Byte gap divided by the 40-byte event group record size.
    /// </summary>
    internal static unsafe int CompareNodeDistance40(std.EventGroupPointerCell* _Left, std.EventGroupIterator* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) / 40;
    }

    /// <summary>
    /// Byte gap divided by the 48-byte extended event record size.
    /// </summary>
    internal static unsafe int CompareNodeDistance48(std.ExtendedEventPointerCell* _Left, std.ExtendedEventIterator* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) / 48;
    }

    /// <summary>
    /// Byte gap divided by the 20-byte linkage record size.
    /// </summary>
    internal static unsafe int CompareNodeDistance20Alt(std.LdtLinkagePointerCell* _Left, std.LdtLinkageIterator* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) / 20;
    }

    /// <summary>
    /// Byte gap divided by the 40-byte series record size.
    /// </summary>
    internal static unsafe int CompareNodeDistance40Alt(std.RangeTagMx* _Left, std.SeriesIterator* _Right)
    {
        return (*(int*)_Left - *(int*)_Right) / 40;
    }

    /// <summary>
    /// The shift by 6 turns the byte gap into 64-byte data content records.
    /// </summary>
    internal static unsafe int CompareNodeDistance64(std.DataContentPointerCell* _Left, std.DataContentIterator* _Right)
    {
        return *(int*)_Left - *(int*)_Right >> 6;
    }

    /// <summary>
    /// Frees the node itself; the list is not updated here.
    /// </summary>
    internal static unsafe void FreeNodeAt(std.LinkNodeList* _Self, std.LinkNode* _Pnode)
    {
        @delete(_Pnode);
    }

    /// <summary>
    /// Distance in 16-byte records between two content iterators, taken from the address in each
    /// iterator's first int: 32 bytes apart gives 2.
    /// </summary>
    internal static unsafe int NodeDistance16(std.ContentIterator* _Self, std.ContentIterator* _Right)
    {
        return *(int*)_Self - *(int*)_Right >> 4;
    }

    /// <summary>
    /// Distance in 20-byte records between two iterators, truncating toward zero.
    /// </summary>
    internal static unsafe int NodeDistance20(std.DigitalCopyIterator* _Self, std.DigitalCopyIterator* _Right)
    {
        return (*(int*)_Self - *(int*)_Right) / 20;
    }

    /// <summary>
    /// Distance in 60-byte records; 300 bytes apart gives 5.
    /// </summary>
    internal static unsafe int NodeDistance60(std.ShortEventIterator* _Self, std.ShortEventIterator* _Right)
    {
        return (*(int*)_Self - *(int*)_Right) / 60;
    }

    /// <summary>
    /// Distance in 32-byte records, computed with a shift by 5.
    /// </summary>
    internal static unsafe int NodeDistance32(std.ComponentIterator* _Self, std.ComponentIterator* _Right)
    {
        return *(int*)_Self - *(int*)_Right >> 5;
    }

    /// <summary>
    /// Distance in 44-byte records.
    /// </summary>
    internal static unsafe int NodeDistance44(std.AudioComponentIterator* _Self, std.AudioComponentIterator* _Right)
    {
        return (*(int*)_Self - *(int*)_Right) / 44;
    }

    /// <summary>
    /// Distance in 16-byte records, computed with a shift by 4.
    /// </summary>
    internal static unsafe int NodeDistance16Alt(std.ParentalRatingIterator* _Self, std.ParentalRatingIterator* _Right)
    {
        return *(int*)_Self - *(int*)_Right >> 4;
    }

    /// <summary>
    /// Distance in 40-byte records.
    /// </summary>
    internal static unsafe int NodeDistance40(std.EventGroupIterator* _Self, std.EventGroupIterator* _Right)
    {
        return (*(int*)_Self - *(int*)_Right) / 40;
    }

    /// <summary>
    /// Distance in 48-byte records.
    /// </summary>
    internal static unsafe int NodeDistance48(std.ExtendedEventIterator* _Self, std.ExtendedEventIterator* _Right)
    {
        return (*(int*)_Self - *(int*)_Right) / 48;
    }

    /// <summary>
    /// Distance in 20-byte records.
    /// </summary>
    internal static unsafe int NodeDistance20Alt(std.LdtLinkageIterator* _Self, std.LdtLinkageIterator* _Right)
    {
        return (*(int*)_Self - *(int*)_Right) / 20;
    }

    /// <summary>
    /// Distance in 40-byte records.
    /// </summary>
    internal static unsafe int NodeDistance40Alt(std.SeriesIterator* _Self, std.SeriesIterator* _Right)
    {
        return (*(int*)_Self - *(int*)_Right) / 40;
    }

    /// <summary>
    /// Distance in 64-byte records, computed with a shift by 6.
    /// </summary>
    internal static unsafe int NodeDistance64(std.DataContentIterator* _Self, std.DataContentIterator* _Right)
    {
        return *(int*)_Self - *(int*)_Right >> 6;
    }

    /// <summary>
    /// Empty body; both iterators keep their values.
    /// </summary>
    internal static unsafe void ReleaseNode20(std.DigitalCopyIterator* _Self, std.DigitalCopyIterator* _Keyval)
    {
    }

    /// <summary>
    /// Empty body; both iterators keep their values.
    /// </summary>
    internal static unsafe void ReleaseNode60(std.ShortEventIterator* _Self, std.ShortEventIterator* _Keyval)
    {
    }

    /// <summary>
    /// Empty body; both iterators keep their values.
    /// </summary>
    internal static unsafe void ReleaseNode32(std.ComponentIterator* _Self, std.ComponentIterator* _Keyval)
    {
    }

    /// <summary>
    /// Empty body; both iterators keep their values.
    /// </summary>
    internal static unsafe void ReleaseNode16Alt(std.ParentalRatingIterator* _Self, std.ParentalRatingIterator* _Keyval)
    {
    }

    /// <summary>
    /// Empty body; both iterators keep their values.
    /// </summary>
    internal static unsafe void ReleaseNode40(std.EventGroupIterator* _Self, std.EventGroupIterator* _Keyval)
    {
    }

    /// <summary>
    /// Empty body; both iterators keep their values.
    /// </summary>
    internal static unsafe void ReleaseNode20Alt(std.LdtLinkageIterator* _Self, std.LdtLinkageIterator* _Keyval)
    {
    }

    /// <summary>
    /// Empty body; both iterators keep their values.
    /// </summary>
    internal static unsafe void ReleaseNode64(std.DataContentIterator* _Self, std.DataContentIterator* _Keyval)
    {
    }

    /// <summary>
    /// Tags the range as non-scalar and hands it to MoveShortEventRange, returning the end position
    /// that call reports.
    /// </summary>
    internal static unsafe descriptor.short_event.data_t* CopyShortEventRange(descriptor.short_event.data_t* _First, descriptor.short_event.data_t* _Last, descriptor.short_event.data_t* _Dest, std.ShortEventAllocator* _Al)
    {
        std._Nonscalar_ptr_iterator_tag _Cat = new std._Nonscalar_ptr_iterator_tag();
        return MoveShortEventRange(_First, _Last, _Dest, _Al, _Cat);
    }

    /// <summary>
    /// Always returns a null int pointer.
    /// </summary>
    internal static unsafe int* NullShortEventCount(descriptor.short_event.data_t* _First)
    {
        return default(int*);
    }

    /// <summary>
    /// Rotates [_First, _Last) in place so the record at _Mid becomes the first one. It follows
    /// cycles of stride k = count before _Mid, taken modulo the total n, and moves each record
    /// along its cycle with SwapShortEvent. For example, records a, b, c with _Mid at b become b,
    /// c, a.
    /// </summary>
    internal static unsafe void RotateShortEventsInPlace(descriptor.short_event.data_t* _First, descriptor.short_event.data_t* _Mid, descriptor.short_event.data_t* _Last, int* _Off, descriptor.short_event.data_t* _Unused)
    {
        int i;
        descriptor.short_event.data_t* p, q, _Q;
        // k is the number of records before _Mid, and n, held in _LeftDiff, is the total, both
        // derived from 60-byte strides.
        int _DiffAmount = (int)(((nint)_Mid - (nint)_First) / 60);
        int _LeftDiff = (int)(((nint)_Last - (nint)_First) / 60);
        int _GcdDiffs = _LeftDiff;
        int _GcdDiff = _DiffAmount;
        // Euclid's algorithm leaves gcd(n, k) in _GcdDiffs. With n = 6 and k = 4, the pairs go
        // (6,4), (4,2), (2,0), giving 2 independent cycles.
        while (_GcdDiff != 0)
        {
            int _Temp;
            _Temp = _GcdDiffs % _GcdDiff; _GcdDiffs = _GcdDiff; _GcdDiff = _Temp;
        }
        // Skips every case that needs no work: _Mid at _First gives gcd(n, 0) = n, _Mid at _Last
        // gives gcd(n, n) = n, and an empty range gives 0.
        if (_GcdDiffs < _LeftDiff && 0 < _GcdDiffs)
        {
            uint _BlockBytes = (uint)(_DiffAmount * 60);
            // Starts one cycle per residue class modulo the gcd, at positions gcd, gcd - 1, down
            // to 1. Position gcd shares residue 0 with _First, so every class is visited exactly
            // once.
            for (p = (descriptor.short_event.data_t*)(_GcdDiffs * 60 + (nint)_First), i = _GcdDiffs; 0 < i; --i, p = (descriptor.short_event.data_t*)((nint)p - 60))
            {
                descriptor.short_event.data_t* _TempElem;
                _TempElem = p;
                // The first step jumps k records ahead. Because gcd divides both k and n - k, p +
                // k never passes _Last, and it lands exactly on _Last only when gcd equals n - k,
                // in which case it wraps to _First.
                q = (int)_BlockBytes + (nint)p != (nint)_Last
                    ? (descriptor.short_event.data_t*)((int)_BlockBytes + (nint)p)
                    : _First;
                // Each swap carries the record held at _TempElem one step along the cycle, until
                // the next position comes back to the cycle's start p.
                do
                {
                    SwapShortEvent(_TempElem, q);
                    _TempElem = q;
                    int _Left;
                    _Left = (int)(((nint)_Last - (nint)q) / 60);
                    // Advances q by k records modulo n: when fewer than k + 1 records remain after
                    // q, it wraps to _First plus (k - remaining). With n = 3 and k = 1, q = 2
                    // gives remaining = 1, so it wraps to index 0.
                    if (_DiffAmount < _Left)
                        _Q = (descriptor.short_event.data_t*)((nint)q + (int)_BlockBytes);
                    else
                        _Q = (descriptor.short_event.data_t*)((nint)_First + (_DiffAmount - _Left) * 60);
                    q = _Q;
                }
                while (_Q != p);
            }
        }
    }

    /// <summary>
    /// Adds the number of 60-byte records in [_First, _Last) to *_Off; a 120-byte range adds 2.
    /// </summary>
    internal static unsafe void ShortEventOffsetDelta(descriptor.short_event.data_t* _First, descriptor.short_event.data_t* _Last, int* _Off, std.random_access_iterator_tag _Cat)
    {
        *_Off += (int)(((nint)_Last - (nint)_First) / 60);
    }

    /// <summary>
    /// Adds _Off * 60 to the int held at _Where; the iterator tag does not change the result.
    /// </summary>
    internal static unsafe void AdvanceShortEventOffset(descriptor.short_event.data_t** _Where, int _Off, std.random_access_iterator_tag _Cat)
    {
        *(int*)_Where = *(int*)_Where + _Off * 60;
    }

    /// <summary>
    /// Tags the range as non-scalar and hands it to MoveComponentRange, returning its reported end
    /// position.
    /// </summary>
    internal static unsafe descriptor.component.data_t* CopyComponentRange(descriptor.component.data_t* _First, descriptor.component.data_t* _Last, descriptor.component.data_t* _Dest, std.ComponentAllocator* _Al)
    {
        std._Nonscalar_ptr_iterator_tag _Cat = new std._Nonscalar_ptr_iterator_tag();
        return MoveComponentRange(_First, _Last, _Dest, _Al, _Cat);
    }

    /// <summary>
    /// Always returns a null int pointer.
    /// </summary>
    internal static unsafe int* NullComponentCount(descriptor.component.data_t* _First)
    {
        return default(int*);
    }

    /// <summary>
    /// The same GCD cycle rotation as RotateShortEventsInPlace, using 32-byte component records,
    /// shifts by 5 for counts and SwapComponent for each step. For example, with n = 4 and k = 2
    /// there are 2 cycles of two swaps.
    /// </summary>
    internal static unsafe void RotateComponentsInPlace(descriptor.component.data_t* _First, descriptor.component.data_t* _Mid, descriptor.component.data_t* _Last, int* _Off, descriptor.component.data_t* _Unused)
    {
        int i;
        descriptor.component.data_t* p, q, _Q;
        int _DiffAmount = (int)((nint)_Mid - (nint)_First >> 5);
        int _LeftDiff = (int)((nint)_Last - (nint)_First >> 5);
        int _GcdDiffs = _LeftDiff;
        int _GcdDiff = _DiffAmount;
        while (_GcdDiff != 0)
        {
            int _Temp;
            _Temp = _GcdDiffs % _GcdDiff; _GcdDiffs = _GcdDiff; _GcdDiff = _Temp;
        }
        if (_GcdDiffs < _LeftDiff && 0 < _GcdDiffs)
        {
            // The stride in bytes for one jump of k records; with k = 2 it is 64.
            uint _BlockBytes = (uint)(_DiffAmount * 32);
            for (p = (descriptor.component.data_t*)(_GcdDiffs * 32 + (nint)_First), i = _GcdDiffs; 0 < i; --i, p = (descriptor.component.data_t*)((nint)p - 32))
            {
                descriptor.component.data_t* _TempElem;
                _TempElem = p;
                q = (int)_BlockBytes + (nint)p != (nint)_Last
                    ? (descriptor.component.data_t*)((int)_BlockBytes + (nint)p)
                    : _First;
                do
                {
                    SwapComponent(_TempElem, q);
                    _TempElem = q;
                    int _Left;
                    // Records left from q to _Last decide whether the next jump wraps to _First.
                    _Left = (int)((nint)_Last - (nint)q >> 5);
                    if (_DiffAmount < _Left)
                        _Q = (descriptor.component.data_t*)((nint)q + (int)_BlockBytes);
                    else
                        _Q = (descriptor.component.data_t*)((nint)_First + (_DiffAmount - _Left) * 32);
                    q = _Q;
                }
                while (_Q != p);
            }
        }
    }

    /// <summary>
    /// Adds the number of 32-byte records in [_First, _Last) to *_Off; a 96-byte range adds 3.
    /// </summary>
    internal static unsafe void ComponentOffsetDelta(descriptor.component.data_t* _First, descriptor.component.data_t* _Last, int* _Off, std.random_access_iterator_tag _Cat)
    {
        *_Off += (int)((nint)_Last - (nint)_First >> 5);
    }

    /// <summary>
    /// Adds _Off * 32 to the int held at _Where.
    /// </summary>
    internal static unsafe void AdvanceComponentOffset(descriptor.component.data_t** _Where, int _Off, std.random_access_iterator_tag _Cat)
    {
        *(int*)_Where = *(int*)_Where + _Off * 32;
    }

    /// <summary>
    /// Tags the range as non-scalar and hands it to MoveAudioComponentRange, returning its reported
    /// end position.
    /// </summary>
    internal static unsafe descriptor.audio_component.data_t* CopyAudioComponentRange(descriptor.audio_component.data_t* _First, descriptor.audio_component.data_t* _Last, descriptor.audio_component.data_t* _Dest, std.AudioComponentAllocator* _Al)
    {
        std._Nonscalar_ptr_iterator_tag _Cat = new std._Nonscalar_ptr_iterator_tag();
        return MoveAudioComponentRange(_First, _Last, _Dest, _Al, _Cat);
    }
}
