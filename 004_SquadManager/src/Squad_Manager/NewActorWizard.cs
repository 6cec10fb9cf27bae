/*
 * Shows a modal dialog that hosts a five-page wizard control: welcome, general type, mundane
 * category, a placeholder page and a done page, at indices 0 to 4 in the order given to
 * Pages.AddRange. On forward moves, BeforeSwitchPages checks the radio choices and picks the next
 * page, pushing each page it leaves onto m_history. On Back, it pops that stack, so the user
 * returns along the path they took. AfterSwitchPages then sets the buttons for the new page.
 * Finish and Cancel set DialogResult, and activation toggles text blocking on the main form.
 */
#define TRACE

// Includes
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;                    // needed to load embedded resources
using System.Reflection;                    // needed to load embedded resources

namespace Squad_Manager
{
	public class NewActorWizard : System.Windows.Forms.Form
	{
		// members
		private System.Collections.Stack m_history;
		private CristiPotlog.Controls.Wizard daWizard;
		private CristiPotlog.Controls.WizardPage pageWelcome;
		private CristiPotlog.Controls.WizardPage pageGeneralType;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioTypeHarmless;
		private System.Windows.Forms.RadioButton radioTypeTechnical;
		private System.Windows.Forms.RadioButton radioTypeMagical;
		private System.Windows.Forms.RadioButton radioTypeMundane;
		private CristiPotlog.Controls.WizardPage pageNotImplemented;
		private System.Windows.Forms.Label label10;
		private CristiPotlog.Controls.WizardPage pageDone;
		private System.Windows.Forms.CheckBox checkBox1;
		private CristiPotlog.Controls.WizardPage pageMundane1;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.RadioButton mundane_radio_critter;
		private System.Windows.Forms.RadioButton mundane_radio_runner;
		private System.Windows.Forms.RadioButton mundane_radio_paramil;
		private System.Windows.Forms.RadioButton mundane_radio_uniform;
		private System.Windows.Forms.TextBox mundane_text_description;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label mundane_label_description1;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Label labelTypeErrorPosition;
		private System.Windows.Forms.Label mundane_label_errorPosition;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public NewActorWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The handlers are attached after InitializeComponent because daWizard only exists
			// once that method has run.
			daWizard.BeforeSwitchPages += new CristiPotlog.Controls.Wizard.BeforeSwitchPagesEventHandler(this.BeforeSwitchPages);
			daWizard.AfterSwitchPages += new CristiPotlog.Controls.Wizard.AfterSwitchPagesEventHandler(this.AfterSwitchPages);
			daWizard.Cancel += new CancelEventHandler(this.Cancel);
			daWizard.Finish += new EventHandler(this.Finish);

			// Holds the boxed indices of pages left by accepted forward moves. The most recent one
			// is on top.
			m_history = new Stack();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewActorWizard));
			this.daWizard = new CristiPotlog.Controls.Wizard();
			this.pageWelcome = new CristiPotlog.Controls.WizardPage();
			this.pageDone = new CristiPotlog.Controls.WizardPage();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.pageNotImplemented = new CristiPotlog.Controls.WizardPage();
			this.label10 = new System.Windows.Forms.Label();
			this.pageMundane1 = new CristiPotlog.Controls.WizardPage();
			this.mundane_label_errorPosition = new System.Windows.Forms.Label();
			this.mundane_label_description1 = new System.Windows.Forms.Label();
			this.mundane_text_description = new System.Windows.Forms.TextBox();
			this.label23 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mundane_radio_critter = new System.Windows.Forms.RadioButton();
			this.mundane_radio_runner = new System.Windows.Forms.RadioButton();
			this.mundane_radio_paramil = new System.Windows.Forms.RadioButton();
			this.mundane_radio_uniform = new System.Windows.Forms.RadioButton();
			this.pageGeneralType = new CristiPotlog.Controls.WizardPage();
			this.labelTypeErrorPosition = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioTypeHarmless = new System.Windows.Forms.RadioButton();
			this.radioTypeTechnical = new System.Windows.Forms.RadioButton();
			this.radioTypeMagical = new System.Windows.Forms.RadioButton();
			this.radioTypeMundane = new System.Windows.Forms.RadioButton();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.daWizard.SuspendLayout();
			this.pageDone.SuspendLayout();
			this.pageNotImplemented.SuspendLayout();
			this.pageMundane1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.pageGeneralType.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// daWizard
			// 
			this.daWizard.BackColor = System.Drawing.Color.Transparent;
			this.daWizard.Controls.Add(this.pageWelcome);
			this.daWizard.Controls.Add(this.pageGeneralType);
			this.daWizard.Controls.Add(this.pageMundane1);
			this.daWizard.Controls.Add(this.pageNotImplemented);
			this.daWizard.Controls.Add(this.pageDone);
			this.daWizard.ForeColor = System.Drawing.Color.Black;
			this.daWizard.HeaderImage = ((System.Drawing.Image)(resources.GetObject("daWizard.HeaderImage")));
			this.daWizard.Location = new System.Drawing.Point(0, 0);
			this.daWizard.Name = "daWizard";
			this.daWizard.Pages.AddRange(new CristiPotlog.Controls.WizardPage[] {
																					this.pageWelcome,
																					this.pageGeneralType,
																					this.pageMundane1,
																					this.pageNotImplemented,
																					this.pageDone});
			this.daWizard.Size = new System.Drawing.Size(498, 373);
			this.daWizard.TabIndex = 0;
			this.daWizard.WelcomeImage = ((System.Drawing.Image)(resources.GetObject("daWizard.WelcomeImage")));
			// 
			// pageWelcome
			// 
			this.pageWelcome.BackColor = System.Drawing.Color.Transparent;
			this.pageWelcome.Description = resources.GetString("pageWelcome.Description");
			this.pageWelcome.Location = new System.Drawing.Point(0, 0);
			this.pageWelcome.Name = "pageWelcome";
			this.pageWelcome.Size = new System.Drawing.Size(498, 325);
			this.pageWelcome.Style = CristiPotlog.Controls.WizardPageStyle.Welcome;
			this.pageWelcome.TabIndex = 10;
			this.pageWelcome.Title = "Assistent für neue Akteure";
			// 
			// pageDone
			// 
			this.pageDone.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.checkBox1});
			this.pageDone.Description = "Der Akteur wurde fertiggestellt und ist zum Abschuss freigegeben... ;-)";
			this.pageDone.Location = new System.Drawing.Point(0, 0);
			this.pageDone.Name = "pageDone";
			this.pageDone.Size = new System.Drawing.Size(498, 325);
			this.pageDone.Style = CristiPotlog.Controls.WizardPageStyle.Finish;
			this.pageDone.TabIndex = 14;
			this.pageDone.Title = "Fertig";
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new System.Drawing.Point(174, 254);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(112, 17);
			this.checkBox1.TabIndex = 0;
			this.checkBox1.Text = "als NSC einsetzen";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// pageNotImplemented
			// 
			this.pageNotImplemented.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.label10});
			this.pageNotImplemented.Description = "Tut mir leid...";
			this.pageNotImplemented.Location = new System.Drawing.Point(0, 0);
			this.pageNotImplemented.Name = "pageNotImplemented";
			this.pageNotImplemented.Size = new System.Drawing.Size(498, 325);
			this.pageNotImplemented.TabIndex = 13;
			this.pageNotImplemented.Title = "Noch nicht verfügbar";
			// 
			// label10
			// 
			this.label10.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.label10.ForeColor = System.Drawing.Color.Lime;
			this.label10.Location = new System.Drawing.Point(120, 140);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(277, 117);
			this.label10.TabIndex = 0;
			this.label10.Text = "Tut mir leid, aber die Programmteile, die an dieser Stelle weitermachen sollten, s" +
				"ind leider noch nicht fertig.";
			// 
			// pageMundane1
			// 
			this.pageMundane1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.mundane_label_errorPosition,
																					   this.mundane_label_description1,
																					   this.mundane_text_description,
																					   this.label23,
																					   this.groupBox4});
			this.pageMundane1.Description = "Hier kann die genaue Art der Begegnung festgelegt werden.";
			this.pageMundane1.Location = new System.Drawing.Point(0, 0);
			this.pageMundane1.Name = "pageMundane1";
			this.pageMundane1.Size = new System.Drawing.Size(498, 325);
			this.pageMundane1.TabIndex = 16;
			this.pageMundane1.Title = "Mundane Bedrohung";
			// 
			// mundane_label_errorPosition
			// 
			this.mundane_label_errorPosition.ForeColor = System.Drawing.Color.Lime;
			this.mundane_label_errorPosition.Location = new System.Drawing.Point(476, 195);
			this.mundane_label_errorPosition.Name = "mundane_label_errorPosition";
			this.mundane_label_errorPosition.Size = new System.Drawing.Size(10, 21);
			this.mundane_label_errorPosition.TabIndex = 4;
			// 
			// mundane_label_description1
			// 
			this.mundane_label_description1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mundane_label_description1.ForeColor = System.Drawing.Color.Lime;
			this.mundane_label_description1.Location = new System.Drawing.Point(12, 222);
			this.mundane_label_description1.Name = "mundane_label_description1";
			this.mundane_label_description1.Size = new System.Drawing.Size(474, 97);
			this.mundane_label_description1.TabIndex = 3;
			// 
			// mundane_text_description
			// 
			this.mundane_text_description.Location = new System.Drawing.Point(138, 195);
			this.mundane_text_description.Name = "mundane_text_description";
			this.mundane_text_description.Size = new System.Drawing.Size(166, 20);
			this.mundane_text_description.TabIndex = 2;
			// 
			// label23
			// 
			this.label23.ForeColor = System.Drawing.Color.Lime;
			this.label23.Location = new System.Drawing.Point(12, 193);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(120, 23);
			this.label23.TabIndex = 1;
			this.label23.Text = "Bezeichnung (optional):";
			this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.mundane_radio_critter,
																					this.mundane_radio_runner,
																					this.mundane_radio_paramil,
																					this.mundane_radio_uniform});
			this.groupBox4.ForeColor = System.Drawing.Color.Lime;
			this.groupBox4.Location = new System.Drawing.Point(12, 76);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(474, 113);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Kategorie";
			// 
			// mundane_radio_critter
			// 
			this.mundane_radio_critter.Location = new System.Drawing.Point(6, 88);
			this.mundane_radio_critter.Name = "mundane_radio_critter";
			this.mundane_radio_critter.Size = new System.Drawing.Size(462, 17);
			this.mundane_radio_critter.TabIndex = 3;
			this.mundane_radio_critter.TabStop = true;
			this.mundane_radio_critter.Text = "Tier (Wachhund, normal oder vercybert, Kanalalligator,...)";
			this.mundane_radio_critter.UseVisualStyleBackColor = true;
			// 
			// mundane_radio_runner
			// 
			this.mundane_radio_runner.Location = new System.Drawing.Point(6, 65);
			this.mundane_radio_runner.Name = "mundane_radio_runner";
			this.mundane_radio_runner.Size = new System.Drawing.Size(462, 17);
			this.mundane_radio_runner.TabIndex = 2;
			this.mundane_radio_runner.TabStop = true;
			this.mundane_radio_runner.Text = "Shadowrunner (Street Sam, Kopfgeldjäger, Vollstrecker,...)";
			this.mundane_radio_runner.UseVisualStyleBackColor = true;
			// 
			// mundane_radio_paramil
			// 
			this.mundane_radio_paramil.Location = new System.Drawing.Point(6, 42);
			this.mundane_radio_paramil.Name = "mundane_radio_paramil";
			this.mundane_radio_paramil.Size = new System.Drawing.Size(462, 17);
			this.mundane_radio_paramil.TabIndex = 1;
			this.mundane_radio_paramil.TabStop = true;
			this.mundane_radio_paramil.Text = "Paramilitarist (Ganger, Revolutionär, Randalierer,...)";
			this.mundane_radio_paramil.UseVisualStyleBackColor = true;
			// 
			// mundane_radio_uniform
			// 
			this.mundane_radio_uniform.Location = new System.Drawing.Point(6, 19);
			this.mundane_radio_uniform.Name = "mundane_radio_uniform";
			this.mundane_radio_uniform.Size = new System.Drawing.Size(462, 17);
			this.mundane_radio_uniform.TabIndex = 0;
			this.mundane_radio_uniform.TabStop = true;
			this.mundane_radio_uniform.Text = "Uniformierter (Konzerngardist, Polizist, Militär,...)";
			this.mundane_radio_uniform.UseVisualStyleBackColor = true;
			// 
			// pageGeneralType
			// 
			this.pageGeneralType.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.labelTypeErrorPosition,
																						  this.groupBox1});
			this.pageGeneralType.Description = "Hier kann ganz grob ausgewählt werden, was für ein Akteur erstellt werden soll.";
			this.pageGeneralType.ForeColor = System.Drawing.SystemColors.ControlText;
			this.pageGeneralType.Location = new System.Drawing.Point(0, 0);
			this.pageGeneralType.Name = "pageGeneralType";
			this.pageGeneralType.Size = new System.Drawing.Size(498, 325);
			this.pageGeneralType.TabIndex = 11;
			this.pageGeneralType.Title = "Genereller Typ";
			// 
			// labelTypeErrorPosition
			// 
			this.labelTypeErrorPosition.ForeColor = System.Drawing.Color.Lime;
			this.labelTypeErrorPosition.Location = new System.Drawing.Point(476, 224);
			this.labelTypeErrorPosition.Name = "labelTypeErrorPosition";
			this.labelTypeErrorPosition.Size = new System.Drawing.Size(10, 21);
			this.labelTypeErrorPosition.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.radioTypeHarmless,
																					this.radioTypeTechnical,
																					this.radioTypeMagical,
																					this.radioTypeMundane});
			this.groupBox1.ForeColor = System.Drawing.Color.Lime;
			this.groupBox1.Location = new System.Drawing.Point(12, 76);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(474, 145);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Art";
			// 
			// radioTypeHarmless
			// 
			this.radioTypeHarmless.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.radioTypeHarmless.Location = new System.Drawing.Point(6, 88);
			this.radioTypeHarmless.Name = "radioTypeHarmless";
			this.radioTypeHarmless.Size = new System.Drawing.Size(462, 17);
			this.radioTypeHarmless.TabIndex = 3;
			this.radioTypeHarmless.TabStop = true;
			this.radioTypeHarmless.Text = "Harmlos (Squatter, Barbesucher, der Typ im Bus,...)";
			this.radioTypeHarmless.UseVisualStyleBackColor = true;
			// 
			// radioTypeTechnical
			// 
			this.radioTypeTechnical.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.radioTypeTechnical.Location = new System.Drawing.Point(6, 65);
			this.radioTypeTechnical.Name = "radioTypeTechnical";
			this.radioTypeTechnical.Size = new System.Drawing.Size(462, 17);
			this.radioTypeTechnical.TabIndex = 2;
			this.radioTypeTechnical.TabStop = true;
			this.radioTypeTechnical.Text = "Technisch (Hacker, Drohne, Agent,...)";
			this.radioTypeTechnical.UseVisualStyleBackColor = true;
			// 
			// radioTypeMagical
			// 
			this.radioTypeMagical.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.radioTypeMagical.Location = new System.Drawing.Point(6, 42);
			this.radioTypeMagical.Name = "radioTypeMagical";
			this.radioTypeMagical.Size = new System.Drawing.Size(462, 17);
			this.radioTypeMagical.TabIndex = 1;
			this.radioTypeMagical.TabStop = true;
			this.radioTypeMagical.Text = "Magisch (Magier, Geist, Paracritter,...)";
			this.radioTypeMagical.UseVisualStyleBackColor = true;
			// 
			// radioTypeMundane
			// 
			this.radioTypeMundane.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.radioTypeMundane.Location = new System.Drawing.Point(6, 19);
			this.radioTypeMundane.Name = "radioTypeMundane";
			this.radioTypeMundane.Size = new System.Drawing.Size(462, 17);
			this.radioTypeMundane.TabIndex = 0;
			this.radioTypeMundane.TabStop = true;
			this.radioTypeMundane.Text = "Mundan (Gardist, Ganger, normaler Critter,...)";
			this.radioTypeMundane.UseVisualStyleBackColor = true;
			// 
			// errorProvider
			// 
			this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorProvider.ContainerControl = this;
			// 
			// NewActorWizard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(498, 373);
			this.Controls.Add(this.daWizard);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewActorWizard";
			this.Text = "Assistent für neue Akteure";
			this.Deactivate += new System.EventHandler(this.NewActorWizard_Deactivate);
			this.Activated += new System.EventHandler(this.NewActorWizard_Activated);
			this.daWizard.ResumeLayout(false);
			this.pageDone.ResumeLayout(false);
			this.pageDone.PerformLayout();
			this.pageNotImplemented.ResumeLayout(false);
			this.pageMundane1.ResumeLayout(false);
			this.pageMundane1.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.pageGeneralType.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
		}

		#region CorrectnessChecks

		// event handlers
		private void BeforeSwitchPages(object sender, CristiPotlog.Controls.Wizard.BeforeSwitchPagesEventArgs e)
		{
			// A backward move ignores the proposed index and goes to the last pushed page. For
			// example, from page 3 reached through Magical, Back returns to 1, not 2. Returning
			// early skips the push, so the stack shrinks by one.
			if (e.NewIndex < e.OldIndex)
			{
				// returning to another page
				e.NewIndex = Convert.ToInt32(m_history.Pop());
				return;
			}

			// continuing to another page
			switch (e.OldIndex)
			{
				case 1:
					// Clears any icon left over from an earlier failed attempt before the choice
					// is checked again.
					errorProvider.SetError(labelTypeErrorPosition, "");

					// Only Mundane leads to page 2. The other three choices jump straight to page
					// 3.
					if (radioTypeMundane.Checked)
						e.NewIndex = 2;
					else if (radioTypeMagical.Checked)
						e.NewIndex = 3;
					else if (radioTypeTechnical.Checked)
						e.NewIndex = 3;
					else if (radioTypeHarmless.Checked)
						e.NewIndex = 3;
					else
					{
						// The empty label only serves as an anchor that places the icon beside the
						// group box. Cancelling keeps the user on page 1 and prevents the push
						// below.
						errorProvider.SetIconAlignment(labelTypeErrorPosition, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
						errorProvider.SetError(labelTypeErrorPosition, "Es muss erst eine Option ausgewählt werden.");
						e.Cancel = true;
					}

					break;

				case 2:
					errorProvider.SetError(mundane_label_errorPosition, "");
					// One of the four category buttons must be checked before the user can leave
					// page 2.
					if (!mundane_radio_uniform.Checked && !mundane_radio_paramil.Checked && !mundane_radio_runner.Checked && !mundane_radio_critter.Checked)
					{
						errorProvider.SetIconAlignment(mundane_label_errorPosition, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
						errorProvider.SetError(mundane_label_errorPosition, "Es muss erst eine Option ausgewählt werden.");
						e.Cancel = true;
					}
					else
						e.NewIndex = 3;
					break;
			}

			// Only accepted forward moves are recorded. For example, the path 0→1→2→3 leaves 2, 1,
			// 0 on the stack, with 2 on top.
			if (!e.Cancel) m_history.Push(e.OldIndex);
		}

		private void AfterSwitchPages(object sender, CristiPotlog.Controls.Wizard.AfterSwitchPagesEventArgs e)
		{
			// All four buttons are re-enabled first, so each case only switches some off. Pages 0
			// and 4 keep every button enabled.
			daWizard.BackEnabled = true;
			daWizard.NextEnabled = true;
			daWizard.FinishEnabled = true;
			daWizard.CancelEnabled = true;
			switch (e.NewIndex)
			{
				case 1:
					daWizard.FinishEnabled = false;
					break;

				case 2:
					daWizard.FinishEnabled = true;
					break;

				// Page 3 is a dead end, with only Back and Cancel left.
				case 3:
					daWizard.FinishEnabled = false;
					daWizard.NextEnabled = false;
					break;
			}
		}
		#endregion CorrectnessChecks

		#region CloseEvents

		// close events
		private void Cancel(object sender, CancelEventArgs e)
		{
			// Setting DialogResult on a form shown modally closes it and returns this value to the
			// caller.
			this.DialogResult = DialogResult.Cancel;
		}
		private void Finish(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}
		#endregion CloseEvents

		private void NewActorWizard_Activated(object sender, System.EventArgs e)
		{
			// Blocks text input in the main form while this wizard has focus. The Deactivate
			// handler releases it again.
			if (Form1.getInstance() != null)
				Form1.getInstance().blockTextInput(true);
		}

		private void NewActorWizard_Deactivate(object sender, System.EventArgs e)
		{
			if (Form1.getInstance() != null)
				Form1.getInstance().blockTextInput(false);
		}
	}
}
