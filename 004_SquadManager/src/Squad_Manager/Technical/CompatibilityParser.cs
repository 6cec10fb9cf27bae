/*
 * Builds or updates a Character from an XML document by looking up elements anywhere in it by tag
 * name and turning them into the program's character, attribute, skill, armor, weapon and commlink
 * objects. The public tryToFindCharacter drives the whole import: it reads the simple fields
 * first, then passes each Attribute, Skill, Armor and Weapon element to a private helper, and at
 * the end derives initiative, applies damage and asks CharManager whether the result is valid. The
 * only shared state is the document handed to the constructor. A failure inside a skill, armor,
 * weapon or commlink entry only skips that entry, while other parse errors end the import with
 * false.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Squad_Manager.Actors;
using System.Xml.XPath;
using System.Drawing;
using Squad_Manager.Equipment;
using System.Globalization;
using Squad_Manager.UI;
using Attribute = Squad_Manager.Actors.Attribute;

namespace Squad_Manager.Technical
{
    /// <summary>
    /// Holds one parsed XML document and maps its elements onto a Character; nothing is read until
    /// tryToFindCharacter is called.
    /// </summary>
    public class CompatibilityParser
    {
        /// <summary>
        /// Only stores the document; it is not checked or read here, so a null document only fails
        /// later, inside the import's outer catch.
        /// </summary>
        public CompatibilityParser(XmlDocument dom)
        {
            _dom = dom;
        }

        /// <summary>
        /// Fills c from the document and returns true only if a Character element exists, no
        /// uncaught parse error occurs and CharManager.charIsValid accepts the result. Because c is
        /// passed by ref and edited in place, a false result can still leave c partly changed, or
        /// newly created if it was null. Each GetElementsByTagName call searches the whole document
        /// in document order, so taking nodeList[0] means the first matching element anywhere, not
        /// only a direct child of Character.
        /// </summary>
        public bool tryToFindCharacter(ref Character c)
        {
            // Damage values read from the file are kept here and stay 0 when their elements are
            // absent; they are only applied through setDamage at the very end, after attributes
            // and initiative have been set.
            int wc = 0, sdc = 0, odc = 0;

            try
            {
                XmlNodeList nodeList = null;
                string result = "";
                float e;
                // Culture used for the first Essence parse; the second attempt falls back to the
                // current culture.
                System.IFormatProvider cult = new System.Globalization.CultureInfo("");
                Attribute ini;

                // there is only one character definition per file!
                nodeList = _dom.GetElementsByTagName("Character");

                // Without a Character element the document is not treated as a character file and
                // nothing in c is touched.
                if (nodeList.Count == 0)
                {
                    return false;
                }

                // did the character prune everything? Better fix it first
                if (c == null)
                {
                    // A null c is replaced by a default character, so every later setter has an
                    // object to work on and the caller receives it through the ref parameter.
                    c = new Character("Charakter", Character.Race.NORM,
                        new Attribute(6, 1, 1, Attribute.Type.BOD), new Attribute(6, 1, 1, Attribute.Type.AGI),
                        new Attribute(6, 1, 1, Attribute.Type.REA), new Attribute(6, 1, 1, Attribute.Type.STR),
                        new Attribute(6, 1, 1, Attribute.Type.CHA), new Attribute(6, 1, 1, Attribute.Type.INT),
                        new Attribute(6, 1, 1, Attribute.Type.LOG), new Attribute(6, 1, 1, Attribute.Type.WIL),
                        new Attribute(12, 2, 2, Attribute.Type.INI), 1, 1);
                }

                // name
                nodeList = _dom.GetElementsByTagName("Name");
                if (nodeList.Count > 0)
                {
                    c.Name = nodeList[0].InnerText;
                }

                // story
                nodeList = _dom.GetElementsByTagName("Story");
                if (nodeList.Count > 0)
                {
                    c.Story = nodeList[0].InnerText;
                }

                // metatype
                nodeList = _dom.GetElementsByTagName("Metatype");
                if (nodeList.Count > 0)
                {
                    // Metatype is compared in lower case; both "orc" and "ork" map to ORK, and any
                    // other text, including "human", falls back to NORM.
                    result = nodeList[0].InnerText.ToLower();

                    if (result == "dwarf")
                    {
                        c.charRace = Character.Race.DWARF;
                    }
                    else if (result == "elf")
                    {
                        c.charRace = Character.Race.ELF;
                    }
                    else if (result == "troll")
                    {
                        c.charRace = Character.Race.TROLL;
                    }
                    else if (result == "orc" || result == "ork")
                    {
                        c.charRace = Character.Race.ORK;
                    }
                    else
                    {
                        c.charRace = Character.Race.NORM;
                    }


                }

                // picture
                nodeList = _dom.GetElementsByTagName("PictureFilename");
                // A PictureFilename element takes precedence over an embedded Picture: if it
                // exists but the file cannot be loaded, the error is swallowed and the Picture
                // element is never tried.
                if (nodeList.Count > 0)
                {
                    try
                    {
                        // The image is loaded from the path stored in the file; if this throws,
                        // neither the portrait nor its filename is changed.
                        Image i = new Bitmap(nodeList[0].InnerText);
                        c.setPortrait(i);
                        c.setPortraitFilename(nodeList[0].InnerText);
                    }
                    catch { }
                }
                else
                {
                    // With no filename, the portrait may be embedded as Base64 text, which is
                    // decoded to bytes and turned into an Image by ImageConverter.
                    nodeList = _dom.GetElementsByTagName("Picture");

                    if (nodeList.Count > 0)
                    {
                        try
                        {
                            ImageConverter cnv = new ImageConverter();
                            c.setPortrait((Image) cnv.ConvertFrom(Convert.FromBase64String(nodeList[0].InnerText)));
                            // "BASE64" is stored in place of a real path to mark that the portrait
                            // came from embedded data.
                            c.setPortraitFilename("BASE64");
                        }
                        catch { }
                    }
                }

                // awakened or mundane
                nodeList = _dom.GetElementsByTagName("Awakened");
                if (nodeList.Count > 0)
                {
                    // Status is reset to MUNDANE first, so an Awakened value that matches none of
                    // the texts below leaves the character mundane.
                    c.setMagicalStatus(Character.Awakened.MUNDANE);

                    result = nodeList[0].InnerText.ToLower();
                    if (result == "adept")
                    {
                        c.setMagicalStatus(Character.Awakened.ADEPT);
                    }
                    else if (result == "magician")
                    {
                        c.setMagicalStatus(Character.Awakened.MAGICIAN);
                    }
                    else if (result == "mystic adept")
                    {
                        c.setMagicalStatus(Character.Awakened.MYSTIC_ADEPT);
                    }
                    else if (result == "technomancer")
                    {
                        c.setMagicalStatus(Character.Awakened.TECHONMANCER);
                    }
                    else if (result == "oddity")
                    {
                        c.setMagicalStatus(Character.Awakened.ODDITY);
                    }

                    // Magic and Resonance are only read when an Awakened element exists; a
                    // non-numeric value throws and ends the whole import with false.
                    nodeList = _dom.GetElementsByTagName("Magic");
                    if (nodeList.Count > 0)
                    {
                        c.setMagic(Convert.ToInt32(nodeList[0].InnerText));
                    }

                    nodeList = _dom.GetElementsByTagName("Resonance");
                    if (nodeList.Count > 0)
                    {
                        c.setResonance(Convert.ToInt32(nodeList[0].InnerText));
                    }
                }

                // Essence
                nodeList = _dom.GetElementsByTagName("Essence");
                if (nodeList.Count > 0)
                {
                    // Essence is accepted only within 0 to 12. Example: if the first parse gives
                    // 55, the current culture is tried next; if that is also outside the range,
                    // Essence is set to 6. A string that cannot be parsed at all throws and ends
                    // the import.
                    e = Convert.ToSingle(nodeList[0].InnerText, cult);

                    if (e < 0 || e > 12)
                    {
                        e = Convert.ToSingle(nodeList[0].InnerText);
                    }

                    if (e < 0 || e > 12)
                    {
                        e = 6;
                    }

                    c.setEssence(e);
                }

                // Body damage
                nodeList = _dom.GetElementsByTagName("CurrentPhysicalDamage");
                if (nodeList.Count > 0)
                {
                    // These three Convert.ToInt32 calls have no local catch, so non-numeric damage
                    // text makes the whole method return false.
                    wc = Convert.ToInt32(nodeList[0].InnerText);
                }

                // Stun damage
                nodeList = _dom.GetElementsByTagName("CurrentStunDamage");
                if (nodeList.Count > 0)
                {
                    sdc = Convert.ToInt32(nodeList[0].InnerText);
                }

                // overflow damage
                nodeList = _dom.GetElementsByTagName("CurrentOverflowDamage");
                if (nodeList.Count > 0)
                {
                    odc = Convert.ToInt32(nodeList[0].InnerText);
                }

                // Edge
                nodeList = _dom.GetElementsByTagName("Edge");
                if (nodeList.Count > 0)
                {
                    // Edge and Passes are set straight from the text without a range check.
                    c.setEdge(Convert.ToInt32(nodeList[0].InnerText));
                }

                // Combat Pool
                // none of them seems to be relevant

                // Passes (SR5?)
                nodeList = _dom.GetElementsByTagName("Passes");
                if (nodeList.Count > 0)
                {
                    c.setPasses(Convert.ToInt32(nodeList[0].InnerText));
                }

                // Attributes
                nodeList = _dom.GetElementsByTagName("Attribute");
                Attribute att;
                // Every Attribute element in the document is tried; tryParseAttribute returns null
                // for types it does not map, and those are skipped. Its numeric parsing has no
                // catch of its own, so a bad number aborts the import.
                foreach (XmlNode n in nodeList)
                {
                    att = tryParseAttribute(n);

                    if (att != null)
                    {
                        c.setAttribute(att);
                    }
                }


                // Skills
                nodeList = _dom.GetElementsByTagName("Skill");
                Skill s;
                Attribute linkedAtt;
                foreach (XmlNode n in nodeList)
                {
                    try
                    {
                        // Top-level skills are parsed with no inherited attribute and not as group
                        // members, so a skill is only kept when it names its own linked attribute
                        // and has a rank above 0.
                        s = tryParseSkill(n, null, false);

                        if (s != null)
                        {
                            // The skill's linked attribute is only a placeholder that carries the
                            // type; it is replaced here by the character's real attribute of that
                            // type, which is why attributes have to be parsed before skills.
                            linkedAtt = c.getAttribute(s.getLinkedAttribute().t);
                            s.updateLinkedAttribute(linkedAtt);
                            c.addSkill(s);
                        }
                    }
                    catch { }
                }

                // Armor
                nodeList = _dom.GetElementsByTagName("Armor");
                foreach (XmlNode n in nodeList)
                {
                    try
                    {
                        // A bad boolean or number in one Armor element throws inside tryParseArmor
                        // and only that armor is skipped.
                        c.addArmor(tryParseArmor(n));
                    }
                    catch { }
                }

                // When the character has armor but its current total ballistic value is zero or
                // less, the first armor is switched on so that a file without an active flag still
                // ends up wearing something.
                if (c.getNbOfArmor() > 0 && c.getCurrentTotalBallistic() <= 0)
                {
                    c.getArmor(0).IsActive = true;
                }

                // Weapon
                nodeList = _dom.GetElementsByTagName("Weapon");
                bool isActiveWeapon = false;
                Weapon w;
                foreach (XmlNode n in nodeList)
                {
                    try
                    {
                        // Reset before each call so a weapon that fails to parse cannot carry the
                        // previous weapon's active flag.
                        isActiveWeapon = false;
                        w = tryParseWeapon(n, ref isActiveWeapon);

                        if (w != null)
                        {
                            c.addWeapon(w);

                            if (isActiveWeapon)
                            {
                                // If several weapons are flagged active, the last one in document
                                // order becomes the active weapon.
                                c.activeWeapon = w;
                            }
                        }
                    }
                    catch { }
                }

                // Commlink
                nodeList = _dom.GetElementsByTagName("Commlink");
                Commlink link;
                foreach (XmlNode n in nodeList)
                {
                    try
                    {
                        // Commlink parsing is left to PersonaManager; a null result or an
                        // exception skips only that commlink.
                        link = PersonaManager.importFromXML(n);

                        if (link != null)
                        {
                            c.addCommlink(link);
                        }
                    }
                    catch { }
                }

                // Initiative
                int physicalIni = c.getAttributeValue(Attribute.Type.REA, true) + c.getAttributeValue(Attribute.Type.INT, true);
                // Initiative is not read from the file but built from Reaction plus Intuition,
                // calling the same getters with true and with false. Example: values of 3 and 4
                // give 7 for that argument.
                int physicalIniLimit = c.getAttributeValue(Attribute.Type.REA, false) + c.getAttributeValue(Attribute.Type.INT, false);
                int physicalIniMaximum = c.getAttributeMaximum(Attribute.Type.REA, true) + c.getAttributeMaximum(Attribute.Type.INT, true);
                ini = new Attribute(physicalIniMaximum, physicalIni, physicalIniLimit, Attribute.Type.INI);
                c.setAttribute(ini);

                // Damage is applied last, after all attributes and the initiative attribute are in
                // place.
                c.setDamage(wc, sdc, odc);

                // that should be sufficient for a rudimentary check
                if (CharManager.charIsValid(c))
                {
                    return true;
                }
            }
            catch { }

            // Reached on any exception that was not caught per item and when charIsValid rejects
            // the character.
            return false;
        }

        /// <summary>
        /// Builds one Skill from a Skill element, or from a group member when called recursively
        /// with isGroupSkill set. The linked attribute it creates holds only a type with zero
        /// values; the caller swaps in the character's real attribute. Every exception, including a
        /// missing name attribute, is caught here and gives null.
        /// </summary>
        private Skill tryParseSkill(XmlNode n, Attribute linkedAttribute, bool isGroupSkill)
        {
            Skill s = null;

            try
            {
                string name = Skill.translateEnglishSkillToLocale(n.Attributes["name"].InnerText);
                string specialization = null;
                Attribute linkedAtt = null;
                int rank = 0;
                // Group member nodes are collected first and parsed only after the parent skill
                // exists, since they are added to that skill.
                LinkedList<XmlNode> group = new LinkedList<XmlNode>();

                foreach (XmlNode subItem in n.ChildNodes)
                {
                    // Child element names are compared case-insensitively, and the linked
                    // attribute accepts both the full English word and the three-letter short
                    // form.
                    if (subItem.Name.ToLower() == "linkedattribute")
                    {
                        string s2;
                        s2 = subItem.InnerText.ToLower();

                        if (s2 == "body" || s2 == "bod")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.BOD);
                        }
                        else if (s2 == "agility" || s2 == "agi")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.AGI);
                        }
                        else if (s2 == "reaction" || s2 == "rea")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.REA);
                        }
                        else if (s2 == "strength" || s2 == "str")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.STR);
                        }
                        else if (s2 == "charisma" || s2 == "cha")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.CHA);
                        }
                        else if (s2 == "intuition" || s2 == "int")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.INT);
                        }
                        else if (s2 == "logic" || s2 == "log")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.LOG);
                        }
                        else if (s2 == "willpower" || s2 == "wil")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.WIL);
                        }
                        else if (s2 == "magic" || s2 == "mag")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.MAG);
                        }
                        else if (s2 == "resonance" || s2 == "res")
                        {
                            linkedAtt = new Attribute(0, 0, 0, Attribute.Type.RES);
                        }
                    }
                    else if (subItem.Name.ToLower() == "rank")
                    {
                        rank = Convert.ToInt32(subItem.InnerText);
                    }
                    else if (subItem.Name.ToLower() == "specialization")
                    {
                        specialization = subItem.InnerText;
                    }
                    else if (subItem.Name.ToLower() == "group")
                    {
                        foreach (XmlNode subSubItem in subItem.ChildNodes)
                        {
                            group.AddLast(subSubItem);
                        }
                    }
                }

                // Group members without their own LinkedAttribute inherit the one passed in from
                // the parent skill.
                if (linkedAtt == null)
                {
                    linkedAtt = linkedAttribute;
                }

                // group skills can be 0 but rank neither a skill nor a group
                if (name != null && ((linkedAtt != null && rank > 0) || isGroupSkill))
                {
                    // The fourth constructor argument is always null here.
                    s = new Skill(name, linkedAtt, rank, null);

                    if (specialization != null)
                    {
                        s.Specialization = specialization;
                    }

                    // do we have a skill group? then add sub skills
                    Skill groupSubSkill;
                    foreach (XmlNode subItem in group)
                    {
                        // Each member is parsed recursively with the parent's linked attribute and
                        // isGroupSkill true, so rank 0 is accepted; an exception in one member is
                        // caught inside that call and only drops that member.
                        groupSubSkill = tryParseSkill(subItem, linkedAtt, true);

                        if (groupSubSkill != null)
                        {
                            s.addSkillToGroup(groupSubSkill);
                        }
                    }
                }

            }
            catch { }

            return s;
        }

        /// <summary>
        /// Maps an Attribute element whose type attribute is one of eight full English names to an
        /// Attribute; any other type, or a missing type attribute, gives null. Child element names
        /// are matched case-sensitively.
        /// </summary>
        private Attribute tryParseAttribute(XmlNode n)
        {
            Attribute att = null;
            Attribute.Type t;

            if (n.Attributes["type"] != null)
            {
                string s = n.Attributes["type"].Value.ToLower();

                if (s == "body")
                {
                    t = Attribute.Type.BOD;
                }
                else if (s == "agility")
                {
                    t = Attribute.Type.AGI;
                }
                else if (s == "reaction")
                {
                    t = Attribute.Type.REA;
                }
                else if (s == "strength")
                {
                    t = Attribute.Type.STR;
                }
                else if (s == "charisma")
                {
                    t = Attribute.Type.CHA;
                }
                else if (s == "intuition")
                {
                    t = Attribute.Type.INT;
                }
                else if (s == "logic")
                {
                    t = Attribute.Type.LOG;
                }
                else if (s == "willpower")
                {
                    t = Attribute.Type.WIL;
                }
                else
                {
                    // we ignore other attribues since there is no matching attribute field
                    return att;
                }


                // Defaults when children are missing: natural 1, and the maximum and augmented
                // values are filled in from natural below.
                int natural = 1;
                int augmented = 0;
                int naturalMax = 0;

                foreach (XmlNode subItem in n.ChildNodes)
                {
                    if (subItem.Name == "naturalValue")
                    {
                        natural = Convert.ToInt32(subItem.InnerText);
                    }
                    else if (subItem.Name == "augmentedValue")
                    {
                        augmented = Convert.ToInt32(subItem.InnerText);
                    }
                    else if (subItem.Name == "naturalMaximum")
                    {
                        naturalMax = Convert.ToInt32(subItem.InnerText);
                    }
                }

                // A missing or zero maximum becomes the natural value, and a missing or zero
                // augmented value also becomes natural. Example: only naturalValue 4 gives the
                // arguments 4, 4, 4.
                if (naturalMax == 0)
                {
                    naturalMax = natural;
                }

                if (augmented == 0)
                {
                    augmented = natural;
                }

                // Natural is capped at the maximum. Example: naturalValue 7, naturalMaximum 6,
                // augmentedValue 9 gives the arguments 6, 6, 9.
                if (natural > naturalMax)
                {
                    natural = naturalMax;
                }

                att = new Attribute(naturalMax, natural, augmented, t);

            }

            return att;
        }

        /// <summary>
        /// Always returns an Armor, named Messages.Armor unless a Name attribute overrides it; the
        /// XML attribute names are matched case-sensitively, while child element names are compared
        /// in lower case. Non-boolean flag text or non-numeric values throw to the caller.
        /// </summary>
        private Armor tryParseArmor(XmlNode n)
        {
            Armor a;

            a = new Armor(Messages.Armor);

            if (n.Attributes["Name"] != null)
            {
                a.Name = n.Attributes["Name"].InnerText;
            }

            // A flag is only set when the attribute is present and parses as true; false or a
            // missing attribute leaves the Armor's default untouched.
            if (n.Attributes["Additive"] != null && Convert.ToBoolean(n.Attributes["Additive"].InnerText.ToLower()))
            {
                a.IsAdditive = true;
            }

            if (n.Attributes["FormFitting"] != null && Convert.ToBoolean(n.Attributes["FormFitting"].InnerText.ToLower()))
            {
                a.IsFormFitting = true;
            }

            if (n.Attributes["TailorMade"] != null && Convert.ToBoolean(n.Attributes["TailorMade"].InnerText.ToLower()))
            {
                a.IsTailorMade = true;
            }

            if (n.Attributes["active"] != null && Convert.ToBoolean(n.Attributes["active"].InnerText.ToLower()))
            {
                a.IsActive = true;
            }

            // Unknown child elements are ignored, and a repeated element overwrites the earlier
            // value.
            foreach (XmlNode opt in n.ChildNodes)
            {
                if (opt.Name.ToLower() == "ballistic")
                {
                    a.Ballistic = Convert.ToInt32(opt.InnerText);
                }
                else if (opt.Name.ToLower() == "impact")
                {
                    a.Impact = Convert.ToInt32(opt.InnerText);
                }
                else if (opt.Name.ToLower() == "chemicalprotection")
                {
                    a.ChemicalProtection = Convert.ToInt32(opt.InnerText);
                }
                else if (opt.Name.ToLower() == "fireresistance")
                {
                    a.FireResistance = Convert.ToInt32(opt.InnerText);
                }
                else if (opt.Name.ToLower() == "insulation")
                {
                    a.Insulation = Convert.ToInt32(opt.InnerText);
                }
                else if (opt.Name.ToLower() == "nonconductivity")
                {
                    a.Nonconductivity = Convert.ToInt32(opt.InnerText);
                }
                else if (opt.Name.ToLower() == "thermaldamping")
                {
                    a.ThermalDamping = Convert.ToInt32(opt.InnerText);
                }
                else if (opt.Name.ToLower() == "comment")
                {
                    a.Comment = opt.InnerText;
                }
            }

            return a;
        }

        /// <summary>
        /// Collects weapon values from the children into locals and builds a Weapon only if DV is
        /// above 0 and a known Type was found, otherwise it returns null. isActive is set from the
        /// active attribute even when null is returned. An unknown enum name in DamageType,
        /// AmmunitionType or Modifications makes Enum.Parse throw to the caller, which skips that
        /// weapon.
        /// </summary>
        private Weapon tryParseWeapon(XmlNode n, ref bool isActive)
        {
            Weapon w = null;
            string name = Messages.Weapon, comment = null;
            int dv = 0, ap = 0, rc = 0, rcAdditional = 0, ammoSize = 0;
            bool dvIsPhysical = true;
            isActive = false;
            Weapon.WeaponType type = Weapon.WeaponType.UNKNOWN, range = Weapon.WeaponType.UNKNOWN;
            Weapon.DamageType damageType = Weapon.DamageType.Bullets;
            Weapon.AmmunitionType ammo = Weapon.AmmunitionType.Clip;
            Weapon.FireModeFlag fmf = Weapon.FireModeFlag.SemiAutomatic;
            Weapon.SpecialModificationFlag sf = Weapon.SpecialModificationFlag.NONE;

            if (n.Attributes["name"] != null)
            {
                name = n.Attributes["name"].Value.Trim();
            }

            if (n.Attributes["active"] != null && Convert.ToBoolean(n.Attributes["active"].Value.ToLower()))
            {
                isActive = true;
            }

            foreach (XmlNode p in n.ChildNodes)
            {
                if (p.Name == "DV")
                {
                    dv = Convert.ToInt32(p.InnerText);
                    // Both this physical attribute and a DamageType of physical or stun set
                    // dvIsPhysical, so whichever child comes later in the element wins.
                    if (p.Attributes["physical"] != null)
                    {
                        dvIsPhysical = Convert.ToBoolean(p.Attributes["physical"].Value.ToLower());
                    }
                }
                else if (p.Name == "AP")
                {
                    ap = Convert.ToInt32(p.InnerText);
                }
                else if (p.Name == "Type")
                {
                    // Range follows the weapon type unless a known RangeType has already set it;
                    // this works in either child order.
                    type = Weapon.typeFromEnglishString(p.InnerText);

                    if (range == Weapon.WeaponType.UNKNOWN)
                    {
                        range = type;
                    }
                }
                else if (p.Name == "DamageType")
                {
                    string s = p.InnerText.ToLower();

                    if (s == "physical")
                    {
                        dvIsPhysical = true;
                    }
                    else if (s == "stun")
                    {
                        dvIsPhysical = false;
                    }
                    else if (s == "melee")
                    {
                        // "melee" does not match a DamageType name, so it is mapped to Blunt; any
                        // other text must be a DamageType name, compared case-insensitively.
                        damageType = Weapon.DamageType.Blunt;
                    }
                    else
                    {
                        damageType = (Weapon.DamageType)Enum.Parse(typeof(Weapon.DamageType), s, true);
                    }
                }
                else if (p.Name == "RangeType")
                {
                    // An unknown RangeType falls back to the Type read so far, which is still
                    // UNKNOWN if Type comes later; a later Type then fills in the range.
                    range = Weapon.typeFromEnglishString(p.InnerText);
                    if (range == Weapon.WeaponType.UNKNOWN)
                    {
                        range = type;
                    }
                }
                else if (p.Name == "RC")
                {
                    rc = Convert.ToInt32(p.InnerText);
                }
                else if (p.Name == "RCadditional")
                {
                    rcAdditional = Convert.ToInt32(p.InnerText);
                }
                else if (p.Name == "AmmoSize")
                {
                    ammoSize = Convert.ToInt32(p.InnerText);
                }
                else if (p.Name == "AmmunitionType")
                {
                    ammo = (Weapon.AmmunitionType)Enum.Parse(typeof(Weapon.AmmunitionType), p.InnerText, true);
                }
                else if (p.Name == "FireModes")
                {
                    // reset and use given fireModes
                    fmf = Weapon.FireModeFlag.NONE;

                    // Modes are space-separated codes compared in upper case; unknown codes are
                    // ignored and an empty list leaves NONE.
                    string[] modes = p.InnerText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string mode in modes)
                    {
                        string fireMode = mode.ToUpper();

                        // SS overrides everything and stops the loop. Example: "SA SS BF" gives
                        // SingleShot only, while "SA BF" gives SemiAutomatic plus BurstFire.
                        if (fireMode == "SS")
                        {
                            fmf = Weapon.FireModeFlag.SingleShot;
                            break;
                        }

                        if (fireMode == "SA")
                        {
                            fmf |= Weapon.FireModeFlag.SemiAutomatic;
                        }
                        else if (fireMode == "BF")
                        {
                            fmf |= Weapon.FireModeFlag.BurstFire;
                        }
                        else if (fireMode == "FA")
                        {
                            fmf |= Weapon.FireModeFlag.FullAuto;
                        }
                    }

                }
                else if (p.Name == "Modifications")
                {
                    Weapon.SpecialModificationFlag tmpF;

                    foreach (XmlNode node in p.ChildNodes)
                    {
                        // Every child text must be a SpecialModificationFlag name, compared
                        // case-insensitively, and the flags are combined with OR.
                        tmpF = (Weapon.SpecialModificationFlag)Enum.Parse(typeof(Weapon.SpecialModificationFlag), node.InnerText, true);
                        sf = sf | tmpF;
                    }
                }
                else if (p.Name == "Comment")
                {
                    comment = p.InnerText;
                }
            }

            if (dv > 0 && type != Weapon.WeaponType.UNKNOWN)
            {
                // Constructed only when the minimum data is present; the optional fields are
                // copied afterwards from the locals.
                w = new Weapon(name, dv, ap, dvIsPhysical, type);

                w.Damage = damageType;
                w.RangeType = range;
                w.RC = rc;
                w.RcAdditional = rcAdditional;
                w.AmmoSize = ammoSize;
                w.AmmoType = ammo;
                w.Comment = comment;

                // replace standard firemodes
                w.clearFireMode(Weapon.FireModeFlag.ALL);
                // Constructor fire modes are cleared first, so the weapon ends up with exactly the
                // parsed set, which is SemiAutomatic when the file has no FireModes element.
                w.addFireMode(fmf);

                // add modifications
                w.addModification(sf);
            }

            return w;
        }

        /// <summary>
        /// The document given to the constructor; it is only read, never changed.
        /// </summary>
        private XmlDocument _dom;
    }
}
