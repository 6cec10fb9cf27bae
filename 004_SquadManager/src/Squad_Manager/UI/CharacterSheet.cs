/*
 * Shows and edits one character in a WinForms window. setCharacter binds a CharManager, fills
 * every control from it and subscribes to its change events; from then on the change handlers and
 * update methods rewrite the controls whenever the data changes. User edits flow the other way:
 * text boxes, pop-up pickers, check lists and context menus call into m_char, and most are
 * followed by the update method that rebuilds the affected list from scratch. The
 * ignoreAttributeChanges flag is shared between updateAttributes and the attribute click handlers
 * so that text written by code never opens an editor. Two timers delay hiding the NPC controls and
 * repaint scrolled panels, and generateAttributes rolls a complete random NPC.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Squad_Manager.Actors;
using Squad_Manager.Equipment;
using Squad_Manager.Properties;
using Squad_Manager.Technical;
using Character = Squad_Manager.Actors.Character;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Squad_Manager.UI {
    /// <summary>
    /// Form that starts with m_char set to null and needs setCharacter before the user can act on
    /// it, because nearly every handler reads m_char without a null check. InitializeComponent
    /// builds the controls and wires the handlers; the rest of the class keeps those controls in
    /// step with the bound character in both directions.
    /// </summary>
    public class CharacterSheet : Form {
        #region Designer

        /// <summary>
        /// Owns the context menus and timers created with it in InitializeComponent, so Dispose
        /// releases them together through this container.
        /// </summary>
        private IContainer components;
        private PictureBox picChar;
        private Label labelCharName;
        private TextBox textDescription;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private TextBox textCha;
        private Label label7;
        private TextBox textEdge;
        private Label label8;
        /// <summary>
        /// Shows the remaining points; clicking it opens contextCurrentEdge instead of a value
        /// picker, while Up/Down still go through singleValueKeyDown.
        /// </summary>
        private TextBox textCurEdge;
        private Label label9;
        private TextBox textGes;
        private Label label10;
        private TextBox textInt;
        private Label label11;
        private TextBox textEssenz;
        private Label labelMagic;
        /// <summary>
        /// Shows the natural magic or resonance value, or "-" when mundane; a click opens the
        /// awakening menu when mundane and a value picker otherwise.
        /// </summary>
        private TextBox textMag;
        private Label label13;
        private TextBox textRea;
        private Label label14;
        private TextBox textLog;
        private Label label15;
        /// <summary>
        /// Display only, with no event handlers; updateAttributes writes two values separated by a
        /// slash.
        /// </summary>
        private TextBox textIni;
        private Label labelAstralIni;
        private TextBox textAstralIni;
        private Label label17;
        private TextBox textStr;
        private Label label18;
        private TextBox textWil;
        private Label label19;
        private TextBox textDurch;
        private Label label20;
        /// <summary>
        /// Display only; updateCommlinks writes the best commlink initiative here, with an optional
        /// " +1" suffix.
        /// </summary>
        private TextBox textMatrixIni;
        private Panel panelMain;
        private Label label21;
        private Label label16;
        private ListView listSkills;
        private Label label22;
        private ColumnHeader colName;
        private ColumnHeader colWert;
        private ColumnHeader colAttr;
        private ContextMenuStrip skillsContextMenu;
        private ToolStripMenuItem skillHinzufügenToolStripMenuItem;
        private ToolStripMenuItem skillEntfernenToolStripMenuItem;
        private ToolStripMenuItem skillÄndernToolStripMenuItem;
        private ProgressBar progressPhys;
        private ProgressBar progressStun;
        private Label label23;
        private Label label24;
        private LinkLabel linkDamageMonitor;
        private LinkLabel linkInflictDamage;
        private ToolStripMenuItem probeAblegenToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private Label labelArmor;
        private ContextMenuStrip portraitContextMenu;
        private ToolStripMenuItem neuesBildladenToolStripMenuItem;
        private ToolStripMenuItem bildLöschenToolStripMenuItem;
        /// <summary>
        /// Added first to Controls in InitializeComponent, so it sits at index 0, the top of the
        /// z-order; attribute pickers are inserted at index 1, just beneath it.
        /// </summary>
        private Label shutter;
        private CheckedListBox chkWeapons;
        private ContextMenuStrip weaponsContextMenu;
        private ToolStripMenuItem weaponHinzufügenToolStripMenuItem;
        private ToolStripMenuItem weaponEntfernenToolStripMenuItem;
        private ToolStripMenuItem weaponKommentarAnzeigenToolStripMenuItem;
        /// <summary>
        /// Its designer text is copied into Tag by the constructor and reused as a format string by
        /// updateModifierTable on every refresh.
        /// </summary>
        private Label lblAllModifiers;
        private Label lblTotalModifier;
        private ToolStripMenuItem weaponBearbeitenToolStripMenuItem;
        private TextBox textKon;
        private LinkLabel linkStabilize;
        private CheckedListBox chkCommlinks;
        private ContextMenuStrip commlinksContextMenu;
        private Label label12;
        private ToolStripMenuItem bildExportierenToolStripMenuItem;
        private ToolStripMenuItem commlinkHinzufügenToolStripMenuItem;
        private ToolStripMenuItem commlinkBearbeitenToolStripMenuItem;
        private ToolStripMenuItem commlinkEntfernenToolStripMenuItem;
        /// <summary>
        /// Overlay editor shown on top of labelCharName when the label is clicked; Return commits,
        /// Escape or losing focus hides it.
        /// </summary>
        private TextBox textCharName;
        private Label labelMetatype;
        /// <summary>
        /// Overlay picker shown on top of labelMetatype; labelMetatype_Click clears it and refills
        /// it from the Character.Race values on every click, replacing the resource strings loaded
        /// in InitializeComponent.
        /// </summary>
        private ComboBox comboMetatype;
        private CheckBox checkIsNSC;
        /// <summary>
        /// Fires 2000 ms after the mouse leaves the name label or the NPC controls, then hides
        /// those controls and stops itself.
        /// </summary>
        private Timer timerHideCheckbox;
        private ContextMenuStrip contextCurrentEdge;
        private ToolStripMenuItem edgepunktAusgebenToolStripMenuItem;
        private ToolStripMenuItem edgepunktVerheizenToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem einenEdgepunktAuffüllenToolStripMenuItem;
        private ToolStripMenuItem edgeKomplettAuffüllenToolStripMenuItem;
        /// <summary>
        /// Its items are cleared and rebuilt from Character.Awakened values each time it opens, so
        /// the placeholder item only exists until the first opening.
        /// </summary>
        private ContextMenuStrip contextMagicAttribute;
        private ToolStripMenuItem contextMagicPlaceholderToolStripMenuItem;
        private LinkLabel linkGenerateValues;
        private ToolStripMenuItem bildAusDemInternetLadenToolStripMenuItem;
        private Panel panelLeft;
        /// <summary>
        /// One-shot 50 ms timer that the scroll and mouse-wheel handlers start; its tick
        /// invalidates both panels and stops it again.
        /// </summary>
        private Timer timerRepaint;
        private CheckedListBox chkArmors;
        private Label label25;
        private ContextMenuStrip armorsContextMenu;
        private ToolStripMenuItem armorHinzufügenToolStripMenuItem;
        private ToolStripMenuItem armorBearbeitenToolStripMenuItem;
        private ToolStripMenuItem armorEntfernenToolStripMenuItem;
        private ListBox listAmmo;
        private Label label26;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem nachladenToolStripMenuItem;
        /// <summary>
        /// The last three entries of its drop-down (separator, new ammunition, unload) stay fixed;
        /// weaponsContextMenu_Opening removes and re-inserts ammunition entries in front of them.
        /// </summary>
        private ToolStripMenuItem munitionLadenToolStripMenuItem;
        private ToolStripMenuItem WaffeNeueMunitionToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem entladenToolStripMenuItem;
        private ContextMenuStrip ammunitionContextMenu;
        private ToolStripMenuItem ammoAddToolStripMenuItem;
        private ToolStripMenuItem ammoModifyToolStripMenuItem;
        private ToolStripMenuItem ammoRemoveToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem signaturfarbeSetzenToolStripMenuItem;
        private ToolStripMenuItem signaturfarbeLöschenToolStripMenuItem;
        private ColorDialog colorPicker;

        /// <summary>
        /// Null until setCharacter is called; every handler below dereferences it directly.
        /// </summary>
        private CharManager m_char;
        /// <summary>
        /// True while code writes attribute text; attributeClicked is wired to TextChanged as well
        /// as Click, so without this guard every programmatic update would pop up a picker.
        /// </summary>
        private bool ignoreAttributeChanges;
        /// <summary>
        /// Created on first use, disposed and set back to null when its window closes, so each
        /// later request builds a fresh browser.
        /// </summary>
        private ImageWebBrowser imageBrowser;
        /// <summary>
        /// Static, so it is shared by all sheets in the process; generateAttributes increments it
        /// each time it renames a default-named character, giving successive NPCs increasing
        /// numbers starting at 1.
        /// </summary>
        private static int npcCounter = 1;

        /// <summary>
        /// Standard designer disposal: only on an explicit Dispose call are the components in the
        /// container released, then the base form cleans up its own controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: creates every control, applies localized resources, wires the
        /// event handlers and nests controls into the panels, with layout suspended until all of
        /// them are configured and then resumed in one pass.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            var resources = new ComponentResourceManager(typeof (CharacterSheet));
            picChar = new PictureBox();
            portraitContextMenu = new ContextMenuStrip(components);
            neuesBildladenToolStripMenuItem = new ToolStripMenuItem();
            bildAusDemInternetLadenToolStripMenuItem = new ToolStripMenuItem();
            bildExportierenToolStripMenuItem = new ToolStripMenuItem();
            bildLöschenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem6 = new ToolStripSeparator();
            signaturfarbeSetzenToolStripMenuItem = new ToolStripMenuItem();
            signaturfarbeLöschenToolStripMenuItem = new ToolStripMenuItem();
            labelCharName = new Label();
            textDescription = new TextBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            textKon = new TextBox();
            label6 = new Label();
            textCha = new TextBox();
            label7 = new Label();
            contextCurrentEdge = new ContextMenuStrip(components);
            edgepunktAusgebenToolStripMenuItem = new ToolStripMenuItem();
            edgepunktVerheizenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripSeparator();
            einenEdgepunktAuffüllenToolStripMenuItem = new ToolStripMenuItem();
            edgeKomplettAuffüllenToolStripMenuItem = new ToolStripMenuItem();
            textEdge = new TextBox();
            label8 = new Label();
            textCurEdge = new TextBox();
            label9 = new Label();
            textGes = new TextBox();
            label10 = new Label();
            textInt = new TextBox();
            label11 = new Label();
            textEssenz = new TextBox();
            labelMagic = new Label();
            contextMagicAttribute = new ContextMenuStrip(components);
            contextMagicPlaceholderToolStripMenuItem = new ToolStripMenuItem();
            textMag = new TextBox();
            label13 = new Label();
            textRea = new TextBox();
            label14 = new Label();
            textLog = new TextBox();
            label15 = new Label();
            textIni = new TextBox();
            labelAstralIni = new Label();
            textAstralIni = new TextBox();
            label17 = new Label();
            textStr = new TextBox();
            label18 = new Label();
            textWil = new TextBox();
            label19 = new Label();
            textDurch = new TextBox();
            label20 = new Label();
            textMatrixIni = new TextBox();
            panelMain = new Panel();
            listAmmo = new ListBox();
            ammunitionContextMenu = new ContextMenuStrip(components);
            ammoAddToolStripMenuItem = new ToolStripMenuItem();
            ammoModifyToolStripMenuItem = new ToolStripMenuItem();
            ammoRemoveToolStripMenuItem = new ToolStripMenuItem();
            chkArmors = new CheckedListBox();
            armorsContextMenu = new ContextMenuStrip(components);
            armorHinzufügenToolStripMenuItem = new ToolStripMenuItem();
            armorBearbeitenToolStripMenuItem = new ToolStripMenuItem();
            armorEntfernenToolStripMenuItem = new ToolStripMenuItem();
            label26 = new Label();
            label25 = new Label();
            chkCommlinks = new CheckedListBox();
            commlinksContextMenu = new ContextMenuStrip(components);
            commlinkHinzufügenToolStripMenuItem = new ToolStripMenuItem();
            commlinkBearbeitenToolStripMenuItem = new ToolStripMenuItem();
            commlinkEntfernenToolStripMenuItem = new ToolStripMenuItem();
            label12 = new Label();
            chkWeapons = new CheckedListBox();
            weaponsContextMenu = new ContextMenuStrip(components);
            weaponHinzufügenToolStripMenuItem = new ToolStripMenuItem();
            weaponBearbeitenToolStripMenuItem = new ToolStripMenuItem();
            weaponKommentarAnzeigenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            nachladenToolStripMenuItem = new ToolStripMenuItem();
            munitionLadenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem5 = new ToolStripSeparator();
            WaffeNeueMunitionToolStripMenuItem = new ToolStripMenuItem();
            entladenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem4 = new ToolStripSeparator();
            weaponEntfernenToolStripMenuItem = new ToolStripMenuItem();
            listSkills = new ListView();
            colName = new ColumnHeader();
            colWert = new ColumnHeader();
            colAttr = new ColumnHeader();
            skillsContextMenu = new ContextMenuStrip(components);
            probeAblegenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            skillHinzufügenToolStripMenuItem = new ToolStripMenuItem();
            skillÄndernToolStripMenuItem = new ToolStripMenuItem();
            skillEntfernenToolStripMenuItem = new ToolStripMenuItem();
            label22 = new Label();
            label21 = new Label();
            label16 = new Label();
            progressPhys = new ProgressBar();
            progressStun = new ProgressBar();
            label23 = new Label();
            label24 = new Label();
            linkDamageMonitor = new LinkLabel();
            linkInflictDamage = new LinkLabel();
            labelArmor = new Label();
            shutter = new Label();
            lblAllModifiers = new Label();
            lblTotalModifier = new Label();
            linkStabilize = new LinkLabel();
            textCharName = new TextBox();
            labelMetatype = new Label();
            comboMetatype = new ComboBox();
            checkIsNSC = new CheckBox();
            timerHideCheckbox = new Timer(components);
            linkGenerateValues = new LinkLabel();
            panelLeft = new Panel();
            timerRepaint = new Timer(components);
            colorPicker = new ColorDialog();
            ((ISupportInitialize) picChar).BeginInit();
            portraitContextMenu.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            contextCurrentEdge.SuspendLayout();
            contextMagicAttribute.SuspendLayout();
            panelMain.SuspendLayout();
            ammunitionContextMenu.SuspendLayout();
            armorsContextMenu.SuspendLayout();
            commlinksContextMenu.SuspendLayout();
            weaponsContextMenu.SuspendLayout();
            skillsContextMenu.SuspendLayout();
            panelLeft.SuspendLayout();
            SuspendLayout();

            // picChar
            resources.ApplyResources(picChar, "picChar");
            picChar.BorderStyle = BorderStyle.Fixed3D;
            picChar.ContextMenuStrip = portraitContextMenu;
            picChar.Image = Resources.Dummy;
            picChar.Name = "picChar";
            picChar.TabStop = false;
            picChar.Paint += picChar_Paint;

            // portraitContextMenu
            portraitContextMenu.Items.AddRange(new ToolStripItem[] {
                neuesBildladenToolStripMenuItem,
                bildAusDemInternetLadenToolStripMenuItem,
                bildExportierenToolStripMenuItem,
                bildLöschenToolStripMenuItem,
                toolStripMenuItem6,
                signaturfarbeSetzenToolStripMenuItem,
                signaturfarbeLöschenToolStripMenuItem
            });
            portraitContextMenu.Name = "portraitContextMenu";
            resources.ApplyResources(portraitContextMenu, "portraitContextMenu");
            portraitContextMenu.Opening += portraitContextMenu_Opening;

            neuesBildladenToolStripMenuItem.Name = "neuesBildladenToolStripMenuItem";
            resources.ApplyResources(neuesBildladenToolStripMenuItem, "neuesBildladenToolStripMenuItem");
            neuesBildladenToolStripMenuItem.Click += neuesBildladenToolStripMenuItem_Click;

            bildAusDemInternetLadenToolStripMenuItem.Name = "bildAusDemInternetLadenToolStripMenuItem";
            resources.ApplyResources(bildAusDemInternetLadenToolStripMenuItem, "bildAusDemInternetLadenToolStripMenuItem");
            bildAusDemInternetLadenToolStripMenuItem.Click += bildAusDemInternetLadenToolStripMenuItem_Click;

            bildExportierenToolStripMenuItem.Name = "bildExportierenToolStripMenuItem";
            resources.ApplyResources(bildExportierenToolStripMenuItem, "bildExportierenToolStripMenuItem");
            bildExportierenToolStripMenuItem.Click += bildExportierenToolStripMenuItem_Click;

            bildLöschenToolStripMenuItem.Name = "bildLöschenToolStripMenuItem";
            resources.ApplyResources(bildLöschenToolStripMenuItem, "bildLöschenToolStripMenuItem");
            bildLöschenToolStripMenuItem.Click += bildLöschenToolStripMenuItem_Click;

            toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(toolStripMenuItem6, "toolStripMenuItem6");

            signaturfarbeSetzenToolStripMenuItem.Name = "signaturfarbeSetzenToolStripMenuItem";
            resources.ApplyResources(signaturfarbeSetzenToolStripMenuItem, "signaturfarbeSetzenToolStripMenuItem");
            signaturfarbeSetzenToolStripMenuItem.Click += signaturfarbeSetzenToolStripMenuItem_Click;

            signaturfarbeLöschenToolStripMenuItem.Name = "signaturfarbeLöschenToolStripMenuItem";
            resources.ApplyResources(signaturfarbeLöschenToolStripMenuItem, "signaturfarbeLöschenToolStripMenuItem");
            signaturfarbeLöschenToolStripMenuItem.Click += signaturfarbeLöschenToolStripMenuItem_Click;

            // labelCharName
            resources.ApplyResources(labelCharName, "labelCharName");
            labelCharName.BackColor = Color.Transparent;
            labelCharName.Cursor = Cursors.IBeam;
            labelCharName.Name = "labelCharName";
            labelCharName.Click += labelCharName_Click;
            labelCharName.MouseEnter += labelCharName_MouseEnter;
            labelCharName.MouseLeave += labelCharName_MouseLeave;

            // textDescription
            textDescription.AcceptsReturn = true;
            resources.ApplyResources(textDescription, "textDescription");
            textDescription.BackColor = Color.Black;
            textDescription.ForeColor = Color.Lime;
            textDescription.Name = "textDescription";
            textDescription.TextChanged += textDescription_TextChanged;
            textDescription.Enter += textDescription_Enter;
            textDescription.Leave += textDescription_Leave;

            // tableLayoutPanel1
            tableLayoutPanel1.BackColor = Color.Black;
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(label2, 2, 0);
            tableLayoutPanel1.Controls.Add(label3, 4, 0);
            tableLayoutPanel1.Controls.Add(label4, 6, 0);
            tableLayoutPanel1.Controls.Add(label5, 0, 1);
            tableLayoutPanel1.Controls.Add(textKon, 1, 1);
            tableLayoutPanel1.Controls.Add(label6, 2, 1);
            tableLayoutPanel1.Controls.Add(textCha, 3, 1);
            tableLayoutPanel1.Controls.Add(label7, 4, 1);
            tableLayoutPanel1.Controls.Add(textEdge, 5, 1);
            tableLayoutPanel1.Controls.Add(label8, 6, 1);
            tableLayoutPanel1.Controls.Add(textCurEdge, 7, 1);
            tableLayoutPanel1.Controls.Add(label9, 0, 2);
            tableLayoutPanel1.Controls.Add(textGes, 1, 2);
            tableLayoutPanel1.Controls.Add(label10, 2, 2);
            tableLayoutPanel1.Controls.Add(textInt, 3, 2);
            tableLayoutPanel1.Controls.Add(label11, 4, 2);
            tableLayoutPanel1.Controls.Add(textEssenz, 5, 2);
            tableLayoutPanel1.Controls.Add(labelMagic, 6, 2);
            tableLayoutPanel1.Controls.Add(textMag, 7, 2);
            tableLayoutPanel1.Controls.Add(label13, 0, 3);
            tableLayoutPanel1.Controls.Add(textRea, 1, 3);
            tableLayoutPanel1.Controls.Add(label14, 2, 3);
            tableLayoutPanel1.Controls.Add(textLog, 3, 3);
            tableLayoutPanel1.Controls.Add(label15, 4, 3);
            tableLayoutPanel1.Controls.Add(textIni, 5, 3);
            tableLayoutPanel1.Controls.Add(labelAstralIni, 6, 3);
            tableLayoutPanel1.Controls.Add(textAstralIni, 7, 3);
            tableLayoutPanel1.Controls.Add(label17, 0, 4);
            tableLayoutPanel1.Controls.Add(textStr, 1, 4);
            tableLayoutPanel1.Controls.Add(label18, 2, 4);
            tableLayoutPanel1.Controls.Add(textWil, 3, 4);
            tableLayoutPanel1.Controls.Add(label19, 4, 4);
            tableLayoutPanel1.Controls.Add(textDurch, 5, 4);
            tableLayoutPanel1.Controls.Add(label20, 6, 4);
            tableLayoutPanel1.Controls.Add(textMatrixIni, 7, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            resources.ApplyResources(label1, "label1");
            label1.BackColor = Color.Black;
            tableLayoutPanel1.SetColumnSpan(label1, 2);
            label1.Name = "label1";

            resources.ApplyResources(label2, "label2");
            label2.BackColor = Color.Black;
            tableLayoutPanel1.SetColumnSpan(label2, 2);
            label2.Name = "label2";

            resources.ApplyResources(label3, "label3");
            label3.BackColor = Color.Black;
            tableLayoutPanel1.SetColumnSpan(label3, 2);
            label3.Name = "label3";

            resources.ApplyResources(label4, "label4");
            label4.BackColor = Color.Black;
            tableLayoutPanel1.SetColumnSpan(label4, 2);
            label4.Name = "label4";

            resources.ApplyResources(label5, "label5");
            label5.BackColor = Color.Black;
            label5.Name = "label5";

            textKon.BackColor = Color.Black;
            textKon.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textKon, "textKon");
            textKon.ForeColor = Color.Lime;
            textKon.Name = "textKon";
            textKon.Click += attributeClicked;
            textKon.TextChanged += attributeClicked;
            textKon.KeyDown += attributeKeyDown;
            textKon.MouseEnter += attributeShowFrame;
            textKon.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label6, "label6");
            label6.BackColor = Color.Black;
            label6.Name = "label6";

            textCha.BackColor = Color.Black;
            textCha.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textCha, "textCha");
            textCha.ForeColor = Color.Lime;
            textCha.Name = "textCha";
            textCha.Click += attributeClicked;
            textCha.TextChanged += attributeClicked;
            textCha.KeyDown += attributeKeyDown;
            textCha.MouseEnter += attributeShowFrame;
            textCha.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label7, "label7");
            label7.BackColor = Color.Black;
            label7.ContextMenuStrip = contextCurrentEdge;
            label7.Name = "label7";

            // contextCurrentEdge
            contextCurrentEdge.Items.AddRange(new ToolStripItem[] {
                edgepunktAusgebenToolStripMenuItem,
                edgepunktVerheizenToolStripMenuItem,
                toolStripMenuItem3,
                einenEdgepunktAuffüllenToolStripMenuItem,
                edgeKomplettAuffüllenToolStripMenuItem
            });
            contextCurrentEdge.Name = "contextCurrentEdge";
            resources.ApplyResources(contextCurrentEdge, "contextCurrentEdge");
            contextCurrentEdge.Opening += contextCurrentEdge_Opening;

            edgepunktAusgebenToolStripMenuItem.Name = "edgepunktAusgebenToolStripMenuItem";
            resources.ApplyResources(edgepunktAusgebenToolStripMenuItem, "edgepunktAusgebenToolStripMenuItem");
            edgepunktAusgebenToolStripMenuItem.Click += edgepunktAusgebenToolStripMenuItem_Click;

            resources.ApplyResources(edgepunktVerheizenToolStripMenuItem, "edgepunktVerheizenToolStripMenuItem");
            edgepunktVerheizenToolStripMenuItem.Name = "edgepunktVerheizenToolStripMenuItem";
            edgepunktVerheizenToolStripMenuItem.Click += edgepunktVerheizenToolStripMenuItem_Click;

            toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");

            einenEdgepunktAuffüllenToolStripMenuItem.Name = "einenEdgepunktAuffüllenToolStripMenuItem";
            resources.ApplyResources(einenEdgepunktAuffüllenToolStripMenuItem, "einenEdgepunktAuffüllenToolStripMenuItem");
            einenEdgepunktAuffüllenToolStripMenuItem.Click += einenEdgepunktAuffüllenToolStripMenuItem_Click;

            edgeKomplettAuffüllenToolStripMenuItem.Name = "edgeKomplettAuffüllenToolStripMenuItem";
            resources.ApplyResources(edgeKomplettAuffüllenToolStripMenuItem, "edgeKomplettAuffüllenToolStripMenuItem");
            edgeKomplettAuffüllenToolStripMenuItem.Click += edgeKomplettAuffüllenToolStripMenuItem_Click;

            textEdge.BackColor = Color.Black;
            textEdge.BorderStyle = BorderStyle.None;
            textEdge.ContextMenuStrip = contextCurrentEdge;
            resources.ApplyResources(textEdge, "textEdge");
            textEdge.ForeColor = Color.Lime;
            textEdge.Name = "textEdge";
            textEdge.Click += singleValueClicked;
            textEdge.KeyDown += singleValueKeyDown;
            textEdge.MouseEnter += attributeShowFrame;
            textEdge.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label8, "label8");
            label8.BackColor = Color.Black;
            label8.ContextMenuStrip = contextCurrentEdge;
            label8.Name = "label8";

            textCurEdge.BackColor = Color.Black;
            textCurEdge.BorderStyle = BorderStyle.None;
            textCurEdge.ContextMenuStrip = contextCurrentEdge;
            resources.ApplyResources(textCurEdge, "textCurEdge");
            textCurEdge.ForeColor = Color.Lime;
            textCurEdge.Name = "textCurEdge";
            textCurEdge.Click += textCurEdge_Click;
            textCurEdge.KeyDown += singleValueKeyDown;
            textCurEdge.MouseEnter += attributeShowFrame;
            textCurEdge.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";

            textGes.BackColor = Color.Black;
            textGes.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textGes, "textGes");
            textGes.ForeColor = Color.Lime;
            textGes.Name = "textGes";
            textGes.Click += attributeClicked;
            textGes.TextChanged += attributeClicked;
            textGes.KeyDown += attributeKeyDown;
            textGes.MouseEnter += attributeShowFrame;
            textGes.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";

            textInt.BackColor = Color.Black;
            textInt.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textInt, "textInt");
            textInt.ForeColor = Color.Lime;
            textInt.Name = "textInt";
            textInt.Click += attributeClicked;
            textInt.TextChanged += attributeClicked;
            textInt.KeyDown += attributeKeyDown;
            textInt.MouseEnter += attributeShowFrame;
            textInt.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";

            textEssenz.BackColor = Color.Black;
            textEssenz.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textEssenz, "textEssenz");
            textEssenz.ForeColor = Color.Lime;
            textEssenz.Name = "textEssenz";
            textEssenz.KeyUp += textEssenz_KeyUp;
            textEssenz.Leave += textEssenz_Leave;
            textEssenz.MouseEnter += attributeShowFrame;
            textEssenz.MouseLeave += attributeHideFrame;

            resources.ApplyResources(labelMagic, "labelMagic");
            labelMagic.ContextMenuStrip = contextMagicAttribute;
            labelMagic.ForeColor = Color.Gray;
            labelMagic.Name = "labelMagic";

            // contextMagicAttribute
            contextMagicAttribute.Items.AddRange(new ToolStripItem[] {
                contextMagicPlaceholderToolStripMenuItem
            });
            contextMagicAttribute.Name = "contextMagicAttribute";
            resources.ApplyResources(contextMagicAttribute, "contextMagicAttribute");
            contextMagicAttribute.Opening += contextMagicAttribute_Opening;

            resources.ApplyResources(contextMagicPlaceholderToolStripMenuItem, "contextMagicPlaceholderToolStripMenuItem");
            contextMagicPlaceholderToolStripMenuItem.Name = "contextMagicPlaceholderToolStripMenuItem";

            textMag.BackColor = Color.Black;
            textMag.BorderStyle = BorderStyle.None;
            textMag.ContextMenuStrip = contextMagicAttribute;
            resources.ApplyResources(textMag, "textMag");
            textMag.ForeColor = Color.Gray;
            textMag.Name = "textMag";
            textMag.Click += textMag_Click;
            textMag.KeyDown += singleValueKeyDown;
            textMag.MouseEnter += attributeShowFrame;
            textMag.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";

            textRea.BackColor = Color.Black;
            textRea.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textRea, "textRea");
            textRea.ForeColor = Color.Lime;
            textRea.Name = "textRea";
            textRea.Click += attributeClicked;
            textRea.TextChanged += attributeClicked;
            textRea.KeyDown += attributeKeyDown;
            textRea.MouseEnter += attributeShowFrame;
            textRea.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label14, "label14");
            label14.Name = "label14";

            textLog.BackColor = Color.Black;
            textLog.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textLog, "textLog");
            textLog.ForeColor = Color.Lime;
            textLog.Name = "textLog";
            textLog.Click += attributeClicked;
            textLog.TextChanged += attributeClicked;
            textLog.KeyDown += attributeKeyDown;
            textLog.MouseEnter += attributeShowFrame;
            textLog.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label15, "label15");
            label15.Name = "label15";

            textIni.BackColor = Color.Black;
            textIni.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textIni, "textIni");
            textIni.ForeColor = Color.Lime;
            textIni.Name = "textIni";

            resources.ApplyResources(labelAstralIni, "labelAstralIni");
            labelAstralIni.ForeColor = Color.Gray;
            labelAstralIni.Name = "labelAstralIni";

            textAstralIni.BackColor = Color.Black;
            textAstralIni.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textAstralIni, "textAstralIni");
            textAstralIni.ForeColor = Color.Gray;
            textAstralIni.Name = "textAstralIni";

            resources.ApplyResources(label17, "label17");
            label17.Name = "label17";

            textStr.BackColor = Color.Black;
            textStr.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textStr, "textStr");
            textStr.ForeColor = Color.Lime;
            textStr.Name = "textStr";
            textStr.Click += attributeClicked;
            textStr.TextChanged += attributeClicked;
            textStr.KeyDown += attributeKeyDown;
            textStr.MouseEnter += attributeShowFrame;
            textStr.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label18, "label18");
            label18.Name = "label18";

            textWil.BackColor = Color.Black;
            textWil.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textWil, "textWil");
            textWil.ForeColor = Color.Lime;
            textWil.Name = "textWil";
            textWil.Click += attributeClicked;
            textWil.TextChanged += attributeClicked;
            textWil.KeyDown += attributeKeyDown;
            textWil.MouseEnter += attributeShowFrame;
            textWil.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label19, "label19");
            label19.Name = "label19";

            textDurch.BackColor = Color.Black;
            textDurch.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textDurch, "textDurch");
            textDurch.ForeColor = Color.Lime;
            textDurch.Name = "textDurch";
            textDurch.Click += singleValueClicked;
            textDurch.KeyDown += singleValueKeyDown;
            textDurch.MouseEnter += attributeShowFrame;
            textDurch.MouseLeave += attributeHideFrame;

            resources.ApplyResources(label20, "label20");
            label20.Name = "label20";

            textMatrixIni.BackColor = Color.Black;
            textMatrixIni.BorderStyle = BorderStyle.None;
            resources.ApplyResources(textMatrixIni, "textMatrixIni");
            textMatrixIni.ForeColor = Color.Lime;
            textMatrixIni.Name = "textMatrixIni";

            // panelMain
            resources.ApplyResources(panelMain, "panelMain");
            panelMain.BackColor = Color.Transparent;
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(listAmmo);
            panelMain.Controls.Add(chkArmors);
            panelMain.Controls.Add(label26);
            panelMain.Controls.Add(label25);
            panelMain.Controls.Add(chkCommlinks);
            panelMain.Controls.Add(label12);
            panelMain.Controls.Add(chkWeapons);
            panelMain.Controls.Add(listSkills);
            panelMain.Controls.Add(label22);
            panelMain.Controls.Add(label21);
            panelMain.Controls.Add(label16);
            panelMain.Controls.Add(textDescription);
            panelMain.Controls.Add(tableLayoutPanel1);
            panelMain.Name = "panelMain";
            panelMain.Scroll += panelMain_Scroll;

            // listAmmo
            resources.ApplyResources(listAmmo, "listAmmo");
            listAmmo.BackColor = Color.Black;
            listAmmo.BorderStyle = BorderStyle.FixedSingle;
            listAmmo.ContextMenuStrip = ammunitionContextMenu;
            listAmmo.ForeColor = Color.Lime;
            listAmmo.FormattingEnabled = true;
            listAmmo.Name = "listAmmo";

            // ammunitionContextMenu
            ammunitionContextMenu.Items.AddRange(new ToolStripItem[] {
                ammoAddToolStripMenuItem,
                ammoModifyToolStripMenuItem,
                ammoRemoveToolStripMenuItem
            });
            ammunitionContextMenu.Name = "ammunitionContextMenu";
            resources.ApplyResources(ammunitionContextMenu, "ammunitionContextMenu");
            ammunitionContextMenu.Opening += ammunitionContextMenu_Opening;

            ammoAddToolStripMenuItem.Name = "ammoAddToolStripMenuItem";
            resources.ApplyResources(ammoAddToolStripMenuItem, "ammoAddToolStripMenuItem");
            ammoAddToolStripMenuItem.Click += ammoAddToolStripMenuItem_Click;

            ammoModifyToolStripMenuItem.Name = "ammoModifyToolStripMenuItem";
            resources.ApplyResources(ammoModifyToolStripMenuItem, "ammoModifyToolStripMenuItem");
            ammoModifyToolStripMenuItem.Click += ammoModifyToolStripMenuItem_Click;

            ammoRemoveToolStripMenuItem.Name = "ammoRemoveToolStripMenuItem";
            resources.ApplyResources(ammoRemoveToolStripMenuItem, "ammoRemoveToolStripMenuItem");
            ammoRemoveToolStripMenuItem.Click += ammoRemoveToolStripMenuItem_Click;

            // chkArmors
            resources.ApplyResources(chkArmors, "chkArmors");
            chkArmors.BackColor = Color.Black;
            chkArmors.BorderStyle = BorderStyle.FixedSingle;
            chkArmors.ContextMenuStrip = armorsContextMenu;
            chkArmors.ForeColor = Color.Lime;
            chkArmors.FormattingEnabled = true;
            chkArmors.Name = "chkArmors";
            chkArmors.Sorted = true;
            chkArmors.ItemCheck += chkArmors_ItemCheck;
            chkArmors.MouseDown += chkArmors_MouseDown;

            // armorsContextMenu
            armorsContextMenu.Items.AddRange(new ToolStripItem[] {
                armorHinzufügenToolStripMenuItem,
                armorBearbeitenToolStripMenuItem,
                armorEntfernenToolStripMenuItem
            });
            armorsContextMenu.Name = "armorsContextMenu";
            resources.ApplyResources(armorsContextMenu, "armorsContextMenu");
            armorsContextMenu.Opening += armorsContextMenu_Opening;

            armorHinzufügenToolStripMenuItem.Name = "armorHinzufügenToolStripMenuItem";
            resources.ApplyResources(armorHinzufügenToolStripMenuItem, "armorHinzufügenToolStripMenuItem");
            armorHinzufügenToolStripMenuItem.Click += armorHinzufügenToolStripMenuItem_Click;

            armorBearbeitenToolStripMenuItem.Name = "armorBearbeitenToolStripMenuItem";
            resources.ApplyResources(armorBearbeitenToolStripMenuItem, "armorBearbeitenToolStripMenuItem");
            armorBearbeitenToolStripMenuItem.Click += armorBearbeitenToolStripMenuItem_Click;

            armorEntfernenToolStripMenuItem.Name = "armorEntfernenToolStripMenuItem";
            resources.ApplyResources(armorEntfernenToolStripMenuItem, "armorEntfernenToolStripMenuItem");
            armorEntfernenToolStripMenuItem.Click += armorEntfernenToolStripMenuItem_Click;

            resources.ApplyResources(label26, "label26");
            label26.BackColor = Color.Transparent;
            label26.Name = "label26";

            resources.ApplyResources(label25, "label25");
            label25.BackColor = Color.Transparent;
            label25.Name = "label25";

            // chkCommlinks
            resources.ApplyResources(chkCommlinks, "chkCommlinks");
            chkCommlinks.BackColor = Color.Black;
            chkCommlinks.BorderStyle = BorderStyle.FixedSingle;
            chkCommlinks.ContextMenuStrip = commlinksContextMenu;
            chkCommlinks.ForeColor = Color.Lime;
            chkCommlinks.FormattingEnabled = true;
            chkCommlinks.Name = "chkCommlinks";
            chkCommlinks.Sorted = true;
            chkCommlinks.ItemCheck += chkCommlinks_ItemCheck;
            chkCommlinks.MouseDown += chkCommlinks_MouseDown;

            // commlinksContextMenu
            commlinksContextMenu.Items.AddRange(new ToolStripItem[] {
                commlinkHinzufügenToolStripMenuItem,
                commlinkBearbeitenToolStripMenuItem,
                commlinkEntfernenToolStripMenuItem
            });
            commlinksContextMenu.Name = "commlinksContextMenu";
            resources.ApplyResources(commlinksContextMenu, "commlinksContextMenu");
            commlinksContextMenu.Opening += commlinksContextMenu_Opening;

            commlinkHinzufügenToolStripMenuItem.Name = "commlinkHinzufügenToolStripMenuItem";
            resources.ApplyResources(commlinkHinzufügenToolStripMenuItem, "commlinkHinzufügenToolStripMenuItem");
            commlinkHinzufügenToolStripMenuItem.Click += commlinkHinzufügenToolStripMenuItem_Click;

            commlinkBearbeitenToolStripMenuItem.Name = "commlinkBearbeitenToolStripMenuItem";
            resources.ApplyResources(commlinkBearbeitenToolStripMenuItem, "commlinkBearbeitenToolStripMenuItem");
            commlinkBearbeitenToolStripMenuItem.Click += commlinkBearbeitenToolStripMenuItem_Click;

            commlinkEntfernenToolStripMenuItem.Name = "commlinkEntfernenToolStripMenuItem";
            resources.ApplyResources(commlinkEntfernenToolStripMenuItem, "commlinkEntfernenToolStripMenuItem");
            commlinkEntfernenToolStripMenuItem.Click += commlinkEntfernenToolStripMenuItem_Click;

            resources.ApplyResources(label12, "label12");
            label12.BackColor = Color.Transparent;
            label12.Name = "label12";

            // chkWeapons
            resources.ApplyResources(chkWeapons, "chkWeapons");
            chkWeapons.BackColor = Color.Black;
            chkWeapons.BorderStyle = BorderStyle.FixedSingle;
            chkWeapons.ContextMenuStrip = weaponsContextMenu;
            chkWeapons.ForeColor = Color.Lime;
            chkWeapons.FormattingEnabled = true;
            chkWeapons.Name = "chkWeapons";
            chkWeapons.Sorted = true;
            chkWeapons.ItemCheck += chkWeapons_ItemCheck;
            chkWeapons.MouseDown += chkWeapons_MouseDown;

            // weaponsContextMenu
            weaponsContextMenu.Items.AddRange(new ToolStripItem[] {
                weaponHinzufügenToolStripMenuItem,
                weaponBearbeitenToolStripMenuItem,
                weaponKommentarAnzeigenToolStripMenuItem,
                toolStripMenuItem1,
                nachladenToolStripMenuItem,
                munitionLadenToolStripMenuItem,
                toolStripMenuItem4,
                weaponEntfernenToolStripMenuItem
            });
            weaponsContextMenu.Name = "weaponsContextMenu";
            resources.ApplyResources(weaponsContextMenu, "weaponsContextMenu");
            weaponsContextMenu.Opening += weaponsContextMenu_Opening;

            weaponHinzufügenToolStripMenuItem.Name = "weaponHinzufügenToolStripMenuItem";
            resources.ApplyResources(weaponHinzufügenToolStripMenuItem, "weaponHinzufügenToolStripMenuItem");
            weaponHinzufügenToolStripMenuItem.Click += weaponHinzufügenToolStripMenuItem_Click;

            weaponBearbeitenToolStripMenuItem.Name = "weaponBearbeitenToolStripMenuItem";
            resources.ApplyResources(weaponBearbeitenToolStripMenuItem, "weaponBearbeitenToolStripMenuItem");
            weaponBearbeitenToolStripMenuItem.Click += weaponBearbeitenToolStripMenuItem_Click;

            weaponKommentarAnzeigenToolStripMenuItem.Name = "weaponKommentarAnzeigenToolStripMenuItem";
            resources.ApplyResources(weaponKommentarAnzeigenToolStripMenuItem, "weaponKommentarAnzeigenToolStripMenuItem");
            weaponKommentarAnzeigenToolStripMenuItem.Click += weaponKommentarAnzeigenToolStripMenuItem_Click;

            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");

            resources.ApplyResources(nachladenToolStripMenuItem, "nachladenToolStripMenuItem");
            nachladenToolStripMenuItem.Name = "nachladenToolStripMenuItem";
            nachladenToolStripMenuItem.Click += nachladenToolStripMenuItem_Click;

            munitionLadenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                toolStripMenuItem5,
                WaffeNeueMunitionToolStripMenuItem,
                entladenToolStripMenuItem
            });
            munitionLadenToolStripMenuItem.Name = "munitionLadenToolStripMenuItem";
            resources.ApplyResources(munitionLadenToolStripMenuItem, "munitionLadenToolStripMenuItem");

            toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(toolStripMenuItem5, "toolStripMenuItem5");

            WaffeNeueMunitionToolStripMenuItem.Name = "WaffeNeueMunitionToolStripMenuItem";
            resources.ApplyResources(WaffeNeueMunitionToolStripMenuItem, "WaffeNeueMunitionToolStripMenuItem");
            WaffeNeueMunitionToolStripMenuItem.Click += WaffeNeueMunitionToolStripMenuItem_Click;

            entladenToolStripMenuItem.Name = "entladenToolStripMenuItem";
            resources.ApplyResources(entladenToolStripMenuItem, "entladenToolStripMenuItem");
            entladenToolStripMenuItem.Click += entladenToolStripMenuItem_Click;

            toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(toolStripMenuItem4, "toolStripMenuItem4");

            weaponEntfernenToolStripMenuItem.Name = "weaponEntfernenToolStripMenuItem";
            resources.ApplyResources(weaponEntfernenToolStripMenuItem, "weaponEntfernenToolStripMenuItem");
            weaponEntfernenToolStripMenuItem.Click += weaponEntfernenToolStripMenuItem_Click;

            // listSkills
            listSkills.BackColor = Color.Black;
            listSkills.Columns.AddRange(new[] {colName, colWert, colAttr});
            listSkills.ContextMenuStrip = skillsContextMenu;
            listSkills.ForeColor = Color.Lime;
            listSkills.FullRowSelect = true;
            listSkills.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(listSkills, "listSkills");
            listSkills.MultiSelect = false;
            listSkills.Name = "listSkills";
            listSkills.UseCompatibleStateImageBehavior = false;
            listSkills.View = View.Details;
            listSkills.Enter += listSkills_Enter;
            listSkills.Leave += listSkills_Leave;

            resources.ApplyResources(colName, "colName");
            resources.ApplyResources(colWert, "colWert");
            resources.ApplyResources(colAttr, "colAttr");

            // skillsContextMenu
            skillsContextMenu.Items.AddRange(new ToolStripItem[] {
                probeAblegenToolStripMenuItem,
                toolStripMenuItem2,
                skillHinzufügenToolStripMenuItem,
                skillÄndernToolStripMenuItem,
                skillEntfernenToolStripMenuItem
            });
            skillsContextMenu.Name = "skillsContextMenu";
            resources.ApplyResources(skillsContextMenu, "skillsContextMenu");
            skillsContextMenu.Opening += skillsContextMenu_Opening;

            resources.ApplyResources(probeAblegenToolStripMenuItem, "probeAblegenToolStripMenuItem");
            probeAblegenToolStripMenuItem.Name = "probeAblegenToolStripMenuItem";
            probeAblegenToolStripMenuItem.Click += probeAblegenToolStripMenuItem_Click;

            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");

            skillHinzufügenToolStripMenuItem.Name = "skillHinzufügenToolStripMenuItem";
            resources.ApplyResources(skillHinzufügenToolStripMenuItem, "skillHinzufügenToolStripMenuItem");
            skillHinzufügenToolStripMenuItem.Click += skillHinzufügenToolStripMenuItem_Click;

            resources.ApplyResources(skillÄndernToolStripMenuItem, "skillÄndernToolStripMenuItem");
            skillÄndernToolStripMenuItem.Name = "skillÄndernToolStripMenuItem";
            skillÄndernToolStripMenuItem.Click += skillÄndernToolStripMenuItem_Click;

            resources.ApplyResources(skillEntfernenToolStripMenuItem, "skillEntfernenToolStripMenuItem");
            skillEntfernenToolStripMenuItem.Name = "skillEntfernenToolStripMenuItem";
            skillEntfernenToolStripMenuItem.Click += skillEntfernenToolStripMenuItem_Click;

            resources.ApplyResources(label22, "label22");
            label22.BackColor = Color.Transparent;
            label22.Name = "label22";

            resources.ApplyResources(label21, "label21");
            label21.BackColor = Color.Transparent;
            label21.Name = "label21";

            resources.ApplyResources(label16, "label16");
            label16.BackColor = Color.Transparent;
            label16.Name = "label16";

            // damage display
            resources.ApplyResources(progressPhys, "progressPhys");
            progressPhys.Name = "progressPhys";

            resources.ApplyResources(progressStun, "progressStun");
            progressStun.Name = "progressStun";

            resources.ApplyResources(label23, "label23");
            label23.BackColor = Color.Transparent;
            label23.Name = "label23";

            resources.ApplyResources(label24, "label24");
            label24.BackColor = Color.Transparent;
            label24.Name = "label24";

            resources.ApplyResources(linkDamageMonitor, "linkDamageMonitor");
            linkDamageMonitor.BackColor = Color.Transparent;
            linkDamageMonitor.LinkColor = Color.FromArgb(128, 128, 255);
            linkDamageMonitor.Name = "linkDamageMonitor";
            linkDamageMonitor.TabStop = true;
            linkDamageMonitor.UseCompatibleTextRendering = true;
            linkDamageMonitor.VisitedLinkColor = Color.FromArgb(128, 128, 255);
            linkDamageMonitor.LinkClicked += linkDamageMonitor_LinkClicked;

            resources.ApplyResources(linkInflictDamage, "linkInflictDamage");
            linkInflictDamage.BackColor = Color.Transparent;
            linkInflictDamage.LinkColor = Color.FromArgb(128, 128, 255);
            linkInflictDamage.Name = "linkInflictDamage";
            linkInflictDamage.TabStop = true;
            linkInflictDamage.UseCompatibleTextRendering = true;
            linkInflictDamage.VisitedLinkColor = Color.FromArgb(128, 128, 255);
            linkInflictDamage.LinkClicked += linkInflictDamage_LinkClicked;

            resources.ApplyResources(labelArmor, "labelArmor");
            labelArmor.BackColor = Color.Transparent;
            labelArmor.Name = "labelArmor";

            resources.ApplyResources(shutter, "shutter");
            shutter.Name = "shutter";

            resources.ApplyResources(lblAllModifiers, "lblAllModifiers");
            lblAllModifiers.BackColor = Color.Transparent;
            lblAllModifiers.Name = "lblAllModifiers";

            resources.ApplyResources(lblTotalModifier, "lblTotalModifier");
            lblTotalModifier.BackColor = Color.Transparent;
            lblTotalModifier.Name = "lblTotalModifier";

            resources.ApplyResources(linkStabilize, "linkStabilize");
            linkStabilize.BackColor = Color.Transparent;
            linkStabilize.ForeColor = Color.Red;
            linkStabilize.LinkColor = Color.FromArgb(128, 128, 255);
            linkStabilize.Name = "linkStabilize";
            linkStabilize.TabStop = true;
            linkStabilize.UseCompatibleTextRendering = true;
            linkStabilize.VisitedLinkColor = Color.FromArgb(128, 128, 255);
            linkStabilize.LinkClicked += linkStabilize_LinkClicked;

            // textCharName
            resources.ApplyResources(textCharName, "textCharName");
            textCharName.BackColor = Color.Black;
            textCharName.BorderStyle = BorderStyle.FixedSingle;
            textCharName.ForeColor = Color.Lime;
            textCharName.Name = "textCharName";
            textCharName.Enter += textCharName_Enter;
            textCharName.KeyDown += textCharName_KeyDown;
            textCharName.Leave += textCharName_Leave;

            // labelMetatype
            labelMetatype.BackColor = Color.Transparent;
            resources.ApplyResources(labelMetatype, "labelMetatype");
            labelMetatype.Name = "labelMetatype";
            labelMetatype.Click += labelMetatype_Click;
            labelMetatype.MouseEnter += labelShowFrame;
            labelMetatype.MouseLeave += labelHideFrame;

            // comboMetatype
            comboMetatype.BackColor = Color.Black;
            comboMetatype.DropDownStyle = ComboBoxStyle.DropDownList;
            comboMetatype.ForeColor = Color.Lime;
            comboMetatype.FormattingEnabled = true;
            comboMetatype.Items.AddRange(new object[] {
                resources.GetString("comboMetatype.Items"),
                resources.GetString("comboMetatype.Items1"),
                resources.GetString("comboMetatype.Items2"),
                resources.GetString("comboMetatype.Items3"),
                resources.GetString("comboMetatype.Items4")
            });
            resources.ApplyResources(comboMetatype, "comboMetatype");
            comboMetatype.Name = "comboMetatype";
            comboMetatype.SelectedValueChanged += comboMetatype_SelectedValueChanged;
            comboMetatype.Leave += comboMetatype_Leave;

            // checkIsNSC
            resources.ApplyResources(checkIsNSC, "checkIsNSC");
            checkIsNSC.Name = "checkIsNSC";
            checkIsNSC.UseVisualStyleBackColor = true;
            checkIsNSC.CheckedChanged += checkIsNSC_CheckedChanged;
            checkIsNSC.MouseEnter += checkIsNSC_MouseEnter;
            checkIsNSC.MouseLeave += checkIsNSC_MouseLeave;

            // timerHideCheckbox
            timerHideCheckbox.Interval = 2000;
            timerHideCheckbox.Tick += timerHideCheckbox_Tick;

            // linkGenerateValues
            resources.ApplyResources(linkGenerateValues, "linkGenerateValues");
            linkGenerateValues.LinkColor = Color.FromArgb(128, 128, 255);
            linkGenerateValues.Name = "linkGenerateValues";
            linkGenerateValues.TabStop = true;
            linkGenerateValues.VisitedLinkColor = Color.FromArgb(128, 128, 255);
            linkGenerateValues.LinkClicked += linkGenerateValues_LinkClicked;
            linkGenerateValues.MouseEnter += checkIsNSC_MouseEnter;
            linkGenerateValues.MouseLeave += checkIsNSC_MouseLeave;

            // panelLeft
            resources.ApplyResources(panelLeft, "panelLeft");
            panelLeft.BackColor = Color.Transparent;
            panelLeft.Controls.Add(label23);
            panelLeft.Controls.Add(progressStun);
            panelLeft.Controls.Add(label24);
            panelLeft.Controls.Add(progressPhys);
            panelLeft.Controls.Add(linkDamageMonitor);
            panelLeft.Controls.Add(linkInflictDamage);
            panelLeft.Controls.Add(labelArmor);
            panelLeft.Controls.Add(lblAllModifiers);
            panelLeft.Controls.Add(linkStabilize);
            panelLeft.Controls.Add(lblTotalModifier);
            panelLeft.Name = "panelLeft";
            panelLeft.Scroll += panelLeft_Scroll;

            // timerRepaint
            timerRepaint.Interval = 50;
            timerRepaint.Tick += timerRepaint_Tick;

            // CharacterSheet
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            BackgroundImage = Resources.bg;
            Controls.Add(shutter);
            Controls.Add(panelLeft);
            Controls.Add(linkGenerateValues);
            Controls.Add(checkIsNSC);
            Controls.Add(comboMetatype);
            Controls.Add(textCharName);
            Controls.Add(panelMain);
            Controls.Add(labelCharName);
            Controls.Add(picChar);
            Controls.Add(labelMetatype);
            DoubleBuffered = true;
            ForeColor = Color.Lime;
            Name = "CharacterSheet";
            Activated += CharacterSheet_Activated;
            Deactivate += CharacterSheet_Deactivate;
            ((ISupportInitialize) picChar).EndInit();
            portraitContextMenu.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            contextCurrentEdge.ResumeLayout(false);
            contextMagicAttribute.ResumeLayout(false);
            panelMain.ResumeLayout(false);
            panelMain.PerformLayout();
            ammunitionContextMenu.ResumeLayout(false);
            armorsContextMenu.ResumeLayout(false);
            commlinksContextMenu.ResumeLayout(false);
            weaponsContextMenu.ResumeLayout(false);
            skillsContextMenu.ResumeLayout(false);
            panelLeft.ResumeLayout(false);
            panelLeft.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        public CharacterSheet() {
            m_char = null;
            // Held true during InitializeComponent because applying resource text raises
            // TextChanged on the attribute boxes, which is already wired to attributeClicked while
            // no attribute is yet stored in their Tag.
            ignoreAttributeChanges = true;
            InitializeComponent();
            ignoreAttributeChanges = false;

            // Create a dummy list for Height purposes in listview
            var listHeightProviderImageList = new ImageList {ImageSize = new Size(1, 1)};
            // In Details view the ListView takes its row height from SmallImageList; no item sets
            // an image index, so only the 1x1 size affects the rows.
            listSkills.SmallImageList = listHeightProviderImageList;

            // Saves the designer text as a template before anything overwrites Text, so the
            // placeholders survive every later format call.
            lblAllModifiers.Tag = lblAllModifiers.Text;
            lblTotalModifier.Tag = lblTotalModifier.Text;

            // Mouse scrolling must also repaint tracking stripes
            panelMain.MouseWheel += panel_MouseWheel;
            panelLeft.MouseWheel += panel_MouseWheel;

            Form1.getInstance().registerShutter(shutter);
        }

        /// <summary>
        /// Fits a portrait into picChar by scaling it to the box's height or width and drawing it
        /// onto a new box-sized bitmap; a null image instead selects a placeholder by race, which
        /// needs m_char already set.
        /// </summary>
        private void setImage(Image im) {
            if (im != null) {
                float aspectX = im.Width/(float) im.Height;
                float aspectY = picChar.Width/(float) picChar.Height;
                float scale;

                // Compares width/height ratios. Example: a 200x400 image in a 100x150 box gives
                // 0.5 <= 0.667, so scale = 150/400 = 0.375 and the result is 75x150; a 400x200
                // image gives 2 > 0.667, so scale = 100/400 = 0.25 and the result is 100x50.
                if (aspectX <= aspectY) {
                    // Image higher than width => scale by Height
                    scale = picChar.Height/(float) im.Height;
                } else {
                    // Image wider than width => scale by Width
                    scale = picChar.Width/(float) im.Width;
                }

                // Scaled size; one of the two dimensions always matches the box exactly and the
                // other is no larger than the box, given the branch above.
                float newX = im.Width*scale;
                float newY = im.Height*scale;

                // Photoshop-style: always align the bottom, center horizontally
                // (cuts off the upper portion always, and symmetrically
                // removes some horizontal borders by overflowing slightly)
                Image img = new Bitmap(picChar.Width, picChar.Height);
                Graphics gfx = Graphics.FromImage(img);
                gfx.SmoothingMode = SmoothingMode.HighQuality;
                gfx.Clear(Color.Transparent);
                // Horizontal offset centres the image and vertical offset pins its bottom edge.
                // Continuing the examples: 75x150 lands at x = 12.5, y = 0; 100x50 lands at x = 0,
                // y = 100, leaving the top 100 pixels transparent.
                gfx.DrawImage(im,
                              (picChar.Width - newX)/2,
                              (picChar.Height - newY),
                              newX, newY);
                gfx = null;

                picChar.Image = img;
            } else {
                // Placeholder chosen from the current race; any race without its own image,
                // including unknown values, falls through to the generic dummy.
                switch (m_char.C.charRace) {
                    case Character.Race.DWARF:
                        picChar.Image = Resources.Dummy_Dwarf;
                        break;
                    case Character.Race.ORK:
                        picChar.Image = Resources.Dummy_Orc;
                        break;
                    case Character.Race.ELF:
                        picChar.Image = Resources.Dummy_Elf;
                        break;
                    case Character.Race.TROLL:
                        picChar.Image = Resources.Dummy_Troll;
                        break;
                    default:
                        picChar.Image = Resources.Dummy;
                        break;
                }
            }
        }

        #region Charakter zuweisen / aktualisieren

        // Beim ersten Laden (und nur dann!) der Charakterdaten Portrait und Skills einfügen
        public void setCharacter(CharManager c) {
            // Stores the manager first because the init calls below all read m_char.
            m_char = c;

            // Register dependencies
            m_char.A.OnNameChange += CharakterNameChange;

            // init data here
            CharakterNameChange(m_char, m_char.A.Name);
            // The portrait is set before CharRaceChanged, which calls setImage(null) a second time
            // only when no portrait exists, replacing the generic dummy with the race placeholder.
            setImage(m_char.C.getPortrait());
            CharRaceChanged( m_char.C, m_char.C.charRace );
            updateAttributes();
            // The remaining-edge box is filled here because updateAttributes only writes the
            // total; afterwards edgeChanged keeps both boxes current.
            textCurEdge.Text = m_char.C.getRemainingEdge().ToString();
            CharMagicChanged( m_char.C, m_char.C.getMagicalStatus(), m_char.C.getAttribute( Attribute.Type.MAG ) );
            textDescription.Text = c.C.Story;
            damageChanged( m_char.C.getCurrentDamage( false ), m_char.C.getCurrentDamage( true ), m_char.C.getCurrentOverflow() );

            // Subscribes the commlinks that already exist; commlinks added later are subscribed
            // where they are created, in commlinkHinzufügenToolStripMenuItem_Click and
            // generateAttributes.
            for ( int i = 0; i < m_char.C.getNbOfCommlinks(); i++ ) {
                Commlink k = m_char.C.getCommlink( i );
                k.OnStatsChanged += commlinkStatChanged;
                k.OnConfigChanged += commlinkConfigChanged;
            }

            // Handlers are attached only after the initial fill above, so that fill runs exactly
            // once through direct calls rather than through events.
            var handler = m_char.C;
            handler.OnDamageChange += damageChanged;
            handler.OnOverflowChange += overflowChanged;
            handler.OnArmorChange += armorChanged;
            handler.OnEdgeChange += edgeChanged;
            handler.OnPortraitChange += portraitChanged;
            handler.OnMetatypeChange += CharRaceChanged;
            handler.OnMagicChange += CharMagicChanged;
            handler.OnWeaponsChange += CharWeaponsChanged;

            // The list controls are rebuilt last; updateArmors also refreshes the armour label and
            // the modifier labels.
            updateSkills();
            updateWeapons();
            updateAmmunition();
            updateArmors();
            updateCommlinks();
        }

        /// <summary>
        /// Resets the magic and astral-initiative controls to the grey, mundane look first, then
        /// overrides them per status, so switching away from a magician greys the astral initiative
        /// again without extra code.
        /// </summary>
        public void CharMagicChanged(Character sender, Character.Awakened status, Attribute magicOrResonance) {
            labelMagic.Text = Messages.Magic + ":";
            textAstralIni.Text = "-";
            labelAstralIni.ForeColor = Color.Gray;
            textAstralIni.ForeColor = Color.Gray;
            if (status == Character.Awakened.MUNDANE) {
                labelMagic.ForeColor = Color.Gray;
                textMag.ForeColor = Color.Gray;
                textMag.Text = "-";
            } else {
                labelMagic.ForeColor = Color.Lime;
                textMag.ForeColor = Color.Lime;
                if (status == Character.Awakened.TECHONMANCER) {
                    labelMagic.Text = Messages.Resonance + ":";
                }
                // Only the natural value is shown, unlike the other attributes which show
                // natural/augmented.
                textMag.Text = magicOrResonance.NaturalValue.ToString();
                if (status == Character.Awakened.MAGICIAN) {
                    labelAstralIni.ForeColor = Color.Lime;
                    textAstralIni.ForeColor = Color.Lime;
                    // Astral initiative is twice the INT value followed by a fixed second figure.
                    // Example: INT 4 gives "8 / 3".
                    textAstralIni.Text = string.Format("{0} / {1}",m_char.C.getAttributeValue(Attribute.Type.INT)*2,3);
                }
            }
        }

        public void CharakterNameChange(ActorManager sender, string newName) {
            // The handler is attached to a single manager's name event, but this guard ignores any
            // sender other than the bound manager.
            if (sender != m_char) return;
            labelCharName.Text = newName;
            Text = string.Format(Messages.CharacterSheet_0_, newName);
        }

        public void CharRaceChanged(Character sender, Character.Race metatype) {
            labelMetatype.Text = Character.raceToStringLocale(metatype);
            // Only when no portrait is set is the race placeholder redrawn, so a real portrait
            // survives a metatype change.
            if (m_char.A.getPortrait() == null) {
                setImage(null);
            }
            // Race changes can alter attribute values shown on the sheet, so all attribute boxes
            // are rewritten.
            updateAttributes();
        }

        public void CharWeaponsChanged(Character sender) {
            updateWeapons();
            updateAmmunition();
        }

        public void updateAttributes()
        {
            // Raised for the whole block so the TextChanged events from each assignment below
            // return early in attributeClicked.
            ignoreAttributeChanges = true;
            Attribute attribute = m_char.C.getAttribute(Attribute.Type.BOD);
            // Shows natural then augmented value. Example: natural 3 and augmented 5 give "3/5".
            // Tag keeps the Attribute object that attributeClicked and attributeKeyDown read back.
            textKon.Text = string.Format("{0}/{1}", attribute.NaturalValue, attribute.Value);
            textKon.Tag = attribute;
            Attribute attribute2 = m_char.C.getAttribute(Attribute.Type.AGI);
            textGes.Text = string.Format("{0}/{1}", attribute2.NaturalValue, attribute2.Value);
            textGes.Tag = attribute2;
            Attribute attribute3 = m_char.C.getAttribute(Attribute.Type.REA);
            textRea.Text = string.Format("{0}/{1}", attribute3.NaturalValue, attribute3.Value);
            textRea.Tag = attribute3;
            Attribute attribute4 = m_char.C.getAttribute(Attribute.Type.STR);
            textStr.Text = string.Format("{0}/{1}", attribute4.NaturalValue, attribute4.Value);
            textStr.Tag = attribute4;
            Attribute attribute5 = m_char.C.getAttribute(Attribute.Type.CHA);
            textCha.Text = string.Format("{0}/{1}", attribute5.NaturalValue, attribute5.Value);
            textCha.Tag = attribute5;
            Attribute attribute6 = m_char.C.getAttribute(Attribute.Type.INT);
            textInt.Text = string.Format("{0}/{1}", attribute6.NaturalValue, attribute6.Value);
            textInt.Tag = attribute6;
            Attribute attribute7 = m_char.C.getAttribute(Attribute.Type.LOG);
            textLog.Text = string.Format("{0}/{1}", attribute7.NaturalValue, attribute7.Value);
            textLog.Tag = attribute7;
            Attribute attribute8 = m_char.C.getAttribute(Attribute.Type.WIL);
            textWil.Text = string.Format("{0}/{1}", attribute8.NaturalValue, attribute8.Value);
            textWil.Tag = attribute8;
            textEdge.Text = m_char.C.getAttributeValue(Attribute.Type.EDG, false).ToString();
            // "0.##" drops trailing zeros and rounds to two decimals. Example: 6 shows "6", 5.1234
            // shows "5.12".
            textEssenz.Text = m_char.C.getEssence().ToString("0.##");
            // Same two-value layout as the other attributes, taking the first value from
            // getAttributeValue(INI, true) and the second from getAttributeValue(INI, false).
            textIni.Text = string.Format("{0}/{1}", m_char.C.getAttributeValue(Attribute.Type.INI, true),
                                         m_char.C.getAttributeValue(Attribute.Type.INI, false));
            textDurch.Text = m_char.C.getAttributeValue(Attribute.Type.PASS, false).ToString();
            ignoreAttributeChanges = false;
        }

        /// <summary>
        /// Rebuilds the whole list from the character's skills; each skill becomes one row, and
        /// group skills are followed by one indented row per member.
        /// </summary>
        public void updateSkills() {
            listSkills.Items.Clear();
            for (int i = 0; i < m_char.C.getNbOfSkills(); i++) {
                Skill s = m_char.C.getSkill(i);
                var temp = new ListViewItem();

                Font baseFont;
                // Group rows use a bold copy of the default font for the name and both value
                // columns.
                if (s.isGroup()) {
                    baseFont = new Font(temp.Font, FontStyle.Bold);
                } else {
                    baseFont = temp.Font;
                }

                var wert = new ListViewItem.ListViewSubItem();
                wert.Text = s.Rank.ToString();
                wert.Font = baseFont;
                var attr = new ListViewItem.ListViewSubItem();
                // Third column shows the short name of the attribute the skill is linked to.
                attr.Text = Attribute.attrToAbbr(s.getLinkedAttribute().t);
                attr.Font = baseFont;
                temp.Text = s.getName();
                if (s.isSpecialized()) {
                    // Specialization is appended to the displayed name only, in the form "Name
                    // (Specialization)"; Tag still holds the Skill itself.
                    temp.Text += string.Format(" ({0})", s.Specialization);
                }
                temp.Font = baseFont;
                temp.SubItems.Add(wert);
                temp.SubItems.Add(attr);
                // Tag links the row back to its Skill; the remove, modify and test handlers read
                // it from here.
                temp.Tag = s;

                listSkills.Items.Add(temp);

                if (s.isGroup()) {
                    // Member rows get an empty rank cell and no bold font, so only the group row
                    // carries the rank.
                    for (int j = 0; j < s.Group.Count; j++) {
                        Skill sInGroup = s.Group[j];
                        var item = new ListViewItem();

                        var subWert = new ListViewItem.ListViewSubItem();
                        var subAttr = new ListViewItem.ListViewSubItem();
                        // A member's attribute is only shown when it differs from the group's,
                        // leaving the cell blank for the common case.
                        if (sInGroup.getLinkedAttribute().t != s.getLinkedAttribute().t) {
                            subAttr.Text = Attribute.attrToAbbr(sInGroup.getLinkedAttribute().t);
                        }

                        item.Text = sInGroup.getName();
                        // IndentCount shifts member rows right so they read as children of the
                        // group row above them.
                        item.IndentCount = 16;
                        item.SubItems.Add(subWert);
                        item.SubItems.Add(subAttr);
                        item.Tag = sInGroup;

                        listSkills.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the weapon list; the active weapon is the only entry added in checked state.
        /// </summary>
        public void updateWeapons()
        {
            chkWeapons.Items.Clear();
            for (int i = 0; i < m_char.C.getNbOfWeapons(); i++)
            {
                Weapon w = m_char.C.getWeapon(i);
                chkWeapons.Items.Add(w, w == m_char.C.activeWeapon);
            }
        }

        /// <summary>
        /// Rebuilds the ammunition list; items display through their own text conversion.
        /// </summary>
        public void updateAmmunition() {
            listAmmo.Items.Clear();
            for (int i = 0; i < m_char.C.getNbOfAmmunitions(); i++) {
                Ammunition w = m_char.C.getAmmunition(i);
                listAmmo.Items.Add(w);
            }
        }

        /// <summary>
        /// Rebuilds the commlink list and derives the matrix initiative shown in textMatrixIni from
        /// the commlinks' personas.
        /// </summary>
        public void updateCommlinks()
        {
            int maxInitpassive = 0;
            bool hasHot = false;
            chkCommlinks.Items.Clear();
            for (int i = 0; i < m_char.C.getNbOfCommlinks(); i++)
            {
                Commlink c = m_char.C.getCommlink(i);
                chkCommlinks.Items.Add(c, c.Active);

                // Each commlink's base initiative comes from the persona the manager provides for
                // it, not from the commlink itself.
                var persona = m_char.getPersona( c );
                int ip = persona.P.getBaseInitiative();
                // Running maximum over the commlinks visited so far; stays 0 when there are none,
                // giving "0".
                if (ip > maxInitpassive) {
                    maxInitpassive = ip;
                }
                // The hot-sim flag is set when a hot-sim capable commlink in HotVR mode reaches
                // the running maximum. Example: one such commlink with base initiative 4 shows "4
                // +1".
                if (ip == maxInitpassive && c.HotSimCapable && c.UsageMode == Commlink.Mode.HotVR) {
                    hasHot = true;
                } 
            }
            textMatrixIni.Text = string.Format("{0}{1}", maxInitpassive, (hasHot ? " +1" : ""));
        }

        /// <summary>
        /// Rebuilds the armour list with each entry checked by its own IsActive, then rewrites the
        /// ballistic/impact total and the modifier labels.
        /// </summary>
        public void updateArmors()
        {
            chkArmors.Items.Clear();
            for (int i = 0; i < m_char.C.getNbOfArmor(); i++)
            {
                Armor a = m_char.C.getArmor(i);
                chkArmors.Items.Add(a,a.IsActive);
            }
            labelArmor.Text = string.Format(Messages.CurrentArmor_0_1_, m_char.C.getCurrentTotalBallistic(), m_char.C.getCurrentTotalImpact());
            // Armour changes can change the encumbrance modifier that updateModifierTable prints.
            updateModifierTable();
        }

        /// <summary>
        /// Writes both modifier labels from the templates stored in their Tag by the constructor.
        /// </summary>
        private void updateModifierTable() {
            var dmg = m_char.C.getDamageModifier();
            string dmgstr = dmg.ToString();
            string totalstr = m_char.C.getTotalModifiers().ToString();
            // When the character is unconscious, the unconscious message replaces both the damage
            // and total figures; the encumbrance value is still shown.
            if( m_char.C.isUnconscious() ) {
                dmgstr = Messages.Unconscious;
                totalstr = Messages.Unconscious;
            }
            // The template takes two arguments, the damage text and the encumbrance modifier.
            lblAllModifiers.Text = string.Format((string) lblAllModifiers.Tag, dmgstr, m_char.C.getEncumbranceModifier());
            lblTotalModifier.Text = string.Format((string) lblTotalModifier.Tag, totalstr);   
        }

        #endregion

        #region Statusänderungen des Charakters

        public void armorChanged(int bal, int imp) {
            updateArmors();
        }

        /// <summary>
        /// Converts current damage into percentages of the two damage tracks, sets progress-bar
        /// values and states, then refreshes the modifier labels.
        /// </summary>
        public void damageChanged(int phys, int stun, int over) {
            // Integer percentage of filled boxes. Example: 3 physical damage on 10 boxes gives
            // 100*3/10 = 30.
            int perPhys = 100*phys/m_char.C.getDamageBoxes(false);
            int perStun = 100*stun/m_char.C.getDamageBoxes(true);

            progressPhys.Value = perPhys;
            progressStun.Value = perStun;

            var stateStun = ApiInterface.ProgressState.Normal;
            var statePhys = ApiInterface.ProgressState.Normal;
            // A full track switches the bar out of the Normal state: a full stun track becomes
            // Paused; a full physical track becomes Error if isDead reports true, otherwise
            // Paused.
            if (perStun>=100) {
                stateStun = ApiInterface.ProgressState.Paused;
            }
            if (perPhys>=100) {
                if(m_char.C.isDead())
                    statePhys = ApiInterface.ProgressState.Error;
                else
                    statePhys = ApiInterface.ProgressState.Paused;
            }

            ApiInterface.setProgressbarState(progressStun, stateStun);
            ApiInterface.setProgressbarState(progressPhys, statePhys);

            // Both bars are invalidated after the state change so they repaint at once.
            progressPhys.Invalidate();
            progressStun.Invalidate();
            // Damage feeds the damage modifier, so the modifier labels are rewritten with every
            // damage change.
            updateModifierTable();
        }

        public void overflowChanged(int over, bool stabilized) {
            // The stabilize link is shown only while the overflow is not stabilized;
            // Invalidate(true) repaints child controls as well.
            linkStabilize.Visible = !stabilized;
            Invalidate(true);
        }

        /// <summary>
        /// Called with both counters by the edge event, so the total and remaining boxes stay
        /// consistent.
        /// </summary>
        public void edgeChanged(int remaining, int total) {
            textEdge.Text = total.ToString();
            textCurEdge.Text = remaining.ToString();
        }

        /// <summary>
        /// New portraits go through setImage, so a null image shows the race placeholder.
        /// </summary>
        public void portraitChanged(ActorManager sender, Image im) {
            setImage(im);
        }

        #endregion

        #region Buttons

        private void linkDamageMonitor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            m_char.showDamageMonitor();
        }

        private void linkInflictDamage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            m_char.inflictDamage();
        }

        private void linkStabilize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            m_char.C.stabilize();
        }

        #endregion

        #region Skill-spezifische Dinge

        private void skillHinzufügenToolStripMenuItem_Click(object sender, EventArgs e) {
            // The list is rebuilt after adding, so the new skill appears with its group layout.
            m_char.addSkill();
            updateSkills();
        }

        /// <summary>
        /// Remove, modify and test are enabled only while a row is selected; adding is always
        /// available.
        /// </summary>
        private void skillsContextMenu_Opening(object sender, CancelEventArgs e) {
            bool selectedState = false;
            if (listSkills.SelectedItems.Count > 0) {
                selectedState = true;
            }
            skillEntfernenToolStripMenuItem.Enabled = selectedState;
            skillÄndernToolStripMenuItem.Enabled = selectedState;
            probeAblegenToolStripMenuItem.Enabled = selectedState;
        }

        private void skillEntfernenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // MultiSelect is false, so this loop sees at most one row; each row's Tag holds
                // the skill to remove.
                foreach (ListViewItem i in listSkills.SelectedItems) {
                    Skill s = (Skill) i.Tag;
                    m_char.C.removeSkill(s);
                }
                // Any exception during removal or rebuild is discarded, leaving the list as it was
                // last built.
                updateSkills();
            } catch {
            }
        }

        private void skillÄndernToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                foreach (ListViewItem i in listSkills.SelectedItems) {
                    Skill s = (Skill) i.Tag;
                    m_char.modifySkill(s);
                }
                updateSkills();
            } catch {
            }
        }

        private void probeAblegenToolStripMenuItem_Click(object sender, EventArgs e) {
            // Relies on skillsContextMenu_Opening, which disables this item when no row is
            // selected. The skill is looked up again by name through searchSkill rather than used
            // from Tag directly.
            string targetname = ((Skill) listSkills.SelectedItems[0].Tag).getName();
            var skill = m_char.C.searchSkill(targetname);
            // When the name lookup finds nothing, a status message names the skill and no test is
            // run.
            if (skill == null) {
                Form1.statusReport(string.Format(Messages.WarningCantLoadTheSkill_0_, targetname));
                return;
            }
            m_char.skillTest(skill);
        }

        #endregion

        #region Portraitmanipulationen

        private void picChar_Paint(object sender, PaintEventArgs e) {
            // Without a signature colour nothing is drawn over the portrait.
            if (m_char.C.SignatureColor == null) return;
            var rect = new Rectangle(0, 0, picChar.Width, 50);
            // Vertical gradient from the signature colour at the top to fully transparent at 50
            // pixels down, filling the top band of the picture.
            var br = new LinearGradientBrush(rect, m_char.C.SignatureColor.Value, Color.FromArgb(0, 0, 0, 0), LinearGradientMode.Vertical);
            e.Graphics.FillRectangle(br, rect);
        }

        private void portraitContextMenu_Opening(object sender, CancelEventArgs e) {
            // Export and delete are only offered when a portrait exists; clearing the signature
            // colour only when one is set.
            bool bilderlaubt = (m_char.A.getPortrait() != null);
            bildExportierenToolStripMenuItem.Enabled = bilderlaubt;
            bildLöschenToolStripMenuItem.Enabled = bilderlaubt;

            signaturfarbeLöschenToolStripMenuItem.Enabled = (m_char.C.SignatureColor != null);
        }

        private void neuesBildladenToolStripMenuItem_Click(object sender, EventArgs e) {
            m_char.loadPortraitImage();
        }

        private void bildExportierenToolStripMenuItem_Click(object sender, EventArgs e) {
            // Save dialog starting in the configured character-image folder, proposing the
            // character's name as file name and offering PNG only.
            var export = new SaveFileDialog {
                                                Title = Messages.ExportImage,
                                                AddExtension = true,
                                                InitialDirectory =
                                                    Options.getDefaultDirectory(
                                                        Options.DefaultDirectory.
                                                            CHARACTER_IMAGES),
                                                FileName = m_char.A.Name,
                                                Filter = "Portable Network Graphics (PNG)|*.png",
                                                FilterIndex = 0
                                            };
            // Cancelling the dialog leaves everything unchanged.
            if (export.ShowDialog() != DialogResult.OK) {
                return;
            }

            m_char.C.getPortrait().Save(export.FileName, System.Drawing.Imaging.ImageFormat.Png);
        }

        private void bildLöschenToolStripMenuItem_Click(object sender, EventArgs e) {
            // Clears both the image and its stored file name.
            m_char.C.setPortrait(null);
            m_char.C.setPortraitFilename("");
        }

        private void signaturfarbeSetzenToolStripMenuItem_Click(object sender, EventArgs e) {
            if (colorPicker.ShowDialog() == DialogResult.OK) {
                // Stored on the character first, so the marker update below reads the new value
                // back from it.
                m_char.C.SignatureColor = colorPicker.Color;

                // If there is already a marker on the map, 
                // update immediately
                if (m_char.hasMarker) {
                    m_char.getMarker().Col = m_char.C.SignatureColor.Value;
                    Form1.getInstance().getMasterLayout().repaintMarker(
                        m_char.getMarker());
                }

                // Invalidate makes picChar_Paint draw the new gradient band.
                picChar.Invalidate();
            }
        }

        private void signaturfarbeLöschenToolStripMenuItem_Click(object sender, EventArgs e) {
            // Setting null makes picChar_Paint skip the gradient on the next paint.
            m_char.C.SignatureColor = null;
            picChar.Invalidate();
        }

        #endregion

        #region Textfelder müssen Box blockieren

        private void textDescription_TextChanged(object sender, EventArgs e) {
            // The story is written back on every keystroke, so nothing is lost when the sheet
            // closes.
            m_char.C.Story = textDescription.Text;
        }

        private void textDescription_Enter(object sender, EventArgs e) {
            // Enter and Leave pair the block and unblock calls on the main window while this box
            // has focus; listSkills and textCharName do the same.
            Form1.getInstance().blockTextInput(true);
        }

        private void textDescription_Leave(object sender, EventArgs e) {
            Form1.getInstance().blockTextInput(false);
        }

        private void listSkills_Enter(object sender, EventArgs e) {
            Form1.getInstance().blockTextInput(true);
        }

        private void listSkills_Leave(object sender, EventArgs e) {
            Form1.getInstance().blockTextInput(false);
        }

        #endregion

        #region Seite wird geschlossen

        private void CharacterSheet_Deactivate(object sender, EventArgs e) {
            // Releases the block when the window loses activation, even if no Leave event came
            // from the focused control.
            Form1.getInstance().blockTextInput(false);
        }

        private void CharacterSheet_Activated(object sender, EventArgs e) {
            // Focus first goes to the description box, then moves to the attribute table.
            textDescription.Focus();
            tableLayoutPanel1.Focus();
        }

        #endregion

        #region Waffenspezifisches

        /// <summary>
        /// Enables weapon actions according to the selection and rebuilds the ammunition submenu
        /// for the selected weapon.
        /// </summary>
        private void weaponsContextMenu_Opening(object sender, CancelEventArgs e) {
            bool selectedState = chkWeapons.SelectedItems.Count > 0;
            // Null when nothing is selected; every use below is behind selectedState with && so it
            // is not dereferenced in that case.
            var selected = (Weapon) chkWeapons.SelectedItem;

            weaponEntfernenToolStripMenuItem.Enabled = selectedState;
            weaponBearbeitenToolStripMenuItem.Enabled = selectedState;
            weaponKommentarAnzeigenToolStripMenuItem.Enabled = selectedState && !String.IsNullOrWhiteSpace(selected.Comment);

            // Reloading is offered only when the weapon has ammunition assigned.
            nachladenToolStripMenuItem.Enabled = selectedState && selected.ammoInUse()!=null;

            if (selectedState) {
                munitionLadenToolStripMenuItem.Enabled = true;

                // Remove all items before seperator
                while (munitionLadenToolStripMenuItem.DropDownItems.Count > 3) {
                    munitionLadenToolStripMenuItem.DropDownItems.RemoveAt(0);
                }

                ToolStripMenuItem m;
                // One entry per compatible ammunition stock, labelled with name and amount; the
                // one currently in use is checked.
                foreach( var ammu in m_char.C.getCompatibleAmmunition( selected.Type, selected.PureDamage ) ) {
                    m = new ToolStripMenuItem(string.Format("{0} (x{1})",ammu.Name,ammu.Amount));
                    m.Checked = ( selected.ammoInUse() == ammu );
                    // Tag carries the weapon together with the ammunition so the click handler
                    // needs neither the selection nor the list.
                    m.Tag = new System.Collections.Generic.KeyValuePair<Weapon, Ammunition>(selected, ammu);
                    m.Click += weaponLoadChosenAmmo;
                    // Inserting at Count-3 keeps the three fixed entries last. Example: with two
                    // compatible stocks the dynamic entries end up at indices 0 and 1.
                    munitionLadenToolStripMenuItem.DropDownItems.Insert( munitionLadenToolStripMenuItem.DropDownItems.Count-3,m);
                }
            } else {
                munitionLadenToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Assigns the chosen ammunition to the weapon, reloads it, then rebuilds the weapon list.
        /// </summary>
        private void weaponLoadChosenAmmo(object sender, EventArgs e) {
            var o = (System.Collections.Generic.KeyValuePair<Weapon, Ammunition>) ((ToolStripMenuItem) sender).Tag;
            o.Key.useAmmo( o.Value );
            o.Key.reload();
            updateWeapons();
        }

        private void weaponHinzufügenToolStripMenuItem_Click(object sender, EventArgs e) {
            m_char.addWeapon();
            updateWeapons();
        }

        private void weaponBearbeitenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // Cast of the selected item; any exception in the edit or rebuild is discarded.
                var w = (Weapon) chkWeapons.SelectedItem;
                m_char.modifyWeapon(w);
                updateWeapons();
            } catch {
            }
        }

        private void weaponEntfernenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var w = (Weapon) chkWeapons.SelectedItem;
                m_char.C.removeWeapon(w);
                updateWeapons();
            } catch {
            }
        }

        private void weaponKommentarAnzeigenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var w = (Weapon) chkWeapons.SelectedItem;
                MessageBox.Show(w.Comment, string.Format(Messages.Details_0_, w.Name), MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);                
            } catch {
            }
        }

        /// <summary>
        /// Keeps at most one weapon checked: checking a weapon makes it active, unchecking the
        /// active one clears it, and every other entry is unchecked.
        /// </summary>
        private void chkWeapons_ItemCheck(object sender, ItemCheckEventArgs e) {
            if (e.NewValue == CheckState.Checked) {
                m_char.C.activeWeapon = (Weapon) chkWeapons.Items[e.Index];
            } else if (m_char.C.activeWeapon == (Weapon) chkWeapons.Items[e.Index]) {
                m_char.C.activeWeapon = null;
            }
            // Unchecks every other entry, so a new check replaces the previous one as in a group
            // of radio buttons.
            for (int i = 0; i < chkWeapons.Items.Count; i++)
            {
                if (i != e.Index)
                {
                    chkWeapons.SetItemCheckState(i, CheckState.Unchecked);
                }
            }
        }

        /// <summary>
        /// Selects the entry under the pointer on any mouse button, so a right-click that opens the
        /// context menu also sets SelectedItem, which the menu handlers read.
        /// </summary>
        private void chkWeapons_MouseDown(object sender, MouseEventArgs e) {
            for (int item = 0; item < chkWeapons.Items.Count; item++) {
                if (chkWeapons.GetItemRectangle(item).Contains(e.Location)) {
                    chkWeapons.SelectedIndex = item;
                    return;
                }
            }
        }


        private void nachladenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var w = (Weapon) chkWeapons.SelectedItem;
                // Reloads with the ammunition already assigned; the menu only enables this when
                // the weapon has ammunition in use.
                w.reload();
                updateWeapons();
            } catch {
            }
        }

        private void entladenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var w = (Weapon)chkWeapons.SelectedItem;
                // Unassigns the ammunition, then rebuilds the list.
                w.useNoAmmo();
                updateWeapons();
            }
            catch
            {
            }
        }

        private void WaffeNeueMunitionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                var w = (Weapon)chkWeapons.SelectedItem;
                // Creates a new stock matched to the weapon's type and ammo size; a null result
                // leaves the weapon unchanged.
                var ammu = m_char.addAmmunition(w.Type,w.AmmoSize);
                if (ammu != null)
                {
                    // The new stock is loaded into the weapon at once, and both lists are rebuilt
                    // so it appears in the ammunition list too.
                    w.useAmmo(ammu);
                    w.reload();
                    updateWeapons();
                    updateAmmunition();
                }
            }
            catch
            {
            }
        }


        #endregion

        #region Commlinkspezifisches

        private void commlinkHinzufügenToolStripMenuItem_Click(object sender, EventArgs e) {
            // New commlinks are subscribed here so later stat or configuration changes refresh the
            // list and the matrix initiative.
            Commlink c = m_char.addCommlink();
            c.OnStatsChanged += commlinkStatChanged;
            c.OnConfigChanged += commlinkConfigChanged;
            updateCommlinks();
        }

        private void commlinkBearbeitenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var eq = (Commlink) chkCommlinks.SelectedItem;
                // Shows the selected commlink through the manager, then refreshes the list and
                // initiative.
                m_char.showCommlink(eq);
                updateCommlinks();
            } catch {
            }
        }

        private void commlinkEntfernenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var eq = (Commlink) chkCommlinks.SelectedItem;
                m_char.removeCommlink(eq);
                updateCommlinks();
            } catch {
            }
        }

        private void chkCommlinks_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // e.NewValue is the state being applied, since ItemCheck fires before the list commits
            // it.
            m_char.activateCommlink( (Commlink) chkCommlinks.Items[e.Index], e.NewValue == CheckState.Checked );
        }

        /// <summary>
        /// Same right-click selection as chkWeapons_MouseDown, for the commlink menu handlers.
        /// </summary>
        private void chkCommlinks_MouseDown(object sender, MouseEventArgs e) {
            for (int item = 0; item < chkCommlinks.Items.Count; item++) {
                if (chkCommlinks.GetItemRectangle(item).Contains(e.Location)) {
                    chkCommlinks.SelectedIndex = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Stat changes can change the persona initiative, so the whole list and textMatrixIni are
        /// rebuilt.
        /// </summary>
        private void commlinkStatChanged(MatrixNode sender, uint response, uint signal, uint firewall, uint system) {
            updateCommlinks();
        }

        private void commlinkConfigChanged(Commlink comm) {
            updateCommlinks();
        }

        /// <summary>
        /// Edit and remove are enabled only while a commlink is selected; adding is always
        /// available.
        /// </summary>
        private void commlinksContextMenu_Opening(object sender, CancelEventArgs e) {
            bool selected = false;
            try {
                var eq = (Commlink) chkCommlinks.SelectedItem;
                if (eq != null) {
                    selected = true;
                }
            } catch {
            }

            commlinkBearbeitenToolStripMenuItem.Enabled = selected;
            commlinkEntfernenToolStripMenuItem.Enabled = selected;
        }

        #endregion

        #region Panzerungsspezifisches

        /// <summary>
        /// Edit and remove are enabled only while an armour entry is selected.
        /// </summary>
        private void armorsContextMenu_Opening(object sender, CancelEventArgs e) {
            bool selected = false;
            try {
                var a = (Armor) chkArmors.SelectedItem;
                if (a != null) {
                    selected = true;
                }
            } catch {
            }

            armorBearbeitenToolStripMenuItem.Enabled = selected;
            armorEntfernenToolStripMenuItem.Enabled = selected;
        }

        private void armorHinzufügenToolStripMenuItem_Click(object sender, EventArgs e) {
            // The rebuild also refreshes the armour totals and modifiers.
            m_char.addArmor();
            updateArmors();
        }

        private void armorBearbeitenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var a = (Armor) chkArmors.SelectedItem;
                m_char.modifyArmor(a);
                updateArmors();
            } catch {
            }
        }

        private void armorEntfernenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var a = (Armor) chkArmors.SelectedItem;
                // Removes the selected armour; the rebuild updates totals and modifiers.
                m_char.C.removeArmor(a);
                updateArmors();
            } catch {
            }
        }

        /// <summary>
        /// Same right-click selection as the other check lists; it also makes SelectedItem point at
        /// a clicked row before its check state toggles.
        /// </summary>
        private void chkArmors_MouseDown(object sender, MouseEventArgs e)
        {
            for (int item = 0; item < chkArmors.Items.Count; item++)
            {
                if (chkArmors.GetItemRectangle(item).Contains(e.Location))
                {
                    chkArmors.SelectedIndex = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets IsActive on the selected entry rather than on the entry at e.Index;
        /// chkArmors_MouseDown selects the clicked row before the toggle.
        /// </summary>
        private void chkArmors_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try {
                var a = (Armor)chkArmors.SelectedItem;
                a.IsActive = e.NewValue == CheckState.Checked;
            }
            catch {
            }
        }

        #endregion

        #region Attribut-Kontextmenü

        /// <summary>
        /// Maps an attribute type back to the box that displays it, used to return focus after a
        /// picker closes. RES and MAG share textMag; types without a box give null.
        /// </summary>
        private TextBox getBoxToAttribute(Attribute.Type type) {
            switch (type) {
                case Attribute.Type.BOD:
                    return textKon;
                case Attribute.Type.AGI:
                    return textGes;
                case Attribute.Type.REA:
                    return textRea;
                case Attribute.Type.STR:
                    return textStr;
                case Attribute.Type.CHA:
                    return textCha;
                case Attribute.Type.INT:
                    return textInt;
                case Attribute.Type.LOG:
                    return textLog;
                case Attribute.Type.WIL:
                    return textWil;
                case Attribute.Type.ESS_ROUND:
                    return textEssenz;
                case Attribute.Type.INI:
                    return textIni;
                case Attribute.Type.EDG:
                    return textEdge;
                case Attribute.Type.RES:
                case Attribute.Type.MAG:
                    return textMag;
                case Attribute.Type.PASS:
                    return textDurch;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Opens an AttributePicker for the attribute stored in the box's Tag, positioned under the
        /// box inside the form.
        /// </summary>
        private void attributeClicked(object sender, EventArgs e) {
            if (ignoreAttributeChanges) {
                return;
            }

            var textBox = (TextBox) sender;
            var attribute = (Attribute) textBox.Tag;

            var picker = new AttributePicker(attribute);
            // Coordinates are relative to the form, so the panel offset is added. Example: box at
            // Left 40, Width 30, picker Width 100, panel Left 10 gives 40 + (30-100)/2 + 10 = 15.
            picker.Top = textBox.Top + textBox.Height + panelMain.Top;
            picker.Left = textBox.Left + (textBox.Width - picker.Width)/2 + panelMain.Left;
            // Clamped to the right edge. Example: form Width 500, picker Width 100 at Left 450 is
            // moved to 400.
            if (picker.Left + picker.Width >= Width) {
                picker.Left = Width - picker.Width;
            }
            Controls.Add(picker);
            // Index 1 places the picker above every control except the one at index 0, the
            // shutter.
            Controls.SetChildIndex(picker, 1);
            picker.OnClose += AttributeWasChanged;
            picker.Focus();
        }

        /// <summary>
        /// Removes the picker; a null attribute means no change was made and skips the
        /// recalculation.
        /// </summary>
        private void AttributeWasChanged(AttributePicker sender, Attribute att) {
            Controls.Remove(sender);
            if (att != null) {
                // Initiative is derived from REA plus INT. Example: REA 3/4 and INT 4/5 give INI
                // 7/9 for natural/augmented.
                if (att.t == Attribute.Type.REA || att.t == Attribute.Type.INT) {
                    var rea = m_char.C.getAttribute(Attribute.Type.REA);
                    var intel = m_char.C.getAttribute(Attribute.Type.INT);
                    var ini = m_char.C.getAttribute(Attribute.Type.INI);
                    ini.setNaturalValue(rea.NaturalValue + intel.NaturalValue);
                    ini.setAugmentedValue(rea.Value + intel.Value);
                }
                updateAttributes();
            }
            // Focus returns to the box of the picker's own attribute, so it also happens when the
            // picker closed without a change.
            var box = getBoxToAttribute(sender.Attribute.t);
            if (box != null) {
                box.Focus();
            }
        }

        /// <summary>
        /// Up and Down step the attribute by 1, Return opens the picker; other keys return early
        /// without setting Handled and reach the box normally.
        /// </summary>
        private void attributeKeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Up:
                    adjustAttribute((Attribute) ((TextBox) sender).Tag, 1);
                    break;
                case Keys.Down:
                    adjustAttribute((Attribute) ((TextBox) sender).Tag, -1);
                    break;
                case Keys.Return:
                    attributeClicked(sender, null);
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves natural and augmented value by the same amount, keeping their gap. Example: 3/5
        /// and Up gives 4/6; INI is then recomputed when REA or INT changed.
        /// </summary>
        private void adjustAttribute(Attribute attribute, int change) {
            attribute.setNaturalValue(attribute.NaturalValue + change);
            attribute.setAugmentedValue(attribute.Value + change);
            if (attribute.t == Attribute.Type.REA || attribute.t == Attribute.Type.INT) {
                var rea = m_char.C.getAttribute(Attribute.Type.REA);
                var intel = m_char.C.getAttribute(Attribute.Type.INT);
                var ini = m_char.C.getAttribute(Attribute.Type.INI);
                ini.setNaturalValue(rea.NaturalValue + intel.NaturalValue);
                ini.setAugmentedValue(rea.Value + intel.Value);
            }
            updateAttributes();
        }

        /// <summary>
        /// Hover highlight shared by all attribute and single-value boxes; attributeHideFrame
        /// restores black.
        /// </summary>
        private void attributeShowFrame(object sender, EventArgs e) {
            var box = (TextBox) sender;
            box.BackColor = Form1.Highlight;
        }

        private void attributeHideFrame(object sender, EventArgs e) {
            var box = (TextBox) sender;
            box.BackColor = Color.Black;
        }

        /// <summary>
        /// The label variant restores Transparent instead of black so the background image shows
        /// through again.
        /// </summary>
        private void labelShowFrame(object sender, EventArgs e) {
            var box = (Label) sender;
            box.BackColor = Form1.Highlight;
        }

        private void labelHideFrame(object sender, EventArgs e) {
            var box = (Label) sender;
            box.BackColor = Color.Transparent;
        }

        #endregion

        #region Charakter-Informationen-Änderungen

        /// <summary>
        /// Hovering the name shows the NPC checkbox, synced from the manager, plus the generate
        /// link for NPCs.
        /// </summary>
        private void labelCharName_MouseEnter(object sender, EventArgs e) {
            labelShowFrame(sender, e);
            checkIsNSC.Checked = m_char.NPC;
            checkIsNSC.Show();
            if (m_char.NPC) {
                linkGenerateValues.Show();
            }
        }

        private void labelCharName_MouseLeave(object sender, EventArgs e) {
            labelHideFrame(sender, e);
            // Starts the hide delay instead of hiding at once, so the pointer can move onto the
            // checkbox; checkIsNSC_MouseEnter stops the timer.
            timerHideCheckbox.Enabled = true;
        }

        /// <summary>
        /// Lays the name editor exactly over the label and selects all text so typing replaces the
        /// name.
        /// </summary>
        private void labelCharName_Click(object sender, EventArgs e) {
            textCharName.Size = labelCharName.Size;
            textCharName.Text = labelCharName.Text;
            textCharName.Show();
            textCharName.Focus();
            textCharName.SelectAll();
        }

        private void textCharName_KeyDown(object sender, KeyEventArgs e) {
            bool hide = false;
            // Return commits the name to the manager; Escape hides the editor without saving.
            if (e.KeyCode == Keys.Return) {
                m_char.A.Name = textCharName.Text;
                hide = true;
            } else if (e.KeyCode == Keys.Escape) {
                hide = true;
            }

            if (hide) {
                textCharName.Hide();
            }
        }

        private void textCharName_Enter(object sender, EventArgs e) {
            Form1.getInstance().blockTextInput(true);
        }

        /// <summary>
        /// Leaving the editor releases the input block and hides it without committing the typed
        /// text.
        /// </summary>
        private void textCharName_Leave(object sender, EventArgs e) {
            Form1.getInstance().blockTextInput(false);
            textCharName.Hide();
        }

        /// <summary>
        /// Refills the combo from all Character.Race values and preselects the current race;
        /// selectedid stays -1 when no value matches.
        /// </summary>
        private void labelMetatype_Click(object sender, EventArgs e) {
            comboMetatype.Size = labelMetatype.Size;
            comboMetatype.Items.Clear();
            var selectedid = -1;
            foreach (Character.Race r in Enum.GetValues(typeof (Character.Race))) {
                int index = comboMetatype.Items.Add( new Character.RaceHelper( r ) );
                if (m_char.C.charRace == r) {
                    selectedid = index;
                }
            }
            comboMetatype.SelectedIndex = selectedid;
            comboMetatype.Show();
            comboMetatype.Focus();
            // DroppedDown opens the list immediately, so one click on the label leads straight to
            // the choice.
            comboMetatype.DroppedDown = true;
        }

        private void comboMetatype_SelectedValueChanged(object sender, EventArgs e) {
            // Ignored while the combo is hidden, which covers the SelectedIndex change made in
            // labelMetatype_Click before Show.
            if( ! comboMetatype.Visible ) return;

            // Setting the race raises the metatype event, which refreshes the label, placeholder
            // image and attributes through CharRaceChanged.
            m_char.C.charRace = ((Character.RaceHelper) comboMetatype.SelectedItem)._r;
            comboMetatype.Hide();
        }

        private void comboMetatype_Leave(object sender, EventArgs e) {
            comboMetatype.Hide();
        }

        /// <summary>
        /// Also runs when labelCharName_MouseEnter sets Checked from m_char.NPC, in which case the
        /// same value is written back.
        /// </summary>
        private void checkIsNSC_CheckedChanged(object sender, EventArgs e) {
            m_char.NPC = checkIsNSC.Checked;
            if (m_char.NPC) {
                linkGenerateValues.Show();
            } else {
                linkGenerateValues.Hide();
            }
        }

        /// <summary>
        /// Hides both NPC controls and stops, so it runs once per start.
        /// </summary>
        private void timerHideCheckbox_Tick(object sender, EventArgs e) {
            checkIsNSC.Hide();
            linkGenerateValues.Hide();
            timerHideCheckbox.Enabled = false;
        }

        /// <summary>
        /// Shared by the checkbox and the generate link: entering either stops the hide delay and
        /// leaving either restarts it.
        /// </summary>
        private void checkIsNSC_MouseEnter(object sender, EventArgs e) {
            timerHideCheckbox.Enabled = false;
        }

        private void checkIsNSC_MouseLeave(object sender, EventArgs e) {
            timerHideCheckbox.Enabled = true;
        }

        private void linkGenerateValues_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            generateAttributes();
        }

        /// <summary>
        /// Rolls a random NPC in place: name, race, awakening, all core attributes, edge, passes,
        /// initiative, two skills, a commlink and armour, refreshing the affected lists along the
        /// way.
        /// </summary>
        private void generateAttributes() {
            // Only a character still carrying the default new-character name, compared
            // case-insensitively, is renamed with the next NPC number.
            if( m_char.C.Name.ToLower() == Messages.NewCharacter.ToLower() ) {
                m_char.C.Name = string.Format(Messages.NpcNo_0_,npcCounter++);
            }

            var r = new Random();

            // Race from a 0..99 roll: 0-62 NORM (63%), 63-82 ORK (20%), 83-85 DWARF (3%), 86-97
            // ELF (12%), 98-99 TROLL (2%).
            var t = r.Next( 100 );
            if ( t < 63 ) {
                m_char.C.charRace = Character.Race.NORM;
            } else if ( t <83 ) {
                m_char.C.charRace = Character.Race.ORK;
            } else if ( t <86 ) {
                m_char.C.charRace = Character.Race.DWARF;
            } else if ( t <98 ) {
                m_char.C.charRace = Character.Race.ELF;
            } else {
                m_char.C.charRace = Character.Race.TROLL;
            }

            t = r.Next( 100 );
            // Only a roll of 0 (1 in 100) awakens the NPC; a die of 4 or more then makes a
            // magician, anything lower an adept.
            if (t<1) {
                if (DicePoolServiceProvider.DicePool.rollSingleDie()>=4) {
                    m_char.C.setMagicalStatus( Character.Awakened.MAGICIAN );
                } else {
                    m_char.C.setMagicalStatus( Character.Awakened.ADEPT );
                }
            } else {
                m_char.C.setMagicalStatus( Character.Awakened.MUNDANE );
            }


            #region Attribute generieren
            int temp;
            // Rolls again while the die shows 5 or more, so the result is always below 5.
            do {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            // Base value is the roll plus the race maximum minus 5. Example: roll 3 with race
            // maximum 6 gives 3 + 6 - 5 = 4.
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.BOD) - 5;
            m_char.C.getAttribute(Attribute.Type.BOD).setNaturalValue(temp);
            m_char.C.getAttribute(Attribute.Type.BOD).setAugmentedValue(temp);

            do
            {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.AGI) - 5;
            m_char.C.getAttribute(Attribute.Type.AGI).setNaturalValue(temp);
            m_char.C.getAttribute(Attribute.Type.AGI).setAugmentedValue(temp);

            do {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            // REA receives only its natural value here; its augmented value is set after passes
            // are known.
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.REA)-5;
            m_char.C.getAttribute(Attribute.Type.REA).setNaturalValue(temp);

            do {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.STR)-5;
            m_char.C.getAttribute(Attribute.Type.STR).setNaturalValue(temp);
            m_char.C.getAttribute(Attribute.Type.STR).setAugmentedValue(temp);

            do {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.CHA)-5;
            // CHA is raised to at least 1 when the race maximum pushes the sum below that.
            if (temp<1){
                temp = 1;
            }
            m_char.C.getAttribute(Attribute.Type.CHA).setNaturalValue(temp);
            m_char.C.getAttribute(Attribute.Type.CHA).setAugmentedValue(temp);

            do {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.INT)-5;
            m_char.C.getAttribute(Attribute.Type.INT).setNaturalValue(temp);
            m_char.C.getAttribute(Attribute.Type.INT).setAugmentedValue(temp);

            do {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.LOG)-5;
            m_char.C.getAttribute(Attribute.Type.LOG).setNaturalValue(temp);
            m_char.C.getAttribute(Attribute.Type.LOG).setAugmentedValue(temp);

            do {
                temp = DicePoolServiceProvider.DicePool.rollSingleDie();
            } while (temp >= 5);
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.WIL)-5;
            // Magicians get one extra point of WIL on top of the roll.
            if (m_char.C.getMagicalStatus() == Character.Awakened.MAGICIAN) {
                temp += 1;
            }
            m_char.C.getAttribute(Attribute.Type.WIL).setNaturalValue(temp);
            m_char.C.getAttribute(Attribute.Type.WIL).setAugmentedValue(temp);

            // Halves the die, rounding up through integer division. Example: a roll of 5 gives
            // (5+1)/2 = 3, then the race maximum minus 6 is added.
            temp = (DicePoolServiceProvider.DicePool.rollSingleDie()+1)/2;
            temp += Character.getRaceMaximum(m_char.C.charRace, Attribute.Type.EDG)-6;
            m_char.C.setEdge(temp);

            temp = (DicePoolServiceProvider.DicePool.rollSingleDie() + 1) / 2;
            if (m_char.C.getMagicalStatus() == Character.Awakened.MAGICIAN) {
                // Magicians always get 1 pass, overriding the roll.
                temp = 1;
            }
            m_char.C.setPasses(temp);

            // Each pass beyond the first adds one to augmented REA. Example: 3 passes raise it by
            // 2.
            m_char.C.getAttribute(Attribute.Type.REA).setAugmentedValue(m_char.C.getAttributeValue(Attribute.Type.REA, true) + temp - 1);
            // INI is rebuilt from the new REA and INT so it matches the values just rolled.
            m_char.C.getAttribute(Attribute.Type.INI).setNaturalValue(m_char.C.getAttributeValue(Attribute.Type.REA,true) + m_char.C.getAttributeValue(Attribute.Type.INT,true));
            m_char.C.getAttribute(Attribute.Type.INI).setAugmentedValue(m_char.C.getAttributeValue(Attribute.Type.REA, false) + m_char.C.getAttributeValue(Attribute.Type.INT, false));

            // Writes all boxes at once under the ignoreAttributeChanges guard.
            updateAttributes();

            #endregion

            #region Wahrnehmungsskill
            // The perception skill is looked up by its localized name and created, linked to INT
            // with rank 1, when missing.
            var wahrn = m_char.C.searchSkill(Skill.translateEnglishSkillToLocale("Perception"));
            if (wahrn == null) {
                wahrn = new Skill( Skill.translateEnglishSkillToLocale("Perception"),
                                    m_char.C.getAttribute( Attribute.Type.INT ), 1,
                                    null);
                m_char.C.addSkill(wahrn);
            }
            // Rank is half of INT rounded up. Example: INT 5 gives 3, INT 4 gives 2.
            wahrn.Rank = (m_char.C.getAttributeValue(Attribute.Type.INT)+1)/2;
            #endregion

            #region NSCs mit Schlägereientalent
            var unfaire = m_char.C.searchSkill(Skill.translateEnglishSkillToLocale("Unarmed Combat"));
            temp = m_char.C.getAttributeValue(Attribute.Type.AGI);
            // Only with AGI 4 or more is the unarmed skill kept, at rank AGI minus 3 (AGI 5 gives
            // 2); otherwise an existing one is removed.
            if (temp >= 4) {
                if (unfaire == null) {
                    unfaire = new Skill( Skill.translateEnglishSkillToLocale("Unarmed Combat"),
                        m_char.C.getAttribute( Attribute.Type.AGI ), 1,
                        null);
                    m_char.C.addSkill(unfaire);
                }
                unfaire.Rank = temp-3;
            } else {
                if (unfaire != null) {
                    m_char.C.removeSkill(unfaire);
                }
            }
            #endregion

            // Skills are rebuilt here because both skill steps above may have changed the list.
            updateSkills();

            // NSC bekommen auch ein Standard-Commlink
            var standardComlink = m_char.C.getCommlink(0);
            // Falls noch nicht vorhanden einfügen
            if (standardComlink == null) {
                standardComlink = new Commlink();
                m_char.addCommlink(standardComlink);
                standardComlink.OnStatsChanged += commlinkStatChanged;
                standardComlink.OnConfigChanged += commlinkConfigChanged;
            }
            // Commlink values are generated from the character's LOG value.
            standardComlink.generateValues(m_char.C.getAttributeValue(Attribute.Type.LOG, true));

            updateCommlinks();

            // NSC bekommen je nach Wurf eine Panzerweste oder eine Lederjacke
            m_char.C.removeArmor(0);
            Armor vest = null;
            // Die of 6 or more gives the vest (6/4), 3 to 5 the leather jacket (2/2), anything
            // lower leaves the NPC without armour.
            int ch = DicePoolServiceProvider.DicePool.rollSingleDie();
            if( ch >= 6 ) {
                vest = new Armor( Messages.Equip_ArmorVest, 6, 4 );
                vest.IsActive = true;
            } else if( ch >= 3 ) {
                vest = new Armor( Messages.Equip_LeatherJacket, 2, 2 );
                vest.IsActive = true;
            }
            
            if( vest != null ) {
                m_char.C.addArmor( vest );
            }
        }

        #endregion

        #region Einzelwert-Kontextmenü

        /// <summary>
        /// Opens a numeric picker for edge, passes or magic; the title and upper limit depend on
        /// which box sent the click.
        /// </summary>
        private void singleValueClicked(object sender, EventArgs e) {
            if (ignoreAttributeChanges) {
                return;
            }

            var textBox = (TextBox) sender;
            string title = Messages.Value;
            // Defaults used for any other box: generic title and maximum 6; passes cap at 5, magic
            // at 12, edge at its race maximum.
            int maximum = 6;
            if (textBox == textEdge) {
                title = Messages.Edge;
                maximum = m_char.C.getAttributeMaximum(Attribute.Type.EDG, true);
            } else if (textBox == textDurch) {
                title = Messages.PassesShort;
                maximum = 5;
            } else if (textBox == textMag) {
                title = Messages.MagicShort;
                if (m_char.C.getMagicalStatus() == Character.Awakened.TECHONMANCER) {
                    title = Messages.ResonanceShort;
                }
                maximum = 12;
            }

            // The current box text is parsed as the start value, and the box itself is passed
            // along so the close handler knows which value to set.
            var picker = new AttributePicker(title, Convert.ToInt32(textBox.Text), maximum, textBox);
            // Same placement as attributeClicked, with an extra 7-pixel offset below and from the
            // right edge.
            picker.Top = textBox.Top + textBox.Height + panelMain.Top + 7;
            picker.Left = textBox.Left + (textBox.Width - picker.Width)/2 + panelMain.Left;
            if (picker.Left + picker.Width + 7 >= Width) {
                picker.Left = Width - picker.Width - 7;
            }
            Controls.Add(picker);
            Controls.SetChildIndex(picker, 1);
            picker.OnCloseSingleValue += SingleValueWasChanged;
            picker.Focus();
        }

        private void singleValueKeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Up:
                    adjustSingleValue((TextBox) sender, 1);
                    break;
                case Keys.Down:
                    adjustSingleValue((TextBox) sender, -1);
                    break;
                case Keys.Return:
                    // Return on the magic box goes through textMag_Click, so a mundane character
                    // gets the awakening menu instead of a picker.
                    if (sender == textMag) {
                        textMag_Click(sender, null);
                    } else {
                        singleValueClicked(sender, null);
                    }
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Steps edge, passes or magic by one without a picker.
        /// </summary>
        private void adjustSingleValue(TextBox textBox, int change) {
            if (textBox == textEdge) {
                // The remaining edge is saved before the total changes and then moved by the same
                // amount. Example: total 3 and remaining 2 with Up give total 4 and remaining 3.
                int current = m_char.C.getRemainingEdge();
                m_char.C.setEdge(m_char.C.getAttributeValue(Attribute.Type.EDG) + change);
                m_char.C.setRemainingEdge(current + change);
            } else if (textBox == textDurch) {
                m_char.C.setPasses(m_char.C.getAttributeValue(Attribute.Type.PASS) + change);
                updateAttributes();
            } else if (textBox == textMag) {
                // Technomancers change resonance and other awakened statuses change magic; for
                // mundane characters nothing changes.
                if (m_char.C.getMagicalStatus() == Character.Awakened.TECHONMANCER) {
                    m_char.C.setResonance(m_char.C.getAttributeValue(Attribute.Type.RES) + change);
                } else if (m_char.C.getMagicalStatus() != Character.Awakened.MUNDANE) {
                    m_char.C.setMagic(m_char.C.getAttributeValue(Attribute.Type.MAG) + change);
                }
            }
        }

        /// <summary>
        /// Applies a value chosen in the numeric picker to the box stored in tag; negative values
        /// change nothing, but focus still returns to the box.
        /// </summary>
        private void SingleValueWasChanged(AttributePicker sender, int value, object tag) {
            Controls.Remove(sender);

            var textBox = (TextBox) tag;
            var textBoxContext = (TextBox) textBox;

            if (value >= 0) {
                // Sets the new total and, when it rises above the previous remaining value,
                // restores that remaining value. Example: remaining 2 and new total 4 end with
                // total 4 and remaining 2.
                if (textBoxContext == textEdge) {
                    int oldValue = m_char.C.getRemainingEdge();
                    m_char.C.setEdge(value);
                    if (oldValue < value) {
                        m_char.C.setRemainingEdge(oldValue);
                    }
                } else if (textBoxContext == textDurch) {
                    m_char.C.setPasses(value);
                    updateAttributes();
                } else if (textBoxContext == textMag) {
                    m_char.C.setMagic(value);
                }
            }

            textBox.Focus();
        }

        #endregion

        #region Edge Menü

        private void textCurEdge_Click(object sender, EventArgs e)
        {
            contextCurrentEdge.Show(Cursor.Position);
        }

        /// <summary>
        /// Each item starts disabled and is enabled by its own rule. Example: total 3 and remaining
        /// 0 enable only the two refill items.
        /// </summary>
        private void contextCurrentEdge_Opening(object sender, CancelEventArgs e)
        {
            edgepunktAusgebenToolStripMenuItem.Enabled = false;
            edgepunktVerheizenToolStripMenuItem.Enabled = false;
            einenEdgepunktAuffüllenToolStripMenuItem.Enabled = false;
            edgeKomplettAuffüllenToolStripMenuItem.Enabled = false;

            // Spending needs at least one remaining point; burning also needs a total above 0.
            if (m_char.C.getRemainingEdge() > 0) {
                edgepunktAusgebenToolStripMenuItem.Enabled = true;
            }
            if (m_char.C.getAttributeValue(Attribute.Type.EDG) > 0 && m_char.C.getRemainingEdge() > 0) {
                edgepunktVerheizenToolStripMenuItem.Enabled = true;
            }
            // Both refill items are offered only while remaining is below the total.
            if (m_char.C.getRemainingEdge() < m_char.C.getAttributeValue(Attribute.Type.EDG)) {
                einenEdgepunktAuffüllenToolStripMenuItem.Enabled = true;
                edgeKomplettAuffüllenToolStripMenuItem.Enabled = true;
            }
        }

        private void edgepunktAusgebenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_char.C.useEdge();
        }

        private void edgepunktVerheizenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_char.C.burnEdge();
        }

        private void einenEdgepunktAuffüllenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Adds one remaining point; the menu only offers this while remaining is below the
            // total.
            m_char.C.setRemainingEdge(m_char.C.getRemainingEdge() + 1);
        }

        private void edgeKomplettAuffüllenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sets remaining back to the full total.
            m_char.C.setRemainingEdge(m_char.C.getAttributeValue(Attribute.Type.EDG));
        }

        #endregion

        #region Magieattribut Menü

        private void contextMagicAttribute_Opening(object sender, CancelEventArgs e)
        {
            // Rebuilds one item per Character.Awakened value, tagged with that value and checked
            // when it matches the current status.
            contextMagicAttribute.Items.Clear();
            foreach (Character.Awakened a in Enum.GetValues(typeof(Character.Awakened))) {
                var i = new ToolStripMenuItem(Character.awakenedToStringLocale( a ));
                i.Tag = a;
                i.Click += contextMagicItemClicked;
                if (m_char.C.getMagicalStatus() == a) {
                    i.Checked = true;
                }
                contextMagicAttribute.Items.Add(i);
            }
        }

        /// <summary>
        /// Setting the status raises the magic event, which updates the magic and astral boxes
        /// through CharMagicChanged.
        /// </summary>
        private void contextMagicItemClicked(object sender, EventArgs e) {
            var status = (Character.Awakened) ((ToolStripMenuItem) sender).Tag;
            m_char.C.setMagicalStatus(status);
        }

        /// <summary>
        /// For mundane characters the click offers the status menu because there is no value to
        /// edit yet; otherwise it opens the numeric picker.
        /// </summary>
        private void textMag_Click(object sender, EventArgs e)
        {
            if (m_char.C.getMagicalStatus() == Character.Awakened.MUNDANE)
            {
                contextMagicAttribute.Show(Cursor.Position);
            }
            else
            {
                singleValueClicked(sender, e);
            }
        }

        #endregion

        #region Essenz Zahl

        /// <summary>
        /// Return parses the text as a float and stores it; parse failures and Escape both rewrite
        /// the boxes, restoring the stored essence.
        /// </summary>
        private void textEssenz_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                try {
                    var ess = Convert.ToSingle(textEssenz.Text);
                    m_char.C.setEssence(ess);
                    updateAttributes();
                }
                catch {
                    updateAttributes();
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                updateAttributes();
            }
        }

        /// <summary>
        /// Leaving the box also tries to store the typed value; the boxes are rewritten either way,
        /// so invalid text is replaced by the stored value.
        /// </summary>
        private void textEssenz_Leave(object sender, EventArgs e)
        {
            try {
                var ess = Convert.ToSingle(textEssenz.Text);
                m_char.C.setEssence(ess);
            } catch {
            }
            updateAttributes();
        }

        #endregion

        #region Portrait im Internet laden

        private void bildAusDemInternetLadenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The browser is created once and reused until it closes; Show(this) makes it an owned
            // window of the sheet.
            if (imageBrowser == null) {
                imageBrowser = new ImageWebBrowser();
                imageBrowser.FormClosed += imageBrowser_FormClosed;
            }
            imageBrowser.Show(this);
            imageBrowser.Focus();
        }

        private void imageBrowser_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Only an OK result with a picture sets the portrait; the file name is set to null
            // since the image did not come from a file.
            if (imageBrowser.DialogResult == DialogResult.OK && imageBrowser.Picture != null)
            {
                m_char.A.setPortrait(imageBrowser.Picture);
                m_char.A.setPortraitFilename(null);
            }
            // remove browser object
            imageBrowser.Dispose();
            imageBrowser = null;
        }

        #endregion

        #region Picture Magic

        /// <summary>
        /// One-shot repaint of both panels after scrolling; the timer stops itself after each tick.
        /// </summary>
        private void timerRepaint_Tick(object sender, EventArgs e) {
            panelMain.Invalidate();
            panelLeft.Invalidate();
            timerRepaint.Stop();
        }

        private void panelMain_Scroll(object sender, ScrollEventArgs e) {
            // Scroll events only start the timer, so the repaint happens in the tick rather than
            // during the scroll.
            timerRepaint.Start();
        }

        private void panelLeft_Scroll(object sender, ScrollEventArgs e) {
            timerRepaint.Start();
        }

        /// <summary>
        /// Mouse wheel on either panel starts the same timer as a scrollbar scroll.
        /// </summary>
        private void panel_MouseWheel(object sender, MouseEventArgs e) {
            timerRepaint.Start();
        }
        #endregion    

        #region Munitionkontextmenü

        /// <summary>
        /// Modify and remove are enabled only while an ammunition entry is selected; adding is
        /// always available.
        /// </summary>
        private void ammunitionContextMenu_Opening(object sender, CancelEventArgs e)
        {
            bool selected = false;
            try {
                var ammu = (Ammunition) listAmmo.SelectedItem;
                if (ammu != null)
                    selected = true;
            }
            catch {}

            ammoModifyToolStripMenuItem.Enabled = selected;
            ammoRemoveToolStripMenuItem.Enabled = selected;
        }

        private void ammoAddToolStripMenuItem_Click(object sender, EventArgs e) {
            // New stocks from this menu have type UNKNOWN and an amount of 10.
            m_char.addAmmunition(Weapon.WeaponType.UNKNOWN, 10);
            updateAmmunition();
        }

        private void ammoModifyToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var ammu = (Ammunition) listAmmo.SelectedItem;
                // A null selection skips the change, but the list is still rebuilt.
                if (ammu != null) {
                    m_char.modifyAmmunition(ammu);
                }
                updateAmmunition();
            } catch {
            }
        }

        private void ammoRemoveToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                var ammu = (Ammunition) listAmmo.SelectedItem;
                if (ammu != null) {
                    m_char.C.removeAmmunition(ammu);
                }
                updateAmmunition();
            } catch {
            }
        }
        #endregion
    }
}
