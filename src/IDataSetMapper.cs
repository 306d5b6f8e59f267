/*
 * Declares mappings between objects and ADO.NET data: building a DataSet or DataTable from an
 * object using a schema DataSet, and reading object lists back from tables.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Wrench_Utilities
{
    public interface IDataSetMapper
    {
        DataSet MakeDataSet<T>(T obj, DataSet schemaDataSet);

        DataTable GetTableFromObject<T>(T obj, Type type, string tableName, DataSet schemaDataSet);

        List<T> GetObjectFromTable<T>(string tableName, DataSet dataSet);

        List<T> GetObjectFromTable<T>(DataTable dataTable);
    }
}
