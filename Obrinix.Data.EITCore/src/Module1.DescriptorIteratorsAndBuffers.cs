/*
 * Helpers for vector-like and tree-like containers of broadcast descriptor records, each working
 * only on the struct pointer it is given. Allocate methods get element blocks from Module1.new,
 * and the matching Max methods report the count limit they check. Count methods derive a size from
 * a container's _Myfirst and _Myend, and Free methods return blocks through Module1.delete.
 * Iterator helpers store a raw element pointer, read it back, or move it by a fixed multiple of an
 * offset. Tree helpers build an empty container through eqt or eqw and locate link slots and fixed
 * byte offsets inside a node.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Adds _Off times 4 to _Myptr and returns the same iterator, so calls can be chained; a
    /// negative _Off moves it backward.
    /// </summary>
    internal static unsafe std.ls* AdvanceByFourBytes(std.ls* h, int _Off)
    {
        h->_Myptr += _Off << 2;
        return h;
    }

    /// <summary>
    /// Stores the nibble_t element pointer in the iterator without checking it; a null _Parg is
    /// stored as given.
    /// </summary>
    internal static unsafe std.lg* SetNibbleIterator(std.lg* h, descriptor.content.nibble_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Reads back the pointer that SetNibbleIterator stored.
    /// </summary>
    internal static unsafe descriptor.content.nibble_t* GetNibbleIterator(std.lg* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Adds _Off times 20 to _Myptr; for example, _Off 3 adds 60 and _Off -1 subtracts 20.
    /// </summary>
    internal static unsafe std.DigitalCopyPointerCell* AdvanceByTwentyBytes(std.DigitalCopyPointerCell* h, int _Off)
    {
        h->_Myptr += _Off * 20;
        return h;
    }

    /// <summary>
    /// Points the iterator at a digital_copy_control data_t element by storing _Parg directly in
    /// _Myptr.
    /// </summary>
    internal static unsafe std.qv* SetDigitalCopyDataIterator(std.qv* h, descriptor.digital_copy_control.data_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Adds _Off times 5 to _Myptr; 5 is also the scale AllocateComponentControlBuffer uses, so
    /// _Off 2 adds 10.
    /// </summary>
    internal static unsafe std.lu* AdvanceByFiveBytes(std.lu* h, int _Off)
    {
        h->_Myptr += _Off * 5;
        return h;
    }

    /// <summary>
    /// Stores a component_control_t pointer as the iterator's position; GetComponentControlIterator
    /// reads it back.
    /// </summary>
    internal static unsafe std.lf* SetComponentControlIterator(std.lf* h, descriptor.digital_copy_control.component_control_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Returns the position stored by SetComponentControlIterator, unchanged.
    /// </summary>
    internal static unsafe descriptor.digital_copy_control.component_control_t* GetComponentControlIterator(std.lf* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Adds _Off times 40 to _Myptr, the same factor the event_group allocation and count helpers
    /// use.
    /// </summary>
    internal static unsafe std.EventGroupPointerCell* AdvanceByFortyBytes(std.EventGroupPointerCell* h, int _Off)
    {
        h->_Myptr += _Off * 40;
        return h;
    }

    /// <summary>
    /// Sets the iterator's position to an event_group data_t element; no bounds are checked here.
    /// </summary>
    internal static unsafe std.rz* SetEventGroupIterator(std.rz* h, descriptor.event_group.data_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Returns the event_group data_t pointer held in _Myptr.
    /// </summary>
    internal static unsafe descriptor.event_group.data_t* GetEventGroupIterator(std.rz* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Shifting _Off left by 3 multiplies it by 8, so _Off 4 adds 32 to _Myptr.
    /// </summary>
    internal static unsafe std.lx* AdvanceByEightBytes(std.lx* h, int _Off)
    {
        h->_Myptr += _Off << 3;
        return h;
    }

    /// <summary>
    /// Stores an event45_t element pointer as the iterator's position.
    /// </summary>
    internal static unsafe std.li* SetEventGroupEvent45Iterator(std.li* h, descriptor.event_group.event45_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Reads back the event45_t pointer set by SetEventGroupEvent45Iterator.
    /// </summary>
    internal static unsafe descriptor.event_group.event45_t* GetEventGroupEvent45Iterator(std.li* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Adds _Off to _Myptr unscaled, so one unit of offset is one unit of pointer movement.
    /// </summary>
    internal static unsafe std.lz* AdvanceByOneByte(std.lz* h, int _Off)
    {
        h->_Myptr += _Off;
        return h;
    }

    /// <summary>
    /// Sets the byte iterator to _Parg; together with AllocateByteBuffer this walks a raw byte
    /// block.
    /// </summary>
    internal static unsafe std.lj* SetByteIterator(std.lj* h, byte* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Adds _Off times 64 to _Myptr; _Off 2 adds 128.
    /// </summary>
    internal static unsafe std.DataContentPointerCell* AdvanceBySixtyFourBytes(std.DataContentPointerCell* h, int _Off)
    {
        h->_Myptr += _Off * 64;
        return h;
    }

    /// <summary>
    /// Stores a data_content data_t pointer as the iterator's position.
    /// </summary>
    internal static unsafe std.qw* SetDataContentIterator(std.qw* h, descriptor.data_content.data_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Adds _Off times 48 to _Myptr, matching the 48 used by the extended_event allocation and
    /// count helpers.
    /// </summary>
    internal static unsafe std.ExtendedEventPointerCell* AdvanceByFortyEightBytes(std.ExtendedEventPointerCell* h, int _Off)
    {
        h->_Myptr += _Off * 48;
        return h;
    }

    /// <summary>
    /// Points the iterator at an extended_event data_t element.
    /// </summary>
    internal static unsafe std.sa* SetExtendedEventIterator(std.sa* h, descriptor.extended_event.data_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Returns the extended_event data_t pointer held by the iterator.
    /// </summary>
    internal static unsafe descriptor.extended_event.data_t* GetExtendedEventIterator(std.sa* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Moves _Myptr back by a fixed 80 with no offset argument, so each call steps back exactly one
    /// 80-unit stride.
    /// </summary>
    internal static unsafe std.lb* StepBackByEightyBytes(std.lb* h)
    {
        h->_Myptr += -80;
        return h;
    }

    /// <summary>
    /// Stores an extended_event item_t pointer as the iterator's position.
    /// </summary>
    internal static unsafe std.lk* SetExtendedEventItemIterator(std.lk* h, descriptor.extended_event.item_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    internal static unsafe void AssignExtendedEventItemIterator(std.lk* h, std.lk* _Right)
    {
    }

    /// <summary>
    /// Adds _Off times 20 to _Myptr for the LDT linkage cell type.
    /// </summary>
    internal static unsafe std.LdtLinkagePointerCell* AdvanceByTwentyBytes(std.LdtLinkagePointerCell* h, int _Off)
    {
        h->_Myptr += _Off * 20;
        return h;
    }

    /// <summary>
    /// Sets the iterator to an ldt_linkage data_t element.
    /// </summary>
    internal static unsafe std.sb* SetLdtLinkageIterator(std.sb* h, descriptor.ldt_linkage.data_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Returns the ldt_linkage data_t pointer stored in _Myptr.
    /// </summary>
    internal static unsafe descriptor.ldt_linkage.data_t* GetLdtLinkageIterator(std.sb* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Adds _Off times 4 to _Myptr for std.md iterators.
    /// </summary>
    internal static unsafe std.md* AdvanceByFourBytes(std.md* h, int _Off)
    {
        h->_Myptr += _Off << 2;
        return h;
    }

    /// <summary>
    /// Stores an ldt_linkage description_t pointer as the iterator's position.
    /// </summary>
    internal static unsafe std.ll* SetLdtLinkageDescriptionIterator(std.ll* h, descriptor.ldt_linkage.description_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Reads back the description_t pointer set by SetLdtLinkageDescriptionIterator.
    /// </summary>
    internal static unsafe descriptor.ldt_linkage.description_t* GetLdtLinkageDescriptionIterator(std.ll* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Adds _Off times 40 to _Myptr, the factor the series allocation and count helpers also use.
    /// </summary>
    internal static unsafe std.RangeTagMx* AdvanceByFortyBytes(std.RangeTagMx* h, int _Off)
    {
        h->_Myptr += _Off * 40;
        return h;
    }

    /// <summary>
    /// Points the iterator at a series data_t element.
    /// </summary>
    internal static unsafe std.sc* SetSeriesIterator(std.sc* h, descriptor.series.data_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Returns the series data_t pointer held by the iterator.
    /// </summary>
    internal static unsafe descriptor.series.data_t* GetSeriesIterator(std.sc* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Adds _Off times 16 to _Myptr; _Off 3 adds 48.
    /// </summary>
    internal static unsafe std.ParentalRatingPointerCell* AdvanceBySixteenBytes(std.ParentalRatingPointerCell* h, int _Off)
    {
        h->_Myptr += _Off * 16;
        return h;
    }

    /// <summary>
    /// Stores a parental_rating data_t pointer as the iterator's position.
    /// </summary>
    internal static unsafe std.sd* SetParentalRatingIterator(std.sd* h, descriptor.parental_rating.data_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Returns the parental_rating data_t pointer in _Myptr.
    /// </summary>
    internal static unsafe descriptor.parental_rating.data_t* GetParentalRatingIterator(std.sd* h)
    {
        return h->_Myptr;
    }

    /// <summary>
    /// Adds _Off times 4 to _Myptr for std.mf iterators.
    /// </summary>
    internal static unsafe std.mf* AdvanceByFourBytes(std.mf* h, int _Off)
    {
        h->_Myptr += _Off << 2;
        return h;
    }

    /// <summary>
    /// Sets the iterator to a country_rating_t element pointer.
    /// </summary>
    internal static unsafe std.lm* SetCountryRatingIterator(std.lm* h, descriptor.parental_rating.country_rating_t* _Parg, std._Container_base0* _Pvector)
    {
        h->_Myptr = _Parg;
        return h;
    }

    /// <summary>
    /// Stores the node pointer in _Mynode; the node is not read or checked.
    /// </summary>
    internal static unsafe std.qm* SetTreeNodeIterator(std.qm* h, std.qo* _Pnode, std.rt* _Plist)
    {
        h->_Mynode = _Pnode;
        return h;
    }

    /// <summary>
    /// Gives the address 16 bytes past the start of the held node, reinterpreted as QxNode*; it is
    /// computed from _Mynode alone, so a null node yields address 16.
    /// </summary>
    internal static unsafe std.QxNode* GetTreeNodeSentinel(std.qm* h)
    {
        return (std.QxNode*)((byte*)h->_Mynode + 16);
    }

    /// <summary>
    /// Same as the std.qm overload, but for nodes of type qt.
    /// </summary>
    internal static unsafe std.qr* SetTreeNodeIterator(std.qr* h, std.qt* _Pnode, std.ru* _Plist)
    {
        h->_Mynode = _Pnode;
        return h;
    }

    /// <summary>
    /// Returns the address 16 bytes into the qt node held by the iterator, typed as qz*.
    /// </summary>
    internal static unsafe std.qz* GetTreeNodeSentinel(std.qr* h)
    {
        return (std.qz*)((byte*)h->_Mynode + 16);
    }

    /// <summary>
    /// Passes the QxNode pointer through unchanged.
    /// </summary>
    internal static unsafe std.QxNode* IdentityTreeIterator(std.QxNode* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Passes the qz pointer through unchanged.
    /// </summary>
    internal static unsafe std.qz* IdentityTreeIterator(std.qz* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Subtracts _Myfirst from _Myend, casts the difference to uint, then shifts right by 2; a
    /// difference of 12 gives 3, and 13 also gives 3, because the shift rounds down.
    /// </summary>
    internal static unsafe uint CountFourByteElements(std.lr* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 2;
    }

    /// <summary>
    /// Returns the allocator pointer it was given.
    /// </summary>
    internal static unsafe std.sg* IdentityAllocator(std.sg* h)
    {
        return h;
    }

    /// <summary>
    /// Releases a block obtained from AllocateNibbleBuffer by passing it to Module1.delete.
    /// </summary>
    internal static unsafe void FreeNibbleBuffer(std.sg* h, descriptor.content.nibble_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Returns null for a zero count without allocating; otherwise it requests _Count times 4 from
    /// Module1.new.
    /// </summary>
    internal static unsafe descriptor.content.nibble_t* AllocateNibbleBuffer(std.nk* h, uint _Count)
    {
        void* ret = null;

        // A zero count is the normal empty case: ret stays null and no failure path is taken.
        if (_Count != 0u)
        {
            // 1073741823 is the largest count whose product with 4 fits in 32 bits: 1073741823 × 4
            // = 4294967292, while 1073741824 × 4 would wrap to 0. The check keeps the size passed
            // to new from wrapping.
            if (1073741823u < _Count)
            {
                // On both failure paths iko runs before null is returned, so a null result with a
                // nonzero _Count signals failure.
                iko();
                return null;
            }

            // For _Count 3 this requests 12.
            ret = Module1.@new(_Count << 2);

            // A null result from Module1.new is handled the same way as an oversized count.
            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.content.nibble_t*)ret;
    }

    /// <summary>
    /// Reports the same limit that AllocateNibbleBuffer enforces, so callers can check a count
    /// before allocating.
    /// </summary>
    internal static unsafe uint MaxNibbleCount(std.nk* h)
    {
        return 1073741823u;
    }

    /// <summary>
    /// The pointer difference is divided by 5, rounding down; a difference of 15 gives 3.
    /// </summary>
    internal static unsafe uint CountFiveByteElements(std.lt* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 5;
    }

    /// <summary>
    /// Returns the allocator pointer unchanged.
    /// </summary>
    internal static unsafe std.sh* IdentityAllocator(std.sh* h)
    {
        return h;
    }

    /// <summary>
    /// Hands a block from AllocateComponentControlBuffer back to Module1.delete.
    /// </summary>
    internal static unsafe void FreeComponentControlBuffer(std.sh* h, descriptor.digital_copy_control.component_control_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Same flow as AllocateNibbleBuffer, with a scale of 5: a zero count gives null, and a valid
    /// count requests _Count × 5.
    /// </summary>
    internal static unsafe descriptor.digital_copy_control.component_control_t* AllocateComponentControlBuffer(std.no* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 858993459 × 5 = 4294967295, exactly uint.MaxValue, so any larger count would
            // overflow the size.
            if (858993459u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 5);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.digital_copy_control.component_control_t*)ret;
    }

    /// <summary>
    /// Matches the limit checked in AllocateComponentControlBuffer.
    /// </summary>
    internal static unsafe uint MaxComponentControlCount(std.no* h)
    {
        return 858993459u;
    }

    /// <summary>
    /// Divides the _Myend minus _Myfirst difference by 4 via a right shift of 2.
    /// </summary>
    internal static unsafe uint CountFourByteElements(std.lv* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 2;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sj* IdentityAllocator(std.sj* h)
    {
        return h;
    }

    /// <summary>
    /// Frees an event_t block from AllocateEventGroupEventBuffer with Module1.delete.
    /// </summary>
    internal static unsafe void FreeEventGroupEventBuffer(std.sj* h, descriptor.event_group.event_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 4 for event_t elements: null for zero, and iko followed by null when the
    /// count is above the cap or new fails.
    /// </summary>
    internal static unsafe descriptor.event_group.event_t* AllocateEventGroupEventBuffer(std.ns* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // With 1073741823 as the cap, the shifted size stays at or below 4294967292.
            if (1073741823u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 2);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.event_group.event_t*)ret;
    }

    /// <summary>
    /// Returns the cap used by AllocateEventGroupEventBuffer.
    /// </summary>
    internal static unsafe uint MaxEventGroupEventCount(std.ns* h)
    {
        return 1073741823u;
    }

    /// <summary>
    /// The shift right by 3 divides the pointer difference by 8; 40 gives 5.
    /// </summary>
    internal static unsafe uint CountEightByteElements(std.lw* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 3;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sk* IdentityAllocator(std.sk* h)
    {
        return h;
    }

    /// <summary>
    /// Releases an event45_t block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeEventGroupEvent45Buffer(std.sk* h, descriptor.event_group.event45_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 8, using a shift by 3, for event45_t elements, with the shared zero, cap
    /// and failure handling.
    /// </summary>
    internal static unsafe descriptor.event_group.event45_t* AllocateEventGroupEvent45Buffer(std.nw* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 536870911 × 8 = 4294967288 fits in uint; one more would reach 2^32 and wrap to 0.
            if (536870911u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 3);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.event_group.event45_t*)ret;
    }

    /// <summary>
    /// Reports the cap checked by AllocateEventGroupEvent45Buffer.
    /// </summary>
    internal static unsafe uint MaxEventGroupEvent45Count(std.nw* h)
    {
        return 536870911u;
    }

    /// <summary>
    /// Requests exactly _Count from Module1.new, with no scaling; zero returns null without
    /// allocating, and a null from new calls iko and returns null.
    /// </summary>
    internal static unsafe byte* AllocateByteBuffer(std.nz* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (uint.MaxValue < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (byte*)ret;
    }

    /// <summary>
    /// Returns uint.MaxValue, the full range of a byte count.
    /// </summary>
    internal static unsafe uint MaxByteCount(std.ob* h)
    {
        return uint.MaxValue;
    }

    /// <summary>
    /// Divides the pointer difference by 80, rounding down; a difference of 160 gives 2.
    /// </summary>
    internal static unsafe uint CountEightyByteElements(std.ma* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 80;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sl* IdentityAllocator(std.sl* h)
    {
        return h;
    }

    /// <summary>
    /// Returns an item_t block from AllocateExtendedEventItemBuffer to Module1.delete.
    /// </summary>
    internal static unsafe void FreeExtendedEventItemBuffer(std.sl* h, descriptor.extended_event.item_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 80 for item_t elements, following the shared zero, cap and failure
    /// pattern.
    /// </summary>
    internal static unsafe descriptor.extended_event.item_t* AllocateExtendedEventItemBuffer(std.of* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 53687091 × 80 = 4294967280, the largest multiple of 80 that fits in uint.
            if (53687091u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 80);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.extended_event.item_t*)ret;
    }

    /// <summary>
    /// Matches the cap in AllocateExtendedEventItemBuffer.
    /// </summary>
    internal static unsafe uint MaxExtendedEventItemCount(std.of* h)
    {
        return 53687091u;
    }

    /// <summary>
    /// Shifts the pointer difference right by 2 to count elements.
    /// </summary>
    internal static unsafe uint CountFourByteElements(std.mc* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 2;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sm* IdentityAllocator(std.sm* h)
    {
        return h;
    }

    /// <summary>
    /// Frees a description_t block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeLdtLinkageDescriptionBuffer(std.sm* h, descriptor.ldt_linkage.description_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 4 for description_t elements, with the same cap as the other 4-scale
    /// allocators.
    /// </summary>
    internal static unsafe descriptor.ldt_linkage.description_t* AllocateLdtLinkageDescriptionBuffer(std.oj* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (1073741823u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 2);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.ldt_linkage.description_t*)ret;
    }

    /// <summary>
    /// Reports the cap checked by AllocateLdtLinkageDescriptionBuffer.
    /// </summary>
    internal static unsafe uint MaxLdtLinkageDescriptionCount(std.oj* h)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Divides the pointer difference by 4.
    /// </summary>
    internal static unsafe uint CountFourByteElements(std.me* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 2;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sn* IdentityAllocator(std.sn* h)
    {
        return h;
    }

    /// <summary>
    /// Releases a country_rating_t block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeCountryRatingBuffer(std.sn* h, descriptor.parental_rating.country_rating_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 4 for country_rating_t elements: null on zero, and iko then null on
    /// overflow or allocation failure.
    /// </summary>
    internal static unsafe descriptor.parental_rating.country_rating_t* AllocateCountryRatingBuffer(std.oo* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (1073741823u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 2);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.parental_rating.country_rating_t*)ret;
    }

    /// <summary>
    /// Same cap as AllocateCountryRatingBuffer.
    /// </summary>
    internal static unsafe uint MaxCountryRatingCount(std.oo* h)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Divides the pointer difference by 60; a difference of 120 gives 2.
    /// </summary>
    internal static unsafe uint CountSixtyByteElements(std.ShortEventTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 60;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.so* IdentityAllocator(std.so* h)
    {
        return h;
    }

    /// <summary>
    /// Frees a short_event block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeShortEventBuffer(std.so* h, descriptor.short_event.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 60 for short_event data_t elements.
    /// </summary>
    internal static unsafe descriptor.short_event.data_t* AllocateShortEventBuffer(std.ot* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 71582788 × 60 = 4294967280, while 71582789 × 60 exceeds uint.MaxValue.
            if (71582788u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 60u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.short_event.data_t*)ret;
    }

    /// <summary>
    /// Returns the cap used by AllocateShortEventBuffer.
    /// </summary>
    internal static unsafe uint MaxShortEventCount(std.ot* h)
    {
        return 71582788u;
    }

    /// <summary>
    /// A right shift of 5 divides the pointer difference by 32; 96 gives 3.
    /// </summary>
    internal static unsafe uint CountThirtyTwoByteElements(std.ComponentTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 5;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sp* IdentityAllocator(std.sp* h)
    {
        return h;
    }

    /// <summary>
    /// Releases a component data_t block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeComponentBuffer(std.sp* h, descriptor.component.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 32 for component data_t elements, with the shared guard pattern.
    /// </summary>
    internal static unsafe descriptor.component.data_t* AllocateComponentBuffer(std.ox* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 134217727 × 32 = 4294967264, the largest multiple of 32 within uint.
            if (134217727u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 32u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.component.data_t*)ret;
    }

    /// <summary>
    /// Matches the cap in AllocateComponentBuffer.
    /// </summary>
    internal static unsafe uint MaxComponentCount(std.ox* h)
    {
        return 134217727u;
    }

    /// <summary>
    /// Divides the pointer difference by 44; 88 gives 2.
    /// </summary>
    internal static unsafe uint CountFortyFourByteElements(std.AudioComponentTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 44;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sq* IdentityAllocator(std.sq* h)
    {
        return h;
    }

    /// <summary>
    /// Frees an audio_component block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeAudioComponentBuffer(std.sq* h, descriptor.audio_component.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 44 for audio_component data_t elements.
    /// </summary>
    internal static unsafe descriptor.audio_component.data_t* AllocateAudioComponentBuffer(std.pb* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 97612893 × 44 = 4294967292 fits in uint; the next count would not.
            if (97612893u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 44u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.audio_component.data_t*)ret;
    }

    /// <summary>
    /// Returns the cap checked by AllocateAudioComponentBuffer.
    /// </summary>
    internal static unsafe uint MaxAudioComponentCount(std.pb* h)
    {
        return 97612893u;
    }

    /// <summary>
    /// A right shift of 4 divides the pointer difference by 16.
    /// </summary>
    internal static unsafe uint CountSixteenByteElements(std.ContentTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 4;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sr* IdentityAllocator(std.sr* h)
    {
        return h;
    }

    /// <summary>
    /// Releases a content data_t block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeContentBuffer(std.sr* h, descriptor.content.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 16 for content data_t elements: zero gives null, and overflow or a failed
    /// new calls iko and returns null.
    /// </summary>
    internal static unsafe descriptor.content.data_t* AllocateContentBuffer(std.ContentAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 268435455 × 16 = 4294967280, the largest multiple of 16 below 2^32.
            if (268435455u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 16u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.content.data_t*)ret;
    }

    /// <summary>
    /// Matches the cap in AllocateContentBuffer.
    /// </summary>
    internal static unsafe uint MaxContentCount(std.ContentAllocator* h)
    {
        return 268435455u;
    }

    /// <summary>
    /// Divides the pointer difference by 20, rounding down.
    /// </summary>
    internal static unsafe uint CountTwentyByteElements(std.DigitalCopyControlTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 20;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.ss* IdentityAllocator(std.ss* h)
    {
        return h;
    }

    /// <summary>
    /// Frees a digital_copy_control data_t block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeDigitalCopyDataBuffer(std.ss* h, descriptor.digital_copy_control.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 20 for digital_copy_control data_t elements.
    /// </summary>
    internal static unsafe descriptor.digital_copy_control.data_t* AllocateDigitalCopyDataBuffer(std.DigitalCopyAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 214748364 × 20 = 4294967280; one more would exceed uint.MaxValue.
            if (214748364u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 20u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.digital_copy_control.data_t*)ret;
    }

    /// <summary>
    /// Returns the cap used by AllocateDigitalCopyDataBuffer.
    /// </summary>
    internal static unsafe uint MaxDigitalCopyDataCount(std.DigitalCopyAllocator* h)
    {
        return 214748364u;
    }

    /// <summary>
    /// Divides the pointer difference by 40.
    /// </summary>
    internal static unsafe uint CountFortyByteElements(std.EventGroupTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 40;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.st* IdentityAllocator(std.st* h)
    {
        return h;
    }

    /// <summary>
    /// Releases an event_group data_t block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeEventGroupBuffer(std.st* h, descriptor.event_group.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 40 for event_group data_t elements.
    /// </summary>
    internal static unsafe descriptor.event_group.data_t* AllocateEventGroupBuffer(std.EventGroupAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 107374182 × 40 = 4294967280, the largest multiple of 40 within uint.
            if (107374182u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 40u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.event_group.data_t*)ret;
    }

    /// <summary>
    /// Matches the cap in AllocateEventGroupBuffer.
    /// </summary>
    internal static unsafe uint MaxEventGroupCount(std.EventGroupAllocator* h)
    {
        return 107374182u;
    }

    /// <summary>
    /// Divides the pointer difference by 48; 144 gives 3.
    /// </summary>
    internal static unsafe uint CountFortyEightByteElements(std.ExtendedEventTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 48;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.su* IdentityAllocator(std.su* h)
    {
        return h;
    }

    /// <summary>
    /// Frees an extended_event data_t block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeExtendedEventBuffer(std.su* h, descriptor.extended_event.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 48 for extended_event data_t elements.
    /// </summary>
    internal static unsafe descriptor.extended_event.data_t* AllocateExtendedEventBuffer(std.ExtendedEventAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 89478485 × 48 = 4294967280, so this cap keeps the size within 32 bits.
            if (89478485u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 48u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.extended_event.data_t*)ret;
    }

    /// <summary>
    /// Returns the cap checked by AllocateExtendedEventBuffer.
    /// </summary>
    internal static unsafe uint MaxExtendedEventCount(std.ExtendedEventAllocator* h)
    {
        return 89478485u;
    }

    /// <summary>
    /// Divides the pointer difference by 20.
    /// </summary>
    internal static unsafe uint CountTwentyByteElements(std.LdtLinkageTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 20;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sv* IdentityAllocator(std.sv* h)
    {
        return h;
    }

    /// <summary>
    /// Releases an ldt_linkage data_t block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeLdtLinkageBuffer(std.sv* h, descriptor.ldt_linkage.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 20 for ldt_linkage data_t elements, with the same cap as the digital copy
    /// data allocator.
    /// </summary>
    internal static unsafe descriptor.ldt_linkage.data_t* AllocateLdtLinkageBuffer(std.LdtLinkageAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (214748364u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 20u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.ldt_linkage.data_t*)ret;
    }

    /// <summary>
    /// Matches the cap in AllocateLdtLinkageBuffer.
    /// </summary>
    internal static unsafe uint MaxLdtLinkageCount(std.LdtLinkageAllocator* h)
    {
        return 214748364u;
    }

    /// <summary>
    /// Divides the pointer difference by 40.
    /// </summary>
    internal static unsafe uint CountFortyByteElements(std.SeriesTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) / 40;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sw* IdentityAllocator(std.sw* h)
    {
        return h;
    }

    /// <summary>
    /// Frees a series data_t block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeSeriesBuffer(std.sw* h, descriptor.series.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 40 for series data_t elements, capped at 107374182.
    /// </summary>
    internal static unsafe descriptor.series.data_t* AllocateSeriesBuffer(std.SeriesAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (107374182u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 40u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.series.data_t*)ret;
    }

    /// <summary>
    /// Returns the cap used by AllocateSeriesBuffer.
    /// </summary>
    internal static unsafe uint MaxSeriesCount(std.SeriesAllocator* h)
    {
        return 107374182u;
    }

    /// <summary>
    /// A right shift of 4 divides the pointer difference by 16.
    /// </summary>
    internal static unsafe uint CountSixteenByteElements(std.ParentalRatingTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 4;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sx* IdentityAllocator(std.sx* h)
    {
        return h;
    }

    /// <summary>
    /// Releases a parental_rating data_t block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeParentalRatingBuffer(std.sx* h, descriptor.parental_rating.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 16 for parental_rating data_t elements, capped at 268435455.
    /// </summary>
    internal static unsafe descriptor.parental_rating.data_t* AllocateParentalRatingBuffer(std.ParentalRatingAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (268435455u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 16u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.parental_rating.data_t*)ret;
    }

    /// <summary>
    /// Matches the cap in AllocateParentalRatingBuffer.
    /// </summary>
    internal static unsafe uint MaxParentalRatingCount(std.ParentalRatingAllocator* h)
    {
        return 268435455u;
    }

    /// <summary>
    /// A right shift of 6 divides the pointer difference by 64; 192 gives 3.
    /// </summary>
    internal static unsafe uint CountSixtyFourByteElements(std.DataContentTraits* h)
    {
        return (uint)(h->_Myend - h->_Myfirst) >> 6;
    }

    /// <summary>
    /// Returns h unchanged.
    /// </summary>
    internal static unsafe std.sy* IdentityAllocator(std.sy* h)
    {
        return h;
    }

    /// <summary>
    /// Frees a data_content data_t block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeDataContentBuffer(std.sy* h, descriptor.data_content.data_t* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates _Count × 64 for data_content data_t elements.
    /// </summary>
    internal static unsafe descriptor.data_content.data_t* AllocateDataContentBuffer(std.DataContentAllocator* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            // 67108863 × 64 = 4294967232; 67108864 × 64 would equal 2^32 and wrap to 0.
            if (67108863u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 64u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.data_content.data_t*)ret;
    }

    /// <summary>
    /// Returns the cap checked by AllocateDataContentBuffer.
    /// </summary>
    internal static unsafe uint MaxDataContentCount(std.DataContentAllocator* h)
    {
        return 67108863u;
    }

    /// <summary>
    /// Reinterprets the head node pointer as the address of its first pointer-sized slot, the same
    /// slot GetTreeNodeLeftLink returns for any node.
    /// </summary>
    internal static unsafe std.qo** GetTreeHeadLink(std.nc* h)
    {
        return (std.qo**)h->_Myhead;
    }

    /// <summary>
    /// Returns the address of the head node's second pointer-sized slot, the slot
    /// GetTreeNodeParentLink returns for a node.
    /// </summary>
    internal static unsafe std.qo** GetTreeEndLink(std.nc* h)
    {
        return (std.qo**)h->_Myhead + 1;
    }

    /// <summary>
    /// Builds an empty container: size zero, with the head taken from eqt.
    /// </summary>
    internal static unsafe std.nh* ConstructTreeContainer(std.nh* h, std.ql* _Al)
    {
        // Both fields are cleared first, so the container holds a null head and zero size while
        // eqt, which receives the container itself, runs.
        h->_Myhead = null;
        h->_Mysize = 0;
        // The head pointer is only valid after this assignment, so GetTreeHeadLink and
        // GetTreeEndLink must not be used on the container before construction finishes.
        h->_Myhead = eqt((std.qp*)h);
        return h;
    }

    /// <summary>
    /// Returns result and leaves h untouched.
    /// </summary>
    internal static unsafe std.SzBase* IdentityTreeAllocator(std.qp* h, std.SzBase* result)
    {
        return result;
    }

    /// <summary>
    /// Releases a qo node block through Module1.delete.
    /// </summary>
    internal static unsafe void FreeTreeNodeBuffer(std.SzBase* h, std.qo* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Returns the address 13 bytes into the node as an sbyte pointer, without reading memory.
    /// </summary>
    internal static unsafe sbyte* GetTreeNodeValueAddress(std.qo* _Pnode)
    {
        return (sbyte*)_Pnode + 13;
    }

    /// <summary>
    /// The node's first pointer-sized slot is returned as the left link.
    /// </summary>
    internal static unsafe std.qo** GetTreeNodeLeftLink(std.qo* _Pnode)
    {
        return (std.qo**)_Pnode;
    }

    /// <summary>
    /// One pointer width past the node start is treated as the parent link.
    /// </summary>
    internal static unsafe std.qo** GetTreeNodeParentLink(std.qo* _Pnode)
    {
        return (std.qo**)_Pnode + 1;
    }

    /// <summary>
    /// Two pointer widths past the node start is treated as the right link; together with the two
    /// accessors above, this fixes the order left, parent, right.
    /// </summary>
    internal static unsafe std.qo** GetTreeNodeRightLink(std.qo* _Pnode)
    {
        return (std.qo**)_Pnode + 2;
    }

    /// <summary>
    /// Same as the std.nc overload, for qt nodes: the head node's first pointer-sized slot.
    /// </summary>
    internal static unsafe std.qt** GetTreeHeadLink(std.nd* h)
    {
        return (std.qt**)h->_Myhead;
    }

    /// <summary>
    /// Returns the second pointer-sized slot of the qt head node.
    /// </summary>
    internal static unsafe std.qt** GetTreeEndLink(std.nd* h)
    {
        return (std.qt**)h->_Myhead + 1;
    }

    /// <summary>
    /// Builds an empty qt container: it clears _Myhead and _Mysize, then stores the head returned
    /// by eqw, which is passed the container itself.
    /// </summary>
    internal static unsafe std.ni* ConstructTreeContainer(std.ni* h, std.qq* _Al)
    {
        h->_Myhead = null;
        h->_Mysize = 0;
        h->_Myhead = eqw((std.qu*)h);
        return h;
    }

    /// <summary>
    /// Returns result and ignores h.
    /// </summary>
    internal static unsafe std.ta* IdentityTreeAllocator(std.qu* h, std.ta* result)
    {
        return result;
    }

    /// <summary>
    /// Frees a qt node block with Module1.delete.
    /// </summary>
    internal static unsafe void FreeTreeNodeBuffer(std.ta* h, std.qt* _Ptr, uint _Count)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Returns the byte address 13 into a qt node, the same offset used for qo nodes.
    /// </summary>
    internal static unsafe sbyte* GetTreeNodeValueAddress(std.qt* _Pnode)
    {
        return (sbyte*)_Pnode + 13;
    }

    /// <summary>
    /// Returns the qt node's first pointer slot as its left link.
    /// </summary>
    internal static unsafe std.qt** GetTreeNodeLeftLink(std.qt* _Pnode)
    {
        return (std.qt**)_Pnode;
    }

    /// <summary>
    /// Returns the slot one pointer width into the qt node as its parent link.
    /// </summary>
    internal static unsafe std.qt** GetTreeNodeParentLink(std.qt* _Pnode)
    {
        return (std.qt**)_Pnode + 1;
    }

    /// <summary>
    /// Returns the slot two pointer widths into the qt node as its right link.
    /// </summary>
    internal static unsafe std.qt** GetTreeNodeRightLink(std.qt* _Pnode)
    {
        return (std.qt**)_Pnode + 2;
    }

    /// <summary>
    /// Adds _Off times 60 to _Myptr; _Off 2 adds 120.
    /// </summary>
    internal static unsafe std.rv* AdvanceBySixtyBytes(std.rv* h, int _Off)
    {
        h->_Myptr += _Off * 60;
        return h;
    }

    /// <summary>
    /// Adds _Off times 32 to _Myptr.
    /// </summary>
    internal static unsafe std.rw* AdvanceByThirtyTwoBytes(std.rw* h, int _Off)
    {
        h->_Myptr += _Off * 32;
        return h;
    }

    /// <summary>
    /// Adds _Off times 44 to _Myptr.
    /// </summary>
    internal static unsafe std.rx* AdvanceByFortyFourBytes(std.rx* h, int _Off)
    {
        h->_Myptr += _Off * 44;
        return h;
    }

    /// <summary>
    /// Adds _Off times 16 to _Myptr.
    /// </summary>
    internal static unsafe std.ry* AdvanceBySixteenBytes(std.ry* h, int _Off)
    {
        h->_Myptr += _Off * 16;
        return h;
    }

    /// <summary>
    /// Adds _Off times 4 to the nibble iterator's _Myptr, the same scale AllocateNibbleBuffer uses.
    /// </summary>
    internal static unsafe std.lg* AdvanceByFourBytes(std.lg* h, int _Off)
    {
        h->_Myptr += _Off << 2;
        return h;
    }

    /// <summary>
    /// Adds _Off times 20 to the digital copy data iterator.
    /// </summary>
    internal static unsafe std.qv* AdvanceByTwentyBytes(std.qv* h, int _Off)
    {
        h->_Myptr += _Off * 20;
        return h;
    }

    /// <summary>
    /// Adds _Off times 5 to the component_control iterator.
    /// </summary>
    internal static unsafe std.lf* AdvanceByFiveBytes(std.lf* h, int _Off)
    {
        h->_Myptr += _Off * 5;
        return h;
    }

    /// <summary>
    /// Adds _Off times 40 to the event_group iterator.
    /// </summary>
    internal static unsafe std.rz* AdvanceByFortyBytes(std.rz* h, int _Off)
    {
        h->_Myptr += _Off * 40;
        return h;
    }

    /// <summary>
    /// Adds _Off times 8 to the event45 iterator.
    /// </summary>
    internal static unsafe std.li* AdvanceByEightBytes(std.li* h, int _Off)
    {
        h->_Myptr += _Off << 3;
        return h;
    }

    /// <summary>
    /// Adds _Off unscaled to the byte iterator.
    /// </summary>
    internal static unsafe std.lj* AdvanceByOneByte(std.lj* h, int _Off)
    {
        h->_Myptr += _Off;
        return h;
    }

    /// <summary>
    /// Adds _Off times 64 to the data_content iterator.
    /// </summary>
    internal static unsafe std.qw* AdvanceBySixtyFourBytes(std.qw* h, int _Off)
    {
        h->_Myptr += _Off * 64;
        return h;
    }

    /// <summary>
    /// Adds _Off times 48 to the extended_event iterator.
    /// </summary>
    internal static unsafe std.sa* AdvanceByFortyEightBytes(std.sa* h, int _Off)
    {
        h->_Myptr += _Off * 48;
        return h;
    }

    /// <summary>
    /// Moves the item iterator back by a fixed 80, matching the divisor in CountEightyByteElements.
    /// </summary>
    internal static unsafe std.lk* StepBackByEightyBytes(std.lk* h)
    {
        h->_Myptr += -80;
        return h;
    }

    /// <summary>
    /// Adds _Off times 20 to the ldt_linkage iterator.
    /// </summary>
    internal static unsafe std.sb* AdvanceByTwentyBytes(std.sb* h, int _Off)
    {
        h->_Myptr += _Off * 20;
        return h;
    }

    /// <summary>
    /// Adds _Off times 4 to the description iterator.
    /// </summary>
    internal static unsafe std.ll* AdvanceByFourBytes(std.ll* h, int _Off)
    {
        h->_Myptr += _Off << 2;
        return h;
    }

    /// <summary>
    /// Adds _Off times 40 to the series iterator.
    /// </summary>
    internal static unsafe std.sc* AdvanceByFortyBytes(std.sc* h, int _Off)
    {
        h->_Myptr += _Off * 40;
        return h;
    }

    /// <summary>
    /// Adds _Off times 16 to the parental_rating iterator.
    /// </summary>
    internal static unsafe std.sd* AdvanceBySixteenBytes(std.sd* h, int _Off)
    {
        h->_Myptr += _Off * 16;
        return h;
    }

    /// <summary>
    /// Adds _Off times 4 to the country_rating iterator.
    /// </summary>
    internal static unsafe std.lm* AdvanceByFourBytes(std.lm* h, int _Off)
    {
        h->_Myptr += _Off << 2;
        return h;
    }

    /// <summary>
    /// Stores the qo node in the std.lc iterator; TreeIteratorEquals compares these stored nodes.
    /// </summary>
    internal static unsafe std.lc* SetTreeNodeIterator(std.lc* h, std.qo* _Pnode, std.rt* _Plist)
    {
        h->_Mynode = _Pnode;
        return h;
    }

    /// <summary>
    /// Returns the address 16 bytes past the stored node, typed as QxNode*.
    /// </summary>
    internal static unsafe std.QxNode* GetTreeNodeSentinel(std.lc* h)
    {
        return (std.QxNode*)((byte*)h->_Mynode + 16);
    }

    /// <summary>
    /// Two iterators are equal only when they hold the same node pointer; the bool is marshaled as
    /// a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeIteratorEquals(std.lc* h, std.lc* _Right)
    {
        return h->_Mynode == _Right->_Mynode;
    }

    /// <summary>
    /// Stores the qt node pointer in the std.ld iterator.
    /// </summary>
    internal static unsafe std.ld* SetTreeNodeIterator(std.ld* h, std.qt* _Pnode, std.ru* _Plist)
    {
        h->_Mynode = _Pnode;
        return h;
    }

    /// <summary>
    /// Returns the address 16 bytes into the held qt node, typed as qz*.
    /// </summary>
    internal static unsafe std.qz* GetTreeNodeSentinel(std.ld* h)
    {
        return (std.qz*)((byte*)h->_Mynode + 16);
    }

    /// <summary>
    /// Compares the two stored node pointers for identity; the result is marshaled as one byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeIteratorEquals(std.ld* h, std.ld* _Right)
    {
        return h->_Mynode == _Right->_Mynode;
    }

    /// <summary>
    /// Same checks and sizing as the std.nk overload: zero gives null, a count above 1073741823 or
    /// a failed new calls iko and returns null, and otherwise it allocates _Count × 4.
    /// </summary>
    internal static unsafe descriptor.content.nibble_t* AllocateNibbleBuffer(std.sg* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (1073741823u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 2);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.content.nibble_t*)ret;
    }

    /// <summary>
    /// Returns the same 1073741823 cap that both nibble allocators check.
    /// </summary>
    internal static unsafe uint MaxNibbleCount(std.sg* _Al)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Matches the std.no overload: it caps _Count at 858993459 and allocates _Count × 5.
    /// </summary>
    internal static unsafe descriptor.digital_copy_control.component_control_t* AllocateComponentControlBuffer(std.sh* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (858993459u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 5u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.digital_copy_control.component_control_t*)ret;
    }

    /// <summary>
    /// Reports the cap shared by both component_control allocators.
    /// </summary>
    internal static unsafe uint MaxComponentControlCount(std.sh* _Al)
    {
        return 858993459u;
    }

    /// <summary>
    /// Same as the std.ns overload: 4 per element, with a cap of 1073741823.
    /// </summary>
    internal static unsafe descriptor.event_group.event_t* AllocateEventGroupEventBuffer(std.sj* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (1073741823u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 2);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.event_group.event_t*)ret;
    }

    /// <summary>
    /// Returns the cap both event_t allocators check.
    /// </summary>
    internal static unsafe uint MaxEventGroupEventCount(std.sj* _Al)
    {
        return 1073741823u;
    }

    /// <summary>
    /// Matches the std.nw overload: 8 per element, with a cap of 536870911.
    /// </summary>
    internal static unsafe descriptor.event_group.event45_t* AllocateEventGroupEvent45Buffer(std.sk* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (536870911u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 3);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.event_group.event45_t*)ret;
    }

    /// <summary>
    /// Returns the cap both event45_t allocators check.
    /// </summary>
    internal static unsafe uint MaxEventGroupEvent45Count(std.sk* _Al)
    {
        return 536870911u;
    }

    /// <summary>
    /// Returns uint.MaxValue, the same value as the std.ob overload.
    /// </summary>
    internal static unsafe uint MaxByteCount(std.nz* _Al)
    {
        return uint.MaxValue;
    }

    /// <summary>
    /// Matches the std.of overload: 80 per element, with a cap of 53687091.
    /// </summary>
    internal static unsafe descriptor.extended_event.item_t* AllocateExtendedEventItemBuffer(std.sl* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (53687091u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count * 80u);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.extended_event.item_t*)ret;
    }

    /// <summary>
    /// Returns the cap both item_t allocators check.
    /// </summary>
    internal static unsafe uint MaxExtendedEventItemCount(std.sl* _Al)
    {
        return 53687091u;
    }

    /// <summary>
    /// Same as the std.oj overload: 4 per element, with a cap of 1073741823.
    /// </summary>
    internal static unsafe descriptor.ldt_linkage.description_t* AllocateLdtLinkageDescriptionBuffer(std.sm* h, uint _Count)
    {
        void* ret = null;

        if (_Count != 0u)
        {
            if (1073741823u < _Count)
            {
                iko();
                return null;
            }

            ret = Module1.@new(_Count << 2);

            if (ret == null)
            {
                iko();
                return null;
            }
        }

        return (descriptor.ldt_linkage.description_t*)ret;
    }

    /// <summary>
    /// Returns the cap both description_t allocators check.
    /// </summary>
    internal static unsafe uint MaxLdtLinkageDescriptionCount(std.sm* _Al)
    {
        return 1073741823u;
    }
}
