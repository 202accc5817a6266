// The opaque native types of the lost C++ core. The wrappers and Module1 only pass pointers to
// them around and read or write words at fixed offsets, so each is an empty struct; Element, the
// 556-byte device record, carries the fields the wrappers read and write.
using System.Runtime.InteropServices;

namespace std
{
    public struct ArrayLink { }
    public struct Buffer { }
    public struct BufferContainer { }
    public struct BufferHead { }
    public struct ff { }
    public struct jh { }
    public struct jj { }
    public struct lg { }
    public struct lh { }
    public struct li { }
    public struct ListContainer { }
    public struct ListHead { }
    public struct ListHolder { }
    public struct ListIterator { }
    public struct ListIteratorHolder { }
    public struct ListLinkHolder { }
    public struct ListNode { }
    public struct ll { }
    public struct MapAllocator { }
    public struct MapBase { }
    public struct MapContainer { }
    public struct mq { }
    public struct ms { }
    public struct mu { }
    public struct my { }
    public struct mz { }
    public struct na { }
    public struct nc { }
    public struct nd { }
    public struct ne { }
    public struct nf { }
    public struct ni { }
    public struct nl { }
    public struct NodeAllocator { }
    public struct NodeArray { }
    public struct NodeIterator { }
    public struct np { }
    public struct nt { }
    public struct nu { }
    public struct nv { }
    public struct nw { }
    public struct nx { }
    public struct ny { }
    public struct nz { }
    public struct oc { }
    public struct oy { }
    public struct PairIteratorSource { }
    public struct pb { }
    public struct pl { }
    public struct po { }
    public struct PoVector { }
    public struct PqHolder { }
    public struct PrHolder { }
    public struct ps { }
    public struct PsLink { }
    public struct pt { }
    public struct pu { }
    public struct qd { }
    public struct qe { }
    public struct qk { }
    public struct qm { }
    public struct qt { }
    public struct qu { }
    public struct qy { }
    public struct qz { }
    /// <summary>An iterator over the 556-byte entries: the entry pointer in its first word.</summary>
    public struct rf { internal int Ptr; }
    public struct rg { }
    public struct rh { }
    public struct ri { }
    public struct TreeIterator { }
    public struct TreeIteratorCopy { }
    public struct TreeNode { }
    public struct ValueIterator { }
    public struct ValuePointer { }
    public struct VectorBase { }
}

namespace bS
{
    public struct jd { }
    public struct kH { }
    public struct kn { }
    public struct kV { }
    public struct oD { }
    public struct oo { }
    public struct oQ { }
    public struct os { }
    public struct ou { }
    public struct oV { }
    public struct pG { }
    public struct pi { }
    public struct pm { }
    public struct Uf { }
    public struct Ul { }
    public struct x2 { }
    public struct xe { }
    public struct Yg { }
    public struct Z1 { }
    public struct Z7 { }
    public struct ZA { }
    public struct ZF { }
    public struct Zf { }
    public struct Zg { }
    public struct ZJ { }
    public struct ZN { }
    public struct ZZ { }
}

namespace fq_recv
{
    public struct ku { }
}

public struct binode { }
public struct Cursor { }
public struct FilterList { }
public struct jd { }
public struct ListNodeBase { }
public struct MapAllocatorBase { }
public struct p5 { }
public struct pm { }
public struct PortUsbManager { }
public struct QueryCommand { }
public struct TextBlock { }
public struct TextBuilder { }
public struct ThreadHandle { }
public struct ThreadRecord { }
public struct TreeNodeRef { }
public struct USBSCSI { }
public struct Za { }
public struct ZN { }
public struct ZU { }

public struct CLog
{
    public struct ZY { }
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
