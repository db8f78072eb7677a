/*
 * Declares fixed-size value types that represent native C++ classes and structs, so managed code
 * can hold them, embed them or point to them without seeing their members. The Size value in
 * StructLayout sets how many bytes each type occupies. The one private field sets only the
 * alignment: a long gives 8-byte alignment, an int gives 4 and a short gives 2. NativeCppClass
 * marks each type as a native C++ type, and UnsafeValueType, where present, marks the type as
 * holding a buffer that may be overrun. Nothing in this file reads or writes any field, so all the
 * bytes are left to native code that gets a pointer to the memory.
 */
namespace TDP.BRLibAssembly
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Size 3924 is 981 × 4 but not a multiple of 8, which matches the 4-byte alignment of the int
    /// field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=3924), NativeCppClass, UnsafeValueType]
    internal struct ExcMntDsmntInfo_t
    {
        /// <summary>
        /// The field's type and offset are the only parts of it that affect layout; its four bytes
        /// sit at offset 0 inside the 3924 reserved.
        /// </summary>
        private int unused;
    }

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=6536)]
    internal struct ExcQueryTSMBackupInfo_t
    {
        private long unused;
    }

    /// <summary>
    /// 0x3f58 is 16216 bytes, so each local, field or by-value copy of this type moves about 16 KB.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x3f58), NativeCppClass, UnsafeValueType]
    internal struct ExcRestoreInfo_t
    {
        private long unused;
    }

    /// <summary>
    /// 0x2050 is 8272 bytes; the long field gives it 8-byte alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x2050), NativeCppClass, UnsafeValueType]
    internal struct ExcSConfigInfo_s
    {
        private long unused;
    }

    /// <summary>
    /// HDC__, HINSTANCE__, HKEY__ and HWND__ all share one layout: 4 bytes, one int. Because they
    /// are still distinct types, a pointer to one cannot be passed where another is expected
    /// without a cast.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
    internal struct HDC__
    {
        private int unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
    internal struct HINSTANCE__
    {
        private int unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=4)]
    internal struct HKEY__
    {
        private int unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
    internal struct HWND__
    {
        private int unused;
    }

    /// <summary>
    /// ICLRRuntimeHost, ICorRuntimeHost and IUnknown are each 8 bytes made up of exactly one long.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
    internal struct ICLRRuntimeHost
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct ICorRuntimeHost
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
    internal struct IUnknown
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x20), NativeCppClass]
    internal struct ListenPARAM
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x70)]
    internal struct MAPIMessage
    {
        private long unused;
    }

    /// <summary>
    /// 120 bytes is 15 × 8, so this type fills whole 8-byte units of its long alignment.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=120), UnsafeValueType]
    internal struct OemLayer
    {
        private long unused;
    }

    /// <summary>
    /// 0x1b8 is 440 bytes.
    /// </summary>
    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1b8)]
    internal struct Opaquedata
    {
        private long unused;
    }

    /// <summary>
    /// 0x480 is 1152 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x480), NativeCppClass, UnsafeValueType]
    internal struct Operation
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x30), NativeCppClass]
    internal struct QueryPARAM
    {
        private long unused;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x190), NativeCppClass]
    internal struct RemotePS
    {
        private long unused;
    }

    /// <summary>
    /// Size 140 is 35 × 4, which fits the int field's 4-byte alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=140), UnsafeValueType, NativeCppClass]
    internal struct S_tsmSimplePolicy
    {
        private int unused;
    }

    /// <summary>
    /// 0xf98 is 3992 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0xf98), UnsafeValueType]
    internal struct Sess_o
    {
        private long unused;
    }

    /// <summary>
    /// Here the declared 4 bytes equal the int field, so the field covers the whole struct.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=4)]
    internal struct TDPCTrace
    {
        private int unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x10)]
    internal struct TDPCTraceStatement
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x20), NativeCppClass]
    internal struct TDPS_dsmObjName
    {
        private long unused;
    }

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=720)]
    internal struct TDPS_qryRespBackupData
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x10), NativeCppClass]
    internal struct TRACE_Fkt
    {
        private long unused;
    }

    /// <summary>
    /// This is the only public type in the file, so code outside the assembly can name it. At
    /// 0x1c840, or 116800 bytes, it is also the largest type here. Passing it by value copies all
    /// of that, while passing it by ref or by pointer does not.
    /// </summary>
    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1c840)]
    public struct TdpExcApi
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x10)]
    internal struct TextLineClass
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x430), UnsafeValueType]
    internal struct TextStoreClass
    {
        private long unused;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x450), NativeCppClass]
    internal struct XmlStoreClass
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x10)]
    internal struct _Collvec
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x20)]
    internal struct _Ctypevec
    {
        private long unused;
    }

    /// <summary>
    /// 0x2c is 44 bytes, aligned on 4 by its int field.
    /// </summary>
    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x2c)]
    internal struct _Cvtvec
    {
        private int unused;
    }

    /// <summary>
    /// With LayoutKind.Explicit every field needs a FieldOffset. The long at offset 0 covers the
    /// first 8 of the 16 bytes, and Size reserves the rest.
    /// </summary>
    [UnsafeValueType, StructLayout(LayoutKind.Explicit, Size=0x10), NativeCppClass]
    internal struct _Dconst
    {
        [FieldOffset(0)]
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x10), NativeCppClass]
    internal struct _EXCEPTION_POINTERS
    {
        private long unused;
    }

    /// <summary>
    /// 16 bytes aligned on 4 because the field is an int, whereas _lldiv_t is also 16 bytes but
    /// aligns on 8 through its long.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x10), NativeCppClass, UnsafeValueType]
    internal struct _GUID
    {
        private int unused;
    }

    /// <summary>
    /// 0x11c is 284 bytes, 71 × 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x11c), NativeCppClass, UnsafeValueType]
    internal struct _OSVERSIONINFOEXW
    {
        private int unused;
    }

    /// <summary>
    /// 0x20 is 32 bytes. The Union1 to Union12 declarations below are nested types, not fields, so
    /// they add nothing to those 32 bytes.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x20)]
    internal struct _OVERLAPPED
    {
        private long unused;

        /// <summary>
        /// An explicit 8-byte layout whose single long at offset 0 covers the whole union.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union1
        {
            [FieldOffset(0)]
            private long value;

            /// <summary>
            /// Parts is a type nested in Union1, not a field of it, so Union1's 8 bytes do not
            /// include it; its own 8 bytes begin with one int.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        /// <summary>
        /// Each UnionN repeats the same layout, but its nested Parts is a separate type, so
        /// Union1.Parts and Union2.Parts cannot be swapped for each other.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union2
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union3
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union4
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union5
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union6
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union7
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union8
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union9
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union10
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union11
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }

        /// <summary>
        /// Union12 is the last of the twelve nested unions, with the same 8-byte explicit layout
        /// and its own Parts type.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size=8), NativeCppClass]
        internal struct Union12
        {
            [FieldOffset(0)]
            private long value;

            [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
            internal struct Parts
            {
                private int unused;
            }
        }
    }

    /// <summary>
    /// 0x18 is 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x18), NativeCppClass]
    internal struct _SECURITY_ATTRIBUTES
    {
        private long unused;
    }

    /// <summary>
    /// 0x40 is 64 bytes, 8 fewer than the 0x48 (72) bytes of _TP_CALLBACK_ENVIRON_V3 below.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x40), NativeCppClass]
    internal struct _TP_CALLBACK_ENVIRON_V1
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x48)]
    internal struct _TP_CALLBACK_ENVIRON_V3
    {
        private long unused;
    }

    /// <summary>
    /// 0x24 is 36 bytes, aligned on 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x24), NativeCppClass, UnsafeValueType]
    internal struct _WIN32_FILE_ATTRIBUTE_DATA
    {
        private int unused;
    }

    /// <summary>
    /// An explicit 16-byte layout with one long at offset 0 covering the first half.
    /// </summary>
    [UnsafeValueType, StructLayout(LayoutKind.Explicit, Size=0x10), NativeCppClass]
    internal struct __m128
    {
        [FieldOffset(0)]
        private long unused;
    }

    /// <summary>
    /// At 8 bytes the long at offset 0 spans the whole struct.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Explicit, Size=8), UnsafeValueType]
    internal struct __m64
    {
        [FieldOffset(0)]
        private long unused;
    }

    /// <summary>
    /// Same size and field type as _GUID, but a distinct type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x10), UnsafeValueType, NativeCppClass]
    internal struct __s_GUID
    {
        private int unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x10), NativeCppClass]
    internal struct __type_info_node
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x30), NativeCppClass]
    internal struct _iobuf
    {
        private long unused;
    }

    /// <summary>
    /// 8 bytes aligned on 4, while _lldiv_t below is 16 bytes aligned on 8.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
    internal struct _ldiv_t
    {
        private int unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x10), NativeCppClass, UnsafeValueType]
    internal struct _lldiv_t
    {
        private long unused;
    }

    /// <summary>
    /// 0x24 is 36 bytes, the same size as _s__RTTIBaseClassDescriptor2 and
    /// _s__RTTICompleteObjectLocator2.
    /// </summary>
    [UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x24)]
    internal struct _s__CatchableType
    {
        private int unused;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x24), NativeCppClass]
    internal struct _s__RTTIBaseClassDescriptor2
    {
        private int unused;
    }

    /// <summary>
    /// 20 bytes, 5 × 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
    internal struct _s__RTTIClassHierarchyDescriptor
    {
        private int unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x24), NativeCppClass]
    internal struct _s__RTTICompleteObjectLocator2
    {
        private int unused;
    }

    /// <summary>
    /// 0x1c is 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x1c), NativeCppClass]
    internal struct _s__ThrowInfo
    {
        private int unused;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x30), NativeCppClass]
    internal struct _stat64i32
    {
        private long unused;
    }

    /// <summary>
    /// 0x730 is 1840 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x730), UnsafeValueType, NativeCppClass]
    internal struct agentObjDesc_s
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0xd8), NativeCppClass, UnsafeValueType]
    internal struct agentObjInfo_s
    {
        private long unused;
    }

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x18)]
    internal struct dataRatios
    {
        private long unused;
    }

    /// <summary>
    /// 0x2440 is 9280 bytes.
    /// </summary>
    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x2440), NativeCppClass]
    internal struct dbInfo_s
    {
        private long unused;
    }

    /// <summary>
    /// 8 bytes, but the short field sets only 2-byte alignment, so the struct can begin at any even
    /// offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct dsDate_t
    {
        private short unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x10), NativeCppClass, UnsafeValueType]
    internal struct dsmApiVersionEx
    {
        private int unused;
    }

    /// <summary>
    /// 0x2d30 is 11568 bytes.
    /// </summary>
    [UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x2d30)]
    internal struct dsmBackupProxyRespOut
    {
        private long unused;
    }

    /// <summary>
    /// 0x644 is 1604 bytes, aligned on 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x644), UnsafeValueType, NativeCppClass]
    internal struct dsmFSDataProxyRespOut
    {
        private int unused;
    }

    /// <summary>
    /// The eriVSS input types all use a long field and are small: 0x68 is 104 bytes, and the others
    /// are 64, 112, 56, 128 and 64.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x68), NativeCppClass]
    internal struct eriVSSBackupIn_t
    {
        private long unused;
    }

    /// <summary>
    /// The eriVSS output types are each 0x1240, or 4672 bytes, aligned on 2 by a short field,
    /// except eriVSSQueryOut_t.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x1240), UnsafeValueType, NativeCppClass]
    internal struct eriVSSBackupOut_t
    {
        private short unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=64), NativeCppClass]
    internal struct eriVSSMountIn_t
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x1240), NativeCppClass, UnsafeValueType]
    internal struct eriVSSMountOut_t
    {
        private short unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x70)]
    internal struct eriVSSQueryBackupIn_t
    {
        private long unused;
    }

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1240)]
    internal struct eriVSSQueryBackupOut_t
    {
        private short unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x38), NativeCppClass]
    internal struct eriVSSQueryIn_t
    {
        private long unused;
    }

    /// <summary>
    /// 0x1250 is 4688 bytes, 16 more than the other output types, and it aligns on 8 through a long
    /// field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x1250), UnsafeValueType, NativeCppClass]
    internal struct eriVSSQueryOut_t
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=128), NativeCppClass]
    internal struct eriVSSRestoreIn_t
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x1240), UnsafeValueType, NativeCppClass]
    internal struct eriVSSRestoreOut_t
    {
        private short unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=64), NativeCppClass]
    internal struct eriVSSUnmountIn_t
    {
        private long unused;
    }

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1240)]
    internal struct eriVSSUnmountOut_t
    {
        private short unused;
    }

    /// <summary>
    /// 8 bytes aligned on 2 by its short field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct excVersionInfo_s
    {
        private short unused;
    }

    /// <summary>
    /// NativePointer1 to NativePointer4 are each 8 bytes with one long. They share a layout but
    /// remain separate types.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
    internal struct NativePointer1
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct NativePointer2
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
    internal struct NativePointer3
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct NativePointer4
    {
        private long unused;
    }

    /// <summary>
    /// 0x110 is 272 bytes.
    /// </summary>
    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x110), NativeCppClass]
    internal struct group_filter
    {
        private long unused;
    }

    /// <summary>
    /// 16 bytes aligned on 2 by its short field.
    /// </summary>
    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x10)]
    internal struct in6_addr
    {
        private short unused;
    }

    /// <summary>
    /// 4 bytes, fully covered by the int field.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=4)]
    internal struct in_addr
    {
        private int unused;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass]
    internal struct ip_msfilter
    {
        private int unused;
    }

    /// <summary>
    /// 0x98 is 152 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x98), NativeCppClass]
    internal struct lconv
    {
        private long unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x10), NativeCppClass]
    internal struct localeinfo_struct
    {
        private long unused;
    }

    /// <summary>
    /// 0x10c is 268 bytes, 67 × 4, aligned on 4.
    /// </summary>
    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x10c)]
    internal struct mailboxFilter_s
    {
        private int unused;
    }

    /// <summary>
    /// 0x998 is 2456 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x998), UnsafeValueType, NativeCppClass]
    internal struct mailboxRestoreDest_s
    {
        private int unused;
    }

    [StructLayout(LayoutKind.Sequential, Size=80), NativeCppClass]
    internal struct mbInfo_s
    {
        private long unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x20)]
    internal struct mbLocationInfo_s
    {
        private long unused;
    }

    /// <summary>
    /// 0x714 is 1812 bytes, 453 × 4, which fits the int field's alignment.
    /// </summary>
    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x714)]
    internal struct mbOrigLocation_s
    {
        private int unused;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x10)]
    internal struct mcSnapshotVolumeInfo_t
    {
        private long unused;
    }

    /// <summary>
    /// 0x20 is 32 bytes; this is the last of the fixed-size types in the namespace.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x20), NativeCppClass]
    internal struct nlsBuffer
    {
        private long unused;
    }
}
