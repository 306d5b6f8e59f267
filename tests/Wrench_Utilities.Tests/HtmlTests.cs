/*
 * Checks how CTools builds HTML for mail. The forms are a plain table with a header row, a
 * vertical name, separator and value layout from a table's first row or a dictionary, and
 * configured-mail layouts. A structure table of field names, captions, alignments and lengths
 * drives the configured layouts. Values are HTML-encoded, and in the configured layouts newlines
 * become <br/>.
 */
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class HtmlTests : CToolsTest
    {
        /// <summary>
        /// Two rows: one with an ampersand and a blank note, one with angle brackets, to show
        /// encoding and blank-cell handling.
        /// </summary>
        private static DataTable Details()
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("Name");
            oTable.Columns.Add("Note");
            oTable.Rows.Add("A&B", " ");
            oTable.Rows.Add("x", "<y>");
            return oTable;
        }

        [Fact]
        public void CreateHTMLTable_EncodesValuesAndFillsBlankCells()
        {
            string sTable = moTools.CreateHTMLTable(Details());
            string sNoHeader = moTools.CreateHTMLTable(Details(), false);

            Assert.StartsWith("<table", sTable);
            Assert.EndsWith("</table>", sTable);
            // Two columns give two header cells, and one header row plus two data rows give three
            // tr tags.
            Assert.Equal(2, Regex.Matches(sTable, "<th ").Count);
            Assert.Contains("'> Note <b></th>", sTable);
            Assert.Equal(3, Regex.Matches(sTable, "<tr>").Count);
            Assert.Contains("; '>A&amp;B</span></td>", sTable);
            // A cell holding only a space is written as <br>.
            Assert.Contains("; '><br></span></td>", sTable);
            Assert.Contains("; '>&lt;y&gt;</span></td>", sTable);
            // Without a header, only the two data rows remain and no th appears.
            Assert.DoesNotContain("<th", sNoHeader);
            Assert.Equal(2, Regex.Matches(sNoHeader, "<tr>").Count);
            // A table with no columns gives an empty string.
            Assert.Equal("", moTools.CreateHTMLTable(new DataTable()));
        }

        [Fact]
        public void CreateHTMLTableVertical_ShowsTheFirstRowOrTheDictionaryAsLines()
        {
            string sFromTable = moTools.CreateHTMLTableVertical(Details());
            string sFromDictionary = moTools.CreateHTMLTableVertical(new Dictionary<string, string> { { "Due", "today" }, { "A<B", "x & y" } }, "=");

            // Only the first row is shown, one line per column; its blank note stays a plain
            // space, and the second row's <y> never appears.
            Assert.Contains("<tr><td style = 'padding:2px 10px;'>Name</td><td >:</td><td style = 'padding:2px 10px;'>A&amp;B</td></tr>", sFromTable);
            Assert.Contains("<tr><td style = 'padding:2px 10px;'>Note</td><td >:</td><td style = 'padding:2px 10px;'> </td></tr>", sFromTable);
            Assert.DoesNotContain("&lt;y&gt;", sFromTable);
            // The dictionary form uses the given separator and encodes keys and values alike.
            Assert.Contains("<span style='white-space: pre;'>Due</span></td><td >=</td><td style = 'padding:2px 10px;'><span style='white-space: pre-line;'>today</span>", sFromDictionary);
            Assert.Contains("<span style='white-space: pre;'>A&lt;B</span></td><td >=</td><td style = 'padding:2px 10px;'><span style='white-space: pre-line;'>x &amp; y</span>", sFromDictionary);
        }

        /// <summary>
        /// Each row gives a field name, caption, alignment code and column length; MISSING has no
        /// alignment and no column in PropertyDetails.
        /// </summary>
        private static DataTable Structure()
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("FIELD_NAME");
            oTable.Columns.Add("FIELD_CAPTION");
            oTable.Columns.Add("ALIGNMENT");
            oTable.Columns.Add("COLUMN_LENGTH");
            oTable.Rows.Add("ITEM", "Item", (int)CEnumerator.CellAlignment.Left, "10");
            oTable.Rows.Add("QTY", "Quantity", (int)CEnumerator.CellAlignment.Right, "5");
            oTable.Rows.Add("MISSING", "Missing", "", "5");
            return oTable;
        }

        private static DataTable PropertyDetails()
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("ITEM");
            oTable.Columns.Add("QTY", typeof(int));
            // The newline in the value shows the <br/> conversion.
            oTable.Rows.Add("Bolt\nM6", 5);
            return oTable;
        }

        [Fact]
        public void CreateHTMLTableForConfiguredMail_AlignsCaptionsAndValues()
        {
            string sTable = moTools.CreateHTMLTableForConfiguredMail(Structure(), PropertyDetails());

            Assert.Contains("white-space:nowrap; text-align: left;' ><span>Item</span></th>", sTable);
            Assert.Contains("white-space:nowrap; text-align: right;' ><span>Quantity</span></th>", sTable);
            // An empty alignment falls back to center.
            Assert.Contains("white-space:nowrap; text-align: center;' ><span>Missing</span></th>", sTable);
            // A field absent from the data still gets an empty cell at the end of the row.
            Assert.Contains("<tr><td style='padding:5px 10px; border: 1px solid black;text-align: left;  white-space:nowrap;'><span>Bolt<br/>M6</span></td>"
                + "<td style='padding:5px 10px; border: 1px solid black;text-align: right;  white-space:nowrap;'><span>5</span></td><td></td></tr></table>", sTable);
            // Building the table adds no messages to the baton.
            Assert.Empty(moBaton.Messages.MessageDetails);
        }

        [Fact]
        public void CreateVerticalHTMLTableForConfiguredMail_WritesCaptionSeparatorAndValueLines()
        {
            string sTable = moTools.CreateVerticalHTMLTableForConfiguredMail(Structure(), PropertyDetails());

            Assert.Contains("<tr><td style='padding:5px 10px;text-align: left;  white-space:nowrap;'><span>Item</span></td>"
                + "<td style='padding:5px 10px;text-align: left;  white-space:nowrap;'><span>:</span></td>"
                + "<td style='padding:5px 10px;text-align: left;  white-space:nowrap;'><span>Bolt<br/>M6</span></td></tr>", sTable);
            Assert.Contains("text-align: right;  white-space:nowrap;'><span>Quantity</span></td>", sTable);
            // In the vertical layout, a field absent from the data is left out entirely, caption
            // included.
            Assert.DoesNotContain("Missing", sTable);
            Assert.EndsWith("</table>", sTable);
            Assert.Empty(moBaton.Messages.MessageDetails);
        }
    }
}
