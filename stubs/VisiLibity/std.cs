// Stub: small working replacement for std::vector<VisiLibity::Polygon> as NavigationMeshToolbox
// calls it (the decompiled type name is std.es). Holds owned Polygon pointers in unmanaged memory;
// an element keeps its address while the vector grows. Not the C++ standard library.
using System;
using System.Runtime.InteropServices;
using VisiLibity;

namespace std
{
    /// <summary>
    /// Pointers to elements stay valid as the vector grows here. std::vector instead moves its
    /// elements when it reallocates.
    /// </summary>
    public unsafe struct es
    {
        private Polygon** items_;
        private int count_, capacity_;

        public static es* create()
        {
            es* v = (es*)Marshal.AllocHGlobal(sizeof(es));
            *v = new es();
            return v;
        }

        /// <summary>frees the vector and every polygon in it</summary>
        public static void delete(es* v)
        {
            if (v == null) return;
            v->clear();
            if (v->items_ != null) Marshal.FreeHGlobal((IntPtr)v->items_);
            Marshal.FreeHGlobal((IntPtr)v);
        }

        public uint size() { return (uint)count_; }

        public Polygon* this[uint i] { get { return items_[i]; } }

        /// <summary>appends the polygon; the vector owns it from now on</summary>
        public void push_back(Polygon* p)
        {
            if (count_ == capacity_)
            {
                capacity_ = Math.Max(4, capacity_ * 2);
                items_ = items_ == null ? (Polygon**)Marshal.AllocHGlobal(capacity_ * sizeof(Polygon*))
                    : (Polygon**)Marshal.ReAllocHGlobal((IntPtr)items_, (IntPtr)(capacity_ * sizeof(Polygon*)));
            }
            items_[count_++] = p;
        }

        public void clear()
        {
            for (int i = 0; i < count_; i++) Polygon.delete(items_[i]);
            count_ = 0;
        }
    }
}
