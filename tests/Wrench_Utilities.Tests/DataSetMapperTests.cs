/*
 * Checks DataSetMapper, which moves values between objects and DataSet tables by the DataSetTable
 * and DataSetColumn attributes on their properties. MakeDataSet and GetTableFromObject write an
 * object into the matching table of a schema DataSet, converting each value to the column type.
 * GetObjectFromTable reads rows back into new objects. The mapped types cover a column default, a
 * nullable column, a list of child objects and a single child object. Schema builds the tables
 * they map to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Xunit;

namespace Wrench_Utilities.Tests
{
    [DataSetTable(MappedTableName = "ORDER")]
    public class MappedOrder
    {
        [DataSetColumn(MappedColumnName = "ORDER_ID")] public int Id { get; set; }
        /// <summary>
        /// DefaultValue "none" is expected both when a null Note is written and when a DBNull NOTE
        /// is read.
        /// </summary>
        [DataSetColumn(MappedColumnName = "NOTE", DefaultValue = "none")] public string Note { get; set; }
        [DataSetColumn(MappedColumnName = "QTY")] public int? Qty { get; set; }
        [DataSetTable(MappedTableName = "LINE")] public List<MappedLine> Lines { get; set; }
    }

    /// <summary>
    /// MappedLine has no DataSetTable attribute, so its table comes from the property that holds it
    /// or from the name passed in.
    /// </summary>
    public class MappedLine
    {
        [DataSetColumn(MappedColumnName = "LINE_NO")] public string No { get; set; }
        [DataSetColumn(MappedColumnName = "ITEM")] public string Item { get; set; }
    }

    public class MappedHeader
    {
        [DataSetTable(MappedTableName = "LINE")] public MappedLine Line { get; set; }
    }

    public class DataSetMapperTests
    {
        private static DataSet Schema()
        {
            DataSet oSchema = new DataSet();
            DataTable oOrder = oSchema.Tables.Add("ORDER");
            // ORDER_ID is long while Id is int, and LINE_NO is int while No is string, so
            // conversion is checked in both directions.
            oOrder.Columns.Add("ORDER_ID", typeof(long));
            oOrder.Columns.Add("NOTE", typeof(string));
            oOrder.Columns.Add("QTY", typeof(int));
            DataTable oLine = oSchema.Tables.Add("LINE");
            oLine.Columns.Add("LINE_NO", typeof(int));
            oLine.Columns.Add("ITEM", typeof(string));
            return oSchema;
        }

        [Fact]
        public void MakeDataSet_FillsTheObjectRowAndItsNestedList()
        {
            MappedOrder oOrder = new MappedOrder { Id = 7, Lines = new List<MappedLine> { new MappedLine { No = "1", Item = "Bolt" }, new MappedLine { No = "2" } } };

            DataSet oData = new DataSetMapper().MakeDataSet(oOrder, Schema());

            // Id 7 is stored as 7L, the null Note as "none" and the null Qty as DBNull.
            Assert.Equal(new object[] { 7L, "none", DBNull.Value }, Assert.Single(oData.Tables["ORDER"].Rows.Cast<DataRow>()).ItemArray);
            // Each list item becomes one LINE row; the string "1" becomes the int 1 and the
            // missing Item becomes DBNull.
            Assert.Equal(new[] { new object[] { 1, "Bolt" }, new object[] { 2, DBNull.Value } }, oData.Tables["LINE"].Rows.Cast<DataRow>().Select(r => r.ItemArray));

            // A single child object, not a list, is expected to add one LINE row as well.
            oData = new DataSetMapper().MakeDataSet(new MappedHeader { Line = new MappedLine { No = "5", Item = "Pin" } }, Schema());
            Assert.Equal(new object[] { 5, "Pin" }, Assert.Single(oData.Tables["LINE"].Rows.Cast<DataRow>()).ItemArray);
        }

        [Fact]
        public void GetTableFromObject_AddsOneRowAndNamesAPropertyThatDoesNotConvert()
        {
            DataSetMapper oMapper = new DataSetMapper();
            DataSet oSchema = Schema();

            DataTable oTable = oMapper.GetTableFromObject(new MappedLine { No = "3", Item = "Nut" }, typeof(MappedLine), "LINE", oSchema);

            // The returned table is the schema's own table, with the row added to it, not a copy.
            Assert.Same(oSchema.Tables["LINE"], oTable);
            Assert.Equal(new object[] { 3, "Nut" }, Assert.Single(oTable.Rows.Cast<DataRow>()).ItemArray);
            // An unknown table name gives null instead of an exception.
            Assert.Null(oMapper.GetTableFromObject(new MappedLine(), typeof(MappedLine), "NO_SUCH_TABLE", oSchema));
            // "three" cannot become an int, and the error is expected to name both the property
            // and the column.
            Exception oException = Assert.ThrowsAny<Exception>(() => oMapper.GetTableFromObject(new MappedLine { No = "three" }, typeof(MappedLine), "LINE", oSchema));
            Assert.Contains("property No and DataColumn LINE_NO", oException.Message);
        }

        [Fact]
        public void GetObjectFromTable_FillsObjectsFromEachRow()
        {
            DataSet oData = Schema();
            oData.Tables["ORDER"].Rows.Add(7L, "urgent", 5);
            oData.Tables["ORDER"].Rows.Add(8L, DBNull.Value, DBNull.Value);

            List<MappedOrder> lstOrders = new DataSetMapper().GetObjectFromTable<MappedOrder>("ORDER", oData);

            // 7L reads back as int 7. In the second row, the DBNull NOTE becomes the default
            // "none" and the DBNull QTY becomes null.
            Assert.Equal(new (int, string, int?)[] { (7, "urgent", 5), (8, "none", null) }, lstOrders.Select(o => (o.Id, o.Note, o.Qty)));
        }

        [Fact]
        public void GetObjectFromTable_ThrowsOnAMissingTableOrAValueThatDoesNotConvert()
        {
            DataSetMapper oMapper = new DataSetMapper();
            DataTable oTable = new DataTable();
            oTable.Columns.Add("ORDER_ID", typeof(string));
            oTable.Rows.Add("seven");

            // A table name missing from the DataSet throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => oMapper.GetObjectFromTable<MappedOrder>("NO_SUCH_TABLE", Schema()));
            // This overload reads the rows of the given DataTable. "seven" cannot become the int
            // Id, and the error is expected to name the property.
            Exception oException = Assert.ThrowsAny<Exception>(() => oMapper.GetObjectFromTable<MappedOrder>(oTable));
            Assert.Contains("for Property Id", oException.Message);
        }
    }
}
