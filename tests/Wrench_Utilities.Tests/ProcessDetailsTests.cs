/*
 * Checks how CTools.FillProcessDetails merges calls that share a key into one row of the table
 * built by CreateTableProcessDetails. A repeated call keeps NoDataFound over a later Success and
 * appends its text after a space, and a null table returns Failed. The second test seeds
 * OBJECT_TYPE_MST so that an empty object description can be filled for the baton's language.
 */
using System.Data;
using System.Linq;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class ProcessDetailsTests
    {
        [Fact]
        public void FillProcessDetails_KeepsTheHigherStatusAndAppendsTheText()
        {
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);
            DataTable oTable = oTools.CreateTableProcessDetails();

            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.FillProcessDetails(oTable, 7, "CreatePart", CEnumerator.Objects.Part, 3, "P-3", CEnumerator.ReturnCode.NoDataFound, "first", 11));
            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.FillProcessDetails(oTable, 7, "CreatePart", CEnumerator.Objects.Part, 3, "P-3", CEnumerator.ReturnCode.Success, "second", 11));

            DataRow oRow = Assert.Single(oTable.Rows.Cast<DataRow>());
            // The process name CreatePart is split into words for PROCESS_DESC.
            Assert.Equal("Create Part", oRow["PROCESS_DESC"]);
            Assert.Equal((int)CEnumerator.ReturnCode.NoDataFound, oRow["PROCESS_STATUS"]);
            Assert.Equal("first second", oRow["NUCLEUS_ERRORS_WARNINGS"]);
            // A null table returns Failed rather than throwing.
            Assert.Equal(CEnumerator.ReturnCode.Failed, oTools.FillProcessDetails(null, 7, "", CEnumerator.Objects.Part, 3, "P-3", CEnumerator.ReturnCode.Success, ""));
        }

        [Fact]
        public void FillProcessDetails_FillsAnEmptyDescriptionAndMatchesTheSameKeyAgain()
        {
            using var db = new TestDatabase();
            // The row's third value, Article, is the one expected for the fr-FR baton.
            db.Execute("INSERT INTO OBJECT_TYPE_MST VALUES ('Part', 'Part item', 'Article')");
            CBaton oBaton = new CBaton { msLanguage = "fr-FR" };
            CTools oTools = new CTools(ref oBaton);
            DataTable oTable = oTools.CreateTableProcessDetails();

            oTools.FillProcessDetails(oTable, 7, "", CEnumerator.Objects.Part, 3, "", CEnumerator.ReturnCode.Failed, "first", 11);
            // The same process, object and empty name match the existing row, so the text is
            // appended and no second row is added.
            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.FillProcessDetails(oTable, 7, "", CEnumerator.Objects.Part, 3, "", CEnumerator.ReturnCode.Success, "second", 11));

            DataRow oRow = Assert.Single(oTable.Rows.Cast<DataRow>());
            Assert.Equal(("Article", "first second"), (oRow["OBJECT_DESC"], oRow["NUCLEUS_ERRORS_WARNINGS"]));
            Assert.Equal(0, oBaton.Messages.Count);
        }
    }
}
