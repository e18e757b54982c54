internal partial class Module1
{
    /// <summary>
    /// Passes the data_content element range, destination and allocator on to flk, together with a
    /// literal 0 and a default-valued iterator tag, and returns whatever pointer flk produces
    /// without changing it. CopyDataContentRangeAlt makes exactly the same call.
    /// </summary>
    internal static unsafe descriptor.data_content.data_t *CopyDataContentRange(descriptor.data_content.data_t *_First, descriptor.data_content.data_t *_Last, descriptor.data_content.data_t *_Dest, DataContentAllocator *_Al)
    {
        // The tag is created with default and never read here. It exists only so that flk receives
        // a _Nonscalar_ptr_iterator_tag argument.
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flk(_First, _Last, _Dest, _Al, 0, tag);
    }
    /// <summary>
    /// Returns _Arg as given, with no dereference or copy, so a null argument comes back as null.
    /// </summary>
    internal static unsafe SizeHolderLc *IdentityLcPointer(SizeHolderLc *_Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// The body is empty, so neither the allocator nor the slot at _Ptr is read or released.
    /// </summary>
    internal static unsafe void DeallocateNodeArray(TvBase *_Al, NodeRefQo **_Ptr)
    {
    }
    /// <summary>
    /// Returns _Arg as given, without dereferencing it.
    /// </summary>
    internal static unsafe SizeHolderLd *IdentityLdPointer(SizeHolderLd *_Arg)
    {
        return _Arg;
    }
    internal static unsafe void DeallocateDescriptionNodeArray(NodeAllocatorTw *_Al, NodeRefQt **_Ptr)
    {
    }
    /// <summary>
    /// Finds the event value 4 bytes past the start of the QxNode and hands it, viewed as a
    /// descriptor set, to fgy. The node block itself is not passed to delete here.
    /// DestroyEventNodeValue does the same.
    /// </summary>
    internal static unsafe void DestroyEventNode(TvBase *_Al, QxNode *_Ptr)
    {
        // Offset 4 is the same place AttachEventNode reaches after stepping 16 bytes into a
        // NodeRefQo. If one offset is changed without the other, fgy is handed the wrong bytes.
        SiTables.eit.tag_event_t *eventValue = (SiTables.eit.tag_event_t*)((nint) _Ptr + 4);
        fgy((SiTables.tag_descriptor_set_t*)eventValue);
    }
    /// <summary>
    /// Same teardown for an LDT description node: the value 4 bytes into the DescriptionNodeQz goes
    /// to fgy as a descriptor set, and the node block is not released. DestroyDescriptionNodeValue
    /// repeats it.
    /// </summary>
    internal static unsafe void DestroyDescriptionNode(NodeAllocatorTw *_Al, DescriptionNodeQz *_Ptr)
    {
        SiTables.ldt.tag_description_t *description = (SiTables.ldt.tag_description_t*)((nint) _Ptr + 4);
        fgy((SiTables.tag_descriptor_set_t*)description);
    }
    /// <summary>
    /// Returns the slot pointer as given, so null stays null.
    /// </summary>
    internal static unsafe NodeRefQo **IdentityQoArray(NodeRefQo **_Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// Copies the NodeRefQo pointer held at _Newnode into the slot at _Ptr. A null _Ptr skips the
    /// store but still counts as constructed, so nothing is deleted in that case.
    /// </summary>
    internal static unsafe void ConstructNodeArrayCopy(TvBase *_Al, NodeRefQo **_Ptr, NodeRefQo **_Newnode)
    {
        // Keeps the slot address so the finally block can still name it if the store throws.
        NodeRefQo **allocated = _Ptr;
        // Stays false only when the body throws before the flag is set. That is the only path on
        // which the finally block calls delete.
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_Newnode;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                // Both arguments are the same address, because _Ptr is never reassigned. The
                // exception still propagates after delete returns.
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    internal static unsafe NodeRefQt **IdentityQtArray(NodeRefQt **_Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// Same guarded store as ConstructNodeArrayCopy, for NodeRefQt slots: a null _Ptr skips the
    /// copy, and delete runs only if the copy throws.
    /// </summary>
    internal static unsafe void ConstructDescriptionArrayCopy(NodeAllocatorTw *_Al, NodeRefQt **_Ptr, NodeRefQt **_Newnode)
    {
        NodeRefQt **allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_Newnode;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EqualsNoFalse(ComponentControlAllocator *_Left, ComponentControlAllocator *_Right)
    {
        return false;
    }
    /// <summary>
    /// Writes _Msg into the first pointer-sized field of the holder and returns the holder so calls
    /// can be chained. The holder must be at least one pointer wide.
    /// </summary>
    internal static unsafe UshortHolder *AssignUshortPointer(UshortHolder *_Mybase, ushort *_Msg)
    {
        *(ushort**) _Mybase = _Msg;
        return _Mybase;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NzPointerType *ConvertNzPointer(NzPointerType *_Mybase, NzPointerType *_Other)
    {
        return _Mybase;
    }
    /// <summary>
    /// Hands _Ptr and _Val to the two-argument fce overload, skipping the call when _Ptr is null.
    /// ConstructExtendedEventItemCopy is identical.
    /// </summary>
    internal static unsafe void ConstructExtendedEventItemRange(ExtendedEventAllocator2 *_Al, descriptor.extended_event.item_t *_Ptr, descriptor.extended_event.item_t *_Val)
    {
        descriptor.extended_event.item_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                // If fce throws, the flag below is never set, so the finally block releases the
                // element storage through delete before the exception leaves.
                fce(_Ptr, _Val);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Same guard as ConstructExtendedEventItemRange, but calls the one-argument fce overload, so
    /// no source item is involved.
    /// </summary>
    internal static unsafe void ConstructExtendedEventItemSingle(ExtendedEventItemAllocator *_Al, descriptor.extended_event.item_t *_Ptr)
    {
        descriptor.extended_event.item_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                fce(_Ptr);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Runs fig on a non-null short_event element. If fig throws, the storage at _Ptr goes to
    /// delete.
    /// </summary>
    internal static unsafe void ConstructShortEventData(ShortEventAllocator *_Al, descriptor.short_event.data_t *_Ptr)
    {
        descriptor.short_event.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                fig(_Ptr);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Reinterprets the allocator as ComponentAllocatorSp and forwards to fhj, the same call
    /// ConstructComponentWithAllocator makes directly. This method adds no null check and no
    /// try/finally of its own.
    /// </summary>
    internal static unsafe void ConstructComponentData(ComponentAllocator *_Al, descriptor.component.data_t *_Ptr)
    {
        fhj((ComponentAllocatorSp*)_Al, _Ptr);
    }
    /// <summary>
    /// Reinterprets the allocator as AudioAllocatorSq and forwards to fhl, as
    /// ConstructAudioComponentWithAllocator does.
    /// </summary>
    internal static unsafe void ConstructAudioComponentData(AudioComponentAllocator *_Al, descriptor.audio_component.data_t *_Ptr)
    {
        fhl((AudioAllocatorSq*)_Al, _Ptr);
    }
    /// <summary>
    /// Prepares a content element by zeroing a 12-byte record that begins 4 bytes into the data;
    /// the first 4 bytes are left as they were. For data at 0x100, zeros land at 0x104, 0x108 and
    /// 0x10C.
    /// </summary>
    internal static unsafe void ConstructContentData(ContentAllocator *_Al, descriptor.content.data_t *_Ptr)
    {
        ContentRecordLr *record;
        descriptor.content.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                // DestroyContentAlloc passes this same offset-4 address to dsn, so the two offsets
                // have to move together.
                record = (ContentRecordLr*)((nint) _Ptr + 4);
                *(int*) record = 0;
                *(int*) ((nint) record + 4) = 0;
                *(int*) ((nint) record + 8) = 0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Zeroes three 32-bit words starting 8 bytes into the digital_copy_control element, which
    /// covers bytes 8 through 19. The leading 8 bytes are not written.
    /// </summary>
    internal static unsafe void ConstructDigitalCopyControlData(DigitalCopyAllocator *_Al, descriptor.digital_copy_control.data_t *_Ptr)
    {
        DigitalCopyRecordLt *record;
        descriptor.digital_copy_control.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                // DestroyDigitalCopyControlAlloc hands this same offset-8 address to dsr.
                record = (DigitalCopyRecordLt*)((nint) _Ptr + 8);
                *(int*) record = 0;
                *(int*) ((nint) record + 4) = 0;
                *(int*) ((nint) record + 8) = 0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Runs fik on a non-null event_group element. If fik throws, the storage at _Ptr is passed to
    /// delete.
    /// </summary>
    internal static unsafe void ConstructEventGroupData(EventGroupAllocator *_Al, descriptor.event_group.data_t *_Ptr)
    {
        descriptor.event_group.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                fik(_Ptr);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Runs fil on a non-null extended_event element, using the same delete-on-throw guard as the
    /// other constructors.
    /// </summary>
    internal static unsafe void ConstructExtendedEventData(ExtendedEventAllocator *_Al, descriptor.extended_event.data_t *_Ptr)
    {
        descriptor.extended_event.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                fil(_Ptr);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Zeroes the 12-byte record 8 bytes into the ldt_linkage element. DestroyLdtLinkageAlloc later
    /// passes this same address to dtx.
    /// </summary>
    internal static unsafe void ConstructLdtLinkageData(LdtLinkageAllocator *_Al, descriptor.ldt_linkage.data_t *_Ptr)
    {
        LdtRecordMc *record;
        descriptor.ldt_linkage.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                record = (LdtRecordMc*)((nint) _Ptr + 8);
                *(int*) record = 0;
                *(int*) ((nint) record + 4) = 0;
                *(int*) ((nint) record + 8) = 0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Reinterprets the allocator as SeriesAllocatorSw and forwards to fhx, with no guard here.
    /// </summary>
    internal static unsafe void ConstructSeriesData(SeriesAllocator *_Al, descriptor.series.data_t *_Ptr)
    {
        fhx((SeriesAllocatorSw*)_Al, _Ptr);
    }
    /// <summary>
    /// Zeroes the 12-byte record 4 bytes into the parental_rating element.
    /// DestroyParentalRatingAlloc later hands that address to dub.
    /// </summary>
    internal static unsafe void ConstructParentalRatingData(ParentalRatingAllocator *_Al, descriptor.parental_rating.data_t *_Ptr)
    {
        ParentalRecordMe *record;
        descriptor.parental_rating.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                record = (ParentalRecordMe*)((nint) _Ptr + 4);
                *(int*) record = 0;
                *(int*) ((nint) record + 4) = 0;
                *(int*) ((nint) record + 8) = 0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Runs dnm on a non-null data_content element. DestroyDataContentAlloc passes the same element
    /// pointer to dnn.
    /// </summary>
    internal static unsafe void ConstructDataContentData(DataContentAllocator *_Al, descriptor.data_content.data_t *_Ptr)
    {
        descriptor.data_content.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                dnm(_Ptr);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Reads the signed 32-bit value stored 4 bytes into the list header and reinterprets it as
    /// unsigned. A stored 5 gives 5; a stored -1 would come back as 4294967295.
    /// </summary>
    internal static unsafe uint GetEventListSize(EventListNc *__this)
    {
        return (uint) (*(int*) ((nint) __this + 4));
    }
    /// <summary>
    /// Steps 16 bytes into _Newnode to reach the QxNode, then 4 more to reach the event (20 bytes
    /// in total). It passes that event to fgy and then deletes _Newnode. __this is never read, so
    /// the header count at offset 4 is not changed.
    /// </summary>
    internal static unsafe void AttachEventNode(EventListNc *__this, NodeRefQo *_Newnode)
    {
        SiTables.eit.tag_event_t *eventValue;
        QxNode *node = (QxNode*)((nint) _Newnode + 16);
        eventValue = (SiTables.eit.tag_event_t*)((nint) node + 4);
        // The event is torn down before delete, because afterwards the node memory holding it is
        // gone.
        fgy((SiTables.tag_descriptor_set_t*)eventValue);
        delete((void*) _Newnode);
    }
    /// <summary>
    /// Passes only the node block to delete. Unlike AttachEventNode, the contained event is not
    /// given to fgy first, and __this is unused.
    /// </summary>
    internal static unsafe void FreeEventNode(EventNodeNh *__this, NodeRefQo *_Pnode)
    {
        delete((void*) _Pnode);
    }
    /// <summary>
    /// Same read as GetEventListSize: the int at offset 4 of the description list header,
    /// reinterpreted as unsigned.
    /// </summary>
    internal static unsafe uint GetDescriptionListSize(DescriptionListNd *__this)
    {
        return (uint) (*(int*) ((nint) __this + 4));
    }
    /// <summary>
    /// Mirrors AttachEventNode for descriptions: offset 16 reaches the DescriptionNodeQz and offset
    /// 4 more reaches the description. That value goes to fgy, then the whole _Newnode block is
    /// deleted.
    /// </summary>
    internal static unsafe void AttachDescriptionNode(DescriptionListNd *__this, NodeRefQt *_Newnode)
    {
        SiTables.ldt.tag_description_t *description;
        DescriptionNodeQz *node = (DescriptionNodeQz*)((nint) _Newnode + 16);
        description = (SiTables.ldt.tag_description_t*)((nint) node + 4);
        fgy((SiTables.tag_descriptor_set_t*)description);
        delete((void*) _Newnode);
    }
    /// <summary>
    /// Deletes the node block without tearing down the description inside it; __this is unused.
    /// </summary>
    internal static unsafe void FreeDescriptionNode(DescriptionNodeNi *__this, NodeRefQt *_Pnode)
    {
        delete((void*) _Pnode);
    }
    /// <summary>
    /// Zeroes the leading 32-bit field and returns the same pointer. InitializeQy writes the same
    /// zero into LcStorage, the type DestroyLc reinterprets this holder as.
    /// </summary>
    internal static unsafe SizeHolderLc *InitializeLc(SizeHolderLc *__this)
    {
        *(int*) __this = 0;
        return __this;
    }
    /// <summary>
    /// Reinterprets the holder as LcStorage, passes it to fcf, and returns the original pointer.
    /// </summary>
    internal static unsafe SizeHolderLc *DestroyLc(SizeHolderLc *__this)
    {
        fcf((LcStorage*)__this);
        return __this;
    }
    /// <summary>
    /// Zeroes the leading 32-bit field of the Ld holder. It pairs with DestroyLd, which treats the
    /// holder as LdStorage.
    /// </summary>
    internal static unsafe SizeHolderLd *InitializeLd(SizeHolderLd *__this)
    {
        *(int*) __this = 0;
        return __this;
    }
    /// <summary>
    /// Reinterprets the holder as LdStorage for fcg and returns it unchanged.
    /// </summary>
    internal static unsafe SizeHolderLd *DestroyLd(SizeHolderLd *__this)
    {
        fcg((LdStorage*)__this);
        return __this;
    }
    /// <summary>
    /// Zeroes the first int of LcStorage, matching what InitializeLc writes through the holder
    /// view.
    /// </summary>
    internal static unsafe LcStorage *InitializeQy(LcStorage *__this)
    {
        *(int*) __this = 0;
        return __this;
    }
    /// <summary>
    /// Zeroes the first int of LdStorage, matching InitializeLd.
    /// </summary>
    internal static unsafe LdStorage *InitializeRa(LdStorage *__this)
    {
        *(int*) __this = 0;
        return __this;
    }
    /// <summary>
    /// Empty body: destroying a nibble_t element has no effect, and the allocator is not read. The
    /// next three methods behave the same way for their element types.
    /// </summary>
    internal static unsafe void NoOpNibble(NibbleAllocator *__this, descriptor.content.nibble_t *_Ptr)
    {
    }
    internal static unsafe void NoOpComponentControl(ComponentControlAllocator *__this, descriptor.digital_copy_control.component_control_t *_Ptr)
    {
    }
    internal static unsafe void NoOpEventGroupEvent(EventAllocator *__this, descriptor.event_group.event_t *_Ptr)
    {
    }
    internal static unsafe void NoOpEventGroupEvent45(Event45Allocator *__this, descriptor.event_group.event45_t *_Ptr)
    {
    }
    /// <summary>
    /// Returns true for any pair of pointers, null included, without dereferencing either.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AlwaysEqualNz(NzPointerType *_Left, NzPointerType *_Right)
    {
        return true;
    }
    internal static unsafe byte *IdentityBytePointer(byte *_Src)
    {
        return _Src;
    }
    /// <summary>
    /// Copies raw bytes with memmove and returns the end of the destination. The count is the byte
    /// distance from _First to _Last, so equal pointers copy nothing and return _Dest itself.
    /// </summary>
    internal static unsafe byte *CopyBytesRange(byte *_First, byte *_Last, byte *_Dest, ByteAllocator *_Al)
    {
        // The pointer difference is narrowed first to int, then to uint. For example, _First
        // 0x1000 and _Last 0x1008 give a count of 8.
        uint count = (uint) (int) ((nint) _Last - (nint) _First);
        // memmove returns _Dest and allows the source and destination to overlap. Adding the count
        // gives one past the last byte written: _Dest 0x2000 with count 8 yields 0x2008.
        return (byte*) ((nint) memmove((void*) _Dest, (void*) _First, count) + (int) count);
    }
    /// <summary>
    /// Stores _Src into the slot and returns the slot, so assignments can be chained. Every Assign*
    /// method below follows this pattern for its own pointer type.
    /// </summary>
    internal static unsafe byte **AssignBytePointer(byte **_Dest, byte *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    /// <summary>
    /// Hands the item to fns; the allocator argument is not used.
    /// </summary>
    internal static unsafe void DestroyExtendedEventItemAlloc(ExtendedEventItemAllocator *__this, descriptor.extended_event.item_t * _Arg)
    {
        fns(_Arg);
    }
    /// <summary>
    /// Same guarded two-argument fce call as ConstructExtendedEventItemRange: skipped for a null
    /// _Ptr, and delete runs only if fce throws.
    /// </summary>
    internal static unsafe void ConstructExtendedEventItemCopy(ExtendedEventAllocator2 *_Al, descriptor.extended_event.item_t *_Ptr, descriptor.extended_event.item_t *_Val)
    {
        descriptor.extended_event.item_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                fce(_Ptr, _Val);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    internal static unsafe void NoOpLdtDescription(DescriptionAllocator *_Al, descriptor.ldt_linkage.description_t *_Ptr)
    {
    }
    internal static unsafe void NoOpCountryRating(CountryRatingAllocator *_Al, descriptor.parental_rating.country_rating_t *_Ptr)
    {
    }
    /// <summary>
    /// Destroys the short_event element through fni with a second argument of 0; the allocator is
    /// unused.
    /// </summary>
    internal static unsafe void DestroyShortEventAlloc(ShortEventAllocator *_Al, descriptor.short_event.data_t *_Ptr)
    {
        fni(_Ptr, 0);
    }
    /// <summary>
    /// Passes the StringBuffer 8 bytes into component.data_t to cak with true and 0. If that field
    /// moves, this constant must change with it.
    /// </summary>
    internal static unsafe void DestroyComponentAlloc(ComponentAllocator *_Al, descriptor.component.data_t *_Ptr)
    {
        cak((StringBuffer*)((nint) _Ptr + 8), true, 0);
    }
    /// <summary>
    /// Same cak call, but for the StringBuffer at offset 20 inside audio_component.data_t.
    /// </summary>
    internal static unsafe void DestroyAudioComponentAlloc(AudioComponentAllocator *_Al, descriptor.audio_component.data_t *_Ptr)
    {
        cak((StringBuffer*)((nint) _Ptr + 20), true, 0);
    }
    /// <summary>
    /// dsn receives the offset-4 record that ConstructContentData zeroed.
    /// </summary>
    internal static unsafe void DestroyContentAlloc(ContentAllocator *_Al, descriptor.content.data_t *_Ptr)
    {
        dsn((ContentRecordLr*)((nint) _Ptr + 4));
    }
    /// <summary>
    /// dsr receives the offset-8 record zeroed by ConstructDigitalCopyControlData.
    /// </summary>
    internal static unsafe void DestroyDigitalCopyControlAlloc(DigitalCopyAllocator *_Al, descriptor.digital_copy_control.data_t *_Ptr)
    {
        dsr((DigitalCopyRecordLt*)((nint) _Ptr + 8));
    }
    /// <summary>
    /// Destroys the event_group element through fnn with 0 as the second argument.
    /// </summary>
    internal static unsafe void DestroyEventGroupAlloc(EventGroupAllocator *_Al, descriptor.event_group.data_t *_Ptr)
    {
        fnn(_Ptr, 0);
    }
    /// <summary>
    /// dtx receives the offset-8 record that ConstructLdtLinkageData zeroed.
    /// </summary>
    internal static unsafe void DestroyLdtLinkageAlloc(LdtLinkageAllocator *_Al, descriptor.ldt_linkage.data_t *_Ptr)
    {
        dtx((LdtRecordMc*)((nint) _Ptr + 8));
    }
    /// <summary>
    /// The series StringBuffer sits 16 bytes in and goes to cak with true and 0, like the component
    /// variants.
    /// </summary>
    internal static unsafe void DestroySeriesAlloc(SeriesAllocator *_Al, descriptor.series.data_t *_Ptr)
    {
        cak((StringBuffer*)((nint) _Ptr + 16), true, 0);
    }
    /// <summary>
    /// dub receives the offset-4 record zeroed by ConstructParentalRatingData.
    /// </summary>
    internal static unsafe void DestroyParentalRatingAlloc(ParentalRatingAllocator *_Al, descriptor.parental_rating.data_t *_Ptr)
    {
        dub((ParentalRecordMe*)((nint) _Ptr + 4));
    }
    internal static unsafe void DestroyDataContentAlloc(DataContentAllocator *_Al, descriptor.data_content.data_t *_Ptr)
    {
        dnn(_Ptr);
    }
    /// <summary>
    /// Reinterprets __this as TvBase and forwards the node pointer, the piecewise_construct tag and
    /// both remaining arguments to fmh unchanged.
    /// </summary>
    internal static unsafe void ConstructPairQx(SzBase *__this, QxNode *_Ptr, std.piecewise_construct_t *_Val1, TxAllocator *_Val2, GjTag *_Val3)
    {
        fmh((TvBase*)__this, _Ptr, _Val1, _Val2, _Val3);
    }
    internal static unsafe QxNode *IdentityQxPointer(QxNode *_Arg)
    {
        return _Arg;
    }
    /// <summary>
    /// Same forwarding for description nodes: __this is reinterpreted as NodeAllocatorTw and
    /// everything is passed to fmk.
    /// </summary>
    internal static unsafe void ConstructPairQz(PairAllocatorQz *__this, DescriptionNodeQz *_Ptr, std.piecewise_construct_t *_Val1, TxAllocator *_Val2, GjTag *_Val3)
    {
        fmk((NodeAllocatorTw*)__this, _Ptr, _Val1, _Val2, _Val3);
    }
    internal static unsafe DescriptionNodeQz *IdentityQzPointer(DescriptionNodeQz *_Arg)
    {
        return _Arg;
    }
    internal static unsafe descriptor.content.nibble_t *IdentityNibblePointer(descriptor.content.nibble_t *_Src)
    {
        return _Src;
    }
    /// <summary>
    /// Passes the nibble range to fks with a literal 0 and a default tag, returning fks's pointer.
    /// The other Copy*Range methods below do the same with their own helper, from fkt through flk.
    /// </summary>
    internal static unsafe descriptor.content.nibble_t *CopyNibbleRange(descriptor.content.nibble_t *_First, descriptor.content.nibble_t *_Last, descriptor.content.nibble_t *_Dest, NibbleAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fks(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.content.nibble_t **AssignNibblePointer(descriptor.content.nibble_t **_Dest, descriptor.content.nibble_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.digital_copy_control.component_control_t *IdentityComponentControlPointer(descriptor.digital_copy_control.component_control_t *_Src)
    {
        return _Src;
    }
    /// <summary>
    /// Forwards component_control elements to fkt. CopyComponentControlRangeAlloc uses fng instead
    /// and omits the literal 0.
    /// </summary>
    internal static unsafe descriptor.digital_copy_control.component_control_t *CopyComponentControlRange(descriptor.digital_copy_control.component_control_t *_First, descriptor.digital_copy_control.component_control_t *_Last, descriptor.digital_copy_control.component_control_t *_Dest, ComponentControlAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fkt(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.digital_copy_control.component_control_t **AssignComponentControlPointer(descriptor.digital_copy_control.component_control_t **_Dest, descriptor.digital_copy_control.component_control_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.event_group.event_t *IdentityEventGroupEventPointer(descriptor.event_group.event_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.event_group.event_t *CopyEventGroupEventRange(descriptor.event_group.event_t *_First, descriptor.event_group.event_t *_Last, descriptor.event_group.event_t *_Dest, EventAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fku(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.event_group.event_t **AssignEventGroupEventPointer(descriptor.event_group.event_t **_Dest, descriptor.event_group.event_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.event_group.event45_t *IdentityEventGroupEvent45Pointer(descriptor.event_group.event45_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.event_group.event45_t *CopyEventGroupEvent45Range(descriptor.event_group.event45_t *_First, descriptor.event_group.event45_t *_Last, descriptor.event_group.event45_t *_Dest, Event45Allocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fkv(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.event_group.event45_t **AssignEventGroupEvent45Pointer(descriptor.event_group.event45_t **_Dest, descriptor.event_group.event45_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    /// <summary>
    /// Identical to CopyBytesRange: it copies _Last minus _First bytes with memmove and returns
    /// _Dest advanced by that count.
    /// </summary>
    internal static unsafe byte *CopyBytesRangeAlt(byte *_First, byte *_Last, byte *_Dest, ByteAllocator *_Al)
    {
        uint count = (uint) (int) ((nint) _Last - (nint) _First);
        return (byte*) ((nint) memmove((void*) _Dest, (void*) _First, count) + (int) count);
    }
    internal static unsafe descriptor.extended_event.item_t *IdentityExtendedEventItemPointer(descriptor.extended_event.item_t *_Src)
    {
        return _Src;
    }
    /// <summary>
    /// Forwards extended_event items to fkx. The items themselves are built by the fce-based
    /// constructors above.
    /// </summary>
    internal static unsafe descriptor.extended_event.item_t *CopyExtendedEventItemRange(descriptor.extended_event.item_t *_First, descriptor.extended_event.item_t *_Last, descriptor.extended_event.item_t *_Dest, ExtendedEventItemAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fkx(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.extended_event.item_t **AssignExtendedEventItemPointer(descriptor.extended_event.item_t **_Dest, descriptor.extended_event.item_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.ldt_linkage.description_t *IdentityLdtDescriptionPointer(descriptor.ldt_linkage.description_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.ldt_linkage.description_t *CopyLdtDescriptionRange(descriptor.ldt_linkage.description_t *_First, descriptor.ldt_linkage.description_t *_Last, descriptor.ldt_linkage.description_t *_Dest, DescriptionAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fky(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.ldt_linkage.description_t **AssignLdtDescriptionPointer(descriptor.ldt_linkage.description_t **_Dest, descriptor.ldt_linkage.description_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.parental_rating.country_rating_t *IdentityCountryRatingPointer(descriptor.parental_rating.country_rating_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.parental_rating.country_rating_t *CopyCountryRatingRange(descriptor.parental_rating.country_rating_t *_First, descriptor.parental_rating.country_rating_t *_Last, descriptor.parental_rating.country_rating_t *_Dest, CountryRatingAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fkz(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.parental_rating.country_rating_t **AssignCountryRatingPointer(descriptor.parental_rating.country_rating_t **_Dest, descriptor.parental_rating.country_rating_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.short_event.data_t *IdentityShortEventPointer(descriptor.short_event.data_t *_Src)
    {
        return _Src;
    }
    /// <summary>
    /// Forwards short_event elements to fla in the same shape as the other range copies.
    /// </summary>
    internal static unsafe descriptor.short_event.data_t *CopyShortEventRange2(descriptor.short_event.data_t *_First, descriptor.short_event.data_t *_Last, descriptor.short_event.data_t *_Dest, ShortEventAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fla(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.short_event.data_t **AssignShortEventPointer(descriptor.short_event.data_t **_Dest, descriptor.short_event.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.component.data_t *IdentityComponentPointer(descriptor.component.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.component.data_t *CopyComponentRange2(descriptor.component.data_t *_First, descriptor.component.data_t *_Last, descriptor.component.data_t *_Dest, ComponentAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flb(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.component.data_t **AssignComponentPointer(descriptor.component.data_t **_Dest, descriptor.component.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.audio_component.data_t *IdentityAudioComponentPointer(descriptor.audio_component.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.audio_component.data_t *CopyAudioComponentRange2(descriptor.audio_component.data_t *_First, descriptor.audio_component.data_t *_Last, descriptor.audio_component.data_t *_Dest, AudioComponentAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flc(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.audio_component.data_t **AssignAudioComponentPointer(descriptor.audio_component.data_t **_Dest, descriptor.audio_component.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.content.data_t *IdentityContentPointer(descriptor.content.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.content.data_t *CopyContentRange(descriptor.content.data_t *_First, descriptor.content.data_t *_Last, descriptor.content.data_t *_Dest, ContentAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fld(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.content.data_t **AssignContentPointer(descriptor.content.data_t **_Dest, descriptor.content.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.digital_copy_control.data_t *IdentityDigitalCopyControlPointer(descriptor.digital_copy_control.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.digital_copy_control.data_t *CopyDigitalCopyControlRange(descriptor.digital_copy_control.data_t *_First, descriptor.digital_copy_control.data_t *_Last, descriptor.digital_copy_control.data_t *_Dest, DigitalCopyAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fle(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.digital_copy_control.data_t **AssignDigitalCopyControlPointer(descriptor.digital_copy_control.data_t **_Dest, descriptor.digital_copy_control.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.event_group.data_t *IdentityEventGroupPointer(descriptor.event_group.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.event_group.data_t *CopyEventGroupRange(descriptor.event_group.data_t *_First, descriptor.event_group.data_t *_Last, descriptor.event_group.data_t *_Dest, EventGroupAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flf(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.event_group.data_t **AssignEventGroupPointer(descriptor.event_group.data_t **_Dest, descriptor.event_group.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.extended_event.data_t *IdentityExtendedEventPointer(descriptor.extended_event.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.extended_event.data_t *CopyExtendedEventRange(descriptor.extended_event.data_t *_First, descriptor.extended_event.data_t *_Last, descriptor.extended_event.data_t *_Dest, ExtendedEventAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flg(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.extended_event.data_t **AssignExtendedEventPointer(descriptor.extended_event.data_t **_Dest, descriptor.extended_event.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.ldt_linkage.data_t *IdentityLdtLinkagePointer(descriptor.ldt_linkage.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.ldt_linkage.data_t *CopyLdtLinkageRange(descriptor.ldt_linkage.data_t *_First, descriptor.ldt_linkage.data_t *_Last, descriptor.ldt_linkage.data_t *_Dest, LdtLinkageAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flh(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.ldt_linkage.data_t **AssignLdtLinkagePointer(descriptor.ldt_linkage.data_t **_Dest, descriptor.ldt_linkage.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.series.data_t *IdentitySeriesPointer(descriptor.series.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.series.data_t *CopySeriesRange(descriptor.series.data_t *_First, descriptor.series.data_t *_Last, descriptor.series.data_t *_Dest, SeriesAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fli(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.series.data_t **AssignSeriesPointer(descriptor.series.data_t **_Dest, descriptor.series.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.parental_rating.data_t *IdentityParentalRatingPointer(descriptor.parental_rating.data_t *_Src)
    {
        return _Src;
    }
    internal static unsafe descriptor.parental_rating.data_t *CopyParentalRatingRange(descriptor.parental_rating.data_t *_First, descriptor.parental_rating.data_t *_Last, descriptor.parental_rating.data_t *_Dest, ParentalRatingAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flj(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.parental_rating.data_t **AssignParentalRatingPointer(descriptor.parental_rating.data_t **_Dest, descriptor.parental_rating.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    internal static unsafe descriptor.data_content.data_t *IdentityDataContentPointer(descriptor.data_content.data_t *_Src)
    {
        return _Src;
    }
    /// <summary>
    /// Makes the same flk call as CopyDataContentRange, with identical arguments.
    /// </summary>
    internal static unsafe descriptor.data_content.data_t *CopyDataContentRangeAlt(descriptor.data_content.data_t *_First, descriptor.data_content.data_t *_Last, descriptor.data_content.data_t *_Dest, DataContentAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return flk(_First, _Last, _Dest, _Al, 0, tag);
    }
    internal static unsafe descriptor.data_content.data_t **AssignDataContentPointer(descriptor.data_content.data_t **_Dest, descriptor.data_content.data_t *_Src)
    {
        *_Dest = _Src;
        return _Dest;
    }
    /// <summary>
    /// Empty body: the NodeRefQo slot and the allocator are left untouched.
    /// </summary>
    internal static unsafe void NoOpNodeQo(TvBase *_Al, NodeRefQo **_Ptr)
    {
    }
    internal static unsafe void NoOpNodeQt(NodeAllocatorTw *_Al, NodeRefQt **_Ptr)
    {
    }
    /// <summary>
    /// Same as DestroyEventNode: the event 4 bytes into the QxNode goes to fgy, and the node block
    /// is kept.
    /// </summary>
    internal static unsafe void DestroyEventNodeValue(TvBase *_Al, QxNode *_Ptr)
    {
        SiTables.eit.tag_event_t *eventValue = (SiTables.eit.tag_event_t*)((nint) _Ptr + 4);
        fgy((SiTables.tag_descriptor_set_t*)eventValue);
    }
    /// <summary>
    /// Same as DestroyDescriptionNode: the value at offset 4 goes to fgy.
    /// </summary>
    internal static unsafe void DestroyDescriptionNodeValue(NodeAllocatorTw *_Al, DescriptionNodeQz *_Ptr)
    {
        SiTables.ldt.tag_description_t *description = (SiTables.ldt.tag_description_t*)((nint) _Ptr + 4);
        fgy((SiTables.tag_descriptor_set_t*)description);
    }
    /// <summary>
    /// Same guarded pointer copy as ConstructNodeArrayCopy. A null _Ptr skips the store, and delete
    /// runs only if the store throws.
    /// </summary>
    internal static unsafe void ConstructNodeArrayFromPointer(TvBase *_Al, NodeRefQo **_Ptr, NodeRefQo **_Newnode)
    {
        NodeRefQo **allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_Newnode;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Same guarded copy as ConstructDescriptionArrayCopy for NodeRefQt slots.
    /// </summary>
    internal static unsafe void ConstructDescriptionArrayFromPointer(NodeAllocatorTw *_Al, NodeRefQt **_Ptr, NodeRefQt **_Newnode)
    {
        NodeRefQt **allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *_Newnode;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Returns true without reading either allocator pointer.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EqualsNoTrue(ComponentControlAllocator *_Left, ComponentControlAllocator *_Right)
    {
        return true;
    }
    /// <summary>
    /// Passes the range, destination, allocator and a default tag to fng. Unlike
    /// CopyComponentControlRange, no literal 0 is passed.
    /// </summary>
    internal static unsafe descriptor.digital_copy_control.component_control_t *CopyComponentControlRangeAlloc(descriptor.digital_copy_control.component_control_t *_First, descriptor.digital_copy_control.component_control_t *_Last, descriptor.digital_copy_control.component_control_t *_Dest, ComponentControlAllocator *_Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return fng(_First, _Last, _Dest, _Al, tag);
    }
    /// <summary>
    /// Same single-argument fce construction as ConstructExtendedEventItemSingle, reached through
    /// an ExtendedEventAllocator2.
    /// </summary>
    internal static unsafe void ConstructExtendedEventItemWithAllocator(ExtendedEventAllocator2 *_Al, descriptor.extended_event.item_t *_Ptr)
    {
        descriptor.extended_event.item_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                fce(_Ptr);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Same guarded fig call as ConstructShortEventData, for the ShortEventAllocatorSo allocator
    /// type.
    /// </summary>
    internal static unsafe void ConstructShortEventWithAllocator(ShortEventAllocatorSo *_Al, descriptor.short_event.data_t *_Ptr)
    {
        descriptor.short_event.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                fig(_Ptr);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
    /// <summary>
    /// Forwards straight to fhj. ConstructComponentData reaches this same call after a cast.
    /// </summary>
    internal static unsafe void ConstructComponentWithAllocator(ComponentAllocatorSp *_Al, descriptor.component.data_t *_Ptr)
    {
        fhj(_Al, _Ptr);
    }
    /// <summary>
    /// Forwards straight to fhl, which ConstructAudioComponentData also reaches after a cast.
    /// </summary>
    internal static unsafe void ConstructAudioComponentWithAllocator(AudioAllocatorSq *_Al, descriptor.audio_component.data_t *_Ptr)
    {
        fhl(_Al, _Ptr);
    }
    /// <summary>
    /// Same zeroing as ConstructContentData: three ints starting 4 bytes into the element, with
    /// delete run on the element only if the writes throw.
    /// </summary>
    internal static unsafe void ConstructContentWithAllocator(ContentAllocatorSr *_Al, descriptor.content.data_t *_Ptr)
    {
        ContentRecordLr *record;
        descriptor.content.data_t *allocated = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                record = (ContentRecordLr*)((nint) _Ptr + 4);
                *(int*) record = 0;
                *(int*) ((nint) record + 4) = 0;
                *(int*) ((nint) record + 8) = 0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) allocated, (void*) _Ptr);
            }
        }
    }
}
