/*
 * Builds and drives the right-click menus for one actor, either a character or a matrix persona,
 * and turns menu clicks into skill and attribute tests, attacks, damage, weapon handling and
 * window actions on the wrapped manager. The constructor used decides which manager fields are
 * set, and therefore which of the two context menus getContextMenu returns. Several submenus are
 * rebuilt from the current state each time they open: their Opening or DropDownOpening handlers
 * clear them, add the current entries, and then add the fixed designer entries back. Dynamic
 * entries carry their target (a skill, another actor, ammunition, a fire mode or a program) in
 * Tag, and shared click handlers read it back from the sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Squad_Manager.Equipment;
using Squad_Manager.UI;

namespace Squad_Manager.Actors
{
	/// <summary>
	/// create Skill tests, roll damage and do similar
	/// things for the characters
	/// </summary>
	public class ActorManagerMenuHelper : UserControl

	{
		/// <summary>
		/// The actor in whichever role this helper was built for. It is used where both menus share
		/// a handler, as for removing the actor.
		/// </summary>
		private ActorManager _actor;
		/// <summary>
		/// Set only by the character constructor; the persona constructor leaves it null.
		/// getContextMenu tests this field first to pick the menu, and the character-menu handlers
		/// use it directly, so they assume a helper built for a character.
		/// </summary>
		private CharManager _character;
		/// <summary>
		/// Set only by the persona constructor, and used directly by the persona-menu handlers.
		/// </summary>
		private PersonaManager _persona;

		/// <summary>
		/// Owns both context menus created in InitializeComponent, so disposing it in Dispose
		/// releases them.
		/// </summary>
		private IContainer components;
		private ContextMenuStrip personaMenu;
		private ToolStripMenuItem toolStripMenuItem3;
		private ToolStripMenuItem probeAblegenToolStripMenuItem1;
		private ContextMenuStrip characterMenu;
		private ToolStripMenuItem probeAblegenToolStripMenuItem;
		private ToolStripMenuItem toBeImplementedToolStripMenuItem;
		/// <summary>
		/// The separator and the four attribute-test entries are designer-created. The skill
		/// drop-down clears them on each opening and appends them again after the skills, so they
		/// keep their click handlers.
		/// </summary>
		private ToolStripSeparator probeSubSep;
		private ToolStripMenuItem probeSubErinnerung;
		private ToolStripMenuItem probeSubHeben;
		private ToolStripMenuItem probeSubMenschenkenntnis;
		private ToolStripMenuItem probeSubSelbstbeherrschung;
		private ToolStripMenuItem angreifenToolStripMenuItem;
		private ToolStripMenuItem charnameHereToolStripMenuItem;
		private ToolStripMenuItem schadenErleidenToolStripMenuItem;
		private ToolStripMenuItem edgepunktAusgebenToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem schadensmonitorAnzeigenToolStripMenuItem;
		private ToolStripMenuItem charbogenToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem markerSetzenToolStripMenuItem;
		private ToolStripMenuItem speichernToolStripMenuItem;
		private ToolStripMenuItem entfernenToolStripMenuItem;
		private ToolStripSeparator toolStripCommlinkProbeTrenner;
		private ToolStripMenuItem prozessorSystemToolStripMenuItem;
		private ToolStripMenuItem firewallSystemToolStripMenuItem;
		private ToolStripMenuItem inHostEinloggenToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem5;
		private ToolStripMenuItem neuerHostToolStripMenuItem;
		private ToolStripMenuItem inHostEinhackenToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem6;
		private ToolStripMenuItem neuerHostToolStripMenuItem1;
		private ToolStripMenuItem angreifenToolStripMenuItem1;
		private ToolStripMenuItem personaAngreifenNiemandDaMenuItem;
		private ToolStripMenuItem schadenErleidenToolStripMenuItem1;
		private ToolStripSeparator toolStripMenuItem7;
		private ToolStripMenuItem kommlinkAnzeigenToolStripMenuItem;
		private ToolStripMenuItem charakterbogenToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem8;
		private ToolStripMenuItem entfernenToolStripMenuItem1;
		private ToolStripSeparator toolStripMenuItem10;
		private ToolStripSeparator toolStripMenuItem9;
		private ToolStripMenuItem auswurfschockErleidenToolStripMenuItem;
		/// <summary>
		/// Placeholder entries, shown when a persona has no loaded programs or no attack program.
		/// They are added back when needed rather than recreated.
		/// </summary>
		private ToolStripMenuItem keineProgrammeGeladenToolStripMenuItem;
		private ToolStripMenuItem personaAngreifenKeinProgrammGeladenToolStripMenuItem;
		private ToolStripMenuItem aktuelleWaffeToolStripMenuItem;
		private ToolStripMenuItem nachladenToolStripMenuItem;
		/// <summary>
		/// The weapon drop-down reuses both dividers. weaponMenuDivider2 is added only when the
		/// weapon has more than one fire mode.
		/// </summary>
		private ToolStripSeparator weaponMenuDivider1;
		private ToolStripMenuItem schießen0ToolStripMenuItem;
		private ToolStripMenuItem sperrfeuerToolStripMenuItem;
		private ToolStripSeparator weaponMenuDivider2;

		/// <summary>
		/// creates a new helper
		/// </summary>
		/// <param name="character">the character it deals with</param>
		public ActorManagerMenuHelper(CharManager character)
		{
			_character = character;
			_persona = null;
            _actor = character;
			InitializeComponent();

            // The designer texts are saved in Tag before anything changes them.
            // characterMenu_Opening restores the weapon label from this text when no weapon is
            // active. The fire entry's saved text is later used as a format string whose {0}
            // receives the fire mode. This must come after InitializeComponent, which creates the
            // items.
            aktuelleWaffeToolStripMenuItem.Tag = aktuelleWaffeToolStripMenuItem.Text;
            schießen0ToolStripMenuItem.Tag = schießen0ToolStripMenuItem.Text;
		}

		/// <summary>
		/// Creates a helper for a persona, for which only personaMenu is used. Unlike the character
		/// constructor, it saves no texts in Tag, since the persona menu has no entries that need
		/// them.
		/// </summary>
		public ActorManagerMenuHelper(PersonaManager persona)
		{
			_character = null;
			_persona = persona;
            _actor = persona;
			InitializeComponent();
		}

        /// <summary>
        /// Returns the menu for the role chosen at construction: characterMenu for a character and
        /// personaMenu for a persona. It returns null if the constructor received null.
        /// </summary>
        public ContextMenuStrip getContextMenu()
        {
            if (_character != null)
            {
                return characterMenu;
            }
            else if (_persona != null)
            {
                return personaMenu;
            }

            return null;
        }

		/// <summary>
		/// remove character from any item list he is
		/// in
		/// </summary>
		private void entfernenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Both remove entries are wired to this handler, so it goes through _actor, which is
			// set for either role.
			Form1.getInstance().removeActor(_actor);
		}

		/// <summary>
		/// update the marker and weapon entries before the menu opens
		/// </summary>
		private void characterMenu_Opening(object sender, CancelEventArgs e)
		{
			// The marker entry toggles, so its text is chosen here to match what
			// markerSetzenToolStripMenuItem_Click will do.
			if (_character.hasMarker)
			{
				markerSetzenToolStripMenuItem.Text = Messages.RemoveMarker;
			}
			else
			{
				markerSetzenToolStripMenuItem.Text = Messages.SetMarker;
			}

            if (_character.C.activeWeapon != null)
            {
                aktuelleWaffeToolStripMenuItem.Text = _character.C.activeWeapon.Name;
                // Adds one item back so the entry has a drop-down again after the no-weapon branch
                // cleared it. The real entries are rebuilt in
                // aktuelleWaffeToolStripMenuItem_DropDownOpening.
                aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(weaponMenuDivider1);
                aktuelleWaffeToolStripMenuItem.Enabled = true;
            }
            else
            {
                // Without an active weapon, the entry falls back to its saved designer text, loses
                // its drop-down entries and is disabled.
                aktuelleWaffeToolStripMenuItem.Text = (string)aktuelleWaffeToolStripMenuItem.Tag;
                aktuelleWaffeToolStripMenuItem.DropDown.Items.Clear();
                aktuelleWaffeToolStripMenuItem.Enabled = false;
            }
		}

		/// <summary>
		/// fill the "attack" submenu with all the characters, whom
		/// the currently selected character can attack
		/// </summary>
		private void angreifenToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			// Rebuilt on each opening so the target list follows the actors currently present.
			ToolStripDropDown dd = angreifenToolStripMenuItem.DropDown;
			dd.Items.Clear();

			foreach (ActorManager actor in Form1.getInstance().getAllActors())
			{
				CharManager otherCharacter = actor.isCharManager();
				// isCharManager yields null for actors that are not characters. Those actors, and
				// the acting character itself, are skipped.
				if (otherCharacter == null || otherCharacter == _character)
					continue;

				ToolStripMenuItem tsmi = new ToolStripMenuItem();
				tsmi.Text = otherCharacter.C.Name;
				tsmi.Tag = otherCharacter;
				if (otherCharacter.C.getPortrait() != null)
				{
					// A portrait takes precedence over a marker. Actors with neither get a
					// text-only entry.
					tsmi.Image = otherCharacter.getPortraitThumbnail(16, true);
				}
				else if (otherCharacter.hasMarker)
				{
					// Marker fallback: the marker is drawn with size 8 at the centre (8, 8) of a
					// 16×16 bitmap. The pixel at (0, 0) is read before drawing, so it holds the
					// untouched background colour. That colour becomes the item's transparent
					// colour, which leaves only the marker visible.
					ImageViewer.Marker marker =
						new ImageViewer.Marker(otherCharacter.getMarker().MarkerStyle,
									 otherCharacter.getMarker().Col, 8);

					Bitmap charImage = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
					Color transparenter = charImage.GetPixel(0, 0);
					using (Graphics g = Graphics.FromImage(charImage))
					{
						marker.Draw(g, charImage.Width / 2, charImage.Height / 2, 1.0f);
					}

					tsmi.Image = charImage;
					tsmi.ImageTransparentColor = transparenter;
				}

				// angreifen_Click reads the target back from Tag.
				tsmi.Click += new EventHandler(angreifen_Click);
				dd.Items.Add(tsmi);
			}

			// When no other character exists, nothing was added, so a disabled notice keeps the
			// submenu from being empty.
			if (angreifenToolStripMenuItem.DropDownItems.Count <= 0)
			{
				ToolStripMenuItem tsmi = new ToolStripMenuItem();
				tsmi.Text = Messages.ThereIsNobodyHere;
				tsmi.Enabled = false;
				angreifenToolStripMenuItem.DropDownItems.Add(tsmi);
			}
		}

		private void schadenErleidenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_character.inflictDamage();
		}

		private void schadensmonitorAnzeigenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_character.showDamageMonitor();
		}

		/// <summary>
		/// show the character sheet of the selected character
		/// </summary>
		private void charbogenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_character.showCharacterSheet();
		}

		private void markerSetzenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Toggles the same state that characterMenu_Opening reads to choose the entry text.
			if (_character.hasMarker)
			{
				_character.removeMarker();
			}
			else
			{
				_character.setMarker();
			}
		}

		/// <summary>
		/// save the character
		/// </summary>
		private void speichernToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_character.exportActor();
		}

		/// <summary>
		/// show the menu with all skills to make it possible to roll test
		/// for any skill
		/// </summary>
		private void probeAblegenToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			// Clear also drops the designer placeholder and the fixed attribute-test entries; the
			// latter are appended again after the loop.
			ToolStripDropDown dd = probeAblegenToolStripMenuItem.DropDown;
			dd.Items.Clear();

			for (int i = 0, num = _character.C.getNbOfSkills(); i < num; i++)
			{
				Skill skill = _character.C.getSkill(i);
				String skillName = skill.getName();
				ToolStripMenuItem tsmi = new ToolStripMenuItem();
				tsmi.Text = skillName;
				// For example, a skill named X with specialization Y is shown as "X (Y)", while
				// Name keeps just "X". probeAblegen_Click uses that Name in its warning.
				if (skill.isSpecialized())
				{
					tsmi.Text += String.Format(" ({0})", skill.Specialization);
				}
				tsmi.Name = skillName;
				tsmi.Tag = skill;

				// A group gets the group label appended and one sub-item per member skill. The
				// group entry itself stays clickable and tests the group skill, while each
				// sub-item tests its member.
				if (skill.isGroup())
				{
					tsmi.Text = tsmi.Text + " " + Messages.Bracket_Group;
					foreach (Skill groupSkill in skill.Group)
					{
						String name = groupSkill.getName();
						ToolStripMenuItem sub = new ToolStripMenuItem();
						sub.Text = name;
						sub.Name = name;
						sub.Tag = groupSkill;
						sub.Click += new EventHandler(probeAblegen_Click);
						tsmi.DropDownItems.Add(sub);
					}
				}

				tsmi.Click += new EventHandler(probeAblegen_Click);
				dd.Items.Add(tsmi);
			}

			// Appended after the skills so the attribute tests always sit at the end, behind the
			// separator.
			dd.Items.Add(probeSubSep);
			dd.Items.Add(probeSubErinnerung);
			dd.Items.Add(probeSubHeben);
			dd.Items.Add(probeSubMenschenkenntnis);
			dd.Items.Add(probeSubSelbstbeherrschung);
		}

		private void probeSubErinnerung_Click(object sender, EventArgs e)
		{
            // Each of the four attribute-test handlers passes a fixed pair of attribute types to
            // attributeTest.
            _character.attributeTest(Attribute.Type.LOG, Attribute.Type.WIL);
		}

		private void probeSubHeben_Click(object sender, EventArgs e)
		{
            _character.attributeTest(Attribute.Type.STR, Attribute.Type.BOD);
		}

		private void probeSubMenschenkenntnis_Click(object sender, EventArgs e)
		{
            _character.attributeTest(Attribute.Type.INT, Attribute.Type.CHA);
		}

		private void probeSubSelbstbeherrschung_Click(object sender, EventArgs e)
		{
            _character.attributeTest(Attribute.Type.WIL, Attribute.Type.CHA);
		}

		private void edgepunktAusgebenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Spends edge through the character data. enableEdgeItems controls whether this entry
			// can be clicked.
			_character.C.useEdge();
		}

		/// <summary>
		/// do a skill test for the given skill
		/// </summary>
		private void probeAblegen_Click(object sender, EventArgs e)
		{
			ToolStripItem item = (ToolStripItem)sender;
			// The tagged skill is not used directly: its name is looked up again in the
			// character's current data. If no skill of that name is found, a warning with the
			// entry's Name goes to the status report and no test runs.
			Skill s = _character.C.searchSkill(((Skill)item.Tag).getName());
			if (s == null)
			{
				Form1.statusReport(
					String.Format(Messages.WarningCantLoadTheSkill_0_, item.Name));
				return;
			}
			_character.skillTest(s);
		}

		/// <summary>
		/// start an attack of the character against another
		/// character
		/// </summary>
		private void angreifen_Click(object sender, EventArgs e)
		{
			// Tag holds the CharManager stored when the attack submenu was built.
			CharManager attackee = (CharManager)((ToolStripMenuItem)sender).Tag;
			_character.completeAttackOtherActorWithCurrentWeapon(attackee);
		}

		private void aktuelleWaffeToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			// If no weapon is active when the drop-down opens, the entries are left as they are.
			Weapon currentWeapon = _character.C.activeWeapon;
			if (currentWeapon == null)
				return;

			aktuelleWaffeToolStripMenuItem.DropDown.Items.Clear();
            // The saved designer text is a format string; its {0} is replaced by the localized
            // name of the current fire mode.
            schießen0ToolStripMenuItem.Text = String.Format((string)schießen0ToolStripMenuItem.Tag,
                Weapon.getSingleFireModeLocalizedString(currentWeapon.CurrentFireMode));
            // Suppressive fire is offered only in full-auto mode.
            sperrfeuerToolStripMenuItem.Enabled = (currentWeapon.CurrentFireMode == Weapon.FireModeFlag.FullAuto);
            aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(schießen0ToolStripMenuItem);
            aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(sperrfeuerToolStripMenuItem);
			aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(weaponMenuDivider1);
            aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(nachladenToolStripMenuItem);

            // Compatible ammunition is matched by weapon type and pure damage. Ammunition entries
            // are shown only when more than one kind is compatible; with one or none, no
            // ammunition entries appear.
            List<Ammunition> ammo = _character.C.getCompatibleAmmunition(currentWeapon.Type, currentWeapon.PureDamage);
            if (ammo.Count > 1)
            {
                foreach (Ammunition a in ammo)
                {
                    ToolStripMenuItem ammoItem = new ToolStripMenuItem(a.Name);
                    // The ammunition in use is shown checked and disabled, with no Tag or handler,
                    // so only a different kind can be picked.
                    if (currentWeapon.ammoInUse() == a)
                    {
                        ammoItem.Checked = true;
                        ammoItem.Enabled = false;
                    }
                    else
                    {
                        ammoItem.Tag = a;
                        ammoItem.Click += new EventHandler(changeAmmo_Click);
                    }

                    aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(ammoItem);
                }
            }

            // Fire-mode entries appear, after the second divider, only for weapons with more than
            // one mode. An entry is built for each of semi-automatic, burst and full auto that the
            // weapon has; single shot gets none here. The current mode is checked and disabled,
            // and the others carry their flag in Tag for changeFireMode_Click.
            if (currentWeapon.numFireModes() > 1)
            {
                aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(weaponMenuDivider2);
                if (currentWeapon.hasFireMode(Weapon.FireModeFlag.SemiAutomatic))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem("Halbautomatischer Modus");
                    if (currentWeapon.CurrentFireMode == Weapon.FireModeFlag.SemiAutomatic)
                    {
                        item.Checked = true;
                        item.Enabled = false;
                    }
                    else
                    {
                        item.Tag = Weapon.FireModeFlag.SemiAutomatic;
                        item.Click += new EventHandler(changeFireMode_Click);
                    }
                    aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(item);
                }
                if (currentWeapon.hasFireMode(Weapon.FireModeFlag.BurstFire))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem("Salvenmodus");
                    if (currentWeapon.CurrentFireMode == Weapon.FireModeFlag.BurstFire)
                    {
                        item.Checked = true;
                        item.Enabled = false;
                    }
                    else
                    {
                        item.Tag = Weapon.FireModeFlag.BurstFire;
                        item.Click += new EventHandler(changeFireMode_Click);
                    }
                    aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(item);
                }
                if (currentWeapon.hasFireMode(Weapon.FireModeFlag.FullAuto))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem("Vollautomatischer Modus");
                    if (currentWeapon.CurrentFireMode == Weapon.FireModeFlag.FullAuto)
                    {
                        item.Checked = true;
                        item.Enabled = false;
                    }
                    else
                    {
                        item.Tag = Weapon.FireModeFlag.FullAuto;
                        item.Click += new EventHandler(changeFireMode_Click);
                    }
                    aktuelleWaffeToolStripMenuItem.DropDown.Items.Add(item);
                }
            }
		}

        private void changeAmmo_Click(object sender, EventArgs e)
        {
            Weapon currentWeapon = _character.C.activeWeapon;
            Ammunition selectedAmmo = (Ammunition)(((ToolStripMenuItem)sender).Tag);
            // Switches to the chosen ammunition and then reloads, in that order. The entries that
            // call this exist only in a drop-down built for an active weapon.
            currentWeapon.useAmmo(selectedAmmo);
            currentWeapon.reload();
        }

        private void changeFireMode_Click(object sender, EventArgs e)
        {
            Weapon currentWeapon = _character.C.activeWeapon;
            Weapon.FireModeFlag selectedMode = (Weapon.FireModeFlag)(((ToolStripMenuItem)sender).Tag);
            // Only the stored mode changes. The fire entry's label and the suppressive-fire state
            // are refreshed the next time the drop-down opens.
            currentWeapon.CurrentFireMode = selectedMode;
        }

		/// <summary>
		/// reload the active weapon
		/// </summary>
		private void nachladenToolStripMenuItem_Click(object sender, EventArgs e)
		{
            if (_character.C.activeWeapon != null)
            {
                _character.C.activeWeapon.reload();
            }
		}

		/// <summary>
		/// fire the active weapon in its current fire mode
		/// </summary>
		private void schießen0ToolStripMenuItem_Click(object sender, EventArgs e)
		{
            if (_character.C.activeWeapon != null)
            {
                Weapon.AttackMode attack;
                // The fire mode picks the attack: burst gives NarrowBurst and full auto gives
                // NarrowFullBurst. Every other value gives SingleShot, including single shot,
                // single shot combined with semi-automatic, and semi-automatic alone. For example,
                // a weapon switched to full auto through changeFireMode_Click fires a narrow full
                // burst.
                switch (_character.C.activeWeapon.CurrentFireMode)
                {
                    case Weapon.FireModeFlag.BurstFire:
                        attack = Weapon.AttackMode.NarrowBurst;
                        break;
                    case Weapon.FireModeFlag.FullAuto:
                        attack = Weapon.AttackMode.NarrowFullBurst;
                        break;
                    case Weapon.FireModeFlag.SingleShot:
                    case Weapon.FireModeFlag.SingleShot | Weapon.FireModeFlag.SemiAutomatic:
                    default:
                        attack = Weapon.AttackMode.SingleShot;
                        break;
                }
                _character.C.activeWeapon.shoot(attack);
            }
		}

        private void sperrfeuerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_character.C.activeWeapon != null)
            {
                _character.C.activeWeapon.shoot(Weapon.AttackMode.SuppressiveFire);
            }
        }

        /// <summary>
        /// Public switch for the edge entry, so callers can enable or disable spending edge.
        /// </summary>
        public void enableEdgeItems(bool enabled)
        {
            edgepunktAusgebenToolStripMenuItem.Enabled = enabled;
        }

        /// <summary>
        /// enable the dumpshock entry only if the persona can suffer it
        /// </summary>
        private void personaMenu_Opening(object sender, CancelEventArgs e)
        {
            // The enabled state is recomputed from the persona on every opening.
            auswurfschockErleidenToolStripMenuItem.Enabled = _persona.canSufferDumpshock();
        }

        private void charakterbogenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _persona.showBaseCharSheet();
        }

        private void schadenErleidenToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            _persona.inflictDamage();
        }

        private void auswurfschockErleidenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _persona.inflictDumpshock();
        }

        private void kommlinkAnzeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Also wired to the placeholder shown when no attack program is loaded, so clicking
            // that placeholder opens this window too.
            _persona.openMainWindow();
        }

        private void probeAblegenToolStripMenuItem1_DropDownOpening(object sender, EventArgs e)
        {
            // Clear removes the fixed entries as well; they are appended again at the end.
            probeAblegenToolStripMenuItem1.DropDownItems.Clear();

            // The loop runs only when at least one program is loaded. It then walks every program
            // by index up to getNbOfPrograms and filters on IsActive.
            if (_persona.P.BaseCommlink.getNbOfLoadedPrograms() > 0)
            {
                for (int i = 0; i < _persona.P.BaseCommlink.getNbOfPrograms(); i++)
                {
                    MatrixProgram program = _persona.P.BaseCommlink.findProgram(i);

                    if (program.IsActive)
                    {
                        // A program whose skill is "none" is skipped entirely, including the
                        // Analyze check below. An empty string leaves the label without a skill.
                        // For example, program P of rank 4 with skill S is labelled "P-4 + S", and
                        // with an empty skill just "P-4".
                        String skillUsed = MatrixProgram.skillUsedWithProgram(program);

                        if (skillUsed == "none")
                            continue;
                        else if (skillUsed != "")
                            skillUsed = " + " + skillUsed;

                        ToolStripMenuItem programItem = new ToolStripMenuItem(String.Format(
                            "{0}-{1}{2}", program.Name, program.Rank,
                            skillUsed));
                        programItem.Tag = program;
                        programItem.Click += new EventHandler(probeAblegenItemClick);

                        probeAblegenToolStripMenuItem1.DropDownItems.Add(programItem);
                    }
                    // The Analyze program, matched by its localized name, gets an extra entry for
                    // an Analyze-versus-Firewall test. This check does not depend on IsActive, so
                    // an inactive Analyze program still gets the entry.
                    if (program.Name == MatrixProgram.translateEnglishProgramToLocale("Analyze"))
                    {
                        ToolStripMenuItem programItem = new ToolStripMenuItem(String.Format(
                            "{0}-{1} + {2}", program.Name, program.Rank, UI.Messages.Firewall));
                        programItem.Tag = program;
                        programItem.Click += new EventHandler(firewallAnalyseProbeAblegenItemClick);

                        probeAblegenToolStripMenuItem1.DropDownItems.Add(programItem);
                    }
                }
            }
            else
            {
                probeAblegenToolStripMenuItem1.DropDownItems.Add(keineProgrammeGeladenToolStripMenuItem);
            }

            // The fixed entries come last, with the firewall test placed before the processor
            // test.
            probeAblegenToolStripMenuItem1.DropDownItems.Add(toolStripCommlinkProbeTrenner);
            probeAblegenToolStripMenuItem1.DropDownItems.Add(firewallSystemToolStripMenuItem);
            probeAblegenToolStripMenuItem1.DropDownItems.Add(prozessorSystemToolStripMenuItem);
        }

        private void probeAblegenItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            _persona.programTest((MatrixProgram)item.Tag);
        }

        private void prozessorSystemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each pool is the commlink's base value plus its modifier: response with system here,
            // and firewall with system in the next handler.
            _persona.statTest(_persona.P.BaseCommlink.Response + (uint)_persona.P.BaseCommlink.ResponseModifier,
                              _persona.P.BaseCommlink.System + (uint)_persona.P.BaseCommlink.SystemModifier);
        }

        private void firewallSystemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _persona.statTest(_persona.P.BaseCommlink.Firewall + (uint)_persona.P.BaseCommlink.FirewallModifier,
                              _persona.P.BaseCommlink.System + (uint)_persona.P.BaseCommlink.SystemModifier);
        }

        private void firewallAnalyseProbeAblegenItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            MatrixProgram analyze = (MatrixProgram)item.Tag;
            // Pairs the commlink's modified firewall with the rank of the tagged Analyze program.
            _persona.statTest(_persona.P.BaseCommlink.Firewall + (uint)_persona.P.BaseCommlink.FirewallModifier,
                              (uint)(analyze.Rank));
        }

        private void angreifenToolStripMenuItem1_DropDownOpening(object sender, EventArgs e)
        {
            angreifenToolStripMenuItem1.DropDownItems.Clear();
            // Without a loaded attack program, only the placeholder is shown; clicking it opens
            // the commlink window.
            if (!_persona.hasAttackProgramLoaded())
            {
                angreifenToolStripMenuItem1.DropDownItems.Add(personaAngreifenKeinProgrammGeladenToolStripMenuItem);
                return;
            }

            int targetsFound = 0;
            // Lists every other persona, skipping characters and this persona. The counter, not
            // the item count, decides whether the nobody-here placeholder is added.
            foreach (ActorManager actor in Form1.getInstance().getAllActors())
            {
                PersonaManager target = actor.isPersonaManager();
                if (target == null || target == _persona)
                    continue;

                ToolStripMenuItem tsmi = new ToolStripMenuItem(target.P.Name);
                if (target.P.getPortrait() != null)
                {
                    tsmi.Image = target.getPortraitThumbnail(16, true);
                }
                tsmi.Tag = target;
                tsmi.Click += new EventHandler(personaAngreifen_Click);

                angreifenToolStripMenuItem1.DropDownItems.Add(tsmi);
                ++targetsFound;
            }

            if (targetsFound == 0)
            {
                angreifenToolStripMenuItem1.DropDownItems.Add(personaAngreifenNiemandDaMenuItem);
            }
        }

        private void personaAngreifen_Click(object sender, EventArgs e)
        {
            // Tag holds the target PersonaManager stored when the submenu was built.
            _persona.completeAttackOtherPersona((PersonaManager)((ToolStripMenuItem)sender).Tag);
        }

        protected override void Dispose(bool disposing)
        {
            // The component container, and with it both context menus, is released only on
            // explicit disposal.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates both menus and all fixed entries, takes their texts and layout from the
        /// resources through ApplyResources, and wires the events. Several entries created here,
        /// such as the skill placeholder, the single entry of the character attack submenu and the
        /// weapon submenu contents, are replaced at runtime by the opening handlers. Both remove
        /// entries share entfernenToolStripMenuItem_Click.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ActorManagerMenuHelper));
            personaMenu = new ContextMenuStrip(components);
            probeAblegenToolStripMenuItem1 = new ToolStripMenuItem();
            keineProgrammeGeladenToolStripMenuItem = new ToolStripMenuItem();
            toolStripCommlinkProbeTrenner = new ToolStripSeparator();
            prozessorSystemToolStripMenuItem = new ToolStripMenuItem();
            firewallSystemToolStripMenuItem = new ToolStripMenuItem();
            inHostEinloggenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem5 = new ToolStripSeparator();
            neuerHostToolStripMenuItem1 = new ToolStripMenuItem();
            inHostEinhackenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem6 = new ToolStripSeparator();
            neuerHostToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem10 = new ToolStripSeparator();
            angreifenToolStripMenuItem1 = new ToolStripMenuItem();
            personaAngreifenNiemandDaMenuItem = new ToolStripMenuItem();
            personaAngreifenKeinProgrammGeladenToolStripMenuItem = new ToolStripMenuItem();
            auswurfschockErleidenToolStripMenuItem = new ToolStripMenuItem();
            schadenErleidenToolStripMenuItem1 = new ToolStripMenuItem();
            toolStripMenuItem7 = new ToolStripSeparator();
            kommlinkAnzeigenToolStripMenuItem = new ToolStripMenuItem();
            charakterbogenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem8 = new ToolStripSeparator();
            entfernenToolStripMenuItem1 = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripMenuItem();
            characterMenu = new ContextMenuStrip(components);
            probeAblegenToolStripMenuItem = new ToolStripMenuItem();
            toBeImplementedToolStripMenuItem = new ToolStripMenuItem();
            probeSubSep = new ToolStripSeparator();
            probeSubErinnerung = new ToolStripMenuItem();
            probeSubHeben = new ToolStripMenuItem();
            probeSubMenschenkenntnis = new ToolStripMenuItem();
            probeSubSelbstbeherrschung = new ToolStripMenuItem();
            edgepunktAusgebenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem9 = new ToolStripSeparator();
            aktuelleWaffeToolStripMenuItem = new ToolStripMenuItem();
            schießen0ToolStripMenuItem = new ToolStripMenuItem();
            sperrfeuerToolStripMenuItem = new ToolStripMenuItem();
            nachladenToolStripMenuItem = new ToolStripMenuItem();
            weaponMenuDivider1 = new ToolStripSeparator();
            angreifenToolStripMenuItem = new ToolStripMenuItem();
            charnameHereToolStripMenuItem = new ToolStripMenuItem();
            schadenErleidenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            charbogenToolStripMenuItem = new ToolStripMenuItem();
            schadensmonitorAnzeigenToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            markerSetzenToolStripMenuItem = new ToolStripMenuItem();
            speichernToolStripMenuItem = new ToolStripMenuItem();
            entfernenToolStripMenuItem = new ToolStripMenuItem();
            weaponMenuDivider2 = new ToolStripSeparator();
            personaMenu.SuspendLayout();
            characterMenu.SuspendLayout();
            this.SuspendLayout();
            //
            // personaMenu
            //
            personaMenu.Items.AddRange(new ToolStripItem[] {
                probeAblegenToolStripMenuItem1,
                inHostEinloggenToolStripMenuItem,
                inHostEinhackenToolStripMenuItem,
                toolStripMenuItem10,
                angreifenToolStripMenuItem1,
                auswurfschockErleidenToolStripMenuItem,
                schadenErleidenToolStripMenuItem1,
                toolStripMenuItem7,
                kommlinkAnzeigenToolStripMenuItem,
                charakterbogenToolStripMenuItem,
                toolStripMenuItem8,
                entfernenToolStripMenuItem1});
            personaMenu.Name = "personaMenu";
            resources.ApplyResources(personaMenu, "personaMenu");
            personaMenu.Opening += new CancelEventHandler(personaMenu_Opening);
            //
            // probeAblegenToolStripMenuItem1
            //
            probeAblegenToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                keineProgrammeGeladenToolStripMenuItem,
                toolStripCommlinkProbeTrenner,
                prozessorSystemToolStripMenuItem,
                firewallSystemToolStripMenuItem});
            probeAblegenToolStripMenuItem1.Name = "probeAblegenToolStripMenuItem1";
            resources.ApplyResources(probeAblegenToolStripMenuItem1, "probeAblegenToolStripMenuItem1");
            probeAblegenToolStripMenuItem1.DropDownOpening += new EventHandler(probeAblegenToolStripMenuItem1_DropDownOpening);
            //
            // keineProgrammeGeladenToolStripMenuItem
            //
            resources.ApplyResources(keineProgrammeGeladenToolStripMenuItem, "keineProgrammeGeladenToolStripMenuItem");
            keineProgrammeGeladenToolStripMenuItem.Name = "keineProgrammeGeladenToolStripMenuItem";
            //
            // toolStripCommlinkProbeTrenner
            //
            toolStripCommlinkProbeTrenner.Name = "toolStripCommlinkProbeTrenner";
            resources.ApplyResources(toolStripCommlinkProbeTrenner, "toolStripCommlinkProbeTrenner");
            //
            // prozessorSystemToolStripMenuItem
            //
            prozessorSystemToolStripMenuItem.Name = "prozessorSystemToolStripMenuItem";
            resources.ApplyResources(prozessorSystemToolStripMenuItem, "prozessorSystemToolStripMenuItem");
            prozessorSystemToolStripMenuItem.Click += new EventHandler(prozessorSystemToolStripMenuItem_Click);
            //
            // firewallSystemToolStripMenuItem
            //
            firewallSystemToolStripMenuItem.Name = "firewallSystemToolStripMenuItem";
            resources.ApplyResources(firewallSystemToolStripMenuItem, "firewallSystemToolStripMenuItem");
            firewallSystemToolStripMenuItem.Click += new EventHandler(firewallSystemToolStripMenuItem_Click);
            //
            // inHostEinloggenToolStripMenuItem
            //
            inHostEinloggenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                toolStripMenuItem5,
                neuerHostToolStripMenuItem1});
            inHostEinloggenToolStripMenuItem.Name = "inHostEinloggenToolStripMenuItem";
            resources.ApplyResources(inHostEinloggenToolStripMenuItem, "inHostEinloggenToolStripMenuItem");
            //
            // toolStripMenuItem5
            //
            toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(toolStripMenuItem5, "toolStripMenuItem5");
            //
            // neuerHostToolStripMenuItem1
            //
            resources.ApplyResources(neuerHostToolStripMenuItem1, "neuerHostToolStripMenuItem1");
            neuerHostToolStripMenuItem1.Name = "neuerHostToolStripMenuItem1";
            //
            // inHostEinhackenToolStripMenuItem
            //
            inHostEinhackenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                toolStripMenuItem6,
                neuerHostToolStripMenuItem});
            inHostEinhackenToolStripMenuItem.Name = "inHostEinhackenToolStripMenuItem";
            resources.ApplyResources(inHostEinhackenToolStripMenuItem, "inHostEinhackenToolStripMenuItem");
            //
            // toolStripMenuItem6
            //
            toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(toolStripMenuItem6, "toolStripMenuItem6");
            //
            // neuerHostToolStripMenuItem
            //
            resources.ApplyResources(neuerHostToolStripMenuItem, "neuerHostToolStripMenuItem");
            neuerHostToolStripMenuItem.Name = "neuerHostToolStripMenuItem";
            //
            // toolStripMenuItem10
            //
            toolStripMenuItem10.Name = "toolStripMenuItem10";
            resources.ApplyResources(toolStripMenuItem10, "toolStripMenuItem10");
            //
            // angreifenToolStripMenuItem1
            //
            angreifenToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                personaAngreifenNiemandDaMenuItem,
                personaAngreifenKeinProgrammGeladenToolStripMenuItem});
            angreifenToolStripMenuItem1.Name = "angreifenToolStripMenuItem1";
            resources.ApplyResources(angreifenToolStripMenuItem1, "angreifenToolStripMenuItem1");
            angreifenToolStripMenuItem1.DropDownOpening += new EventHandler(angreifenToolStripMenuItem1_DropDownOpening);
            //
            // personaAngreifenNiemandDaMenuItem
            //
            resources.ApplyResources(personaAngreifenNiemandDaMenuItem, "personaAngreifenNiemandDaMenuItem");
            personaAngreifenNiemandDaMenuItem.Name = "personaAngreifenNiemandDaMenuItem";
            //
            // personaAngreifenKeinProgrammGeladenToolStripMenuItem
            //
            personaAngreifenKeinProgrammGeladenToolStripMenuItem.Name = "personaAngreifenKeinProgrammGeladenToolStripMenuItem";
            resources.ApplyResources(personaAngreifenKeinProgrammGeladenToolStripMenuItem, "personaAngreifenKeinProgrammGeladenToolStripMenuItem");
            personaAngreifenKeinProgrammGeladenToolStripMenuItem.Click += new EventHandler(kommlinkAnzeigenToolStripMenuItem_Click);
            //
            // auswurfschockErleidenToolStripMenuItem
            //
            auswurfschockErleidenToolStripMenuItem.Name = "auswurfschockErleidenToolStripMenuItem";
            resources.ApplyResources(auswurfschockErleidenToolStripMenuItem, "auswurfschockErleidenToolStripMenuItem");
            auswurfschockErleidenToolStripMenuItem.Click += new EventHandler(auswurfschockErleidenToolStripMenuItem_Click);
            //
            // schadenErleidenToolStripMenuItem1
            //
            schadenErleidenToolStripMenuItem1.Name = "schadenErleidenToolStripMenuItem1";
            resources.ApplyResources(schadenErleidenToolStripMenuItem1, "schadenErleidenToolStripMenuItem1");
            schadenErleidenToolStripMenuItem1.Click += new EventHandler(schadenErleidenToolStripMenuItem1_Click);
            //
            // toolStripMenuItem7
            //
            toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(toolStripMenuItem7, "toolStripMenuItem7");
            //
            // kommlinkAnzeigenToolStripMenuItem
            //
            resources.ApplyResources(kommlinkAnzeigenToolStripMenuItem, "kommlinkAnzeigenToolStripMenuItem");
            kommlinkAnzeigenToolStripMenuItem.Name = "kommlinkAnzeigenToolStripMenuItem";
            kommlinkAnzeigenToolStripMenuItem.Click += new EventHandler(kommlinkAnzeigenToolStripMenuItem_Click);
            //
            // charakterbogenToolStripMenuItem
            //
            resources.ApplyResources(charakterbogenToolStripMenuItem, "charakterbogenToolStripMenuItem");
            charakterbogenToolStripMenuItem.Name = "charakterbogenToolStripMenuItem";
            charakterbogenToolStripMenuItem.Click += new EventHandler(charakterbogenToolStripMenuItem_Click);
            //
            // toolStripMenuItem8
            //
            toolStripMenuItem8.Name = "toolStripMenuItem8";
            resources.ApplyResources(toolStripMenuItem8, "toolStripMenuItem8");
            //
            // entfernenToolStripMenuItem1
            //
            resources.ApplyResources(entfernenToolStripMenuItem1, "entfernenToolStripMenuItem1");
            entfernenToolStripMenuItem1.Name = "entfernenToolStripMenuItem1";
            entfernenToolStripMenuItem1.Click += new EventHandler(entfernenToolStripMenuItem_Click);
            //
            // toolStripMenuItem3
            //
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");
            //
            // characterMenu
            //
            characterMenu.Items.AddRange(new ToolStripItem[] {
                probeAblegenToolStripMenuItem,
                edgepunktAusgebenToolStripMenuItem,
                toolStripMenuItem9,
                aktuelleWaffeToolStripMenuItem,
                angreifenToolStripMenuItem,
                schadenErleidenToolStripMenuItem,
                toolStripMenuItem1,
                charbogenToolStripMenuItem,
                schadensmonitorAnzeigenToolStripMenuItem,
                toolStripMenuItem2,
                markerSetzenToolStripMenuItem,
                speichernToolStripMenuItem,
                entfernenToolStripMenuItem});
            characterMenu.Name = "contextMenu";
            resources.ApplyResources(characterMenu, "characterMenu");
            characterMenu.Opening += new CancelEventHandler(characterMenu_Opening);
            //
            // probeAblegenToolStripMenuItem
            //
            probeAblegenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                toBeImplementedToolStripMenuItem,
                probeSubSep,
                probeSubErinnerung,
                probeSubHeben,
                probeSubMenschenkenntnis,
                probeSubSelbstbeherrschung});
            probeAblegenToolStripMenuItem.Name = "probeAblegenToolStripMenuItem";
            resources.ApplyResources(probeAblegenToolStripMenuItem, "probeAblegenToolStripMenuItem");
            probeAblegenToolStripMenuItem.DropDownOpening += new EventHandler(probeAblegenToolStripMenuItem_DropDownOpening);
            //
            // toBeImplementedToolStripMenuItem
            //
            resources.ApplyResources(toBeImplementedToolStripMenuItem, "toBeImplementedToolStripMenuItem");
            toBeImplementedToolStripMenuItem.Name = "toBeImplementedToolStripMenuItem";
            //
            // probeSubSep
            //
            probeSubSep.Name = "probeSubSep";
            resources.ApplyResources(probeSubSep, "probeSubSep");
            //
            // probeSubErinnerung
            //
            probeSubErinnerung.Name = "probeSubErinnerung";
            resources.ApplyResources(probeSubErinnerung, "probeSubErinnerung");
            probeSubErinnerung.Click += new EventHandler(probeSubErinnerung_Click);
            //
            // probeSubHeben
            //
            probeSubHeben.Name = "probeSubHeben";
            resources.ApplyResources(probeSubHeben, "probeSubHeben");
            probeSubHeben.Click += new EventHandler(probeSubHeben_Click);
            //
            // probeSubMenschenkenntnis
            //
            probeSubMenschenkenntnis.Name = "probeSubMenschenkenntnis";
            resources.ApplyResources(probeSubMenschenkenntnis, "probeSubMenschenkenntnis");
            probeSubMenschenkenntnis.Click += new EventHandler(probeSubMenschenkenntnis_Click);
            //
            // probeSubSelbstbeherrschung
            //
            probeSubSelbstbeherrschung.Name = "probeSubSelbstbeherrschung";
            resources.ApplyResources(probeSubSelbstbeherrschung, "probeSubSelbstbeherrschung");
            probeSubSelbstbeherrschung.Click += new EventHandler(probeSubSelbstbeherrschung_Click);
            //
            // edgepunktAusgebenToolStripMenuItem
            //
            edgepunktAusgebenToolStripMenuItem.Name = "edgepunktAusgebenToolStripMenuItem";
            resources.ApplyResources(edgepunktAusgebenToolStripMenuItem, "edgepunktAusgebenToolStripMenuItem");
            edgepunktAusgebenToolStripMenuItem.Click += new EventHandler(edgepunktAusgebenToolStripMenuItem_Click);
            //
            // toolStripMenuItem9
            //
            toolStripMenuItem9.Name = "toolStripMenuItem9";
            resources.ApplyResources(toolStripMenuItem9, "toolStripMenuItem9");
            //
            // aktuelleWaffeToolStripMenuItem
            //
            aktuelleWaffeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                schießen0ToolStripMenuItem,
                sperrfeuerToolStripMenuItem,
                weaponMenuDivider1,
                nachladenToolStripMenuItem,
                weaponMenuDivider2});
            aktuelleWaffeToolStripMenuItem.Name = "aktuelleWaffeToolStripMenuItem";
            resources.ApplyResources(aktuelleWaffeToolStripMenuItem, "aktuelleWaffeToolStripMenuItem");
            aktuelleWaffeToolStripMenuItem.DropDownOpening += new EventHandler(aktuelleWaffeToolStripMenuItem_DropDownOpening);
            //
            // schießen0ToolStripMenuItem
            //
            schießen0ToolStripMenuItem.Name = "schießen0ToolStripMenuItem";
            resources.ApplyResources(schießen0ToolStripMenuItem, "schießen0ToolStripMenuItem");
            schießen0ToolStripMenuItem.Click += new EventHandler(schießen0ToolStripMenuItem_Click);
            //
            // sperrfeuerToolStripMenuItem
            //
            sperrfeuerToolStripMenuItem.Name = "sperrfeuerToolStripMenuItem";
            resources.ApplyResources(sperrfeuerToolStripMenuItem, "sperrfeuerToolStripMenuItem");
            sperrfeuerToolStripMenuItem.Click += new EventHandler(sperrfeuerToolStripMenuItem_Click);
            //
            // nachladenToolStripMenuItem
            //
            nachladenToolStripMenuItem.Name = "nachladenToolStripMenuItem";
            resources.ApplyResources(nachladenToolStripMenuItem, "nachladenToolStripMenuItem");
            nachladenToolStripMenuItem.Click += new EventHandler(nachladenToolStripMenuItem_Click);
            //
            // weaponMenuDivider1
            //
            weaponMenuDivider1.Name = "weaponMenuDivider1";
            resources.ApplyResources(weaponMenuDivider1, "weaponMenuDivider1");
            //
            // angreifenToolStripMenuItem
            //
            angreifenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                charnameHereToolStripMenuItem});
            angreifenToolStripMenuItem.Name = "angreifenToolStripMenuItem";
            resources.ApplyResources(angreifenToolStripMenuItem, "angreifenToolStripMenuItem");
            angreifenToolStripMenuItem.DropDownOpening += new EventHandler(angreifenToolStripMenuItem_DropDownOpening);
            //
            // charnameHereToolStripMenuItem
            //
            resources.ApplyResources(charnameHereToolStripMenuItem, "charnameHereToolStripMenuItem");
            charnameHereToolStripMenuItem.Name = "charnameHereToolStripMenuItem";
            //
            // schadenErleidenToolStripMenuItem
            //
            schadenErleidenToolStripMenuItem.Name = "schadenErleidenToolStripMenuItem";
            resources.ApplyResources(schadenErleidenToolStripMenuItem, "schadenErleidenToolStripMenuItem");
            schadenErleidenToolStripMenuItem.Click += new EventHandler(schadenErleidenToolStripMenuItem_Click);
            //
            // toolStripMenuItem1
            //
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            //
            // charbogenToolStripMenuItem
            //
            resources.ApplyResources(charbogenToolStripMenuItem, "charbogenToolStripMenuItem");
            charbogenToolStripMenuItem.Name = "charbogenToolStripMenuItem";
            charbogenToolStripMenuItem.Click += new EventHandler(charbogenToolStripMenuItem_Click);
            //
            // schadensmonitorAnzeigenToolStripMenuItem
            //
            resources.ApplyResources(schadensmonitorAnzeigenToolStripMenuItem, "schadensmonitorAnzeigenToolStripMenuItem");
            schadensmonitorAnzeigenToolStripMenuItem.Name = "schadensmonitorAnzeigenToolStripMenuItem";
            schadensmonitorAnzeigenToolStripMenuItem.Click += new EventHandler(schadensmonitorAnzeigenToolStripMenuItem_Click);
            //
            // toolStripMenuItem2
            //
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            //
            // markerSetzenToolStripMenuItem
            //
            resources.ApplyResources(markerSetzenToolStripMenuItem, "markerSetzenToolStripMenuItem");
            markerSetzenToolStripMenuItem.Name = "markerSetzenToolStripMenuItem";
            markerSetzenToolStripMenuItem.Click += new EventHandler(markerSetzenToolStripMenuItem_Click);
            //
            // speichernToolStripMenuItem
            //
            resources.ApplyResources(speichernToolStripMenuItem, "speichernToolStripMenuItem");
            speichernToolStripMenuItem.Name = "speichernToolStripMenuItem";
            speichernToolStripMenuItem.Click += new EventHandler(speichernToolStripMenuItem_Click);
            //
            // entfernenToolStripMenuItem
            //
            resources.ApplyResources(entfernenToolStripMenuItem, "entfernenToolStripMenuItem");
            entfernenToolStripMenuItem.Name = "entfernenToolStripMenuItem";
            entfernenToolStripMenuItem.Click += new EventHandler(entfernenToolStripMenuItem_Click);
            //
            // weaponMenuDivider2
            //
            weaponMenuDivider2.Name = "weaponMenuDivider2";
            resources.ApplyResources(weaponMenuDivider2, "weaponMenuDivider2");
            //
            // ActorManagerMenuHelper
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ActorManagerMenuHelper";
            personaMenu.ResumeLayout(false);
            characterMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
	}
}
