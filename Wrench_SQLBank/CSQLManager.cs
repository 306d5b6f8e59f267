using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Wrench_Shared;

namespace Wrench_SQLBank
{
    /// <summary>
    /// Gives the statements of the SQL bank (SQL.txt, shipped in this assembly) and builds the parameter sets of the database calls.
    /// </summary>
    public static class CSQLManager
    {
        private static readonly CBank moBank = new CBank(Assembly.GetExecutingAssembly(), "SQL.txt");
        private static readonly string[] msDateFormats = { "yyyy/MM/dd HH:mm:ss.fff", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd HH:mm", "yyyy/MM/dd" };

        /// <summary>
        /// The statement of a module by number, with the values in its places {0}, {1}, ...; "" for a number the bank does not hold.
        /// </summary>
        public static string GetSQL(CEnumerator.Modules eModule, int iSQLNo, List<string> lstParams = null)
        {
            string sSQL = moBank.Get(eModule, iSQLNo);
            return sSQL == null ? string.Empty : CBank.Fill(sSQL, lstParams);
        }

        /// <summary>
        /// Keeps only the given fields in the select list of a statement.
        /// </summary>
        public static string FilterFields(string sSQL, string sFields)
        {
            return new Regex(@"^\s*SELECT\s+.*?\s+FROM\s", RegexOptions.IgnoreCase | RegexOptions.Singleline).Replace(sSQL, "SELECT " + sFields + " FROM ", 1);
        }

        /// <summary>
        /// Adds a condition or value (field, data type, value, operator) to the parameter table, creating the DataSet and the table when missing.
        /// </summary>
        public static void MakeParm(ref DataSet rdsParams, string sFieldName, CEnumerator.DBManager.DataTypes eDataType, string sValue, CEnumerator.DBManager.DBOperators eOperator)
        {
            if (rdsParams == null)
                rdsParams = new DataSet();
            if (rdsParams.Tables.Count == 0)
            {
                DataTable oTable = rdsParams.Tables.Add("PARAMS");
                oTable.Columns.Add("FIELDNAME", typeof(string));
                oTable.Columns.Add("DATATYPE", typeof(int));
                oTable.Columns.Add("VALUE", typeof(string));
                oTable.Columns.Add("OPERATOR", typeof(int));
            }
            rdsParams.Tables[0].Rows.Add(sFieldName, (int)eDataType, sValue, (int)eOperator);
        }

        /// <summary>
        /// The SET clause of the parameter table: FIELD = 'value', ...; date values are moved from the given zone to the local zone.
        /// </summary>
        public static string GetSetStatement(TimeZoneInfo oTimeZone, DataSet odsParams)
        {
            return string.Join(", ", odsParams.Tables[0].Rows.Cast<DataRow>().Select(oRow =>
            {
                string sValue = oRow["VALUE"].ToString();
                if ((int)oRow["DATATYPE"] == (int)CEnumerator.DBManager.DataTypes.DateTime)
                    sValue = ConvertTimeZone(sValue, oTimeZone, TimeZoneInfo.Local);
                return oRow["FIELDNAME"] + " = '" + sValue.Replace("'", "''") + "'";
            }));
        }

        /// <summary>
        /// Moves a date text (yyyy/MM/dd with time to the minute, second or millisecond, or any text the culture reads) from one zone to another, keeping its form.
        /// </summary>
        public static string ConvertTimeZone(string sDate, TimeZoneInfo oFrom, TimeZoneInfo oTo)
        {
            DateTime dtValue;
            foreach (string sFormat in msDateFormats)
            {
                if (DateTime.TryParseExact(sDate, sFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
                    return TimeZoneInfo.ConvertTime(dtValue, oFrom, oTo).ToString(sFormat, CultureInfo.InvariantCulture);
            }
            return TimeZoneInfo.ConvertTime(DateTime.Parse(sDate), oFrom, oTo).ToString(msDateFormats[1], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The column names of the hook configuration rows.
    /// </summary>
    public static class CSQLAttributes
    {
        public const string CAN_FORWARD_ON_FAILURE = "CAN_FORWARD_ON_FAILURE";
        public const string WEI_CLIENT_ASSEMBLY_NAME = "WEI_CLIENT_ASSEMBLY_NAME";
        public const string WEI_CLIENT_CLASS_NAME = "WEI_CLIENT_CLASS_NAME";
        public const string WEI_CLIENT_METHOD_NAME = "WEI_CLIENT_METHOD_NAME";
        public const string WEI_CONFIG_ID = "WEI_CONFIG_ID";
    }
}
