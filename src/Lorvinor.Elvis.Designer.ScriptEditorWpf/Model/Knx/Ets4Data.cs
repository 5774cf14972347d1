/*
 * Unpacks the XML and nested ZIP entries of a ZIP archive into a directory and returns the names
 * of the entries written. Entries under any baggages folder are skipped, and so are entries whose
 * resolved path falls outside the target directory. A failure on one entry is logged and the loop
 * goes on to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using log4net;

namespace Lorvinor.Elvis.Designer.Model.Knx
{
    internal class Ets4Data
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
         /// Extracts the XML and ZIP files of a ZIP file to a directory and returns the names of the extracted files
         /// </summary>
         /// <param name="zipFile"></param>
         /// <param name="directory"></param>
         /// <returns></returns>
         public static string[] ExtractZipContentToDir(string zipFile, string directory)
		{
			var contents = new List<string>();
			// A missing archive gives an empty array rather than an exception.
			zipFile = Path.GetFullPath(zipFile);
			if (File.Exists(zipFile))
			{
				using (ZipFile unpacker = ZipFile.Read(zipFile))
				{
					foreach (var entry in unpacker.Entries)
					{
						try
						{
							if (!entry.IsDirectory)
							{
								if (string.Equals(Path.GetExtension(entry.FileName), ".xml", StringComparison.OrdinalIgnoreCase)
								    || string.Equals(Path.GetExtension(entry.FileName), ".zip", StringComparison.OrdinalIgnoreCase)
								    )
								{
									//Exclude everything in the "Baggages" sub-directory: unnecessary stuff and there may be conflicting file names
									if (!("/" + entry.FileName.ToLowerInvariant().Replace('\\', '/')).Contains("/baggages/"))
									{
										if (!IsInsideDirectory(directory, entry.FileName))
										{
											_log.ErrorFormat("Skipping {0}: path lies outside the extraction directory", entry.FileName);
											continue;
										}
										// Add runs only after a successful Extract, so the
										// returned list names only the entries that were written.
										entry.Extract(directory);
										contents.Add(entry.FileName);
									}
								}
							}
						}
						catch (Exception ex)
						{
						    _log.ErrorFormat("Error processing {0}", entry.FileName);
						    _log.Error(ex);
						}
					}
				}
			}

			return contents.ToArray();
		}

		/// <summary>
		/// Resolves the entry against the base directory, where empty means the current directory,
		/// and compares without regard to case. The trailing separator keeps a sibling such as out2
		/// from counting as inside out.
		/// </summary>
		private static bool IsInsideDirectory(string directory, string fileName)
		{
			string baseDir = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
			if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseDir += Path.DirectorySeparatorChar;
			string target = Path.GetFullPath(Path.Combine(baseDir, fileName));
			return target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
		}

	}
}
