/*
 * Helpers that work directly on raw memory for container and iterator structures used with the
 * VisiLibity geometry types. They read link and value fields of tree and list nodes at fixed byte
 * offsets, and store, compare and step the single address held at the start of iterator-like
 * structs. They also turn address differences into element counts, compute buffer growth, and tear
 * down node trees recursively. Further helpers raise a double to an integer power, copy 4-byte and
 * 8-byte elements, and swap pointers. Addresses are cast to `int` and `uint`, so every offset and
 * shift here assumes 4-byte pointers.
 */
using std;

using VisiLibity;

using static Module1;

using System;



internal partial class Module1
{


/// <summary>
/// Returns the address 4 bytes into the node, typed as a slot that holds another node pointer.
/// </summary>
internal unsafe static kd._Node** bay(kd._Node* _Pnode)
{


return (kd._Node**)((int)_Pnode + 4);
}


/// <summary>
/// Returns the object pointer as given and writes nothing to it.
/// </summary>
internal unsafe static kd* baz(kd* @this,jr* _Al)
{


return @this;
}


/// <summary>
/// Frees the single node with `delete`; the count argument has no effect on what is released.
/// </summary>
internal unsafe static void bba(ko* @this,kd._Node* _Ptr,uint __unnamed001)
{


 delete(_Ptr);
}


/// <summary>
/// Gets node storage from `bgo`, passing the requested count and a zero second argument.
/// </summary>
internal unsafe static kd._Node* bbb(ko* @this,uint _Count)
{


return bgo(_Count,0);
}


/// <summary>
/// Keeps only the node address in the first word of the iterator struct; the list pointer is not
/// stored.
/// </summary>
internal unsafe static ik* axu(ik* @this,kd._Node* _Pnode,kc* _Plist)
{


*(int*)@this = (int)_Pnode;
return @this;
}


/// <summary>
/// Reads the node address held by the iterator, then returns the address 8 bytes into that node.
/// This matches `bcv`, which does the same from a bare node pointer.
/// </summary>
internal unsafe static VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info* bbc(ik* @this)
{


return (VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info*)((int)*(int*)@this + 8);
}


/// <summary>
/// Clears the held node address to zero, so a later `bbf` on this struct returns null.
/// </summary>
internal unsafe static kp* bbe(kp* @this)
{


*(int*)@this = 0;
return @this;
}


internal unsafe static kd._Node* bbf(kp* @this)
{


return (kd._Node*)*(int*)@this;
}


internal unsafe static void bbg(ji* @this,cv* _First,cv* _Last)
{
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bbh(ji* @this,cv* _Ptr)
{


// Tests whether `_Ptr` lies in the half-open range from the first word up to the second word,
// compared as unsigned. For example, with bounds 0x1000 and 0x1010, 0x100C is inside but 0x1010 is
// not.
return (uint)_Ptr < (uint)*(int*)((int)@this + 4) && (uint)*(int*)@this <= (uint)_Ptr;
}


internal unsafe static void bbj(ji* @this,cv* _First,cv* _Last)
{
}


/// <summary>
/// Zeroes three consecutive words, so any difference taken between them afterwards is 0.
/// </summary>
internal unsafe static ke* bbk(ke* @this,kf* _Al)
{


*(int*)@this = 0;
*(int*)((int)@this + 4) = 0;
*(int*)((int)@this + 8) = 0;
return @this;
}


internal unsafe static kf* bbl(kf* @this)
{


return @this;
}


internal unsafe static kf* bbl(kf* @this,kf* _Right)
{


return @this;
}


internal unsafe static void bbm(kf* @this,cv* _Ptr,uint __unnamed001)
{


 delete(_Ptr);
}


/// <summary>
/// Stores the character pointer as the struct's only held word; `bbo` reads it back.
/// </summary>
internal unsafe static dj* bbn(dj* @this,sbyte* _Parg,_Container_base0* _Pstring)
{


*(int*)@this = (int)_Parg;
return @this;
}


internal unsafe static sbyte* bbo(ad* @this)
{


return (sbyte*)*(int*)@this;
}


internal unsafe static ju* bbr(ju* @this,dx* _Parg,_Container_base0* _Pvector)
{


*(int*)@this = (int)_Parg;
return @this;
}


/// <summary>
/// True when the two held addresses differ; `bde` is the matching equality test for the same struct
/// type.
/// </summary>
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bbs(ii* @this,ii* _Right)
{


return (*(int*)@this == *(int*)_Right ? 1 : 0) == 0;
}


internal unsafe static il* bbt(il* @this,cv* _Parg,_Container_base0* _Pvector)
{


*(int*)@this = (int)_Parg;
return @this;
}


internal unsafe static cv* bbu(il* @this)
{


return (cv*)*(int*)@this;
}


internal unsafe static uint bbv(bi* @this)
{


return 4294967294;
}


/// <summary>
/// Gets element storage from `bgq`, passing the requested count and a zero second argument.
/// </summary>
internal unsafe static dx* bbx(df* @this,uint _Count)
{


return bgq(_Count,0);
}


internal unsafe static uint bby(df* @this)
{


return 536870911;
}


internal unsafe static uint bbz(ix* @this)
{


return 134217727;
}


internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bca(jk* @this,uint _Count)
{


return bgr(_Count,0);
}


internal unsafe static uint bcb(jk* @this)
{


return 134217727;
}


internal unsafe static ki* azi(ki* @this,dz._Node* _Pnode,dy* _Plist)
{


*(int*)@this = (int)_Pnode;
return @this;
}


/// <summary>
/// Returns the address 8 bytes into the node, typed as the `Polar_Edge` value kept there.
/// </summary>
internal unsafe static VisiLibity.Visibility_Polygon.Polar_Edge* bcc(ee._Node* _Pnode)
{


return (VisiLibity.Visibility_Polygon.Polar_Edge*)((int)_Pnode + 8);
}


internal unsafe static kk* azr(kk* @this,ee._Node* _Pnode,ed* _Plist)
{


*(int*)@this = (int)_Pnode;
return @this;
}


/// <summary>
/// Moves the held address by `_Off` steps of 16 bytes: `_Off` = 3 adds 48, and a negative offset
/// moves backward. `avl` and `bhr` undo this by dividing a difference by 16.
/// </summary>
internal unsafe static dp* bce(dp* @this,int _Off)
{


*(int*)@this = *(int*)@this + _Off * 16;
return @this;
}


internal unsafe static jv* bcg(jv* @this,ip* _Parg,jk* _Al)
{


ip _Pred = *_Parg;
return @this;
}


internal unsafe static jv._Node* bch(jx* @this,uint _Count)
{


return bgt(_Count,0);
}


/// <summary>
/// Reads the node pointer kept at offset 4 of the object and returns it as the address of that
/// node's first link slot. `bck` and `bdq` give the slots at +4 and +8, matching `bcn`, `bco` and
/// `bcp`.
/// </summary>
internal unsafe static ka._Node** bcj(jf* @this)
{


return (ka._Node**)*(int*)((int)@this + 4);
}


internal unsafe static ka._Node** bck(jf* @this)
{


return (ka._Node**)((int)*(int*)((int)@this + 4) + 4);
}


/// <summary>
/// Returns the address of the byte flag at offset 32 of the node; `bcm` gives the one at 33, which
/// `bdo` uses to recognise the node that ends the walk.
/// </summary>
internal unsafe static sbyte* bcl(ka._Node* _Pnode)
{


return (sbyte*)((int)_Pnode + 32);
}


internal unsafe static sbyte* bcm(ka._Node* _Pnode)
{


return (sbyte*)((int)_Pnode + 33);
}


/// <summary>
/// Node link slots sit at offsets 0, 4 and 8. `bdo` descends into the +8 slot and moves along the
/// +0 slot.
/// </summary>
internal unsafe static ka._Node** bcn(ka._Node* _Pnode)
{


return (ka._Node**)_Pnode;
}


internal unsafe static ka._Node** bco(ka._Node* _Pnode)
{


return (ka._Node**)((int)_Pnode + 4);
}


internal unsafe static ka._Node** bcp(ka._Node* _Pnode)
{


return (ka._Node**)((int)_Pnode + 8);
}


internal unsafe static ka* bcq(ka* @this,iq* _Parg,db* _Al)
{


iq _Pred = *_Parg;
return @this;
}


/// <summary>
/// Gets node storage from `bgv`, passing the requested count and a zero second argument.
/// </summary>
internal unsafe static ka._Node* bcr(kn* @this,uint _Count)
{


return bgv(_Count,0);
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bct(io* @this,io* _Right)
{


return (*(int*)@this == *(int*)_Right ? 1 : 0) == 0;
}


internal unsafe static uint bcu(jg* @this)
{


return 76695844;
}


/// <summary>
/// Returns the address 8 bytes into the node, typed as the `Polar_Point_With_Edge_Info` value kept
/// there.
/// </summary>
internal unsafe static VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info* bcv(kd._Node* _Pnode)
{


return (VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info*)((int)_Pnode + 8);
}


/// <summary>
/// Overload of `bbe` that stores a given node address instead of zero.
/// </summary>
internal unsafe static kp* bbe(kp* @this,kd._Node* _Pnode,kc* _Plist)
{


*(int*)@this = (int)_Pnode;
return @this;
}


/// <summary>
/// Returns the 4-byte element count between the first word and the word at offset 8. For example,
/// 0x1000 to 0x1020 is 32 bytes, so the result is 8. `bcy` measures to the word at offset 4
/// instead.
/// </summary>
internal unsafe static uint bcx(ji* @this)
{


return (uint)(*(int*)((int)@this + 8) - *(int*)@this >> 2);
}


internal unsafe static uint bcy(ji* @this)
{


return (uint)(*(int*)((int)@this + 4) - *(int*)@this >> 2);
}


internal unsafe static uint bcz(ji* @this)
{


return 1073741823;
}


/// <summary>
/// Growth rule: add half of the current size, unless that would pass 1073741823, in which case the
/// grown value is 0. The result is never less than `_Count`.
/// </summary>
internal unsafe static uint bda(ji* @this,uint _Count)
{
    // Element count from the first word to the word at offset 8, using the same measure as `bcx`.
    var _Capacity =(uint)(*(int*)((int)@this + 8) - *(int*)@this >> 2);
    var _Half =_Capacity >> 1;
    // The subtraction runs first so the sum is only formed when it stays within the limit, which
    // keeps the `uint` arithmetic from wrapping. With a size of 8, half is 4 and the result is 12.
    // With a size of 1,000,000,000, half is 500,000,000, and 1073741823 − 500,000,000 <
    // 1,000,000,000, so the result is 0.
    var _Grown =1073741823u - _Half < _Capacity ? 0u : _Half + _Capacity;
    // A request of 10 against a grown value of 12 returns 12; a request of 20 returns 20. When the
    // limit gave 0, the request itself is returned.
    return _Grown < _Count ? _Count : _Grown;
}


internal unsafe static ad* bdc(ad* @this,sbyte* _Parg,_Container_base0* _Pstring)
{


*(int*)@this = (int)_Parg;
return @this;
}


internal unsafe static ii* bdd(ii* @this,dx* _Parg,_Container_base0* _Pvector)
{


*(int*)@this = (int)_Parg;
return @this;
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bde(ii* @this,ii* _Right)
{


return *(int*)@this == *(int*)_Right;
}


internal unsafe static kq* bdf(kq* @this,cv* _Parg,_Container_base0* _Pvector)
{


*(int*)@this = (int)_Parg;
return @this;
}


internal unsafe static cv* bdg(kq* @this)
{


return (cv*)*(int*)@this;
}


internal unsafe static kl* bdh(kl* @this,uint* _Parg,_Container_base0* _Pvector)
{


*(int*)@this = (int)_Parg;
return @this;
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bdi(im* @this,im* _Right)
{


return (*(int*)@this == *(int*)_Right ? 1 : 0) == 0;
}


internal unsafe static uint bdk(cx* @this)
{


return 4294967295;
}


internal unsafe static ah* bdl(ah* @this,int _Off)
{


*(int*)@this = *(int*)@this + _Off * 16;
return @this;
}


/// <summary>
/// Frees every node reachable from `_Rootnode` until it reaches a node whose byte at offset 49 is
/// nonzero. That end node is never deleted, and if the root already has the flag set, nothing is
/// freed.
/// </summary>
internal unsafe static void bdm(jb* @this,jv._Node* _Rootnode)
{
    jv._Node* _Pnode =_Rootnode;
    if (*(sbyte*)((int)_Rootnode + 49) == 0)
    {
        do
        {
            // Recursion handles only the subtree at offset 8, and the loop follows the link at
            // offset 0. The call depth therefore grows with the +8 chain, not with the whole tree.
            bdm(@this,*(jv._Node**)((int)_Pnode + 8));
            _Pnode = *(jv._Node**)_Pnode;
            // `_Rootnode` still names the current node here, because it is reassigned only after
            // `delete` has run.
            delete(_Rootnode);
            _Rootnode = _Pnode;
        } while (*(sbyte*)((int)_Pnode + 49) == 0);
    }
}


internal unsafe static kr* bdn(kr* _Result,ip _Parg)
{


return _Result;
}


/// <summary>
/// Same teardown as `bdm` for these nodes, with the end flag at byte 33. For a root R whose +8 and
/// +0 children A and B lead to the end node M: A is freed inside the recursive call, then R, then
/// B; M is left in place.
/// </summary>
internal unsafe static void bdo(jf* @this,ka._Node* _Rootnode)
{
    ka._Node* _Pnode =_Rootnode;
    if (*(sbyte*)((int)_Rootnode + 33) == 0)
    {
        do
        {
            bdo(@this,*(ka._Node**)((int)_Pnode + 8));
            _Pnode = *(ka._Node**)_Pnode;
            delete(_Rootnode);
            _Rootnode = _Pnode;
        } while (*(sbyte*)((int)_Pnode + 33) == 0);
    }
}


internal unsafe static ka._Node** bdq(jf* @this)
{


return (ka._Node**)(*(int*)((int)@this + 4) + 8);
}


internal unsafe static km* bdu(km* _Result,iq _Parg)
{


return _Result;
}


/// <summary>
/// Runs `beb` on the same memory viewed as the other struct type, then returns the original
/// pointer; `bia` and `bhx` follow the same pattern with `bik` and `bih`.
/// </summary>
internal unsafe static io* bcs(io* @this)
{


beb((kb*)@this);
return @this;
}


internal unsafe static uint bdv(jr* @this)
{


return 76695844;
}


internal unsafe static cv* bdw(kf* @this,uint _Count)
{


return bgy(_Count,0);
}


internal unsafe static uint bdx(kf* @this)
{


return 1073741823;
}


internal unsafe static void bdy(ii* @this,ii* _Right)
{
}


internal unsafe static im* bdz(im* @this,uint* _Parg,_Container_base0* _Pvector)
{


*(int*)@this = (int)_Parg;
return @this;
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bea(im* @this,im* _Right)
{


return *(int*)@this == *(int*)_Right;
}


internal unsafe static void bec(im* @this,im* _Right)
{
}


/// <summary>
/// Raises `_X` to the integer power `_Y` by squaring, which takes about log2(|`_Y`|) steps. For
/// 2^5, the exponent bits are 101: `_Ans` becomes 2, `_X` becomes 4 and then 16, `_Ans` becomes 32,
/// and the loop stops.
/// </summary>
internal unsafe static double bed(double _X,int _Y)
{
    // For `int.MinValue` the negation wraps back to `int.MinValue`, but the cast to `uint` still
    // gives the correct magnitude, 2147483648.
    var _Exp =_Y >= 0 ? (uint)_Y : (uint)(-_Y);
    var _Ans =1.0;
    // With `_Y` = 0, the first pass multiplies nothing and the exponent shifts to 0, so the result
    // is 1.0.
    while (true)
    {
        if ((_Exp & 1) != 0)
        {
            _Ans *= _X;
        }
        _Exp >>= 1;
        if (_Exp == 0)
        {
            break;
        }
        _X *= _X;
    }
    // A negative exponent takes the reciprocal of the positive power, so 2^-2 gives 1 / 4 = 0.25.
    var _Ret =_Y < 0 ? 1.0 / _Ans : _Ans;
    return _Ret;
}


/// <summary>
/// Passes `bhh` the value that `biq` returns for this object and `_Val`, together with `false`. It
/// returns the same `_Result` buffer it handed to `bhh`.
/// </summary>
internal unsafe static ks* beg(jb* @this,ks* _Result,VisiLibity.Environment.Shortest_Path_Node* _Val)
{


bhh(@this,_Result,biq((jw*)@this,_Val),false);
return _Result;
}


/// <summary>
/// Copies both 4-byte words of the two-word struct from `_Right`.
/// </summary>
internal unsafe static dx* beh(dx* @this,dx* _Right)
{


*(int*)@this = *(int*)_Right;
*(int*)((int)@this + 4) = *(int*)((int)_Right + 4);
return @this;
}


internal unsafe static dx* bei(dx* @this,int* _Val1,int* _Val2)
{


*(int*)@this = *(int*)_Val1;
*(int*)((int)@this + 4) = *(int*)_Val2;
return @this;
}


/// <summary>
/// Returns a pointer to the larger value. A tie returns `_Left`, and so does any comparison
/// involving NaN, since that comparison is false.
/// </summary>
internal unsafe static double* bek(double* _Left,double* _Right)
{
    return *_Left < *_Right ? _Right : _Left;
}


/// <summary>
/// Same pattern as `beg`: `biv` computes the argument that `bhi` receives, and `_Result` is
/// returned.
/// </summary>
internal unsafe static kt* bel(jf* @this,kt* _Result,Point* _Val)
{


bhi(@this,_Result,biv((jz*)@this,_Val),false);
return _Result;
}


internal unsafe static cq* bem(cq* _Arg)
{
    return _Arg;
}


internal unsafe static Point* ben(Point* _Val)
{
    return _Val;
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool beo(db* @this,db* _Right)
{


return true;
}


/// <summary>
/// Exchanges the two pointer values through a temporary; `bfu` and `bfv` do the same for node
/// pointers and `uint` values.
/// </summary>
internal unsafe static void bep(Point** _Left,Point** _Right)
{
    var _Tmp =*(Point**)_Left;
    *(Point**)_Left = *(Point**)_Right;
    *(Point**)_Right = _Tmp;
}


internal unsafe static cq* beq(cq* _Arg)
{
    return _Arg;
}


internal unsafe static dx* ber(dx* _Val)
{
    return _Val;
}


/// <summary>
/// Copies the two words of `_Src` into `_Pdest` only when `_Pdest` is non-null. `_Done` is set only
/// after the copy, so the `finally` block calls `delete` only if the copy did not finish.
/// </summary>
internal unsafe static void bes(df* _Alval,dx* _Pdest,dx* _Src)
{
    dx* __d_delete0 =_Pdest;bool _Done =false;
    try
    {
        if (_Pdest != null)
        {
            *(dx**)_Pdest = *(dx**)_Src;
            *(int*)((int)_Pdest + 4) = *(int*)((int)_Src + 4);
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,_Pdest);
    }
}


internal unsafe static void bet(df* _Alval,dx* _Pdest,dx* _Src)
{
    dx* __d_delete0 =_Pdest;
    void* __delete_a0 =_Pdest;bool _Done =false;
    try
    {
        if (_Pdest != null)
        {
            *(dx**)_Pdest = *(dx**)_Src;
            *(int*)((int)_Pdest + 4) = *(int*)((int)_Src + 4);
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,__delete_a0);
    }
}


internal unsafe static VisiLibity.Visibility_Polygon.Polar_Edge* beu(VisiLibity.Visibility_Polygon.Polar_Edge* _Arg)
{


return _Arg;
}


internal unsafe static uint* bew(uint* _Val)
{
    return _Val;
}


internal unsafe static uint* bex(uint* _Arg)
{


return _Arg;
}


/// <summary>
/// Same guarded pattern as `bes`, for a single 4-byte word.
/// </summary>
internal unsafe static void bey(dh* _Alval,uint* _Pdest,uint* _Src)
{
    uint* __d_delete0 =_Pdest;bool _Done =false;
    try
    {
        if (_Pdest != null)
        {
            *(uint*)_Pdest = *(uint*)_Src;
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,_Pdest);
    }
}


/// <summary>
/// Rounds the byte span down to whole 4-byte elements and copies them with `memmove`, which allows
/// the ranges to overlap. For 0x100 to 0x10C, 12 bytes (3 elements) are copied and `_Dest` + 12 is
/// returned; an empty range returns `_Dest` unchanged.
/// </summary>
internal unsafe static uint* bez(uint* _First,uint* _Last,uint* _Dest)
{
    var _Val =(uint)((int)((int)_Last - (int)_First >> 2) * 4);
    memmove(_Dest,_First,_Val);
    return (uint*)((int)_Val + (int)_Dest);
}


internal unsafe static uint* bfa(cw* @this,uint* _First,uint* _Last,uint* _Ptr)
{
    var _Val_count =(uint)((int)((int)_Last - (int)_First >> 2) * 4);
    memmove(_Ptr,_First,_Val_count);
    return (uint*)((int)_Val_count + (int)_Ptr);
}


internal unsafe static uint* bfb(cw* @this,uint* _First,uint* _Last,uint* _Ptr)
{
    var _Val_count =(uint)((int)((int)_Last - (int)_First >> 2) * 4);
    memmove(_Ptr,_First,_Val_count);
    return (uint*)((int)_Val_count + (int)_Ptr);
}


internal unsafe static uint* bfc(uint* _Val)
{
    return _Val;
}


internal unsafe static void bfd(dh* _Alval,uint* _Pdest,uint* _Src)
{
    uint* __d_delete0 =_Pdest;bool _Done =false;
    try
    {
        if (_Pdest != null)
        {
            *(uint*)_Pdest = *(uint*)_Src;
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,_Pdest);
    }
}


internal unsafe static void bfe(dh* _Alval,uint* _Pdest,uint* _Src)
{
    uint* __d_delete0 =_Pdest;
    void* __delete_a0 =_Pdest;bool _Done =false;
    try
    {
        if (_Pdest != null)
        {
            *(uint*)_Pdest = *(uint*)_Src;
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,__delete_a0);
    }
}


internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bfg(VisiLibity.Environment.Shortest_Path_Node* _Val)
{
    return _Val;
}


internal unsafe static void bfh(jk* _Alval,VisiLibity.Environment.Shortest_Path_Node* _Pdest)
{
}


internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bfi(VisiLibity.Environment.Shortest_Path_Node* _Val)
{
    return _Val;
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bfn(db* _Left,db* _Right)
{


return false;
}


/// <summary>
/// Copies 8-byte elements front to back and returns the address just past the last one written.
/// Because it runs forward, a destination that starts inside the source after `_First` would
/// overwrite elements before they are read.
/// </summary>
internal unsafe static dx* bfo(dx* _First,dx* _Last,dx* _Dest)
{
    for (dx* _First1 =_First;_First1 != _Last;_First1 = (dx*)((int)_First1 + 8))
    {
        *(int*)_Dest = *(int*)_First1;
        *(int*)((int)_Dest + 4) = *(int*)((int)_First1 + 4);
        _Dest = (dx*)((int)_Dest + 8);
    }
    return _Dest;
}


internal unsafe static void bfp(uint* _First,uint* _Last,dh* _Al)
{
}


internal unsafe static void bfs(ko* _Alval,kd._Node* _Pdest)
{
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bft(jr* @this,jr* _Right)
{


return true;
}


internal unsafe static void bfu(kd._Node** _Left,kd._Node** _Right)
{
    var _Tmp =*(kd._Node**)_Left;
    *(kd._Node**)_Left = *(kd._Node**)_Right;
    *(kd._Node**)_Right = _Tmp;
}


internal unsafe static void bfv(uint* _Left,uint* _Right)
{
    var _Tmp =*(uint*)_Left;
    *(uint*)_Left = *(uint*)_Right;
    *(uint*)_Right = _Tmp;
}


internal unsafe static cv* bfw(cv* _Val)
{
    return _Val;
}


internal unsafe static void bfz(kf* _Alval,cv* _Pdest)
{
}


/// <summary>
/// Forwards to `bln`, with the allocator found 12 bytes into this object and a non-scalar tag that
/// picks the element-by-element path; `bgi` and `bgw` do the same through `blp` and `blr`.
/// </summary>
internal unsafe static dx* bga(cs* @this,dx* _First,dx* _Last,dx* _Ptr)
{
    _Nonscalar_ptr_iterator_tag _Cat =default(_Nonscalar_ptr_iterator_tag);
    return bln(_First,_Last,_Ptr,(df*)((int)@this + 12),0,_Cat);
}


internal unsafe static void bgb(kh* _Alval,dz._Node* _Pdest)
{
}


internal unsafe static kh* bgc(kh* @this,jk* _Al)
{
    return @this;
}


internal unsafe static void bge(kj* _Alval,ee._Node* _Pdest)
{
}


internal unsafe static kj* bgf(kj* @this,jo* _Al)
{
    return @this;
}


internal unsafe static uint* bgh(uint* _First,uint* _Last,uint* _Dest)
{
    var _Val =(uint)((int)((int)_Last - (int)_First >> 2) * 4);
    memmove(_Dest,_First,_Val);
    return (uint*)((int)_Val + (int)_Dest);
}


internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bgi(jd* @this,VisiLibity.Environment.Shortest_Path_Node* _First,VisiLibity.Environment.Shortest_Path_Node* _Last,VisiLibity.Environment.Shortest_Path_Node* _Ptr)
{
    _Nonscalar_ptr_iterator_tag _Cat =default(_Nonscalar_ptr_iterator_tag);
    return blp(_First,_Last,_Ptr,(jk*)((int)@this + 12),0,_Cat);
}


internal unsafe static void bgj(VisiLibity.Environment.Shortest_Path_Node* _First,VisiLibity.Environment.Shortest_Path_Node* _Last,jk* _Al)
{
}


/// <summary>
/// Hands the position and value to `bjx` and returns the caller's `_Result`.
/// </summary>
internal unsafe static jh* bgk(jg* @this,jh* _Result,ik _Where,VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info* _Val)
{
    bjx(@this,_Result,_Where,_Val);
    return _Result;
}


internal unsafe static VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info* bgl(VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info* _Val)
{
    return _Val;
}


internal unsafe static ko* bgn(ko* @this,jr* _Al)
{
    return @this;
}


internal unsafe static void bgp(cv* _First,cv* _Last,kf* _Al)
{
}


internal unsafe static jx* bgs(jx* @this,jk* _Al)
{
    return @this;
}


internal unsafe static kn* bgu(kn* @this,db* _Al)
{
    return @this;
}


internal unsafe static cv* bgw(ji* @this,cv* _First,cv* _Last,cv* _Ptr)
{
    _Nonscalar_ptr_iterator_tag _Cat =default(_Nonscalar_ptr_iterator_tag);
    return blr(_First,_Last,_Ptr,(kf*)((int)@this + 12),0,_Cat);
}


/// <summary>
/// Same guarded two-word copy as `bes`, except the `delete` in `finally` receives the second saved
/// pointer.
/// </summary>
internal unsafe static void bgz(df* @this,dx* _Ptr,dx* _Val)
{
    dx* __d_delete0 =_Ptr;
    void* __delete_a0 =_Ptr;bool _Done =false;
    try
    {
        if (_Ptr != null)
        {
            *(dx**)_Ptr = *(dx**)_Val;
            *(int*)((int)_Ptr + 4) = *(int*)((int)_Val + 4);
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,__delete_a0);
    }
}


internal unsafe static void bhb(jk* @this,VisiLibity.Environment.Shortest_Path_Node* _Ptr)
{
}


internal unsafe static void bhc(kh* @this,dz._Node* _Ptr)
{
}


internal unsafe static void bhe(kj* @this,ee._Node* _Ptr)
{
}


internal unsafe static ee._Node* bhf(kk* @this)
{
    return (ee._Node*)*(int*)@this;
}


internal unsafe static void bhg(dh* @this,uint* _Ptr,uint* _Val)
{
    uint* __d_delete0 =_Ptr;
    void* __delete_a0 =_Ptr;bool _Done =false;
    try
    {
        if (_Ptr != null)
        {
            *(uint*)_Ptr = *(uint*)_Val;
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,__delete_a0);
    }
}


internal unsafe static void btt(dh* @this,uint* _Ptr,uint* _Val)
{
    uint* __d_delete0 =_Ptr;bool _Done =false;
    try
    {
        if (_Ptr != null)
        {
            *(uint*)_Ptr = *(uint*)_Val;
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,_Ptr);
    }
}


/// <summary>
/// Distance between two held addresses in 16-byte elements, for example 0x1040 − 0x1000 = 64 → 4.
/// The arithmetic shift keeps a negative distance negative, so −64 gives −4.
/// </summary>
internal unsafe static int avl(dp* @this,ah* _Right)
{


return *(int*)@this - *(int*)_Right >> 4;
}


internal unsafe static void bhk(ko* @this,kd._Node* _Ptr)
{
}


internal unsafe static void bhm(kf* @this,cv* _Ptr)
{
}


/// <summary>
/// Steps the held address back by one 4-byte element.
/// </summary>
internal unsafe static il* bhn(il* @this)
{
    *(int*)@this += -4;
    return @this;
}


/// <summary>
/// Distance in 4-byte elements between the two held addresses, the inverse of the 4-byte stepping
/// in `bhn` and `bib`.
/// </summary>
internal unsafe static int bho(il* @this,kq* _Right)
{


return *(int*)@this - *(int*)_Right >> 2;
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bhp(kq* @this,kq* _Right)
{


return (*(int*)@this == *(int*)_Right ? 1 : 0) == 0;
}


internal unsafe static uint bhq(iy* @this)
{


return 44739242;
}


internal unsafe static int bhr(ah* @this,ah* _Right)
{


return *(int*)@this - *(int*)_Right >> 4;
}


/// <summary>
/// Returns the address 16 bytes into the node, typed as the `Shortest_Path_Node` value kept there.
/// The end-of-tree flag that `bdm` checks sits at offset 49 of the same node.
/// </summary>
internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bht(jv._Node* _Pnode)
{


return (VisiLibity.Environment.Shortest_Path_Node*)((int)_Pnode + 16);
}


internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bhu(VisiLibity.Environment.Shortest_Path_Node* _Val)
{
    return _Val;
}


/// <summary>
/// The ordering comes entirely from `akp`, applied to the two values in the given order.
/// </summary>
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bhv(ip* @this,VisiLibity.Environment.Shortest_Path_Node* _Left,VisiLibity.Environment.Shortest_Path_Node* _Right)
{


return akp(_Left,_Right);
}


internal unsafe static ho* bhx(ho* @this)
{
    bih((jc*)@this);
    return @this;
}


internal unsafe static io* bia(io* @this)
{
    bik((kb*)@this);
    return @this;
}


internal unsafe static kq* bib(kq* @this)
{
    *(int*)@this += -4;
    return @this;
}


internal unsafe static int bic(kq* @this,kq* _Right)
{


return *(int*)@this - *(int*)_Right >> 2;
}


[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
internal unsafe static bool bid(kq* @this,kq* _Right)
{


return *(int*)@this == *(int*)_Right;
}


internal unsafe static uint bie(jo* @this)
{


return 44739242;
}


internal unsafe static uint bif(jb* @this)
{


return 134217727;
}


internal unsafe static uint bii(jf* @this)
{


return 268435455;
}


internal unsafe static void bil(kq* @this,kq* _Right)
{
}


internal unsafe static random_access_iterator_tag* bin(random_access_iterator_tag* _Result,dp* _Right)
{


return _Result;
}


internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bip(VisiLibity.Environment.Shortest_Path_Node* _Arg)
{
    return _Arg;
}


/// <summary>
/// Fills the two words of the pair from the two given values, first and second.
/// </summary>
internal unsafe static ja* bir(ja* @this,uint* _Val1,uint* _Val2)
{


*(uint**)@this = *(uint**)_Val1;
*(int*)((int)@this + 4) = *(int*)_Val2;
return @this;
}


internal unsafe static int* bis(int* _Arg)
{
    return _Arg;
}


internal unsafe static ja* bit(ja* @this,int* _Val1,int* _Val2)
{


*(int*)@this = *(int*)_Val1;
*(int*)((int)@this + 4) = *(int*)_Val2;
return @this;
}


internal unsafe static Point** biw(Point** _Arg)
{
    return _Arg;
}


internal unsafe static dx* bix(dx* _Arg)
{
    return _Arg;
}


internal unsafe static void biy(df* @this,dx* _Ptr,dx* _Val)
{
    dx* __d_delete0 =_Ptr;bool _Done =false;
    try
    {
        if (_Ptr != null)
        {
            *(dx**)_Ptr = *(dx**)_Val;
            *(int*)((int)_Ptr + 4) = *(int*)((int)_Val + 4);
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,_Ptr);
    }
}


internal unsafe static dx* biz(dx* _Arg)
{
    return _Arg;
}


/// <summary>
/// Returns an empty tag value; its type is what selects the tagged `bez` overload below.
/// </summary>
internal unsafe static _Scalar_ptr_iterator_tag bjb(uint* _First1,uint* _First2)
{
    _Scalar_ptr_iterator_tag _Ans =default(_Scalar_ptr_iterator_tag);
    return _Ans;
}


internal unsafe static uint* bez(uint* _First,uint* _Last,uint* _Dest,_Scalar_ptr_iterator_tag __unnamed003)
{
    var _Val =(uint)((int)((int)_Last - (int)_First >> 2) * 4);
    memmove(_Dest,_First,_Val);
    return (uint*)((int)_Val + (int)_Dest);
}


internal unsafe static uint* bjc(uint* _First,uint* _Last,uint* _Dest,dh* _Al)
{
    var _Val =(uint)((int)((int)_Last - (int)_First >> 2) * 4);
    memmove(_Dest,_First,_Val);
    return (uint*)((int)_Val + (int)_Dest);
}


internal unsafe static uint* bjd(uint* _First,uint* _Last,uint* _Dest,dh* _Al)
{
    var _Val =(uint)((int)((int)_Last - (int)_First >> 2) * 4);
    memmove(_Dest,_First,_Val);
    return (uint*)((int)_Val + (int)_Dest);
}


internal unsafe static uint* bje(uint* _Arg)
{
    return _Arg;
}


internal unsafe static void bjf(dh* @this,uint* _Ptr,uint* _Val)
{
    uint* __d_delete0 =_Ptr;bool _Done =false;
    try
    {
        if (_Ptr != null)
        {
            *(uint*)_Ptr = *(uint*)_Val;
        }
        _Done = true;
    }

    finally
    {
        if (!_Done)
        delete(__d_delete0,_Ptr);
    }
}


internal unsafe static uint* bjg(uint* _Arg)
{
    return _Arg;
}


internal unsafe static VisiLibity.Environment.Shortest_Path_Node* bji(VisiLibity.Environment.Shortest_Path_Node* _Arg)
{
    return _Arg;
}


/// <summary>
/// Takes the iterator struct by value and returns the address held in its first word.
/// </summary>
internal unsafe static int* bjk(il _Iter)
{


return (int*)*(int*)&_Iter;
}


internal unsafe static cv* bjl(il _Iter)
{


return (cv*)*(int*)&_Iter;
}


/// <summary>
/// Tagged overload of `bfo` with the same forward 8-byte copy and the same return value.
/// </summary>
internal unsafe static dx* bfo(dx* _First,dx* _Last,dx* _Dest,_Nonscalar_ptr_iterator_tag __unnamed003)
{
    for (dx* _First1 =_First;_First1 != _Last;_First1 = (dx*)((int)_First1 + 8))
    {
        *(int*)_Dest = *(int*)_First1;
        *(int*)((int)_Dest + 4) = *(int*)((int)_First1 + 4);
        _Dest = (dx*)((int)_Dest + 8);
    }
    return _Dest;
}
}
