/*
 * An editor that lets the user draw rooms and obstacles on the map, then pick shared edges as open
 * passages or doors. The constructor wires the map control's events to these handlers, and it
 * starts a background thread on a copy of the image. Clicked points snap to nearby vertices or
 * corner runs. New polygons are kept only if they pass the room or obstacle rules. Edges two rooms
 * share become candidates that clicks move between the candidate, passage and door lists.
 * createEnvironment turns the result into a MeshManager and hooks it to the map. cleanUp frees the
 * native polygons and segments these lists own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using UmbraImageLib;
using VisiLibity;
using std;
using ImageViewer;
using Squad_Manager.UI;

namespace Squad_Manager
{
    public partial class NavigationMeshToolbox
    {
        public unsafe NavigationMeshToolbox(ImageViewerControl layout)
        {
            InitializeComponent();
            m_layout = layout;
            // Native polygon lists owned by this object; cleanUp deletes them with es.delete.
            m_poly = es.create();
            m_holes = es.create();
            m_layout.OnPointToBeAddedToPoly += new PointToBeAddedToPoly(checkPointForCorner);
            m_layout.OnPolygonReady += new PolygonPainted(newVisibilityPolygon);
            m_layout.OnUnhandledClick += new ClickHandler(checkSelection);
            if (m_layout.Image != null)
            {
                m_cornerDetector = new Thread(findCornersInImage);
                m_cornerDetector.IsBackground = true;
                // new Bitmap copies the image, so the detector thread gets its own bitmap, and
                // IsBackground keeps the thread from holding the process open.
                m_cornerDetector.Start(new Bitmap(m_layout.Image));
            }
        }

        private unsafe void cleanUp()
        {
            if (m_cornerDetector != null)
            {
                m_cornerDetector.Abort();
                m_cornerDetector = null;
            }
            // Each list's native segment is deleted before its entry is disposed and the list
            // cleared.
            foreach (LinkedList<PortalCandidate> list in new LinkedList<PortalCandidate>[] { m_candidates, m_portals, m_doors })
            {
                foreach (PortalCandidate c in list)
                {
                    Line_Segment.delete(c.seg);
                    c.Dispose();
                }
                list.Clear();
            }
            es.delete(m_poly);
            es.delete(m_holes);
            m_poly = m_holes = null;
            m_selectedPolygon = null;
            m_polyPaint = null;
            m_corners = null;
            if (m_cornersDA != null)
            {
                m_cornersDA.Dispose();
                m_cornersDA = null;
            }
        }

        /// <summary>
        /// a clicked point snaps to a corner of a room or obstacle already drawn, else to a corner found in the map
        /// </summary>
        private unsafe bool checkPointForCorner(System.Drawing.Point* point)
        {
            VisiLibity.Point p = new VisiLibity.Point(point->X, point->Y);
            // The margin ε lets a drawn vertex exactly at the radius still win over corner runs,
            // which are searched only if best stayed above radius.
            double best = radius + m_epsilon;
            VisiLibity.Point snap = p;
            // Rooms are searched first, then obstacles. On equal distance the earlier find stays,
            // because the test is strict.
            for (int k = 0; k < 2; k++)
            {
                es* list = k == 0 ? m_poly : m_holes;
                for (uint i = 0; i < list->size(); i++)
                    for (uint j = 0; j < (*list)[i]->n(); j++)
                    {
                        VisiLibity.Point v = (*(*list)[i])[j];
                        if (v.distance(p) < best) { best = v.distance(p); snap = v; }
                    }
            }
            // Read once into a local, so the null check and the loop see the same object.
            RLEBitmap corners = m_corners;
            if (best > radius && corners != null)
            {
                foreach (RLERun r in corners.Runs)
                {
                    if (Math.Abs(r.row - point->Y) > radius) continue;
                    // The nearest cell of a horizontal run is the click's X clamped to the run. A
                    // click at (10,5) and a run on row 6 from cell 12 to 20 give (12,6), distance
                    // about 2.24.
                    VisiLibity.Point v = new VisiLibity.Point(Math.Max(r.startingCell, Math.Min(r.endingCell, point->X)), r.row);
                    if (v.distance(p) < best) { best = v.distance(p); snap = v; }
                }
            }
            *point = new System.Drawing.Point((int)snap.x(), (int)snap.y());
            // The point is always accepted, snapped or not.
            return true;
        }

        /// <summary>
        /// a room or an obstacle was drawn: it is taken if it keeps to the rules of its kind
        /// </summary>
        private unsafe void newVisibilityPolygon(System.Drawing.Point[] points)
        {
            if (m_mode != MODE.ROOM && m_mode != MODE.HOLE)
                return;
            // Consecutive duplicate clicks are dropped and trailing points equal to the first are
            // stripped. (0,0),(0,0),(10,0),(10,10),(0,0) becomes (0,0),(10,0),(10,10).
            List<System.Drawing.Point> corners = new List<System.Drawing.Point>();
            foreach (System.Drawing.Point pt in points)
                if (corners.Count == 0 || corners[corners.Count - 1] != pt)
                    corners.Add(pt);
            while (corners.Count > 1 && corners[corners.Count - 1] == corners[0])
                corners.RemoveAt(corners.Count - 1);
            Polygon* poly = Polygon.create();
            foreach (System.Drawing.Point pt in corners)
                poly->push_back(new VisiLibity.Point(pt.X, pt.Y));

            string error = null;
            // A polygon is refused if it crosses itself. A room is refused if it overlaps any
            // existing room. An obstacle is refused if it is not inside one room clear of its
            // edges, or if it meets any other obstacle, touching included.
            if (!poly->is_simple(m_epsilon))
                error = "Die Fläche überschneidet sich selbst und wurde nicht übernommen.";
            else if (m_mode == MODE.ROOM)
            {
                for (uint i = 0; i < m_poly->size() && error == null; i++)
                    if (polygonsIntersect(poly, (*m_poly)[i]))
                        error = "Der Raum schneidet einen anderen Raum oder liegt in einem anderen Raum und wurde nicht übernommen. Räume dürfen sich nur an ihren Rändern berühren.";
            }
            else
            {
                if (findRoomOf(poly) == null)
                    error = "Das Hindernis liegt nicht vollständig innerhalb eines einzigen Raumes und wurde nicht übernommen.";
                for (uint i = 0; i < m_holes->size() && error == null; i++)
                    if (polygonsIntersect(poly, (*m_holes)[i], true))
                        error = "Das Hindernis schneidet ein anderes Hindernis oder liegt in einem anderen Hindernis und wurde nicht übernommen.";
            }

            // A refused polygon is freed at once and the reason shown in the label and the status;
            // either way the drawing is repainted.
            if (error != null)
            {
                Polygon.delete(poly);
                lblInfo.Text = error;
                Form1.statusReport(error);
            }
            else
                (m_mode == MODE.ROOM ? m_poly : m_holes)->push_back(poly);
            showRoomPolygons();
        }

        /// <summary>
        /// The first room that holds the obstacle with no edge of either touching wins; null if
        /// none does.
        /// </summary>
        private unsafe Polygon* findRoomOf(Polygon* hole)
        {
            for (uint i = 0; i < m_poly->size(); i++)
                if (isInside(hole, (*m_poly)[i]) && !edgesMeet(hole, (*m_poly)[i], true))
                    return (*m_poly)[i];
            return null;
        }

        /// <summary>
        /// edges that cross (or touch, if touching counts) or one polygon reaching into the other
        /// </summary>
        private unsafe static bool polygonsIntersect(Polygon* A, Polygon* B, bool touching)
        {
            // Crossing edges alone miss nesting, so each polygon is also tested for reaching
            // inside the other.
            return edgesMeet(A, B, touching) || reachesInto(A, B) || reachesInto(B, A);
        }

        private unsafe static bool edgesMeet(Polygon* A, Polygon* B, bool touching)
        {
            for (uint i = 0; i < A->n(); i++)
                for (uint j = 0; j < B->n(); j++)
                {
                    Line_Segment a = new Line_Segment((*A)[i], (*A)[i + 1]), b = new Line_Segment((*B)[j], (*B)[j + 1]);
                    // With touching set, any contact within ε counts; otherwise only proper
                    // crossings count, so rooms may share edges.
                    if (touching ? Line_Segment.intersect(a, b, m_epsilon) : Line_Segment.intersect_proper(a, b, m_epsilon))
                        return true;
                }
            return false;
        }

        /// <summary>
        /// true if a point just inside A beside the middle of one of its edges lies inside B, away from B's border
        /// </summary>
        private unsafe static bool reachesInto(Polygon* A, Polygon* B)
        {
            // The sign of the area picks the side of the edge that faces the polygon's inside. For
            // edge (0,0)-(10,0), ε = 0.5 and a positive area, side is 1 and the probe point is
            // (5,1).
            double side = Math.Sign(A->area()) * 2 * m_epsilon;
            for (uint i = 0; i < A->n(); i++)
            {
                VisiLibity.Point v = (*A)[i], w = (*A)[i + 1];
                double dx = w.x() - v.x(), dy = w.y() - v.y(), len = Math.Sqrt(dx * dx + dy * dy);
                VisiLibity.Point m = new VisiLibity.Point((v.x() + w.x()) / 2 - dy / len * side, (v.y() + w.y()) / 2 + dx / len * side);
                // The probe must be more than ε from B's border, so polygons that merely share an
                // edge don't count as reaching in.
                if (m.@in(B, 0.0) && m.boundary_distance(B) > m_epsilon)
                    return true;
            }
            return false;
        }

        private unsafe void checkSelection(Object sender, MouseEventArgs e, System.Drawing.Point realMapCoordinate)
        {
            VisiLibity.Point p = new VisiLibity.Point(realMapCoordinate.X, realMapCoordinate.Y);
            if (m_mode == MODE.SELECT)
            {
                m_selectedPolygon = null;
                // Obstacles are searched before rooms, so a click inside an obstacle selects the
                // obstacle, not the room around it.
                for (int k = 0; k < 2 && m_selectedPolygon == null; k++)
                {
                    es* list = k == 0 ? m_holes : m_poly;
                    for (uint i = 0; i < list->size() && m_selectedPolygon == null; i++)
                        if (p.@in((*list)[i], m_epsilon))
                            m_selectedPolygon = (*list)[i];
                }
                showRoomPolygons();
            }
            else if (m_mode == MODE.PORTAL || m_mode == MODE.DOOR)
            {
                // a click on a chosen passage gives it back, a click on a candidate takes it
                LinkedList<PortalCandidate> chosen = m_mode == MODE.PORTAL ? m_portals : m_doors;
                // A chosen passage near the click takes precedence, so clicking it again undoes
                // the choice.
                PortalCandidate hit = nearestCandidate(chosen, p);
                if (hit != null)
                {
                    chosen.Remove(hit);
                    m_candidates.AddLast(hit);
                }
                else if ((hit = nearestCandidate(m_candidates, p)) != null)
                {
                    m_candidates.Remove(hit);
                    chosen.AddLast(hit);
                }
                paintPolygons(true);
            }
        }

        private unsafe static PortalCandidate nearestCandidate(LinkedList<PortalCandidate> list, VisiLibity.Point p)
        {
            PortalCandidate best = null;
            // Only segments within twice the snap radius are considered. Because of <=, on equal
            // distance the later entry in the list wins.
            double dist = 2 * radius;
            foreach (PortalCandidate c in list)
                if (c.seg->distance(p) <= dist)
                {
                    dist = c.seg->distance(p);
                    best = c;
                }
            return best;
        }

        private void showRoomPolygons()
        {
            paintPolygons(false);
        }

        /// <summary>
        /// every edge two rooms share, that is not yet a passage or a door, becomes a candidate
        /// </summary>
        private unsafe void showPortalCandidates()
        {
            // Old candidates are freed and rebuilt from scratch every time.
            foreach (PortalCandidate c in m_candidates)
            {
                Line_Segment.delete(c.seg);
                c.Dispose();
            }
            m_candidates.Clear();
            for (uint i = 0; i < m_poly->size(); i++)
                for (uint j = i + 1; j < m_poly->size(); j++)
                {
                    Polygon* A = (*m_poly)[i], B = (*m_poly)[j];
                    for (uint a = 0; a < A->n(); a++)
                        for (uint b = 0; b < B->n(); b++)
                        {
                            // An edge of A and an edge of B form a shared edge if their ends match
                            // within ε in either direction.
                            VisiLibity.Point p = (*A)[a], q = (*A)[a + 1], r = (*B)[b], s = (*B)[b + 1];
                            if (!((p.distance(r) <= m_epsilon && q.distance(s) <= m_epsilon) || (p.distance(s) <= m_epsilon && q.distance(r) <= m_epsilon)))
                                continue;
                            bool taken = false;
                            // An edge already chosen as a passage or door, between the same two
                            // rooms and with its ends in this order, is not offered again. Chosen
                            // entries come from this same loop, so the order matches.
                            foreach (PortalCandidate c in m_portals) taken |= c.a == A && c.b == B && c.seg->first().distance(p) <= m_epsilon && c.seg->second().distance(q) <= m_epsilon;
                            foreach (PortalCandidate c in m_doors) taken |= c.a == A && c.b == B && c.seg->first().distance(p) <= m_epsilon && c.seg->second().distance(q) <= m_epsilon;
                            if (!taken)
                                m_candidates.AddLast(new PortalCandidate(A, B, Line_Segment.create(p, q)));
                        }
                }
            paintPolygons(true);
        }

        private unsafe void paintPolygons(bool withCandidates)
        {
            // Rooms are blue and obstacles red, with the selected one yellow. Passages are lime
            // and doors use the opened-door color. Candidates are white and shown only when
            // requested.
            List<KeyValuePair<System.Drawing.Point[], Color>> paint = new List<KeyValuePair<System.Drawing.Point[], Color>>();
            for (uint i = 0; i < m_poly->size(); i++)
                paint.Add(new KeyValuePair<System.Drawing.Point[], Color>(toPoints((*m_poly)[i]), (*m_poly)[i] == m_selectedPolygon ? Color.Yellow : Color.Blue));
            for (uint i = 0; i < m_holes->size(); i++)
                paint.Add(new KeyValuePair<System.Drawing.Point[], Color>(toPoints((*m_holes)[i]), (*m_holes)[i] == m_selectedPolygon ? Color.Yellow : Color.Red));
            foreach (PortalCandidate c in m_portals)
                paint.Add(new KeyValuePair<System.Drawing.Point[], Color>(toPoints(c.seg), Color.Lime));
            foreach (PortalCandidate c in m_doors)
                paint.Add(new KeyValuePair<System.Drawing.Point[], Color>(toPoints(c.seg), DoorMarkerData.openedDoorColor));
            if (withCandidates)
                foreach (PortalCandidate c in m_candidates)
                    paint.Add(new KeyValuePair<System.Drawing.Point[], Color>(toPoints(c.seg), Color.White));
            // The array is kept in a field and handed over by reference.
            m_polyPaint = paint.ToArray();
            m_layout.setOtherPolygons(ref m_polyPaint);
        }

        private unsafe static System.Drawing.Point[] toPoints(Polygon* poly)
        {
            System.Drawing.Point[] result = new System.Drawing.Point[poly->n()];
            for (uint i = 0; i < poly->n(); i++)
                result[i] = toPoint((*poly)[i]);
            return result;
        }

        private unsafe static System.Drawing.Point[] toPoints(Line_Segment* seg)
        {
            return new System.Drawing.Point[] { toPoint(seg->first()), toPoint(seg->second()) };
        }

        private static System.Drawing.Point toPoint(VisiLibity.Point p)
        {
            // Coordinates are rounded, not truncated, so 3.6 becomes 4.
            return new System.Drawing.Point((int)Math.Round(p.x()), (int)Math.Round(p.y()));
        }

        /// <summary>
        /// builds the MeshManager from rooms, obstacles, passages and doors, puts the doors on the map and lets the map ask it for visibility
        /// </summary>
        private unsafe void createEnvironment()
        {
            m_manager = new MeshManager.MeshManager(m_epsilon);
            // Maps each native room polygon to its MeshManager index, so obstacles, passages and
            // doors can refer to rooms by index.
            Dictionary<IntPtr, int> rooms = new Dictionary<IntPtr, int>();
            for (uint i = 0; i < m_poly->size(); i++)
                rooms[(IntPtr)(*m_poly)[i]] = m_manager.addRoom(toPointsF((*m_poly)[i]));
            for (uint i = 0; i < m_holes->size(); i++)
            {
                Polygon* room = findRoomOf((*m_holes)[i]);
                // An obstacle that no longer lies cleanly in a room is left out of the mesh.
                if (room != null)
                    m_manager.addObstacle(rooms[(IntPtr)room], toPointsF((*m_holes)[i]));
            }
            foreach (PortalCandidate c in m_portals)
                m_manager.addPortal(rooms[(IntPtr)c.a], rooms[(IntPtr)c.b], toPointF(c.seg->first()), toPointF(c.seg->second()), true);

            // Copies in locals, so the handlers below keep using these instances even if the
            // fields are replaced later.
            ImageViewerControl layout = m_layout;
            MeshManager.MeshManager manager = m_manager;
            Marker viewer = null;
            // The viewer is the last selected marker that is not a door; visibility updates after
            // door changes are computed from its position.
            layout.OnMarkerSelected += delegate(Marker m) { if (m != null && !(m.Data is DoorMarkerData)) viewer = m; };
            foreach (PortalCandidate c in m_doors)
            {
                // Doors enter the mesh closed, and their markers start in the closed-door color.
                MeshManager.MeshPortal door = m_manager.addPortal(rooms[(IntPtr)c.a], rooms[(IntPtr)c.b], toPointF(c.seg->first()), toPointF(c.seg->second()), false);
                LineMarker marker = new LineMarker(toPoint(c.seg->first()), toPoint(c.seg->second()), DoorMarkerData.closedDoorColor);
                DoorMarkerData data = new DoorMarkerData(door, marker);
                // The view from the old door state is hidden before the change, and the view from
                // the new state is shown after it, so the fog follows the door.
                data.OnPortalChanging += delegate
                {
                    if (Options.UpdateVisibilityOnPortalChange && viewer != null)
                        layout.fowHidePolygon(manager.getVisibilityPolygon(viewer.Coord));
                };
                data.OnPortalChanged += delegate
                {
                    if (Options.UpdateVisibilityOnPortalChange && viewer != null)
                        layout.fowShowPolygon(manager.getVisibilityPolygon(viewer.Coord));
                    layout.repaintMarker(marker);
                };
                marker.Data = data;
                layout.addMarker(marker);
            }
            // From here on, the map asks this mesh what a point can see.
            layout.OnVisibilityRequest += new VisibilityRequestHandler(manager.getVisibilityPolygon);
            raise_OnMeshManagerReady(this, EventArgs.Empty);
        }

        private unsafe static PointF[] toPointsF(Polygon* poly)
        {
            PointF[] result = new PointF[poly->n()];
            for (uint i = 0; i < poly->n(); i++)
                result[i] = toPointF((*poly)[i]);
            return result;
        }

        private static PointF toPointF(VisiLibity.Point p)
        {
            return new PointF((float)p.x(), (float)p.y());
        }
    }
}
