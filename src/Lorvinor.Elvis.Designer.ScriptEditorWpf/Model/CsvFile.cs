/*
 * Reads delimited text into a DataTable of string columns and writes a DataTable back out as
 * tab-separated text. Parse pulls rows from the nested CsvStream, which splits on tabs,
 * semicolons, line ends and a comma that follows a closing quote, and keeps double-quoted items
 * whole. The table gains generated columns whenever a row is longer than any row before it.
 * WriteToStream puts tabs between items and quotes any item holding a character the reader would
 * split on.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;

namespace Lorvinor.Elvis.Designer.Model
{
   public class CsvFile
        {
        public static DataTable Parse(string data, bool headers)
         {
            return Parse(new StringReader(data),headers);
         }
        public static DataTable Parse(string data)
         {
            return Parse(data,false);
         }

        public static DataTable Parse(TextReader stream)
        {
            return Parse(stream,false);
        }

        /// <summary>
        /// Returns null when the input yields no row at all, such as empty text. With headers set
        /// and only a header row, it returns a table with columns and no rows.
        /// </summary>
        public static DataTable Parse(TextReader stream, bool headers)
         {
            // setup
            DataTable table = new DataTable();
            CsvStream reader = new CsvStream(stream);

            string[] row = reader.GetNextRow();
            if (row == null) return null;

            // check if the CSV has headers
            if (headers)
            {
               // Empty or repeated header names get a generated name instead, e.g. headers a,
               // empty, a become a, Column1, Column2.
               foreach (string item in row)
               {
                  if (item != null && item.Length > 0 && !table.Columns.Contains(item))
                     table.Columns.Add(item, typeof(string));
                  else
                     table.Columns.Add(GetNextColumnHeader(table), typeof(string));
               }
               // refresh row with next row
               row = reader.GetNextRow();
            }


            // A row longer than the current column count adds generated columns first, so that
            // Rows.Add has a column for each value.
            while (row != null)
            {
               // make sure the table has enough columns
               while (row.Length > table.Columns.Count)
               {
                  table.Columns.Add(GetNextColumnHeader(table), typeof(string));
               }

               // add the items
               table.Rows.Add(row);
               row = reader.GetNextRow();
            }


            // return the data
            return table;
         }

        public static string WriteToString(DataTable table, bool header, bool quoteall)
        {
            StringWriter results = new StringWriter();
            WriteToStream(results, table, header, quoteall);
            return results.ToString();
        }

        /// <summary>
        /// Uses each column's Caption for the header line. A tab separates items and
        /// Environment.NewLine follows the last item of each line.
        /// </summary>
        public static void WriteToStream(TextWriter stream, DataTable table, bool header, bool quoteall)
        {
            // check if to write out the header
            int i;
            if (header)
            {
                for (i = 0; i < table.Columns.Count; i++)
                {
                    WriteItem(stream, table.Columns[i].Caption, quoteall);

                    // check the delimiter
                    if (i < table.Columns.Count - 1) stream.Write('\t');
                    else stream.Write(Environment.NewLine);
                }
            }

            // write the data
            foreach (DataRow row in table.Rows)
            {
                for (i = 0; i < table.Columns.Count; i++)
                {
                    WriteItem(stream, row[i], quoteall);

                    // check the delimiter
                    if (i < table.Columns.Count - 1) stream.Write('\t');
                    else stream.Write(Environment.NewLine);

                }
            }

        }

        /// <summary>
        /// A null item writes nothing, leaving only the delimiter. An item is quoted when quoteall
        /// is set or it holds a quote, tab, line break or semicolon, all of which Parse treats as
        /// structure. Embedded quotes are doubled, so a"b is written as "a""b".
        /// </summary>
        private static void WriteItem(TextWriter writer, object item, bool quoteall)
        {
            if (item == null) return;
            string s = item.ToString();

            bool needQuotes = (quoteall || s.IndexOfAny("\"\t\n\r;".ToCharArray()) > -1);
            if (needQuotes)
                writer.Write("\"" + s.Replace("\"", "\"\"") + "\"");
            else
                writer.Write(s);
        }

        /// <summary>
        /// Returns the first ColumnN name not yet used, counting from 1; with Column1 and Column2
        /// taken it returns Column3.
        /// </summary>
        private static string GetNextColumnHeader(DataTable table)
        {
            int i = 1;
            string nextHeader;
            do
            {
                nextHeader = "Column" + (i++);
            } while (table.Columns.Contains(nextHeader));

            return nextHeader;
        }

        #region CsvStream nested class

        private class CsvStream
        {
            TextReader stream;
            bool EOS = false;
            bool EOL = false; // should be a property, but there is internal state updated by GetNextChar

            // a buffer of characters
            int pos, length;
            char[] buffer = new char[4096];

            public CsvStream(TextReader s)
            {
                stream = s;
            }

            /// <summary>
            /// Collects items until GetNextItem returns null at a line end or at the end of input.
            /// It returns null only when no item was read, so a blank line gives a row holding one
            /// empty string.
            /// </summary>
            public string[] GetNextRow()
            {
                List<string> retVal = new List<string>();
                while (true)
                {
                    string next = GetNextItem();
                    if (next == null)
                    {
                        if (retVal.Count == 0) return null;
                        return retVal.ToArray();
                    }
                    retVal.Add(next);
                }
            }

             private string GetNextItem()
            {
            // A line end found on the previous call is reported here as null, which closes the
            // current row.
            if (EOL)
            {
               EOL = false;
               return null;
            }

            // set up the state machine
            bool qualified = false;
            bool first = true;
            bool end_quote = false;
            System.Text.StringBuilder item = new System.Text.StringBuilder();

            while (true)
            {
               // on each pass we read one character (with eat)
               char c = GetNextChar(true);

               // on the last pass, see if we have something to return, otherwise return null
               if (EOS)
               {
                  if (item.Length > 0) return item.ToString();
                  else return null;
               }

               // tab and semicolon delimit items outside of a qualifier
               if (end_quote || !qualified)
                  if (c == '\t') return item.ToString();
               if (end_quote || !qualified)
                  if (c == ';') return item.ToString();

               // a comma ends a qualified item after its closing quote
               if (end_quote && c == ',')
                  return item.ToString();

               // skip the substitute character (\x1a)
               if (c == '\x1a')
                  continue;

               // take care of EOL here if not in a qualifier
               if ((first || end_quote || !qualified) && (c == '\n' || c == '\r'))
               {
                  EOL = true;
                  // A CR followed by LF is consumed as one line end by peeking without eating.
                  // Line breaks inside an open quote stay part of the item.
                  if (c == '\r' && GetNextChar(false) == '\n') GetNextChar(true);
                  return item.ToString();
               }

               // The opening quote is dropped and switches to qualified mode, where tabs,
               // semicolons and line breaks are kept as text.
               if (first && c == '"')
               {
                  qualified = true;
                  first = false;
               }
               else if (first)
               {
                  first = false;
                  item.Append(c);
               }
               else if (c == '"' && qualified)
               {
                  // A doubled quote adds one quote character, and a single quote closes the item.
                  // For example, "a""b",c yields a"b and then c.
                  if (GetNextChar(false) == '"') item.Append(GetNextChar(true));
                  else end_quote = true;
               }
               else
               {
                  item.Append(c);
               }
            }
        }

            /// <summary>
            /// Sets EOS and returns '\0' once ReadBlock yields nothing more. With eat false the
            /// character stays in the buffer, giving a one-character lookahead.
            /// </summary>
            private char GetNextChar(bool eat)
            {
               // if we are at the end of the buffer, reload the buffer
               if (pos >= length)
               {
                  length = stream.ReadBlock(buffer, 0, buffer.Length);
                  if (length == 0)
                  {
                     EOS = true;
                     return '\0';
                  }

                  pos = 0;
               }

               // get the character, eat it if required
               if (eat) return buffer[pos++];
               else return buffer[pos];
            }
        }
        #endregion
    }
}
