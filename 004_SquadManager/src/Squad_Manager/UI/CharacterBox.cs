/*
 * Shows one actor, held by an ActorManager, as a fixed-width tile with name, portrait, initiative,
 * remaining passes and either a damage bar or a short text line. setActor must run first, because
 * most members read m_act. It subscribes handlers to events of the manager, its actor A and, for
 * character managers, the character, and each handler feeds updateView or the name and portrait
 * setters. The < and > operators rank tiles by passes, initiative, kind and attributes. Mouse
 * handlers on the portrait and labels forward into the tile's own handlers, which raise BoxClicked
 * and drag the actor and its marker.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Squad_Manager.Actors;
using Squad_Manager.Technical;

namespace Squad_Manager.UI
{
    public partial class CharacterBox : UserControl
    {
        /// <summary>
        /// The represented actor manager; null until setActor is called.
        /// </summary>
        private Actors.ActorManager m_act;
        /// <summary>
        /// Mirrors the highlight state, so setSelectionState can skip a repaint when the state does
        /// not change.
        /// </summary>
        private bool m_isSelected;

        public CharacterBox()
        {
            InitializeComponent();
            m_isSelected = false;
            m_dragStartPoint = null;
        }

        /// <summary>
        /// Binds the tile to a manager and wires every change notification to a view update. The
        /// calls after the subscriptions push the current name, portrait, counters and context menu
        /// once, because the handlers only fire on later changes.
        /// </summary>
        public void setActor(Actors.ActorManager character)
        {
            this.m_act = character;
            m_act.Box = this;
            m_act.OnSelectionChanged += new ActorManager.ActorSelectionChangedEventHandler(charSelected);
            m_act.OnUpdateRequired += new ActorManager.ActorForceUpdate(updateView);
            m_act.OnShowMessage += new ActorManager.ActorMessageEventHandler(charShowMessage);
            m_act.A.OnDamageRatioChange += new ActorDamageRatioChangedEventHandler(charDamageChanged);
            m_act.A.OnInitiativeChange += new ActorInitiativeChangedEventHandler(charIniChanged);
            m_act.A.OnPortraitChange += new ActorPortraitChangedEventHandler(charPortraitChanged);
            m_act.A.OnNameChange += new ActorNameChangedEventHandler(charNameChanged);
            // isCharManager gives a non-null CharManager only for character managers, and only
            // those get race and knock-down handlers.
            if (character.isCharManager() != null) {
                CharManager mgr = character.isCharManager();
                mgr.C.OnMetatypeChange += new CharacterMetatypeChangedEventHandler(charRaceChanged);
                mgr.OnKnockDown += new CharacterKnockedDownEventHandler(charKnockedDown);
            }

            charNameChanged(m_act, m_act.A.Name);
            charPortraitChanged(m_act, m_act.A.getPortrait());
            labelDurch.Text = m_act.A.getRemainingPasses().ToString();
            labelINI.Text = m_act.A.getCurrentIni().ToString();
            // A neutral start value; updateView right below sets the real damage value.
            progressDamage.Value = 0;
            ContextMenuStrip = m_act.ContextMenu;
            ContextMenuStrip.Opening += new CancelEventHandler(ContextMenuStrip_Opening);
            updateView(m_act);
        }

        /// <summary>
        /// Replaces the default opening with one that drops to the left at the same location. The
        /// handler is attached again afterwards so the next opening is intercepted too, and Cancel
        /// stops the default opening.
        /// </summary>
        void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip cms = (ContextMenuStrip)sender;
            cms.Opening -= ContextMenuStrip_Opening; // Show raises Opening again (endless on Mono)
            cms.Show(cms.Location, ToolStripDropDownDirection.Left);
            cms.Opening += ContextMenuStrip_Opening;
            e.Cancel = true;
        }

        /// <summary>
        /// Messages from the manager appear as a balloon anchored on the portrait.
        /// </summary>
        void charShowMessage(ActorManager sender, string message)
        {
            BalloonTip bt = new BalloonTip(message);
            bt.ShowBalloon(pictureFace);
        }

        void charKnockedDown()
        {
            BalloonTip bt = new BalloonTip(String.Format(Squad_Manager.UI.Messages._0_WasKnockedDown, m_act.A.Name)); 
            bt.ShowBalloon(pictureFace); 
        }

        /// <summary>
        /// Re-renders the name and tooltip title; the portrait is reset only when the character has
        /// no portrait of its own, so the null branch of charPortraitChanged can choose the
        /// fallback image.
        /// </summary>
        void charRaceChanged(Character sender, Actors.Character.Race r)
        {
            charNameChanged(m_act, sender.Name);
            if (sender.getPortrait() == null)
                    charPortraitChanged(m_act, null);
        }

        /// <summary>
        /// The sender is ignored and m_act is read instead. A non-empty TypeName is appended to the
        /// tooltip title, e.g. "Name (TypeName)".
        /// </summary>
        void charNameChanged(ActorManager sender, string newName)
        {
            labelName.Text = newName;
            toolTip.ToolTipTitle = newName;
            if (m_act.A.TypeName.Length > 0)
                toolTip.ToolTipTitle += String.Format(" ({0})", m_act.A.TypeName);
        }

        public ActorManager getActor() { return m_act; }
        public bool isSelected() { return m_isSelected; }
        void charSelected(ActorManager sender, bool selected) 
        {
            setSelectionState(selected); 
        }

        /// <summary>
        /// When selected, a character manager that has a marker also forces that marker selected in
        /// the master layout. The exact type check does not match subclasses of CharManager.
        /// </summary>
        public void setSelectionState(bool isSelected)
        {
            if (m_isSelected == isSelected) return;
            m_isSelected = isSelected;
            if (m_isSelected == true)
            {
                BackColor = Squad_Manager.UI.Form1.Highlight;
                if (m_act.GetType() == typeof(CharManager))
                {
                    CharManager mgr = (CharManager)m_act;
                    if (mgr.hasMarker)
                        Squad_Manager.UI.Form1.getInstance().getMasterLayout().forceMarkerSelected(mgr.getMarker());
                }
            }
            else BackColor = Color.Black;
            Invalidate();
        }

        /// <summary>
        /// Effective pass count used for ordering: remaining passes, minus one if the actor cannot
        /// act, minus one more if a character is dead. Example: 2 remaining, cannot act and dead
        /// gives 0.
        /// </summary>
        public int getPasses()
        {
            int passes = m_act.A.getRemainingPasses();
            if (m_act.A.canAct() == false) passes--;
            if (m_act.GetType() == typeof(CharManager))
            {
                CharManager mgr = (CharManager)m_act;
                if (mgr.C.isDead()) passes--;
            }            
            return passes;
        }

        public int getIni()
        {
            return m_act.A.getCurrentIni();
        }

        public void startNewCombatTurn()
        {
            m_act.startNewCombatTurn();
            updateView(m_act);
        }

        public void nextTurn()
        {
            m_act.A.startNextPass();
            updateView(m_act);
        }

        public ContextMenuStrip getContextMenu() { return m_act.ContextMenu; }

        /// <summary>
        /// Ranks the left tile lower. Passes decide only when the smaller count is 0 or below: 0 vs
        /// 2 returns true, while 1 vs 3 falls through to initiative. Next a non-character ranks
        /// below a character, and two characters are compared by REA, then INT, then AGI. Full ties
        /// return false.
        /// </summary>
        public static bool operator <(CharacterBox lhs, CharacterBox rhs)
        {
            int passesLeft = lhs.getPasses();
            int passesRight = rhs.getPasses();
            int minimum = passesLeft < passesRight ? passesLeft : passesRight;
            if (minimum <= 0)
            {
                if (passesLeft < passesRight) return true;
                else if (passesLeft > passesRight) return false;
            }

            int lhsIni = lhs.getIni();
            int rhsIni = rhs.getIni();

            if (lhsIni < rhsIni) return true;
            else if (lhsIni > rhsIni) return false;

            bool lhsIsChar = false;
            bool rhsIsChar = false;

            if (lhs.m_act.GetType() == typeof(CharManager))
                lhsIsChar = true;

            if (rhs.m_act.GetType() == typeof(CharManager))
                rhsIsChar = true;

            if (lhsIsChar == false && rhsIsChar == true) { return true; }

            if (lhsIsChar == true && rhsIsChar == false) { return false; }

            if (lhsIsChar == true && rhsIsChar == true)
            {
                Character lhsChar = ((CharManager)lhs.m_act).C;
                Character rhsChar = ((CharManager)rhs.m_act).C;

                int lhsReaction = lhsChar.getAttributeValue(Actors.Attribute.Type.REA, false), rhsReaction = rhsChar.getAttributeValue(Actors.Attribute.Type.REA, false);
                if (lhsReaction < rhsReaction) return true;
                else if (lhsReaction > rhsReaction) return false;

                int lhsIntuition = lhsChar.getAttributeValue(Actors.Attribute.Type.INT, false), rhsIntuition = rhsChar.getAttributeValue(Actors.Attribute.Type.INT, false);
                if (lhsIntuition < rhsIntuition) return true;
                else if (lhsIntuition > rhsIntuition) return false;

                int lhsQuickness = lhsChar.getAttributeValue(Actors.Attribute.Type.AGI, false), rhsQuickness = rhsChar.getAttributeValue(Actors.Attribute.Type.AGI, false);
                if (lhsQuickness < rhsQuickness) return true;                
            }

            return false;
        }

        /// <summary>
        /// Mirror of operator &lt;, with the same step order. Full ties, including equal AGI,
        /// return false here as well, so both operators can be false for the same pair.
        /// </summary>
        public static bool operator >(CharacterBox lhs, CharacterBox rhs)
        {
            int passesLeft = lhs.getPasses();
            int passesRight = rhs.getPasses();
            int minimum = passesLeft < passesRight ? passesLeft : passesRight;
            if (minimum <= 0)
            {
                if (passesLeft < passesRight) return false;
                else if (passesLeft > passesRight) return true;
            }

            int lhsIni = lhs.getIni();
            int rhsIni = rhs.getIni();

            if (lhsIni < rhsIni) return false;
            else if (lhsIni > rhsIni) return true;

            bool lhsIsChar = false;
            bool rhsIsChar = false;

            if (lhs.m_act.GetType() == typeof(CharManager))
                lhsIsChar = true;

            if (rhs.m_act.GetType() == typeof(CharManager))
                rhsIsChar = true;

            if (lhsIsChar == false && rhsIsChar == true) { return false; }

            if (lhsIsChar == true && rhsIsChar == false) { return true; }

            if (lhsIsChar == true && rhsIsChar == true)
            {
                Character lhsChar = ((CharManager)lhs.m_act).C;
                Character rhsChar = ((CharManager)rhs.m_act).C;

                int lhsReaction = lhsChar.getAttributeValue(Actors.Attribute.Type.REA, false), rhsReaction = rhsChar.getAttributeValue(Actors.Attribute.Type.REA, false);
                if (lhsReaction > rhsReaction) return true;
                else if (lhsReaction < rhsReaction) return false;

                int lhsIntuition = lhsChar.getAttributeValue(Actors.Attribute.Type.INT, false), rhsIntuition = rhsChar.getAttributeValue(Actors.Attribute.Type.INT, false);
                if (lhsIntuition > rhsIntuition) return true;
                else if (lhsIntuition < rhsIntuition) return false;

                int lhsQuickness = lhsChar.getAttributeValue(Actors.Attribute.Type.AGI, false), rhsQuickness = rhsChar.getAttributeValue(Actors.Attribute.Type.AGI, false);
                if (lhsQuickness > rhsQuickness) return true;
            }

            return false;
        }

        /// <summary>
        /// Delegate used to marshal updateView onto the control's UI thread.
        /// </summary>
        private delegate void updateViewCallback(ActorManager sender);
        /// <summary>
        /// Safe to call from any thread: off the UI thread it re-enters itself through Invoke,
        /// which blocks until the UI thread has run it.
        /// </summary>
        void updateView(ActorManager sender)
        {
            if (InvokeRequired)
            {
                this.Invoke(new updateViewCallback(updateView), new object[] { sender });
                return;
            }

            labelINI.Text = m_act.A.getCurrentIni().ToString();
            labelDurch.Text = m_act.A.getRemainingPasses().ToString();
            // The short info text is only fetched while the alternative view is visible;
            // switchToAlternativeView calls here to fill it when switching.
            if (isAlternativeView())
                lblAdditional.Text = m_act.getAlternativeShortInfo();

            // Scales the damage ratio to the bar: Maximum 100 and ratio 0.456 gives 46.
            // ProgressBar.Value throws if the result leaves the bar's range, so the ratio must map
            // inside it.
            int damage = (int)Math.Round(progressDamage.Maximum * m_act.A.getDamageRatio());
            progressDamage.Value = damage;
            // Overlay priority is dead, then unable to act, then none. The overlay goes into
            // Image, so the portrait in BackgroundImage stays underneath.
            if (m_act.GetType() == typeof(CharManager) && ((CharManager)m_act).C.isDead())
            {
                pictureFace.Image = Properties.Resources.skull;
                ApiInterface.setProgressbarState(progressDamage, ApiInterface.ProgressState.Error);
            }
            else if (m_act.A.canAct() == false)
            {
                pictureFace.Image = Properties.Resources.unconscious;
                ApiInterface.setProgressbarState(progressDamage, ApiInterface.ProgressState.Paused);
            }
            else
            {
                pictureFace.Image = null;
                ApiInterface.setProgressbarState(progressDamage, ApiInterface.ProgressState.Normal);
            }            

            // With no passes left all text is greyed out. The disabled overlay is used only when
            // no dead or unconscious overlay was already set.
            if (m_act.A.getRemainingPasses() <= 0)
            {
                labelName.Enabled = false;
                labelDurch.Enabled = false;
                labelDurchText.Enabled = false;
                labelINI.Enabled = false;
                labelINItext.Enabled = false;
                lblAdditional.Enabled = false;
                if (pictureFace.Image == null)
                {
                    pictureFace.Image = Properties.Resources.disabled;
                }
            }
            else
            {
                labelName.Enabled = true;
                labelDurch.Enabled = true;
                labelDurchText.Enabled = true;
                labelINI.Enabled = true;
                labelINItext.Enabled = true;
                lblAdditional.Enabled = true;
            }
            updateToolTip();
        }

        /// <summary>
        /// Only the portrait's tooltip is refreshed; the other controls keep the texts applied from
        /// resources.
        /// </summary>
        void updateToolTip()
        {
            String loc = m_act.getAdditionalInfo();
            toolTip.SetToolTip(pictureFace, loc);
        }

        void charDamageChanged(ActorManager sender, float ratio)
        {
            updateView(sender);
        }

        void charIniChanged(ActorManager sender, int ini, int passes)
        {
            updateView(sender);
        }

        /// <summary>
        /// A real portrait is scaled to the portrait box width. Without one, characters get a
        /// padded thumbnail of their extended portrait, and other actors the default avatar.
        /// </summary>
        void charPortraitChanged(ActorManager sender, Image im)
        {
            if (im != null)
                pictureFace.BackgroundImage = m_act.getPortraitThumbnail(pictureFace.Width, false);
            else
            {
                CharManager cm = m_act.isCharManager();
                if (cm != null)
                    pictureFace.BackgroundImage = Actors.ActorManager.getPaddedThumbnail(pictureFace.Width, false, cm.C.getPortraitExtended());
                else
                    pictureFace.BackgroundImage = Properties.Resources.Avatar;
            }
        }

        /// <summary>
        /// Raised on every mouse down, with any button, on the tile or on the portrait, name,
        /// counter and damage controls.
        /// </summary>
        public event MouseEventHandler BoxClicked;

        /// <summary>
        /// Where a left-button press began; null means no drag is pending.
        /// </summary>
        private Point? m_dragStartPoint;

        /// <summary>
        /// A drag is armed only for the left button and only for actors that can carry a marker.
        /// </summary>
        private void CharacterBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (BoxClicked != null)
                BoxClicked(this, e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left && m_act.canHasMarker)
                m_dragStartPoint = new Point(e.X, e.Y);
        }

        /// <summary>
        /// A drag starts once the pointer moves at least SystemInformation.DragSize from the press
        /// point on either axis, e.g. 4 pixels when DragSize is 4x4.
        /// </summary>
        private void CharacterBox_MouseMove(object sender, MouseEventArgs e)
        {
            Size dragSize = SystemInformation.DragSize;
            if (m_dragStartPoint.HasValue)
            {
                Point startPoint = (Point)m_dragStartPoint;
                if (Math.Abs(startPoint.X - e.X) >= dragSize.Width ||
                    Math.Abs(startPoint.Y - e.Y) >= dragSize.Height)
                {
                    DataObject d = new DataObject();
                    // Read before the drag, because the drop may give the actor a marker. If
                    // nothing accepted the drop and the actor had none before, removeMarker
                    // returns it to having none.
                    bool ownMarker = m_act.hasMarker;
                    d.SetData(m_act);
                    if (m_act.canHasMarker)
                    {
                        d.SetData(m_act.getMarker());
                    }
                    if (m_act.A.getPortrait() != null)
                        d.SetImage(m_act.A.getPortrait());
                    d.SetText(m_act.A.Name);
                    // DoDragDrop blocks until the drop completes or is cancelled.
                    DragDropEffects ddeResult = this.DoDragDrop(d, DragDropEffects.Move);
                    if (ddeResult == DragDropEffects.None && ownMarker == false)
                    {
                        m_act.removeMarker();
                    }
                    // Cleared so that one press starts at most one drag.
                    m_dragStartPoint = null;
                }
            }
        }

        private void CharacterBox_MouseUp(object sender, MouseEventArgs e)
        {
            m_dragStartPoint = null;
        }

        /// <summary>
        /// The damage bar and the short info line share the tile and are never both visible.
        /// updateView fills the text for the newly shown view.
        /// </summary>
        public void switchToAlternativeView(Boolean showAlternative)
        {
            progressDamage.Visible = !showAlternative;
            lblAdditional.Visible = showAlternative;
            updateView(m_act);
        }

        /// <summary>
        /// The visibility of the short info label is the only record of which view is active.
        /// </summary>
        public bool isAlternativeView()
        {
            return lblAdditional.Visible;
        }

        /// <summary>
        /// Double-clicking the tile or the portrait opens the actor's main window.
        /// </summary>
        private void CharacterBox_DoubleClick(object sender, EventArgs e)
        {
            m_act.openMainWindow();
        }

        /// <summary>
        /// Forwarded so a drag started over the portrait behaves as one started on the tile.
        /// </summary>
        private void pictureFace_MouseMove(object sender, MouseEventArgs e)
        {
            CharacterBox_MouseMove(sender, e);
        }

        private void pictureFace_MouseUp(object sender, MouseEventArgs e)
        {
            CharacterBox_MouseUp(sender, e);
        }

        /// <summary>
        /// Lets the portrait, name, counter and damage controls act as the tile surface for clicks
        /// and drag start.
        /// </summary>
        private void selectionClick(object sender, MouseEventArgs e)
        {
            CharacterBox_MouseDown(sender, e);
        }
    }
}
