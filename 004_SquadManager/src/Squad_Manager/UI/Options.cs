/*
 * Holds the program's user options as static state, loads them from an XML file at start-up and
 * writes them back on demand. initialize must run first: it finds the file in the roaming AppData
 * folder (copying a template from the program folder if none exists), creates the empty
 * collections and default directories, and then calls loadConfig. loadConfig validates the file
 * against an XSD and fills the collections and flags. The accessors read and change that in-memory
 * state, and saveConfig writes it out again in a fixed element order. Three properties raise
 * events so that open windows can react to a changed setting.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Squad_Manager.General;

namespace Squad_Manager.UI
{
    /// <summary>
    /// All members are static and share one set of fields. Until initialize has run the collections
    /// are null, so most accessors throw NullReferenceException if called earlier.
    /// </summary>
    public static class Options
    {
        /// <summary>
        /// Raised with a null sender and null arguments every time ShowPWindowBorders is assigned,
        /// even when the new value equals the current one.
        /// </summary>
        public static event EventHandler OnShowBordersChanged;
        /// <summary>
        /// Raised with a null sender and null arguments on every assignment of AutoHideSoundPanel,
        /// including repeated equal values.
        /// </summary>
        public static event EventHandler OnAutoHideSoundPanelChanged;
        /// <summary>
        /// Raised only when ScaleMarkersWithMap actually changes value, unlike the other two
        /// events.
        /// </summary>
        public static event EventHandler OnScaleMarkersChanged;

        /// <summary>
        /// Set by initialize when the AppData copy cannot be created. saveConfig then returns at
        /// once, so the template in the program folder is never overwritten.
        /// </summary>
        private static bool readOnly = false;

        /// <summary>
        /// Values are used as indices into defaultDirectories and are written back by name, so they
        /// must stay numbered 0..n-1 without gaps.
        /// </summary>
        public enum DefaultDirectory : byte
        {
            CHARACTERS, CHARACTER_IMAGES, BLUEPRINTS, SOUNDS
        };
        /// <summary>
        /// Shadowrun4 is treated as always active, and UNKNOWN is the result for unrecognised
        /// tokens. Neither is ever stored in activeRulebooks.
        /// </summary>
        public enum Rulebook : byte
        {
            Shadowrun4,
            RunnersCompanion,
            Arsenal,
            StreetMagic,
            Augmentation,
            Unwired,
            RunningWild,
            UNKNOWN
        };
        /// <summary>
        /// Wraps a Rulebook so that list controls, which display ToString, show the localized book
        /// name instead of the enum identifier.
        /// </summary>
        public class RulebookHelper
        {
            public Rulebook _rb;

            public RulebookHelper(Rulebook rb)
            {
                _rb = rb;
            }

            /// <summary>
            /// Maps each book to its message string. UNKNOWN, and any value outside the switch,
            /// falls through to an empty string.
            /// </summary>
            public override string ToString()
            {
                switch (_rb)
                {
                    case Rulebook.Shadowrun4:
                        return Messages.Rulebook_SR4;
                    case Rulebook.RunnersCompanion:
                        return Messages.Rulebook_RC;
                    case Rulebook.Arsenal:
                        return Messages.Rulebook_AR;
                    case Rulebook.StreetMagic:
                        return Messages.Rulebook_SM;
                    case Rulebook.Augmentation:
                        return Messages.Rulebook_AU;
                    case Rulebook.Unwired:
                        return Messages.Rulebook_UN;
                    case Rulebook.RunningWild:
                        return Messages.Rulebook_RW;
                }
                return "";
            }
        }
        /// <summary>
        /// Converts the short token stored in the options file back to a Rulebook. The comparison
        /// is case-sensitive, so "rc" or an unknown token yields UNKNOWN, which setRulebookActive
        /// later ignores.
        /// </summary>
        public static Rulebook rulebookFromToken(string token)
        {
            Rulebook rb = Rulebook.UNKNOWN;
            switch (token)
            {
                case "RC":
                    rb = Rulebook.RunnersCompanion;
                    break;
                case "AR":
                    rb = Rulebook.Arsenal;
                    break;
                case "SM":
                    rb = Rulebook.StreetMagic;
                    break;
                case "AU":
                    rb = Rulebook.Augmentation;
                    break;
                case "UN":
                    rb = Rulebook.Unwired;
                    break;
                case "RW":
                    rb = Rulebook.RunningWild;
                    break;
                case "SR4":
                    rb = Rulebook.Shadowrun4;
                    break;
            }
            return rb;
        }
        /// <summary>
        /// Guards initialize so that repeated calls do not reset collections already loaded or
        /// changed.
        /// </summary>
        private static bool initialized = false;
        public static void initialize()
        {
            if (initialized)
                return;
            initialized = true;
            
            // CultureInfo("") is the invariant culture, so calibration numbers are written and
            // parsed with '.' as the decimal separator whatever the user's locale is.
            formatter = new System.Globalization.CultureInfo("");
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string file = "SquadManagerOptions.xml";
            // The options file sits directly inside the roaming application-data folder.
            fullFilename = System.IO.Path.Combine(dir, file);
            // if necessary, we create the options file in the AppData folder
            if (!System.IO.File.Exists(fullFilename))
            {
                // Any failure while creating the folder or copying the template makes the code
                // read the template in place, and the file is then treated as read-only for the
                // session.
                try
                {
                    System.IO.Directory.CreateDirectory(dir); // a new account on Mono may lack it
                    // The root directory and the file name are concatenated directly, the same way
                    // the media folder and the schema path are built elsewhere in this class.
                    System.IO.File.Copy(Form1.getRootDir() + file, fullFilename);
                }
                catch
                {
                    fullFilename = Form1.getRootDir() + file;
                    readOnly = true;
                }
            }

            // The collections start empty before loadConfig runs, because the loader appends to
            // them and writes into them by key rather than creating them.
            imageMRU = new string[0];
            specializationMRU = new string[0];
            remoteServerMRU = new Server[0];
            blueprintMetaData = new Dictionary<string, double>();
            characterMRU = new Dictionary<string, bool>();
            activeRulebooks = new Dictionary<Rulebook, bool>();
            markerTemplates = new Dictionary<string, MarkerTemplate>();

            // we initialize the directories to the user's SR4 dirs (= MyDocuments) for all but 'Media'
            defaultDirectories = new string[Enum.GetValues(typeof(DefaultDirectory)).Length];
            // The array has one slot per DefaultDirectory value. Every slot starts at the user's
            // documents folder, and then only SOUNDS is pointed at the media folder beside the
            // program. Values read from the file replace these defaults.
            for (int i = 0; i < defaultDirectories.Length; ++i)
                defaultDirectories[i] = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            defaultDirectories[(int)DefaultDirectory.SOUNDS] = Form1.getRootDir() + "media";

            // Runs last so the defaults above are already in place; any entry missing from the
            // file leaves its default unchanged.
            loadConfig();
        }

        /// <summary>
        /// Rewrites the whole options file from the in-memory state. Elements follow a fixed order:
        /// directories, rulebooks, house rules, the two MRU lists, servers, blueprint calibrations,
        /// characters, marker templates, volume, then the flags. Most optional sections and flags
        /// are written only when non-empty or true, so loadConfig falls back to defaults for
        /// anything absent. Any exception is shown in a message box instead of being passed to the
        /// caller.
        /// </summary>
        public static void saveConfig()
        {
            if (readOnly)
                return;
            try
            {
                string schema = "http://www.squad-options.example/sr/squad_manager";
                // Creating the writer overwrites the existing file, so its previous content is
                // gone once this call succeeds.
                XmlTextWriter w = new XmlTextWriter(fullFilename, System.Text.Encoding.UTF8);
                w.Formatting = Formatting.Indented;
                w.Indentation = 1;
                w.IndentChar = '\t';
                // Passing true marks the document as standalone in the XML declaration.
                w.WriteStartDocument(true);
                w.WriteStartElement("", "SRSquadManager", schema);
                w.WriteStartElement("", "Options", schema);
                // The comment records the time of saving and the product name and version.
                // loadConfig ignores it because it only matches element names.
                w.WriteComment(string.Format(Squad_Manager.UI.Messages.ExportedOn_0_by_1_v_2_, DateTime.Now, Application.ProductName, Application.ProductVersion));

                w.WriteStartElement("", "Directories", schema);
                // Every directory slot is written, tagged with its enum name; for example, index 3
                // becomes Type="SOUNDS".
                for (int i = 0; i < defaultDirectories.Length; ++i)
                {
                    w.WriteStartElement("", "Dir", schema);
                    w.WriteAttributeString("Type", Enum.GetName(typeof(DefaultDirectory), (DefaultDirectory)i));
                    w.WriteString(defaultDirectories[i]);
                    w.WriteEndElement();
                }
                w.WriteEndElement();

                // Shadowrun4 is never stored in activeRulebooks. With only the core book active,
                // someRulebooksActive is therefore false and the whole Rulebooks element is left
                // out.
                if (someRulebooksActive())
                {
                    w.WriteStartElement("", "Rulebooks", schema);
                    // Shadowrun4 and UNKNOWN reach the default branch and are skipped with
                    // continue. Only active books are written, each with isActive="true", so an
                    // inactive book is recorded by its absence.
                    foreach (Rulebook rb in Enum.GetValues(typeof(Rulebook)))
                    {
                        string token = "";
                        switch(rb)
                        {
                            case Rulebook.RunnersCompanion:
                                token = "RC";
                                break;
                            case Rulebook.Arsenal:
                                token = "AR";
                                break;
                            case Rulebook.StreetMagic:
                                token = "SM";
                                break;
                            case Rulebook.Augmentation:
                                token = "AU";
                                break;
                            case Rulebook.Unwired:
                                token = "UN";
                                break;
                            case Rulebook.RunningWild:
                                token = "RW";
                                break;
                            default:
                                continue;
                        }

                        bool isActive = isRulebookActive(rb);
                        if (isActive)
                        {
                            w.WriteStartElement("", "Book", schema);
                            w.WriteAttributeString("isActive",isActive.ToString().ToLower());
                            w.WriteString(token);
                            w.WriteEndElement();
                        }
                    }
                    w.WriteEndElement();
                }

                // Once any house rule is active, every real rule is written together with its true
                // or false state, not only the active ones.
                if (HouseRules.someHouseRulesActive())
                {
                    w.WriteStartElement("", "HouseRules", schema);
                    foreach (HouseRules.Rules r in Enum.GetValues(typeof(HouseRules.Rules)))
                    {
                        switch (r)
                        {
                            // These entries only mark the start and end of rule groups or an
                            // unknown value, so they have no state of their own and are skipped.
                            case HouseRules.Rules.UNKNOWN:
                            case HouseRules.Rules.BEGIN_UNWIRED_RULES:
                            case HouseRules.Rules.END_UNWIRED_RULES:
                            case HouseRules.Rules.BEGIN_STREETMAGIC_RULES:
                            case HouseRules.Rules.END_STREETMAGIC_RULES:
                                break;
                            default:
                                w.WriteStartElement("", "Rule", schema);
                                // bool.ToString gives "True" or "False"; lowering it gives "true"
                                // or "false", which Convert.ToBoolean reads back.
                                w.WriteAttributeString("isActive",HouseRules.isInEffect(r).ToString().ToLower());
                                w.WriteString(Enum.GetName(typeof(HouseRules.Rules), r));
                                w.WriteEndElement();
                                break;
                        }
                    }
                    w.WriteEndElement();
                }

                if (imageMRU.Length > 0)
                {
                    w.WriteStartElement("", "ImageMRU", schema);
                    foreach (string s in imageMRU)
                        w.WriteElementString("Filename", schema, s);
                    w.WriteEndElement();
                }

                if (specializationMRU.Length > 0)
                {
                    w.WriteStartElement("", "SpecializationMRU", schema);
                    foreach (string s in specializationMRU)
                        w.WriteElementString("Specialization", schema, s);
                    w.WriteEndElement();
                }

                if (remoteServerMRU.Length > 0)
                {
                    w.WriteStartElement("", "RemoteServers", schema);
                    foreach (Server srv in remoteServerMRU)
                    {
                        w.WriteStartElement("", "Server", schema);
                        w.WriteAttributeString("Name", srv.Name);
                        w.WriteElementString("Host", schema, srv.Host);
                        w.WriteElementString("Username", schema, srv.Username);
                        // A port equal to 23000 is not written, and loadConfig leaves Port
                        // untouched when the element is missing.
                        if (srv.Port != 23000u)
                            w.WriteElementString("Port", schema, srv.Port.ToString());
                        // A null or empty password is omitted and reads back as an empty string.
                        if (!string.IsNullOrEmpty(srv.Password))
                            w.WriteElementString("Password", schema, srv.Password);
                        // The colour is stored as an HTML colour string, which loadConfig converts
                        // back with ColorTranslator.FromHtml.
                        w.WriteElementString("Color", schema, System.Drawing.ColorTranslator.ToHtml(srv.Col));
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                
                if (blueprintMetaData.Count > 0)
                {
                    w.WriteStartElement("", "BlueprintInformation", schema);
                    foreach (string s in blueprintMetaData.Keys)
                    {
                        w.WriteStartElement("", "Blueprint", schema);
                        w.WriteAttributeString("Filename", s);
                        // Uses a fixed three-decimal invariant format; for example, 1.23456 is
                        // saved as "1.235", so a value keeps only three decimals after saving and
                        // reloading.
                        w.WriteElementString("Calibration", schema, blueprintMetaData[s].ToString("F3", formatter));
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }

                if (characterMRU.Count > 0)
                {
                    w.WriteStartElement("", "CharactersMRU", schema);
                    foreach (string s in characterMRU.Keys)
                    {
                        w.WriteStartElement("", "Character", schema);
                        w.WriteAttributeString("Filename", s);
                        // Only NPC entries get the IsNPC attribute; a missing attribute reads back
                        // as false.
                        if (characterMRU[s])
                            w.WriteAttributeString("IsNPC", "true");
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }

                // Templates are saved only when this flag is on, and loadConfig turns the flag on
                // whenever the DefaultMarkers element exists.
                if (UseMarkerTemplates)
                {
                    w.WriteStartElement("DefaultMarkers",schema);
                    foreach (string s in markerTemplates.Keys)
                    {
                        w.WriteStartElement("Marker",schema);
                        w.WriteAttributeString("Target", s);
                        if(markerTemplates[s].scaleWithTarget)
                            w.WriteAttributeString("SizeDependsOnTarget","true");
                        // A Point at 0,0 is written as the first child of each Marker. The loader
                        // skips the first child unread and looks for Style and Size after it.
                        w.WriteStartElement("Point",schema);
                        w.WriteAttributeString("x", "0");
                        w.WriteAttributeString("y", "0");
                        w.WriteEndElement();
                        // The style is stored by its enum name and read back with Enum.Parse, so
                        // renaming a Style value stops older files from loading that marker.
                        w.WriteElementString("Style",schema,Enum.GetName(typeof(ImageViewer.Marker.Style), markerTemplates[s].style));
                        w.WriteElementString("Size", schema, markerTemplates[s].size.ToString());
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }

                // The volume is always written, unlike the flags below.
                w.WriteElementString("BaseVolume", schema, BaseVolume.ToString());

                // Each flag is written only when true; on load, a missing element keeps the
                // field's default of false.
                if (AutoShowPWindow)
                    w.WriteElementString("AutoShowPresentationWindow", schema, "true");
                if (AutoHideSoundPanel)
                    w.WriteElementString("AutoHideSoundPanel", schema, "true");
                if(ShowPWindowBorders)
                    w.WriteElementString("ShowPresentationWindowBorders", schema, "true");
                if (PreferBase64ImagesForChars)
                    w.WriteElementString("PreferBase64ImagesForChars", schema, "true");
                if (SaveMetaInformationForBlueprints)
                    w.WriteElementString("SaveMetaInformationForBlueprints", schema, "true");
                if (DisplayAlternativeInfoOnCharBox)
                    w.WriteElementString("DisplayAlternativeInfoOnCharBox", schema, "true");
                if (PreferImperialUnitsOverMetric)
                    w.WriteElementString("PreferImperialUnitsOverMetric", schema, "true");
                if (UpdateVisibilityOnPortalChange)
                    w.WriteElementString("UpdateVisibilityWithPortalChange", schema, "true");
                if (ScaleMarkersWithMap)
                    w.WriteElementString("ScaleMarkersWithMap", schema, "true");
                if (SkipFirstPageOnNpcGenerator)
                    w.WriteElementString("SkipFirstPageOnNpcGenerator", schema, "true");
                // A null, empty or whitespace-only version is not written, so the IgnoreUpdate
                // element exists only when a version was set.
                if (!string.IsNullOrWhiteSpace(ignoreVersion))
                    w.WriteElementString("IgnoreUpdate", schema, ignoreVersion);

                w.WriteEndDocument();
                // Close flushes the buffered XML to disk; without it the file could be left
                // incomplete.
                w.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(Squad_Manager.UI.Messages.ErrorWhileSavingTheOptions + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Reads the options file into the static state created by initialize. The document is
        /// validated against SquadManagerSchema.xsd from the program folder before any value is
        /// used, so a file that fails validation changes nothing. After that, it finds the Options
        /// child of the first SRSquadManager element and walks its children by name, ignoring
        /// unknown names. Validation errors and all other errors each get their own message box and
        /// are not passed on.
        /// </summary>
        private static void loadConfig()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTD references in the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(fullFilename);
                doc.Schemas.Add(null, Form1.getRootDir() + "SquadManagerSchema.xsd");
                // Passing no handler makes Validate throw XmlSchemaValidationException at the
                // first error, which the first catch below handles.
                doc.Validate(null);

                XmlNodeList tmp = doc.GetElementsByTagName("SRSquadManager");
                XmlNode optsNode = null;
                // tmp[0] is the first SRSquadManager element. Only its direct children are
                // searched, and the first one named Options wins.
                foreach (XmlNode n in tmp[0].ChildNodes)
                {
                    if (n.Name == "Options")
                    {
                        optsNode = n;
                        break;
                    }
                }

                // Throwing here sends a file without an Options element to the general catch, so
                // the user sees a message and the defaults remain.
                if (optsNode == null)
                    throw new Exception(Squad_Manager.UI.Messages.NoDataFoundInConfigurationFile);
                
                // Values are applied in document order, so if an error is thrown partway through,
                // the entries read before it stay applied.
                foreach (XmlNode n in optsNode.ChildNodes)
                {
                    if (n.Name == "Directories")
                    {
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            string dirType = x.Attributes["Type"].Value;
                            // Enum.IsDefined with a string is case-sensitive, so only exact names
                            // such as "SOUNDS" are accepted and other Type values are skipped.
                            if (Enum.IsDefined(typeof(DefaultDirectory), dirType))
                            {
                                DefaultDirectory dir = (DefaultDirectory)Enum.Parse(typeof(DefaultDirectory), dirType, true);
                                defaultDirectories[(int)dir] = x.InnerText;
                            }
                        }
                    }
                    else if (n.Name == "Rulebooks")
                    {
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            Rulebook rb = rulebookFromToken(x.InnerText);
                            // A book is turned on only when the attribute is present and true;
                            // nothing is deactivated here.
                            if(x.Attributes["isActive"] != null && Convert.ToBoolean(x.Attributes["isActive"].Value))
                                activateRulebook(rb);
                        }
                    }
                    else if (n.Name == "HouseRules")
                    {
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            // Names that findRuleByString cannot map come back as UNKNOWN and are
                            // skipped.
                            HouseRules.Rules r = HouseRules.findRuleByString(x.InnerText);
                            if (r != HouseRules.Rules.UNKNOWN && x.Attributes["isActive"] != null && Convert.ToBoolean(x.Attributes["isActive"].Value))
                                HouseRules.activateRule(r);
                        }
                    }
                    else if (n.Name == "ImageMRU")
                    {
                        // At most five image entries are taken; further Filename elements are
                        // ignored.
                        foreach (XmlNode x in n.ChildNodes)
                            if (imageMRU.Length < 5)
                            {
                                Array.Resize<string>(ref imageMRU, imageMRU.Length + 1);
                                imageMRU[imageMRU.Length - 1] = x.InnerText;
                            }
                    }
                    else if (n.Name == "SpecializationMRU")
                    {
                        // Specializations have no limit and are appended in file order without a
                        // duplicate check, unlike addSpecialization.
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            Array.Resize<string>(ref specializationMRU, specializationMRU.Length + 1);
                            specializationMRU[specializationMRU.Length-1] = x.InnerText;
                        }
                    }
                    else if (n.Name == "RemoteServers")
                    {
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            string name = x.Attributes["Name"].Value;
                            string host = "";
                            string pw = "";
                            string user = "";
                            string col = "";
                            // -1 marks a missing Port element, in which case the Server keeps
                            // whatever port its constructor set.
                            int port = -1;
                            foreach (XmlNode z in x.ChildNodes)
                            {
                                if (z.Name == "Host")
                                    host = z.InnerText;
                                else if (z.Name == "Port")
                                    port = Convert.ToInt32(z.InnerText);
                                else if (z.Name == "Username")
                                    user = z.InnerText;
                                else if (z.Name == "Password")
                                    pw = z.InnerText;
                                else if (z.Name == "Color")
                                    col = z.InnerText;
                            }
                            Server s = new Server(name, host, user);
                            s.Password = pw;
                            if(port > -1)
                                s.Port = (uint)port;
                            // An unreadable colour string is swallowed by the empty catch, leaving
                            // the server's colour as constructed.
                            if (col != "")
                            {
                                try
                                {
                                    s.Col = System.Drawing.ColorTranslator.FromHtml(col);
                                }
                                catch
                                {}
                            }
                            // Servers are appended in file order, growing the array by one each
                            // time.
                            Array.Resize<Server>(ref remoteServerMRU, remoteServerMRU.Length + 1);
                            remoteServerMRU[remoteServerMRU.Length - 1] = s;
                        }
                    }
                    else if (n.Name == "BlueprintInformation")
                    {
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            string file = x.Attributes["Filename"].Value;
                            // A Blueprint without a Calibration child is stored with 0, the same
                            // value blueprintGetCalibration returns for unknown files.
                            double calib = 0;
                            foreach (XmlNode y in x.ChildNodes)
                            {
                                if (y.Name == "Calibration")
                                    calib = Convert.ToDouble(y.InnerText, formatter);
                            }
                            // Because entries are set by key, a repeated Filename overwrites the
                            // earlier calibration instead of throwing.
                            blueprintMetaData[file] = calib;
                        }
                    }
                    else if (n.Name == "CharactersMRU")
                    {
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            string file = x.Attributes["Filename"].Value;
                            bool isNSC = false;
                            if (x.Attributes["IsNPC"] != null)
                                isNSC = Convert.ToBoolean(x.Attributes["IsNPC"].Value);
                            // As with blueprints, a repeated Filename keeps the last IsNPC value.
                            characterMRU[file] = isNSC;
                        }
                    }
                    else if (n.Name == "DefaultMarkers")
                    {
                        UseMarkerTemplates = true;
                        foreach (XmlNode x in n.ChildNodes)
                        {
                            string target = x.Attributes["Target"].Value;
                            bool scale = false;
                            if(x.Attributes["SizeDependsOnTarget"] != null)
                                scale = Convert.ToBoolean(x.Attributes["SizeDependsOnTarget"].Value);
                            // The first child is skipped unread, since saveConfig writes a Point
                            // there. The walk then steps over an optional Name, reads an optional
                            // Style, steps over an optional Color and reads an optional Size, so
                            // the elements must appear in exactly this order.
                            XmlNode tmpNode = x.FirstChild.NextSibling;
                            if(tmpNode != null && tmpNode.Name == "Name")
                                tmpNode = tmpNode.NextSibling;
                            // A missing Style falls back to the enum's zero value and a missing
                            // Size to 10, the same defaults that MarkerTemplate uses.
                            ImageViewer.Marker.Style style = 0;
                            if (tmpNode != null && tmpNode.Name == "Style")
                            {
                                style = (ImageViewer.Marker.Style)Enum.Parse(typeof(ImageViewer.Marker.Style), tmpNode.InnerText);
                                tmpNode = tmpNode.NextSibling;
                            }
                            if (tmpNode != null && tmpNode.Name == "Color")
                                tmpNode = tmpNode.NextSibling;
                            int size = 10;
                            if (tmpNode != null && tmpNode.Name == "Size")
                                size = Convert.ToInt32(tmpNode.InnerText);
                            // Each setter creates the template for the target on first use.
                            // Together they overwrite every field of any template already stored
                            // for that target.
                            setMarkerStyleForTarget(target, style);
                            setMarkerSizeForTarget(target, size);
                            setMarkerScalingForTarget(target, scale);
                        }
                    }
                    else if (n.Name == "BaseVolume")
                        BaseVolume = Convert.ToInt32(n.InnerText);
                    else if (n.Name == "AutoShowPresentationWindow")
                        AutoShowPWindow = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "AutoHideSoundPanel")
                        AutoHideSoundPanel = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "ShowPresentationWindowBorders")
                        ShowPWindowBorders = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "PreferBase64ImagesForChars")
                        PreferBase64ImagesForChars = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "SaveMetaInformationForBlueprints")
                        SaveMetaInformationForBlueprints = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "DisplayAlternativeInfoOnCharBox")
                        DisplayAlternativeInfoOnCharBox = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "PreferImperialUnitsOverMetric")
                        PreferImperialUnitsOverMetric = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "UpdateVisibilityWithPortalChange")
                        UpdateVisibilityOnPortalChange = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "ScaleMarkersWithMap")
                        ScaleMarkersWithMap = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "SkipFirstPageOnNpcGenerator")
                        SkipFirstPageOnNpcGenerator = Convert.ToBoolean(n.InnerText);
                    else if (n.Name == "IgnoreUpdate")
                        ignoreVersion = n.InnerText;
                }
			} 
            catch(System.Xml.Schema.XmlSchemaValidationException ex)
            {
                // Shown when the file fails schema validation. All values stay at their defaults
                // because validation happens before any reading.
                MessageBox.Show(Squad_Manager.UI.Messages.AnErrorOccuredWhileCheckingTheConfiguration + ex.Message + Squad_Manager.UI.Messages.ThisUsuallyIndicatesAnOutdatedFile, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
            catch (Exception ex)
            {
                // Any other failure, such as a missing file, a missing attribute or a malformed
                // number, stops loading at that point and keeps the values read so far.
                MessageBox.Show(Squad_Manager.UI.Messages.AGeneralErrorOccuredWhileLoadingTheConfiguration + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region ImageMRU

        /// <summary>
        /// Number of stored image entries: at most five after loading, but with no limit after
        /// setImageMRU.
        /// </summary>
        public static int getNbOfImageMRUs() { return imageMRU.Length; }
        /// <summary>
        /// Returns an empty string for any index outside 0..length-1 instead of throwing.
        /// </summary>
        public static string getImageMRU(int idx)
        {
            if (idx < 0 || idx >= imageMRU.Length)
                return "";
            return imageMRU[idx];
        }
        /// <summary>
        /// Stores the given array reference itself, so later changes the caller makes to that array
        /// show up here and in saveConfig.
        /// </summary>
        public static void setImageMRU(string[] mru)
        {
            imageMRU = mru;
        }
        #endregion
        #region Specialization
        /// <summary>
        /// Builds a new collection on each call, so a collection already handed out does not see
        /// later additions.
        /// </summary>
        public static AutoCompleteStringCollection getSpecializationMRU()
        {
            AutoCompleteStringCollection c = new AutoCompleteStringCollection();
            c.AddRange(specializationMRU);
            return c;
        }
        /// <summary>
        /// Appends spec only if no stored entry is exactly equal (case-sensitive), which keeps
        /// duplicates out through this path. Each addition resizes the array.
        /// </summary>
        public static void addSpecialization(string spec)
        {
            bool found = false;
            foreach (string s in specializationMRU)
            {
                if (s == spec)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Array.Resize<string>(ref specializationMRU, specializationMRU.Length + 1);
                specializationMRU[specializationMRU.Length - 1] = spec;
            }
        }
        #endregion

        #region DefaultDirectories
        /// <summary>
        /// Returns the full path of the requested default directory
        /// </summary>
        public static string getDefaultDirectory(DefaultDirectory dir)
        {
            // The enum value is used as the index, so a value outside the enum throws
            // IndexOutOfRangeException.
            return defaultDirectories[(int)dir];
        }
        public static void changeDefaultDirectory(DefaultDirectory dir, string newPath)
        {
            // Changes only memory; the new path reaches the file on the next saveConfig.
            defaultDirectories[(int)dir] = newPath;
        }
        #endregion

        #region Calibration-Data
        /// <summary>
        /// Matches the filename string exactly as it was stored, case-sensitively.
        /// </summary>
        public static bool blueprintHasMetadata(string filename)
        {
            return blueprintMetaData.ContainsKey(filename);
        }
        public static double blueprintGetCalibration(string filename)
        {
            // Unknown files report 0, so callers cannot tell a stored 0 from missing data without
            // calling blueprintHasMetadata.
            return !blueprintHasMetadata(filename) ? 0 : blueprintMetaData[filename];
        }
        public static void blueprintSetCalibration(string filename, double calib)
        {
            // Adds or overwrites the entry, which reaches disk when saveConfig writes the
            // BlueprintInformation section.
            blueprintMetaData[filename] = calib;
        }
        #endregion

        #region Characters
        /// <summary>
        /// A file counts as known when it is a key in characterMRU, regardless of its NPC flag.
        /// </summary>
        public static bool characterIsKnown(string charFilename)
        {
            return characterMRU.ContainsKey(charFilename);
        }
        public static bool characterIsNPC(string charFilename)
        {
            // Unknown files count as non-NPC.
            return characterMRU.ContainsKey(charFilename) && characterMRU[charFilename];
        }
        public static void characterAddToMRU(string charFilename, bool isNSC)
        {
            // Adds the file, or overwrites its NPC flag when it is already listed.
            characterMRU[charFilename] = isNSC;
        }
        public static void characterRemoveFromMRU(string charFilename)
        {
            // Removing a file that is not listed does nothing.
            characterMRU.Remove(charFilename);
        }
        /// <summary>
        /// Returns a new array of the filenames in the dictionary's enumeration order; changing the
        /// array does not affect the stored list.
        /// </summary>
        public static string[] characterGetAllKnownFiles()
        {
            string[] files = new string[characterMRU.Count];
            characterMRU.Keys.CopyTo(files,0);
            return files;
        }
        #endregion

        #region Rulebooks
        public static bool isRulebookActive(Rulebook r)
        {
            // The core book is always reported as active; other books are active only when a true
            // value is stored for them.
            return r == Rulebook.Shadowrun4 ? true : (activeRulebooks.ContainsKey(r) && activeRulebooks[r]);
        }
        public static void setRulebookActive(Rulebook r, bool value)
        {
            // Both values are ignored so that they never enter activeRulebooks, which keeps
            // someRulebooksActive and saveConfig limited to the optional books.
            if (r == Rulebook.Shadowrun4 || r == Rulebook.UNKNOWN)
                return;
            activeRulebooks[r] = value;
        }
        public static void activateRulebook(Rulebook r)
        {
            setRulebookActive(r, true);
        }
        public static void deactivateRulebook(Rulebook r)
        {
            setRulebookActive(r, false);
        }
        /// <summary>
        /// Returns true as soon as one stored value is true. An empty dictionary or only false
        /// values give false, and saveConfig then omits the Rulebooks element.
        /// </summary>
        public static bool someRulebooksActive()
        {
            bool b = false;
            foreach (bool v in activeRulebooks.Values)
            {
                if (v)
                {
                    b = true;
                    break;
                }
            }
            return b;
        }
        #endregion

        #region GeneralProperties
        /// <summary>
        /// Default volume, used when the file has no BaseVolume. Values are stored as given, with
        /// no range check.
        /// </summary>
        private static int baseVolume = 50;
        /// <summary>
        /// Every flag starts false, which is also what a missing element in the file means, because
        /// saveConfig writes only true flags.
        /// </summary>
        private static bool gen_autoShowPWindow = false;
        private static bool gen_autohideSoundPanel = false;
        private static bool gen_showPWindowBorders = false;
        private static bool gen_preferBase64ImagesForChars = false;
        private static bool gen_saveMetaInformationForBlueprints = false;
        private static bool gen_displayAlternativeInfoOnCharBox = false;
        private static bool gen_preferImperialUnitsOverMetric = false;
        private static bool gen_updateVisibilityOnPortalChange = false;
        private static bool npc_skipFirstPageOnGenerator = false;
        private static bool mar_scaleMarkers = false;
        private static bool mar_useMarkerTemplates = false;
        public static int BaseVolume
        {
            get { return baseVolume; }
            set { baseVolume = value; }
        }
        public static bool AutoShowPWindow
        {
            get { return gen_autoShowPWindow; }
            set { gen_autoShowPWindow = value; }
        }
        /// <summary>
        /// Every assignment raises OnAutoHideSoundPanelChanged, including the one made while
        /// loadConfig reads the file.
        /// </summary>
        public static bool AutoHideSoundPanel
        {
            get { return gen_autohideSoundPanel; }
            set
            {
                gen_autohideSoundPanel = value;
                if (OnAutoHideSoundPanelChanged != null)
                    OnAutoHideSoundPanelChanged(null, null);
            }
        }
        /// <summary>
        /// Works the same way for the window borders: loading a true value from the file also
        /// raises the event.
        /// </summary>
        public static bool ShowPWindowBorders
        {
            get { return gen_showPWindowBorders; }
            set
            {
                gen_showPWindowBorders = value;
                if (OnShowBordersChanged != null)
                    OnShowBordersChanged(null, null);
            }
        }
        public static bool PreferBase64ImagesForChars
        {
            get { return gen_preferBase64ImagesForChars; }
            set { gen_preferBase64ImagesForChars = value; }
        }
        public static bool SaveMetaInformationForBlueprints
        {
            get { return gen_saveMetaInformationForBlueprints; }
            set { gen_saveMetaInformationForBlueprints = value; }
        }
        public static bool DisplayAlternativeInfoOnCharBox
        {
            get { return gen_displayAlternativeInfoOnCharBox; }
            set { gen_displayAlternativeInfoOnCharBox = value; }
        }
        public static bool PreferImperialUnitsOverMetric
        {
            get { return gen_preferImperialUnitsOverMetric; }
            set { gen_preferImperialUnitsOverMetric = value; }
        }
        public static bool UpdateVisibilityOnPortalChange
        {
            get { return gen_updateVisibilityOnPortalChange; }
            set { gen_updateVisibilityOnPortalChange = value; }
        }
        public static bool SkipFirstPageOnNpcGenerator
        {
            get { return npc_skipFirstPageOnGenerator; }
            set { npc_skipFirstPageOnGenerator = value; }
        }
        /// <summary>
        /// Compares before storing, so assigning the current value raises no event.
        /// </summary>
        public static bool ScaleMarkersWithMap
        {
            get { return mar_scaleMarkers; }
            set
            {
                if(mar_scaleMarkers != value)
                {
                    mar_scaleMarkers = value;
                    if (OnScaleMarkersChanged != null)
                        OnScaleMarkersChanged(null, null);
                }
            }
        }
        #endregion

        #region Marker
        /// <summary>
        /// Per-target marker settings. A new instance has style 0, size 10 and no scaling, which
        /// matches what the getters return for unknown targets.
        /// </summary>
        private class MarkerTemplate
        {
            public ImageViewer.Marker.Style style;
            public int size = 10;
            public bool scaleWithTarget;
        }
        /// <summary>
        /// Only decides whether saveConfig writes the templates; the getters below read
        /// markerTemplates regardless of this flag.
        /// </summary>
        public static bool UseMarkerTemplates
        {
            get
            {
                return mar_useMarkerTemplates;
            }
            set
            {
                mar_useMarkerTemplates = value;
            }
        }
        public static bool markerTemplateExists(string target)
        {
            return markerTemplates.ContainsKey(target);
        }
        public static ImageViewer.Marker.Style getMarkerStyleForTarget(string target)
        {
            // Unknown targets get style 0, the enum's zero value.
            return markerTemplates.ContainsKey(target) ? markerTemplates[target].style : 0;
        }
        public static int getMarkerSizeForTarget(string target)
        {
            // 10 is the same default MarkerTemplate uses, so a missing template and a freshly
            // created one report the same size.
            return markerTemplates.ContainsKey(target) ? markerTemplates[target].size : 10;
        }
        public static bool scaleMarkerSizeForTarget(string target)
        {
            return markerTemplates.ContainsKey(target) ? markerTemplates[target].scaleWithTarget : false;
        }
        /// <summary>
        /// Creates the template on first use. The size and scaling setters do the same, so the
        /// three may be called in any order.
        /// </summary>
        public static void setMarkerStyleForTarget(string target, ImageViewer.Marker.Style style)
        {
            if(!markerTemplates.ContainsKey(target))
                markerTemplates[target] = new MarkerTemplate();
            markerTemplates[target].style = style;
        }
        public static void setMarkerSizeForTarget(string target, int size)
        {
            if (!markerTemplates.ContainsKey(target))
                markerTemplates[target] = new MarkerTemplate();
            markerTemplates[target].size = size;
        }
        public static void setMarkerScalingForTarget(string target, bool scaleWithTarget)
        {
            if (!markerTemplates.ContainsKey(target))
                markerTemplates[target] = new MarkerTemplate();
            markerTemplates[target].scaleWithTarget = scaleWithTarget;
        }
        #endregion        
        #region Files
        /// <summary>
        /// Invariant culture set by initialize, used only for blueprint calibrations.
        /// </summary>
        static IFormatProvider formatter;
        /// <summary>
        /// Set by initialize to the AppData copy, or to the template in the program folder when the
        /// options are read-only.
        /// </summary>
        static string fullFilename;

        //general config
        static string[] imageMRU = null;
        static string[] specializationMRU = null;
        /// <summary>
        /// Unlike the other arrays it has no initializer here; initialize gives it an empty array.
        /// </summary>
        static Server[] remoteServerMRU;
        static string[] defaultDirectories = null;

        //char info
        private static Dictionary<string, bool> characterMRU = null;

        //blueprint info
        private static Dictionary<string, double> blueprintMetaData = null;

        //Rulebook info
        private static Dictionary<Rulebook, bool> activeRulebooks = null;

        //MarkerInfo
        private static Dictionary<string, MarkerTemplate> markerTemplates = null;

        //Version
        private static string ignoreVersion = null;
        /// <summary>
        /// Null until it is set or loaded; saveConfig writes it only when it holds text that is not
        /// all whitespace.
        /// </summary>
        public static string VersionToIgnore
        {
            get
            {
                return ignoreVersion;
            }
            set
            {
                ignoreVersion = value;
            }
        }

        #endregion
    }
}
