/*
 * Holds the program's settings as static state and persists them to one XML file. saveConfig walks
 * every setting and writes it under SRSquadManager/Options in a fixed namespace. loadConfig
 * validates the file against a schema and then copies each recognised child element back into the
 * same static fields. The accessor methods and properties between those two calls read and change
 * that shared state in memory. Two of the properties also raise change events, so UI code can
 * react both to user edits and to values applied during loading.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Squad_Manager
{
    /// <summary>
    /// Used only through static members; the private constructor below keeps instances from being
    /// created.
    /// </summary>
    class Options
    {
        /// <summary>
        /// Each member's integer value is the index of its path in defaultDirectories, and
        /// saveConfig turns an index back into a member name for the Type attribute. The order of
        /// members therefore fixes the array layout.
        /// </summary>
        public enum DefaultDirectory { CHARACTERS, CHARACTER_IMAGES, BLUEPRINTS, SOUNDS }

        private static bool @readonly = false, initialized = false;

        /// <summary>
        /// Boolean options are written to the file only when true. When an element is absent on
        /// load, the field keeps its current value.
        /// </summary>
        private static bool gen_autoShowPWindow = false, gen_autohideSoundPanel = false, gen_showPWindowBorders = false;
        private static bool gen_preferBase64ImagesForChars = false;
        private static bool gen_saveMetaInformationForBlueprints = false;
        private static int baseVolume = 50;
        /// <summary>
        /// loadConfig and saveConfig read .Length on these arrays, so both arrays must be non-null
        /// before either method runs. loadConfig grows them one slot at a time with Array.Resize.
        /// </summary>
        private static string[] imageMRU = null, specializationMRU = null;
        private static Server[] remoteServerMRU = null;
        private static string[] defaultDirectories = null;
        /// <summary>
        /// A true value marks the file as an NPC. The file stores this as IsNPC="true", and the
        /// attribute is omitted when false.
        /// </summary>
        private static Dictionary<string, bool> characterMRU = null; /* <filename, isNSC> */
        /// <summary>
        /// Maps a blueprint filename to its calibration value, which is written with three
        /// decimals.
        /// </summary>
        private static Dictionary<string, double> blueprintMetaData = null;
        
        /// <summary>
        /// Raised with null sender and null arguments whenever the ShowPWindowBorders setter runs,
        /// even when the value is unchanged.
        /// </summary>
        static public event EventHandler OnShowBordersChanged;
        /// <summary>
        /// Raised with null sender and null arguments whenever the AutoHideSoundPanel setter runs,
        /// including when loadConfig applies a stored value.
        /// </summary>
        static public event EventHandler OnAutoHideSoundPanelChanged;

        /// <summary>
        /// Calibrations are formatted and parsed with this same provider, so the text written by
        /// saveConfig reads back to the same number.
        /// </summary>
        static private IFormatProvider formatter;
        static string fullFilename;

        private Options()
        {
        }

        /// <summary>
        /// Stores the current configuration in its file
        /// </summary>
        static public void saveConfig() 
        {
            // A read-only configuration is never written back to disk.
            if (@readonly != false)
                return;

            try
            {
                string NAMESPACENAME = "http://www.rpg-tools.example/sr/squad_manager";
                XmlTextWriter writer = new XmlTextWriter(fullFilename, Encoding.UTF8);

                // Write the Document
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 1;
                writer.IndentChar = '\t';
                // The true argument marks the document as standalone in the XML declaration.
                writer.WriteStartDocument(true);
                writer.WriteStartElement("", "SRSquadManager", NAMESPACENAME);
                writer.WriteStartElement("", "Options", NAMESPACENAME);
                
                {
                    DateTime now = DateTime.Now;
                    // A comment with the export time and the application name and version, written
                    // for human readers only. loadConfig does not use it.
                    writer.WriteComment(string.Format("Exportiert am {0} durch {1} v{2}", now, Application.ProductName, Application.ProductVersion));
                }

                writer.WriteStartElement("", "Directories", NAMESPACENAME);
                // Index c is cast to DefaultDirectory to name the Type attribute. For example,
                // index 2 is written as Type="BLUEPRINTS" and is read back into slot 2.
                for (int c = 0; c < defaultDirectories.Length; c++)
                {
                    writer.WriteStartElement("", "Dir", NAMESPACENAME);
                    writer.WriteAttributeString("Type", Enum.GetName(typeof(DefaultDirectory), (DefaultDirectory)c));
                    writer.WriteString(defaultDirectories[c]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                // The HouseRules block is written only when at least one rule is active. When it
                // is written, it lists every rule except UNKNOWN, each marked active or inactive.
                if (HouseRules.someHouseRulesActive())
                {
                    writer.WriteStartElement("", "HouseRules", NAMESPACENAME);
                    foreach (HouseRules.Rules rule in Enum.GetValues(typeof(HouseRules.Rules)))
                    {
                        if (rule == HouseRules.Rules.UNKNOWN)
                            continue;
                        writer.WriteStartElement("", "Rule", NAMESPACENAME);
                        // bool.ToString gives "True" or "False", which is lowered to "true" or
                        // "false" here.
                        writer.WriteAttributeString("isActive", HouseRules.isInEffect(rule).ToString().ToLower());
                        writer.WriteString(Enum.GetName(typeof(HouseRules.Rules), rule));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                // Empty MRU lists produce no element at all, and loadConfig then leaves the
                // matching array unchanged.
                if (imageMRU.Length > 0)
                {
                    writer.WriteStartElement("", "ImageMRU", NAMESPACENAME);
                    foreach (string str in imageMRU)
                    {
                        writer.WriteElementString("Filename", NAMESPACENAME, str);
                    }
                    writer.WriteEndElement();
                }

                if (specializationMRU.Length > 0)
                {
                    writer.WriteStartElement("", "SpecializationMRU", NAMESPACENAME);
                    foreach (string str in specializationMRU)
                    {
                        writer.WriteElementString("Specialization", NAMESPACENAME, str);
                    }
                    writer.WriteEndElement();
                }

                if (remoteServerMRU.Length > 0)
                {
                    writer.WriteStartElement("", "RemoteServers", NAMESPACENAME);
                    foreach (Server srv in remoteServerMRU)
                    {
                        writer.WriteStartElement("", "Server", NAMESPACENAME);
                        writer.WriteAttributeString("Name", srv.Name);
                        writer.WriteElementString("Host", NAMESPACENAME, srv.Host);
                        writer.WriteElementString("Username", NAMESPACENAME, srv.Username);
                        // The port is stored only when it differs from 23000. On load, a missing
                        // Port leaves whatever port the Server constructor assigns.
                        if (srv.Port != 23000u)
                            writer.WriteElementString("Port", NAMESPACENAME, "" + srv.Port);
                        if (!String.IsNullOrEmpty(srv.Password))
                            writer.WriteElementString("Password", NAMESPACENAME, srv.Password);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                if (blueprintMetaData.Count > 0)
                {
                    writer.WriteStartElement("", "BlueprintInformation", NAMESPACENAME);
                    foreach (string filename in blueprintMetaData.Keys)
                    {
                        writer.WriteStartElement("", "Blueprint", NAMESPACENAME);
                        writer.WriteAttributeString("Filename", filename);
                        {
                            double calib = blueprintMetaData[filename];
                            // "F3" rounds to three decimals, so 1.23456 is stored as "1.235" and
                            // loads back as 1.235.
                            writer.WriteElementString("Calibration", NAMESPACENAME, calib.ToString("F3", formatter));
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement(); // </BlueprintInformation>
                }

                if (characterMRU.Count > 0)
                {
                    writer.WriteStartElement("", "CharactersMRU", NAMESPACENAME);
                    foreach (string charFilename in characterMRU.Keys)
                    {
                        writer.WriteStartElement("", "Character", NAMESPACENAME);
                        writer.WriteAttributeString("Filename", charFilename);
                        // Only NPC entries get the attribute, because loadConfig treats a missing
                        // IsNPC as false.
                        if (characterMRU[charFilename])
                            writer.WriteAttributeString("IsNPC", "true");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                // BaseVolume is the one setting that is always written, whatever its value.
                writer.WriteElementString("BaseVolume", NAMESPACENAME, "" + baseVolume);

                if (gen_autoShowPWindow)
                    writer.WriteElementString("AutoShowPresentationWindow", NAMESPACENAME, "true");
                if (gen_autohideSoundPanel)
                    writer.WriteElementString("AutoHideSoundPanel", NAMESPACENAME, "true");
                if (gen_showPWindowBorders)
                    writer.WriteElementString("ShowPresentationWindowBorders", NAMESPACENAME, "true");
                if (gen_preferBase64ImagesForChars)
                    writer.WriteElementString("PreferBase64ImagesForChars", NAMESPACENAME, "true");
                if (gen_saveMetaInformationForBlueprints)
                    writer.WriteElementString("SaveMetaInformationForBlueprints", NAMESPACENAME, "true");

                writer.WriteEndDocument();
                writer.Close();
            }
            catch (Exception ex)
            {
                // Any failure while writing ends up here. The user sees the exception message and
                // the method returns normally.
                MessageBox.Show("Beim Speichern der Konfiguration ist folgender allgemeiner Fehler aufgetreten:\n"
                                + ex.Message, Application.ProductName
                                ,MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the file at fullFilename and merges its values into the static state. List
        /// settings are appended to the existing arrays and dictionaries rather than replacing
        /// them. Validation or parse errors are reported in a message box, and values already
        /// applied before the error stay applied.
        /// </summary>
        static private void loadConfig()
        {
            try
            {
                XmlDocument config = new XmlDocument();
                // With no resolver, loading does not fetch external resources such as DTDs or
                // entities that the file refers to.
                config.XmlResolver = null;
                config.Load(fullFilename);

                config.Schemas.Add(null, Form1.getRootDir() + "SquadManagerSchema.xsd");
                // With a null handler, Validate throws XmlSchemaValidationException on the first
                // schema error, and the first catch below reports it.
                config.Validate(null);

                XmlNodeList items = config.GetElementsByTagName("SRSquadManager");

                XmlNode rootNode = null;
                // Only the first SRSquadManager element is searched, and only its direct children
                // are checked for Options.
                foreach (XmlNode node in items[0].ChildNodes)
                {
                    if (node.Name == "Options")
                    {
                        rootNode = node;
                        break;
                    }
                }

                if (rootNode == null)
                    throw new Exception("Keine Daten in der Konfigurationsdatei gefunden!");

                foreach (XmlNode settingsSubnode in rootNode.ChildNodes)
                {
                    if (settingsSubnode.Name == "Directories")
                    {
                        foreach (XmlNode defDirNode in settingsSubnode.ChildNodes)
                        {
                            string type = defDirNode.Attributes["Type"].Value;
                            // Enum.IsDefined with a string is case-sensitive, so only exact member
                            // names pass the check. Unknown Type values are skipped silently.
                            if (Enum.IsDefined(typeof(DefaultDirectory), type))
                            {
                                DefaultDirectory realType = (DefaultDirectory)Enum.Parse(typeof(DefaultDirectory), type, true);
                                defaultDirectories[(int)realType] = defDirNode.InnerText;
                            }
                        }
                    }
                    else if (settingsSubnode.Name == "HouseRules")
                    {
                        foreach (XmlNode ruleNode in settingsSubnode.ChildNodes)
                        {
                            HouseRules.Rules rule = HouseRules.findRuleByString(ruleNode.InnerText);
                            // A rule is activated only when its name is known and isActive parses
                            // as true. Entries marked inactive call nothing, so a rule that is
                            // already active stays active.
                            if (   rule != HouseRules.Rules.UNKNOWN
                                && ruleNode.Attributes["isActive"] != null && Convert.ToBoolean(ruleNode.Attributes["isActive"].Value))
                            {
                                HouseRules.activateRule(rule);
                            }
                        }
                    }
                    else if (settingsSubnode.Name == "ImageMRU")
                    {
                        foreach (XmlNode imageNode in settingsSubnode.ChildNodes)
                        {
                            // The image list is capped at five entries in total, counting any
                            // already present. For example, if the array starts empty and the file
                            // has seven Filename entries, the first five are kept.
                            if (imageMRU.Length < 5)
                            {
                                Array.Resize(ref imageMRU, imageMRU.Length + 1);
                                imageMRU[imageMRU.Length - 1] = imageNode.InnerText;
                            }
                        }
                    }
                    else if (settingsSubnode.Name == "SpecializationMRU")
                    {
                        // Unlike the image list, specializations are appended without any cap and
                        // without a duplicate check.
                        foreach (XmlNode specNode in settingsSubnode.ChildNodes)
                        {
                            Array.Resize(ref specializationMRU, specializationMRU.Length + 1);
                            specializationMRU[specializationMRU.Length - 1] = specNode.InnerText;
                        }
                    }
                    else if (settingsSubnode.Name == "RemoteServers")
                    {
                        foreach (XmlNode serverNode in settingsSubnode.ChildNodes)
                        {
                            string name = serverNode.Attributes["Name"].Value, host = "", password = "", user = "";
                            // -1 marks "no Port element seen", so the constructor's port is kept
                            // unless the file supplies one.
                            int tmp_port = -1;
                            foreach (XmlNode serverDetail in serverNode.ChildNodes)
                            {
                                if (serverDetail.Name == "Host")
                                    host = serverDetail.InnerText;
                                else if (serverDetail.Name == "Port")
                                    tmp_port = Convert.ToInt32(serverDetail.InnerText);
                                else if (serverDetail.Name == "Username")
                                    user = serverDetail.InnerText;
                                else if (serverDetail.Name == "Password")
                                    password = serverDetail.InnerText;
                            }

                            Server server = new Server(name, host, user);
                            server.Password = password;
                            // A Port element equal to -1 cannot be told apart from a missing one,
                            // so the constructor's port is kept in that case too.
                            if (tmp_port > -1)
                                server.Port = (uint)tmp_port;

                            Array.Resize(ref remoteServerMRU, remoteServerMRU.Length + 1);
                            remoteServerMRU[remoteServerMRU.Length - 1] = server;
                        }
                    }
                    else if (settingsSubnode.Name == "BlueprintInformation")
                    {
                        foreach (XmlNode blueprintNode in settingsSubnode.ChildNodes)
                        {
                            string filename = blueprintNode.Attributes["Filename"].Value;
                            // A Blueprint element with no Calibration child is stored with
                            // calibration 0.
                            double calib = 0d;
                            foreach (XmlNode childNode in blueprintNode.ChildNodes)
                            {
                                if (childNode.Name == "Calibration")
                                    calib = Convert.ToDouble(childNode.InnerText, formatter);
                            }
                            // The indexer overwrites, so when a filename appears twice the later
                            // entry wins. The same applies to characters below.
                            blueprintMetaData[filename] = calib;
                        }
                    }
                    else if (settingsSubnode.Name == "CharactersMRU")
                    {
                        foreach (XmlNode characterNode in settingsSubnode.ChildNodes)
                        {
                            string charFilename = characterNode.Attributes["Filename"].Value;
                            bool isNSC = false;
                            if (characterNode.Attributes["IsNPC"] != null)
                                isNSC = Convert.ToBoolean(characterNode.Attributes["IsNPC"].Value);
                            characterMRU[charFilename] = isNSC;
                        }
                    }
                    else if (settingsSubnode.Name == "BaseVolume")
                    {
                        // Convert.ToInt32 throws on non-numeric text, and the general catch below
                        // reports the error.
                        baseVolume = Convert.ToInt32(settingsSubnode.InnerText); /* 0 - 100 */
                    }
                    else if (settingsSubnode.Name == "AutoShowPresentationWindow")
                    {
                        bool flag = Convert.ToBoolean(settingsSubnode.InnerText);
                        gen_autoShowPWindow = flag;
                    }
                    else if (settingsSubnode.Name == "AutoHideSoundPanel")
                    {
                        // These two flags are set through their properties so that the change
                        // events fire. The other flags are written straight to their fields and
                        // raise no event.
                        AutoHideSoundPanel = Convert.ToBoolean(settingsSubnode.InnerText);
                    }
                    else if (settingsSubnode.Name == "ShowPresentationWindowBorders")
                    {
                        ShowPWindowBorders = Convert.ToBoolean(settingsSubnode.InnerText);
                    }
                    else if (settingsSubnode.Name == "PreferBase64ImagesForChars")
                    {
                        bool flag = Convert.ToBoolean(settingsSubnode.InnerText);
                        gen_preferBase64ImagesForChars = flag;
                    }
                    else if (settingsSubnode.Name == "SaveMetaInformationForBlueprints")
                    {
                        bool flag = Convert.ToBoolean(settingsSubnode.InnerText);
                        gen_saveMetaInformationForBlueprints = flag;
                    }
                }
            }
            catch (System.Xml.Schema.XmlSchemaValidationException ex)
            {
                MessageBox.Show("Beim Überprüfen der Konfiguration ist folgender Fehler aufgetreten:\n"
                    + ex.Message + "\n\nDas deutet üblicherweise auf eine defekte oder veraltete Datei hin.", Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Beim Laden der Konfiguration ist folgender, allgemeiner Fehler aufgetreten:\n"
                    + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Zeugs für MRUs und Konfiguration
        static public int getNbOfImageMRUs()
        {
            return imageMRU.Length;
        }

        static public string getImageMRU(int idx)
        {
            // An out-of-range index returns an empty string rather than throwing.
            if (idx < 0 || idx >= imageMRU.Length)
                return "";
            return imageMRU[idx];
        }

        /// <summary>
        /// Stores the caller's array reference, so later changes the caller makes to that array
        /// show up here and get saved.
        /// </summary>
        static public void setImageMRU(string[] mru)
        {
            imageMRU = mru;
        }

        /// <summary>
        /// Builds a new collection on every call, for example for a TextBox
        /// AutoCompleteCustomSource. Adding to the returned collection does not change the stored
        /// list.
        /// </summary>
        static public AutoCompleteStringCollection getSpecializationMRU()
        {
            AutoCompleteStringCollection coll = new AutoCompleteStringCollection();
            coll.AddRange(specializationMRU);
            return coll;
        }

        /// <summary>
        /// Appends spec only if no exact, case-sensitive match is already stored. There is no size
        /// limit.
        /// </summary>
        static public void addSpecialization(string spec)
        {
            bool inMRU = false;
            foreach (string specMRU in specializationMRU)
            {
                if (specMRU == spec)
                {
                    inMRU = true;
                    break;
                }
            }
            if (inMRU == false)
            {
                Array.Resize(ref specializationMRU, specializationMRU.Length + 1);
                specializationMRU[specializationMRU.Length - 1] = spec;
            }
        }

        static public string getDefaultDirectory(DefaultDirectory dir)
        {
            // Indexes the array by the enum's integer value, so the array needs one slot per
            // DefaultDirectory member.
            return defaultDirectories[(int)dir];
        }

        static public void changeDefaultDirectory(DefaultDirectory dir, string newPath)
        {
            defaultDirectories[(int)dir] = newPath;
        }
        #endregion

        #region blueprintdata
        static public bool blueprintHasMetadata(string filename)
        {
            return blueprintMetaData.ContainsKey(filename);
        }

        /// <summary>
        /// Returns 0 for unknown files, which is the same value as a blueprint loaded without a
        /// Calibration element. Use blueprintHasMetadata to tell the two cases apart.
        /// </summary>
        static public double blueprintGetCalibration(string filename)
        {
            if (!blueprintMetaData.ContainsKey(filename))
                return 0d;
            return blueprintMetaData[filename];
        }

        /// <summary>
        /// Adds a new entry or overwrites the existing calibration for filename.
        /// </summary>
        static public void blueprintSetCalibration(string filename, double calib)
        {
            blueprintMetaData[filename] = calib;
        }
        #endregion

        #region charactermru
        static public bool characterIsKnown(string charFilename)
        {
            return characterMRU.ContainsKey(charFilename);
        }

        /// <summary>
        /// Unknown files are reported as not being NPCs.
        /// </summary>
        static public bool characterIsNSC(string charFilename)
        {
            if (characterMRU.ContainsKey(charFilename))
                return characterMRU[charFilename];
            return false;
        }

        /// <summary>
        /// Adds the file, or updates its NPC flag if the file is already listed.
        /// </summary>
        static public void characterAddToMRU(string charFilename, bool isNSC)
        {
            characterMRU[charFilename] = isNSC;
        }

        /// <summary>
        /// Copies the keys into a new array in the dictionary's enumeration order, so callers can
        /// modify the result without affecting the stored list.
        /// </summary>
        static public string[] characterGetAllKnownFiles()
        {
            string[] tmp = null;
            tmp = new string[characterMRU.Count];
            characterMRU.Keys.CopyTo(tmp, 0);
            return tmp;
        }
        #endregion


        /// <summary>
        /// Neither this setter nor loadConfig checks the range. The value is stored exactly as
        /// given.
        /// </summary>
        static public int BaseVolume
        {
            get { return baseVolume; }
            set { baseVolume = value; }
        }

        static public bool AutoShowPWindow
        {
            get { return gen_autoShowPWindow; }
            set { gen_autoShowPWindow = value; }
        }

        static public bool AutoHideSoundPanel
        {
            get { return gen_autohideSoundPanel; }
            // The field is updated before the event fires, so handlers that read
            // AutoHideSoundPanel see the new value.
            set {
                gen_autohideSoundPanel = value;
                if (OnAutoHideSoundPanelChanged != null)
                    OnAutoHideSoundPanelChanged(null, null);
            }
        }

        static public bool ShowPWindowBorders
        {
            get { return gen_showPWindowBorders; }
            // The field is assigned first so that handlers reading ShowPWindowBorders observe the
            // new value.
            set
            {
                gen_showPWindowBorders = value;
                if (OnShowBordersChanged != null)
                    OnShowBordersChanged(null, null);
            }
        }

        static public bool PreferBase64ImagesForChars
        {
            get { return gen_preferBase64ImagesForChars; }
            set { gen_preferBase64ImagesForChars = value; }
        }

        static public bool SaveMetaInformationForBlueprints
        {
            get { return gen_saveMetaInformationForBlueprints; }
            set { gen_saveMetaInformationForBlueprints = value; }
        }
    }
}
