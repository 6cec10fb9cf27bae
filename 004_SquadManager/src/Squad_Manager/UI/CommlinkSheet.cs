/*
 * Non-modal window bound to a persona's base commlink by setPersona. The update methods copy the
 * model into the controls with m_updating set, so that the controls' change handlers do not write
 * those values straight back. The input handlers write to the commlink or persona, and the model's
 * change events lead back into the update methods. The model subscriptions are added in setPersona
 * and removed when the form closes. While the window is active, text input on the main form is
 * blocked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Squad_Manager.Actors;
using Squad_Manager.Equipment;

namespace Squad_Manager.UI
{
    /// <summary> The window of a persona: edits its commlink (attributes, mode, visibility, comment),
    /// its programs (loaded = checked) and its matrix damage, and restarts the commlink. </summary>
    public class CommlinkSheet : Form
    {
        /// <summary>
        /// English names, translated for display. The hacking list also decides the type of a newly
        /// added program.
        /// </summary>
        private static readonly string[] commonPrograms = { "Analyze", "Browse", "Command", "Edit", "Encrypt", "Reality Filter", "Scan" };
        private static readonly string[] hackingPrograms = { "Armor", "Attack", "Biofeedback Filter", "Black Hammer", "Blackout", "Data Bomb",
            "Decrypt", "Defuse", "Disarm", "ECCM", "Exploit", "Medic", "Nuke", "Purge", "Sniffer", "Spoof", "Stealth", "Track" };

        /// <summary>
        /// Both stay null until setPersona; the input handlers check for that.
        /// </summary>
        private PersonaManager m_persona;
        private Commlink m_link;
        /// <summary>
        /// True while code, not the user, is changing controls; the change handlers then ignore the
        /// event.
        /// </summary>
        private bool m_updating;

        private IContainer components;
        private TextBox textName;
        private NumericUpDown numResponse;
        private NumericUpDown numSignal;
        private NumericUpDown numFirewall;
        private NumericUpDown numSystem;
        private Label labelResponseMod;
        private Label labelSignalMod;
        private Label labelFirewallMod;
        private Label labelSystemMod;
        private CheckBox checkHotSim;
        private ComboBox comboMode;
        private ComboBox comboVisibility;
        private NumericUpDown numDamage;
        private Label labelDamageBoxes;
        private Label labelLoad;
        private CheckedListBox listPrograms;
        private ComboBox comboProgramName;
        private NumericUpDown numProgramRank;
        private Button buttonAddProgram;
        private Button buttonRemoveProgram;
        private TextBox textComment;
        private Button buttonRestart;
        private Button buttonClose;

        public CommlinkSheet()
        {
            InitializeComponent();
            // The name combo lists the common programs first, then the hacking ones, translated to
            // the locale.
            foreach (string english in commonPrograms)
                comboProgramName.Items.Add(MatrixProgram.translateEnglishProgramToLocale(english));
            foreach (string english in hackingPrograms)
                comboProgramName.Items.Add(MatrixProgram.translateEnglishProgramToLocale(english));
            // The combo indices follow enum order, because the index and enum value are cast to
            // each other in updateConfig and the handlers.
            foreach (Commlink.Mode m in Enum.GetValues(typeof(Commlink.Mode)))
                comboMode.Items.Add(Commlink.ModeToString(m));
            foreach (Commlink.Visibility v in Enum.GetValues(typeof(Commlink.Visibility)))
                comboVisibility.Items.Add(v == Commlink.Visibility.WirelessOff ? "Wireless aus" : Commlink.VisibilityToString(v));
        }

        /// <summary>
        /// Must be called before the window is used. It subscribes to the commlink and persona
        /// events and fills every control.
        /// </summary>
        public void setPersona(PersonaManager persona)
        {
            m_persona = persona;
            m_link = persona.P.BaseCommlink;
            m_link.OnStatsChanged += new MatrixNodeStatsChangedEventHandler(commlinkStatsChanged);
            m_link.OnProgramsChanged += new MatrixNodeProgramsChangedEventHandler(commlinkProgramsChanged);
            m_link.OnConfigChanged += new CommlinkConfigChangedEventHandler(commlinkConfigChanged);
            persona.P.OnDamageChange += new IconDamageChangedEventHandler(personaDamageChanged);
            Text = String.Format("Kommlink: {0}", persona.P.Name);
            updateAll();
        }

        #region Display

        private static void setNumber(NumericUpDown num, int value)
        {
            // Clamped because NumericUpDown throws on values outside Minimum and Maximum.
            num.Value = Math.Max(num.Minimum, Math.Min(num.Maximum, value));
        }

        private static string modifierText(int mod)
        {
            // Shows a sign and hides zero: 2 gives "+2", -1 gives "-1", 0 gives "".
            return mod == 0 ? "" : mod.ToString("+0;-0");
        }

        private void updateAll()
        {
            // Guarded only around the text boxes; each update method below sets the flag itself.
            m_updating = true;
            textName.Text = m_link.Name ?? "";
            textComment.Text = m_link.Comment ?? "";
            m_updating = false;
            updateConfig();
            updateStats();
            updatePrograms();
        }

        private void updateConfig()
        {
            m_updating = true;
            checkHotSim.Checked = m_link.HotSimCapable;
            comboMode.SelectedIndex = (int)m_link.UsageMode;
            comboVisibility.SelectedIndex = (int)m_link.WifiVisibility;
            m_updating = false;
        }

        private void updateStats()
        {
            m_updating = true;
            setNumber(numResponse, (int)m_link.Response);
            setNumber(numSignal, (int)m_link.Signal);
            setNumber(numFirewall, (int)m_link.Firewall);
            setNumber(numSystem, (int)m_link.System);
            labelResponseMod.Text = modifierText(m_link.ResponseModifier);
            labelSignalMod.Text = modifierText(m_link.SignalModifier);
            labelFirewallMod.Text = modifierText(m_link.FirewallModifier);
            labelSystemMod.Text = modifierText(m_link.SystemModifier);
            labelLoad.Text = String.Format("Geladene Programme: {0} (Prozessorlimit {1}), Modifikator auf {2}: {3}",
                m_link.getNbOfLoadedPrograms(), m_link.ProcessorLimit, Messages.Response, m_link.ModifierDueToLoadedPrograms);
            // Maximum is set before the value so that the damage fits the persona's current box
            // count.
            numDamage.Maximum = m_persona.P.getDamageBoxes();
            setNumber(numDamage, m_persona.P.getCurrentDamage());
            labelDamageBoxes.Text = String.Format("von {0}{1}", m_persona.P.getDamageBoxes(), m_persona.P.isCrashed() ? " (" + Messages.Crashed + ")" : "");
            m_updating = false;
        }

        private void updatePrograms()
        {
            m_updating = true;
            // The selection is remembered and restored only if the same item is in the rebuilt
            // list.
            object selected = listPrograms.SelectedItem;
            listPrograms.Items.Clear();
            for (int i = 0; i < m_link.getNbOfPrograms(); i++)
            {
                MatrixProgram p = m_link.findProgram(i);
                listPrograms.Items.Add(p, p.IsActive);
            }
            if (selected != null && listPrograms.Items.Contains(selected))
                listPrograms.SelectedItem = selected;
            m_updating = false;
            // Called because the load label and the Response modifier depend on which programs are
            // loaded.
            updateStats();
        }

        #endregion

        #region Model events

        private void commlinkStatsChanged(MatrixNode sender, uint response, uint signal, uint firewall, uint system)
        {
            updateStats();
        }

        private void commlinkProgramsChanged(MatrixNode sender)
        {
            updatePrograms();
        }

        private void commlinkConfigChanged(Commlink sender)
        {
            updateConfig();
        }

        private void personaDamageChanged(int matrix)
        {
            updateStats();
        }

        /// <summary>
        /// Removes every handler subscribed in setPersona; -= with a new delegate for the same
        /// method and target removes the earlier one. Nothing happens if setPersona was never
        /// called.
        /// </summary>
        private void CommlinkSheet_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_link == null)
                return;
            m_link.OnStatsChanged -= new MatrixNodeStatsChangedEventHandler(commlinkStatsChanged);
            m_link.OnProgramsChanged -= new MatrixNodeProgramsChangedEventHandler(commlinkProgramsChanged);
            m_link.OnConfigChanged -= new CommlinkConfigChangedEventHandler(commlinkConfigChanged);
            m_persona.P.OnDamageChange -= new IconDamageChangedEventHandler(personaDamageChanged);
        }

        #endregion

        #region Input

        private void textName_TextChanged(object sender, EventArgs e)
        {
            if (!m_updating && m_link != null)
                m_link.Name = textName.Text;
        }

        private void textComment_TextChanged(object sender, EventArgs e)
        {
            if (!m_updating && m_link != null)
                m_link.Comment = textComment.Text;
        }

        /// <summary>
        /// One handler for all four stats, dispatched on sender, then the modifier labels are
        /// refreshed.
        /// </summary>
        private void stat_ValueChanged(object sender, EventArgs e)
        {
            if (m_updating || m_link == null)
                return;
            if (sender == numResponse)
                m_link.Response = (uint)numResponse.Value;
            else if (sender == numSignal)
                m_link.Signal = (uint)numSignal.Value;
            else if (sender == numFirewall)
                m_link.Firewall = (uint)numFirewall.Value;
            else if (sender == numSystem)
                m_link.System = (uint)numSystem.Value;
            updateStats();
        }

        private void checkHotSim_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_updating && m_link != null)
                m_link.HotSimCapable = checkHotSim.Checked;
        }

        private void comboMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_updating || m_link == null)
                return;
            Commlink.Mode mode = (Commlink.Mode)comboMode.SelectedIndex;
            // Hot VR on a commlink that can't hot-sim is refused, and the combo falls back to the
            // model's mode.
            if (mode == Commlink.Mode.HotVR && !m_link.HotSimCapable)
            {
                updateConfig(); // a commlink without hot sim can't run hot VR
                return;
            }
            m_link.UsageMode = mode;
        }

        private void comboVisibility_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_updating && m_link != null)
                m_link.WifiVisibility = (Commlink.Visibility)comboVisibility.SelectedIndex;
        }

        private void numDamage_ValueChanged(object sender, EventArgs e)
        {
            if (!m_updating && m_persona != null)
                m_persona.P.setDamage((int)numDamage.Value);
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so e.NewValue carries the new state.
        /// </summary>
        private void listPrograms_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_updating)
                return;
            // The program is taken now, while e.Index still points into the current list.
            MatrixProgram p = (MatrixProgram)listPrograms.Items[e.Index];
            // the list is rebuilt by the program's change event, so apply the change after the check is done
            BeginInvoke(new MethodInvoker(delegate { p.IsActive = (e.NewValue == CheckState.Checked); }));
        }

        private void buttonAddProgram_Click(object sender, EventArgs e)
        {
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            string name = comboProgramName.Text.Trim();
            if (name.Length == 0 || m_link == null)
                return;
            // Typed names that match no translated hacking program are added as Common.
            MatrixProgram.ProgramType type = MatrixProgram.ProgramType.Common;
            foreach (string english in hackingPrograms)
            {
                if (MatrixProgram.translateEnglishProgramToLocale(english) == name)
                    type = MatrixProgram.ProgramType.Hacking;
            }
            // Only the commlink is changed here; the list box is not updated directly.
            m_link.addProgram(new MatrixProgram(type, name, (int)numProgramRank.Value));
        }

        private void buttonRemoveProgram_Click(object sender, EventArgs e)
        {
            // Does nothing when no program is selected.
            MatrixProgram p = listPrograms.SelectedItem as MatrixProgram;
            if (p != null)
                m_link.removeProgram(p);
        }

        private void buttonRestart_Click(object sender, EventArgs e)
        {
            // The returned count of combat rounds is reported in the status line.
            int cycles = m_persona.restartCommlink(false);
            Form1.statusReport(String.Format("{0}: Neustart des Kommlinks dauert {1} Kampfrunden.", m_persona.P.Name, cycles));
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Commits typed but unconfirmed numeric input before closing.
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            Close();
        }

        private void CommlinkSheet_Activated(object sender, EventArgs e)
        {
            // Deactivate undoes this, so the block lasts only while this window is active.
            Form1.getInstance().blockTextInput(true);
        }

        private void CommlinkSheet_Deactivate(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(false);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Layout

        private Label addLabel(string text, int x, int y)
        {
            Label l = new Label();
            l.AutoSize = true;
            l.BackColor = Color.Transparent;
            l.Location = new Point(x, y + 2);
            l.Text = text;
            Controls.Add(l);
            return l;
        }

        private NumericUpDown addNumber(int x, int y, int min, int max, EventHandler changed)
        {
            NumericUpDown n = new NumericUpDown();
            n.BackColor = Color.Black;
            n.ForeColor = Color.Lime;
            n.Location = new Point(x, y);
            n.Size = new Size(50, 20);
            n.Minimum = min;
            n.Maximum = max;
            // changed may be null, as for the program rank field; adding a null handler has no
            // effect.
            n.ValueChanged += changed;
            Controls.Add(n);
            return n;
        }

        private ComboBox addCombo(int x, int y, int width, bool list)
        {
            ComboBox c = new ComboBox();
            c.BackColor = Color.Black;
            c.ForeColor = Color.Lime;
            // list true allows picking only; false lets a program name be typed.
            c.DropDownStyle = list ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            c.Location = new Point(x, y);
            c.Size = new Size(width, 21);
            Controls.Add(c);
            return c;
        }

        private Button addButton(string text, int x, int y, EventHandler click)
        {
            Button b = new Button();
            b.BackColor = Color.FromArgb(192, 255, 192);
            b.ForeColor = Color.Black;
            b.Location = new Point(x, y);
            b.Size = new Size(90, 25);
            b.Text = text;
            b.UseVisualStyleBackColor = false;
            b.Click += click;
            Controls.Add(b);
            return b;
        }

        private TextBox addText(int x, int y, int width, int height)
        {
            TextBox t = new TextBox();
            t.BackColor = Color.Black;
            t.ForeColor = Color.Lime;
            t.Location = new Point(x, y);
            // Heights above 20 make a multiline box with a vertical scrollbar.
            t.Multiline = height > 20;
            t.ScrollBars = t.Multiline ? ScrollBars.Vertical : ScrollBars.None;
            t.Size = new Size(width, height);
            Controls.Add(t);
            return t;
        }

        /// <summary>
        /// The four stat fields share one ValueChanged handler. Every handler is attached here,
        /// before any data arrives through setPersona.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.SuspendLayout();
            EventHandler statChanged = new EventHandler(this.stat_ValueChanged);

            addLabel("Name:", 12, 12);
            this.textName = addText(110, 12, 330, 20);
            this.textName.TextChanged += new EventHandler(this.textName_TextChanged);

            addLabel(Messages.Response + ":", 12, 44);
            this.numResponse = addNumber(110, 44, 1, 10, statChanged);
            this.labelResponseMod = addLabel("", 165, 44);
            addLabel("Signal:", 12, 70);
            this.numSignal = addNumber(110, 70, 0, 10, statChanged);
            this.labelSignalMod = addLabel("", 165, 70);
            addLabel(Messages.Firewall + ":", 12, 96);
            this.numFirewall = addNumber(110, 96, 1, 10, statChanged);
            this.labelFirewallMod = addLabel("", 165, 96);
            addLabel(Messages.System + ":", 12, 122);
            this.numSystem = addNumber(110, 122, 1, 10, statChanged);
            this.labelSystemMod = addLabel("", 165, 122);

            this.checkHotSim = new CheckBox();
            this.checkHotSim.AutoSize = true;
            this.checkHotSim.BackColor = Color.Transparent;
            this.checkHotSim.Location = new Point(230, 44);
            this.checkHotSim.Text = "Hot-Sim-fähig";
            this.checkHotSim.UseVisualStyleBackColor = false;
            this.checkHotSim.CheckedChanged += new EventHandler(this.checkHotSim_CheckedChanged);
            this.Controls.Add(this.checkHotSim);
            addLabel("Modus:", 230, 72);
            this.comboMode = addCombo(320, 72, 120, true);
            this.comboMode.SelectedIndexChanged += new EventHandler(this.comboMode_SelectedIndexChanged);
            addLabel("Sichtbarkeit:", 230, 100);
            this.comboVisibility = addCombo(320, 100, 120, true);
            this.comboVisibility.SelectedIndexChanged += new EventHandler(this.comboVisibility_SelectedIndexChanged);

            addLabel("Matrixschaden:", 12, 154);
            this.numDamage = addNumber(110, 154, 0, 20, new EventHandler(this.numDamage_ValueChanged));
            this.labelDamageBoxes = addLabel("", 165, 154);
            this.labelLoad = addLabel("", 12, 182);

            addLabel("Programme (Haken = geladen):", 12, 206);
            this.listPrograms = new CheckedListBox();
            this.listPrograms.BackColor = Color.Black;
            this.listPrograms.BorderStyle = BorderStyle.FixedSingle;
            this.listPrograms.ForeColor = Color.Lime;
            this.listPrograms.CheckOnClick = true;
            this.listPrograms.Location = new Point(12, 226);
            this.listPrograms.Size = new Size(330, 150);
            this.listPrograms.ItemCheck += new ItemCheckEventHandler(this.listPrograms_ItemCheck);
            this.Controls.Add(this.listPrograms);
            this.buttonRemoveProgram = addButton("Entfernen", 350, 226, new EventHandler(this.buttonRemoveProgram_Click));

            this.comboProgramName = addCombo(12, 384, 200, false);
            addLabel("Stufe:", 222, 384);
            this.numProgramRank = addNumber(270, 384, 1, 12, null);
            this.numProgramRank.Value = 3;
            this.buttonAddProgram = addButton("Hinzufügen", 350, 382, new EventHandler(this.buttonAddProgram_Click));

            addLabel("Kommentar:", 12, 414);
            this.textComment = addText(12, 434, 428, 50);
            this.textComment.TextChanged += new EventHandler(this.textComment_TextChanged);

            this.buttonRestart = addButton("Neustart", 12, 494, new EventHandler(this.buttonRestart_Click));
            this.buttonClose = addButton("Schließen", 350, 494, new EventHandler(this.buttonClose_Click));

            this.CancelButton = this.buttonClose;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.ClientSize = new Size(452, 531);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "CommlinkSheet";
            this.ShowInTaskbar = false;
            this.Activated += new EventHandler(this.CommlinkSheet_Activated);
            this.Deactivate += new EventHandler(this.CommlinkSheet_Deactivate);
            this.FormClosed += new FormClosedEventHandler(this.CommlinkSheet_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
