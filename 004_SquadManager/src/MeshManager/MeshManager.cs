using System;
using System.Collections.Generic;
using System.Drawing;

namespace MeshManager
{
    /// <summary>
    /// The rooms (walkable polygons) of a floorplan, the obstacles inside them and the portals and doors
    /// on the edges two rooms share. Answers what a point can see: room walls, obstacles and closed
    /// doors block the sight, open portals and doors let it pass into the next room.
    /// </summary>
    public class MeshManager
    {
        private readonly List<PointF[]> m_rooms = new List<PointF[]>();
        private readonly List<KeyValuePair<int, PointF[]>> m_obstacles = new List<KeyValuePair<int, PointF[]>>();
        private readonly List<MeshPortal> m_portals = new List<MeshPortal>();
        private readonly double m_epsilon;

        public MeshManager(double epsilon)
        {
            m_epsilon = epsilon;
        }

        /// <returns>the index of the new room</returns>
        public int addRoom(PointF[] outline)
        {
            m_rooms.Add(outline);
            return m_rooms.Count - 1;
        }

        public void addObstacle(int room, PointF[] outline)
        {
            m_obstacles.Add(new KeyValuePair<int, PointF[]>(room, outline));
        }

        /// <summary>joins two rooms on their shared edge a-b; a door is a portal that can be locked</summary>
        public MeshPortal addPortal(int roomA, int roomB, PointF a, PointF b, bool open)
        {
            MeshPortal p = new MeshPortal(roomA, roomB, a, b, open);
            m_portals.Add(p);
            return p;
        }

        /// <summary>
        /// The polygon of all that can be seen from p, or null if p lies in no room (or inside an obstacle).
        /// </summary>
        public Point[] getVisibilityPolygon(Point p)
        {
            PointF o = new PointF(p.X, p.Y);
            int start = m_rooms.FindIndex(r => contains(r, o));
            if (start < 0 || m_obstacles.Exists(h => h.Key == start && contains(h.Value, o)))
                return null;

            // rooms reachable through open portals
            HashSet<int> reached = new HashSet<int> { start };
            Queue<int> todo = new Queue<int>(reached);
            while (todo.Count > 0)
            {
                int r = todo.Dequeue();
                foreach (MeshPortal portal in m_portals)
                {
                    if (!portal.Open) continue;
                    int other = portal.RoomA == r ? portal.RoomB : portal.RoomB == r ? portal.RoomA : -1;
                    if (other >= 0 && reached.Add(other)) todo.Enqueue(other);
                }
            }

            // walls: every edge of those rooms except open portals, and every edge of their obstacles
            List<PointF[]> walls = new List<PointF[]>();
            foreach (int r in reached)
            {
                PointF[] room = m_rooms[r];
                for (int i = 0; i < room.Length; i++)
                {
                    PointF a = room[i], b = room[(i + 1) % room.Length];
                    if (!m_portals.Exists(q => q.Open && (q.RoomA == r || q.RoomB == r) && sameEdge(q.A, q.B, a, b)))
                        walls.Add(new PointF[] { a, b });
                }
            }
            foreach (KeyValuePair<int, PointF[]> h in m_obstacles)
                if (reached.Contains(h.Key))
                    for (int i = 0; i < h.Value.Length; i++)
                        walls.Add(new PointF[] { h.Value[i], h.Value[(i + 1) % h.Value.Length] });

            // cast a ray at every wall corner and just beside it, keep the nearest hit of each
            SortedList<double, Point> hits = new SortedList<double, Point>();
            foreach (PointF[] w in walls)
                foreach (PointF corner in w)
                {
                    double angle = Math.Atan2(corner.Y - o.Y, corner.X - o.X);
                    foreach (double side in new double[] { -1e-4, 0, 1e-4 })
                    {
                        double a = Math.IEEERemainder(angle + side, 2 * Math.PI);
                        double dx = Math.Cos(a), dy = Math.Sin(a), nearest = double.MaxValue;
                        foreach (PointF[] s in walls)
                        {
                            double t = rayHit(o, dx, dy, s[0], s[1]);
                            if (t < nearest) nearest = t;
                        }
                        if (nearest < double.MaxValue && !hits.ContainsKey(a))
                            hits.Add(a, new Point((int)Math.Round(o.X + dx * nearest), (int)Math.Round(o.Y + dy * nearest)));
                    }
                }

            List<Point> result = new List<Point>();
            foreach (Point q in hits.Values)
                if (result.Count == 0 || result[result.Count - 1] != q)
                    result.Add(q);
            return result.Count >= 3 ? result.ToArray() : null;
        }

        /// <returns>distance along the ray to the segment a-b, or double.MaxValue if it misses</returns>
        private static double rayHit(PointF o, double dx, double dy, PointF a, PointF b)
        {
            double ex = b.X - a.X, ey = b.Y - a.Y;
            double den = dx * ey - dy * ex;
            if (Math.Abs(den) < 1e-12) return double.MaxValue;
            double t = ((a.X - o.X) * ey - (a.Y - o.Y) * ex) / den;
            double u = ((a.X - o.X) * dy - (a.Y - o.Y) * dx) / den;
            return (t > 1e-9 && u >= -1e-9 && u <= 1 + 1e-9) ? t : double.MaxValue;
        }

        private bool sameEdge(PointF a, PointF b, PointF c, PointF d)
        {
            return (near(a, c) && near(b, d)) || (near(a, d) && near(b, c));
        }

        private bool near(PointF a, PointF b)
        {
            return Math.Abs(a.X - b.X) <= m_epsilon && Math.Abs(a.Y - b.Y) <= m_epsilon;
        }

        private static bool contains(PointF[] poly, PointF p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y)
                    && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            return inside;
        }
    }
}
