// The opaque native types of the lost C++ core. The wrappers and Module1 only pass pointers to
// them around and read or write words at fixed offsets, so each is an empty struct; Element, the
// 556-byte device record, carries the fields the wrappers read and write.
using System.Runtime.InteropServices;

namespace std
{
    internal struct ArrayLink { }
    public struct Buffer { }
    internal struct BufferContainer { }
    internal struct BufferHead { }
    internal struct ff { }
    internal struct jh { }
    internal struct jj { }
    internal struct lg { }
    internal struct lh { }
    internal struct li { }
    internal struct ListContainer { }
    internal struct ListHead { }
    internal struct ListHolder { }
    internal struct ListIterator { }
    internal struct ListIteratorHolder { }
    internal struct ListLinkHolder { }
    internal struct ListNode { }
    internal struct ll { }
    internal struct MapAllocator { }
    internal struct MapBase { }
    internal struct MapContainer { }
    internal struct mq { }
    internal struct ms { }
    internal struct mu { }
    internal struct my { }
    internal struct mz { }
    internal struct na { }
    internal struct nc { }
    internal struct nd { }
    internal struct ne { }
    internal struct nf { }
    internal struct ni { }
    internal struct nl { }
    internal struct NodeAllocator { }
    internal struct NodeArray { }
    internal struct NodeIterator { }
    internal struct np { }
    internal struct nt { }
    internal struct nu { }
    internal struct nv { }
    internal struct nw { }
    internal struct nx { }
    internal struct ny { }
    internal struct nz { }
    internal struct oc { }
    internal struct oy { }
    internal struct PairIteratorSource { }
    internal struct pb { }
    internal struct pl { }
    internal struct po { }
    internal struct PoVector { }
    internal struct PqHolder { }
    internal struct PrHolder { }
    internal struct ps { }
    internal struct PsLink { }
    internal struct pt { }
    internal struct pu { }
    internal struct qd { }
    internal struct qe { }
    internal struct qk { }
    internal struct qm { }
    internal struct qt { }
    internal struct qu { }
    internal struct qy { }
    internal struct qz { }
    /// <summary>An iterator over the 556-byte entries: the entry pointer in its first word.</summary>
    internal struct rf { internal int Ptr; }
    internal struct rg { }
    internal struct rh { }
    internal struct ri { }
    internal struct TreeIterator { }
    internal struct TreeIteratorCopy { }
    internal struct TreeNode { }
    internal struct ValueIterator { }
    internal struct ValuePointer { }
    internal struct VectorBase { }
}

namespace bS
{
    internal struct jd { }
    internal struct kH { }
    internal struct kn { }
    internal struct kV { }
    internal struct oD { }
    internal struct oo { }
    internal struct oQ { }
    internal struct os { }
    internal struct ou { }
    internal struct oV { }
    internal struct pG { }
    internal struct pi { }
    internal struct pm { }
    internal struct Uf { }
    internal struct Ul { }
    internal struct x2 { }
    internal struct xe { }
    internal struct Yg { }
    internal struct Z1 { }
    internal struct Z7 { }
    internal struct ZA { }
    internal struct ZF { }
    internal struct Zf { }
    internal struct Zg { }
    internal struct ZJ { }
    internal struct ZN { }
    internal struct ZZ { }
}

namespace fq_recv
{
    internal struct ku { }
}

internal struct binode { }
internal struct Cursor { }
internal struct FilterList { }
internal struct jd { }
internal struct ListNodeBase { }
internal struct MapAllocatorBase { }
internal struct p5 { }
internal struct pm { }
internal struct PortUsbManager { }
internal struct QueryCommand { }
internal struct TextBlock { }
internal struct TextBuilder { }
internal struct ThreadHandle { }
public struct ThreadRecord { }
internal struct TreeNodeRef { }
internal struct USBSCSI { }
internal struct Za { }
internal struct ZN { }
internal struct ZU { }

internal struct CLog
{
    internal struct ZY { }
}

/// <summary>
/// One device record of the native core, 556 bytes as the vector code strides it. The port
/// manager copies it into DeviceDetailClr and builds it back from one.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 556)]
public unsafe struct Element
{
    [FieldOffset(0)] public int HubIndex;
    [FieldOffset(4)] public int PortIndex;
    [FieldOffset(8)] public ushort pid;
    [FieldOffset(10)] public ushort vid;
    [FieldOffset(12)] public uint serialNum;
    [FieldOffset(16)] public fixed sbyte detailPath[500];
    [FieldOffset(516)] public bool IsOpen;
    [FieldOffset(517)] public byte IsNew;
    [FieldOffset(524)] public fixed sbyte sn[32];
}
