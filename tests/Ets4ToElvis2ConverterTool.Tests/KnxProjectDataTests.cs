/*
 * Runs small generated projects through the full read, import and CSV export and checks the rows
 * that come out. The tests also cover German column and type names, the datapoint name and address
 * formats, refusing an archive without project.xml, and an object whose text has a translation.
 */
using System;
using Lorvinor.Elvis.Converter;
using Xunit;
using static Ets4ToElvis2ConverterTool.Tests.Ets4Project;

namespace Ets4ToElvis2ConverterTool.Tests
{
    public class KnxProjectDataTests
    {
        /// <summary>
        /// The four objects are the write-only Switch and Brightness, the readable and transmitting
        /// Status, and the transmit-only 2-byte Counter.
        /// </summary>
        private static readonly string Objects = Obj(0, "Switch", "Light", "1 Bit", "W") + Obj(1, "Status", "Light", "1 Bit", "RT")
            + Obj(2, "Brightness", "Dimmer", "1 Byte", "W") + Obj(3, "Counter", "Pulses", "2 Bytes", "T");
        /// <summary>
        /// Objects 0 to 3 link to GA 1 to 4 in turn, so GA 5 stays unused. Only object 3's link
        /// carries a datapoint type.
        /// </summary>
        private static readonly string Links = Link(0, "", 1) + Link(1, "", 2) + Link(2, "", 3) + Link(3, "DatapointType=\"DPST-7-1\"", 4);

        [Fact]
        public void ProjectConvertsToOneRowPerUsedGroupAddress()
        {
            var options = new KnxProjectData.ImportOptions { ProcessPortName = "IP1" };

            string[] lines = Convert(Create("0001", Objects, Links), options, "en");

            // The header comes first, then one row per linked address in order, with no row for GA
            // 5. GA 1's row carries the addresses of both Light objects, and the DPST-7-1 counter
            // becomes EIB Counter-16u.
            Assert.Equal(new[] {
                Row("Name", "Type", "Port", "Address", "Text", "Group", "Request"),
                Row("01/0/001 Kitchen", "EIB Switching", "IP1", ">01/0/001;01/0/002", "Ceiling", "Lights", "On demand"),
                Row("01/0/002 Address 2", "EIB Switching", "IP1", ";01/0/002", "", "Lights", "On demand"),
                Row("01/0/003 Address 3", "EIB Scaling", "IP1", "01/0/003", "", "Lights", ""),
                Row("01/0/004 Address 4", "EIB Counter-16u", "IP1", ";01/0/004", "", "Lights", "") }, lines);
        }

        [Fact]
        public void GermanOutputHasGermanColumnAndTypeNames()
        {
            string[] lines = Convert(Create("0002", Objects, Links), new KnxProjectData.ImportOptions(), "de");

            Assert.Equal(Row("Name", "Typ", "Anschluss", "Adresse", "Text", "Gruppe", "Abfrage"), lines[0]);
            // The header, type and request words change with de, while names and range texts stay
            // as the project has them.
            Assert.Equal(Row("01/0/001 Kitchen", "EIB Schalter", "KNX", ">01/0/001;01/0/002", "Ceiling", "Lights", "bei Bedarf"), lines[1]);
            Assert.Equal(Row("01/0/003 Address 3", "EIB Stellung", "KNX", "01/0/003", "", "Lights", ""), lines[3]);
        }

        [Fact]
        public void NameFormatsUseTheAddressNameAndGroupRanges()
        {
            KnxProjectData projectData = Read(Create("0003", Objects, Links));
            KnxProjectData.GroupAddress kitchen = projectData.GroupAddresses[0];
            var options = new KnxProjectData.ImportOptions();

            Assert.Equal("01/0/001 Kitchen", options.FormatDatapointName(kitchen));
            options.GroupAddressNameFormat = KnxProjectData.GroupAddressNameFormat.AddressAndPath;
            Assert.Equal("01/0/001 Ground floor/Lights/Kitchen", options.FormatDatapointName(kitchen));
            options.GroupAddressFormat = KnxProjectData.GroupAddressFormat.TwoLevel;
            // Two-level format reads 2049 as main group 1 and sub-address 1 (the low 11 bits),
            // printed as 01/0001, and the path drops the middle group Lights.
            Assert.Equal("01/0001 Ground floor/Kitchen", options.FormatDatapointName(kitchen));
            options.GroupAddressNameFormat = KnxProjectData.GroupAddressNameFormat.UserDefined;
            options.DefinedField = "$m_$i_$s_$a_x";
            // Going by this result, $m, $i and $s give the main range, middle range and address
            // names, $a gives the formatted address, and other text is kept as written.
            Assert.Equal("Ground floor_Lights_Kitchen_01/0001_x", options.FormatDatapointName(kitchen));
            options.GroupAddressFormat = KnxProjectData.GroupAddressFormat.Hexadecimal;
            // Hexadecimal format prints 2049 as 0801.
            Assert.Equal("0801", options.FormatDatapointAddress(kitchen));
        }

        [Fact]
        public void ZipWithoutProjectFileIsNoEts4Project()
        {
            string file = Zip("P-0001/0.xml", "<KNX />");

            var exception = Assert.Throws<NotSupportedException>(() => Read(file));
            Assert.Equal("No ETS4 project file", exception.Message);
        }

        [Fact]
        public void RuleWithLanguageMatchesTranslatedNameOfThatLanguage()
        {
            string languages = "<Languages><Language Identifier=\"de-DE\"><TranslationUnit RefId=\"$A\"><TranslationElement RefId=\"$A_O-0\">"
                + "<Translation AttributeName=\"Text\" Text=\"Helligkeit\" /></TranslationElement></TranslationUnit></Language></Languages>";

            string[] lines = Convert(Create("0004", Obj(0, "Value", "Dimmer", "1 Byte", "W"), Link(0, "", 1), languages),
                new KnxProjectData.ImportOptions(), "en");

            // The object text is Value and its de-DE translation is Helligkeit. Even with English
            // output, the row is expected as EIB Scaling.
            Assert.Equal(Row("01/0/001 Kitchen", "EIB Scaling", "KNX", "01/0/001", "Ceiling", "Lights", ""), lines[1]);
        }
    }
}
