using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;

// The library's settings (CConfigurator, CConstants) are shared by the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wrench_Utilities.Tests
{
    /// <summary>
    /// A SQLite file made from db/schema.sql, which the library is pointed at while the test runs.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        private readonly string msPath = Path.Combine(Path.GetTempPath(), "wrench_" + Guid.NewGuid().ToString("N") + ".db");

        public TestDatabase()
        {
            CConfigurator.ConnectionString = "Data Source=" + msPath;
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        }

        public void Execute(string sSQL, params object[] oValues)
        {
            Scalar(sSQL, oValues);
        }

        public object Scalar(string sSQL, params object[] oValues)
        {
            using SqliteConnection oConnection = new SqliteConnection(CConfigurator.ConnectionString);
            oConnection.Open();
            using SqliteCommand oCommand = oConnection.CreateCommand();
            oCommand.CommandText = sSQL;
            for (int i = 0; i < oValues.Length; i++)
                oCommand.Parameters.AddWithValue("$" + i, oValues[i] ?? DBNull.Value);
            return oCommand.ExecuteScalar();
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(msPath);
        }
    }

    /// <summary>
    /// A test of a job that a caller runs through new CTools(ref baton).
    /// </summary>
    public abstract class CToolsTest
    {
        protected CBaton moBaton = new CBaton();
        protected readonly CTools moTools;

        protected CToolsTest()
        {
            moTools = new CTools(ref moBaton);
        }
    }
}
