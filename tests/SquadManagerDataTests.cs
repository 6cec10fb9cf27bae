/*
 * Checks the program's data folder, its embedded message strings and its embedded XSLT conversions
 * of exported character files. dataDir finds the data folder by climbing from the test output
 * directory, validate gathers every schema problem into one list, and resource reads an internal
 * static resource property by reflection. Each of the two exported formats is first run through a
 * version-detection stylesheet, then through the matching converter, and the result is validated
 * and checked field by field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace Tests
{
    // the files Squad Manager reads beside its exe, its strings and its Chummer conversions
    [Collection("SquadManager")]
    public class SquadManagerDataTests
    {
        /// <summary>
        /// Options only anchors the lookup of the application assembly whose types and resources
        /// the tests read.
        /// </summary>
        static readonly Assembly app = typeof(Squad_Manager.UI.Options).Assembly;

        /// <summary>
        /// Climbs one parent at a time from the test's base directory, so the data folder is found
        /// from any build output depth.
        /// </summary>
        static string dataDir()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "004_SquadManager", "data")))
                    return Path.Combine(d.FullName, "004_SquadManager", "data");
            // Reached only after the drive root, when no ancestor holds 004_SquadManager/data.
            throw new DirectoryNotFoundException("004_SquadManager/data");
        }

        // every problem, warnings too: a warning means the element was not covered by the schema
        static List<string> validate(XmlDocument doc, string xsd)
        {
            var problems = new List<string>();
            // A null target namespace makes the schema set use the namespace declared inside the
            // .xsd itself.
            doc.Schemas.Add(null, Path.Combine(dataDir(), xsd));
            // With a handler given, Validate reports errors and warnings to it instead of
            // throwing, so one run collects every problem, each prefixed with its severity.
            doc.Validate((s, e) => problems.Add(e.Severity + ": " + e.Message));
            return problems;
        }

        static string resource(string cls, string name)
        {
            // Generated resource properties are internal static, hence NonPublic|Static and a null
            // target; a wrong class or property name ends in a NullReferenceException.
            return (string)app.GetType(cls).GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        [Fact]
        public void ShippedOptionsSkillsAndNpcDataValidateAgainstShippedSchema()
        {
            foreach (string file in new[] { "SquadManagerOptions.xml", "Skills.xml", "NpcGeneratorData.xml" })
            {
                var doc = new XmlDocument();
                doc.Load(Path.Combine(dataDir(), file));
                Assert.Empty(validate(doc, "SquadManagerSchema.xsd"));
            }
        }

        [Fact]
        public void EveryMessageHasATextWithThePlaceholdersItsNameShows()
        {
            foreach (PropertyInfo p in app.GetType("Squad_Manager.UI.Messages").GetProperties(BindingFlags.Static | BindingFlags.NonPublic))
            {
                // Properties that are not strings are skipped; only text resources are checked.
                if (p.PropertyType != typeof(string))
                    continue;
                string text = (string)p.GetValue(null);
                Assert.False(string.IsNullOrEmpty(text), p.Name);
                // Takes a single digit between underscores or before the end: _0_1_2_SuccessTest
                // yields 0, 1 and 2, so the text must hold {0}, {1} and {2}; a two-digit _12_
                // matches nothing.
                foreach (Match m in Regex.Matches(p.Name, @"(?<=_)\d(?=_|$)"))
                    Assert.True(text.Contains("{" + m.Value + "}"), p.Name + ": " + text);
            }
        }

        /// <summary>
        /// The rows differ in root element, decimal mark of the essence (5,5 against 5.5) and
        /// attribute value elements; the last argument is the version detection must report.
        /// </summary>
        [Theory]
        [InlineData("<characters><character><name>Jane</name><metatype>Ork</metatype><magenabled>True</magenabled><adept>True</adept><totaless>5,5</totaless>{0}"
            + "<skills><skill><name>Pistols</name><rating>4</rating><knowledge>False</knowledge><attribute>AGI</attribute><spec>Revolvers</spec></skill></skills>"
            + "<weapons><weapon><name>Katana</name><category>Blades</category><type>Melee</type><damage>(STR/2+3)P</damage><ap>-1</ap><mode/><rc/><ammo/></weapon></weapons>"
            + "</character></characters>", "<base>4</base><total>5</total><max>6</max>", 2)]
        [InlineData("<character><name>Jane</name><metatype>Ork</metatype><magenabled>True</magenabled><adept>True</adept><totaless>5.5</totaless>{0}"
            + "<skills><skill><name>Pistols</name><rating>4</rating><knowledge>False</knowledge><attribute>AGI</attribute><spec>Revolvers</spec></skill></skills>"
            + "<weapons><weapon><name>Katana</name><category>Blades</category><type>Melee</type><damage>(STR/2+3)P</damage><ap>-1</ap><mode/><rc/><ammo/></weapon></weapons>"
            + "</character>", "<value>4</value><augmodifier>1</augmodifier><metatypemax>6</metatypemax>", 1)]
        public void ChummerFilesBecomeValidCharacterFiles(string chummer, string values, int version)
        {
            // every attribute: natural 4, augmented 5, maximum 6
            string attrs = "<attributes>";
            // All ten attributes get the same values, so Strength alone is checked; in the second
            // row value 4 plus augmodifier 1 gives the augmented 5.
            foreach (string a in new[] { "BOD", "AGI", "REA", "STR", "CHA", "INT", "LOG", "WIL", "EDG", "MAG" })
                attrs += "<attribute><name>" + a + "</name>" + values + "</attribute>";
            // string.Format would reject any other braces, and the templates hold only {0}.
            string input = string.Format(chummer, attrs + "</attributes>");

            Func<string, string> transform = name =>
            {
                var xslt = new System.Xml.Xsl.XslCompiledTransform();
                xslt.Load(XmlReader.Create(new StringReader(resource("Squad_Manager.Properties.Resources", name))));
                var output = new StringWriter();
                xslt.Transform(XmlReader.Create(new StringReader(input)), null, output);
                return output.ToString();
            };
            // The detection output, trimmed, is just the version number and picks the converter
            // used next.
            Assert.Equal(version.ToString(), transform("testChummerExportVersion").Trim());

            var doc = new XmlDocument();
            doc.LoadXml(transform(version == 2 ? "chummer2squad_manager" : "chummer2squad_manager_v1"));
            Assert.Empty(validate(doc, "characters.xsd"));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("c", "http://www.squadmanager.example/sr/characters.xsd");
            Func<string, string> text = xpath => doc.SelectSingleNode("/c:Shadowrun/c:Character/" + xpath, ns).InnerText;
            // Metatype comes out lowercased, Magic is MAG's augmented 5, Essence reads 5.5
            // whichever decimal mark came in, Edge is EDG's natural 4.
            Assert.Equal("Jane|ork|Adept|5|5.5|4", string.Join("|", text("c:Name"), text("c:Metatype"), text("c:Awakened"), text("c:Magic"), text("c:Essence"), text("c:Edge")));
            Assert.Equal("4|5|6", string.Join("|", text("c:Attributes/c:Attribute[@type='Strength']/c:naturalValue"),
                text("c:Attributes/c:Attribute[@type='Strength']/c:augmentedValue"), text("c:Attributes/c:Attribute[@type='Strength']/c:naturalMaximum")));
            Assert.Equal("Revolvers", text("c:Skills/c:Skill[@name='Pistols']/c:Specialization"));
            // Blades becomes Blade and the damage formula (STR/2+3)P becomes the number 5.
            Assert.Equal("Blade 5", text("c:Weapons/c:Weapon/c:Type") + " " + text("c:Weapons/c:Weapon/c:DV"));
        }
    }
}
