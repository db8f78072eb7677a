/*
 * Static helpers on the shared partial class Module1 that work on raw native memory through
 * pointers. String and vector helpers treat the first eight bytes of a container or iterator as
 * its data pointer. Size-checked allocators send blocks of 4096 bytes or more to AllocateLarge,
 * send smaller nonzero blocks to @new, and return null for zero bytes. Destructor wrappers run a
 * type's Destruct routine and free the memory only when bit 0 of the flags is set. Vector elements
 * take 32 bytes each, so positions and distances multiply by 32 or shift by 5 bits. Two managed
 * routines also appear here: parseVSSPolicy turns a caret-separated five-field policy into one XML
 * element, and ExceptionMsgList joins a chain of exception messages.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// Ignores _Size and returns _Where unchanged, so constructing into existing storage allocates
    /// nothing; the caller owns _Where and must make sure it is large enough.
    /// </summary>
    internal static unsafe void* @new(ulong _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Hands destruction to __ExceptionPtrDestroy; the storage at self itself is not freed here.
    /// </summary>
    internal static unsafe void ExceptionPtrDestruct(std.exception_ptr* self)
    {
        __ExceptionPtrDestroy((void*)self);
    }

    /// <summary>
    /// Copies _Rhs into self through __ExceptionPtrCopy and returns self so the call can be used as
    /// an expression.
    /// </summary>
    internal static unsafe std.exception_ptr* ExceptionPtrCopyConstruct(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    /// <summary>
    /// _N counts 2-byte characters, so memmove receives _N*2 bytes; moving 5 characters moves 10
    /// bytes. memmove allows the two ranges to overlap, and _S1 is returned.
    /// </summary>
    internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N)
    {
        return (char*)memmove((void*)_S1, (void*)_S2, _N * 2ul);
    }

    internal static long PtrDiffMax()
    {
        return long.MaxValue;
    }

    /// <summary>
    /// Single-byte characters, so _Count is passed to memmove as the byte count directly;
    /// overlapping ranges are allowed.
    /// </summary>
    internal static unsafe sbyte* CharTraitsMove(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        return (sbyte*)memmove((void*)_First1, (void*)_First2, _Count);
    }

    internal static unsafe void CharTraitsAssign(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe bool CharTraitsEq(sbyte* _Left, sbyte* _Right)
    {
        return *_Left == *_Right;
    }

    /// <summary>
    /// Narrows by truncation to sbyte: 65 stays 65, 255 becomes -1, 256 becomes 0.
    /// </summary>
    internal static unsafe sbyte CharTraitsToChar(int* _Meta)
    {
        return (sbyte)(*_Meta);
    }

    /// <summary>
    /// Casting through byte gives 0..255, so a stored character of -1 returns 255 and can never
    /// equal the -1 that CharTraitsEof returns.
    /// </summary>
    internal static unsafe int CharTraitsToInt(sbyte* _Ch)
    {
        return (byte)(*_Ch);
    }

    internal static unsafe bool CharTraitsEqInt(int* _Left, int* _Right)
    {
        return *_Left == *_Right;
    }

    /// <summary>
    /// Maps the end marker -1 to 0 and returns every other value unchanged, so the result is never
    /// -1; 65 gives 65.
    /// </summary>
    internal static unsafe int CharTraitsNotEof(int* _Meta)
    {
        int meta = *_Meta;
        int result;
        if (meta == -1)
            result = 0;
        else
            result = meta;
        return result;
    }

    /// <summary>
    /// CharTraitsNotEof and CharTraitsToInt both rely on this marker being -1.
    /// </summary>
    internal static int CharTraitsEof()
    {
        return -1;
    }

    /// <summary>
    /// Empty bodies here and in the other Destruct routines below: calling them changes no memory.
    /// </summary>
    internal static unsafe void ContainerBase0Destruct(std._Container_base0* self) {}

    internal static unsafe void IteratorBase0Destruct(std._Iterator_base0* self, void* unused) {}

    /// <summary>
    /// Clears the first eight bytes of self and never reads other, so the assigned container starts
    /// with a null first field rather than sharing other's.
    /// </summary>
    internal static unsafe std._Container_base12* ContainerBase12Assign(std._Container_base12* self, std._Container_base12* other)
    {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Copies the parent's first eight bytes into the iterator; a null parent leaves the iterator
    /// as it was.
    /// </summary>
    internal static unsafe void IteratorBase12Adopt(std._Iterator_base12* self, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(long*)self = *(long*)_Parent;
        }
    }

    /// <summary>
    /// For single-byte elements the byte size equals the count, so no overflow clamp is needed,
    /// unlike WideCharByteSize and ElemByteSize.
    /// </summary>
    internal static ulong SizeOfBytes(ulong _Count)
    {
        return _Count;
    }

    internal static unsafe void* AllocateBytes(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    internal static ulong ConvertSize(ulong _Len)
    {
        return _Len;
    }

    internal static unsafe std.ExceptionObject* ExceptionObjectAssign(std.ExceptionObject* self, std.ExceptionObject* other)
    {
        return self;
    }

    /// <summary>
    /// Only reports whether cname is non-empty: 0 when its first byte is zero, 1 otherwise. The
    /// table is not written.
    /// </summary>
    internal static unsafe int trTabNameSet(trTab* self, byte* cname)
    {
        int _res;
        if (*cname == 0)
            _res = 0;
        else
            _res = 1;
        return _res;
    }

    /// <summary>
    /// Returns self without reading rhs, so nothing is copied.
    /// </summary>
    internal static unsafe RemotePS* RemotePS_operator_assign(RemotePS* self, RemotePS* rhs)
    {
        return self;
    }

    /// <summary>
    /// True exactly when RemotePSGetOsType reports 0.
    /// </summary>
    internal static unsafe bool RemotePS_operator_not(RemotePS* self)
    {
        return RemotePSGetOsType(self) == 0;
    }

    /// <summary>
    /// Reads the data pointer from the vector's first eight bytes and adds 32 bytes per position:
    /// _Pos 3 on a base of 1000 yields 1096. _Pos is not compared with the element count, so
    /// callers must keep it in range.
    /// </summary>
    internal static unsafe std.VectorElem* ElemVectorAt(std.ElemVector* self, ulong _Pos)
    {
        return (std.VectorElem*)((long)(_Pos * 32ul) + *(long*)self);
    }

    /// <summary>
    /// A begin iterator is just a copy of the vector's data pointer, written into result.
    /// </summary>
    internal static unsafe std.ElemVectorIterator* ElemVectorBegin(std.ElemVector* self, std.ElemVectorIterator* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// All cleanup goes through ElemVectorTidy.
    /// </summary>
    internal static unsafe void ElemVectorDestruct(std.ElemVector* self)
    {
        ElemVectorTidy(self);
    }

    internal static unsafe void WideStringDestruct(std.WideString* self) {}

    internal static unsafe void NarrowStringDestruct(std.NarrowString* self) {}

    internal static unsafe void WideStringPairDestruct(std.WideStringPair* self) {}

    internal static unsafe void NarrowStringPairDestruct(std.NarrowStringPair* self) {}

    internal static unsafe void WideStringValDestruct(std.WideStringVal* self) {}

    internal static unsafe void NarrowStringValDestruct(std.NarrowStringVal* self) {}

    /// <summary>
    /// Stores only the element pointer; _Pvector is never recorded, so the iterator holds no link
    /// back to its vector. The narrow string and pointer iterators below use the same one-field
    /// layout.
    /// </summary>
    internal static unsafe std.ElemVectorIterator* ElemVectorIteratorConstruct(std.ElemVectorIterator* self, std.VectorElem* _Parg, std._Container_base0* _Pvector)
    {
        *(long*)self = (long)_Parg;
        return self;
    }

    /// <summary>
    /// The pair's first field sits at offset 0, so the first-element pointer, the stored value and
    /// the allocator views below all share the pair's own address.
    /// </summary>
    internal static unsafe std.VectorElem** ElemVectorPairGetFirst(std.ElemVectorPair* self)
    {
        return (std.VectorElem**)self;
    }

    internal static unsafe std.VectorElem** ElemVectorPairGetFirstConst(std.ElemVectorPair* self)
    {
        return (std.VectorElem**)self;
    }

    internal static unsafe std.ElemVectorVal* ElemVectorPairGetVal(std.ElemVectorPair* self)
    {
        return (std.ElemVectorVal*)self;
    }

    internal static unsafe sbyte* CharPtrIdentity(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe void WideStringBxtyDestruct(std.WideStringVal._Bxty* self) {}

    internal static unsafe std.WideCharAllocator* WideCharAllocatorAssign(std.WideCharAllocator* self, std.WideCharAllocator* _Al)
    {
        return self;
    }

    /// <summary>
    /// Value and allocator views of a string are the string's own address; the same holds for the
    /// narrow string accessors further down.
    /// </summary>
    internal static unsafe std.WideStringVal* WideStringGetVal(std.WideString* self)
    {
        return (std.WideStringVal*)self;
    }

    internal static unsafe std.WideCharAllocator* WideStringGetAllocator(std.WideString* self)
    {
        return (std.WideCharAllocator*)self;
    }

    internal static unsafe std.NarrowStringConstIterator* NarrowStringConstIteratorConstruct(std.NarrowStringConstIterator* self, sbyte* _Parg, std._Container_base0* _Pstring)
    {
        *(long*)self = (long)_Parg;
        return self;
    }

    internal static unsafe void NarrowStringBxtyDestruct(std.NarrowStringVal._Bxty* self) {}

    internal static unsafe std.CharAllocator* CharAllocatorAssign(std.CharAllocator* self, std.CharAllocator* _Al)
    {
        return self;
    }

    internal static unsafe std.NarrowStringVal* NarrowStringGetVal(std.NarrowString* self)
    {
        return (std.NarrowStringVal*)self;
    }

    internal static unsafe std.NarrowStringVal* NarrowStringGetValConst(std.NarrowString* self)
    {
        return (std.NarrowStringVal*)self;
    }

    internal static unsafe std.CharAllocator* NarrowStringGetAllocator(std.NarrowString* self)
    {
        return (std.CharAllocator*)self;
    }

    internal static unsafe std.CharAllocator* NarrowStringGetAllocatorConst(std.NarrowString* self)
    {
        return (std.CharAllocator*)self;
    }

    internal static unsafe void NarrowStringOrphanAll(std.NarrowString* self) {}

    internal static unsafe void NarrowStringCopyAllocator(std.NarrowString* self, std.CharAllocator* _Al) {}

    internal static unsafe void NarrowStringMoveAllocator(std.NarrowString* self, std.CharAllocator* _Al) {}

    /// <summary>
    /// Returns result untouched; self is not read.
    /// </summary>
    internal static unsafe std.CharAllocator* ElemGetCharAllocator(std.VectorElem* self, std.CharAllocator* result)
    {
        return result;
    }

    internal static unsafe ulong ElemMaxSize(std.VectorElem* self)
    {
        return 9223372036854775807ul;
    }

    /// <summary>
    /// Compares the pointed-to values as unsigned 64-bit numbers and returns a pointer, not a
    /// value. On a tie _Left wins, so for 4 and 4 the result is _Left.
    /// </summary>
    internal static unsafe ulong* ULongMax(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if ((ulong)(*(long*)_Left) >= (ulong)(*(long*)_Right))
            result = _Left;
        else
            result = _Right;
        return result;
    }

    /// <summary>
    /// Delegates to ElemMinImpl.
    /// </summary>
    internal static unsafe std.VectorElem* ElemMin(std.VectorElem* self, std.VectorElem* _Right)
    {
        return ElemMinImpl(self, _Right);
    }

    internal static unsafe sbyte* CharAllocatorAllocate(std.CharAllocator* self, ulong _Count)
    {
        void* block;
        if (_Count >= 4096ul)
            block = AllocateLarge(_Count);
        else if (_Count != 0ul)
            block = @new(_Count);
        else
            block = null;
        return (sbyte*)block;
    }

    internal static unsafe std.ElemVectorVal* ElemVectorStorageGetVal(std.ElemVectorStorage* self)
    {
        return (std.ElemVectorVal*)self;
    }

    internal static unsafe std.ElemVectorPtrIterator* ElemVectorPtrIteratorConstruct(std.ElemVectorPtrIterator* self, std.VectorElem* _Parg, std._Container_base0* _Pvector)
    {
        *(long*)self = (long)_Parg;
        return self;
    }

    internal static unsafe std.ElemVectorVal* ElemVectorPairGetValConst(std.ElemVectorPair* self)
    {
        return (std.ElemVectorVal*)self;
    }

    internal static unsafe std.ElemAllocator* ElemVectorPairGetAllocator(std.ElemVectorPair* self)
    {
        return (std.ElemAllocator*)self;
    }

    internal static unsafe void ElemVectorPairDestruct(std.ElemVectorPair* self) {}

    /// <summary>
    /// Passes the vector's address as its allocator, following the offset-0 layout, and destroys
    /// every element in [_First, _Last).
    /// </summary>
    internal static unsafe void ElemVectorDestroyRange(std.ElemVector* self, std.VectorElem* _First, std.VectorElem* _Last)
    {
        DestroyElemRange(_First, _Last, (std.ElemAllocator*)self);
    }

    internal static unsafe std.WideStringVal* WideStringPairGetVal(std.WideStringPair* self)
    {
        return (std.WideStringVal*)self;
    }

    internal static unsafe std.WideCharAllocator* WideStringPairGetAllocator(std.WideStringPair* self)
    {
        return (std.WideCharAllocator*)self;
    }

    internal static unsafe std.WideStringVal* WideStringGetValConst(std.WideString* self)
    {
        return (std.WideStringVal*)self;
    }

    internal static unsafe std.WideCharAllocator* WideStringGetAllocatorConst(std.WideString* self)
    {
        return (std.WideCharAllocator*)self;
    }

    internal static unsafe void WideStringOrphanAll(std.WideString* self) {}

    internal static unsafe std.NarrowStringVal* NarrowStringPairGetVal(std.NarrowStringPair* self)
    {
        return (std.NarrowStringVal*)self;
    }

    internal static unsafe std.NarrowStringVal* NarrowStringPairGetValConst(std.NarrowStringPair* self)
    {
        return (std.NarrowStringVal*)self;
    }

    internal static unsafe std.CharAllocator* NarrowStringPairGetAllocator(std.NarrowStringPair* self)
    {
        return (std.CharAllocator*)self;
    }

    internal static unsafe std.CharAllocator* NarrowStringPairGetAllocatorConst(std.NarrowStringPair* self)
    {
        return (std.CharAllocator*)self;
    }

    internal static unsafe std.NarrowStringIterator* NarrowStringIteratorConstruct(std.NarrowStringIterator* self, sbyte* _Parg, std._Container_base0* _Pstring)
    {
        *(long*)self = (long)_Parg;
        return self;
    }

    internal static unsafe ulong CharAllocatorMaxSize(std.CharAllocator* allocator)
    {
        return ulong.MaxValue;
    }

    internal static unsafe ulong StringBaseMaxSize(std.StringBase* self)
    {
        return 9223372036854775806ul;
    }

    internal static unsafe char* WideCharAllocatorAllocate(std.WideCharAllocator* self, ulong _Count)
    {
        ulong byteCount = _Count * 2ul;
        if (9223372036854775807ul < _Count)
            byteCount = ulong.MaxValue;
        void* block;
        if (byteCount >= 4096ul)
            block = AllocateLarge(byteCount);
        else if (byteCount != 0ul)
            block = @new(byteCount);
        else
            block = null;
        return (char*)block;
    }

    /// <summary>
    /// Bit 1 clear starts the result at 4 and set starts it at 0; bit 2 clear adds 2; bit 8 passes
    /// through as 8; bit 4 becomes 16. Traces: 0 gives 6, 3 gives 0, 8 gives 14, 7 gives 16.
    /// </summary>
    internal static int TranslateMode(int _Mode)
    {
        int result;
        if ((_Mode & 1) != 0)
            result = 0;
        else
            result = 4;
        if ((_Mode & 2) == 0)
            result = result | 2;
        if ((_Mode & 8) != 0)
            result = result | 8;
        if ((_Mode & 4) != 0)
            result = result | 16;
        return result;
    }

    internal static unsafe std.CharAllocator* CharAllocatorSelectOnCopy(std.CharAllocator* self)
    {
        return self;
    }

    /// <summary>
    /// Copies one 16-bit unit through a ushort view.
    /// </summary>
    internal static unsafe void WideCharTraitsAssign(char* _Left, char* _Right)
    {
        *(ushort*)_Left = *(ushort*)_Right;
    }

    /// <summary>
    /// Counts characters like wmemmove, so _Count*2 bytes are moved.
    /// </summary>
    internal static unsafe char* WideCharTraitsMove(char* _First1, char* _First2, ulong _Count)
    {
        return (char*)memmove((void*)_First1, (void*)_First2, _Count * 2ul);
    }

    internal static unsafe std.ElemVectorVal* ElemVectorStorageGetValConst(std.ElemVectorStorage* self)
    {
        return (std.ElemVectorVal*)self;
    }

    internal static unsafe std.ElemAllocator* ElemVectorStorageGetAllocator(std.ElemVectorStorage* self)
    {
        return (std.ElemAllocator*)self;
    }

    internal static unsafe std.WideStringVal* WideStringPairGetValConst(std.WideStringPair* self)
    {
        return (std.WideStringVal*)self;
    }

    internal static unsafe std.WideCharAllocator* WideStringPairGetAllocatorConst(std.WideStringPair* self)
    {
        return (std.WideCharAllocator*)self;
    }

    internal static unsafe ulong WideCharAllocatorMaxSize(std.WideCharAllocator* allocator)
    {
        return 9223372036854775807ul;
    }

    internal static unsafe std.VectorElem* ElemIteratorUnwrap(std.ElemVectorIterator* _It)
    {
        return (std.VectorElem*)*(long*)_It;
    }

    /// <summary>
    /// Byte difference shifted right by 5, i.e. divided by the 32-byte element size used by
    /// ElemVectorAt; pointers 96 bytes apart give 3. The shift keeps the sign, so reversed
    /// arguments give -3.
    /// </summary>
    internal static unsafe long ElemPtrDistance(std.VectorElem** _First, std.VectorElem** _Last)
    {
        return *(long*)_Last - *(long*)_First >> 5;
    }

    internal static unsafe sbyte* NarrowConstIteratorUnwrap(std.NarrowStringConstIterator* _It)
    {
        return (sbyte*)*(long*)_It;
    }

    /// <summary>
    /// With 1-byte characters the byte difference is already the character count.
    /// </summary>
    internal static unsafe long CharPtrDistance(sbyte** _First, sbyte** _Last)
    {
        return *(long*)_Last - *(long*)_First;
    }

    /// <summary>
    /// _Off is ignored; the iterator's current pointer is returned as is.
    /// </summary>
    internal static unsafe sbyte* NarrowConstIteratorUnwrapOffset(std.NarrowStringConstIterator* _It, long _Off)
    {
        return (sbyte*)*(long*)_It;
    }

    /// <summary>
    /// This and the similar AddressOf, Unfancy, Forward, Unwrap and Unchecked routines below return
    /// their argument unchanged.
    /// </summary>
    internal static unsafe std.ValueHolder* ValueHolderAddressOf(std.ValueHolder* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ElemVectorVal* ElemVectorValAddressOf(std.ElemVectorVal* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Unsigned comparison again; ties also return _Left, so ULongMin and ULongMax on equal values
    /// return the same pointer.
    /// </summary>
    internal static unsafe ulong* ULongMin(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if ((ulong)(*(long*)_Right) >= (ulong)(*(long*)_Left))
            result = _Left;
        else
            result = _Right;
        return result;
    }

    internal static unsafe sbyte* CharPtrUnchecked(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.NarrowStringVal* NarrowStringValAddressOf(std.NarrowStringVal* _Val)
    {
        return _Val;
    }

    internal static unsafe sbyte* CharPtrUnfancy(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.VectorElem* ElemAddressOf(std.VectorElem* _Val)
    {
        return _Val;
    }

    internal static unsafe std.VectorElem* ElemUnfancy(std.VectorElem* _Val)
    {
        return _Val;
    }

    internal static unsafe std.VectorElem* ElemForward(std.VectorElem* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.CharAllocator* CharAllocatorForward(std.CharAllocator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same rule as ULongMax, applied to stored pointer values: unsigned comparison, ties return
    /// _Left.
    /// </summary>
    internal static unsafe sbyte** CharPtrMax(sbyte** _Left, sbyte** _Right)
    {
        sbyte** result;
        if ((ulong)(*(long*)_Left) >= (ulong)(*(long*)_Right))
            result = _Left;
        else
            result = _Right;
        return result;
    }

    internal static unsafe sbyte* CharPtrAddressOf(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe char* WideCharPtrUnfancy(char* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Both propagation routines have empty bodies, so copying or moving a string never changes the
    /// target allocator here.
    /// </summary>
    internal static unsafe void CharAllocatorPropagateOnCopy(std.CharAllocator* _Left, std.CharAllocator* _Right) {}

    internal static unsafe void CharAllocatorPropagateOnMove(std.CharAllocator* _Left, std.CharAllocator* _Right) {}

    internal static unsafe char** WideCharPtrPtrAddressOf(char** _Val)
    {
        return _Val;
    }

    internal static unsafe void WideCharAllocatorDestroy(std.WideCharAllocator* allocator, char** _Ptr) {}

    /// <summary>
    /// Constructing a pointer slot copies the 8-byte value; the matching destroy routine above does
    /// nothing, since a raw pointer needs no cleanup.
    /// </summary>
    internal static unsafe void WideCharAllocatorConstruct(std.WideCharAllocator* allocator, char** _Ptr, char** value)
    {
        *(long*)_Ptr = *(long*)value;
    }

    internal static unsafe sbyte** CharPtrPtrAddressOf(sbyte** _Val)
    {
        return _Val;
    }

    internal static unsafe void CharAllocatorDestroy(std.CharAllocator* allocator, sbyte** _Ptr) {}

    internal static unsafe void CharAllocatorConstruct(std.CharAllocator* allocator, sbyte** _Ptr, sbyte** value)
    {
        *(long*)_Ptr = *(long*)value;
    }

    internal static unsafe void* AllocateByteBlock(ulong _Bytes)
    {
        if (_Bytes >= 4096ul)
            return AllocateLarge(_Bytes);
        if (_Bytes != 0ul)
            return @new(_Bytes);
        return null;
    }

    /// <summary>
    /// Same clamp as WideCharAllocatorAllocate: 10 characters give 20 bytes, and any count above
    /// long.MaxValue gives ulong.MaxValue instead of a wrapped small number.
    /// </summary>
    internal static ulong WideCharByteSize(ulong _Count)
    {
        ulong byteCount = _Count * 2ul;
        if (9223372036854775807ul < _Count)
            byteCount = ulong.MaxValue;
        return byteCount;
    }

    internal static unsafe std.VectorElem* ElemIteratorGet(std.ElemVectorIterator* self)
    {
        return (std.VectorElem*)*(long*)self;
    }

    /// <summary>
    /// The Verify routines in this class have empty bodies, so no offset or range check happens
    /// through them.
    /// </summary>
    internal static unsafe void NarrowIteratorVerifyOffset(std.NarrowStringIterator* self, long _Off) {}

    internal static unsafe sbyte* NarrowConstIteratorGet(std.NarrowStringConstIterator* self)
    {
        return (sbyte*)*(long*)self;
    }

    internal static unsafe sbyte* CharPtrUnwrap(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.WideCharAllocator* WideCharAllocatorSelectOnCopy(std.WideCharAllocator* self)
    {
        return self;
    }

    internal static unsafe std.WideStringVal._Bxty* WideStringBxtyConstruct(std.WideStringVal._Bxty* self)
    {
        return self;
    }

    internal static unsafe std.NarrowStringVal._Bxty* NarrowStringBxtyConstruct(std.NarrowStringVal._Bxty* self)
    {
        return self;
    }

    internal static unsafe void ElemIteratorVerifyRange(std.ElemVectorIterator* _First, std.ElemVectorIterator* _Last) {}

    /// <summary>
    /// Same division by 32 as ElemPtrDistance; the tag only selects this overload and is not read.
    /// </summary>
    internal static unsafe long ElemPtrDistanceTagged(std.VectorElem** _First, std.VectorElem** _Last, std.random_access_iterator_tag tag)
    {
        return *(long*)_Last - *(long*)_First >> 5;
    }

    internal static unsafe std.ElemVectorConstIterator* ElemConstIteratorGetUnwrapped(std.ElemVectorConstIterator* _It, long offset)
    {
        return _It;
    }

    internal static unsafe void NarrowConstIteratorVerifyRange(std.NarrowStringConstIterator* _First, std.NarrowStringConstIterator* _Last) {}

    internal static unsafe long CharPtrDistanceTagged(sbyte** _First, sbyte** _Last, std.random_access_iterator_tag tag)
    {
        return *(long*)_Last - *(long*)_First;
    }

    /// <summary>
    /// Writes the unwrapped raw pointer back into the iterator's single field.
    /// </summary>
    internal static unsafe void NarrowConstIteratorSeek(std.NarrowStringConstIterator* _It, sbyte** _UIt)
    {
        *(long*)_It = *(long*)_UIt;
    }

    internal static unsafe std.WideCharAllocator* WideCharAllocatorForward(std.WideCharAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.CharAllocator* CharAllocatorMove(std.CharAllocator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// These tagged overloads are empty as well; the tag argument is never read.
    /// </summary>
    internal static unsafe void CharAllocatorPropagateOnCopy(std.CharAllocator* _Left, std.CharAllocator* _Right, std.TrueType tag) {}

    internal static unsafe void CharAllocatorPropagateOnMove(std.CharAllocator* left, std.CharAllocator* right, std.FalseType tag) {}

    internal static unsafe char** WideCharPtrPtrForward(char** _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte** CharPtrPtrForward(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.CharAllocator* CharAllocatorForwardRef(std.CharAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void NarrowIteratorSeek(std.NarrowStringIterator* self, sbyte* _It)
    {
        *(long*)self = (long)_It;
    }

    internal static unsafe void ElemIteratorVerifyRangeTagged(std.ElemVectorIterator* first, std.ElemVectorIterator* last, std.FalseType tag) {}

    internal static unsafe void NarrowConstIteratorVerifyRangeTagged(std.NarrowStringConstIterator* first, std.NarrowStringConstIterator* last, std.FalseType tag) {}

    internal static unsafe std.VectorElem* ElemPtrUnwrapped(std.VectorElem* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.ElemVectorConstIterator* ElemConstIteratorSelf(std.ElemVectorConstIterator* self)
    {
        return self;
    }

    internal static unsafe std.ElemVectorConstIterator* ElemConstIteratorUnwrap(std.ElemVectorConstIterator* self)
    {
        return self;
    }

    /// <summary>
    /// Splits hStr on '^', needs exactly five fields in the order listed in hDescr, and builds one
    /// XML element from them. Returns 0 on success, uint.MaxValue when hStr is null, and 2003 for a
    /// wrong field count or an unknown backup type.
    /// </summary>
    internal static uint parseVSSPolicy(string hStr, ref string hStrXml)
    {
        // Field names double as the XML attribute names, and their order fixes which input
        // position means what.
        string[] hDescr =
        {
            "SERVER", "COMPONENT", "BACKUPTYPE", "BACKUPDESTINATION", "MGMTCLASS"
        };
        // Matching against this list ignores case, and "*" is accepted as a literal value.
        string[] hBkType =
        {
            "FULL", "COPY", "INCREMENTAL", "DIFFERENTIAL", "*"
        };

        uint dwRetCode = 2003;
        if (hStr == null)
            return uint.MaxValue;

        // hStrXml is overwritten before any check, so on a 2003 return the caller gets a partial
        // element, not the value it passed in.
        hStrXml = "<POLICY ";

        // RemoveEmptyEntries turns "a^^b" into two fields, so an empty field shifts the later ones
        // and normally fails the count check.
        string[] szPosArr = hStr.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);

        int iSz = szPosArr.Length;
        // "S1^DB1^FULL^TSM^MC1" has five fields and passes; four or six fields return 2003 with
        // hStrXml still "<POLICY ".
        if (iSz != hDescr.Length)
            return dwRetCode;

        for (int i = 0; i < iSz; i++)
        {
            // Only the backup type is checked against a list. The other four fields are copied
            // into the XML with XML special characters escaped.
            if (string.Compare(hDescr[i], "BACKUPTYPE", true) == 0)
            {
                int j = 0;
                // Linear scan; j reaching the list length means no entry matched.
                while (j < hBkType.Length && string.Compare(szPosArr[i], hBkType[j], true) != 0)
                    ++j;
                if (j >= hBkType.Length)
                    return dwRetCode;
            }

            // Escape turns characters such as <, &, and quotes into entities, so a field value
            // cannot break out of its quoted attribute; each attribute ends with a space.
            hStrXml = string.Concat(hStrXml, hDescr[i], "=\"", System.Security.SecurityElement.Escape(szPosArr[i]), "\" ");
        }

        // For the sample input the result is <POLICY SERVER="S1" COMPONENT="DB1" BACKUPTYPE="FULL"
        // BACKUPDESTINATION="TSM" MGMTCLASS="MC1" />.
        hStrXml = string.Concat(hStrXml, "/>");
        return 0;
    }

    /// <summary>
    /// Treats the status object as a DIfcTimeUtil at the same address and destructs that.
    /// </summary>
    internal static unsafe void DBaseApiStatusDestruct(DBaseApiStatus* self)
    {
        DIfcTimeUtilDestruct((DIfcTimeUtil*)self);
    }

    /// <summary>
    /// Zeroes only the first eight bytes; any later fields keep whatever the memory held.
    /// </summary>
    internal static unsafe GuiData* GuiDataConstruct(GuiData* self)
    {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Copies rhs's zero-terminated text into self, treating both objects as byte buffers starting
    /// at offset 0.
    /// </summary>
    internal static unsafe SqlServerNameElem* SqlServerNameElemCopyConstruct(SqlServerNameElem* self, SqlServerNameElem* rhs)
    {
        StrCpy((sbyte*)self, (sbyte*)rhs);
        return self;
    }

    /// <summary>
    /// Always runs the Destruct routine first. Only when bit 0 of flags is set is the memory freed,
    /// passing the byte count 40. self is returned either way, and after a free it must not be
    /// dereferenced. The other _destructor routines below follow this pattern with their own byte
    /// counts.
    /// </summary>
    internal static unsafe void* WarningMessageListDelete(WarningMessageList* self, uint flags)
    {
        WarningMessageListDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 40ul);
        return (void*)self;
    }

    internal static unsafe void* CStatus_destructor(CStatus* self, uint flags)
    {
        CStatusDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 8240ul);
        return (void*)self;
    }

    internal static unsafe void* MessageListDelete(MessageList* self, uint flags)
    {
        MessageListDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 40ul);
        return (void*)self;
    }

    internal static unsafe int TdpSqlApi_initAgtCapi(TdpSqlApi* self)
    {
        return 0;
    }

    /// <summary>
    /// Starts at the first list entry and hands each one to processWarningMessage as raw bytes,
    /// then asks the list for the next until it returns null. An empty list calls nothing, and
    /// entries are handled in list order.
    /// </summary>
    internal static unsafe void processWarningMessages(TdpSqlApi* self, WarningMessageList* warningslstP)
    {
        warningMessages_s* wmP = WarningMessageListGetFirst(warningslstP);
        if (wmP != null)
        {
            do
            {
                processWarningMessage(self, (sbyte*)wmP);
                wmP = WarningMessageListGetNext(warningslstP, wmP);
            } while (wmP != null);
        }
    }

    internal static unsafe void* CSqlApi_destructor(CSqlApi* self, uint flags)
    {
        CSqlApiDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 5488ul);
        return (void*)self;
    }

    internal static unsafe void DDsmApiStatusDestruct(DDsmApiStatus* self)
    {
        DIfcTimeUtilDestruct((DIfcTimeUtil*)self);
    }

    internal static unsafe void* DDsmApiDL_destructor(DDsmApiDL* self, uint flags)
    {
        DDsmApiDLDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 2736ul);
        return (void*)self;
    }

    internal static unsafe void* CLog_destructor(CLog* self, uint flags)
    {
        CLogDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 1312ul);
        return (void*)self;
    }

    internal static unsafe void* agtPreferences_destructor(agtPreferences* self, uint flags)
    {
        agtPreferencesDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 24ul);
        return (void*)self;
    }

    internal static unsafe void* TDPCTrace_destructor(TDPCTrace* self, uint flags)
    {
        TDPCTraceDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 4ul);
        return (void*)self;
    }

    /// <summary>
    /// new string(sbyte*) reads up to the first zero byte; the text goes to the console without a
    /// trailing newline.
    /// </summary>
    internal static unsafe void TdpSqlApi_print(TdpSqlApi* self, sbyte* buffer)
    {
        Console.Write(new string(buffer));
    }

    /// <summary>
    /// Forwards with the fixed third argument 11.
    /// </summary>
    internal static unsafe int TdpSqlApi_initCapi(TdpSqlApi* self, sbyte* szSqlInstanceP)
    {
        return TdpSqlApi_initCapi_vssWriterVersion(self, szSqlInstanceP, 11);
    }

    internal static unsafe void* RemotePS_destructor(RemotePS* self, uint flags)
    {
        RemotePSDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 400ul);
        return (void*)self;
    }

    /// <summary>
    /// Returns the held pointer and clears the slot, so the caller now owns the buffer and a later
    /// CharBufferDestruct no longer reaches it.
    /// </summary>
    internal static unsafe sbyte* CharBufferRelease(msclr.interop.details.CharBuffer* self)
    {
        long retval = *(long*)self;
        *(long*)self = 0L;
        return (sbyte*)retval;
    }

    internal static unsafe sbyte* CharBufferGet(msclr.interop.details.CharBuffer* self)
    {
        return (sbyte*)*(long*)self;
    }

    /// <summary>
    /// Releases whatever pointer the slot holds, which is 0 after CharBufferRelease.
    /// </summary>
    internal static unsafe void CharBufferDestruct(msclr.interop.details.CharBuffer* self)
    {
        ReleaseResource((sbyte*)*(long*)self);
    }

    /// <summary>
    /// Allocates _size through AllocateResource and stores the pointer at offset 0, where
    /// CharBufferGet and CharBufferRelease read it.
    /// </summary>
    internal static unsafe msclr.interop.details.CharBuffer* CharBufferConstruct(msclr.interop.details.CharBuffer* self, ulong _size)
    {
        *(long*)self = (long)AllocateResource(_size);
        return self;
    }

    /// <summary>
    /// The copy and move pushes both forward to the matching emplace routine.
    /// </summary>
    internal static unsafe void ElemVectorPushBack(std.ElemVector* self, std.VectorElem* _Val)
    {
        ElemVectorEmplaceBack(self, _Val);
    }

    internal static unsafe void ElemVectorPushBackMove(std.ElemVector* self, std.VectorElem* _Val)
    {
        ElemVectorEmplaceBackMove(self, _Val);
    }

    /// <summary>
    /// Cleanup goes through ElemTidy, with 0 as its second argument.
    /// </summary>
    internal static unsafe void ElemDestruct(std.VectorElem* self)
    {
        ElemTidy(self, 0ul);
    }

    /// <summary>
    /// The element payload sits at the node's address, so the element is destructed in place and
    /// the node address is returned.
    /// </summary>
    internal static unsafe SqlDatabaseElemLink.LinkListElem_s* SqlDatabaseElemLinkDestruct(SqlDatabaseElemLink.LinkListElem_s* self)
    {
        SqlDatabaseElemDestruct((SqlDatabaseElem*)self);
        return self;
    }

    internal static unsafe std.ElemAllocator* ElemAllocatorAssign(std.ElemAllocator* self, std.ElemAllocator* _Al)
    {
        return self;
    }

    internal static unsafe std.ElemAllocator* ElemVectorPairGetAllocatorConst(std.ElemVectorPair* self)
    {
        return (std.ElemAllocator*)self;
    }

    internal static unsafe void ElemVectorOrphanRange(std.ElemVector* self, std.VectorElem* first, std.VectorElem* last) {}

    internal static unsafe std.ElemAllocator* ElemVectorStorageGetAllocatorConst(std.ElemVectorStorage* self)
    {
        return (std.ElemAllocator*)self;
    }

    /// <summary>
    /// 576460752303423487 is ulong.MaxValue divided by 32 and rounded down, the largest count whose
    /// 32-byte total still fits in 64 bits.
    /// </summary>
    internal static unsafe ulong ElemVectorMaxSize(std.ElemVector* self)
    {
        return 576460752303423487ul;
    }

    internal static unsafe std.VectorElem* ElemAllocatorAllocate(std.ElemAllocator* self, ulong _Count)
    {
        ulong byteCount = _Count * 32ul;
        if (576460752303423487ul < _Count)
            byteCount = ulong.MaxValue;
        void* block;
        if (byteCount >= 4096ul)
            block = AllocateLarge(byteCount);
        else if (byteCount != 0ul)
            block = @new(byteCount);
        else
            block = null;
        return (std.VectorElem*)block;
    }

    internal static unsafe ulong ElemAllocatorMaxSize(std.ElemAllocator* allocator)
    {
        return 576460752303423487ul;
    }

    internal static unsafe std.VectorElem* ElemForwardRef(std.VectorElem* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// ConstructElem builds the new element at _Ptr from value; the allocator argument is not used.
    /// </summary>
    internal static unsafe void ElemAllocatorConstruct(std.ElemAllocator* allocator, std.VectorElem* _Ptr, std.VectorElem* value)
    {
        ConstructElem(_Ptr, value);
    }

    internal static unsafe std.VectorElem* ElemMoveRef(std.VectorElem* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The copy and move helpers here pass the vector's own address as the allocator, relying on
    /// the allocator sitting at offset 0.
    /// </summary>
    internal static unsafe std.VectorElem* ElemVectorUninitializedCopy(std.ElemVector* self, std.VectorElem* _First, std.VectorElem* _Last, std.VectorElem* _Dest)
    {
        return UninitializedCopyElems(_First, _Last, _Dest, (std.ElemAllocator*)self);
    }

    internal static ulong ElemByteSize(ulong _Count)
    {
        ulong byteCount = _Count * 32ul;
        if (576460752303423487ul < _Count)
            byteCount = ulong.MaxValue;
        return byteCount;
    }

    internal static unsafe void ElemVectorMoveConstruct(std.ElemVector* self, std.VectorElem* _First, std.VectorElem* _Last, std.VectorElem* _Dest)
    {
        UninitializedMoveElems(_First, _Last, _Dest, (std.ElemAllocator*)self);
    }

    internal static unsafe std.VectorElem* ElemVectorUninitializedMove(std.ElemVector* self, std.VectorElem* _First, std.VectorElem* _Last, std.VectorElem* _Dest)
    {
        return UninitializedMoveElems(_First, _Last, _Dest, (std.ElemAllocator*)self);
    }

    internal static unsafe std.ElemAllocator* ElemAllocatorSelf(std.ElemAllocator* self)
    {
        return self;
    }

    /// <summary>
    /// The TrueType tag selects the move path, so elements are moved rather than copied.
    /// </summary>
    internal static unsafe void ElemVectorMoveIfNoexcept(std.ElemVector* self, std.VectorElem* _First, std.VectorElem* _Last, std.VectorElem* _Dest, std.TrueType tag)
    {
        UninitializedMoveElems(_First, _Last, _Dest, (std.ElemAllocator*)self);
    }

    internal static unsafe std.ElemAllocator* ElemAllocatorForward(std.ElemAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe long ElemPtrDistanceUnchecked(std.VectorElem** _First, std.VectorElem** _Last)
    {
        return *(long*)_Last - *(long*)_First >> 5;
    }

    internal static unsafe std.VectorElem* ElemPtrUnchecked(std.VectorElem* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe long ElemPtrDistanceRandomAccess(std.VectorElem** _First, std.VectorElem** _Last, std.random_access_iterator_tag tag)
    {
        return *(long*)_Last - *(long*)_First >> 5;
    }

    /// <summary>
    /// offset is ignored and _Src comes back unchanged.
    /// </summary>
    internal static unsafe std.VectorElem* ElemPtrUnwrapOffset(std.VectorElem* _Src, long offset)
    {
        return _Src;
    }

    internal static unsafe std._Unused_parameter* UnusedParameterAssign(std._Unused_parameter* self, std.TrueType* other)
    {
        return self;
    }

    internal static unsafe void ElemPtrSeek(std.VectorElem** _It, std.VectorElem* _UIt)
    {
        *(long*)_It = (long)_UIt;
    }

    internal static unsafe std.VectorElem* ElemForwardValue(std.VectorElem* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Writes 2 into the first 16 bits only; the other fields are left as they were.
    /// </summary>
    internal static unsafe TsmSqlMetaData* TsmSqlMetaDataConstruct(TsmSqlMetaData* self)
    {
        *(short*)self = 2;
        return self;
    }

    internal static int abs(int _X)
    {
        return Math.Abs(_X);
    }

    /// <summary>
    /// Clears the 32-bit letter mask that SqlVolumeSet fills.
    /// </summary>
    internal static unsafe SqlVolume* SqlVolumeConstruct(SqlVolume* self)
    {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// The mask holds one bit per letter, 'a' or 'A' at bit 0 through 'z' or 'Z' at bit 25, with
    /// both cases sharing a bit. A nonzero *V sets the bit and zero clears it: 'c' with 1 ORs in 4,
    /// 'D' with 0 clears 8. Any other character leaves the mask unchanged.
    /// </summary>
    internal static unsafe void SqlVolumeSet(SqlVolume* self, sbyte* X, int* V)
    {
        sbyte lower = *X;
        if (97 <= lower && lower <= 122)
        {
            if (*V != 0)
                *(int*)self = *(int*)self | 1 << (lower - 97);
            else
                *(int*)self = *(int*)self & ~(1 << (lower - 97));
        }
        // A byte cannot fall in both ranges, so at most one of the two blocks changes the mask.
        sbyte upper = *X;
        if (65 <= upper && upper <= 90)
        {
            if (*V != 0)
                *(int*)self = *(int*)self | 1 << (upper - 65);
            else
                *(int*)self = *(int*)self & ~(1 << (upper - 65));
        }
    }

    internal static unsafe void* CBackupStripe_destructor(CBackupStripe* self, uint flags)
    {
        CBackupStripeDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 17744ul);
        return (void*)self;
    }

    internal static unsafe void* CBackupMetaData_destructor(CBackupMetaData* self, uint flags)
    {
        CBackupMetaDataDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 15480ul);
        return (void*)self;
    }

    internal static unsafe trTestType* testTabGetId(testTab* table, trTestType* id)
    {
        return id;
    }

    internal static unsafe void* CRestoreStripe_destructor(CRestoreStripe* self, uint flags)
    {
        CRestoreStripeDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 15448ul);
        return (void*)self;
    }

    /// <summary>
    /// Copies the whole 32-bit mask.
    /// </summary>
    internal static unsafe SqlVolume* SqlVolumeAssign(SqlVolume* self, SqlVolume* rhs)
    {
        *(int*)self = *(int*)rhs;
        return self;
    }

    internal static unsafe void* CInactivateBackupsEri_destructor(CInactivateBackupsEri* self, uint flags)
    {
        CInactivateBackupsEriDestruct(self);
        if ((flags & 1u) != 0u)
            delete((void*)self, 15088ul);
        return (void*)self;
    }

    /// <summary>
    /// Compares addresses first, so assigning a value to itself skips the write.
    /// </summary>
    internal static unsafe SqlVolume* SqlVolumeAssign(SqlVolume* self, uint* rhs)
    {
        if ((nint)self != (nint)rhs)
            *(int*)self = *(int*)rhs;
        return self;
    }

    internal static unsafe TsmFileElemLink.LinkListElem_s* TsmFileElemLinkDestruct(TsmFileElemLink.LinkListElem_s* self)
    {
        TsmFileElemDestruct((TsmFileElem*)self);
        return self;
    }

    internal static unsafe TsmGroupElemLink.LinkListElem_s* TsmGroupElemLinkDestruct(TsmGroupElemLink.LinkListElem_s* self)
    {
        TsmGroupElemDestruct((TsmGroupElem*)self);
        return self;
    }

    /// <summary>
    /// Stores the pointer in the static gDBaseEriObjP shared across Module1; each call replaces the
    /// previous one, and the object is not copied.
    /// </summary>
    internal static unsafe void eriSetGlobalPointer(DBaseEri* dBaseEriObjP)
    {
        gDBaseEriObjP = dBaseEriObjP;
    }

    internal static unsafe TsmDatabaseElemLink.LinkListElem_s* TsmDatabaseElemLinkDestruct(TsmDatabaseElemLink.LinkListElem_s* self)
    {
        TsmDatabaseElemDestruct((TsmDatabaseElem*)self);
        return self;
    }

    /// <summary>
    /// The Prepare and Finish hooks of these three query types do no work and always report 0.
    /// </summary>
    internal static unsafe int DSqlQuerySqlDbInfoEriPrepare(DSqlQuerySqlDbInfoEri* self)
    {
        return 0;
    }

    internal static unsafe int DSqlQuerySqlDbInfoEriFinish(DSqlQuerySqlDbInfoEri* self)
    {
        return 0;
    }

    internal static unsafe int DSqlQuerySqlEriPrepare(DSqlQuerySqlEri* self)
    {
        return 0;
    }

    internal static unsafe int DSqlQuerySqlEriFinish(DSqlQuerySqlEri* self)
    {
        return 0;
    }

    internal static unsafe int DSqlQuerySqlDbEriPrepare(DSqlQuerySqlDbEri* self)
    {
        return 0;
    }

    internal static unsafe int DSqlQuerySqlDbEriFinish(DSqlQuerySqlDbEri* self)
    {
        return 0;
    }

    /// <summary>
    /// Forwards every argument unchanged to the ANSI FormatMessageA and returns its result.
    /// </summary>
    internal static unsafe uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, sbyte* lpBuffer, uint nSize, sbyte** Arguments)
    {
        return FormatMessageA(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
    }

    /// <summary>
    /// A negative HRESULT marks failure; zero and positive values return without any action.
    /// </summary>
    internal static void ComCheckError(int hr)
    {
        if (hr < 0)
            _com_issue_error(hr);
    }

    /// <summary>
    /// VariantInit must come first because VariantCopy clears the destination before copying, which
    /// needs a valid VARIANT rather than raw memory. A failing hr is passed to _com_issue_error.
    /// </summary>
    internal static unsafe _variant_t* VariantCopyConstruct(_variant_t* self, _variant_t* varSrc)
    {
        VariantInit((tagVARIANT*)self);
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (hr < 0)
            _com_issue_error(hr);
        return self;
    }

    /// <summary>
    /// Adds 2147220992 and keeps results from 0 to 65023. An hr of -2147220480 gives 512;
    /// -2147220992 gives 0; an hr of 0 gives 2147220992, out of range, so 0. The unsigned cast
    /// makes negative offsets huge, so they also yield 0.
    /// </summary>
    internal static ushort HRESULTToWCode(int hr)
    {
        int offset = hr + 2147220992;
        int code;
        if ((uint)offset <= 65023u)
            code = (ushort)offset;
        else
            code = 0;
        return (ushort)code;
    }

    internal static unsafe char* wcsstr(char* _String, char* _SubStr)
    {
        return WideStrStr(_String, _SubStr);
    }

    /// <summary>
    /// The self-assignment check stops StrCpy from copying a buffer onto itself.
    /// </summary>
    internal static unsafe SqlServerNameElem* SqlServerNameElem_operator_assign(SqlServerNameElem* self, SqlServerNameElem* rhs)
    {
        if ((nint)self == (nint)rhs)
            return self;
        StrCpy((sbyte*)self, (sbyte*)rhs);
        return self;
    }

    /// <summary>
    /// Returns the length of the text *N points to; self is not read.
    /// </summary>
    internal static unsafe ulong CSqlApiStringLength(CSqlApi* self, sbyte** N)
    {
        return StrLen(*N);
    }

    /// <summary>
    /// Joins the Message of exH and of each InnerException, outermost first, separated by "\n" with
    /// no trailing newline. An outer "A" wrapping an inner "B" gives "A\nB"; a null exH gives "".
    /// The walk also stops at a null Message.
    /// </summary>
    internal static unsafe string ExceptionMsgList(CSqlApi* self, Exception exH)
    {
        string errListStr = "";
        bool is_start = true;

        if (exH != null)
        {
            while (exH.Message != null)
            {
                // is_start keeps the separator off the front of the first message.
                if (is_start)
                {
                    errListStr = string.Concat(errListStr, exH.Message);
                    is_start = false;
                }
                else
                {
                    errListStr = string.Concat(errListStr, "\n", exH.Message);
                }

                exH = exH.InnerException;
                if (exH == null)
                    break;
            }
        }

        return errListStr;
    }
}
