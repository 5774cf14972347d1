/*
 * Reads an ETS4 project archive into an in-memory model of devices, communication objects, group
 * ranges and group addresses, then turns the group addresses into datapoints that can be written
 * as CSV. FromEts4ProjectFile extracts the archive into a temporary directory through
 * Ets4ProjectFileContext, which parses group addresses before the device topology so that device
 * links resolve, and then PrepareReturnData settles the per-program pooling flags.
 * ImportKnxDatapoints must run before WriteCsv, because it fills the private datapoint list that
 * WriteCsv reads. Datapoint types and feedback objects the project leaves open are taken from
 * per-program info files first, then from weighted rules loaded once from KnxProductDataRules.xml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using Lorvinor.Elvis.Designer.Model;
using Lorvinor.Elvis.Designer.Model.Knx;
using log4net;

namespace Lorvinor.Elvis.Converter {

	/// <summary>
	/// The data extracted from an ETS4 project file
	/// </summary>
	public class KnxProjectData {

		/// <summary>
		/// Static logger shared by every instance and by the nested classes, including the project
		/// file context and ImportOptions.Report.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(typeof(KnxProjectData));

		/// <summary>
		/// The three rule lists stay null until the first Guess method calls
		/// LoadKnxProductDataRules, which sets all three before it looks for the file, so the rules
		/// file is searched for at most once per instance even when it is missing.
		/// </summary>
		private List<ApplicationProgramRule> _applicationProgramRules;
		private List<DatapointTypeRule> _datapointTypeRules;
		private List<FeedbackObjectRule> _feedbackObjectRules;

		/// <summary>
		/// Filled by ImportKnxDatapoints with one entry per group address and read by WriteCsv; a
		/// second import call appends a second set rather than replacing the first.
		/// </summary>
		private List<Datapoint> _datapoints = new List<Datapoint>();
		/// <summary>
		/// Only the presence of the environment variable at construction counts, not its value;
		/// when set, PrepareReturnData writes an info file for every application program that has
		/// none.
		/// </summary>
		private bool _createMissingApplicationProgramInfoFiles = Environment.GetEnvironmentVariable("CREATEMISSINGAPPLICATIONPROGRAMINFOFILES") != null;

		/// <summary>
		/// One CSV row under construction. For group addresses that are not imported all fields
		/// stay null and the address list stays empty, which is how WriteCsv recognises and drops
		/// them.
		/// </summary>
		private class Datapoint {

			public Datapoint() {
				this.ProcessAddresses = new List<ProcessAddress>();
			}

			public string Name { get; set; }
			public string ProcessPortReference { get; set; }
			/// <summary>
			/// The first entry is always the group address itself; later entries are either one
			/// feedback address or the extra associations of a writing object, chosen by an if/else
			/// so never both.
			/// </summary>
			public List<ProcessAddress> ProcessAddresses { get; private set; }
			public string DatapointTypeReference { get; set; }
			public string Description { get; set; }

		}
		/// <summary>
		/// Per-address flags. WriteCsv reads Write and Read of the first entry to pick a prefix,
		/// and Read of every entry to decide whether the request column is filled.
		/// </summary>
		private class ProcessAddress {

			public string Address { get; set; }
			public bool Response { get; set; }
			public bool Write { get; set; }
			public bool Read { get; set; }
			public bool Receive { get; set; }

		}

		/// <summary>
		/// All devices of the project
		/// </summary>
		public Device[] Devices { get; private set; }

		/// <summary>
		/// The top level group ranges of the project
		/// </summary>
		public GroupRange[] TopLevelGroupRanges { get; private set; }

		/// <summary>
		/// All group addresses of the project
		/// </summary>
		public GroupAddress[] GroupAddresses { get; private set; }

		/// <summary>
		/// The group address format that the project most probably uses
		/// </summary>
		public GroupAddressFormat ProbableGroupAddressFormat { get; private set; }

		/// <summary>
		/// Runs once all collections are set. An existing info file decides whether a program uses
		/// pooled communication objects; without one, the rules guess it and, if the environment
		/// switch is on, a fresh info file is written for that program.
		/// </summary>
		private void PrepareReturnData(IEnumerable<ApplicationProgram> applicationPrograms, bool ets4) {
			foreach (ApplicationProgram applicationProgram in applicationPrograms) {
				KnxApplicationProgramInfo info = KnxApplicationProgramInfo.GetAppplicationProgramInfo(applicationProgram.ID);
				if (info != null) {
					applicationProgram.HasPooledCommunicationObjects = info.IsDummyOrHasPooledCommunicationObjects();
				} else {
					applicationProgram.HasPooledCommunicationObjects = GuessHasPooledCommunicationObjects(applicationProgram);
					if (_createMissingApplicationProgramInfoFiles) {
						CreateApplicationProgramInfoFile(applicationProgram, applicationProgram.ID.ToString());
					}
				}
			}

			// Only non-ETS4 input gets the format heuristic; ETS4 input keeps the style read from
			// the project file. GroupAddresses must hold at least one entry here because index 0
			// is read before any check. The heuristic only runs when every address sits in one
			// middle group called New Middle Group or Neue Mittelgruppe; otherwise ThreeLevel
			// stays.
			if (!ets4) {
				ProbableGroupAddressFormat = GroupAddressFormat.ThreeLevel;
				string middleGroupName = GroupAddresses[0].Parent.Name;
				if ((middleGroupName == "New Middle Group" || middleGroupName == "Neue Mittelgruppe")
					&& GroupAddresses.All(g => g.Parent.Name == middleGroupName)) {
					// Three histograms of the raw 16-bit addresses: the low 11 bits, which
					// FormatDatapointAddress shows as the two-level sub address (0 to 2047), those
					// same bits modulo 100, and the low 8 bits, shown as the three-level sub group
					// (0 to 255). Addresses without a value are skipped.
					ushort[] twoLevelDistribution = new ushort[2048];
					ushort[] twoLevelMod100Distribution = new ushort[100];
					ushort[] threeLevelDistribution = new ushort[256];
					foreach (GroupAddress groupAddress in GroupAddresses) {
						if (groupAddress.Address.HasValue) {
							twoLevelDistribution[groupAddress.Address.Value & 0x07ff]++;
							twoLevelMod100Distribution[(groupAddress.Address.Value & 0x07ff) % 100]++;
							threeLevelDistribution[groupAddress.Address.Value & 0x00ff]++;
						}
					}
					double twoLevelEntropy = GetDistributionEntropy(twoLevelDistribution);
					double twoLevelMod100Entropy = GetDistributionEntropy(twoLevelMod100Distribution);
					double threeLevelEntropy = GetDistributionEntropy(threeLevelDistribution);
					// The value from GetDistributionEntropy falls as counts pile up in fewer
					// buckets, so a lower two-level value means the addresses look more regular in
					// two-level numbering. Example: raw addresses 100, 200 and 300 give two-level
					// buckets 100, 200, 300 (value 0), mod-100 bucket 0 with count 3 (value -3 ln
					// 3, about -3.3) and three-level buckets 100, 200, 44 (value 0); since -3.3 is
					// below 0, TwoLevel is chosen.
					if (twoLevelEntropy < threeLevelEntropy || twoLevelMod100Entropy < threeLevelEntropy) {
						_log.InfoFormat("Seems to be two level group addresses; entropies: 2-level: {0}, 2-level mod 100: {1}, 3-level: {2}",
							Math.Round(twoLevelEntropy), Math.Round(twoLevelMod100Entropy), Math.Round(threeLevelEntropy));
						ProbableGroupAddressFormat = GroupAddressFormat.TwoLevel;
					}
				}
			}
		}

		/// <summary>
		/// Returns minus the sum of count times ln(count) over the non-empty buckets. Buckets
		/// holding 0 or 1 add nothing, so a histogram with no repeats gives 0; counts {2, 2} give
		/// about -2.77 and a single count of 4 gives about -5.55. The result is unnormalised, which
		/// is fine because only histograms built from the same addresses are compared.
		/// </summary>
		private static double GetDistributionEntropy(ushort[] distribution) {
			double entropy = 0.0;
			foreach (ushort count in distribution) {
				if (count != 0) {
					entropy -= count * Math.Log(count);
				}
			}
			return entropy;
		}

		/// <summary>
		/// Reads the data of an ETS4 project file
		/// </summary>
		/// <param name="fileName">The project file</param>
		/// <returns>The extracted data</returns>
		public static KnxProjectData FromEts4ProjectFile(string fileName) {
			// The using block deletes the extracted temporary directory once the data has been
			// copied into a new KnxProjectData, and also when Process throws.
			using (Ets4ProjectFileContext context = Ets4ProjectFileContext.ReadProjectFile(fileName)) {
				context.Process();
				return context.GetKnxProjectData();
			}
		}

		/// <summary>
		/// Creates datapoints for the group addresses that are associated with device communication objects
		/// </summary>
		/// <param name="options">The import options</param>
		public void ImportKnxDatapoints(ImportOptions options) {
			// Inverts the device-to-address links into an index from each group address to the
			// device objects associated with it. Devices or objects without link arrays are
			// skipped; an object listing the same address twice is added twice.
			Dictionary<GroupAddress, List<DeviceCommunicationObject>> groupAddressObjects = new Dictionary<GroupAddress, List<DeviceCommunicationObject>>();
			foreach (Device device in Devices) {
				if (device.DeviceCommunicationObjects == null) continue;
				foreach (DeviceCommunicationObject deviceCommunicationObject in device.DeviceCommunicationObjects) {
					if (deviceCommunicationObject.Associations == null) continue;
					foreach (GroupAddress association in deviceCommunicationObject.Associations) {
						List<DeviceCommunicationObject> objects;
						if (!groupAddressObjects.TryGetValue(association, out objects)) {
							objects = new List<DeviceCommunicationObject>();
							groupAddressObjects.Add(association, objects);
						}
						objects.Add(deviceCommunicationObject);
					}
				}
			}

			// Creates a datapoint for every group address in GroupAddresses order. Addresses that
			// are not selected or have no associated device object get an empty datapoint, which
			// WriteCsv later leaves out.
			foreach (GroupAddress groupAddress in GroupAddresses) {
				Datapoint datapoint = new Datapoint();
				if (options.IsSelectedForImport(groupAddress) && groupAddressObjects.ContainsKey(groupAddress)) {
					datapoint.Name = options.FormatDatapointName(groupAddress);
					datapoint.ProcessPortReference = options.GetProcessPortName();
					datapoint.Description = groupAddress.Description;

					// Response stays false throughout. Write, Read and Receive start false, the
					// loop below only turns them on, and the feedback branch further down turns
					// Read and Receive off again.
					ProcessAddress processAddress = new ProcessAddress();
					processAddress.Response = false;
					processAddress.Address = options.FormatDatapointAddress(groupAddress);
					datapoint.ProcessAddresses.Add(processAddress);

					List<DeviceCommunicationObject> deviceCommunicationObjects = groupAddressObjects[groupAddress];
					string datapointType = null;
					List<GroupAddress> additionalAddresses = null;
					GroupAddress feedbackAddress = null;

					foreach (DeviceCommunicationObject deviceCommunicationObject in deviceCommunicationObjects) {
						// An explicit datapoint type on the instance wins over every fallback, and
						// when several objects carry one the last object in the list wins. It is
						// read before the pooled check, so objects of pooled programs still
						// contribute their type.
						if (deviceCommunicationObject.DatapointType != -1) {
							datapointType = GetDatapointTypePathFromDpt(deviceCommunicationObject.DatapointType, deviceCommunicationObject.DatapointSubType);
						}
						// For pooled programs the per-object flags are not used, so such objects
						// add nothing to the address flags, feedback or extra addresses.
						if (deviceCommunicationObject.CommunicationObject.ApplicationProgram.HasPooledCommunicationObjects) continue;

						// Any writing object marks the address writable, even when this group
						// address is not the first one the object is linked to.
						if (deviceCommunicationObject.WriteEnabled) {
							processAddress.Write = true;
						}
						// Read, Receive and feedback only come from objects whose first
						// association is this address. ProcessDevice stores Send targets before
						// Receive targets, so this is normally the address the object sends on.
						if (deviceCommunicationObject.Associations[0] != groupAddress) continue;

						if (deviceCommunicationObject.ReadEnabled) {
							processAddress.Read = true;
						}
						// An address receives updates when the object may be read or transmits on
						// its own.
						if (deviceCommunicationObject.ReadEnabled || deviceCommunicationObject.TransmitEnabled) {
							processAddress.Receive = true;
						}
						// The feedback search runs only for writing objects and stops once an
						// address is found: first the program info file, then the rule-based guess
						// on the same device.
						if (deviceCommunicationObject.WriteEnabled && feedbackAddress == null) {
							DeviceCommunicationObject feedbackObject = LookupFeedbackObject(deviceCommunicationObject);
							if (feedbackObject != null) {
								_log.Debug("Looked up feedback object");
							} else {
								feedbackObject = GuessFeedbackObject(deviceCommunicationObject);
								if (feedbackObject != null) {
									_log.Debug("Guessed feedback object");
								}
							}
							// The feedback object's first association becomes the feedback
							// address, which later turns the main address into a write-only entry.
							if (feedbackObject != null && feedbackObject.Associations.Length >= 1) {
								feedbackAddress = feedbackObject.Associations[0];
								_log.DebugFormat("Using feedback address {0} for {1}", options.FormatDatapointAddress(feedbackAddress), processAddress.Address);
							}
						}
						// Without a feedback address, a writing object's further associations
						// become receive-only extras, sorted by numeric address. Only the first
						// qualifying object supplies them; if a later object yields a feedback
						// address, the extras are dropped at the if/else below.
						if (feedbackAddress == null && deviceCommunicationObject.WriteEnabled && deviceCommunicationObject.Associations.Length > 1) {
							List<GroupAddress> otherAddresses = new List<GroupAddress>(deviceCommunicationObject.Associations.Skip(1).OrderBy(g => g.Address));
							if (additionalAddresses == null) {
								additionalAddresses = otherAddresses;
							}
						}
					}

					// Fallback chain for a missing type: the program info file per distinct
					// communication object, then the rule guess, then the options object. Each
					// step stops at the first object that yields a type.
					if (datapointType == null) {
						foreach (CommunicationObject communicationObject in deviceCommunicationObjects.Select(dc => dc.CommunicationObject).Distinct()) {
							datapointType = LookupDatapointType(communicationObject);
							if (datapointType != null) {
								_log.DebugFormat("Looked up DPT of Communication Object {0}/{1} as {2}", communicationObject.ApplicationProgram.ID, communicationObject.UniqueNumber, datapointType);
								break;
							}
						}
					}
					// The rule guess works on bit length and texts only, so it is tried after the
					// info file, which names the type directly.
					if (datapointType == null) {
						foreach (CommunicationObject communicationObject in deviceCommunicationObjects.Select(dc => dc.CommunicationObject).Distinct()) {
							datapointType = GuessDatapointType(communicationObject);
							if (datapointType != null) {
								_log.DebugFormat("Guessed DPT of Communication Object {0}/{1} as {2}", communicationObject.ApplicationProgram.ID, communicationObject.UniqueNumber, datapointType);
								break;
							}
						}
					}
					// The options hook is the last resort; the base ImportOptions returns null,
					// leaving the datapoint without a type and its CSV type cell empty.
					if (datapointType == null) {
						datapointType = options.GetDatapointType(groupAddress, deviceCommunicationObjects);
						if (datapointType != null) {
							_log.DebugFormat("Got DPT for {0} from option object as {1}", options.FormatDatapointAddress(groupAddress), datapointType);
						}
					}
					datapoint.DatapointTypeReference = datapointType;

					// With a feedback address, the main address only writes and the second entry
					// only reads and receives. In WriteCsv this gives, for example,
					// ">01/2/003;01/2/004" with the request column filled.
					if (feedbackAddress != null) {
						processAddress.Read = false;
						processAddress.Receive = false;
						datapoint.ProcessAddresses.Add(new ProcessAddress {
							Address = options.FormatDatapointAddress(feedbackAddress),
							Read = true,
							Write = false,
							Receive = true,
							Response = false
						});
					} else if (additionalAddresses != null) {
						// Each extra association follows the main address as a receive-only entry.
						// Example: a writing object linked to 1/0/3, 1/0/9 and 1/0/5, in that
						// order, gives main 1/0/3 followed by 1/0/5 and 1/0/9.
						foreach (GroupAddress additionalAddress in additionalAddresses) {
							datapoint.ProcessAddresses.Add(new ProcessAddress {
								Address = options.FormatDatapointAddress(additionalAddress),
								Read = false,
								Write = false,
								Receive = true,
								Response = false
							});
						}
					}
				}
				// Added unconditionally, so the list has exactly one entry per group address,
				// empty ones included.
				_datapoints.Add(datapoint);
			}
		}

		/// <summary>
		/// Builds the type path that the rest of the code and the rules use as a key. Only main
		/// type 5 keeps its subtype: (5, 1) gives DatapointTypes\KNX\DPT5_1, while (9, 1) and (5,
		/// -1) give DPT9 and DPT5.
		/// </summary>
		private string GetDatapointTypePathFromDpt(int main, int sub) {
			if (main == 5 && sub != -1) {
				return String.Format("DatapointTypes\\KNX\\DPT{0}_{1}", main, sub);
			}
			return String.Format("DatapointTypes\\KNX\\DPT{0}", main);
		}

		/// <summary>
		/// Returns null when the program has no info file or the file names no type for this
		/// object's unique number, letting the caller try the next fallback.
		/// </summary>
		private string LookupDatapointType(CommunicationObject communicationObject) {
			KnxApplicationProgramInfo info = KnxApplicationProgramInfo.GetAppplicationProgramInfo(communicationObject.ApplicationProgram.ID);
			if (info == null) return null;
			Tuple<int, int> dpt = info.GetCommunicationObjectDatapointType(communicationObject.UniqueNumber);
			if (dpt == null) return null;
			return GetDatapointTypePathFromDpt(dpt.Item1, dpt.Item2);
		}

		/// <summary>
		/// Maps the feedback unique number from the info file to an object on the same device. The
		/// result is null when the device did not link that object, because ProcessDevice only
		/// keeps objects with at least one resolved association.
		/// </summary>
		private DeviceCommunicationObject LookupFeedbackObject(DeviceCommunicationObject deviceCommunicationObject) {
			CommunicationObject communicationObject = deviceCommunicationObject.CommunicationObject;
			KnxApplicationProgramInfo info = KnxApplicationProgramInfo.GetAppplicationProgramInfo(communicationObject.ApplicationProgram.ID);
			if (info == null) return null;
			int? feedbackObjectNumber = info.GetFeedbackCommunicationObject(communicationObject.UniqueNumber);
			if (!feedbackObjectNumber.HasValue) return null;
			return deviceCommunicationObject.Device.DeviceCommunicationObjects.FirstOrDefault(
				c => c.CommunicationObject.UniqueNumber == feedbackObjectNumber.Value);
		}

		/// <summary>
		/// Converts a type path into the dotted form written to info files:
		/// DatapointTypes\KNX\DPT5_1 gives 5.1 and DPT1Cmd gives 1Cmd. A null guess or any path
		/// without the prefix gives an empty string.
		/// </summary>
		private string GetApplicationProgramInfoDatapointTypeFromDatapointType(string dpt) {
			string prefix = "DatapointTypes\\KNX\\DPT";
			if (String.IsNullOrEmpty(dpt)) return String.Empty;
			if (!dpt.StartsWith(prefix)) return String.Empty;
			return dpt.Substring(prefix.Length).Replace('_', '.');
		}

		/// <summary>
		/// Writes an info file skeleton named after the program ID, creating the directory if
		/// needed and replacing any file of the same name. Objects are sorted with
		/// CommunicationObjectComparer, and each object's DatapointType attribute holds the current
		/// rule guess.
		/// </summary>
		private void CreateApplicationProgramInfoFile(ApplicationProgram applicationProgram, string applProgId) {
			string directory = KnxApplicationProgramInfo.GetApplicationProgramInfoDirectory();
			if (!Directory.Exists(directory)) {
				Directory.CreateDirectory(directory);
			}
			IEnumerable<XElement> comObjects = applicationProgram.CommunicationObjects
				.OrderBy(co => co, new CommunicationObjectComparer())
				.Select(co => new XElement("ComObject",
					new XAttribute("Number", co.Number),
					new XAttribute("UniqueNumber", co.UniqueNumber),
					new XAttribute("LengthInBit", co.LengthInBit),
					new XAttribute("Name", co.Name),
					new XAttribute("Function", co.Function),
					new XAttribute("DatapointType", GetApplicationProgramInfoDatapointTypeFromDatapointType(GuessDatapointType(co)))));
			XElement root = new XElement("ApplicationProgramInfo",
				new XAttribute("ID", applProgId),
				new XAttribute("ManufacturerID", applicationProgram.ID.ManufacturerID),
				new XAttribute("Number", applicationProgram.ID.Number),
				new XAttribute("Version", applicationProgram.ID.Version),
				new XAttribute("Name", applicationProgram.Name),
				new XElement("ComObjects", comObjects));
			XDocument document = new XDocument(root);
			document.Save(Path.Combine(directory, applProgId + ".xml"));
		}

		/// <summary>
		/// Maps a length code to a bit count: codes 0 to 7 give code plus 1 (code 3 gives 4 bits),
		/// higher codes use the table (10 gives 32), and unknown codes give 0.
		/// </summary>
		private static ushort GetLengthInBitFromLengthCode(ushort lengthCode) {
			switch (lengthCode) {
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
					return (ushort)(lengthCode + 1);
				case 8:
					return 16;
				case 9:
					return 24;
				case 10:
					return 32;
				case 11:
					return 48;
				case 12:
					return 64;
				case 13:
					return 80;
				case 14:
					return 16;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Parses sizes such as "4 Bit" (4) or "14 Bytes" (112, the length
		/// GetPossibleDatapointTypes maps to DPT16). Null, empty, LegacyVarData, a single token or
		/// an unknown unit give 0; a non-numeric count makes Convert throw.
		/// </summary>
		private static ushort GetLengthInBitFromXmlObjectSize(string objectSize) {
			if (String.IsNullOrEmpty(objectSize) || objectSize == "LegacyVarData") return 0;
			string[] parts = objectSize.Split(' ');
			if (parts.Length < 2) return 0;
			if (parts[1].StartsWith("Bit", StringComparison.OrdinalIgnoreCase)) {
				return Convert.ToUInt16(parts[0]);
			}
			if (parts[1].StartsWith("Byte", StringComparison.OrdinalIgnoreCase)) {
				return (ushort)(8 * Convert.ToUInt16(parts[0]));
			}
			return 0;
		}

		/// <summary>
		/// Writes the imported datapoints as CSV
		/// </summary>
		/// <param name="writer">The target writer</param>
		/// <param name="groupText">The group written for each datapoint</param>
		/// <param name="elvisLanguage">The language of the column names and type names</param>
		public void WriteCsv(TextWriter writer, string groupText, string elvisLanguage) {
			// The row cells below are written by index, so the column order of both name arrays
			// must stay as it is: name, type, port, address, text, group, request. Any
			// elvisLanguage other than "de" gives English names.
			DataTable table = new DataTable();
			string[] columnNames = elvisLanguage == "de"
				? new string[] { "Name", "Typ", "Anschluss", "Adresse", "Text", "Gruppe", "Abfrage" }
				: new string[] { "Name", "Type", "Port", "Address", "Text", "Group", "Request" };
			foreach (string columnName in columnNames) {
				table.Columns.Add(columnName, typeof(string));
			}
			if (_datapoints != null) {
				foreach (Datapoint datapoint in _datapoints) {
					DataRow row = table.NewRow();
					bool hasData = false;
					if (!String.IsNullOrEmpty(datapoint.Name)) {
						row[0] = datapoint.Name;
						hasData = true;
					}
					if (!String.IsNullOrEmpty(datapoint.DatapointTypeReference)) {
						row[1] = GetDatapointTypeInElvis2(datapoint.DatapointTypeReference, elvisLanguage);
						hasData = true;
					}
					if (!String.IsNullOrEmpty(datapoint.ProcessPortReference)) {
						row[2] = datapoint.ProcessPortReference;
						hasData = true;
					}
					// Addresses are joined with ";" and only the first gets a prefix. Not writable
					// gives a leading ";", as in ";01/2/003". Writable but unreadable while
					// another entry reads gives ">", as in ">01/2/003;01/2/004". Writable and
					// readable gets no prefix.
					if (datapoint.ProcessAddresses.Count != 0) {
						bool anyRead = datapoint.ProcessAddresses.Any(a => a.Read);
						StringBuilder addresses = new StringBuilder();
						for (int index = 0; index < datapoint.ProcessAddresses.Count; index++) {
							if (addresses.Length > 0) addresses.Append(";");
							ProcessAddress processAddress = datapoint.ProcessAddresses[index];
							if (index == 0) {
								if (!processAddress.Write) {
									addresses.Append(";");
								} else if (!processAddress.Read && anyRead) {
									addresses.Append(">");
								}
							}
							addresses.Append(processAddress.Address);
						}
						row[3] = addresses.ToString();
						// The request column is filled when any address of the datapoint reads,
						// for example a feedback address.
						if (anyRead) {
							row[6] = elvisLanguage == "de" ? "bei Bedarf" : "On demand";
						}
						hasData = true;
					}
					if (!String.IsNullOrEmpty(datapoint.Description)) {
						row[4] = datapoint.Description;
						hasData = true;
					}
					// Rows with no name, type, port, address or text are dropped, which removes
					// the empty datapoints of unimported group addresses. Only kept rows get the
					// group text.
					if (hasData) {
						row[5] = groupText;
						table.Rows.Add(row);
					}
				}
			}
			// Cells never assigned stay DBNull in the DataRow.
			CsvFile.WriteToStream(writer, table, true, true);
		}

		/// <summary>
		/// Maps type paths to target type names in German or English. DPT5_1 and DPT5_3 share one
		/// name, and DPT4 and DPT16 give the same text in both languages. Any unlisted path falls
		/// back to its last segment, so DatapointTypes\KNX\DPT1Cmd gives DPT1Cmd.
		/// </summary>
		private static string GetDatapointTypeInElvis2(string datapointTypeInEts4Reference, string elvisLanguage) {
			bool german = elvisLanguage == "de";
			switch (datapointTypeInEts4Reference) {
				case "DatapointTypes\\KNX\\DPT1":
					return german ? "EIB Schalter" : "EIB Switching";
				case "DatapointTypes\\KNX\\DPT2":
					return german ? "EIB Priorität" : "EIB Priority";
				case "DatapointTypes\\KNX\\DPT3":
					return german ? "EIB Dimmer" : "EIB Dimming";
				case "DatapointTypes\\KNX\\DPT4":
					return "EIB Text";
				case "DatapointTypes\\KNX\\DPT5":
					return german ? "EIB Zähler-8u" : "EIB Counter-8u";
				case "DatapointTypes\\KNX\\DPT5_1":
					return german ? "EIB Stellung" : "EIB Scaling";
				case "DatapointTypes\\KNX\\DPT5_3":
					return german ? "EIB Stellung" : "EIB Scaling";
				case "DatapointTypes\\KNX\\DPT6":
					return german ? "EIB Zähler-8s" : "EIB Counter-8s";
				case "DatapointTypes\\KNX\\DPT7":
					return german ? "EIB Zähler-16u" : "EIB Counter-16u";
				case "DatapointTypes\\KNX\\DPT8":
					return german ? "EIB Zähler-16s" : "EIB Counter-16s";
				case "DatapointTypes\\KNX\\DPT9":
					return german ? "EIB Wert-16" : "EIB Value-16";
				case "DatapointTypes\\KNX\\DPT10":
					return german ? "EIB Uhrzeit" : "EIB Time";
				case "DatapointTypes\\KNX\\DPT11":
					return german ? "EIB Datum" : "EIB Date";
				case "DatapointTypes\\KNX\\DPT12":
					return german ? "EIB Zähler-32u" : "EIB Counter-32u";
				case "DatapointTypes\\KNX\\DPT13":
					return german ? "EIB Zähler-32s" : "EIB Counter-32s";
				case "DatapointTypes\\KNX\\DPT14":
					return german ? "EIB Wert-32" : "EIB Value-32";
				case "DatapointTypes\\KNX\\DPT16":
					return "EIB Text";
				default:
					string[] parts = datapointTypeInEts4Reference.Split('\\');
					if (parts.Length > 0) return parts[parts.Length - 1];
					return String.Empty;
			}
		}

		/// <summary>
		/// Prior weights for the types a given bit length can carry, used by GuessDatapointType as
		/// starting scores. An 8-bit object starts as DPT5 0.5 against DPT5_1 and DPT5_3 at 0.25
		/// each; lengths not listed give no candidates, so no type is guessed.
		/// </summary>
		private Tuple<string, double>[] GetPossibleDatapointTypes(int lengthInBit) {
			switch (lengthInBit) {
				case 1:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT1", 0.8), Tuple.Create("DatapointTypes\\KNX\\DPT1Cmd", 0.2) };
				case 2:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT2", 1.0) };
				case 4:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT3", 1.0) };
				case 8:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT5", 0.5), Tuple.Create("DatapointTypes\\KNX\\DPT5_1", 0.25), Tuple.Create("DatapointTypes\\KNX\\DPT5_3", 0.25) };
				case 16:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT7", 0.25), Tuple.Create("DatapointTypes\\KNX\\DPT8", 0.25), Tuple.Create("DatapointTypes\\KNX\\DPT9", 0.5) };
				case 24:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT10", 0.5), Tuple.Create("DatapointTypes\\KNX\\DPT11", 0.5) };
				case 32:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT12", 0.25), Tuple.Create("DatapointTypes\\KNX\\DPT13", 0.25), Tuple.Create("DatapointTypes\\KNX\\DPT14", 0.5) };
				case 64:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT19", 1.0) };
				case 112:
					return new Tuple<string, double>[] { Tuple.Create("DatapointTypes\\KNX\\DPT16", 1.0) };
				default:
					return new Tuple<string, double>[0];
			}
		}

		/// <summary>
		/// Initialises all three lists before searching, so a missing file still leaves them
		/// non-null and the Guess methods do not retry. The info file directory is searched first,
		/// then the directory of the executing assembly, whose code base URI is URL-decoded to turn
		/// sequences such as %20 back into characters.
		/// </summary>
		private void LoadKnxProductDataRules() {
			_applicationProgramRules = new List<ApplicationProgramRule>();
			_datapointTypeRules = new List<DatapointTypeRule>();
			_feedbackObjectRules = new List<FeedbackObjectRule>();
			string fileName = Path.Combine(KnxApplicationProgramInfo.GetApplicationProgramInfoDirectory(), "KnxProductDataRules.xml");
			if (!File.Exists(fileName)) {
				Uri codeBase = new Uri(Assembly.GetExecutingAssembly().CodeBase, UriKind.Absolute);
				string assemblyDirectory = Path.GetDirectoryName(HttpUtility.UrlDecode(codeBase.AbsolutePath));
				fileName = Path.Combine(assemblyDirectory, "KnxProductDataRules.xml");
			}
			if (File.Exists(fileName)) {
				LoadKnxProductDataRules(fileName);
				return;
			}
			_log.Error("LoadKnxProductDataRules: KnxProductDataRules.xml not found");
		}

		/// <summary>
		/// Rules keep document order. That order matters: the pooling guess and the feedback guess
		/// both act on the first matching rule.
		/// </summary>
		private void LoadKnxProductDataRules(string fileName) {
			_log.InfoFormat("LoadKnxProductDataRules: loading {0}", fileName);
			XDocument rulesDoc = LoadXmlDocument(fileName);
			XNamespace xmlns = rulesDoc.Root.GetDefaultNamespace();
			XElement applicationProgramRulesElement = rulesDoc.Root.Element(xmlns + "ApplicationProgramRules");
			if (applicationProgramRulesElement != null) {
				_applicationProgramRules.AddRange(applicationProgramRulesElement.Elements(xmlns + "ApplicationProgramRule").Select(r => new ApplicationProgramRule(r)));
			}
			XElement datapointTypeRulesElement = rulesDoc.Root.Element(xmlns + "DatapointTypeRules");
			if (datapointTypeRulesElement != null) {
				_datapointTypeRules.AddRange(datapointTypeRulesElement.Elements(xmlns + "DatapointTypeRule").Select(r => new DatapointTypeRule(r)));
			}
			XElement feedbackObjectRulesElement = rulesDoc.Root.Element(xmlns + "FeedbackObjectRules");
			if (feedbackObjectRulesElement != null) {
				_feedbackObjectRules.AddRange(feedbackObjectRulesElement.Elements(xmlns + "FeedbackObjectRule").Select(r => new FeedbackObjectRule(r)));
			}
		}

		/// <summary>
		/// DTDs are skipped and the null resolver means no external resources are fetched while
		/// parsing; every XML file here is read through this method.
		/// </summary>
		private static XDocument LoadXmlDocument(string fileName) {
			XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
			using (XmlReader reader = XmlReader.Create(fileName, settings)) {
				return XDocument.Load(reader);
			}
		}

		/// <summary>
		/// The first rule that matches the program and sets HasPooledCommunicationObjects decides;
		/// matching rules without that attribute are passed over, and with no decision the result
		/// is false.
		/// </summary>
		private bool GuessHasPooledCommunicationObjects(ApplicationProgram applicationProgram) {
			if (_applicationProgramRules == null) {
				LoadKnxProductDataRules();
			}
			foreach (ApplicationProgramRule rule in _applicationProgramRules) {
				if (rule.Eval(applicationProgram) && rule.HasPooledCommunicationObjects.HasValue) {
					return rule.HasPooledCommunicationObjects.Value;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts from the length-based weights and lets each matching rule for a still-present
		/// type multiply that type's weight by the rule weight, or remove the type when the weight
		/// is 0. Example for a 16-bit object: DPT7 0.25, DPT8 0.25, DPT9 0.5; one matching DPT7
		/// rule with the default weight 10 lifts DPT7 to 2.5, so DPT7 is returned.
		/// </summary>
		private string GuessDatapointType(CommunicationObject communicationObject) {
			if (_datapointTypeRules == null) {
				LoadKnxProductDataRules();
			}
			Dictionary<string, double> candidates = new Dictionary<string, double>();
			foreach (Tuple<string, double> possibleType in GetPossibleDatapointTypes(communicationObject.LengthInBit)) {
				candidates.Add(possibleType.Item1, possibleType.Item2);
			}
			foreach (DatapointTypeRule rule in _datapointTypeRules) {
				// Once one candidate or none is left, further rules cannot change the answer, so
				// the loop stops early.
				if (candidates.Count <= 1) break;
				// Rule types are built as "DatapointTypes\" plus the rule's attribute, so a rule
				// only touches a candidate when its attribute reads like KNX\DPT7.
				if (rule.Eval(communicationObject) && candidates.ContainsKey(rule.DatapointType)) {
					if (rule.Weight == 0.0) {
						candidates.Remove(rule.DatapointType);
					} else {
						candidates[rule.DatapointType] = candidates[rule.DatapointType] * rule.Weight;
					}
				}
			}
			if (candidates.Count == 0) return null;
			if (candidates.Count == 1) return candidates.Keys.First();
			// With several candidates left, the highest weight wins.
			return candidates.OrderBy(t => t.Value).Select(t => t.Key).LastOrDefault();
		}

		/// <summary>
		/// Only writing objects get a guessed feedback object. Candidates are objects on the same
		/// device with the same bit length that read or transmit, in device order; for each
		/// candidate, the first matching rule decides.
		/// </summary>
		private DeviceCommunicationObject GuessFeedbackObject(DeviceCommunicationObject deviceCommunicationObject) {
			if (!deviceCommunicationObject.WriteEnabled) return null;
			if (_feedbackObjectRules == null) {
				LoadKnxProductDataRules();
			}
			CommunicationObject communicationObject = deviceCommunicationObject.CommunicationObject;
			IEnumerable<DeviceCommunicationObject> candidates = deviceCommunicationObject.Device.DeviceCommunicationObjects.Where(
				dc => (dc.ReadEnabled || dc.TransmitEnabled) && dc.CommunicationObject.LengthInBit == communicationObject.LengthInBit);
			foreach (DeviceCommunicationObject candidate in candidates) {
				foreach (FeedbackObjectRule rule in _feedbackObjectRules) {
					if (rule.Eval(candidate.CommunicationObject, communicationObject)) {
						// A matching rule with IsFeedbackObject false rejects this candidate
						// without trying later rules; the search moves on to the next candidate.
						if (!rule.IsFeedbackObject) break;
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An instance of a device in the ETS4 project
		/// </summary>
		public class Device {

			/// <summary>
			/// The individual address of the device, if assigned
			/// </summary>
			public ushort? IndividualAddress { get; internal set; }

			/// <summary>
			/// Set by ProcessDevice from the Name attribute, falling back to Description and then
			/// to an empty string, so it is not null.
			/// </summary>
			public string Name { get; internal set; }

			/// <summary>
			/// Null when the hardware reference cannot be split into an application program ID or
			/// when the program's XML lacks the manufacturer or program element.
			/// </summary>
			public ApplicationProgram ApplicationProgram { get; internal set; }

			/// <summary>
			/// Only objects with at least one resolved group address link are kept.
			/// </summary>
			public DeviceCommunicationObject[] DeviceCommunicationObjects { get; internal set; }

		}

		/// <summary>
		/// A device communication object
		/// </summary>
		[DebuggerDisplay("{CommunicationObject.Number}")]
		public class DeviceCommunicationObject {

			/// <summary>
			/// The parent device
			/// </summary>
			public Device Device { get; internal set; }

			/// <summary>
			/// The communication object
			/// </summary>
			public CommunicationObject CommunicationObject { get; internal set; }

			/// <summary>
			/// True if the object has "read" enabled
			/// </summary>
			public bool ReadEnabled { get; internal set; }

			/// <summary>
			/// True if the object has "write" enabled
			/// </summary>
			public bool WriteEnabled { get; internal set; }

			/// <summary>
			/// True if the object has "transmit" enabled
			/// </summary>
			public bool TransmitEnabled { get; internal set; }

			/// <summary>
			/// The main datapoint type. -1 if unspecified.
			/// </summary>
			public int DatapointType { get; internal set; }

			/// <summary>
			/// The datapoint sub type. -1 if unspecified.
			/// </summary>
			public int DatapointSubType { get; internal set; }

			/// <summary>
			/// Addresses associated with this device
			/// </summary>
			public GroupAddress[] Associations { get; internal set; }

		}

		/// <summary>
		/// A group address group range
		/// </summary>
		public class GroupRange {

			public string UniqueId { get; internal set; }

			/// <summary>
			/// Taken from RangeStart and cast to ushort, so values above 65535 wrap.
			/// </summary>
			public ushort? BaseAddress { get; internal set; }

			public string Name { get; internal set; }

			public string Description { get; internal set; }

			public GroupRange Parent { get; internal set; }

			/// <summary>
			/// The sub ranges in this range
			/// </summary>
			public GroupRange[] SubRanges { get; internal set; }

			/// <summary>
			/// The groups in this ranger
			/// </summary>
			public GroupAddress[] GroupAddresses { get; internal set; }

		}

		/// <summary>
		/// Descriptor for a group address
		/// </summary>
		public class GroupAddress {

			/// <summary>
			/// The id of the address
			/// </summary>
			public string UniqueId { get; internal set; }

			/// <summary>
			/// Raw 16-bit address. ImportOptions.FormatDatapointAddress formats a null value as an
			/// empty string.
			/// </summary>
			public ushort? Address { get; internal set; }

			/// <summary>
			/// The name of the address
			/// </summary>
			public string Name { get; internal set; }

			/// <summary>
			/// The description of the address
			/// </summary>
			public string Description { get; internal set; }

			/// <summary>
			/// The group range the address belongs to
			/// </summary>
			public GroupRange Parent { get; internal set; }

			/// <summary>
			/// All parent names
			/// </summary>
			public string[] ParentNames {
				// Walks up the parent chain and inserts each name at the front, so the result
				// starts at the top-level range; for example, a Floor 1 range inside Lighting
				// gives ["Lighting", "Floor 1"]. A new array is built on every call.
				get {
					List<string> parentNames = new List<string>();
					GroupRange parent = Parent;
					while (parent != null) {
						parentNames.Insert(0, parent.Name);
						parent = parent.Parent;
					}
					return parentNames.ToArray();
				}
			}
		}

		/// <summary>
		/// A single culture and text pair
		/// </summary>
		[DebuggerDisplay("{Text}", Name = "{Culture}")]
		public class CultureAndText {
			/// <summary>
			/// Culture is null for untranslated fallback texts, which lookups by null culture, or
			/// by a rule without a Language attribute, can still find.
			/// </summary>
			public CultureAndText(CultureInfo culture, string text) {
				this.Culture = culture;
				this.Text = text;
			}

			public CultureInfo Culture { get; private set; }

			public string Text { get; private set; }
		}

		/// <summary>
		/// Represents a text with translations
		/// </summary>
		public class TranslatedText : IEnumerable<CultureAndText> {

			/// <summary>
			/// RootHidden shows the list items directly under the object in the debugger.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
			private List<CultureAndText> _list;

			#region Constructors

			public TranslatedText() {
				_list = new List<CultureAndText>();
			}

			/// <summary>
			/// Copies the sequence into a new list, so later changes to the source do not show up
			/// here.
			/// </summary>
			public TranslatedText(IEnumerable<CultureAndText> translations) {
				_list = new List<CultureAndText>(translations);
			}

			public TranslatedText(CultureAndText translation)
				: this(new CultureAndText[] { translation }) {
			}

			#endregion

			#region Member access

			/// <summary>
			/// Looks up the text for a given language. Only exact culture matches are found, no fallback lookup to
			/// primary languages or invariant language is done.
			/// </summary>
			/// <param name="culture">Culture to look for</param>
			/// <returns>The text, or null if there is no text for the given language</returns>
			public string this[CultureInfo culture] {
				get {
					return this[culture, true];
				}
			}

			/// <summary>
			/// Looks up the text for a given language. Only exact culture matches are found, no fallback lookup to
			/// primary languages or invariant language is done.
			/// </summary>
			/// <param name="culture">Culture to look for</param>
			/// <param name="acceptSamePrimary">True if texts with the same primary language may be accepted as well</param>
			/// <returns>The text, or null if there is no text for the given language</returns>
			public string this[CultureInfo culture, bool acceptSamePrimary] {
				get {
					CultureAndText cat = Find(culture, acceptSamePrimary);
					if (cat == null) return null;
					return cat.Text;
				}
			}

			/// <summary>
			/// Shows at most three entries and then a count of the rest; five entries give en="a",
			/// de="b", fr="c", (2 more).
			/// </summary>
			public override string ToString() {
				StringBuilder sb = new StringBuilder();
				int i = 0;
				foreach (CultureAndText cat in this) {
					if (i != 0) sb.Append(", ");
					if (i >= 3) {
						sb.AppendFormat("({0} more)", this.Count() - 3);
						break;
					}
					sb.AppendFormat("{0}=\"{1}\"", cat.Culture, cat.Text);
					++i;
				}
				return sb.ToString();
			}

			/// <summary>
			/// Tries an exact culture match first, then, if allowed, the first entry with the same
			/// neutral culture. A request for de-AT therefore finds a de-DE text. A null culture
			/// matches only entries with a null culture.
			/// </summary>
			public CultureAndText Find(CultureInfo culture, bool acceptSamePrimary) {
				CultureAndText cat = _list.FirstOrDefault(t => Equals(t.Culture, culture));
				if (cat != null) return cat;

				if (acceptSamePrimary) {
					var neutralGuiLanguage = GetNeutralCulture(culture);
					cat = _list.FirstOrDefault(t => Equals(GetNeutralCulture(t.Culture), neutralGuiLanguage));
					if (cat != null) return cat;
				}

				return null;
			}

			/// <summary>
			/// Climbs Parent until it reaches a neutral culture, so de-AT gives de. Null stays null
			/// and the invariant culture is returned unchanged.
			/// </summary>
			public static CultureInfo GetNeutralCulture(CultureInfo ci) {
				while ((ci != null) && (ci != CultureInfo.InvariantCulture) && !ci.IsNeutralCulture) {
					ci = ci.Parent;
				}
				return ci;
			}

			#endregion

			#region IEnumerable<CultureAndText> members

			public IEnumerator<CultureAndText> GetEnumerator() {
				return _list.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
				return _list.GetEnumerator();
			}
			#endregion

			/// <summary>
			/// Duplicate cultures are kept; Find returns the first of them.
			/// </summary>
			internal void Add(CultureInfo culture, string text) {
				_list.Add(new CultureAndText(culture, text));
			}
		}

		/// <summary>
		/// The application program descriptor contained in a device
		/// </summary>
		public class ApplicationProgram {

			/// <summary>
			/// The ApplicationProgram ID
			/// </summary>
			public KnxApplicationProgramID ID { get; internal set; }

			public TranslatedText Name { get; internal set; }

			/// <summary>
			/// The communication object descriptors available to device communication objects
			/// </summary>
			public CommunicationObject[] CommunicationObjects { get; internal set; }

			/// <summary>
			/// True if this application program follows the pattern of having individual communication
			/// objects in the device definition, but the actual communication objects are in a separate
			/// object pool. Additionally, the individual communication objects are to be ignored when
			/// reading the device definition, except for binding the rule to feedback objects. 
			/// In this case the default communication object settings (read/write/transmit)
			/// are supposed to be used but not those contained in the object.
			/// </summary>
			public bool HasPooledCommunicationObjects {
				// Set by PrepareReturnData, from the info file or the rules, before the data
				// reaches the caller.
				get;
				set;
			}

		}

		/// <summary>
		/// A communication object declared by an application program
		/// </summary>
		[DebuggerDisplay("{Number}, UniqueNumber={UniqueNumber}")]
		public class CommunicationObject {

			/// <summary>
			/// The application program this object belongs to
			/// </summary>
			public ApplicationProgram ApplicationProgram { get; internal set; }

			/// <summary>
			/// The unique number of the object
			/// </summary>
			public int UniqueNumber { get; internal set; }

			/// <summary>
			/// The communication object number
			/// </summary>
			public ushort Number { get; internal set; }

			/// <summary>
			/// The desired length of the object in bit
			/// </summary>
			public ushort LengthInBit { get; internal set; }

			/// <summary>
			/// The name of the object
			/// </summary>
			public TranslatedText Name { get; internal set; }

			/// <summary>
			/// The function description
			/// </summary>
			public TranslatedText Function { get; internal set; }

			/// <summary>
			/// The default communication object flags
			/// </summary>
			public bool DefaultReadEnabled { get; internal set; }
			/// <summary>
			/// For the objects built from ComObjectRef elements, these merge the base ComObject
			/// flags with any flag the ref overrides.
			/// </summary>
			public bool DefaultWriteEnabled { get; internal set; }
			public bool DefaultTransmitEnabled { get; internal set; }

		}

		/// <summary>
		/// ETS4 project file context
		/// </summary>
		private class Ets4ProjectFileContext : IDisposable {

			/// <summary>
			/// Owned by the context and deleted recursively by Dispose; all extracted files,
			/// including the application program XML files read later, live under it.
			/// </summary>
			private string _tempDirectory;
			private string[] _extractedFiles;

			private XDocument _projectXml;
			private XNamespace _xmlns;
			private XElement _installation;
			private GroupAddressFormat _groupAddressFormat;

			/// <summary>
			/// Devices and group addresses are keyed by their XML Id; group address keys are what
			/// device Send, Receive and Links entries refer to.
			/// </summary>
			private Dictionary<string, Device> _devices = new Dictionary<string, Device>();
			private Dictionary<string, GroupAddress> _groupAddresses = new Dictionary<string, GroupAddress>();
			private List<GroupRange> _topLevelGroupRanges = new List<GroupRange>();
			private Dictionary<string, ApplicationProgram> _applicationPrograms = new Dictionary<string, ApplicationProgram>();
			/// <summary>
			/// Keyed by ComObjectRef Id; filled lazily by GetApplicationProgram and read by
			/// ProcessDevice.
			/// </summary>
			private Dictionary<string, CommunicationObject> _communicationObjects = new Dictionary<string, CommunicationObject>();
			/// <summary>
			/// Read, write and transmit defaults per ComObjectRef Id, in that tuple order.
			/// </summary>
			private Dictionary<string, Tuple<bool, bool, bool>> _communicationObjectDefaultRWTFlags = new Dictionary<string, Tuple<bool, bool, bool>>();

			/// <summary>
			/// Extracts the archive, loads the project information for the address style and loads
			/// the installation file, but leaves the parsing to Process. A missing project.xml or
			/// 0.xml raises NotSupportedException.
			/// </summary>
			public static Ets4ProjectFileContext ReadProjectFile(string fileName) {
				Ets4ProjectFileContext result = new Ets4ProjectFileContext();
				try {
					_log.InfoFormat("Reading project file {0}", fileName);

					// GetTempPath ends with a separator, so appending a new GUID gives a fresh
					// subdirectory per call.
					result._tempDirectory = System.IO.Path.GetTempPath() + Guid.NewGuid();
					Directory.CreateDirectory(result._tempDirectory);

					result._extractedFiles = Ets4Data.ExtractZipContentToDir(fileName, result._tempDirectory);

					// Matches the file name case-insensitively in any extracted folder.
					// Path.Combine returns its second argument unchanged when that is rooted, so
					// both relative and absolute entries from the extractor work.
					string projectXmlFileName = result._extractedFiles.FirstOrDefault(
						f => String.Compare(System.IO.Path.GetFileName(f), "project.xml", true) == 0);
					if (projectXmlFileName == null) throw new NotSupportedException("No ETS4 project file");
					projectXmlFileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(result._tempDirectory, projectXmlFileName));

					XDocument projectProjectXml = LoadXmlDocument(projectXmlFileName);
					XNamespace xmlns = projectProjectXml.Root.Name.Namespace;
					XElement knxNode = projectProjectXml.Element(xmlns + "KNX");
					XElement projectNode = knxNode.Element(xmlns + "Project");

					XElement projectInformationNode = projectNode.Element(xmlns + "ProjectInformation");
					// A missing or unknown GroupAddressStyle leaves the field at its default
					// value, Hexadecimal, the first enum member.
					switch ((string)projectInformationNode.Attribute("GroupAddressStyle")) {
						case "ThreeLevel":
							result._groupAddressFormat = GroupAddressFormat.ThreeLevel;
							break;
						case "TwoLevel":
							result._groupAddressFormat = GroupAddressFormat.TwoLevel;
							break;
						case "Free":
							result._groupAddressFormat = GroupAddressFormat.Hexadecimal;
							break;
					}

					string installationFile = result._extractedFiles.FirstOrDefault(
						f => String.Compare(System.IO.Path.GetFileName(f), "0.xml", true) == 0);
					if (installationFile == null) throw new NotSupportedException("No ETS4 installation file");
					installationFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(result._tempDirectory, installationFile));

					result._projectXml = LoadXmlDocument(installationFile);
					result._xmlns = result._projectXml.Root.Name.Namespace;

					XElement knx = result._projectXml.Element(result._xmlns + "KNX");
					foreach (XAttribute attribute in knx.Attributes()) {
						_log.InfoFormat("{0}={1}", attribute.Name.LocalName, attribute.Value);
					}
					// Uses the first Installation only. If Project, Installations or Installation
					// is missing, Element returns null and the chained call throws, which the
					// catch below turns into cleanup plus rethrow.
					result._installation = knx.Element(result._xmlns + "Project").Element(result._xmlns + "Installations").Element(result._xmlns + "Installation");

					return result;

				} catch {
					// The caller never receives the context when this method fails, so the
					// temporary directory must be deleted here before rethrowing.
					result.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Process the known contents
			/// </summary>
			public void Process() {
				// Group addresses must be read first: ProcessTopology resolves device links
				// through the group address dictionary and loads application programs on demand as
				// it meets devices.
				ProcessGroupAddresses();
				ProcessTopology();
			}

			/// <summary>
			/// Copies the collected data into a new result and settles the pooling flags. Before
			/// Process this gives empty arrays.
			/// </summary>
			public KnxProjectData GetKnxProjectData() {
				KnxProjectData result = new KnxProjectData();
				result.Devices = _devices.Values.ToArray();
				result.TopLevelGroupRanges = _topLevelGroupRanges.ToArray();
				result.GroupAddresses = _groupAddresses.Values.ToArray();
				result.ProbableGroupAddressFormat = _groupAddressFormat;
				result.PrepareReturnData(_applicationPrograms.Values, true);
				return result;
			}

			#region Process helper methods

			/// <summary>
			/// Depth-first walk of nested ranges: each range's own addresses are read, then its
			/// subranges. A missing RangeStart or Address attribute makes the uint cast throw, and
			/// a repeated group address Id makes Dictionary.Add throw.
			/// </summary>
			private void ProcessGroupRanges(IEnumerable<XElement> rangeElements, GroupRange parentGroupRange) {
				List<GroupRange> groupRanges = new List<GroupRange>();
				foreach (XElement rangeElement in rangeElements) {
					GroupRange groupRange = new GroupRange();
					groupRange.UniqueId = (string)rangeElement.Attribute("Id");
					groupRange.BaseAddress = (ushort)(uint)rangeElement.Attribute("RangeStart");
					groupRange.Name = (string)rangeElement.Attribute("Name");
					groupRange.Description = (string)rangeElement.Attribute("Description");
					groupRange.Parent = parentGroupRange;
					groupRanges.Add(groupRange);

					List<GroupAddress> addresses = new List<GroupAddress>();
					foreach (XElement groupAddressElement in rangeElement.Elements(_xmlns + "GroupAddress")) {
						GroupAddress groupAddress = new GroupAddress {
							UniqueId = (string)groupAddressElement.Attribute("Id"),
							Address = (ushort)(uint)groupAddressElement.Attribute("Address"),
							Name = (string)groupAddressElement.Attribute("Name"),
							Description = (string)groupAddressElement.Attribute("Description")
						};
						groupAddress.Parent = groupRange;
						addresses.Add(groupAddress);
						_groupAddresses.Add((string)groupAddressElement.Attribute("Id"), groupAddress);
					}

					groupRange.GroupAddresses = addresses.ToArray();
					// The count logged is the running total across all ranges read so far, not the
					// number in this range.
					_log.InfoFormat("Read {0} group addresses from GroupRange", _groupAddresses.Count);

					ProcessGroupRanges(rangeElement.Elements(_xmlns + "GroupRange"), groupRange);
				}
				// Subranges are assigned once the whole list is built; at the top level the
				// collected list replaces the context's list.
				if (parentGroupRange != null) parentGroupRange.SubRanges = groupRanges.ToArray();
				else _topLevelGroupRanges = groupRanges;
			}

			private void ProcessGroupAddresses() {
				XElement groupAddressesElement = _installation.Element(_xmlns + "GroupAddresses");
				if (groupAddressesElement != null) {
					XElement groupRangesElement = groupAddressesElement.Element(_xmlns + "GroupRanges");
					// Both layouts are handled: ranges wrapped in a GroupRanges element, or placed
					// directly under GroupAddresses.
					if (groupRangesElement != null) {
						ProcessGroupRanges(groupRangesElement.Elements(_xmlns + "GroupRange"), null);
						_log.InfoFormat("Read {0} group ranges", _topLevelGroupRanges.Count);
					} else {
						ProcessGroupRanges(groupAddressesElement.Elements(_xmlns + "GroupRange"), null);
						_log.InfoFormat("Read {0} group ranges", _topLevelGroupRanges.Count);
					}
				}
				_log.InfoFormat("Read {0} group addresses", _groupAddresses.Count);
			}

			private void ProcessTopology() {
				XElement topologyElement = _installation.Element(_xmlns + "Topology");
				if (topologyElement != null) {
					foreach (XElement areaElement in topologyElement.Elements(_xmlns + "Area")) {
						ushort areaBase = (ushort)((int)areaElement.Attribute("Address") << 12);
						foreach (XElement lineElement in areaElement.Elements(_xmlns + "Line")) {
							ushort lineBase = (ushort)(areaBase | ((int)lineElement.Attribute("Address") << 8));
							foreach (XElement deviceInstanceElement in lineElement.Elements(_xmlns + "DeviceInstance")) {
								ProcessDevice(deviceInstanceElement, lineBase);
							}
						}
					}
					{
						// Devices outside the topology get no individual address.
						XElement unassignedDevicesElement = topologyElement.Element(_xmlns + "UnassignedDevices");
						if (unassignedDevicesElement != null) {
							foreach (XElement deviceInstanceElement in unassignedDevicesElement.Elements(_xmlns + "DeviceInstance")) {
								ProcessDevice(deviceInstanceElement, null);
							}
						}
					}
				}
				_log.InfoFormat("Read {0} devices", _devices.Count);
			}

			/// <summary>
			/// Registers the device, resolves its application program from the hardware reference,
			/// then builds one object per linked ComObjectInstanceRef. Objects are dropped when
			/// none of their links resolve.
			/// </summary>
			private void ProcessDevice(XElement elementDevice, ushort? lineAddress) {
				Device device = new Device();

				string deviceId = elementDevice.Attribute("Id").Value;
				// The part of the device Id before the first underscore is used below to prefix
				// Links entries into full group address Ids.
				string applicationProgramIdPrefix = deviceId.Split('_').First();

				// Only placed devices with an Address attribute get an individual address,
				// computed as the line base plus the device number.
				if (lineAddress != null && elementDevice.Attribute("Address") != null) device.IndividualAddress = (ushort)(lineAddress.Value + (int)elementDevice.Attribute("Address"));
				device.Name = (string)elementDevice.Attribute("Name");
				if (String.IsNullOrEmpty(device.Name)) device.Name = (string)elementDevice.Attribute("Description");
				if (device.Name == null) device.Name = String.Empty;

				string hardware2ProgramRefId = elementDevice.Attribute("Hardware2ProgramRefId").Value;
				string applicationProgramId = null;
				string[] hardware2ProgramRefIdComponents = hardware2ProgramRefId.Split('_');

				// The third underscore-separated part of the hardware reference, split on hyphens,
				// supplies the program numbers. For a third part X-0020-09-0ABC and first part
				// M-00FA, the ID becomes M-00FA_A-0020-09-0ABC. A fifth part starting with O is
				// appended as well.
				string[] applicationProgramVersions = hardware2ProgramRefIdComponents[2].Split('-');
				if (applicationProgramVersions.Length >= 4) {
					// <Hardware2Program RefId="M-00FA_H-0020-1-IAS05TASTERW-ANB">
					// <ApplicationProgram RefId="M-00FA_A-0020-09-0ABC"

					applicationProgramId = hardware2ProgramRefIdComponents[0] + "_A-" + applicationProgramVersions[1] + "-" + applicationProgramVersions[2] + "-" + applicationProgramVersions[3];
					if (applicationProgramVersions.Length > 4 && applicationProgramVersions[4].StartsWith("O")) {
						applicationProgramId = applicationProgramId + "-" + applicationProgramVersions[4];
					}

					device.ApplicationProgram = GetApplicationProgram(applicationProgramId);
				}

				// The device is registered before its objects are read; a repeated device Id makes
				// Dictionary.Add throw.
				_devices.Add(deviceId, device);

				List<DeviceCommunicationObject> deviceCommunicationObjects = new List<DeviceCommunicationObject>();
				XElement comObjectInstanceRefsElement = elementDevice.Element(_xmlns + "ComObjectInstanceRefs");
				if (comObjectInstanceRefsElement != null) {
					foreach (XElement comObjectInstanceRefElement in comObjectInstanceRefsElement.Elements(_xmlns + "ComObjectInstanceRef")) {
						XElement connectorsElement = comObjectInstanceRefElement.Element(_xmlns + "Connectors");
						string links = (string)comObjectInstanceRefElement.Attribute("Links");
						// Objects without connectors or links are not linked to any group address
						// and are skipped entirely.
						if (connectorsElement != null || links != null) {
							DeviceCommunicationObject deviceCommunicationObject = new DeviceCommunicationObject();
							deviceCommunicationObject.Device = device;
							string refId = comObjectInstanceRefElement.Attribute("RefId").Value;
							// Relative ref Ids are made absolute with the program ID, matching how
							// GetApplicationProgram keys its ComObjectRef entries.
							if (!refId.StartsWith("M-")) {
								refId = applicationProgramId + "_" + refId;
							}
							// Throws KeyNotFoundException when the device's program was not loaded
							// or lacks this ref, so objects can only be resolved after
							// GetApplicationProgram has run for the device.
							deviceCommunicationObject.CommunicationObject = _communicationObjects[refId];
							deviceCommunicationObject.DatapointType = -1;
							deviceCommunicationObject.DatapointSubType = -1;
							// Only the first space-separated token counts. DPST-5-1 gives main
							// type 5 and subtype 1; DPT-9 gives main type 9 with subtype -1. An
							// empty attribute leaves both at -1, and a malformed number makes
							// Convert throw.
							if (comObjectInstanceRefElement.Attribute("DatapointType") != null) {
								string dpt = (string)comObjectInstanceRefElement.Attribute("DatapointType");
								string[] dptComponents = dpt.Split(' ');
								string[] dptAndSubDpt = dptComponents[0].Split('-');
								if (!String.IsNullOrEmpty(dptAndSubDpt[0])) {
									if (dptAndSubDpt[0] == "DPST") {
										deviceCommunicationObject.DatapointType = Convert.ToInt32(dptAndSubDpt[1], CultureInfo.InvariantCulture);
										deviceCommunicationObject.DatapointSubType = Convert.ToInt32(dptAndSubDpt[2], CultureInfo.InvariantCulture);
									} else {
										deviceCommunicationObject.DatapointType = Convert.ToInt32(dptAndSubDpt[1], CultureInfo.InvariantCulture);
									}
								}
							}
							List<GroupAddress> associations = new List<GroupAddress>();
							if (connectorsElement != null) {
								// Send targets are added before Receive targets, which is what
								// makes Associations[0] the send address that ImportKnxDatapoints
								// checks.
								foreach (XElement sendTargetElement in connectorsElement.Elements(_xmlns + "Send")) {
									GroupAddress associatedGroupAddress;
									if (_groupAddresses.TryGetValue((string)sendTargetElement.Attribute("GroupAddressRefId"), out associatedGroupAddress)) {
										associations.Add(associatedGroupAddress);
									} else {
										_log.ErrorFormat("Referenced group address {0} not found", (string)sendTargetElement.Attribute("GroupAddressRefId"));
									}
								}
								foreach (XElement recvTargetElement in connectorsElement.Elements(_xmlns + "Receive")) {
									GroupAddress associatedGroupAddress;
									if (_groupAddresses.TryGetValue((string)recvTargetElement.Attribute("GroupAddressRefId"), out associatedGroupAddress)) {
										associations.Add(associatedGroupAddress);
									} else {
										_log.ErrorFormat("Referenced group address {0} not found", (string)recvTargetElement.Attribute("GroupAddressRefId"));
									}
								}
							} else if (links != null) {
								// Links holds space-separated short Ids; unresolved links are
								// logged and skipped rather than failing the import.
								foreach (string linkId in links.Split(' ')) {
									GroupAddress associatedGroupAddress;
									if (_groupAddresses.TryGetValue(applicationProgramIdPrefix + "_" + linkId, out associatedGroupAddress)) {
										associations.Add(associatedGroupAddress);
									} else {
										_log.ErrorFormat("Referenced group address {0} not found", linkId);
									}
								}
							}
							if (associations.Count > 0) {
								deviceCommunicationObject.Associations = associations.ToArray();
								// Flag precedence: an attribute on the instance wins, otherwise
								// the merged defaults of the ComObjectRef apply. Only the exact
								// value Enabled counts as true.
								Tuple<bool, bool, bool> rwtDefaults = _communicationObjectDefaultRWTFlags[refId];
								string readFlag = (string)comObjectInstanceRefElement.Attribute("ReadFlag");
								if (readFlag != null) {
									deviceCommunicationObject.ReadEnabled = readFlag == "Enabled";
								} else {
									deviceCommunicationObject.ReadEnabled = rwtDefaults.Item1;
								}
								string writeFlag = (string)comObjectInstanceRefElement.Attribute("WriteFlag");
								if (writeFlag != null) {
									deviceCommunicationObject.WriteEnabled = writeFlag == "Enabled";
								} else {
									deviceCommunicationObject.WriteEnabled = rwtDefaults.Item2;
								}
								string transmitFlag = (string)comObjectInstanceRefElement.Attribute("TransmitFlag");
								if (transmitFlag != null) {
									deviceCommunicationObject.TransmitEnabled = transmitFlag == "Enabled";
								} else {
									deviceCommunicationObject.TransmitEnabled = rwtDefaults.Item3;
								}
								deviceCommunicationObjects.Add(deviceCommunicationObject);
							}
						}
					}
				}

				device.DeviceCommunicationObjects = deviceCommunicationObjects.ToArray();
			}

			/// <summary>
			/// Loads and caches one application program from its own XML file in the extracted
			/// archive, building a CommunicationObject for every ComObjectRef and recording its
			/// default flags.
			/// </summary>
			private ApplicationProgram GetApplicationProgram(string applicationProgramId) {

				ApplicationProgram result;
				if (_applicationPrograms.TryGetValue(applicationProgramId, out result)) return result;

				_log.InfoFormat("Read application program {0}", applicationProgramId);

				string[] idComponents = applicationProgramId.Split('_');
				string manufacturerId = idComponents[0];

				// Program files sit in a folder named after the manufacturer part of the ID,
				// before the first underscore.
				string fileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(_tempDirectory, manufacturerId, applicationProgramId + ".xml"));
				XDocument appProgInstallDoc = LoadXmlDocument(fileName);
				XNamespace xmlns = appProgInstallDoc.Root.Name.Namespace;

				XElement manufacturerElement = appProgInstallDoc.Element(xmlns + "KNX").Element(xmlns + "ManufacturerData")
					.Elements(xmlns + "Manufacturer").FirstOrDefault(
					m => (string)m.Attribute("RefId") == manufacturerId);

				// Null results are not cached, so every device with this program ID loads the file
				// again.
				if (manufacturerElement == null) return null;

				XElement applicationProgramElement = manufacturerElement.Element(xmlns + "ApplicationPrograms").Elements(xmlns + "ApplicationProgram").FirstOrDefault(
					m => (string)m.Attribute("Id") == applicationProgramId);

				if (applicationProgramElement == null) return null;

				result = new ApplicationProgram();
				// Reads hexadecimal fields at fixed offsets, so the ID must follow the
				// M-XXXX_A-XXXX-XX-XXXX layout. For M-00FA_A-0020-09-0ABC the offsets give 0x00FA
				// (250), 0x0020 (32) and 0x09 (9). The fourth argument is read from offset 23 only
				// when the ID is at least 27 characters long with an O at index 22; otherwise it
				// is 0.
				result.ID = new KnxApplicationProgramID(Convert.ToUInt16(applicationProgramId.Substring(2, 4), 16), Convert.ToUInt16(applicationProgramId.Substring(9, 4), 16),
				                                        Convert.ToByte(applicationProgramId.Substring(14, 2), 16),
				                                        (applicationProgramId.Length >= 27 && applicationProgramId[22] == 'O') ? Convert.ToUInt16(applicationProgramId.Substring(23, 4), 16) : (ushort) 0);

				XElement languagesElement = manufacturerElement.Element(xmlns + "Languages");
				TranslatedText name = null;
				if (languagesElement != null) {
					name = GetTranslations(languagesElement, applicationProgramId, applicationProgramId, "Name");
				}
				// Without translations the name falls back to the plain attribute under a null
				// culture.
				if (name == null || !name.Any()) {
					name = new TranslatedText(new CultureAndText(null, (string)applicationProgramElement.Attribute("Name")));
				}
				result.Name = name;

				XElement staticElement = applicationProgramElement.Element(xmlns + "Static");
				List<CommunicationObject> communicationObjects = new List<CommunicationObject>();
				XElement comObjectTableElem = staticElement.Element(xmlns + "ComObjectTable");
				if (comObjectTableElem != null) {
					Dictionary<string, CommunicationObject> comObjectMap = new Dictionary<string, CommunicationObject>();
					Dictionary<string, Tuple<bool, bool, bool>> comObjectRWTFlagsMap = new Dictionary<string, Tuple<bool, bool, bool>>();
					// Base ComObjects only serve as templates here; they are not added to the
					// result or to the context's dictionaries.
					foreach (XElement comObjectElem in comObjectTableElem.Elements(xmlns + "ComObject")) {
						string comObjectId = (string)comObjectElem.Attribute("Id");

						CommunicationObject comObject = new CommunicationObject {
							ApplicationProgram = result,
							Number = (ushort)(uint)comObjectElem.Attribute("Number"),
							LengthInBit = GetLengthInBitFromXmlObjectSize((string)comObjectElem.Attribute("ObjectSize")),
							DefaultWriteEnabled = (string)comObjectElem.Attribute("WriteFlag") == "Enabled",
							DefaultReadEnabled = (string)comObjectElem.Attribute("ReadFlag") == "Enabled",
							DefaultTransmitEnabled = (string)comObjectElem.Attribute("TransmitFlag") == "Enabled"
						};

						TranslatedText text = null;
						if (languagesElement != null) {
							text = GetTranslations(languagesElement, applicationProgramId, comObjectId, "Text");
						}
						if (text == null || !text.Any()) {
							text = new TranslatedText(new CultureAndText(null, (string)comObjectElem.Attribute("Text")));
						}
						comObject.Name = text;

						TranslatedText functionText = null;
						if (languagesElement != null) {
							functionText = GetTranslations(languagesElement, applicationProgramId, comObjectId, "FunctionText");
						}
						if (functionText == null || !functionText.Any()) {
							functionText = new TranslatedText(new CultureAndText(null, (string)comObjectElem.Attribute("FunctionText")));
						}
						comObject.Function = functionText;

						comObjectMap.Add(comObjectId, comObject);
						comObjectRWTFlagsMap.Add(comObjectId, Tuple.Create(comObject.DefaultReadEnabled, comObject.DefaultWriteEnabled, comObject.DefaultTransmitEnabled));
					}
					{
						// Each ComObjectRef becomes its own CommunicationObject, copying number,
						// length and texts from its base and then applying the ref's own size,
						// texts and flags.
						XElement comObjectRefsElem = staticElement.Element(xmlns + "ComObjectRefs");
						if (comObjectRefsElem != null) {
							foreach (XElement comObjectRefElem in comObjectRefsElem.Elements(xmlns + "ComObjectRef")) {
								string comObjectRefId = (string)comObjectRefElem.Attribute("Id");
								string comObjectRefRefId = (string)comObjectRefElem.Attribute("RefId");
								// A ref pointing at an unknown ComObject Id makes the lookup
								// throw.
								CommunicationObject comObject = comObjectMap[comObjectRefRefId];
								CommunicationObject comObjectRef = new CommunicationObject {
									ApplicationProgram = result,
									Number = comObject.Number,
									LengthInBit = comObject.LengthInBit,
									Name = comObject.Name,
									Function = comObject.Function
								};
								// The unique number is the text after the last hyphen of the ref
								// Id; an Id whose suffix is 12 gives UniqueNumber 12, and an Id
								// without hyphens is parsed whole.
								int lastHyphen = comObjectRefId.LastIndexOf('-');
								comObjectRef.UniqueNumber = Convert.ToInt32(comObjectRefId.Substring(lastHyphen + 1), CultureInfo.InvariantCulture);
								if (comObjectRefElem.Attribute("ObjectSize") != null) {
									comObjectRef.LengthInBit = GetLengthInBitFromXmlObjectSize((string)comObjectRefElem.Attribute("ObjectSize"));
								}

								if (comObjectRefElem.Attribute("Text") != null) {
									TranslatedText text = null;
									if (languagesElement != null) {
										text = GetTranslations(languagesElement, applicationProgramId, comObjectRefId, "Text");
									}
									if (text == null || !text.Any()) {
										text = new TranslatedText(new CultureAndText(null, (string)comObjectRefElem.Attribute("Text")));
									}
									comObjectRef.Name = text;
								}

								if (comObjectRefElem.Attribute("FunctionText") != null) {
									TranslatedText functionText = null;
									if (languagesElement != null) {
										functionText = GetTranslations(languagesElement, applicationProgramId, comObjectRefId, "FunctionText");
									}
									if (functionText == null || !functionText.Any()) {
										functionText = new TranslatedText(new CultureAndText(null, (string)comObjectRefElem.Attribute("FunctionText")));
									}
									comObjectRef.Function = functionText;
								}

								_communicationObjects.Add(comObjectRefId, comObjectRef);
								communicationObjects.Add(comObjectRef);

								// Flags start from the base ComObject and are overridden per
								// attribute present on the ref, then stored both on the object and
								// in the context for ProcessDevice.
								Tuple<bool, bool, bool> rwtFlags = comObjectRWTFlagsMap[comObjectRefRefId];
								bool read = rwtFlags.Item1;
								bool write = rwtFlags.Item2;
								bool transmit = rwtFlags.Item3;
								if (comObjectRefElem.Attribute("ReadFlag") != null) {
									read = (string)comObjectRefElem.Attribute("ReadFlag") == "Enabled";
								}
								if (comObjectRefElem.Attribute("WriteFlag") != null) {
									write = (string)comObjectRefElem.Attribute("WriteFlag") == "Enabled";
								}
								if (comObjectRefElem.Attribute("TransmitFlag") != null) {
									transmit = (string)comObjectRefElem.Attribute("TransmitFlag") == "Enabled";
								}
								comObjectRef.DefaultReadEnabled = read;
								comObjectRef.DefaultWriteEnabled = write;
								comObjectRef.DefaultTransmitEnabled = transmit;
								_communicationObjectDefaultRWTFlags.Add(comObjectRefId, Tuple.Create(read, write, transmit));
							}
						}
					}
				}

				// Holds the ref-based objects only, in the order the refs appear.
				result.CommunicationObjects = communicationObjects.ToArray();
				_applicationPrograms.Add(applicationProgramId, result);
				return result;
			}

			/// <summary>
			/// Reads the translations of one attribute of a translation element, one entry per language that has it.
			/// </summary>
			/// <param name="languagesElement">The element holding the languages</param>
			/// <param name="unitId">The id of the translation unit</param>
			/// <param name="elementId">The id of the translated element</param>
			/// <param name="attributeName">The name of the translated attribute</param>
			/// <returns>The translations found</returns>
			private static TranslatedText GetTranslations(XElement languagesElement, string unitId, string elementId, string attributeName) {
				// Culture comes from CultureInfo.GetCultureInfo, which throws for an identifier it
				// does not know. Entries keep the order of the Language elements, and an empty
				// result is treated by callers the same as null.
				TranslatedText result = new TranslatedText();
				XNamespace xmlns = languagesElement.Name.Namespace;
				foreach (XElement languageElement in languagesElement.Elements(xmlns + "Language")) {
					string languageId = (string)languageElement.Attribute("Identifier");
					CultureInfo languageCulture = CultureInfo.GetCultureInfo(languageId);

					XElement translationUnitElement = languageElement.Elements(xmlns + "TranslationUnit").FirstOrDefault(
						u => (string)u.Attribute("RefId") == unitId);
					if (translationUnitElement != null) {
						XElement translationElementElement = translationUnitElement.Elements(xmlns + "TranslationElement").FirstOrDefault(
							e => (string)e.Attribute("RefId") == elementId);
						if (translationElementElement != null) {
							XElement translationElement = translationElementElement.Elements(xmlns + "Translation").FirstOrDefault(
								t => (string)t.Attribute("AttributeName") == attributeName);
							if (translationElement != null) {
								result.Add(languageCulture, (string)translationElement.Attribute("Text"));
							}
						}
					}
				}
				return result;
			}

			#endregion

			#region IDisposable members

			/// <summary>
			/// Setting the path to null makes a second call do nothing.
			/// </summary>
			public void Dispose() {
				if (_tempDirectory != null) {
					Directory.Delete(_tempDirectory, true);
					_tempDirectory = null;
				}
			}
			#endregion
		}

		/// <summary>
		/// Options for import operation, may be derived to customize for specific projects
		/// </summary>
		public class ImportOptions {

			/// <summary>
			/// Defaults import all group addresses and no devices, format addresses as three-level,
			/// and name datapoints as address plus name.
			/// </summary>
			public ImportOptions() {
				this.ImportGroupAddresses = true;
				this.GroupAddressFormat = GroupAddressFormat.ThreeLevel;
				this.GroupAddressNameFormat = GroupAddressNameFormat.AddressAndName;
				this.DefinedField = "$m_$s_$a";
				this.ImportDevices = false;
				this.ProcessPortName = "KNX";
			}

			/// <summary>
			/// Determines if group addresses should be imported or not
			/// </summary>
			public bool ImportGroupAddresses { get; set; }

			/// <summary>
			/// The group address format used when generating datapoint addresses
			/// </summary>
			public GroupAddressFormat GroupAddressFormat { get; set; }

			/// <summary>
			/// The group address format used when generating datapoint names from group address names
			/// </summary>
			public GroupAddressNameFormat GroupAddressNameFormat { get; set; }

			/// <summary>
			/// The pre-defined text field used when GroupAddressNameFormat.UserDefined
			/// </summary>
			public string DefinedField { get; set; }

			/// <summary>
			/// Determines if devices should be imported or not
			/// </summary>
			public bool ImportDevices { get; set; }

			/// <summary>
			/// The process port name with which the created items should be associated
			/// </summary>
			public string ProcessPortName { get; set; }

			/// <summary>
			/// The output object callback
			/// </summary>
			[Browsable(false)]
			public IOutputCallback OutputCallback {
				get; set;
			}

			/// <summary>
			/// Override to control import of a specific group address
			/// </summary>
			/// <param name="address">Group address to check</param>
			/// <returns>True if the group address should be imported, false if not</returns>
			public virtual bool IsSelectedForImport(GroupAddress address) {
				return ImportGroupAddresses;
			}

			/// <summary>
			/// Override to change how datapoint addresses are constructed from the group address
			/// </summary>
			/// <param name="address">The group address form the ets4 project file</param>
			/// <returns>The datapoint address to be used</returns>
			public virtual string FormatDatapointAddress(GroupAddress address) {
				// Three formats of the same raw value. Example 0x0A05: Hexadecimal gives 0A05,
				// TwoLevel gives 01/0517 (top 5 bits, then low 11 bits), and ThreeLevel gives
				// 01/2/005 (top 5 bits, next 3 bits, low byte). Any other format value falls to
				// ThreeLevel.
				if (address.Address == null) {
					return String.Empty;
				}
				switch (GroupAddressFormat) {
					case GroupAddressFormat.Hexadecimal:
						return String.Format("{0:X4}", address.Address);
					case GroupAddressFormat.TwoLevel:
						return String.Format("{0:00}/{1:0000}", (address.Address & 0xf800) >> 11, address.Address & 0x07ff);
					case GroupAddressFormat.ThreeLevel:
					default:
						return String.Format("{0:00}/{1:0}/{2:000}", (address.Address & 0xf800) >> 11, (address.Address & 0x0700) >> 8, address.Address & 0x00ff);
				}
			}

			/// <summary>
			/// Override to change how datapoint names are constructed from group address names
			/// </summary>
			/// <param name="address">The group address form the ets4 project file</param>
			/// <returns>The datapoint name to be used</returns>
			public virtual string FormatDatapointName(GroupAddress address) {
				StringBuilder sb = new StringBuilder();
				// AddressAndPath appends every parent range name, or only the top one for
				// TwoLevel. With parents Lighting and Floor 1 and name Kitchen at 0x0A05 in
				// ThreeLevel this gives "01/2/005 Lighting/Floor 1/Kitchen".
				switch (this.GroupAddressNameFormat) {
					case GroupAddressNameFormat.AddressAndName:
						sb.Append(FormatDatapointAddress(address));
						sb.Append(" ");
						sb.Append(address.Name);
						break;
					case GroupAddressNameFormat.AddressAndPath:
						sb.Append(FormatDatapointAddress(address));
						sb.Append(" ");
						if (GroupAddressFormat == GroupAddressFormat.TwoLevel) {
							if (address.ParentNames.Length > 0) {
								sb.Append(address.ParentNames[0]);
								sb.Append("/");
							}
						} else {
							for (int parentIndex = 0; parentIndex < address.ParentNames.Length; parentIndex++) {
								sb.Append(address.ParentNames[parentIndex]);
								sb.Append("/");
							}
						}
						sb.Append(address.Name);
						break;
					case GroupAddressNameFormat.UserDefined:
						// The template is split on underscores: $m is the top parent name, $i the
						// second, $s the address name and $a the formatted address, and any other
						// token is copied as is. The parts are rejoined with underscores, so the
						// default $m_$s_$a gives Lighting_Kitchen_01/2/005. A missing parent
						// leaves an empty part but keeps its separator, and literal text cannot
						// contain an underscore.
						String[] templ = this.DefinedField.Split('_');
						for (int formatPart = 0; formatPart < templ.Length; formatPart++) {
							switch (templ[formatPart]) {
								case "$m":
									{
										if (address.ParentNames.Length > 0 && address.ParentNames[0] != null) {
											sb.Append(address.ParentNames[0]);
										} else {
											sb.Append("");
										}
									}
									break;
								case "$i":
									{
										if (address.ParentNames.Length > 1 && address.ParentNames[1] != null) {
											sb.Append(address.ParentNames[1]);
										} else {
											sb.Append("");
										}
									}
									break;
								case "$s":
									sb.Append(address.Name);
									break;
								case "$a":
									sb.Append(FormatDatapointAddress(address));
									break;
								default:
									sb.Append(templ[formatPart]);
									break;
							}
							if (formatPart != (templ.Length - 1)) {
								sb.Append("_");
							}
						}
						break;
				}
				return sb.ToString();
			}

			/// <summary>
			/// Override to control import of a specific device
			/// </summary>
			/// <param name="device">Device to check</param>
			/// <returns>True if the device should be imported, false if not</returns>
			public virtual bool IsSelectedForImport(Device device) {
				return ImportDevices;
			}

			/// <summary>
			/// Override to change how datapoint addresses are constructed from the device individual address
			/// </summary>
			/// <param name="device">The device form the ets4 project file</param>
			/// <returns>The datapoint address to be used</returns>
			public virtual string FormatDatapointAddress(Device device) {
				// Needs an assigned individual address; Value throws InvalidOperationException for
				// unassigned devices. 0x1203 gives #01.02.003.
				return String.Format("#{0:00}.{1:00}.{2:000}",
					(device.IndividualAddress.Value & 0xf000) >> 12,
					(device.IndividualAddress.Value & 0x0f00) >> 8,
					device.IndividualAddress.Value & 0x00ff);
			}

			/// <summary>
			/// Override to change how datapoint names are constructed from device names
			/// </summary>
			/// <param name="device">The device form the ets4 project file</param>
			/// <returns>The datapoint name to be used</returns>
			public virtual string FormatDatapointName(Device device) {
				// The same address without its leading # is followed by the device name.
				return FormatDatapointAddress(device).Substring(1) + " " + device.Name;
			}

			/// <summary>
			/// Override to change the name of the process port that the datapoints should be associated with.
			/// </summary>
			/// <returns>The process port name</returns>
			public virtual string GetProcessPortName() {
				return ProcessPortName;
			}

			/// <summary>
			/// Override to determine which datapoint type applies to a given group address.
			/// </summary>
			public virtual string GetDatapointType(GroupAddress groupAddress, IEnumerable<DeviceCommunicationObject> deviceCommunicationObjects) {
				// The base returns null, leaving the type empty when every other lookup has
				// failed.
				return null;
			}

			/// <summary>
			/// Override to take care of reporting as desired
			/// </summary>
			/// <param name="level">Level of output</param>
			/// <param name="dataItem">Related data object</param>
			/// <param name="errorCode">Specific code identifying the output</param>
			/// <param name="msg">Message to output</param>
			public virtual void Report(OutputReportLevel level, object dataItem, int errorCode, String msg) {
				// Every report is logged at Info level whatever its level, then forwarded with the
				// import category when a callback is set.
				_log.Info(msg);
				if (OutputCallback != null) {
					OutputCallback.Report(OutputCategory.KnxProjectDataImport, level, dataItem, errorCode, msg, String.Empty, 0, 0);
				}
			}

			/// <summary>
			/// Override to give UI a chance to display the current state of full user defined template
			/// </summary>
			public virtual string GetUserDefinedText() {
				return this.DefinedField;
			}

		}

		/// <summary>
		/// Comparer for communication objects
		/// </summary>
		private class CommunicationObjectComparer : IComparer<CommunicationObject> {

			/// <summary>
			/// Fixed cultures make the sort independent of the machine's culture settings.
			/// </summary>
			private static readonly CultureInfo English = new CultureInfo("en");
			private static readonly CultureInfo German = new CultureInfo("de");

			/// <summary>
			/// Orders by number, then bit length, then name and function, each compared first in
			/// English, then German, then the null-culture text, and finally by unique number. This
			/// gives info files a stable object order.
			/// </summary>
			public int Compare(CommunicationObject x, CommunicationObject y) {
				int result = 0;
				result = Comparer<ushort>.Default.Compare(x.Number, y.Number);
				if (result == 0) {
					result = Comparer<ushort>.Default.Compare(x.LengthInBit, y.LengthInBit);
				}
				if (result == 0) {
					result = Comparer<String>.Default.Compare(x.Name[English, true], y.Name[English, true]);
					if (result == 0) result = Comparer<String>.Default.Compare(x.Name[German, true], y.Name[German, true]);
					// The exact lookup with acceptSamePrimary false finds only the untranslated
					// fallback text.
					if (result == 0) result = Comparer<String>.Default.Compare(x.Name[null, false], y.Name[null, false]);
				}
				if (result == 0) {
					result = Comparer<String>.Default.Compare(x.Function[English, true], y.Function[English, true]);
					if (result == 0) result = Comparer<String>.Default.Compare(x.Function[German, true], y.Function[German, true]);
					if (result == 0) result = Comparer<String>.Default.Compare(x.Function[null, false], y.Function[null, false]);
				}
				if (result == 0) {
					result = Comparer<int>.Default.Compare(x.UniqueNumber, y.UniqueNumber);
				}
				return result;
			}
		}

		/// <summary>
		/// Helper class for rule matching
		/// </summary>
		private class RuleStringComparer {

			private readonly Regex _regex;
			private readonly string _literal;
			private readonly bool _ignoreCase;
			private readonly PropertyInfo _originalProp;

			public RuleStringComparer(string pattern)
				: this(pattern, null) {
			}

			/// <summary>
			/// Patterns are R[regex] or L[literal], with an optional i after the closing bracket
			/// for case-insensitive matching; anything else is a case-sensitive literal. The last
			/// closing bracket ends the body, so R[[0-9]+]i yields the regex [0-9]+ and ignores
			/// case.
			/// </summary>
			public RuleStringComparer(string pattern, Type type) {
				if (pattern.StartsWith("R[")) {
					int closeSquareBracket = pattern.LastIndexOf(']');
					_ignoreCase = pattern.IndexOf('i', closeSquareBracket + 1) >= 0;
					_regex = new Regex(pattern.Substring(2, closeSquareBracket - 2), _ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
				} else if (pattern.StartsWith("L[")) {
					int closeSquareBracket = pattern.LastIndexOf(']');
					_ignoreCase = pattern.IndexOf('i', closeSquareBracket + 1) >= 0;
					_literal = pattern.Substring(2, closeSquareBracket - 2);
				} else {
					_literal = pattern;
					_ignoreCase = false;
				}

				// A literal may hold one O[Property] placeholder, resolved against the given type.
				// Only FeedbackObjectRule passes a type, CommunicationObject, so there O[Name] and
				// O[Function] refer to the texts of the writing object.
				if (_literal != null && _literal.Contains("O[")) {
					int startIndex = _literal.IndexOf("O[");
					int closeSquareBracket = _literal.LastIndexOf(']');
					string propName = _literal.Substring(startIndex + 2, closeSquareBracket - startIndex - 2);
					_originalProp = type.GetProperty(propName);
				}
			}

			public bool IsMatch(string str) {
				return IsMatch(str, null, null);
			}

			/// <summary>
			/// A regex pattern rejects a null input. A literal is compared as a whole after any
			/// placeholder is filled. Example: L[O[Name] status]i with a writing object named Light
			/// becomes "Light status" and matches "light status".
			/// </summary>
			public bool IsMatch(string str, object original, CultureInfo language) {
				if (_regex != null) {
					if (str == null) return false;
					else if (!_regex.IsMatch(str)) return false;
				}
				if (_literal != null) {
					string literal = _literal;
					if (_originalProp != null) {
						if (original == null) return false;
						string originalStr;
						if (_originalProp.PropertyType == typeof(TranslatedText)) {
							TranslatedText text = (TranslatedText)_originalProp.GetValue(original, null);
							// TranslatedText properties are read in the rule's language, so a rule
							// without a language only sees untranslated fallback texts.
							originalStr = text[language];
						} else {
							originalStr = (string)_originalProp.GetValue(original, null);
						}
						int startIndex = literal.IndexOf("O[");
						int closeSquareBracket = literal.LastIndexOf(']');
						literal = literal.Substring(0, startIndex) + originalStr + literal.Substring(closeSquareBracket + 1);
					}
					if (str == null || string.Compare(str, literal, _ignoreCase) != 0) return false;
				}

				return true;
			}

		}

		/// <summary>
		/// Matches application programs by name and ID for the pooling guess. A name rule without a
		/// Language attribute only sees untranslated names, because a lookup by null culture finds
		/// no translated entries.
		/// </summary>
		private class ApplicationProgramRule {

			private readonly RuleStringComparer _nameComparer;
			private readonly RuleStringComparer _idComparer;
			private readonly CultureInfo _language;
			private readonly double _weight;
			private readonly bool? _hasPooledCommunicationObjects;

			public ApplicationProgramRule(XElement rule) {
				string name = (string)rule.Attribute("Name");
				if (name != null) {
					_nameComparer = new RuleStringComparer(name);
				}
				string language = (string)rule.Attribute("Language");
				if (language != null) {
					_language = new CultureInfo(language);
				}
				string appProgId = (string)rule.Attribute("ApplicationProgramId");
				if (appProgId != null) {
					_idComparer = new RuleStringComparer(appProgId);
				}
				if (rule.Attribute("Weight") != null) {
					_weight = (double)rule.Attribute("Weight");
				} else {
					// Weights default to 10 when the attribute is absent.
					_weight = 10.0;
				}
				if (rule.Attribute("HasPooledCommunicationObjects") != null) {
					_hasPooledCommunicationObjects = (bool)rule.Attribute("HasPooledCommunicationObjects");
				}
			}

			/// <summary>
			/// Every comparer that is present must match; a rule with none matches every program.
			/// </summary>
			public bool Eval(ApplicationProgram applicationProgram) {
				if (_nameComparer != null) {
					string name = applicationProgram.Name[_language];
					if (!_nameComparer.IsMatch(name)) return false;
				}
				if (_idComparer != null) {
					string id = applicationProgram.ID.ToString();
					if (!_idComparer.IsMatch(id)) return false;
				}

				return true;
			}

			public double Weight {
				get { return _weight; }
			}

			public bool? HasPooledCommunicationObjects {
				get { return _hasPooledCommunicationObjects; }
			}


		}

		/// <summary>
		/// Scores datapoint types for communication objects of one bit length; GuessDatapointType
		/// multiplies a candidate's weight by the rule weight on a match, and a weight of 0 removes
		/// it.
		/// </summary>
		private class DatapointTypeRule {

			private readonly ushort _lengthInBit;
			private readonly RuleStringComparer _nameComparer;
			private readonly RuleStringComparer _functionComparer;
			private readonly RuleStringComparer _nameOrFunctionComparer;
			private readonly CultureInfo _language;
			private readonly double _weight;
			private readonly string _datapointType;

			public DatapointTypeRule(XElement rule) {
				// LengthInBit is required; without it the uint cast throws while the rules load.
				_lengthInBit = (ushort)(uint)rule.Attribute("LengthInBit");
				string name = (string)rule.Attribute("Name");
				if (name != null) {
					_nameComparer = new RuleStringComparer(name);
				}
				string function = (string)rule.Attribute("Function");
				if (function != null) {
					_functionComparer = new RuleStringComparer(function);
				}
				string nameOrFunction = (string)rule.Attribute("NameOrFunction");
				if (nameOrFunction != null) {
					_nameOrFunctionComparer = new RuleStringComparer(nameOrFunction);
				}
				string language = (string)rule.Attribute("Language");
				if (language != null) {
					_language = new CultureInfo(language);
				}
				if (rule.Attribute("Weight") != null) {
					_weight = (double)rule.Attribute("Weight");
				} else {
					_weight = 10.0;
				}
				_datapointType = (string)rule.Attribute("DatapointType");
			}

			/// <summary>
			/// The length must match exactly, and each text comparer present must match.
			/// NameOrFunction is satisfied by either the name or the function text.
			/// </summary>
			public bool Eval(CommunicationObject communicationObject) {
				if (communicationObject.LengthInBit != _lengthInBit) return false;
				if (_nameComparer != null) {
					string name = communicationObject.Name[_language];
					if (!_nameComparer.IsMatch(name)) return false;
				}
				if (_functionComparer != null) {
					string function = communicationObject.Function[_language];
					if (!_functionComparer.IsMatch(function)) return false;
				}
				if (_nameOrFunctionComparer != null) {
					string name = communicationObject.Name[_language];
					if (!_nameOrFunctionComparer.IsMatch(name)) {
						string function = communicationObject.Function[_language];
						if (!_nameOrFunctionComparer.IsMatch(function)) return false;
					}
				}

				return true;
			}

			public double Weight {
				get { return _weight; }
			}

			/// <summary>
			/// The attribute is expected without the DatapointTypes\ prefix, which this getter adds
			/// so the result compares with the candidate keys.
			/// </summary>
			public string DatapointType {
				get {
					return "DatapointTypes\\" + _datapointType;
				}
			}

		}

		/// <summary>
		/// Decides whether a candidate object on the same device is the feedback object for a
		/// writing object; texts of the writing object can be referenced through O[...]
		/// placeholders.
		/// </summary>
		private class FeedbackObjectRule {

			private ushort? _lengthInBit;
			private RuleStringComparer _nameComparer;
			private RuleStringComparer _functionComparer;
			private RuleStringComparer _nameOrFunctionComparer;
			private CultureInfo _language;
			private double _weight;
			private bool _isFeedbackObject;

			public FeedbackObjectRule(XElement rule) {
				this._lengthInBit = (ushort?)(uint?)rule.Attribute("LengthInBit");
				string name = (string)rule.Attribute("Name");
				if (name != null) {
					_nameComparer = new RuleStringComparer(name, typeof(CommunicationObject));
				}
				string function = (string)rule.Attribute("Function");
				if (function != null) {
					_functionComparer = new RuleStringComparer(function, typeof(CommunicationObject));
				}
				string nameOrFunction = (string)rule.Attribute("NameOrFunction");
				if (nameOrFunction != null) {
					_nameOrFunctionComparer = new RuleStringComparer(nameOrFunction, typeof(CommunicationObject));
				}
				string language = (string)rule.Attribute("Language");
				if (language != null) {
					_language = new CultureInfo(language);
				}
				if (rule.Attribute("Weight") != null) {
					_weight = (double)rule.Attribute("Weight");
				} else {
					_weight = 10.0;
				}
				if (rule.Attribute("IsFeedbackObject") != null) {
					_isFeedbackObject = (bool)rule.Attribute("IsFeedbackObject");
				} else {
					// Rules without the attribute confirm feedback objects; setting it to false
					// lets a rule veto candidates.
					_isFeedbackObject = true;
				}
			}

			/// <summary>
			/// Checks the candidate's merged defaults rather than the instance flags: it must read
			/// or transmit by default and must not be writable by default, besides having the
			/// writing object's bit length.
			/// </summary>
			public bool Eval(CommunicationObject communicationObject, CommunicationObject originalCommunicationObject) {
				if (communicationObject.LengthInBit != originalCommunicationObject.LengthInBit) return false;
				if (!communicationObject.DefaultReadEnabled && !communicationObject.DefaultTransmitEnabled) return false;
				if (communicationObject.DefaultWriteEnabled) return false;
				if (_nameComparer != null) {
					string name = communicationObject.Name[_language];
					if (!_nameComparer.IsMatch(name, originalCommunicationObject, _language)) return false;
				}
				if (_functionComparer != null) {
					string function = communicationObject.Function[_language];
					if (!_functionComparer.IsMatch(function, originalCommunicationObject, _language)) return false;
				}
				if (_nameOrFunctionComparer != null) {
					string name = communicationObject.Name[_language];
					if (!_nameOrFunctionComparer.IsMatch(name, originalCommunicationObject, _language)) {
						string function = communicationObject.Function[_language];
						if (!_nameOrFunctionComparer.IsMatch(function, originalCommunicationObject, _language)) return false;
					}
				}

				return true;
			}

			public double Weight {
				get { return _weight; }
			}

			public bool IsFeedbackObject {
				get { return _isFeedbackObject; }
			}

		}

		/// <summary>
		/// Chosen from the ETS4 GroupAddressStyle attribute or the heuristic in PrepareReturnData,
		/// and used by ImportOptions to format addresses.
		/// </summary>
		public enum GroupAddressFormat {
			Hexadecimal,
			TwoLevel,
			ThreeLevel
		}

		/// <summary>
		/// Selects the naming scheme in ImportOptions.FormatDatapointName; UserDefined reads
		/// DefinedField as its template.
		/// </summary>
		public enum GroupAddressNameFormat {
			AddressAndName,
			AddressAndPath,
			UserDefined
		}

	}

}
