using System.Drawing;

namespace MeshManager
{
    /// <summary>
    /// A passage between two rooms of a MeshManager: the edge both rooms share. An open portal lets
    /// sight through, a locked one (a closed door) blocks it like a wall.
    /// </summary>
    public class MeshPortal
    {
        private bool m_open;

        internal readonly int RoomA, RoomB;
        internal readonly PointF A, B;

        internal MeshPortal(int roomA, int roomB, PointF a, PointF b, bool open)
        {
            RoomA = roomA; RoomB = roomB; A = a; B = b; m_open = open;
        }

        public bool Open { get { return m_open; } }

        public void lockPortal() { m_open = false; }

        public void unlock() { m_open = true; }
    }
}
