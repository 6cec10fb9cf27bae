/*
 * Lets the user pick a marker style from a combo box and a size from a track bar, and previews the
 * marker centred over a grid. The fields m_style and m_size hold the choice; every setter or
 * control event changes one of them and then calls updateMarker, which rebuilds m_marker and
 * invalidates the picture box so its Paint handler redraws it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ImageViewer;

namespace Squad_Manager.UI
{
	public partial class MarkerTemplatePreview : UserControl
	{
		/// <summary>
		/// A null template falls back to style None at size 10, which is the track bar's minimum.
		/// </summary>
		public MarkerTemplatePreview(string title, Marker template = null)
		{
			InitializeComponent();
			group.Text = title;
			picPreview.Paint += picPreview_Paint;
			if (template == null)
				Marker = new Marker(Marker.Style.None, Color.Red, 10);
			else
				Marker = template;
		}

		public override string Text
		{
			get { return group.Text; }
			set { group.Text = value; }
		}

		public Marker Marker
		{
			// Only style and size are copied from value, and m_marker is rebuilt in red, so any
			// other settings of the passed marker are not kept. A null value throws.
			set
			{
				MarkerStyle = value.MarkerStyle;
				MarkerSize = value.Size;
				updateMarker();
			}
			get
			{
				return m_marker;
			}
		}

		public bool SizeDependsOnTarget
		{
			get { return chkSizeDependsOnChar.Checked; }
			set { chkSizeDependsOnChar.Checked = value; }
		}

		public Marker.Style MarkerStyle
		{
			get { return m_style; }
			set
			{
				m_style = value;
				// The indexes here must stay in the same order as the switch in
				// comboStyle_SelectedIndexChanged. Changing SelectedIndex raises that handler,
				// which sets m_style again from the index.
				switch(value)
				{
					case Marker.Style.Bracket:
						comboStyle.SelectedIndex = 1;
						break;
					case Marker.Style.BracketReversed:
						comboStyle.SelectedIndex = 2;
						break;
					case Marker.Style.CrossHairs:
						comboStyle.SelectedIndex = 3;
						break;
					case Marker.Style.CrossHairsTarget:
						comboStyle.SelectedIndex = 4;
						break;
					case Marker.Style.Diamond:
						comboStyle.SelectedIndex = 5;
						break;
					case Marker.Style.Line:
						comboStyle.SelectedIndex = 6;
						break;
					case Marker.Style.Square:
						comboStyle.SelectedIndex = 7;
						break;
					case Marker.Style.Triangle:
						comboStyle.SelectedIndex = 8;
						break;
					default:
						comboStyle.SelectedIndex = 0;
						break;
				}
				updateMarker();
			}
		}

		public int MarkerSize
		{
			get
			{
				return m_size;
			}
			set
			{
				// An explicit size turns off the size-depends-on-target option.
				SizeDependsOnTarget = false;
				m_size = value;
				// The track bar range is 10 to 50, and a value outside it throws. Setting it also
				// raises trackSize_ValueChanged.
				trackSize.Value = value;
				updateMarker();
			}
		}

		private void updateMarker()
		{
			m_marker = new Marker(m_style, Color.Red, m_size);
			picPreview.Invalidate();
		}
		private void picPreview_Paint(object sender, PaintEventArgs e)
		{
			// Integer division gives the centre; for example, a width of 101 gives x = 50.
			int x = picPreview.Width / 2;
			int y = picPreview.Height / 2;

			m_marker.Draw(e.Graphics, x, y, 1.0f);
		}
		private void chkSizeDependsOnChar_CheckedChanged(object sender, EventArgs e)
		{
			if (chkSizeDependsOnChar.Checked)
			{
				// Resetting to the minimum raises trackSize_ValueChanged, so m_size becomes 10.
				trackSize.Value = trackSize.Minimum;
			}

			lblSize.Enabled = !chkSizeDependsOnChar.Checked;
			trackSize.Enabled = !chkSizeDependsOnChar.Checked;
			updateMarker();
		}

		private void trackSize_ValueChanged(object sender, EventArgs e)
		{
			m_size = trackSize.Value;
			updateMarker();
		}

		private void comboStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch(comboStyle.SelectedIndex)
			{
				case 0:
					m_style = Marker.Style.Circle;
					break;
				case 1:
					m_style = Marker.Style.Bracket;
					break;
				case 2:
					m_style = Marker.Style.BracketReversed;
					break;
				case 3:
					m_style = Marker.Style.CrossHairs;
					break;
				case 4:
					m_style = Marker.Style.CrossHairsTarget;
					break;
				case 5:
					m_style = Marker.Style.Diamond;
					break;
				case 6:
					m_style = Marker.Style.Line;
					break;
				case 7:
					m_style = Marker.Style.Square;
					break;
				case 8:
					m_style = Marker.Style.Triangle;
					break;
				default:
					m_style = Marker.Style.None;
					break;
			}
			updateMarker();
		}

		private ImageViewer.Marker.Style m_style;
		private int m_size;
		private ImageViewer.Marker m_marker;
	}
}
