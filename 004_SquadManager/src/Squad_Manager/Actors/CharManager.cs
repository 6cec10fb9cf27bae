/*
 * Wraps one character for the desktop UI. It builds the character from an XML file or stream,
 * writes it back out, and ties it to a map marker, the character windows, the dice-test window and
 * one persona manager per device. Loading runs through importFromFile or the stream constructor
 * into importFromStream, which checks the file against characters.xsd. On a schema failure it
 * retries through the XSLT conversion in importFromChummerStream and then a compatibility parser.
 * Export writes Attributes before Skills and Ammunitions before Weapons, which are the two orders
 * the importer relies on. Combat goes from completeAttackOtherActorWithCurrentWeapon into the
 * target's takeDamage, which runs the dodge test, the armor resistance test and the damage
 * bookkeeping, while m_commlinks must stay in step with the character's device list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Drawing;

using ImageViewer;

using Squad_Manager.Equipment;
using Squad_Manager.General;
using Squad_Manager.UI;

namespace Squad_Manager.Actors
{
    /// <summary>
    /// Implements ImageViewer.MarkerData so a marker on the layout can ask this manager for its
    /// context menu; setMarker stores the manager in the marker's Data so the layout can find its
    /// way back here.
    /// </summary>
    public class CharManager : ActorManager, ImageViewer.MarkerData
    {
        /// <summary>
        /// Maps each device of the character to the persona manager that stands for it. The keys
        /// are the same Commlink objects the character holds, and the dictionary uses Commlink's
        /// default equality, so lookups need those exact instances.
        /// </summary>
        protected Dictionary<Commlink, PersonaManager> m_commlinks;
        /// <summary>
        /// Null until getMarker builds a default marker or setMarker assigns one; removeMarker sets
        /// it back to null, and hasMarker reads only this field.
        /// </summary>
        protected Marker            m_marker;
        protected Character         m_char;
        /// <summary>
        /// Open damage monitor window, or null; monitorClosed resets it so the next
        /// showDamageMonitor creates a new window instead of touching a disposed one.
        /// </summary>
        protected DamageMonitor     m_monitor;
        /// <summary>
        /// Open character sheet, or null; sheetClosed resets it in the same way, and
        /// updateAllCommlinks only forwards to the sheet while it is open.
        /// </summary>
        protected CharacterSheet    m_sheet;

        /// <summary>
        /// Static, so the three stylesheets are shared by every instance; importFromChummerStream
        /// loads all three on first use and checks only this one for null.
        /// </summary>
        private static System.Xml.Xsl.XslCompiledTransform chummerVersionTest;
        private static System.Xml.Xsl.XslCompiledTransform chummer2squadManagerTransformV1;
        private static System.Xml.Xsl.XslCompiledTransform chummer2squadManagerTransform;

        /// <summary>
        /// Set by ref through importFromFile in the filename constructors; the stream constructor
        /// passes a separate local, so this stays false there.
        /// </summary>
        private bool                m_isChummerImport;

        // =====================================================================
        // ================================================== Constructing Stuff
        // =====================================================================

        #region Constructors
        /// <summary>
        /// Creates a new manager with an existing character
        /// </summary>
        /// <param name="c">The character to "load"</param>
        public CharManager(Character c, bool nsc = false, bool isChummerImport = false)
            : base( c )
        {
            // m_char has to be set before init so that init's loop can see the character's devices
            // and build their persona managers.
            m_char = c;
            m_monitor = null;
            m_sheet = null;
            m_marker = null;
            // NPC is set before init and linkToCharacter because every PersonaManager they create
            // copies the NPC flag when it is constructed.
            NPC = nsc;
            IsChummerImport = isChummerImport;
            // init creates m_commlinks, which linkToCharacter writes into. linkToCharacter then
            // rebuilds an entry for each device under the same key, so the map ends with one entry
            // per device.
            init();
            linkToCharacter();
        }


        /// <summary>
        /// Load the character given by the filename
        /// </summary>
        /// <param name="filename"></param>
        public CharManager( string filename )
            : base( null )
        {
            m_char      = null;
            m_monitor   = null;
            m_sheet     = null;
            m_marker    = null;

            // init runs while m_char is still null, so here it only creates the menu helper and an
            // empty device map; personas come later from linkToCharacter.
            init();
            // On any failure importFromFile shows a message and returns null, which leaves the
            // manager without a character; linkToCharacter then does nothing.
            m_char = importFromFile(filename, false, ref m_isChummerImport);
            if ( m_char != null )
            {
                // FilenameFull is only recorded when the load worked, so a failed load leaves no
                // file associated with the manager.
                FilenameFull = filename;
            }

            A = m_char;

            linkToCharacter();
        }


        public CharManager(string filename, bool nsc)
            : base(null)
        {
            m_char      = null;
            m_monitor   = null;
            m_sheet     = null;
            m_marker    = null;

            NPC = nsc;
            init();
            // Same flow as the single-argument constructor, but NPC is set first so the persona
            // managers built afterwards start with the right flag.
            m_char      = importFromFile(filename, false, ref m_isChummerImport);
            if ( m_char != null )
            {
                FilenameFull = filename;
            }

            A = m_char;

            linkToCharacter();
        }


        public CharManager(string filename, bool nsc, bool silent)
            : base(null)
        {
            m_char      = null;
            m_monitor   = null;
            m_sheet     = null;
            m_marker    = null;

            NPC = nsc;
            init();
            // silent is passed through so batch loads can suppress the error boxes; failures still
            // come back as a null character.
            m_char      = importFromFile(filename, silent, ref m_isChummerImport);
            if ( m_char != null )
            {
                FilenameFull = filename;
            }

            A = m_char;

            linkToCharacter();
        }


        public CharManager(Stream xmlStream, bool nsc, bool silent)
            : base(null)
        {
            m_char = null;
            m_monitor = null;
            m_sheet = null;
            m_marker = null;

            NPC = nsc;
            init();

            try
            {
                // Receives the converted-import flag and then discards it, so characters loaded
                // from a stream never report IsChummerImport.
                bool dummy = false;
                // importFromStream catches its own errors and returns null. This catch covers
                // anything thrown outside it and also leaves m_char null.
                m_char = importFromStream(xmlStream, silent, ref dummy, true );
            }
            catch ( Exception ex )
            {
                if ( !silent )
                {
                    MessageBox.Show(Squad_Manager.UI.Messages.AnErrorOccuredWhileImportingTheCharacter + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                m_char      = null;
            }

            A = m_char;

            linkToCharacter();
        }


        #endregion


        private void linkToCharacter()
        {
            // Does nothing for a null character, which is what a failed import leaves behind.
            if ( m_char != null )
            {
                // Hooks the character's edge, name and portrait events so the edge menu items and
                // the marker's label and picture follow changes; every call adds these handlers
                // with +=.
                m_char.OnEdgeChange         += CharEdgeChanged;
                m_char.OnNameChange         += CharNameChanged;
                m_char.OnPortraitChange     += CharPortraitChanged;

                // bind all devices with their personas
                for ( int i = 0; i < m_char.getNbOfCommlinks(); i++ )
                {
                    // Walks the character's device list by index; every device gets a persona
                    // named from the message template and the character's name, with this manager
                    // as owner.
                    Commlink delta      = m_char.getCommlink(i);
                    Persona deltaAsocPersona = new Persona(String .Format(Squad_Manager.UI.Messages.Icon_0_, m_char.Name), delta, this);
                    PersonaManager deltaPersonaMan = new PersonaManager(deltaAsocPersona, NPC);
                    // Assigning through the indexer replaces an existing entry for the same device
                    // instead of throwing, so running init and this method in turn leaves one
                    // entry per device.
                    m_commlinks[delta] = deltaPersonaMan;
                }
            }
        }


        /// <summary>
        /// Initializes the menu helper, the device list and the event bindings.
        /// </summary>
        public void init()
        {
            // init replaces the menu helper and the device map each time it runs, which drops any
            // persona managers built earlier.
            m_menuHelper    = new ActorManagerMenuHelper(this);
            m_commlinks     = new Dictionary<Commlink, PersonaManager>();
            // Subscribes the handler that copies a changed NSC status to every persona manager in
            // m_commlinks.
            OnNscStatusChanged += CharManager_OnNscStatusChanged;

            // Only the constructor that takes a Character reaches this loop with a character set;
            // the file and stream constructors call init while m_char is null.
            if ( m_char != null )
            {
                for ( int i = 0; i < m_char.getNbOfCommlinks(); i++ )
                {
                    Commlink comm       = m_char.getCommlink(i);
                    Persona p           = new Persona(String.Format(Squad_Manager.UI.Messages.Icon_0_, m_char.Name), comm, this);
                    PersonaManager pMan = new PersonaManager(p, NPC);
                    m_commlinks[comm]   = pMan;
                }
            }
        }


        public override void closeAll()
        {
            // removeMarker hands m_marker to the layout even when it is null, then clears the
            // field.
            removeMarker();
            if ( m_monitor != null )
            {
                // Closing the windows fires their Closed handlers, which set m_monitor and m_sheet
                // back to null.
                m_monitor.Close();
            }
            if ( m_sheet != null )
            {
                m_sheet.Close();
            }
            // If the shared dice test window is still bound to this manager, passing null for both
            // the manager and the description unbinds it, undoing the binding made in skillTest
            // and attributeTest.
            DiceTests dt = Form1.getInstance().getOpenedDiceTestWindow();
            if ( dt != null && dt.getConnectedChar() == this )
            {
                dt.charUsesEdge(null, null);
            }
        }


        /// <summary>
        /// Opens the main window for the managed actor.
        /// </summary>
        public override void openMainWindow()
        {
            showCharacterSheet();
        }


        /// <summary>
        /// Returns a string that contains formatted informations about the character
        /// </summary>
        /// <returns>Additional information about the character</returns>
        public override string getAdditionalInfo()
        {
            // The first placeholder gets the unconscious text instead of the total modifier when
            // the character is out. The next nine are the BOD to EDG attribute values in order,
            // and the last is the remaining edge.
            string back = String.Format(Squad_Manager.UI.Messages.AdditionalInfoString_Character,
                C.isUnconscious() ? Squad_Manager.UI.Messages.Unconscious : C.getTotalModifiers().ToString(),
                C.getAttributeValue(Attribute.Type.BOD),
                C.getAttributeValue(Attribute.Type.AGI),
                C.getAttributeValue(Attribute.Type.REA),
                C.getAttributeValue(Attribute.Type.STR),
                C.getAttributeValue(Attribute.Type.CHA),
                C.getAttributeValue(Attribute.Type.INT),
                C.getAttributeValue(Attribute.Type.LOG),
                C.getAttributeValue(Attribute.Type.WIL),
                C.getAttributeValue(Attribute.Type.EDG),
                C.getRemainingEdge()
                );
            return back;
        }


        /// <summary>
        /// Returns a string that contains formatted short informations about the character
        /// </summary>
        /// <returns>Additional information about the character</returns>
        public override string getAlternativeShortInfo()
        {
            string back;
            // The order sets the priority: dead beats unconscious, unconscious splits into
            // stabilized or bleeding to death, and only a conscious character shows edge and
            // modifiers.
            if ( m_char.isDead() )
            {
                back = Squad_Manager.UI.Messages.Dead;
            }
            else if ( m_char.isUnconscious() )
            {
                if ( m_char.isStabilized() )
                {
                    back = Squad_Manager.UI.Messages.Unconscious;
                }
                else
                {
                    back = Squad_Manager.UI.Messages.BleedingToDeath;
                }
            }
            else
            {
                // For example, 2 of 4 edge left and a total modifier of -1 fills the template with
                // 2, 4 and -1.
                back = String.Format(Squad_Manager.UI.Messages.Edge_0_of_1_Mod_2_, m_char.getRemainingEdge(), m_char.getAttributeValue(Attribute.Type.EDG), m_char.getTotalModifiers());
            }
            return back;
        }


        #region Marker

        /// <summary>
        /// Gets a reference of the assigned marker.
        /// </summary>
        /// <returns>The assigned marker</returns>
        public override Marker getMarker()
        {
            // Builds a default marker on first request. Because setMarker shows it, a call to
            // getMarker also puts the marker on the layout when a blueprint is loaded.
            if ( m_marker == null )
            {
                Marker defaultMarker;
                Marker.Style style = Marker.Style.Circle;
                int size = 10;
                // Marker templates are stored under the keys "npc" and "pc", picked from the NPC
                // flag.
                string target = NPC ? "npc" : "pc";
                if ( Squad_Manager.UI.Options.UseMarkerTemplates && Squad_Manager.UI.Options.markerTemplateExists(target) )
                {
                    style = Squad_Manager.UI.Options.getMarkerStyleForTarget(target);
                    size = Squad_Manager.UI.Options.getMarkerSizeForTarget(target);
                    // When scaling is on, the metatype replaces the template size: dwarf 8, ork
                    // 15, troll 20, all others 10. A troll with a template size of 12 therefore
                    // gets 20.
                    if ( Squad_Manager.UI.Options.scaleMarkerSizeForTarget(target) )
                    {
                        // scale the marker with the metatype
                        switch ( C.charRace )
                        {
                        case Character.Race.DWARF:
                            size = 8;
                            break;
                        case Character.Race.ORK:
                            size = 15;
                            break;
                        case Character.Race.TROLL:
                            size = 20;
                            break;
                        default:
                            size = 10;
                            break;
                        }
                    }
                }
                // SignatureColor is nullable. Without a signature color the marker takes
                // Marker.getAutoColor, and the marker style and size are the same either way.
                if (C.SignatureColor != null) {
                    defaultMarker = new Marker(
                    style,
                    (Color)C.SignatureColor,
                    size
                    );
                } else {
                    defaultMarker = new Marker(
                    style,
                    Marker.getAutoColor(),
                    size
                    );
                }
                // setMarker copies the character's name, its portrait and a back-reference into
                // the marker and then tries to show it.
                setMarker(defaultMarker);
            }
            return m_marker;
        }


        /// <summary>
        /// Removes the marker
        /// </summary>
        public override void removeMarker()
        {
            // The layout is told before the field is cleared; afterwards hasMarker reports false.
            Form1.getInstance().getMasterLayout().removeMarker(m_marker);
            m_marker = null;
        }


        /// <summary>
        /// Shows the marker
        /// </summary>
        public override void showMarker()
        {
            if ( m_marker != null )
            {
                // Without a loaded blueprint image nothing is added, but m_marker keeps the
                // marker, so hasMarker still reports true.
                if ( Form1.getInstance().getMasterLayout().Image != null )
                {
                    Form1.getInstance().getMasterLayout().addMarker(m_marker);
                }
            }
        }

        #endregion // Marker


        /// <summary>
        /// Exports the information about this character to a file.
        /// </summary>
        /// <param name="filename">The filename to save to</param>
        public override void exportActorToFile(string filename)
        {
            try
            {
                // UTF-8 writer on the target path. Any exception in the block below ends in the
                // error box, and nothing is rethrown to the caller.
                XmlTextWriter exportXml = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
                exportXml.Formatting    = Formatting.Indented;
                exportXml.Indentation   = 1;
                exportXml.IndentChar    = '\t';
                // Writes an XML declaration marked standalone, followed by tab-indented elements,
                // one tab per level.
                exportXml.WriteStartDocument(true);
                exportXml.WriteStartElement("Shadowrun", "http://www.squadmanager.example/sr/characters.xsd");
                // get version from assembly
                System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                exportXml.WriteAttributeString("version", String.Format("{0}.{1}", v.Major, v.Minor));
                // The comment carries the current local time and the product name and version,
                // filled into a localized template.
                exportXml.WriteComment(String.Format(Squad_Manager.UI.Messages.ExportedOn_0_by_1_v_2_, DateTime.Now, Application.ProductName, Application.ProductVersion));

                // The overload below writes the Character element with the same namespace string,
                // so it sits in the root's namespace.
                exportActorToFile(exportXml, "http://www.squadmanager.example/sr/characters.xsd");

                exportXml.WriteEndDocument();
                exportXml.Close();

                // A save to the temp file leaves the remembered filename alone. Saving anywhere
                // else adopts the new path and clears the temp file.
                if ( filename != TempFilename )
                {
                    FilenameFull = filename;
                    clearTempFile();
                }
            }
            catch (Exception ex)
            {
                // Export errors, including I/O and conversion errors, only produce a message box
                // here.
                MessageBox.Show(Squad_Manager.UI.Messages.ErrorWhileExportingTheCharacter + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Overridden version of the exporting function that exports the character
        /// to the given file stream
        /// </summary>
        /// <param name="writer">The XmlWriter to export to</param>
        /// <param name="ns">The namespace for the xml elements</param>
        public override void exportActorToFile(System.Xml.XmlTextWriter writer, string ns)
        {
            // An empty culture name gives the invariant culture, so Essence is written with '.' as
            // the decimal separator whatever the UI language is; importFromStream reads it with
            // the same culture.
            IFormatProvider format = new System.Globalization.CultureInfo("");

            // ================================================ Begin der Daten
            writer.WriteStartElement("Character", ns);

            // The "D" format is 32 hex digits with hyphens; the importer reads it back with new
            // Guid, and importFromFile may then replace it with the ID stored in ActorCache.
            writer.WriteAttributeString("ID", C.Guid.ToString("D"));
            if (C.SignatureColor != null) {
                // ColorTranslator.ToHtml produces a color name or a #RRGGBB string, and FromHtml
                // on import accepts both.
                writer.WriteAttributeString("signatureColor", System.Drawing.ColorTranslator.ToHtml((Color) C.SignatureColor));
            }

            writer.WriteElementString("Name", ns, C.Name);
            if (!String.IsNullOrEmpty(C.Story)) {
                writer.WriteElementString("Story", ns, C.Story);
            }
            writer.WriteElementString("Metatype", ns, Character.raceToStringEnglish(C.charRace));
            // Size and Weight are written only when positive and use the current culture's number
            // format, the same format Convert.ToSingle uses when it reads them back.
            if ((C.Size) > 0.0f) {
                writer.WriteElementString("Size", ns, (C.Size).ToString());
            }
            if ((C.Weight) > 0.0f) {
                writer.WriteElementString("Weight", ns, (C.Weight).ToString());
            }

            // Portrait
            if (C.getPortrait() != null)
            {
                // Entweder wir exportieren den Dateinamen...
                string port = C.getPortraitFilename();
                // "BASE64" is the filename importFromStream stores for embedded pictures. Such
                // portraits, and every portrait when the option prefers embedding, are written
                // inline; all others are written as a file reference.
                if ((port != null) && (port != "BASE64") && (!Squad_Manager.UI.Options.PreferBase64ImagesForChars))
                {
                    writer.WriteElementString("PictureFilename", ns, C.getPortraitFilename());
                }
                else   // ... oder das Bild wird als BASE64 exportiert.
                {
                    System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
                    byte[] fs   = (byte[]) converter.ConvertTo(C.getPortrait(), typeof (byte[]));
                    // InsertLineBreaks wraps the base64 text every 76 characters;
                    // Convert.FromBase64String skips that whitespace on import.
                    string UUEncodedBuffer = System.Convert.ToBase64String(fs, Base64FormattingOptions.InsertLineBreaks);

                    writer.WriteElementString("Picture", ns, UUEncodedBuffer);
                }
            }

            // Edge, Essence, Magic, Awakening
            writer.WriteElementString("Awakened", ns, Character.awakenedToStringEnglish(C.getMagicalStatus()));
            // Technomancers get a Resonance element, other awakened types get Magic, and mundane
            // characters get neither. All values use the unaugmented rating (second argument
            // false).
            if (C.getMagicalStatus() == Character.Awakened.TECHONMANCER)
            {
                writer.WriteElementString("Resonance", ns, C.getAttributeValue(Attribute.Type.RES, false).ToString());
            }
            else
            {
                if (C.getMagicalStatus() != Character.Awakened.MUNDANE)
                {
                    writer.WriteElementString("Magic", ns, C.getAttributeValue(Attribute.Type.MAG, false).ToString());
                }
            }
            // "0.##" keeps at most two decimals: 3.456 is written as 3.46 and 6.0 as 6.
            writer.WriteElementString("Essence", ns, C.getEssence().ToString ( "0.##", format));
            writer.WriteElementString("Edge"   , ns, C.getAttributeValue(Attribute.Type.EDG, false).ToString());
            writer.WriteElementString("Passes" , ns, C.getAttributeValue(Attribute.Type.PASS, false).ToString());

            // Each damage track is written only when above zero; the importer starts all three at
            // 0 and then moves any excess into the next track.
            if ( C.getCurrentDamage(false) > 0 )
            {
                writer.WriteElementString("CurrentPhysicalDamage", ns, C.getCurrentDamage(false).ToString());
            }
            if ( C.getCurrentDamage(true) > 0 )
            {
                writer.WriteElementString("CurrentStunDamage", ns, C.getCurrentDamage(true).ToString());
            }
            if ( C.getCurrentOverflow() > 0 )
            {
                writer.WriteElementString("CurrentOverflowDamage", ns, C.getCurrentOverflow().ToString());
            }


            // Attributes (the eight base attributes)
            writer.WriteStartElement("Attributes", ns);

                // Takes exactly eight steps of the attribute iterator. parseAttribute accepts only
                // the eight base attribute names, so EDG, PASS and the magic ratings go in their
                // own elements above, and INI is rebuilt on import.
                Attribute.Type type = Attribute.resetIterator();
                for (int i = 0; i < 8; i++)
                {
                    writer.WriteStartElement("Attribute", ns);
                    writer.WriteAttributeString("type", Attribute.attrToNameEnglish(type));
                    writer.WriteElementString("naturalValue", ns, C.getAttributeValue(type, true).ToString());
                    writer.WriteElementString("augmentedValue", ns, C.getAttributeValue(type, false).ToString());
                    writer.WriteElementString("naturalMaximum", ns, C.getAttributeMaximum(type, true).ToString());
                    writer.WriteEndElement();
                    type = Attribute.nextIterator();
                }
            writer.WriteEndElement();

            // Skills
            if (C.getNbOfSkills() > 0)
            {
                // Skill names are written through translateLocalSkillToEnglish so the file does
                // not depend on the UI language; Skill.parseSkill reads each Skill element back.
                writer.WriteStartElement("Skills", ns);
                for (int i = 0; i < C.getNbOfSkills(); i++)
                {
                    writer.WriteStartElement("Skill", ns);

                    Skill skill = C.getSkill(i);
                    writer.WriteAttributeString("name", Skill.translateLocalSkillToEnglish(skill.getName()));
                    writer.WriteElementString("Rank", ns, skill.Rank.ToString());
                    writer.WriteElementString("LinkedAttribute", ns, Attribute.attrToNameEnglish(skill.getLinkedAttribute().t));

                    if (skill.isGroup())
                    {
                        writer.WriteStartElement("Group", ns);
                        // Group members are nested inside the group's Skill element. A member's
                        // LinkedAttribute is written only when it differs from the group's own.
                        for (int g = 0; g < skill.Group.Count; g++)
                        {
                            writer.WriteStartElement("Skill", ns);
                            Skill sk = skill.Group[g];

                            writer.WriteAttributeString("name", Skill.translateLocalSkillToEnglish(sk.getName()));
                            if (sk.getLinkedAttribute().t != skill.getLinkedAttribute().t)
                            {
                                writer.WriteElementString("LinkedAttribute", ns, Attribute.attrToNameEnglish(sk.getLinkedAttribute().t));
                            }
                            if (sk.isSpecialized())
                            {
                                writer.WriteElementString("Specialization", ns, sk.Specialization);
                            }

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

            // Commlinks
            if (C.getNbOfCommlinks() > 0)
            {
                // getPersona uses the dictionary indexer, so each device in the character must
                // have an entry in m_commlinks, which init, linkToCharacter and addCommlink
                // maintain. The persona manager writes its device's own XML.
                writer.WriteStartElement("Devices", ns);
                for ( int i = 0; i < C.getNbOfCommlinks(); i++ )
                {
                    Commlink c      = C.getCommlink(i);
                    PersonaManager p  = getPersona(c);

                    p.exportActorToFile(writer, ns);
                }
                writer.WriteEndElement();
            }

            // Armor
            if (C.getNbOfArmor() > 0)
            {
                writer.WriteStartElement("Armors", ns);
                for (int i = 0; i < C.getNbOfArmor(); i++)
                {
                    Armor a = C.getArmor(i);
                    writer.WriteStartElement("Armor", ns);
                    // Each armor flag is written only when true, and parseArmor treats a missing
                    // flag as false; empty names are left out.
                    if ((a.Name != null) && (a.Name != ""))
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
                    if (a.IsFormFitting)
                    {
                        writer.WriteAttributeString("FormFitting", "true");
                    }
                    if (a.IsTailorMade)
                    {
                        writer.WriteAttributeString("TailorMade", "true");
                    }

                    writer.WriteElementString("Ballistic", ns, a.Ballistic.ToString());
                    writer.WriteElementString("Impact", ns, a.Impact.ToString());
                    if ( a.ChemicalProtection > 0 )
                    {
                        writer.WriteElementString("ChemicalProtection", ns, a.ChemicalProtection.ToString());
                    }
                    if ( a.FireResistance > 0 )
                    {
                        writer.WriteElementString("FireResistance", ns, a.FireResistance.ToString());
                    }
                    if ( a.Insulation > 0 )
                    {
                        writer.WriteElementString("Insulation", ns, a.Insulation.ToString());
                    }
                    if ( a.Nonconductivity > 0 )
                    {
                        writer.WriteElementString("Nonconductivity", ns, a.Nonconductivity.ToString());
                    }
                    if ( a.ThermalDamping > 0 )
                    {
                        writer.WriteElementString("ThermalDamping", ns, a.ThermalDamping.ToString());
                    }

                    if ( !String.IsNullOrWhiteSpace( a.Comment ) )
                    {
                        writer.WriteElementString("Comment", ns, a.Comment);
                    }

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // Ammunition
            Dictionary<Ammunition, UInt32> ammoToID = new Dictionary<Ammunition, uint>();
            // Ids start at 1 because 0 means "no id" on import: parseAmmunition leaves id at 0
            // when the attribute is missing, and parseWeapon ignores a loaded id of 0.
            UInt32 ammoId   = 1;

            if (C.getNbOfAmmunitions() > 0)
            {
                writer.WriteStartElement("Ammunitions", ns);
                for (int i = 0; i < C.getNbOfAmmunitions(); i++)
                {
                    Ammunition am = C.getAmmunition(i);
                    writer.WriteStartElement("Ammunition", ns);
                    writer.WriteAttributeString("name", am.Name);
                    writer.WriteAttributeString("id", ammoId.ToString());

                    // ammoToID lets the weapon section refer to a stack by number. Ammunition is
                    // written before weapons, so the importer fills idToAmmo before it parses any
                    // weapon.
                    ammoToID[am] = ammoId;
                    ammoId++;

                    writer.WriteElementString("Amount", ns, am.Amount.ToString());
                    writer.WriteStartElement("DV", ns);
                    if ( am.DvIsFixed )
                    {
                        writer.WriteAttributeString("isFixed", "true");
                    }
                    writer.WriteString(am.DvMod.ToString());
                    writer.WriteEndElement();
                    writer.WriteElementString("AP", ns, am.ApMod.ToString());
                    if ( am.ChangesPhysical )
                    {
                        // ChangedPhysicalDamage is nullable. When ChangesPhysical is set, true
                        // writes "changeToPhysical" and false writes "changeToStun", the two
                        // strings parseAmmunition recognises.
                        writer.WriteElementString("ChangeDamage", ns, ((bool) am.ChangedPhysicalDamage)? "changeToPhysical" : "changeToStun");
                    }
                    writer.WriteElementString("Caliber", ns, Enum.GetName(typeof(Weapon.WeaponType), am.Caliber));
                    // Bullets is also parseAmmunition's default damage type, so leaving it out
                    // still reads back the same value.
                    if (am.DamageType != Weapon.DamageType.Bullets)   // default always is bullets. Don't write it then..
                    {
                        writer.WriteElementString("DamageType", ns, Enum.GetName(typeof(Weapon.DamageType), am.DamageType));
                    }
                    if ( !String.IsNullOrWhiteSpace( am.Comment ) )
                    {
                        writer.WriteElementString("Comment", ns, am.Comment);
                    }

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // Weapons
            if (C.getNbOfWeapons() > 0)
            {
                writer.WriteStartElement("Weapons", ns);
                for (int i = 0; i < C.getNbOfWeapons(); i++)
                {
                    writer.WriteStartElement("Weapon", ns);
                    Weapon w = C.getWeapon(i);
                    writer.WriteAttributeString("name", w.Name);
                    // The active weapon is found by reference comparison; parseWeapon reports the
                    // flag through isActive and the importer restores activeWeapon from it.
                    if (w == C.activeWeapon)
                    {
                        writer.WriteAttributeString("active", "true");
                    }

                    writer.WriteStartElement("DV", ns);
                    writer.WriteAttributeString("physical", w.PureIsPhysical ? "true" : "false");
                    writer.WriteString(w.PureDV.ToString());
                    writer.WriteEndElement();
                    writer.WriteElementString("AP", ns, w.PureAP.ToString());

                    // The RC pair is written only when RC plus RcAdditional is positive; otherwise
                    // parseWeapon falls back to 0 for both.
                    if ((w.RC + w.RcAdditional) > 0)
                    {
                        writer.WriteElementString("RC", ns, w.RC.ToString());
                        writer.WriteElementString("RCadditional", ns, w.RcAdditional.ToString());
                    }

                    writer.WriteElementString("AmmoSize", ns, w.AmmoSize.ToString());
                    if (w.AmmoType != Weapon.AmmunitionType.Clip)
                    {
                        writer.WriteElementString("AmmunitionType", ns, Enum.GetName(typeof(Weapon.AmmunitionType), w.AmmoType));
                    }
                    if (w.Damage != Weapon.DamageType.Bullets)   // default always is bullets. Don't write it then..
                    {
                        writer.WriteElementString("DamageType", ns, Enum.GetName(typeof(Weapon.DamageType), w.PureDamage));
                    }
                    writer.WriteElementString("Type", ns, Enum.GetName(typeof(Weapon.WeaponType), w.Type));
                    // RangeType is written only when it differs from Type, and parseWeapon applies
                    // it only when present and not UNKNOWN.
                    if (w.Type != w.RangeType)
                    {   // weapon has its own, unique RangeType. So don't forget it.
                        writer.WriteElementString("RangeType", ns, Enum.GetName(typeof(Weapon.WeaponType), w.RangeType));
                    }
                    writer.WriteElementString("FireModes", ns, w.getFireModeString());
                    writer.WriteElementString("CurrentFireMode", ns, Weapon.getSingleFireModeString(w.CurrentFireMode));

                    if ( w.hasSomeModifications() )
                    {
                        writer.WriteStartElement("Modifications", ns);
                        // Visits every flag value except ALL and NONE, so each element holds one
                        // modification name, and parseWeapon ORs the names back together.
                        foreach (Weapon.SpecialModificationFlag f in Enum.GetValues(typeof(Weapon.SpecialModificationFlag)))
                        {
                            if (    (f != Weapon.SpecialModificationFlag.ALL)
                                &&  (f != Weapon.SpecialModificationFlag.NONE)
                                &&  w.hasModification(f)
                                )
                            {
                                writer.WriteElementString("Modification", ns, Enum.GetName(typeof(Weapon.SpecialModificationFlag), f));
                            }
                        }
                        writer.WriteEndElement();
                    }
                    if (!String.IsNullOrEmpty(w.Comment))
                    {
                        writer.WriteElementString("Comment", ns, w.Comment);
                    }
                    // The id comes from ammoToID, so the loaded ammunition has to be one of the
                    // character's stacks written above. The remaining round count is written as an
                    // attribute.
                    if (w.ammoInUse() != null)
                    {
                        Ammunition curAmmo = w.ammoInUse();
                        UInt32 id       = ammoToID[curAmmo];

                        writer.WriteStartElement("AmmunitionLoaded", ns);
                        writer.WriteAttributeString("remaining", w.RemainingAmmo.ToString());
                        writer.WriteString(id.ToString());
                        writer.WriteEndElement();
                    }
                    // nothing else required. Only ID necessary
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // Tags
            if ( this.A.Tags.Count > 0 )
            {
                // Writes each tag as a Tag element directly inside Character, with the key as its
                // name attribute and the value as text; the importer reads Tag children back into
                // the character's Tags.
                foreach ( string key in this.A.Tags.Keys )
                {
                    writer.WriteStartElement("Tag", ns);
                    writer.WriteAttributeString("name", key);
                    writer.WriteString( this.A.Tags[key] );
                    writer.WriteEndElement();
                }
            }
        }


        public override CharManager isCharManager()
        {
            return this;
        }

        public override bool hasMarker
        {
            get
            {
                // Reflects only whether a marker object is held, not whether it is currently shown
                // on the layout.
                return ( m_marker != null );
            }
        }

        public override bool canHasMarker
        {
            get
            {
                return true;
            }
        }

        public override void actorWasRemoved()
        {
            // Persona managers are separate entries in the main actor list, so removing the
            // character also removes each of its personas there.
            foreach ( PersonaManager pMan in m_commlinks.Values )
            {
                Form1.getInstance().removeActor(pMan);
            }
        }

        #region Event-Behandlung
        /// <summary>
        /// Called when the selection in the ActorList changes.
        /// </summary>
        /// <param name="selected">bool  - True if the actor is the current one.</param>
        public void Selected( bool selected )
        {
            InvokeOnSelectionChanged( selected );
        }
        #endregion // Event-Behandlung

        #region ImageViewer.MarkerData-Members

        /// <summary>
        /// Explicit interface member, reachable only through MarkerData; it returns this manager's
        /// ContextMenu.
        /// </summary>
        ContextMenuStrip ImageViewer.MarkerData.ContextMenu()
        {
            return ContextMenu;
        }

        #endregion // ImageViewer.MarkerData-Members

        #region Fenster öffnen

        /// <summary>
        /// Shows a damage monitor.
        /// </summary>
        public void showDamageMonitor()
        {
            // Single window per character: a second call brings the open monitor to the front
            // instead of opening another.
            if ( m_monitor == null )
            {
                m_monitor = new DamageMonitor();
                // The Closed handler is attached before Show so that closing the window always
                // clears m_monitor.
                m_monitor.Closed += monitorClosed;
                m_monitor.setCharacter(this);
                m_monitor.Show();
            }
            else
            {
                m_monitor.BringToFront();
            }
        }

        /// <summary>
        /// Shows the character sheet.
        /// </summary>
        public void showCharacterSheet()
        {
            if ( m_sheet == null )
            {
                // Same single-window pattern as the damage monitor; sheetClosed clears m_sheet.
                m_sheet = new CharacterSheet();
                m_sheet.Closed += sheetClosed;
                m_sheet.setCharacter(this);
                m_sheet.Show();
            }
            else
            {
                m_sheet.BringToFront();
            }
        }

        #endregion


        #region Character Management

        /// <summary>
        /// Assume the character takes damage. This function asks all needed informations and then inflicts the damage to the main character.
        /// </summary>
        public void inflictDamage()
        {
            InflictDamage inf = new InflictDamage();
            // The dialog is given the current remaining edge before it is shown.
            inf.remainingEdge(C.getRemainingEdge());
            if (inf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                int DV;
                int AP;
                int hits;
                try
                {
                    // The getters can throw on bad input. The error goes to the status bar and no
                    // damage is applied.
                    DV      = inf.getDV();
                    AP      = inf.getAP();
                    hits    = inf.getHits();
                }
                catch ( Exception exc )
                {
                    Form1.statusReport(String.Format(Squad_Manager.UI.Messages.Error_0_, exc.Message));
                    return;
                }
                // The sign of the result chooses the report: a positive number is boxes suffered,
                // 0 means no damage, and a negative number means the attack was dodged.
                int back = takeDamage(DV, AP, hits, inf.isStun(), inf.getSpecialType(), inf.useEdge(), inf.allowDefense(), inf.fullDefense() );
                if ( back > 0 )
                {
                    Form1.statusReport(String.Format(Squad_Manager.UI.Messages._0_Suffered_1_BoxOfDamage, C.Name, back));
                }
                else if ( back == 0 )
                {
                    Form1.statusReport(String.Format(Squad_Manager.UI.Messages._0_SufferedNoDamage, C.Name));
                }
                else
                {
                    Form1.statusReport(String.Format(Squad_Manager.UI.Messages._0_DodgedTheAttack, C.Name));
                }
            }
        }


        #region Eigene Events

        /// <summary>
        /// Raised by takeDamage when a single hit deals at least 10 boxes, or at least the
        /// character's BOD value.
        /// </summary>
        public event CharacterKnockedDownEventHandler OnKnockDown;

        /// <summary>
        /// Raised with true when ballistic armor was used and false for impact armor, but only when
        /// physical damage gets through without being turned into stun.
        /// </summary>
        public event ArmorWasDamagedEventHandler OnArmorDamage;

        #endregion

        /// <summary>
        /// Fügt der Person Schaden zu
        /// </summary>
        /// <param name="DV">Der Schaden des Angriffswert. Der Hit - Wert wird automatisch hinzu gerechnet</param>
        /// <param name="AP">Der Armor-Mod des Angriffswert. Ein negativer Wert ist ein Bonus auf die Panzerung, ein positiver Wert macht den Angriff effektiver.</param>
        /// <param name="hits">Die Anzahl der Erfolge des Angriffswurfes (ohne Schadenswiderstand)</param>
        /// <param name="isStun">Ist es Betäubungsschaden?</param>
        /// <param name="type">Um welche Art Schaden handelt es sich?</param>
        /// <param name="useYourEdge">Gibt der Charakter edge aus?</param>
        /// <returns>Die Anzahl der Schadenskästchen, die um +x erhöht werden. -1 bedeutet der Charakter blockt den Angriff erfolgreich ab, 0 ist kein Schaden</returns>
        public int takeDamage(int DV, int AP, int hits, bool isStun, Squad_Manager.Equipment.Weapon.DamageType type, bool useYourEdge, bool allowDodge, bool fullDefense, int dodgeTestModifier = 0 )
        {
            // Zero or negative attack hits count as a miss and return -1 before any edge is spent
            // or any dialog is shown.
            if ( hits <= 0 )
            {
                return -1;
            }
            else
            {
                // Call Your Shot; EdgeNegatesDamage
                if (HouseRules.isInEffect(HouseRules.Rules.EdgeNegatesFullDamage))
                {
                    // Under the EdgeNegatesFullDamage house rule, a successful useEdge cancels the
                    // whole attack and returns 0. If useEdge fails, useYourEdge stays true and the
                    // normal path continues.
                    if (useYourEdge)
                    {
                        if (C.useEdge())
                        {
                            return 0;
                        }
                    }
                }

                // An unconscious character can't defend himself
                if ( !C.isUnconscious() )
                {
                    // Unconscious characters skip the defense test. The FightTestAsSuccessTest
                    // house rule also skips it here, because
                    // completeAttackOtherActorWithCurrentWeapon then applies the distance as
                    // dodgeMod on the attack instead.
                    if ( (allowDodge) && ( !HouseRules.isInEffect( HouseRules.Rules.FightTestAsSuccessTest) ))
                    {
                        // Active defense...
                        int dodgeEdgeToAdd   = 0;
                        // Clearing useYourEdge after a successful spend keeps the resistance test
                        // below from spending edge a second time for the same attack.
                        if ( (useYourEdge) && ( C.useEdge() ) )
                        {
                            // Edge ausgeben
                            dodgeEdgeToAdd = C.getAttributeValue(Attribute.Type.EDG);
                            // Under OnlyUseRemainingEdgeDice the dice are the remaining edge plus
                            // one, read after useEdge has run. With EDG 5 and 2 left, that gives 3
                            // dice instead of 5.
                            if ( HouseRules.isInEffect( HouseRules.Rules.OnlyUseRemainingEdgeDice ) )
                            {
                                dodgeEdgeToAdd   = C.getRemainingEdge() + 1;
                            }
                            useYourEdge = false;
                        }
                        // REA gives the pool. limit and skillName end up holding the dice and
                        // label of the best defense skill found below, or 0 and an empty name.
                        int DicePool    = C.getAttributeValue(Attribute.Type.REA);
                        int limit       = 0;
                        string skillName = "";

                        Skill evadeSkill = C.searchSkill(Skill.translateEnglishSkillToLocale("Dodge"));
                        Skill dodgeSkill = C.searchSkill(Skill.translateEnglishSkillToLocale("Gymnastics"));
                        // For blunt attacks the best of Dodge, the active blunt weapon's skill
                        // and, without full defense, Unarmed Combat counts. Full defense swaps
                        // Unarmed Combat for Gymnastics and doubles the result: Dodge 3 and
                        // Gymnastics 4 give limit 8 with the label "Gymnastics x2".
                        if (type == Weapon.DamageType.Blunt)
                        {
                            // Kann sich aktiv wehren
                            Skill hthSkill  = C.searchSkill(Skill.translateEnglishSkillToLocale("Unarmed Combat"));
                            Skill rangeSkill = null;
                            if ((C.activeWeapon != null) && (C.activeWeapon.Damage == Weapon.DamageType.Blunt))
                            {
                                rangeSkill  = C.searchSkill(C.activeWeapon.getRequiredSkillName());
                            }
                            if ( evadeSkill != null )
                            {
                                limit   = evadeSkill.getDice(false);
                                skillName = evadeSkill.getName();
                            }
                            if ( (rangeSkill != null) && (rangeSkill.getDice(false) > limit) )
                            {
                                limit   = rangeSkill.getDice(false);
                                skillName = rangeSkill.getName();
                            }
                            if ( !fullDefense )
                            {
                                if ( (hthSkill != null) && (hthSkill.getDice(false) > limit) )
                                {
                                    limit   = hthSkill.getDice(false);
                                    skillName = hthSkill.getName();
                                }
                            }
                            else
                            {
                                if ( (dodgeSkill != null) && (dodgeSkill.getDice(false) > limit) )
                                {
                                    limit   = dodgeSkill.getDice(false);
                                    skillName = dodgeSkill.getName();
                                }
                                if ( limit > 0 )
                                {
                                    limit *= 2;
                                    skillName += " x2";
                                }
                            }
                        }
                        else
                        {
                            // Active defenseonly
                            if ( fullDefense )
                            {
                                // Against non-blunt attacks only full defense adds skill dice, the
                                // better of Dodge and Gymnastics and not doubled; otherwise limit
                                // stays 0.
                                if ( evadeSkill != null )
                                {
                                    limit   = evadeSkill.getDice(false);
                                    skillName = evadeSkill.getName();
                                }
                                if ( (dodgeSkill != null) && (dodgeSkill.getDice(false) > limit) )
                                {
                                    limit   = dodgeSkill.getDice(false);
                                    skillName = dodgeSkill.getName();
                                }
                            }
                        }
                        // The test modifier is the character's modifiers for REA plus the caller's
                        // dodgeTestModifier; completeAttackOtherActorWithCurrentWeapon always
                        // passes 0.
                        int modifier = C.getTotalModifiers(Attribute.Type.REA) + dodgeTestModifier;

                        if ( NPC )
                        {
                            // NPCs roll automatically with the skill dice, REA, the edge dice and
                            // the modifier.
                            DicePoolServiceProvider.TestResult result   = DicePoolServiceProvider.DicePool.rollSuccessTest(limit, DicePool, 0, dodgeEdgeToAdd, modifier);
                            
                            // Defense hits are taken from the attack hits: 4 attack hits against 3
                            // dodge hits leave 1.
                            hits -= result.totalHits;
                            if ( result.wasGlitch )
                            {
                                InvokeOnActorGlitched( result.wasCriticalGlitch, "dodge");
                            }
                        }
                        else
                        {
                            // Player characters enter their own dodge result in a dialog that
                            // shows the skill label, limit, REA and modifier.
                            Squad_Manager.UI.AskForTestResult ask = new Squad_Manager.UI.AskForTestResult(A.Name, skillName, limit, Attribute.attrToName(Attribute.Type.REA), DicePool, modifier);
                            ask.ShowDialog();
                            hits    -= ask.Hits;
                            if ( ask.WasGlitch )
                            {
                                // For players, a glitch with zero hits is reported as a critical
                                // glitch.
                                InvokeOnActorGlitched( ask.Hits == 0, "dodge");
                            }
                        }

                        // A defense that cancels every hit ends the attack with -1, and no armor
                        // test follows.
                        if ( hits <= 0 )
                        {
                            return -1;
                        }
                    }
                }

                // =============================================== Schadensfestigkeitswurf machen

                // Zuerst das eigentliche Schadensniveau bestimmen
                int DVTarget    = DV;
                // The remaining net hits raise the damage value: DV 6 with 2 net hits gives 8.
                DVTarget += hits;
                int HVTarget        = 0;
                bool impactArmor    = false;
                string desc     = Squad_Manager.UI.Messages.BallisticArmor;
                // Chooses the armor value from the damage type. Stun bullets use impact armor.
                // Chemical, fire and electrical use half impact, rounded up, plus the matching
                // protection; laser uses half impact alone; all four force AP to 0. Gauss uses
                // half impact but keeps AP and leaves impactArmor false. Types not listed leave
                // the armor at 0.
                switch ( type )
                {
                case Weapon.DamageType.Bullets:
                    HVTarget        = isStun ? C.getCurrentTotalImpact() : C.getCurrentTotalBallistic();
                    if ( isStun )
                    {
                        desc            = Squad_Manager.UI.Messages.ImpactArmor;
                        impactArmor     = true;
                    }
                    break;
                case Weapon.DamageType.FlechetteOnly:
                    // Flechette damage is always physical and always uses impact armor.
                    isStun          = false;
                    HVTarget        = C.getCurrentTotalImpact();
                    desc            = Squad_Manager.UI.Messages.ImpactArmor;
                    impactArmor     = true;
                    break;
                case Weapon.DamageType.Blunt:
                    HVTarget        = C.getCurrentTotalImpact();
                    desc            = Squad_Manager.UI.Messages.ImpactArmor;
                    impactArmor     = true;
                    break;
                case Weapon.DamageType.Explosives:
                    HVTarget        = C.getCurrentTotalImpact();
                    desc            = Squad_Manager.UI.Messages.ImpactArmor;
                    impactArmor     = true;
                    break;
                case Weapon.DamageType.Chemical:
                    // (impact + 1) / 2 rounds up in integer math: impact 7 gives 4, impact 6 gives
                    // 3.
                    HVTarget        = (C.getCurrentTotalImpact() + 1) / 2;
                    HVTarget       += C.getCurrentArmorMod(Armor.ModificationType.ChemicalProtection);
                    desc           = Squad_Manager.UI.Messages.HalfImpactArmorPlusChemicalProtection;
                    impactArmor     = true;
                    AP              = 0;
                    break;
                case Weapon.DamageType.Fire:
                    HVTarget        = (C.getCurrentTotalImpact() + 1) / 2;
                    HVTarget       += C.getCurrentArmorMod(Armor.ModificationType.FireResistance);
                    desc           = Squad_Manager.UI.Messages.HalfImpactArmorPlusFireResistance;
                    impactArmor     = true;
                    AP              = 0;
                    break;
                case Weapon.DamageType.Electrical:
                    HVTarget        = (C.getCurrentTotalImpact() + 1) / 2;
                    HVTarget       += C.getCurrentArmorMod(Armor.ModificationType.Nonconductivity);
                    desc           = Squad_Manager.UI.Messages.HalfImpactArmorPlusNonconductivity;
                    impactArmor     = true;
                    AP              = 0;
                    break;
                case Weapon.DamageType.Laser:
                    HVTarget        = (C.getCurrentTotalImpact() + 1) / 2;
                    desc            = Squad_Manager.UI.Messages.HalfImpactArmor;
                    impactArmor     = true;
                    AP              = 0;
                    break;
                case Weapon.DamageType.Gauss:
                    HVTarget        = (C.getCurrentTotalImpact() + 1) / 2;
                    desc            = Squad_Manager.UI.Messages.HalfArmor;
                    break;

                }

                // AP is added to armor only when there is some armor, and the result never goes
                // below zero: armor 6 with AP -2 gives 4, and armor 2 with AP -4 gives 0.
                if (HVTarget > 0) HVTarget += AP;
                if ( HVTarget < 0 ) HVTarget = 0;

                // Edge ausgeben
                int edgeToAdd   = 0;
                // Edge for the resistance test is only available when it was not already spent on
                // the defense test above; the dice count follows the same house rule.
                if ( (useYourEdge) && ( C.useEdge() ) )
                {
                    edgeToAdd = C.getAttributeValue(Attribute.Type.EDG);
                    if ( HouseRules.isInEffect( HouseRules.Rules.OnlyUseRemainingEdgeDice ) )
                    {
                        edgeToAdd   = C.getRemainingEdge() + 1;
                    }
                    useYourEdge = false;
                }

                // Jetzt die Probe machen - Person fragen
                int margin  = 0;
                // Normally BOD plus armor resist the damage in a test. Under
                // SubtractArmorFromDamage the armor value counts as the hits directly, so DVTarget
                // 8 against armor 5 leaves 3.
                if (!HouseRules.isInEffect(HouseRules.Rules.SubtractArmorFromDamage))
                {
                    if (NPC)
                    {
                        // The NPC roll passes armor, BOD, the modified DV and any edge dice; its
                        // total hits become the margin.
                        DicePoolServiceProvider.TestResult result = DicePoolServiceProvider.DicePool.rollSuccessTest(HVTarget, C.getAttributeValue(Attribute.Type.BOD), DVTarget, edgeToAdd, 0);
                        margin  = result.totalHits;
                        if ( result.wasGlitch )
                        {
                            InvokeOnActorGlitched( result.wasCriticalGlitch, "damage resistance");
                        }
                    }
                    else
                    {
                        // The player dialog shows the armor label and value together with BOD; the
                        // hits entered become the margin.
                        AskForTestResult askForNetHits = new AskForTestResult(C.Name,
                                                                                desc,
                                                                                HVTarget,
                                                                                Attribute.attrToName(Attribute.Type.BOD),
                                                                                C.getAttributeValue(Attribute.Type.BOD),
                                                                                0);
                        askForNetHits.ShowDialog();
                        margin = askForNetHits.Hits;

                        if ( askForNetHits.WasGlitch )
                        {
                            InvokeOnActorGlitched( askForNetHits.Hits == 0, "damage resistance");
                        }
                    }
                }
                else
                {
                    // Damage left after resistance is DVTarget minus margin; zero or less means no
                    // boxes and a return value of 0.
                    margin = HVTarget;
                }

                // Schadenswiderstand erreicht für den Angriff
                int delta   = DVTarget - margin;

                // U counts the boxes applied and is the return value; it stays 0 when everything
                // was resisted.
                int U = 0;
                // Stun attacks only ever add stun boxes.
                if ( isStun )
                {
                    if ( delta > 0 )
                    {
                        U = delta;
                        C.addDamage(0, delta);
                    }
                }
                else
                {
                    if ( delta > 0 )
                    {
                        U = delta;
                        int Pc  = delta;
                        int Ps  = 0;
                        // Physical damage whose modified DV did not exceed the armor becomes stun
                        // unless DontConvertPhysicalDamageToStun is in effect. DVTarget 6 against
                        // armor 8 with 2 hits gives 4 stun instead of physical. Real physical
                        // damage raises OnArmorDamage instead.
                        if ( ( DVTarget <= HVTarget ) && !HouseRules.isInEffect( HouseRules.Rules.DontConvertPhysicalDamageToStun ) )
                        {
                            // Damage was neutralized by the armor: it becomes stun damage
                            Ps  = Pc;
                            Pc  = 0;
                        }
                        else if ( OnArmorDamage != null )
                        {
                            OnArmorDamage( !impactArmor );
                        }

                        C.addDamage(Pc, Ps);
                    }
                }
                // Knockdown needs 10 or more boxes, or at least the BOD value: 4 boxes knock down
                // a character with BOD 4. Only this branch raises OnKnockDown and requests a UI
                // update.
                if ( ( U >= 10 ) || (U >= C.getAttributeValue(Attribute.Type.BOD) ) )
                {
                    // Charakter mindestens schwer verletzt und deshalb zu Boden geworfen
                    if ( OnKnockDown != null )
                    {
                        OnKnockDown();
                    }
                    InvokeOnUpdateRequired();
                }


                return U;
            }
        }


        /// <summary>
        /// Berechnet den Schaden auf die Person. Der Hits-Wert muss negativ sein, also überstanden worden sein.
        /// </summary>
        /// <param name="w">Die Waffe</param>
        /// <param name="hits">Die Erfolgsanzahl</param>
        /// <param name="useEdge">Darf der Charakter edge ausgeben?</param>
        /// <returns>Die Anzahl an Schadenskästchen</returns>
        public int takeDamage(Weapon w, int hits, bool useEdge, bool allowDodge, bool fullDefense, int dodgeTestModifier = 0, int bonusDamage = 0)
        {
            // The weapon overload adds bonusDamage to the weapon's DV, treats a non-physical
            // weapon as stun and takes the damage type from the weapon; the attack routine passes
            // extra bullets here as bonusDamage.
            return takeDamage(w.DV + bonusDamage, w.AP, hits, (!w.IsPhysical), w.Damage, useEdge, allowDodge, fullDefense, dodgeTestModifier);
        }


        /// <summary>
        /// Fügt einen Skill hinzu, macht personalisierte Initialisierung
        /// </summary>
        public void addSkill()
        {
            // Passes a snapshot of the current skills to the dialog. The new skill is built
            // against this character and added only when the dialog returns OK.
            Skill[] skills = new Skill[C.getNbOfSkills()];
            for (int i = 0; i < C.getNbOfSkills(); i++)
            {
                skills[i] = C.getSkill(i);
            }
            try
            {
                AddSkill asw = new AddSkill(skills);
                if (asw.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Skill NewSkill = asw.getSkill(C);
                    C.addSkill(NewSkill);
                }
            }
            catch (Exception e)
            {
                // Any error from the dialog or the new skill ends in a message box.
                MessageBox.Show(e.Message, Squad_Manager.UI.Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Ändert den gegebenen Skill
        /// </summary>
        /// <param name="s">Der Skill</param>
        public void modifySkill(Skill s)
        {
            try
            {
                // The dialog result is not read here.
                AddSkill asw = new AddSkill(s);
                asw.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Squad_Manager.UI.Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Fügt der Person eine Rüstung hinzu
        /// </summary>
        public void addArmor()
        {
            ChangeArmor ca = new ChangeArmor();

            // The dialog is given BOD before it is shown.
            ca.setBody(C.getAttributeValue(Attribute.Type.BOD));
            if (ca.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Armor a = ca.getNewArmor();
                // New armor that reports isEffective false is dropped instead of added.
                if (a.isEffective())
                {
                    C.addArmor(a);
                }
            }
        }


        /// <summary>
        /// Verändert die angegebene Rüstung
        /// </summary>
        /// <param name="a">Die neue Rüstung</param>
        public void modifyArmor(Armor a)
        {
            ChangeArmor ca = new ChangeArmor();
            ca.setBody(C.getAttributeValue(Attribute.Type.BOD));
            ca.setCurrentArmor(a);
            // The dialog result is not read here.
            ca.ShowDialog();
        }


        /// <summary>
        /// Fügt der Person eine Waffe hinzu
        /// </summary>
        public void addWeapon()
        {
            AddWeapon aw    = new AddWeapon(this);
            if (aw.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                C.addWeapon(aw.getWeapon());
            }
        }


        /// <summary>
        /// Verändert die angegebene Waffe
        /// </summary>
        /// <param name="w">Die Waffe</param>
        public void modifyWeapon(Weapon w)
        {
            // Records whether the weapon was active so that activeWeapon can be set again after
            // the remove and add below.
            bool wasActive  = (C.activeWeapon == w);

            AddWeapon aw    = new AddWeapon(this);
            aw.loadWeapon(w);
            if (aw.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // On OK, w refers to the weapon returned by the dialog. The remove and add below
                // run whether or not OK was pressed.
                w   = aw.getWeapon();
            }
            
            C.removeWeapon(w);
            C.addWeapon(w);
            if ( wasActive )
            {
                C.activeWeapon  = w;
            }
        }


        /// <summary>
        /// Fügt dem Charakter Munition hinzu.
        /// </summary>
        /// <param name="caliber">Das Kaliber des Stapels</param>
        /// <returns>Die neue Munition</returns>
        public Ammunition addAmmunition( Squad_Manager.Equipment.Weapon.WeaponType caliber = Squad_Manager.Equipment.Weapon.WeaponType.UNKNOWN, int stackSizeSuggestion = 10)
        {
            // Returns null on cancel. On OK the new stack is added to the character and returned,
            // which is how callers get at it; the defaults ask for an UNKNOWN caliber and 10
            // rounds.
            Ammunition back = null;
            AddAmmunition aa    = new AddAmmunition(caliber, stackSizeSuggestion);
            if (aa.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                back = aa.Ammo;
                C.addAmmunition(back);
            }
            return back;

        }


        /// <summary>
        /// Verändert die angegebene Munition
        /// </summary>
        /// <param name="a">Die Munition</param>
        public void modifyAmmunition(Ammunition a)
        {
            // The stack is removed first and added again after the dialog in every case; on OK the
            // dialog's Ammo object is added in place of the original.
            C.removeAmmunition(a);
            AddAmmunition aa    = new AddAmmunition(a);
            if (aa.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                a   = aa.Ammo;
            }
            C.addAmmunition(a);
        }
        #endregion

        #region Commlink

        public void addCommlink( Commlink comm)
        {
            // Adds the device to the character and creates its persona manager with the current
            // NPC flag, so the character's device list and m_commlinks grow together.
            m_char.addCommlink(comm);
            Persona p = new Persona(String.Format(Squad_Manager.UI.Messages.Icon_0_, m_char.Name), comm, this);
            PersonaManager pMan     = new PersonaManager(p, NPC);
            m_commlinks[comm]       = pMan;
        }


        public Commlink addCommlink()
        {
            Commlink comm = new Commlink();
            this.addCommlink(comm);
            // A newly created device gets its persona window opened straight away, and the device
            // is returned to the caller.
            showCommlink(comm);
            return comm;
        }


        public void showCommlink(Commlink c)
        {
            // Devices without an entry in m_commlinks are ignored.
            if ( m_commlinks.ContainsKey( c ) )
            {
                m_commlinks[c].openMainWindow();
            }
        }


        public PersonaManager getPersona( Commlink c )
        {
            // Uses the indexer, so a device without an entry throws KeyNotFoundException.
            return m_commlinks[c];
        }


        public void activateCommlink( Commlink c, bool isActive)
        {
            if ( m_commlinks.ContainsKey(c) )
            {
                // The device's Active flag and the persona's place in the main actor list change
                // together; unknown devices are ignored.
                c.Active    = isActive;
                if ( isActive )
                {
                    Form1.getInstance().addActor( m_commlinks[c] );
                }
                else
                {
                    Form1.getInstance().removeActor( m_commlinks[c] );
                }
            }
        }


        public void removeCommlink( Commlink c )
        {
            if ( m_commlinks.ContainsKey(c) )
            {
                // Order matters: the persona windows are closed and the device deactivated while
                // the map entry still exists, then the entry and the character's device are
                // removed.
                m_commlinks[c].closeAll();
                this.activateCommlink(c, false);
                m_commlinks.Remove(c);
                m_char.removeCommlink(c);
            }
        }


        public void updateAllCommlinks()
        {
            if ( m_sheet != null )
            {
                m_sheet.updateCommlinks();
            }
        }

        #endregion // Commlink


        #region Marker


        public void CharManager_OnNscStatusChanged(ActorManager sender, bool isNSC)
        {
            foreach ( PersonaManager p in m_commlinks.Values )
            {
                // Copies the new NSC status to every persona manager of this character.
                p.NPC   = isNSC;
            }
        }


        public void CharNameChanged( ActorManager sender, string newName )
        {
            if ( hasMarker )
            {
                // Keeps the marker label in step with the character name and repaints it; without
                // a marker nothing happens.
                m_marker.Name   = newName;
                Form1.getInstance().getMasterLayout().repaintMarker(m_marker);
            }
        }
        public void CharEdgeChanged( int remaining, int total)
        {
            // Edge menu items are enabled only while at least one point of edge remains.
            m_menuHelper.enableEdgeItems(remaining > 0);
            InvokeOnUpdateRequired();
        }


        public void CharPortraitChanged( ActorManager sender, System.Drawing.Image portrait )
        {
            if ( hasMarker )
            {
                m_marker.Pic    = portrait;
                Form1.getInstance().getMasterLayout().repaintMarker(m_marker);
            }
        }


        public void setMarker()
        {
            // A marker can only be placed once a blueprint image is loaded; otherwise a warning is
            // shown and nothing changes.
            if ( Form1.getInstance().getMasterLayout().Image == null )
            {
                MessageBox.Show(Form1.getInstance(), Squad_Manager.UI.Messages.ABlueprintHasToBeLoadedFirst, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                return;
            }
            // Only acts when there is no marker yet, so replacing a marker means calling
            // removeMarker first.
            if ( m_marker == null )
            {
                SelectMarker sm = new SelectMarker();
                sm.setMarkerName(C.Name);
                sm.setMarkerData(this);
                // The dialog is pre-filled with the signature color and the portrait when the
                // character has them.
                if ( C.SignatureColor != null)
                {
                    sm.setColor((Color) C.SignatureColor);
                }
                if ( C.getPortrait() != null )
                {
                    sm.setMarkerImage(C.getPortrait());
                }

                if ( sm.ShowDialog() == System.Windows.Forms.DialogResult.OK )
                {
                    setMarker(sm.getMarker());
                }
            }
        }


        /// <summary>
        /// Sets the marker
        /// </summary>
        /// <param name="marker">The new marker</param>
        public void setMarker(Marker marker)
        {
            // Replaces the field without touching any marker already on the layout. getMarker and
            // the parameterless setMarker only call this while m_marker is null.
            m_marker    = marker;
            if ( m_marker != null )
            {
                m_marker.Name   = C.Name;
                if ( C.getPortrait() != null )
                {
                    m_marker.Pic    = C.getPortrait();
                }
                // Data points back at this manager, which the layout uses through the MarkerData
                // interface.
                m_marker.Data       = this;
            }
            showMarker();
        }


        #endregion // Marker

        #region Monitoring
        /// <summary>
        /// Schließt das Monitor-Fenster
        /// </summary>
        /// <param name="sender">Der Sender des Events</param>
        /// <param name="e">Die Eventargumente</param>
        public void monitorClosed(object sender, EventArgs e)
        {
            // Dropping the reference is enough; the next showDamageMonitor builds a new window.
            m_monitor   = null;    // das reicht zum "Schliessen"
        }
        #endregion // Monitoring


        #region Character Sheet
        public void sheetClosed( object sender, EventArgs e)
        {
            m_sheet   = null;
        }
        #endregion // Character Sheet


        #region Würfelproben


        public static int getSpecializationBonus(Skill s)
        {
            // Unspecialized skills return 0 with no dialog. Otherwise the user chooses, and a
            // valid specialization adds 2 while an invalid one adds 0.
            int back    = 0;
            if ( s.isSpecialized() )
            {
                Dictionary<String, object> choices  = new Dictionary<String, object>(2);
                choices[String.Format(Squad_Manager.UI.Messages.Specialization_0_IsValidForThisTest, s.Specialization)] = 2;
                choices[Squad_Manager.UI.Messages.SpecializationIsNotValid]         = 0;

                CustomOptionDialog cod  = new CustomOptionDialog(choices);
                cod.Title               = Squad_Manager.UI.Messages.MakeATest;
                cod.QuestionText        = String.Format(Squad_Manager.UI.Messages.TheSkill_0_IsSpecialized, s.getName());
                cod.ShowDialog();

                // The selected tag is one of the two integers stored in choices above.
                back    = (int) cod.SelectedTag;
            }
            return back;
        }
        /// <summary>
        /// Macht eine Probe auf den Skill s
        /// </summary>
        /// <param name="s">Der Fertigkeit</param>
        public void skillTest(Skill s)
        {
            // Unconscious characters cannot test; a warning is shown and no dice window opens.
            if (C.isUnconscious())
            {
                MessageBox.Show(Squad_Manager.UI.Messages.TheCharacterIsUnconsciousAndCantMakeATest, C.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // MAG-linked skills are refused for mundane characters and technomancers. RES-linked
            // skills are accepted only for technomancers.
            if ( s.getLinkedAttribute().t == Attribute.Type.MAG )
            {
                if ( C.getMagicalStatus() == Character.Awakened.MUNDANE || C.getMagicalStatus() == Character.Awakened.TECHONMANCER )
                {
                    MessageBox.Show(Squad_Manager.UI.Messages.TheCharacterIsNotAwakenedAndCantUseThisSkill, C.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else if ( s.getLinkedAttribute().t == Attribute.Type.RES )
            {
                if ( C.getMagicalStatus() != Character.Awakened.TECHONMANCER )
                {
                    MessageBox.Show(Squad_Manager.UI.Messages.TheCharacterIsNotATechnomancerAndCantUseThisSkill, C.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            int spezialization = getSpecializationBonus(s);

            // Binds the dice window to this manager with a test description; closeAll later
            // unbinds it if it still points here.
            DiceTests dt    = Form1.getInstance().openDiceTestWindow();
            dt.charUsesEdge(this, String.Format("skill test {0}", s.Name));
            // The modifier is the linked attribute's total modifiers plus the specialization
            // bonus: -2 wound modifiers and a valid specialization give 0.
            int modifier      = C.getTotalModifiers(s.getLinkedAttribute().t) + spezialization;
            // The dice test gets the skill's attribute, its rank, 0, the modifier and 1.
            dt.prepareTest(s.getAttribute(), s.Rank, 0, modifier, 1);
        }

        /// <summary>
        /// Macht eine "reine" Attributsprobe ohne Fertigkeit.
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        public void attributeTest(Attribute.Type A, Attribute.Type B)
        {
            if (C.isUnconscious())
            {
                MessageBox.Show(Squad_Manager.UI.Messages.TheCharacterIsUnconsciousAndCantMakeATest, C.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DiceTests dt    = Form1.getInstance().openDiceTestWindow();
            dt.charUsesEdge(this, String.Format("attribute test {0} {1}", Attribute.attrToNameEnglish(A), Attribute.attrToNameEnglish(B)));
            int modA        = C.getTotalModifiers(A);
            int modB        = C.getTotalModifiers(B);
            // The worse of the two modifiers counts: -1 and -3 give -3.
            int modifier    = System.Math.Min(modA, modB);
            // Both attributes use their augmented values (second argument false).
            dt.prepareTest(C.getAttributeValue(A, false), C.getAttributeValue(B, false), 0, modifier, 1);
        }

        /// <summary>
        /// Komplette Angriffsprozedur auf einen anderen Charakter mit der aktuellen Waffe.
        /// </summary>
        /// <param name="target"></param>
        public void completeAttackOtherActorWithCurrentWeapon(CharManager target)
        {
            // An unconscious attacker only gets a warning; nothing is rolled and no ammunition is
            // used.
            if (C.isUnconscious())
            {
                MessageBox.Show(Squad_Manager.UI.Messages.TheCharacterIsUnconsciousAndCantAttackAnyone, C.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
#region Initialisierungen
            // showMsg is a format template. Fragments are added to it and it is filled at the end
            // with {0} attacker, {1} target, {2} weapon and {3} damage.
            string showMsg      = Squad_Manager.UI.Messages.AttackFragment_0_attacked_1_with_2_;
            // Once loadedAmmo is true, the range, attack roll and damage steps below are skipped
            // and only the message is shown.
            bool loadedAmmo     = false;

            Weapon weap         = C.activeWeapon;
            if (weap == null)
            {
                // Without an active weapon the attack uses fists: DV is STR / 2 in integer math
                // (STR 5 gives 2), the damage is blunt and the type is Unarmed.
                weap = new Weapon(Squad_Manager.UI.Messages.Fists, C.getAttributeValue(Attribute.Type.STR) / 2, 0, false, Weapon.WeaponType.Unarmed);
                weap.Damage = Weapon.DamageType.Blunt;
            }
            Skill skill     = C.searchSkill(weap.getRequiredSkillName());
            if (skill == null)
            {
                // When the character lacks the weapon's skill, a rank 0 skill linked to AGI is
                // made up for this attack only; it is not added to the character.
                skill = new Skill(weap.getRequiredSkillName(), C.getAttribute(Attribute.Type.AGI), 0, null);
            }

            // ============================ Munition prüfen ist notwendig ?
            if ((weap.Type != Weapon.WeaponType.Blade) && (weap.Type != Weapon.WeaponType.Clubs) && (weap.Type != Weapon.WeaponType.ExoticMeleeWeapon) && (weap.Type != Weapon.WeaponType.Unarmed))
            {
                // Only ranged weapons go through this check, and only when nothing is loaded or
                // the loaded count is 0 or less.
                if ((weap.ammoInUse() == null) || (weap.RemainingAmmo <= 0))
                {
                    // Feuerwaffe ohne Munition.
                    // Laden aus verfügbarer Munition möglich?
                    Dictionary<String, object> choices  = new Dictionary<string, object>();
                    // Lists the character's stacks that match the weapon's type and damage type.
                    List<Ammunition> comp   = C.getCompatibleAmmunition(weap.Type, weap.Damage);

                    // Option tags: -1 aborts, -2 attacks without ammo, -3 makes a new magazine
                    // (offered only when nothing fits), and 0 and up index into comp, so two
                    // stacks get tags 0 and 1.
                    choices[Squad_Manager.UI.Messages.AbortAttack]                                  = -1;
                    choices[Squad_Manager.UI.Messages.IgnoreAmmoForThisAttack]                      = -2;

                    if (comp.Count == 0)
                    {
                        // Usere jetzt fragen
                        choices[Squad_Manager.UI.Messages.CreateAndLoadANewMagazineOfAmmoPriorToTheAttack]     = -3;
                    }
                    else
                    {
                        for (int i = 0; i < comp.Count; i++)
                        {
                            choices[String.Format(Squad_Manager.UI.Messages.LoadAvailableAmmo_0_With_1_RoundsRemaining, comp[i].Name, comp[i].Amount)] = i;
                        }
                    }

                    CustomOptionDialog cod  = new CustomOptionDialog(choices);
                    cod.Title               = Squad_Manager.UI.Messages.NoAmmunition;
                    cod.QuestionText        = String.Format(Squad_Manager.UI.Messages.TheWeapon_0_HasNoAmmo, weap.Name);
                    cod.ShowDialog();

                    int result              = (int) cod.SelectedTag;
                    switch ( result )
                    {
                    case -2:
                        break;
                    case -1:
                        showMsg = Squad_Manager.UI.Messages.AttackFragment_0_TriedToAttack_1_With_2_ButWasOutOfAmmo;
                        // Aborting switches to the out-of-ammo template and sets the flag so that
                        // no roll or damage follows.
                        loadedAmmo = true;
                        break;
                    case -3:
                        // Neue Waffe erstellen
                        Ammunition newAmmo  = new Ammunition(Squad_Manager.UI.Messages.AmmoName_Regular, weap.Type, (int) weap.AmmoSize);
                        C.addAmmunition(newAmmo);
                        weap.useAmmo(newAmmo);
                        weap.reload();
                        break;
                    default:
                        // result is an index into comp here, because only non-negative tags reach
                        // the default branch.
                        weap.useAmmo(comp[result]);
                        weap.reload();
                        break;
                    }
                }
            }
#endregion
            
            // ============================ Reichweitenmodifikation
            int rangeMod        = 0;
            int dodgeMod        = 0;
            if (!loadedAmmo)
            {
                // Stays UNKNOWN unless both markers exist and a distance can be measured; any
                // exception from the layout or the range lookup is swallowed and leaves it
                // UNKNOWN.
                Weapon.Range range          = Weapon.Range.UNKNOWN;
                try
                {
                    if ( hasMarker && target.hasMarker )
                    {
                        // jetzt Marker abfragen
                        UInt32 realDistance     = (UInt32) System.Math.Floor(Form1.getInstance().getMasterLayout().getCalibratedDistance(getMarker(), target.getMarker()));
                        // The calibrated distance is floored and converted to an unsigned integer:
                        // 12.8 gives 12, which the weapon turns into a range class for this
                        // character.
                        range                   = weap.getRangeClass(realDistance, C);
                    }
                }
                catch {}
                // Blunt attacks without a measured range count as short range. Every other weapon
                // asks the user for the range.
                if (range == Weapon.Range.UNKNOWN)
                {
                    if (weap.Damage == Weapon.DamageType.Blunt)
                    {
                        // Unbewaffneter Kampf: Entfernung nicht abfragen
                        range   = Weapon.Range.SHORT;
                    }
                    else
                    {
                        UI.AskForDistance askForDistance    = new AskForDistance(C.Name, target.C.Name, weap.Name);
                        askForDistance.ShowDialog();
                        range           = askForDistance.Range;
                    }
                }

                // Range below the minimum or beyond the maximum aborts the attack with an extra
                // message fragment. Otherwise the dice modifier is 0, -1, -2 or -3 from short to
                // extreme.
                switch ( range )
                {
                    case Weapon.Range.TOO_SHORT:
                        showMsg += Squad_Manager.UI.Messages.AttackFragment_ButWasBelowMinimumDistance;
                        loadedAmmo = true;
                        break;
                    case Weapon.Range.UNREACHABLE:
                        showMsg += Squad_Manager.UI.Messages.AttackFragment_But_1_WasTooFarAwayForTheWeapon;
                        loadedAmmo = true;
                        break;
                    case Weapon.Range.SHORT:
                        rangeMod =  0;
                        break;
                    case Weapon.Range.MEDIUM:
                        rangeMod = -1;
                        break;
                    case Weapon.Range.FAR:
                        rangeMod = -2;
                        break;
                    case Weapon.Range.EXTREME:
                        rangeMod = -3;
                        break;
                }

                // House Rule FightTestAsSuccessTest
                if ( HouseRules.isInEffect( HouseRules.Rules.FightTestAsSuccessTest ) )
                {
                    // Under FightTestAsSuccessTest the range does not change the dice; it becomes
                    // dodgeMod 1 to 4 instead, which both roll paths below use.
                    rangeMod    = 0;
                    switch ( range )
                    {
                    case Weapon.Range.SHORT:
                        dodgeMod    = 1;
                        break;
                    case Weapon.Range.MEDIUM:
                        dodgeMod    = 2;
                        break;
                    case Weapon.Range.FAR:
                        dodgeMod    = 3;
                        break;
                    case Weapon.Range.EXTREME:
                        dodgeMod    = 4;
                        break;
                    }
                }
            }

            // netHits stays 0 when the attack was aborted, and hitMod stays 0 for single shots.
            int netHits = 0;
            int hitMod  = 0;
            if (!loadedAmmo)
            {
                // Burst fire maps to a narrow burst and full auto to a narrow full burst, or its
                // high-velocity form when the weapon is high velocity. Semi-auto and single shot
                // stay single shot.
                Weapon.AttackMode mode = Weapon.AttackMode.SingleShot;
                switch ( weap.CurrentFireMode )
                {
                case Weapon.FireModeFlag.BurstFire:
                    mode            = Weapon.AttackMode.NarrowBurst;
                    break;
                case Weapon.FireModeFlag.FullAuto:
                    mode            = Weapon.AttackMode.NarrowFullBurst;
                    if ( weap.IsHighVelocity )
                    {
                        mode        = Weapon.AttackMode.HVNarrowFullBurst;
                    }
                    break;
                case Weapon.FireModeFlag.SemiAutomatic:
                case Weapon.FireModeFlag.SingleShot:
                case Weapon.FireModeFlag.SemiAutomatic | Weapon.FireModeFlag.SingleShot:
                    break;
                }
                // shoot returns the bullets fired, and every bullet after the first adds 1 DV
                // through hitMod: 3 bullets give +2. The recoil for the same bullets becomes a
                // negative dice modifier.
                int bullets     = weap.shoot(mode);
                if ( bullets > 0 )
                {
                    hitMod          = (int) (bullets - 1);
                }
                int recoilMod   = -weap.calcRecoil( bullets);

                if (NPC)
                {
                    // The NPC roll passes dodgeMod in the third position, and its net hits feed
                    // takeDamage; the modifier is the linked attribute's modifiers plus range and
                    // recoil.
                    DicePoolServiceProvider.TestResult result               = DicePoolServiceProvider.DicePool.rollSuccessTest(skill.getAttribute(), skill.Rank, dodgeMod, 0, C.getTotalModifiers(skill.getLinkedAttribute().t) + rangeMod + recoilMod);
                    netHits         = result.netHits;
                    if ( result.wasGlitch )
                    {
                        InvokeOnActorGlitched( result.wasCriticalGlitch, "attack");
                    }
                }
                else
                {
                    // Only players are asked about specialization. dodgeMod is taken from the hits
                    // they enter, so 4 hits at medium range under the house rule leave 2.
                    int modifier        = C.getTotalModifiers(skill.getLinkedAttribute().t) + rangeMod + getSpecializationBonus(skill) + recoilMod;
                    AskForTestResult ask                = new AskForTestResult(C.Name, skill.getLinkedAttribute().ToString(), skill.getAttribute(), skill.getName(), skill.Rank, modifier);
                    ask.ShowDialog();
                    netHits         = ask.Hits - dodgeMod;

                    if ( ask.WasGlitch )
                    {
                        InvokeOnActorGlitched( ask.Hits == 0, "attack");
                    }
                }
            }

            // Jetzt den Schaden berechnen
            int dmg         = 0;
            if (!loadedAmmo)
            {
                // The target resolves the hit with edge off, defense allowed, no full defense, and
                // hitMod as extra DV. Its result chooses the closing fragment: below 0 missed, 0
                // stopped by armor, above 0 the boxes suffered.
                dmg             = target.takeDamage(weap, netHits, false, true, false, 0, hitMod);
                if (dmg < 0)
                {
                    showMsg += Squad_Manager.UI.Messages.AttackFragment_ButMissed;
                }
                else if (dmg == 0)
                {
                    showMsg += Squad_Manager.UI.Messages.AttackFragment_ButFailedAtTheArmor;
                }
                else
                {
                    showMsg += Squad_Manager.UI.Messages.AttackFragment_AndInflicted_3_PointsOfDamage;
                }
            }

            // Nachricht zusammen bauen und verteilen
            showMsg             = String.Format(showMsg, C.Name, target.C.Name, weap.Name, dmg);

            // The finished text is shown in a box and also written to the status bar.
            MessageBox.Show(showMsg, Squad_Manager.UI.Messages.Attack, MessageBoxButtons.OK, MessageBoxIcon.Information);
            Form1.statusReport(showMsg);
        }


        #endregion // Würfelproben

        #region Character Sheet

        /// <summary>
        /// Gets a reference to the managed character.
        /// </summary>
        public Character C
        {
            // C is the managed character.
            get
            {
                return m_char;
            }
            set
            {
                // Assigning a character runs linkToCharacter, so its events are hooked and each of
                // its devices gets a persona manager in m_commlinks.
                m_char  = value;
                linkToCharacter();
            }
        }


        #endregion // Character Sheet


        #region Static methods


        public static bool charIsValid( Character testee )
        {
            // Test name
            if ( String.IsNullOrEmpty(testee.Name) )
            {
            // A character needs a non-empty name.
            return false;
            }
            // Test attributes; only test what would crash
            if ( testee.getAttribute(Attribute.Type.BOD) == null ) return false;
            // The eight base attributes and INI must exist as objects; importFromStream builds INI
            // before calling this check.
            if ( testee.getAttribute(Attribute.Type.AGI) == null ) return false;
            if ( testee.getAttribute(Attribute.Type.REA) == null ) return false;
            if ( testee.getAttribute(Attribute.Type.STR) == null ) return false;
            if ( testee.getAttribute(Attribute.Type.CHA) == null ) return false;
            if ( testee.getAttribute(Attribute.Type.INT) == null ) return false;
            if ( testee.getAttribute(Attribute.Type.LOG) == null ) return false;
            if ( testee.getAttribute(Attribute.Type.WIL) == null ) return false;
            if ( testee.getAttribute(Attribute.Type.INI) == null ) return false;
            // EDG and PASS are checked by value, so a rating of 0 also fails.
            if ( testee.getAttributeValue(Attribute.Type.EDG) == 0 ) return false;
            if ( testee.getAttributeValue(Attribute.Type.PASS) == 0 ) return false;
            return true;
        }

        /// <summary>
        /// Import a character from a file. This function also uses the file dialog
        /// with the given filename as selection. If a file was selected, the file
        /// is imported as character if the checks are passed.
        /// </summary>
        /// <param name="filename">Filename of the character to import</param>
        /// <returns>Character information, or NULL in case of an error</returns>
        public static Character importCharacter(ref string filename, ref bool wasChummerImport)
        {
            OpenFileDialog ofd  = new OpenFileDialog();
            // Filter pairs are label and pattern: XML files, .chum files, and all files.
            ofd.Filter              = "XML|*.xml|Chummer|*.chum|Alle Dateien|*.*";
            ofd.CheckFileExists     = true;
            ofd.DereferenceLinks    = true;
            ofd.Multiselect         = false;
            ofd.ReadOnlyChecked     = true;
            ofd.InitialDirectory    = Squad_Manager.UI.Options.getDefaultDirectory(UI.Options.DefaultDirectory.CHARACTERS);
            // The incoming filename preselects the file. It is overwritten with the choice only on
            // OK, and cancelling returns null without touching it.
            if (filename != null)
            {
                ofd.FileName    = filename;
            }
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                filename    = ofd.FileName;
            }
            else
            {
                return null;
            }
            return importFromFile(filename, false, ref wasChummerImport);
        }


        protected static Character importFromFile ( string filename, bool silent, ref bool wasChummerImport )
        {
            Stream fs           = null;
            Character c         = null;
            try
            {
                // Opened read-only; the stream is closed in finally on every path.
                fs                  = File.Open(filename, FileMode.Open, FileAccess.Read );
                c                   = importFromStream( fs, silent, ref wasChummerImport);

                // Auch hier nach der ID suchen
                Guid uniqGuid   = ActorCache.Cache.searchIdForFilename(filename);
                // ActorCache may hold an ID for this path. A non-empty ID that differs from the
                // file's own replaces it, so reloading keeps the cached identity.
                if ( ( uniqGuid != Guid.Empty) && (uniqGuid != c.Guid) )
                {
                    c.Guid      = uniqGuid;
                }

            }
            catch (Exception ex)
            {
                // All errors, including a null character from importFromStream, end here with an
                // optional message and a null result.
                if ( !silent )
                {
                    MessageBox.Show(Squad_Manager.UI.Messages.AnErrorOccuredWhileImportingTheCharacter+ ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                c                   = null;
            }
            finally
            {
                if ( fs != null )
                {
                    fs.Close();
                }
            }
            return c;
        }


        /// <summary>
        /// Imports a character from a stream
        /// </summary>
        /// <param name="stream">Stream holding the character to import</param>
        /// <param name="silent">Should show error messages</param>
        /// <returns>Character information, or NULL in case of an error</returns>
        protected static Character importFromStream(Stream stream, bool silent, ref bool wasChummerImport, bool tryChummer = true )
        {
            // Invariant culture, matching the format Essence is written with on export.
            IFormatProvider format = new System.Globalization.CultureInfo("");
            Character backChar  = null;

            XmlDocument doc     = null;
            try
            {
                // ========================================== XML-Document laden und nach Schema validieren
                doc                     = new XmlDocument();
                // With no resolver, nothing external such as a DTD is fetched while loading. A
                // malformed document throws an XmlException here, which goes to the general catch
                // and not to the conversion path.
                doc.XmlResolver         = null;
                doc.Load(stream);
                // The schema is read from the application's root directory on every import.
                doc.Schemas.Add(null, Squad_Manager.UI.Form1.getRootDir() + "characters.xsd");
                // With no handler given, Validate throws XmlSchemaValidationException on the first
                // error, which sends the stream to the conversion and compatibility paths below.
                doc.Validate(null);

                XmlNodeList list        = doc.GetElementsByTagName("Shadowrun");
                if ( ( list == null ) || ( list.Count == 0 ) )
                {
                    // A missing root element throws the same exception type, so such files also
                    // get the conversion attempt.
                    throw new XmlSchemaValidationException(Squad_Manager.UI.Messages.TheFileIsCorruptedOrNotAShadowrunFile);
                }

                // ======================== Charakter importieren
                XmlNode charNode        = null;

                // Only the first Character child of the first root element is read; any others are
                // ignored.
                foreach ( XmlNode child in list[0].ChildNodes )
                {
                    if ( child.Name == "Character" )
                    {
                        charNode    = child;
                        break;
                    }
                }

                if ( charNode == null )
                {
                    throw new Exception(Squad_Manager.UI.Messages.NoCharacterFoundInTheGivenFile);
                }

                // Starts from an empty character with null and 0 values, which the child elements
                // fill in below.
                backChar                = new Character(null, 0, null, null, null, null, null, null, null, null, null, 0, 0);
                if ( charNode.Attributes["ID"] != null )
                {
                    backChar.Guid   = new Guid(charNode.Attributes["ID"].Value);
                }
                if ( charNode.Attributes["signatureColor"] != null )
                {
                    backChar.SignatureColor = System.Drawing.ColorTranslator.FromHtml(charNode.Attributes["signatureColor"].Value);
                }


                // The damage tracks are collected here and applied only after all children are
                // read, because the overflow step needs the finished character's box counts.
                int stun        = 0;
                int phys        = 0;
                int overflow    = 0;
                // Filled while reading Ammunitions and used by Weapons, so Ammunitions must come
                // first in the file, as the export writes it.
                Dictionary<UInt32, Ammunition> idToAmmo = new Dictionary<uint, Ammunition>();

                // Child elements are matched by name, and unknown names are ignored. Skills rely
                // on Attributes having been read earlier, and Weapons rely on Ammunitions.
                foreach ( XmlNode child in charNode.ChildNodes )
                {
                    if ( child.Name == "Name" )
                    {
                        backChar.Name   = child.InnerText;
                    }
                    else if ( child.Name == "Story" )
                    {
                        backChar.Story   = child.InnerText;
                    }
                    else if ( child.Name == "Metatype" )
                    {
                        // Compared in lower case: "Human" and "norm" both map to NORM, "Orc" and
                        // "ork" to ORK, and any other value aborts the import.
                        string rn       = child.InnerText.ToLower();
                        if ( (rn == "norm") || (rn == "human") )                 /* erstmal ist human noch erlaubt */
                        {
                            backChar.charRace     = Character.Race.NORM;
                        }
                        else if ( rn == "dwarf" )
                        {
                            backChar.charRace     = Character.Race.DWARF;
                        }
                        else if ( rn == "elf" )
                        {
                            backChar.charRace     = Character.Race.ELF;
                        }
                        else if ( rn == "troll" )
                        {
                            backChar.charRace     = Character.Race.TROLL;
                        }
                        else if ( (rn == "orc") || (rn == "ork") )
                        {
                            backChar.charRace     = Character.Race.ORK;
                        }
                        else
                        {
                            throw new Exception(String.Format("Unknown Metatype: \"{0}\"", child.InnerText));
                        }
                    }
                    else if ( child.Name == "Size" )
                    {
                        // Read with the current culture, as the export writes it.
                        backChar.Size = Convert.ToSingle(child.InnerText);
                    }
                    else if ( child.Name == "Weight" )
                    {
                        backChar.Weight = Convert.ToSingle(child.InnerText);
                    }
                    else if ( child.Name == "PictureFilename" )
                    {
                        string picName  = child.InnerText;
                        // A relative path is checked against the process's working directory. A
                        // missing or unreadable picture only gives a status warning and does not
                        // stop the import.
                        if ( File.Exists(picName) )
                        {
                            try
                            {
                                System.Drawing.Image img    = new System.Drawing.Bitmap(picName);
                                backChar.setPortrait(img);
                                backChar.setPortraitFilename(picName);
                            }
                            catch ( Exception )
                            {
                                if ( !silent )
                                {
                                    Form1.statusReport(Squad_Manager.UI.Messages.WarningCantLoadTheImageFile);
                                }
                            }
                        }
                        else
                        {
                            if ( !silent )
                            {
                                Form1.statusReport(Squad_Manager.UI.Messages.WarningCantFindTheImageFile);
                            }
                        }
                    }
                    else if ( child.Name == "Picture" )
                    {
                        // Invalid base64 throws FormatException, which aborts the whole import.
                        // The "BASE64" filename makes the export embed the picture again.
                        byte[] fs           = Convert.FromBase64String(child.InnerText);

                        if ( fs != null )
                        {
                            System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
                            backChar.setPortrait( (System.Drawing.Image) converter.ConvertFrom(fs));
                            backChar.setPortraitFilename("BASE64");
                        }
                        else
                        {
                            if ( !silent )
                            {
                                Form1.statusReport(Squad_Manager.UI.Messages.WarningCantLoadTheCharacterImage);
                            }
                        }
                    }
                    else if ( child.Name == "Awakened" )
                    {
                        // Awakened values are matched exactly, case included; anything unknown
                        // aborts the import.
                        if ( child.InnerText == "Mundane" )
                        {
                            backChar.setMagicalStatus(Character.Awakened.MUNDANE);
                        }
                        else if ( child.InnerText == "Adept" )
                        {
                            backChar.setMagicalStatus(Character.Awakened.ADEPT);
                        }
                        else if ( child.InnerText == "Magician" )
                        {
                            backChar.setMagicalStatus(Character.Awakened.MAGICIAN);
                        }
                        else if ( child.InnerText == "Mystic Adept" )
                        {
                            backChar.setMagicalStatus(Character.Awakened.MYSTIC_ADEPT);
                        }
                        else if ( child.InnerText == "Technomancer" )
                        {
                            backChar.setMagicalStatus(Character.Awakened.TECHONMANCER);
                        }
                        else if ( child.InnerText == "Oddity")
                        {
                            backChar.setMagicalStatus(Character.Awakened.ODDITY);
                        }
                        else
                        {
                            throw new Exception(String.Format("Unknown awakened status: \"{0}\"", child.InnerText));
                        }
                    }
                    else if ( child.Name == "Magic" )
                    {
                        backChar.setMagic(Convert.ToInt32(child.InnerText));
                    }
                    else if ( child.Name == "Resonance" )
                    {
                        backChar.setResonance(Convert.ToInt32(child.InnerText));
                    }
                    else if ( child.Name == "Essence" )
                    {
                        backChar.setEssence(Convert.ToSingle(child.InnerText, format));
                    }
                    else if ( child.Name == "Edge" )
                    {
                        backChar.setEdge(Convert.ToInt32(child.InnerText));
                    }
                    else if ( child.Name == "Passes" )
                    {
                        backChar.setPasses(Convert.ToInt32(child.InnerText));
                    }
                    else if ( child.Name == "Attributes" )
                    {
                        foreach ( XmlNode attr in child.ChildNodes )
                        {
                            // parseAttribute throws on an unknown type or a zero value, which
                            // aborts the import.
                            Attribute newAttr           = parseAttribute(attr);
                            backChar.setAttribute( newAttr );
                        }
                    }
                    else if ( child.Name == "CurrentPhysicalDamage" )
                    {
                        phys            = Convert.ToInt32(child.InnerText);
                    }
                    else if ( child.Name == "CurrentStunDamage")
                    {
                        stun            = Convert.ToInt32(child.InnerText);
                    }
                    else if ( child.Name == "CurrentOverflowDamage" )
                    {
                        overflow        = Convert.ToInt32(child.InnerText);
                    }
                    else if ( child.Name == "Skills" )
                    {
                        foreach (XmlNode skill in child.ChildNodes)
                        {
                            // The parsed skill is relinked to the character's own attribute object
                            // of the same type, which exists only if Attributes came earlier in
                            // the file.
                            Skill newSkill      = Skill.parseSkill(skill);
                            // Den aktuellen Linked Attribute des Charakters benutzen
                            Attribute CharAttr  = backChar.getAttribute(newSkill.getLinkedAttribute().t);
                            newSkill.updateLinkedAttribute(CharAttr);
                            backChar.addSkill(newSkill);
                        }
                    }
                    else if ( child.Name == "Devices" )
                    {
                        foreach ( XmlNode node in child.ChildNodes )
                        {
                            // Each device node is parsed by PersonaManager.importFromXML; the
                            // persona managers themselves are created later by the manager's
                            // constructor.
                            Commlink newCommlink    = PersonaManager.importFromXML(node);
                            backChar.addCommlink(newCommlink);
                        }
                    }
                    else if ( child.Name == "Armors" )
                    {
                        // Panzerungen laden
                        foreach ( XmlNode armor in child.ChildNodes )
                        {
                            Armor a     = parseArmor(armor);
                            backChar.addArmor(a);
                        }
                    }
                    else if ( child.Name == "Ammunitions" )
                    {
                        foreach ( XmlNode amm in child.ChildNodes )
                        {
                            UInt32 id       = 0;
                            // Stacks without an id attribute keep id 0 and cannot be referenced by
                            // weapons.
                            Ammunition a    = parseAmmunition(amm, ref id);
                            backChar.addAmmunition(a);
                            if ( id > 0 )
                            {
                                idToAmmo[id]    = a;
                            }
                        }
                    }
                    else if ( child.Name == "Weapons" )
                    {
                        // Waffen laden
                        foreach ( XmlNode weapon in child.ChildNodes )
                        {
                            bool isActive   = false;
                            // When several weapons are flagged active, the last one read wins.
                            Weapon w        = parseWeapon(weapon, ref isActive, idToAmmo);
                            backChar.addWeapon(w);
                            if ( isActive )
                            {
                                backChar.activeWeapon   = w;
                            }
                        }
                    }

                    else if ( child.Name == "Tag" )
                    {
                        try
                        {
                            // A Tag without a name attribute throws and is skipped by the empty
                            // catch; a repeated name overwrites the earlier value.
                            string name     = child.Attributes["name"].Value;
                            string value    = child.InnerText;

                            backChar.Tags[name]   = value;
                        }
                        catch
                        {};

                    }
                }

                // INI is computed from REA and INT, so both must be present.
                if ( (backChar.getAttribute(Attribute.Type.REA) == null) || (backChar.getAttribute(Attribute.Type.INT) == null ) )
                {
                    throw new Exception(Squad_Manager.UI.Messages.TheCharacterFileIsCorruptedOrIncomplete);
                }

                // ================================ Initiative ist in Shadowrun - Chargen nicht offensichtlich.
                // Hier die Berechnung im nachhinein:
                    int natival     = backChar.getAttributeValue(Attribute.Type.REA, true ) + backChar.getAttributeValue(Attribute.Type.INT, true );
                    // INI is REA plus INT for the natural value, the augmented value and the
                    // maximum. REA 4/5 with max 6 and INT 3/3 with max 6 give INI 7 natural, 8
                    // augmented and max 12.
                    int augival     = backChar.getAttributeValue(Attribute.Type.REA, false) + backChar.getAttributeValue(Attribute.Type.INT, false);
                    int maxival     = backChar.getAttributeMaximum(Attribute.Type.REA, true) + backChar.getAttributeMaximum(Attribute.Type.INT, true);
                    Attribute ini   = new Attribute( (Int32)maxival, (Int32)natival, (Int32)augival, Attribute.Type.INI);
                    backChar.setAttribute(ini);


                // =================================== Schaden prüfen; kann nicht mehr am Anfang gemacht werden.
                if ( stun > backChar.getDamageBoxes(true) )
                {   // Eine Station voll: rest in den Überlauf tragen
                    // Stun beyond its track spills into physical, and physical beyond its track
                    // spills into overflow. With 10 boxes each, stun 12 and physical 9 become stun
                    // 10, physical 10 and overflow 1.
                    phys    += stun - backChar.getDamageBoxes(true);
                    stun     = backChar.getDamageBoxes(true);
                }
                if ( phys > backChar.getDamageBoxes(false) )
                {
                    overflow    += phys - backChar.getDamageBoxes(false);
                    phys         = backChar.getDamageBoxes(false);
                }
                backChar.setDamage(phys, stun, overflow);


                // ================================== Korrektheit prüfen
                if ( !charIsValid(backChar) )
                {
                    // Runs after INI and damage are set, so a file failing the name, attribute,
                    // EDG or PASS checks is rejected as corrupted.
                    throw new Exception(Squad_Manager.UI.Messages.TheCharacterFileIsCorruptedOrIncomplete);
                }

                // A native file clears the flag. When this method is run by
                // importFromChummerStream, its caller sets the flag to true afterwards.
                wasChummerImport    = false;
            }
            catch (XmlSchemaValidationException ex)
            {
                // Textdatei prüfen: Kann noch der alte Chummer-Export sein
                backChar            = null;
                // Rewinds the original stream to retry it through the stylesheet conversion, so
                // the stream has to be seekable.
                if ( tryChummer )
                {
                    stream.Position     = 0;
                    backChar            = importFromChummerStream(stream, ref wasChummerImport);
                    if ( backChar != null )
                    {
                       wasChummerImport    = true;
                    }

                }

                if ( backChar == null )
                {
                    // Last resort: the compatibility parser works on the loaded document and may
                    // fill backChar; its result picks the message shown when not silent.
                    Squad_Manager.Technical.CompatibilityParser compat  = new Squad_Manager.Technical.CompatibilityParser(doc);
                    bool couldBeFixed   = compat.tryToFindCharacter( ref backChar );

                    if ( !silent )
                    {
                        if ( couldBeFixed )
                        {
                            MessageBox.Show(String.Format(Squad_Manager.UI.Messages.ProblemsWereDetectedInTheCharacterFileButCouldBeSolved_0, backChar.Name), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            MessageBox.Show(Squad_Manager.UI.Messages.AnErrorOccuredWhileCheckingTheCharacter + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                // Parse errors, missing elements and unknown values all end here; the result is
                // null.
                if ( !silent )
                {
                    MessageBox.Show(Squad_Manager.UI.Messages.AnErrorOccuredWhileImportingTheCharacter + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                backChar                = null;
            }

            return backChar;
        }


        /// <summary>
        /// Converts a given XmlNode into an armor object.
        /// </summary>
        /// <param name="node">Node to parse</param>
        /// <returns>Armor information</returns>
        protected static Armor parseArmor( XmlNode node )
        {
            // Flags start false and are set only by an exact "true"; values come from the child
            // elements, and unknown children are ignored.
            Armor a    = new Armor();

            if ( node.Attributes["Name"] != null )
            {
                a.Name  = node.Attributes["Name"].InnerText;
            }
            if ( node.Attributes["Additive"] != null )
            {
                string value        = node.Attributes["Additive"].InnerText;
                if ( value == "true" )
                {
                    a.IsAdditive    = true;
                }
            }

            if ( node.Attributes["FormFitting"] != null )
            {
                string value        = node.Attributes["FormFitting"].InnerText;
                if ( value == "true" )
                {
                    a.IsFormFitting    = true;
                }
            }

            if ( node.Attributes["TailorMade"] != null )
            {
                string value        = node.Attributes["TailorMade"].InnerText;
                if ( value == "true" )
                {
                    a.IsTailorMade    = true;
                }
            }
            if (node.Attributes["active"] != null)
            {
                string value    = node.Attributes["active"].InnerText;
                if (value == "true")
                {
                    a.IsActive  = true;
                }
            }

            foreach ( XmlNode child in node.ChildNodes )
            {
                if ( child.Name == "Ballistic" )
                {
                    a.Ballistic     = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "Impact" )
                {
                    a.Impact = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "ChemicalProtection" )
                {
                    a.ChemicalProtection    = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "FireResistance" )
                {
                    a.FireResistance    = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "Insulation" )
                {
                    a.Insulation        = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "Nonconductivity" )
                {
                    a.Nonconductivity   = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "ThermalDamping" )
                {
                    a.ThermalDamping    = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "Comment" )
                {
                    a.Comment           = child.InnerText;
                }
            }
            return a;
        }


        protected static Ammunition parseAmmunition(XmlNode node, ref UInt32 id)
        {
            // Defaults used when elements are missing: 0 rounds and modifiers, UNKNOWN caliber,
            // Bullets damage, and null for the damage change.
            string name         = "";
            string comment      = null;
            int amount          = 0;
            int dvMod           = 0;
            int apMod           = 0;
            bool dvFix          = false;
            bool? changesDamage = null;
            Weapon.WeaponType caliber     = Weapon.WeaponType.UNKNOWN;
            Weapon.DamageType damageType  = Weapon.DamageType.Bullets;

            // The name attribute is required. Without it the null attribute throws, which aborts
            // the import.
            name                = node.Attributes["name"].Value;
            if ( node.Attributes["id"] != null )
            {
                // The id is written only through the ref parameter; callers start with 0, which
                // means no id.
                id              = Convert.ToUInt32(node.Attributes["id"].InnerText);
            }

            foreach ( XmlNode child in node.ChildNodes )
            {
                if ( child.Name == "Amount" )
                {
                    amount      = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "DV" )
                {
                    dvMod       = Convert.ToInt32(child.InnerText);
                    if ( child.Attributes["isFixed"] != null )
                    {
                        // Convert.ToBoolean accepts "true" or "True"; other text throws
                        // FormatException.
                        if ( Convert.ToBoolean(child.Attributes["isFixed"].Value) )
                        {
                            dvFix   = true;
                        }
                    }
                }
                else if ( child.Name == "AP" )
                {
                    apMod       = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "ChangeDamage" )
                {
                    // Any other text leaves changesDamage null.
                    if ( child.InnerText == "changeToPhysical" )
                    {
                        changesDamage   = true;
                    }
                    else if ( child.InnerText == "changeToStun" )
                    {
                        changesDamage   = false;
                    }
                }
                else if ( child.Name == "Caliber" )
                {
                    caliber     = Weapon.typeFromEnglishString(child.InnerText);
                }
                else if ( child.Name == "DamageType" )
                {
                    // Enum.Parse here is case-sensitive and throws on an unknown name.
                    damageType  = (Weapon.DamageType) Enum.Parse(typeof(Weapon.DamageType), child.InnerText);
                }
                else if ( child.Name == "Comment" )
                {
                    comment     = child.InnerText;
                }
            }
            // The object initializer sets the fixed-DV flag, the damage change and the comment
            // after the constructor has run.
            return new Ammunition(name, caliber, amount, dvMod, apMod, damageType) { DvIsFixed = dvFix, ChangedPhysicalDamage = changesDamage, Comment = comment };
        }


        protected static Weapon parseWeapon(XmlNode node, ref bool isActive, Dictionary<UInt32, Ammunition> idToAmmo)
        {
            Weapon back = null;
            // The name attribute is required, just as for ammunition.
            string name = node.Attributes["name"].InnerText;
            isActive    = false;

            XmlAttribute active     = node.Attributes["active"];
            if ( active != null )
            {
                string value        = active.InnerText;
                if ( value == "true" )
                {
                    isActive        = true;
                }
            }

            bool physical       = true;
            string comment      = null;
            // DV stays -1 when the element is missing; a missing physical attribute keeps the
            // weapon physical.
            int dv              = -1;
            int ap              = 0;
            int RC              = 0;
            int RCadd           = 0;
            int ammoSize        = 0;
            int remaining       = 0;
            Ammunition loaded   = null;
            Weapon.WeaponType type      = Weapon.WeaponType.UNKNOWN;
            Weapon.WeaponType rangeType = Weapon.WeaponType.UNKNOWN;
            Weapon.DamageType damage    = Weapon.DamageType.Bullets;
            Weapon.AmmunitionType ammoType = Weapon.AmmunitionType.Clip;
            Weapon.FireModeFlag modes   = Weapon.FireModeFlag.NONE;
            Weapon.FireModeFlag firemode  = Weapon.FireModeFlag.NONE;
            Weapon.SpecialModificationFlag mods   = Weapon.SpecialModificationFlag.NONE;

            for ( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
            {
                if ( child.Name == "DV" )
                {
                    dv      = Convert.ToInt32(child.InnerText);
                    if ( child.Attributes["physical"] != null )
                    {
                        string value    = child.Attributes["physical"].InnerText;
                        if ( value == "false" )
                        {
                            physical    = false;
                        }
                    }
                }
                else if ( child.Name == "AP" )
                {
                    ap      = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "RC" )
                {
                    RC      = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "RCadditional" )
                {
                    RCadd   = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "AmmoSize" )
                {
                    ammoSize    = Convert.ToInt32(child.InnerText);
                }
                else if ( child.Name == "AmmunitionType" )
                {
                    // AmmunitionType is parsed ignoring case; DamageType below is case-sensitive.
                    ammoType    = (Weapon.AmmunitionType) Enum.Parse(typeof(Weapon.AmmunitionType), child.InnerText,true);
                }
                else if ( child.Name == "DamageType" )
                {
                    damage  = (Weapon.DamageType) Enum.Parse(typeof(Weapon.DamageType), child.InnerText);
                }
                else if ( child.Name == "Type" )
                {
                    type    = Weapon.typeFromEnglishString(child.InnerText);
                }
                else if ( child.Name == "RangeType" )
                {
                    rangeType   = Weapon.typeFromEnglishString(child.InnerText);
                }
                else if ( child.Name == "FireModes" )
                {
                    // Splits on spaces and ORs the codes together, so "SA BF" gives semi-auto plus
                    // burst. "SS" replaces whatever was read and ends the loop, so "SA SS" gives
                    // single shot only. Unknown codes are skipped.
                    string[] fm     = child.InnerText.Split(new char[] { ' '} , StringSplitOptions.RemoveEmptyEntries);
                    foreach ( string s in fm )
                    {
                        if ( s == "SS" )
                        {
                            modes   = Weapon.FireModeFlag.SingleShot;
                            break;      // SS ist immer der einzige Wert im Feld, alles andere weglassen
                        }
                        if ( s == "SA" )
                        {
                            modes  = modes | Weapon.FireModeFlag.SemiAutomatic;
                        }
                        else if ( s == "BF" )
                        {
                            modes   = modes | Weapon.FireModeFlag.BurstFire;
                        }
                        else if ( s == "FA" )
                        {
                            modes   = modes | Weapon.FireModeFlag.FullAuto;
                        }
                    }
                }
                else if ( child.Name == "CurrentFireMode")
                {
                    // Unrecognised text leaves firemode NONE, and the weapon keeps the current
                    // mode its constructor chose.
                    if ( child.InnerText == "SS" )
                    {
                        firemode    = Weapon.FireModeFlag.SingleShot;
                    }
                    else if ( child.InnerText == "SA" )
                    {
                        firemode    = Weapon.FireModeFlag.SemiAutomatic;
                    }
                    else if ( child.InnerText == "BF" )
                    {
                        firemode    = Weapon.FireModeFlag.BurstFire;
                    }
                    else if ( child.InnerText == "FA" )
                    {
                        firemode    = Weapon.FireModeFlag.FullAuto;
                    }
                }
                else if ( child.Name == "Modifications" )
                {
                    foreach ( XmlNode mod in child.ChildNodes )
                    {
                        // Modification names are parsed ignoring case and ORed together.
                        Weapon.SpecialModificationFlag flag = (Weapon.SpecialModificationFlag) Enum.Parse( typeof(Weapon.SpecialModificationFlag), mod.InnerText, true );
                        mods                                = mods | flag;
                    }
                }
                else if ( child.Name == "Comment" )
                {
                    comment = child.InnerText;
                }
                else if ( child.Name == "AmmunitionLoaded" )
                {
                    if ( child.Attributes["remaining"] != null )
                    {
                        remaining   = Convert.ToInt32(child.Attributes["remaining"].InnerText);
                    }
                    // The text must be an unsigned number. An id of 0, or one missing from
                    // idToAmmo, leaves the weapon unloaded, while the remaining count is still
                    // applied below.
                    UInt32 id       = Convert.ToUInt32(child.InnerText);
                    if ( id > 0 )
                    {
                        if ( idToAmmo.ContainsKey(id) )
                        {
                            loaded  = idToAmmo[id];
                        }
                    }
                }
            }
            // The constructor takes name, DV, AP, physical flag and type; the other values are
            // applied afterwards as properties.
            back    = new Weapon(name, dv, ap, physical, type);
            back.RC                 = RC;
            back.RcAdditional       = RCadd;
            back.AmmoSize           = (int) ammoSize;
            back.AmmoType           = ammoType;
            back.Damage             = damage;
            back.Comment            = comment;
            if ( rangeType != Weapon.WeaponType.UNKNOWN )
            {
                back.RangeType      = rangeType;
            }
            // Clears every fire mode first so that only the modes read from the file remain.
            back.clearFireMode(Weapon.FireModeFlag.ALL);
            back.addFireMode(modes);
            // A CurrentFireMode of 0 keeps the mode chosen by the constructor and addFireMode.
            if ( firemode != 0 )
            {
                back.CurrentFireMode    = firemode;
            }
            back.addModification(mods);

            // useAmmo receives null when nothing was loaded; the remaining round count is set
            // after the stack.
            back.useAmmo(loaded);
            back.setRemainingAmmo(remaining);
            
            return back;
        }


        /// <summary>
        /// Converts a given XmlNode into an attribute object.
        /// </summary>
        /// <param name="node">Node to parse</param>
        /// <returns>Attribute information; NULL in case of an error</returns>
        protected static Attribute parseAttribute(XmlNode node)
        {
            int max = 0;
            int nat = 0;
            int aug = 0;
            // BOD is the default when the node has no type attribute.
            Attribute.Type type = Attribute.Type.BOD;

            foreach (XmlAttribute attrs in node.Attributes)
            {
                if (attrs.Name == "type")
                {
                    if (attrs.Value == "Body") type = Attribute.Type.BOD;
                    else if (attrs.Value == "Agility") type = Attribute.Type.AGI;
                    else if (attrs.Value == "Reaction") type = Attribute.Type.REA;
                    else if (attrs.Value == "Strength") type = Attribute.Type.STR;
                    else if (attrs.Value == "Charisma") type = Attribute.Type.CHA;
                    else if (attrs.Value == "Intuition") type = Attribute.Type.INT;
                    else if (attrs.Value == "Logic") type = Attribute.Type.LOG;
                    else if (attrs.Value == "Willpower") type = Attribute.Type.WIL;
                    else
                    {
                        // Only the eight base attribute names are accepted; anything else aborts
                        // the import.
                        throw new Exception(String.Format("Wrong attribute type: \"{0}\"", attrs.Value));
                    }
                }
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "naturalValue")
                {
                    nat = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "augmentedValue")
                {
                    aug = Convert.ToInt32(child.InnerText);
                }
                else if (child.Name == "naturalMaximum")
                {
                    max = Convert.ToInt32(child.InnerText);
                }
            }
            // A missing or zero value among maximum, natural and augmented aborts the import. The
            // message lists all three, for example 6, 0, 4.
            if ((max == 0) || (nat == 0) || (aug == 0))
            {
                throw new Exception(String.Format(Squad_Manager.UI.Messages.ErrorAttribute_0_IsIncomplete_1_2_3_, Attribute.attrToName(type), max, nat, aug));
            }

            return new Attribute(max, nat, aug, type);
        }

        private static Character importFromChummerStream(Stream input, ref bool wasChummerImport)
        {
            // The first call loads the version test and both converters from embedded resource
            // text and keeps them in the static fields.
            if (chummerVersionTest == null)
            {
            chummerVersionTest          = new System.Xml.Xsl.XslCompiledTransform();
            chummer2squadManagerTransform = new System.Xml.Xsl.XslCompiledTransform();
            chummer2squadManagerTransformV1 = new System.Xml.Xsl.XslCompiledTransform();

            System.Xml.XmlReader r = System.Xml.XmlReader.Create(new System.IO.StringReader(Properties.Resources.testChummerExportVersion));
            chummerVersionTest.Load(r);

            r = System.Xml.XmlReader.Create(new System.IO.StringReader(Properties.Resources.chummer2squad_manager));
            chummer2squadManagerTransform.Load(r);

            r = System.Xml.XmlReader.Create(new System.IO.StringReader(Properties.Resources.chummer2squad_manager_v1));
            chummer2squadManagerTransformV1.Load(r);
            }

            // One memory stream is reused for the version text and then for the converted XML, and
            // it is closed in finally.
            Stream back = new MemoryStream();

            System.Xml.XmlReader xdoc = System.Xml.XmlReader.Create(input);

            Actors.Character c = null;
            try
            {
                // The version test writes text whose first line is read as an integer version
                // number.
                chummerVersionTest.Transform(xdoc, null, back);
                back.Position               = 0;
                StreamReader sr             = new StreamReader(back);
                int version                 = Convert.ToInt32(sr.ReadLine());
                back.Position               = 0;
                // The input is rewound and read a second time, so it has to be seekable.
                input.Position  = 0;


                xdoc                    = System.Xml.XmlReader.Create(input);
                // Version 1 and version 2 each have their own stylesheet. Any other number gets no
                // converted XML, so the nested import fails and c stays null.
                if ( version == 1 )
                {
                    chummer2squadManagerTransformV1.Transform(xdoc, null, back);
                }
                else if ( version == 2 )
                {
                    chummer2squadManagerTransform.Transform(xdoc, null, back);
                }

                back.Position   = 0;
                // Runs silent with tryChummer false, so a converted file that still fails
                // validation cannot loop back into this method and no second message appears.
                c                       = importFromStream(back, true, ref wasChummerImport, false ); /* silent ist wichtig hier, damit Fehlermeldung unterdrückt wird */
            }
            catch ( Exception )
            {
            }
            finally
            {
                back.Close();
            }
            // All conversion errors are swallowed; null tells importFromStream to try the
            // compatibility parser next.
            return c;
        }


        #endregion // Static methods


        #region Properties

        /// <summary>
        /// Read-only to callers; only the constructors change it, through the backing field or the
        /// private setter.
        /// </summary>
        public Boolean IsChummerImport
        {
            get 
            { 
                return m_isChummerImport; 
            }

            private set 
            {
                m_isChummerImport = value;
            }
        }

        #endregion // Properties
    }
}
