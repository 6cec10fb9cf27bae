/*
 * Shows one character from a CharManager as a compact tile with its name, current initiative,
 * remaining passes, a damage bar, a status image over the portrait and an attribute tooltip.
 * setCharacter must run before any member that reads m_char; it subscribes to the character's
 * damage, initiative, portrait, edge and knock-down events, and most of those handlers funnel into
 * updateView, which reads fresh state from m_char.C on every call. The context menu is rebuilt
 * lazily: the attack submenu and the skill-test submenu are regenerated from current data each
 * time they open. op_LessThan provides the ordering the layout uses to sort tiles by passes,
 * initiative and tie-break attributes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Squad_Manager
{
    /// <summary>
    /// element of layout visualize a character
    /// </summary>
    public partial class CharacterBox : UserControl
    {
        /// <summary>
        /// Win32 message constants for the native progress bar; PBM_SETSTATE switches the bar
        /// between its normal, error and paused states, which the visual-styles bar draws in
        /// different colours.
        /// </summary>
        private static int WM_USER = 1024;
        private static int PBM_SETSTATE = WM_USER + 16;
        private static int PBST_NORMAL = 1;
        private static int PBST_ERROR = 2;
        private static int PBST_PAUSED = 3;

        /// <summary>
        /// Sends raw window messages to the progress bar's native handle, because the managed
        /// ProgressBar exposes no state property.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessageW(IntPtr hWnd, UInt32 msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// constructor
        /// </summary>
        public CharacterBox()
        {
            // Must run first so every child control and menu item exists before handlers are
            // attached below.
            InitializeComponent();
            m_isSelected = false;
            // Each time the attack submenu opens, contextMenuOpening replaces its items, including
            // the designer placeholder, with one entry per other actor.
            angreifenToolStripMenuItem.DropDownOpening += new EventHandler(contextMenuOpening);
            m_toolTipText = "";

            // Null means no drag is in progress; mouse-up on the box or the portrait resets it to
            // null again.
            m_dragStartPoint = null;
        }// constructor

        
        /// <summary>
        /// Recomputes every visible value from the character, so it is safe to call after any
        /// change; it needs m_char to be set and is called by the event handlers and by menu
        /// actions that alter state.
        /// </summary>
        private void updateView()
        {
            labelINI.Text = String.Format("{0}", m_char.C.getCurrentIni()); 
            labelDurch.Text = String.Format("{0}", m_char.C.getRemainingPasses());

            // The bar shows whichever damage track is fuller. Example: 3 of 10 boxes on one track
            // and 6 of 9 on the other give max(0.30, 0.67) = 0.67, and with the default Maximum of
            // 100 the bar becomes Round(66.7) = 67.
            float dmg = Math.Max( (float)m_char.C.getCurrentDamage(true) / m_char.C.getDamageBoxes(true), (float)m_char.C.getCurrentDamage(false)/m_char.C.getDamageBoxes(false));
            int progress = (int) Math.Round( progressDamage.Maximum * dmg);
            progressDamage.Value = progress;

            // Status images come from a shared resource set and go into Image, which PictureBox
            // draws over the portrait held in BackgroundImage.
            System.Resources.ResourceManager resManager = new System.Resources.ResourceManager("Squad_Manager.commonImages", typeof(CharacterBox).Assembly); 
            // Dead is tested before unconscious, so a character that is both gets the skull and
            // the error-state bar.
            if ( m_char.C.isDead() )
            {
                pictureFace.Image  = (Image)resManager.GetObject( "skull");

                // Reading Handle creates the native window if it does not exist yet, so the
                // message always has a valid target.
                IntPtr h = progressDamage.Handle;
                UInt32 msg = (UInt32)PBM_SETSTATE;
                SendMessageW( h, msg, (IntPtr)PBST_ERROR, IntPtr.Zero );
            } else if ( m_char.C.isUnconscious() )
            {
                pictureFace.Image  = (Image)resManager.GetObject( "unconscious");
                IntPtr h = progressDamage.Handle;
                UInt32 msg = (UInt32)PBM_SETSTATE;
                SendMessageW( h, msg, (IntPtr)PBST_PAUSED, IntPtr.Zero );
            } else
            {
                // Clearing the overlay lets the portrait background show through again.
                pictureFace.Image = null;
                IntPtr h = progressDamage.Handle;
                UInt32 msg = (UInt32)PBM_SETSTATE;
                SendMessageW( h, msg, (IntPtr)PBST_NORMAL, IntPtr.Zero );
            }

            // A character with no passes left is greyed out; the disabled overlay is applied only
            // when no dead or unconscious image was set above, so those take precedence.
            if (m_char.C.getRemainingPasses() <= 0)
            {
                labelName.Enabled = false;
                labelDurch.Enabled = false;
                labelDurchText.Enabled = false;
                labelINI.Enabled = false;
                labelINItext.Enabled = false;

                if (pictureFace.Image == null)
                {
                    pictureFace.Image = (Image)resManager.GetObject("disabled");
                }
            }else
            {
                labelName.Enabled = true;
                labelDurch.Enabled = true;
                labelDurchText.Enabled = true;
                labelINI.Enabled = true;
                labelINItext.Enabled = true;
            }// else

            updateToolTip();
        }// private method updateView

        /// <summary>
        /// Builds a four-line tooltip: the first line shows "bewusstlos!" instead of the modifier
        /// total when unconscious, the last shows total and remaining edge. It is attached to
        /// pictureFace only, so hovering the labels shows nothing.
        /// </summary>
        private void updateToolTip()
        {
            String s =null;
            s = String.Format(
                "Modifikator: {0}\r\nKon: {1} - Ges: {2} - Rea: {3} - Str: {4}\r\nCha: {5} - Int: {6} - Log: {7} - Wil: {8}\r\nEdge: {9} - davon übrig: {10}", 
                m_char.C.isUnconscious() ? "bewusstlos!" : m_char.C.getTotalModifiers().ToString(),
                m_char.C.getAttributeValue(Attribute.Type.KON,false),
                m_char.C.getAttributeValue(Attribute.Type.GES, false),
                m_char.C.getAttributeValue(Attribute.Type.REA, false),
                m_char.C.getAttributeValue(Attribute.Type.STR, false),
                m_char.C.getAttributeValue(Attribute.Type.CHA, false),
                m_char.C.getAttributeValue(Attribute.Type.INT, false),
                m_char.C.getAttributeValue(Attribute.Type.LOG, false),
                m_char.C.getAttributeValue(Attribute.Type.WIL, false),
                m_char.C.getAttributeValue(Attribute.Type.EDG, false),
                m_char.C.getRemainingEdge()
                );
            toolTip.SetToolTip(pictureFace, s);

        }// updateToolTip

        /// <summary>
        /// The event arguments are ignored; the whole view is recomputed from the character
        /// instead.
        /// </summary>
        private void charDamageChanged( int bodyDamage, int stunDamage, int type)
        {
            updateView();
        }// charDamageChanged

        private void charIniChanged( int modifier, int total)
        {
            updateView();
        }// charIniChanged

        /// <summary>
        /// Shows a modal box, so the raising code waits until the user confirms.
        /// </summary>
        private void charKnockedDown()
        {
            MessageBox.Show( String.Format( "Achtung: der Charakter {0} wurde niedergeschlagen.", m_char.C.Name), "Niederschlag", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }// charKnockedDown

        /// <summary>
        /// A non-null portrait is scaled to the picture box width (64 px in the designer); null
        /// restores the default background image stored in this control's resource file.
        /// </summary>
        private void charPortraitChanged( Image aPortrait)
        {
            if ( aPortrait != null)
            {
                pictureFace.BackgroundImage = m_char.getPortraitThumbnail(pictureFace.Width, false);
            }else
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CharacterBox));
                pictureFace.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureFace.BackgroundImage")));
            }
        }// charPortraitChanged

        /// <summary>
        /// The edge menu item is enabled only while remaining is above zero, e.g. 1 enables it and
        /// 0 disables it; only the tooltip needs refreshing here.
        /// </summary>
        private void charEdgeChanged( int remaining, int total)
        {
            edgepunktAusgebenToolStripMenuItem.Enabled = ( 0 < remaining);
            updateToolTip();
        }// charEdgeChanged

        private void angreifen_Click(object sender, EventArgs e)
        {
            CharManager attacked =null;
            // The Tag was set to the target CharManager when contextMenuOpening built this item.
            attacked = (CharManager) ((ToolStripMenuItem)sender).Tag;
            m_char.completeAttackOtherActorWithCurrentWeapon( attacked);
        }// angreifen_Click

        /// <summary>
        /// assign character to control; can not be changed afterwards
        /// </summary>
        /// <param name="aChar"></param>
        public void setCharacter( CharManager aChar)
        {
            // The subscriptions added here are not removed anywhere in this class, so each call
            // attaches another set of handlers.
            m_char = aChar;

            // register for events
            m_char.C.OnDamageChange += new CharacterDamageChangedEventHandler( charDamageChanged);
            m_char.C.OnInitiativeChange += new CharacterInitiativeChangedEventHandler( charIniChanged);
            m_char.C.OnPortraitChange += new CharacterPortraitChangedEventHandler( charPortraitChanged);
            m_char.C.OnEdgeChange += new CharacterEdgeChangedEventHandler( charEdgeChanged);
            m_char.OnKnockDown += new CharacterKnockedDownEventHandler( charKnockedDown);

            labelName.Text = m_char.C.Name;
            // Tooltip title combines name and race text; the body is filled by updateToolTip.
            toolTip.ToolTipTitle = String.Format("{0} ({1})", m_char.C.Name, Character.raceToString( m_char.C.charRace));

            // Without a portrait the designer's default background image stays in place.
            if ( m_char.C.getPortrait() != null)
            {
                pictureFace.BackgroundImage = m_char.getPortraitThumbnail(pictureFace.Width, false);
            }// if there is a portrait

            labelDurch.Text = String.Format( "{0}", m_char.C.getAttributeValue( Attribute.Type.PASS, false));
            labelINI.Text = String.Format( "{0}", m_char.C.getAttributeValue( Attribute.Type.INI, false));
            // Start from an empty bar; updateView then sets the real fill and overwrites both
            // labels with current values.
            progressDamage.Value = 0;

            updateView();
        }// setCharacter 

        /// <summary>
        /// retrieve character managed by the control
        /// </summary>
        /// <returns></returns>
        public CharManager getCharacter()
        {
            return m_char;
        }// getCharacter

        /// <summary>
        /// Returns the same menu instance the control uses, so changes made by callers affect this
        /// control's menu too.
        /// </summary>
        public ContextMenuStrip getContextMenu()
        {
            return contextMenu;
        }// getContextMenu


        /// <summary>
        /// retrieve selection state of this character
        /// </summary>
        /// <returns></returns>
        public bool isSelected()
        {
            return m_isSelected;
        }// isSelected

        /// <summary>
        /// select / deselect control
        /// </summary>
        /// <param name="isSelected"></param>
        public void setSelectionState( bool isSelected)
        {
            // Skipping unchanged states avoids a needless repaint and avoids re-forcing the marker
            // selection.
            if (m_isSelected == isSelected) return;

            m_isSelected = isSelected;

            if (m_isSelected)
            {
                this.BackColor = System.Drawing.Color.SaddleBrown;
                // Selecting the tile also selects the character's marker in the master layout;
                // deselecting leaves the marker as it is.
                Form1.getInstance().getMasterLayout().forceMarkerSelected(m_char.getMarker());
            }
            else
            {
                this.BackColor = System.Drawing.Color.Black;
            }

            Invalidate();
        }// setSelectionState

        /// <summary>
        /// Each of unconscious and dead lowers the count used for ordering by one. Example: 2
        /// remaining passes while unconscious gives 1; dead and unconscious gives 0.
        /// </summary>
        public int getPasses()
        {
            int passes = m_char.C.getRemainingPasses();

            if (m_char.C.isUnconscious())
            {
                passes--;
            }

            if (m_char.C.isDead())
            {
                passes--;
            }

            return passes;
        }// getPasses

        public int getIni()
        {
            return m_char.C.getCurrentIni();
        }// getIni

        public void startNewCombatTurn()
        {
            m_char.startNewCombatTurn();
            updateView();
        }// startNewCombatTurn

        public void nextTurn()
        {
            m_char.C.startNextPass();
            updateView();
        }// nextTurn

        // used to sort characters in layout
        public bool op_LessThan( CharacterBox rhs) 
        {
            //  pass must be from last pass on
            int ownMinPass = getPasses();
            // Returns true when this tile ranks below rhs. Keys in order: passes, current
            // initiative, edge, base initiative, reaction. A full tie returns false both ways.
            int rhsMinPass = rhs.getPasses();

            // The pass counts decide only when at least one side is at zero or below. Example: own
            // 0, rhs 2 gives min 0 and true; own 1, rhs 2 gives min 1, so initiative decides.
            int minPass = Math.Min(ownMinPass, rhsMinPass);
            
            // if all passes are exhausted, that is reset them in order to compare base initiative
            if ( 0 >= minPass && ownMinPass < rhsMinPass)
            {
                return true;
            }
            else if ( 0 >= minPass && ownMinPass > rhsMinPass)
            {
                return false;
            }

            // higher ini will be before
            int ownIni = getIni();
            int rhsIni = rhs.getIni();

            if ( ownIni < rhsIni)
            {
                return true;
            }else if ( ownIni > rhsIni)
            {
                return false;
            }

            // highr EDG
            int ownEdg = m_char.C.getAttributeValue( Attribute.Type.EDG, false);
            int rhsEdg = rhs.m_char.C.getAttributeValue( Attribute.Type.EDG, false);

            if ( ownEdg < rhsEdg)
            {
                return true;
            }else if ( ownEdg > rhsEdg)
            {
                return false;
            }

            // highes INI basis
            int ownIniBasis = m_char.C.getAttributeValue( Attribute.Type.INI, false);
            int rhsIniBasis = rhs.m_char.C.getAttributeValue( Attribute.Type.INI, false);

            if ( ownIniBasis < rhsIniBasis)
            {
                return true;
            }else if ( ownIniBasis > rhsIniBasis)
            {
                return false;
            }

            // highest REA
            int ownRea = m_char.C.getAttributeValue( Attribute.Type.REA, false);
            int rhsRea = rhs.m_char.C.getAttributeValue( Attribute.Type.REA, false);

            if ( ownRea < rhsRea)
            {
                return true;
            }

            // Reached both on a reaction tie and when own reaction is higher; either way this tile
            // does not rank below rhs.
            return false;
        }// op_LessThan

        private void schadenErleidenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The view is refreshed right after the damage dialog so the bar and status image
            // match the new damage.
            m_char.inflictDamage();
            updateView();
        }// schadenErleidenToolStripMenuItem_Click

        private void schadensmonitorAnzeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_char.showDamageMonitor();
        }// schadensmonitorAnzeigenToolStripMenuItem_Click

        /// <summary>
        /// Child controls receive their own mouse-downs, so they re-raise them on the box; this
        /// runs the box's MouseDown handler, though e's coordinates are relative to the child that
        /// was clicked.
        /// </summary>
        private void selectionClick(object sender, MouseEventArgs e)
        {
            // pass along to real event handler
            OnMouseDown(e);
        }// selectionClick

        /// <summary>
        /// called prior to menue expanding; make sure there is an opponents menu item for each actor in the layout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenuOpening(object sender, EventArgs e)
        {
            // Rebuilt on every opening so newly added or removed actors are reflected; the old
            // items and their handlers are discarded.
            angreifenToolStripMenuItem.DropDownItems.Clear();

            CharManager[] actors = Form1.getInstance().getAllActors();
            
            // One or no actors means there is nobody besides this character, so a disabled hint
            // item is shown instead.
            if ( actors.Length <= 1)
            {
                // noone there to attack?
                ToolStripMenuItem nothingThere = new ToolStripMenuItem();
                nothingThere.Text = "Es ist niemand da...";
                nothingThere.Enabled = false;
                angreifenToolStripMenuItem.DropDownItems.Add( nothingThere);
            }else 
            {
                for (int i=0; i<actors.Length; ++i)
                {
                    // Reference comparison skips this control's own character.
                    if ( actors[i] == getCharacter())
                        continue;

                    ToolStripMenuItem newItem = new ToolStripMenuItem();
                    newItem.Text = actors[i].C.Name;
                    newItem.Tag = actors[i];

                    if ( actors[i].C.getPortrait() != null)
                        newItem.Image = actors[i].getPortraitThumbnail( 16, true);

                    newItem.Click += new EventHandler( angreifen_Click);

                    angreifenToolStripMenuItem.DropDownItems.Add( newItem);
                }// for all actors
            }// else
        }// contextMenuOpening

        private void entfernenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The main form owns the list of tiles, so removal is delegated to it with this
            // control as argument.
            Form1.getInstance().removeActor( this);
        }//entfernenToolStripMenuItem_Click

        private void charbogenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_char.showCharacterSheet();
        }// charbogenToolStripMenuItem_Click

        private void markerSetzenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Acts as a toggle; contextMenu_Opening keeps the item text matching the current
            // marker state.
            if ( ! m_char.hasMarker)
            {
                m_char.setMarker();
            }else
            {
                m_char.removeMarker();
            }//else
        }//markerSetzenToolStripMenuItem_Click

        private void panzerungÄndernToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_char.changeArmor();
            updateView();
        }// panzerungÄndernToolStripMenuItem_Click

        private void speichernToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_char.exportCharacter();
        }// speichernToolStripMenuItem_Click

        /// <summary>
        /// Regenerates the skill-test submenu on each opening: one item per skill, a submenu for
        /// group skills, then the four fixed attribute tests after the separator. Clearing drops
        /// the disabled placeholder for good, while the fixed items are the same designer instances
        /// re-added at the end.
        /// </summary>
        private void probeAblegenToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripDropDown drop = null;
            drop = probeAblegenToolStripMenuItem.DropDown;

            drop.Items.Clear();

            ToolStripMenuItem item = null;
            Int32 iSkill;
            Skill skill = null;
            String sName=null;

            Int32 iGroupItem;
            Skill[] group=null;
            Skill groupItem=null;
            String sGroupItemName=null;
            ToolStripMenuItem subItem = null;

            Int32 nbSkills = m_char.C.getNbOfSkills();

            for (iSkill=0; iSkill < nbSkills; ++iSkill)
            {
                skill = m_char.C.getSkill( iSkill);
                sName = skill.getName();
                item = new ToolStripMenuItem();

                item.Text = sName;
                // Name carries the skill name so probeAblegen_Click can look the skill up again;
                // Text may get a suffix and cannot be used for that.
                item.Name = sName;

                // A group entry gets no Click handler itself; only its member items start a test.
                if ( skill.isGroup() )
                {
                    item.Text += " (Gruppe)";
                    
                    group = skill.Group;
                    
                    for (iGroupItem=0; iGroupItem < group.Length; ++ iGroupItem)
                    {
                        groupItem = group[iGroupItem];
                        sGroupItemName = groupItem.getName();
                        subItem = new ToolStripMenuItem();

                        subItem.Text = sGroupItemName;
                        subItem.Name = sGroupItemName;

                        // Items are created fresh on every opening, so handlers do not pile up on
                        // the same item.
                        subItem.Click += new EventHandler(probeAblegen_Click);

                        item.DropDownItems.Add( subItem);
                    }// for every group member
                }else
                {
                    // normal skill item, no group
                    item.Click += new EventHandler(probeAblegen_Click);
                }// else

                drop.Items.Add( item);
            }// for every character skill to add it to the menue as drop down item

            drop.Items.Add( probeSubSep);
            drop.Items.Add( probeSubErinnerung);
            drop.Items.Add( probeSubHeben);
            drop.Items.Add( probeSubMenschenkenntnis);
            drop.Items.Add( probeSubSelbstbeherrschung);
        }// probeAblegenToolStripMenuItem_DropDownOpening

        private void probeAblegen_Click(object sender, EventArgs e)
        {
            Skill skill = null;

            ToolStripItem item = null;
            item = (ToolStripItem) sender;
            
            // Lookup is by the item's Name, which for group members is the member's own name; a
            // null result is only reported in the status line.
            skill = m_char.C.searchSkill( item.Name);

            if (skill == null)
            {
                Form1.statusReport( String.Format( "Achtung: kann den Skill \"{0}\" nicht laden!", item.Name));
            }else
            {
                m_char.skillTest( skill);
            }
        }// probeAblegen_Click

        /// <summary>
        /// Runs before the menu shows, so the marker item reads "löschen" when a marker exists and
        /// "setzen..." otherwise.
        /// </summary>
        private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_char.hasMarker)
            {
                markerSetzenToolStripMenuItem.Text = "Ma&rker löschen";
            }else
            {
                markerSetzenToolStripMenuItem.Text = "Ma&rker setzen...";
            }
        }// contextMenu_Opening

        void CharacterBox_MouseUp(object sender, MouseEventArgs e)
        {
            m_dragStartPoint = null;
        } // CharacterBox_MouseUp

        /// <summary>
        /// Mouse events on the portrait go to the PictureBox, not the box, so move and up are
        /// forwarded to the box's own handlers to keep drag tracking working over the picture.
        /// </summary>
        private void pictureFace_MouseMove(object sender, MouseEventArgs e)
        {
            CharacterBox_MouseMove( sender, e);
        }// pictureFace_MouseMove

        private void pictureFace_MouseUp(object sender, MouseEventArgs e)
        {
            CharacterBox_MouseUp( sender, e);
        }// pictureFace_MouseUp

        private void edgepunktAusgebenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item's enabled state is managed by charEdgeChanged, not here.
            m_char.C.useEdge();
        }// edgepunktAusgebenToolStripMenuItem_Click

        /// <summary>
        /// Wired to both the box and the portrait, so a double-click on either opens the sheet.
        /// </summary>
        private void CharacterBox_DoubleClick(object sender, EventArgs e)
        {
            m_char.showCharacterSheet();
        }// CharacterBox_DoubleClick

        /// <summary>
        /// test to remembering, for using mental skills
        /// </summary>
        private void probeSubErinnerung_Click(object sender, EventArgs e)
        {
            // Each fixed test passes a pair of attributes to attributeTest; this one uses logic
            // and willpower.
            m_char.attributeTest( Attribute.Type.LOG, Attribute.Type.WIL);
        }// probeSubErinnerung_Click

        /// <summary>
        /// probe to lift (heavy) weights
        /// </summary>
        private void probeSubHeben_Click(object sender, EventArgs e)
        {
            m_char.attributeTest( Attribute.Type.STR, Attribute.Type.KON);
        }// probeSubHeben_Click

        /// <summary>
        /// find out trustworthiness from a person
        /// </summary>
        private void probeSubMenschenkenntnis_Click(object sender, EventArgs e)
        {
            m_char.attributeTest( Attribute.Type.INT, Attribute.Type.CHA);
        }// probeSubMenschenkenntnis_Click

        /// <summary>
        /// not failing under pressure
        /// </summary>
        private void probeSubSelbstbeherrschung_Click(object sender, EventArgs e)
        {
            m_char.attributeTest( Attribute.Type.WIL, Attribute.Type.CHA);
        }// probeSubSelbstbeherrschung_Click
    }// class CharacterBox

}// namespace
