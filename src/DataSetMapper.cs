using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;

namespace Wrench_Utilities
{
    public class DataSetMapper : IDataSetMapper
    {
        public DataSet MakeDataSet<T>(T obj, DataSet schemaDataSet)
        {
            if (schemaDataSet != null)
            {
                string tableName = null;

                //gets the DataSetTableAttribute of the type and takes the table name from it
                DataSetTableAttribute tableAttr = typeof(T).GetCustomAttributes(typeof(DataSetTableAttribute), true).FirstOrDefault() as DataSetTableAttribute;
                //uses the first table of schemaDataSet when there is no DataSetTableAttribute
                if (tableAttr == null)
                {
                    // With no DataSetTableAttribute on T, the object maps to the first table of
                    // the schema.
                    tableName = schemaDataSet.Tables[0].TableName;
                }
                else
                {
                    tableName = tableAttr.MappedTableName;
                }

                // Only properties with exactly one DataSetColumnAttribute count. The object's own
                // row is built only when at least one such property exists, so a type that carries
                // only nested-table properties adds no top-level row.
                var columnPropPairs = typeof(T).GetProperties().Select(p => new { p, attr = p.GetCustomAttributes(typeof(DataSetColumnAttribute), true) })
                        .Where(c => c.attr.Length == 1 && c.attr != null)
                        .Select(c => new { Object = c.p.GetValue(obj, null), RuntimeType = c.p.PropertyType, ColumnName = ((c.attr.First() as DataSetColumnAttribute).MappedColumnName) })
                        .ToList();

                if (columnPropPairs.Count > 0)
                {
                    DataTable dataTable = GetTableFromObject(obj, typeof(T), tableName, schemaDataSet);
                    //final populated table merged with DataSet and changes accepted; a table missing from the schema is skipped
                    if (dataTable != null) schemaDataSet.Merge(dataTable, true, MissingSchemaAction.Ignore);

                    // This marks the top-level rows as Unchanged. The nested-table merges below
                    // come after it and are not accepted here, so those rows keep their Added
                    // state.
                    schemaDataSet.AcceptChanges();
                }

                /* For DataSets with nested tables*/
                var tablePropPairs = typeof(T).GetProperties().Select(p => new { p, attr = p.GetCustomAttributes(typeof(DataSetTableAttribute), true) })
                        .Where(c => c.attr.Length == 1 && c.attr != null)
                        .Select(c => new { Object = c.p.GetValue(obj, null), RuntimeType = c.p.PropertyType, TableName = ((c.attr.First() as DataSetTableAttribute).MappedTableName) })
                        .ToList();

                // Each nested property is passed as object, so GetTableFromObject takes its list
                // branch. A null property adds nothing.
                foreach (var tpp in tablePropPairs)
                {
                    if (tpp.Object != null)
                    {
                        DataTable dt = GetTableFromObject(tpp.Object, tpp.RuntimeType, tpp.TableName, schemaDataSet);
                        // GetTableFromObject returns null when the schema has no table with this
                        // name, so the property is skipped.
                        if (dt != null)
                        {
                            //final populated table merged with DataSet
                            schemaDataSet.Merge(dt);
                        }
                    }
                }
            }
            //return final populated DataSet
            return schemaDataSet;
        }

        /// <summary>
        /// Populates object's properties into DataSet.
        /// </summary>
        /// <typeparam name="T">The class object which has all the properties that need to be populated into database</typeparam>
        /// <param name="obj">An object that contains DataSetColumnAttribute and DataSetTableAttribute properties</param>
        /// <param name="type">Type of T</param>
        /// <param name="tableName">Name of the Table</param>
        /// <param name="schemaDataSet">Schema containing DataSetColumnAttribute and DataSetTableAttribute</param>
        /// <returns>A DataTable with a row containing object properties and it's values</returns>
        public DataTable GetTableFromObject<T>(T obj, Type type, string tableName, DataSet schemaDataSet)
        {
            DataTable dataTable = null;
            // If the schema lacks tableName, nothing is written and null is returned. Callers must
            // handle null.
            if (schemaDataSet.Tables.Contains(tableName))
            {
                //checks and finds DataTable in DatSet and assigns it to dataTable
                dataTable = schemaDataSet.Tables[tableName];
                //To obtain a new DataRow with the same schema as the DataTable
                DataRow dataRow = dataTable.NewRow();

                //if IEnumerable T is assigned from type System.Collections.Generic.IEnumerable and obj is a collection, which means List for this project, execute the loop where to populate every value of the LIST
                if (typeof(T).IsAssignableFrom(typeof(System.Collections.Generic.IEnumerable<T>)) && obj is System.Collections.IEnumerable oCollection)
                {
                    List<T> items = oCollection.Cast<T>().ToList();
                    if (items != null && items.Count > 0)
                    {
                        // Properties are read from the first element's runtime type, so every
                        // element is expected to share it.
                        type = items[0].GetType();
                        foreach (T item in items)
                        {
                            obj = item;
                            // Each item gets a fresh row. A row reused across items would be added
                            // to the table twice.
                            dataRow = dataTable.NewRow();
                            foreach (DataColumn tableColumn in schemaDataSet.Tables[tableName].Columns)
                            {
                                string columnName = tableColumn.ColumnName;

                                // Matching is by MappedColumnName, not by property name. Schema
                                // columns with no mapped property stay at the column default, and
                                // only the first matching property is used.
                                var columnAttrPairs = type.GetProperties().Select(p => new { p, attr = p.GetCustomAttributes(typeof(DataSetColumnAttribute), true) as DataSetColumnAttribute[] })
                                            .Where(c => c.attr.Length > 0 && c.attr.First().MappedColumnName == columnName)
                                            .Select(c => new { c.p, Attribute = c.attr.First(), Value = c.p.GetValue(obj, null) })
                                            .FirstOrDefault();

                                if (columnAttrPairs != null)
                                {
                                    if (columnAttrPairs.Value != null)
                                    {
                                        try
                                        {
                                            // Convert.ChangeType needs the value to be
                                            // IConvertible and convertible to the column's type.
                                            // For example, the string "42" becomes an Int32 column
                                            // value of 42, while a non-numeric string throws here.
                                            dataRow[columnName] = Convert.ChangeType(columnAttrPairs.Value, tableColumn.DataType);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new Exception("Failed to typecast for property " + columnAttrPairs.p.Name + " and DataColumn " + columnName, ex);
                                        }

                                    }
                                    else
                                    {

                                        if (columnAttrPairs.Attribute.DefaultValue != null)
                                        {
                                            // The attribute default is stored as is, without
                                            // ChangeType, so its type must already suit the
                                            // column.
                                            dataRow[columnName] = columnAttrPairs.Attribute.DefaultValue;
                                        }
                                        else
                                        {
                                            // adds a DBNull to DataRow if Value is NULL and AttributeValue is NULL
                                            dataRow[columnName] = System.DBNull.Value;
                                        }
                                    }
                                }

                            }
                            // The row is added only after every column is set. Any conversion
                            // failure throws before the table is changed.
                            dataTable.Rows.Add(dataRow);
                        }

                    }
                }
                else
                {

                    // A single non-list object produces exactly one row.
                    foreach (DataColumn tableColumn in schemaDataSet.Tables[tableName].Columns)
                    {
                        string columnName = tableColumn.ColumnName;

                        var columnAttrPairs = type.GetProperties().Select(p => new { p, attr = p.GetCustomAttributes(typeof(DataSetColumnAttribute), true) as DataSetColumnAttribute[] })
                                                .Where(c => c.attr.Length > 0 && c.attr.First().MappedColumnName == columnName)
                                                .Select(c => new { c.p, Attribute = c.attr.First(), Value = c.p.GetValue(obj, null) })
                                                .FirstOrDefault();

                        if (columnAttrPairs != null)
                        {
                            if (columnAttrPairs.Value != null)
                            {
                                try
                                {
                                    // This follows the same conversion rule as the list branch:
                                    // the value must be IConvertible to the column's DataType.
                                    dataRow[columnName] = Convert.ChangeType(columnAttrPairs.Value, tableColumn.DataType);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Failed to typecast for property " + columnAttrPairs.p.Name + " and DataColumn " + columnName, ex);
                                }

                            }
                            else
                            {

                                if (columnAttrPairs.Attribute.DefaultValue != null)
                                {
                                    dataRow[columnName] = columnAttrPairs.Attribute.DefaultValue;
                                }
                                else
                                {
                                    // adds a DBNull to DataRow if Value is NULL and AttributeValue is NULL
                                    dataRow[columnName] = System.DBNull.Value;
                                }
                            }
                        }

                    }

                    // The row created before the branch is added once here.
                    dataTable.Rows.Add(dataRow);
                }
                //returns final populated single DataTable
                return dataTable;
            }
            else
            {
                return dataTable;
            }
        }

        /// <summary>
        /// Populate DataSet into an Object
        /// </summary>
        /// <param name="tableName">The name of the Table</param>
        /// <param name="dataSet">Source for extracting properties of the DataSet</param>
        /// <returns>An generic object with all properties</returns>
        public List<T> GetObjectFromTable<T>(string tableName, DataSet dataSet)
        {
            var list = new List<T>();
            // This overload fails fast when the table is missing, unlike GetTableFromObject, which
            // returns null.
            if (!dataSet.Tables.Contains(tableName))
                throw new InvalidOperationException("DataSet does not contain table named " + tableName);

            (dataSet.Tables[tableName].Rows.Cast<DataRow>()).ToList().ForEach((r) => ProcessRow<T>(list, r, dataSet.Tables[tableName]));
            return list;
        }

        public List<T> GetObjectFromTable<T>(System.Data.DataTable dataTable)
        {
            var list = new List<T>();

            (dataTable.Rows.Cast<DataRow>()).ToList().ForEach((r) => ProcessRow<T>(list, r, dataTable));
            return list;
        }

        private void ProcessRow<T>(List<T> list, DataRow row, System.Data.DataTable sourceDataTable)
        {
            // T needs a public parameterless constructor, so each row yields one new instance in
            // row order.
            var objectToFill = Activator.CreateInstance<T>();
            (sourceDataTable.Columns.Cast<DataColumn>()).ToList()
                .ForEach((c) => ProcessColumn(objectToFill, row, c.ColumnName));
            list.Add(objectToFill);
        }

        /// <summary>
        /// This cache is keyed by the type's full name and then by column name. It lives for the
        /// process and is shared by all mapper instances.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, object>> _typeCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();

        private void ProcessColumn<T>(
            T objectToFill,
            DataRow row,
             string columnName)
        {

            var type = typeof(T);
            PropInfo propInfo = null;
            // caches property-info in a Dictionary
            if (!_typeCache.ContainsKey(type.ToString()))
            {
                // Check-then-set is not atomic. Two threads may both create the inner dictionary,
                // and the last one wins, which only costs a rebuild of its entries.
                _typeCache[type.ToString()] = new ConcurrentDictionary<string, object>();
            }

            if (!_typeCache[type.ToString()].ContainsKey(columnName))
            {


                //load the properties into propInfo of object 
                propInfo = type.GetProperties().Select(p => new { p, attr = p.GetCustomAttributes(typeof(DataSetColumnAttribute), true) as DataSetColumnAttribute[] })
                    .Where(c => c.attr.Length > 0 && c.attr.First().MappedColumnName == columnName)
                    .Select(c => new PropInfo
                    {
                        Property = c.p,
                        DefaultValue = c.attr.First().DefaultValue
                    })
                    .FirstOrDefault();

                // A null result is cached too, so a column with no mapped property is not scanned
                // again for this type.
                _typeCache[type.ToString()][columnName] = propInfo;
            }
            else
            {
                propInfo = _typeCache[type.ToString()][columnName] as PropInfo;
            }
            // if we get the property in object populate with value from DataRow
            if (propInfo != null)
            {
                // populate object's property's name with datarow in that column ... ColumnName property obtained from source DataTable
                // columnName is from datarow
                // work around for Attribute class primitive types reassigned from column string to object/class
                if (row[columnName] != null && row[columnName] != DBNull.Value)
                {   
                    object attributeValue = null;
                    try
                    {
                        // Convert.ChangeType cannot target Nullable<T>, so the conversion uses the
                        // underlying type. For example, int? converts to Int32, and the boxed int
                        // is then assigned to the int? property.
                        Type conversionType = Nullable.GetUnderlyingType(propInfo.Property.PropertyType) ?? propInfo.Property.PropertyType;
                        attributeValue = Convert.ChangeType(row[columnName], conversionType);
                    }
                    catch (Exception ex)
                    {
                        // The conversion exception is wrapped so the message names the property
                        // and the column.
                        throw new Exception("Failed to typecast for DataColum " + columnName + " for Property " + propInfo.Property.Name, ex);
                    }
                    propInfo.Property.SetValue(objectToFill, attributeValue);
                }
                else
                {
                    // For DBNull the attribute default is set without conversion. When that
                    // default is null and the property is a non-nullable value type, SetValue
                    // stores the type's default.
                    propInfo.Property.SetValue(objectToFill, propInfo.DefaultValue);
                }
            }
        }

        /// <summary>
        /// Holds the properties details of an object
        /// </summary>
        private class PropInfo
        {
            public PropertyInfo Property { get; set; }
            public object DefaultValue { get; set; }
        }
    }
}
