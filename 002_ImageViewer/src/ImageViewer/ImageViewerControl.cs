/*
 * A Windows Forms user control that shows an image with zoom, scale calibration and distance
 * measuring, fog-of-war editing by area selection, brush or polygon, and placed position markers.
 * A mouse-state value decides what mouse input means: each mode-starting method closes any open
 * ruler, clears the measure markers and sets that state, and cleanUp returns it to NOTHING.
 * Changes report the screen area they touch through OnContentChange. A control given a master
 * subscribes to the master's OnContentChange, shifts each region by half their size difference and
 * repaints it through BeginInvoke. It also reads calibration, beacon start and mouse state from
 * the master and drops its own image, fog and markers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace ImageViewer
{
	public partial class ImageViewerControl : UserControl
	{
		/// <summary>
		/// Backing delegate for OnZoomChange; every event below follows the same pattern of a
		/// private field plus explicit add and remove accessors.
		/// </summary>
		event ZoomChangedHandler m_zoomChange;
		public event ZoomChangedHandler OnZoomChange
		{
			// Synchronized locks on the instance, so subscribers added or removed from different
			// threads cannot lose each other's combine or remove.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_zoomChange = (ZoomChangedHandler)Delegate.Combine(this.m_zoomChange, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_zoomChange = (ZoomChangedHandler)Delegate.Remove(this.m_zoomChange, value);
			}
		}
		protected void raise_OnZoomChange(double zoom)
		{
			// The handler is copied to a local first, so a remove on another thread between the
			// null check and the call cannot leave a null delegate to invoke.
			ZoomChangedHandler handler = this.m_zoomChange;
			if (handler != null) { handler(zoom); }
		}
		event PositionChangedHandler m_positionChange;
		public event PositionChangedHandler OnPositionChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_positionChange = (PositionChangedHandler)Delegate.Combine(this.m_positionChange, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_positionChange = (PositionChangedHandler)Delegate.Remove(this.m_positionChange, value);
			}
		}
		/// <summary>
		/// Raised with the values passed by the caller; nothing in this part calls it.
		/// </summary>
		protected void raise_OnPositionChange(int x, int y)
		{
			PositionChangedHandler handler = this.m_positionChange;
			if (handler != null) { handler(x, y); }
		}
		event ContentChangedHandler m_contentChange;
		public event ContentChangedHandler OnContentChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_contentChange = (ContentChangedHandler)Delegate.Combine(this.m_contentChange, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_contentChange = (ContentChangedHandler)Delegate.Remove(this.m_contentChange, value);
			}
		}
		/// <summary>
		/// Receives the region of the control that must be redrawn; slaves hook their forceRepaint
		/// here through setMaster.
		/// </summary>
		protected void raise_OnContentChange(Region value)
		{
			ContentChangedHandler handler = this.m_contentChange;
			if (handler != null) { handler(value); }
		}
		event UpdateFrequencyChangedHandler m_updateFrequencyChange;
		public event UpdateFrequencyChangedHandler OnUpdateFrequencyChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_updateFrequencyChange = (UpdateFrequencyChangedHandler)Delegate.Combine(this.m_updateFrequencyChange, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_updateFrequencyChange = (UpdateFrequencyChangedHandler)Delegate.Remove(this.m_updateFrequencyChange, value);
			}
		}
		/// <summary>
		/// With no subscriber the flag is simply dropped.
		/// </summary>
		protected void raise_OnUpdateFrequencyChange([MarshalAs(UnmanagedType.U1)] bool displayingInRealtime)
		{
			UpdateFrequencyChangedHandler handler = this.m_updateFrequencyChange;
			if (handler != null) { handler(displayingInRealtime); }
		}
		event SignalHandler m_fowPaintingEnded;
		public event SignalHandler OnFowPaintingEnded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_fowPaintingEnded = (SignalHandler)Delegate.Combine(this.m_fowPaintingEnded, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_fowPaintingEnded = (SignalHandler)Delegate.Remove(this.m_fowPaintingEnded, value);
			}
		}
		protected void raise_OnFowPaintingEnded()
		{
			SignalHandler handler = this.m_fowPaintingEnded;
			if (handler != null) { handler(); }
		}
		event MouseStateChangedHandler m_mouseStateChange;
		public event MouseStateChangedHandler OnMouseStateChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_mouseStateChange = (MouseStateChangedHandler)Delegate.Combine(this.m_mouseStateChange, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_mouseStateChange = (MouseStateChangedHandler)Delegate.Remove(this.m_mouseStateChange, value);
			}
		}
		protected void raise_OnMouseStateChange(MouseState newState)
		{
			MouseStateChangedHandler handler = this.m_mouseStateChange;
			if (handler != null) { handler(newState); }
		}
		event MarkerChangedHandler m_markerStartChange;
		public event MarkerChangedHandler OnMarkerStartChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_markerStartChange = (MarkerChangedHandler)Delegate.Combine(this.m_markerStartChange, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_markerStartChange = (MarkerChangedHandler)Delegate.Remove(this.m_markerStartChange, value);
			}
		}
		/// <summary>
		/// The marker is passed boxed as ValueType and may be null when the marker is cleared.
		/// </summary>
		protected void raise_OnMarkerStartChange(ValueType marker)
		{
			MarkerChangedHandler handler = this.m_markerStartChange;
			if (handler != null) { handler(marker); }
		}
		event MarkerChangedHandler m_markerEndChange;
		public event MarkerChangedHandler OnMarkerEndChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_markerEndChange = (MarkerChangedHandler)Delegate.Combine(this.m_markerEndChange, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_markerEndChange = (MarkerChangedHandler)Delegate.Remove(this.m_markerEndChange, value);
			}
		}
		protected void raise_OnMarkerEndChange(ValueType marker)
		{
			MarkerChangedHandler handler = this.m_markerEndChange;
			if (handler != null) { handler(marker); }
		}
		event MarkerChangedHandler m_newBeacon;

        public event MarkerChangedHandler OnNewBeacon
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_newBeacon = (MarkerChangedHandler)Delegate.Combine(this.m_newBeacon, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_newBeacon = (MarkerChangedHandler)Delegate.Remove(this.m_newBeacon, value);
            }
        }
        /// <summary>
        /// Raised by the Beacon setter only for a non-null value.
        /// </summary>
        protected void raise_OnNewBeacon(ValueType beacon)
        {
            MarkerChangedHandler handler = this.m_newBeacon;
            if (handler != null) { handler(beacon); }
        }
		event PositionMarkerChangedHandler m_markerAdded;
        public event PositionMarkerChangedHandler OnMarkerAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_markerAdded = (PositionMarkerChangedHandler)Delegate.Combine(this.m_markerAdded, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_markerAdded = (PositionMarkerChangedHandler)Delegate.Remove(this.m_markerAdded, value);
			}
		}
		protected void raise_OnMarkerAdded(Marker marker)
		{
			PositionMarkerChangedHandler handler = this.m_markerAdded;
			if (handler != null) { handler(marker); }
		}
		event PositionMarkerChangedHandler m_markerMoved;
        public event PositionMarkerChangedHandler OnMarkerMoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_markerMoved = (PositionMarkerChangedHandler)Delegate.Combine(this.m_markerMoved, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_markerMoved = (PositionMarkerChangedHandler)Delegate.Remove(this.m_markerMoved, value);
			}
		}
		protected void raise_OnMarkerMoved(Marker marker)
		{
			PositionMarkerChangedHandler handler = this.m_markerMoved;
			if (handler != null) { handler(marker); }
		}
		event PositionMarkerChangedHandler m_markerDeleted;
        public event PositionMarkerChangedHandler OnMarkerDeleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_markerDeleted = (PositionMarkerChangedHandler)Delegate.Combine(this.m_markerDeleted, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_markerDeleted = (PositionMarkerChangedHandler)Delegate.Remove(this.m_markerDeleted, value);
			}
		}
		protected void raise_OnMarkerDeleted(Marker marker)
		{
			PositionMarkerChangedHandler handler = this.m_markerDeleted;
			if (handler != null) { handler(marker); }
		}
		event PositionMarkerChangedHandler m_markerSelected;

        public event PositionMarkerChangedHandler OnMarkerSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_markerSelected = (PositionMarkerChangedHandler)Delegate.Combine(this.m_markerSelected, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_markerSelected = (PositionMarkerChangedHandler)Delegate.Remove(this.m_markerSelected, value);
			}
		}
		protected void raise_OnMarkerSelected(Marker marker)
		{
			PositionMarkerChangedHandler handler = this.m_markerSelected;
			if (handler != null) { handler(marker); }
		}
		event PositionMarkerChangedHandler m_allMarkersCleared;
        public event PositionMarkerChangedHandler OnAllMarkersCleared
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_allMarkersCleared = (PositionMarkerChangedHandler)Delegate.Combine(this.m_allMarkersCleared, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_allMarkersCleared = (PositionMarkerChangedHandler)Delegate.Remove(this.m_allMarkersCleared, value);
			}
		}
		/// <summary>
		/// clearAllPositionMarkers calls this with null, so handlers must accept a null marker.
		/// </summary>
		protected void raise_OnAllMarkersCleared(Marker marker)
		{
			PositionMarkerChangedHandler handler = this.m_allMarkersCleared;
			if (handler != null) { handler(marker); }
		}
		event SignalHandler m_calibrated;
        public event SignalHandler OnCalibrated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_calibrated = (SignalHandler)Delegate.Combine(this.m_calibrated, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_calibrated = (SignalHandler)Delegate.Remove(this.m_calibrated, value);
			}
		}
		protected void raise_OnCalibrated()
		{
			SignalHandler handler = this.m_calibrated;
			if (handler != null) { handler(); }
		}
		event PointToBeAddedToPoly m_pointToBeAddedToPoly;
        public event PointToBeAddedToPoly OnPointToBeAddedToPoly
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_pointToBeAddedToPoly = (PointToBeAddedToPoly)Delegate.Combine(this.m_pointToBeAddedToPoly, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_pointToBeAddedToPoly = (PointToBeAddedToPoly)Delegate.Remove(this.m_pointToBeAddedToPoly, value);
			}
		}
		/// <summary>
		/// The handler gets a pointer to the point and may change it in place; with no subscriber
		/// the result is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool raise_OnPointToBeAddedToPoly(Point* point)
		{
			PointToBeAddedToPoly handler = this.m_pointToBeAddedToPoly;
			if (handler != null) { return handler(point); } return default(bool);
		}
		event PolygonPainted m_polygonReady;
        public event PolygonPainted OnPolygonReady
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_polygonReady = (PolygonPainted)Delegate.Combine(this.m_polygonReady, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_polygonReady = (PolygonPainted)Delegate.Remove(this.m_polygonReady, value);
			}
		}
		protected void raise_OnPolygonReady(Point[] poly)
		{
			PolygonPainted handler = this.m_polygonReady;
			if (handler != null) { handler(poly); }
		}
		event VisibilityRequestHandler m_visibilityRequest;
        public event VisibilityRequestHandler OnVisibilityRequest
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_visibilityRequest = (VisibilityRequestHandler)Delegate.Combine(this.m_visibilityRequest, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_visibilityRequest = (VisibilityRequestHandler)Delegate.Remove(this.m_visibilityRequest, value);
			}
		}
		/// <summary>
		/// Returns null when nobody is subscribed, so callers must be ready for a null array.
		/// </summary>
		protected Point[] raise_OnVisibilityRequest(Point pt)
		{
			VisibilityRequestHandler handler = this.m_visibilityRequest;
			if (handler != null) { return handler(pt); } return default(Point[]);
		}
		event ClickHandler m_unhandledClick;

		public event ClickHandler OnUnhandledClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_unhandledClick = (ClickHandler)Delegate.Combine(this.m_unhandledClick, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_unhandledClick = (ClickHandler)Delegate.Remove(this.m_unhandledClick, value);
			}
		}
		/// <summary>
		/// Passes on a click together with its position in image coordinates.
		/// </summary>
		protected void raise_OnUnhandledClick(Object sender, MouseEventArgs click, Point imageCoords)
		{
			ClickHandler handler = this.m_unhandledClick;
			if (handler != null) { handler(sender, click, imageCoords); }
		}
		IContainer components;

		/// <summary>
		/// Disposes the component container that owns both context menus; the null check covers
		/// disposal before InitializeComponent has run.
		/// </summary>
		private void disposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}



		/// <summary>
		/// Builds the two context menus. contextMenu offers scale calibration, distance measuring,
		/// a fog submenu with add, hide, show-all and hide-all, and a marker submenu with five
		/// fixed styles, a dialog choice and clear-all. markerMenu holds only a delete item. The
		/// distance item starts disabled and is enabled by the CalibrationData setter once a
		/// positive value is set. Layout is suspended while items are added and resumed at the end,
		/// and mouse, leave and drag events of the control are wired to handlers in this class.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ImageViewerControl));
			this.contextMenu = new ContextMenuStrip(this.components);
			this.maßstabEingebenToolStripMenuItem = new ToolStripMenuItem();
			this.entfernungMessenToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripMenuItem1 = new ToolStripSeparator();
			this.fogOfWarToolStripMenuItem = new ToolStripMenuItem();
			this.bereichhinzufügenToolStripMenuItem = new ToolStripMenuItem();
			this.bereichversteckenToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripMenuItem3 = new ToolStripSeparator();
			this.alleszeigenToolStripMenuItem = new ToolStripMenuItem();
			this.allesVersteckenToolStripMenuItem = new ToolStripMenuItem();
			this.positionsmarkerSetzenToolStripMenuItem = new ToolStripMenuItem();
			this.xToolStripMenuItem = new ToolStripMenuItem();
			this.kreisToolStripMenuItem = new ToolStripMenuItem();
			this.rechteckToolStripMenuItem = new ToolStripMenuItem();
			this.dreieckToolStripMenuItem = new ToolStripMenuItem();
			this.diamantToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripMenuItem2 = new ToolStripSeparator();
			this.anderenMarkerSetzenToolStripMenuItem = new ToolStripMenuItem();
			this.alleLöschenToolStripMenuItem = new ToolStripMenuItem();
			this.markerMenu = new ContextMenuStrip(this.components);
			this.löschenToolStripMenuItem = new ToolStripMenuItem();
			this.contextMenu.SuspendLayout();
			this.markerMenu.SuspendLayout();
			this.SuspendLayout();
			this.contextMenu.Items.AddRange(new ToolStripItem[] { this.maßstabEingebenToolStripMenuItem, this.entfernungMessenToolStripMenuItem, this.toolStripMenuItem1, this.fogOfWarToolStripMenuItem, this.positionsmarkerSetzenToolStripMenuItem });
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new Size(196, 98);
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			this.maßstabEingebenToolStripMenuItem.Image = (Image)resources.GetObject("maßstabEingebenToolStripMenuItem.Image");
			this.maßstabEingebenToolStripMenuItem.Name = "maßstabEingebenToolStripMenuItem";
			this.maßstabEingebenToolStripMenuItem.Size = new Size(195, 22);
			this.maßstabEingebenToolStripMenuItem.Text = "&Maßstab kalibrieren...";
			this.maßstabEingebenToolStripMenuItem.Click += new System.EventHandler(this.maßstabEingebenToolStripMenuItem_Click);
			this.entfernungMessenToolStripMenuItem.Enabled = false;
			this.entfernungMessenToolStripMenuItem.Image = (Image)resources.GetObject("entfernungMessenToolStripMenuItem.Image");
			this.entfernungMessenToolStripMenuItem.Name = "entfernungMessenToolStripMenuItem";
			this.entfernungMessenToolStripMenuItem.Size = new Size(195, 22);
			this.entfernungMessenToolStripMenuItem.Text = "&Entfernung messen";
			this.entfernungMessenToolStripMenuItem.Click += new System.EventHandler(this.entfernungMessenToolStripMenuItem_Click);
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new Size(192, 6);
			this.fogOfWarToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.bereichhinzufügenToolStripMenuItem, this.bereichversteckenToolStripMenuItem, this.toolStripMenuItem3, this.alleszeigenToolStripMenuItem, this.allesVersteckenToolStripMenuItem });
			this.fogOfWarToolStripMenuItem.Name = "fogOfWarToolStripMenuItem";
			this.fogOfWarToolStripMenuItem.Size = new Size(195, 22);
			this.fogOfWarToolStripMenuItem.Text = "&Nebel des Krieges";
			this.bereichhinzufügenToolStripMenuItem.Image = (Image)resources.GetObject("bereichhinzufügenToolStripMenuItem.Image");
			this.bereichhinzufügenToolStripMenuItem.Name = "bereichhinzufügenToolStripMenuItem";
			this.bereichhinzufügenToolStripMenuItem.Size = new Size(185, 22);
			this.bereichhinzufügenToolStripMenuItem.Text = "Bereich &hinzufügen...";
			this.bereichhinzufügenToolStripMenuItem.Click += new System.EventHandler(this.bereichhinzufügenToolStripMenuItem_Click);
			this.bereichversteckenToolStripMenuItem.Image = (Image)resources.GetObject("bereichversteckenToolStripMenuItem.Image");
			this.bereichversteckenToolStripMenuItem.Name = "bereichversteckenToolStripMenuItem";
			this.bereichversteckenToolStripMenuItem.Size = new Size(185, 22);
			this.bereichversteckenToolStripMenuItem.Text = "Bereich &verstecken...";
			this.bereichversteckenToolStripMenuItem.Click += new System.EventHandler(this.bereichversteckenToolStripMenuItem_Click);
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new Size(182, 6);
			this.alleszeigenToolStripMenuItem.Image = (Image)resources.GetObject("alleszeigenToolStripMenuItem.Image");
			this.alleszeigenToolStripMenuItem.Name = "alleszeigenToolStripMenuItem";
			this.alleszeigenToolStripMenuItem.Size = new Size(185, 22);
			this.alleszeigenToolStripMenuItem.Text = "Alles &zeigen";
			this.alleszeigenToolStripMenuItem.Click += new System.EventHandler(this.alleszeigenToolStripMenuItem_Click);
			this.allesVersteckenToolStripMenuItem.Image = (Image)resources.GetObject("allesVersteckenToolStripMenuItem.Image");
			this.allesVersteckenToolStripMenuItem.Name = "allesVersteckenToolStripMenuItem";
			this.allesVersteckenToolStripMenuItem.Size = new Size(185, 22);
			this.allesVersteckenToolStripMenuItem.Text = "&Alles verstecken";
			this.allesVersteckenToolStripMenuItem.Click += new System.EventHandler(this.allesVersteckenToolStripMenuItem_Click);
			this.positionsmarkerSetzenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.xToolStripMenuItem, this.kreisToolStripMenuItem, this.rechteckToolStripMenuItem, this.dreieckToolStripMenuItem, this.diamantToolStripMenuItem, this.toolStripMenuItem2, this.anderenMarkerSetzenToolStripMenuItem, this.alleLöschenToolStripMenuItem });
			this.positionsmarkerSetzenToolStripMenuItem.Name = "positionsmarkerSetzenToolStripMenuItem";
			this.positionsmarkerSetzenToolStripMenuItem.Size = new Size(195, 22);
			this.positionsmarkerSetzenToolStripMenuItem.Text = "&Positionsmarker setzen";
			this.xToolStripMenuItem.Name = "xToolStripMenuItem";
			this.xToolStripMenuItem.Size = new Size(202, 22);
			this.xToolStripMenuItem.Text = "&X";
			this.xToolStripMenuItem.Click += new System.EventHandler(this.xToolStripMenuItem_Click);
			this.kreisToolStripMenuItem.Name = "kreisToolStripMenuItem";
			this.kreisToolStripMenuItem.Size = new Size(202, 22);
			this.kreisToolStripMenuItem.Text = "&Kreis";
			this.kreisToolStripMenuItem.Click += new System.EventHandler(this.kreisToolStripMenuItem_Click);
			this.rechteckToolStripMenuItem.Name = "rechteckToolStripMenuItem";
			this.rechteckToolStripMenuItem.Size = new Size(202, 22);
			this.rechteckToolStripMenuItem.Text = "&Rechteck";
			this.rechteckToolStripMenuItem.Click += new System.EventHandler(this.rechteckToolStripMenuItem_Click);
			this.dreieckToolStripMenuItem.Name = "dreieckToolStripMenuItem";
			this.dreieckToolStripMenuItem.Size = new Size(202, 22);
			this.dreieckToolStripMenuItem.Text = "&Dreieck";
			this.dreieckToolStripMenuItem.Click += new System.EventHandler(this.dreieckToolStripMenuItem_Click);
			this.diamantToolStripMenuItem.Name = "diamantToolStripMenuItem";
			this.diamantToolStripMenuItem.Size = new Size(202, 22);
			this.diamantToolStripMenuItem.Text = "D&iamant";
			this.diamantToolStripMenuItem.Click += new System.EventHandler(this.diamantToolStripMenuItem_Click);
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new Size(199, 6);
			this.anderenMarkerSetzenToolStripMenuItem.Image = (Image)resources.GetObject("anderenMarkerSetzenToolStripMenuItem.Image");
			this.anderenMarkerSetzenToolStripMenuItem.Name = "anderenMarkerSetzenToolStripMenuItem";
			this.anderenMarkerSetzenToolStripMenuItem.Size = new Size(202, 22);
			this.anderenMarkerSetzenToolStripMenuItem.Text = "anderen &Marker setzen...";
			this.anderenMarkerSetzenToolStripMenuItem.Click += new System.EventHandler(this.anderenMarkerSetzenToolStripMenuItem_Click);
			this.alleLöschenToolStripMenuItem.Image = (Image)resources.GetObject("alleLöschenToolStripMenuItem.Image");
			this.alleLöschenToolStripMenuItem.Name = "alleLöschenToolStripMenuItem";
			this.alleLöschenToolStripMenuItem.Size = new Size(202, 22);
			this.alleLöschenToolStripMenuItem.Text = "Alle löschen";
			this.alleLöschenToolStripMenuItem.Click += new System.EventHandler(this.alleLöschenToolStripMenuItem_Click);
			this.markerMenu.Items.AddRange(new ToolStripItem[] { this.löschenToolStripMenuItem });
			this.markerMenu.Name = "markerMenu";
			this.markerMenu.Size = new Size(119, 26);
			this.löschenToolStripMenuItem.Image = (Image)resources.GetObject("löschenToolStripMenuItem.Image");
			this.löschenToolStripMenuItem.Name = "löschenToolStripMenuItem";
			this.löschenToolStripMenuItem.Size = new Size(118, 22);
			this.löschenToolStripMenuItem.Text = "&Löschen";
			this.löschenToolStripMenuItem.Click += new System.EventHandler(this.löschenToolStripMenuItem_Click);
			this.AllowDrop = true;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Transparent;
			this.Name = "ImageViewerControl";
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ImageViewerControl_MouseWheel);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.ImageViewerControl_DragOver);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ImageViewerControl_MouseMove);
			this.Leave += new System.EventHandler(this.ImageViewerControl_Leave);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ImageViewerControl_DragDrop);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImageViewerControl_MouseDown);
			this.DragLeave += new System.EventHandler(this.ImageViewerControl_DragLeave);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ImageViewerControl_MouseUp);
			this.contextMenu.ResumeLayout(false);
			this.markerMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Attached as the control's ContextMenuStrip only while the mouse state is NOTHING; see
		/// myMouseState.
		/// </summary>
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem maßstabEingebenToolStripMenuItem;
		private ToolStripMenuItem entfernungMessenToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem fogOfWarToolStripMenuItem;
		private ToolStripMenuItem bereichhinzufügenToolStripMenuItem;
		private ToolStripMenuItem bereichversteckenToolStripMenuItem;
		private ToolStripMenuItem allesVersteckenToolStripMenuItem;
		private ToolStripMenuItem positionsmarkerSetzenToolStripMenuItem;
		private ToolStripMenuItem xToolStripMenuItem;
		private ToolStripMenuItem kreisToolStripMenuItem;
		private ToolStripMenuItem rechteckToolStripMenuItem;
		private ToolStripMenuItem dreieckToolStripMenuItem;
		private ToolStripMenuItem diamantToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem alleLöschenToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem alleszeigenToolStripMenuItem;
		private ToolStripMenuItem anderenMarkerSetzenToolStripMenuItem;
		/// <summary>
		/// Holds the single delete item, which removes the active marker.
		/// </summary>
		private ContextMenuStrip markerMenu;
		private ToolStripMenuItem löschenToolStripMenuItem;
		#region Members

		/// <summary>
		/// Current input mode; written only through myMouseState so the change event and context
		/// menu stay in step.
		/// </summary>
		protected MouseState m_mouseState;
		/// <summary>
		/// Set by setMaster; while non-null this control mirrors that control instead of keeping
		/// its own image, fog, calibration and markers.
		/// </summary>
		protected ImageViewerControl m_master;
		/// <summary>
		/// Controls that have this one as master; setMaster adds and removes entries on the
		/// master's list.
		/// </summary>
		protected readonly LinkedList<ImageViewerControl> m_slaves;
		protected Mutex m_ImageMutex;
		private  Bitmap m_OriginalImage;
		protected Font m_font;

		/// <summary>
		/// Kept so setMaster can unsubscribe exactly the delegate it added to the old master.
		/// </summary>
		private ContentChangedHandler m_contentChangedHandler;

		/// <summary>
		/// Boxed point values; null means not set. MarkerStart and MarkerEnd are the only writers
		/// for the two marker fields.
		/// </summary>
		private System.ValueType m_StartPoint;
		private System.ValueType m_MarkerStart;
		private System.ValueType m_MarkerEnd;

        private ValueType m_Center;

		private ValueType m_beacon;
        private DateTime m_beaconStart;
        /// <summary>
        /// Started by the Beacon setter and disposed in Dispose.
        /// </summary>
        private readonly System.Timers.Timer m_beaconTimer;

		private Graphics g;
		private Rectangle SrcRect;
		private Rectangle DestRect;

		private Selection m_fogOfWar;

		/// <summary>
		/// Kept exactly full: addMarker and removeMarker resize it by one, so it never has empty
		/// slots.
		/// </summary>
		private Marker[] m_positionMarker;
		private Marker m_activeMarker;
		private ValueType m_borderSize;

		/// <summary>
		/// Fog of War BrushSize
		/// </summary>
		private int m_fowBrushSize;
		/// <summary>
		/// FoW
		/// wether to end FoW selecting after drawing or not
		/// </summary>
		private bool m_fowEndAfterStroke;
		/// <summary>
		/// FoW Cursor to use
		/// </summary>
		private Cursor m_fowBrush;

		/// <summary>
		/// polyColor in painting
		/// </summary>
		private ValueType m_polyColor;
		/// <summary>
		/// current points to draw poly with
		/// </summary>
		private Point[] m_polyPoints;
		/// <summary>
		/// other polies on screen
		/// </summary>
		private KeyValuePair<Point[],Color>[] m_otherPolys;

		/// <summary>
		/// Non-null only while a distance window is open; rulerClosing resets it to null.
		/// </summary>
		private DistanceDisplay ruler;

		/// <summary>
		/// should the zoom be able to change on mousewheel?
		/// </summary>
		private bool m_ZoomOnMouseWheel;

		/// <summary>
		/// Current Zoom Factor
		/// </summary>
		private double m_ZoomFactor;
		/// <summary>
		/// CalibrationData
		/// </summary>
		private double m_PixelPerMeter;

		/// <summary>
		/// Times each OnPaint call; the per-paint milliseconds are kept in m_repaintTimes.
		/// </summary>
		private Stopwatch m_repaintTimer;
		private Queue m_repaintTimes;

		private bool m_wasRealtime;

		/// <summary>
		/// Static, so one target value is shared by every instance.
		/// </summary>
		private static double _targetFPS = 10.0;

		private static int numSamples = 25;

		public bool ZoomOnMouseWheel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.m_ZoomOnMouseWheel;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.m_ZoomOnMouseWheel = value;
			}
		}
		/// <summary>
		/// Clamped to the range 0.1 to 5.0, and any result strictly between 0.97 and 1.03 snaps to
		/// exactly 1.
		/// </summary>
		public double ZoomFactor
		{
			get
			{
				return this.m_ZoomFactor;
			}
			set
			{
				// The old value is kept so events fire only on a real change. For example, 5.2
				// becomes 5.0, which raises nothing if the zoom was already 5.0, and 0.98 becomes
				// 1.
				double zf = this.m_ZoomFactor;
				this.m_ZoomFactor = value;
				if (value > 5.0)
				{
					this.m_ZoomFactor = 5.0;
				}
				if (this.m_ZoomFactor < 0.1)
				{
					this.m_ZoomFactor = 0.1;
				}
				if (this.m_ZoomFactor < 1.03 && this.m_ZoomFactor > 0.97)
				{
					this.m_ZoomFactor = 1;
				}
                // Runs even when the zoom did not change; the brush cursor is built from brush
                // size times zoom, so it must be rebuilt for each new zoom.
                fowChangeBrushSize(this.m_fowBrushSize); //updating FoW Cursor
				if (this.m_ZoomFactor != zf)
				{
					this.raise_OnZoomChange(this.m_ZoomFactor);
					// The whole control is reported because every drawn position depends on the
					// zoom.
					this.raise_OnContentChange(this.Everything);
				}
			}
		}
		public static double TargetFPS
		{
			get
			{
				return _targetFPS;
			}
			set
			{
				_targetFPS = value;
			}
		}
		/// <summary>
		/// Setting null only clears the stored beacon; a non-null value also records the start
		/// time, starts the timer and raises OnNewBeacon.
		/// </summary>
		public ValueType Beacon
		{
			set
			{
				this.m_beacon = value;
				if (value != null)
				{
					this.m_beaconStart = DateTime.Now;
					this.m_beaconTimer.Start();
					this.raise_OnNewBeacon(value);
				}
			}
		}
        /// <summary>
        /// Walks up to the master, so every slave reports the master's start time.
        /// </summary>
        public DateTime BeaconStart
        {
            get
            {
                if (this.m_master != null)
                    return this.m_master.BeaconStart;
                return m_beaconStart;
            }
        }
        public ValueType BorderSize
        {
            get
            {
                return this.m_borderSize;
            }
            set
            {
                // Both sides are ValueType, so != compares the boxed references and not the values
                // inside them.
                if (this.m_borderSize != value)
                {
                    this.m_borderSize = value;
                    this.raise_OnContentChange(this.Everything);
                }
            }
        }
        /// <summary>
        /// calibrating data
        /// determines how many pixels form one meter in real life
        /// </summary>
        public double CalibrationData
		{
			get
			{
				// A slave always reports its master's value and ignores its own field.
				return this.m_master != null ? this.m_master.CalibrationData : this.m_PixelPerMeter;
			}
			set
			{
				// Setting this on a slave has no effect. A positive value enables distance
				// measuring and raises OnCalibrated; zero or negative disables measuring and
				// raises nothing.
				if (this.m_master == null)
				{
					this.m_PixelPerMeter = value;
					this.entfernungMessenToolStripMenuItem.Enabled = (value > 0.0);
					if (value > 0.0)
					{
						this.raise_OnCalibrated();
					}
				}
			}
		}
		protected ValueType MarkerStart
		{
			set
			{
				// Only a control without a master stores measure points. The event is raised
				// before the field is updated, and because the comparison is by reference, setting
				// null when already null raises nothing.
				if (this.m_master == null)
				{
                    if ((value != this.m_MarkerStart))
					{
						this.raise_OnMarkerStartChange(value);
					}
					this.m_MarkerStart = value;
				}
			}
		}
		protected ValueType MarkerEnd
		{
			set
			{
				if (this.m_master == null)
				{
					if (value != this.m_MarkerEnd)
					{
						this.raise_OnMarkerEndChange(value);
					}
					this.m_MarkerEnd = value;
				}
			}
		}
		/// <summary>
		/// Walks the master chain to the topmost control and returns that control's own state.
		/// </summary>
		protected virtual MouseState masterMouseState
		{
			get
			{
				if (this.m_master != null)
				{
					return this.m_master.masterMouseState;
				}
				return this.myMouseState;
			}
		}
		protected virtual MouseState myMouseState
		{
			get
			{
				return this.m_mouseState;
			}
			set
			{
				// The event is raised before the state is stored, so handlers that read
				// m_mouseState still see the old mode.
				if (this.m_mouseState != value)
				{
					raise_OnMouseStateChange(value);
				}
				this.m_mouseState = value;
				// The context menu is available only in NOTHING mode; any tool mode takes it away
				// so a right click is not taken by the menu.
				if (value == MouseState.NOTHING)
				{
					this.ContextMenuStrip = this.contextMenu;
				}
				else
				{
					this.ContextMenuStrip = null;
				}
			}
		}
        /// <summary>
        /// Region for whole Control
        /// fastest way to invalidate everything
        /// </summary>
		protected Region Everything
		{
			get
			{
				// Each call returns a new infinite Region; the caller receives a new object that
				// it is free to change.
				Region r = new Region();
				r.MakeInfinite();
				return r;
			}
		}

		/// <summary>
		/// gets the real size of the fow brush
		/// </summary>
		protected int FowActualBrushSize
		{
			get
			{
				// Brush size in screen pixels: a brush of 20 at zoom 1.5 gives 30, and a brush of
				// 4 at zoom 0.1 rounds 0.4 down to 0.
				return (int)Math.Round((double)(this.m_fowBrushSize * this.m_ZoomFactor));
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Redraw event
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The stopwatch is reset after each paint, so every queued value is the time of a
			// single paint.
			m_repaintTimer.Start();
			Rectangle rectangle = e.ClipRectangle;
			this.DrawImage(e.Graphics, rectangle);
			base.OnPaint(e);
			m_repaintTimer.Stop();
			m_repaintTimes.Enqueue(this.m_repaintTimer.ElapsedMilliseconds);
			this.m_repaintTimer.Reset();
			// At most 25 samples are kept; the 26th enqueue drops the oldest.
			if (this.m_repaintTimes.Count > 25)
			{
				this.m_repaintTimes.Dequeue();
			}

		}

		/// <summary>
		/// Resize Event
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSizeChanged(EventArgs e)
		{
			// The destination rectangle always covers the whole client area after a resize.
			DestRect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
			base.OnSizeChanged(e);
			Invalidate();
		}
		/// <summary>
		/// Gets Size of image
		/// </summary>
		/// <returns></returns>
		protected virtual System.Drawing.Size getSize()
		{
			return this.Size;
		}
		/// <summary>
		/// Repaints the roi!
		/// </summary>
		/// <param name="roi"></param>
		protected virtual void forceRepaint(Region roi)
		{
			// A null region is ignored.
			if (roi != null)
			{
				Region FinalRegion = roi;
				// On a slave the region is shifted by half the size difference, keeping the view
				// centred: with a master of 800x600 and a slave of 1000x700 the difference is
				// 200x100, so the region moves by 100 and 50. The clone keeps the master's region
				// unchanged for its other subscribers.
				if (this.m_master != null)
				{
					Size s = this.m_master.getSize();
					Size size = this.getSize() - s;
					Region r = roi.Clone();
					r.Translate(size.Width / 2, size.Height / 2);
					FinalRegion = r;
				}
                // BeginInvoke needs a window handle, so nothing is queued before the control is
                // created. It also moves the invalidate onto the UI thread when the change comes
                // from another thread.
                if (Created)
                {
                    this.BeginInvoke(new fuDelegate(forceRepaintDelegateFucker), new object[] { FinalRegion });
                }
			}
		}

        /// <summary>
        /// The invalidate is done between lockImage and releaseImage; Update then paints at once
        /// when AutoRepaint returns true, otherwise the region waits for a normal paint.
        /// </summary>
        protected void forceRepaintDelegateFucker(Region roi)
        {
            this.lockImage();
            Invalidate(roi);
            this.releaseImage();
            if (this.AutoRepaint())
            {
                Update();
            }
        }
		/// <summary>
		/// Adds a new positionMarker and changes it to the current style
		/// </summary>
		/// <param name="s"></param>
		protected void addPositionMarker(Marker.Style s)
		{
			//Random?
			if (s == Marker.Style.None)
			{
                // Style None asks for a random style; Next(1, 9) yields a value from 1 to 8, which
                // is cast to Marker.Style.
                Random r = new Random();
                s = (Marker.Style) r.Next(1, 9);
			}
			Marker m = new Marker(s);
			this.addMarker(m);
		}

		/// <summary>
		/// Select one of the present markers as active one
		/// </summary>
		/// <param name="m"></param>
		protected void setActiveMarker(Marker m)
		{
			// A marker that is not in the list clears the selection, and null behaves the same
			// way. OnMarkerSelected fires only if the active marker actually changes.
			bool eventThrown = false;
			if (Array.IndexOf<Marker>(m_positionMarker, m) >= 0)
			{
				//thow event only if new Marker
				if (m_activeMarker != m)
					eventThrown = true;
				m_activeMarker = m;
			}
			else
			{
				if (m_activeMarker != null)
					eventThrown = true;
				m_activeMarker = null;
			}
			if (eventThrown)
			{
				this.raise_OnMarkerSelected(this.m_activeMarker);
			}
		}
		#endregion
		#region API

		public void ShowActualSize()
		{
            ZoomFactor = 1.0;
		}
		/// <summary>
		/// Detaches from any current master by unsubscribing the stored handler and leaving its
		/// slave list, then attaches to the new one if it is not null. Passing null only detaches.
		/// </summary>
		public virtual void setMaster(ImageViewerControl master)
		{
			if (m_master != null)
			{
				m_master.OnContentChange -= this.m_contentChangedHandler;
				this.m_contentChangedHandler = null;
				m_master.m_slaves.Remove(this);
			}
			this.m_master = master;
			if (master != null)
			{
                // The zoom is copied once from the master. Calibration is cleared through the
                // field because the CalibrationData setter does nothing once m_master is set.
                ZoomFactor = master.ZoomFactor;
				ZoomOnMouseWheel = false;
				this.m_PixelPerMeter = 0.0;
				entfernungMessenToolStripMenuItem.Enabled = false;
				ContextMenuStrip = null;
				m_OriginalImage = null;
				m_fogOfWar = null;
				m_Center = null;
				// Clears this control's own markers, which raises the cleared and content events
				// on this control.
				this.clearAllPositionMarkers();
                // After this, every region the master reports as changed is repainted here through
                // forceRepaint.
                ContentChangedHandler handlerDelegate = new ContentChangedHandler(this.forceRepaint);
                m_contentChangedHandler = handlerDelegate;
                m_master.OnContentChange += handlerDelegate;
				m_master.m_slaves.AddLast(this);
			}
			// Raised in both cases so that this control and any of its own slaves redraw
			// everything.
			raise_OnContentChange(this.Everything);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool hasMaster()
		{
			return this.m_master != null;
		}

		/// <summary>
		/// Closes any ruler, clears the measure points and enters PLACE_MARKER with a hand cursor.
		/// </summary>
		public virtual void addMarker(Marker m)
		{
			if (this.ruler != null)
			{
				this.ruler.Close();
			}
			this.Cursor = Cursors.Hand;
			MarkerStart = null;
			MarkerEnd = null;
			this.myMouseState = MouseState.PLACE_MARKER;
			// A new marker grows the array by one and raises OnMarkerAdded. A marker already
			// present is moved to the end by putting the last element in its slot: with [A,B,C],
			// adding B gives [A,C,C], then [A,C,B]. Either way the marker ends up last and becomes
			// active.
			int index = Array.IndexOf<Marker>(m_positionMarker, m);
			if (index < 0)
			{
				Array.Resize<Marker>(ref m_positionMarker, m_positionMarker.Length + 1);
				raise_OnMarkerAdded(m);
			}
			else
			{
				m_positionMarker[index] = m_positionMarker[m_positionMarker.Length - 1];
			}
			m_positionMarker[m_positionMarker.Length - 1] = m;
			this.setActiveMarker(m);
			raise_OnContentChange(this.getMarkerRegion(m));
		}
		/// <summary>
		/// Removes by moving the last element into the freed slot and shrinking, so order is not
		/// kept: removing A from [A,B,C] gives [C,B]. A marker that is not in the list, including
		/// null, changes nothing and raises nothing.
		/// </summary>
		public virtual void removeMarker(Marker m)
		{
			int index;
			if ((index = Array.IndexOf<Marker>(m_positionMarker, m)) >= 0)
			{
				m_positionMarker[index] = m_positionMarker[m_positionMarker.Length - 1];
				Array.Resize<Marker>(ref m_positionMarker, m_positionMarker.Length - 1);
				raise_OnMarkerDeleted(m);
				raise_OnContentChange(this.getMarkerRegion(m));
				// The selection is cleared after any successful removal, even if the removed
				// marker was not the active one.
				this.setActiveMarker(null);
			}
		}
		public virtual void clearAllPositionMarkers()
		{
			// The color scheme is reset so new markers start again from its beginning; the whole
			// control is then redrawn.
			Array.Resize<Marker>(ref m_positionMarker, 0);
			Marker.resetColorScheme();
			this.raise_OnAllMarkersCleared(null);
			this.raise_OnContentChange(Everything);
		}
		public virtual Marker getActiveMarker()
		{
			return this.m_activeMarker;
		}
		/// <summary>
		/// Enters SCALE mode with a cross cursor after closing any ruler and clearing the measure
		/// points.
		/// </summary>
		public void calibrateScale()
		{
			if (this.ruler != null)
			{
				this.ruler.Close();
			}
			this.Cursor = Cursors.Cross;
			MarkerStart = null;
			MarkerEnd = null;
			myMouseState = MouseState.SCALE;
		}
		/// <summary>
		/// Acts as a toggle: with no ruler it opens a distance window in MARK mode; with one open
		/// it closes it, and rulerClosing then resets the state.
		/// </summary>
		public void measureDistance()
		{
			if (this.ruler == null)
			{
				myMouseState = MouseState.MARK;
				this.Cursor = Cursors.Cross;
				this.ruler = new DistanceDisplay();
				this.ruler.Show(this);
				this.ruler.Closing += new System.ComponentModel.CancelEventHandler(rulerClosing);
			}
			else
			{
				this.ruler.Close();
			}
		}
		/// <summary>
		/// Both markers must be non-null; the distance comes from the overload that takes
		/// coordinates.
		/// </summary>
		public double getCalibratedDistance(Marker A, Marker B)
		{
			return getCalibratedDistance(A.Coord, B.Coord);
		}
		public void fowStartSelectChange([MarshalAs(UnmanagedType.U1)] bool show, [MarshalAs(UnmanagedType.U1)] bool autoFinish)
		{
			if (this.ruler != null)
			{
				this.ruler.Close();
			}

			// Remembers whether the fog edit ends after one stroke; fowEndChanges sets this back
			// to true.
			this.m_fowEndAfterStroke = autoFinish;

			this.Cursor = Cursors.Cross;
			MarkerStart = null;
			MarkerEnd = null;
			// Only one state remains: ADD_SELECTION when show is true, otherwise REMOVE_SELECTION.
			myMouseState = MouseState.ADD_SELECTION;
			if (!show)
			{
				myMouseState = MouseState.REMOVE_SELECTION;
			}
		}
		/// <summary>
		/// Same as the three-argument overload with autoFinish set to true.
		/// </summary>
		public void fowStartSelectChange([MarshalAs(UnmanagedType.U1)] bool show)
		{
			this.fowStartSelectChange(show, true);
		}
		public void fowStartPaintChange([MarshalAs(UnmanagedType.U1)] bool show, int brushSize, [MarshalAs(UnmanagedType.U1)] bool autoFinish)
		{
			if (this.ruler != null)
			{
				this.ruler.Close();
			}

			this.m_fowEndAfterStroke = autoFinish;

			MarkerStart = null;
			MarkerEnd = null;
			// The painting state must be set before fowChangeBrushSize, because that method builds
			// the brush cursor only while fowIsPainting is true.
			myMouseState = MouseState.ADD_BBRUSH;
			if (!show)
			{
				myMouseState = MouseState.REMOVE_BRUSH;
			}
			fowChangeBrushSize(brushSize);

		}
		public void fowStartPaintChange([MarshalAs(UnmanagedType.U1)] bool show, int brushSize)
		{
			this.fowStartPaintChange(show, brushSize, true);
		}
		/// <summary>
		/// Raises OnFowPaintingEnded, then returns to NOTHING mode with the default cursor.
		/// </summary>
		public void fowEndChanges()
		{
			this.m_fowEndAfterStroke = true;
			this.raise_OnFowPaintingEnded();
			this.cleanUp();
		}
		/// <summary>
		/// Resets the cursor, the measure points and the mouse state; the NOTHING state brings the
		/// context menu back.
		/// </summary>
		public void cleanUp()
		{
			this.Cursor = Cursors.Default;
			this.MarkerStart = null;
			this.MarkerEnd = null;
			this.myMouseState = MouseState.NOTHING;
		}
		public void fowChangeBrushSize(int brushSize)
		{
			// The size is always stored, but the cursor is rebuilt only in a painting mode, scaled
			// by the current zoom through FowActualBrushSize.
			this.m_fowBrushSize = brushSize;
			if (this.fowIsPainting())
			{
				Cursor cursor = GlobalCursorHelper.createCustomBrushCursor(this.FowActualBrushSize);
				this.m_fowBrush = cursor;
				this.Cursor = cursor;
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool fowIsPainting()
		{
			return this.myMouseState == MouseState.ADD_BBRUSH || this.myMouseState == MouseState.REMOVE_BRUSH;
		}
		/// <summary>
		/// A null polygon is ignored; otherwise only the polygon's own region is reported as
		/// changed.
		/// </summary>
		public void fowShowPolygon(Point[] poly)
		{
            if (poly != null)
            {
                FogOfWar.addPolygon(poly);
                raise_OnContentChange(getPolyRegion(poly));
            }
		}

		public void fowHidePolygon(Point[] poly)
		{
			if (poly != null)
			{
				this.FogOfWar.subPolygon(poly);
                raise_OnContentChange(getPolyRegion(poly));
			}
		}
		/// <summary>
		/// Starts polygon drawing with an empty point list and a cross cursor; the whole control is
		/// invalidated directly here rather than through OnContentChange.
		/// </summary>
		public void startPaintingPolygon(ValueType baseColor)
		{
            m_polyColor = baseColor;
			this.m_polyPoints = new Point[0];
			this.myMouseState = MouseState.PAINT_POLY;
			this.Cursor = Cursors.Cross;
			this.Invalidate(this.Everything);
		}
		/// <summary>
		/// Leaves polygon mode through cleanUp and reports everything as changed.
		/// </summary>
		public void cancelPaintingPolygon()
		{
			this.cleanUp();
			this.raise_OnContentChange(this.Everything);
		}
        /// <summary>
        /// Stores the caller's array itself, so later changes to its elements are seen by this
        /// control.
        /// </summary>
        public void setOtherPolygons(ref KeyValuePair<Point[],Color>[] polys)
		{
			this.m_otherPolys = polys;
			this.Invalidate(Everything);
		}
		public void clearOtherPolygons()
		{
			this.m_otherPolys = null;
		}
		#endregion
		#region Event zeugs
		/// <summary>
		/// Leaving the control cancels any mode and closes an open ruler.
		/// </summary>
		public void ImageViewerControl_Leave(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
			myMouseState = MouseState.NOTHING;
			if (this.ruler != null)
				this.ruler.Close();
		}
		/// <summary>
		/// Clearing the ruler reference lets measureDistance open a new window next time; the
		/// measure points are cleared and everything is redrawn.
		/// </summary>
		private void rulerClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.ruler = null;
			this.MarkerStart = null;
			this.MarkerEnd = null;
			this.Cursor = Cursors.Default;
			raise_OnContentChange(this.Everything);
		}

        /// <summary>
        /// converts a color to itself with only 25% Opaqueness
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private static Color getTransparentPolyColor(Color c)
        {
            // An alpha of 64 out of 255 gives about 25 percent opacity; the color's red, green and
            // blue stay the same.
            return Color.FromArgb(64, c);
        }

        /// <summary>
        /// converts a color to itself with half the brightness
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private static Color getDarkerPolyColor(Color c)
        {
            // Shifting right by one halves each channel, so (200,100,51) becomes (100,50,25); the
            // result is fully opaque whatever the input alpha was.
            return Color.FromArgb(c.R >> 1, c.G >> 1, c.B >> 1);
        }

		/// <summary>
		/// Closes a poly by adding the first point to it, and then it is added to the fow
		/// </summary>
		private void closePoly()
		{
			if (m_polyPoints != null)
			{
				int len = m_polyPoints.Length;
				// Fewer than three points cannot form an area, so such a polygon is left as it is.
				if (len >= 3)
				{
					Point p = m_polyPoints[0];
					// Repeats the first point at the end to close the outline; three points become
					// four.
					Array.Resize<Point>(ref m_polyPoints, len + 1);
					m_polyPoints[m_polyPoints.Length - 1] = p;
					raise_OnPolygonReady(this.m_polyPoints);
                    Invalidate(getPolyRegion(m_polyPoints));
					// A new empty array is assigned instead of clearing the old one, so the array
					// handed to OnPolygonReady is not changed afterwards.
					m_polyPoints = new Point[0];


				}
			}
		}

		private void ImageViewerControl_MouseWheel(object sender, MouseEventArgs e)
		{
			// Wheel zoom works only on a control with an image, no master and ZoomOnMouseWheel
			// enabled. Each notch moves the zoom by 0.1, and the ZoomFactor setter clamps and
			// snaps the result; 0.9 plus 0.1 lands within the snap band and becomes exactly 1.
			if (Image != null && m_master==null && ZoomOnMouseWheel)
			{
				if (e.Delta > 0)
				{
					ZoomFactor = ZoomFactor + 0.1;
				}else if (e.Delta < 0)
				{
					ZoomFactor = ZoomFactor - 0.1;
				}
			}
		}

		/// <summary>
		/// The menu handlers below only forward to the public methods, so a menu click and an API
		/// call take the same path.
		/// </summary>
		private void maßstabEingebenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.calibrateScale();
		}

		private void entfernungMessenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			measureDistance();
		}

		private void bereichhinzufügenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.fowStartSelectChange(true);
		}

		private void bereichversteckenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.fowStartSelectChange(false);
		}

		private void allesVersteckenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.fowChangeAll(false);
		}

		private void alleszeigenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.fowChangeAll(true);
		}

		/// <summary>
		/// The fixed-style items pass a concrete style, so the random choice in addPositionMarker
		/// is not used here.
		/// </summary>
		private void xToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.addPositionMarker(Marker.Style.CrossHairs);
		}

		private void kreisToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.addPositionMarker(Marker.Style.Circle);
		}

		private void rechteckToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.addPositionMarker(Marker.Style.Square);
		}

		private void dreieckToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.addPositionMarker(Marker.Style.Triangle);
		}

		private void diamantToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.addPositionMarker(Marker.Style.Diamond);
		}

		private void alleLöschenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.clearAllPositionMarkers();
		}

		private void anderenMarkerSetzenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// A marker is added only when the dialog ends with OK.
			SelectMarker sm = new SelectMarker();
			if (sm.ShowDialog() == DialogResult.OK)
			{
				addMarker(sm.getMarker());
			}
		}

		private void löschenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.removeMarker(this.getActiveMarker());
		}

		/// <summary>
		/// A completed drop deselects the marker and returns to NOTHING mode.
		/// </summary>
		private void ImageViewerControl_DragDrop(object sender, DragEventArgs e)
		{
			this.setActiveMarker(null);
			this.cleanUp();
		}

		private void ImageViewerControl_DragLeave(object sender, EventArgs e)
		{
			// Leaving during a drag removes the active marker; with no active marker, removeMarker
			// finds no match and does nothing.
			this.removeMarker(this.getActiveMarker());
		}

		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			// The context menu is cancelled while in ZOOM mode.
			if (this.myMouseState == MouseState.ZOOM)
			{
				e.Cancel = true;
			}
		}
        #endregion
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
		{
			if (b)
			{
				// The nested finally blocks make sure base disposal and the beacon timer's
				// disposal still run if an earlier step throws.
				try
				{
					this.disposeComponents();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						this.m_beaconTimer.Dispose();
					}
				}
			}
			else
			{
				// On the finalizer path only the base class is called; no managed objects are
				// touched here.
				base.Dispose(false);
			}
		}
	}
}
