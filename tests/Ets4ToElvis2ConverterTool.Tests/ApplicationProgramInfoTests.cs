/*
 * Checks the per-program info files that change how objects are imported. With the create switch
 * set, a conversion writes a missing file that lists the program's objects and their datapoint
 * types. A hand-written file sets an object's type, and another marks a program's objects as
 * pooled. Program IDs print and compare as asserted. Each test removes the files and the variable
 * it touches.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lorvinor.Elvis.Converter;
using Lorvinor.Elvis.Designer.Model.Knx;
using Xunit;
using static Ets4ToElvis2ConverterTool.Tests.Ets4Project;

namespace Ets4ToElvis2ConverterTool.Tests
{
    public class ApplicationProgramInfoTests
    {
        /// <summary>
        /// This is where the info file for manufacturer 0x83, this program number and version 1 is
        /// looked up. The number 0x0101 matches the "0101" that Create puts into
        /// M-0083_A-0101-01-0000.
        /// </summary>
        private static string InfoFile(ushort number)
        {
            return Path.Combine(KnxApplicationProgramInfo.GetApplicationProgramInfoDirectory(), new KnxApplicationProgramID(0x83, number, 1) + ".xml");
        }

        [Fact]
        public void ConversionWritesMissingInfoFileWhenAsked()
        {
            string file = InfoFile(0x0101);
            Environment.SetEnvironmentVariable("CREATEMISSINGAPPLICATIONPROGRAMINFOFILES", "1");
            try
            {
                // The objects are given as 1 then 0, and only object 0 is linked, yet the written
                // file holds both objects in the order 0, 1.
                Convert(Create("0101", Obj(1, "Brightness", "Dimmer", "1 Byte", "W") + Obj(0, "Switch", "Light", "1 Bit", "W"), Link(0, "", 1)),
                    new KnxProjectData.ImportOptions(), "en");

                XElement[] comObjects = XDocument.Load(file).Root.Element("ComObjects").Elements("ComObject").ToArray();
                Assert.Equal(new[] { "0", "1" }, comObjects.Select(c => (string)c.Attribute("UniqueNumber")));
                // The 1-bit Switch gets type 1 and the 1-byte Brightness gets 5.1.
                Assert.Equal(new[] { "1", "5.1" }, comObjects.Select(c => (string)c.Attribute("DatapointType")));
            }
            finally
            {
                // The variable is cleared and the file deleted in finally, so later tests, which
                // run one at a time, never see either.
                Environment.SetEnvironmentVariable("CREATEMISSINGAPPLICATIONPROGRAMINFOFILES", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void InfoFileDecidesTypeFeedbackAndPooledObjects()
        {
            string file = InfoFile(0x0201), pooledFile = InfoFile(0x0202);
            // The directory may not exist yet, and CreateDirectory does nothing if it already
            // does.
            Directory.CreateDirectory(KnxApplicationProgramInfo.GetApplicationProgramInfoDirectory());
            // Object 0 gets Feedback=1 and object 2 gets type 5.1; object 1 has no entry.
            File.WriteAllText(file, "<ApplicationProgramInfo><ComObjects><ComObject UniqueNumber=\"0\" Feedback=\"1\" />"
                + "<ComObject UniqueNumber=\"2\" DatapointType=\"5.1\" /></ComObjects></ApplicationProgramInfo>");
            File.WriteAllText(pooledFile, "<ApplicationProgramInfo HasPooledCommunicationObjects=\"true\" />");
            try
            {
                string[] lines = Convert(Create("0201", Obj(0, "Switch", "Light", "1 Bit", "W") + Obj(1, "State", "Lamp", "1 Bit", "RT")
                    + Obj(2, "Value", "Dimmer", "1 Byte", "W"), Link(0, "", 1) + Link(1, "", 2) + Link(2, "", 3)), new KnxProjectData.ImportOptions(), "en");
                string[] pooledLines = Convert(Create("0202", Obj(0, "Switch", "Light", "1 Bit", "RW"), Link(0, "", 1)), new KnxProjectData.ImportOptions(), "en");

                Assert.Equal(Row("01/0/001 Kitchen", "EIB Switching", "KNX", ">01/0/001;01/0/002", "Ceiling", "Lights", "On demand"), lines[1]);
                // GA 3 is linked to object 2, so the 5.1 from the file shows here as EIB Scaling.
                Assert.Equal(Row("01/0/003 Address 3", "EIB Scaling", "KNX", "01/0/003", "", "Lights", ""), lines[3]);
                // In the pooled program, the read-write switch on GA 1 gives ";01/0/001" and no On
                // demand request.
                Assert.Equal(Row("01/0/001 Kitchen", "EIB Switching", "KNX", ";01/0/001", "Ceiling", "Lights", ""), pooledLines[1]);
            }
            finally
            {
                File.Delete(file);
                File.Delete(pooledFile);
            }
        }

        [Fact]
        public void ProgramIdTextFormAndEquality()
        {
            var id = new KnxApplicationProgramID(0x83, 0x49, 0x12);

            // The text is M-, the manufacturer as four hex digits, _A-, the number as four hex
            // digits, then the version as two, so 0x49 prints as 0049.
            Assert.Equal("M-0083_A-0049-12", id.ToString());
            Assert.Equal("M-0083_A-0049-12-O00FA", new KnxApplicationProgramID(0x83, 0x49, 0x12, 0xFA).ToString());
            // A fourth value of zero keeps the text and equality of the three-argument form. A
            // non-zero value appends -O with four hex digits, here 00FA, and makes the IDs differ.
            Assert.Equal(id, new KnxApplicationProgramID(0x83, 0x49, 0x12, 0));
            Assert.NotEqual(id, new KnxApplicationProgramID(0x83, 0x49, 0x12, 0xFA));
            Assert.NotEqual(id, new KnxApplicationProgramID(0x83, 0x49, 0x13));
            Assert.False(id.Equals("M-0083_A-0049-12"));
        }
    }
}
