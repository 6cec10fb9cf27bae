/*
 * Low-level helpers that work on the raw memory layouts of standard-library objects. These are a
 * stream buffer bound to a C FILE handle, vectors, list and tree nodes, strings, and iterators
 * that wrap a single pointer. Most helpers read or write fields at fixed byte offsets, so they all
 * depend on the same layouts. Vectors keep begin at 0, last at 4 and end of storage at 8. The
 * stream buffer keeps its FILE at 84, its conversion facet at 68 and a one-byte putback slot at
 * 72. avp sets the stream buffer up after an open, arm and avo re-run or undo that setup, and arh,
 * avt and avs together move the get area onto the putback slot and back. The vector growth helpers
 * add half the current capacity and cap the result at a per-element-size limit.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Puts _Meta back into the input. It tries three places in turn: stepping back inside the
    /// current get area, the C runtime's ungetc, and finally the one-byte slot at offset 72. It
    /// returns _Meta, or 0 when _Meta is -1, on success, and -1 on failure.
    /// </summary>
    internal unsafe static int arh(std.iz* e, int _Meta)
    {
        // Stepping back is only possible when there is a current position (bqy) and it lies past
        // the area start (bqx).
        if (bqy((std.bz*)e) != null && (nuint)(nint)bqx((std.bz*)e) < (nuint)(nint)bqy((std.bz*)e))
        {
            // A -1 argument means "just back up"; otherwise the byte just before the position must
            // already equal _Meta, so nothing is overwritten.
            if (-1 == _Meta || (byte)*(sbyte*)((nint)bqy((std.bz*)e) - 1) == _Meta)
            {
                brc((std.bz*)e);
                // For _Meta == -1 the result is 0 rather than -1, so the caller sees success
                // instead of end of file.
                return _Meta == -1 ? 0 : _Meta;
            }
        }
        // The FILE handle at offset 84; 0 means no file is attached, and the putback then fails
        // with -1.
        uint num = *(uint*)((nint)e + 84);
        if (num != 0 && -1 != _Meta)
        {
            // ungetc is used only when offset 68 holds no conversion facet, because a facet could
            // make raw file bytes differ from the characters seen by the reader.
            if (*(int*)((nint)e + 68) == 0 && ungetc((byte)_Meta, (_iobuf*)num) != -1)
            {
                return _Meta;
            }
            // Fallback slot inside the object itself. It is refused when the get area already
            // points at it, since a second putback would overwrite the pending byte.
            std.iz* ptr = (std.iz*)((nint)e + 72);
            if ((nint)bqy((std.bz*)e) != (nint)ptr)
            {
                *(sbyte*)ptr = (sbyte)_Meta;
                // avt saves the current get pointers and makes the slot the whole get area, so the
                // next read returns _Meta.
                avt(e);
                return _Meta;
            }
        }
        // -1 signals end of file or failure to the caller.
        return -1;
    }
    /// <summary>
    /// Changes the buffering of the attached FILE through setvbuf. On success it rebinds the stream
    /// buffer's pointers and returns e; with no file, or when setvbuf fails, it returns null.
    /// </summary>
    internal unsafe static std.bz* arm(std.iz* e, sbyte* _Buffer, long _Count)
    {
        std.bz* result = null;
        uint num = *(uint*)((nint)e + 84);
        if (num != 0)
        {
            int type;
            // A null buffer together with a zero count asks for no buffering. In the Microsoft C
            // runtime mode 4 is _IONBF and mode 0 is _IOFBF, full buffering with the caller's
            // buffer.
            if (_Buffer == null && _Count == 0L)
            {
                type = 4;
            }
            else
            {
                type = 0;
            }
            // setvbuf returns 0 on success, and only then is the stream state touched.
            if (setvbuf((_iobuf*)num, _Buffer, type, (uint)_Count) == 0)
            {
                // The FILE's internal buffer has changed, so avp re-aliases the stream buffer's
                // pointers to it, again marked as opened.
                avp(e, (_iobuf*)(*(int*)((nint)e + 84)), std.iz._Initfl._Openfl);
                result = (std.bz*)e;
            }
        }
        return result;
    }
    /// <summary>
    /// Takes the conversion facet from the new locale and stores it at offset 68, or clears offset
    /// 68 when bqb reports true for the facet.
    /// </summary>
    internal unsafe static void aro(std.iz* e, std.locale* _Loc)
    {
        std.bx* num = bff(_Loc);
        // With offset 68 cleared, later calls such as arh treat the buffer as having no facet and
        // may use ungetc directly.
        if (bqb((std.codecvt_base*)num))
        {
            *(int*)((nint)e + 68) = 0;
            return;
        }
        *(int*)((nint)e + 68) = (int)num;
        // The pointers are reset only when a facet is kept, so buffered bytes are not reused under
        // a different conversion.
        brn((std.bz*)e);
    }
    internal unsafe static std.dx* anu(std.dx* e)
    {
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        return e;
    }
    /// <summary>
    /// Copy assignment of a two-word object, word by word; it returns e so calls can chain.
    /// </summary>
    [SpecialName]
    internal unsafe static std.ja* ars(std.ja* e, std.ja* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
        return e;
    }
    /// <summary>
    /// Stores the pointer at offset 4, the head node, into i.
    /// </summary>
    internal unsafe static std.ho* arw(std.jb* e, std.ho* i)
    {
        *(int*)i = *(int*)((nint)e + 4);
        return i;
    }
    /// <summary>
    /// Reports empty when the element count at offset 8 is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool arx(std.jb* e)
    {
        return *(int*)((nint)e + 8) == 0;
    }
    /// <summary>
    /// The stored value lives 16 bytes into the node, after its link fields.
    /// </summary>
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* arz(std.ho* e)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)(*(int*)e + 16);
    }
    /// <summary>
    /// Inequality test: the result is true only when the two held pointers differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool asb(std.ho* e, std.ho* _Right)
    {
        byte b;
        if (*(int*)e != *(int*)_Right)
        {
            b = 0;
        }
        else
            b = 1;
        return b == 0;
    }
    /// <summary>
    /// Same node-plus-16 access as arz, for a different iterator type.
    /// </summary>
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* asc(std.jc* e)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)(*(int*)e + 16);
    }
    /// <summary>
    /// Sets up an empty vector with begin, last and end of storage all null.
    /// </summary>
    internal unsafe static std.jd* asd(std.jd* e)
    {
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
        return e;
    }
    /// <summary>
    /// Frees the storage only when begin is non-null. The 8-byte write then clears begin and last
    /// at once, and capacity is cleared after it, leaving a valid empty vector.
    /// </summary>
    internal unsafe static void ase(std.jd* e)
    {
        if (*(int*)e != 0)
        {
            bpr((std._Container_base0*)e);
            delete((void*)(*(int*)e));
        }
        *(long*)e = 0L;
        *(int*)((nint)e + 8) = 0;
    }
    internal unsafe static std.je* asf(std.jd* e, std.je* i)
    {
        *(int*)i = *(int*)e;
        return i;
    }
    internal unsafe static std.je* asg(std.jd* e, std.je* i)
    {
        *(int*)i = *(int*)((nint)e + 4);
        return i;
    }
    /// <summary>
    /// Element count: the byte distance from begin to last, shifted right by 5 for 32-byte
    /// elements. For example, 96 bytes gives 3.
    /// </summary>
    internal unsafe static uint ash(std.jd* e)
    {
        return (uint)(*(int*)((nint)e + 4) - *(int*)e >> 5);
    }
    /// <summary>
    /// Iterator dereference: the held pointer is the element itself.
    /// </summary>
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* ask(std.je* e)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)(*(uint*)e);
    }
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* asl(std.je* e)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)(*(uint*)e);
    }
    /// <summary>
    /// Inequality of two iterators, by held pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool asn(std.ij* e, std.ij* _Right)
    {
        byte b;
        if (*(int*)e != *(int*)_Right)
        {
            b = 0;
        }
        else
            b = 1;
        return b == 0;
    }
    /// <summary>
    /// Iterator taken from offset 4, the head node.
    /// </summary>
    internal unsafe static std.io* asq(std.jf* e, std.io* i)
    {
        *(int*)i = *(int*)((nint)e + 4);
        return i;
    }
    /// <summary>
    /// Equality of two iterators, by held pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ass(std.io* e, std.io* _Right)
    {
        byte b;
        if (*(int*)e == *(int*)_Right)
        {
            b = 1;
        }
        else
            b = 0;
        return b != 0;
    }
    internal unsafe static std.jh* asw(std.jg* e, std.jh* i)
    {
        *(int*)i = *(int*)e;
        return i;
    }
    /// <summary>
    /// Reports empty when the count at offset 4 is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool asx(std.jg* e)
    {
        return *(int*)((nint)e + 4) == 0;
    }
    /// <summary>
    /// Iterator that points at nothing.
    /// </summary>
    internal unsafe static std.jh* atc(std.jh* e)
    {
        *(int*)e = 0;
        return e;
    }
    /// <summary>
    /// The value sits 8 bytes into this list node, after its two link words.
    /// </summary>
    internal unsafe static VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info* atd(std.jh* e)
    {
        return (VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info*)(*(int*)e + 8);
    }
    /// <summary>
    /// Inequality, by held node pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool atf(std.ik* e, std.ik* _Right)
    {
        byte b;
        if (*(int*)e != *(int*)_Right)
        {
            b = 0;
        }
        else
            b = 1;
        return b == 0;
    }
    /// <summary>
    /// Empty when begin equals last.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ath(std.iw* e)
    {
        return *(int*)e == *(int*)((nint)e + 4);
    }
    /// <summary>
    /// Returns begin, the first element.
    /// </summary>
    internal unsafe static std.cv* ati(std.iw* e)
    {
        return (std.cv*)(*(int*)e);
    }
    /// <summary>
    /// Releases the storage like ase, then leaves all three pointers null.
    /// </summary>
    internal unsafe static void atl(std.ji* e)
    {
        if (*(uint*)e != 0)
        {
            bpr((std._Container_base0*)e);
            delete((void*)(*(int*)e));
        }
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
    }
    /// <summary>
    /// String constructor. Capacity 15 with size 0 and a leading terminator gives the inline
    /// (small) form; ayj then fills it with _Count copies of _Ch.
    /// </summary>
    internal unsafe static std.bi* apm(std.bi* e, uint _Count, sbyte _Ch)
    {
        *(int*)((nint)e + 20) = 15;
        *(int*)((nint)e + 16) = 0;
        *(sbyte*)e = 0;
        ayj(e, _Count, _Ch);
        return e;
    }
    /// <summary>
    /// Finds where the characters live. A capacity of 16 or more at offset 20 means heap text whose
    /// pointer is stored at offset 0; otherwise the text is inline at e. For example, a fresh
    /// string with capacity 15 gives e itself.
    /// </summary>
    internal unsafe static std.dj* atr(std.bi* e, std.dj* i)
    {
        sbyte* ptr;
        if ((uint)(*(int*)((nint)e + 20)) >= 16)
        {
            ptr = *(sbyte**)e;
        }
        else
            ptr = (sbyte*)e;
        *(int*)i = (int)ptr;
        return i;
    }
    /// <summary>
    /// The allocator holds no state, so there is nothing to copy and e is returned as-is.
    /// </summary>
    internal unsafe static std.dk* atu(std.dk* e, std.cx* _Al)
    {
        return e;
    }
    internal unsafe static void atv(std.dk* e)
    {
    }
    internal unsafe static std.cx* yt(std.cx* e)
    {
        return e;
    }
    /// <summary>
    /// Move assignment; all the work is in atw, and e is returned for chaining.
    /// </summary>
    internal unsafe static std.cq* btb(std.cq* e, std.cq* _Right)
    {
        atw(e, _Right);
        return e;
    }
    /// <summary>
    /// Moves _Right's storage into e and leaves _Right empty.
    /// </summary>
    internal unsafe static void atw(std.cq* e, std.cq* _Right)
    {
        // The self-move guard matters: without it, freeing e would free _Right's block before it
        // is taken over.
        if (e != _Right)
        {
            if (*(uint*)e != 0)
            {
                bpr((std._Container_base0*)e);
                delete((void*)(*(int*)e));
            }
            *(int*)e = 0;
            *(int*)((nint)e + 4) = 0;
            *(int*)((nint)e + 8) = 0;
            // bpy runs before the pointer transfer. The source triple is zeroed afterwards, so the
            // source's destructor cannot free the block that e now owns.
            bpy((std._Container_base0*)e, (std._Container_base0*)_Right);
            *(int*)e = *(int*)_Right;
            *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
            *(int*)((nint)e + 8) = *(int*)((nint)_Right + 8);
            *(int*)_Right = 0;
            *(int*)((nint)_Right + 4) = 0;
            *(int*)((nint)_Right + 8) = 0;
        }
    }
    /// <summary>
    /// Empty when begin equals last.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool atx(std.cq* e)
    {
        return *(int*)e == *(int*)((nint)e + 4);
    }
    /// <summary>
    /// begin iterator; atz below yields the last pointer, which is the end iterator.
    /// </summary>
    internal unsafe static std.ju* aty(std.cs* e, std.ju* i)
    {
        *(int*)i = *(int*)e;
        return i;
    }
    internal unsafe static std.ju* atz(std.cs* e, std.ju* i)
    {
        *(int*)i = *(int*)((nint)e + 4);
        return i;
    }
    /// <summary>
    /// True only when _Ptr lies in [begin, last), the constructed elements; a pointer in spare
    /// capacity beyond last gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool aub(std.cs* e, std.dx* _Ptr)
    {
        int num;
        if ((nuint)(nint)_Ptr < (uint)(*(int*)((nint)e + 4)) && (uint)(*(int*)e) <= (nuint)(nint)_Ptr)
        {
            num = 1;
        }
        else
            num = 0;
        return num != 0;
    }
    internal unsafe static void aud(std.cs* e, std.dx* i, std.dx* j)
    {
    }
    /// <summary>
    /// Frees the head node stored at offset 0.
    /// </summary>
    internal unsafe static void auh(std.dy* e)
    {
        delete((void*)(*(int*)e));
    }
    /// <summary>
    /// The node's first word serves as its next link.
    /// </summary>
    internal unsafe static std.dz._Node** aui(std.dz._Node* _Pnode)
    {
        return (std.dz._Node**)_Pnode;
    }
    internal unsafe static std.jk* auj(std.jk* e)
    {
        return e;
    }
    [SpecialName]
    internal unsafe static std.jk* auj(std.jk* e, std.jk* i)
    {
        return e;
    }
    /// <summary>
    /// Wraps the node pointer in an iterator; the list argument is not stored.
    /// </summary>
    internal unsafe static std.ct* aqd(std.ct* e, std.dz._Node* _Pnode, std.dy* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    internal unsafe static std.dt* auk(std.dt* e)
    {
        *(int*)e = 0;
        return e;
    }
    /// <summary>
    /// The value sits 8 bytes after the start of this list node.
    /// </summary>
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* aul(std.dt* e)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)(*(int*)e + 8);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool aun(std.dt* e, std.dt* _Right)
    {
        return *(int*)e == *(int*)_Right;
    }
    /// <summary>
    /// Frees the head node stored at offset 0.
    /// </summary>
    internal unsafe static void auq(std.ed* e)
    {
        delete((void*)(*(int*)e));
    }
    internal unsafe static std.ee._Node** aur(std.ee._Node* _Pnode)
    {
        return (std.ee._Node**)_Pnode;
    }
    internal unsafe static std.jo* aus(std.jo* e)
    {
        return e;
    }
    [SpecialName]
    internal unsafe static std.jo* aus(std.jo* e, std.jo* i)
    {
        return e;
    }
    internal unsafe static std.cv* aqo(std.cv* e, std.ee._Node* _Pnode, std.ed* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    /// <summary>
    /// Reads the Polar_Edge value 8 bytes into the node.
    /// </summary>
    internal unsafe static VisiLibity.Visibility_Polygon.Polar_Edge* aut(std.cv* e)
    {
        return (VisiLibity.Visibility_Polygon.Polar_Edge*)(*(int*)e + 8);
    }
    internal unsafe static std.ec* auu(std.ec* e)
    {
        *(int*)e = 0;
        return e;
    }
    /// <summary>
    /// Capacity in 4-byte elements, from begin to end of storage. For example, 0x1000 to 0x1010
    /// gives 4.
    /// </summary>
    internal unsafe static uint auv(std.cw* e)
    {
        return (uint)(*(int*)((nint)e + 8) - *(int*)e >> 2);
    }
    /// <summary>
    /// Size in 4-byte elements, from begin to last.
    /// </summary>
    internal unsafe static uint auw(std.cw* e)
    {
        return (uint)(*(int*)((nint)e + 4) - *(int*)e >> 2);
    }
    /// <summary>
    /// Fixed element limit. Multiplied by the 4-byte element size, 1073741823 × 4 = 4294967292,
    /// which still fits in 32 bits.
    /// </summary>
    internal unsafe static uint aux(std.cw* e)
    {
        return 1073741823u;
    }
    internal unsafe static void ava(std.cw* e, uint* _First, uint* _Last)
    {
    }
    /// <summary>
    /// True only when _Ptr falls within [begin, last).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool avb(std.cw* e, uint* _Ptr)
    {
        int num;
        if ((nuint)(nint)_Ptr < (uint)(*(int*)((nint)e + 4)) && (uint)(*(int*)e) <= (nuint)(nint)_Ptr)
        {
            num = 1;
        }
        else
            num = 0;
        return num != 0;
    }
    /// <summary>
    /// Frees the storage when present, then nulls begin, last and capacity.
    /// </summary>
    internal unsafe static void avd(std.cw* e)
    {
        if (*(uint*)e != 0)
        {
            bpr((std._Container_base0*)e);
            delete((void*)(*(int*)e));
        }
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
    }
    internal unsafe static void avf(std.cw* e, uint* i, uint* j)
    {
    }
    /// <summary>
    /// Empty vector triple; the allocator argument carries no state.
    /// </summary>
    internal unsafe static std.dv* avg(std.dv* e, std.dh* _Al)
    {
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
        return e;
    }
    internal unsafe static void avh(std.dv* e)
    {
    }
    internal unsafe static std.dh* zw(std.dh* e)
    {
        return e;
    }
    /// <summary>
    /// Frees the block; the element count is not needed to release it.
    /// </summary>
    internal unsafe static void avi(std.dh* e, uint* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }
    /// <summary>
    /// Allocation is delegated to bfq with the requested count.
    /// </summary>
    internal unsafe static uint* avj(std.dh* e, uint _Count)
    {
        return bfq(_Count, 0);
    }
    /// <summary>
    /// Dereference: the held pointer is the Point itself.
    /// </summary>
    internal unsafe static VisiLibity.Point* avk(std.dp* e)
    {
        return (VisiLibity.Point*)(*(uint*)e);
    }
    /// <summary>
    /// Closes the attached file and resets the stream buffer. It returns e on success, and null
    /// when no file is attached or when any closing step fails.
    /// </summary>
    internal unsafe static std.iz* avo(std.iz* e)
    {
        std.iz* result = e;
        // With no FILE attached there is nothing to close, so the result is null, but the state
        // below is still reset.
        if (*(uint*)((nint)e + 84) != 0)
        {
            // avq's result only marks failure. fclose still runs afterwards, so the file is closed
            // even when that step fails.
            if (!avq(e))
            {
                result = null;
            }
            // A nonzero fclose result also makes the call report null.
            if (fclose((_iobuf*)(*(int*)((nint)e + 84))) != 0)
            {
                result = null;
            }
        }
        else
        {
            result = null;
        }
        *(sbyte*)((nint)e + 80) = 0;
        *(sbyte*)((nint)e + 73) = 0;
        // Resets the buffer pointers before the FILE handle is cleared, so no pointer is left
        // aiming into the FILE's freed buffer.
        brn((std.bz*)e);
        *(int*)((nint)e + 84) = 0;
        *(int*)((nint)e + 76) = to;
        *(int*)((nint)e + 68) = 0;
        return result;
    }
    /// <summary>
    /// Binds the stream buffer to _File. It sets the flag at 80 only for _Openfl, resets the
    /// pointers, aliases them to the FILE's own buffer fields, and clears the facet.
    /// </summary>
    internal unsafe static void avp(std.iz* e, _iobuf* _File, std.iz._Initfl _Which)
    {
        int num;
        // Only a buffer opened through _Openfl gets flag 80 set to 1; any other initializer leaves
        // it 0.
        if (_Which == std.iz._Initfl._Openfl)
        {
            num = 1;
        }
        else
            num = 0;
        *(sbyte*)((nint)e + 80) = (sbyte)num;
        *(sbyte*)((nint)e + 73) = 0;
        brn((std.bz*)e);
        // With a null file the pointers stay reset and offset 84 becomes 0, so later calls behave
        // as if no file were attached.
        if (_File != null)
        {
            sbyte** ptr = (sbyte**)((nint)_File + 8);
            _iobuf* b = (_iobuf*)((nint)_File + 4);
            // The FILE's fields at offsets 0, 4 and 8 are passed for both the get and put sides.
            // Reading and writing through the stream buffer therefore move the FILE's own pointer
            // and count directly.
            brn((std.bz*)e, (sbyte**)ptr, (sbyte**)_File, (int*)b, (sbyte**)ptr, (sbyte**)_File, (int*)b);
        }
        *(int*)((nint)e + 84) = (int)_File;
        *(int*)((nint)e + 76) = to;
        *(int*)((nint)e + 68) = 0;
    }
    /// <summary>
    /// Same facet logic as aro, but the facet is given directly instead of being taken from a
    /// locale.
    /// </summary>
    internal unsafe static void avr(std.iz* e, std.bx* _Newpcvt)
    {
        if (bqb((std.codecvt_base*)_Newpcvt))
        {
            *(int*)((nint)e + 68) = 0;
            return;
        }
        *(int*)((nint)e + 68) = (int)_Newpcvt;
        brn((std.bz*)e);
    }
    /// <summary>
    /// Leaves the putback slot. If the get area currently starts at offset 72, it restores the area
    /// saved by avt from offsets 60 and 64.
    /// </summary>
    internal unsafe static void avs(std.iz* e)
    {
        if ((nint)bqx((std.bz*)e) == (nint)e + 72)
        {
            // The saved end is used as both the current position and the end, so the restored area
            // has no unread bytes before the next refill.
            int num = *(int*)((nint)e + 64);
            brm((std.bz*)e, (sbyte*)(*(int*)((nint)e + 60)), (sbyte*)num, (sbyte*)num);
        }
    }
    /// <summary>
    /// Switches the get area to the one-byte slot at 72 so a put-back byte is read next.
    /// </summary>
    internal unsafe static void avt(std.iz* e)
    {
        std.iz* ptr = (std.iz*)((nint)e + 72);
        // The old pointers are saved only when the area is not already the slot; otherwise a
        // second call would overwrite them with slot addresses and lose the real buffer.
        if ((nint)bqx((std.bz*)e) != (nint)ptr)
        {
            *(int*)((nint)e + 60) = (int)bqx((std.bz*)e);
            *(int*)((nint)e + 64) = (int)bra((std.bz*)e);
        }
        // Start and current at 72 with end at 73 give exactly one readable byte.
        brm((std.bz*)e, (sbyte*)ptr, (sbyte*)ptr, (sbyte*)((nint)e + 73));
    }
    internal unsafe static std.ja* ars(std.ja* e)
    {
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        return e;
    }
    /// <summary>
    /// Element count stored at offset 8.
    /// </summary>
    internal unsafe static uint avv(std.jb* e)
    {
        return (uint)(*(int*)((nint)e + 8));
    }
    /// <summary>
    /// The head node pointer at offset 4. avy and avz return addresses of the head's link words at
    /// +8 and +4.
    /// </summary>
    internal unsafe static std.jv._Node** avw(std.jb* e)
    {
        return (std.jv._Node**)(*(uint*)((nint)e + 4));
    }
    internal unsafe static std.jv._Node** avy(std.jb* e)
    {
        return (std.jv._Node**)(*(int*)((nint)e + 4) + 8);
    }
    internal unsafe static std.jv._Node** avz(std.jb* e)
    {
        return (std.jv._Node**)(*(int*)((nint)e + 4) + 4);
    }
    internal unsafe static void awc(std.jw* e)
    {
        delete((void*)(*(int*)((nint)e + 4)));
    }
    /// <summary>
    /// Two one-byte flags follow the 16-byte link header and the 32-byte value: 16 + 32 = 48, and
    /// 49 for the second.
    /// </summary>
    internal unsafe static sbyte* awd(std.jv._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 48);
    }
    internal unsafe static sbyte* awe(std.jv._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 49);
    }
    /// <summary>
    /// Link words of a tree node are at offsets 0, 4 and 8, returned by awf, awg and awh.
    /// </summary>
    internal unsafe static std.jv._Node** awf(std.jv._Node* _Pnode)
    {
        return (std.jv._Node**)_Pnode;
    }
    internal unsafe static std.jv._Node** awg(std.jv._Node* _Pnode)
    {
        return (std.jv._Node**)((nint)_Pnode + 4);
    }
    internal unsafe static std.jv._Node** awh(std.jv._Node* _Pnode)
    {
        return (std.jv._Node**)((nint)_Pnode + 8);
    }
    /// <summary>
    /// The value starts after the 16-byte node header.
    /// </summary>
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* awi(std.jv._Node* _Pnode)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)((nint)_Pnode + 16);
    }
    internal unsafe static void awl(std.jx* e, std.jv._Node* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }
    internal unsafe static std.ho* awm(std.ho* e, std.jv._Node* _Pnode, std.jw* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    /// <summary>
    /// Pre-increment through baa, returning the same iterator.
    /// </summary>
    internal unsafe static std.ho* asa(std.ho* e)
    {
        baa((std.jc*)e);
        return e;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool awn(std.ho* e, std.ho* _Right)
    {
        return *(int*)e == *(int*)_Right;
    }
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* awo(std.jc* e)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)(*(int*)e + 16);
    }
    /// <summary>
    /// Returns the raw node pointer held by the iterator.
    /// </summary>
    internal unsafe static std.jv._Node* awp(std.jc* e)
    {
        return (std.jv._Node*)(*(uint*)e);
    }
    /// <summary>
    /// True only when _Ptr is inside [begin, last).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool awr(std.jd* e, VisiLibity.Environment.Shortest_Path_Node* _Ptr)
    {
        int num;
        if ((nuint)(nint)_Ptr < (uint)(*(int*)((nint)e + 4)) && (uint)(*(int*)e) <= (nuint)(nint)_Ptr)
        {
            num = 1;
        }
        else
            num = 0;
        return num != 0;
    }
    internal unsafe static void awt(std.jd* e)
    {
        if (*(int*)e != 0)
        {
            bpr((std._Container_base0*)e);
            delete((void*)(*(int*)e));
        }
        *(long*)e = 0L;
        *(int*)((nint)e + 8) = 0;
    }
    internal unsafe static void awu(std.jd* e, VisiLibity.Environment.Shortest_Path_Node* i, VisiLibity.Environment.Shortest_Path_Node* j)
    {
    }
    internal unsafe static std.jy* awv(std.jy* e, std.jk* _Al)
    {
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
        return e;
    }
    internal unsafe static void aww(std.jy* e)
    {
    }
    internal unsafe static std.je* awx(std.je* e, VisiLibity.Environment.Shortest_Path_Node* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)e = (int)_Parg;
        return e;
    }
    /// <summary>
    /// Pre-increment: advance by one 32-byte element.
    /// </summary>
    internal unsafe static std.je* asm(std.je* e)
    {
        *(int*)e = *(int*)e + 32;
        return e;
    }
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* awy(std.ij* e)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)(*(uint*)e);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool awz(std.ij* e, std.ij* _Right)
    {
        return *(int*)e == *(int*)_Right;
    }
    /// <summary>
    /// Looks up _Keyval through ban and wraps the resulting node in i.
    /// </summary>
    internal unsafe static std.io* axb(std.jf* e, std.io* i, VisiLibity.Point* _Keyval)
    {
        *(int*)i = (int)ban(e, _Keyval);
        return i;
    }
    internal unsafe static void axd(std.jz* e)
    {
        delete((void*)(*(int*)((nint)e + 4)));
    }
    internal unsafe static VisiLibity.Point* axe(std.ka._Node* _Pnode)
    {
        return (VisiLibity.Point*)((nint)_Pnode + 16);
    }
    /// <summary>
    /// The comparator object is unused; ordering is decided by akv on the two Points.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool axf(std.iq* e, VisiLibity.Point* _Left, VisiLibity.Point* _Right)
    {
        return akv(_Left, _Right);
    }
    internal unsafe static std.io* axg(std.io* e, std.ka._Node* _Pnode, std.jz* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    internal unsafe static std.ka._Node* axh(std.kb* e)
    {
        return (std.ka._Node*)(*(uint*)e);
    }
    /// <summary>
    /// Swaps two lists by exchanging head pointers and sizes; no nodes are copied.
    /// </summary>
    internal unsafe static void axk(std.jg* e, std.jg* _Right)
    {
        // Swapping with itself is skipped.
        if (e != _Right)
        {
            // bpy is applied before the head and size words are exchanged.
            bpy((std._Container_base0*)e, (std._Container_base0*)_Right);
            std.kd._Node* ptr = (std.kd._Node*)(*(int*)e);
            *(int*)e = *(int*)_Right;
            *(int*)_Right = (int)ptr;
            uint num = *(uint*)((nint)e + 4);
            *(int*)((nint)e + 4) = *(int*)((nint)_Right + 4);
            *(int*)((nint)_Right + 4) = (int)num;
        }
    }
    internal unsafe static void axq(std.kc* e)
    {
        delete((void*)(*(int*)e));
    }
    internal unsafe static std.kd._Node** axr(std.kd._Node* _Pnode)
    {
        return (std.kd._Node**)_Pnode;
    }
    internal unsafe static std.jr* axs(std.jr* e)
    {
        return e;
    }
    [SpecialName]
    internal unsafe static std.jr* axs(std.jr* e, std.jr* i)
    {
        return e;
    }
    internal unsafe static std.jh* atc(std.jh* e, std.kd._Node* _Pnode, std.kc* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    /// <summary>
    /// Reads the value 8 bytes into the node.
    /// </summary>
    internal unsafe static VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info* axt(std.jh* e)
    {
        return (VisiLibity.Visibility_Polygon.Polar_Point_With_Edge_Info*)(*(int*)e + 8);
    }
    internal unsafe static std.ik* axu(std.ik* e)
    {
        *(int*)e = 0;
        return e;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool axv(std.ik* e, std.ik* _Right)
    {
        return *(int*)e == *(int*)_Right;
    }
    internal unsafe static std.ji* axw(std.ji* e)
    {
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
        return e;
    }
    internal unsafe static std.il* axx(std.ji* e, std.il* i)
    {
        *(int*)i = *(int*)e;
        return i;
    }
    internal unsafe static std.il* axy(std.ji* e, std.il* i)
    {
        *(int*)i = *(int*)((nint)e + 4);
        return i;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool axz(std.ji* e)
    {
        return *(int*)e == *(int*)((nint)e + 4);
    }
    internal unsafe static std.cv* aya(std.ji* e)
    {
        return (std.cv*)(*(uint*)e);
    }
    /// <summary>
    /// Drops the last 4-byte element by moving last back 4 bytes; an empty vector is left
    /// unchanged, and no destructor runs. For example, last = 0x1008 becomes 0x1004.
    /// </summary>
    internal unsafe static void ayc(std.ji* e)
    {
        uint num = *(uint*)((nint)e + 4);
        // This check keeps last from moving below begin.
        if (*(uint*)e != num)
        {
            *(int*)((nint)e + 4) = (int)num - 4;
        }
    }
    internal unsafe static void ayd(std.ji* e)
    {
        if (*(uint*)e != 0)
        {
            bpr((std._Container_base0*)e);
            delete((void*)(*(int*)e));
        }
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
    }
    internal unsafe static void aye(std.ke* e)
    {
    }
    internal unsafe static sbyte* ayf(std.dj* e)
    {
        return (sbyte*)(*(uint*)e);
    }
    internal unsafe static void ayp(std.cx* e, sbyte* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }
    internal unsafe static std.db* ayq(std.cq* e, std.db* i)
    {
        return i;
    }
    /// <summary>
    /// Capacity in 8-byte elements; ayu gives the size the same way.
    /// </summary>
    internal unsafe static uint ays(std.cs* e)
    {
        return (uint)(*(int*)((nint)e + 8) - *(int*)e >> 3);
    }
    internal unsafe static uint ayu(std.cs* e)
    {
        return (uint)(*(int*)((nint)e + 4) - *(int*)e >> 3);
    }
    /// <summary>
    /// Fixed limit for 8-byte elements: 536870911 × 8 = 4294967288, which fits in 32 bits.
    /// </summary>
    internal unsafe static uint ayv(std.cs* e)
    {
        return 536870911u;
    }
    /// <summary>
    /// Picks a new capacity: the old one grown by half, but at least _Count.
    /// </summary>
    internal unsafe static uint ayw(std.cs* e, uint _Count)
    {
        uint num;
        uint num2 = (uint)(*(int*)((nint)e + 8) - *(int*)e >> 3);
        uint num3 = num2 >> 1;
        // When adding half would pass the limit, the grown value becomes 0 and _Count is used
        // instead. For example, a capacity of 500000000 gives 0, so the result is _Count.
        if (536870911 - num3 < num2)
        {
            num = 0u;
        }
        else
            num = num3 + num2;
        uint num4 = num;
        // Example: capacity 10 grows to 15; a request for 20 returns 20.
        if (num < _Count)
        {
            num4 = _Count;
        }
        return num4;
    }
    internal unsafe static std.dz._Node** azb(std.dz._Node* _Pnode)
    {
        return (std.dz._Node**)((nint)_Pnode + 4);
    }
    internal unsafe static VisiLibity.Environment.Shortest_Path_Node* azc(std.dz._Node* _Pnode)
    {
        return (VisiLibity.Environment.Shortest_Path_Node*)((nint)_Pnode + 8);
    }
    internal unsafe static std.dz* azd(std.dz* e, std.jk* _Al)
    {
        return e;
    }
    internal unsafe static void aze(std.jk* e, VisiLibity.Environment.Shortest_Path_Node* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }
    internal unsafe static void azf(std.kh* e, std.dz._Node* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }
    internal unsafe static std.dz._Node* azg(std.kh* e, uint _Count)
    {
        return bgd(_Count, 0);
    }
    internal unsafe static std.dt* auk(std.dt* e, std.dz._Node* _Pnode, std.dy* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    internal unsafe static std.ki* azi(std.ki* e)
    {
        *(int*)e = 0;
        return e;
    }
    internal unsafe static std.dz._Node* azj(std.ki* e)
    {
        return (std.dz._Node*)(*(uint*)e);
    }
    internal unsafe static std.ee._Node** azl(std.ee._Node* _Pnode)
    {
        return (std.ee._Node**)((nint)_Pnode + 4);
    }
    internal unsafe static std.ee* azm(std.ee* e, std.jo* _Al)
    {
        return e;
    }
    internal unsafe static void azn(std.kj* e, std.ee._Node* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }
    internal unsafe static std.ee._Node* azo(std.kj* e, uint _Count)
    {
        return bgg(_Count, 0);
    }
    internal unsafe static std.ec* auu(std.ec* e, std.ee._Node* _Pnode, std.ed* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    internal unsafe static VisiLibity.Visibility_Polygon.Polar_Edge* azp(std.ec* e)
    {
        return (VisiLibity.Visibility_Polygon.Polar_Edge*)(*(int*)e + 8);
    }
    internal unsafe static std.kk* azr(std.kk* e)
    {
        *(int*)e = 0;
        return e;
    }
    internal unsafe static std.kl* azs(std.cw* e, std.kl* i)
    {
        *(int*)i = *(int*)e;
        return i;
    }
    internal unsafe static std.kl* azt(std.cw* e, std.kl* i)
    {
        *(int*)i = *(int*)((nint)e + 4);
        return i;
    }
    /// <summary>
    /// Same growth rule as ayw for 4-byte elements. For example, capacity 4 with _Count 5 gives 4 +
    /// 2 = 6.
    /// </summary>
    internal unsafe static uint azv(std.cw* e, uint _Count)
    {
        uint num;
        uint num2 = (uint)(*(int*)((nint)e + 8) - *(int*)e >> 2);
        uint num3 = num2 >> 1;
        if (1073741823 - num3 < num2)
        {
            num = 0u;
        }
        else
            num = num3 + num2;
        uint num4 = num;
        if (num < _Count)
        {
            num4 = _Count;
        }
        return num4;
    }
    internal unsafe static uint azw(std.dh* e)
    {
        return 1073741823u;
    }
    /// <summary>
    /// Moves the iterator back by _Off elements of 16 bytes. For example, _Off = 2 subtracts 32,
    /// and a negative _Off moves it forward.
    /// </summary>
    internal unsafe static std.dp* azx(std.dp* e, int _Off)
    {
        *(int*)e += _Off * -16;
        return e;
    }
    internal unsafe static std.jc* azz(std.jc* e, std.jv._Node* _Pnode, std.jw* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    /// <summary>
    /// Capacity in 32-byte elements.
    /// </summary>
    internal unsafe static uint bac(std.jd* e)
    {
        return (uint)(*(int*)((nint)e + 8) - *(int*)e >> 5);
    }
    /// <summary>
    /// Fixed limit for 32-byte elements: 134217727 × 32 = 4294967264, which fits in 32 bits.
    /// </summary>
    internal unsafe static uint bae(std.jd* e)
    {
        return 134217727u;
    }
    internal unsafe static void baf(std.jd* e, VisiLibity.Environment.Shortest_Path_Node* _First, VisiLibity.Environment.Shortest_Path_Node* _Last)
    {
    }
    /// <summary>
    /// Same growth rule as ayw for 32-byte elements: capacity 8 grows to 12 unless _Count is
    /// larger.
    /// </summary>
    internal unsafe static uint bag(std.jd* e, uint _Count)
    {
        uint num;
        uint num2 = (uint)(*(int*)((nint)e + 8) - *(int*)e >> 5);
        uint num3 = num2 >> 1;
        if (134217727 - num3 < num2)
        {
            num = 0u;
        }
        else
            num = num3 + num2;
        uint num4 = num;
        if (num < _Count)
        {
            num4 = _Count;
        }
        return num4;
    }
    internal unsafe static std.ij* bai(std.ij* e, VisiLibity.Environment.Shortest_Path_Node* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)e = (int)_Parg;
        return e;
    }
    /// <summary>
    /// Pre-increment by one 32-byte element.
    /// </summary>
    internal unsafe static std.ij* baj(std.ij* e)
    {
        *(int*)e = *(int*)e + 32;
        return e;
    }
    internal unsafe static void bak(std.ij* e, std.ij* i)
    {
    }
    /// <summary>
    /// The Point value starts 16 bytes into the node.
    /// </summary>
    internal unsafe static VisiLibity.Point* bap(std.ka._Node* _Pnode)
    {
        return (VisiLibity.Point*)((nint)_Pnode + 16);
    }
    internal unsafe static VisiLibity.Point* baq(VisiLibity.Point* _Val)
    {
        return _Val;
    }
    internal unsafe static void bar(std.kn* e, std.ka._Node* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }
    internal unsafe static std.kb* bas(std.kb* e, std.ka._Node* _Pnode, std.jz* _Plist)
    {
        *(int*)e = (int)_Pnode;
        return e;
    }
    /// <summary>
    /// Splices the given range of _Right into e by forwarding every argument unchanged to axn.
    /// </summary>
    internal unsafe static void bav(std.jg* e, std.ik _Where, std.jg* _Right, std.ik _First, std.ik _Last, uint _Count)
    {
        axn(e, _Where, _Right, _First, _Last, _Count);
    }
}
