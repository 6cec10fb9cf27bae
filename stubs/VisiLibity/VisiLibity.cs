// Stub: small working replacement for the few members of VisiLibity (a C++ library for planar
// visibility computations, used natively by the original C++/CLI build) that Squad_Manager's
// NavigationMeshToolbox calls: Point, Polygon, Line_Segment, point in polygon, vertex access and
// segment intersection. Written from the callers; the values live in unmanaged memory so that the
// toolbox can keep pointers to them as the original did. Not the VisiLibity library itself.
using System;
using System.Runtime.InteropServices;

namespace VisiLibity
{
    public unsafe struct Point
    {
        private double x_, y_;

        public Point(double x, double y) { x_ = x; y_ = y; }

        public double x() { return x_; }
        public double y() { return y_; }

        /// <summary>true if the point lies inside the polygon or within epsilon of its boundary</summary>
        public bool @in(Polygon* polygon, double epsilon)
        {
            uint n = polygon->n();
            if (n == 0) return false;
            if (boundary_distance(polygon) <= epsilon) return true;
            bool inside = false;
            for (uint i = 0, j = n - 1; i < n; j = i++)
            {
                Point a = (*polygon)[i], b = (*polygon)[j];
                if ((a.y_ > y_) != (b.y_ > y_) && x_ < (b.x_ - a.x_) * (y_ - a.y_) / (b.y_ - a.y_) + a.x_)
                    inside = !inside;
            }
            return inside;
        }

        public double boundary_distance(Polygon* polygon)
        {
            double d = double.MaxValue;
            for (uint i = 0; i < polygon->n(); i++)
                d = Math.Min(d, new Line_Segment((*polygon)[i], (*polygon)[i + 1]).distance(this));
            return d;
        }

        public double distance(Point p)
        {
            return Math.Sqrt((x_ - p.x_) * (x_ - p.x_) + (y_ - p.y_) * (y_ - p.y_));
        }
    }

    /// <summary>simple polygon, vertices in order; the index wraps around like VisiLibity's operator[]</summary>
    public unsafe struct Polygon
    {
        private Point* vertices_;
        private int count_, capacity_;

        public static Polygon* create()
        {
            Polygon* p = (Polygon*)Marshal.AllocHGlobal(sizeof(Polygon));
            *p = new Polygon();
            return p;
        }

        public static void delete(Polygon* p)
        {
            if (p == null) return;
            if (p->vertices_ != null) Marshal.FreeHGlobal((IntPtr)p->vertices_);
            Marshal.FreeHGlobal((IntPtr)p);
        }

        public uint n() { return (uint)count_; }

        public Point this[uint i] { get { return vertices_[i % (uint)count_]; } }

        public void push_back(Point p)
        {
            if (count_ == capacity_)
            {
                capacity_ = Math.Max(4, capacity_ * 2);
                vertices_ = vertices_ == null ? (Point*)Marshal.AllocHGlobal(capacity_ * sizeof(Point))
                    : (Point*)Marshal.ReAllocHGlobal((IntPtr)vertices_, (IntPtr)(capacity_ * sizeof(Point)));
            }
            vertices_[count_++] = p;
        }

        /// <summary>signed area, positive for counter-clockwise vertices</summary>
        public double area()
        {
            double a = 0;
            for (uint i = 0; i < n(); i++)
                a += this[i].x() * this[i + 1].y() - this[i + 1].x() * this[i].y();
            return a / 2;
        }

        /// <summary>true if no two non-adjacent edges come closer than epsilon and the area is not zero</summary>
        public bool is_simple(double epsilon)
        {
            if (count_ < 3 || Math.Abs(area()) <= epsilon) return false;
            for (uint i = 0; i < n(); i++)
                for (uint j = i + 1; j < n(); j++)
                {
                    Line_Segment a = new Line_Segment(this[i], this[i + 1]), b = new Line_Segment(this[j], this[j + 1]);
                    bool folds;
                    if (j == i + 1) folds = a.distance(b.second()) <= epsilon || b.distance(a.first()) <= epsilon;
                    else if (i == 0 && j == n() - 1) folds = a.distance(b.first()) <= epsilon || b.distance(a.second()) <= epsilon;
                    else folds = Line_Segment.intersect(a, b, epsilon);
                    if (folds)
                        return false;
                }
            return true;
        }
    }

    public unsafe struct Line_Segment
    {
        private Point first_, second_;

        public Line_Segment(Point a, Point b) { first_ = a; second_ = b; }

        public static Line_Segment* create(Point a, Point b)
        {
            Line_Segment* s = (Line_Segment*)Marshal.AllocHGlobal(sizeof(Line_Segment));
            *s = new Line_Segment(a, b);
            return s;
        }

        public static void delete(Line_Segment* s)
        {
            if (s != null) Marshal.FreeHGlobal((IntPtr)s);
        }

        public Point first() { return first_; }
        public Point second() { return second_; }

        public double distance(Point p)
        {
            double dx = second_.x() - first_.x(), dy = second_.y() - first_.y();
            double len2 = dx * dx + dy * dy;
            double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x() - first_.x()) * dx + (p.y() - first_.y()) * dy) / len2));
            return p.distance(new Point(first_.x() + t * dx, first_.y() + t * dy));
        }

        /// <summary>true if the two segments come within epsilon of each other (touching counts)</summary>
        public static bool intersect(Line_Segment a, Line_Segment b, double epsilon)
        {
            if (a.distance(b.first_) <= epsilon || a.distance(b.second_) <= epsilon
                || b.distance(a.first_) <= epsilon || b.distance(a.second_) <= epsilon)
                return true;
            return intersect_proper(a, b, epsilon);
        }

        /// <summary>true if the segments cross in a single point that lies farther than epsilon from all four endpoints</summary>
        public static bool intersect_proper(Line_Segment a, Line_Segment b, double epsilon)
        {
            double d1 = cross(b.first_, b.second_, a.first_), d2 = cross(b.first_, b.second_, a.second_);
            double d3 = cross(a.first_, a.second_, b.first_), d4 = cross(a.first_, a.second_, b.second_);
            if (!(((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))))
                return false;
            return a.distance(b.first_) > epsilon && a.distance(b.second_) > epsilon
                && b.distance(a.first_) > epsilon && b.distance(a.second_) > epsilon;
        }

        private static double cross(Point o, Point a, Point b)
        {
            return (a.x() - o.x()) * (b.y() - o.y()) - (a.y() - o.y()) * (b.x() - o.x());
        }
    }
}
