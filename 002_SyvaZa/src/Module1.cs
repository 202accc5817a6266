/*
 * Low-level helpers for 32-bit memory layouts, where every pointer is stored and compared as a
 * 32-bit int. Allocators cap element counts so that the byte size fits in a uint: 4-byte pointer
 * slots up to 1073741823 and 16-byte nodes up to 268435455. Iterators are one 32-bit address and
 * step by a fixed stride, such as 556 bytes for entries. Vector-like objects are three 32-bit
 * words that are moved by copying and then zeroing the source. The file also converts wide
 * strings, chains USB string descriptors, wraps critical sections, and validates two packet
 * framings: a CRC-checked frame with fixed start and end bytes, and a response checked by a byte
 * sum.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Frees the node block with one delete; count is not used, so a single-block allocation from
    /// AllocateNodes is the expected input.
    /// </summary>
    internal static unsafe void DeallocateNode(std.qz* self, std.qt* _Ptr, uint count)
    {
        delete((void*)(bS.Z1*)_Ptr);
    }

    /// <summary>
    /// Zeroes the two 32-bit words at offsets 0 and 4 and returns self so the call can be chained.
    /// </summary>
    internal static unsafe std.ps* InitListValue(std.ps* self)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        return self;
    }

    /// <summary>
    /// Stores only the node address in the first word; _Plist is accepted but not kept, so two
    /// iterators compare equal whenever their node addresses match.
    /// </summary>
    internal static unsafe std.qk* InitListIterator(std.qk* self, std.qt* _Pnode, std.ps* _Plist)
    {
        *(int*)(self) = (int)_Pnode;
        return self;
    }

    /// <summary>
    /// Frees with one delete regardless of count, matching one block returned by AllocatePointers.
    /// </summary>
    internal static unsafe void DeallocatePointers(bS.xe* self, void** _Ptr, uint count)
    {
        delete((void*)(bS.kn*)_Ptr);
    }

    /// <summary>
    /// Returns null without allocating when _Count is 0. Counts above 1073741823 call dpp() and
    /// return null, because 1073741824 &lt;&lt; 2 would overflow a uint to 0. For example, 10 slots
    /// request 40 bytes.
    /// </summary>
    internal static unsafe void** AllocatePointers(std.qu* self, uint _Count)
    {
        bS.kn* block = default;
        if (_Count != default)
        {
            if (1073741823U < _Count)
            {
                dpp();
                return default;
            }
            // The shift by 2 gives 4 bytes per slot; the cap checked above keeps this product
            // within uint range.
            block = (bS.kn*)@new(_Count << 2);
            // A null result from @new also goes to dpp() and then returns null, so callers see
            // null both for over-cap and for failed allocation.
            if (block == default)
            {
                dpp();
                return default;
            }
        }
        return (void**)block;
    }

    internal static unsafe uint MaxPointerCount(std.qu* self)
    {
        return 1073741823U;
    }

    /// <summary>
    /// Subtracts the begin word at offset 0 from the word at offset 8 and shifts right by 2. For
    /// example, 0x1000 and 0x1028 give 40 bytes, which is 10 slots.
    /// </summary>
    internal static unsafe uint PointerCapacity(std.qm* self)
    {
        return (uint)((*(int*)((nint)self + 8) - *(int*)(self)) >> 2);
    }

    internal static unsafe std.qz* GetNodeAllocator(std.qz* self)
    {
        return self;
    }

    internal static unsafe void** AllocatePointers(bS.xe* self, uint _Count)
    {
        bS.kn* block = default;
        if (_Count != default)
        {
            if (1073741823U < _Count)
            {
                dpp();
                return default;
            }
            block = (bS.kn*)@new(_Count << 2);
            if (block == default)
            {
                dpp();
                return default;
            }
        }
        return (void**)block;
    }

    internal static unsafe uint AllocatorMaxPointerCount(bS.xe* _Al)
    {
        return 1073741823U;
    }

    internal static unsafe std.qt* AllocateNodes(std.qy* self, uint _Count)
    {
        bS.Z1* block = default;
        if (_Count != default)
        {
            if (268435455U < _Count)
            {
                dpp();
                return default;
            }
            block = (bS.Z1*)@new(_Count << 4);
            if (block == default)
            {
                dpp();
                return default;
            }
        }
        return (std.qt*)block;
    }

    internal static unsafe uint MaxPointerCount(bS.xe* self)
    {
        return 1073741823U;
    }

    /// <summary>
    /// Same node allocation as the std.qy overload: 16 bytes per node, capped at 268435455, with
    /// dpp() on over-cap or failure.
    /// </summary>
    internal static unsafe std.qt* AllocateNodes(std.qz* self, uint _Count)
    {
        bS.Z1* block = default;
        if (_Count != default)
        {
            if (268435455U < _Count)
            {
                dpp();
                return default;
            }
            block = (bS.Z1*)@new(_Count << 4);
            if (block == default)
            {
                dpp();
                return default;
            }
        }
        return (std.qt*)block;
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool SharedPointersEqual(bS.Zf* _Left, bS.Zf* _Right)
    {
        return *(int*)(_Left) == *(int*)(_Right);
    }

    internal static unsafe void** ForwardPointer(void** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies one 32-bit word from _V0 into _Ptr, skipping the write when _Ptr is null. The flag is
    /// set only after the write, so the finally block deletes the target only if the copy throws.
    /// </summary>
    internal static unsafe void ConstructPointer(std.qu* self, void** _Ptr, void** _V0)
    {
        void** target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = *(int*)(_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.kn*)target, (void*)(bS.kn*)_Ptr);
            }
        }
    }

    internal static unsafe std.qt** ForwardNodePointer(std.qt** _Val)
    {
        return _Val;
    }

    internal static unsafe void DestroyNodePointer(std.qy* self, std.qt** _Ptr)
    {
    }

    internal static unsafe bS.Zf* ForwardSharedPointer(bS.Zf* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Reads the 32-bit word at offset 4 and passes it to bsd only when it is nonzero; the word at
    /// offset 0 is left untouched.
    /// </summary>
    internal static unsafe void DestroySharedPointer(std.qy* self, bS.Zf* _Ptr)
    {
        uint counter = (uint)(*(int*)((nint)_Ptr + 4));
        if (counter != default)
        {
            bsd((uint)counter);
        }
    }

    internal static unsafe void DestroyPointerRange(void** _First, void** _Last, std.qu* _Al)
    {
    }

    /// <summary>
    /// Rounds the byte span down to whole 4-byte slots, memmoves them to _Ptr, and returns the
    /// address just past the copied data. For example, 3 slots move 12 bytes and return _Ptr + 12.
    /// memmove allows overlapping ranges.
    /// </summary>
    internal static unsafe void** MovePointerRange(std.qm* self, void** _First, void** _Last, void** _Ptr)
    {
        uint size = (uint)(((nint)((byte*)_Last - (byte*)_First) >> 2) * 4);
        return (void**)((nint)memmove((void*)_Ptr, (void*)_First, (UIntPtr)size) + (int)size);
    }

    /// <summary>
    /// Same guarded one-word copy as ConstructPointer, used for node pointers; the delete in the
    /// finally block runs only if the write throws.
    /// </summary>
    internal static unsafe void ConstructNodePointer(std.qy* self, std.qt** _Ptr, std.qt** _V0)
    {
        std.qt** target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = *(int*)(_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.kn*)target, (void*)(bS.kn*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Same allocation rules as AllocatePointers; hint is not used.
    /// </summary>
    internal static unsafe void** AllocatePointerArray(uint _Count, void** hint)
    {
        bS.kn* block = default;
        if (_Count != default)
        {
            if (1073741823U < _Count)
            {
                dpp();
                return default;
            }
            block = (bS.kn*)@new(_Count << 2);
            if (block == default)
            {
                dpp();
                return default;
            }
        }
        return (void**)block;
    }

    /// <summary>
    /// Same allocation rules as AllocateNodes; hint is not used.
    /// </summary>
    internal static unsafe std.qt* AllocateNodeArray(uint _Count, std.qt* hint)
    {
        bS.Z1* block = default;
        if (_Count != default)
        {
            if (268435455U < _Count)
            {
                dpp();
                return default;
            }
            block = (bS.Z1*)@new(_Count << 4);
            if (block == default)
            {
                dpp();
                return default;
            }
        }
        return (std.qt*)block;
    }

    internal static unsafe void ClearOwnedObject(bS.ou* self, uint flags)
    {
        *(int*)((nint)self + 12) = default;
    }

    /// <summary>
    /// Always runs clf on the object. Bit 0 of flags decides whether its memory is also freed:
    /// flags 1 calls clf and then delete, while flags 0 calls only clf. self is returned in both
    /// cases.
    /// </summary>
    internal static unsafe void* DeleteObject(bS.Z7* self, uint flags)
    {
        clf(self);
        if ((flags & 1U) != default)
        {
            delete((void*)(bS.Z7*)self);
        }
        return (void*)self;
    }

    internal static unsafe bS.Zf* InitSharedPointer(bS.Zf* self)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        return self;
    }

    /// <summary>
    /// The contained object starts 12 bytes into self; DestroyStoredObject uses the same offset.
    /// </summary>
    internal static unsafe bS.Z7* GetStoredObject(bS.oV* self)
    {
        return (bS.Z7*)((nint)self + 12);
    }

    internal static unsafe void DestroyStoredObject(bS.oV* self)
    {
        clf((bS.Z7*)((nint)self + 12));
    }

    /// <summary>
    /// Unlike GetStoredObject, offset 12 here holds a pointer, which is read and, when non-null,
    /// first passed to clf and then freed.
    /// </summary>
    internal static unsafe void DeleteOwnedObject(bS.ou* self)
    {
        bS.Z7* owned = (bS.Z7*)*(int*)((nint)self + 12);
        if (owned != default)
        {
            clf(owned);
            delete((void*)(bS.Z7*)owned);
        }
    }

    internal static unsafe uint MaxNodeCount(std.po* self)
    {
        return 268435455U;
    }

    internal static unsafe uint MaxNodeCount(std.qy* self)
    {
        return 268435455U;
    }

    internal static unsafe uint AllocatorMaxNodeCount(std.qz* _Al)
    {
        return 268435455U;
    }

    internal static unsafe uint MaxNodeCount(std.qz* self)
    {
        return 268435455U;
    }

    /// <summary>
    /// Passes the old word at offset 4 to bsd before overwriting it. Reversing these steps would
    /// lose the old value. The new _Rx and _Px are then written to offsets 4 and 0.
    /// </summary>
    internal static unsafe void ResetSharedPointer(bS.Zf* self, bS.Z7* _Px, bS.ZJ* _Rx)
    {
        uint counter = (uint)(*(int*)((nint)self + 4));
        if (counter != default)
        {
            bsd((uint)counter);
        }
        *(int*)((nint)self + 4) = (int)_Rx;
        *(int*)(self) = (int)_Px;
    }

    internal static unsafe bS.Zf* MoveSharedPointer(bS.Zf* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Guarded one-word copy; a null _Ptr skips the write but still counts as constructed, so
    /// nothing is deleted.
    /// </summary>
    internal static unsafe void AllocatorConstructPointer(bS.xe* _Al, void** _Ptr, void** _V0)
    {
        void** target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = *(int*)(_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.kn*)target, (void*)(bS.kn*)_Ptr);
            }
        }
    }

    internal static unsafe void AllocatorDestroyNodePointer(std.qz* _Al, std.qt** _Ptr)
    {
    }

    internal static unsafe void AllocatorDestroySharedPointer(std.qz* _Al, bS.Zf* _Ptr)
    {
        uint counter = (uint)(*(int*)((nint)_Ptr + 4));
        if (counter != default)
        {
            bsd((uint)counter);
        }
    }

    /// <summary>
    /// Returns a default value without reading first or last.
    /// </summary>
    internal static unsafe bS.jd GetPointerCategory(void** first, void** last)
    {
        bS.jd category = default;
        return category;
    }

    internal static unsafe void DestroyPointerRange(void** _First, void** _Last, std.qu* _Al, bS.jd category)
    {
    }

    /// <summary>
    /// Same rounding and memmove as MovePointerRange; the allocator argument is not used.
    /// </summary>
    internal static unsafe void** MovePointers(void** _First, void** _Last, void** _Dest, std.qu* _Al)
    {
        uint size = (uint)(((nint)((byte*)_Last - (byte*)_First) >> 2) * 4);
        return (void**)((nint)memmove((void*)_Dest, (void*)_First, (UIntPtr)size) + (int)size);
    }

    internal static unsafe std.qt** MoveNodePointer(std.qt** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same guarded one-word copy used by the other construct helpers.
    /// </summary>
    internal static unsafe void AllocatorConstructNodePointer(std.qz* _Al, std.qt** _Ptr, std.qt** _V0)
    {
        std.qt** target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = *(int*)(_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.kn*)target, (void*)(bS.kn*)_Ptr);
            }
        }
    }

    internal static unsafe std.qe* GetFirstIterator(std.qd* self, std.qe* result)
    {
        *(int*)(result) = *(int*)(self);
        return result;
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool IteratorsDiffer(std.pl* self, std.pl* _Right)
    {
        return *(int*)(self) != *(int*)(_Right);
    }

    /// <summary>
    /// The value lives 8 bytes past the node address held in the iterator's first word.
    /// </summary>
    internal static unsafe void** GetIteratorValue(std.qe* self)
    {
        return (void**)(*(int*)(self) + 8);
    }

    internal static unsafe void** GetIteratorValue(std.pl* self)
    {
        return (void**)(*(int*)(self) + 8);
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool IteratorsEqual(std.pl* self, std.pl* _Right)
    {
        // Same result as the negation of IteratorsDiffer: equality of the first 32-bit words.
        return (byte)(*(int*)(self) == *(int*)(_Right) ? 1 : 0) != default;
    }

    /// <summary>
    /// Zeroes both words of the target before calling btf with the source, so btf always starts
    /// from an empty object. A null _Ptr skips all writes.
    /// </summary>
    internal static unsafe void ConstructSharedPointer(std.qy* self, bS.Zf* _Ptr, bS.Zf* _V0)
    {
        bS.Zf* target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = 0;
                *(int*)((nint)_Ptr + 4) = default;
                btf((bS.ZN*)_Ptr, (bS.ZN*)_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                // This delete runs only if btf throws, because constructed is set right after the
                // guarded block.
                delete((void*)(bS.Z1*)target, (void*)(bS.Z1*)_Ptr);
            }
        }
    }

    internal static unsafe void ConstructPointer(bS.xe* self, void** _Ptr, void** _V0)
    {
        void** target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = *(int*)(_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.kn*)target, (void*)(bS.kn*)_Ptr);
            }
        }
    }

    internal static unsafe void DestroyNodePointer(std.qz* self, std.qt** _Ptr)
    {
    }

    internal static unsafe void DestroySharedPointer(std.qz* self, bS.Zf* _Ptr)
    {
        uint counter = (uint)(*(int*)((nint)_Ptr + 4));
        if (counter != default)
        {
            bsd((uint)counter);
        }
    }

    internal static unsafe void** PointerIteratorTag(void** pointer)
    {
        return default;
    }

    /// <summary>
    /// The allocator, tag and category arguments are unused; the copy is the same rounded memmove
    /// as MovePointers.
    /// </summary>
    internal static unsafe void** MovePointersUnchecked(void** _First, void** _Last, void** _Dest, std.qu* allocator, void** tag, bS.jd category)
    {
        uint size = (uint)(((nint)((byte*)_Last - (byte*)_First) >> 2) * 4);
        return (void**)((nint)memmove((void*)_Dest, (void*)_First, (UIntPtr)size) + (int)size);
    }

    internal static unsafe void ConstructNodePointer(std.qz* self, std.qt** _Ptr, std.qt** _V0)
    {
        std.qt** target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = *(int*)(_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.kn*)target, (void*)(bS.kn*)_Ptr);
            }
        }
    }

    /// <summary>
    /// Same flag rule as DeleteObject: the word at offset 4 always goes to bsd when nonzero, and
    /// bit 0 of flags decides whether self is also freed.
    /// </summary>
    internal static unsafe void* DeleteSharedPointer(bS.Zf* self, uint flags)
    {
        uint counter = (uint)(*(int*)((nint)self + 4));
        if (counter != default)
        {
            bsd((uint)counter);
        }
        if ((flags & 1U) != default)
        {
            delete((void*)(bS.Zf*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Same zero-then-btf construction as ConstructSharedPointer, reached through the allocator
    /// argument.
    /// </summary>
    internal static unsafe void AllocatorConstructSharedPointer(std.qz* _Al, bS.Zf* _Ptr, bS.Zf* _V0)
    {
        bS.Zf* target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = 0;
                *(int*)((nint)_Ptr + 4) = default;
                btf((bS.ZN*)_Ptr, (bS.ZN*)_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.Z1*)target, (void*)(bS.Z1*)_Ptr);
            }
        }
    }

    internal static unsafe void ConstructSharedPointer(std.qz* self, bS.Zf* _Ptr, bS.Zf* _V0)
    {
        bS.Zf* target = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != default)
            {
                *(int*)(_Ptr) = 0;
                *(int*)((nint)_Ptr + 4) = default;
                btf((bS.ZN*)_Ptr, (bS.ZN*)_V0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)(bS.Z1*)target, (void*)(bS.Z1*)_Ptr);
            }
        }
    }

    internal static unsafe void StoreCounter(uint* _Counter, uint _Value)
    {
        *(int*)(_Counter) = (int)_Value;
    }

    /// <summary>
    /// Zeroes all three words at offsets 0, 4 and 8. flags is ignored and nothing is freed, so any
    /// storage these words referred to is left as is.
    /// </summary>
    internal static unsafe void ClearEntryVector(std.lg* self, uint flags)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)((nint)self + 8) = default;
    }

    internal static unsafe void ClearEntryVectorValue(std.lh* self, uint flags)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)((nint)self + 8) = default;
    }

    internal static unsafe void ClearEntryStorage(std.rg* self, uint flags)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)((nint)self + 8) = default;
    }

    /// <summary>
    /// Only calls cmm; self is not used.
    /// </summary>
    internal static unsafe void ReleaseProfile(bS.ZF* self)
    {
        cmm();
    }

    /// <summary>
    /// Always returns true; snPort is not examined.
    /// </summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool CheckPort(bS.ZF* self, sbyte* snPort)
    {
        return true;
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool GetHubPortName(std.ff* sn, sbyte* hubPortName, int hubPortNameLen)
    {
        return cmt(sn, hubPortName, hubPortNameLen);
    }

    internal static unsafe std.lg* InitEntryVector(std.lg* self)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)((nint)self + 8) = default;
        return self;
    }

    /// <summary>
    /// The three words are zeroed first so that TakeEntryVector receives an empty destination
    /// before it copies from _Right.
    /// </summary>
    internal static unsafe std.lg* InitEntryVector(std.lg* self, std.lg* _Right)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)((nint)self + 8) = default;
        TakeEntryVector(self, _Right);
        return self;
    }

    /// <summary>
    /// The identity check skips the whole step on self-assignment. Otherwise bsq runs on self
    /// before TakeEntryVector overwrites its words with those of _Right.
    /// </summary>
    internal static unsafe std.lg* MoveAssignEntryVector(std.lg* self, std.lg* _Right)
    {
        if ((nint)self != (nint)_Right)
        {
            bsq(self);
            TakeEntryVector(self, _Right);
        }
        return self;
    }

    internal static unsafe std.pu* GetEntryBegin(std.lg* self, std.pu* result)
    {
        *(int*)(result) = *(int*)(self);
        return result;
    }

    internal static unsafe std.pu* GetEntryEnd(std.lg* self, std.pu* result)
    {
        *(int*)(result) = *(int*)((nint)self + 4);
        return result;
    }

    internal static unsafe std.pu* InitEntryIterator(std.pu* self)
    {
        *(int*)(self) = default;
        return self;
    }

    /// <summary>
    /// Divides the byte difference by the 556-byte element stride. For example, addresses 1112
    /// bytes apart are 2 entries apart; a negative result means self is before _Right.
    /// </summary>
    internal static unsafe int EntryDistance(std.pu* self, std.pu* _Right)
    {
        return (*(int*)(self) - *(int*)(_Right)) / 556;
    }

    /// <summary>
    /// Calls dry with both objects, copies all three words from _Right, then zeroes _Right. After
    /// the move only self refers to the storage and _Right reads as empty.
    /// </summary>
    internal static unsafe void TakeEntryVector(std.lg* self, std.lg* _Right)
    {
        dry((bS.Yg*)self, (bS.Yg*)_Right);
        *(int*)(self) = *(int*)(_Right);
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)((nint)self + 8) = *(int*)((nint)_Right + 8);
        *(int*)(_Right) = default;
        *(int*)((nint)_Right + 4) = default;
        *(int*)((nint)_Right + 8) = default;
    }

    internal static unsafe std.lh* InitEntryVectorValue(std.lh* self, std.ll* allocator)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)((nint)self + 8) = default;
        return self;
    }

    internal static unsafe void FreeEntryProxy(std.lh* self, std.li* allocator)
    {
    }

    internal static unsafe std.rg* InitEntryStorage(std.rg* self)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)((nint)self + 8) = default;
        return self;
    }

    internal static unsafe std.lg* MoveEntryVector(std.lg* _Arg)
    {
        return _Arg;
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool AllocatorsDiffer(std.li* _Left, std.li* _Right)
    {
        // Always returns false, and AllocatorsEqual always returns true, so allocator comparison
        // never separates two instances.
        return false;
    }

    internal static unsafe bS.Zf* PassSharedPointer(bS.Zf* _Arg)
    {
        return _Arg;
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool AllocatorsEqual(std.li* _Left, std.li* _Right)
    {
        return true;
    }

    /// <summary>
    /// Assignment leaves self unchanged; other is not read.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.ll* AssignEntryAllocator(std.ll* self, std.ll* other)
    {
        return self;
    }

    /// <summary>
    /// Moves the address by _Off times 556 bytes, so _Off 2 adds 1112 and a negative _Off steps
    /// backwards.
    /// </summary>
    internal static unsafe std.pt* AdvanceConstEntryIterator(std.pt* self, int _Off)
    {
        *(int*)(self) = *(int*)(self) + _Off * 556;
        return self;
    }

    internal static unsafe std.pu* AdvanceEntryIterator(std.pu* self, int _Off)
    {
        *(int*)(self) = *(int*)(self) + _Off * 556;
        return self;
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool EntryAllocatorsEqual(std.ll* left, std.ll* right)
    {
        return true;
    }

    internal static unsafe bS.os* GetIteratorCategory(bS.os* self, std.rf* iterator)
    {
        return self;
    }

    /// <summary>
    /// ddg is called only when both [_First,_Mid) and [_Mid,_Last) are non-empty. The return value
    /// is _First offset by the length of [_Mid,_Last). For example, with 2 entries before _Mid and
    /// 3 after, the result is _First + 3*556 = _First + 1668.
    /// </summary>
    internal static unsafe bS.ZA* RotateEntries(bS.ZA* _First, bS.ZA* _Mid, bS.ZA* _Last)
    {
        if ((nint)_First != (nint)_Mid && (nint)_Mid != (nint)_Last)
        {
            ddg(_First, _Mid, _Last, default, default);
        }
        return (bS.ZA*)((nint)((byte*)_Last - (byte*)_Mid) / 556 * 556 + (nint)_First);
    }

    internal static unsafe bS.ZA* UnwrapEntry(bS.ZA* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Passes a default-initialised category to dde and returns its result.
    /// </summary>
    internal static unsafe bS.ZA* MoveEntries(std.rf _First, std.rf _Last, bS.ZA* _Dest, std.li* _Al)
    {
        bS.Ul category, defaultCategory = default;
        category = defaultCategory;
        return dde(_First, _Last, _Dest, _Al, category);
    }

    internal static unsafe bS.ZA* RewrapEntry(bS.ZA* _Src)
    {
        return _Src;
    }

    internal static unsafe bS.os* GetEntryCategory(bS.os* self, bS.ZA** pointer)
    {
        return self;
    }

    /// <summary>
    /// Calls ddg unconditionally; unlike the three-argument overload, there is no empty-range
    /// check.
    /// </summary>
    internal static unsafe void RotateEntries(bS.ZA* _First, bS.ZA* _Mid, bS.ZA* _Last, bS.os category)
    {
        ddg(_First, _Mid, _Last, default, default);
    }

    /// <summary>
    /// Integer division by 556 truncates, so a span that is not a whole number of entries rounds
    /// toward zero.
    /// </summary>
    internal static unsafe int CountEntries(bS.ZA* _First, bS.ZA* _Last)
    {
        return (int)(((nint)_Last - (nint)_First) / 556);
    }

    internal static unsafe void AdvanceEntry(bS.ZA** _Where, int _Off)
    {
        *(int*)(_Where) = *(int*)(_Where) + _Off * 556;
    }

    internal static unsafe bS.Ul GetMoveCategory(std.rf* source, bS.ZA** destination)
    {
        bS.Ul category = default;
        return category;
    }

    internal static unsafe int* GetEntryDifferenceTag(bS.ZA* pointer)
    {
        return default;
    }

    /// <summary>
    /// Adds the entry count between _First and _Last to the int at _Off, accumulating rather than
    /// overwriting.
    /// </summary>
    internal static unsafe void AddEntryDistance(bS.ZA* _First, bS.ZA* _Last, int* _Off, bS.os category)
    {
        *(int*)(_Off) = (int)(*(int*)(_Off) + ((byte*)_Last - (byte*)_First) / 556);
    }

    internal static unsafe void AdvanceEntry(bS.ZA** _Where, int _Off, bS.os category)
    {
        *(int*)(_Where) = *(int*)(_Where) + _Off * 556;
    }

    internal static unsafe int EntryDistance(std.pt* self, std.pu* _Right)
    {
        return (*(int*)(self) - *(int*)(_Right)) / 556;
    }

    internal static unsafe bS.ZA* GetEntryBase(std.rf* self)
    {
        return (bS.ZA*)*(int*)(self);
    }

    internal static unsafe std.rf* IncrementEntryIterator(std.rf* self)
    {
        *(int*)(self) = *(int*)(self) + 556;
        return self;
    }

    internal static unsafe bS.ZA* ForwardEntry(bS.ZA* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Calls WideCharToMultiByte first with no buffer to get the required size, including the
    /// terminator, because the length is -1. The second call fills a GlobalAlloc block of that
    /// size. Any failure returns null, and a failed second conversion frees the block first. The
    /// caller owns the result and must release it with GlobalFree.
    /// </summary>
    internal static unsafe sbyte* WideStrToMultiStr(char* WideStr)
    {
        sbyte* multiStr;
        uint size = unchecked((uint)WideCharToMultiByte(0U, 0U, WideStr, -1, default, default, default, default));

        if (size == 0U)
        {
            return default;
        }
        multiStr = (sbyte*)GlobalAlloc(64U, (UIntPtr)size);

        if (multiStr == null)
        {
            return default;
        }
        if (WideCharToMultiByte(0U, 0U, WideStr, -1, multiStr, (int)size, default, default) == 0)
        {
            GlobalFree((void*)multiStr);
            return default;
        }
        return multiStr;
    }

    /// <summary>
    /// Appends one descriptor per language ID to a chain. Each result, including null, is written
    /// to the first word of the current tail. The tail moves forward only on success, so a null
    /// link is overwritten by the next success. With three IDs where the second fails, the chain
    /// becomes tail to first descriptor to third, and the third is returned. Zero IDs return the
    /// tail unchanged.
    /// </summary>
    internal static unsafe bS.pG* GetStringDescriptors(void* hHubDevice, uint ConnectionIndex, byte DescriptorIndex, uint NumLanguageIDs, ushort* LanguageIDs, bS.pG* StringDescNodeTail)
    {
        if (0U < NumLanguageIDs)
        {
            bS.pG* descriptor;
            uint remaining = NumLanguageIDs;
            do
            {
                descriptor = GetStringDescriptor(hHubDevice, ConnectionIndex, DescriptorIndex, *LanguageIDs);
                *(int*)(StringDescNodeTail) = (int)descriptor;
                bS.pG* nextTail;
                if ((nint)descriptor == default)
                {
                    nextTail = StringDescNodeTail;
                }
                else
                {
                    nextTail = descriptor;
                }
                StringDescNodeTail = nextTail;
                // Advances by 2 bytes, the size of one ushort language ID.
                LanguageIDs = (ushort*)((nint)LanguageIDs + 2);
                remaining--;
            } while (remaining > 0U);
        }
        return StringDescNodeTail;
    }

    internal static unsafe void DestroyDescriptorList(bS.pi* self)
    {
        den((std.nc*)self);
    }

    internal static unsafe void ClearDescriptorIterator(std.rh* self, uint flags)
    {
        *(int*)(self) = default;
    }

    internal static unsafe void ClearDescriptorMapIterator(std.mz* self, uint flags)
    {
        *(int*)(self) = default;
    }

    internal static unsafe void ClearConstDescriptorIterator(std.ri* self, uint flags)
    {
        *(int*)(self) = default;
    }

    /// <summary>
    /// Zeroes both words before cce runs, so cce sees an empty map; its result becomes the head at
    /// offset 0, while offset 4 stays as the zero count.
    /// </summary>
    internal static unsafe std.mq* InitDescriptorMap(std.mq* self)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)(self) = (int)cce((std.mu*)self, default, default);
        return self;
    }

    /// <summary>
    /// Same two-step initialisation as InitDescriptorMap, with cfe supplying the list head.
    /// </summary>
    internal static unsafe std.nc* InitDescriptorList(std.nc* self)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)(self) = (int)cfe((std.ne*)self, default, default);
        return self;
    }

    internal static unsafe std.ri* GetDescriptorBegin(std.nc* self, std.ri* result)
    {
        *(int*)(result) = *(int*)(self);
        return result;
    }

    internal static unsafe std.rh* GetDescriptorBegin(std.nc* self, std.rh* result)
    {
        *(int*)(result) = *(int*)(self);
        return result;
    }

    /// <summary>
    /// The descriptor value sits 8 bytes past the node address held by the iterator.
    /// </summary>
    internal static unsafe bS.pm* GetDescriptorValue(std.rh* self)
    {
        return (bS.pm*)(*(int*)(self) + 8);
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool DescriptorIteratorsDiffer(std.rh* self, std.rh* _Right)
    {
        return *(int*)(self) != *(int*)(_Right);
    }

    internal static unsafe bS.pm* GetDescriptorValue(std.ri* self)
    {
        return (bS.pm*)(*(int*)(self) + 8);
    }

    /// <summary>
    /// Frees the node whose address is stored in the first word; no value destructor runs on it.
    /// </summary>
    internal static unsafe void FreeDescriptorHead(std.nd* self)
    {
        delete((void*)(std.ni*)*(int*)(self));
    }

    /// <summary>
    /// dry is called with both maps before the swap. The head at offset 0 and the count at offset 4
    /// are then exchanged; node contents are not touched.
    /// </summary>
    internal static unsafe void SwapDescriptorMaps(std.mq* self, std.mq* _Right)
    {
        dry((bS.Yg*)self, (bS.Yg*)_Right);
        std.ms* head = (std.ms*)*(int*)(self);
        *(int*)(self) = *(int*)(_Right);
        *(int*)(_Right) = (int)head;
        uint size = (uint)(*(int*)((nint)self + 4));
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)((nint)_Right + 4) = (int)size;
    }

    internal static unsafe bS.x2* GetBuffer(bS.x2* self)
    {
        return self;
    }

    internal static unsafe void ClearDescriptorList(std.nc* self)
    {
        den(self);
    }

    internal static unsafe std.nd* InitDescriptorListValue(std.nd* self, bS.oo* _Al)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)(self) = (int)cfe((std.ne*)self, default, default);
        return self;
    }

    /// <summary>
    /// Runs ccy on the value 8 bytes into the node before freeing the node, so the value is torn
    /// down first. The std.ne overload below frees the node without calling ccy.
    /// </summary>
    internal static unsafe void FreeDescriptorNode(std.nd* self, std.ni* _Pnode)
    {
        ccy((bS.pm*)((nint)_Pnode + 8));
        delete((void*)(std.ni*)_Pnode);
    }

    internal static unsafe bS.oo* GetDescriptorAllocator(bS.oo* self)
    {
        return self;
    }

    internal static unsafe void FreeDescriptorHead(std.ne* self)
    {
        delete((void*)(std.ni*)*(int*)(self));
    }

    internal static unsafe std.rh* InitDescriptorIterator(std.rh* self, std.ni* _Pnode, std.nf* _Plist)
    {
        *(int*)(self) = (int)_Pnode;
        return self;
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool DescriptorIteratorsEqual(std.rh* self, std.rh* _Right)
    {
        return (byte)(*(int*)(self) == *(int*)(_Right) ? 1 : 0) != default;
    }

    internal static unsafe std.ri* InitDescriptorIterator(std.ri* self, std.ni* _Pnode, std.nf* _Plist)
    {
        *(int*)(self) = (int)_Pnode;
        return self;
    }

    /// <summary>
    /// Same zero-then-cfe head setup as InitDescriptorList; allocator is not used.
    /// </summary>
    internal static unsafe std.ne* InitDescriptorNodes(std.ne* self, bS.oo* allocator)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        *(int*)(self) = (int)cfe((std.ne*)self, default, default);
        return self;
    }

    internal static unsafe void FreeDescriptorNode(std.ne* self, std.ni* _Pnode)
    {
        delete((void*)(std.ni*)_Pnode);
    }

    internal static unsafe std.ni* BuyDescriptorHead(std.ne* self)
    {
        return cfe(self, default, default);
    }

    internal static unsafe std.nf* InitDescriptorListData(std.nf* self)
    {
        *(int*)(self) = default;
        *(int*)((nint)self + 4) = default;
        return self;
    }

    internal static unsafe std.mq* MoveDescriptorMap(std.mq* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Exchanges the two 32-bit head pointers through a temporary.
    /// </summary>
    internal static unsafe void SwapMapHeads(std.ms** _Left, std.ms** _Right)
    {
        std.ms* head = (std.ms*)*(int*)(_Left);
        *(int*)(_Left) = *(int*)(_Right);
        *(int*)(_Right) = (int)head;
    }

    internal static unsafe void SwapCounts(uint* _Left, uint* _Right)
    {
        uint count = (uint)(*(int*)(_Left));
        *(int*)(_Left) = *(int*)(_Right);
        *(int*)(_Right) = (int)count;
    }

    internal static unsafe void DestroyDescriptorNodePointer(std.nl* self, std.ni** _Ptr)
    {
    }

    internal static unsafe void DestroyDescriptor(std.nl* self, bS.pm* _Ptr)
    {
        ccy(_Ptr);
    }

    internal static unsafe void SwapMapRoots(std.ms** _Left, std.ms** _Right)
    {
        std.ms* root = (std.ms*)*(int*)(_Left);
        *(int*)(_Left) = *(int*)(_Right);
        *(int*)(_Right) = (int)root;
    }

    internal static unsafe uint* MoveCount(uint* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AllocatorDestroyDescriptorNodePointer(std.np* _Al, std.ni** _Ptr)
    {
    }

    internal static unsafe void AllocatorDestroyDescriptor(std.np* _Al, bS.pm* _Ptr)
    {
        ccy(_Ptr);
    }

    internal static unsafe std.ms** MoveMapHead(std.ms** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyDescriptorNodePointer(std.np* self, std.ni** _Ptr)
    {
    }

    internal static unsafe void DestroyDescriptor(std.np* self, bS.pm* _Ptr)
    {
        ccy(_Ptr);
    }

    /// <summary>
    /// Always calls ccy on self; bit 0 of flags also frees self, following the same flag rule as
    /// DeleteObject.
    /// </summary>
    internal static unsafe void* DeleteDescriptor(bS.pm* self, uint flags)
    {
        ccy(self);
        if ((flags & 1U) != default)
        {
            delete((void*)(bS.pm*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// The descriptor map embedded in this object starts 24 bytes in and is passed to cdr.
    /// </summary>
    internal static unsafe void DestroyDescriptorMap(bS.pm* self)
    {
        cdr((std.mq*)((nint)self + 24));
    }

    /// <summary>
    /// Resets the shared static aym to its default value.
    /// </summary>
    internal static void ClearSharedState()
    {
        aym = default;
    }

    internal static unsafe bS.oD* InitLibraryHolder(bS.oD* self)
    {
        return self;
    }

    internal static unsafe void ReleaseLibraryHolder(bS.oD* self)
    {
    }

    internal static unsafe USBSCSI* InitScsiDevice(USBSCSI* self)
    {
        return self;
    }

    internal static unsafe void ReleaseScsiDevice(USBSCSI* self)
    {
    }

    internal static unsafe bS.oQ* AssignObject(bS.oQ* self, bS.oQ* other)
    {
        return self;
    }

    /// <summary>
    /// The Win32 critical section lives 4 bytes into self; Lock, TryLock, Unlock and
    /// GetCriticalSection all use this offset.
    /// </summary>
    internal static unsafe void Lock(bS.ZZ* self)
    {
        EnterCriticalSection((bS.Uf*)((nint)self + 4));
    }

    /// <summary>
    /// Returns nonzero when TryEnterCriticalSection acquires the section without blocking, and 0
    /// when another thread holds it.
    /// </summary>
    internal static unsafe int TryLock(bS.ZZ* self)
    {
        return TryEnterCriticalSection((bS.Uf*)((nint)self + 4));
    }

    /// <summary>
    /// Must pair with a successful Lock or a nonzero TryLock on the same thread, as
    /// LeaveCriticalSection requires.
    /// </summary>
    internal static unsafe void Unlock(bS.ZZ* self)
    {
        LeaveCriticalSection((bS.Uf*)((nint)self + 4));
    }

    internal static unsafe bS.Uf* GetCriticalSection(bS.ZZ* self)
    {
        return (bS.Uf*)((nint)self + 4);
    }

    [return: MarshalAsAttribute(UnmanagedType.U1)]
    internal static unsafe bool IsValidPackage(bS.Zg* self, byte* package, ushort len)
    {
        if (package == default)
        {
            return false;
        }
        // Nine bytes is the smallest frame: 4 header bytes, a 2-byte command, a 2-byte CRC and 1
        // end byte, with no data.
        if (len < 9)
        {
            return false;
        }
        if (170 == *package && 14 == *(byte*)((nint)package + 1) && 85 == *(byte*)((nint)package + len - 1))
        {
            short dataLength = *(short*)((nint)package + 2);
            // A negative length or one that does not fit in len is rejected before crcField is
            // computed, so the CRC read stays inside the buffer.
            if (dataLength < 0 || dataLength + 9 > len)
            {
                return false;
            }
            bS.kn* crcField = (bS.kn*)((nint)package + dataLength + 6);
            int valid;
            if (CalBufferCRC((byte*)((nint)package + 4), (ushort)(dataLength + 2)) == *(ushort*)crcField)
            {
                valid = 1;
            }
            else
            {
                valid = 0;
            }
            return valid != default;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 for a frame that fails IsValidPackage; otherwise returns the data length at
    /// offset 2.
    /// </summary>
    internal static unsafe short GetPackageDataLength(bS.Zg* self, byte* package, ushort len)
    {
        if (!IsValidPackage(self, package, len))
        {
            return -1;
        }
        return *(short*)((nint)package + 2);
    }

    /// <summary>
    /// Returns 0 for an invalid frame, which is the same value as a valid frame carrying command 0;
    /// otherwise returns the ushort at offset 4.
    /// </summary>
    internal static unsafe ushort GetPackageCommand(bS.Zg* self, byte* package, ushort len)
    {
        if (!IsValidPackage(self, package, len))
        {
            return default;
        }
        return *(ushort*)((nint)package + 4);
    }

    internal static unsafe short ParseMessage(bS.Zg* self, byte* msg)
    {
        return default;
    }

    internal static unsafe short ProcessMessages(bS.Zg* self)
    {
        return default;
    }

    /// <summary>
    /// Returns the first byte of Msg, widened to int.
    /// </summary>
    internal static unsafe int GetMessageType(bS.Zg* self, byte* Msg)
    {
        return *Msg;
    }

    internal static unsafe void FreeNode(binode* self)
    {
    }

    internal static unsafe void ReleaseReceiver(bS.kH* self)
    {
    }

    internal static unsafe void ReleaseReceiveState(fq_recv.ku* self)
    {
    }

    internal static unsafe bS.kV* InitProtocol(bS.kV* self)
    {
        return self;
    }

    internal static unsafe void ReleaseProtocol(bS.kV* self)
    {
    }

    /// <summary>
    /// Sums bytes 1 through recDataLen - 3 in a wrapping byte and requires the byte at recDataLen -
    /// 2 to equal 256 - sum modulo 256. Buffers shorter than 6 bytes are rejected with -1. On
    /// success, byte 4 goes to recOpCode and byte 5 to result, and 0 is returned.
    /// </summary>
    internal static unsafe int ParseResponse(bS.kV* self, byte* recData, int recDataLen, byte* recOpCode, byte* result)
    {
        int index;
        byte sum = default;
        index = 1;
        // When recDataLen is 3 or less, this check skips the loop entirely and sum stays 0; such
        // lengths are then rejected by the length test below.
        if (1 < recDataLen - 2)
        {
            do
            {
                sum = (byte)(*(byte*)(index + (nint)recData) + sum);
                index = index + 1;
            } while (index < recDataLen - 2);
        }
        // For recDataLen 8 with bytes 1 to 5 equal to 1, 2, 3, 16 and 0, the sum is 22, so byte 6
        // must be 234. A sum of 0 needs a checksum of 0, because 256 cast to byte is 0.
        if (recDataLen < 6 || (byte)(256 - sum) != *(byte*)(recDataLen + (nint)recData - 2))
        {
            return -1;
        }
        *recOpCode = *(byte*)((nint)recData + 4);
        *result = *(byte*)((nint)recData + 5);
        return 0;
    }
}
