/*
 * Checks the diagnostics switches kept as static fields on CConstants. These cover per-method
 * timing from CTools, query, transaction and open-connection timing from CDBManager, and how
 * CDiagnostics sets, resets and reads them from DIAGNOSIS_SETTINGS. In these tests a switch set to
 * 1 records and one set to -1 records nothing. The switches are shared by the whole process, so
 * every test wraps its changes in DiagnosticsSettings, which restores them on dispose.
 */
using System;
using System.Threading;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    /// <summary>
    /// Keeps the shared diagnostics settings of CConstants while a test changes them, and puts them back.
    /// </summary>
    internal sealed class DiagnosticsSettings : IDisposable
    {
        /// <summary>
        /// Field initializers run at construction, so the snapshot is taken when the using block
        /// starts; the array order must match the order Dispose writes the values back.
        /// </summary>
        private readonly int[] miValues = { CConstants.miPerfDiagnostics, CConstants.miQueryAnalyse, CConstants.miQueryAnalyseExecTimeInMilliSecs, CConstants.miOpenDatabaseAnalyse, CConstants.miTransAnalyse };
        private readonly DateTime mdtExpiry = CConstants.mdtDiagnosticsExpiry;

        public void Dispose()
        {
            CConstants.miPerfDiagnostics = miValues[0];
            CConstants.miQueryAnalyse = miValues[1];
            CConstants.miQueryAnalyseExecTimeInMilliSecs = miValues[2];
            CConstants.miOpenDatabaseAnalyse = miValues[3];
            CConstants.miTransAnalyse = miValues[4];
            CConstants.mdtDiagnosticsExpiry = mdtExpiry;
        }
    }

    public class DiagnosticsTests
    {
        [Fact]
        public void PerfDiagnostics_TimesTheCToolsMethod()
        {
            using var oSettings = new DiagnosticsSettings();
            CConstants.miPerfDiagnostics = 1;
            CBaton oBaton = new CBaton();
            new CTools(ref oBaton).GetDate();
            // With timing on, one call yields two entries: a start marker, then a line with the
            // method name and its elapsed milliseconds.
            Assert.Equal(2, oBaton.Diagnosis.Count);
            Assert.StartsWith("<GetDate start>\t", oBaton.Diagnosis[0]);
            Assert.Matches("^GetDate\t[0-9.E-]+ milliseconds\\.$", oBaton.Diagnosis[1]);

            // Setting the switch to -1 turns timing off, so a fresh baton stays empty.
            CConstants.miPerfDiagnostics = -1;
            oBaton = new CBaton();
            new CTools(ref oBaton).GetDate();
            Assert.Empty(oBaton.Diagnosis);
        }

        [Fact]
        public void QueryAndOpenDatabaseAnalysers_RecordWhatCDBManagerTimes()
        {
            using var oSettings = new DiagnosticsSettings();
            using var oDb = new TestDatabase();
            CConstants.miQueryAnalyse = 1;
            CConstants.miTransAnalyse = 1;
            CConstants.miOpenDatabaseAnalyse = 1;
            // A threshold of 0 ms means any query is slow enough to be logged.
            CConstants.miQueryAnalyseExecTimeInMilliSecs = 0;
            CBaton oBaton = new CBaton();
            // One query through CDBManager opens a connection and runs a statement, which puts one
            // entry in each of the three lists.
            new CDBManager(ref oBaton).GetData("SELECT 7 AS N", false);
            Assert.StartsWith("SELECT 7 AS N\r\n Execution Time: ", Assert.Single(oBaton.QueryAnalyser));
            Assert.StartsWith("SELECT 7 AS N\r\n Execution Time: ", Assert.Single(oBaton.TransAnalyser));
            Assert.StartsWith("Time taken to open database connection: ", Assert.Single(oBaton.OpenDatabaseAnalyser));

            // Under the threshold: not in the query list, but the elapsed time comes back.
            oBaton = new CBaton();
            CDiagnostics oDiagnostics = new CDiagnostics(ref oBaton);
            double dElapsed = -1;
            // Start and Finish bracket the timed work; on Finish the elapsed time is written back
            // through dElapsed.
            oDiagnostics.QuryAnalyser(CEnumerator.DiagnosisTrigger.Start, 100000, ref dElapsed, "SELECT 8");
            Thread.Sleep(20);
            oDiagnostics.QuryAnalyser(CEnumerator.DiagnosisTrigger.Finish, 100000, ref dElapsed, "SELECT 8");
            // About 20 ms against a 100000 ms threshold keeps the query off the query list. The
            // transaction list, still switched on, records it anyway.
            Assert.True(dElapsed >= 20);
            Assert.Empty(oBaton.QueryAnalyser);
            Assert.Single(oBaton.TransAnalyser);

            // All analysers off: nothing is recorded.
            CConstants.miQueryAnalyse = CConstants.miTransAnalyse = CConstants.miOpenDatabaseAnalyse = -1;
            oBaton = new CBaton();
            new CDBManager(ref oBaton).GetData("SELECT 9", false);
            Assert.Empty(oBaton.QueryAnalyser);
            Assert.Empty(oBaton.TransAnalyser);
            Assert.Empty(oBaton.OpenDatabaseAnalyser);
        }

        [Fact]
        public void AssignAndResetDiagnosticsVariables()
        {
            using var oSettings = new DiagnosticsSettings();
            CBaton oBaton = new CBaton();
            CDiagnostics oDiagnostics = new CDiagnostics(ref oBaton);
            DateTime dtExpiry = new DateTime(2030, 1, 2);

            // The arguments are the expiry, the performance switch, the query switch and the query
            // threshold. The second call shows that DateTime.MinValue and null leave a setting as
            // it is, while "0" does overwrite the query switch, leaving the first expiry, 1, 0 and
            // 250.
            oDiagnostics.AssignDiagnosticsVariables(dtExpiry, "1", "1", "250");
            oDiagnostics.AssignDiagnosticsVariables(DateTime.MinValue, null, "0", null);
            Assert.Equal(dtExpiry, CConstants.mdtDiagnosticsExpiry);
            Assert.Equal(1, CConstants.miPerfDiagnostics);
            Assert.Equal(0, CConstants.miQueryAnalyse);
            Assert.Equal(250, CConstants.miQueryAnalyseExecTimeInMilliSecs);

            // Reset restores the off state: no expiry, both switches at -1 and a threshold of
            // 100000 ms.
            oDiagnostics.ResetDiagnosticsVariables();
            Assert.Equal(DateTime.MinValue, CConstants.mdtDiagnosticsExpiry);
            Assert.Equal(-1, CConstants.miPerfDiagnostics);
            Assert.Equal(-1, CConstants.miQueryAnalyse);
            Assert.Equal(100000, CConstants.miQueryAnalyseExecTimeInMilliSecs);
        }

        [Fact]
        public void ManageDiagnostics_ReadsTheSettingsRow()
        {
            using var oSettings = new DiagnosticsSettings();
            using var oDb = new TestDatabase();
            CBaton oBaton = new CBaton();
            CDiagnostics oDiagnostics = new CDiagnostics(ref oBaton);

            // No row: the settings stay as they were.
            CConstants.miPerfDiagnostics = 7;
            oDiagnostics.ManageDiagnostics();
            Assert.Equal(7, CConstants.miPerfDiagnostics);

            // An expiry later than now turns the settings on from the row.
            oDb.Execute("INSERT INTO DIAGNOSIS_SETTINGS VALUES ($0, '1', '1', '5')", DateTime.Now.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss"));
            oDiagnostics.ManageDiagnostics();
            Assert.Equal(1, CConstants.miPerfDiagnostics);
            Assert.Equal(1, CConstants.miQueryAnalyse);
            Assert.Equal(5, CConstants.miQueryAnalyseExecTimeInMilliSecs);

            // A past expiry turns them off.
            oDb.Execute("UPDATE DIAGNOSIS_SETTINGS SET DIAGNOSIS_EXPIRY_DATE = $0", DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd HH:mm:ss"));
            // Once the expiry has passed, both switches go to -1 and the threshold to 1000 ms, not
            // the 100000 ms that ResetDiagnosticsVariables sets.
            oDiagnostics.ManageDiagnostics();
            Assert.Equal(-1, CConstants.miPerfDiagnostics);
            Assert.Equal(-1, CConstants.miQueryAnalyse);
            Assert.Equal(1000, CConstants.miQueryAnalyseExecTimeInMilliSecs);
        }
    }
}
