/*
 * Loads the global Options and HouseRules settings into the controls and into two working
 * dictionaries, lets the user edit them, and writes them back only when OK is pressed. init fills
 * the controls once from the constructor. After that, the ItemCheck handlers keep the dictionaries
 * in step with the user's clicks. storeChanges copies controls and dictionaries back into Options
 * and HouseRules; Cancel closes without calling it. Turning the Unwired or StreetMagic rulebook on
 * or off adds or removes the house rules whose enum values lie between that rulebook's BEGIN and
 * END markers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Squad_Manager.General;
using System.IO;
using System.Resources;
using ImageViewer;

namespace Squad_Manager.UI {
    public partial class OptionDialog : Form{
        /// <summary>
        /// Active flag for every listed house rule type, including rules whose rulebook is off and
        /// which are therefore not shown, so that hiding and re-showing a rule keeps its state and
        /// storeChanges still writes it.
        /// </summary>
        private Dictionary<HouseRules.Rules, bool> houseRules;
        /// <summary>
        /// Pending active flag per rulebook, for every Rulebook value except UNKNOWN; storeChanges
        /// writes these back.
        /// </summary>
        private Dictionary<Options.Rulebook, bool> rulebooks;
        /// <summary>
        /// True only while init adds rulebook items, so checkRulebooks_ItemCheck ignores the
        /// ItemCheck events raised by adding items with a check state.
        /// </summary>
        private bool ignoreRulebookChanges;

        /// <summary>
        /// InitializeComponent must run before init, because init writes into the controls it
        /// creates.
        /// </summary>
        public OptionDialog() {
            InitializeComponent();
            init();
        }

        private void init() {
            // Boxes are only ever set to checked here; a false option leaves the designer's state.
            if(Options.AutoShowPWindow)       chkAutoshowPWindow.Checked       = true;
            if(Options.AutoHideSoundPanel)    chkAutohideSoundPanel.Checked    = true;
            if(Options.ShowPWindowBorders)    chkShowVisibleFrame.Checked      = true;
            if(Options.PreferBase64ImagesForChars)      chkPreferBase64ImagesForChars.Checked = true;
            if(Options.SaveMetaInformationForBlueprints)chkSaveBlueprintMetadata.Checked = true;
            if(Options.DisplayAlternativeInfoOnCharBox) chkDisplayAlternativeInfoOnCharBox.Checked = true;
            if(Options.PreferImperialUnitsOverMetric)   chkPreferImperialUnits.Checked = true;
            if(Options.UpdateVisibilityOnPortalChange)  chkUpdateVisibilityOnPortalChange.Checked = true;
            // Paths are shown as stored and are not checked until storeChanges.
            textDirCharFiles.Text = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS);
            textDirCharImages.Text = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTER_IMAGES);
            textDirBlueprints.Text = Options.getDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS);
            textDirSounds.Text = Options.getDefaultDirectory(Options.DefaultDirectory.SOUNDS);


            //build up the rulebooks container
            ignoreRulebookChanges = true;
            // A fresh dictionary is built each time, so only this dialog's state is kept.
            rulebooks = new Dictionary<Options.Rulebook, bool>();
            foreach(Options.Rulebook rb in Enum.GetValues(typeof(Options.Rulebook))){
                if(rb == Options.Rulebook.UNKNOWN) continue;
                Options.RulebookHelper helper = new Options.RulebookHelper(rb);
                CheckState cs = (Options.isRulebookActive(rb) ? CheckState.Checked : CheckState.Unchecked);
                // Shadowrun4 is always shown as Indeterminate, and the ItemCheck handler keeps it
                // there, so the user cannot toggle it.
                if(rb==Options.Rulebook.Shadowrun4)
                    cs = CheckState.Indeterminate;
                checkRulebooks.Items.Add(helper, cs);
                // This stores the real active flag, not the shown check state, so Shadowrun4 is
                // written back unchanged.
                rulebooks[rb] = Options.isRulebookActive(rb);
            }
            ignoreRulebookChanges = false;

            //build up the house rule container
            houseRules = new Dictionary<HouseRules.Rules, bool>();
			// Cleared so the rule list starts empty before it is rebuilt from the enum.
			checkHouseRules.Items.Clear();
			// The UNKNOWN value and the four BEGIN/END markers only mark range bounds and never
			// become list items.
			foreach (HouseRules.Rules hr in Enum.GetValues(typeof(HouseRules.Rules))) {
				switch (hr) {
				case HouseRules.Rules.UNKNOWN:
				case HouseRules.Rules.BEGIN_UNWIRED_RULES:
				case HouseRules.Rules.END_UNWIRED_RULES:
				case HouseRules.Rules.BEGIN_STREETMAGIC_RULES:
				case HouseRules.Rules.END_STREETMAGIC_RULES:
					continue;
				default:
					HouseRules.Rule h = new HouseRules.Rule(hr);
					// Recorded before the visibility test, so hidden rules still keep their
					// current state.
					houseRules[hr] = h.IsActive;
					// Relies on enum ordering: a rule strictly between a rulebook's BEGIN and END
					// markers belongs to that rulebook and is left out while that rulebook is
					// inactive.
					if ((hr > HouseRules.Rules.BEGIN_UNWIRED_RULES && hr < HouseRules.Rules.END_UNWIRED_RULES && ! Options.isRulebookActive(Options.Rulebook.Unwired) )
						|| (hr > HouseRules.Rules.BEGIN_STREETMAGIC_RULES && hr < HouseRules.Rules.END_STREETMAGIC_RULES && !Options.isRulebookActive(Options.Rulebook.StreetMagic) )) {
						// This break leaves the switch only, skipping the Add below; the foreach
						// continues with the next rule.
						break;
					}
					// houseRules already holds this value, so if the ItemCheck handler runs during
					// the Add it writes the same value again.
					checkHouseRules.Items.Add(h, h.IsActive);
					break;
				}
			}

            //init marker template settings
            if(Options.ScaleMarkersWithMap)
                this.chkScaleMarker.Checked = true;

            //marker templates
            Marker pcMarker  = new Marker(default(Marker.Style), Color.Red, 10);
            // Fallback markers used when templates are off; the style is the enum's default.
            Marker npcMarker = new Marker(default(Marker.Style), Color.Red, 10);
            // Setting Checked here also raises chkUseMarkerTemplates_CheckedChanged, which enables
            // the preview panel.
            if(Options.UseMarkerTemplates){
                chkUseMarkerTemplates.Checked = true;
                pcMarker  = new Marker(Options.getMarkerStyleForTarget("pc"),  Color.Red, Options.getMarkerSizeForTarget("pc"));
                npcMarker = new Marker(Options.getMarkerStyleForTarget("npc"), Color.Red, Options.getMarkerSizeForTarget("npc"));
            }
            MarkerTemplatePreview pcPreview = new MarkerTemplatePreview(Messages.PlayerCharacters, pcMarker);
            // The Name values "pc" and "npc" are the keys storeChanges uses to find these previews
            // again.
            pcPreview.Name = "pc";
            pcPreview.SizeDependsOnTarget = Options.scaleMarkerSizeForTarget("pc");
            MarkerTemplatePreview npcPreview = new MarkerTemplatePreview(Messages.NonPlayerCharacters, npcMarker);
            npcPreview.Name = "npc";
            npcPreview.SizeDependsOnTarget = Options.scaleMarkerSizeForTarget("npc");

            flowMarkerTemplates.Controls.Add(pcPreview);
            flowMarkerTemplates.Controls.Add(npcPreview);
        }

        /// <summary>
        /// call this method to let the form store it's data into the Options.
        /// </summary>
        public void storeChanges() {
            //GENERAL
            Options.AutoShowPWindow                 = chkAutoshowPWindow.Checked;
            Options.AutoHideSoundPanel              = chkAutohideSoundPanel.Checked;
            Options.ShowPWindowBorders              = chkShowVisibleFrame.Checked;
            Options.PreferBase64ImagesForChars      = chkPreferBase64ImagesForChars.Checked;
            Options.SaveMetaInformationForBlueprints= chkSaveBlueprintMetadata.Checked;
            Options.DisplayAlternativeInfoOnCharBox = chkDisplayAlternativeInfoOnCharBox.Checked;
            Options.PreferImperialUnitsOverMetric   = chkPreferImperialUnits.Checked;
            Options.UpdateVisibilityOnPortalChange  = chkUpdateVisibilityOnPortalChange.Checked;

            //directories
            if(Directory.Exists(textDirCharFiles.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.CHARACTERS, textDirCharFiles.Text);
            // A folder path is stored only when it names an existing directory; any other entry,
            // including empty text, silently keeps the previous default.
            if(Directory.Exists(textDirCharImages.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.CHARACTER_IMAGES, textDirCharImages.Text);
            if(Directory.Exists(textDirBlueprints.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.BLUEPRINTS, textDirBlueprints.Text);
            if(Directory.Exists(textDirSounds.Text))
                Options.changeDefaultDirectory(Options.DefaultDirectory.SOUNDS, textDirSounds.Text);

            //RULES
            foreach(KeyValuePair<Options.Rulebook, bool> kv in rulebooks){
                // Every rulebook is written, including Shadowrun4 with the value it was loaded
                // with.
                Options.setRulebookActive(kv.Key, kv.Value);
            }
            foreach (KeyValuePair<HouseRules.Rules, bool> kv in houseRules){
                // Rules hidden because their rulebook is off are written as well, with their last
                // known state.
                HouseRules.setInEffect(kv.Key, kv.Value);
            }

            //APEARANCE
            Options.ScaleMarkersWithMap  = this.chkScaleMarker.Checked;

            //marker templates 
            Options.UseMarkerTemplates         = this.chkUseMarkerTemplates.Checked;
            // Looked up by the Name set in init, not by position in the panel.
            MarkerTemplatePreview pcPreview = (MarkerTemplatePreview) flowMarkerTemplates.Controls["pc"];
            MarkerTemplatePreview npcPreview = (MarkerTemplatePreview) flowMarkerTemplates.Controls["npc"];
            // Template style, size and scaling are saved even when template use is unchecked.
            Options.setMarkerStyleForTarget  ("pc",  pcPreview.MarkerStyle);
            Options.setMarkerSizeForTarget   ("pc",  pcPreview.MarkerSize);
            Options.setMarkerScalingForTarget("pc",  pcPreview.SizeDependsOnTarget);
            Options.setMarkerStyleForTarget  ("npc", npcPreview.MarkerStyle);
            Options.setMarkerSizeForTarget   ("npc", npcPreview.MarkerSize);
            Options.setMarkerScalingForTarget("npc", npcPreview.SizeDependsOnTarget);
        }

        private void checkRulebooks_ItemCheck(object sender, ItemCheckEventArgs e) {
            // Guards against the events raised while init is still filling the list.
            if (ignoreRulebookChanges) return;
            Options.RulebookHelper rb = (Options.RulebookHelper) checkRulebooks.Items[e.Index];
            // Overwriting NewValue cancels the user's change, pinning Shadowrun4 at Indeterminate.
            if(rb._rb == Options.Rulebook.Shadowrun4) {
                e.NewValue = CheckState.Indeterminate;
                return;
            }
            // Only Checked counts as active; Unchecked and Indeterminate both mean inactive.
            bool active = (e.NewValue == CheckState.Checked);
            rulebooks[rb._rb] = active;
            //see if we have to handle the house rules as well
            HouseRules.Rules beginR = HouseRules.Rules.UNKNOWN;
            HouseRules.Rules endR = HouseRules.Rules.UNKNOWN;

            // Only Unwired and StreetMagic own house rule ranges; for any other rulebook beginR
            // stays UNKNOWN and the list is not touched.
            if(rb._rb == Options.Rulebook.Unwired){
                beginR = HouseRules.Rules.BEGIN_UNWIRED_RULES;
                endR   = HouseRules.Rules.END_UNWIRED_RULES;
            }else if(rb._rb == Options.Rulebook.StreetMagic) {
                beginR = HouseRules.Rules.BEGIN_STREETMAGIC_RULES;
                endR   = HouseRules.Rules.END_STREETMAGIC_RULES;
            }

            if(beginR != HouseRules.Rules.UNKNOWN) {
                if(active) {
                    // Steps through the enum by adding one to the byte value, so it expects
                    // consecutive values. For markers of 10 and 14, for example, it adds rules 11,
                    // 12 and 13.
                    for(HouseRules.Rules r=(HouseRules.Rules)(((byte)beginR)+1); r<endR; r=(HouseRules.Rules)(((byte)r)+1)){
                        HouseRules.Rule nRule = new HouseRules.Rule(r);
                        // Re-added rules go to the end of the list, not back to their first
                        // position, and they take their state from houseRules.
                        checkHouseRules.Items.Add(nRule, houseRules[r]);
                    }
                }else{
                    // Removes every listed rule whose type lies strictly inside the range; the
                    // decrement after RemoveAt keeps i on the item that moved into the freed slot.
                    for(int i=0;i<checkHouseRules.Items.Count;i++){
                        HouseRules.Rule r = (HouseRules.Rule)checkHouseRules.Items[i];
                        if(r.Type > beginR && r.Type < endR) {
                            checkHouseRules.Items.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }
        public void checkHouseRules_ItemCheck(object sender, ItemCheckEventArgs e) {
            // The event fires before the check state changes, so NewValue is the state being set.
            HouseRules.Rule curRule = (HouseRules.Rule)checkHouseRules.Items[e.Index];
            houseRules[curRule.Type] = (e.NewValue == CheckState.Checked);
        }

        private void chkUseMarkerTemplates_CheckedChanged(object sender, EventArgs e) {
            // Unchecking disables the preview panel, but its values are still saved by
            // storeChanges.
            flowMarkerTemplates.Enabled = chkUseMarkerTemplates.Checked;
        }

        #region BUTTON CLICKS
        /// <summary>
        /// The four folder buttons share one FolderBrowserDialog and use the matching label text as
        /// its description. Cancelling that dialog leaves the text box unchanged.
        /// </summary>
        public void btnDirCharFiles_Click(object sender, EventArgs e) {
            dialogFolder.Description = lblDirCharFiles.Text;
            if(dialogFolder.ShowDialog() == DialogResult.OK){
                textDirCharFiles.Text = dialogFolder.SelectedPath;
            }
        }
        public void btnDirCharImages_Click(object sender, EventArgs e) {
            dialogFolder.Description = lblDirCharImages.Text;
            if(dialogFolder.ShowDialog() == DialogResult.OK){
                textDirCharImages.Text = dialogFolder.SelectedPath;
            }
        }
        public void btnDirBlueprints_Click(object sender, EventArgs e) {
            dialogFolder.Description = lblDirBlueprints.Text;
            if(dialogFolder.ShowDialog() == DialogResult.OK){
                textDirBlueprints.Text = dialogFolder.SelectedPath;
            }
        }
        public void btnDirSounds_Click(object sender, EventArgs e) {
            dialogFolder.Description = lblDirSounds.Text;
            if(dialogFolder.ShowDialog() == DialogResult.OK){
                textDirSounds.Text = dialogFolder.SelectedPath;
            }
        }
        #endregion

        #region FORM HANDLING
        /// <summary>
        /// Main-form text input is blocked while this dialog is the active window. Deactivate lifts
        /// the block whenever the dialog loses focus, not only when it closes.
        /// </summary>
        public void OptionDialog_Activated(object sender, EventArgs e) {
			Form1.getInstance().blockTextInput(true);
        }
        public void OptionDialog_Deactivate(object sender, EventArgs e) {
			Form1.getInstance().blockTextInput(false);
        }
        #region DIALOG BUTTONS
        /// <summary>
        /// This is the only path that calls storeChanges; the result is set before Close so the
        /// caller of ShowDialog sees OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e) {
            storeChanges();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Closes without storing anything, so every edit made in the dialog is dropped.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #endregion

    }
}
