/*
 * Builds throwaway ETS4 .knxproj zip archives in the temp folder from XML fragments, then reads
 * them back through KnxProjectData and deletes them. Obj and Link make the com object and
 * instance-ref fragments, Create wraps them into the project, installation and manufacturer files,
 * and Zip packs those files. Convert then imports and exports a project to CSV lines, and Row
 * builds the expected lines to compare against.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Lorvinor.Elvis.Converter;
using Xunit;

// KnxApplicationProgramInfo and the rules are process-wide, and one test sets an environment variable
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ets4ToElvis2ConverterTool.Tests
{
    /// <summary>
    /// Writes small ETS4 project files: one device on line 1.1 running application program M-0083_A-{number}-01-0000,
    /// group addresses GA-1 to GA-5 (1/0/1 to 1/0/5) in the middle group "Ground floor/Lights"
    /// </summary>
    internal static class Ets4Project
    {
        private const string Knx = "<KNX xmlns=\"http://knx.org/xml/project/11\">";

        /// <summary>
        /// Letters in flags switch flags on: R, W and T each set the matching flag to Enabled, so
        /// "RT" means readable and transmitting but not writable.
        /// </summary>
        public static string Obj(int number, string text, string function, string size, string flags)
        {
            return string.Format("<ComObject Id=\"$A_O-{0}\" Number=\"{0}\" Text=\"{1}\" FunctionText=\"{2}\" ObjectSize=\"{3}\" ReadFlag=\"{4}\" WriteFlag=\"{5}\" TransmitFlag=\"{6}\" />",
                number, text, function, size, Flag(flags, 'R'), Flag(flags, 'W'), Flag(flags, 'T'));
        }

        private static string Flag(string flags, char flag)
        {
            return flags.IndexOf(flag) >= 0 ? "Enabled" : "Disabled";
        }

        /// <summary>The device's use of an object: it sends to the first group address and receives the others</summary>
        public static string Link(int number, string attributes, params int[] groupAddresses)
        {
            // Each instance ref points at O-n_R-n, the ComObjectRef that Create builds for object
            // n, and at the GA-g entries. The attributes text is inserted raw, for example a
            // DatapointType.
            return string.Format("<ComObjectInstanceRef RefId=\"O-{0}_R-{0}\" {1}><Connectors>{2}</Connectors></ComObjectInstanceRef>", number, attributes,
                string.Concat(groupAddresses.Select((g, i) => string.Format("<{0} GroupAddressRefId=\"P-0001-0_GA-{1}\" />", i == 0 ? "Send" : "Receive", g))));
        }

        public static string Create(string number, string comObjects, string links, string languages = "")
        {
            string appId = "M-0083_A-" + number + "-01-0000";
            // For each object number n found in comObjects, this adds a ComObjectRef $A_O-n_R-n
            // that refers to $A_O-n.
            string refs = string.Concat(Regex.Matches(comObjects, "\\$A_O-(\\d+)\"").Cast<Match>().Select(m =>
                string.Format("<ComObjectRef Id=\"$A_O-{0}_R-{0}\" RefId=\"$A_O-{0}\" />", m.Groups[1].Value)));
            // The languages text sits inside the manufacturer element, so its $A placeholders are
            // replaced along with the program's own.
            string application = Knx + "<ManufacturerData><Manufacturer RefId=\"M-0083\">" + languages
                + "<ApplicationPrograms><ApplicationProgram Id=\"$A\" Name=\"Switch actuator\"><Static><ComObjectTable>" + comObjects
                + "</ComObjectTable><ComObjectRefs>" + refs + "</ComObjectRefs></Static></ApplicationProgram></ApplicationPrograms></Manufacturer></ManufacturerData></KNX>";
            // Address 2048 + i puts GA-i in main group 1, middle group 0, sub-address i: 2049 = 1
            // << 11 | 1 reads as 1/0/1, or 0801 in hex. Only GA-1 has a description.
            string addresses = string.Concat(Enumerable.Range(1, 5).Select(i => string.Format("<GroupAddress Id=\"P-0001-0_GA-{0}\" Address=\"{1}\" Name=\"{2}\"{3} />",
                i, 2048 + i, i == 1 ? "Kitchen" : "Address " + i, i == 1 ? " Description=\"Ceiling\"" : "")));
            // Device 1.1.1 refers to the program through the same number. The bounds of both
            // ranges contain all five addresses.
            string installation = Knx + "<Project Id=\"P-0001\"><Installations><Installation Name=\"\"><Topology><Area Address=\"1\"><Line Address=\"1\">"
                + "<DeviceInstance Id=\"P-0001-0_DI-1\" Address=\"1\" Name=\"Actuator\" Hardware2ProgramRefId=\"M-0083_H-0001-1_HP-" + number + "-01-0000\">"
                + "<ComObjectInstanceRefs>" + links + "</ComObjectInstanceRefs></DeviceInstance></Line></Area></Topology>"
                + "<GroupAddresses><GroupRanges><GroupRange Id=\"P-0001-0_GR-1\" RangeStart=\"2048\" RangeEnd=\"4095\" Name=\"Ground floor\">"
                + "<GroupRange Id=\"P-0001-0_GR-2\" RangeStart=\"2048\" RangeEnd=\"2303\" Name=\"Lights\">" + addresses
                + "</GroupRange></GroupRange></GroupRanges></GroupAddresses></Installation></Installations></Project></KNX>";
            // The Baggages entry holds text that is not XML, so these conversions succeed only if
            // reading leaves it alone. P-0001/project.xml supplies the three-level address style.
            return Zip(
                "Baggages/P-0001/project.xml", "not read",
                "P-0001/project.xml", Knx + "<Project Id=\"P-0001\"><ProjectInformation Name=\"Test\" GroupAddressStyle=\"ThreeLevel\" /></Project></KNX>",
                "P-0001/0.xml", installation,
                "M-0083/" + appId + ".xml", application.Replace("$A", appId));
        }

        public static string Zip(params string[] namesAndContents)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".knxproj");
            using (var zip = new ZipFile())
            {
                // Arguments come as name and content pairs; an odd count makes i + 1 run past the
                // end of the array.
                for (int i = 0; i < namesAndContents.Length; i += 2)
                    zip.AddEntry(namesAndContents[i], namesAndContents[i + 1], Encoding.UTF8);
                zip.Save(path);
            }
            return path;
        }

        public static KnxProjectData Read(string file)
        {
            // The archive is deleted whether or not reading throws.
            try
            {
                return KnxProjectData.FromEts4ProjectFile(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>Reads, imports and writes as ConverterForm.Convert does, to CSV lines</summary>
        public static string[] Convert(string file, KnxProjectData.ImportOptions options, string language)
        {
            KnxProjectData projectData = Read(file);
            projectData.ImportKnxDatapoints(options);
            var output = new StringWriter();
            projectData.WriteCsv(output, "Lights", language);
            // Splitting drops empty entries, so the trailing newline leaves no blank last line,
            // and lines[0] is the header.
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string Row(params string[] cells)
        {
            // Each cell is quoted and the cells are joined with tabs. Inner quotes are not
            // doubled, so cells passed here must contain none.
            return string.Join("\t", cells.Select(c => "\"" + c + "\""));
        }
    }
}
