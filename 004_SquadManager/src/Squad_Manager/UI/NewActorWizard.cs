/*
 * Runs a multi-page wizard that gathers settings for a group of generated characters into an
 * NpcGeneratorData object, then builds the characters on a BackgroundWorker. Each settings page
 * has two sync methods: BeforeSwitchPages copies the page being left into dataset and may jump
 * past pages that would offer no choices, and AfterSwitchPages fills the page being entered from
 * dataset. Back moves follow pageHistory, a stack of page indices pushed on every forward move.
 * Finish blocks the first close and starts threadCreateActors from FormClosing, and the form only
 * closes once the worker completes. The built managers, marker options and specialist flags are
 * then read through the public properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Squad_Manager.General;
using Squad_Manager.Actors;
using Squad_Manager.Properties;
using System.Threading;
using Squad_Manager.Technical;
using CristiPotlog.Controls;

namespace Squad_Manager.UI
{
    public partial class NewActorWizard : Form
    {
        /// <summary>
        /// Group size the worker builds, starting at 1. Only numberChanged writes it, so the value
        /// set on the Done page reaches it through that handler.
        /// </summary>
        private int number = 1;
        /// <summary>
        /// Shared random source for the starting marker hue, the suggested name pick and the
        /// suggested group size.
        /// </summary>
        private RandomGenerator rand;
        /// <summary>
        /// Holds every choice made in the wizard: the sync methods and changed handlers write into
        /// it, and the worker hands it to NpcGenerator. It stays null until the constructor assigns
        /// it after InitializeComponent.
        /// </summary>
        private NpcGeneratorData dataset;
        /// <summary>
        /// Hue in the range 0 to 360 for the marker colour. The worker gives each character its own
        /// colour by varying only the lightness at this hue.
        /// </summary>
        private int markerColorHue;
        /// <summary>
        /// Null until DoWork starts. FormClosing uses that null so the worker is started only once.
        /// </summary>
        private List<CharManager> generatedChars;
        /// <summary>
        /// One reentry guard shared by every number and track bar handler. While one handler writes
        /// back to its controls, the changed events those writes raise return at once.
        /// </summary>
        private bool ignoreChanges = false;

        /// <summary>
        /// Indices of pages left by forward moves, popped on Back so Back returns to the page
        /// actually visited even when a forward move skipped pages. Example: a jump from Rating
        /// straight to Done pushes the Rating index, so Back from Done lands on Rating.
        /// </summary>
        private Stack<int> pageHistory;

        /// <summary>
        /// False from Finish until the worker completes; during that time FormClosing cancels every
        /// close attempt.
        /// </summary>
        private bool allowClosing = true;

        public NewActorWizard()
        {
            InitializeComponent();
            translatePages();

            // The designer text of these labels is a format template that later code overwrites
            // with String.Format results, so the template is kept in Tag for reuse. The combo's
            // Tag keeps its placeholder text, which is restored after each pick.
            labelAttrRange.Tag = labelAttrRange.Text;
            labelSkillsRange.Tag = labelSkillsRange.Text;
            labelSkillsMustHaveCount.Tag = labelSkillsMustHaveCount.Text;
            comboSkillAddMustHave.Tag = comboSkillAddMustHave.Text;

            // Offers the skills whose Source rulebook is active. Each group's members follow the
            // group itself and get no rulebook check of their own.
            for (int i = 0; i < Skill.AllSkills.Count; i++)
            {
                Skill skill = Skill.AllSkills[i];
                if (Options.isRulebookActive(skill.Source))
                {
                    comboSkillAddMustHave.Items.Add(skill);
                    if (skill.isGroup())
                        for (int j = 0; j < skill.Group.Count; j++)
                        {
                            Skill subSkill = skill.Group[j];
                            comboSkillAddMustHave.Items.Add(subSkill);
                        }
                }
            }
            // dataset must exist before the sync calls below, which load its starting values into
            // the pages.
            rand = new RandomGenerator();
            dataset = new NpcGeneratorData();
            syncRatingToDisplay();
            syncContextToDisplay();
            syncFocusToDisplay();
            syncAddsToDisplay();
            syncMagnitudesToDisplay();
            syncSkillsToDisplay();

            // Random starting hue, shown at lightness 50 and saturation 100 in the colour box.
            markerColorHue = rand.UniformInt(0, 360);
            picMarkerColor.BackColor = ApiInterface.colorHlsToRgb(markerColorHue, 50, 100);

            // Created last, so BeforeSwitchPages ignores any page switch raised before this point.
            pageHistory = new Stack<int>();
        }

        /// <summary>
        /// Sets page titles and descriptions from the Messages resources; the welcome page gets
        /// only a title.
        /// </summary>
        private void translatePages()
        {
            pageWelcome.Title = Messages.NpcGenerator_WelcomeTitle;

            pageRating.Title = Messages.NpcGenerator_RatingTitle;
            pageRating.Description = Messages.NpcGenerator_RatingText;
            pageContext.Title = Messages.NpcGenerator_ContextTitle;
            pageContext.Description = Messages.NpcGenerator_ContextText;
            pageFocus.Title = Messages.NpcGenerator_FocusTitle;
            pageFocus.Description = Messages.NpcGenerator_FocusText;
            pageAdds.Title = Messages.NpcGenerator_AddsTitle;
            pageAdds.Description = Messages.NpcGenerator_AddsText;
            pageMagnitudes.Title = Messages.NpcGenerator_MagnitudesTitle;
            pageMagnitudes.Description = Messages.NpcGenerator_MagnitudesText;
            pageSkills.Title = Messages.NpcGenerator_SkillsTitle;
            pageSkills.Description = Messages.NpcGenerator_SkillsText;

            pageDone.Title = Messages.NpcGenerator_DoneTitle;
            pageDone.Description = Messages.NpcGenerator_DoneText;
        }

        #region Toplevel Events

        /// <summary>
        /// When the welcome page is skipped, its index is pushed so that Back from the Rating page
        /// can still return to it.
        /// </summary>
        private void NewActorWizard_Shown(object sender, EventArgs e)
        {
            if (SkipFirstPage)
            {
                daWizard.SelectedPage = pageRating;
                pageHistory.Push(daWizard.Pages.IndexOf(pageWelcome));
            }
        }

        /// <summary>
        /// Kept in the checkbox itself, so a value set before the form is shown is the one the
        /// Shown handler reads.
        /// </summary>
        public bool SkipFirstPage
        {
            get
            {
                return checkSkipFirstPage.Checked;
            }
            set
            {
                checkSkipFirstPage.Checked = value;
            }
        }

        public bool CreateMarkers
        {
            get
            {
                return checkCreateMarker.Checked;
            }
        }

        public bool PlaceMarkersRandomly
        {
            get
            {
                return checkPlaceMarkersRandomly.Checked;
            }
        }

        /// <summary>
        /// Null until the worker has run. The list holds the leader, magician, technician and
        /// driver first, each only if chosen, then the regular characters.
        /// </summary>
        public List<CharManager> GeneratedCharacters
        {
            get
            {
                return generatedChars;
            }
        }

        /// <summary>
        /// Each specialist flag is read from dataset as syncAddsToData last wrote it.
        /// </summary>
        public bool HasLeader
        {
            get
            {
                return dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Leader);
            }
        }

        public bool HasMagician
        {
            get
            {
                return dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Magician);
            }
        }

        public bool HasTechnician
        {
            get
            {
                return dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Technician);
            }
        }

        public bool HasDriver
        {
            get
            {
                return dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Driver);
            }
        }

        #endregion

        #region NPC Data Management (Common)

        /// <summary>
        /// Decides where a page move really goes. A backward move ignores the requested index and
        /// pops the last visited page. A forward move records the page being left, saves that
        /// page's controls into dataset, and may jump past pages whose choices would be empty.
        /// </summary>
        private void BeforeSwitchPages(object sender, Wizard.BeforeSwitchPagesEventArgs e)
        {
            // Called on the whole form before any control is read, so the sync methods below read
            // the values that stand after this call.
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            if (pageHistory == null)
                return;

            // Any move to a lower index counts as Back, whatever index the wizard asked for.
            if (e.NewIndex < e.OldIndex)
            {
                e.NewIndex = pageHistory.Pop();
            }
            else
            {
                pageHistory.Push(e.OldIndex);

                // Recorded before the skip rules because they can overwrite NewIndex. A move aimed
                // at the Done page, such as a Finish, must stay aimed there.
                bool finished = false;
                if (e.NewIndex == daWizard.Pages.IndexOf(pageDone))
                    finished = true;

                // The page being left is looked up by its old index, and only that page is synced
                // to dataset.
                WizardPage pageLeft = daWizard.Pages[e.OldIndex];
                if (pageLeft == pageRating)
                {
                    syncRatingToData();
                    // With no contexts to pick, the rating chooses the next page: 8 goes to the
                    // Focus page, 7 goes straight to Done, and any other rating keeps the
                    // requested page.
                    if (dataset.allowedContexts() == null || dataset.allowedContexts().Count == 0)
                        if (dataset.Rating == 8)
                            e.NewIndex = daWizard.Pages.IndexOf(pageFocus);
                        else if (dataset.Rating == 7)
                            e.NewIndex = daWizard.Pages.IndexOf(pageDone);
                }
                else if (pageLeft == pageContext)
                {
                    syncContextToData();
                    // No focuses for the chosen context skips the Focus page and goes to Adds.
                    if (dataset.allowedFocuses() == null || dataset.allowedFocuses().Count == 0)
                        e.NewIndex = daWizard.Pages.IndexOf(pageAdds);
                }
                else if (pageLeft == pageFocus)
                {
                    syncFocusToData();
                    // No additionals for the chosen focus skips Adds and goes to Magnitudes.
                    if (dataset.allowedAdds() == null || dataset.allowedAdds().Count == 0)
                        e.NewIndex = daWizard.Pages.IndexOf(pageMagnitudes);
                }
                else if (pageLeft == pageAdds)
                    syncAddsToData();
                else if (pageLeft == pageMagnitudes)
                    syncMagnitudesToData();
                else if (pageLeft == pageSkills)
                    syncSkillsToData();

                // Example: leaving Focus with no additionals set NewIndex to Magnitudes, but a
                // move that was aimed at Done is set back to Done here.
                if (finished)
                    e.NewIndex = daWizard.Pages.IndexOf(pageDone);
            }
        }

        /// <summary>
        /// Fills the entering page from dataset, proposes a name and group size on the Done page,
        /// then sets the wizard buttons.
        /// </summary>
        private void AfterSwitchPages(object sender, Wizard.AfterSwitchPagesEventArgs e)
        {
            // dataset is assigned after InitializeComponent, so a switch raised before that
            // assignment is ignored.
            if (dataset == null)
                return;

            // This local shadows the pageFocus field, which is why the Focus page below is written
            // as this.pageFocus.
            WizardPage pageFocus = daWizard.Pages[e.NewIndex];
            if (pageFocus == pageRating)
                syncRatingToDisplay();
            else if (pageFocus == pageContext)
                syncContextToDisplay();
            else if (pageFocus == this.pageFocus)
                syncFocusToDisplay();
            else if (pageFocus == pageAdds)
                syncAddsToDisplay();
            else if (pageFocus == pageMagnitudes)
                syncMagnitudesToDisplay();
            else if (pageFocus == pageSkills)
                syncSkillsToDisplay();
            else if (pageFocus == pageDone)
            {
                // Picks one suggested name at random. UniformInt is used here with an exclusive
                // upper bound, so the index stays below Count. With no suggestions the name is
                // left empty.
                List<string> nameSuggestions = dataset.suggestedNames();
                if (nameSuggestions != null && nameSuggestions.Count > 0)
                    textName.Text = nameSuggestions[rand.UniformInt(0, nameSuggestions.Count)];
                else
                    textName.Text = "";
                int minSize, maxSize;
                dataset.suggestedGroupSizes(out minSize, out maxSize);
                // Example: minSize 3 and maxSize 5 call UniformInt(3, 6) and give 3, 4 or 5, so
                // maxSize itself can be chosen.
                numNumber.Value = rand.UniformInt(minSize, maxSize + 1);
            }

            // Back is offered only while the history has an entry to pop.
            daWizard.BackEnabled = (pageHistory.Count > 0);
            daWizard.NextEnabled = true;
            daWizard.FinishEnabled = true;
            daWizard.CancelEnabled = true;

            // Finish is turned off on index 0, and Next is turned off on index 7.
            if (e.NewIndex == 0)
                daWizard.FinishEnabled = false;
            else if (e.NewIndex == 7)
                daWizard.NextEnabled = false;
        }

        /// <summary>
        /// allowClosing is set so FormClosing lets this close through without starting the worker.
        /// </summary>
        private void Cancel(object sender, CancelEventArgs e)
        {
            allowClosing = true;
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// With allowClosing false, the close that a modal dialog starts when DialogResult is set
        /// is cancelled in FormClosing, which starts the worker instead. The form actually closes
        /// in RunWorkerCompleted.
        /// </summary>
        private void Finish(object sender, EventArgs e)
        {
            ImageViewer.NumericUpDownHelper.acceptTypedValues(this);
            allowClosing = false;
            hideInterface();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shows the progress bar and its label and turns off every wizard button, so no page move
        /// or cancel can happen while characters are built.
        /// </summary>
        private void hideInterface()
        {
            labelHiding.Width = progressCreation.Width;
            labelHiding.Visible = true;
            progressCreation.Visible = true;
            daWizard.BackEnabled = false;
            daWizard.NextEnabled = false;
            daWizard.FinishEnabled = false;
            daWizard.CancelEnabled = false;
        }

        #endregion

        #region NPC Data Management (Stats)

        /// <summary>
        /// Form1 text input is blocked while this wizard is the active window and released when it
        /// loses activation.
        /// </summary>
        private void NewActorWizard_Activated(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(true);
        }

        private void NewActorWizard_Deactivate(object sender, EventArgs e)
        {
            Form1.getInstance().blockTextInput(false);
        }

        /// <summary>
        /// Ratings 0 to 6 map to the numbered buttons, and 7 and 8 map to the two named buttons.
        /// Any other value checks radioRating0.
        /// </summary>
        private void syncRatingToDisplay()
        {
            switch (dataset.Rating)
            {
                case 1:
                    radioRating1.Checked = true;
                    break;
                case 2:
                    radioRating2.Checked = true;
                    break;
                case 3:
                    radioRating3.Checked = true;
                    break;
                case 4:
                    radioRating4.Checked = true;
                    break;
                case 5:
                    radioRating5.Checked = true;
                    break;
                case 6:
                    radioRating6.Checked = true;
                    break;
                case 7:
                    radioRatingBystander.Checked = true;
                    break;
                case 8:
                    radioRatingPrimeRunner.Checked = true;
                    break;
                default:
                    radioRating0.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Enables only the contexts dataset allows, then checks the stored context, falling back
        /// to Criminal for any other value. With no allowed contexts the page keeps its previous
        /// state.
        /// </summary>
        private void syncContextToDisplay()
        {
            List<NpcGeneratorData.ContextType> availableContexts = dataset.allowedContexts();
            if (availableContexts == null || availableContexts.Count == 0)
                return;
            radioContextCriminal.Enabled = availableContexts.Contains(NpcGeneratorData.ContextType.Criminal);
            radioContextSecurity.Enabled = availableContexts.Contains(NpcGeneratorData.ContextType.Security);
            radioContextMatrix.Enabled = availableContexts.Contains(NpcGeneratorData.ContextType.Matrix);
            radioContextMagic.Enabled = availableContexts.Contains(NpcGeneratorData.ContextType.Magic);
            radioContextCritter.Enabled = availableContexts.Contains(NpcGeneratorData.ContextType.Critter);
            radioContextMischief.Enabled = availableContexts.Contains(NpcGeneratorData.ContextType.Mischief);
            radioContextSwarm.Enabled = availableContexts.Contains(NpcGeneratorData.ContextType.Swarm);
            switch (dataset.Context)
            {
                case NpcGeneratorData.ContextType.Security:
                    radioContextSecurity.Checked = true;
                    break;
                case NpcGeneratorData.ContextType.Matrix:
                    radioContextMatrix.Checked = true;
                    break;
                case NpcGeneratorData.ContextType.Magic:
                    radioContextMagic.Checked = true;
                    break;
                case NpcGeneratorData.ContextType.Critter:
                    radioContextCritter.Checked = true;
                    break;
                case NpcGeneratorData.ContextType.Mischief:
                    radioContextMischief.Checked = true;
                    break;
                case NpcGeneratorData.ContextType.Swarm:
                    radioContextSwarm.Checked = true;
                    break;
                case NpcGeneratorData.ContextType.Criminal:
                default:
                    radioContextCriminal.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Enables only the focuses dataset allows, then checks the stored focus, falling back to
        /// Melee for any other value. With no allowed focuses the page keeps its previous state.
        /// </summary>
        private void syncFocusToDisplay()
        {
            List<NpcGeneratorData.FocusType> availableFocuses = dataset.allowedFocuses();
            if (availableFocuses == null || availableFocuses.Count == 0)
                return;
            this.radioFocusMelee.Enabled = availableFocuses.Contains(NpcGeneratorData.FocusType.Melee);
            this.radioFocusRanged.Enabled = availableFocuses.Contains(NpcGeneratorData.FocusType.Ranged);
            this.radioFocusHacker.Enabled = availableFocuses.Contains(NpcGeneratorData.FocusType.Hacker);
            this.radioFocusRigger.Enabled = availableFocuses.Contains(NpcGeneratorData.FocusType.Rigger);
            this.radioFocusMagician.Enabled = availableFocuses.Contains(NpcGeneratorData.FocusType.Magician);
            this.radioFocusAdept.Enabled = availableFocuses.Contains(NpcGeneratorData.FocusType.Adept);
            switch (dataset.Focus)
            {
                case NpcGeneratorData.FocusType.Ranged:
                    this.radioFocusRanged.Checked = true;
                    break;
                case NpcGeneratorData.FocusType.Hacker:
                    this.radioFocusHacker.Checked = true;
                    break;
                case NpcGeneratorData.FocusType.Rigger:
                    this.radioFocusRigger.Checked = true;
                    break;
                case NpcGeneratorData.FocusType.Magician:
                    this.radioFocusMagician.Checked = true;
                    break;
                case NpcGeneratorData.FocusType.Adept:
                    this.radioFocusAdept.Checked = true;
                    break;
                case NpcGeneratorData.FocusType.Melee:
                default:
                    this.radioFocusMelee.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Enables each additional that dataset allows and ticks each one whose flag is set in
        /// Additionals. With none allowed, the boxes keep their previous state.
        /// </summary>
        private void syncAddsToDisplay()
        {
            List<NpcGeneratorData.AdditionalsType> availableAdds = dataset.allowedAdds();
            if (availableAdds == null || availableAdds.Count == 0)
                return;
            this.checkAddLeader.Enabled = availableAdds.Contains(NpcGeneratorData.AdditionalsType.Leader);
            this.checkAddDriver.Enabled = availableAdds.Contains(NpcGeneratorData.AdditionalsType.Driver);
            this.checkAddMagician.Enabled = availableAdds.Contains(NpcGeneratorData.AdditionalsType.Magician);
            this.checkAddTechnician.Enabled = availableAdds.Contains(NpcGeneratorData.AdditionalsType.Technician);
            this.checkAddLeader.Checked = dataset.Additionals.HasFlag(NpcGeneratorData.AdditionalsType.Leader);
            this.checkAddDriver.Checked = dataset.Additionals.HasFlag(NpcGeneratorData.AdditionalsType.Driver);
            this.checkAddMagician.Checked = dataset.Additionals.HasFlag(NpcGeneratorData.AdditionalsType.Magician);
            this.checkAddTechnician.Checked = dataset.Additionals.HasFlag(NpcGeneratorData.AdditionalsType.Technician);
        }

        /// <summary>
        /// Each range label shows mean minus and plus variance, clipped to 1 to 6. Example: mean 2
        /// and variance 3 show 1 to 5.
        /// </summary>
        private void syncMagnitudesToDisplay()
        {
            this.numAttrMean.Value = dataset.AttributeMean;
            this.numAttrVariance.Value = dataset.AttributeVariance;
            int mean = dataset.AttributeMean, variance = dataset.AttributeVariance;
            this.labelAttrRange.Text = String.Format((string)labelAttrRange.Tag, Math.Max(1, mean - variance), Math.Min(6, mean + variance));
            this.numSkillsCount.Value = dataset.SkillCount;
            this.numSkillsMean.Value = dataset.SkillMean;
            this.numSkillsVariance.Value = dataset.SkillVariance;
            mean = dataset.SkillMean;
            variance = dataset.SkillVariance;
            this.labelSkillsRange.Text = String.Format((string)labelSkillsRange.Tag, Math.Max(1, mean - variance), Math.Min(6, mean + variance));
        }

        /// <summary>
        /// Rebuilds both lists from dataset, resets the combo to its placeholder text, then
        /// refreshes the count label.
        /// </summary>
        private void syncSkillsToDisplay()
        {
            List<string> possibleSkills = dataset.possibleSkills();
            this.listSkillsPrepared.Items.Clear();
            this.listSkillsPrepared.Items.AddRange(possibleSkills.ToArray());
            this.listSkillsMustHave.Items.Clear();
            this.listSkillsMustHave.Items.AddRange(dataset.MustHaveSkills.ToArray());
            this.comboSkillAddMustHave.SelectedItem = null;
            // The placeholder comes back from Tag because picking an item replaces the combo text.
            this.comboSkillAddMustHave.Text = (string)this.comboSkillAddMustHave.Tag;
            displayRemainingMustHaveSkills();
        }

        /// <summary>
        /// Shows the number of must-have skills against SkillCount and sets a warning when there
        /// are more must-have skills than skills to give. Example: 4 must-have skills with
        /// SkillCount 3 set the warning; otherwise an empty message is set.
        /// </summary>
        private void displayRemainingMustHaveSkills()
        {
            int counter = this.listSkillsMustHave.Items.Count;
            int total = dataset.SkillCount;
            this.labelSkillsMustHaveCount.Text = String.Format((string)this.labelSkillsMustHaveCount.Tag, counter, total);
            if (counter > total)
                warningProvider.SetError(this.labelSkillsMustHaveCount, Messages.NpcGenerator_MoreSkillsThanAvailable);
            else
                warningProvider.SetError(this.labelSkillsMustHaveCount, "");
        }

        /// <summary>
        /// If no button is checked, Rating keeps its previous value.
        /// </summary>
        private void syncRatingToData()
        {
            if (this.radioRating0.Checked)
                dataset.Rating = 0;
            else if (this.radioRating1.Checked)
                dataset.Rating = 1;
            else if (this.radioRating2.Checked)
                dataset.Rating = 2;
            else if (this.radioRating3.Checked)
                dataset.Rating = 3;
            else if (this.radioRating4.Checked)
                dataset.Rating = 4;
            else if (this.radioRating5.Checked)
                dataset.Rating = 5;
            else if (this.radioRating6.Checked)
                dataset.Rating = 6;
            else if (this.radioRatingBystander.Checked)
                dataset.Rating = 7;
            else if (this.radioRatingPrimeRunner.Checked)
                dataset.Rating = 8;
        }

        /// <summary>
        /// If no button is checked, Context keeps its previous value.
        /// </summary>
        private void syncContextToData()
        {
            if (this.radioContextCriminal.Checked)
                dataset.Context = NpcGeneratorData.ContextType.Criminal;
            else if (this.radioContextSecurity.Checked)
                dataset.Context = NpcGeneratorData.ContextType.Security;
            else if (this.radioContextMatrix.Checked)
                dataset.Context = NpcGeneratorData.ContextType.Matrix;
            else if (this.radioContextMagic.Checked)
                dataset.Context = NpcGeneratorData.ContextType.Magic;
            else if (this.radioContextCritter.Checked)
                dataset.Context = NpcGeneratorData.ContextType.Critter;
            else if (this.radioContextMischief.Checked)
                dataset.Context = NpcGeneratorData.ContextType.Mischief;
            else if (this.radioContextSwarm.Checked)
                dataset.Context = NpcGeneratorData.ContextType.Swarm;
        }

        /// <summary>
        /// If no button is checked, Focus keeps its previous value.
        /// </summary>
        private void syncFocusToData()
        {
            if (this.radioFocusMelee.Checked)
                dataset.Focus = NpcGeneratorData.FocusType.Melee;
            else if (this.radioFocusRanged.Checked)
                dataset.Focus = NpcGeneratorData.FocusType.Ranged;
            else if (this.radioFocusHacker.Checked)
                dataset.Focus = NpcGeneratorData.FocusType.Hacker;
            else if (this.radioFocusRigger.Checked)
                dataset.Focus = NpcGeneratorData.FocusType.Rigger;
            else if (this.radioFocusMagician.Checked)
                dataset.Focus = NpcGeneratorData.FocusType.Magician;
            else if (this.radioFocusAdept.Checked)
                dataset.Focus = NpcGeneratorData.FocusType.Adept;
        }

        /// <summary>
        /// Sets or clears each of the four bits separately, so any other bits already in
        /// Additionals are kept.
        /// </summary>
        private void syncAddsToData()
        {
            if (this.checkAddLeader.Checked)
                dataset.Additionals |= NpcGeneratorData.AdditionalsType.Leader;
            else
                dataset.Additionals &= ~NpcGeneratorData.AdditionalsType.Leader;
            if (this.checkAddMagician.Checked)
                dataset.Additionals |= NpcGeneratorData.AdditionalsType.Magician;
            else
                dataset.Additionals &= ~NpcGeneratorData.AdditionalsType.Magician;
            if (this.checkAddTechnician.Checked)
                dataset.Additionals |= NpcGeneratorData.AdditionalsType.Technician;
            else
                dataset.Additionals &= ~NpcGeneratorData.AdditionalsType.Technician;
            if (this.checkAddDriver.Checked)
                dataset.Additionals |= NpcGeneratorData.AdditionalsType.Driver;
            else
                dataset.Additionals &= ~NpcGeneratorData.AdditionalsType.Driver;
        }

        private void syncMagnitudesToData()
        {
            // Done automatically through event handlers
        }

        /// <summary>
        /// Replaces the list in dataset with the list box contents, so removals made on the page
        /// also take effect.
        /// </summary>
        private void syncSkillsToData()
        {
            dataset.ClearMustHaveSkills();
            foreach (Skill skill in this.listSkillsMustHave.Items)
            {
                dataset.AddMustHaveSkill(skill);
            }
        }

        #endregion

        #region Event Handlers (Number)

        /// <summary>
        /// Serves both the numeric box and the track bar. The sender's value goes into number, then
        /// both controls are set from number. Writing them raises this handler again, and the guard
        /// stops that.
        /// </summary>
        private void numberChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;
            ignoreChanges = true;
            if (sender == numNumber)
                number = Convert.ToInt32(numNumber.Value);
            else if (sender == trackNumber)
                number = trackNumber.Value;

            numNumber.Value = number;
            // A track bar value can't go above its Maximum, so the bar stops there while the
            // numeric box keeps the larger number. Example: Maximum 10 and number 15 leave the bar
            // at 10.
            if (number < trackNumber.Maximum)
                trackNumber.Value = number;
            else
                trackNumber.Value = trackNumber.Maximum;

            // The enumeration note is shown only when more than one character will be made.
            labelEnumerate.Visible = (number > 1);
            ignoreChanges = false;
        }

        private void numNumber_KeyUp(object sender, KeyEventArgs e)
        {
            numberChanged(sender, e);
        }

        #endregion

        #region Event Handlers (Markers Options)

        /// <summary>
        /// The random placement and colour options are shown only while markers are to be created.
        /// </summary>
        private void checkCreateMarker_CheckedChanged(object sender, EventArgs e)
        {
            bool enabled = checkCreateMarker.Checked;
            this.checkPlaceMarkersRandomly.Visible = enabled;
            this.labelMarkerColor.Visible = enabled;
            this.picMarkerColor.Visible = enabled;
        }

        /// <summary>
        /// With the left button held, maps the mouse x position to a hue across the box width less
        /// an 8-pixel margin on each side, using integer division. Example: width 216 and X 108
        /// give 100 * 360 / 200 = 180. Any X below 8 gives a negative value, which is clamped to 0.
        /// </summary>
        private void updateMarkerColor(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.markerColorHue = (e.X - 8) * 360 / (picMarkerColor.Width - 16);
                if (this.markerColorHue < 0)
                    this.markerColorHue = 0;
                if (this.markerColorHue > 360)
                    this.markerColorHue = 360;
                picMarkerColor.BackColor = ApiInterface.colorHlsToRgb(this.markerColorHue, 50, 100);
            }
        }

        #endregion

        #region Event Handlers (Skill Options)

        /// <summary>
        /// Adds the picked skill once and ignores a duplicate pick. Setting SelectedItem to null
        /// below raises this handler again with no item, and the null check passes over it.
        /// </summary>
        private void comboSkillAddMustHave_SelectedIndexChanged(object sender, EventArgs e)
        {
            Skill skill = (Skill)comboSkillAddMustHave.SelectedItem;
            if (skill != null && !listSkillsMustHave.Items.Contains(skill))
                listSkillsMustHave.Items.Add(skill);
            this.comboSkillAddMustHave.SelectedItem = null;
            this.comboSkillAddMustHave.Text = (string)this.comboSkillAddMustHave.Tag;
            displayRemainingMustHaveSkills();
        }

        /// <summary>
        /// Removes the selected entry, if any, and refreshes the count and warning.
        /// </summary>
        private void buttonSkillRemoveMustHave_Click(object sender, EventArgs e)
        {
            if (listSkillsMustHave.SelectedItem != null)
                listSkillsMustHave.Items.Remove(listSkillsMustHave.SelectedItem);
            displayRemainingMustHaveSkills();
        }

        /// <summary>
        /// Same pattern as numberChanged, but the value is kept in dataset.SkillCount. The count
        /// label is not refreshed here.
        /// </summary>
        private void skillCountChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;
            ignoreChanges = true;
            if (sender == numSkillsCount)
                dataset.SkillCount = Convert.ToInt32(numSkillsCount.Value);
            else if (sender == trackSkillsCount)
                dataset.SkillCount = trackSkillsCount.Value;

            numSkillsCount.Value = dataset.SkillCount;
            if (dataset.SkillCount < trackSkillsCount.Maximum)
                trackSkillsCount.Value = dataset.SkillCount;
            else
                trackSkillsCount.Value = trackSkillsCount.Maximum;

            ignoreChanges = false;
        }

        private void numSkillsCount_KeyUp(object sender, KeyEventArgs e)
        {
            skillCountChanged(sender, e);
        }

        /// <summary>
        /// Same pattern, kept in dataset.SkillMean. The skills range label is then reformatted with
        /// the current variance.
        /// </summary>
        private void skillMeanChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;
            ignoreChanges = true;
            if (sender == numSkillsMean)
                dataset.SkillMean = Convert.ToInt32(numSkillsMean.Value);
            else if (sender == trackSkillsMean)
                dataset.SkillMean = trackSkillsMean.Value;

            numSkillsMean.Value = dataset.SkillMean;
            if (dataset.SkillMean < trackSkillsMean.Maximum)
                trackSkillsMean.Value = dataset.SkillMean;
            else
                trackSkillsMean.Value = trackSkillsMean.Maximum;

            int mean = dataset.SkillMean, variance = dataset.SkillVariance;
            this.labelSkillsRange.Text = String.Format((string)labelSkillsRange.Tag, Math.Max(1, mean - variance), Math.Min(6, mean + variance));

            ignoreChanges = false;
        }

        private void numSkillsMean_KeyUp(object sender, KeyEventArgs e)
        {
            skillMeanChanged(sender, e);
        }

        /// <summary>
        /// Same pattern, kept in dataset.SkillVariance, followed by the same range label update.
        /// </summary>
        private void skillVarianceChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;
            ignoreChanges = true;
            if (sender == numSkillsVariance)
                dataset.SkillVariance = Convert.ToInt32(numSkillsVariance.Value);
            else if (sender == trackSkillsVariance)
                dataset.SkillVariance = trackSkillsVariance.Value;

            numSkillsVariance.Value = dataset.SkillVariance;
            if (dataset.SkillVariance < trackSkillsVariance.Maximum)
                trackSkillsVariance.Value = dataset.SkillVariance;
            else
                trackSkillsVariance.Value = trackSkillsVariance.Maximum;

            int mean = dataset.SkillMean, variance = dataset.SkillVariance;
            this.labelSkillsRange.Text = String.Format((string)labelSkillsRange.Tag, Math.Max(1, mean - variance), Math.Min(6, mean + variance));

            ignoreChanges = false;
        }

        private void numSkillsVariance_KeyUp(object sender, KeyEventArgs e)
        {
            skillVarianceChanged(sender, e);
        }

        #endregion

        #region Event Handlers (Attribute Options)

        /// <summary>
        /// Same pattern for the attribute mean, kept in dataset, followed by the attribute range
        /// label update.
        /// </summary>
        private void attrMeanChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;
            ignoreChanges = true;
            if (sender == numAttrMean)
                dataset.AttributeMean = Convert.ToInt32(numAttrMean.Value);
            else if (sender == trackAttrMean)
                dataset.AttributeMean = trackAttrMean.Value;

            numAttrMean.Value = dataset.AttributeMean;
            if (dataset.AttributeMean < trackAttrMean.Maximum)
                trackAttrMean.Value = dataset.AttributeMean;
            else
                trackAttrMean.Value = trackAttrMean.Maximum;

            int mean = dataset.AttributeMean, variance = dataset.AttributeVariance;
            this.labelAttrRange.Text = String.Format((string)labelAttrRange.Tag, Math.Max(1, mean - variance), Math.Min(6, mean + variance));

            ignoreChanges = false;
        }

        private void numAttrMean_KeyUp(object sender, KeyEventArgs e)
        {
            attrMeanChanged(sender, e);
        }

        /// <summary>
        /// Same pattern for the attribute variance, kept in dataset, followed by the attribute
        /// range label update.
        /// </summary>
        private void attrVarChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;
            ignoreChanges = true;
            if (sender == numAttrVariance)
                dataset.AttributeVariance = Convert.ToInt32(numAttrVariance.Value);
            else if (sender == trackAttrVariance)
                dataset.AttributeVariance = trackAttrVariance.Value;

            numAttrVariance.Value = dataset.AttributeVariance;
            if (dataset.AttributeVariance < trackAttrVariance.Maximum)
                trackAttrVariance.Value = dataset.AttributeVariance;
            else
                trackAttrVariance.Value = trackAttrVariance.Maximum;

            int mean = dataset.AttributeMean, variance = dataset.AttributeVariance;
            this.labelAttrRange.Text = String.Format((string)labelAttrRange.Tag, Math.Max(1, mean - variance), Math.Min(6, mean + variance));

            ignoreChanges = false;
        }

        private void numAttrVariance_KeyUp(object sender, KeyEventArgs e)
        {
            attrVarChanged(sender, e);
        }

        #endregion

        #region Worker Thread

        /// <summary>
        /// Closing is blocked only after Finish. The worker starts only while it is idle and
        /// generatedChars is still null, and DoWork assigns that list right away, so later close
        /// attempts do not restart the worker.
        /// </summary>
        private void NewActorWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (allowClosing)
                return;
            e.Cancel = true;
            if (!threadCreateActors.IsBusy && this.generatedChars == null)
                threadCreateActors.RunWorkerAsync();
        }

        private void threadCreateActors_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread gets the application's UI culture, so the Messages strings used in
            // names come from the same language.
            Thread.CurrentThread.CurrentUICulture = Form1.getUICulture();
            // remaining starts at the group size, and each specialist takes one from it. progress
            // counts the characters built, to give the percentage.
            int remaining = this.number, progress = 0;
            string baseName = textName.Text;
            Character c = null;
            NpcGenerator gen = new NpcGenerator(dataset);
            this.generatedChars = new List<CharManager>(remaining);
            int specialistCount = 0;
            // The leader gets the lightest marker (75). The other specialists below use 25.
            if (dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Leader))
            {
                specialistCount++;
                remaining--;
                c = gen.getLeaderFromDataset(baseName + " " + Messages.Leader, baseName);
                if (this.CreateMarkers)
                    c.SignatureColor = ApiInterface.colorHlsToRgb(markerColorHue, 75, 100);
                CharManager cm = createOnWindowThread(c);
                this.generatedChars.Add(cm);
                // Percentage of number built so far. Example: with number 5, the first character
                // reports 20.
                threadCreateActors.ReportProgress(++progress * 100 / this.number);
            }
            if (dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Magician))
            {
                specialistCount++;
                remaining--;
                c = gen.getMagicianFromDataset(baseName + " " + Messages.Magician, baseName);
                if (this.CreateMarkers)
                    c.SignatureColor = ApiInterface.colorHlsToRgb(markerColorHue, 25, 100);
                CharManager cm = createOnWindowThread(c);
                this.generatedChars.Add(cm);
                threadCreateActors.ReportProgress(++progress * 100 / this.number);
            }
            if (dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Technician))
            {
                specialistCount++;
                remaining--;
                c = gen.getTechnicianFromDataset(baseName + " " + Messages.Technician, baseName);
                if (this.CreateMarkers)
                    c.SignatureColor = ApiInterface.colorHlsToRgb(markerColorHue, 25, 100);
                CharManager cm = createOnWindowThread(c);
                this.generatedChars.Add(cm);
                threadCreateActors.ReportProgress(++progress * 100 / this.number);
            }
            if (dataset.HasAdditional(NpcGeneratorData.AdditionalsType.Driver))
            {
                specialistCount++;
                remaining--;
                c = gen.getDriverFromDataset(baseName + " " + Messages.Driver, baseName);
                if (this.CreateMarkers)
                    c.SignatureColor = ApiInterface.colorHlsToRgb(markerColorHue, 25, 100);
                CharManager cm = createOnWindowThread(c);
                this.generatedChars.Add(cm);
                threadCreateActors.ReportProgress(++progress * 100 / this.number);
            }
            // Regular characters get " #n" after the base name only when more than one of them is
            // made; a single one uses the base name alone.
            string format = " #{0}";
            if (remaining <= 1)
                format = "";
            // When specialists use up the whole group size, remaining is 0 or less and no regular
            // character is built.
            for (int i = 0; i < remaining; i++)
            {
                string displayAppendix = String.Format(format, (i + 1));
                // Lightness spreads from 33 to 66 across the regular characters, and a single one
                // gets 50. Example: remaining 4 gives 33, 44, 55 and 66.
                int val = 50;
                if (remaining > 1)
                    val = 33 + 33 * i / (remaining - 1);
                c = gen.getNpcFromDataset(baseName + displayAppendix, baseName);
                if (this.CreateMarkers)
                    c.SignatureColor = ApiInterface.colorHlsToRgb(markerColorHue, val, 100);
                CharManager cm = createOnWindowThread(c);
                this.generatedChars.Add(cm);
                threadCreateActors.ReportProgress(++progress * 100 / this.number);
            }
        }

        /// <summary> The manager's context menus only open on Mono when their handles are made on the window's thread. </summary>
        private CharManager createOnWindowThread(Character c)
        {
            // Invoke waits until the form's thread has built the manager, then returns it to the
            // worker.
            return (CharManager)Invoke(new Func<CharManager>(() => new CharManager(c, true, false)));
        }

        /// <summary>
        /// allowClosing is restored first so that FormClosing does not cancel the Close below.
        /// </summary>
        private void threadCreateActors_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            allowClosing = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void threadCreateActors_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressCreation.Style = ProgressBarStyle.Continuous;
            // The count can pass 100 when specialists outnumber number, so it is capped at
            // Maximum. Example: number 2 with three specialists reports 150.
            progressCreation.Value = Math.Min(progressCreation.Maximum, e.ProgressPercentage);
        }

        #endregion
    }
}
