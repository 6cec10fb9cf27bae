namespace Squad_Manager.UI
{
    partial class NewActorWizard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewActorWizard));
            this.daWizard = new CristiPotlog.Controls.Wizard();
            this.pageWelcome = new CristiPotlog.Controls.WizardPage();
            this.checkSkipFirstPage = new System.Windows.Forms.CheckBox();
            this.pageRating = new CristiPotlog.Controls.WizardPage();
            this.radioRatingPrimeRunner = new System.Windows.Forms.RadioButton();
            this.radioRatingBystander = new System.Windows.Forms.RadioButton();
            this.radioRating6 = new System.Windows.Forms.RadioButton();
            this.radioRating5 = new System.Windows.Forms.RadioButton();
            this.radioRating4 = new System.Windows.Forms.RadioButton();
            this.radioRating3 = new System.Windows.Forms.RadioButton();
            this.radioRating2 = new System.Windows.Forms.RadioButton();
            this.radioRating1 = new System.Windows.Forms.RadioButton();
            this.radioRating0 = new System.Windows.Forms.RadioButton();
            this.pageDone = new CristiPotlog.Controls.WizardPage();
            this.progressCreation = new System.Windows.Forms.ProgressBar();
            this.labelHiding = new System.Windows.Forms.Label();
            this.checkPlaceMarkersRandomly = new System.Windows.Forms.CheckBox();
            this.labelMarkerColor = new System.Windows.Forms.Label();
            this.picMarkerColor = new System.Windows.Forms.PictureBox();
            this.checkCreateMarker = new System.Windows.Forms.CheckBox();
            this.trackNumber = new System.Windows.Forms.TrackBar();
            this.numNumber = new System.Windows.Forms.NumericUpDown();
            this.textName = new System.Windows.Forms.TextBox();
            this.labelEnumerate = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pageSkills = new CristiPotlog.Controls.WizardPage();
            this.buttonSkillRemoveMustHave = new System.Windows.Forms.Button();
            this.comboSkillAddMustHave = new System.Windows.Forms.ComboBox();
            this.listSkillsPrepared = new System.Windows.Forms.ListBox();
            this.listSkillsMustHave = new System.Windows.Forms.ListBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.labelSkillsMustHaveCount = new System.Windows.Forms.Label();
            this.pageMagnitudes = new CristiPotlog.Controls.WizardPage();
            this.label9 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelSkillsRange = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.trackSkillsVariance = new System.Windows.Forms.TrackBar();
            this.trackSkillsMean = new System.Windows.Forms.TrackBar();
            this.trackSkillsCount = new System.Windows.Forms.TrackBar();
            this.numSkillsVariance = new System.Windows.Forms.NumericUpDown();
            this.numSkillsMean = new System.Windows.Forms.NumericUpDown();
            this.numSkillsCount = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.labelAttrRange = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.trackAttrVariance = new System.Windows.Forms.TrackBar();
            this.trackAttrMean = new System.Windows.Forms.TrackBar();
            this.numAttrVariance = new System.Windows.Forms.NumericUpDown();
            this.numAttrMean = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.pageAdds = new CristiPotlog.Controls.WizardPage();
            this.checkAddDriver = new System.Windows.Forms.CheckBox();
            this.checkAddTechnician = new System.Windows.Forms.CheckBox();
            this.checkAddMagician = new System.Windows.Forms.CheckBox();
            this.checkAddLeader = new System.Windows.Forms.CheckBox();
            this.pageFocus = new CristiPotlog.Controls.WizardPage();
            this.radioFocusAdept = new System.Windows.Forms.RadioButton();
            this.radioFocusMagician = new System.Windows.Forms.RadioButton();
            this.radioFocusRigger = new System.Windows.Forms.RadioButton();
            this.radioFocusHacker = new System.Windows.Forms.RadioButton();
            this.radioFocusRanged = new System.Windows.Forms.RadioButton();
            this.radioFocusMelee = new System.Windows.Forms.RadioButton();
            this.pageContext = new CristiPotlog.Controls.WizardPage();
            this.radioContextSwarm = new System.Windows.Forms.RadioButton();
            this.radioContextMischief = new System.Windows.Forms.RadioButton();
            this.radioContextMagic = new System.Windows.Forms.RadioButton();
            this.radioContextCritter = new System.Windows.Forms.RadioButton();
            this.radioContextMatrix = new System.Windows.Forms.RadioButton();
            this.radioContextSecurity = new System.Windows.Forms.RadioButton();
            this.radioContextCriminal = new System.Windows.Forms.RadioButton();
            this.threadCreateActors = new System.ComponentModel.BackgroundWorker();
            this.warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.daWizard.SuspendLayout();
            this.pageWelcome.SuspendLayout();
            this.pageRating.SuspendLayout();
            this.pageDone.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMarkerColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNumber)).BeginInit();
            this.pageSkills.SuspendLayout();
            this.pageMagnitudes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackSkillsVariance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSkillsMean)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSkillsCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSkillsVariance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSkillsMean)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSkillsCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackAttrVariance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackAttrMean)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAttrVariance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAttrMean)).BeginInit();
            this.pageAdds.SuspendLayout();
            this.pageFocus.SuspendLayout();
            this.pageContext.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // daWizard
            // 
            this.daWizard.BackColor = System.Drawing.Color.Transparent;
            this.daWizard.Controls.Add(this.pageRating);
            this.daWizard.Controls.Add(this.pageWelcome);
            this.daWizard.Controls.Add(this.pageDone);
            this.daWizard.Controls.Add(this.pageSkills);
            this.daWizard.Controls.Add(this.pageMagnitudes);
            this.daWizard.Controls.Add(this.pageAdds);
            this.daWizard.Controls.Add(this.pageFocus);
            this.daWizard.Controls.Add(this.pageContext);
            this.daWizard.ForeColor = System.Drawing.Color.Black;
            this.daWizard.HeaderImage = ((System.Drawing.Image)(resources.GetObject("daWizard.HeaderImage")));
            resources.ApplyResources(this.daWizard, "daWizard");
            this.daWizard.Name = "daWizard";
            this.daWizard.Pages.AddRange(new CristiPotlog.Controls.WizardPage[] {
            this.pageWelcome,
            this.pageRating,
            this.pageContext,
            this.pageFocus,
            this.pageAdds,
            this.pageMagnitudes,
            this.pageSkills,
            this.pageDone});
            this.daWizard.WelcomeImage = ((System.Drawing.Image)(resources.GetObject("daWizard.WelcomeImage")));
            this.daWizard.BeforeSwitchPages += new CristiPotlog.Controls.Wizard.BeforeSwitchPagesEventHandler(this.BeforeSwitchPages);
            this.daWizard.AfterSwitchPages += new CristiPotlog.Controls.Wizard.AfterSwitchPagesEventHandler(this.AfterSwitchPages);
            this.daWizard.Cancel += new System.ComponentModel.CancelEventHandler(this.Cancel);
            this.daWizard.Finish += new System.EventHandler(this.Finish);
            // 
            // pageWelcome
            // 
            this.pageWelcome.BackColor = System.Drawing.Color.Transparent;
            this.pageWelcome.Controls.Add(this.checkSkipFirstPage);
            this.pageWelcome.Description = resources.GetString("pageWelcome.Description");
            resources.ApplyResources(this.pageWelcome, "pageWelcome");
            this.pageWelcome.Name = "pageWelcome";
            this.pageWelcome.Style = CristiPotlog.Controls.WizardPageStyle.Welcome;
            this.pageWelcome.Title = "New Actor Wizard";
            // 
            // checkSkipFirstPage
            // 
            resources.ApplyResources(this.checkSkipFirstPage, "checkSkipFirstPage");
            this.checkSkipFirstPage.Name = "checkSkipFirstPage";
            this.checkSkipFirstPage.UseVisualStyleBackColor = true;
            // 
            // pageRating
            // 
            this.pageRating.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.pageRating.Controls.Add(this.radioRatingPrimeRunner);
            this.pageRating.Controls.Add(this.radioRatingBystander);
            this.pageRating.Controls.Add(this.radioRating6);
            this.pageRating.Controls.Add(this.radioRating5);
            this.pageRating.Controls.Add(this.radioRating4);
            this.pageRating.Controls.Add(this.radioRating3);
            this.pageRating.Controls.Add(this.radioRating2);
            this.pageRating.Controls.Add(this.radioRating1);
            this.pageRating.Controls.Add(this.radioRating0);
            this.pageRating.Description = "The overall difficulty of an enemy depends on their rating: the higher, the more dangerous";
            this.pageRating.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.pageRating, "pageRating");
            this.pageRating.Name = "pageRating";
            this.pageRating.Title = "Professional Rating or Force";
            // 
            // radioRatingPrimeRunner
            // 
            resources.ApplyResources(this.radioRatingPrimeRunner, "radioRatingPrimeRunner");
            this.radioRatingPrimeRunner.Name = "radioRatingPrimeRunner";
            this.radioRatingPrimeRunner.TabStop = true;
            this.radioRatingPrimeRunner.UseVisualStyleBackColor = true;
            // 
            // radioRatingBystander
            // 
            resources.ApplyResources(this.radioRatingBystander, "radioRatingBystander");
            this.radioRatingBystander.Name = "radioRatingBystander";
            this.radioRatingBystander.TabStop = true;
            this.radioRatingBystander.UseVisualStyleBackColor = true;
            // 
            // radioRating6
            // 
            resources.ApplyResources(this.radioRating6, "radioRating6");
            this.radioRating6.Name = "radioRating6";
            this.radioRating6.TabStop = true;
            this.radioRating6.UseVisualStyleBackColor = true;
            // 
            // radioRating5
            // 
            resources.ApplyResources(this.radioRating5, "radioRating5");
            this.radioRating5.Name = "radioRating5";
            this.radioRating5.TabStop = true;
            this.radioRating5.UseVisualStyleBackColor = true;
            // 
            // radioRating4
            // 
            resources.ApplyResources(this.radioRating4, "radioRating4");
            this.radioRating4.Name = "radioRating4";
            this.radioRating4.TabStop = true;
            this.radioRating4.UseVisualStyleBackColor = true;
            // 
            // radioRating3
            // 
            resources.ApplyResources(this.radioRating3, "radioRating3");
            this.radioRating3.Name = "radioRating3";
            this.radioRating3.TabStop = true;
            this.radioRating3.UseVisualStyleBackColor = true;
            // 
            // radioRating2
            // 
            resources.ApplyResources(this.radioRating2, "radioRating2");
            this.radioRating2.Name = "radioRating2";
            this.radioRating2.TabStop = true;
            this.radioRating2.UseVisualStyleBackColor = true;
            // 
            // radioRating1
            // 
            resources.ApplyResources(this.radioRating1, "radioRating1");
            this.radioRating1.Name = "radioRating1";
            this.radioRating1.TabStop = true;
            this.radioRating1.UseVisualStyleBackColor = true;
            // 
            // radioRating0
            // 
            resources.ApplyResources(this.radioRating0, "radioRating0");
            this.radioRating0.Name = "radioRating0";
            this.radioRating0.TabStop = true;
            this.radioRating0.UseVisualStyleBackColor = true;
            // 
            // pageDone
            // 
            this.pageDone.Controls.Add(this.progressCreation);
            this.pageDone.Controls.Add(this.labelHiding);
            this.pageDone.Controls.Add(this.checkPlaceMarkersRandomly);
            this.pageDone.Controls.Add(this.labelMarkerColor);
            this.pageDone.Controls.Add(this.picMarkerColor);
            this.pageDone.Controls.Add(this.checkCreateMarker);
            this.pageDone.Controls.Add(this.trackNumber);
            this.pageDone.Controls.Add(this.numNumber);
            this.pageDone.Controls.Add(this.textName);
            this.pageDone.Controls.Add(this.labelEnumerate);
            this.pageDone.Controls.Add(this.label2);
            this.pageDone.Controls.Add(this.label1);
            this.pageDone.Description = "The NPCs are ready to be created and being shot at... ;-)";
            resources.ApplyResources(this.pageDone, "pageDone");
            this.pageDone.Name = "pageDone";
            this.pageDone.Style = CristiPotlog.Controls.WizardPageStyle.Finish;
            this.pageDone.Title = "Done";
            // 
            // progressCreation
            // 
            resources.ApplyResources(this.progressCreation, "progressCreation");
            this.progressCreation.Name = "progressCreation";
            this.progressCreation.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // labelHiding
            // 
            resources.ApplyResources(this.labelHiding, "labelHiding");
            this.labelHiding.Name = "labelHiding";
            // 
            // checkPlaceMarkersRandomly
            // 
            resources.ApplyResources(this.checkPlaceMarkersRandomly, "checkPlaceMarkersRandomly");
            this.checkPlaceMarkersRandomly.Name = "checkPlaceMarkersRandomly";
            this.checkPlaceMarkersRandomly.UseVisualStyleBackColor = true;
            // 
            // labelMarkerColor
            // 
            resources.ApplyResources(this.labelMarkerColor, "labelMarkerColor");
            this.labelMarkerColor.Name = "labelMarkerColor";
            // 
            // picMarkerColor
            // 
            resources.ApplyResources(this.picMarkerColor, "picMarkerColor");
            this.picMarkerColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picMarkerColor.Cursor = System.Windows.Forms.Cursors.Cross;
            this.picMarkerColor.Name = "picMarkerColor";
            this.picMarkerColor.TabStop = false;
            this.picMarkerColor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.updateMarkerColor);
            this.picMarkerColor.MouseMove += new System.Windows.Forms.MouseEventHandler(this.updateMarkerColor);
            // 
            // checkCreateMarker
            // 
            resources.ApplyResources(this.checkCreateMarker, "checkCreateMarker");
            this.checkCreateMarker.Name = "checkCreateMarker";
            this.checkCreateMarker.UseVisualStyleBackColor = true;
            this.checkCreateMarker.CheckedChanged += new System.EventHandler(this.checkCreateMarker_CheckedChanged);
            // 
            // trackNumber
            // 
            resources.ApplyResources(this.trackNumber, "trackNumber");
            this.trackNumber.BackColor = System.Drawing.Color.White;
            this.trackNumber.Maximum = 26;
            this.trackNumber.Minimum = 1;
            this.trackNumber.Name = "trackNumber";
            this.trackNumber.TickFrequency = 5;
            this.trackNumber.Value = 1;
            this.trackNumber.ValueChanged += new System.EventHandler(this.numberChanged);
            // 
            // numNumber
            // 
            resources.ApplyResources(this.numNumber, "numNumber");
            this.numNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numNumber.Name = "numNumber";
            this.numNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numNumber.ValueChanged += new System.EventHandler(this.numberChanged);
            this.numNumber.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numNumber_KeyUp);
            // 
            // textName
            // 
            resources.ApplyResources(this.textName, "textName");
            this.textName.Name = "textName";
            // 
            // labelEnumerate
            // 
            resources.ApplyResources(this.labelEnumerate, "labelEnumerate");
            this.labelEnumerate.Name = "labelEnumerate";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pageSkills
            // 
            this.pageSkills.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.pageSkills.Controls.Add(this.buttonSkillRemoveMustHave);
            this.pageSkills.Controls.Add(this.comboSkillAddMustHave);
            this.pageSkills.Controls.Add(this.listSkillsPrepared);
            this.pageSkills.Controls.Add(this.listSkillsMustHave);
            this.pageSkills.Controls.Add(this.label11);
            this.pageSkills.Controls.Add(this.label12);
            this.pageSkills.Controls.Add(this.labelSkillsMustHaveCount);
            this.pageSkills.Description = "Depending on context and focus, the enemies have different skills. If all members of the group are expected to know something specific, it can be fixed here.";
            this.pageSkills.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.pageSkills, "pageSkills");
            this.pageSkills.Name = "pageSkills";
            this.pageSkills.Title = "Possible Skills";
            // 
            // buttonSkillRemoveMustHave
            // 
            this.buttonSkillRemoveMustHave.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.buttonSkillRemoveMustHave, "buttonSkillRemoveMustHave");
            this.buttonSkillRemoveMustHave.Name = "buttonSkillRemoveMustHave";
            this.buttonSkillRemoveMustHave.UseVisualStyleBackColor = false;
            this.buttonSkillRemoveMustHave.Click += new System.EventHandler(this.buttonSkillRemoveMustHave_Click);
            // 
            // comboSkillAddMustHave
            // 
            this.comboSkillAddMustHave.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.comboSkillAddMustHave, "comboSkillAddMustHave");
            this.comboSkillAddMustHave.ForeColor = System.Drawing.Color.Lime;
            this.comboSkillAddMustHave.FormattingEnabled = true;
            this.comboSkillAddMustHave.Name = "comboSkillAddMustHave";
            this.comboSkillAddMustHave.SelectedIndexChanged += new System.EventHandler(this.comboSkillAddMustHave_SelectedIndexChanged);
            // 
            // listSkillsPrepared
            // 
            this.listSkillsPrepared.BackColor = System.Drawing.Color.Black;
            this.listSkillsPrepared.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listSkillsPrepared.ForeColor = System.Drawing.Color.DarkGray;
            this.listSkillsPrepared.FormattingEnabled = true;
            resources.ApplyResources(this.listSkillsPrepared, "listSkillsPrepared");
            this.listSkillsPrepared.Name = "listSkillsPrepared";
            // 
            // listSkillsMustHave
            // 
            this.listSkillsMustHave.BackColor = System.Drawing.Color.Black;
            this.listSkillsMustHave.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listSkillsMustHave.ForeColor = System.Drawing.Color.Lime;
            this.listSkillsMustHave.FormattingEnabled = true;
            resources.ApplyResources(this.listSkillsMustHave, "listSkillsMustHave");
            this.listSkillsMustHave.Name = "listSkillsMustHave";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.BackColor = System.Drawing.Color.Black;
            this.label12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label12.ForeColor = System.Drawing.Color.DarkGray;
            this.label12.Name = "label12";
            // 
            // labelSkillsMustHaveCount
            // 
            resources.ApplyResources(this.labelSkillsMustHaveCount, "labelSkillsMustHaveCount");
            this.warningProvider.SetIconPadding(this.labelSkillsMustHaveCount, ((int)(resources.GetObject("labelSkillsMustHaveCount.IconPadding"))));
            this.labelSkillsMustHaveCount.Name = "labelSkillsMustHaveCount";
            // 
            // pageMagnitudes
            // 
            this.pageMagnitudes.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.pageMagnitudes.Controls.Add(this.label9);
            this.pageMagnitudes.Controls.Add(this.label5);
            this.pageMagnitudes.Controls.Add(this.labelSkillsRange);
            this.pageMagnitudes.Controls.Add(this.label8);
            this.pageMagnitudes.Controls.Add(this.trackSkillsVariance);
            this.pageMagnitudes.Controls.Add(this.trackSkillsMean);
            this.pageMagnitudes.Controls.Add(this.trackSkillsCount);
            this.pageMagnitudes.Controls.Add(this.numSkillsVariance);
            this.pageMagnitudes.Controls.Add(this.numSkillsMean);
            this.pageMagnitudes.Controls.Add(this.numSkillsCount);
            this.pageMagnitudes.Controls.Add(this.label10);
            this.pageMagnitudes.Controls.Add(this.labelAttrRange);
            this.pageMagnitudes.Controls.Add(this.label6);
            this.pageMagnitudes.Controls.Add(this.label4);
            this.pageMagnitudes.Controls.Add(this.trackAttrVariance);
            this.pageMagnitudes.Controls.Add(this.trackAttrMean);
            this.pageMagnitudes.Controls.Add(this.numAttrVariance);
            this.pageMagnitudes.Controls.Add(this.numAttrMean);
            this.pageMagnitudes.Controls.Add(this.label3);
            this.pageMagnitudes.Description = "What's the range for attributes and skills? The attributes are valid for humans and will be adjusted to other metatypes.";
            this.pageMagnitudes.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.pageMagnitudes, "pageMagnitudes");
            this.pageMagnitudes.Name = "pageMagnitudes";
            this.pageMagnitudes.Title = "Value Ranges";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // labelSkillsRange
            // 
            resources.ApplyResources(this.labelSkillsRange, "labelSkillsRange");
            this.labelSkillsRange.Name = "labelSkillsRange";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // trackSkillsVariance
            // 
            resources.ApplyResources(this.trackSkillsVariance, "trackSkillsVariance");
            this.trackSkillsVariance.BackColor = System.Drawing.Color.Black;
            this.trackSkillsVariance.LargeChange = 1;
            this.trackSkillsVariance.Maximum = 5;
            this.trackSkillsVariance.Name = "trackSkillsVariance";
            this.trackSkillsVariance.ValueChanged += new System.EventHandler(this.skillVarianceChanged);
            // 
            // trackSkillsMean
            // 
            resources.ApplyResources(this.trackSkillsMean, "trackSkillsMean");
            this.trackSkillsMean.BackColor = System.Drawing.Color.Black;
            this.trackSkillsMean.LargeChange = 1;
            this.trackSkillsMean.Maximum = 6;
            this.trackSkillsMean.Minimum = 1;
            this.trackSkillsMean.Name = "trackSkillsMean";
            this.trackSkillsMean.Value = 1;
            this.trackSkillsMean.ValueChanged += new System.EventHandler(this.skillMeanChanged);
            // 
            // trackSkillsCount
            // 
            resources.ApplyResources(this.trackSkillsCount, "trackSkillsCount");
            this.trackSkillsCount.BackColor = System.Drawing.Color.Black;
            this.trackSkillsCount.Maximum = 20;
            this.trackSkillsCount.Minimum = 1;
            this.trackSkillsCount.Name = "trackSkillsCount";
            this.trackSkillsCount.Value = 1;
            this.trackSkillsCount.ValueChanged += new System.EventHandler(this.skillCountChanged);
            // 
            // numSkillsVariance
            // 
            this.numSkillsVariance.BackColor = System.Drawing.Color.Black;
            this.numSkillsVariance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numSkillsVariance.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.numSkillsVariance, "numSkillsVariance");
            this.numSkillsVariance.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numSkillsVariance.Name = "numSkillsVariance";
            this.numSkillsVariance.ValueChanged += new System.EventHandler(this.skillVarianceChanged);
            this.numSkillsVariance.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numSkillsVariance_KeyUp);
            // 
            // numSkillsMean
            // 
            this.numSkillsMean.BackColor = System.Drawing.Color.Black;
            this.numSkillsMean.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numSkillsMean.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.numSkillsMean, "numSkillsMean");
            this.numSkillsMean.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numSkillsMean.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSkillsMean.Name = "numSkillsMean";
            this.numSkillsMean.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSkillsMean.ValueChanged += new System.EventHandler(this.skillMeanChanged);
            this.numSkillsMean.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numSkillsMean_KeyUp);
            // 
            // numSkillsCount
            // 
            this.numSkillsCount.BackColor = System.Drawing.Color.Black;
            this.numSkillsCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numSkillsCount.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.numSkillsCount, "numSkillsCount");
            this.numSkillsCount.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numSkillsCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSkillsCount.Name = "numSkillsCount";
            this.numSkillsCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSkillsCount.ValueChanged += new System.EventHandler(this.skillCountChanged);
            this.numSkillsCount.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numSkillsCount_KeyUp);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // labelAttrRange
            // 
            resources.ApplyResources(this.labelAttrRange, "labelAttrRange");
            this.labelAttrRange.Name = "labelAttrRange";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // trackAttrVariance
            // 
            resources.ApplyResources(this.trackAttrVariance, "trackAttrVariance");
            this.trackAttrVariance.BackColor = System.Drawing.Color.Black;
            this.trackAttrVariance.LargeChange = 1;
            this.trackAttrVariance.Maximum = 5;
            this.trackAttrVariance.Name = "trackAttrVariance";
            this.trackAttrVariance.ValueChanged += new System.EventHandler(this.attrVarChanged);
            // 
            // trackAttrMean
            // 
            resources.ApplyResources(this.trackAttrMean, "trackAttrMean");
            this.trackAttrMean.BackColor = System.Drawing.Color.Black;
            this.trackAttrMean.LargeChange = 1;
            this.trackAttrMean.Maximum = 6;
            this.trackAttrMean.Minimum = 1;
            this.trackAttrMean.Name = "trackAttrMean";
            this.trackAttrMean.Value = 1;
            this.trackAttrMean.ValueChanged += new System.EventHandler(this.attrMeanChanged);
            // 
            // numAttrVariance
            // 
            this.numAttrVariance.BackColor = System.Drawing.Color.Black;
            this.numAttrVariance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numAttrVariance.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.numAttrVariance, "numAttrVariance");
            this.numAttrVariance.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numAttrVariance.Name = "numAttrVariance";
            this.numAttrVariance.ValueChanged += new System.EventHandler(this.attrVarChanged);
            this.numAttrVariance.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numAttrVariance_KeyUp);
            // 
            // numAttrMean
            // 
            this.numAttrMean.BackColor = System.Drawing.Color.Black;
            this.numAttrMean.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numAttrMean.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.numAttrMean, "numAttrMean");
            this.numAttrMean.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numAttrMean.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numAttrMean.Name = "numAttrMean";
            this.numAttrMean.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numAttrMean.ValueChanged += new System.EventHandler(this.attrMeanChanged);
            this.numAttrMean.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numAttrMean_KeyUp);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // pageAdds
            // 
            this.pageAdds.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.pageAdds.Controls.Add(this.checkAddDriver);
            this.pageAdds.Controls.Add(this.checkAddTechnician);
            this.pageAdds.Controls.Add(this.checkAddMagician);
            this.pageAdds.Controls.Add(this.checkAddLeader);
            this.pageAdds.Description = "Organized groups usually have a few specialists. What's the deal here?";
            this.pageAdds.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.pageAdds, "pageAdds");
            this.pageAdds.Name = "pageAdds";
            this.pageAdds.Title = "Additional Members";
            // 
            // checkAddDriver
            // 
            resources.ApplyResources(this.checkAddDriver, "checkAddDriver");
            this.checkAddDriver.Name = "checkAddDriver";
            this.checkAddDriver.UseVisualStyleBackColor = true;
            // 
            // checkAddTechnician
            // 
            resources.ApplyResources(this.checkAddTechnician, "checkAddTechnician");
            this.checkAddTechnician.Name = "checkAddTechnician";
            this.checkAddTechnician.UseVisualStyleBackColor = true;
            // 
            // checkAddMagician
            // 
            resources.ApplyResources(this.checkAddMagician, "checkAddMagician");
            this.checkAddMagician.Name = "checkAddMagician";
            this.checkAddMagician.UseVisualStyleBackColor = true;
            // 
            // checkAddLeader
            // 
            resources.ApplyResources(this.checkAddLeader, "checkAddLeader");
            this.checkAddLeader.Name = "checkAddLeader";
            this.checkAddLeader.UseVisualStyleBackColor = true;
            // 
            // pageFocus
            // 
            this.pageFocus.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.pageFocus.Controls.Add(this.radioFocusAdept);
            this.pageFocus.Controls.Add(this.radioFocusMagician);
            this.pageFocus.Controls.Add(this.radioFocusRigger);
            this.pageFocus.Controls.Add(this.radioFocusHacker);
            this.pageFocus.Controls.Add(this.radioFocusRanged);
            this.pageFocus.Controls.Add(this.radioFocusMelee);
            this.pageFocus.Description = "What's the enemies' speciality, in which area can they pose a serious threat to the characters?";
            this.pageFocus.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.pageFocus, "pageFocus");
            this.pageFocus.Name = "pageFocus";
            this.pageFocus.Title = "Focus";
            // 
            // radioFocusAdept
            // 
            resources.ApplyResources(this.radioFocusAdept, "radioFocusAdept");
            this.radioFocusAdept.Name = "radioFocusAdept";
            this.radioFocusAdept.TabStop = true;
            this.radioFocusAdept.UseVisualStyleBackColor = true;
            // 
            // radioFocusMagician
            // 
            resources.ApplyResources(this.radioFocusMagician, "radioFocusMagician");
            this.radioFocusMagician.Name = "radioFocusMagician";
            this.radioFocusMagician.TabStop = true;
            this.radioFocusMagician.UseVisualStyleBackColor = true;
            // 
            // radioFocusRigger
            // 
            resources.ApplyResources(this.radioFocusRigger, "radioFocusRigger");
            this.radioFocusRigger.Name = "radioFocusRigger";
            this.radioFocusRigger.TabStop = true;
            this.radioFocusRigger.UseVisualStyleBackColor = true;
            // 
            // radioFocusHacker
            // 
            resources.ApplyResources(this.radioFocusHacker, "radioFocusHacker");
            this.radioFocusHacker.Name = "radioFocusHacker";
            this.radioFocusHacker.TabStop = true;
            this.radioFocusHacker.UseVisualStyleBackColor = true;
            // 
            // radioFocusRanged
            // 
            resources.ApplyResources(this.radioFocusRanged, "radioFocusRanged");
            this.radioFocusRanged.Name = "radioFocusRanged";
            this.radioFocusRanged.TabStop = true;
            this.radioFocusRanged.UseVisualStyleBackColor = true;
            // 
            // radioFocusMelee
            // 
            resources.ApplyResources(this.radioFocusMelee, "radioFocusMelee");
            this.radioFocusMelee.Name = "radioFocusMelee";
            this.radioFocusMelee.TabStop = true;
            this.radioFocusMelee.UseVisualStyleBackColor = true;
            // 
            // pageContext
            // 
            this.pageContext.BackgroundImage = global::Squad_Manager.Properties.Resources.bg_blurred;
            this.pageContext.Controls.Add(this.radioContextSwarm);
            this.pageContext.Controls.Add(this.radioContextMischief);
            this.pageContext.Controls.Add(this.radioContextMagic);
            this.pageContext.Controls.Add(this.radioContextCritter);
            this.pageContext.Controls.Add(this.radioContextMatrix);
            this.pageContext.Controls.Add(this.radioContextSecurity);
            this.pageContext.Controls.Add(this.radioContextCriminal);
            this.pageContext.Description = "What's the background of the enemies? (Several options are not yet available but will be unlocked with future updates.)";
            this.pageContext.ForeColor = System.Drawing.Color.Lime;
            resources.ApplyResources(this.pageContext, "pageContext");
            this.pageContext.Name = "pageContext";
            this.pageContext.Title = "Context";
            // 
            // radioContextSwarm
            // 
            resources.ApplyResources(this.radioContextSwarm, "radioContextSwarm");
            this.radioContextSwarm.Name = "radioContextSwarm";
            this.radioContextSwarm.TabStop = true;
            this.radioContextSwarm.UseVisualStyleBackColor = true;
            // 
            // radioContextMischief
            // 
            resources.ApplyResources(this.radioContextMischief, "radioContextMischief");
            this.radioContextMischief.Name = "radioContextMischief";
            this.radioContextMischief.TabStop = true;
            this.radioContextMischief.UseVisualStyleBackColor = true;
            // 
            // radioContextMagic
            // 
            resources.ApplyResources(this.radioContextMagic, "radioContextMagic");
            this.radioContextMagic.Name = "radioContextMagic";
            this.radioContextMagic.TabStop = true;
            this.radioContextMagic.UseVisualStyleBackColor = true;
            // 
            // radioContextCritter
            // 
            resources.ApplyResources(this.radioContextCritter, "radioContextCritter");
            this.radioContextCritter.Name = "radioContextCritter";
            this.radioContextCritter.TabStop = true;
            this.radioContextCritter.UseVisualStyleBackColor = true;
            // 
            // radioContextMatrix
            // 
            resources.ApplyResources(this.radioContextMatrix, "radioContextMatrix");
            this.radioContextMatrix.Name = "radioContextMatrix";
            this.radioContextMatrix.TabStop = true;
            this.radioContextMatrix.UseVisualStyleBackColor = true;
            // 
            // radioContextSecurity
            // 
            resources.ApplyResources(this.radioContextSecurity, "radioContextSecurity");
            this.radioContextSecurity.Name = "radioContextSecurity";
            this.radioContextSecurity.TabStop = true;
            this.radioContextSecurity.UseVisualStyleBackColor = true;
            // 
            // radioContextCriminal
            // 
            resources.ApplyResources(this.radioContextCriminal, "radioContextCriminal");
            this.radioContextCriminal.Name = "radioContextCriminal";
            this.radioContextCriminal.TabStop = true;
            this.radioContextCriminal.UseVisualStyleBackColor = true;
            // 
            // threadCreateActors
            // 
            this.threadCreateActors.WorkerReportsProgress = true;
            this.threadCreateActors.DoWork += new System.ComponentModel.DoWorkEventHandler(this.threadCreateActors_DoWork);
            this.threadCreateActors.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.threadCreateActors_ProgressChanged);
            this.threadCreateActors.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.threadCreateActors_RunWorkerCompleted);
            // 
            // warningProvider
            // 
            this.warningProvider.ContainerControl = this;
            resources.ApplyResources(this.warningProvider, "warningProvider");
            // 
            // NewActorWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.daWizard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewActorWizard";
            this.Activated += new System.EventHandler(this.NewActorWizard_Activated);
            this.Deactivate += new System.EventHandler(this.NewActorWizard_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewActorWizard_FormClosing);
            this.Shown += new System.EventHandler(this.NewActorWizard_Shown);
            this.daWizard.ResumeLayout(false);
            this.pageWelcome.ResumeLayout(false);
            this.pageWelcome.PerformLayout();
            this.pageRating.ResumeLayout(false);
            this.pageRating.PerformLayout();
            this.pageDone.ResumeLayout(false);
            this.pageDone.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMarkerColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNumber)).EndInit();
            this.pageSkills.ResumeLayout(false);
            this.pageMagnitudes.ResumeLayout(false);
            this.pageMagnitudes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackSkillsVariance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSkillsMean)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSkillsCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSkillsVariance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSkillsMean)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSkillsCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackAttrVariance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackAttrMean)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAttrVariance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAttrMean)).EndInit();
            this.pageAdds.ResumeLayout(false);
            this.pageAdds.PerformLayout();
            this.pageFocus.ResumeLayout(false);
            this.pageFocus.PerformLayout();
            this.pageContext.ResumeLayout(false);
            this.pageContext.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private CristiPotlog.Controls.Wizard daWizard;
        private CristiPotlog.Controls.WizardPage pageWelcome;
        private CristiPotlog.Controls.WizardPage pageDone;
        private System.Windows.Forms.TrackBar trackNumber;
        private System.Windows.Forms.NumericUpDown numNumber;
        private System.Windows.Forms.TextBox textName;
        private System.Windows.Forms.Label labelEnumerate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private CristiPotlog.Controls.WizardPage pageSkills;
        private CristiPotlog.Controls.WizardPage pageMagnitudes;
        private CristiPotlog.Controls.WizardPage pageAdds;
        private CristiPotlog.Controls.WizardPage pageFocus;
        private CristiPotlog.Controls.WizardPage pageContext;
        private CristiPotlog.Controls.WizardPage pageRating;
        private System.Windows.Forms.CheckBox checkSkipFirstPage;
        private System.Windows.Forms.RadioButton radioRatingBystander;
        private System.Windows.Forms.RadioButton radioRating6;
        private System.Windows.Forms.RadioButton radioRating5;
        private System.Windows.Forms.RadioButton radioRating4;
        private System.Windows.Forms.RadioButton radioRating3;
        private System.Windows.Forms.RadioButton radioRating2;
        private System.Windows.Forms.RadioButton radioRating1;
        private System.Windows.Forms.RadioButton radioRating0;
        private System.Windows.Forms.RadioButton radioContextMagic;
        private System.Windows.Forms.RadioButton radioContextMatrix;
        private System.Windows.Forms.RadioButton radioContextSecurity;
        private System.Windows.Forms.RadioButton radioContextCriminal;
        private System.Windows.Forms.RadioButton radioFocusAdept;
        private System.Windows.Forms.RadioButton radioFocusMagician;
        private System.Windows.Forms.RadioButton radioFocusRigger;
        private System.Windows.Forms.RadioButton radioFocusHacker;
        private System.Windows.Forms.RadioButton radioFocusRanged;
        private System.Windows.Forms.RadioButton radioFocusMelee;
        private System.Windows.Forms.CheckBox checkAddDriver;
        private System.Windows.Forms.CheckBox checkAddTechnician;
        private System.Windows.Forms.CheckBox checkAddMagician;
        private System.Windows.Forms.CheckBox checkAddLeader;
        private System.Windows.Forms.Label labelAttrRange;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TrackBar trackAttrVariance;
        private System.Windows.Forms.TrackBar trackAttrMean;
        private System.Windows.Forms.NumericUpDown numAttrVariance;
        private System.Windows.Forms.NumericUpDown numAttrMean;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioRatingPrimeRunner;
        private System.Windows.Forms.RadioButton radioContextSwarm;
        private System.Windows.Forms.RadioButton radioContextMischief;
        private System.Windows.Forms.RadioButton radioContextCritter;
        private System.Windows.Forms.CheckBox checkPlaceMarkersRandomly;
        private System.Windows.Forms.Label labelMarkerColor;
        private System.Windows.Forms.PictureBox picMarkerColor;
        private System.Windows.Forms.CheckBox checkCreateMarker;
        private System.Windows.Forms.ProgressBar progressCreation;
        private System.ComponentModel.BackgroundWorker threadCreateActors;
        private System.Windows.Forms.Label labelHiding;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label labelSkillsRange;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TrackBar trackSkillsVariance;
        private System.Windows.Forms.TrackBar trackSkillsMean;
        private System.Windows.Forms.TrackBar trackSkillsCount;
        private System.Windows.Forms.NumericUpDown numSkillsVariance;
        private System.Windows.Forms.NumericUpDown numSkillsMean;
        private System.Windows.Forms.NumericUpDown numSkillsCount;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button buttonSkillRemoveMustHave;
        private System.Windows.Forms.ComboBox comboSkillAddMustHave;
        private System.Windows.Forms.ListBox listSkillsPrepared;
        private System.Windows.Forms.ListBox listSkillsMustHave;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label labelSkillsMustHaveCount;
        private System.Windows.Forms.ErrorProvider warningProvider;
    }
}
