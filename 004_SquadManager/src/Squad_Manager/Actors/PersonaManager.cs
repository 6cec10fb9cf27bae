/*
 * Wraps a Persona so it can act as an actor: it opens one CommlinkSheet window, writes and reads
 * the persona's commlink as XML, and resolves matrix tests and damage. In an attack,
 * completeAttackOtherPersona picks the attacker's active attack program and resolves the
 * attacker's test. It then hands the net hits to the target's takeDamage, which runs a dodge test
 * and a resistance test and applies the result to the persona. The NPC flag decides whether each
 * test is rolled through DicePoolServiceProvider or typed in by the user through an
 * AskForTestResult dialog. Both constructors set m_persona before calling init, which subscribes
 * to commlink configuration changes and forwards them as update requests.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Squad_Manager.UI;
using Squad_Manager.Equipment;
using Squad_Manager.General;


namespace Squad_Manager.Actors
{
    public class PersonaManager : ActorManager
    {
        /// <summary>
        /// Picks where damage lands. Matrix, Stun and Physical go to the first, second and third
        /// argument of P.addDamage. Nuke fills no track and instead lowers the Response or System
        /// modifier that the user chooses.
        /// </summary>
        public enum DamageType
        {
            Matrix,
            Stun,
            Physical,
            Nuke
        }

        /// <summary>
        /// Backing field of P; init reads its BaseCommlink, so it must be assigned before init
        /// runs.
        /// </summary>
        protected Persona m_persona;
        /// <summary>
        /// Null while no sheet is open; openMainWindow creates it and sheetClosed clears it, so at
        /// most one sheet exists per manager.
        /// </summary>
        private CommlinkSheet m_sheet;

        /// <summary>
        /// Player-controlled persona: with NPC false, every test result is asked for through a
        /// dialog instead of being rolled.
        /// </summary>
        public PersonaManager(Persona p)
            : base(p)
        {
            m_persona = p;
            NPC = false;

            init();
        }

        public PersonaManager(Persona p, bool isNSC)
            : base(p)
        {
            m_persona = p;
            NPC = isNSC;

            init();
        }

        /// <summary>
        /// Form.Close raises Closed, which runs sheetClosed and resets m_sheet to null.
        /// </summary>
        public override void closeAll()
        {
            if (this.m_sheet != null)
            {
                this.m_sheet.Close();
            }
        }

        public override void openMainWindow()
        {
            if (this.m_sheet == null)
            {
                this.m_sheet = new CommlinkSheet();
                // The Closed handler is attached before Show so that closing the window always
                // clears m_sheet and a later call builds a fresh sheet instead of touching a
                // closed one.
                this.m_sheet.Closed += new EventHandler(this.sheetClosed);
                this.m_sheet.setPersona(this);

                this.m_sheet.Show();
            }
            else
            {
                this.m_sheet.BringToFront();
            }
        }


        /// <summary>
        /// A crashed persona shows the Crashed text in place of its modifier total; the rest is
        /// read from BaseCommlink.
        /// </summary>
        public override string getAdditionalInfo()
        {
            String info = String.Format(Messages.AdditionalInfoString_Persona,
                                        ((P.isCrashed()) ? Messages.Crashed : P.getTotalModifiers().ToString()),
                                        P.BaseCommlink.Response, P.BaseCommlink.Signal, P.BaseCommlink.Firewall,
                                        P.BaseCommlink.System, Commlink.VisibilityToString(P.BaseCommlink.WifiVisibility),
                                        Commlink.ModeToString(P.BaseCommlink.UsageMode));

            return info;
        }

        public override string getAlternativeShortInfo()
        {
            String mod = P.getTotalModifiers().ToString();

			if (P.isCrashed())
			{
				mod = Messages.Crashed;
			}

			return String.Format(Messages.Mod_0_PAN_1_,
					mod, Commlink.VisibilityToString(P.BaseCommlink.WifiVisibility));
        }


        /// <summary>
        /// Writes a whole file: a Shadowrun root tagged with the assembly's major.minor version, an
        /// export comment, and Character with Name and an open Devices element. The Commlink
        /// element itself comes from the writer overload.
        /// </summary>
        public override void exportActorToFile(String filename)
        {
            try
            {
                String nsUri = "http://www.characters.example/sr/characters.xsd";
                XmlTextWriter writer = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 1;
                writer.IndentChar = '\t';

                writer.WriteStartDocument(true);
                writer.WriteStartElement("Shadowrun", nsUri);
                Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                writer.WriteAttributeString("version", String.Format("{0}.{1}",v.Major,v.Minor));
				writer.WriteComment(String.Format(Messages.ExportedOn_0_by_1_v_2_, DateTime.Now,
					Application.ProductName, Application.ProductVersion));
                writer.WriteStartElement("Character", nsUri);
                writer.WriteElementString("Name", nsUri, P.BaseCharacter.C.Name);

                writer.WriteStartElement("Devices", nsUri);
                exportActorToFile(writer, nsUri);

                // WriteEndDocument also closes the Devices, Character and Shadowrun elements left
                // open above.
                writer.WriteEndDocument();

                //Tidy up!
                writer.Close();

                // Only a real save records the file name and clears the temp file; autosaves to
                // TempFilename leave both alone.
                if (filename != TempFilename) // we dont want to init the temp file
                {
                    FilenameFull = filename;

                    clearTempFile();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Messages.AnErrorOccuredWhileSavingThePersona + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Appends one Commlink element to a writer that is already open. Name is skipped when
        /// blank, Active when false, Programs when there are none, CurrentDamage when it is zero,
        /// and Comment when blank.
        /// </summary>
        public override void exportActorToFile(XmlTextWriter writer, String ns)
        {
            writer.WriteStartElement("Commlink", ns);
            if (!String.IsNullOrWhiteSpace(P.BaseCommlink.Name))
            {
                writer.WriteAttributeString("Name", P.BaseCommlink.Name);
            }
            if (P.BaseCommlink.Active)
            {
                writer.WriteAttributeString("Active", "true");
            }
            writer.WriteElementString("Response", ns, P.BaseCommlink.Response.ToString());
            writer.WriteElementString("Signal", ns, P.BaseCommlink.Signal.ToString());
            writer.WriteElementString("Firewall", ns, P.BaseCommlink.Firewall.ToString());
            writer.WriteElementString("System", ns, P.BaseCommlink.System.ToString());
            // bool.ToString gives "True"/"False"; lowercasing gives "true", which importFromXML
            // compares against.
            writer.WriteElementString("HotSimCapable", ns, P.BaseCommlink.HotSimCapable.ToString().ToLower());
            // Enum member names are written so that Enum.Parse in importFromXML can read them
            // back.
            writer.WriteElementString("CurrentMode", ns, P.BaseCommlink.UsageMode.ToString());
            writer.WriteElementString("Visibility", ns, P.BaseCommlink.WifiVisibility.ToString());

            if (P.BaseCommlink.getNbOfPrograms() > 0)
            {
                writer.WriteStartElement("Programs", ns);

                for (int i = 0; i < P.BaseCommlink.getNbOfPrograms(); ++i)
                {
                    P.BaseCommlink.findProgram(i).exportToXML(writer, ns);
                }

                writer.WriteEndElement(); // Programs
            }

            if (P.getCurrentDamage() > 0)
            {
                writer.WriteElementString("CurrentDamage", ns, P.getCurrentDamage().ToString());
            }

            if (!String.IsNullOrWhiteSpace(P.BaseCommlink.Comment))
            {
                writer.WriteElementString("Comment", ns, P.BaseCommlink.Comment);
            }

            writer.WriteEndElement(); // Commlink
        }

        /// <summary>
        /// Always false, so this actor never asks to be saved.
        /// </summary>
        public override bool needsToBeSaved()
        {
            return false;
        }

        public override PersonaManager isPersonaManager()
        {
            return this;
        }

        /// <summary>
        /// On removal the commlink is marked inactive, and the base character refreshes its
        /// commlinks to reflect that.
        /// </summary>
        public override void actorWasRemoved()
        {
            P.BaseCommlink.Active = false;
            P.BaseCharacter.updateAllCommlinks();
        }

        #region getter_and_setter
        public Persona P
        {
            get { return m_persona; }
            set { m_persona = value; }
        }
        #endregion


        #region actor_interaction

        public void showBaseCharSheet()
        {
            P.BaseCharacter.showCharacterSheet();
        }

		/// <summary>
		/// Collects DV, damage type, attack hits, Edge and full defense from a dialog and reports
		/// takeDamage's result: positive is boxes taken, 0 is no damage, negative is a dodge or an
		/// attack with no effect.
		/// </summary>
		public void inflictDamage()
		{
			InflictMatrixDamage DV = new InflictMatrixDamage();
			DV.remainingEdge(P.BaseCharacter.C.getRemainingEdge());

			if (DV.ShowDialog() == DialogResult.OK)
			{
				int DVUsed = takeDamage(DV.DV, DV.DamageType, DV.Hits, DV.useEdge, DV.fullDefense);

				if (DVUsed > 0)
				{
					Form1.statusReport(String.Format(Messages._0_Suffered_1_BoxOfDamage, P.Name, DVUsed));
				}
				else if (DVUsed == 0)
				{
					Form1.statusReport(String.Format(Messages._0_SufferedNoDamage, P.Name));
				}
				else
				{
					Form1.statusReport(String.Format(Messages._0_DodgedTheAttack, P.Name));
				}
			}
		}

		/// <summary>
		/// Returns -1 when the attack has no effect: zero attack hits, Stun or Physical against AR,
		/// or the dodge test cancelling every hit. Returns 0 when Edge negates the attack under the
		/// house rule or resistance absorbs everything. Otherwise it returns the boxes applied.
		/// </summary>
		public int takeDamage(int DV, DamageType dmg, int hits, bool useEdge, bool fullDefense)
		{
			if (hits <= 0)
			{
				return -1; // completely missed
			}

			if (dmg == DamageType.Stun || dmg == DamageType.Physical)
			{
				// we are not in VR -> nothing to damage here
				if (P.BaseCommlink.UsageMode == Commlink.Mode.AR)
				{
					return -1;
				}
			}

			// In cold VR, physical biofeedback is downgraded to stun damage.
			if (dmg == DamageType.Physical && P.BaseCommlink.UsageMode == Commlink.Mode.ColdVR)
			{
				dmg = DamageType.Stun;
			}

			int usedDV = 0;

			// Under this house rule, a successful Edge spend cancels the whole attack and returns
			// 0 before any test.
			if (HouseRules.isInEffect(HouseRules.Rules.EdgeNegatesFullDamage))
			{
				if (useEdge && P.BaseCharacter.C.useEdge())
				{
					return usedDV;
				}
			}

			// The dodge pool is Response plus Firewall, each with its modifier; full defense adds
			// the Hacking rank as a bonus.
			int netHitsNeeded = (int)P.BaseCommlink.Response + P.BaseCommlink.ResponseModifier;
			int firewall = (int)P.BaseCommlink.Firewall + P.BaseCommlink.FirewallModifier;
			int fullDefModifier = 0;

			int edge = 0;
			// Edge is spent here only once: clearing useEdge keeps the resistance test below from
			// spending it again. The Edge dice come from the EDG attribute, or are remaining Edge
			// plus one under the house rule.
			if (useEdge && P.BaseCharacter.C.useEdge())
			{
				edge = P.BaseCharacter.C.getAttributeValue(Attribute.Type.EDG);
				if (HouseRules.isInEffect(HouseRules.Rules.OnlyUseRemainingEdgeDice))
				{
					edge = P.BaseCharacter.C.getRemainingEdge() + 1;
				}

				useEdge = false;
			}

			Skill hacker;

			if (fullDefense)
			{
				hacker = P.BaseCharacter.C.searchSkill("Hacking");

				if (hacker != null)
				{
					fullDefModifier += hacker.Rank;
				}
			}

			int netHits = 0;

			// An NPC's dodge is rolled automatically. For a player, the hits are typed in, and a
			// glitch with zero hits is reported as critical.
			if (NPC)
			{
				var test = DicePoolServiceProvider.DicePool.rollSuccessTest(netHitsNeeded,
														firewall,
														hits,
														edge,
														fullDefModifier + P.getDamageModifier());
				netHits = test.totalHits;

				if (test.wasGlitch)
				{
					InvokeOnActorGlitched(test.wasCriticalGlitch, "matrix dodge");
				}
			}
			else
			{
				AskForTestResult wnd = new AskForTestResult(P.BaseCharacter.C.Name,
															Messages.Response,
															netHitsNeeded,
															Messages.Firewall,
															firewall,
															fullDefModifier + P.getDamageModifier());

				wnd.ShowDialog();

				netHits = wnd.Hits;

				if (wnd.WasGlitch)
				{
					InvokeOnActorGlitched(wnd.Hits == 0, "matrix dodge");
				}
			}

			// Example: 4 attack hits against 1 dodge hit leaves 3, so DV 5 becomes 8; with 4 or
			// more dodge hits the method returns -1.
			hits -= netHits;

			if (hits <= 0)
			{
				return -1; // dodged
			}

			DV += hits;

			int armor = 0;
			MatrixProgram armorProg;

			int system = 0;
			string sysAttrName = "";
			int attr2 = 0;
			string attr2name = "";

			// Matrix and Nuke are resisted with the Panzerung program plus System. Stun and
			// Physical are resisted with Biofeedback-Filter plus WIL.
			if (dmg == DamageType.Matrix || dmg == DamageType.Nuke)
			{
				sysAttrName = "Panzerung";
				armorProg = P.BaseCommlink.findProgram(sysAttrName);

				attr2name = Messages.System;
				attr2 = (int)P.BaseCommlink.System + P.BaseCommlink.SystemModifier;
			}
			else // dmg == DamageType.Stun || dmg == DamageType.Physical
			{
				sysAttrName = "Biofeedback-Filter";
				armorProg = P.BaseCommlink.findProgram(sysAttrName);

				attr2name = Attribute.attrToName(Attribute.Type.WIL);
				attr2 = P.BaseCharacter.C.getAttributeValue(Attribute.Type.WIL);
			}

			// The program counts only when it is active, and it is capped at the effective System.
			// Example: rank 5 with System 3 and modifier -1 gives armor 2.
			if (armorProg != null && armorProg.IsActive)
			{
				armor = Math.Min(armorProg.Rank, (int)P.BaseCommlink.System + P.BaseCommlink.SystemModifier);
			}

			// Edge can reach this test only if it was not already spent on the dodge above.
			edge = 0;
			if (useEdge && P.BaseCharacter.C.useEdge())
			{
				edge = P.BaseCharacter.C.getAttributeValue(Attribute.Type.EDG);
				if (HouseRules.isInEffect(HouseRules.Rules.OnlyUseRemainingEdgeDice))
				{
					edge = P.BaseCharacter.C.getRemainingEdge() + 1;
				}

				useEdge = false;
			}

			int netHitsFromTest = 0;

			// Normally armor and the second attribute are rolled as a resistance test. Under
			// SubtractArmorFromDamage, the armor rating itself is subtracted with no roll.
			if (HouseRules.isInEffect(HouseRules.Rules.SubtractArmorFromDamage) == false)
			{
				if (NPC)
				{
					var test = DicePoolServiceProvider.DicePool.rollSuccessTest(armor, attr2, DV, edge, 0);
					netHitsFromTest = test.totalHits;

					if (test.wasGlitch)
					{
						InvokeOnActorGlitched(test.wasCriticalGlitch, "matrix damage resistance");
					}
				}
				else
				{
					AskForTestResult wnd = new AskForTestResult(P.BaseCharacter.C.Name, sysAttrName, armor, attr2name, attr2, 0);
					wnd.ShowDialog();
					netHitsFromTest = wnd.Hits;

					if (wnd.WasGlitch)
					{
						InvokeOnActorGlitched(wnd.Hits == 0, "matrix damage resistance");
					}
				}
			}
			else
			{
				netHitsFromTest = armor;
			}

			// Example: DV 8 with 3 resisting hits applies 5 boxes; a result below zero is clamped
			// to 0.
			usedDV = Math.Max(0, DV - netHitsFromTest);

			switch (dmg)
			{
				case DamageType.Matrix:
					P.addDamage(usedDV, 0, 0);
					break;

				case DamageType.Stun:
					P.addDamage(0, usedDV, 0);
					break;

				case DamageType.Physical:
					P.addDamage(0, 0, usedDV);
					break;

				// The user chooses whether Response (tag 1) or System (tag 2) takes the damage.
				// Each option shows the current effective value and that value minus the damage,
				// both clamped at 0. If no tag is chosen, nothing is lowered. The chosen modifier
				// itself drops by the full usedDV without clamping.
				case DamageType.Nuke:
				{
					Dictionary<string, object> options = new Dictionary<string, object>();
					int retValMax = Math.Max(0, (int)P.BaseCommlink.Response + P.BaseCommlink.ResponseModifier);
					int retValMin = Math.Max(0, (int)P.BaseCommlink.Response + P.BaseCommlink.ResponseModifier - usedDV);
					options[String.Format(Messages.ResponseAttributeFrom_0_To_1_, retValMax, retValMin)] = 1;
					
					retValMax = Math.Max(0, (int)P.BaseCommlink.System + P.BaseCommlink.SystemModifier);
					retValMin = Math.Max(0, (int)P.BaseCommlink.System + P.BaseCommlink.SystemModifier - usedDV);
					options[String.Format(Messages.SystemAttributeFrom_0_To_1_, retValMax, retValMin)] = 2;
					
					CustomOptionDialog wnd = new CustomOptionDialog(options);
					wnd.Title = Messages.MatrixDamage;
					wnd.QuestionText = String.Format(Messages.WhichMatrixAttributeIsHitByResourceDamageOf_0_, usedDV);
					wnd.ShowDialog();

					if (wnd.SelectedTag is int && (int)wnd.SelectedTag == 1)
					{
						P.BaseCommlink.ResponseModifier -= usedDV;
					}
					else if (wnd.SelectedTag is int && (int)wnd.SelectedTag == 2)
					{
						P.BaseCommlink.SystemModifier -= usedDV;
					}
				}
				break;
			}

			return usedDV;
		}

		/// <summary>
		/// Dumpshock starts at 5 boxes and is reduced by the hits of a WIL plus Biofeedback-Filter
		/// test. The filter counts only when it is active and is capped at base System. The rest
		/// goes to Stun in cold VR and to Physical in hot VR. Example: 2 hits leave 3 boxes.
		/// Whether to roll depends on the base character's NPC flag.
		/// </summary>
		public void inflictDumpshock()
		{
			// it isnt possible to suffer dumpshock while not in VR
			if (P.BaseCommlink.UsageMode == Commlink.Mode.AR)
			{
				return;
			}

			int intV = P.BaseCharacter.C.getAttributeValue(Attribute.Type.WIL);

			int bio = 0;

			MatrixProgram prog = P.BaseCommlink.findProgram("Biofeedback-Filter");
			if (prog != null && prog.IsActive)
			{
				bio = prog.Rank;
				if (bio > P.BaseCommlink.System)
				{
					bio = (int)P.BaseCommlink.System;
				}
			}

			int hits = 5;

			if (P.BaseCharacter.NPC)
			{
				var test = DicePoolServiceProvider.DicePool.rollSuccessTest(bio, intV, 0, 0, 0);
				hits -= test.netHits;

				if (test.wasGlitch)
				{
					InvokeOnActorGlitched(test.wasCriticalGlitch, "dumpshock");
				}
			}
			else
			{
				AskForTestResult wnd = new AskForTestResult(P.BaseCharacter.A.Name, 
															"Biofeedback-Filter", 
															bio, 
															Attribute.attrToName(Attribute.Type.WIL), 
															intV, 
															0);
				wnd.ShowDialog();
				hits -= wnd.Hits;

				if (wnd.WasGlitch)
				{
					InvokeOnActorGlitched(wnd.Hits == 0, "dumpshock");
				}
			}

			if (hits > 0)
			{
				switch (P.BaseCommlink.UsageMode)
				{
					case Commlink.Mode.AR:
						break;

					case Commlink.Mode.ColdVR:
						P.addDamage(0, hits, 0);
						break;

					case Commlink.Mode.HotVR:
						P.addDamage(0, 0, hits);
						break;
				}
			}
		}

		/// <summary>
		/// Mirrors the AR check in inflictDumpshock.
		/// </summary>
		public bool canSufferDumpshock()
		{
			return P.BaseCommlink.UsageMode != Commlink.Mode.AR;
		}

		/// <summary>
		/// The persona's name is passed to restartNode only for a non-silent restart of a player
		/// persona; otherwise an empty string is passed. Damage is cleared after the restart, and
		/// restartNode's cycle count is returned.
		/// </summary>
		public int restartCommlink(bool silent)
		{
			string optArg = "";
			if (!NPC && !silent)
			{
				optArg = P.Name;
			}

			int cycles = P.BaseCommlink.restartNode(optArg);
			P.setDamage(0);

			return cycles;
		}

		/// <summary>
		/// Refuses when the persona has crashed or the program is not loaded. A skill of "none"
		/// only warns and then tests with skill 0. An empty skill name or a skill the character
		/// lacks also gives 0. The modifier combines damage and LOG modifiers.
		/// </summary>
		public void programTest(MatrixProgram prog)
		{
			if (P.isCrashed())
			{
				MessageBox.Show(Messages.ThePersonaHasCrashedAndCantMakeATest, P.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if (prog.IsActive == false)
			{
				MessageBox.Show(Messages.TheProgramIsNotLoadedAndCantBeUsedForATest, prog.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			string skillname = MatrixProgram.skillUsedWithProgram(prog);

			int skillValue = 0;
			if (skillname == "none")
			{
				MessageBox.Show(Messages.WarningUsuallyThisProgramIsNotUsedForTestsDirectly, prog.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else if (skillname.Length > 0)
			{
				Skill s = P.BaseCharacter.C.searchSkill(skillname);
				if (s != null)
				{
					skillValue = s.Rank;
				}
			}

			DiceTests wnd = Form1.getInstance().openDiceTestWindow();
			string reason = String.Format("matrix test {0}", prog.Name);
			wnd.charUsesEdge(P.BaseCharacter, reason);
			int persModifier = P.getDamageModifier() + P.BaseCharacter.C.getTotalModifiers(Attribute.Type.LOG);
			wnd.prepareTest(prog.Rank, skillValue, 0, persModifier, 1);
		}

		/// <summary>
		/// Tests the two given ratings as the dice pool, with only the persona's damage modifier
		/// applied.
		/// </summary>
		public void statTest(uint rankA, uint rankB)
		{
			if (P.isCrashed())
			{
				MessageBox.Show(Messages.ThePersonaHasCrashedAndCantMakeATest, P.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			DiceTests wnd = Form1.getInstance().openDiceTestWindow();
			wnd.charUsesEdge(P.BaseCharacter, "matrix stat test");
			wnd.prepareTest((int)rankA, (int)rankB, 0, P.getDamageModifier(), 1);
		}

		/// <summary>
		/// True when any of the four attack programs exists and is active; hasAttackProgramLoaded's
		/// check is what allows completeAttackOtherPersona to use prog without a null test.
		/// </summary>
		public bool hasAttackProgramLoaded()
		{
			MatrixProgram attack = P.BaseCommlink.findProgram("Angriff");
			MatrixProgram blackout = P.BaseCommlink.findProgram("Blackout");
			MatrixProgram hammer = P.BaseCommlink.findProgram("Schwarzer Hammer");
			MatrixProgram nuke = P.BaseCommlink.findProgram("Nuke");

			bool attackProgLoaded = false;
			if (attack != null && attack.IsActive)
			{
				attackProgLoaded = true;
			}
			else if (blackout != null && blackout.IsActive)
			{
				attackProgLoaded = true;
			}
			else if (hammer != null && hammer.IsActive)
			{
				attackProgLoaded = true;
			}
			else if (nuke != null && nuke.IsActive)
			{
				attackProgLoaded = true;
			}

			return attackProgLoaded;
		}

		public void completeAttackOtherPersona(PersonaManager target)
		{
			if (P.isCrashed())
			{
				MessageBox.Show(Messages.ThePersonaHasCrashedAndCantAttackAnyone, P.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if (!hasAttackProgramLoaded())
			{
				MessageBox.Show(Messages.ThePersonaDidntLoadAnAttackProgram, P.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			string sucAttack = Messages.MatrixAttackFragment_0_attacked_1_with_2_; // successful attack msg string
			
			// Preference order is Schwarzer Hammer, Blackout, Angriff, then Nuke. Because one of
			// them is known to be active, the chain always ends on an active, non-null program.
			MatrixProgram prog = P.BaseCommlink.findProgram("Schwarzer Hammer");
			if (prog == null || !prog.IsActive)
			{
				prog = P.BaseCommlink.findProgram("Blackout");
			}
			if (prog == null || !prog.IsActive)
			{
				prog = P.BaseCommlink.findProgram("Angriff");
			}
			if (prog == null || !prog.IsActive)
			{
				prog = P.BaseCommlink.findProgram("Nuke");
			}

			// The attack rating is capped at base System, without its modifier.
			int rank = prog.Rank;
			if (rank > P.BaseCommlink.System)
			{
				rank = (int)P.BaseCommlink.System;
			}

			// If the character lacks the skill, a temporary Skill created with 0 is used, so only
			// the program rating and modifiers count.
			Skill s_hacking = P.BaseCharacter.C.searchSkill(Skill.translateEnglishSkillToLocale("Cybercombat"));
			if (s_hacking == null)
			{
				s_hacking = new Skill("Matrixkampf", P.BaseCharacter.C.getAttribute(Attribute.Type.LOG), 0, null);
			}

			int netHits = 0;

			// The attacker's NPC flag decides whether this test is rolled; the target's own flag
			// governs the tests inside takeDamage.
			if (NPC)
			{
				var test = DicePoolServiceProvider.DicePool.rollSuccessTest(rank,
														s_hacking.Rank, 
														0, 
														0, 
														P.getDamageModifier() + P.BaseCharacter.C.getTotalModifiers(Attribute.Type.LOG));
				netHits = test.netHits;

				if (test.wasGlitch)
				{
					InvokeOnActorGlitched(test.wasCriticalGlitch, "matrix attack");
				}
			}
			else
			{
				AskForTestResult wnd = new AskForTestResult(P.BaseCharacter.C.Name,
															prog.Name, 
															rank, 
															s_hacking.getName(), 
															s_hacking.Rank, 
															P.getDamageModifier() + P.BaseCharacter.C.getTotalModifiers(Attribute.Type.LOG));
				wnd.ShowDialog();

				netHits = wnd.Hits;

				if (wnd.WasGlitch)
				{
					InvokeOnActorGlitched(wnd.Hits == 0, "matrix attack");
				}
			}

			// check if the attack was successfull
			int usedDV = 0;
			// Angriff and any other name deal Matrix damage; each other program maps to its own
			// DamageType.
			DamageType dt = DamageType.Matrix;
			if (prog.Name == "Blackout")
			{
				dt = DamageType.Stun;
			}
			else if (prog.Name == "Schwarzer Hammer")
			{
				dt = DamageType.Physical;
			}
			else if (prog.Name == "Nuke")
			{
				dt = DamageType.Nuke;
			}

			// The attacker's net hits become the target's attack hits. DV is the uncapped program
			// rank, and the target gets neither Edge nor full defense.
			usedDV = target.takeDamage(prog.Rank, dt, netHits, false, false);

			// Both AR immunity and a dodge return -1, so the target's mode is checked to tell them
			// apart.
			if (usedDV < 0)
			{
				// is the persona in ar-mode?
				if ((dt == DamageType.Stun || dt == DamageType.Physical) && target.P.BaseCommlink.UsageMode == Commlink.Mode.AR)
				{
					sucAttack += Messages.MatrixAttackFragment_ButInARHeIsImmuneToTheAttack;
				}
				else
				{
					sucAttack += Messages.MatrixAttackFragment_ButMissed;
				}
			}
			else if (usedDV == 0)
			{
				sucAttack += Messages.MatrixAttackFragment_ButFailedAtTheArmor;
			}
			else if (prog.Name == "Nuke")
			{
				sucAttack += Messages.MatrixAttackFragment_AndCouldLowerASystemAttributeBy_3_;
			}
			else
			{
				sucAttack += Messages.MatrixAttackFragment_AndInflicted_3_PointsOfDamage;
			}

			// Placeholders are 0 attacker, 1 target, 2 program, 3 damage dealt.
			sucAttack = String.Format(sucAttack, new object[] { P.Name, target.P.Name, prog.ToString(), usedDV });

			MessageBox.Show(sucAttack, Messages.MatrixAttack, MessageBoxButtons.OK, MessageBoxIcon.Information);
			Form1.statusReport(sucAttack);
		}

		#endregion

		#region Event Handler

		/// <summary>
		/// Clearing the reference lets openMainWindow build a new sheet next time.
		/// </summary>
		protected void sheetClosed(object sender, EventArgs e)
		{
			m_sheet = null;
		}

		#endregion
		#region utility_methods

		/// <summary>
		/// Runs from both constructors after m_persona is set. It also creates the inherited menu
		/// helper.
		/// </summary>
		public void init()
		{
			m_sheet = null;
			m_menuHelper = new ActorManagerMenuHelper(this);
			m_persona.BaseCommlink.OnConfigChanged += new CommlinkConfigChangedEventHandler(commlinkConfigChanged);
		}

		/// <summary>
		/// Any commlink configuration change becomes an update request for this actor.
		/// </summary>
		public void commlinkConfigChanged(Commlink sender)
		{
			InvokeOnUpdateRequired();
		}

		/// <summary>
		/// Builds a new Commlink from a Commlink element of the shape written above. Active is true
		/// only for "true" or "1", in any case, and unknown child names are ignored.
		/// Convert.ToUInt32 throws on non-numeric or negative text. Enum.Parse throws on names that
		/// are not members, with case taken into account. HotSimCapable is only ever set to true,
		/// and each child of Programs is added through MatrixProgram.importFromXML.
		/// </summary>
		public static Commlink importFromXML(XmlNode commlinkNode)
		{
			// init vars and check for attributes
			Commlink c = new Commlink();
			if (commlinkNode.Attributes["Name"] != null)
			{
				c.Name = commlinkNode.Attributes["Name"].InnerText;
			}
			if (commlinkNode.Attributes["Active"] != null)
			{
				string active = commlinkNode.Attributes["Active"].InnerText.ToLower();
				if (active == "true" || active == "1")
				{
					c.Active = true;
				}
				else
				{
					c.Active = false;
				}
			}

			foreach (XmlNode node in commlinkNode.ChildNodes)
			{
				if (node.Name == "Response")
				{
					c.Response = Convert.ToUInt32(node.InnerText);
				}
				else if (node.Name == "Signal")
				{
					c.Signal = Convert.ToUInt32(node.InnerText);
				}
				else if (node.Name == "Firewall")
				{
					c.Firewall = Convert.ToUInt32(node.InnerText);
				}
				else if (node.Name == "System")
				{
					c.System = Convert.ToUInt32(node.InnerText);
				}
				else if (node.Name == "HotSimCapable")
				{
					if (node.InnerText.ToLower() == "true")
					{
						c.HotSimCapable = true;
					}
				}
				else if (node.Name == "CurrentMode")
				{
					c.UsageMode = (Commlink.Mode)Enum.Parse(typeof(Commlink.Mode), node.InnerText);
				}
				else if (node.Name == "Visibility")
				{
					c.WifiVisibility = (Commlink.Visibility)Enum.Parse(typeof(Commlink.Visibility), node.InnerText);
				}
				else if (node.Name == "Comment")
				{
					c.Comment = node.InnerText;
				}
				else if (node.Name == "Programs")
				{
					foreach (XmlNode progNode in node.ChildNodes)
					{
						MatrixProgram p = Squad_Manager.Equipment.MatrixProgram.importFromXML(progNode);
						c.addProgram(p);
					}
				}
			}

			return c;
		}

		#endregion
	}
}
