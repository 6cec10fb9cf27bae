/*
 * Links one mesh portal to the line marker that draws it, so the map UI can open or close that
 * door. Opening recolours the marker orange and calls the portal's unlock; closing recolours it
 * blue and calls lockPortal. The context menu built by InitializeComponent is handed out through
 * ContextMenu(). Its two item handlers and togglePortalWithVisibility all raise OnPortalChanging
 * before the change and OnPortalChanged after it, so listeners can see the state on both sides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageViewer;
using MeshManager;

namespace Squad_Manager.UI
{
    public class DoorMarkerData : UserControl, MarkerData
    {
        LineMarker _m;
        MeshPortal _p;
        
        /// <summary>
        /// The handlers and the toggle choose the marker colour for each door state from these two
        /// values.
        /// </summary>
        public static readonly Color closedDoorColor = Color.Blue;
        public static readonly Color openedDoorColor = Color.Orange;

        #region event handlers

        /// <summary>
        /// Raised with null EventArgs just before the marker colour and the portal state change;
        /// OnPortalChanged follows once both are done.
        /// </summary>
        public event EventHandler OnPortalChanging;
        public event EventHandler OnPortalChanged;

        #endregion

        public System.Windows.Forms.ContextMenuStrip ContextMenu()
        {
            return context;
        }

        #region random stuff for forms

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows-Forms Designer

        private IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoorMarkerData));
            this.context = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.türÖffnenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.türSchließenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.context.SuspendLayout();
            this.SuspendLayout();
            // 
            // context
            // 
            this.context.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.türÖffnenToolStripMenuItem,
            this.türSchließenToolStripMenuItem});
            this.context.Name = "contextMenuStrip1";
            resources.ApplyResources(this.context, "context");
            // 
            // türÖffnenToolStripMenuItem
            // 
            this.türÖffnenToolStripMenuItem.Name = "türÖffnenToolStripMenuItem";
            resources.ApplyResources(this.türÖffnenToolStripMenuItem, "türÖffnenToolStripMenuItem");
            this.türÖffnenToolStripMenuItem.Click += new System.EventHandler(this.türÖffnenToolStripMenuItem_Click);
            // 
            // türSchließenToolStripMenuItem
            // 
            this.türSchließenToolStripMenuItem.Name = "türSchließenToolStripMenuItem";
            resources.ApplyResources(this.türSchließenToolStripMenuItem, "türSchließenToolStripMenuItem");
            this.türSchließenToolStripMenuItem.Click += new System.EventHandler(this.türSchließenToolStripMenuItem_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DoorMarkerData";
            this.context.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private ContextMenuStrip context;
        private ToolStripMenuItem türÖffnenToolStripMenuItem;
        private ToolStripMenuItem türSchließenToolStripMenuItem;

        #endregion
        #endregion

        /// <summary>
        /// Both references are stored as given without a null check, so a null door or marker only
        /// fails once a menu item or the toggle is used.
        /// </summary>
        public DoorMarkerData(MeshPortal door, LineMarker marker)
        {
            InitializeComponent();
            this._m = marker;
            this._p = door;
        }

        #region interface members

        public void Selected(bool selected)
        {
        }

        public LineMarker Marker { get { return _m; } }
        public MeshPortal Portal { get { return _p; } }


        #endregion

        #region door open/close things

        /// <summary>
        /// A portal that already reports Open is left alone, so neither event fires for a click
        /// that would change nothing.
        /// </summary>
        private void türÖffnenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!_p.Open)
            {
                if(OnPortalChanging != null) OnPortalChanging(this, null);
                _m.Col = openedDoorColor;
                _p.unlock();
                if (OnPortalChanged != null) OnPortalChanged(this, null);
            }
        }


        /// <summary>
        /// Mirrors the open handler: acts only while the portal reports Open, then sets the closed
        /// colour and locks it.
        /// </summary>
        private void türSchließenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_p.Open)
            {
                if (OnPortalChanging != null) OnPortalChanging(this, null);
                _m.Col = closedDoorColor;
                _p.lockPortal();
                if (OnPortalChanged != null) OnPortalChanged(this, null);
            }
        }

        /// <summary>
        /// Unlike the menu handlers this never skips: it reads the current Open flag and flips it,
        /// so both events fire on every call.
        /// </summary>
        public void togglePortalWithVisibility()
        {
            if (OnPortalChanging != null) OnPortalChanging(this, null);
            if (_p.Open)
            {
                _m.Col = closedDoorColor;
                _p.lockPortal();
            }
            else
            {
                _m.Col = openedDoorColor;
                _p.unlock();
            }
            if (OnPortalChanged != null) OnPortalChanged(this, null);
        }
        #endregion
    }
}
