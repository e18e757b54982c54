/*
 * Low-level helpers that work on raw struct layouts by byte offset, storing every pointer in a
 * 4-byte slot. The helpers cover a timed log entry (StartLogEntry opens it, GetLogElapsedTime
 * reads it and EndLogEntry writes the closing record and frees its string copies), registry key
 * and critical-section wrappers, and a lock guard that tracks whether it holds its section. A
 * two-field manager pointer (manager at offset 0, count block at offset 4) is moved, swapped and
 * released with explicit count decrements. Binary-tree containers keyed by property or by string
 * are built from head nodes, nodes whose values sit 16 bytes in, iterators that hold one node
 * address, and recursive subtree freeing. Each struct must be initialized by its Init helper
 * before use and released once afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Obrinix.Data.EITCore;
using Obrinix.Data.ObrinixDBWrapper;

internal partial class Module1
{
	/// <summary>
	/// The level is always stored at offset 4 and both string fields start zeroed. When the level is
	/// enabled and a message is given, owned copies of module and message are made, a start entry is
	/// written and the start clock is stored at offset 12.
	/// </summary>
	internal static unsafe EitCoreLogger* StartLogEntry(EitCoreLogger* h, int level, char* module, char* str)
	{
		*(int*)((nint)h + 4) = level;
		*(int*)((nint)h + 8) = 0;
		*(int*)h = 0;
		// The fields are reset before the level check so that EndLogEntry can always free offsets
		// 0 and 8. When nothing was copied, those offsets hold zero.
		if (IsLogLevelEnabled(level))
		{
			// A null message skips all work, leaving both copies zero and the clock slot at offset
			// 12 unwritten.
			if (str != null)
			{
				// Walks the module name two bytes at a time up to its terminating zero. An empty
				// name leaves ptr equal to module.
				char* ptr = module;
				if (*(short*)module != 0)
				{
					do
					{
						ptr = (char*)((nint)ptr + 2);
					}
					while (*(short*)ptr != 0);
				}
				// Character count including the terminator. For "abc" the pointer moves 6 bytes, 6
				// >> 1 = 3, and adding 1 gives 4.
				uint num = (uint)(int)(((nint)ptr - (nint)module >> 1) + 1);
				void* ptr2;
				// The byte size is twice the count, so 4 chars need 8 bytes. A count above
				// int.MaxValue would overflow the doubling, so the size is pinned at uint.MaxValue
				// instead.
				if (num <= 2147483647u)
				{
					ptr2 = (void*)(num << 1);
				}
				else
				{
					ptr2 = (void*)uint.MaxValue;
				}
				// The copy's address is kept at offset 8 as a 32-bit value, and EndLogEntry frees
				// it from there.
				void* ptr3 = AllocateMemory((uint)ptr2);
				*(int*)((nint)h + 8) = (int)ptr3;
				// The count passed to wcscpy_s includes the terminator, so the copy fills the
				// buffer exactly.
				wcscpy_s((char*)ptr3, num, module);

				// The message goes through the same measure, allocate and copy sequence, and its
				// copy is stored at offset 0.
				char* ptr4 = str;
				if (*(short*)str != 0)
				{
					do
					{
						ptr4 = (char*)((nint)ptr4 + 2);
					}
					while (*(short*)ptr4 != 0);
				}
				uint num2 = (uint)(int)(((nint)ptr4 - (nint)str >> 1) + 1);
				void* ptr5;
				if (num2 <= 2147483647u)
				{
					ptr5 = (void*)(num2 << 1);
				}
				else
				{
					ptr5 = (void*)uint.MaxValue;
				}
				void* ptr6 = AllocateMemory((uint)ptr5);
				*(int*)h = (int)ptr6;
				wcscpy_s((char*)ptr6, num2, str);

				// The start entry is written from the stored copies, with true marking it as a
				// start and 0 as elapsed time. The clock is read only afterwards, so time spent
				// writing this entry is not counted.
				WriteLogEntry(h, true, level, (char*)(void*)(*(int*)((nint)h + 8)), (char*)(void*)(*(int*)h), 0);
				*(int*)((nint)h + 12) = clock();
			}
		}
		// The same handle is returned so the call can be used directly as an initializer.
		return h;
	}

	/// <summary>
	/// Writes a closing entry with the ticks elapsed since StartLogEntry, but only while the stored
	/// level is enabled; the string copies are then freed regardless of the level. Call it once per
	/// started entry, because the freed addresses remain in the struct afterwards.
	/// </summary>
	internal static unsafe void EndLogEntry(EitCoreLogger* h)
	{
		if (IsLogLevelEnabled(*(int*)((nint)h + 4)))
		{
			// Elapsed time is measured in clock() ticks; a start of 1000 read again at 1250 gives
			// 250.
			int iAllTime = clock() - *(int*)((nint)h + 12);
			WriteLogEntry(h, false, *(int*)((nint)h + 4), (char*)(void*)(*(int*)((nint)h + 8)), (char*)(void*)(*(int*)h), iAllTime);
		}
		// Freeing does not depend on whether the closing entry was written, so no copy outlives
		// this call.
		FreeMemory((char*)(void*)(*(int*)h));
		FreeMemory((char*)(void*)(*(int*)((nint)h + 8)));
	}

	/// <summary>
	/// Reports ticks since the entry started without closing it, or 0 when the stored level is
	/// disabled. The entry stays open either way.
	/// </summary>
	internal static unsafe int GetLogElapsedTime(EitCoreLogger* h)
	{
		if (IsLogLevelEnabled(*(int*)((nint)h + 4)))
		{
			return clock() - *(int*)((nint)h + 12);
		}
		return 0;
	}

	/// <summary>
	/// Shows a modal ANSI message box with no owner window and type 0, which is a plain OK box.
	/// </summary>
	internal static unsafe void ShowMessageBox(sbyte* text, sbyte* title)
	{
		MessageBoxA(0, text, title, 0u);
	}

	/// <summary>
	/// Closes the key handle at offset 0 if one is held and returns RegCloseKey's result, or 0 when
	/// no handle is held. Both the handle and the field at offset 4 end at zero, so a second call
	/// does nothing and returns 0.
	/// </summary>
	internal static unsafe int CloseRegistryKey(ATL.CRegKey* h)
	{
		int num = 0;
		uint lpKeyval = (uint)(*(int*)h);
		if (lpKeyval != 0)
		{
			num = RegCloseKey(lpKeyval);
			*(int*)h = 0;
		}
		*(int*)((nint)h + 4) = 0;
		return num;
	}

	/// <summary>
	/// Performs the same close-and-clear as CloseRegistryKey, but discards the close result.
	/// </summary>
	internal static unsafe void ReleaseRegistryKey(ATL.CRegKey* h)
	{
		uint lpKeyval = (uint)(*(int*)h);
		if (lpKeyval != 0)
		{
			RegCloseKey(lpKeyval);
			*(int*)h = 0;
		}
		*(int*)((nint)h + 4) = 0;
	}

	/// <summary>
	/// Starts with no key handle and offset 4 cleared, and stores the transaction manager pointer,
	/// possibly null, at offset 8.
	/// </summary>
	internal static unsafe ATL.CRegKey* InitRegistryKey(ATL.CRegKey* h, ATL.CAtlTransactionManager* pTM)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)((nint)h + 8) = (int)pTM;
		return h;
	}

	/// <summary>
	/// Returns null whatever type_info is asked for.
	/// </summary>
	internal static unsafe void* GetNullRefCountBase(std._Ref_count_base* h, type_info* A_0)
	{
		return null;
	}

	internal static unsafe void NoOpWithPointerPair(void* A_0, void* A_1)
	{
	}

	/// <summary>
	/// The object is always destroyed, but its memory is freed only when bit 0 of flags is set.
	/// </summary>
	internal static unsafe void* DeleteReaderWriterLock(CReaderWriterLock* h, uint flags)
	{
		// Destruction runs before the optional delete so the object's own cleanup still has valid
		// memory to work on.
		DestroyReaderWriterLock(h);
		if ((flags & 1u) != 0)
		{
			delete(h);
		}
		return h;
	}

	/// <summary>
	/// Destroys the statement, then frees its storage only when flags bit 0 is set. With flags 0
	/// the caller keeps the storage; h is returned in both cases.
	/// </summary>
	internal static unsafe void* DeleteStatement(CStatement* h, uint flags)
	{
		DestroyStatement(h);
		if ((flags & 1u) != 0)
		{
			delete(h);
		}
		return h;
	}

	/// <summary>
	/// Decrements only a non-null count block and leaves both fields unchanged. Callers must
	/// therefore overwrite or discard the pointer afterwards.
	/// </summary>
	internal static unsafe void ReleaseSharedCount(SharedPtr* h)
	{
		uint lpRefCount = (uint)(*(int*)((nint)h + 4));
		if (lpRefCount != 0)
		{
			DecrementRefCount(lpRefCount);
		}
	}

	/// <summary>
	/// Reads the manager at offset 0 without touching the count.
	/// </summary>
	internal static unsafe CMultiDBMgr* GetSharedManager(SharedPtr* h)
	{
		return (CMultiDBMgr*)(*(int*)h);
	}

	/// <summary>
	/// Both fields zero is the empty state, for which HasSharedPointer and IsSharedPtrNull report
	/// no manager.
	/// </summary>
	internal static unsafe SharedPtr* InitEmptySharedPtr(SharedPtr* h)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		return h;
	}

	/// <summary>
	/// The target is zeroed first so CopyOwnedPtrFrom starts from an empty pair rather than
	/// leftover memory.
	/// </summary>
	[SpecialName]
	internal static unsafe SharedPtr* CopySharedPtr(SharedPtr* h, SharedPtr* _Other)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		CopyOwnedPtrFrom((OwnedPtr*)h, (OwnedPtr*)_Other);
		return h;
	}

	/// <summary>
	/// Self-assignment is skipped so that h never drops the reference it would take back. Otherwise
	/// h's old count is released, and MoveOwnedPtr hands _Right's pair to h and leaves _Right
	/// empty, so the total count is unchanged.
	/// </summary>
	internal static unsafe SharedPtr* AssignSharedPtr(SharedPtr* h, SharedPtr* _Right)
	{
		if (h != _Right)
		{
			ReleaseSharedCount(h);
			MoveOwnedPtr((OwnedPtr*)h, (OwnedPtr*)_Right);
		}
		return h;
	}

	/// <summary>
	/// Exchanges the count blocks, then the manager pointers. No counts change, because each
	/// reference only changes holder.
	/// </summary>
	internal static unsafe void SwapSharedPtrs(SharedPtr* h, SharedPtr* _Other)
	{
		std._Ref_count_base* lpRefCount = (std._Ref_count_base*)(*(int*)((nint)h + 4));
		*(int*)((nint)h + 4) = *(int*)((nint)_Other + 4);
		*(int*)((nint)_Other + 4) = (int)lpRefCount;
		CMultiDBMgr* pCMultiDBMgr = *(CMultiDBMgr**)((nint)h + 0);
		*(int*)((nint)h + 0) = *(int*)((nint)_Other + 0);
		*(int*)((nint)_Other + 0) = (int)pCMultiDBMgr;
	}

	/// <summary>
	/// True when the manager pointer at offset 0 is non-zero; the count block is not consulted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasSharedPointer(SharedPtr* h)
	{
		int num;
		if (*(int*)h == 0)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// Uses the same layout as SharedPtr and reads the manager at offset 0.
	/// </summary>
	internal static unsafe CMultiDBMgr* GetOwnedManager(OwnedPtr* h)
	{
		return (CMultiDBMgr*)(*(int*)h);
	}

	/// <summary>
	/// Drops one reference if a count block is held. The fields are not cleared.
	/// </summary>
	internal static unsafe void ReleaseOwnedCount(OwnedPtr* h)
	{
		uint lpRefCount = (uint)(*(int*)((nint)h + 4));
		if (lpRefCount != 0)
		{
			DecrementRefCount(lpRefCount);
		}
	}

	internal static unsafe OwnedPtr* InitEmptyOwnedPtr(OwnedPtr* h)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		return h;
	}

	/// <summary>
	/// h is emptied first, so the swap gives h the pair from _Right and leaves _Right zeroed. For
	/// example, h {A, ca} and _Right {B, cb} end as h {B, cb} and _Right {0, 0}. h's old pair is
	/// overwritten without a release, so callers release it first, as AssignSharedPtr does.
	/// </summary>
	internal static unsafe OwnedPtr* MoveOwnedPtr(OwnedPtr* h, OwnedPtr* _Right)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		if (h != _Right)
		{
			std._Ref_count_base* lpRefCount = (std._Ref_count_base*)(*(int*)((nint)h + 4));
			*(int*)((nint)h + 4) = *(int*)((nint)_Right + 4);
			*(int*)((nint)_Right + 4) = (int)lpRefCount;
			CMultiDBMgr* pCMultiDBMgr = *(CMultiDBMgr**)((nint)h + 0);
			*(int*)((nint)h + 0) = *(int*)((nint)_Right + 0);
			*(int*)((nint)_Right + 0) = (int)pCMultiDBMgr;
		}
		return h;
	}

	/// <summary>
	/// Swaps both fields with no guard. Passing the same pointer twice leaves it unchanged.
	/// </summary>
	internal static unsafe void SwapOwnedPtrs(OwnedPtr* h, OwnedPtr* _Right)
	{
		std._Ref_count_base* lpRefCount = (std._Ref_count_base*)(*(int*)((nint)h + 4));
		*(int*)((nint)h + 4) = *(int*)((nint)_Right + 4);
		*(int*)((nint)_Right + 4) = (int)lpRefCount;
		CMultiDBMgr* pCMultiDBMgr = *(CMultiDBMgr**)((nint)h + 0);
		*(int*)((nint)h + 0) = *(int*)((nint)_Right + 0);
		*(int*)((nint)_Right + 0) = (int)pCMultiDBMgr;
	}

	/// <summary>
	/// Performs the same two-field swap, skipped when both arguments are the same object.
	/// </summary>
	internal static unsafe void SwapOwnedPtrsIfDifferent(OwnedPtr* h, OwnedPtr* _Right)
	{
		if (h != _Right)
		{
			std._Ref_count_base* lpRefCount = (std._Ref_count_base*)(*(int*)((nint)h + 4));
			*(int*)((nint)h + 4) = *(int*)((nint)_Right + 4);
			*(int*)((nint)_Right + 4) = (int)lpRefCount;
			CMultiDBMgr* pCMultiDBMgr = *(CMultiDBMgr**)((nint)h + 0);
			*(int*)((nint)h + 0) = *(int*)((nint)_Right + 0);
			*(int*)((nint)_Right + 0) = (int)pCMultiDBMgr;
		}
	}

	/// <summary>
	/// Registers CleanupStatics through _atexit_m so it runs at process exit.
	/// </summary>
	internal static unsafe void RegisterStaticCleanup()
	{
		_atexit_m((delegate*<void>)(&CleanupStatics));
	}

	/// <summary>
	/// True when the manager pointer at offset 0 is zero. The second argument is never read, so
	/// this serves as a comparison against null.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSharedPtrNull(SharedPtr* _Left, void* __unnamed001)
	{
		return (byte)((*(int*)_Left == 0) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// The guard keeps the critical section at offset 0 and an ownership byte at offset 4. The byte
	/// is set only after EnterCriticalSection returns, so it reflects whether this guard holds the
	/// lock.
	/// </summary>
	internal static unsafe LockGuard* InitLockGuard(LockGuard* h, ATL.CComAutoCriticalSection* cs, [MarshalAs(UnmanagedType.U1)] bool bInitialLock)
	{
		*(int*)h = (int)cs;
		*(sbyte*)((nint)h + 4) = 0;
		if (bInitialLock)
		{
			EnterCriticalSection((_RTL_CRITICAL_SECTION*)cs);
			*(sbyte*)((nint)h + 4) = 1;
		}
		return h;
	}

	/// <summary>
	/// Leaves the section only when the guard holds it. Releasing twice, or releasing a guard built
	/// with bInitialLock false, therefore does nothing.
	/// </summary>
	internal static unsafe void ReleaseLockGuard(LockGuard* h)
	{
		if (*(sbyte*)((nint)h + 4) != 0)
		{
			LeaveCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)h));
			*(sbyte*)((nint)h + 4) = 0;
		}
	}

	/// <summary>
	/// Starts from an empty pair and lets AttachSharedManager take _Px.
	/// </summary>
	internal static unsafe SharedPtr* ResetSharedPtr(SharedPtr* h, CMultiDBMgr* _Px)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		AttachSharedManager(h, _Px);
		return h;
	}

	internal static unsafe SharedPtr* ForwardSharedPtr(SharedPtr* _Arg)
	{
		return _Arg;
	}

	internal static unsafe OwnedPtr* ForwardOwnedPtr(OwnedPtr* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// A plain pointer swap; no reference counts change.
	/// </summary>
	internal static unsafe void SwapRefCountPointers(std._Ref_count_base** _Left, std._Ref_count_base** _Right)
	{
		std._Ref_count_base* lpRefCount = (std._Ref_count_base*)(*(int*)_Left);
		*(int*)_Left = *(int*)_Right;
		*(int*)_Right = (int)lpRefCount;
	}

	internal static unsafe void SwapManagerPointers(CMultiDBMgr** _Left, CMultiDBMgr** _Right)
	{
		CMultiDBMgr* pCMultiDBMgr = *(CMultiDBMgr**)_Left;
		*(int*)_Left = *(int*)_Right;
		*(int*)_Right = (int)pCMultiDBMgr;
	}

	internal static unsafe CMultiDBMgr* GetSharedRawManager(SharedPtr* h)
	{
		return (CMultiDBMgr*)(*(int*)h);
	}

	/// <summary>
	/// The old count is released first, then the new pair is stored without an increment.
	/// _Other_rep must therefore already carry the reference that h now owns.
	/// </summary>
	internal static unsafe void AssignOwnedRaw(OwnedPtr* h, CMultiDBMgr* _Other_ptr, std._Ref_count_base* _Other_rep)
	{
		uint lpRefCount = (uint)(*(int*)((nint)h + 4));
		if (lpRefCount != 0)
		{
			DecrementRefCount(lpRefCount);
		}
		*(int*)((nint)h + 4) = (int)_Other_rep;
		*(int*)((nint)h + 0) = (int)_Other_ptr;
	}

	/// <summary>
	/// Enters the section unconditionally, waiting while another thread holds it, and marks the
	/// guard as holding. Always returns 0.
	/// </summary>
	internal static unsafe int EnterLockGuard(LockGuard* h)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)h));
		*(sbyte*)((nint)h + 4) = 1;
		return 0;
	}

	/// <summary>
	/// Leaves the section and clears the flag without checking it, unlike ReleaseLockGuard. Calls
	/// are balanced only after EnterLockGuard or an InitLockGuard that locked.
	/// </summary>
	internal static unsafe void LeaveLockGuard(LockGuard* h)
	{
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)h));
		*(sbyte*)((nint)h + 4) = 0;
	}

	internal static unsafe std._Ref_count_base** ForwardRefCountPointer(std._Ref_count_base** _Arg)
	{
		return _Arg;
	}

	internal static unsafe CMultiDBMgr** ForwardManagerPointer(CMultiDBMgr** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Destroys the manager, then frees its storage only when flags bit 0 is set; h is returned
	/// either way.
	/// </summary>
	internal static unsafe void* DeleteMultiDBManager(CMultiDBMgr* h, uint flags)
	{
		DestroyMultiDBManager(h);
		if ((flags & 1u) != 0)
		{
			delete(h);
		}
		return h;
	}

	/// <summary>
	/// The holder keeps its manager pointer at offset 12. When that pointer is set, the manager is
	/// destroyed and freed, but the field keeps the old address, so the holder must not be used
	/// afterwards.
	/// </summary>
	internal static unsafe void DestroyHeldManager(ManagerHolder* h)
	{
		CMultiDBMgr* pCMultiDBMgr = *(CMultiDBMgr**)((nint)h + 12);
		if (pCMultiDBMgr != null)
		{
			DestroyMultiDBManager(pCMultiDBMgr);
			delete(pCMultiDBMgr);
		}
	}

	/// <summary>
	/// Matches AssignOwnedRaw for SharedPtr: the old count is released and the new pair adopted
	/// without an increment.
	/// </summary>
	internal static unsafe void AssignSharedRaw(SharedPtr* h, CMultiDBMgr* _Px, std._Ref_count_base* _Rx)
	{
		uint lpRefCount = (uint)(*(int*)((nint)h + 4));
		if (lpRefCount != 0)
		{
			DecrementRefCount(lpRefCount);
		}
		*(int*)((nint)h + 4) = (int)_Rx;
		*(int*)((nint)h + 0) = (int)_Px;
	}

	/// <summary>
	/// These section wrappers all return 0, since the underlying calls report no status.
	/// </summary>
	internal static unsafe int UnlockSection(ATL.CComCriticalSection* h)
	{
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)h);
		return 0;
	}

	internal static unsafe int LockSection(ATL.CComCriticalSection* h)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)h);
		return 0;
	}

	/// <summary>
	/// After deletion the section must not be entered again until it is reinitialized.
	/// </summary>
	internal static unsafe int DeleteSection(ATL.CComCriticalSection* h)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)h);
		return 0;
	}

	internal static unsafe void NoOpSection(ATL.CComCriticalSection* h)
	{
	}

	/// <summary>
	/// Converts a Win32 code to an HRESULT. Positive values keep their low 16 bits under the 0x8007
	/// prefix, so 5 becomes 0x80070005, while 0 and values with the high bit set pass through
	/// unchanged.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x)
	{
		uint result;
		if ((int)x > 0)
		{
			result = ((x & 0xFFFF) | 0x80070000u);
		}
		else
		{
			result = x;
		}
		return (int)result;
	}

	/// <summary>
	/// Initializes the section with no spin count and no flags. Returns 0 on success, or on failure
	/// the last error converted the same way as HRESULT_FROM_WIN32.
	/// </summary>
	internal static unsafe int TryLockSectionHResult(ATL.CComCriticalSection* h)
	{
		int num = 0;
		if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)h, 0u, 0u) == 0)
		{
			uint lastError = GetLastError();
			uint result;
			if ((int)lastError > 0)
			{
				result = ((lastError & 0xFFFF) | 0x80070000u);
			}
			else
			{
				result = lastError;
			}
			num = (int)result;
		}
		return num;
	}

	/// <summary>
	/// Only stores the HRESULT at offset 0.
	/// </summary>
	internal static unsafe ATL.CAtlException* InitAtlException(ATL.CAtlException* h, int hr)
	{
		*(int*)h = hr;
		return h;
	}

	internal static unsafe void NoOpCharRelease(CharAllocator* h, char** _Ptr)
	{
	}

	internal static unsafe void NoOpCharAllocatorInit(CharAllocator* _Al, char** _Ptr)
	{
	}

	internal static unsafe void NoOpWCharRelease(WCharAllocator* h, char** _Ptr)
	{
	}

	/// <summary>
	/// Frees the buffer; the size argument is ignored.
	/// </summary>
	internal static unsafe void DeallocateChars(CharAllocator* h, char* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Frees the wide buffer; _Count is not used.
	/// </summary>
	internal static unsafe void DeallocateWideChars(WCharAllocator* h, char* _Ptr, uint _Count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe CharAllocator* ForwardCharAllocator(CharAllocator* h)
	{
		return h;
	}

	internal static unsafe WCharAllocator* ForwardWCharAllocator(WCharAllocator* h)
	{
		return h;
	}

	internal static unsafe WCharAllocator* ForwardWCharAllocatorArg(AllocatorHolder* h, WCharAllocator* r)
	{
		return r;
	}

	/// <summary>
	/// Copies one 2-byte character.
	/// </summary>
	internal static unsafe void CopyChar(char* _Left, char* _Right)
	{
		*(short*)_Left = *(short*)_Right;
	}

	internal static unsafe char* ForwardChar(char* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// The length is stored at offset 16 and the capacity at offset 20. A capacity of 8 or more
	/// means the characters live in a heap buffer addressed at offset 0; below that they sit inline
	/// at the start of the struct. With capacity 7 and size 3 the terminator lands at byte 6 of the
	/// struct; with capacity 15 and size 10 it lands at char 10 of the heap buffer. Capacity is not
	/// checked, so _Newsize must not exceed it.
	/// </summary>
	internal static unsafe void SetStringBufferLength(StringBuffer* h, uint _Newsize)
	{
		*(int*)((nint)h + 16) = (int)_Newsize;
		char* ptr;
		if (8u <= *(uint*)((nint)h + 20))
		{
			ptr = *(char**)h;
		}
		else
		{
			ptr = (char*)h;
		}
		*(short*)(_Newsize * 2u + (nint)ptr) = 0;
	}

	/// <summary>
	/// Passes true and 0 to TidyStringBuffer, the same call FreeSetSubtree makes on each node's
	/// key.
	/// </summary>
	internal static unsafe void ClearStringBuffer(StringBuffer* h)
	{
		TidyStringBuffer(h, true, 0u);
	}

	internal static unsafe void SetCounterValue(uint* _Counter, uint _Value)
	{
		*(int*)_Counter = (int)_Value;
	}

	/// <summary>
	/// Clears all 8 bytes so both the integer and text forms read as zero.
	/// </summary>
	internal static unsafe IntStr* InitIntStrEmpty(IntStr* _Left)
	{
		*(long*)_Left = 0L;
		return _Left;
	}

	internal static unsafe IntStr* SetIntStrInt(IntStr* _Left, long iValue)
	{
		*(long*)_Left = iValue;
		return _Left;
	}

	/// <summary>
	/// Only the low 4 bytes receive the pointer and the upper 4 keep their old value. A prior large
	/// integer therefore leaves bits behind unless InitIntStrEmpty ran first.
	/// </summary>
	internal static unsafe IntStr* SetIntStrText(IntStr* _Left, char* wchValue)
	{
		*(int*)_Left = (int)wchValue;
		return _Left;
	}

	/// <summary>
	/// The head pointer and the second field are zeroed before BuyMapHeadNode runs, so it sees a
	/// defined struct. Its result becomes the head at offset 0.
	/// </summary>
	internal static unsafe TreeHead* InitTreeHead(TreeHead* h)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuyMapHeadNode((MapNodeAllocator2*)h);
		return h;
	}

	/// <summary>
	/// Same setup as InitTreeHead, but with a set head node.
	/// </summary>
	internal static unsafe TreeHeadAlt* InitTreeHeadAlt(TreeHeadAlt* h)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuySetHeadNode((SetNodeAllocator2*)h);
		return h;
	}

	/// <summary>
	/// The iterator is simply the head node pointer copied from offset 0.
	/// </summary>
	internal static unsafe MapIterator* CopyMapTreeHandle(MapTree* h, MapIterator* r)
	{
		*(int*)r = *(int*)h;
		return r;
	}

	/// <summary>
	/// Node values start 16 bytes into a node; all value getters here add 16 to the node address.
	/// </summary>
	internal static unsafe MapValue* GetMapIteratorHead(MapIterator* h)
	{
		return (MapValue*)(*(int*)h + 16);
	}

	/// <summary>
	/// Steps to the next node in place through IncrementTreeIterator.
	/// </summary>
	internal static unsafe MapIterator* AdvanceMapIterator(MapIterator* h)
	{
		IncrementTreeIterator((SetRootHandle*)h);
		return h;
	}

	/// <summary>
	/// Iterators compare by node address only.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNotEqualSetIterator(SetIterator* h, SetIterator* _Right)
	{
		return (byte)((*(int*)h == *(int*)_Right) ? 0u : 1u) != 0;
	}

	/// <summary>
	/// Frees only the block addressed at offset 0; no other nodes are walked here.
	/// </summary>
	internal static unsafe void ReleaseFirstBlock(MapComparer* h)
	{
		delete((void*)(*(int*)h));
	}

	internal static unsafe void ReleaseSecondBlock(SetComparer* h)
	{
		delete((void*)(*(int*)h));
	}

	internal static unsafe void ReleaseThirdBlock(MapAllocator* h)
	{
		delete((void*)(*(int*)h));
	}

	internal static unsafe void ReleaseFourthBlock(SetAllocator2* h)
	{
		delete((void*)(*(int*)h));
	}

	/// <summary>
	/// The comparator and allocator arguments are unused; the setup is the same zero-then-buy as
	/// InitTreeHead.
	/// </summary>
	internal static unsafe MapHead* InitMapHead(MapHead* h, MapKeyCompare* _Parg, MapAllocatorArg* _Al)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuyMapHeadNode((MapNodeAllocator2*)h);
		return h;
	}

	internal static unsafe MapNodeIterator* CopyMapNodeIterator(MapHead* h, MapNodeIterator* r)
	{
		*(int*)r = *(int*)h;
		return r;
	}

	/// <summary>
	/// Stores the node that FindMapLowerBound returns for the key.
	/// </summary>
	internal static unsafe MapNodeIterator* LookupMapEntry(MapHead* h, MapNodeIterator* r, CppDBProperty* _Keyval)
	{
		*(int*)r = (int)FindMapLowerBound(h, _Keyval);
		return r;
	}

	internal static unsafe CppDBProperty* GetMapValueAddress(MapHead* h, MapNode2* _Pnode)
	{
		return (CppDBProperty*)((nint)_Pnode + 16);
	}

	/// <summary>
	/// Orders properties by their first 4-byte int: 3 &lt; 7 is true and 7 &lt; 7 is false, so
	/// properties with equal ints count as the same key.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsPropertyLess(MapKeyCompare* h, CppDBProperty* _Left, CppDBProperty* _Right)
	{
		return (byte)((*(int*)_Left < *(int*)_Right) ? 1u : 0u) != 0;
	}

	internal static unsafe MapKeyCompare* ForwardKeyCompare(MapComparer* h, MapKeyCompare* r)
	{
		return r;
	}

	internal static unsafe MapAllocatorArg* ForwardMapAllocator(MapAllocatorArg* h)
	{
		return h;
	}

	internal static unsafe void ReleaseMapNodeAllocator(MapNodeAllocator2* h)
	{
		delete((void*)(*(int*)h));
	}

	/// <summary>
	/// A map-typed head set up with a set head node; the comparator and allocator arguments are
	/// ignored.
	/// </summary>
	internal static unsafe MapTree* InitSetTree(MapTree* h, SetKeyCompare* _Parg, SetAllocatorArg* _Al)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuySetHeadNode((SetNodeAllocator2*)h);
		return h;
	}

	internal static unsafe MapIterator* LookupSetEntry(MapTree* h, MapIterator* r, StringBuffer* _Keyval)
	{
		*(int*)r = (int)FindSetLowerBound(h, _Keyval);
		return r;
	}

	/// <summary>
	/// Returns the head node pointer stored at offset 0.
	/// </summary>
	internal static unsafe SetNode2** GetSetRootPointer(MapTree* h)
	{
		return *(SetNode2***)h;
	}

	internal static unsafe StringBuffer* GetSetNodeValueAddress(MapTree* h, SetNode2* _Pnode)
	{
		return (StringBuffer*)((nint)_Pnode + 16);
	}

	/// <summary>
	/// Delegates the string ordering to IsLeftLessThanRight.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsKeyLess(SetKeyCompare* h, StringBuffer* _Left, StringBuffer* _Right)
	{
		return IsLeftLessThanRight(_Left, _Right);
	}

	internal static unsafe SetKeyCompare* ForwardSetKeyCompare(SetComparer* h, SetKeyCompare* r)
	{
		return r;
	}

	internal static unsafe SetAllocatorArg* ForwardSetAllocator(SetAllocatorArg* h)
	{
		return h;
	}

	internal static unsafe void ReleaseSetNodeAllocator(SetNodeAllocator2* h)
	{
		delete((void*)(*(int*)h));
	}

	internal static unsafe NodeValueRef* GetMapIteratorValue(MapNodeIterator* h)
	{
		return (NodeValueRef*)(*(int*)h + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsEqualSetHandle(SetHandle* h, SetHandle* _Right)
	{
		return (byte)((*(int*)h == *(int*)_Right) ? 1u : 0u) != 0;
	}

	internal static unsafe MapNode2* GetListHead(ListHead* h)
	{
		return *(MapNode2**)h;
	}

	/// <summary>
	/// The iterator holds only the node address; the list argument is ignored.
	/// </summary>
	internal static unsafe MapIterator* InitMapIteratorFromNode(MapIterator* h, SetNode2* _Pnode, ListAllocator* _Plist)
	{
		*(int*)h = (int)_Pnode;
		return h;
	}

	internal static unsafe MapValue* GetMapIteratorValueRef(MapIterator* h)
	{
		return (MapValue*)(*(int*)h + 16);
	}

	internal static unsafe MapValue* GetSetIteratorValue(SetIterator* h)
	{
		return (MapValue*)(*(int*)h + 16);
	}

	/// <summary>
	/// Advances in place through IncrementTreeIterator, the same as AdvanceMapIterator.
	/// </summary>
	internal static unsafe SetIterator* NormalizeSetIterator(SetIterator* h)
	{
		IncrementTreeIterator((SetRootHandle*)h);
		return h;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsEqualSetIterator(SetIterator* h, SetIterator* _Right)
	{
		return (byte)((*(int*)h == *(int*)_Right) ? 1u : 0u) != 0;
	}

	internal static unsafe SetNode2* GetSetRootFromHandle(SetRootHandle* h)
	{
		return *(SetNode2**)h;
	}

	/// <summary>
	/// Reinterprets the value in place; nothing is copied.
	/// </summary>
	internal static unsafe CppDBProperty* CastToProperty(MapHead* h, NodeValueRef* _Val)
	{
		return (CppDBProperty*)_Val;
	}

	internal static unsafe MapComparer* InitMapComparerTree(MapComparer* h, MapKeyCompare* __unnamed000, MapAllocatorArg* _Al)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuyMapHeadNode((MapNodeAllocator2*)h);
		return h;
	}

	internal static unsafe void FreeMapTreeNode(MapNodeAllocator2* h, MapNode2* _Pnode)
	{
		delete(_Pnode);
	}

	internal static unsafe NodeValueRef* GetMapNodeValue(MapNode2* _Pnode)
	{
		return (NodeValueRef*)((nint)_Pnode + 16);
	}

	internal static unsafe StringBuffer* CastToKeyValue(MapTree* h, MapValue* _Val)
	{
		return (StringBuffer*)_Val;
	}

	internal static unsafe SetComparer* InitSetComparerTree(SetComparer* h, SetKeyCompare* __unnamed000, SetAllocatorArg* _Al)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuySetHeadNode((SetNodeAllocator2*)h);
		return h;
	}

	internal static unsafe void FreeSetTreeNode(SetNodeAllocator2* h, SetNode2* _Pnode)
	{
		delete(_Pnode);
	}

	internal static unsafe SetNode2** CastSetNodeToPointer(SetNode2* _Pnode)
	{
		return (SetNode2**)_Pnode;
	}

	internal static unsafe MapValue* GetSetNodeValue(SetNode2* _Pnode)
	{
		return (MapValue*)((nint)_Pnode + 16);
	}

	internal static unsafe MapNodeIterator* InitMapNodeIterator(MapNodeIterator* h, MapNode2* _Pnode, ListNodeRef* _Plist)
	{
		*(int*)h = (int)_Pnode;
		return h;
	}

	internal static unsafe NodeValueRef* GetMapNodeIteratorValue(MapNodeIterator* h)
	{
		return (NodeValueRef*)(*(int*)h + 16);
	}

	internal static unsafe SetIterator* InitSetIteratorNode(SetIterator* h, SetNode2* _Pnode, ListAllocator* _Plist)
	{
		*(int*)h = (int)_Pnode;
		return h;
	}

	internal static unsafe NodeValueRef* ForwardNodeValue(NodeValueRef* _Val)
	{
		return _Val;
	}

	internal static unsafe MapValue* ForwardMapValue(MapValue* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Returns the head at offset 0. GetMapHeadLink and GetMapRootLink return the addresses 4 and 8
	/// bytes into that head.
	/// </summary>
	internal static unsafe MapNode2** GetMapHeadPointer(MapHead* h)
	{
		return *(MapNode2***)h;
	}

	internal static unsafe MapNode2** GetMapHeadLink(MapHead* h)
	{
		return (MapNode2**)(*(int*)h + 4);
	}

	internal static unsafe MapAllocator* InitMapAllocatorTree(MapAllocator* h, MapAllocatorArg* _Al)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuyMapHeadNode((MapNodeAllocator2*)h);
		return h;
	}

	internal static unsafe MapNodeBuffer* ForwardNodeBuffer(MapNodeAllocator2* h, MapNodeBuffer* r)
	{
		return r;
	}

	/// <summary>
	/// Frees a single block; _Count is not used.
	/// </summary>
	internal static unsafe void FreeMapNodeBuffer(MapNodeBuffer* h, MapNode2* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// The flag byte at offset 13 is the one FreeMapSubtree and FreeSetSubtree stop on when it is
	/// non-zero; the Alt getters read offset 12 instead.
	/// </summary>
	internal static unsafe sbyte* GetMapNodeNilFlag(MapNode2* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 13);
	}

	/// <summary>
	/// Map node links are read at offsets 0, 4 and 8.
	/// </summary>
	internal static unsafe MapNode2** GetMapNodeLeftLinkPointer(MapNode2* _Pnode)
	{
		return (MapNode2**)_Pnode;
	}

	internal static unsafe MapNode2** GetMapNodeRightLink(MapNode2* _Pnode)
	{
		return (MapNode2**)((nint)_Pnode + 4);
	}

	internal static unsafe MapNode2** GetMapNodeParentLink(MapNode2* _Pnode)
	{
		return (MapNode2**)((nint)_Pnode + 8);
	}

	internal static unsafe SetNode2** GetSetHeadLink(MapTree* h)
	{
		return (SetNode2**)(*(int*)h + 4);
	}

	internal static unsafe SetAllocator2* InitSetAllocatorTree(SetAllocator2* h, SetAllocatorArg* _Al)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuySetHeadNode((SetNodeAllocator2*)h);
		return h;
	}

	internal static unsafe SetNodeBuffer* ForwardSetNodeBuffer(SetNodeAllocator2* h, SetNodeBuffer* r)
	{
		return r;
	}

	internal static unsafe void FreeSetNodeBuffer(SetNodeBuffer* h, SetNode2* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	internal static unsafe sbyte* GetSetNodeNilFlag(SetNode2* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 13);
	}

	/// <summary>
	/// Set node link getters return offsets 4 and 8, whereas the map node getters use 0, 4 and 8.
	/// </summary>
	internal static unsafe SetNode2** GetSetNodeLeftLink(SetNode2* _Pnode)
	{
		return (SetNode2**)((nint)_Pnode + 4);
	}

	internal static unsafe SetNode2** GetSetNodeRightLink(SetNode2* _Pnode)
	{
		return (SetNode2**)((nint)_Pnode + 8);
	}

	internal static unsafe SetHandle* InitSetHandleNode(SetHandle* h, MapNode2* _Pnode, ListNodeRef* _Plist)
	{
		*(int*)h = (int)_Pnode;
		return h;
	}

	internal static unsafe NodeValueRef* GetSetHandleValue(SetHandle* h)
	{
		return (NodeValueRef*)(*(int*)h + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNotEqualSetHandle(SetHandle* h, SetHandle* _Right)
	{
		return (byte)((*(int*)h == *(int*)_Right) ? 0u : 1u) != 0;
	}

	internal static unsafe SetRootHandle* InitSetRootNode(SetRootHandle* h, SetNode2* _Pnode, ListAllocator* _Plist)
	{
		*(int*)h = (int)_Pnode;
		return h;
	}

	/// <summary>
	/// While the current node's flag at offset 13 is zero: recurse into the node at offset 8, step
	/// to the node at offset 0, then free the node just left. A node whose flag is set is never
	/// freed, and reaching one ends the loop. Both links are read before the delete, so no freed
	/// memory is accessed.
	/// </summary>
	internal static unsafe void FreeMapSubtree(MapHead* h, MapNode2* _Rootnode)
	{
		MapNode2* ptr = _Rootnode;
		if (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			do
			{
				FreeMapSubtree(h, *(MapNode2**)((nint)ptr + 8));
				ptr = *(MapNode2**)ptr;
				delete(_Rootnode);
				_Rootnode = ptr;
			}
			while (*(sbyte*)((nint)ptr + 13) == 0);
		}
	}

	internal static unsafe MapNode2** GetMapRootLink(MapHead* h)
	{
		return (MapNode2**)(*(int*)h + 8);
	}

	internal static unsafe MapNodeAllocator2* InitMapNodeAllocator(MapNodeAllocator2* h, MapAllocatorArg* A_0)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuyMapHeadNode(h);
		return h;
	}

	internal static unsafe MapNodeBuffer* ForwardNodeBufferAlt(MapNodeBuffer* h)
	{
		return h;
	}

	internal static unsafe void FreeNodeAllocatorA(NodeAllocatorA* h, MapNode2* _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	internal static unsafe sbyte* GetMapNodeNilFlagAlt(MapNode2* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 12);
	}

	/// <summary>
	/// Walks the tree the same way as FreeMapSubtree, but passes each node's key at offset 16 to
	/// TidyStringBuffer while the node is still valid, then frees the node.
	/// </summary>
	internal static unsafe void FreeSetSubtree(MapTree* h, SetNode2* _Rootnode)
	{
		SetNode2* ptr = _Rootnode;
		if (*(sbyte*)((nint)_Rootnode + 13) == 0)
		{
			do
			{
				FreeSetSubtree(h, *(SetNode2**)((nint)ptr + 8));
				ptr = *(SetNode2**)ptr;
				MapValue* fd = (MapValue*)((nint)_Rootnode + 16);
				TidyStringBuffer((StringBuffer*)fd, true, 0u);
				delete(_Rootnode);
				_Rootnode = ptr;
			}
			while (*(sbyte*)((nint)ptr + 13) == 0);
		}
	}

	internal static unsafe SetNode2** GetSetRootLink(MapTree* h)
	{
		return (SetNode2**)(*(int*)h + 8);
	}

	internal static unsafe SetNodeAllocator2* InitSetNodeAllocator(SetNodeAllocator2* h, SetAllocatorArg* A_0)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		*(int*)h = (int)BuySetHeadNode(h);
		return h;
	}

	internal static unsafe SetNodeBuffer* ForwardSetNodeBufferAlt(SetNodeBuffer* h)
	{
		return h;
	}

	internal static unsafe void FreeNodeAllocatorB(NodeAllocatorB* h, SetNode2* _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	internal static unsafe sbyte* GetSetNodeNilFlagAlt(SetNode2* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 12);
	}

	/// <summary>
	/// Delegates to ClearListHead on the same address.
	/// </summary>
	internal static unsafe SetHandle* ClearSetHandle(SetHandle* h)
	{
		ClearListHead((ListHead*)h);
		return h;
	}

	internal static unsafe ListHead* InitListHeadNode(ListHead* h, MapNode2* _Pnode, ListNodeRef* _Plist)
	{
		*(int*)h = (int)_Pnode;
		return h;
	}

	internal static unsafe NodeAllocatorA* ForwardNodeAllocatorA(NodeAllocatorA* h)
	{
		return h;
	}

	/// <summary>
	/// Zeroes both fields.
	/// </summary>
	internal static unsafe ListNodeRef* ClearListNodeRef(ListNodeRef* h)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		return h;
	}

	internal static unsafe NodeAllocatorB* ForwardNodeAllocatorB(NodeAllocatorB* h)
	{
		return h;
	}

	internal static unsafe ListAllocator* ClearListAllocator(ListAllocator* h)
	{
		*(int*)h = 0;
		*(int*)((nint)h + 4) = 0;
		return h;
	}

	internal static unsafe MapNode2* AllocateMapNodes(MapNodeBuffer* h, uint _Count)
	{
		void* result = null;
		if (_Count != 0)
		{
			if (_Count <= 153391689)
			{
				result = @new(_Count * 28);
			}
			if (result == null)
			{
				iko();
				return null;
			}
		}
		return (MapNode2*)result;
	}

	/// <summary>
	/// Set nodes are 56 bytes; 76695844 × 56 = 4294967264 still fits in 32 bits, while one more
	/// would not.
	/// </summary>
	internal static unsafe SetNode2* AllocateSetNodes(SetNodeBuffer* h, uint _Count)
	{
		void* result = null;
		if (_Count != 0)
		{
			if (_Count <= 76695844)
			{
				result = @new(_Count * 56);
			}
			if (result == null)
			{
				iko();
				return null;
			}
		}
		return (SetNode2*)result;
	}

	/// <summary>
	/// Uses the same 28-byte sizing and limit as AllocateMapNodes.
	/// </summary>
	internal static unsafe MapNode2* AllocateNodesA(NodeAllocatorA* h, uint _Count)
	{
		void* result = null;
		if (_Count != 0)
		{
			if (_Count <= 153391689)
			{
				result = @new(_Count * 28);
			}
			if (result == null)
			{
				iko();
				return null;
			}
		}
		return (MapNode2*)result;
	}

	/// <summary>
	/// Uses the same 56-byte sizing and limit as AllocateSetNodes.
	/// </summary>
	internal static unsafe SetNode2* AllocateNodesB(NodeAllocatorB* h, uint _Count)
	{
		void* result = null;
		if (_Count != 0)
		{
			if (_Count <= 76695844)
			{
				result = @new(_Count * 56);
			}
			if (result == null)
			{
				iko();
				return null;
			}
		}
		return (SetNode2*)result;
	}

	/// <summary>
	/// Stores the record pointer at offset 0 and copies the int at offset 4, so later changes to
	/// *_Val2 do not reach the pair.
	/// </summary>
	internal static unsafe KeyValuePair* InitKeyValuePair(KeyValuePair* h, KeyRecord* _Val1, int* _Val2)
	{
		*(int*)h = (int)_Val1;
		*(int*)((nint)h + 4) = *_Val2;
		return h;
	}

	/// <summary>
	/// The result is three ints: the property's first int, then the pair's two fields at offsets 4
	/// and 8.
	/// </summary>
	internal static unsafe PropertyPair* InitPropertyPair(PropertyPair* h, CppDBProperty* _Val1, KeyValuePair* _Val2)
	{
		*(int*)h = *(int*)_Val1;
		*(int*)((nint)h + 4) = *(int*)_Val2;
		*(int*)((nint)h + 4 + 4) = *(int*)((nint)_Val2 + 4);
		return h;
	}

	/// <summary>
	/// Builds a node holding _Val with BuyPropertyNode, then passes that node and its value address
	/// (node + 16) to InsertPropertyNode, which fills r. false is passed as the flag argument.
	/// </summary>
	internal static unsafe PropertyIterator* FindPropertyPair(MapHead* h, PropertyIterator* r, PropertyPair* _Val)
	{
		MapNode2* ptr = BuyPropertyNode((MapAllocator*)h, _Val);
		InsertPropertyNode(h, r, false, (NodeValueRef*)((nint)ptr + 16), ptr);
		return r;
	}

	/// <summary>
	/// Uses the same pointer-plus-copied-int layout as InitKeyValuePair, here for another record
	/// type.
	/// </summary>
	internal static unsafe KeyValuePair* InitPairFromRecordC(KeyValuePair* h, ValueRecordC* _Val1, int* _Val2)
	{
		*(int*)h = (int)_Val1;
		*(int*)((nint)h + 4) = *_Val2;
		return h;
	}

	internal static unsafe KeyValuePair* InitPairFromRecordB(KeyValuePair* h, ValueRecordB* _Val1, int* _Val2)
	{
		*(int*)h = (int)_Val1;
		*(int*)((nint)h + 4) = *_Val2;
		return h;
	}

	internal static unsafe KeyValuePair* InitPairFromRecordY(KeyValuePair* h, ValueRecordY* _Val1, int* _Val2)
	{
		*(int*)h = (int)_Val1;
		*(int*)((nint)h + 4) = *_Val2;
		return h;
	}

	internal static unsafe KeyValuePair* InitPairFromRecordH(KeyValuePair* h, ValueRecordH* _Val1, int* _Val2)
	{
		*(int*)h = (int)_Val1;
		*(int*)((nint)h + 4) = *_Val2;
		return h;
	}

	internal static unsafe KeyValuePair* InitPairFromRecordR(KeyValuePair* h, ValueRecordR* _Val1, int* _Val2)
	{
		*(int*)h = (int)_Val1;
		*(int*)((nint)h + 4) = *_Val2;
		return h;
	}
}
