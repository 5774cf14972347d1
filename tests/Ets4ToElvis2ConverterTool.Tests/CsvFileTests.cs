/*
 * Checks CsvFile in both directions. A written table parses back to equal cells. The parser splits
 * on both semicolons and tabs, keeps separators inside quotes, pads short rows and renames blank
 * or repeated headers.
 */
using System.Data;
using System.Linq;
using Lorvinor.Elvis.Designer.Model;
using Xunit;

namespace Ets4ToElvis2ConverterTool.Tests
{
    public class CsvFileTests
    {
        /// <summary>
        /// Each row becomes an array of its cell values, so whole tables compare with one
        /// Assert.Equal.
        /// </summary>
        private static object[][] Cells(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => r.ItemArray).ToArray();
        }

        [Fact]
        public void WrittenTableParsesBackToTheSameTable()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Text");
            table.Rows.Add("semi;colon", "with \"quotes\"");
            table.Rows.Add("tab\there", "line\nbreak");

            string text = CsvFile.WriteToString(table, true, false);
            DataTable parsed = CsvFile.Parse(text, true);

            // Cells holding a separator, a quote or a line break are quoted with inner quotes
            // doubled, while the header names stay bare. Line endings are normalized before
            // comparing.
            Assert.Equal("Name\tText\n\"semi;colon\"\t\"with \"\"quotes\"\"\"\n\"tab\there\"\t\"line\nbreak\"\n", text.Replace("\r\n", "\n"));
            Assert.Equal(new[] { "Name", "Text" }, parsed.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(Cells(table), Cells(parsed));
        }

        [Fact]
        public void ParseSplitsAtSemicolonsAndTabsAndNamesMissingHeaders()
        {
            DataTable parsed = CsvFile.Parse("a;b\tc\r\nd;\"e;f\"", false);
            DataTable headed = CsvFile.Parse("Name\t\tName\nx\ty\tz", true);

            // The second row had only two fields, so its third cell reads as null here.
            Assert.Equal(new[] { new object[] { "a", "b", "c" }, new object[] { "d", "e;f", null } }, Cells(parsed).Select(r => r.Select(c => c as string).ToArray()));
            // The blank second header and the repeated Name become Column plus their zero-based
            // position.
            Assert.Equal(new[] { "Name", "Column1", "Column2" }, headed.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "x", "y", "z" }, Cells(headed)[0]);
        }
    }
}
