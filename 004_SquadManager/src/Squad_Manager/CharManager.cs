/*
 * Binds one Character to its user interface in the squad tool: a damage monitor and a character
 * sheet that each open at most once, a map marker that links back to the manager, the dice test
 * window and the combat dialogs. takeDamage carries the combat flow. It takes the attack from
 * inflictDamage or from a Weapon, runs an optional defense test and a soak test against armor,
 * then writes the result to the character's damage tracks and raises OnKnockDown for heavy hits.
 * Static parse helpers turn XML elements into Skill, Attribute, Armor and Weapon objects, and
 * exportCharacterToFile writes the same element names back. Every constructor runs init first,
 * which loads the skill catalogue shared by all instances while it is still null.
 */
using System;
using System.Drawing;
using System.Xml;
using ImageViewer;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections;
using TranslatorLib;
using System.Xml.Schema;

/// <summary>
/// Parameterless callback type for OnKnockDown, declared in the global namespace rather than inside
/// Squad_Manager.
/// </summary>
public delegate void CharacterKnockedDownEventHandler();

namespace Squad_Manager
{
    public partial class CharManager : MarkerData
    {
        /// <summary>
        /// Raised by takeDamage when the damage that got through from a single attack reaches 10
        /// boxes or the character's KON value.
        /// </summary>
        public event CharacterKnockedDownEventHandler OnKnockDown;

        /// <summary>
        /// Calls every subscriber synchronously on the calling thread and does nothing when no
        /// listener is registered.
        /// </summary>
        protected void raise_OnKnockDown()
        {
            // move the event to a temporary variable to be thread safe:
            CharacterKnockedDownEventHandler handler = OnKnockDown;

            if (handler != null) // test for any listener
            {
                // just raise the event
                handler();
            }
        }

        /// <summary>
        /// Skill catalogue shared by all instances. init fills it on the first construction that
        /// finds it null, and AllSkills exposes it.
        /// </summary>
        protected static Skill[] allSkills = null;
        /// <summary>
        /// The managed character. The C property reads and writes this field, and most methods go
        /// through C.
        /// </summary>
        protected Character m_char;
        /// <summary>
        /// When true, the defense and resistance tests are rolled through DicePoolServiceProvider
        /// and startNewCombatTurn skips the initiative dialog. When false, the player types the
        /// test results into AskForTestResult.
        /// </summary>
        protected bool m_isNSC;
        /// <summary>
        /// Full file path. init resets it to an empty string, and only the FilenameFull setter
        /// assigns a real path.
        /// </summary>
        protected string m_filename;
        /// <summary>
        /// Open damage monitor window, or null. monitorClosed clears it again when the window
        /// closes.
        /// </summary>
        protected DamageMonitor m_monitor;
        /// <summary>
        /// Open character sheet window, or null. sheetClosed clears it when the window closes.
        /// </summary>
        protected CharacterSheet m_sheet;
        /// <summary>
        /// Map marker for this character. It is null until one is placed or built, and again after
        /// removeMarker.
        /// </summary>
        protected Marker m_marker;
        /// <summary>
        /// Squad list entry that Selected and ContextMenu forward to. It is assigned through the
        /// write-only CharBox property.
        /// </summary>
        protected CharacterBox m_box;

        /// <summary>
        /// Loads a character from a file and passes silent on to importFromFile. If init or the
        /// import throws, Dispose runs in the finally block and the exception still propagates to
        /// the caller.
        /// </summary>
        public CharManager(string filename, bool isNSC, bool silent)
        {
            m_char = null;
            m_isNSC = isNSC;
            m_monitor = null;
            m_sheet = null;
            m_marker = null;

            // success only becomes true after the last step, so the finally block can tell a throw
            // from a normal exit without catching the exception.
            bool success = false;
            try
            {
                // init runs first. It loads the shared skill catalogue if needed and resets
                // m_filename to empty, so the constructor does not store the file name it loads
                // from; callers set it through FilenameFull.
                init();
                m_char = importFromFile(filename, silent);

                success = true;
            }
            finally
            {
                if (!success) Dispose();
            }
        }

        /// <summary>
        /// Same as the three-argument constructor, with silent fixed to false.
        /// </summary>
        public CharManager(string filename, bool isNSC)
        {
            m_char = null;
            m_isNSC = isNSC;
            m_monitor = null;
            m_sheet = null;
            m_marker = null;

            bool success = false;
            try
            {
                init();
                m_char = importFromFile(filename, false);

                success = true;
            }
            finally
            {
                if (!success) Dispose();
            }
        }

        /// <summary>
        /// Loads a player character (NSC false) from a file with a non-silent import.
        /// </summary>
        public CharManager(string filename)
        {
            m_char = null;
            m_isNSC = false;
            m_monitor = null;
            m_sheet = null;
            m_marker = null;

            bool success = false;
            try
            {
                init();
                m_char = importFromFile(filename, false);

                success = true;
            }
            finally
            {
                if (!success) Dispose();
            }
        }

        /// <summary>
        /// Wraps a Character that already exists, without reading any file. Only init can fail
        /// here.
        /// </summary>
        public CharManager(Character c, bool isNSC)
        {
            m_char = c;
            m_isNSC = isNSC;
            m_monitor = null;
            m_sheet = null;
            m_marker = null;

            bool success = false;
            try
            {
                init();

                success = true;
            }
            finally
            {
                if (!success) Dispose();
            }
        }

        /// <summary>
        /// Wraps c as a player character (NSC false).
        /// </summary>
        public CharManager(Character c)
        {
            m_char = c;
            m_isNSC = false;
            m_monitor = null;
            m_sheet = null;
            m_marker = null;

            bool success = false;
            try
            {
                init();

                success = true;
            }
            finally
            {
                if (!success) Dispose();
            }
        }


        /// <summary>
        /// The first call creates and shows the damage monitor. Later calls only bring it to the
        /// front until its Closed event clears m_monitor.
        /// </summary>
        public void showDamageMonitor()
        {
            if (m_monitor == null)
            {
                m_monitor = new DamageMonitor();
                // The handler is attached before Show, so closing the window always resets the
                // field and the next call opens a fresh window.
                m_monitor.Closed += new EventHandler(monitorClosed);
                m_monitor.setCharacter(this);
                m_monitor.Show();
            }
            else
            {
                m_monitor.BringToFront();
            }
        }

        /// <summary>
        /// Same single-window pattern as showDamageMonitor, applied to the character sheet.
        /// </summary>
        public void showCharacterSheet()
        {
            if (m_sheet == null)
            {
                m_sheet = new CharacterSheet();
                m_sheet.Closed += new EventHandler(sheetClosed);
                m_sheet.setCharacter(this);
                m_sheet.Show();
            }
            else
            {
                m_sheet.BringToFront();
            }
        }

        /// <summary>
        /// Starts a combat turn for this character. For player characters who are conscious, it
        /// then asks for the initiative result.
        /// </summary>
        public void startNewCombatTurn()
        {
            AskForInitiative afi = null;

            // The character's turn state is advanced first, so the dialog shows the value
            // getCurrentIni returns after C.startNewCombatTurn has run.
            C.startNewCombatTurn();

            if (!NSC && !C.isUnconscious())
            {
                afi = new AskForInitiative();
                afi.setNameAndIni(C.Name, C.getCurrentIni());
                // Cancelling keeps whatever initiative the character already holds.
                if (afi.ShowDialog() == DialogResult.OK)
                {
                    C.setCurrentIni(afi.getIni());
                }
            }
        }

        /// <summary>
        /// Collects DV, AP, hits and options for an attack from the InflictDamage dialog, resolves
        /// the attack through takeDamage and reports the outcome on the status line.
        /// </summary>
        public void inflictDamage()
        {
            InflictDamage infl = null;
            int totalDamage;

            System.Exception badInput = null;

            infl = new InflictDamage();
            // The dialog is given the character's remaining edge before it opens.
            infl.remainingEdge(C.getRemainingEdge());

            if (infl.ShowDialog() == DialogResult.OK)
            {
                int hits;
                int AP;
                int DV;
                // The getters can throw on input they cannot read. The message then goes to the
                // status line and no damage is applied.
                try
                {
                    DV = infl.getDV();
                    AP = infl.getAP();
                    hits = infl.getHits();
                }
                catch (System.Exception e)
                {
                    badInput = e;
                    Form1.statusReport(String.Format("Fehler: {0}", badInput.Message));
                    return;
                }
                totalDamage = takeDamage(DV, AP, hits, infl.isStun(), infl.getSpecialType(), infl.useEdge(), infl.allowDefense(), infl.fullDefense());

                // takeDamage returns the boxes taken, 0 when edge or armor stopped everything, and
                // -1 when the defense test removed all hits. Each case maps to one of the three
                // messages.
                if (totalDamage > 0)
                {
                    Form1.statusReport(String.Format("Der Charakter {0} hat effektiv {1} Kästchen Schaden erlitten.", C.Name, totalDamage));
                }
                else if (totalDamage == 0)
                {
                    Form1.statusReport(String.Format("Der Charakter {0} hat keinen Schaden erlitten.", C.Name));
                }
                else
                {
                    Form1.statusReport(String.Format("Der Charakter {0} ist dem Angriff ausgewichen.", C.Name));
                }
            }
        }

        /// <summary>
        /// Tears down everything tied to this character: the map marker, the open windows and the
        /// edge binding of the dice test window.
        /// </summary>
        public void closeAll()
        {
            removeMarker();

            if (m_monitor != null)
            {
                // Closing raises the Closed handlers, which set m_monitor and m_sheet back to
                // null.
                m_monitor.Close();
            }
            if (m_sheet != null)
            {
                m_sheet.Close();
            }

            // The shared dice window is only detached when it is bound to this very Character
            // object; the check compares references.
            DiceTests dt = Form1.getInstance().getOpenedDiceTestWindow();
            if (dt != null && dt.getConnectedChar() == m_char)
            {
                dt.charUsesEdge(null);
            }
        }

        /// <summary>
        /// Convenience overload that takes DV, AP and damage type from the weapon and treats a
        /// non-physical weapon as stun damage.
        /// </summary>
        public int takeDamage(Weapon w, int hits, bool useEdge, bool allowDodge, bool fullDefense)
        {
            return this.takeDamage(w.DV, w.AP, hits, (!w.IsPhysical), w.Damage, useEdge, allowDodge, fullDefense);
        }

        /// <summary>
        /// Resolves one incoming attack. It returns -1 when hits is 0 or less or the defense test
        /// cancels every hit; otherwise it returns the boxes applied, 0 if edge or soak stopped it
        /// all. Order: optional defense test reduces hits, remaining hits are added to DV, armor
        /// plus AP forms the soak pool, the resistance test or subtract-armor rule reduces DV, the
        /// rest goes on the damage track, and a large amount raises OnKnockDown.
        /// </summary>
        public int takeDamage(int DV, int AP, int hits, bool isStunDamage, Weapon.DamageType type, bool useEdge, bool allowDodge, bool fullDefense)
        {
            // Return codes that callers tell apart; inflictDamage reports -1 as a dodge.
            const int SUCCESS_DODGING = -1;
            const int SUCCESS_NO_DAMAGE = 0;

            int result;     // returns the received damage
            int total;      // speichert temporär die Gesamtpanzerung
            int damage;     // speichert temporär die empfangene Menge von Schaden
            int modifiers;  // vereinigt zeitweilig alle relevanten Modifikatoren

            string armorType = null;

            Skill dodge = null;
            Skill brawl = null;
            Skill weapon = null;
            Skill acrobatics = null;

            AskForTestResult dialogResult = null;
            AskForTestResult dialogResultDV = null;

            DicePoolServiceProvider.TestResult resultDV = null;
            DicePoolServiceProvider.TestResult resultDodge = null;

            // pruefe, ob es ueberhaupt Schaden gibt
            if (hits <= 0)
            {
                // No hits at all counts as dodged. Armor and edge are not consulted and nothing is
                // applied.
                result = SUCCESS_DODGING;
            }
            // wenn mit Edge sowieso kein Schaden auftritt
            else if (HouseRules.isInEffect(HouseRules.Rules.EdgeNegatesFullDamage) && useEdge && C.useEdge())
            {
                // Under this house rule, spending edge cancels the whole attack. C.useEdge is only
                // asked when the caller requested edge, because && stops at a false useEdge.
                result = SUCCESS_NO_DAMAGE;
            }
            // erst die Ausweich-Probe
            else
            {
                // Damage actually put on a track. It stays 0 when the soak absorbs everything,
                // which also makes the final result 0.
                int received = 0;
                // The defense test is skipped for unconscious characters, when the caller forbids
                // it, and under the house rule that treats the fight test as a success test. In
                // those cases all hits go straight to the soak step.
                if (!C.isUnconscious() && allowDodge && !HouseRules.isInEffect(HouseRules.Rules.FightTestAsSuccessTest))
                {
                    // Edge dice for this defense test. Once edge is spent here, useEdge is
                    // cleared, so the resistance test further down does not draw on edge a second
                    // time.
                    int edge = 0;
                    if (useEdge && C.useEdge())
                    {
                        edge = C.getAttributeValue(Attribute.Type.EDG);
                        
                        // With this rule the pool is the remaining edge plus one. Two points left
                        // give 3 dice instead of the full EDG value.
                        if (HouseRules.isInEffect(HouseRules.Rules.OnlyUseRemainingEdgeDice))
                            edge = C.getRemainingEdge() + 1;

                        useEdge = false;
                    }

                    // REA is the attribute half of the defense pool. defense is the skill half and
                    // stays 0 when no usable skill is found.
                    int REA = C.getAttributeValue(Attribute.Type.REA);

                    int defense = 0;
                    String skillName = "";

                    // Skills are looked up by their German names, the form parseSkill stores after
                    // translation. A skill the character lacks comes back null and does not
                    // compete.
                    dodge = C.searchSkill("Ausweichen");
                    acrobatics = C.searchSkill("Akrobatik");

                    // Against blunt attacks, three skills compete: dodging, the skill of a blunt
                    // active weapon and, without full defense, unarmed combat. With full defense,
                    // acrobatics replaces unarmed combat in the comparison and the winning pool is
                    // doubled.
                    if (type == Weapon.DamageType.Blunt)
                    {
                        brawl = C.searchSkill("Waffenloser Kampf");

                        weapon = null;
                        // Only a blunt active weapon lets its skill defend against a blunt attack.
                        if (C.activeWeapon != null && C.activeWeapon.Damage == Weapon.DamageType.Blunt)
                            weapon = C.searchSkill(C.activeWeapon.getRequiredSkillName());


                        if (dodge != null)
                        {
                            defense = dodge.getDice(false);
                            skillName = dodge.getName();
                        }

                        // The strict > keeps the earlier skill on a tie, so dodging wins a tie
                        // with the weapon skill.
                        if (weapon != null && weapon.getDice(false) > defense)
                        {
                            defense = weapon.getDice(false);
                            skillName = weapon.getName();
                        }

                        if (fullDefense)
                        {
                            if (acrobatics != null && acrobatics.getDice(false) > defense)
                            {
                                defense = acrobatics.getDice(false);
                                skillName = acrobatics.getName();
                            }

                            // Doubling only applies when some skill was found. If acrobatics 4
                            // beats dodging 3, the test uses 8 dice and the skill label gets " x2"
                            // appended.
                            if (defense > 0)
                            {
                                defense *= 2;
                                skillName += " x2";
                            }
                        }
                        else if (brawl != null && brawl.getDice(false) > defense)
                        {
                            defense = brawl.getDice(false);
                            skillName = brawl.getName();
                        }
                    }
                    else if (fullDefense)
                    {
                        // For all other damage types a skill counts only under full defense: the
                        // better of dodging and acrobatics, not doubled. Otherwise defense stays 0
                        // and the test uses REA alone.
                        if (dodge != null)
                        {
                            defense = dodge.getDice(false);
                            skillName = dodge.getName();
                        }

                        if (acrobatics != null && acrobatics.getDice(false) > defense)
                        {
                            defense = acrobatics.getDice(false);
                            skillName = acrobatics.getName();
                        }
                    }

                    int resultHits = 0;

                    // ask player/use dice service for test result
                    if (NSC)
                    {
                        // NSC tests are rolled automatically from defense, REA, the attacker's
                        // hits, the edge dice and REA's total modifiers. Only totalHits is used
                        // afterwards.
                        resultDodge = DicePoolServiceProvider.DicePool.rollSuccessTest(defense, REA, hits, edge, C.getTotalModifiers(Attribute.Type.REA));
                        resultHits = resultDodge.totalHits;
                    }
                    else
                    {

                        // Player characters roll themselves. The dialog shows the skill and
                        // attribute pool with modifiers and returns the hits the player enters.
                        dialogResult = new AskForTestResult(C.Name, skillName, defense, Attribute.attrToName(Attribute.Type.REA), REA, C.getTotalModifiers(Attribute.Type.REA));

                        dialogResult.ShowDialog();
                        resultHits = dialogResult.Hits;
                    }

                    // Net hits: each defense hit cancels one attack hit, so 4 attack hits against
                    // 1 defense hit leave 3.
                    hits -= resultHits;

                    // wenn ausgewichen, kein Schaden
                    if (hits <= 0)
                    {
                        // Returning here skips the soak step, the damage track and the knock-down
                        // check.
                        return SUCCESS_DODGING;
                    }
                }

                // Gesamtschaden ermitteln
                DV += hits;

                // Gesamtpanzerung ermitteln
                total = 0;
                // Each net hit raises the damage by one, so DV 6 with 3 net hits becomes 9.
                // armorType is only the label shown in the resistance dialog, with ballistic as
                // the default for bullets.
                armorType = "Ballistikpanzerung";

                // Soak pool per damage type. getCurrentTotalArmor(true) is used only for physical
                // bullets, false everywhere else. AP is added as is, so a negative AP shrinks the
                // pool. Chemical, fire and electrical damage take half the armor rounded up, add
                // the matching protection value and ignore AP.
                switch (type)
                {
                    case Weapon.DamageType.Bullets:
                        if (isStunDamage)
                            total = C.getCurrentTotalArmor(false);
                        else
                            total = C.getCurrentTotalArmor(true);

                        // With armor 9 and AP -2 the pool is 7.
                        total += AP;
                        if (isStunDamage)
                            armorType = "Stoßpanzerung";
                        break;

                    case Weapon.DamageType.FlechetteOnly:
                        // Flechette-only damage is always applied as physical, even when the
                        // caller passed stun.
                        isStunDamage = false;
                        total = C.getCurrentTotalArmor(false) + AP;
                        armorType = "Stoßpanzerung";
                        break;

                    case Weapon.DamageType.Blunt:
                        total = C.getCurrentTotalArmor(false) + AP;
                        armorType = "Stoßpanzerung";
                        break;

                    case Weapon.DamageType.Explosives:
                        total = C.getCurrentTotalArmor(false) + AP;
                        armorType = "Stoßpanzerung";
                        break;

                    case Weapon.DamageType.Chemical:
                        // (armor + 1) / 2 rounds up: armor 7 gives 4, armor 6 gives 3.
                        total = (C.getCurrentTotalArmor(false) + 1) / 2;
                        total += C.getCurrentArmorModChemical(Armor.ModificationType.ChemicalProtection);
                        armorType = "halbe Stoßpanzerung + chemische Isolation";
                        break;

                    case Weapon.DamageType.Fire:
                        total = (C.getCurrentTotalArmor(false) + 1) / 2;    // Feuer ist mehr Hitze als Stoß, daher wird der Stoßparameter durch 2
                        total += C.getCurrentArmorModChemical(Armor.ModificationType.FireResistance);
                        armorType = "halbe Stoßpanzerung + Feuerresistenz";
                        break;

                    case Weapon.DamageType.Electrical:
                        total = (C.getCurrentTotalArmor(false) + 1) / 2;    // Elektrizität ist mehr Hitze als Stoß, daher wird der Stoßparameter durch 2
                        total += C.getCurrentArmorModChemical(Armor.ModificationType.Nonconductivity);
                        armorType = "halbe Stoßpanzerung + elektrische Isolation";
                        break;
                }

                // A large negative AP can push the pool below zero, so it is floored at 0 dice.
                if (total < 0)
                    total = 0;

                // Edge betrifft nur den ersten Wurf: Widerstandsprobe
                int edgeDice = 0;
                // Checked again: if the defense test already spent edge, useEdge is false here and
                // no edge dice are added.
                if (useEdge && C.useEdge())
                {
                    edgeDice = C.getAttributeValue(Attribute.Type.EDG);

                    if (HouseRules.isInEffect(HouseRules.Rules.OnlyUseRemainingEdgeDice))
                        edgeDice = C.getRemainingEdge() + 1;
                }

                damage = 0;
                // By default, damage is the hits of a resistance test using the armor pool and KON
                // against DV. With the SubtractArmorFromDamage rule the pool size itself is
                // subtracted instead, so DV 9 against pool 7 leaves 2.
                if (!HouseRules.isInEffect(HouseRules.Rules.SubtractArmorFromDamage))
                {
                    // ask player/use dice service for test result
                    if (NSC)
                    {
                        // NSC resistance is rolled with 0 modifiers, and DV takes the place the
                        // attacker's hits had in the defense roll.
                        resultDV = DicePoolServiceProvider.DicePool.rollSuccessTest(total, C.getAttributeValue(Attribute.Type.KON), DV, edgeDice, 0);
                        damage = resultDV.totalHits;
                    }
                    else
                    {
                        // The player rolls and enters the resistance hits; the dialog lists the
                        // armor label, the pool and KON.
                        dialogResultDV = new AskForTestResult(C.Name, armorType, total, Attribute.attrToName(Attribute.Type.KON), C.getAttributeValue(Attribute.Type.KON), 0);

                        dialogResultDV.ShowDialog();
                        damage = dialogResultDV.Hits;
                    }
                }
                else
                {
                    damage = total;
                }

                // Ermittele, wieviel Schaden angekommen ist.
                // Kein Normtest, wenn Schaden auf null oder kleiner landet.
                result = DV - damage;
                // When DV - damage is zero or negative, neither branch applies, received stays 0
                // and the method returns 0. Stun damage always lands entirely on the stun track.
                if (isStunDamage && result > 0)
                {
                    // Den empfangenen Schaden angeben, um falls noetig Bewustlosigkeit zu checken
                    received = result;

                    // Betaeubungsschaden wird auf jeden Fall als Stoss angenommen
                    C.addDamage(0, result);
                }
                else if (!isStunDamage && result > 0)
                {
                    // Den empfangenen Schaden angeben, um falls noetig Bewustlosigkeit zu checken
                    received = result;

                    // Physical damage whose raised DV does not exceed the soak pool moves to the
                    // stun track, unless DontConvertPhysicalDamageToStun is on. DV 6 against pool
                    // 7 with 2 resisted puts 4 on stun; DV 8 against pool 7 with 2 resisted puts 6
                    // on physical.
                    int physDamage = result;
                    int stunDamageAdditional = 0;
                    if (DV <= total && !HouseRules.isInEffect(HouseRules.Rules.DontConvertPhysicalDamageToStun))
                    {
                        // Solange es aber noch unter den durchschnittlichen Pgnzerwerten liegt, gilt die "Stoss"
                        stunDamageAdditional = physDamage;
                        physDamage = 0;
                    }

                    C.addDamage(physDamage, stunDamageAdditional);
                }

                // Either threshold triggers OnKnockDown: 10 boxes or more, or at least the KON
                // value (with KON 4, four boxes suffice). Only the damage of this one attack
                // counts.
                if (received >= 10 ||               // deterministisches Bewusstlosigkeit-Kriterium
                    received >= C.getAttributeValue(Attribute.Type.KON)) // das statistische Kriterium
                {
                    raise_OnKnockDown();
                }

                // The return value is never negative on this path, since only the early exits
                // return -1.
                result = received;
            }

            return result;
        }

        /// <summary>
        /// Passes the character's current skills to AddSkill and adds the skill chosen there.
        /// Exceptions from the dialog or from C.addSkill are shown in an error box instead of
        /// propagating.
        /// </summary>
        public void addSkill()
        {
            int i;
            AddSkill addNew = null;
            Skill[] knownSkills = null;
            Skill newSkill = null;

            System.Exception e = null;

            // The skills are copied into an array because the dialog takes a Skill[].
            knownSkills = new Skill[C.getNbOfSkills()];
            for (i = 0; i < C.getNbOfSkills(); i++)
            {
                knownSkills[i] = C.getSkill(i);
            }


            try
            {
                addNew = new AddSkill(knownSkills);
                if (addNew.ShowDialog() == DialogResult.OK)
                {
                    newSkill = addNew.getSkill(C);
                    C.addSkill(newSkill);
                }
            }
            catch (System.Exception ex)
            {
                e = ex;
                MessageBox.Show(e.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Edits only the first armor entry. It is removed before the dialog, so on OK the dialog's
        /// armor replaces it, and on cancel it is put back. On OK, a new armor whose isEffective is
        /// false is not added, so the old entry is gone as well.
        /// </summary>
        public void changeArmor()
        {
            ChangeArmor change = null;
            Armor newArmor;
            Armor oldArmor = null;

            change = new ChangeArmor();
            // The dialog gets the KON value before it is given the current armor.
            change.setConstitution(C.getAttributeValue(Attribute.Type.KON));

            oldArmor = null;
            if (C.getNbOfArmor() > 0)
            {
                oldArmor = C.getArmor(0);
                C.removeArmor(0);
            }

            change.setCurrentArmor(oldArmor);

            if (change.ShowDialog() == DialogResult.OK)
            {
                newArmor = change.getNewArmor();

                if (newArmor.isEffective())
                {
                    // Replacement armor is always marked active.
                    newArmor.IsActive = true;
                    C.addArmor(newArmor);
                }
            }
            else C.addArmor(oldArmor);

        }

        /// <summary>
        /// Adds the weapon built in AddWeapon; cancelling adds nothing.
        /// </summary>
        public void addWeapon()
        {
            AddWeapon adding = null;

            adding = new AddWeapon();

            if (adding.ShowDialog() == DialogResult.OK)
                C.addWeapon(adding.getWeapon());
        }

        /// <summary>
        /// Edits a weapon by taking it out of the list, editing it and adding it back in both
        /// outcomes. The active-weapon slot is moved to the dialog's result when w was active
        /// before. On cancel the original object returns unchanged.
        /// </summary>
        public void modifyWeapon(Weapon w)
        {
            AddWeapon modify = null;

            // Captured before the weapon leaves the list.
            bool wasActive = C.activeWeapon == w;

            C.removeWeapon(w);

            modify = new AddWeapon();
            modify.loadWeapon(w);

            if (modify.ShowDialog() == DialogResult.OK)
            {
                // On OK, w now refers to the dialog's weapon, which is what gets added and, if
                // needed, made active.
                w = modify.getWeapon();
            }

            C.addWeapon(w);

            if (wasActive) C.activeWeapon = w;
        }

        /// <summary>
        /// Adopts a given marker and labels it with the character's name and, if present, the
        /// portrait. It links the marker back to this manager through Data and puts it on the map
        /// when a map image is loaded.
        /// </summary>
        public void setMarker(Marker marker)
        {
            m_marker = marker;
            m_marker.Name = C.Name;

            if (C.getPortrait() != null)
            {
                m_marker.Pic = C.getPortrait();
            }

            m_marker.Data = this;

            showMarker();
        }

        /// <summary>
        /// Interactive variant that needs a loaded map image first. It reuses the current marker if
        /// there is one, otherwise lets the user create one in SelectMarker, then adds the marker
        /// to the layout. Cancelling leaves m_marker null and adds nothing.
        /// </summary>
        public void setMarker()
        {
            SelectMarker sm = null;

            if (Form1.getInstance().getMasterLayout().Image == null)
            {
                MessageBox.Show(Form1.getInstance(), "Es muss erst ein Plan geladen werden.", "Squad Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                if (m_marker == null)
                {
                    sm = new SelectMarker();
                    sm.setMarkerName(C.Name);
                    sm.setMarkerData(this);

                    if (C.getPortrait() != null)
                    {
                        sm.setMarkerImage(C.getPortrait());
                    }

                    if (sm.ShowDialog() == DialogResult.OK)
                    {
                        m_marker = sm.getMarker();
                    }
                }

                if (m_marker != null)
                    Form1.getInstance().getMasterLayout().addMarker(m_marker);
            }
        }

        /// <summary>
        /// Adds the marker only when both a marker and a map image exist; otherwise nothing
        /// happens.
        /// </summary>
        public void showMarker()
        {
            if (m_marker != null && Form1.getInstance().getMasterLayout().Image != null)
            {
                Form1.getInstance().getMasterLayout().addMarker(m_marker);
            }
        }

        /// <summary>
        /// Asks the layout to remove the marker, then forgets it, so a later getMarker builds a
        /// fresh one.
        /// </summary>
        public void removeMarker()
        {
            Form1.getInstance().getMasterLayout().removeMarker(m_marker);

            m_marker = null;
        }

        /// <summary>
        /// Lazily builds a circle marker with the character's name, portrait and a Data link to
        /// this manager, but does not add it to the layout. After this call hasMarker is true.
        /// </summary>
        public Marker getMarker()
        {
            if (m_marker == null)
            {
                m_marker = new Marker(Marker.Style.Circle);
                m_marker.Name = C.Name;

                if (C.getPortrait() != null)
                {
                    m_marker.Pic = C.getPortrait();
                }

                m_marker.Data = this;
            }

            return m_marker;
        }

        public bool hasMarker
        {
            get
            {
                return (m_marker != null);
            }
        }

        /// <summary>
        /// Shallow comparison by NSC flag and stored file path only; the Character objects are not
        /// compared. Two managers with the same flag and the same empty path count as equal.
        /// </summary>
        public bool quickEquals(CharManager other)
        {
            if (m_isNSC != other.m_isNSC)
            {
                return false;
            }
            if (m_filename != other.m_filename)
            {
                return false;
            }
            return true;
        }

        public Character C
        {
            get { return m_char; }
            set { m_char = value; }
        }

        public bool NSC
        {
            get { return m_isNSC; }
            set { m_isNSC = value; }
        }

        /// <summary>
        /// Returns the text after the last backslash, so a path ending in \a.xml gives a.xml. With
        /// no backslash, LastIndexOf gives -1 and the whole path is returned.
        /// </summary>
        public string Filename
        {
            get { return m_filename.Substring(m_filename.LastIndexOf("\\") + 1); }
        }

        /// <summary>
        /// Returns everything before the last backslash, without the separator.
        /// </summary>
        public string Filepath
        {
            get { return m_filename.Substring(0, m_filename.LastIndexOf("\\")); }
        }

        public string FilenameFull
        {
            get { return m_filename; }
            // Null is ignored, so m_filename keeps its previous string.
            set { if (value != null) m_filename = value; }
        }

        public CharacterBox CharBox
        {
            set { m_box = value; }
        }

        /// <summary>
        /// Stays null if the catalogue could not be loaded, since init only reports load errors.
        /// </summary>
        public static Skill[] AllSkills
        {
            get { return allSkills; }
        }

        /// <summary>
        /// MarkerData callback that forwards the marker's selection state to the squad list entry.
        /// </summary>
        public override void Selected(bool selected)
        {
            m_box.setSelectionState(selected);
        }

        /// <summary>
        /// Supplies the squad list entry's context menu as the marker's menu.
        /// </summary>
        public override ContextMenuStrip ContextMenu()
        {
            return m_box.getContextMenu();
        }

        /// <summary>
        /// Opens the shared dice test window for a skill test; unconscious characters get a warning
        /// instead. The pool is built from s.getAttribute() and s.Rank, and the limit from the
        /// total modifiers of the skill's linked attribute.
        /// </summary>
        public void skillTest(Skill s)
        {
            DiceTests dt = null;

            if (C.isUnconscious())
            {
                MessageBox.Show("Der Charakter ist bewusstlos und kann keine Probe mehr ablegen!", C.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                dt = Form1.getInstance().openDiceTestWindow();
                dt.charUsesEdge(C);// muss (!) vor prepareTest aufgerufen werden!
                int limit = C.getTotalModifiers(s.getLinkedAttribute().t);

                dt.prepareTest(s.getAttribute(), s.Rank, 0, limit, 1);
            }
        }

        /// <summary>
        /// Attribute-pair test with the values of A and B. The limit is the smaller of the two
        /// attributes' total modifiers, so 5 and 3 give 3. Unconscious characters only get a
        /// warning.
        /// </summary>
        public void attributeTest(Attribute.Type A, Attribute.Type B)
        {
            DiceTests dt = null;

            if (C.isUnconscious())
            {
                MessageBox.Show("Der Charakter ist bewusstlos und kann keine Probe mehr ablegen!", C.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                dt = Form1.getInstance().openDiceTestWindow();
                dt.charUsesEdge(C);// muss (!) vor prepareTest aufgerufen werden!

                int limit;
                int limitA = C.getTotalModifiers(A);
                int limitB = C.getTotalModifiers(B);

                // The smaller limit is taken so that neither attribute's limit is exceeded.
                limit = Math.Min(limitA, limitB);

                dt.prepareTest(C.getAttributeValue(A, false), C.getAttributeValue(B, false), 0, limit, 1);
            }
        }

        /// <summary>
        /// Lets the user pick an image file. On success it stores both the bitmap and its path, so
        /// exportCharacterToFile can write the path instead of embedding the image. Load errors are
        /// shown and the old portrait stays.
        /// </summary>
        public void loadCharImage()
        {
            OpenFileDialog ofd = null;
            System.Exception e = null;
            Image newImage = null;

            ofd = new OpenFileDialog();
            ofd.Title = "Charakterbild laden";
            ofd.Filter = "Alle Bilder (PNG, JPEG, Bitmap, GIF, TIF)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif|Bitmap|*.bmp|JPEG|*.jpg;*.jpeg|Portable Network Graphics (PNG)|*.png|Tagged Image Format (TIF)|*.tif";
            ofd.ReadOnlyChecked = true;
            ofd.InitialDirectory = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTER_IMAGES);

            if (ofd.ShowDialog() == DialogResult.OK && File.Exists(ofd.FileName))
            {
                // Bitmap construction sits inside the try, so an unreadable or non-image file is
                // reported instead of thrown.
                try
                {
                    newImage = new Bitmap(ofd.FileName);

                    m_char.setPortrait(newImage);
                    m_char.setPortraitFilename(ofd.FileName);
                }
                catch (System.Exception ex)
                {
                    e = ex;
                    MessageBox.Show(String.Format("Beim Laden des Charakterbildes ist ein Fehler aufgetreten:\n{0}", e.Message), "Charakterbild laden", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Asks for an XML target in the default character folder and delegates to
        /// exportCharacterToFile; cancel does nothing. The chosen path is not stored in m_filename.
        /// </summary>
        public void exportCharacter()
        {
            SaveFileDialog sfd = null;
            string filename = null;

            sfd = new SaveFileDialog();
            sfd.Filter = "XML|*.xml";
            sfd.InitialDirectory = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS);

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filename = sfd.FileName;
                exportCharacterToFile(filename);
            }
        }

        /// <summary>
        /// Builds a Skill from a Skill element: the name from its name attribute (translated
        /// English to German), the linked attribute from LinkedAttribute or inherited through def,
        /// Rank (0 if absent), an optional Specialization and, recursively, the child skills of a
        /// Group. Each child is found by a fresh scan from FirstChild, so order does not matter and
        /// only the first match per name counts.
        /// </summary>
        protected static Skill parseSkill(XmlNode node, Attribute def)
        {
            XmlNode cur = null;
            string attrType = null;
            XmlNode grp = null;
            Skill ret = null;
            string name = null;
            int value = 0;

            cur = null;
            attrType = null;
            grp = null;
            ret = null;

            // A skill element without a name attribute throws a NullReferenceException here and
            // aborts the parse.
            name = node.Attributes["name"].InnerText;

            value = 0;

            cur = node.FirstChild;
            while (cur != null && cur.Name != "LinkedAttribute")
            {
                cur = cur.NextSibling;
            }

            if (cur != null)
            {
                attrType = cur.InnerText;

                // The Attribute built here only carries the type; its values are all zero. Only
                // these ten English names are accepted, and anything else throws.
                if (attrType == "Body") def = new Attribute(0, 0, 0, Attribute.Type.KON);
                else if (attrType == "Agility") def = new Attribute(0, 0, 0, Attribute.Type.GES);
                else if (attrType == "Reaction") def = new Attribute(0, 0, 0, Attribute.Type.REA);
                else if (attrType == "Strength") def = new Attribute(0, 0, 0, Attribute.Type.STR);
                else if (attrType == "Charisma") def = new Attribute(0, 0, 0, Attribute.Type.CHA);
                else if (attrType == "Intuition") def = new Attribute(0, 0, 0, Attribute.Type.INT);
                else if (attrType == "Logic") def = new Attribute(0, 0, 0, Attribute.Type.LOG);
                else if (attrType == "Willpower") def = new Attribute(0, 0, 0, Attribute.Type.WIL);
                else if (attrType == "Magic") def = new Attribute(0, 0, 0, Attribute.Type.MAG);
                else if (attrType == "Resonance") def = new Attribute(0, 0, 0, Attribute.Type.RES);
                else throw new System.Exception(String.Format("Falsches Attribut: \"{0}\"", attrType));
            }

            // A skill needs its own LinkedAttribute or an inherited one. Top-level catalogue
            // skills are parsed with def null, so they must name one.
            if (def == null)
            {
                throw new System.Exception(String.Format("Fehlendes Attribut für \"{0}\"", name));
            }

            cur = node.FirstChild;
            while (cur != null && cur.Name != "Rank")
            {
                cur = cur.NextSibling;
            }

            if (cur != null)
            {
                // Convert.ToInt32 throws a FormatException for non-numeric Rank text.
                value = Convert.ToInt32(cur.InnerText);
            }

            ret = new Skill(Translator.EnglishToGerman(name), def, value);

            cur = node.FirstChild;
            while (cur != null && cur.Name != "Specialization")
            {
                cur = cur.NextSibling;
            }

            if (cur != null)
            {
                ret.Specialization = cur.InnerText;
            }

            cur = node.FirstChild;
            while (cur != null && cur.Name != "Group")
            {
                cur = cur.NextSibling;
            }

            if (cur != null)
            {
                // Group members receive this skill's attribute as their default, so they only need
                // LinkedAttribute when it differs, which matches what exportCharacterToFile
                // writes.
                grp = cur.FirstChild;

                while (grp != null)
                {
                    if (grp.Name == "Skill")
                    {
                        ret.addSkillToGroup(parseSkill(grp, def));
                    }

                    grp = grp.NextSibling;
                }
            }

            return ret;
        }

        /// <summary>
        /// Entry point for top-level skills, which have no inherited attribute.
        /// </summary>
        protected static Skill parseSkill(XmlNode node)
        {
            Skill ret = parseSkill(node, null);
            return ret;
        }

        /// <summary>
        /// Reads an Attribute element: the type from its type attribute (KON when absent), then
        /// naturalValue, augmentedValue and naturalMaximum children. Other children are ignored,
        /// and repeated ones overwrite earlier ones. If any of the three ends up 0, whether missing
        /// or written as 0, it throws, so an attribute value of 0 cannot be imported.
        /// </summary>
        protected static Attribute parseAttribute(XmlNode node)
        {
            XmlAttribute subatt = null;
            XmlNode subnode;
            Attribute.Type type = Attribute.Type.KON;
            int natMax, natVal, augVal;

            subatt = null;
            IEnumerator subatts = null;
            subnode = null;

            natMax = 0;
            natVal = 0;
            augVal = 0;

            subatts = node.Attributes.GetEnumerator();
            while (subatts.MoveNext())
            {
                subatt = (XmlAttribute)subatts.Current;
                if (subatt.Name == "type")
                {
                    // Only these eight names are accepted; Magic or Resonance as a type throws
                    // here, although parseSkill accepts them as linked attributes.
                    if (subatt.Value == "Body") type = Attribute.Type.KON;
                    else if (subatt.Value == "Agility") type = Attribute.Type.GES;
                    else if (subatt.Value == "Reaction") type = Attribute.Type.REA;
                    else if (subatt.Value == "Strength") type = Attribute.Type.STR;
                    else if (subatt.Value == "Charisma") type = Attribute.Type.CHA;
                    else if (subatt.Value == "Intuition") type = Attribute.Type.INT;
                    else if (subatt.Value == "Logic") type = Attribute.Type.LOG;
                    else if (subatt.Value == "Willpower") type = Attribute.Type.WIL;
                    else throw new System.Exception(String.Format("Falscher Attributstyp: \"{0}\"", subatt.Value));
                }
            }

            IEnumerator subnodes = node.ChildNodes.GetEnumerator();
            while (subnodes.MoveNext())
            {
                subnode = (XmlNode)subnodes.Current;
                if (subnode.Name == "naturalValue") natVal = Convert.ToInt32(subnode.InnerText);
                else if (subnode.Name == "augmentedValue") augVal = Convert.ToInt32(subnode.InnerText);
                else if (subnode.Name == "naturalMaximum") natMax = Convert.ToInt32(subnode.InnerText);
            }

            if (natMax == 0 || natVal == 0 || augVal == 0)
            {
                throw new System.Exception(String.Format("Attribut \"{0}\" ist unvollständig (max: {1}, nat: {2}, aug: {3})", Attribute.attrToName(type), natMax, natVal, augVal));
            }

            Attribute ret = new Attribute(natMax, natVal, augVal, type);

            return ret;
        }

        /// <summary>
        /// Builds an Armor from the Name, Additive and active attributes and the known child
        /// elements. Flags are only set by the exact text "true", unknown children are ignored, and
        /// missing values keep the Armor defaults. The attribute names are case-sensitive and match
        /// what exportCharacterToFile writes.
        /// </summary>
        protected static Armor parseArmor(XmlNode node)
        {
            XmlNode child;
            Armor ret = null;

            child = null;

            ret = new Armor();

            if (node.Attributes["Name"] != null)
            {
                ret.Name = node.Attributes["Name"].InnerText;
            }

            if (node.Attributes["Additive"] != null && node.Attributes["Additive"].InnerText == "true")
            {
                ret.IsAdditive = true;
            }

            if (node.Attributes["active"] != null && node.Attributes["active"].InnerText == "true")
            {
                ret.IsActive = true;
            }

            IEnumerator children = node.ChildNodes.GetEnumerator();
            while (children.MoveNext())
            {
                child = (XmlNode)children.Current;
                // Convert.ToInt32 throws on non-numeric text for any of these values, which aborts
                // the whole import.
                if (child.Name == "Ballistic")
                {
                    ret.Ballistic = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "Impact")
                {
                    ret.Impact = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "ChemicalProtection")
                {
                    ret.ChemicalProtection = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "FireResistance")
                {
                    ret.FireResistance = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "Insulation")
                {
                    ret.Insulation = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "Nonconductivity")
                {
                    ret.Nonconductivity = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "ThermalDamping")
                {
                    ret.ThermalDamping = Convert.ToInt32(child.InnerText);
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads a Weapon element into a Weapon. isActive is an optional output through a pointer,
        /// which needs an unsafe context; when not null it receives whether the element carries
        /// active="true". Children may come in any order, later duplicates overwrite earlier ones,
        /// and fields not given keep the defaults set below.
        /// </summary>
        protected static unsafe Weapon parseWeapon(XmlNode node, bool* isActive)
        {
            const char DELIMETER = ' ';

            XmlNode child;
            Weapon ret = null;
            Weapon.FireModeFlag fireModes;

            XmlAttribute attr;
            string comment;
            int DV, AP, RC, RCadd, ammoSize;
            bool isPhysical;
            Weapon.WeaponType type, rangeType;
            Weapon.DamageType dmgType;
            Weapon.AmmunitionType ammoType;
            string name;

            attr = null;
            comment = null;
            child = null;
            char[] delim = null;
            string[] fireArr = null;
            IEnumerator modifications = null;
            XmlNode mod = null;

            ret = null;

            name = node.Attributes["name"].InnerText;

            // false is written first, so a caller passing a pointer always gets a defined value.
            if (isActive != null)
            {
                *isActive = false;
                attr = node.Attributes["active"];
                if (attr != null && attr.InnerText == "true")
                {
                    *isActive = true;
                }
            }

            isPhysical = true;
            comment = null;

            // Defaults: DV -1 when there is no DV element, physical damage, Bullets, Clip
            // ammunition, and UNKNOWN type and range.
            DV = -1;
            AP = 0;
            RC = 0;
            RCadd = 0;
            ammoSize = 0;
            type = Weapon.WeaponType.UNKNOWN;
            rangeType = Weapon.WeaponType.UNKNOWN;
            dmgType = Weapon.DamageType.Bullets;
            ammoType = Weapon.AmmunitionType.Clip;

            fireModes = Weapon.FireModeFlag.NONE;

            Weapon.SpecialModificationFlag mods = Weapon.SpecialModificationFlag.NONE;

            child = node.FirstChild;
            while (child != null)
            {
                if (child.Name == "DV")
                {
                    DV = Convert.ToInt32(child.InnerText);
                    // Only the exact text "false" marks the damage as non-physical; an absent or
                    // other value keeps it physical.
                    if (child.Attributes["physical"] != null && child.Attributes["physical"].InnerText == "false")
                    {
                        isPhysical = false;
                    }
                }
                else if (child.Name == "AP")
                {
                    AP = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "RC")
                {
                    RC = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "RCadditional")
                {
                    RCadd = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "AmmoSize")
                {
                    ammoSize = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "AmmunitionType")
                {
                    // AmmunitionType is parsed case-insensitively and DamageType below
                    // case-sensitively. Unknown names make Enum.Parse throw an ArgumentException.
                    ammoType = (Weapon.AmmunitionType)(Enum.Parse(typeof(Weapon.AmmunitionType), child.InnerText, true));
                }
                else if (child.Name == "DamageType")
                {
                    dmgType = (Weapon.DamageType)(Enum.Parse(typeof(Weapon.DamageType), child.InnerText));
                }
                else if (child.Name == "Type")
                {
                    type = Weapon.typeFromString(child.InnerText);
                }
                else if (child.Name == "RangeType")
                {
                    rangeType = Weapon.typeFromString(child.InnerText);
                }
                else if (child.Name == "FireModes")
                {
                    delim = new char[1];
                    delim[0] = DELIMETER;
                    // Modes are codes separated by spaces. "SS" replaces everything gathered so
                    // far with SingleShot and ends the scan, so "SA SS FA" yields SingleShot
                    // alone, while "SA BF" yields SemiAutomatic|BurstFire. Unknown codes are
                    // skipped.
                    fireArr = child.InnerText.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string mode in fireArr)
                    {
                        if (mode == "SS")
                        {
                            fireModes = Weapon.FireModeFlag.SingleShot;
                            break;
                        }
                        else if (mode == "SA") fireModes |= Weapon.FireModeFlag.SemiAutomatic;
                        else if (mode == "BF") fireModes |= Weapon.FireModeFlag.BurstFire;
                        else if (mode == "FA") fireModes |= Weapon.FireModeFlag.FullAuto;
                    }

                }
                else if (child.Name == "Modifications")
                {
                    modifications = child.ChildNodes.GetEnumerator();
                    while (modifications.MoveNext())
                    {
                        mod = (XmlNode)modifications.Current;
                        // Each Modification child's text must name a SpecialModificationFlag
                        // (case-insensitive). The flags are ORed together.
                        Weapon.SpecialModificationFlag currentMod = (Weapon.SpecialModificationFlag)(Enum.Parse(typeof(Weapon.SpecialModificationFlag), mod.InnerText, true));
                        mods |= currentMod;
                    }
                }
                else if (child.Name == "Comment")
                {
                    comment = child.InnerText;
                }


                child = child.NextSibling;
            }

            // Name, DV, AP, physical flag and type go through the constructor; the other fields
            // are assigned afterwards.
            ret = new Weapon(name, DV, AP, isPhysical, type);
            ret.RC = RC;
            ret.RcAdditional = RCadd;
            ret.AmmoSize = ammoSize;
            ret.AmmoType = ammoType;
            ret.Damage = dmgType;
            ret.Comment = comment;

            // RangeType is only set when given, so otherwise the Weapon keeps what its constructor
            // chose. The exporter omits RangeType when it equals Type.
            if (rangeType != Weapon.WeaponType.UNKNOWN)
            {
                ret.RangeType = rangeType;
            }

            // Fire modes are cleared first so that only the modes read from the file remain.
            ret.clearFireMode(Weapon.FireModeFlag.ALL);
            ret.addFireMode(fireModes);

            ret.addModification(mods);

            return ret;
        }

        /// <summary>
        /// Writes the character as indented UTF-8 XML in the element structure the parse helpers
        /// read: name, story, metatype, optional size, weight and picture, magic status, Essence,
        /// Edge, Passes and Attributes, then Skills, Armors and Weapons when present. Names are
        /// translated German to English on the way out, the reverse of the import. Any exception is
        /// shown in an error box and not rethrown.
        /// </summary>
        public void exportCharacterToFile(string filename)
        {
            const string NS = "http://www.character-files.example/sr/characters.xsd";

            XmlTextWriter writer = null;
            string ns = null;
            Skill skill, ss;
            Attribute.Type it;
            Weapon w;
            Armor a;

            string importedString = null;

            byte[] bytes = null;
            ImageConverter ic = null;

            bytes = null;
            importedString = null;
            skill = null;
            ss = null;
            a = null;
            w = null;
            Weapon.SpecialModificationFlag mod;
            IEnumerator enumMods = null;

            System.Exception e;

            try
            {
                ns = NS;
                // XmlTextWriter creates the file, or overwrites an existing one.
                writer = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 1;
                // Each nesting level is indented by one tab.
                writer.IndentChar = (char)9;   // tabulator
                writer.WriteStartDocument(true);
                // Root Shadowrun with a single Character child. Elements are written in the ns
                // namespace, XML attributes without a namespace.
                writer.WriteStartElement("Shadowrun", ns);

                writer.WriteStartElement("Character", ns);

                // Autorenkennung
                DateTime dt = DateTime.Now;
                // The comment records the export time together with the application name and
                // version.
                writer.WriteComment(String.Format("Exportiert am {0} durch {1} v{2}", dt, Application.ProductName, Application.ProductVersion));

                writer.WriteElementString("Name", ns, C.Name);

                // Biographiesection
                if (!String.IsNullOrEmpty(C.Story))
                {
                    writer.WriteElementString("Story", ns, C.Story);
                }

                // Metatype
                writer.WriteElementString("Metatype", ns, Translator.GermanToEnglish(Character.raceToString(C.charRace)));

                // Size and weight (optional)
                if (C.Size > 0.0)
                {
                    // Size and Weight are written as float through ToString, which uses the
                    // current culture's decimal separator.
                    float size = (float)C.Size;
                    writer.WriteElementString("Size", ns, size.ToString());
                }
                if (C.Weight > 0.0)
                {
                    float weight = (float)C.Weight;
                    writer.WriteElementString("Weight", ns, weight.ToString());
                }

                // Picture (optional)
                if (C.getPortrait() != null)
                {
                    importedString = C.getPortraitFilename();
                    // A file path is written when one is known and Base64 is not preferred. A null
                    // filename, the marker value "BASE64" or the option forces the image bytes to
                    // be embedded instead.
                    if (importedString != null && importedString != "BASE64" && !Options.PreferBase64ImagesForChars)
                    {
                        // Attribute "Picture" nur setzen, wenn tatsächlich ein Dateiname vergeben wurde, sonst nimm das Bild
                        writer.WriteElementString("PictureFilename", ns, C.getPortraitFilename());
                    }
                    else
                    {
                        ic = new ImageConverter();
                        // ImageConverter turns the image into a byte array, and the Base64 text is
                        // split into lines.
                        bytes = (byte[])ic.ConvertTo(C.getPortrait(), typeof(Byte[]));
                        importedString = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
                        writer.WriteElementString("Picture", ns, importedString);
                    }
                }

                // Awakened
                writer.WriteElementString("Awakened", ns, Translator.GermanToEnglish(Character.awakenedToString(C.getMagicalStatus())));

                // Technomancers store the MAG attribute value under Resonance and other awakened
                // statuses under Magic; unawakened characters write neither.
                if (C.getMagicalStatus() == Character.Awakened.TECHONMANCER)
                {
                    int res = C.getAttributeValue(Attribute.Type.MAG, false);
                    writer.WriteElementString("Resonance", ns, res.ToString());
                }
                else if (C.getMagicalStatus() != Character.Awakened.UNAWAKENED)
                {
                    int mag = C.getAttributeValue(Attribute.Type.MAG, false);
                    writer.WriteElementString("Magic", ns, mag.ToString());
                }

                // Essence
                float genessence = C.getEssence();
                writer.WriteElementString("Essence", ns, genessence.ToString());

                // Edge
                int edge = C.getAttributeValue(Attribute.Type.EDG, false);
                writer.WriteElementString("Edge", ns, edge.ToString());

                // Passes
                int con = C.getAttributeValue(Attribute.Type.PASS, false);
                writer.WriteElementString("Passes", ns, con.ToString());

                // Attributes
                writer.WriteStartElement("Attributes", ns);

                // Eight attributes are exported, starting at Attribute.resetIterator and advancing
                // with nextIterator. Each gets its natural value, augmented value and natural
                // maximum, the three children parseAttribute requires to be non-zero.
                it = Attribute.resetIterator();
                for (int i = 0; i < 8; i++)
                {
                    writer.WriteStartElement("Attribute", ns);

                    writer.WriteAttributeString("type", Translator.GermanToEnglish(Attribute.attrToName(it)));

                    int natVal = C.getAttributeValue(it, true);
                    writer.WriteElementString("naturalValue", ns, natVal.ToString());

                    int value = C.getAttributeValue(it, false);
                    writer.WriteElementString("augmentedValue", ns, value.ToString());

                    int maxi = C.getAttributeMaximum(it, true);
                    writer.WriteElementString("naturalMaximum", ns, maxi.ToString());

                    writer.WriteEndElement();

                    it = Attribute.nextIterator();
                }

                writer.WriteEndElement();

                if (C.getNbOfSkills() > 0)
                {
                    writer.WriteStartElement("Skills", ns);

                    for (int i = 0; i < C.getNbOfSkills(); i++)
                    {
                        // Top-level skills get Rank and LinkedAttribute. Group members get only a
                        // name, LinkedAttribute when it differs from the group's, and
                        // Specialization.
                        writer.WriteStartElement("Skill", ns);
                        skill = C.getSkill(i);

                        writer.WriteAttributeString("name", Translator.GermanToEnglish(skill.getName()));
                        int skillRating = skill.Rank;
                        writer.WriteElementString("Rank", ns, skillRating.ToString());
                        writer.WriteElementString("LinkedAttribute", ns, Translator.GermanToEnglish(Attribute.attrToName(skill.getLinkedAttribute().t)));

                        if (skill.isGroup())
                        {
                            writer.WriteStartElement("Group", ns);

                            for (int j = 0; j < skill.Group.Length; j++)
                            {
                                writer.WriteStartElement("Skill", ns);

                                ss = skill.Group[j];
                                writer.WriteAttributeString("name", Translator.GermanToEnglish(ss.getName()));

                                if (ss.getLinkedAttribute().t != skill.getLinkedAttribute().t)
                                    writer.WriteElementString("LinkedAttribute", ns, Translator.GermanToEnglish(Attribute.attrToName(ss.getLinkedAttribute().t)));
                                if (ss.isSpecialized())
                                    writer.WriteElementString("Specialization", ns, ss.Specialization);

                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }

                        if (skill.isSpecialized())
                        {
                            writer.WriteElementString("Specialization", ns, skill.Specialization);
                        }

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                if (C.getNbOfArmor() > 0)
                {
                    writer.WriteStartElement("Armors", ns);
                    for (int i = 0; i < C.getNbOfArmor(); i++)
                    {
                        a = C.getArmor(i);
                        writer.WriteStartElement("Armor", ns);

                        // Name, active and Additive are only written when set, matching
                        // parseArmor's defaults. Ballistic and Impact are always written, the
                        // protection values only when positive.
                        if (a.Name != null && a.Name != "")
                        {
                            writer.WriteAttributeString("Name", a.Name);
                        }

                        if (a.IsActive)
                        {
                            writer.WriteAttributeString("active", "true");
                        }

                        if (a.IsAdditive)
                        {
                            writer.WriteAttributeString("Additive", "true");
                        }

                        int ball = a.Ballistic;
                        writer.WriteElementString("Ballistic", ns, ball.ToString());
                        int impa = a.Impact;
                        writer.WriteElementString("Impact", ns, impa.ToString());
                        if (a.ChemicalProtection > 0)
                        {
                            int protChem = a.ChemicalProtection;
                            writer.WriteElementString("ChemicalProtection", ns, protChem.ToString());
                        }
                        if (a.FireResistance > 0)
                        {
                            int protFire = a.FireResistance;
                            writer.WriteElementString("FireResistance", ns, protFire.ToString());
                        }
                        if (a.Insulation > 0)
                        {
                            int protElec = a.Insulation;
                            writer.WriteElementString("Insulation", ns, protElec.ToString());
                        }
                        if (a.Nonconductivity > 0)
                        {
                            int protElec = a.Nonconductivity;
                            writer.WriteElementString("Nonconductivity", ns, protElec.ToString());
                        }
                        if (a.ThermalDamping > 0)
                        {
                            int protTherm = a.ThermalDamping;
                            writer.WriteElementString("ThermalDamping", ns, protTherm.ToString());
                        }

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                if (C.getNbOfWeapons() > 0)
                {
                    writer.WriteStartElement("Weapons", ns);
                    for (int i = 0; i < C.getNbOfWeapons(); i++)
                    {
                        writer.WriteStartElement("Weapon", ns);

                        w = C.getWeapon(i);
                        writer.WriteAttributeString("name", w.Name);

                        // The active weapon is recognised by reference and flagged, so parseWeapon
                        // can report it back through isActive.
                        if (w == C.activeWeapon)
                        {
                            writer.WriteAttributeString("active", "true");
                        }

                        // DV is written as element text with the physical flag as an attribute,
                        // the form parseWeapon checks.
                        writer.WriteStartElement("DV", ns);
                        string isPhysicalDV = (w.IsPhysical) ? "true" : "false";
                        writer.WriteAttributeString("physical", isPhysicalDV);
                        int dam = w.DV;
                        writer.WriteString(dam.ToString());
                        writer.WriteEndElement();

                        int ap = w.AP;
                        writer.WriteElementString("AP", ns, ap.ToString());

                        // RC and RCadditional are written together, only when their sum is
                        // positive; on import, missing values default to 0.
                        if (w.RC + w.RcAdditional > 0)
                        {
                            int RC = w.RC;
                            writer.WriteElementString("RC", ns, RC.ToString());
                            int RCadditional = w.RcAdditional;
                            writer.WriteElementString("RCadditional", ns, RCadditional.ToString());
                        }

                        int ammo = w.AmmoSize;
                        writer.WriteElementString("AmmoSize", ns, ammo.ToString());

                        // The defaults Clip and Bullets are omitted because parseWeapon assumes
                        // them.
                        if (w.AmmoType != Weapon.AmmunitionType.Clip)
                        {
                            writer.WriteElementString("AmmunitionType", ns, Enum.GetName(typeof(Weapon.AmmunitionType), w.AmmoType));
                        }

                        if (w.Damage != Weapon.DamageType.Bullets)
                        {
                            writer.WriteElementString("DamageType", ns, Enum.GetName(typeof(Weapon.DamageType), w.Damage));
                        }

                        writer.WriteElementString("Type", ns, Enum.GetName(typeof(Weapon.WeaponType), w.Type));
                        // RangeType is written only when it differs from Type.
                        if (w.Type != w.RangeType)
                        {
                            writer.WriteElementString("RangeType", ns, Enum.GetName(typeof(Weapon.WeaponType), w.RangeType));
                        }

                        writer.WriteElementString("FireModes", ns, w.getFireModeString());

                        if (w.hasSomeModifications())
                        {
                            writer.WriteStartElement("Modifications", ns);
                            // Every defined flag except the ALL and NONE combinations is tested
                            // and, if set, written by name as its own Modification element.
                            enumMods = Enum.GetValues(typeof(Weapon.SpecialModificationFlag)).GetEnumerator();

                            while (enumMods.MoveNext())
                            {
                                mod = (Weapon.SpecialModificationFlag)enumMods.Current;
                                if (mod == Weapon.SpecialModificationFlag.ALL || mod == Weapon.SpecialModificationFlag.NONE) continue;

                                if (w.hasModification(mod))
                                {
                                    writer.WriteElementString("Modification", ns, Enum.GetName(typeof(Weapon.SpecialModificationFlag), mod));
                                }
                            }

                            writer.WriteEndElement();
                        }

                        if (!String.IsNullOrEmpty(w.Comment))
                        {
                            writer.WriteElementString("Comment", ns, w.Comment);
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                // WriteEndDocument closes all open elements before Close flushes the file.
                writer.WriteEndDocument();
                writer.Close();
            }
            catch (System.Exception ex)
            {
                e = ex;
                MessageBox.Show("Beim Exportieren des Charakters ist folgender Fehler aufgetreten:\n" + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Closed handler for the damage monitor; clearing the field lets showDamageMonitor open a
        /// new window next time.
        /// </summary>
        protected void monitorClosed(object sender, EventArgs e)
        {
            m_monitor = null;
        }

        /// <summary>
        /// Closed handler for the character sheet; clearing the field lets showCharacterSheet open
        /// a new window next time.
        /// </summary>
        protected void sheetClosed(object sender, EventArgs e)
        {
            m_sheet = null;
        }

        /// <summary>
        /// Per-instance setup that resets m_filename. While the shared catalogue is still null, it
        /// loads Skills.xml from the application root, validates it against SquadManagerSchema.xsd
        /// and parses each Skill under SRSquadManager/AllSkills. Failures are shown in an error box
        /// and swallowed, so the constructor carries on.
        /// </summary>
        private void init()
        {
            XmlNode all = null;
            XmlDocument xml = null;
            int j;
            IEnumerator it, sks;
            XmlNode cur, child;
            XmlNodeList lstNodes = null;

            all = null;
            sks = null;
            child = null;
            it = null;
            cur = null;

            m_filename = "";

            if (allSkills == null)
            {
                System.Exception e = null;
                XmlSchemaValidationException ex = null;

                try
                {
                    xml = new XmlDocument();
                    // With XmlResolver set to null before Load, external resources referenced by
                    // the document are not resolved.
                    xml.XmlResolver = null;
                    xml.Load(Form1.getRootDir() + "Skills.xml");
                    xml.Schemas.Add(null, Form1.getRootDir() + "SquadManagerSchema.xsd");
                    // Without a handler, Validate throws an XmlSchemaValidationException at the
                    // first schema error.
                    xml.Validate(null);

                    lstNodes = xml.GetElementsByTagName("SRSquadManager");
                    all = null;

                    // Only the first SRSquadManager element is used. If there is none, the indexer
                    // returns null and the access throws, which the general catch reports.
                    sks = lstNodes[0].ChildNodes.GetEnumerator();

                    while (sks.MoveNext())
                    {
                        child = (XmlNode)sks.Current;
                        if (child.Name == "AllSkills")
                        {
                            all = child;
                            break;
                        }
                    }

                    if (all == null)
                    {
                        throw new System.Exception("Keine Skills in der Konfigurationsdatei gefunden!");
                    }

                    // The array is sized for all child nodes, comments and other non-Skill nodes
                    // included, then trimmed by Array.Resize to the number of Skill elements
                    // parsed.
                    allSkills = new Skill[all.ChildNodes.Count];
                    j = 0;

                    it = all.ChildNodes.GetEnumerator();
                    while (it.MoveNext())
                    {
                        cur = (XmlNode)it.Current;
                        if (cur.Name == "Skill")
                        {
                            allSkills[j] = parseSkill(cur);
                            j++;
                        }
                    }

                    Array.Resize(ref allSkills, j);
                }
                catch (XmlSchemaValidationException x)
                {
                    ex = x;
                    MessageBox.Show("Beim Überprüfen der Skillliste ist folgender Fehler aufgetreten:\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (System.Exception f)
                {
                    e = f;
                    MessageBox.Show("Beim Laden der Skills ist folgender allgemeiner Fehler aufgetreten:\n" + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Static file picker for characters. It preselects filename if one is given, writes the
        /// chosen path back through ref and returns the imported Character. On cancel it returns
        /// null and leaves filename unchanged.
        /// </summary>
        public static Character importCharacter(ref string filename)
        {
            OpenFileDialog ofd = null;
            ofd = new OpenFileDialog();
            ofd.Filter = "XML|*.xml";
            ofd.CheckFileExists = true;
            ofd.DereferenceLinks = true;
            ofd.Multiselect = false;
            ofd.ReadOnlyChecked = true;
            ofd.InitialDirectory = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS);
            if (filename != null) ofd.FileName = filename;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                filename = ofd.FileName;
            }
            else
            {
                return null;
            }

            return importFromFile(filename, false);
        }

        /// <summary>
        /// Minimum completeness check: a non-empty name, all nine attributes from KON to INI
        /// present, and non-zero EDG and PASS values. Skills, armor and weapons are not checked.
        /// </summary>
        public static bool charIsValid(Character testee)
        {
            if (String.IsNullOrEmpty(testee.Name)) return false;

            if (testee.getAttribute(Attribute.Type.KON) == null) return false;
            if (testee.getAttribute(Attribute.Type.GES) == null) return false;
            if (testee.getAttribute(Attribute.Type.REA) == null) return false;
            if (testee.getAttribute(Attribute.Type.STR) == null) return false;
            if (testee.getAttribute(Attribute.Type.CHA) == null) return false;
            if (testee.getAttribute(Attribute.Type.INT) == null) return false;
            if (testee.getAttribute(Attribute.Type.LOG) == null) return false;
            if (testee.getAttribute(Attribute.Type.WIL) == null) return false;
            if (testee.getAttribute(Attribute.Type.INI) == null) return false;

            // EDG and PASS are checked by value rather than by presence.
            if (testee.getAttributeValue(Attribute.Type.EDG, false) == 0) return false;
            if (testee.getAttributeValue(Attribute.Type.PASS, false) == 0) return false;

            return true;
        }

        /// <summary>
        /// Scales the portrait to fit a size×size box while keeping its aspect ratio. With padding,
        /// it centers the result on a transparent square of exactly that size. Returns null without
        /// a portrait. Example: size 64 with a 200×100 image gives 64×32, padded with 16
        /// transparent rows above.
        /// </summary>
        public Image getPortraitThumbnail(int size, bool padding)
        {
            Image thumbnail = null;
            Graphics g = null;
            Image portraitNonPadded = null;
            int width;
            int height;

            if (C.getPortrait() == null)
            {
                return null;
            }

            thumbnail = C.getPortrait();

            width = size;
            height = size;

            int oldHeight = thumbnail.Height;
            int oldWidth = thumbnail.Width;

            if (oldHeight < oldWidth)
            {
                // Integer division truncates: size 50 with a 300×200 image gives height 33. A
                // square image keeps size×size.
                height = (size * oldHeight) / oldWidth;
            }
            if (oldWidth < oldHeight)
            {
                width = (size * oldWidth) / oldHeight;
            }

            // Dann ein Thumbnail aus dem Bild machen
            thumbnail = thumbnail.GetThumbnailImage(width, height, null, IntPtr.Zero);

            // GetThumbnailImage returns a new image, so the stored portrait is not altered.
            if (padding)
            {
                // auffüllen
                portraitNonPadded = thumbnail;
                // 32-bit ARGB cleared to a fully transparent color keeps the padding transparent.
                thumbnail = new Bitmap(size, size, PixelFormat.Format32bppArgb);

                g = Graphics.FromImage(thumbnail);
                Color tr = Color.FromArgb(0, 0, 0, 0);
                g.Clear(tr);

                g.CompositingMode = CompositingMode.SourceOver;

                // zentrieren
                int w = 0, h = 0;
                // The offsets center the image, with odd remainders rounded down: a 33-pixel-high
                // image in 50 sits 8 from the top and 9 from the bottom.
                if (portraitNonPadded.Width < size)
                {
                    w = (size - portraitNonPadded.Width) / 2;
                }
                if (portraitNonPadded.Height < size)
                {
                    h = (size - portraitNonPadded.Height) / 2;
                }

                // einfügen.
                g.DrawImage(portraitNonPadded, w, h);

                // The Graphics is disposed once drawing is done; the new padded bitmap goes to the
                // caller.
                if (g != null) g.Dispose();
            }

            return thumbnail;
        }
    }
}
