/*
 * Checks the log files CTools writes under the application's base directory. These are the
 * diagnosis and analyser logs written by ExitHandler, transaction logs, free-form diagnosis logs,
 * per-process import and thread logs, and the thread log from ManageThread. Most logs go to a
 * folder named after their kind, with the date in dd-MM-yyyy form in the file name. Each test
 * clears the folders it expects beforehand and deletes them in finally, so file contents and
 * counts depend only on that test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class LogTests
    {
        /// <summary>
        /// Logs are written relative to this directory, so the tests look for them here.
        /// </summary>
        private static readonly string msBase = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Matches the date part of daily log file names.
        /// </summary>
        private static string Today => DateTime.Now.ToString("dd-MM-yyyy");

        /// <summary>
        /// A folder under the application base, emptied for the test.
        /// </summary>
        private static string Fresh(string sFolder)
        {
            string sPath = Path.Combine(msBase, sFolder);
            // The folder is deleted if present but not created, so a test can also check that a
            // log call never made it.
            if (Directory.Exists(sPath))
                Directory.Delete(sPath, true);
            return sPath;
        }

        private static void Remove(params string[] sFolders)
        {
            foreach (string sFolder in sFolders)
                Fresh(sFolder);
        }

        [Fact]
        public void ExitHandler_WritesTheDiagnosisLinesAndClearsThem()
        {
            using var oSettings = new DiagnosticsSettings();
            string sFolder = Fresh("Diagnosis Details");
            try
            {
                CConstants.miPerfDiagnostics = 1;
                CBaton oBaton = new CBaton { msLoginName = "ann" };
                CTools oTools = new CTools(ref oBaton);
                // One timed call puts diagnosis entries on the baton for ExitHandler to write.
                oTools.GetDate();
                List<string> lstMessages = new List<string>();
                oTools.ExitHandler(null, ref lstMessages);

                Assert.Empty(oBaton.Diagnosis);
                string sText = File.ReadAllText(Assert.Single(Directory.GetFiles(sFolder)));
                // The file name carries the dd-MM-yyyy date followed by a space and two more
                // digits.
                Assert.Matches(@"DiagnosisDetails_\d\d-\d\d-\d{4} \d\d\.txt$", Directory.GetFiles(sFolder)[0]);
                // The login name appears between tabs, and the called methods section starts with
                // the start marker.
                Assert.Contains("\t ann\t", sText);
                Assert.Contains("Called Methods : \r\n<GetDate start>", sText);
                Assert.Matches("\r\nGetDate\t[0-9.E-]+ milliseconds\\.\r\n", sText);
            }
            finally
            {
                Remove("Diagnosis Details");
            }
        }

        [Fact]
        public void ExitHandler_WritesTheAnalyserLogsAndClearsTheLists()
        {
            using var oSettings = new DiagnosticsSettings();
            string[] sFolders = { "Open Database Analyser", "Query Analyser", "Trans Analyser" };
            Remove(sFolders);
            try
            {
                using var oDb = new TestDatabase();
                // All three analysers are on with a 0 ms threshold, so the single query fills each
                // list once.
                CConstants.miOpenDatabaseAnalyse = CConstants.miQueryAnalyse = CConstants.miTransAnalyse = 1;
                CConstants.miQueryAnalyseExecTimeInMilliSecs = 0;
                CBaton oBaton = new CBaton();
                new CDBManager(ref oBaton).GetData("SELECT 11 AS N");
                CTools oTools = new CTools(ref oBaton);
                List<string> lstMessages = new List<string>();
                oTools.ExitHandler(null, ref lstMessages);

                Assert.Null(oBaton.moCMD);
                Assert.Empty(oBaton.OpenDatabaseAnalyser);
                Assert.Empty(oBaton.QueryAnalyser);
                Assert.Empty(oBaton.TransAnalyser);
                // Expected text in the same order as sFolders: the open-connection time, then the
                // query entry and the transaction entry.
                string[] sExpected = { "Time taken to open database connection: ", "SELECT 11 AS N\r\n Execution Time: ", "SELECT 11 AS N\r\n Execution Time: " };
                for (int i = 0; i < sFolders.Length; i++)
                {
                    string sFile = Assert.Single(Directory.GetFiles(Path.Combine(msBase, sFolders[i])));
                    // File names are the folder name without spaces, followed by an underscore.
                    Assert.StartsWith(sFolders[i].Replace(" ", "") + "_", Path.GetFileName(sFile));
                    Assert.Contains(sExpected[i], File.ReadAllText(sFile));
                }
            }
            finally
            {
                Remove(sFolders);
            }
        }

        [Fact]
        public void TransactionLoggers_WriteTheFailureAndTheCall()
        {
            // The error log goes in its own folder; the plain transaction log sits directly in the
            // base directory.
            string sErrorFile = Path.Combine(Fresh("DBTransactionErrorLog"), "DBTransactionLog(Error)_" + Today + ".txt");
            string sLogFile = Path.Combine(msBase, "DBTransactionLog_" + Today + ".txt");
            File.Delete(sLogFile);
            try
            {
                using var oDb = new TestDatabase();
                CBaton oBaton = new CBaton { msLoginName = "bob" };
                // Running a query first leaves a command on the baton, whose text and timeout then
                // appear in the error log.
                new CDBManager(ref oBaton).GetData("SELECT 3 AS N");
                oBaton.Messages.Add("order locked");
                oBaton.Diagnosis.Add("SaveOrder\t4 milliseconds.");
                CTools oTools = new CTools(ref oBaton);

                // The error log gathers the failing method, login, last command, given queries,
                // baton messages and diagnosis lines into one entry.
                Assert.Equal(CEnumerator.ReturnCode.Success, oTools.TransactionErrorLogger("SaveOrder", new List<string> { "UPDATE ORDERS SET X = 1" }));
                string sText = File.ReadAllText(sErrorFile);
                Assert.Contains("Failure : SaveOrder\r\n\r\nLogin :\tbob\t", sText);
                Assert.Contains("Command(s) : SELECT 3 AS N\tConnection Timeout : 0", sText);
                Assert.Contains("Queries : \r\nUPDATE ORDERS SET X = 1\r\n", sText);
                Assert.Contains("Baton Error Messages : \r\norder locked\r\n", sText);
                Assert.Contains("Called Methods : \r\nSaveOrder\t4 milliseconds.\r\n", sText);

                // A fixed start time makes the Call Time line predictable, printed in dd-MMM-yyyy
                // h:mm:ss:ffff tt form.
                DateTime dtStart = new DateTime(2024, 3, 5, 14, 7, 9);
                oTools.TransactionLogger("SaveOrder", dtStart, CEnumerator.ReturnCode.Failed, "rolled back");
                sText = File.ReadAllText(sLogFile);
                Assert.StartsWith("Login Name :\tbob\r\nMethod Name :\tSaveOrder\r\nCall Time :\t" + dtStart.ToString("dd-MMM-yyyy h:mm:ss:ffff tt"), sText);
                Assert.Contains("Log Details:\r\nrolled back\r\nOperation Status :\t" + CEnumerator.ReturnCode.Failed, sText);

                List<string> lstMessages = new List<string>();
                oTools.ExitHandler(null, ref lstMessages);
            }
            finally
            {
                Remove("DBTransactionErrorLog", "Diagnosis Details");
                File.Delete(sLogFile);
            }
        }

        [Fact]
        public void DiagnosisLogAndWriteLog_WriteTheMessage()
        {
            string sFolder = Fresh("NucleusDiagnosisLog");
            // A unique temp folder that does not exist yet, so the custom-path overload must
            // create it.
            string sOwnFolder = Path.Combine(Path.GetTempPath(), "wrench_log_" + Guid.NewGuid().ToString("N"));
            try
            {
                CBaton oBaton = new CBaton { msLoginName = "cy", miLoginId = 4, iServerId = 2 };
                CTools oTools = new CTools(ref oBaton);

                // The one-argument form writes to the NucleusDiagnosisLog folder, with a dated
                // header and the baton's login name, login id and server id.
                Assert.Equal(CEnumerator.ReturnCode.Success, oTools.DiagnosisLog("plain"));
                string sText = File.ReadAllText(Path.Combine(sFolder, "NucleusDiagnosisLog_" + Today + ".txt"));
                Assert.StartsWith("Date & Time :\t", sText);
                Assert.Contains("Login Name :\tcy\r\nLogin ID:\t4\r\nServer ID:\t2\r\nMessage :\tplain\r\n", sText);

                // Given a folder, method name and file name, the entry goes to that exact file and
                // starts with a blank line and the method name.
                Assert.Equal(CEnumerator.ReturnCode.Success, oTools.DiagnosisLog("named", sOwnFolder, "Import", "import.txt"));
                Assert.StartsWith("\r\nMethod Name : Import\r\nDate & Time :\t", File.ReadAllText(Path.Combine(sOwnFolder, "import.txt")));

                string sLog = Path.Combine(sOwnFolder, "write.txt");
                // Each WriteLog call appends one line stamped dd-MMM-yyyy HH:mm, with a tab before
                // the text, so two calls give two lines in order.
                oTools.WriteLog(sLog, "first");
                oTools.WriteLog(sLog, "second");
                Assert.Matches(@"^\d\d-\w{3}-\d{4} \d\d:\d\d\tfirst" + Environment.NewLine + @"\d\d-\w{3}-\d{4} \d\d:\d\d\tsecond" + Environment.NewLine + "$", File.ReadAllText(sLog));
            }
            finally
            {
                Remove("NucleusDiagnosisLog");
                if (Directory.Exists(sOwnFolder))
                    Directory.Delete(sOwnFolder, true);
            }
        }

        [Fact]
        public void FileWriteMechanism_WritesOneBlockPerProcessWithMessages()
        {
            string sFolder = Fresh("Import Log");
            string sThreadFolder = Fresh("Thread Analyser");
            try
            {
                CBaton oBaton = new CBaton { sUserName = "dee" };
                oBaton.Messages.ProcessId = 5;
                oBaton.Messages.Add("bad part");
                oBaton.Messages.Add("bad bom");
                CTools oTools = new CTools(ref oBaton);
                // Process 6 has no baton messages, so a list holding only it should write nothing.
                List<CMessageDetail> lstNone = new List<CMessageDetail> { new CMessageDetail { ProcessId = 6 } };
                List<CMessageDetail> lstListed = new List<CMessageDetail> { new CMessageDetail { ProcessId = 5, ObjectId = 9, ObjectDesc = "P-9" }, lstNone[0] };

                // The first form writes to the named folder with the given file prefix; the second
                // form writes to Thread Analyser and adds the exception text.
                oTools.FileWriteMechanism("Import Log", "Import", "ImportParts", lstNone);
                oTools.FileWriteMechanism("ImportParts", lstNone, new StringBuilder("timeout"));
                // Neither call created a folder, since no listed process had messages.
                Assert.False(Directory.Exists(sFolder));
                Assert.False(Directory.Exists(sThreadFolder));

                oTools.FileWriteMechanism("Import Log", "Import", "ImportParts", lstListed);
                string sText = File.ReadAllText(Path.Combine(sFolder, "Import_" + Today + ".txt"));
                Assert.StartsWith("\r\nMethod = ImportParts  \r\nLogin = dee \t ", sText);
                // The block for process 5 takes the object id and description from its list entry
                // and joins all of that process's messages with semicolons.
                Assert.Contains("Process Id = 5 \r\nObject Id = 9 \r\n", sText);
                Assert.Contains("Object Desc = P-9 \r\nReturn Status =  \r\nError Message = bad part;bad bom \r\n", sText);
                Assert.DoesNotContain("Process Id = 6", sText);
                // Exactly one block has process lines, so process 6 added no block of its own.
                Assert.Single(sText.Split("Method = "), s => s.Contains("Process Id"));

                oTools.FileWriteMechanism("ImportParts", lstListed, new StringBuilder("timeout"));
                sText = File.ReadAllText(Path.Combine(sThreadFolder, "ThreadAnalyser_" + Today + ".txt"));
                Assert.StartsWith("Method = ImportParts  \r\n", sText);
                Assert.Contains("Error Message = bad part;bad bom \r\nThread Exception = timeout \r\n", sText);
                Assert.DoesNotContain("Process Id = 6", sText);
            }
            finally
            {
                Remove("Import Log", "Thread Analyser");
            }
        }

        [Fact]
        public void ManageThread_WritesTheThreadLogAndEndsTheCallWithoutTouchingTheLogin()
        {
            string sFolder = Fresh("Thread Analyser");
            try
            {
                using var oDb = new TestDatabase();
                oDb.Execute("INSERT INTO LOGIN_DETAILS (LOGIN_ID, PROCESS_STATUS) VALUES (3, 1)");
                CBaton oBaton = new CBaton { miLoginId = 3 };
                oBaton.Messages.ProcessId = 5;
                oBaton.Messages.Add("worker failed");
                new CDBManager(ref oBaton).GetData("SELECT 1");

                new CTools(ref oBaton).ManageThread("RunWorker", new List<CMessageDetail> { new CMessageDetail { ProcessId = 5 } }, new StringBuilder("crash"));

                string sText = File.ReadAllText(Path.Combine(sFolder, "ThreadAnalyser_" + Today + ".txt"));
                Assert.Contains("Method = RunWorker  \r\n", sText);
                Assert.Contains("Error Message = worker failed \r\nThread Exception = crash \r\n", sText);
                // ManageThread clears the messages and drops the command as ExitHandler does, but
                // leaves the login row as it was, with no access time and status still 1.
                Assert.Equal(0, oBaton.Messages.Count);
                Assert.Null(oBaton.moCMD);
                Assert.Equal(DBNull.Value, oDb.Scalar("SELECT LAST_ACCESS_TIME FROM LOGIN_DETAILS WHERE LOGIN_ID = 3"));
                Assert.Equal(1L, oDb.Scalar("SELECT PROCESS_STATUS FROM LOGIN_DETAILS WHERE LOGIN_ID = 3"));

                // The caller's own ExitHandler does update the login.
                List<string> lstMessages = new List<string>();
                new CTools(ref oBaton).ExitHandler(null, ref lstMessages);
                Assert.Equal(0L, oDb.Scalar("SELECT PROCESS_STATUS FROM LOGIN_DETAILS WHERE LOGIN_ID = 3"));
            }
            finally
            {
                Remove("Thread Analyser");
            }
        }
    }
}
