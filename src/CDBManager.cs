using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// The one way to the database (SQLite, at CConfigurator.ConnectionString). A call's own connection is kept on the
    /// baton (moCMD) until CloseDatabase; every opening and every query is timed by CDiagnostics.
    /// </summary>
    public class CDBManager
    {
        private CBaton moBaton = null;
        private CDiagnostics moDiagnostics = null;

        public CDBManager(ref CBaton roBaton)
        {
            moBaton = roBaton;
            moDiagnostics = new CDiagnostics(ref roBaton);
        }

        private DbCommand OpenCommand()
        {
            SqliteConnection oConnection = new SqliteConnection(CConfigurator.ConnectionString);
            moDiagnostics.OpenDatabaseAnalyser(CEnumerator.DiagnosisTrigger.Start, 0);
            oConnection.Open();
            moDiagnostics.OpenDatabaseAnalyser(CEnumerator.DiagnosisTrigger.Finish, 0);
            return oConnection.CreateCommand();
        }

        /// <summary>
        /// The baton's command (opened on first use) when bInTrans, else a command on a connection of its own.
        /// </summary>
        private DbCommand GetCommand(bool bInTrans)
        {
            if (!bInTrans)
                return OpenCommand();
            if (moBaton.moCMD == null)
                moBaton.moCMD = OpenCommand();
            moBaton.moCMD.Parameters.Clear();
            return moBaton.moCMD;
        }

        private void Release(DbCommand oCommand)
        {
            if (oCommand != moBaton.moCMD)
            {
                oCommand.Connection.Dispose();
                oCommand.Dispose();
            }
        }

        private T Run<T>(DbCommand oCommand, string sSQL, Func<DbCommand, T> oExecute)
        {
            double dElapsed = 0;
            oCommand.CommandText = sSQL;
            moDiagnostics.QuryAnalyser(CEnumerator.DiagnosisTrigger.Start, CConstants.miQueryAnalyseExecTimeInMilliSecs, ref dElapsed, sSQL);
            T oResult = oExecute(oCommand);
            moDiagnostics.QuryAnalyser(CEnumerator.DiagnosisTrigger.Finish, CConstants.miQueryAnalyseExecTimeInMilliSecs, ref dElapsed, sSQL);
            return oResult;
        }

        private static DataTable Fill(DbCommand oCommand)
        {
            DataTable oTable = new DataTable();
            using (DbDataReader oReader = oCommand.ExecuteReader())
                oTable.Load(oReader);
            return oTable;
        }

        public DataSet GetData(string sSQL, bool bInTrans = true)
        {
            return GetData(new List<string> { sSQL }, bInTrans);
        }

        /// <summary>
        /// One table for each statement, in order.
        /// </summary>
        public DataSet GetData(List<string> lstSQL, bool bInTrans)
        {
            DataSet oDataSet = new DataSet();
            DbCommand oCommand = GetCommand(bInTrans);
            try
            {
                foreach (string sSQL in lstSQL)
                {
                    DataTable oTable = Run(oCommand, sSQL, Fill);
                    oTable.TableName = "Table" + oDataSet.Tables.Count;
                    oDataSet.Tables.Add(oTable);
                }
            }
            finally
            {
                Release(oCommand);
            }
            return oDataSet;
        }

        /// <summary>
        /// The WHERE clause of a MakeParm parameter table, its values bound as parameters.
        /// </summary>
        private static string Where(DbCommand oCommand, DataSet odsParams)
        {
            List<string> lstConditions = new List<string>();
            if (odsParams != null && odsParams.Tables.Count > 0)
            {
                foreach (DataRow oRow in odsParams.Tables[0].Rows)
                {
                    string sName = "@p" + lstConditions.Count;
                    lstConditions.Add(oRow["FIELDNAME"] + " = " + sName);
                    oCommand.Parameters.Add(new SqliteParameter(sName, oRow["VALUE"]));
                }
            }
            return lstConditions.Count > 0 ? " WHERE " + string.Join(" AND ", lstConditions) : string.Empty;
        }

        /// <summary>
        /// Reads one field of the first row that the conditions in Ds match: (int)Success with the value (a NULL leaves
        /// rValue as it is), or -1 when no row matches.
        /// </summary>
        public int GetFieldValue<T>(string sTableName, string sFieldName, ref T rValue, DataSet Ds = null)
        {
            DbCommand oCommand = GetCommand(true);
            object oValue = Run(oCommand, "SELECT " + sFieldName + " FROM " + sTableName + Where(oCommand, Ds), c => c.ExecuteScalar());
            if (oValue == null)
                return -1;
            if (oValue != DBNull.Value)
                rValue = (T)Convert.ChangeType(oValue, typeof(T));
            return (int)CEnumerator.ReturnCode.Success;
        }

        /// <summary>
        /// The number of rows with a value in the field that the conditions match.
        /// </summary>
        public int GetRowCount(string sTableName, string sFieldName, DataSet odsParams)
        {
            DbCommand oCommand = GetCommand(true);
            return Convert.ToInt32(Run(oCommand, "SELECT COUNT(" + sFieldName + ") FROM " + sTableName + Where(oCommand, odsParams), c => c.ExecuteScalar()));
        }

        /// <summary>
        /// Runs a statement on a connection of its own, outside the call's transaction.
        /// </summary>
        public CEnumerator.ReturnCode SQLOutOfTrans(string sSQL)
        {
            DbCommand oCommand = GetCommand(false);
            try
            {
                Run(oCommand, sSQL, c => c.ExecuteNonQuery());
            }
            finally
            {
                Release(oCommand);
            }
            return CEnumerator.ReturnCode.Success;
        }

        /// <summary>
        /// Closes the call's connection (an open transaction is rolled back) and clears it from the baton.
        /// </summary>
        public void CloseDatabase()
        {
            if (moBaton.moCMD != null)
            {
                moBaton.moCMD.Connection?.Dispose();
                moBaton.moCMD.Dispose();
                moBaton.moCMD = null;
            }
        }
    }
}
