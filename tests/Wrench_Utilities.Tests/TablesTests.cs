/*
 * Checks the CTools helpers that build and reshape tables: typed input columns with defaults,
 * expressions and constraints, the affectivity table, column renames, filtering a bulk input
 * DataSet down to one process, and generic array and list building. The tests use the shared
 * moBaton and moTools from CToolsTest and need no database. BulkInput gives the filters three
 * tables: one with int process ids, one with text ids, and one with no PROCESS_ID column, which
 * comes back with no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;
using static Wrench_Shared.CEnumerator;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;

namespace Wrench_Utilities.Tests
{
    public class TablesTests : CToolsTest
    {
        [Fact]
        public void AddInputDataColumn_BuildsEachKindOfColumn()
        {
            DataTable oTable = new DataTable();
            // ID is filled in by the table: the second row passes null for it and reads back 2.
            moTools.AddInputDataColumn(ref oTable, "ID", DataTypes.Int32, true, true);
            // QTY's default of 5 is replaced by 3 in the second row; it gets the caption Quantity,
            // and the trailing true makes it unique.
            moTools.AddInputDataColumn(ref oTable, "QTY", DataTypes.Int32, false, false, "5", "Quantity", null, true);
            // The last two arguments make NAME read-only with a MaxLength of 4, and its default of
            // none still fills the row.
            moTools.AddInputDataColumn(ref oTable, "NAME", DataTypes.String, true, false, "none", null, null, false, true, 4);
            moTools.AddInputDataColumn(ref oTable, "PRICE", DataTypes.Double, true, false, "2");
            // Defaults are given as text and converted to the column type: 2 becomes 2.0, the date
            // string a DateTime and true a bool.
            moTools.AddInputDataColumn(ref oTable, "DUE", DataTypes.DateTime, true, false, "2024-01-05");
            moTools.AddInputDataColumn(ref oTable, "DONE", DataTypes.Boolean, true, false, "true");
            // TOTAL is an expression column, so the second row's 3 times 2.0 gives 6.0.
            moTools.AddInputDataColumn(ref oTable, "TOTAL", DataTypes.Double, true, false, null, null, "QTY * PRICE");
            oTable.Rows.Add(oTable.NewRow());
            // null for ID lets the table supply it, and 3 replaces QTY's default.
            oTable.Rows.Add(null, 3);

            DataColumn[] oColumns = oTable.Columns.Cast<DataColumn>().ToArray();
            Assert.Equal(new object[] { 2, 3, "none", 2.0, new DateTime(2024, 1, 5), true, 6.0 }, oTable.Rows[1].ItemArray);
            Assert.Equal((true, true, false), (oColumns[0].ReadOnly, oColumns[0].Unique, oColumns[0].AllowDBNull));
            Assert.Equal(("Quantity", true, false), (oColumns[1].Caption, oColumns[1].Unique, oColumns[1].AllowDBNull));
            Assert.Equal((true, 4, false), (oColumns[2].ReadOnly, oColumns[2].MaxLength, oColumns[3].Unique));
        }

        [Fact]
        public void AddInputDataColumn_ThrowsOnBadInput()
        {
            DataTable oTable = new DataTable(), oNoTable = null;
            string sTools21 = CMsgManager.GetMessage(Modules.TOOLS, 21).Text, sTools2 = CMsgManager.GetMessage(Modules.TOOLS, 2).Text;

            // The read-only and unique flags that worked for the Int32 ID throw TOOLS message 21
            // for a String column.
            Assert.Equal(sTools21, Assert.Throws<NucleusException>(() => moTools.AddInputDataColumn(ref oTable, "A", DataTypes.String, true, true)).Message);
            // A null table or a blank name throws TOOLS message 2, and no column is left behind.
            Assert.Equal(sTools2, Assert.Throws<NucleusException>(() => moTools.AddInputDataColumn(ref oNoTable, "A", DataTypes.String)).Message);
            Assert.Equal(sTools2, Assert.Throws<NucleusException>(() => moTools.AddInputDataColumn(ref oTable, " ", DataTypes.String)).Message);
            Assert.Empty(oTable.Columns);
        }

        [Fact]
        public void FillAffectivityDetails_CreatesItsTableAndStoresTheEnumsAsInts()
        {
            DataTable oTable = null;

            // A null table is created on first use and named AFFECTIVITY_DETAILS; later calls
            // append rows to it.
            Assert.Equal(ReturnCode.Success, moTools.FillAffectivityDetails(ref oTable, 7, 3, Objects.Part, (Document.Operations)2, "first"));
            Assert.Equal(ReturnCode.Success, moTools.FillAffectivityDetails(ref oTable, 8, 4, Objects.Order, (Document.Operations)1, "second"));

            Assert.Equal("AFFECTIVITY_DETAILS", oTable.TableName);
            // The object and operation enums are stored as their int values.
            Assert.Equal(new object[] { 7, 3, (int)Objects.Part, 2, "first" }, oTable.Rows[0].ItemArray);
            Assert.Equal(8, oTable.Rows[1]["PROCESS_ID"]);
        }

        [Fact]
        public void AddColumnsWithRowValue_And_ChangeColumnName_ShapeTheFirstRow()
        {
            DataTable oTable = null;

            // The entry with a blank key is skipped; a later call overwrites existing columns and
            // adds new ones, all on one row.
            moTools.AddColumnsWithRowValue(ref oTable, new Dictionary<string, string> { { "A", "1" }, { "B", "2" }, { " ", "x" } });
            moTools.AddColumnsWithRowValue(ref oTable, new Dictionary<string, string> { { "B", "3" }, { "C", "4" } });
            // New names are trimmed, while a missing source column and a blank new name are
            // ignored.
            moTools.ChangeColumnName(ref oTable, new Dictionary<string, string> { { "A", " AA " }, { "MISSING", "M" }, { "C", " " } });

            Assert.Equal(new[] { "AA", "B", "C" }, oTable.Columns.Cast<DataColumn>().Select(x => x.ColumnName));
            Assert.Equal(new object[] { "1", "3", "4" }, Assert.Single(oTable.Rows.Cast<DataRow>()).ItemArray);
        }

        /// <summary>
        /// Processes 1 and 2 in INPUT_MAIN (int ids) and INPUT_ITEMS (text ids); INPUT_OTHER has no PROCESS_ID.
        /// </summary>
        private static DataSet BulkInput()
        {
            DataSet oInput = new DataSet();
            oInput.Tables.Add("INPUT_MAIN").Columns.Add("PROCESS_ID", typeof(int));
            oInput.Tables.Add("INPUT_ITEMS").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("ITEM") });
            oInput.Tables.Add("INPUT_OTHER").Columns.Add("X");
            oInput.Tables[0].Rows.Add(1);
            oInput.Tables[0].Rows.Add(2);
            foreach (string sItem in new[] { "1a", "2b", "2c" })
                oInput.Tables[1].Rows.Add(sItem.Substring(0, 1), sItem.Substring(1));
            oInput.Tables[2].Rows.Add("9");
            return oInput;
        }

        [Fact]
        public void GetSingleProcessInputDataSet_FiltersEveryTableToOneProcess()
        {
            DataSet oResult = moTools.GetSingleProcessInputDataSet(2, BulkInput());

            // Text ids match as well as int ids, so process 2 keeps one main row and two item
            // rows; INPUT_OTHER, which has no PROCESS_ID, comes back empty and the tables keep
            // their order.
            Assert.Equal(new[] { 1, 2, 0 }, oResult.Tables.Cast<DataTable>().Select(x => x.Rows.Count));
            Assert.Equal(new object[] { "b", "c" }, oResult.Tables["INPUT_ITEMS"].Rows.Cast<DataRow>().Select(x => x["ITEM"]));
            Assert.Equal(2, moBaton.Messages.ProcessId);
            // With false as the third argument, the baton's ProcessId stays at 2.
            moTools.GetSingleProcessInputDataSet(1, BulkInput(), false);
            Assert.Equal(2, moBaton.Messages.ProcessId);

            string sWorkFlow2 = CMsgManager.GetMessage(Modules.WorkFlow, 2).Text;
            // A negative id and a DataSet with no tables both throw WorkFlow message 2.
            Assert.Equal(sWorkFlow2, Assert.Throws<NucleusException>(() => moTools.GetSingleProcessInputDataSet(-1, BulkInput())).Message);
            Assert.Equal(sWorkFlow2, Assert.Throws<NucleusException>(() => moTools.GetSingleProcessInputDataSet(1, new DataSet())).Message);
        }

        [Fact]
        public void GetSingleProcessInputData_FiltersADataSetAndGivesANewInstanceOfAnotherType()
        {
            // For a DataSet this filters the tables to one process and also sets the baton's
            // ProcessId.
            Assert.Equal(new[] { 1, 1, 0 }, moTools.GetSingleProcessInputData(1, BulkInput()).Tables.Cast<DataTable>().Select(x => x.Rows.Count));
            Assert.Equal(1, moBaton.Messages.ProcessId);
            Assert.Throws<NucleusException>(() => moTools.GetSingleProcessInputData(1, new DataSet()));

            // For any other type a new, empty instance of that type is returned and the input's
            // contents are not used.
            Assert.Empty(moTools.GetSingleProcessInputData(1, new List<int> { 1, 2 }));
        }

        [Fact]
        public void CreateGenericArray_And_CreateGenericCollectionObject_SkipNulls()
        {
            dynamic oItems = new List<object> { "a", null, "b" }, oMixed = new List<object> { "a", 1 };

            // Nulls are dropped while the dynamic list is copied into a typed array.
            Assert.Equal(new[] { "a", "b" }, moTools.CreateGenericArray<string>(ref oItems));
            // An item that is not a string makes the call throw.
            Assert.ThrowsAny<Exception>(() => moTools.CreateGenericArray<string>(ref oMixed));
            // Non-null items are appended after the existing list's contents, and a null list
            // starts a new one.
            Assert.Equal(new List<string> { "x", "a", "b" }, moTools.CreateGenericCollectionObject(new List<string> { "x" }, new[] { "a", null, "b" }));
            Assert.Equal(new List<string> { "a" }, moTools.CreateGenericCollectionObject<string>(null, new[] { "a" }));
        }
    }
}
