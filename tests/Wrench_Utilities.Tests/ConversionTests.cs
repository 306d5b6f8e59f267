/*
 * Checks three conversion helpers of CTools. ZipDataSet writes a DataSet in deflated, serialized
 * form and UnzipToDataSet reads it back. DataSetToList flattens a DataSet into named rows of
 * fields. CheckCyclicRefExists numbers parent-child links and detects cycles. The round trip is
 * checked table by table on names, column types and row values. The link tests read both the
 * return code and the LINK_SL_NO column that the call adds to the table passed by ref.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class ConversionTests : CToolsTest
    {
        [Fact]
        public void ZipDataSet_UnzipsToTheSameTablesColumnsAndRows()
        {
            DataSet oData = new DataSet("ORDERS");
            DataTable oOrders = oData.Tables.Add("ORDER");
            oOrders.Columns.Add("ORDER_ID", typeof(int));
            oOrders.Columns.Add("NAME", typeof(string));
            oOrders.Rows.Add(1, "First");
            // The null NAME is stored as DBNull, and the round trip is expected to give DBNull
            // back.
            oOrders.Rows.Add(2, null);
            oOrders.Rows.Add(3, "Third");
            DataTable oLines = oData.Tables.Add("LINE");
            oLines.Columns.Add("AMOUNT", typeof(decimal));
            oLines.Columns.Add("DUE", typeof(DateTime));
            oLines.Rows.Add(12.5m, new DateTime(2024, 3, 5));
            oLines.Rows.Add(-1m, new DateTime(2024, 3, 6, 10, 0, 0));
            // The copy is taken before zipping, so the comparison does not depend on anything
            // ZipDataSet does to oData.
            DataSet oExpected = oData.Copy();
            DataSet oResult = null;

            moTools.UnzipToDataSet(moTools.ZipDataSet(oData), ref oResult);

            Assert.Equal(oExpected.Tables.Cast<DataTable>().Select(t => t.TableName), oResult.Tables.Cast<DataTable>().Select(t => t.TableName));
            foreach (DataTable oTable in oExpected.Tables)
            {
                DataTable oCopy = oResult.Tables[oTable.TableName];
                Assert.Equal(oTable.Columns.Cast<DataColumn>().Select(c => (c.ColumnName, c.DataType)), oCopy.Columns.Cast<DataColumn>().Select(c => (c.ColumnName, c.DataType)));
                // Cells of all rows are flattened in row order, so both the row order and each
                // value must match.
                Assert.Equal(oTable.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray), oCopy.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            }
        }

        /// <summary>
        /// A typed data set, which leaves its schema out of the serialized data.
        /// </summary>
        [Serializable]
        public class TypedDataSet : DataSet
        {
            public TypedDataSet() { }
#pragma warning disable SYSLIB0051
            protected TypedDataSet(System.Runtime.Serialization.SerializationInfo oInfo, System.Runtime.Serialization.StreamingContext oContext) : base(oInfo, oContext) { }
#pragma warning restore SYSLIB0051
            public override SchemaSerializationMode SchemaSerializationMode { get; set; } = SchemaSerializationMode.ExcludeSchema;
        }

        [Fact]
        public void ZipDataSet_UnzipsATypedDataSet()
        {
            DataSet oResult = null;

            moTools.UnzipToDataSet(moTools.ZipDataSet(new TypedDataSet()), ref oResult);

            // The result is expected to keep the derived type instead of becoming a plain DataSet.
            Assert.IsType<TypedDataSet>(oResult);
        }

        [Fact]
        public void UnzipToDataSet_ThrowsOnBytesThatAreNotADeflatedDataSet()
        {
            DataSet oResult = null;
            MemoryStream oStream = new MemoryStream();
            // The deflate stream is disposed before oStream.ToArray is read, which flushes the
            // last compressed bytes into oStream.
            using (DeflateStream oDeflate = new DeflateStream(oStream, CompressionMode.Compress))
            {
#pragma warning disable SYSLIB0011
                new BinaryFormatter().Serialize(oDeflate, new ArrayList { 1, 2 });
#pragma warning restore SYSLIB0011
            }

            // Plain text is not valid deflated data, so any exception is accepted. A valid
            // deflated stream that holds an ArrayList is expected to fail with
            // SerializationException.
            Assert.ThrowsAny<Exception>(() => moTools.UnzipToDataSet(Encoding.UTF8.GetBytes("not a data set"), ref oResult));
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => moTools.UnzipToDataSet(oStream.ToArray(), ref oResult));
        }

        [Fact]
        public void DataSetToList_ListsEachFieldWithItsTypeCode()
        {
            DataSet oData = new DataSet();
            DataTable oTable = oData.Tables.Add("ORDER");
            oTable.Columns.Add("ID", typeof(int));
            // The caption, not the column name, is expected as FieldName; the other columns keep
            // their default caption, which equals the column name.
            oTable.Columns.Add("NAME", typeof(string)).Caption = "Order name";
            oTable.Columns.Add("AMOUNT", typeof(decimal));
            oTable.Columns.Add("DUE", typeof(DateTime));
            oTable.Rows.Add(7, "Bolts", 2.5m, new DateTime(2024, 3, 5));
            oTable.Rows.Add(8, "Nuts", 1m, new DateTime(2024, 3, 6));

            var oList = moTools.DataSetToList(oData);

            // Each key is a table name and its value lists rows, each row a list of fields.
            var oRows = Assert.Single(oList, p => p.Key == "ORDER").Value;
            Assert.Equal(2, oRows.Count);
            // The second row is checked. ValueType is expected as 0, 1, 2 and 3 for the int,
            // string, decimal and DateTime columns.
            Assert.Equal(new (string, object, int)[] { ("ID", 8, 0), ("Order name", "Nuts", 1), ("AMOUNT", 1m, 2), ("DUE", new DateTime(2024, 3, 6), 3) },
                oRows[1].Select(f => (f.FieldName, f.Value, f.ValueType)));
        }

        /// <summary>
        /// Each pair string gives two one-character ids, parent then child, so "AB" is a link from
        /// A to B; every string needs at least two characters.
        /// </summary>
        private static DataTable Links(params string[] sPairs)
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("PARENT_ID");
            oTable.Columns.Add("CHILD_ID");
            foreach (string sPair in sPairs)
                oTable.Rows.Add(sPair[0].ToString(), sPair[1].ToString());
            return oTable;
        }

        [Fact]
        public void CheckCyclicRefExists_NumbersAChainWithoutACycle()
        {
            DataTable oTable = Links("AB", "BC", "CD", "XY");
            bool bCyclic = false;

            Assert.Equal(CEnumerator.ReturnCode.NoDataFound, moTools.CheckCyclicRefExists(ref oTable, ref bCyclic, "PARENT_ID", "CHILD_ID"));

            Assert.False(bCyclic);
            // Expected numbers: C to D gets 1, B to C gets 2, A to B gets 3, and the separate link
            // X to Y gets 4.
            Assert.Equal(new object[] { 3, 2, 1, 4 }, oTable.Rows.Cast<DataRow>().Select(r => r["LINK_SL_NO"]));
        }

        [Fact]
        public void CheckCyclicRefExists_NumbersEveryChildOfOneParent()
        {
            DataTable oTable = Links("12", "13", "24");
            bool bCyclic = false;
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failed;

            // The call runs on its own task and must return within five seconds, so a call that
            // never returns fails the test instead of stalling the run.
            Assert.True(Task.Run(() => eRetCode = moTools.CheckCyclicRefExists(ref oTable, ref bCyclic, "PARENT_ID", "CHILD_ID")).Wait(5000));

            Assert.Equal(CEnumerator.ReturnCode.NoDataFound, eRetCode);
            Assert.False(bCyclic);
            // Expected numbers: 2 to 4 gets 1, 1 to 2 gets 2 and 1 to 3 gets 3, so both children
            // of 1 are numbered.
            Assert.Equal(new object[] { 2, 3, 1 }, oTable.Rows.Cast<DataRow>().Select(r => r["LINK_SL_NO"]));
        }

        [Fact]
        public void CheckCyclicRefExists_FlagsACycleAndFailsOnMissingColumns()
        {
            DataTable oTable = Links("AB", "BC", "CA");
            bool bCyclic = false;

            // A to B, B to C and C to A form a cycle, which is expected to return Success with
            // bCyclic set.
            Assert.Equal(CEnumerator.ReturnCode.Success, moTools.CheckCyclicRefExists(ref oTable, ref bCyclic, "PARENT_ID", "CHILD_ID"));
            Assert.True(bCyclic);

            bCyclic = false;
            // NEXT_ID is not a column of the table, so the call returns Failed, leaves bCyclic
            // false and posts one message.
            Assert.Equal(CEnumerator.ReturnCode.Failed, moTools.CheckCyclicRefExists(ref oTable, ref bCyclic, "PARENT_ID", "NEXT_ID"));
            Assert.False(bCyclic);
            // The message number is the module value times 10000 plus the message value.
            Assert.Equal((int)CEnumerator.Modules.Nucleus_Utilities * 10000 + (int)CEnumerator.Messages.Nucleus_Utilities_InvalidInput,
                (int)Assert.Single(moBaton.Messages.MessageDetails).Message);
        }
    }
}
