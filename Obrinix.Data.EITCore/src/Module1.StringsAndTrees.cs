/*
 * Provides pointer-level helpers for three data shapes. Byte and wide strings are laid out as a
 * 16-byte inline buffer or a heap pointer at offset 0, with the size at offset 16 and the capacity
 * at offset 20. Ordered trees have a container that holds a head node pointer at offset 0 and a
 * node count at offset 4. Small vectors are read as begin and end words. Assign helpers zero size
 * and capacity, call a release routine, then refill through a copy or append routine, and they
 * keep that order. Allocation helpers share one pattern: a zero count yields null, otherwise @new
 * is called and a null result goes to iko. Offsets treat pointers as 4 bytes wide, which every +4
 * slot relies on.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Security.Principal;

internal partial class Module1
{
	/// <summary>
	/// Reads the first 4-byte slot of the tuple as an int pointer.
	/// </summary>
	internal static unsafe int* LoadFirstPointer(std.PointerTuple *_Tuple) => *(int **)_Tuple;

	/// <summary>
	/// Copies two consecutive 32-bit words from _Right into self and returns self for chaining; the
	/// words are independent, so their order does not matter.
	/// </summary>
	internal static unsafe std.IntPair* CopyPair(std.IntPair *self, std.IntPair *_Right)
	{
		*(int *)self = *(int *)_Right;
		*(int *)((nint)self + 4) = *(int *)((nint)_Right + 4);
		return self;
	}

	/// <summary>
	/// Empties self, then copies _Right in through AssignFromSource with position 0 and count
	/// uint.MaxValue, so the range is bounded only by what AssignFromSource applies.
	/// </summary>
	internal static unsafe std.StringBuffer* CopyAssignWide(std.StringBuffer* self, std.StringBuffer* _Right)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		// Size and capacity are already zero when ReleaseWideString runs, so the release sees an
		// empty string with zero capacity.
		ReleaseWideString(self, false, 0U);
		AssignFromSource(self, _Right, 0U, uint.MaxValue);
		return self;
	}

	/// <summary>
	/// These allocator helpers read no fields and just hand back one of their arguments unchanged.
	/// </summary>
	internal static unsafe std.WCharAllocator *ReturnSecond(std.WCharAllocator *self, std.WCharAllocator *result) => result;

	internal static unsafe std.WCharAllocator *ReturnFirst(std.WCharAllocator *self, std.CharAllocator *_Right) => self;

	internal static unsafe std.CharAllocator *ReturnFirstDq(std.CharAllocator *self, std.CharAllocator *_Al) => self;

	internal static unsafe std.CharAllocator *ReturnSecondDq(std.CharAllocator *self, std.CharAllocator *result) => result;

	internal static unsafe int *IdentityPointer(int *_Arg) => _Arg;

	internal static unsafe Obrinix.Data.ObrinixDBWrapper.CObrinixDBWrapper* *IdentityWrapperPointer(Obrinix.Data.ObrinixDBWrapper.CObrinixDBWrapper* *_Arg) => _Arg;

	internal static unsafe std.StringBuffer *IdentityWideString(std.StringBuffer *_Arg) => _Arg;

	/// <summary>
	/// Always returns null, whatever iterator is passed.
	/// </summary>
	internal static unsafe std._Container_base0 *NullContainerBase(std._Iterator_base0 *self) => (std._Container_base0 *)0;

	/// <summary>
	/// Sets offset 0 to _Off and clears the 8-byte word at 8 and the 4-byte word at 16, so a
	/// position built from 100 reads back as (100, 0, 0).
	/// </summary>
	internal static unsafe std.StreamPosition* InitOffset(std.StreamPosition *self, long _Off)
	{
		*(long *)self = _Off;
		*(long *)((nint)self + 8) = 0L;
		*(int *)((nint)self + 16) = 0;
		return self;
	}

	/// <summary>
	/// Zeroes size and capacity before ReleaseString(self, false, 0), leaving an empty string whose
	/// capacity 0 makes GetStringData pick the inline buffer at self.
	/// </summary>
	internal static unsafe std.DeferredBase* ClearString(std.DeferredBase *self)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		ReleaseString(self, false, 0U);
		return self;
	}

	/// <summary>
	/// Returns the UTF-16 unit as its raw numeric value.
	/// </summary>
	internal static unsafe ushort ReadChar16(char *_Ch) => (ushort)(*(char *)_Ch);

	/// <summary>
	/// Stores only the character pointer; _Pstring is ignored.
	/// </summary>
	internal static unsafe std.PositionValue *InitCharIterator(std.PositionValue *self, sbyte *_Parg, std._Container_base0 *_Pstring)
	{
		*(int *)self = (int)_Parg;
		return self;
	}

	/// <summary>
	/// Same as InitCharIterator: the pointer is stored and the container argument is dropped.
	/// </summary>
	internal static unsafe std.CharOffsetPointer *InitCStringRange(std.CharOffsetPointer *self, sbyte *_Parg, std._Container_base0 *_Pstring)
	{
		*(int *)self = (int)_Parg;
		return self;
	}

	/// <summary>
	/// Picks the data address by the capacity at offset 20. A capacity of 16 or more means offset 0
	/// holds a heap pointer. Below 16, the characters sit inline in the object itself. For example,
	/// capacity 15 returns self, and capacity 31 returns the stored pointer.
	/// </summary>
	internal static unsafe std.CharOffsetPointer *GetStringData(std.DeferredBase *self, std.CharOffsetPointer *result)
	{
		sbyte *data;
		if (16U <= *(uint *)((nint)self + 20))
			data = *(sbyte **)self;
		else
			data = (sbyte *)self;
		*(int *)result = (int)data;
		return result;
	}

	/// <summary>
	/// Empties the string the same way ClearString does, then FillChars writes _Count copies of
	/// _Ch.
	/// </summary>
	internal static unsafe std.DeferredBase* AssignRepeatedChars(std.DeferredBase *self, uint _Count, sbyte _Ch)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		ReleaseString(self, false, 0U);
		FillChars(self, _Count, _Ch);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U2)]
	internal static unsafe char ReadChar(ushort *_Meta) => (char)(*(ushort *)_Meta);

	/// <summary>
	/// Maps 0xFFFF, the value EofChar returns, to 0 and passes every other unit through, so 0x0041
	/// stays 0x0041 while 0xFFFF becomes 0.
	/// </summary>
	internal static unsafe ushort ReadCharSafe(ushort *_Meta)
	{
		ushort _Ch = *(ushort *)_Meta;
		int result;
		if (_Ch != ushort.MaxValue)
			result = (int)_Ch;
		else
			result = 0;
		return (ushort)result;
	}

	/// <summary>
	/// 0xFFFF is the marker value that ReadCharSafe turns into 0.
	/// </summary>
	internal static ushort EofChar() => ushort.MaxValue;

	/// <summary>
	/// Compares the two units by numeric value only.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CharEquals(ushort *_Left, ushort *_Right) => *(ushort *)_Left == *(ushort *)_Right;

	internal static unsafe std.RawAllocator *ForwardAllocator(std.RawAllocator *self, std.StringAllocator *_Right) => self;

	internal static unsafe std.StringAllocator *AllocatorAssign(std.StringAllocator *self, std.StringAllocator *other) => self;

	internal static unsafe std.StringAllocator *AllocatorRight(std.StringAllocator *self, std.StringAllocator *result) => result;

	internal static unsafe std.StringAllocator *AllocatorLeft(std.StringAllocator *self, std.StringAllocator *_Al) => self;

	internal static unsafe std.RawAllocator *AllocatorRightJs(std.RawAllocator *self, std.RawAllocator *result) => result;

	/// <summary>
	/// Same empty-then-fill sequence as CopyAssignWide, but for byte strings, copying from _Right
	/// via AssignFromString with position 0 and count uint.MaxValue.
	/// </summary>
	internal static unsafe std.DeferredBase* AssignString(std.DeferredBase *self, std.DeferredBase *_Right)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		ReleaseString(self, false, 0U);
		AssignFromString(self, _Right, 0U, uint.MaxValue);
		return self;
	}

	/// <summary>
	/// Clears only size and capacity; the bytes at offsets 0 to 15 keep their old contents, and
	/// capacity 0 marks them as the inline buffer.
	/// </summary>
	internal static unsafe std.StringValue* ZeroInitRange(std.StringValue *self)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		return self;
	}

	/// <summary>
	/// The allocator argument is not stored; only the size and capacity words are cleared.
	/// </summary>
	internal static unsafe std.StringStorage *InitStorage(std.StringStorage *self, std.StringAllocator *allocator)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		return self;
	}

	/// <summary>
	/// Returns true when _Ptr lies in the half-open range from the data start to data start plus
	/// size.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool OwnsPointer(std.DeferredBase *self, sbyte *_Ptr)
	{
		// A null pointer is never inside.
		if (_Ptr != null)
		{
			uint capacity = *(uint *)((nint)self + 20);
			sbyte *end, start;
			if (16U <= capacity)
				start = *(sbyte **)self;
			else
				start = (sbyte *)self;
			// A pointer below the data start is outside.
			if ((ulong)_Ptr >= (ulong)start)
			{
				if (16U <= capacity)
					end = *(sbyte **)self;
				else
					end = (sbyte *)self;
				// The upper bound uses the size at offset 16, not the capacity: with data at
				// 0x1000 and size 5, 0x1004 is inside and 0x1005 is not.
				if ((ulong)(*(int *)((nint)self + 16) + (nint)end) > (ulong)_Ptr)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The size at offset 16 is the count of characters currently held.
	/// </summary>
	internal static unsafe uint GetSize(std.DeferredBase *self) => *(uint *)((nint)self + 16);

	/// <summary>
	/// A zero count returns the destination without calling memmove; otherwise memmove copies
	/// _Count bytes, which it allows even when the ranges overlap, and _First1 is returned.
	/// </summary>
	internal static unsafe sbyte* CopyChars(sbyte *_First1, sbyte *_First2, uint _Count)
	{
		sbyte *result;
		if (_Count == 0U)
			result = _First1;
		else
			result = (sbyte *)memmove((void *)_First1, (void *)_First2, _Count);
		return result;
	}

	/// <summary>
	/// These allocator limits report the full uint range.
	/// </summary>
	internal static unsafe uint AllocatorMaxSize(std.StringAllocator *self) => uint.MaxValue;

	internal static unsafe uint AllocatorMaxCount(std.StringAllocator *_Al) => uint.MaxValue;

	internal static unsafe uint JsMaxBytes(std.RawAllocator *self) => uint.MaxValue;

	/// <summary>
	/// Reports uint.MaxValue - 1, one below the allocator limits.
	/// </summary>
	internal static unsafe uint StringMaxSize(std.DeferredBase *self) => uint.MaxValue - 1;

	internal static unsafe sbyte *AllocateChars(uint _Count, sbyte *hint)
	{
		void *memory = null;
		if (_Count != 0U)
		{
			if (uint.MaxValue >= _Count)
				memory = @new(_Count);
			if (memory == null)
			{
				iko();
				return (sbyte *)0;
			}
		}
		return (sbyte *)memory;
	}

	/// <summary>
	/// Same steps as AllocateChars; the allocator argument is not read.
	/// </summary>
	internal static unsafe sbyte* AllocateWithAllocator(std.StringAllocator *self, uint _Count)
	{
		void *memory = null;
		if (_Count != 0U)
		{
			if (uint.MaxValue >= _Count)
				memory = @new(_Count);
			if (memory == null)
			{
				iko();
				return (sbyte *)0;
			}
		}
		return (sbyte *)memory;
	}

	/// <summary>
	/// Same steps as AllocateChars; the allocator argument is not read.
	/// </summary>
	internal static unsafe sbyte *AllocateWithJs(std.RawAllocator *self, uint _Count)
	{
		void *memory = null;
		if (_Count != 0U)
		{
			if (uint.MaxValue >= _Count)
				memory = @new(_Count);
			if (memory == null)
			{
				iko();
				return (sbyte *)0;
			}
		}
		return (sbyte *)memory;
	}

	/// <summary>
	/// Copies the pointer held in value into the slot at _Ptr when _Ptr is not null. _Complete is
	/// set only after that write, so the finally block reaches delete only when the write leaves by
	/// an exception.
	/// </summary>
	internal static unsafe void CopyPointerRange(std.StringAllocator *self, sbyte **_Ptr, sbyte **value)
	{
		sbyte **original = _Ptr;
		bool _Complete = false;
		try
		{
			if (_Ptr != null)
				*(sbyte **)_Ptr = *(sbyte **)value;
			_Complete = true;
		}
		finally
		{
			if (!_Complete)
				delete((void *)original, (void *)_Ptr);
		}
	}

	/// <summary>
	/// Same guarded write as CopyPointerRange; the allocator argument is not read.
	/// </summary>
	internal static unsafe void CopyPointerRangeAlloc(std.StringAllocator *_Al, sbyte **_Ptr, sbyte **value)
	{
		sbyte **original = _Ptr;
		bool _Complete = false;
		try
		{
			if (_Ptr != null)
				*(sbyte **)_Ptr = *(sbyte **)value;
			_Complete = true;
		}
		finally
		{
			if (!_Complete)
				delete((void *)original, (void *)_Ptr);
		}
	}

	internal static unsafe sbyte **IdentityPointerRef(sbyte **_Arg) => _Arg;

	/// <summary>
	/// Same guarded write as CopyPointerRange; the allocator argument is not read.
	/// </summary>
	internal static unsafe void CopyPointerRangeJs(std.RawAllocator *self, sbyte **_Ptr, sbyte **value)
	{
		sbyte **original = _Ptr;
		bool _Complete = false;
		try
		{
			if (_Ptr != null)
				*(sbyte **)_Ptr = *(sbyte **)value;
			_Complete = true;
		}
		finally
		{
			if (!_Complete)
				delete((void *)original, (void *)_Ptr);
		}
	}

	/// <summary>
	/// Counts bytes up to the first zero. For "abc" the cursor stops at index 3 and the length is
	/// 3, while an empty string returns 0 without looping. _First must point at zero-terminated
	/// data.
	/// </summary>
	internal static unsafe uint StringLength(sbyte *_First)
	{
		sbyte *cursor;
		uint length;
		if (*(sbyte *)_First == 0)
			length = 0U;
		else
		{
			cursor = _First;
			do
				++cursor;
			while (*(sbyte *)cursor != 0);
			// The pointer difference is narrowed to int before the uint cast, so lengths are
			// handled as 32-bit values.
			length = (uint)(int)((nint)cursor - (nint)_First);
		}
		return length;
	}

	/// <summary>
	/// Measures _Ptr with the same scan as StringLength, then forwards to the three-argument
	/// AppendCString with that length, which excludes the terminator.
	/// </summary>
	internal static unsafe std.DeferredBase *AppendCString(std.DeferredBase *self, sbyte *_Ptr)
	{
		sbyte *cursor;
		uint length;
		if (*(sbyte *)_Ptr == 0)
			length = 0U;
		else
		{
			cursor = _Ptr;
			do
				++cursor;
			while (*(sbyte *)cursor != 0);
			length = (uint)(int)((nint)cursor - (nint)_Ptr);
		}
		return AppendCString(self, _Ptr, length);
	}

	/// <summary>
	/// Empties self by zeroing size and capacity and calling ReleaseString, then measures _Ptr and
	/// appends it, so the result holds only _Ptr's characters.
	/// </summary>
	internal static unsafe std.DeferredBase *AssignCString(std.DeferredBase *self, sbyte *_Ptr)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		ReleaseString(self, false, 0U);
		sbyte *cursor;
		uint length;
		if (*(sbyte *)_Ptr == 0)
			length = 0U;
		else
		{
			cursor = _Ptr;
			do
				++cursor;
			while (*(sbyte *)cursor != 0);
			length = (uint)(int)((nint)cursor - (nint)_Ptr);
		}
		AppendCString(self, _Ptr, length);
		return self;
	}

	/// <summary>
	/// These release hooks take no action for sbyte* slots.
	/// </summary>
	internal static unsafe void DeallocatePointers(std.StringAllocator *self, sbyte **_Ptr)
	{
	}

	internal static unsafe void ReleasePointerArray(std.StringAllocator *_Al, sbyte **_Ptr)
	{
	}

	internal static unsafe void ReleasePointerArrayJs(std.RawAllocator *self, sbyte **_Ptr)
	{
	}

	/// <summary>
	/// Frees the block through delete; the count is not used.
	/// </summary>
	internal static unsafe void DeallocateChars(std.StringAllocator *self, sbyte *_Ptr, uint count) => delete((void *)_Ptr);

	internal static unsafe void DeallocateCharsJs(std.RawAllocator *self, sbyte *_Ptr, uint _Count) => delete((void *)_Ptr);

	internal static unsafe std.StringAllocator *AllocatorIdentity(std.StringAllocator *self) => self;

	internal static unsafe std.RawAllocator *AllocatorIdentityJs(std.RawAllocator *self) => self;

	internal static unsafe std.RawAllocator *ForwardJsAllocator(std.StringStorage *self, std.RawAllocator *result) => result;

	/// <summary>
	/// Copies a single byte.
	/// </summary>
	internal static unsafe void AssignChar(sbyte *_Left, sbyte *_Right) => *(sbyte *)_Left = (sbyte)(*(sbyte *)_Right);

	internal static unsafe sbyte *IdentityChar(sbyte *_Val) => _Val;

	/// <summary>
	/// Passes true as the second argument, unlike the assign helpers, which pass false.
	/// </summary>
	internal static unsafe void DestroyString(std.DeferredBase *self) => ReleaseString(self, true, 0U);

	/// <summary>
	/// An error code keeps its int value at offset 0 and its category pointer at offset 4.
	/// </summary>
	internal static unsafe std.error_category* GetErrorCategory(std.error_code *self) => *(std.error_category* *)((nint)self + 4);

	internal static unsafe int GetErrorValue(std.error_code *self) => *(int *)self;

	/// <summary>
	/// True only when the code's category pointer equals self by address and its value equals
	/// _Errval; a matching value under another category gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CodeMatches(std.error_category *self, std.error_code *_Code, int _Errval)
	{
		int result;
		if ((byte)((nint)self == *(int *)((nint)_Code + 4) ? 1 : 0) != 0 && *(int *)_Code == _Errval)
			result = 1;
		else
			result = 0;
		return (byte)result != 0;
	}

	/// <summary>
	/// Categories compare by address, not by contents.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CategoryEquals(std.error_category *self, std.error_category *_Right) => (byte)((nint)self == (nint)_Right ? 1 : 0) != 0;

	internal static unsafe std.error_category* GetConditionCategory(std.error_condition *self) => *(std.error_category* *)((nint)self + 4);

	internal static unsafe int GetConditionValue(std.error_condition *self) => *(int *)self;

	/// <summary>
	/// Equal only when both category pointers and both values match, so (5, catA) equals (5, catA)
	/// but not (5, catB).
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ConditionEquals(std.error_condition *self, std.error_condition *_Right)
	{
		int result;
		if ((byte)(*(int *)((nint)self + 4) == *(int *)((nint)_Right + 4) ? 1 : 0) != 0 && *(int *)self == *(int *)_Right)
			result = 1;
		else
			result = 0;
		return (byte)result != 0;
	}

	/// <summary>
	/// Stores the value at 0 and the category at 4, the layout GetConditionValue and
	/// GetConditionCategory read.
	/// </summary>
	internal static unsafe std.error_condition *MakeCondition(std.error_condition *self, int _Val, std.error_category *_Cat)
	{
		*(int *)self = _Val;
		*(std.error_category* *)((nint)self + 4) = _Cat;
		return self;
	}

	/// <summary>
	/// Builds a condition whose category is self and whose value is _Errval.
	/// </summary>
	internal static unsafe std.error_condition *MakeConditionFromCategory(std.error_category *self, std.error_condition *result, int _Errval)
	{
		*(int *)result = _Errval;
		*(std.error_category* *)((nint)result + 4) = self;
		return result;
	}

	/// <summary>
	/// Each of these helpers passes the object, viewed as std.exception, to ilv.
	/// </summary>
	internal static unsafe void ThrowIosFailure(std.ios_base.failure *self) => ilv((std.exception *)self);

	internal static unsafe void ThrowSystemError(std.system_error *self) => ilv((std.exception *)self);

	internal static unsafe void ThrowSystemErrorBase(std._System_error *self) => ilv((std.exception *)self);

	internal static unsafe void ThrowRuntimeError(std.runtime_error *self) => ilv((std.exception *)self);

	/// <summary>
	/// Byte-string allocators always compare equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AllocatorsEqual(std.CharAllocator *left, std.CharAllocator *right) => true;

	internal static unsafe std.CharAllocator *AllocatorAssignDq(std.CharAllocator *self, std.CharAllocator *other) => self;

	/// <summary>
	/// These two wide allocator predicates return fixed answers, true and false, whatever the
	/// arguments.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AllocatorsAlwaysEqual(std.WCharAllocator *_Left, std.WCharAllocator *_Right) => true;

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AllocatorsNeverEqual(std.WCharAllocator *_Left, std.WCharAllocator *_Right) => false;

	internal static unsafe void NoOpRelease(std.AllocatorHolder *self, std.WCharAllocator *allocator)
	{
	}

	/// <summary>
	/// Forwards with position 0 and count uint.MaxValue, the same form the other assign helpers
	/// use.
	/// </summary>
	internal static unsafe std.StringBuffer* AssignFromSource(std.StringBuffer* self, std.StringBuffer* _Right) => AssignFromSource(self, _Right, 0U, uint.MaxValue);

	/// <summary>
	/// Skips the copy when both pointers name the same object, so self-assignment leaves the string
	/// untouched.
	/// </summary>
	internal static unsafe std.StringBuffer* AssignIfDifferent(std.StringBuffer* self, std.StringBuffer* _Right)
	{
		if ((nint)self != (nint)_Right)
			AssignFromSource(self, _Right, 0U, uint.MaxValue);
		return self;
	}

	/// <summary>
	/// Wide counterpart of ClearString: size and capacity are zeroed before ReleaseWideString runs.
	/// </summary>
	internal static unsafe std.StringBuffer* ClearWideString(std.StringBuffer* self)
	{
		*(int *)((nint)self + 16) = 0;
		*(int *)((nint)self + 20) = 0;
		ReleaseWideString(self, false, 0U);
		return self;
	}

	/// <summary>
	/// Writes _C into _N consecutive UTF-16 units starting at _S and returns _S; when _N is 0,
	/// nothing is written.
	/// </summary>
	internal static unsafe char* wmemset(char *_S, [MarshalAs(UnmanagedType.U2)]char _C, uint _N)
	{
		char *cursor = _S;
		if (0U < _N)
		{
			do
			{
				*(char *)cursor = (char)_C;
				// 2 / sizeof(char) is 2 / 2 = 1, so the cursor moves one char, or two bytes, on
				// each pass.
				cursor += 2 / sizeof(char);
				--_N;
			}
			while (_N > 0U);
		}
		return _S;
	}

	/// <summary>
	/// Zeroes the head pointer and the node count, then stores the node returned by CreateHeadNode
	/// at offset 0. CreateHeadNode therefore sees a zeroed header, and the count at offset 4 stays
	/// 0 for an empty tree.
	/// </summary>
	internal static unsafe std.TreeContainer *InitContainer(std.TreeContainer *self)
	{
		*(int *)self = 0;
		*(int *)((nint)self + 4) = 0;
		*(int *)self = (int)CreateHeadNode((std.TreeHeader *)self);
		return self;
	}

	/// <summary>
	/// Copies the head node pointer held at offset 0 of the map into the iterator.
	/// </summary>
	internal static unsafe std.TreeConstIterator* CopyHeadNode(std.TreeMap* self, std.TreeConstIterator* result)
	{
		*(std.TreeNode* *)result = *(std.TreeNode* *)self;
		return result;
	}

	/// <summary>
	/// A node's value starts 16 bytes in, after the link words at 0, 4 and 8 and the flag bytes at
	/// 12 and 13.
	/// </summary>
	internal static unsafe std.TreeValue *GetValuePointer(std.TreeIterator *self) => (std.TreeValue *)(*(byte **)self + 16);

	/// <summary>
	/// Iterators differ when they hold different node pointers.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(std.TreeConstIterator* self, std.TreeConstIterator* _Right) => (byte)((byte)(*(std.TreeNode* *)self == *(std.TreeNode* *)_Right ? 1 : 0) == 0 ? 1 : 0) != 0;

	/// <summary>
	/// Both helpers free the block whose pointer sits at offset 0.
	/// </summary>
	internal static unsafe void FreeBuckets(std.TreeSet *self) => delete(*(void* *)self);

	internal static unsafe void FreeBucketsAlt(std.NodeContainer *self) => delete(*(void* *)self);

	/// <summary>
	/// Same head setup as InitContainer; the comparer and allocator are not stored.
	/// </summary>
	internal static unsafe std.TreeMap* InitMapWithAlloc(std.TreeMap *self, std.KeyComparer *_Parg, std.NodeAllocatorTag *_Al)
	{
		*(int *)self = 0;
		*(int *)((nint)self + 4) = 0;
		*(int *)self = (int)CreateHeadNode((std.TreeHeader *)self);
		return self;
	}

	/// <summary>
	/// Returns an iterator on the head node pointer held at offset 0.
	/// </summary>
	internal static unsafe std.TreeIterator* GetBegin(std.TreeMap* self, std.TreeIterator* result)
	{
		*(int *)result = (int)(*(std.TreeNode* *)self);
		return result;
	}

	internal static unsafe std.TreeConstIterator* GetBeginConst(std.TreeMap* self, std.TreeConstIterator* result)
	{
		*(int *)result = (int)(*(std.TreeNode* *)self);
		return result;
	}

	/// <summary>
	/// Wraps the node that LowerBound returns for the key; no equality check against the key is
	/// made here.
	/// </summary>
	internal static unsafe std.TreeIterator* FindIterator(std.TreeMap* self, std.TreeIterator* result, uint *_Keyval)
	{
		*(int *)result = (int)LowerBound(self, _Keyval);
		return result;
	}

	/// <summary>
	/// The key sits at the start of the node value, 16 bytes into the node.
	/// </summary>
	internal static unsafe uint *GetNodeValuePointer(std.TreeMap* self, std.TreeNode* _Pnode) => (uint*)((nint)_Pnode + 16);

	/// <summary>
	/// Compares the keys as unsigned 32-bit values, so a stored -1 (0xFFFFFFFF) orders after 1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool KeyLess(std.KeyComparer *self, uint *_Left, uint *_Right) => (byte)((uint)(*(int *)_Left) < (uint)(*(int *)_Right) ? 1 : 0) != 0;

	internal static unsafe std.KeyComparer* ForwardComparer(std.TreeSet* self, std.KeyComparer* result) => result;

	internal static unsafe std.NodeAllocatorTag *IdentityAllocator(std.NodeAllocatorTag *self) => self;

	/// <summary>
	/// Frees the head node whose pointer is at offset 0.
	/// </summary>
	internal static unsafe void FreeHeader(std.TreeHeader *self) => delete(*(void* *)self);

	internal static unsafe std.TreeValue *GetValueAddress(std.TreeIterator *self) => (std.TreeValue *)(*(byte **)self + 16);

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(std.TreeConstIterator* self, std.TreeConstIterator* _Right) => (byte)(*(std.TreeNode* *)self == *(std.TreeNode* *)_Right ? 1 : 0) != 0;

	internal static unsafe std.TreeNode* GetNodePointer(std.TreeIteratorBase *self) => *(std.TreeNode* *)self;

	internal static unsafe std.TreeValue* IdentityValue(std.TreeValue *_Val) => _Val;

	/// <summary>
	/// The value begins with the key, so the same address serves as a key pointer.
	/// </summary>
	internal static unsafe uint *ValueToPointer(std.TreeMap* self, std.TreeValue *_Val) => (uint*)_Val;

	/// <summary>
	/// Same head setup as InitContainer; the comparer and allocator are not stored.
	/// </summary>
	internal static unsafe std.TreeSet* InitSetWithAlloc(std.TreeSet *self, std.KeyComparer *comparer, std.NodeAllocatorTag *_Al)
	{
		*(int *)self = 0;
		*(int *)((nint)self + 4) = 0;
		*(int *)self = (int)CreateHeadNode((std.TreeHeader *)self);
		return self;
	}

	/// <summary>
	/// Only calls delete on the node; no value cleanup runs first.
	/// </summary>
	internal static unsafe void FreeNode(std.TreeHeader *self, std.TreeNode *_Pnode) => delete((void *)_Pnode);

	internal static unsafe std.TreeValue* NodeValueAddress(std.TreeNode *_Pnode) => (std.TreeValue*)((nint)_Pnode + 16);

	/// <summary>
	/// Stores the node pointer; _Plist is not kept.
	/// </summary>
	internal static unsafe std.TreeIterator* InitIteratorFromNode(std.TreeIterator* self, std.TreeNode *_Pnode, std.NodeList *_Plist)
	{
		*(int *)self = (int)_Pnode;
		return self;
	}

	internal static unsafe std.TreeConstIterator* InitConstIterator(std.TreeConstIterator* self, std.TreeNode *_Pnode, std.NodeList *_Plist)
	{
		*(int *)self = (int)_Pnode;
		return self;
	}

	internal static unsafe std.TreeValue *ConstIteratorValue(std.TreeConstIterator* self) => (std.TreeValue *)(*(byte **)self + 16);

	/// <summary>
	/// Returns the head node pointer read from offset 0, typed as a link-slot pointer.
	/// </summary>
	internal static unsafe std.TreeNode** GetHeadPointer(std.TreeMap* self) => *(std.TreeNode* **)self;

	/// <summary>
	/// Address of the head node's link word at offset 4.
	/// </summary>
	internal static unsafe std.TreeNode** GetHeadLinkPointer(std.TreeMap* self) => (std.TreeNode**)(*(byte **)self + 4);

	/// <summary>
	/// Same head setup as InitContainer; the allocator is not stored.
	/// </summary>
	internal static unsafe std.NodeContainer* InitNodeContainer(std.NodeContainer *self, std.NodeAllocatorTag *_Al)
	{
		*(int *)self = 0;
		*(int *)((nint)self + 4) = 0;
		*(int *)self = (int)CreateHeadNode((std.TreeHeader *)self);
		return self;
	}

	internal static unsafe std.NodeAllocator* ForwardNodeAllocator(std.TreeHeader *self, std.NodeAllocator *result) => result;

	/// <summary>
	/// Frees the node block; _Count is not used.
	/// </summary>
	internal static unsafe void FreeNodes(std.NodeAllocator *self, std.TreeNode *_Ptr, uint _Count) => delete((void *)_Ptr);

	/// <summary>
	/// The byte at offset 13 is the flag FreeTree tests: zero lets the walk continue, and nonzero
	/// stops it.
	/// </summary>
	internal static unsafe sbyte* NodeIsNilPointer(std.TreeNode *_Pnode) => (sbyte*)((nint)_Pnode + 13);

	/// <summary>
	/// Link words sit at offsets 0, 4 and 8 of each node.
	/// </summary>
	internal static unsafe std.TreeNode** NodeLinkFirst(std.TreeNode *_Pnode) => (std.TreeNode**)_Pnode;

	internal static unsafe std.TreeNode** NodeLinkSecond(std.TreeNode *_Pnode) => (std.TreeNode**)((nint)_Pnode + 4);

	internal static unsafe std.TreeNode** NodeLinkThird(std.TreeNode *_Pnode) => (std.TreeNode**)((nint)_Pnode + 8);

	internal static unsafe std.TreeIteratorBase* InitTreeIterator(std.TreeIteratorBase* self, std.TreeNode *_Pnode, std.NodeList *_Plist)
	{
		*(int *)self = (int)_Pnode;
		return self;
	}

	/// <summary>
	/// Frees the nodes reachable from _Rootnode. For each node whose byte at 13 is 0, it recurses
	/// into the node linked at offset 8, follows the link at offset 0, and only then deletes the
	/// node it left, so links are read before their owner is freed. Recursion runs through the +8
	/// links and iteration through the +0 links.
	/// </summary>
	internal static unsafe void FreeTree(std.TreeMap* self, std.TreeNode *_Rootnode)
	{
		std.TreeNode *node = _Rootnode;
		// A node whose flag byte is nonzero ends the walk and is not freed.
		if (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			do
			{
				FreeTree(self, *(std.TreeNode* *)((nint)node + 8));
				node = *(std.TreeNode* *)node;
				// _Rootnode still names the node just processed, because node has already moved on
				// to its +0 link.
				delete((void *)_Rootnode);
				_Rootnode = node;
			}
			while (*(sbyte*)((nint)node + 13) == 0);
		}
	}

	/// <summary>
	/// Address of the head node's link word at offset 8.
	/// </summary>
	internal static unsafe std.TreeNode** GetRootLinkPointer(std.TreeMap* self) => (std.TreeNode**)((byte*)(*(std.TreeNode* *)self) + 8);

	/// <summary>
	/// Zeroes both header words before CreateHeadNode's result is stored at offset 0.
	/// </summary>
	internal static unsafe std.TreeHeader* InitTreeHeader(std.TreeHeader *self, std.NodeAllocatorTag *allocator)
	{
		*(int *)self = 0;
		*(int *)((nint)self + 4) = 0;
		*(int *)self = (int)CreateHeadNode(self);
		return self;
	}

	internal static unsafe std.NodeAllocator* IdentityNodeAllocator(std.NodeAllocator *self) => self;

	internal static unsafe void FreeTreeNode(std.TreeAllocator *self, std.TreeNode *_Ptr, uint count) => delete((void *)_Ptr);

	/// <summary>
	/// The byte at offset 12, next to the flag at 13.
	/// </summary>
	internal static unsafe sbyte *NodeFlagPointer(std.TreeNode *_Pnode) => (sbyte*)((nint)_Pnode + 12);

	/// <summary>
	/// Delegates to InitIteratorBase.
	/// </summary>
	internal static unsafe std.TreeConstIterator* ClearTreeIterator(std.TreeConstIterator* self)
	{
		InitIteratorBase((std.TreeIteratorBase *)self);
		return self;
	}

	internal static unsafe std.TreeAllocator *IdentityTreeAllocator(std.TreeAllocator *self) => self;

	/// <summary>
	/// Sets two zero words and creates no head node.
	/// </summary>
	internal static unsafe std.NodeList* InitEmptyList(std.NodeList* self)
	{
		*(int *)self = 0;
		*(int *)((nint)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Rejects counts above 178956970 because nodes are 24 bytes: 178956970 × 24 = 4294967280 still
	/// fits in a uint, while 178956971 × 24 would overflow. A rejected or failed request calls iko
	/// and returns null, and a zero count returns null without allocating.
	/// </summary>
	internal static unsafe std.TreeNode* AllocateNodes(std.NodeAllocator *self, uint _Count)
	{
		void *memory = null;
		if (_Count != 0U)
		{
			if (178956970U >= _Count)
				memory = @new(_Count * 24U);
			if (memory == null)
			{
				iko();
				return (std.TreeNode*)0;
			}
		}
		return (std.TreeNode*)memory;
	}

	/// <summary>
	/// Same limit and steps as AllocateNodes.
	/// </summary>
	internal static unsafe std.TreeNode* AllocateNodesAlt(std.TreeAllocator *self, uint _Count)
	{
		void *memory = null;
		if (_Count != 0U)
		{
			if (178956970U >= _Count)
				memory = @new(_Count * 24U);
			if (memory == null)
			{
				iko();
				return (std.TreeNode*)0;
			}
		}
		return (std.TreeNode*)memory;
	}

	/// <summary>
	/// Holds only the key pointer.
	/// </summary>
	internal static unsafe std.KeyTuple* InitValueTuple(std.KeyTuple* self, uint *value)
	{
		*(int *)self = (int)value;
		return self;
	}

	/// <summary>
	/// BuyNode builds the node from the key and value tuples, then InsertNodeAt links it at the
	/// _Where hint, receiving the node's value address at offset 16, and writes the resulting
	/// iterator into result.
	/// </summary>
	internal static unsafe std.TreeIterator* EmplaceNode(std.TreeMap* self, std.TreeIterator* result, std.TreeConstIterator _Where, std.piecewise_construct_t *piecewise, std.KeyTuple *keys, std.GjTag *values)
	{
		std.TreeNode *node = BuyNode((std.NodeContainer *)self, piecewise, keys, values);
		InsertNodeAt(self, result, _Where, (std.TreeValue*)((nint)node + 16), node);
		return result;
	}

	internal static unsafe std.TreeValue *IdentityValueRef(std.TreeValue *_Val) => _Val;

	internal static unsafe uint *ValueAsUintPointer(std.TreeValue *_Val) => (uint*)_Val;

	internal static unsafe std.TreeNode** IdentityNodeLink(std.TreeNode **_Val) => _Val;

	/// <summary>
	/// These hooks take no action.
	/// </summary>
	internal static unsafe void NoOpDeallocateLink(std.NodeAllocator *self, std.TreeNode **_Ptr)
	{
	}

	internal static unsafe void NoOpDeallocateValue(std.NodeAllocator *self, std.TreeValue *_Ptr)
	{
	}

	/// <summary>
	/// Same guarded write as CopyPointerRange, applied to node link slots.
	/// </summary>
	internal static unsafe void CopyNodeLinkRange(std.NodeAllocator *self, std.TreeNode **_Ptr, std.TreeNode **value)
	{
		std.TreeNode **original = _Ptr;
		bool _Complete = false;
		try
		{
			if (_Ptr != null)
				*(std.TreeNode* *)_Ptr = *(std.TreeNode* *)value;
			_Complete = true;
		}
		finally
		{
			if (!_Complete)
				delete((void *)original, (void *)_Ptr);
		}
	}

	/// <summary>
	/// Same 24-byte node limit as AllocateNodes; hint is not read.
	/// </summary>
	internal static unsafe std.TreeNode* AllocateNodeArray(uint _Count, std.TreeNode *hint)
	{
		void *memory = null;
		if (_Count != 0U)
		{
			if (178956970U >= _Count)
				memory = @new(_Count * 24U);
			if (memory == null)
			{
				iko();
				return (std.TreeNode*)0;
			}
		}
		return (std.TreeNode*)memory;
	}

	internal static unsafe std.KeyTuple* InitTupleFrom(std.KeyTuple* self, uint *_This_arg)
	{
		*(int *)self = (int)_This_arg;
		return self;
	}

	internal static unsafe uint* IdentityUintPointer(uint *_Arg) => _Arg;

	internal static unsafe std.KeyTuple *IdentityTuple(std.KeyTuple *_Arg) => _Arg;

	internal static unsafe void ReleaseNodeLink(std.TreeAllocator *_Al, std.TreeNode **_Ptr)
	{
	}

	internal static unsafe void ReleaseValue(std.TreeAllocator *_Al, std.TreeValue *_Ptr)
	{
	}

	internal static unsafe std.TreeNode* *IdentityNodeLinkRef(std.TreeNode **_Arg) => _Arg;

	/// <summary>
	/// Same guarded write as CopyNodeLinkRange; the allocator is not read.
	/// </summary>
	internal static unsafe void CopyNodeLinkRangeAlt(std.TreeAllocator *_Al, std.TreeNode **_Ptr, std.TreeNode **value)
	{
		std.TreeNode **original = _Ptr;
		bool _Complete = false;
		try
		{
			if (_Ptr != null)
				*(std.TreeNode* *)_Ptr = *(std.TreeNode* *)value;
			_Complete = true;
		}
		finally
		{
			if (!_Complete)
				delete((void *)original, (void *)_Ptr);
		}
	}

	/// <summary>
	/// Stores the pointer in the first word.
	/// </summary>
	internal static unsafe std.UintHolder* InitUintHolder(std.UintHolder* self, uint *_Arg)
	{
		*(int *)self = (int)_Arg;
		return self;
	}

	/// <summary>
	/// The node count lives at offset 4, beside the head pointer.
	/// </summary>
	internal static unsafe uint GetNodeCount(std.TreeMap* self) => *(uint *)((nint)self + 4);

	internal static unsafe void FreeNewNode(std.TreeMap* self, std.TreeNode *_Newnode) => delete((void *)_Newnode);

	internal static unsafe void FreeNodeFromContainer(std.NodeContainer *self, std.TreeNode *_Pnode) => delete((void *)_Pnode);

	/// <summary>
	/// Sets the node pointer to null directly, whereas ClearTreeIteratorAlt goes through
	/// ResetIteratorBase.
	/// </summary>
	internal static unsafe std.TreeConstIterator* ResetConstIterator(std.TreeConstIterator* self)
	{
		*(std.TreeNode* *)self = null;
		return self;
	}

	internal static unsafe std.TreeConstIterator* ClearTreeIteratorAlt(std.TreeConstIterator* self)
	{
		ResetIteratorBase((std.TreeIteratorBase *)self);
		return self;
	}

	internal static unsafe std.TreeIteratorBase* ResetTreeIterator(std.TreeIteratorBase* self)
	{
		*(std.TreeNode* *)self = null;
		return self;
	}

	/// <summary>
	/// Forwards to ConstructInPlace after viewing the node allocator as a tree allocator.
	/// </summary>
	internal static unsafe void ConstructValue(std.NodeAllocator *self, std.TreeValue *_Ptr, std.piecewise_construct_t *piecewise, std.KeyTuple *keys, std.GjTag *values) => ConstructInPlace((std.TreeAllocator *)self, _Ptr, piecewise, keys, values);

	internal static unsafe std.TreeValue* IdentityValueArg(std.TreeValue *_Arg) => _Arg;

	internal static unsafe void NoOpReleaseLink(std.TreeAllocator *self, std.TreeNode **_Ptr)
	{
	}

	internal static unsafe void NoOpReleaseValue(std.TreeAllocator *self, std.TreeValue *_Ptr)
	{
	}

	/// <summary>
	/// Same guarded write as CopyNodeLinkRange.
	/// </summary>
	internal static unsafe void CopyNodeLinkRangeSafe(std.TreeAllocator *self, std.TreeNode **_Ptr, std.TreeNode **value)
	{
		std.TreeNode **original = _Ptr;
		bool _Complete = false;
		try
		{
			if (_Ptr != null)
				*(std.TreeNode* *)_Ptr = *(std.TreeNode* *)value;
			_Complete = true;
		}
		finally
		{
			if (!_Complete)
				delete((void *)original, (void *)_Ptr);
		}
	}

	/// <summary>
	/// Same 178956970 limit as the node allocators, so TreeMaxNodes and AllocateNodes agree.
	/// </summary>
	internal static unsafe uint TreeMaxNodes(std.TreeMap* self) => 178956970U;

	internal static unsafe std.TreeIterator* ClearValueIterator(std.TreeIterator* self)
	{
		ResetIteratorBase((std.TreeIteratorBase *)self);
		return self;
	}

	internal static unsafe uint NodeAllocatorMax(std.NodeAllocator *self) => 178956970U;

	internal static unsafe uint NodeAllocatorMaxAlt(std.TreeAllocator *_Al) => 178956970U;

	internal static unsafe uint NodeAllocatorMaxSecond(std.TreeAllocator *self) => 178956970U;

	internal static unsafe void ConstructNodeValue(std.TreeAllocator *_Al, std.TreeValue *_Ptr, std.piecewise_construct_t *piecewise, std.KeyTuple *keys, std.GjTag *values) => ConstructInPlace(_Al, _Ptr, piecewise, keys, values);

	/// <summary>
	/// Returns the node as given; the value argument is not read.
	/// </summary>
	internal static unsafe std.TreeNode* PassNode(std.TreeMap* self, std.TreeNode *_Node, std.TreeValue *value) => _Node;

	internal static unsafe std.TreeIterator *IdentityIterator(std.TreeIterator *_Arg) => _Arg;

	internal static unsafe std.TreeIterator *IdentityConstIterator(std.TreeIterator *_Arg) => _Arg;

	/// <summary>
	/// Copies the single pointer word.
	/// </summary>
	internal static unsafe std.KeyTuple* AssignTuple(std.KeyTuple* self, std.KeyTuple* _Right)
	{
		*(int *)self = *(int *)_Right;
		return self;
	}

	/// <summary>
	/// Reinterprets the tuple as the pair tag type without copying.
	/// </summary>
	internal static unsafe std.GjTag *TupleAsPair(std.KeyTuple *self) => (std.GjTag*)self;

	internal static unsafe std.KeyTuple *IdentityTupleRef(std.KeyTuple *_Arg) => _Arg;

	/// <summary>
	/// Reads the key pointer stored at offset 0.
	/// </summary>
	internal static unsafe uint* TupleFirstValue(std.KeyTuple *_Tuple) => *(uint* *)_Tuple;

	/// <summary>
	/// Passes the object, viewed as EPGParserException, to DestroyParserException.
	/// </summary>
	internal static unsafe void ThrowParsingException(ParsingException* self) => DestroyParserException((EPGParserException *)self);

	/// <summary>
	/// Swaps the two bytes, so 0x1234 becomes 0x3412.
	/// </summary>
	internal static ushort SwapBytes16(ushort value) => (ushort)(value << 8 | value >> 8);

	/// <summary>
	/// Writes source's two bytes into target in reverse order, byte by byte, so neither pointer
	/// needs alignment.
	/// </summary>
	internal static unsafe void CopySwapped16(ushort *target, byte *source)
	{
		*(byte *)target = *(byte *)((nint)source + 1);
		*(byte *)((nint)target + 1) = *(byte *)source;
	}

	/// <summary>
	/// Reverses four bytes: source bytes 01 02 03 04 land in target as 04 03 02 01.
	/// </summary>
	internal static unsafe void CopySwapped32(uint *target, byte *source)
	{
		*(byte *)target = *(byte *)((nint)source + 3);
		*(byte *)((nint)target + 1) = *(byte *)((nint)source + 2);
		*(byte *)((nint)target + 2) = *(byte *)((nint)source + 1);
		*(byte *)((nint)target + 3) = *(byte *)source;
	}

	/// <summary>
	/// Reads the same word as GetSize.
	/// </summary>
	internal static unsafe uint GetStringSize(std.DeferredBase *self) => *(uint *)((nint)self + 16);

	/// <summary>
	/// For distinct objects, releases self with true and then hands _Right to TakeWideString.
	/// Self-assignment skips both steps, so the string is not released before it would be read.
	/// </summary>
	internal static unsafe std.StringBuffer* AssignStringCopy(std.StringBuffer* self, std.StringBuffer* _Right)
	{
		if ((nint)self != (nint)_Right)
		{
			ReleaseWideString(self, true, 0U);
			TakeWideString(self, _Right);
		}
		return self;
	}

	/// <summary>
	/// Copies the word at offset 4.
	/// </summary>
	internal static unsafe std.IteratorTarget* GetSecondField(std.ContentRecordLr *self, std.IteratorTarget *result)
	{
		*(int *)result = *(int *)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// Elements are 4 bytes, so the count is (end - begin) &gt;&gt; 2; begin 100 and end 120 give
	/// 5.
	/// </summary>
	internal static unsafe uint GetVectorCount(std.ContentRecordLr *self) => (uint)(*(int *)((nint)self + 4) - *(int *)self >> 2);

	/// <summary>
	/// Copies the word at offset 4 into the result iterator.
	/// </summary>
	internal static unsafe std.RecordIterator* GetEndIterator(std.DigitalCopyRecordLt *self, std.RecordIterator *result)
	{
		*(int *)result = *(int *)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// Records are 5 bytes, so a 25-byte span gives 5 records.
	/// </summary>
	internal static unsafe uint GetRecordCount(std.DigitalCopyRecordLt *self) => (uint)((*(int *)((nint)self + 4) - *(int *)self) / 5);

	/// <summary>
	/// Element _Pos lives at base + _Pos × 4, so _Pos 3 is 12 bytes in; _Pos is not checked against
	/// the count.
	/// </summary>
	internal static unsafe descriptor.event_group.event_t *GetEventAt(std.ValueSource *self, uint _Pos) => (descriptor.event_group.event_t *)(*(byte **)self + (int)(_Pos * 4U));

	internal static unsafe std.PointerIterator* GetEndIteratorAlt(std.PointerVector *self, std.PointerIterator *result)
	{
		*(int *)result = *(int *)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// Elements are 8 bytes, hence &gt;&gt; 3, so a 24-byte span holds 3.
	/// </summary>
	internal static unsafe uint GetPointerCount(std.PointerVector* self) => (uint)(*(int *)((nint)self + 4) - *(int *)self >> 3);

	/// <summary>
	/// Zeroes the begin word, the end word and the word at offset 8.
	/// </summary>
	internal static unsafe std.BufferHandle* InitVectorFields(std.BufferHandle* self)
	{
		*(int *)self = 0;
		*(int *)((nint)self + 4) = 0;
		*(int *)((nint)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Forwards to FreeBufferStorage.
	/// </summary>
	internal static unsafe void ReleaseVector(std.BufferHandle *self) => FreeBufferStorage(self);

	internal static unsafe std.ByteIterator* GetEndPointerAlt(std.BufferHandle *self, std.ByteIterator *result)
	{
		*(int *)result = *(int *)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// The byte count is the end word minus the begin word.
	/// </summary>
	internal static unsafe uint GetByteSize(std.BufferHandle *self) => (uint)(*(int *)((nint)self + 4) - *(int *)self);

	/// <summary>
	/// There is no check against GetByteSize, so _Pos must stay below it.
	/// </summary>
	internal static unsafe byte *GetByteAt(std.BufferHandle *self, uint _Pos) => *(byte* *)self + (int)_Pos;

	/// <summary>
	/// Copies the first word into the result.
	/// </summary>
	internal static unsafe std.FieldPointer* GetFirstField(std.FieldHolder* self, std.FieldPointer* result)
	{
		*(int *)result = *(int *)self;
		return result;
	}
}
