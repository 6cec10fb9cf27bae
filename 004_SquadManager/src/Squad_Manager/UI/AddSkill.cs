/*
 * A dialog that either offers skills a character lacks or edits the rank and specialization of one
 * skill. In add mode it lists every skill of Skill.AllSkills, and every member of a group skill,
 * whose name the character doesn't already have. After OK the caller calls getSkill to get a copy
 * tied to the character's attributes. In edit mode the given skill is the only item, and
 * buttonOK_Click writes the changes straight into it. Group skills take no specialization and pass
 * their rank on to every member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Squad_Manager.Actors;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Adds a skill from the skill list (Skill.AllSkills) to a character, or changes
    /// rank and specialization of a skill the character has.
    /// </summary>
    public class AddSkill : Form
    {
        private IContainer components;
        private Label labelSkill;
        private ComboBox comboSkill;
        private Label labelAttribute;
        private Label labelRank;
        private NumericUpDown numRank;
        private Label labelSpecialization;
        private TextBox textSpecialization;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// The skill being edited; it is null in add mode, and buttonOK_Click uses that to decide
        /// whether to write changes.
        /// </summary>
        private Skill m_modified;

        /// <param name="existing">the character's skills; they are not offered again</param>
        public AddSkill(Skill[] existing)
        {
            InitializeComponent();
            // Skills are matched by name only, so a skill counts as known even when it is a
            // different object from the one in AllSkills.
            List<string> known = new List<string>();
            foreach (Skill s in existing)
            {
                known.Add(s.Name);
            }
            if (Skill.AllSkills != null)
            {
                foreach (Skill s in Skill.AllSkills)
                {
                    if (!known.Contains(s.Name))
                        comboSkill.Items.Add(s);
                    // Group members are checked on their own, so they are offered even if the
                    // group itself is known.
                    if (s.isGroup())
                        foreach (Skill g in s.Group)
                            if (!known.Contains(g.Name))
                                comboSkill.Items.Add(g);   // a skill of a group can be learned alone
                }
            }
            numRank.Value = 1;
            // The handler is called by hand because nothing is selected yet, which leaves OK and
            // the specialization field disabled until a skill is chosen.
            comboSkill_SelectedIndexChanged(null, null);
        }

        /// <param name="s">the skill to change; it is changed when the dialog is closed with OK</param>
        public AddSkill(Skill s)
        {
            InitializeComponent();
            m_modified = s;
            Text = "Fertigkeit ändern";
            comboSkill.Items.Add(s);
            comboSkill.SelectedIndex = 0;
            comboSkill.Enabled = false;
            // A rank above 12 shows as 12 and is saved as 12 if OK is pressed.
            numRank.Value = Math.Min(s.Rank, (int)numRank.Maximum);
            textSpecialization.Text = s.Specialization ?? "";
        }

        /// <summary>A new skill of the chosen kind, linked to the character's attribute(s).</summary>
        public Skill getSkill(Character c)
        {
            // Meant for add mode after OK; it throws when no skill is selected.
            Skill template = (Skill)comboSkill.SelectedItem;
            if (template == null)
                throw new InvalidOperationException("Keine Fertigkeit gewählt.");
            int rank = Decimal.ToInt32(numRank.Value);
            Skill s = template.clone();
            // The clone's linked attribute is replaced by the character's attribute of the same
            // kind, looked up through the template attribute's t.
            s.updateLinkedAttribute(c.getAttribute(template.getLinkedAttribute().t));
            s.Rank = rank;
            if (s.isGroup())
            {
                // own copies of the grouped skills, linked to the character
                for (int i = 0; i < s.Group.Count; i++)
                {
                    Skill g = s.Group[i];
                    // Each member gets the group's rank and keeps the template's specialization;
                    // the text field is ignored for groups.
                    s.Group[i] = new Skill(g.Name, c.getAttribute(g.getLinkedAttribute().t), rank, g.Specialization);
                }
            }
            else
            {
                s.Specialization = specialization();
            }
            return s;
        }

        private string specialization()
        {
            // Empty or whitespace-only input becomes null, so no specialization is stored.
            string spec = textSpecialization.Text.Trim();
            return (spec.Length > 0) ? spec : null;
        }

        private void comboSkill_SelectedIndexChanged(object sender, EventArgs e)
        {
            Skill s = (Skill)comboSkill.SelectedItem;
            buttonOK.Enabled = (s != null);
            labelAttribute.Text = (s != null) ? Attribute.attrToName(s.getLinkedAttribute().t) : "";
            // Disabled for groups because neither getSkill nor buttonOK_Click reads it for them.
            textSpecialization.Enabled = (s != null) && !s.isGroup();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            if (m_modified != null)
            {
                // Changes go straight into the object from the constructor, which stays untouched
                // if the dialog is cancelled.
                m_modified.Rank = Decimal.ToInt32(numRank.Value);
                if (m_modified.isGroup())
                {
                    foreach (Skill g in m_modified.Group)
                    {
                        // Every member takes the group's new rank.
                        g.Rank = m_modified.Rank;
                    }
                }
                else
                {
                    m_modified.Specialization = specialization();
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelSkill = new Label();
            this.comboSkill = new ComboBox();
            this.labelAttribute = new Label();
            this.labelRank = new Label();
            this.numRank = new NumericUpDown();
            this.labelSpecialization = new Label();
            this.textSpecialization = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            ((ISupportInitialize)this.numRank).BeginInit();
            this.SuspendLayout();
            // 
            // labelSkill
            // 
            this.labelSkill.BackColor = Color.Transparent;
            this.labelSkill.Location = new Point(12, 15);
            this.labelSkill.Name = "labelSkill";
            this.labelSkill.Size = new Size(100, 20);
            this.labelSkill.Text = "Fertigkeit:";
            // 
            // comboSkill
            // 
            this.comboSkill.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboSkill.Location = new Point(120, 12);
            this.comboSkill.MaxDropDownItems = 20;
            this.comboSkill.Name = "comboSkill";
            this.comboSkill.Size = new Size(200, 21);
            this.comboSkill.Sorted = true;
            this.comboSkill.TabIndex = 0;
            this.comboSkill.SelectedIndexChanged += new EventHandler(this.comboSkill_SelectedIndexChanged);
            // 
            // labelAttribute
            // 
            this.labelAttribute.BackColor = Color.Transparent;
            this.labelAttribute.Location = new Point(120, 38);
            this.labelAttribute.Name = "labelAttribute";
            this.labelAttribute.Size = new Size(200, 18);
            // 
            // labelRank
            // 
            this.labelRank.BackColor = Color.Transparent;
            this.labelRank.Location = new Point(12, 63);
            this.labelRank.Name = "labelRank";
            this.labelRank.Size = new Size(100, 20);
            this.labelRank.Text = "Stufe:";
            // 
            // numRank
            // 
            this.numRank.Location = new Point(120, 60);
            this.numRank.Maximum = new decimal(12);
            this.numRank.Name = "numRank";
            this.numRank.Size = new Size(60, 20);
            this.numRank.TabIndex = 1;
            // 
            // labelSpecialization
            // 
            this.labelSpecialization.BackColor = Color.Transparent;
            this.labelSpecialization.Location = new Point(12, 91);
            this.labelSpecialization.Name = "labelSpecialization";
            this.labelSpecialization.Size = new Size(100, 20);
            this.labelSpecialization.Text = "Spezialisierung:";
            // 
            // textSpecialization
            // 
            this.textSpecialization.Location = new Point(120, 88);
            this.textSpecialization.Name = "textSpecialization";
            this.textSpecialization.Size = new Size(200, 20);
            this.textSpecialization.TabIndex = 2;
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = Color.FromArgb(192, 255, 192);
            this.buttonOK.ForeColor = Color.Black;
            this.buttonOK.Location = new Point(70, 124);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(90, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = Color.FromArgb(255, 192, 192);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.ForeColor = Color.Black;
            this.buttonCancel.Location = new Point(180, 124);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(90, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // AddSkill
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(334, 158);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textSpecialization);
            this.Controls.Add(this.labelSpecialization);
            this.Controls.Add(this.numRank);
            this.Controls.Add(this.labelRank);
            this.Controls.Add(this.labelAttribute);
            this.Controls.Add(this.comboSkill);
            this.Controls.Add(this.labelSkill);
            this.ForeColor = Color.Lime;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddSkill";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Fertigkeit hinzufügen";
            ((ISupportInitialize)this.numRank).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
