/*
 * Times stretches of work and appends the results as text lines to lists on a shared baton object,
 * and keeps the shared static switches that turn this timing on or off. Callers pair a Start call
 * with a Finish call on the same instance: Start stores the current time in a per-instance field,
 * and Finish subtracts it and appends a line to the Diagnosis, QueryAnalyser, TransAnalyser or
 * OpenDatabaseAnalyser list. Each analyser runs only when its flag in Wrench_Shared.CConstants
 * equals 1. ManageDiagnostics loads the flags and the query threshold from a database row, while
 * AssignDiagnosticsVariables and ResetDiagnosticsVariables set them directly, all under one static
 * mutex.
 */
using System;
using System.Linq;
using System.Data;
using System.Threading;

namespace Wrench_Utilities
{
    public class CDiagnostics
    {
        #region Private Variables
        /// <summary>
        /// Every record is appended to lists on this baton, and ManageDiagnostics also hands it to
        /// the database and tool helpers it creates.
        /// </summary>
        private Wrench_Shared.CBaton moBaton = null;

        /// <summary>
        /// Each start time begins as the construction time, so a Finish without an earlier Start
        /// measures from when the instance was created.
        /// </summary>
        private DateTime mdtStartTime = DateTime.Now;
        private DateTime mdtQueryAnalyseStartTime = DateTime.Now;
        private DateTime mdtOpenDatabaseAnalyseStartTime = DateTime.Now;
        /// <summary>
        /// Static, so one mutex is shared by every instance; a Mutex must be released on the thread
        /// that acquired it, which the try/finally pairs below keep.
        /// </summary>
        private static readonly Mutex oLock = new Mutex();
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CDiagnostics(ref Wrench_Shared.CBaton roBaton)
        {
            moBaton = roBaton;
        }
        #endregion
        #region WrenchDiagnosis
        /// <summary>
        /// To check the performance of Wrench and to know in 
        /// which function the time is spend more
        /// </summary>
        public void WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger eStartFinish)
        {
            String lsMethodName = null;
            System.Diagnostics.StackTrace oStackTrace = null;
            TimeSpan oTimeSpan;
            // Any exception while tracing is swallowed, so the timed caller carries on.
            try
            {
                // Only the value 1 enables tracing; the reset value -1, or 0 from a failed parse,
                // leaves the method doing nothing.
                if (Wrench_Shared.CConstants.miPerfDiagnostics == 1)
                {
                    if (eStartFinish == Wrench_Shared.CEnumerator.DiagnosisTrigger.Start)
                    {
                        // Start calls do not nest: a second Start before a Finish replaces this
                        // time, so the outer Finish then measures from the inner Start.
                        mdtStartTime = DateTime.Now;
                        // The header line is written only while the list is empty, so it marks the
                        // first Start of a run.
                        if (moBaton.Diagnosis.Count == 0)
                        {
                            oStackTrace = new System.Diagnostics.StackTrace();
                            // Frame 0 is this method, so frame 1 names the method that called it.
                            lsMethodName = oStackTrace.GetFrame(1).GetMethod().Name;
                            moBaton.Diagnosis.Add("<" + lsMethodName + " start>" + "\t" + mdtStartTime.ToString("dd-MMM-yyyy h:mm:ss:ffff tt"));
                        }
                    }
                    else if (eStartFinish == Wrench_Shared.CEnumerator.DiagnosisTrigger.Finish)
                    {
                        oStackTrace = new System.Diagnostics.StackTrace();
                        lsMethodName = oStackTrace.GetFrame(1).GetMethod().Name;
                        // If the clock has moved back since Start, the span would be negative and
                        // nothing is recorded.
                        if (mdtStartTime <= DateTime.Now)
                        {
                            oTimeSpan = DateTime.Now.Subtract(mdtStartTime);
                            // For example, Start at 10:00:00.000 and Finish at 10:00:00.250 from a
                            // method named Load adds "Load\t250 milliseconds.".
                            moBaton.Diagnosis.Add(lsMethodName + "\t" + oTimeSpan.TotalMilliseconds.ToString() + " milliseconds.");
                        }
                    }                    
                }
            }
            catch { }
            finally
            {
                oStackTrace = null;
            }
        }
        #endregion

        #region Query Analyser
        /// <summary>
        /// To check the performance of Wrench queries and to know in 
        /// which query the time is spend more
        /// </summary>
        public void QuryAnalyser(Wrench_Shared.CEnumerator.DiagnosisTrigger eStartFinish, Int32 ExecTimeInMilliSecond, ref Double ActExecTimeInMilliSecond, String sSQL = "")
        {
            // The ref argument is written only on a Finish call with query analysis on and a
            // non-negative span; otherwise the caller's value is left unchanged.
            try
            {
                if (Wrench_Shared.CConstants.miQueryAnalyse == 1)
                {
                    if (eStartFinish == Wrench_Shared.CEnumerator.DiagnosisTrigger.Start)
                    {
                        mdtQueryAnalyseStartTime = DateTime.Now;
                    }
                    else if (eStartFinish == Wrench_Shared.CEnumerator.DiagnosisTrigger.Finish)
                    {
                        if (mdtQueryAnalyseStartTime <= DateTime.Now)
                        {
                            ActExecTimeInMilliSecond = DateTime.Now.Subtract(mdtQueryAnalyseStartTime).TotalMilliseconds;
                            // With a threshold of 1000, a query taking 1200.5 ms is recorded and
                            // one taking 800 ms is not.
                            if (ActExecTimeInMilliSecond >= ExecTimeInMilliSecond)
                            {
                                moBaton.QueryAnalyser.Add(sSQL + "\r\n Execution Time: " + ActExecTimeInMilliSecond.ToString() + " Milliseconds.  (" + DateTime.Now.ToString("hh:mm:ss.fff tt") + ")" + "\r\n");
                            }
                            // The transaction list gets every timed query, whatever the threshold,
                            // but only while query analysis is also on.
                            if (Wrench_Shared.CConstants.miTransAnalyse == 1)
                            {
                                moBaton.TransAnalyser.Add(sSQL + "\r\n Execution Time: " + ActExecTimeInMilliSecond.ToString() + " Milliseconds.  (" + DateTime.Now.ToString("hh:mm:ss.fff tt") + ")" + "\r\n");
                            }
                        }
                    }
                }
            }
            catch { }
            finally{}            
        }
        #endregion

        #region Open Database Analyser
        /// <summary>
        /// To check the performance of Open Database Time
        /// </summary>
        public void OpenDatabaseAnalyser(Wrench_Shared.CEnumerator.DiagnosisTrigger eStartFinish, Int32 OpenDatabaseTimeInMilliSecond)
        {
            // Unlike the other analysers there is no catch here, so any exception reaches the
            // caller.
            try
            {
                if (Wrench_Shared.CConstants.miOpenDatabaseAnalyse == 1)
                {
                    if (eStartFinish == Wrench_Shared.CEnumerator.DiagnosisTrigger.Start)
                    {
                        mdtOpenDatabaseAnalyseStartTime = DateTime.Now;
                    }
                    else if (eStartFinish == Wrench_Shared.CEnumerator.DiagnosisTrigger.Finish)
                    {                       
                        if (mdtOpenDatabaseAnalyseStartTime <= DateTime.Now)
                        {
                            // The span is kept as text so the same figure is used both in the
                            // threshold test and in the recorded message.
                            String sTotalMilliSeconds = DateTime.Now.Subtract(mdtOpenDatabaseAnalyseStartTime).TotalMilliseconds.ToString();
                            if (Convert.ToDouble(sTotalMilliSeconds) >= OpenDatabaseTimeInMilliSecond)
                            {
                                moBaton.OpenDatabaseAnalyser.Add("Time taken to open database connection: " + sTotalMilliSeconds + " Milliseconds.  (" + DateTime.Now.ToString("hh:mm:ss.fff tt") + ")" + "\r\n");
                            }
                        }
                    }
                }
            }
            finally { }
        }
        #endregion

        #region Reset Variables
        /// <summary>
        /// To reset the static variables 
        /// </summary>
        public void ResetDiagnosticsVariables()
        {
            try
            {
                // Under the lock, the expiry is cleared and performance and query analysis are
                // switched off; the transaction and open-database flags are not touched.
                oLock.WaitOne();
                Wrench_Shared.CConstants.mdtDiagnosticsExpiry = DateTime.MinValue;
                Wrench_Shared.CConstants.miPerfDiagnostics = -1;
                Wrench_Shared.CConstants.miQueryAnalyse = -1;
                Wrench_Shared.CConstants.miQueryAnalyseExecTimeInMilliSecs = 100000;
            }
            catch (Exception)
            {
            }
            finally
            {
                oLock.ReleaseMutex();
            }
        }
        #endregion
        #region Assign Diagnostics Variables based on SQL Output
        /// <summary>
        /// To Assign the Diagnostics Variables  with the values coming from SQL
        /// </summary>
        public void AssignDiagnosticsVariables(DateTime mdtDiagnosticsExpiry, String miPerfDiagnostics = null,
            String miQueryAnalyse = null, String miQueryAnalyseExecTimeInMilliSecs = null)
        {
            try
            {
                // Each argument is optional: a null string or DateTime.MinValue leaves the
                // matching shared value as it is.
                oLock.WaitOne();

                if (mdtDiagnosticsExpiry != DateTime.MinValue && mdtDiagnosticsExpiry != Wrench_Shared.CConstants.mdtDiagnosticsExpiry)
                    Wrench_Shared.CConstants.mdtDiagnosticsExpiry = mdtDiagnosticsExpiry;
                
                // int.TryParse writes 0 when parsing fails, so "abc" sets the flag to 0 (off)
                // rather than leaving the old value.
                if (miPerfDiagnostics != null)
                    int.TryParse(miPerfDiagnostics, out Wrench_Shared.CConstants.miPerfDiagnostics);

                if (miQueryAnalyse != null)
                    int.TryParse(miQueryAnalyse, out Wrench_Shared.CConstants.miQueryAnalyse);

                // A failed parse sets the threshold to 0, after which every timed query meets it
                // and is recorded.
                if (miQueryAnalyseExecTimeInMilliSecs != null)
                    int.TryParse(miQueryAnalyseExecTimeInMilliSecs, out Wrench_Shared.CConstants.miQueryAnalyseExecTimeInMilliSecs);

            }
            catch (Exception)
            {
            }
            finally
            {
                oLock.ReleaseMutex();
            }
        }
        #endregion
        #region Manage Diagnostics
        /// <summary>
        /// To Manage Diagnostics based on Data From Table
        /// </summary>
        public void ManageDiagnostics()
        {
            // Both helpers work on the same baton as this instance.
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools moTools = new CTools(ref moBaton);

            System.Data.DataSet oDataSet = null;

            Boolean ifActiveDiag = false;

            // There is no catch, so a failed query or date conversion reaches the caller after the
            // finally has released the lock.
            try
            {
                // The shared values are written under oLock, as in the assign and reset methods.
                oLock.WaitOne();
                //DiagnosisExpiryDate and Diagnosis Type
                oDataSet = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utilities, 282), false);
                // The lock is held across the database query and the date lookup, so Assign and
                // Reset calls on other threads wait until this finishes; an empty result leaves
                // every shared value unchanged.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // A blank expiry leaves diagnostics off; only an expiry later than the current
                    // time from GetDate turns them on. A past date falls through to
                    // the reset branch, and an unparsable one throws instead, leaving the shared
                    // values unchanged.
                    if (oDataSet.Tables[0].Rows[0]["DIAGNOSIS_EXPIRY_DATE"].ToString().Length > 0 && Convert.ToDateTime(oDataSet.Tables[0].Rows[0]["DIAGNOSIS_EXPIRY_DATE"].ToString()) > Convert.ToDateTime(moTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DateTimeSeconds)))
                    {
                        ifActiveDiag = true;
                    }

                    if (ifActiveDiag)
                    {
                        // A blank or non-numeric column parses to 0, which leaves that analyser
                        // off even while diagnostics are active.
                        int.TryParse(oDataSet.Tables[0].Rows[0]["PERFORMANCE_DIAGNOSIS"].ToString(), out Wrench_Shared.CConstants.miPerfDiagnostics);
                        int.TryParse(oDataSet.Tables[0].Rows[0]["QUERY_DIAGNOSIS"].ToString(), out Wrench_Shared.CConstants.miQueryAnalyse);
                        int.TryParse(oDataSet.Tables[0].Rows[0]["QUERY_DIAG_TIME_MILLISEC"].ToString(), out Wrench_Shared.CConstants.miQueryAnalyseExecTimeInMilliSecs);
                    }
                    else
                    {
                        // The stored expiry is left as it was; only the flags and the threshold
                        // change.
                        Wrench_Shared.CConstants.miPerfDiagnostics = -1;
                        Wrench_Shared.CConstants.miQueryAnalyse = -1;
                        // This branch sets the threshold to 1000, while ResetDiagnosticsVariables
                        // sets it to 100000; the two resets do not agree.
                        Wrench_Shared.CConstants.miQueryAnalyseExecTimeInMilliSecs = 1000;
                    }
                }                
            }
            finally { oLock.ReleaseMutex(); oDBManager = null; }
        }
        #endregion
    }
}
