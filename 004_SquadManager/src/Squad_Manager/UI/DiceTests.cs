/*
 * Runs tabletop dice tests in a dialog with one tab each for success, opposed and extended tests
 * and for free throws. Callers fill and select a tab through the prepareTest overloads, and
 * buttonRoll dispatches on the selected tab to a roll method. Each roll method reads the numeric
 * controls, calls DicePool, turns the TestResult into lines from Messages and hands them to
 * printResult, which adds them to listSuc one per resultDrawTimer tick. While a character is
 * attached through charUsesEdge, that character's edge replaces the manual edge inputs, and its
 * OnEdgeChange event keeps the edge checkboxes current. ValueChanged handlers copy attribute,
 * skill, edge and modifier values between the tabs, and the success tab's total pool field is kept
 * consistent by updateSuccessTotalPool under the ignoreChanges guard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Squad_Manager.Actors;
using Squad_Manager.General;
using DicePoolServiceProvider;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Squad_Manager.UI {
	public class DiceTests : Form {
		/// <summary>
		/// Modifier given to the success or extended prepareTest; linkModifiers_LinkClicked adds it
		/// to the modifier-list total, and detaching the character resets it to 0.
		/// </summary>
		private int personalModifier;
		/// <summary>
		/// Character whose edge is used in rolls; null means the manual edge fields are used
		/// instead.
		/// </summary>
		private CharManager m_usingEdge;
		/// <summary>
		/// Created once in the constructor so the same delegate is both added to and removed from a
		/// character's OnEdgeChange.
		/// </summary>
		private CharacterEdgeChangedEventHandler m_edgeChangedHandler;
		/// <summary>
		/// Passed on to InvokeOnActorGlitched when a success test with an attached character
		/// glitches.
		/// </summary>
		private string _contextHint;
		/// <summary>
		/// Re-entry guard for updateSuccessTotalPool: that method sets control values whose
		/// ValueChanged handlers call it again.
		/// </summary>
		private bool ignoreChanges;
		/// <summary>
		/// Full-size label, hidden at start, handed to Form1 through registerShutter.
		/// </summary>
		private Label shutter;

		private IContainer components;
		private Button buttonClose;
		private TabControl tabControl1;
		private TabPage tabSuccessTest;
		private TabPage tabOpposedTest;
		private TabPage tabExtendedTest;
		private Button buttonRoll;
		private Label label3;
		private Label label2;
		private Label label1;
		private NumericUpDown numSucTarget;
		private NumericUpDown numSucEdge;
		private NumericUpDown numSucMod;
		private NumericUpDown numSucSkill;
		private NumericUpDown numSucAttr;
		private Label label5;
		private Label label7;
		private PictureBox pictureBox1;
		private ListBox listSuc;
		private Label label11;
		private NumericUpDown numOppEdgeA;
		private NumericUpDown numOppModA;
		private NumericUpDown numOppSkillA;
		private NumericUpDown numOppAttrA;
		private Label label6;
		private Label label8;
		private Label label9;
		private Label label10;
		private NumericUpDown numOppEdgeB;
		private NumericUpDown numOppSkillB;
		private NumericUpDown numOppAttrB;
		private Label label12;
		private NumericUpDown numExtTarget;
		private NumericUpDown numExtEdge;
		private NumericUpDown numExtMod;
		private NumericUpDown numExtSkill;
		private NumericUpDown numExtAttr;
		private Label label13;
		private Label labelExtEdge;
		private Label label15;
		private Label label16;
		private Label label17;
		private CheckBox checkExtRush;
		private ComboBox comboExtTime;
		private Label label18;
		private NumericUpDown numExtTime;
		private NumericUpDown numOppModB;
		private LinkLabel linkModifiers;
		private TabPage tabFreeThrow;
		private Label betterToolTip;
		private Label labelSucEdge;
		private Timer toolTipTimer;
		private NumericUpDown numFreeNum;
		private Label label19;
		private CheckBox checkFreeSort;
		private LinkLabel linkSucEdge;
		private CheckBox checkSucEdge;
		private LinkLabel linkExtEdge;
		private CheckBox checkExtEdge;
		private LinkLabel linkOppEdge;
		private CheckBox checkOppEdge;
		private NumericUpDown numSucTotalPool;
		private Label label4;
		private Timer resultDrawTimer;
		private ContextMenuStrip listContextMenu;
		private ToolStripMenuItem inZwischenablagekopierenToolStripMenuItem;

		/// <summary>
		/// The edge handler is created before anything can call charUsesEdge, and the shutter is
		/// added to Controls before the designer controls are.
		/// </summary>
		public DiceTests() {
			m_usingEdge = null;
			m_edgeChangedHandler = new CharacterEdgeChangedEventHandler(charEdgeChanged);
			initShutter();
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Layout
		/// <summary>
		/// Designer layout. It fixes the input ranges the roll code relies on: edge 0–8, modifiers
		/// −30 to 30 (the sign bit in the decimal constructor makes the minimum negative),
		/// attribute and skill 0–20, success target 0–10, extended target 0–40, time 1–60, total
		/// pool 0–50 and free dice from 1. Buttons map Enter to roll and Escape to close, and
		/// toolTipTimer hides the skill tooltip after 10 s. Only side A and the edge spinners wired
		/// here have ValueChanged mirroring.
		/// </summary>
		private void InitializeComponent() {
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DiceTests));
			buttonClose = new Button();
			tabControl1 = new TabControl();
			tabSuccessTest = new TabPage();
			betterToolTip = new Label();
			numSucTotalPool = new NumericUpDown();
			label4 = new Label();
			linkSucEdge = new LinkLabel();
			checkSucEdge = new CheckBox();
			pictureBox1 = new PictureBox();
			numSucTarget = new NumericUpDown();
			numSucEdge = new NumericUpDown();
			numSucMod = new NumericUpDown();
			numSucSkill = new NumericUpDown();
			numSucAttr = new NumericUpDown();
			label5 = new Label();
			labelSucEdge = new Label();
			label3 = new Label();
			label2 = new Label();
			label1 = new Label();
			tabOpposedTest = new TabPage();
			linkOppEdge = new LinkLabel();
			checkOppEdge = new CheckBox();
			numOppModB = new NumericUpDown();
			numOppEdgeB = new NumericUpDown();
			numOppSkillB = new NumericUpDown();
			numOppAttrB = new NumericUpDown();
			label12 = new Label();
			label11 = new Label();
			numOppEdgeA = new NumericUpDown();
			numOppModA = new NumericUpDown();
			numOppSkillA = new NumericUpDown();
			numOppAttrA = new NumericUpDown();
			label6 = new Label();
			label8 = new Label();
			label9 = new Label();
			label10 = new Label();
			tabExtendedTest = new TabPage();
			linkExtEdge = new LinkLabel();
			checkExtEdge = new CheckBox();
			numExtTime = new NumericUpDown();
			comboExtTime = new ComboBox();
			label18 = new Label();
			checkExtRush = new CheckBox();
			numExtTarget = new NumericUpDown();
			numExtEdge = new NumericUpDown();
			numExtMod = new NumericUpDown();
			numExtSkill = new NumericUpDown();
			numExtAttr = new NumericUpDown();
			label13 = new Label();
			labelExtEdge = new Label();
			label15 = new Label();
			label16 = new Label();
			label17 = new Label();
			tabFreeThrow = new TabPage();
			checkFreeSort = new CheckBox();
			numFreeNum = new NumericUpDown();
			label19 = new Label();
			listSuc = new ListBox();
			listContextMenu = new ContextMenuStrip(components);
			inZwischenablagekopierenToolStripMenuItem = new ToolStripMenuItem();
			label7 = new Label();
			buttonRoll = new Button();
			linkModifiers = new LinkLabel();
			toolTipTimer = new Timer(components);
			resultDrawTimer = new Timer(components);
			tabControl1.SuspendLayout();
			tabSuccessTest.SuspendLayout();
			((ISupportInitialize)numSucTotalPool).BeginInit();
			((ISupportInitialize)pictureBox1).BeginInit();
			((ISupportInitialize)numSucTarget).BeginInit();
			((ISupportInitialize)numSucEdge).BeginInit();
			((ISupportInitialize)numSucMod).BeginInit();
			((ISupportInitialize)numSucSkill).BeginInit();
			((ISupportInitialize)numSucAttr).BeginInit();
			tabOpposedTest.SuspendLayout();
			((ISupportInitialize)numOppModB).BeginInit();
			((ISupportInitialize)numOppEdgeB).BeginInit();
			((ISupportInitialize)numOppSkillB).BeginInit();
			((ISupportInitialize)numOppAttrB).BeginInit();
			((ISupportInitialize)numOppEdgeA).BeginInit();
			((ISupportInitialize)numOppModA).BeginInit();
			((ISupportInitialize)numOppSkillA).BeginInit();
			((ISupportInitialize)numOppAttrA).BeginInit();
			tabExtendedTest.SuspendLayout();
			((ISupportInitialize)numExtTime).BeginInit();
			((ISupportInitialize)numExtTarget).BeginInit();
			((ISupportInitialize)numExtEdge).BeginInit();
			((ISupportInitialize)numExtMod).BeginInit();
			((ISupportInitialize)numExtSkill).BeginInit();
			((ISupportInitialize)numExtAttr).BeginInit();
			tabFreeThrow.SuspendLayout();
			((ISupportInitialize)numFreeNum).BeginInit();
			listContextMenu.SuspendLayout();
			SuspendLayout();
			//
			// buttonClose
			//
			resources.ApplyResources(buttonClose, "buttonClose");
			buttonClose.BackColor = Color.FromArgb(192, 255, 192);
			buttonClose.DialogResult = DialogResult.Cancel;
			buttonClose.ForeColor = Color.Black;
			buttonClose.Name = "buttonClose";
			buttonClose.UseVisualStyleBackColor = false;
			buttonClose.Click += new EventHandler(buttonClose_Click);
			//
			// tabControl1
			//
			resources.ApplyResources(tabControl1, "tabControl1");
			tabControl1.Controls.Add(tabSuccessTest);
			tabControl1.Controls.Add(tabOpposedTest);
			tabControl1.Controls.Add(tabExtendedTest);
			tabControl1.Controls.Add(tabFreeThrow);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Enter += new EventHandler(tabControl1_Enter);
			tabControl1.Leave += new EventHandler(tabControl1_Leave);
			//
			// tabSuccessTest
			//
			resources.ApplyResources(tabSuccessTest, "tabSuccessTest");
			tabSuccessTest.BackColor = Color.Black;
			tabSuccessTest.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
			tabSuccessTest.Controls.Add(betterToolTip);
			tabSuccessTest.Controls.Add(numSucTotalPool);
			tabSuccessTest.Controls.Add(label4);
			tabSuccessTest.Controls.Add(linkSucEdge);
			tabSuccessTest.Controls.Add(checkSucEdge);
			tabSuccessTest.Controls.Add(pictureBox1);
			tabSuccessTest.Controls.Add(numSucTarget);
			tabSuccessTest.Controls.Add(numSucEdge);
			tabSuccessTest.Controls.Add(numSucMod);
			tabSuccessTest.Controls.Add(numSucSkill);
			tabSuccessTest.Controls.Add(numSucAttr);
			tabSuccessTest.Controls.Add(label5);
			tabSuccessTest.Controls.Add(labelSucEdge);
			tabSuccessTest.Controls.Add(label3);
			tabSuccessTest.Controls.Add(label2);
			tabSuccessTest.Controls.Add(label1);
			tabSuccessTest.Name = "tabSuccessTest";
			//
			// betterToolTip
			//
			resources.ApplyResources(betterToolTip, "betterToolTip");
			betterToolTip.BackColor = Color.LightGray;
			betterToolTip.BorderStyle = BorderStyle.FixedSingle;
			betterToolTip.ForeColor = Color.DarkGreen;
			betterToolTip.Name = "betterToolTip";
			betterToolTip.Click += new EventHandler(betterToolTip_Click);
			//
			// numSucTotalPool
			//
			resources.ApplyResources(numSucTotalPool, "numSucTotalPool");
			numSucTotalPool.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
			numSucTotalPool.Name = "numSucTotalPool";
			numSucTotalPool.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numSucTotalPool.ValueChanged += new EventHandler(numSucTotalPool_ValueChanged);
			numSucTotalPool.Enter += new EventHandler(numSucTotalPool_Enter);
			//
			// label4
			//
			resources.ApplyResources(label4, "label4");
			label4.BackColor = Color.Transparent;
			label4.Name = "label4";
			//
			// linkSucEdge
			//
			resources.ApplyResources(linkSucEdge, "linkSucEdge");
			linkSucEdge.BackColor = Color.Transparent;
			linkSucEdge.LinkColor = Color.FromArgb(128, 128, 255);
			linkSucEdge.Name = "linkSucEdge";
			linkSucEdge.TabStop = true;
			linkSucEdge.UseCompatibleTextRendering = true;
			linkSucEdge.VisitedLinkColor = Color.FromArgb(128, 128, 255);
			linkSucEdge.LinkClicked += new LinkLabelLinkClickedEventHandler(linkSucEdge_LinkClicked);
			//
			// checkSucEdge
			//
			resources.ApplyResources(checkSucEdge, "checkSucEdge");
			checkSucEdge.BackColor = Color.Transparent;
			checkSucEdge.Name = "checkSucEdge";
			checkSucEdge.UseVisualStyleBackColor = false;
			checkSucEdge.CheckedChanged += new EventHandler(checkSucEdge_CheckedChanged);
			//
			// pictureBox1
			//
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.BackColor = Color.Transparent;
			pictureBox1.Image = global::Squad_Manager.Properties.Resources.dice;
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			//
			// numSucTarget
			//
			resources.ApplyResources(numSucTarget, "numSucTarget");
			numSucTarget.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			numSucTarget.Name = "numSucTarget";
			numSucTarget.Enter += new EventHandler(numSucTarget_Enter);
			//
			// numSucEdge
			//
			resources.ApplyResources(numSucEdge, "numSucEdge");
			numSucEdge.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
			numSucEdge.Name = "numSucEdge";
			numSucEdge.ValueChanged += new EventHandler(numSucEdge_ValueChanged);
			numSucEdge.Enter += new EventHandler(numSucEdge_Enter);
			//
			// numSucMod
			//
			resources.ApplyResources(numSucMod, "numSucMod");
			numSucMod.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
			numSucMod.Minimum = new decimal(new int[] { 30, 0, 0, int.MinValue });
			numSucMod.Name = "numSucMod";
			numSucMod.ValueChanged += new EventHandler(numSucMod_ValueChanged);
			numSucMod.Enter += new EventHandler(numSucMod_Enter);
			//
			// numSucSkill
			//
			resources.ApplyResources(numSucSkill, "numSucSkill");
			numSucSkill.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numSucSkill.Name = "numSucSkill";
			numSucSkill.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numSucSkill.ValueChanged += new EventHandler(numSucSkill_ValueChanged);
			numSucSkill.Enter += new EventHandler(numSucSkill_Enter);
			//
			// numSucAttr
			//
			resources.ApplyResources(numSucAttr, "numSucAttr");
			numSucAttr.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numSucAttr.Name = "numSucAttr";
			numSucAttr.ValueChanged += new EventHandler(numSucAttr_ValueChanged);
			numSucAttr.Enter += new EventHandler(numSucAttr_Enter);
			//
			// label5
			//
			resources.ApplyResources(label5, "label5");
			label5.BackColor = Color.Transparent;
			label5.Name = "label5";
			//
			// labelSucEdge
			//
			resources.ApplyResources(labelSucEdge, "labelSucEdge");
			labelSucEdge.BackColor = Color.Transparent;
			labelSucEdge.Name = "labelSucEdge";
			//
			// label3
			//
			resources.ApplyResources(label3, "label3");
			label3.BackColor = Color.Transparent;
			label3.Name = "label3";
			//
			// label2
			//
			resources.ApplyResources(label2, "label2");
			label2.BackColor = Color.Transparent;
			label2.Name = "label2";
			//
			// label1
			//
			resources.ApplyResources(label1, "label1");
			label1.BackColor = Color.Transparent;
			label1.Name = "label1";
			//
			// tabOpposedTest
			//
			resources.ApplyResources(tabOpposedTest, "tabOpposedTest");
			tabOpposedTest.BackColor = Color.Black;
			tabOpposedTest.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
			tabOpposedTest.Controls.Add(linkOppEdge);
			tabOpposedTest.Controls.Add(checkOppEdge);
			tabOpposedTest.Controls.Add(numOppModB);
			tabOpposedTest.Controls.Add(numOppEdgeB);
			tabOpposedTest.Controls.Add(numOppSkillB);
			tabOpposedTest.Controls.Add(numOppAttrB);
			tabOpposedTest.Controls.Add(label12);
			tabOpposedTest.Controls.Add(label11);
			tabOpposedTest.Controls.Add(numOppEdgeA);
			tabOpposedTest.Controls.Add(numOppModA);
			tabOpposedTest.Controls.Add(numOppSkillA);
			tabOpposedTest.Controls.Add(numOppAttrA);
			tabOpposedTest.Controls.Add(label6);
			tabOpposedTest.Controls.Add(label8);
			tabOpposedTest.Controls.Add(label9);
			tabOpposedTest.Controls.Add(label10);
			tabOpposedTest.Name = "tabOpposedTest";
			//
			// linkOppEdge
			//
			resources.ApplyResources(linkOppEdge, "linkOppEdge");
			linkOppEdge.BackColor = Color.Transparent;
			linkOppEdge.LinkColor = Color.FromArgb(128, 128, 255);
			linkOppEdge.Name = "linkOppEdge";
			linkOppEdge.TabStop = true;
			linkOppEdge.UseCompatibleTextRendering = true;
			linkOppEdge.VisitedLinkColor = Color.FromArgb(128, 128, 255);
			linkOppEdge.LinkClicked += new LinkLabelLinkClickedEventHandler(linkOppEdge_LinkClicked);
			//
			// checkOppEdge
			//
			resources.ApplyResources(checkOppEdge, "checkOppEdge");
			checkOppEdge.BackColor = Color.Transparent;
			checkOppEdge.Name = "checkOppEdge";
			checkOppEdge.UseVisualStyleBackColor = false;
			//
			// numOppModB
			//
			resources.ApplyResources(numOppModB, "numOppModB");
			numOppModB.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
			numOppModB.Minimum = new decimal(new int[] { 30, 0, 0, int.MinValue });
			numOppModB.Name = "numOppModB";
			numOppModB.ValueChanged += new EventHandler(numOppModB_ValueChanged);
			numOppModB.Enter += new EventHandler(numOppModB_Enter);
			//
			// numOppEdgeB
			//
			resources.ApplyResources(numOppEdgeB, "numOppEdgeB");
			numOppEdgeB.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
			numOppEdgeB.Name = "numOppEdgeB";
			numOppEdgeB.Enter += new EventHandler(numOppEdgeB_Enter);
			//
			// numOppSkillB
			//
			resources.ApplyResources(numOppSkillB, "numOppSkillB");
			numOppSkillB.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numOppSkillB.Name = "numOppSkillB";
			numOppSkillB.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numOppSkillB.Enter += new EventHandler(numOppSkillB_Enter);
			//
			// numOppAttrB
			//
			resources.ApplyResources(numOppAttrB, "numOppAttrB");
			numOppAttrB.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numOppAttrB.Name = "numOppAttrB";
			numOppAttrB.Enter += new EventHandler(numOppAttrB_Enter);
			//
			// label12
			//
			resources.ApplyResources(label12, "label12");
			label12.BackColor = Color.Transparent;
			label12.Name = "label12";
			//
			// label11
			//
			resources.ApplyResources(label11, "label11");
			label11.BackColor = Color.Transparent;
			label11.Name = "label11";
			//
			// numOppEdgeA
			//
			resources.ApplyResources(numOppEdgeA, "numOppEdgeA");
			numOppEdgeA.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
			numOppEdgeA.Name = "numOppEdgeA";
			numOppEdgeA.ValueChanged += new EventHandler(numOppEdgeA_ValueChanged);
			numOppEdgeA.Enter += new EventHandler(numOppEdgeA_Enter);
			//
			// numOppModA
			//
			resources.ApplyResources(numOppModA, "numOppModA");
			numOppModA.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
			numOppModA.Minimum = new decimal(new int[] { 30, 0, 0, int.MinValue });
			numOppModA.Name = "numOppModA";
			numOppModA.ValueChanged += new EventHandler(numOppModA_ValueChanged);
			numOppModA.Enter += new EventHandler(numOppModA_Enter);
			//
			// numOppSkillA
			//
			resources.ApplyResources(numOppSkillA, "numOppSkillA");
			numOppSkillA.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numOppSkillA.Name = "numOppSkillA";
			numOppSkillA.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numOppSkillA.ValueChanged += new EventHandler(numOppSkillA_ValueChanged);
			numOppSkillA.Enter += new EventHandler(numOppSkillA_Enter);
			//
			// numOppAttrA
			//
			resources.ApplyResources(numOppAttrA, "numOppAttrA");
			numOppAttrA.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numOppAttrA.Name = "numOppAttrA";
			numOppAttrA.ValueChanged += new EventHandler(numOppAttrA_ValueChanged);
			numOppAttrA.Enter += new EventHandler(numOppAttrA_Enter);
			//
			// label6
			//
			resources.ApplyResources(label6, "label6");
			label6.BackColor = Color.Transparent;
			label6.Name = "label6";
			//
			// label8
			//
			resources.ApplyResources(label8, "label8");
			label8.BackColor = Color.Transparent;
			label8.Name = "label8";
			//
			// label9
			//
			resources.ApplyResources(label9, "label9");
			label9.BackColor = Color.Transparent;
			label9.Name = "label9";
			//
			// label10
			//
			resources.ApplyResources(label10, "label10");
			label10.BackColor = Color.Transparent;
			label10.Name = "label10";
			//
			// tabExtendedTest
			//
			resources.ApplyResources(tabExtendedTest, "tabExtendedTest");
			tabExtendedTest.BackColor = Color.Black;
			tabExtendedTest.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
			tabExtendedTest.Controls.Add(linkExtEdge);
			tabExtendedTest.Controls.Add(checkExtEdge);
			tabExtendedTest.Controls.Add(numExtTime);
			tabExtendedTest.Controls.Add(comboExtTime);
			tabExtendedTest.Controls.Add(label18);
			tabExtendedTest.Controls.Add(checkExtRush);
			tabExtendedTest.Controls.Add(numExtTarget);
			tabExtendedTest.Controls.Add(numExtEdge);
			tabExtendedTest.Controls.Add(numExtMod);
			tabExtendedTest.Controls.Add(numExtSkill);
			tabExtendedTest.Controls.Add(numExtAttr);
			tabExtendedTest.Controls.Add(label13);
			tabExtendedTest.Controls.Add(labelExtEdge);
			tabExtendedTest.Controls.Add(label15);
			tabExtendedTest.Controls.Add(label16);
			tabExtendedTest.Controls.Add(label17);
			tabExtendedTest.Name = "tabExtendedTest";
			//
			// linkExtEdge
			//
			resources.ApplyResources(linkExtEdge, "linkExtEdge");
			linkExtEdge.BackColor = Color.Transparent;
			linkExtEdge.LinkColor = Color.FromArgb(128, 128, 255);
			linkExtEdge.Name = "linkExtEdge";
			linkExtEdge.TabStop = true;
			linkExtEdge.UseCompatibleTextRendering = true;
			linkExtEdge.VisitedLinkColor = Color.FromArgb(128, 128, 255);
			linkExtEdge.LinkClicked += new LinkLabelLinkClickedEventHandler(linkExtEdge_LinkClicked);
			//
			// checkExtEdge
			//
			resources.ApplyResources(checkExtEdge, "checkExtEdge");
			checkExtEdge.BackColor = Color.Transparent;
			checkExtEdge.Name = "checkExtEdge";
			checkExtEdge.UseVisualStyleBackColor = false;
			//
			// numExtTime
			//
			resources.ApplyResources(numExtTime, "numExtTime");
			numExtTime.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
			numExtTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numExtTime.Name = "numExtTime";
			numExtTime.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numExtTime.Enter += new EventHandler(numExtTime_Enter);
			//
			// comboExtTime
			//
			resources.ApplyResources(comboExtTime, "comboExtTime");
			comboExtTime.FormattingEnabled = true;
			comboExtTime.Items.AddRange(new object[] {
				resources.GetString("comboExtTime.Items"),
				resources.GetString("comboExtTime.Items1"),
				resources.GetString("comboExtTime.Items2"),
				resources.GetString("comboExtTime.Items3"),
				resources.GetString("comboExtTime.Items4"),
				resources.GetString("comboExtTime.Items5")});
			comboExtTime.Name = "comboExtTime";
			//
			// label18
			//
			resources.ApplyResources(label18, "label18");
			label18.BackColor = Color.Transparent;
			label18.Name = "label18";
			//
			// checkExtRush
			//
			resources.ApplyResources(checkExtRush, "checkExtRush");
			checkExtRush.BackColor = Color.Transparent;
			checkExtRush.Name = "checkExtRush";
			checkExtRush.UseVisualStyleBackColor = false;
			//
			// numExtTarget
			//
			resources.ApplyResources(numExtTarget, "numExtTarget");
			numExtTarget.Maximum = new decimal(new int[] { 40, 0, 0, 0 });
			numExtTarget.Name = "numExtTarget";
			numExtTarget.Enter += new EventHandler(numExtTarget_Enter);
			//
			// numExtEdge
			//
			resources.ApplyResources(numExtEdge, "numExtEdge");
			numExtEdge.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
			numExtEdge.Name = "numExtEdge";
			numExtEdge.ValueChanged += new EventHandler(numExtEdge_ValueChanged);
			numExtEdge.Enter += new EventHandler(numExtEdge_Enter);
			//
			// numExtMod
			//
			resources.ApplyResources(numExtMod, "numExtMod");
			numExtMod.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
			numExtMod.Minimum = new decimal(new int[] { 30, 0, 0, int.MinValue });
			numExtMod.Name = "numExtMod";
			numExtMod.ValueChanged += new EventHandler(numExtMod_ValueChanged);
			numExtMod.Enter += new EventHandler(numExtMod_Enter);
			//
			// numExtSkill
			//
			resources.ApplyResources(numExtSkill, "numExtSkill");
			numExtSkill.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numExtSkill.Name = "numExtSkill";
			numExtSkill.Value = new decimal(new int[] { 1, 0, 0, 0 });
			numExtSkill.ValueChanged += new EventHandler(numExtSkill_ValueChanged);
			numExtSkill.Enter += new EventHandler(numExtSkill_Enter);
			//
			// numExtAttr
			//
			resources.ApplyResources(numExtAttr, "numExtAttr");
			numExtAttr.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
			numExtAttr.Name = "numExtAttr";
			numExtAttr.ValueChanged += new EventHandler(numExtAttr_ValueChanged);
			numExtAttr.Enter += new EventHandler(numExtAttr_Enter);
			//
			// label13
			//
			resources.ApplyResources(label13, "label13");
			label13.BackColor = Color.Transparent;
			label13.Name = "label13";
			//
			// labelExtEdge
			//
			resources.ApplyResources(labelExtEdge, "labelExtEdge");
			labelExtEdge.BackColor = Color.Transparent;
			labelExtEdge.Name = "labelExtEdge";
			//
			// label15
			//
			resources.ApplyResources(label15, "label15");
			label15.BackColor = Color.Transparent;
			label15.Name = "label15";
			//
			// label16
			//
			resources.ApplyResources(label16, "label16");
			label16.BackColor = Color.Transparent;
			label16.Name = "label16";
			//
			// label17
			//
			resources.ApplyResources(label17, "label17");
			label17.BackColor = Color.Transparent;
			label17.Name = "label17";
			//
			// tabFreeThrow
			//
			resources.ApplyResources(tabFreeThrow, "tabFreeThrow");
			tabFreeThrow.BackColor = Color.Black;
			tabFreeThrow.BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
			tabFreeThrow.Controls.Add(checkFreeSort);
			tabFreeThrow.Controls.Add(numFreeNum);
			tabFreeThrow.Controls.Add(label19);
			tabFreeThrow.Name = "tabFreeThrow";
			//
			// checkFreeSort
			//
			resources.ApplyResources(checkFreeSort, "checkFreeSort");
			checkFreeSort.BackColor = Color.Transparent;
			checkFreeSort.Name = "checkFreeSort";
			checkFreeSort.UseVisualStyleBackColor = false;
			//
			// numFreeNum
			//
			resources.ApplyResources(numFreeNum, "numFreeNum");
			numFreeNum.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			numFreeNum.Name = "numFreeNum";
			numFreeNum.Value = new decimal(new int[] { 1, 0, 0, 0 });
			//
			// label19
			//
			resources.ApplyResources(label19, "label19");
			label19.BackColor = Color.Transparent;
			label19.Name = "label19";
			//
			// listSuc
			//
			resources.ApplyResources(listSuc, "listSuc");
			listSuc.BackColor = Color.Black;
			listSuc.ContextMenuStrip = listContextMenu;
			listSuc.ForeColor = Color.Lime;
			listSuc.FormattingEnabled = true;
			listSuc.Name = "listSuc";
			//
			// listContextMenu
			//
			resources.ApplyResources(listContextMenu, "listContextMenu");
			listContextMenu.Items.AddRange(new ToolStripItem[] { inZwischenablagekopierenToolStripMenuItem });
			listContextMenu.Name = "listContextMenu";
			//
			// inZwischenablagekopierenToolStripMenuItem
			//
			resources.ApplyResources(inZwischenablagekopierenToolStripMenuItem, "inZwischenablagekopierenToolStripMenuItem");
			inZwischenablagekopierenToolStripMenuItem.Name = "inZwischenablagekopierenToolStripMenuItem";
			inZwischenablagekopierenToolStripMenuItem.Click += new EventHandler(inZwischenablagekopierenToolStripMenuItem_Click);
			//
			// label7
			//
			resources.ApplyResources(label7, "label7");
			label7.BackColor = Color.Transparent;
			label7.Name = "label7";
			//
			// buttonRoll
			//
			resources.ApplyResources(buttonRoll, "buttonRoll");
			buttonRoll.BackColor = Color.FromArgb(192, 255, 192);
			buttonRoll.ForeColor = Color.Black;
			buttonRoll.Name = "buttonRoll";
			buttonRoll.UseVisualStyleBackColor = false;
			buttonRoll.Click += new EventHandler(buttonRoll_Click);
			//
			// linkModifiers
			//
			resources.ApplyResources(linkModifiers, "linkModifiers");
			linkModifiers.BackColor = Color.Transparent;
			linkModifiers.LinkColor = Color.FromArgb(128, 128, 255);
			linkModifiers.Name = "linkModifiers";
			linkModifiers.TabStop = true;
			linkModifiers.UseCompatibleTextRendering = true;
			linkModifiers.VisitedLinkColor = Color.FromArgb(128, 128, 255);
			linkModifiers.LinkClicked += new LinkLabelLinkClickedEventHandler(linkModifiers_LinkClicked);
			//
			// toolTipTimer
			//
			toolTipTimer.Enabled = true;
			toolTipTimer.Interval = 10000;
			toolTipTimer.Tick += new EventHandler(toolTipTimer_Tick);
			//
			// resultDrawTimer
			//
			resultDrawTimer.Tick += new EventHandler(resultDrawTimer_Tick);
			//
			// DiceTests
			//
			AcceptButton = buttonRoll;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.Black;
			BackgroundImage = global::Squad_Manager.Properties.Resources.bg;
			CancelButton = buttonClose;
			Controls.Add(linkModifiers);
			Controls.Add(listSuc);
			Controls.Add(buttonRoll);
			Controls.Add(tabControl1);
			Controls.Add(buttonClose);
			Controls.Add(label7);
			ForeColor = Color.Lime;
			FormBorderStyle = FormBorderStyle.Fixed3D;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DiceTests";
			Activated += new EventHandler(DiceTests_Activated);
			Deactivate += new EventHandler(DiceTests_Deactivate);
			tabControl1.ResumeLayout(false);
			tabSuccessTest.ResumeLayout(false);
			tabSuccessTest.PerformLayout();
			((ISupportInitialize)numSucTotalPool).EndInit();
			((ISupportInitialize)pictureBox1).EndInit();
			((ISupportInitialize)numSucTarget).EndInit();
			((ISupportInitialize)numSucEdge).EndInit();
			((ISupportInitialize)numSucMod).EndInit();
			((ISupportInitialize)numSucSkill).EndInit();
			((ISupportInitialize)numSucAttr).EndInit();
			tabOpposedTest.ResumeLayout(false);
			tabOpposedTest.PerformLayout();
			((ISupportInitialize)numOppModB).EndInit();
			((ISupportInitialize)numOppEdgeB).EndInit();
			((ISupportInitialize)numOppSkillB).EndInit();
			((ISupportInitialize)numOppAttrB).EndInit();
			((ISupportInitialize)numOppEdgeA).EndInit();
			((ISupportInitialize)numOppModA).EndInit();
			((ISupportInitialize)numOppSkillA).EndInit();
			((ISupportInitialize)numOppAttrA).EndInit();
			tabExtendedTest.ResumeLayout(false);
			tabExtendedTest.PerformLayout();
			((ISupportInitialize)numExtTime).EndInit();
			((ISupportInitialize)numExtTarget).EndInit();
			((ISupportInitialize)numExtEdge).EndInit();
			((ISupportInitialize)numExtMod).EndInit();
			((ISupportInitialize)numExtSkill).EndInit();
			((ISupportInitialize)numExtAttr).EndInit();
			tabFreeThrow.ResumeLayout(false);
			tabFreeThrow.PerformLayout();
			((ISupportInitialize)numFreeNum).EndInit();
			listContextMenu.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#region Tests
		public void switchToTest(TestResult.testType type) {
			switch(type) {
				case TestResult.testType.SUCCESS:
					tabControl1.SelectedTab = tabSuccessTest;
					break;
				case TestResult.testType.OPPOSED:
					tabControl1.SelectedTab = tabOpposedTest;
					break;
				case TestResult.testType.EXTENDED:
					tabControl1.SelectedTab = tabExtendedTest;
					break;
				default:
					// Any other test type leaves the current tab selected.
					return; //nothing to do
			}
		}

		/// <summary>
		/// Each Value assignment raises ValueChanged, which copies the value to the other tabs and
		/// recomputes the total pool. A value outside a control's Minimum/Maximum makes the
		/// NumericUpDown setter throw ArgumentOutOfRangeException.
		/// </summary>
		public void prepareTest(int attribute, int skill, int edge, int modifiers, int target) {
			switchToTest(TestResult.testType.SUCCESS);
			numSucAttr.Value = attribute;
			numSucSkill.Value = skill;
			numSucEdge.Value = edge;
			personalModifier = modifiers;
			numSucMod.Value = modifiers;
			numSucTarget.Value = target;
		}

		public void prepareTest(int attributeA, int skillA, int edgeA, int attributeB, int skillB, int edgeB, int modA, int modB) {
			switchToTest(TestResult.testType.OPPOSED);
			numOppAttrA.Value = attributeA;
			numOppSkillA.Value = skillA;
			numOppEdgeA.Value = edgeA;

			numOppAttrB.Value = attributeB;
			numOppSkillB.Value = skillB;
			numOppEdgeB.Value = edgeB;

			// The order matters: setting numOppModA copies into numSucMod, whose handler also
			// overwrites numOppModB. For that reason modB is assigned last. This overload leaves
			// personalModifier unchanged.
			numOppModA.Value = modA;
			numOppModB.Value = modB;
		}

		public void prepareTest(int attribute, int skill, int edge, int modifiers, int target, bool rushTheJob) {
			switchToTest(TestResult.testType.EXTENDED);
			numExtAttr.Value = attribute;
			numExtSkill.Value = skill;
			numExtEdge.Value = edge;
			personalModifier = modifiers;
			// Through numExtMod_ValueChanged this also sets numOppModB and numSucMod.
			numExtMod.Value = modifiers;
			numExtTarget.Value = target;
			checkExtRush.Checked = rushTheJob;
		}

		private void rollSuccessTest() {
			//get the numbers
			int attribute = Decimal.ToInt32(numSucAttr.Value);
			int skill = Decimal.ToInt32(numSucSkill.Value);
			int edge = Decimal.ToInt32(numSucEdge.Value);
			// useEdge() is called only when the checkbox is checked, because && short-circuits. If
			// it returns false, the roll uses no edge at all.
			if(m_usingEdge != null) {
				//don't add normal edge, if using a character's
				edge = 0;
				if(checkSucEdge.Checked && m_usingEdge.C.useEdge()) {
					edge = m_usingEdge.C.getAttributeValue(Attribute.Type.EDG);
				}
			}
			int mod = Decimal.ToInt32(numSucMod.Value);
			int target = Decimal.ToInt32(numSucTarget.Value);
			//roll
			TestResult rslt = DicePool.rollSuccessTest(attribute, skill, target, edge, mod);
			//see result
			List<String> strRslt = new List<string>();
			//print header
			strRslt.Add(String.Format(Messages._0_1_2_SuccessTest, attribute, skill, target));
			// A bought success reports one hit per four dice rolled, using integer division: 10
			// dice give 2.
			if(rslt.wasSuccess || rslt.successCanBeBought) {
				string act;
				if(rslt.wasSuccess) {
					act = String.Format(Messages.Headline_0_Success, rslt.wasCriticalSuccess ? " " + Messages.Critical_toSuccess : "");
				} else {
					act = String.Format(Messages.SuccessWasBought_0_HitsFor4DiceEach, rslt.totalDiceRolled / 4);
				}
				strRslt.Add(act);
			} else {
				strRslt.Add(Messages.HeadlineFailure);
			}
			if(rslt.wasGlitch) {
				strRslt.Add(String.Format(Messages.Attention_0_Glitch, rslt.wasCriticalGlitch ? Messages.Critical_toGlitch + " " : ""));
				//if char uses edge, then it gets glitched
				if(m_usingEdge != null) {
					m_usingEdge.InvokeOnActorGlitched(rslt.wasCriticalGlitch, _contextHint);
				}
			}
			strRslt.Add(String.Format(Messages.WithATotalOf_0_Dice_1_, rslt.totalDiceRolled, (edge>0 ? Messages.AndEdge : "")));
			strRslt.Add(String.Format(Messages._0_HitsWereScored, rslt.totalHits));
			// Net hits are listed only when there was a threshold and the roll beat it.
			if(target > 0 && rslt.netHits > 0) {
				strRslt.Add(String.Format(Messages.ThatAre_0_NetHits, rslt.netHits));
			}
			// print single result
			if(rslt.singleDice != null) {
				strRslt.Add(Messages.HeadlineResults);
				// Sorting happens in place on the result's own array, with the highest values
				// listed first.
				Array.Sort(rslt.singleDice);
				Array.Reverse(rslt.singleDice);
				for(int i = 0; i < rslt.singleDice.Length; i++) {
					int die = rslt.singleDice[i];
					// Values above 6 are shown as a chain of sixes plus the remainder. For
					// example, 14 gives "6 + 6 + 2" and 12 gives "6 + 6", each followed by the
					// edge label.
					if(die <= 6) {
						strRslt.Add(die.ToString());
					} else {
						string line = "6";
						die -= 6;
						while(die > 0) {
							line = line + String.Format(" + {0}", (die>6 ? 6 : die));
							die -= 6;
						}
						line = line + " (" + Messages.Edge + ")";
						strRslt.Add(line);
					}
				}
			}
			printResult(strRslt);
		}

		private void rollOpposedTest() {
			//get resp. variables
			int attributeA = Decimal.ToInt32(numOppAttrA.Value);
			int skillA = Decimal.ToInt32(numOppSkillA.Value);
			int edgeA = Decimal.ToInt32(numOppEdgeA.Value);
			if(m_usingEdge != null) {
				//don't add normal edge, if using a character's
				edgeA = 0;
				if(checkOppEdge.Checked && m_usingEdge.C.useEdge()) {
					edgeA = m_usingEdge.C.getAttributeValue(Attribute.Type.EDG, false);
				}
			}
			int attributeB = Decimal.ToInt32(numOppAttrB.Value);
			int skillB = Decimal.ToInt32(numOppSkillB.Value);
			int edgeB = Decimal.ToInt32(numOppEdgeB.Value);
			int modA = Decimal.ToInt32(numOppModA.Value);
			int modB = Decimal.ToInt32(numOppModB.Value);

			//roll
			TestResult rslt = DicePool.rollOpposedTest(attributeA, skillA, edgeA, attributeB, skillB, edgeB, modA, modB);

			//see result
			List<String> strRslt = new List<string>();
			strRslt.Add(String.Format(Messages._0_1_Against_2_3_OpposedTest, attributeA, skillA, attributeB, skillB));
			if(rslt.charAwins) {
				strRslt.Add(Messages.HeadlineCharacterAWins);
			} else if(rslt.charBwins) {
				strRslt.Add(Messages.HeadlineCharacterBWins);
			} else {
				strRslt.Add(Messages.Tie);
			}
			if(rslt.charAwins || rslt.charBwins) {
				// A win against a side with zero dice is reported as automatic, without a net-hit
				// count.
				if(rslt.charATotalDice <= 0 || rslt.charBTotalDice <= 0) {
					strRslt.Add(Messages.AutomaticWinSinceOpponendHadNoDice);
				} else {
					strRslt.Add(String.Format(Messages._0_NetHits, rslt.netHits));
					if(rslt.wasCriticalSuccess) {
						strRslt.Add(Messages.CriticalSuccess);
					}
				}
			}
			//print each throw
			strRslt.Add(Messages.HeadlineResults);
			// singleDice holds side A's dice first and then side B's. The two per-side totals
			// split it, so A takes indices 0..charATotalDice−1.
			int[] A, B;
			A = new int[rslt.charATotalDice];
			B = new int[rslt.charBTotalDice];
			for(int i = 0; i < rslt.charATotalDice; i++) {
				A[i] = rslt.singleDice[i];
			}
			for(int i = 0; i < rslt.charBTotalDice; i++) {
				B[i] = rslt.singleDice[i + rslt.charATotalDice];
			}
			Array.Sort(A);
			Array.Reverse(A);
			Array.Sort(B);
			Array.Reverse(B);

			strRslt.Add(Messages.CharacterA);
			for(int i = 0; i < A.Length; i++) {
				int die = A[i];
				if(die <= 6) {
					strRslt.Add(die.ToString());
				} else {
					string line = "6";
					die -= 6;
					while(die > 0) {
						line = line + String.Format(" + {0}", (die > 6 ? 6 : die));
						die -= 6;
					}
					line = line + " (" + Messages.Edge + ")";
					strRslt.Add(line);
				}
			}
			strRslt.Add(Messages.CharacterB);
			for(int i = 0; i < B.Length; i++) {
				int die = B[i];
				if(die <= 6) {
					strRslt.Add(die.ToString());
				} else {
					string line = "6";
					die -= 6;
					while(die > 0) {
						line = line + String.Format(" + {0}", (die > 6 ? 6 : die));
						die -= 6;
					}
					line = line + " (" + Messages.Edge + ")";
					strRslt.Add(line);
				}
			}
			//print strRslt
			printResult(strRslt);
		}

		private void rollExtendedTest() {
			int attribute, skill, edge, target, time, mod;
			bool rush = checkExtRush.Checked;
			attribute = Decimal.ToInt32(numExtAttr.Value);
			skill = Decimal.ToInt32(numExtSkill.Value);
			edge = Decimal.ToInt32(numExtEdge.Value);
			if(m_usingEdge != null) {
				//don't add normal edge, if using a character's
				edge = 0;
				if(checkExtEdge.Checked && m_usingEdge.C.useEdge()) {
					edge = m_usingEdge.C.getAttributeValue(Attribute.Type.EDG, false);
				}
			}
			target = Decimal.ToInt32(numExtTarget.Value);
			mod = Decimal.ToInt32(numExtMod.Value);
			time = Decimal.ToInt32(numExtTime.Value);
			string sTime = comboExtTime.Text;
			// The extended target can be 0 in the spinner. Then a message replaces the list output
			// directly and no roll takes place.
			if(target < 1) {
				listSuc.Items.Clear();
				listSuc.Items.Add(Messages.ThresholdForExtendedTestGreaterThan0);
				return;
			}
			TestResult rslt = DicePool.rollExtendedTest(attribute, skill, edge, target, rush, mod);
			if(rslt.hitsPerInterval == null) { rslt.hitsPerInterval = new int[0]; }	// no dice in the pool: nothing was rolled
			List<String> strRslt = new List<string>();
			strRslt.Add(String.Format(Messages._0_1_2_3_4_ExtendedTest, attribute, skill, target, time, sTime));
			int t = rslt.hitsPerInterval.Length * time;	// the dice pool already halves numberOfIntervalsNeeded when rushing
			if(rush) {
				// When rushing, the elapsed time is halved and rounded up. For example, 5
				// intervals of 3 units give 15, and rushed this becomes 8.
				t =(int) Math.Ceiling((float)t/2f);
			}
			if(rslt.wasSuccess) {
				strRslt.Add(String.Format(Messages.SuccessAfter_0_1_, t, sTime));
			} else {
				strRslt.Add(String.Format(Messages.StopAfter_0_1_DueTo_2_Glitch, t, sTime, rslt.wasCriticalGlitch ? Messages.Critical_toGlitch_genitive  + " " : ""));
			}
			strRslt.Add(Messages.HeadlineResults);
			for(int i = 0; i < rslt.hitsPerInterval.Length; i++) {
				int iRes = rslt.hitsPerInterval[i];
				string s = String.Format(Messages.Interval_0_1_, i + 1, iRes);
				// A negative interval result marks a glitch in that interval.
				if(iRes < 0) {
					s = s + " " + Messages.GlitchMinus1D6;
				}
				strRslt.Add(s);
			}
			printResult(strRslt);
		}

		/// <summary>
		/// numFreeNum has a minimum of 1, so the average never divides by zero. For example, three
		/// dice summing 10 give 3.333….
		/// </summary>
		private void rollFreeThrow() {
			int num = Decimal.ToInt32(numFreeNum.Value);
			List<String> strRslt = new List<string>();
			int res, sum = 0;
			for(int i = 0; i < num; i++) {
				res = DicePool.rollSingleDie();
				strRslt.Add(res.ToString());
				sum += res;
			}
			float avg = (float)sum / (float)num;
			if(checkFreeSort.Checked) {
				// This sorts the dice as strings, not as numbers. It runs before the sum and
				// average lines are appended, so those two always stay last.
				strRslt.Sort();
			}
			strRslt.Add(String.Format(Messages.Sum_0_, sum));
			strRslt.Add(String.Format(Messages.Average_0_, avg));
			printResult(strRslt);
		}
		#endregion

		/// <summary>
		/// The timer takes ownership of rows and empties the list as it draws. A new roll started
		/// mid-animation replaces Tag, so the unshown rows of the previous roll are dropped.
		/// </summary>
		private void printResult(List<String> rows){
			listSuc.Items.Clear();
			resultDrawTimer.Tag = rows;
			resultDrawTimer.Start();
		}

		#region update dependend value
		/// <summary>
		/// With createTotalFromParts, this computes the total pool as attribute + skill + modifier
		/// + edge, counting skill 0 as −1. If that sum is ≤ 0 the pool is the edge alone: attribute
		/// 3, skill 0, modifier 0, edge 2 gives 3−1+0=2, then 4. Otherwise it works backwards from
		/// the typed total to a modifier.
		/// </summary>
		private void updateSuccessTotalPool(bool createTotalFromParts) {
			if(ignoreChanges) {
				return;
			}
			// The try/finally clears the guard even if a Value setter throws. While the guard is
			// set, the mirroring handlers still copy values to other tabs, but their recalculation
			// calls return at once.
			ignoreChanges = true;
			try {
			//get edge
			int edge = Convert.ToInt32(numSucEdge.Value);
			// The character's edge counts only when one is attached and its checkbox is ticked.
			// Under the OnlyUseRemainingEdgeDice house rule, the remaining edge replaces the
			// attribute value.
			if((m_usingEdge != null) && checkSucEdge.Checked) {
				edge = m_usingEdge.C.getAttributeValue(Attribute.Type.EDG);
				if(HouseRules.isInEffect(HouseRules.Rules.OnlyUseRemainingEdgeDice)) {
					edge = m_usingEdge.C.getRemainingEdge();
				}
			}
			//get skill and set to -1 if 0
			int skill = Convert.ToInt32(numSucSkill.Value);
			if(skill == 0) { skill = -1; }
			//get attribute
			int attr = Convert.ToInt32(numSucAttr.Value);
			//get mod
			int mod = Convert.ToInt32(numSucMod.Value);

			int total = skill + attr + mod;
			if(total <= 0) {
				total = edge;
			} else {
				total += edge;
			}
			if(createTotalFromParts) {
				numSucTotalPool.Value = total;
			} else {
				// A total below the edge clears both edge inputs. Unchecking checkSucEdge
				// re-enters this method, which the guard stops.
				total = Convert.ToInt32(numSucTotalPool.Value);
				//if total is < edge, something is off
				if(total < edge) {
					//uncheck usage of edge
					numSucEdge.Value = 0;
					checkSucEdge.Checked = false;
					edge = 0;
				}
				//fix other stuff
				int temp = total - (attr + skill + edge);
				//if skill is 0, subtract addidional 2
				if(skill <= 0) {
					//fix skill
					numSucSkill.Value = 1;
					//subtract addidional 2
					temp -= 2;
				}
				// The modifier is clamped to the spinner range so the setter cannot throw.
				numSucMod.Value = Math.Max(numSucMod.Minimum, Math.Min(numSucMod.Maximum, temp));
			}
			} finally {
				ignoreChanges = false;
			}
		}
		#endregion

		#region getter/setter
		/// <summary>
		/// This detaches the previous character's event before switching. A non-null character
		/// replaces the manual edge spinners with checkbox/link pairs and primes their text at once
		/// through charEdgeChanged. Passing null restores the spinners and clears personalModifier.
		/// </summary>
		public void charUsesEdge(CharManager c, string contextHint = null) {
			if(m_usingEdge != null) {
				//remove handler from old char
				m_usingEdge.C.OnEdgeChange -= m_edgeChangedHandler;
			}
			m_usingEdge = c;
			_contextHint = contextHint;
			if(c != null) {
				//hide idependend edge of tests and show the one adding the checkbox, if the one should not use the edge!
				numSucEdge.Visible = false;
				labelSucEdge.Visible = false;
				numOppEdgeA.Visible = false;
				numExtEdge.Visible = false;
				labelExtEdge.Visible = false;
				checkSucEdge.Visible = true;
				linkSucEdge.Visible = true;
				checkOppEdge.Visible = true;
				linkOppEdge.Visible = true;
				checkExtEdge.Visible = true;
				linkExtEdge.Visible = true;

				//register handler on new char
				m_usingEdge.C.OnEdgeChange += m_edgeChangedHandler;
				//call charEdgeChanged to do the adapting
				charEdgeChanged(m_usingEdge.C.getRemainingEdge(), m_usingEdge.C.getAttributeValue(Attribute.Type.EDG, false));
			} else {
				numSucEdge.Visible = true;
				labelSucEdge.Visible = true;
				numOppEdgeA.Visible = true;
				numExtEdge.Visible = true;
				labelExtEdge.Visible = true;
				checkSucEdge.Visible = false;
				linkSucEdge.Visible = false;
				checkOppEdge.Visible = false;
				linkOppEdge.Visible = false;
				checkExtEdge.Visible = false;
				linkExtEdge.Visible = false;
				personalModifier = 0;
			}
		}

		public CharManager getConnectedChar() {
			return m_usingEdge;
		}
		#endregion

		/// <summary>
		/// Runs on attach and on each OnEdgeChange, so it assumes a character is attached. Every
		/// change unticks all three edge checkboxes and enables them only while edge remains.
		/// </summary>
		private void charEdgeChanged(int remaining, int total) {
			string name = m_usingEdge.C.Name;
			// Names longer than 13 characters are cut to 12 plus "...", so a 20-character name
			// becomes 15.
			if(name.Length > 13) {
				name = name.Substring(0, 12) + "...";
			}
			string text = String.Format(Messages.DiceTests_CharUsesEdge, name, remaining, total);
			checkSucEdge.Text = text;
			checkSucEdge.Checked = false;
			checkSucEdge.Enabled = remaining > 0;

			checkOppEdge.Text = text;
			checkOppEdge.Checked = false;
			checkOppEdge.Enabled = remaining > 0;

			checkExtEdge.Text = text;
			checkExtEdge.Checked = false;
			checkExtEdge.Enabled = remaining > 0;
		}

		#region Shutter
		public void initShutter() {
			shutter = new Label();
			shutter.Font = new Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			shutter.Dock = DockStyle.Fill;
			shutter.TextAlign = ContentAlignment.TopCenter;
			shutter.Visible = false;
			Controls.Add(shutter);
			Form1.getInstance().registerShutter(shutter);
		}
		#endregion

		#region UI events
		#region buttons
		private void buttonClose_Click(object sender, EventArgs e) {
			Close();
		}

		private void buttonRoll_Click(object sender, EventArgs e) {
			// This runs on the whole form before any roll method reads a Value.
			ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
			if(tabControl1.SelectedTab == tabSuccessTest) {
				rollSuccessTest();
			} else if(tabControl1.SelectedTab == tabOpposedTest) {
				rollOpposedTest();
			} else if(tabControl1.SelectedTab == tabExtendedTest) {
				rollExtendedTest();
			} else if(tabControl1.SelectedTab == tabFreeThrow) {
				rollFreeThrow();
			}
		}
		#endregion
		#region timers
		/// <summary>
		/// Each tick moves one queued row into the list, which animates the output. The timer stops
		/// itself once the queue in Tag is empty or missing.
		/// </summary>
		public void resultDrawTimer_Tick(object sender, EventArgs e) {
			List<string> strRslt = (List<string>)resultDrawTimer.Tag;
			if(strRslt == null || strRslt.Count == 0) {
				resultDrawTimer.Tag = null;
				resultDrawTimer.Stop();
				return;
			}
			listSuc.Items.Add(strRslt[0]);
			strRslt.RemoveAt(0);
		}
		#endregion
		#region menuitems
		public void linkModifiers_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			//call modifier list
			ModifierList form = new ModifierList();
			// The check happens after construction. On an invalid list the dialog is never shown.
			if(ModifierList.IsInvalid) {
				return;
			}
			if(form.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				ImageViewer.NumericUpDownHelper.acceptTypedValues(form);
				int mod = form.getTotalModifiers();
				// Tab index 0–2 maps to the success, opposed (side A) and extended modifier
				// spinners. The free-throw tab has none. For example, a list total of −4 with
				// personalModifier 2 sets −2.
				switch(tabControl1.SelectedIndex) {
					case 0:
						numSucMod.Value = mod + personalModifier;
						break;
					case 1:
						numOppModA.Value = mod + personalModifier;
						break;
					case 2:
						numExtMod.Value = mod + personalModifier;
						break;
					default:
						return;	//ignore
				}
			}
		}
		#endregion
		#region other controls
		public void tabControl1_Enter(object sender, EventArgs e) {
			// Text input in the main form is blocked while the tabs have focus. Leaving the tabs
			// or deactivating the dialog releases it.
			Form1.getInstance().blockTextInput(true);
		}

		public void tabControl1_Leave(object sender, EventArgs e) {
			Form1.getInstance().blockTextInput(false);
		}

		public void inZwischenablagekopierenToolStripMenuItem_Click(object sender, EventArgs e) {
			string strRslt = "";
			foreach(Object O in listSuc.Items){
				String item = O.ToString();
				strRslt = strRslt + item + "\r\n";
			}
			// An empty list copies nothing, and the clipboard is left as it was.
			if(strRslt.Length > 0) {
				Clipboard.SetText(strRslt);
			}
		}

		private void betterToolTip_Click(object sender, EventArgs e) {
			betterToolTip.Visible = false;
			toolTipTimer.Enabled = false;
		}

		private void toolTipTimer_Tick(object sender, EventArgs e) {
			betterToolTip.Visible = false;
			toolTipTimer.Enabled = false;
		}

		private void DiceTests_Activated(object sender, EventArgs e) {
		}

		public void DiceTests_Deactivate(object sender, EventArgs e) {
			Form1.getInstance().blockTextInput(false);
		}

		/// <summary>
		/// Mirroring stops cycling because NumericUpDown raises ValueChanged only when the value
		/// actually changes.
		/// </summary>
		private void numSucAttr_ValueChanged(object sender, EventArgs e) {
			numExtAttr.Value = numSucAttr.Value;
			numOppAttrA.Value = numSucAttr.Value;
			updateSuccessTotalPool(true);
		}

		private void numSucSkill_ValueChanged(object sender, EventArgs e) {
			numExtSkill.Value = numSucSkill.Value;
			numOppSkillA.Value = numSucSkill.Value;
			updateSuccessTotalPool(true);
			// Skill 0 shows the tooltip, which hides itself after 10 s unless skill changes first.
			if(numSucSkill.Value == 0) {
				betterToolTip.Visible = true;
				toolTipTimer.Enabled = true;
			} else {
				betterToolTip.Visible = false;
				toolTipTimer.Enabled = false;
			}
		}

		private void numSucEdge_ValueChanged(object sender, EventArgs e) {
			numExtEdge.Value = numSucEdge.Value;
			numOppEdgeA.Value = numSucEdge.Value;
			updateSuccessTotalPool(true);
		}

		private void numSucMod_ValueChanged(object sender, EventArgs e) {
			numExtMod.Value = numSucMod.Value;
			numOppModA.Value = numSucMod.Value;
			// The success modifier is also given to side B of the opposed test.
			numOppModB.Value = numSucMod.Value;
			updateSuccessTotalPool(true);
		}

		private void numSucTotalPool_ValueChanged(object sender, EventArgs e) {
			updateSuccessTotalPool(false);
		}

		/// <summary>
		/// Selecting the first two characters lets typing replace values of up to two digits. For
		/// "-30", only "-3" is selected.
		/// </summary>
		private void numSucAttr_Enter(object sender, EventArgs e) {
			numSucAttr.Select(0, 2);
		}

		private void numSucSkill_Enter(object sender, EventArgs e) {
			numSucSkill.Select(0, 2);
		}

		private void numSucMod_Enter(object sender, EventArgs e) {
			numSucMod.Select(0, 2);
		}

		private void numSucEdge_Enter(object sender, EventArgs e) {
			numSucEdge.Select(0, 2);
		}

		private void numSucTarget_Enter(object sender, EventArgs e) {
			numSucTarget.Select(0, 2);
		}

		private void numSucTotalPool_Enter(object sender, EventArgs e) {
			numSucTotalPool.Select(0, 2);
		}

		private void checkSucEdge_CheckedChanged(object sender, EventArgs e) {
			updateSuccessTotalPool(true);
		}

		/// <summary>
		/// The edge link on each tab detaches the character and returns to manual edge.
		/// </summary>
		private void linkSucEdge_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			charUsesEdge(null);
		}


		/// <summary>
		/// The pool total is not recomputed here directly. The numSucAttr handler does it when the
		/// copied value differs.
		/// </summary>
		private void numOppAttrA_ValueChanged(object sender, EventArgs e) {
			numExtAttr.Value = numOppAttrA.Value;
			numSucAttr.Value = numOppAttrA.Value;
		}

		private void numOppSkillA_ValueChanged(object sender, EventArgs e) {
			numExtSkill.Value = numOppSkillA.Value;
			numSucSkill.Value = numOppSkillA.Value;
			if(numOppSkillA.Value == 0) {
				betterToolTip.Visible = true;
				toolTipTimer.Enabled = true;
			} else {
				betterToolTip.Visible = false;
				toolTipTimer.Enabled = false;
			}
		}

		private void numOppEdgeA_ValueChanged(object sender, EventArgs e) {
			numExtEdge.Value = numOppEdgeA.Value;
			numSucEdge.Value = numOppEdgeA.Value;
		}

		private void numOppModA_ValueChanged(object sender, EventArgs e) {
			numExtMod.Value = numOppModA.Value;
			numSucMod.Value = numOppModA.Value;
		}

		private void numOppModB_ValueChanged(object sender, EventArgs e) {
		}

		private void numOppAttrA_Enter(object sender, EventArgs e) {
			numOppAttrA.Select(0, 2);
		}

		private void numOppSkillA_Enter(object sender, EventArgs e) {
			numOppSkillA.Select(0, 2);
		}

		private void numOppEdgeA_Enter(object sender, EventArgs e) {
			numOppEdgeA.Select(0, 2);
		}


		private void numOppAttrB_Enter(object sender, EventArgs e) {
			numOppAttrB.Select(0, 2);
		}

		private void numOppSkillB_Enter(object sender, EventArgs e) {
			numOppSkillB.Select(0, 2);
		}

		private void numOppEdgeB_Enter(object sender, EventArgs e) {
			numOppEdgeB.Select(0, 2);
		}

		private void numOppModA_Enter(object sender, EventArgs e) {
			numOppModA.Select(0, 2);
		}

		private void numOppModB_Enter(object sender, EventArgs e) {
			numOppModB.Select(0, 2);
		}

		private void linkOppEdge_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			charUsesEdge(null);
		}


		private void numExtAttr_ValueChanged(object sender, EventArgs e) {
			numOppAttrA.Value = numExtAttr.Value;
			numSucAttr.Value = numExtAttr.Value;
		}

		private void numExtSkill_ValueChanged(object sender, EventArgs e) {
			numOppSkillA.Value = numExtSkill.Value;
			numSucSkill.Value = numExtSkill.Value;
			if(numExtSkill.Value == 0) {
				betterToolTip.Visible = true;
				toolTipTimer.Enabled = true;
			} else {
				betterToolTip.Visible = false;
				toolTipTimer.Enabled = false;
			}
		}

		private void numExtEdge_ValueChanged(object sender, EventArgs e) {
			numOppEdgeA.Value = numExtEdge.Value;
			numSucEdge.Value = numExtEdge.Value;
		}

		/// <summary>
		/// Like the success modifier, this also sets side B's opposed modifier.
		/// </summary>
		private void numExtMod_ValueChanged(object sender, EventArgs e) {
			numOppModA.Value = numExtMod.Value;
			numOppModB.Value = numExtMod.Value;
			numSucMod.Value = numExtMod.Value;
		}

		private void numExtAttr_Enter(object sender, EventArgs e) {
			numExtAttr.Select(0, 2);
		}

		private void numExtSkill_Enter(object sender, EventArgs e) {
			numExtSkill.Select(0, 2);
		}

		private void numExtMod_Enter(object sender, EventArgs e) {
			numExtMod.Select(0, 2);
		}

		private void numExtEdge_Enter(object sender, EventArgs e) {
			numExtEdge.Select(0, 2);
		}

		private void numExtTarget_Enter(object sender, EventArgs e) {
			numExtTarget.Select(0, 2);
		}

		private void numExtTime_Enter(object sender, EventArgs e) {
			numExtTime.Select(0, 2);
		}

		private void linkExtEdge_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			charUsesEdge(null);
		}
		#endregion
		#endregion
	}
}
