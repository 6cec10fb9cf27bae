/*
 * Shows one character's physical, stun and overflow damage in a window and lets the user edit
 * them. setCharacter loads labels and bars from m_char.C, resizes the form around the bars, and
 * subscribes CharDamageChanged so later changes to the character refresh the display. User edits
 * on the bars or the death checkbox go through damageChanged and overflowChanged, which write all
 * three values back with setDamage. While the form writes to its own controls it sets
 * m_ignoreChanges, so any control events raised by those writes are dropped instead of being fed
 * back to the character.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Squad_Manager.Actors;
using Squad_Manager.UI;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Squad_Manager
{
    /// <summary>
    /// Zusammenfassung für DamageMonitor.
    /// </summary>
    public class DamageMonitor : System.Windows.Forms.Form
    {
	protected CharManager m_char;
	private System.Windows.Forms.Label labelOver;
	private System.Windows.Forms.Label shutter;
	/// <summary>
	/// True only while the form is updating its own controls; every change handler does nothing
	/// while it is set.
	/// </summary>
	protected bool m_ignoreChanges;
	private System.Windows.Forms.Label labelCharName;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label labelWil;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.Label label6;
	private System.Windows.Forms.Label labelKon;
	private System.Windows.Forms.Button buttonClose;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label labelModifier;
	private DamageBar.DamageBarControl physDamageBar;
	private DamageBar.DamageBarControl stunDamageBar;
	private DamageOverflowBar.DamageOverflowBarControl overflowBar;
	private System.Windows.Forms.CheckBox checkDeath;
	/// <summary>
	/// Erforderliche Designervariable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	public DamageMonitor()
	{
	    InitializeComponent();

	    physDamageBar.OnDamageChange += new DamageBar.DamageChangedEventHandler (damageChanged);
	    stunDamageBar.OnDamageChange += new DamageBar.DamageChangedEventHandler (damageChanged);
	    overflowBar.OnOverflowChange += new DamageOverflowBar.OverflowChangedEventHandler (overflowChanged);

	    // The shutter label fills the whole client area and starts hidden; it is handed to the
	    // main form instance.
	    Form1.getInstance().registerShutter(shutter);

	    m_ignoreChanges = false;
	}


	public void setCharacter (CharManager theChar)
	{
	    int		yMin, yMax, yBar;
	    Point	pc;

	    // The height of the taller damage bar and of the overflow bar are subtracted here and
	    // added back after setBoxes, so the form and the lower controls shift by however much
	    // those heights change. Example: if the taller bar goes from 331 to 200 and the overflow
	    // bar from 100 to 68, the form shrinks by 163 and the overflow bar moves up 131.
	    yMin = yMax = Height;
	    // save some variables
	    pc = overflowBar.Location;
	    yBar = pc.Y;
	    pc = labelOver.Location;
	    yMax = pc.Y;
	    // diminish the height
	    if (physDamageBar.Height > stunDamageBar.Height) {
		yMin -= physDamageBar.Height;
		yBar -= physDamageBar.Height;
		yMax -= physDamageBar.Height;
	    } else {
		yMin -= stunDamageBar.Height;
		yBar -= stunDamageBar.Height;
		yMax -= stunDamageBar.Height;
	    }
	    yMin -= overflowBar.Height;

	    m_char = theChar;

	    labelCharName.Text = m_char.C.Name;
	    Text = String.Format ("Zustandsmonitor {0}",
				  m_char.C.Name);
	    labelKon.Text = String.Format ("{0}",
					   m_char.C.getAttributeValue(Attribute.Type.BOD, false));
	    labelWil.Text = String.Format ("{0}",
					   m_char.C.getAttributeValue(Attribute.Type.WIL, false));
	    if (m_char.C.isUnconscious()) {
		labelModifier.Text = "n/a";						   
	    } else {
		int	i = m_char.C.getDamageModifier();
		labelModifier.Text = i.ToString();						   
	    }
	    // Set before the bars and checkbox are written, so the loading itself is not sent back
	    // through setDamage.
	    m_ignoreChanges = true;
	    physDamageBar.setBoxes(m_char.C.getDamageBoxes(false), false);
	    stunDamageBar.setBoxes(m_char.C.getDamageBoxes(true), false);
	    physDamageBar.setDamage(m_char.C.getCurrentDamage(false));
	    stunDamageBar.setDamage(m_char.C.getCurrentDamage(true));

	    overflowBar.setBoxes(m_char.C.getAttributeValue(Attribute.Type.BOD, false));
	    overflowBar.setOverflow(m_char.C.getCurrentOverflow());
	    if (m_char.C.isDead()) {
		checkDeath.Checked = true;
	    } else {
		checkDeath.Checked = false;
	    }
	    m_ignoreChanges = false;

	    // restore the vars
	    if (physDamageBar.Height > stunDamageBar.Height) {
		yMin += physDamageBar.Height;
		yBar += physDamageBar.Height;
		yMax += physDamageBar.Height;
	    } else {
		yMin += stunDamageBar.Height;
		yBar += stunDamageBar.Height;
		yMax += stunDamageBar.Height;
	    }
	    yMin += overflowBar.Height;

	    // Only the vertical positions change; the X coordinates are kept.
	    Height = yMin;
	    overflowBar.Location = new Point (overflowBar.Location.X, yBar);
	    labelOver.Location = new Point (labelOver.Location.X, yMax);
	    checkDeath.Location = new Point (checkDeath.Location.X, yBar);
	    m_char.C.OnDamageChange += new CharacterDamageChangedEventHandler (CharDamageChanged);

	    Invalidate(true);
	}

	/// <summary>
	/// The parameters are not used; all values are reread from the character.
	/// </summary>
	public void CharDamageChanged (int physical, int stun, int overflow)
	{
	    if (m_ignoreChanges) {
	    } else {
		// Also stops the checkbox change below from reaching overflowChanged through
		// checkDeath_CheckedChanged.
		m_ignoreChanges = true;
		if (m_char.C.isUnconscious()) {
		    labelModifier.Text = "n/a";
		} else {
		    int		i = m_char.C.getDamageModifier();

		    labelModifier.Text = i.ToString();
		}
		physDamageBar.setDamage(m_char.C.getCurrentDamage(false));
		stunDamageBar.setDamage(m_char.C.getCurrentDamage(true));
		overflowBar.setOverflow(m_char.C.getCurrentOverflow());
		if (m_char.C.isDead()) {
		    checkDeath.Checked = true;
		} else {
		    checkDeath.Checked = false;
		}
		m_ignoreChanges = false;
		Invalidate(true);
	    }
	}
	/// <summary>
	/// Die verwendeten Ressourcen bereinigen.
	/// </summary>
	private void ReleaseComponents()
	{
	    if( components != null )
	    {
		components.Dispose();
	    }
	}

	#region Vom Windows Form-Designer generierter Code
	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung. 
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent()
	{
	    System.ComponentModel.ComponentResourceManager resources = null;

	    resources = new System.ComponentModel.ComponentResourceManager(typeof(DamageMonitor));
	    this.labelCharName = new System.Windows.Forms.Label();
	    this.label2 = new System.Windows.Forms.Label();
	    this.labelWil = new System.Windows.Forms.Label();
	    this.label4 = new System.Windows.Forms.Label();
	    this.label5 = new System.Windows.Forms.Label();
	    this.label6 = new System.Windows.Forms.Label();
	    this.labelKon = new System.Windows.Forms.Label();
	    this.buttonClose = new System.Windows.Forms.Button();
	    this.label1 = new System.Windows.Forms.Label();
	    this.labelModifier = new System.Windows.Forms.Label();
	    this.stunDamageBar = new DamageBar.DamageBarControl();
	    this.physDamageBar = new DamageBar.DamageBarControl();
	    this.overflowBar = new DamageOverflowBar.DamageOverflowBarControl();
	    this.checkDeath = new System.Windows.Forms.CheckBox();
	    this.labelOver = new System.Windows.Forms.Label();
	    this.shutter = new System.Windows.Forms.Label();
	    this.SuspendLayout();
	    // 
	    // labelCharName
	    // 
	    this.labelCharName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
	    this.labelCharName.BackColor = System.Drawing.Color.Transparent;
	    this.labelCharName.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	    this.labelCharName.Location = new System.Drawing.Point(12, 9);
	    this.labelCharName.Name = "labelCharName";
	    this.labelCharName.Size = new System.Drawing.Size(225, 34);
	    this.labelCharName.TabIndex = 0;
	    this.labelCharName.Text = "Charaktername";
	    this.labelCharName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
	    // 
	    // label2
	    // 
	    this.label2.BackColor = System.Drawing.Color.Transparent;
	    this.label2.Location = new System.Drawing.Point(12, 43);
	    this.label2.Name = "label2";
	    this.label2.Size = new System.Drawing.Size(100, 32);
	    this.label2.TabIndex = 1;
	    this.label2.Text = "körperliche\r\nSchadensleiste";
	    this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
	    // 
	    // labelWil
	    // 
	    this.labelWil.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
	    this.labelWil.BackColor = System.Drawing.Color.Transparent;
	    this.labelWil.Location = new System.Drawing.Point(207, 75);
	    this.labelWil.Name = "labelWil";
	    this.labelWil.Size = new System.Drawing.Size(30, 13);
	    this.labelWil.TabIndex = 2;
	    this.labelWil.Text = "##";
	    // 
	    // label4
	    // 
	    this.label4.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
	    this.label4.BackColor = System.Drawing.Color.Transparent;
	    this.label4.Location = new System.Drawing.Point(137, 43);
	    this.label4.Name = "label4";
	    this.label4.Size = new System.Drawing.Size(100, 32);
	    this.label4.TabIndex = 3;
	    this.label4.Text = "geistige\r\nSchadensleiste";
	    this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
	    // 
	    // label5
	    // 
	    this.label5.BackColor = System.Drawing.Color.Transparent;
	    this.label5.Location = new System.Drawing.Point(12, 75);
	    this.label5.Name = "label5";
	    this.label5.Size = new System.Drawing.Size(65, 13);
	    this.label5.TabIndex = 4;
	    this.label5.Text = "Konstitution:";
	    // 
	    // label6
	    // 
	    this.label6.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
	    this.label6.BackColor = System.Drawing.Color.Transparent;
	    this.label6.Location = new System.Drawing.Point(137, 75);
	    this.label6.Name = "label6";
	    this.label6.Size = new System.Drawing.Size(65, 13);
	    this.label6.TabIndex = 5;
	    this.label6.Text = "Willenskraft:";
	    // 
	    // labelKon
	    // 
	    this.labelKon.BackColor = System.Drawing.Color.Transparent;
	    this.labelKon.Location = new System.Drawing.Point(82, 75);
	    this.labelKon.Name = "labelKon";
	    this.labelKon.Size = new System.Drawing.Size(30, 13);
	    this.labelKon.TabIndex = 6;
	    this.labelKon.Text = "##";
	    // 
	    // buttonClose
	    // 
	    this.buttonClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
	    this.buttonClose.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
	    this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	    this.buttonClose.ForeColor = System.Drawing.Color.Black;
	    this.buttonClose.Location = new System.Drawing.Point(140, 572);
	    this.buttonClose.Name = "buttonClose";
	    this.buttonClose.Size = new System.Drawing.Size(100, 23);
	    this.buttonClose.TabIndex = 0;
	    this.buttonClose.Text = "Schließen";
	    this.buttonClose.UseVisualStyleBackColor = false;
	    this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
	    // 
	    // label1
	    // 
	    this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
	    this.label1.BackColor = System.Drawing.Color.Transparent;
	    this.label1.Location = new System.Drawing.Point(12, 556);
	    this.label1.Name = "label1";
	    this.label1.Size = new System.Drawing.Size(160, 13);
	    this.label1.TabIndex = 9;
	    this.label1.Text = "aktueller Würfelpool Modifikator:";
	    // 
	    // labelModifier
	    // 
	    this.labelModifier.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
	    this.labelModifier.BackColor = System.Drawing.Color.Transparent;
	    this.labelModifier.Location = new System.Drawing.Point(178, 556);
	    this.labelModifier.Name = "labelModifier";
	    this.labelModifier.Size = new System.Drawing.Size(41, 13);
	    this.labelModifier.TabIndex = 10;
	    this.labelModifier.Text = "-#";
	    // 
	    // stunDamageBar
	    // 
	    this.stunDamageBar.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
	    this.stunDamageBar.BackColor = System.Drawing.Color.White;
	    this.stunDamageBar.Cursor = System.Windows.Forms.Cursors.Default;
	    this.stunDamageBar.Location = new System.Drawing.Point(137, 97);
	    this.stunDamageBar.MaximumSize = new System.Drawing.Size(100, 331);
	    this.stunDamageBar.MinimumSize = new System.Drawing.Size(100, 34);
	    this.stunDamageBar.Name = "stunDamageBar";
	    this.stunDamageBar.Size = new System.Drawing.Size(100, 331);
	    this.stunDamageBar.TabIndex = 2;
	    // 
	    // physDamageBar
	    // 
	    this.physDamageBar.BackColor = System.Drawing.Color.White;
	    this.physDamageBar.Cursor = System.Windows.Forms.Cursors.Default;
	    this.physDamageBar.Location = new System.Drawing.Point(12, 97);
	    this.physDamageBar.MaximumSize = new System.Drawing.Size(100, 331);
	    this.physDamageBar.MinimumSize = new System.Drawing.Size(100, 34);
	    this.physDamageBar.Name = "physDamageBar";
	    this.physDamageBar.Size = new System.Drawing.Size(100, 331);
	    this.physDamageBar.TabIndex = 1;
	    // 
	    // overflowBar
	    // 
	    this.overflowBar.BackColor = System.Drawing.Color.White;
	    this.overflowBar.Location = new System.Drawing.Point(12, 448);
	    this.overflowBar.MaximumSize = new System.Drawing.Size(166, 100);
	    this.overflowBar.MinimumSize = new System.Drawing.Size(34, 34);
	    this.overflowBar.Name = "overflowBar";
	    this.overflowBar.Size = new System.Drawing.Size(166, 100);
	    this.overflowBar.TabIndex = 3;
	    // 
	    // checkDeath
	    // 
	    this.checkDeath.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
	    this.checkDeath.AutoSize = true;
	    this.checkDeath.BackColor = System.Drawing.Color.Transparent;
	    this.checkDeath.Location = new System.Drawing.Point(195, 448);
	    this.checkDeath.Name = "checkDeath";
	    this.checkDeath.Size = new System.Drawing.Size(42, 17);
	    this.checkDeath.TabIndex = 4;
	    this.checkDeath.Text = "Tot";
	    this.checkDeath.UseVisualStyleBackColor = false;
	    this.checkDeath.CheckedChanged += new System.EventHandler(this.checkDeath_CheckedChanged);
	    // 
	    // labelOver
	    // 
	    this.labelOver.AutoSize = true;
	    this.labelOver.BackColor = System.Drawing.Color.Transparent;
	    this.labelOver.Location = new System.Drawing.Point(13, 432);
	    this.labelOver.Name = "labelOver";
	    this.labelOver.Size = new System.Drawing.Size(113, 13);
	    this.labelOver.TabIndex = 15;
	    this.labelOver.Text = "überzähliger Schaden:";
	    // 
	    // shutter
	    // 
	    this.shutter.Dock = System.Windows.Forms.DockStyle.Fill;
	    this.shutter.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	    this.shutter.Location = new System.Drawing.Point(0, 0);
	    this.shutter.Name = "shutter";
	    this.shutter.Size = new System.Drawing.Size(249, 607);
	    this.shutter.TabIndex = 16;
	    this.shutter.Text = "\'B\' drücken, um die Oberfläche wieder sichtbar zu machen...";
	    this.shutter.TextAlign = System.Drawing.ContentAlignment.TopCenter;
	    this.shutter.Visible = false;
	    // 
	    // DamageMonitor
	    // 
	    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	    this.BackColor = System.Drawing.Color.Black;
	    this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
	    this.ClientSize = new System.Drawing.Size(249, 607);
	    this.Controls.Add(this.shutter);
	    this.Controls.Add(this.labelOver);
	    this.Controls.Add(this.checkDeath);
	    this.Controls.Add(this.overflowBar);
	    this.Controls.Add(this.stunDamageBar);
	    this.Controls.Add(this.physDamageBar);
	    this.Controls.Add(this.labelModifier);
	    this.Controls.Add(this.label1);
	    this.Controls.Add(this.buttonClose);
	    this.Controls.Add(this.labelKon);
	    this.Controls.Add(this.label6);
	    this.Controls.Add(this.label5);
	    this.Controls.Add(this.label4);
	    this.Controls.Add(this.labelWil);
	    this.Controls.Add(this.label2);
	    this.Controls.Add(this.labelCharName);
	    this.ForeColor = System.Drawing.Color.Lime;
	    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
	    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	    this.MaximizeBox = false;
	    this.MinimizeBox = false;
	    this.Name = "DamageMonitor";
	    this.Text = "Zustandsmonitor";
	    this.ResumeLayout(false);
	    this.PerformLayout();

	}
	#endregion

	private void buttonClose_Click(object sender, System.EventArgs e)
	{
	    Close();
	}

	/// <summary>
	/// Called for either damage bar; barId is not used, and both bars are read and sent together.
	/// </summary>
	public void damageChanged (int barId)
	{
	    if (m_ignoreChanges) {
	    } else {
		int pdmg = physDamageBar.getDamage();
		int sdmg = stunDamageBar.getDamage();
		int odmg;

		// Overflow only applies once physical damage fills every box. Example: with 10 boxes and 7
		// damage, death is cleared and overflow reset to 0.
		if (pdmg < m_char.C.getDamageBoxes(false)) {
		    checkDeath.Checked = false;
		    overflowBar.setOverflow(0);
		}
		odmg = overflowBar.getOverflow();
		m_char.C.setDamage (pdmg, sdmg, odmg);
		Focus();
	    }
	}

	/// <summary>
	/// barId -1 marks a call from the death checkbox.
	/// </summary>
	public void overflowChanged (int barId)
	{
	    if (m_ignoreChanges) {
	    } else {
		int odmg = overflowBar.getOverflow();
		int pdmg = physDamageBar.getDamage();
		int sdmg = stunDamageBar.getDamage();

		// Checking death forces overflow one past BOD. Example: BOD 4 gives overflow 5.
		if (barId == -1 && checkDeath.Checked){
		    odmg = 1 + m_char.C.getAttributeValue (Attribute.Type.BOD,
							   false);
		} else {
		    // Overflow below BOD cannot mean death, so the checkbox is cleared.
		    if (odmg < m_char.C.getAttributeValue (Attribute.Type.BOD,
							   false)) {
			checkDeath.Checked = false;
		    }
		}
		// Any overflow implies full physical damage, so the physical value is raised to the box
		// count.
		if (odmg > 0) {
		    pdmg = m_char.C.getDamageBoxes(false);
		}
		m_char.C.setDamage (pdmg, sdmg, odmg);
		Focus();
	    }
	}

	private void checkDeath_CheckedChanged(object sender, System.EventArgs e)
	{
	    overflowChanged (-1);
	}

	/// <summary>
	/// Designer components are released first; base.Dispose still runs if that throws.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
	    if (disposing) {
		try {
		    ReleaseComponents();
		} finally {
		    base.Dispose (true);
		}
	    } else {
		base.Dispose (false);
	    }
	}
    }
}
