/*
 * Runs a step-by-step tool window for laying out rooms, obstacles, open passages and doors over a
 * map shown in a shared image viewer. Each radio button's CheckedChanged handler sets m_mode,
 * starts or cancels polygon painting in the viewer and redraws either the room polygons or the
 * portal candidates. The OK button checks the next radio button in the fixed order SELECT, ROOM,
 * HOLE, PORTAL, DOOR. In door mode it asks for confirmation, then calls createEnvironment and
 * closes the window. A worker thread can threshold, erode and corner-detect a map bitmap into
 * shared fields, and disposal unhooks three viewer events before cleanUp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    public partial class NavigationMeshToolbox : Form
    {
        /// <summary>
        /// Static, so every instance shares it; 5e-1 is 0.5, readable from outside only through
        /// Epsilon.
        /// </summary>
        private static double m_epsilon = 5e-1;

        /// <summary>
        /// The declaration order matches the sequence btnOK_Click steps through.
        /// </summary>
        private enum MODE { SELECT, ROOM, HOLE, PORTAL, DOOR };
        private MODE m_mode = MODE.SELECT;
        private ImageViewerControl m_layout;
        private KeyValuePair<System.Drawing.Point[], System.Drawing.Color>[] m_polyPaint;
        /// <summary>
        /// Worker that runs findCornersInImage; that method sets this field to null only when
        /// detection succeeds.
        /// </summary>
        private Thread m_cornerDetector;
        private static int radius = 5;
        /// <summary>
        /// Written from the worker thread once thresholding, erosion and corner detection have all
        /// finished; m_cornersDA holds the same result converted to a Bitmap.
        /// </summary>
        private RLEBitmap m_corners;
        private Bitmap m_cornersDA;
        /// <summary>
        /// Reset to null whenever the window switches to select mode.
        /// </summary>
        private unsafe Polygon* m_selectedPolygon = null;
        private unsafe es* m_poly = null;
        private unsafe es* m_holes = null;
        /// <summary>
        /// Holds three raw pointers without owning them; Dispose reaches destroy, which has an
        /// empty body, so no pointed-to polygon or segment is freed here.
        /// </summary>
        private unsafe class PortalCandidate : IDisposable
        {
            public Polygon* a, b;
            public Line_Segment* seg;

            public unsafe PortalCandidate(Polygon* _a, Polygon* _b, Line_Segment* _s)
            {
                a = _a; b = _b; seg = _s;
            }

            private void destroy()
            {
            }

            public unsafe bool op_Equality(PortalCandidate rhs)
            {
                // Compares addresses, not geometry: two candidates with equal coordinates but
                // separate allocations are not equal.
                return (a == rhs.a) && (b == rhs.b) && (seg == rhs.seg);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    destroy();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        };
        /// <summary>
        /// Confirmed open passages, confirmed doors and still-unassigned candidates are kept in
        /// separate lists.
        /// </summary>
        private readonly LinkedList<PortalCandidate> m_portals = new LinkedList<PortalCandidate>();
        private readonly LinkedList<PortalCandidate> m_doors = new LinkedList<PortalCandidate>();
        private readonly LinkedList<PortalCandidate> m_candidates = new LinkedList<PortalCandidate>();

        private MeshManager.MeshManager m_manager = null;

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.RadioButton radioDrawRoom;
        private System.Windows.Forms.RadioButton radioDrawHole;
        private System.Windows.Forms.RadioButton radioDoor;
        private System.Windows.Forms.RadioButton radioPortal;
        private System.Windows.Forms.RadioButton radioCursor;
        private System.ComponentModel.Container components;

        public MeshManager.MeshManager Manager { get { return m_manager; } }
        public double Epsilon { get { return m_epsilon; } }

        #region threaded Functions

        /// <summary>
        /// Takes object so it can be a thread start method; a non-Bitmap argument throws
        /// InvalidCastException, which the general catch reports through the status line.
        /// </summary>
        private void findCornersInImage(object image)
        {
            Exception exception = null;
            RLEBitmap ALL;
            try
            {
                Bitmap file = (Bitmap)image;
                ALL = RLEBitmap.fromThreshold(file, true);
                ALL.erode(3);
                ALL.detectCorners();

                // Both fields are assigned only after every step succeeded, so an exception
                // earlier leaves the previous results in place.
                m_corners = ALL;
                m_cornersDA = ALL.toBitmap();

                Form1.statusReport("Eckpunkte gefunden");
                // On an exception this line is skipped, and the field keeps referencing the
                // finished thread.
                m_cornerDetector = null;
            }
            catch (ThreadAbortException) { }
            catch (Exception ex) { exception = ex; Form1.statusReport(String.Format("{1} in {0}: {2}", Name, exception.GetType(), exception.Message)); }
        }

        #endregion

        #region Polygontests

        /// <summary>
        /// Delegates to the three-argument overload with the flag set to false.
        /// </summary>
        private unsafe static bool polygonsIntersect(Polygon* A, Polygon* B)
        {
            return polygonsIntersect(A, B, false);
        }

        /// <summary>
        /// Tests only vertices, returning false at the first one outside outer with tolerance 0.0;
        /// edges are not checked, and a polygon with zero vertices counts as inside.
        /// </summary>
        private unsafe static bool isInside(Polygon* inner, Polygon* outer)
        {
            for (uint i = 0; i < inner->n(); ++i)
                if (!(*inner)[i].@in(outer, 0.0))
                    return false;

            return true;
        }

        /// <summary>
        /// Cancels any polygon in progress and clears the overlay polygons before unsubscribing;
        /// removing with new delegate instances works because delegate equality compares target and
        /// method.
        /// </summary>
        private unsafe void destroy()
        {
            if (components != null) components.Dispose();
            m_layout.cancelPaintingPolygon();
            m_layout.clearOtherPolygons();
            m_layout.OnPointToBeAddedToPoly -= new PointToBeAddedToPoly(checkPointForCorner);
            m_layout.OnPolygonReady -= new PolygonPainted(newVisibilityPolygon);
            m_layout.OnUnhandledClick -= new ClickHandler(checkSelection);
            cleanUp();
        }
        #endregion

        #region Windows Forms Generated Code

        private System.EventHandler m_onMeshManagerReady;

        public event System.EventHandler OnMeshManagerReady
        {
            // Synchronized add and remove lock on the instance, so concurrent subscriptions cannot
            // lose each other's Combine or Remove.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_onMeshManagerReady = (System.EventHandler)System.Delegate.Combine(m_onMeshManagerReady, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_onMeshManagerReady = (System.EventHandler)System.Delegate.Remove(m_onMeshManagerReady, value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_OnMeshManagerReady(System.Object sender, System.EventArgs e)
        {
            // Copying to a local first means a concurrent remove cannot null the field between the
            // check and the call.
            System.EventHandler action = this.m_onMeshManagerReady;
            if (action != null)
            {
                action(sender, e);
            }
        }

        /// <summary>
        /// radioCursor starts checked, matching m_mode's initial SELECT, and btnOK is the
        /// AcceptButton, so Enter also advances a step.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigationMeshToolbox));
            this.btnOK = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.radioDrawHole = new System.Windows.Forms.RadioButton();
            this.radioDoor = new System.Windows.Forms.RadioButton();
            this.radioPortal = new System.Windows.Forms.RadioButton();
            this.radioCursor = new System.Windows.Forms.RadioButton();
            this.radioDrawRoom = new System.Windows.Forms.RadioButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnOK.ForeColor = System.Drawing.Color.Black;
            this.btnOK.Location = new System.Drawing.Point(50, 432);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(140, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "weiter >>";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.splitContainer1.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel1MinSize = 100;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AutoScroll = true;
            this.splitContainer1.Panel2.Controls.Add(this.radioDrawHole);
            this.splitContainer1.Panel2.Controls.Add(this.radioDoor);
            this.splitContainer1.Panel2.Controls.Add(this.radioPortal);
            this.splitContainer1.Panel2.Controls.Add(this.radioCursor);
            this.splitContainer1.Panel2.Controls.Add(this.radioDrawRoom);
            this.splitContainer1.Panel2.ForeColor = System.Drawing.Color.Lime;
            this.splitContainer1.Size = new System.Drawing.Size(202, 426);
            this.splitContainer1.SplitterDistance = 265;
            this.splitContainer1.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)
            );
            this.groupBox1.BackColor = System.Drawing.Color.Black;
            this.groupBox1.Controls.Add(this.lblInfo);
            this.groupBox1.ForeColor = System.Drawing.Color.Lime;
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(178, 250);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Info";
            // 
            // lblInfo
            // 
            this.lblInfo.AutoEllipsis = true;
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInfo.Location = new System.Drawing.Point(3, 16);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(172, 231);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Werkzeug auswählen, um hier weitere Informationen dazu zu bekommen...";
            // 
            // radioDrawHole
            // 
            this.radioDrawHole.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.radioDrawHole.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioDrawHole.Location = new System.Drawing.Point(12, 63);
            this.radioDrawHole.Name = "radioDrawHole";
            this.radioDrawHole.Size = new System.Drawing.Size(178, 24);
            this.radioDrawHole.TabIndex = 4;
            this.radioDrawHole.Text = "2) Hindernisse hinzufügen";
            this.radioDrawHole.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioDrawHole.UseVisualStyleBackColor = true;
            this.radioDrawHole.CheckedChanged += new System.EventHandler(this.radioDrawHole_CheckedChanged);
            // 
            // radioDoor
            // 
            this.radioDoor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.radioDoor.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioDoor.Location = new System.Drawing.Point(12, 123);
            this.radioDoor.Name = "radioDoor";
            this.radioDoor.Size = new System.Drawing.Size(178, 24);
            this.radioDoor.TabIndex = 3;
            this.radioDoor.Text = "4) Türen festlegen";
            this.radioDoor.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioDoor.UseVisualStyleBackColor = true;
            this.radioDoor.CheckedChanged += new System.EventHandler(this.radioDoor_CheckedChanged);
            // 
            // radioPortal
            // 
            this.radioPortal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.radioPortal.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioPortal.Location = new System.Drawing.Point(12, 93);
            this.radioPortal.Name = "radioPortal";
            this.radioPortal.Size = new System.Drawing.Size(178, 24);
            this.radioPortal.TabIndex = 2;
            this.radioPortal.Text = "3) offene Übergänge festlegen";
            this.radioPortal.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioPortal.UseVisualStyleBackColor = true;
            this.radioPortal.CheckedChanged += new System.EventHandler(this.radioPortal_CheckedChanged);
            // 
            // radioCursor
            // 
            this.radioCursor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.radioCursor.Checked = true;
            this.radioCursor.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioCursor.Location = new System.Drawing.Point(12, 3);
            this.radioCursor.Name = "radioCursor";
            this.radioCursor.Size = new System.Drawing.Size(178, 24);
            this.radioCursor.TabIndex = 0;
            this.radioCursor.TabStop = true;
            this.radioCursor.Text = "Auswahl";
            this.radioCursor.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioCursor.UseVisualStyleBackColor = true;
            this.radioCursor.CheckedChanged += new System.EventHandler(this.radioCursor_CheckedChanged);
            // 
            // radioDrawRoom
            // 
            this.radioDrawRoom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.radioDrawRoom.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioDrawRoom.Location = new System.Drawing.Point(12, 33);
            this.radioDrawRoom.Name = "radioDrawRoom";
            this.radioDrawRoom.Size = new System.Drawing.Size(178, 24);
            this.radioDrawRoom.TabIndex = 1;
            this.radioDrawRoom.Text = "1) Räume zeichnen";
            this.radioDrawRoom.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioDrawRoom.UseVisualStyleBackColor = true;
            this.radioDrawRoom.CheckedChanged += new System.EventHandler(this.radioDrawRoom_CheckedChanged);
            // 
            // NavigationMeshToolbox
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(202, 467);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.btnOK);
            this.ForeColor = System.Drawing.Color.Lime;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(218, 211);
            this.Name = "NavigationMeshToolbox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Kartentools";
            this.TopMost = true;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Leaving a drawing mode abandons the half-drawn polygon and drops any selection before
        /// showing the rooms again.
        /// </summary>
        private unsafe void radioCursor_CheckedChanged(object sender, EventArgs e)
        {
            lblInfo.Text = "Werkzeug auswählen, um hier weitere Informationen dazu zu bekommen...";
            m_layout.cancelPaintingPolygon();
            m_selectedPolygon = null;
            m_mode = MODE.SELECT;
            btnOK.Text = "weiter >>";
            showRoomPolygons();
        }

        private void radioDrawRoom_CheckedChanged(object sender, EventArgs e)
        {
            lblInfo.Text = "Mit Klicks an Eckpunkte in der Karte können begehbare, zusammenhängende Räume erstellt werden. Mit der rechten Maustaste klicken, um einen Raum abzuschließen. Die Räume dürfen sich weder schneiden, noch darf ein Raum innerhalb eines anderen liegen. Um später Durchgänge und Türen zu ermöglichen, müssen sich zwei Räume an der entsprechenden Stelle genau berühren, indem sie sich zwei Knotenpunkte teilen.";
            // Rooms are painted blue and obstacles red, so the two kinds can be told apart in the
            // viewer.
            m_layout.startPaintingPolygon(Color.Blue);
            m_mode = MODE.ROOM;
            btnOK.Text = "weiter >>";
            showRoomPolygons();
        }
        private void radioDrawHole_CheckedChanged(object sender, EventArgs e)
        {
            lblInfo.Text = "Mit Klicks an Eckpunkte in der Karte können blockierende Hindernisse (wie z.B. Säulen) erstellt werden. Mit der rechten Maustaste klicken, um ein Hindernis abzuschließen. Hindernisse dürfen sich nicht gegenseitig schneiden, dürfen nicht ineinander geschachtelt werden, und müssen vollständig innerhalb eines einzigen Raumes liegen. Ein Hindernis, dass auf dem Rand eines Raumes liegt, sollte deshalb nicht als Hindernis, sondern als Teil des Raumes eingegeben werden.";
            m_layout.startPaintingPolygon(Color.Red);
            m_mode = MODE.HOLE;
            btnOK.Text = "weiter >>";
            showRoomPolygons();
        }
        private void radioPortal_CheckedChanged(object sender, EventArgs e)
        {
            lblInfo.Text = "Um einen dauerhaft offenen Übergang zwischen zwei Räumen festzulegen (z.B. die \"Nahtstelle\" zwischen zwei Gängen), muss einfach mit der Maus auf eine mögliche Verbindungslinie geklickt werden. Wenn an einer Stelle keine Verbindungslinie auftaucht, obwohl da eine sein sollte, wurden die betreffenden Räume nicht genau genug platziert.";
            // Passage and door modes draw nothing new, so painting is cancelled and the candidate
            // lines are shown for clicking.
            m_layout.cancelPaintingPolygon();
            m_mode = MODE.PORTAL;
            btnOK.Text = "weiter >>";
            showPortalCandidates();
        }
        private void radioDoor_CheckedChanged(object sender, EventArgs e)
        {
            lblInfo.Text = "Um eine Tür zwischen zwei Räumen festzulegen, die geschlossen oder geöffnet sein kann, muss einfach mit der Maus auf eine mögliche Verbindungslinie geklickt werden. Wenn an einer Stelle keine Verbindungslinie auftaucht, obwohl da eine sein sollte, wurden die betreffenden Räume nicht genau genug platziert.";
            m_layout.cancelPaintingPolygon();
            m_mode = MODE.DOOR;
            // Only door mode relabels the button, because its next click finishes instead of
            // advancing.
            btnOK.Text = ">> fertig <<";
            showPortalCandidates();
        }
        /// <summary>
        /// Each click only checks the next radio button; that button's CheckedChanged handler then
        /// sets the mode. For example, in ROOM, checking radioDrawHole runs
        /// radioDrawHole_CheckedChanged, which sets HOLE.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            switch (m_mode)
            {
                case MODE.SELECT:
                    radioDrawRoom.Checked = true;
                    break;
                case MODE.ROOM:
                    radioDrawHole.Checked = true;
                    break;
                case MODE.HOLE:
                    radioPortal.Checked = true;
                    break;
                case MODE.PORTAL:
                    radioDoor.Checked = true;
                    break;
                case MODE.DOOR:
                    // TopMost is lowered while the confirmation box is open and restored
                    // afterwards; showRoomPolygons lets the whole plan be seen before answering.
                    TopMost = false;
                    showRoomPolygons();
                    if (MessageBox.Show("Ist der Plan komplett fertig? Die Daten können nicht mehr nachträglich geändert werden. Wenn etwas noch nicht stimmt, müsste der gesamte Plan neu gezeichnet werden.", "Rauminformationen",
                         MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The environment is built before Close; answering No redraws the
                        // candidates that showRoomPolygons replaced.
                        createEnvironment();
                        Close();
                    }
                    else
                        showPortalCandidates();
                    TopMost = true;
                    break;
            }
        }

        /// <summary>
        /// destroy runs inside try so that base.Dispose(true) still runs if it throws; the
        /// finalizer path skips destroy because it touches managed controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
