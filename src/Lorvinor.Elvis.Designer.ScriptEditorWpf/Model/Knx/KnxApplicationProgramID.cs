/*
 * Identifies a KNX application program by manufacturer, program number, version and optional
 * original manufacturer, and loads per-program data from an XML file named after that identifier.
 * GetAppplicationProgramInfo builds the file name from ToString and parses the file into a
 * KnxApplicationProgramInfo. It keeps the result in a static cache shared by all callers. Each
 * info object maps communication object unique numbers to datapoint types and to feedback objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lorvinor.Elvis.Designer.Model.Knx
{
	//See section 3.1.2.4 of the KNX specification (V1.1a) for the definitions of these terms
	//See also section 4.5.1.3.2 of the KNX specification (V1.1a) for how these information items are combined into a 32-bit wide, natural number
	public class KnxApplicationProgramID
	{
		public KnxApplicationProgramID(ushort manufacturerID, ushort number, byte version, ushort originalManufacturerID)
		{
			ManufacturerID = manufacturerID;
			Number = number;
			Version = version;
			OriginalManufacturerID = originalManufacturerID;
		}

		/// <summary>
		/// An original manufacturer of 0 means none, and ToString leaves it out.
		/// </summary>
		public KnxApplicationProgramID(ushort manufacturerID, ushort number, byte version)
			: this(manufacturerID, number, version, 0)
		{
		}

		public ushort ManufacturerID
		{ get; private set; }

		public ushort Number
		{ get; private set; }

		public byte Version
		{ get; private set; }

		public ushort OriginalManufacturerID
		{ get; private set; }

		/// <summary>
		/// Formats each field as fixed-width uppercase hex, e.g. manufacturer 0x83, number 0x12 and
		/// version 0x10 give M-0083_A-0012-10. An original manufacturer of 1 appends -O0001. This
		/// text is the XML file name used for lookups.
		/// </summary>
		public override string ToString()
		{
			if (OriginalManufacturerID == 0)
				return string.Format("M-{0:X4}_A-{1:X4}-{2:X2}", ManufacturerID, Number, Version);
			else
				return string.Format("M-{0:X4}_A-{1:X4}-{2:X2}-O{3:X4}",
									 ManufacturerID, Number, Version, OriginalManufacturerID);
		}

		public override bool Equals(object obj)
		{
			var key = obj as KnxApplicationProgramID;
			if (key == null)
				return false;

			return Equals(key);
		}

		public bool Equals(KnxApplicationProgramID other)
		{
			return other.ManufacturerID == ManufacturerID
				&& other.Number == Number
				&& other.Version == Version
				&& other.OriginalManufacturerID == OriginalManufacturerID;
		}

		/// <summary>
		/// OriginalManufacturerID is left out, so IDs that differ only there share a hash. Equal
		/// IDs still hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return (ManufacturerID << 24) | (Number << 8) | (Version);
		}
	}

	/// <summary>
	/// This class holds important information about each Communication Object:
	/// - Datapoint Type
	/// </summary>
	public class KnxApplicationProgramInfo
	{
		private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(
				System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#region Private fields

		private static Dictionary<KnxApplicationProgramID, KnxApplicationProgramInfo> _cachedAppplicationProgramInfoLookup;
		private bool _isDummyOrHasPooledCommunicationObjects;
		/// <summary>
		/// Maps a unique number to its (main, sub) datapoint type. It stays null when the document
		/// has no ComObjects element.
		/// </summary>
		private Dictionary<int, Tuple<int, int>> _communicationObjectDatapointTypes;
		/// <summary>
		/// Maps a unique number to its feedback object's number. It is created only when some
		/// object has a Feedback attribute.
		/// </summary>
		private Dictionary<int, int> _feedbackCommunicationObjects;
		#endregion

		public KnxApplicationProgramInfo(XDocument doc)
		{
			// Either attribute, when missing, counts as false.
			_isDummyOrHasPooledCommunicationObjects = ((bool?)doc.Root.Attribute("IsDummy") ?? false)
                || ((bool?)doc.Root.Attribute("HasPooledCommunicationObjects") ?? false);

			XElement communicationObjectsElement = doc.Root.Element("ComObjects");
			if (communicationObjectsElement != null)
			{
				_communicationObjectDatapointTypes = new Dictionary<int, Tuple<int, int>>();
				foreach (XElement objectInfo in communicationObjectsElement.Elements("ComObject"))
				{
					// UniqueNumber must be present, because the int cast rejects a missing
					// attribute. A number repeated in either dictionary makes Add throw.
					int uniqueNumber = (int)objectInfo.Attribute("UniqueNumber");
					string datapointStr = (string)objectInfo.Attribute("DatapointType");
					if (!string.IsNullOrEmpty(datapointStr))
					{
						//Convert datapoint type string to tuple
						int[] datapointTypeComponents = datapointStr.Split('.').Select(s => Convert.ToInt32(s)).ToArray();
						Tuple<int, int> communicationObjectDatapointType;
						// A type of 9.001 gives (9, 1), and a lone 1 gives (1, -1), where -1 means
						// no sub type. Parts beyond the second are ignored, and a part that is not
						// an integer makes Convert throw.
						if (datapointTypeComponents.Length == 1)
							communicationObjectDatapointType = Tuple.Create(datapointTypeComponents[0], -1);
						else
							communicationObjectDatapointType = Tuple.Create(datapointTypeComponents[0], datapointTypeComponents[1]);

						_communicationObjectDatapointTypes.Add(uniqueNumber, communicationObjectDatapointType);
					}

					var feedbackUniqueNumber = (int?)objectInfo.Attribute("Feedback");
					if (feedbackUniqueNumber != null)
					{
						if (_feedbackCommunicationObjects == null)
							_feedbackCommunicationObjects = new Dictionary<int, int>();

						_feedbackCommunicationObjects.Add(uniqueNumber, feedbackUniqueNumber.Value);
					}
				}
			}
		}



		#region Public Static Members

		/// <summary>
		/// When the XML file is missing, null is cached, so later calls for that ID return null
		/// without checking the disk again. A load or parse error propagates and nothing is cached.
		/// </summary>
		public static KnxApplicationProgramInfo GetAppplicationProgramInfo(KnxApplicationProgramID applicationProgram)
		{
			if (_cachedAppplicationProgramInfoLookup == null)
				_cachedAppplicationProgramInfoLookup = new Dictionary<KnxApplicationProgramID, KnxApplicationProgramInfo>();

			KnxApplicationProgramInfo retVal;
			if (!_cachedAppplicationProgramInfoLookup.TryGetValue(applicationProgram, out retVal))
			{
				var path = System.IO.Path.Combine(GetApplicationProgramInfoDirectory(), applicationProgram.ToString() + ".xml");
				if (System.IO.File.Exists(path))
				{
					_log.InfoFormat("Loading AppplicationProgramInfo for {0} from XML file", applicationProgram);
					XDocument info = XDocument.Load(path);
					retVal = new KnxApplicationProgramInfo(info);
				}
				_cachedAppplicationProgramInfoLookup.Add(applicationProgram, retVal);
			}
			return retVal;
		}
		#endregion


		#region Public Methods
		public bool IsDummyOrHasPooledCommunicationObjects()
		{
			return _isDummyOrHasPooledCommunicationObjects;
		}

		/// <returns>Main+Sub type or null if it wasn't possible to determine from the available information.</returns>
		public Tuple<int, int> GetCommunicationObjectDatapointType(int objectUniqueNumber)
		{
			// Returns null both when there is no communication object list and when the object has
			// no datapoint type.
			if (_communicationObjectDatapointTypes == null)
				return null;

			Tuple<int, int> retVal = null;
			if (_communicationObjectDatapointTypes.TryGetValue(objectUniqueNumber, out retVal))
			{
				return retVal;
			}

			return null;
		}

		/// <summary>
		/// Returns null unless the object carried a Feedback attribute.
		/// </summary>
		public int? GetFeedbackCommunicationObject(int objectUniqueNumber)
		{
			if (_feedbackCommunicationObjects == null)
				return null;

			int feedbackObjectUniqueNumber;
			if (_feedbackCommunicationObjects.TryGetValue(objectUniqueNumber, out feedbackObjectUniqueNumber))
				return feedbackObjectUniqueNumber;

			return null;
		}
		#endregion

		#region Public Static Methods

		/// <summary>
		/// Builds a fixed chain of folders under the machine-wide common application data folder.
		/// Nothing here creates the folder.
		/// </summary>
		public static string GetApplicationProgramInfoDirectory()
		{
			return System.IO.Path.Combine(new string[] {
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"IT GmbH", "Elvis", "3.1", "Designer", "ApplicationProgramInfo" });
		}
		#endregion
	}
}
