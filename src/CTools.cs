/*
 * Finishes each service call by turning the messages, diagnosis entries and analyser entries
 * gathered on a shared CBaton into client results and log files; it also packs DataSets into
 * compressed byte arrays and back. The main ExitHandler resets WEI state and copies baton messages
 * into a client string list. It then appends diagnosis and analyser text to hourly files under the
 * application base directory, updates login access, closes any open database command and clears
 * the analyser lists. The other two ExitHandler overloads first turn the messages into
 * ProcessDetail lists or a DataTable, then call it. ZipDataSet serializes a DataSet in XML
 * remoting format with BinaryFormatter and deflates it, and UnzipToDataSet reverses that while a
 * binder limits which types may be rebuilt.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_DataContract.Utilities;
using SubObject = Wrench_DataContract.Utilities.SubObject;

namespace Wrench_Utilities
{
    public partial class CTools
    {
        /// <summary>
        /// Baton passed to every manager and diagnostics helper this class creates; its Messages,
        /// Diagnosis and analyser lists are read and cleared here, so it carries the per-call state
        /// between them.
        /// </summary>
        private Wrench_Shared.CBaton moBaton = null;
        /// <summary>
        /// Stores the caller's baton once; all later work goes through the moBaton field.
        /// </summary>
        public CTools(ref Wrench_Shared.CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Final work on each and every service call
        /// </summary>
        /// <param name="rslClientMsgList"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ExitHandler(ManageWEI oManageWEI, ref List<string> rslClientMsgList, bool bIsFromThread = false)
        {
            // Created before the try, so the finally block can close the database even when
            // building the file or WEI manager throws.
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // Starts as Failed, but both branches of the finally block set Success, so any normal
            // return reports Success, even after an outer catch has recorded a critical message.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;
            string sLogFilePath = string.Empty, sMethodName = string.Empty, sTxt = string.Empty, sTxt2 = string.Empty;
            System.Diagnostics.StackTrace oStackTrace = null;
            CFileManager oFileManager = null;
            CWEIManager oWEIManager = null;

            try
            {
                oFileManager = new CFileManager(ref moBaton);
                oWEIManager = new CWEIManager(ref moBaton);

                // This inner catch absorbs every exception from the steps below, so the outer
                // catches only see failures while constructing the file and WEI managers; an
                // exception here skips the remaining steps without adding any message.
                try
                {

                    // Reset WEI
                    //
                    try
                    {
                        // MODE is set to 2 before the call; any exception from the reset is
                        // absorbed so message collection and logging still run.
                        if (oManageWEI != null)
                        {
                            oManageWEI.MODE = 2;
                            oWEIManager.ManageWEI(oManageWEI);
                        }
                    }
                    catch
                    {
                    }

                    // Final piling up of messages
                    //
                    for (int i = 0; i < moBaton.Messages.Count; i++)
                    {
                        // Each entry becomes "<ID : pid> text"; for example process 7 with text
                        // "Saved" gives "<ID : 7> Saved". Messages is cleared right after, so
                        // anything added later in the finally block stays on the baton and never
                        // reaches this list.
                        rslClientMsgList.Add("<ID : " + moBaton.Messages.MessageDetails[i].ProcessId.ToString() + "> " + (string)moBaton.Messages.MessageDetails[i].Message);
                    }
                    moBaton.Messages.Clear();

                    // Diagnosis Destription Makings And Delegating It For Writing
                    //
                    if (moBaton.Diagnosis != null && moBaton.Diagnosis.Count > 0)
                    {
                        oStackTrace = new System.Diagnostics.StackTrace();
                        // Frame 1 is the method that called ExitHandler; when reached through one
                        // of the wrapper overloads below, that caller is the wrapper, so the
                        // logged name is ExitHandler.
                        sMethodName = oStackTrace.GetFrame(1).GetMethod().Name;
                        sLogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Diagnosis Details");
                        if (!Directory.Exists(sLogFilePath))
                            Directory.CreateDirectory(sLogFilePath);
                        // The "dd-MM-yyyy HH" stamp gives one file per hour: entries written at
                        // 14:05 and 14:50 on the same day append to the same file, while 15:10
                        // starts a new one.
                        sLogFilePath = Path.Combine(sLogFilePath, "DiagnosisDetails_" + DateTime.Now.ToString("dd-MM-yyyy HH") + ".txt");

                        // Preparing Path For Writing Log
                        //
                        sTxt = "\r\n" + sMethodName + "\t" + " " + moBaton.msLoginName + "\t" + DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt") + "\r\n";

                        // Ending On CalledMethods
                        // 
                        sTxt2 = "<" + sMethodName + " end>" + "\t" + DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt");

                        // Material Collecting And Writing
                        //
                        if (moBaton.Diagnosis.Count > 0)
                            oFileManager.AppendAllTextIntoFile(sLogFilePath, sTxt + "Called Methods : " + "\r\n" + string.Join("\r\n", moBaton.Diagnosis.ToArray()) + "\r\n" + sTxt2 + "\r\n");

                        // Diagnosis is cleared only in this branch, after writing; the analyser
                        // lists are instead cleared in the finally block whether or not their
                        // flags were on.
                        moBaton.Diagnosis.Clear();
                    }

                    // Open Database Analyser
                    //
                    if (CConstants.miOpenDatabaseAnalyse == 1)
                    {
                        // Runs only when miOpenDatabaseAnalyse is 1 and entries exist; the entries
                        // go one per line under the header into an hourly file, followed by a
                        // dashed separator line.
                        if (moBaton.OpenDatabaseAnalyser != null && moBaton.OpenDatabaseAnalyser.Count > 0)
                        {
                            oStackTrace = new System.Diagnostics.StackTrace();
                            sMethodName = oStackTrace.GetFrame(1).GetMethod().Name;
                            sLogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Open Database Analyser");
                            if (!Directory.Exists(sLogFilePath))
                                Directory.CreateDirectory(sLogFilePath);
                            sLogFilePath = Path.Combine(sLogFilePath, "OpenDatabaseAnalyser_" + DateTime.Now.ToString("dd-MM-yyyy HH") + ".txt");
                            sTxt = sMethodName + "\t" + moBaton.msLoginName + "\t" + DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt") + "\r\n";
                            oFileManager.AppendAllTextIntoFile(sLogFilePath, sTxt + string.Join("\r\n", moBaton.OpenDatabaseAnalyser.ToArray()) + "\r\n----------------------------------------------------------------------------------------------------------" + "\r\n\n ");
                        }
                    }

                    // Query Analyser
                    //
                    if (CConstants.miQueryAnalyse == 1)
                    {
                        // Same pattern as the open-database block, gated by miQueryAnalyse and
                        // writing QueryAnalyser entries to the hourly file in the "Query Analyser"
                        // folder.
                        if (moBaton.QueryAnalyser != null && moBaton.QueryAnalyser.Count > 0)
                        {
                            oStackTrace = new System.Diagnostics.StackTrace();
                            sMethodName = oStackTrace.GetFrame(1).GetMethod().Name;
                            sLogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Query Analyser");
                            if (!Directory.Exists(sLogFilePath))
                                Directory.CreateDirectory(sLogFilePath);
                            sLogFilePath = Path.Combine(sLogFilePath, "QueryAnalyser_" + DateTime.Now.ToString("dd-MM-yyyy HH") + ".txt");
                            sTxt = sMethodName + "\t" + moBaton.msLoginName + "\t" + DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt") + "\r\n";
                            oFileManager.AppendAllTextIntoFile(sLogFilePath, sTxt + string.Join("\r\n", moBaton.QueryAnalyser.ToArray()) + "\r\n----------------------------------------------------------------------------------------------------------" + "\r\n\n ");
                        }
                    }
                    // Trans Analyser
                    //
                    if (CConstants.miTransAnalyse == 1)
                    {
                        // Same pattern again, gated by miTransAnalyse and writing TransAnalyser
                        // entries to the "Trans Analyser" folder.
                        if (moBaton.TransAnalyser != null && moBaton.TransAnalyser.Count > 0)
                        {
                            oStackTrace = new System.Diagnostics.StackTrace();
                            sMethodName = oStackTrace.GetFrame(1).GetMethod().Name;
                            sLogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Trans Analyser");
                            if (!Directory.Exists(sLogFilePath))
                                Directory.CreateDirectory(sLogFilePath);
                            sLogFilePath = Path.Combine(sLogFilePath, "TransAnalyser_" + DateTime.Now.ToString("dd-MM-yyyy HH") + ".txt");
                            sTxt = sMethodName + "\t" + moBaton.msLoginName + "\t" + DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt") + "\r\n";
                            oFileManager.AppendAllTextIntoFile(sLogFilePath, sTxt + string.Join("\r\n", moBaton.TransAnalyser.ToArray()) + "\r\n----------------------------------------------------------------------------------------------------------" + "\r\n\n ");
                        }
                    }

                    // Update last access time and process status for login         
                    if (!bIsFromThread)
                    {
                        // Skipped when bIsFromThread is true or the baton has no positive login
                        // id; both wrapper overloads pass false, so they attempt the update
                        // whenever a login id is set.
                        if (moBaton.miLoginId > 0)
                        {
                            UpdateLastAccessTimeAndProcessStatus(moBaton.miLoginId, false);
                        }
                    }

                }
                catch
                {

                }

            }
            catch (NucleusException oNucEx)
            {

                // Reached only when a manager constructor throws, because the inner catch absorbs
                // everything else; the copy into rslClientMsgList never ran, so this message stays
                // on the baton.
                moBaton.Messages.Add(CMsgManager.MakeMessageCritical(oNucEx.Message));
            }
            catch (Exception oEx)
            {
                moBaton.Messages.Add(CMsgManager.MakeMessageCritical(oEx.Message));

            }
            finally
            {
                // Preventing Getting Open transaction to database for login when ForceDisconnect
                #region logred_TransactionIssueWhile:Force_ShutDown
                if (moBaton.moCMD != null)
                {
                    // An open transaction on the command at exit adds critical message 19 of the
                    // Utilities module before the database is closed; this runs after the copy
                    // into rslClientMsgList, so that message is left on the baton.
                    if (moBaton.moCMD.Transaction != null)
                    {
                        moBaton.Messages.Add(CMsgManager.MakeMessageCritical(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 19, null)));
                    }
                    oDBManager.CloseDatabase();
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
                #endregion
                oDBManager = null;
                oStackTrace = null;
                // These Clear calls run on every exit path, so analyser entries never carry over
                // to the next call on the same baton, even when their constants are not 1 and
                // nothing was written.
                moBaton.OpenDatabaseAnalyser.Clear();
                moBaton.QueryAnalyser.Clear();
                moBaton.TransAnalyser.Clear();
                oFileManager = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Returns results as ProcessDetail objects. ManageProcessResponse builds them and by
        /// default clears the baton messages, then the main ExitHandler runs with a local string
        /// list and bIsFromThread false. That local list is discarded, so only the status and
        /// rslClientProcessDetail reach the caller.
        /// </summary>
        public CEnumerator.ReturnCode ExitHandler(ManageWEI oManageWEI, ref List<ProcessDetail> rslClientProcessDetail)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;
            List<string> lstClientMsgList = new List<string>();

            try
            {
                // Must run before ExitHandler, because ExitHandler moves and clears the baton
                // messages that this conversion reads.
                rslClientProcessDetail = ManageProcessResponse();
                eRetVal = ExitHandler(oManageWEI, ref lstClientMsgList, false);
            }
            catch (NucleusException oNucEx)
            {
                moBaton.Messages.Add(CMsgManager.MakeMessageCritical(oNucEx.Message));
            }
            catch (Exception oEx)
            {
                moBaton.Messages.Add(CMsgManager.MakeMessageCritical(oEx.Message));

            }
            return eRetVal;
        }

        /// <summary>
        /// Builds the DataTable first from the source chosen by eMessageType, then runs the main
        /// ExitHandler, which copies the remaining baton messages into rslClientMsgList; with FORCE
        /// or RESPONSE the response messages are not cleared first, so the same messages appear in
        /// both outputs.
        /// </summary>
        public CEnumerator.ReturnCode ExitHandler(ManageWEI oManageWEI, ref List<string> rslClientMsgList, ref DataTable oDtProcessDetails, CEnumerator.MessageType eMessageType = CEnumerator.MessageType.FORCE)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;
            try
            {
                oDtProcessDetails = ManageProcessDetails(eMessageType);
                eRetVal = ExitHandler(oManageWEI, ref rslClientMsgList, false);
            }
            catch (NucleusException oNucEx)
            {
                moBaton.Messages.Add(CMsgManager.MakeMessageCritical(oNucEx.Message));
            }
            catch (Exception oEx)
            {
                moBaton.Messages.Add(CMsgManager.MakeMessageCritical(oEx.Message));
            }
            return eRetVal;
        }

        /// <summary>
        /// Wrench Database transactions error logger function.
        /// </summary>
        public CEnumerator.ReturnCode TransactionErrorLogger(string sFailureFrom, List<string> sQuerries)
        {
            // Appends one failure block to a daily file in the DBTransactionErrorLog folder:
            // failure source, login, time, current command, the given queries, baton messages and
            // diagnosis entries, each optional section only when non-empty. Any exception inside
            // the try gives Failed, otherwise Success; a null baton skips the block and writes
            // nothing.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            string sLogFilePath = string.Empty;
            string sTxt = string.Empty;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;
            CFileManager oFileManager = null;

            try
            {
                // Start here and Finish in the finally block bracket this method in the diagnosis
                // trail on every path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oFileManager = new CFileManager(ref moBaton);

                // Preparing Path For Writing Log
                if (moBaton != null)
                {
                    sLogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBTransactionErrorLog");
                    if (!Directory.Exists(sLogFilePath))
                        Directory.CreateDirectory(sLogFilePath);
                    // Uses the date only, so all failures of one day share a file, unlike the
                    // hourly ExitHandler logs.
                    sLogFilePath = Path.Combine(sLogFilePath, "DBTransactionLog(Error)_" + DateTime.Now.Date.ToString("dd-MM-yyyy") + ".txt");

                    sTxt = "\r\n" + "\r\n" + "Failure : " + sFailureFrom + "\r\n" + "\r\n" + "Login :" + "\t"
                   + moBaton.msLoginName + "\t" + DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt")
                   + "\r\n" + "\r\n";

                    // Timeout text comes from the connection of the command's transaction; with no
                    // open transaction it is written as "0".
                    if (moBaton.moCMD != null)
                        sTxt += "Command(s) : " + moBaton.moCMD.CommandText + "\t"
                               + "Connection Timeout : " + (moBaton.moCMD.Transaction != null ? moBaton.moCMD.Transaction.Connection.ConnectionTimeout.ToString() : "0") + "\r\n" + "\r\n";

                    // The Querries to log in
                    if (sQuerries != null && sQuerries.Count > 0)
                        sTxt += "Queries : " + "\r\n" + string.Join("\r\n", sQuerries.ToArray()) + "\r\n" + "\r\n";

                    // Material Collecting And Writing
                    if (moBaton.Messages != null && moBaton.Messages.Count > 0)
                        sTxt += "Baton Error Messages : " + "\r\n" + string.Join("\r\n", moBaton.Messages.ToArray()) + "\r\n" + "\r\n";

                    // Material Collecting And Writing
                    if (moBaton.Diagnosis != null && moBaton.Diagnosis.Count > 0)
                        sTxt += "Called Methods : " + "\r\n" + string.Join("\r\n", moBaton.Diagnosis.ToArray()) + "\r\n";

                    // The dashed line separates consecutive failure blocks in the same daily file.
                    sTxt += "------------------------------------------------------------------------------------------------------------------------------------------------------" + "\r\n" + "\r\n";

                    oFileManager.AppendAllTextIntoFile(sLogFilePath, sTxt);
                }

                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch
            {
                // unexpected exception...
                eRetVal = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oFileManager = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// Marked Obsolete as a warning, not an error, because the second argument is false.
        /// Appends a block with login, method name, start time, free text and return code to a
        /// daily file directly in the base directory; a null baton writes only "&lt;&lt;Baton
        /// Empty&gt;&gt;". Every exception is absorbed.
        /// </summary>
        [Obsolete("Need to use this method only in critical conditions", false)]
        public void TransactionLogger(string sMethodName, DateTime dtStartTime, CEnumerator.ReturnCode eRetCode, string sMessage)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CFileManager oFileManager = null;
            string sLogFilePath = string.Empty;
            string sTxt = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oFileManager = new CFileManager(ref moBaton);
                // Only the date is in the name, so one file per day, placed beside the application
                // rather than in a subfolder.
                sLogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBTransactionLog_" + DateTime.Now.Date.ToString("dd-MM-yyyy") + ".txt");

                if (moBaton != null)
                {
                    sTxt = "Login Name " + ":" + "\t" + moBaton.msLoginName;
                    sTxt += "\r\n" + "Method Name " + ":" + "\t" + sMethodName;
                    sTxt += "\r\n" + "Call Time " + ":" + "\t" + dtStartTime.ToString("dd-MMM-yyyy h:mm:ss:ffff tt");
                    sTxt += "\r\n" + "Log Details" + ":" + "\r\n" + sMessage;
                    sTxt += "\r\n" + "Operation Status " + ":" + "\t" + eRetCode.ToString();
                    sTxt += "\r\n" + "\r\n" + "\r\n";

                    oFileManager.AppendAllTextIntoFile(sLogFilePath, sTxt);
                }
                else
                {
                    sTxt = "<<Baton Empty>>";
                    oFileManager.AppendAllTextIntoFile(sLogFilePath, sTxt);
                }
            }
            catch
            {
                // unexpected exception...
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oFileManager = null;
            }
        }

        /// <summary>
        /// To consolidate messages into a single string for the passed process id.
        /// </summary>
        /// <param name="iProcessId">Process Id</param>
        /// <param name="sErr">Message</param>
        public void ManageMessage(long iProcessId, ref string sErr)
        {
            // Appends the text of each baton message whose ProcessId matches to sErr, separated by
            // "\n ", then strips "\r\n" pairs. A blank sErr is replaced by the first message,
            // while a non-blank one is kept and extended; for example sErr "" with messages "A"
            // and "B" ends as "A\n B".
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<CMessageDetail> lstMessageDetail = new List<CMessageDetail>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                //Get messages related to ProcessId
                lstMessageDetail = moBaton.Messages.MessageDetails.Where(x => x.ProcessId == (int)iProcessId).ToList();

                //Get sub messages exists corresponding to main message
                if (lstMessageDetail != null)
                {
                    // Matching compares against iProcessId cast to int, so an id must fit in int
                    // to match as given.
                    for (int i = 0; i < lstMessageDetail.Count; i++)
                    {
                        // A null sErr fails the first test and takes the else branch, where null
                        // concatenates as empty, so the result starts with "\n " before the first
                        // message.
                        if (sErr != null && sErr.Trim().Length == 0)
                            sErr = (string)lstMessageDetail[i].Message;
                        else
                            sErr = sErr + "\n " + (string)lstMessageDetail[i].Message;
                    }
                }
                // Only "\r\n" pairs are removed; the "\n " separators added above stay. sErr is
                // dereferenced here, so callers should pass a non-null string in case no message
                // matches.
                sErr = sErr.Replace("\r\n", "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
        }


        /// <summary>
        /// To consolidate error messages into a single string for the passed process id.
        /// </summary>
        /// <param name="iProcessId">Process Id</param>
        /// <param name="sErr">Message</param>
        /// <param name="sErrCode">Error Code</param>
        public void ManageMessage(long iProcessId, ref string sErr, ref string sErrCode)
        {
            // Joins texts the same way as the overload above and also appends each message's Code
            // to sErrCode, separated by commas; codes 12 and 7 with an empty sErrCode give "12,7".
            // A non-blank sErrCode is extended, not replaced.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<CMessageDetail> lstMessageDetail = new List<CMessageDetail>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                //Get messages related to ProcessId
                lstMessageDetail = moBaton.Messages.MessageDetails.Where(x => x.ProcessId == (int)iProcessId).ToList();

                //Get sub messages exists corresponding to main message
                if (lstMessageDetail != null)
                {
                    for (int i = 0; i < lstMessageDetail.Count; i++)
                    {
                        if (sErr != null && sErr.Trim().Length == 0)
                            sErr = (string)lstMessageDetail[i].Message;
                        else
                            sErr = sErr + "\n " + (string)lstMessageDetail[i].Message;

                        // Codes and texts are appended in step, so the nth code added in this call
                        // belongs to the nth message added.
                        if (sErrCode != null && sErrCode.Trim().Length == 0)
                            sErrCode = lstMessageDetail[i].Message.Code.ToString();
                        else
                            sErrCode = sErrCode + "," + lstMessageDetail[i].Message.Code.ToString();
                    }
                }

                sErr = sErr.Replace("\r\n", "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
        }

        /// <summary>
        /// Convert message objects to process details
        /// </summary>
        /// <returns>Collected Messages</returns>
        private List<ProcessDetail> ManageProcessResponse(bool bClearMessages = true)
        {
            // Builds one ProcessDetail per baton message for each positive process id in
            // ResponseProcessStatus, copying sub-objects into contract SubObject instances. An id
            // with no messages gets one placeholder entry. An empty ResponseProcessStatus sets
            // ProcessStatus to -1 and yields an empty list. Messages are cleared afterwards unless
            // bClearMessages is false.
            KeyValuePair<int, int> oProcessStatus = new KeyValuePair<int, int>();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
            List<CMessageDetail> lstMsgDetail = new List<CMessageDetail>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (moBaton.Messages.ResponseProcessStatus.Count == 0)
                {
                    moBaton.Messages.ProcessStatus = -1;
                }

                foreach (int iProcessId in moBaton.Messages.ResponseProcessStatus.Keys)
                {
                    // The pair is looked up again by its key; ids of 0 or below fail the test
                    // below and add nothing.
                    oProcessStatus = moBaton.Messages.ResponseProcessStatus.Where(x => x.Key == iProcessId).FirstOrDefault();

                    if (oProcessStatus.Key > 0)
                    {
                        //Get messages related to ProcessId
                        lstMsgDetail = moBaton.Messages.MessageDetails.Where(x => x.ProcessId == oProcessStatus.Key).ToList();

                        //Get sub messages exists corresponding to main message
                        if (lstMsgDetail != null && lstMsgDetail.Count > 0)
                        {
                            for (int i = 0; i < lstMsgDetail.Count; i++)
                            {
                                // A fresh list per message, left empty when the message has no
                                // sub-objects.
                                List<SubObject> lstSubObject = new List<SubObject>();
                                if (lstMsgDetail[i].SubObject != null && lstMsgDetail[i].SubObject.Count > 0)
                                {
                                    for (int j = 0; j < lstMsgDetail[i].SubObject.Count; j++)
                                    {
                                        SubObject oSubObject = new SubObject();
                                        oSubObject.SubObjectType = lstMsgDetail[i].SubObject[j].SubObjectType;
                                        oSubObject.SubObjectId = lstMsgDetail[i].SubObject[j].SubObjectId;
                                        oSubObject.SubObjectDesc = lstMsgDetail[i].SubObject[j].SubObjectDesc;
                                        if (lstMsgDetail[i].SubObject[j].oErrorMessage != null)
                                        {
                                            // Each sub-object gets at most one ErrorDetail, built
                                            // from its oErrorMessage code, type cast to int, and
                                            // text; without an error message ErrorDetails is not
                                            // set.
                                            oSubObject.ErrorDetails = new List<ErrorDetail>() { new ErrorDetail() { ErrorCode = lstMsgDetail[i].SubObject[j].oErrorMessage.Code, ErrorType = (int)lstMsgDetail[i].SubObject[j].oErrorMessage.Type, ErrorMsg = lstMsgDetail[i].SubObject[j].oErrorMessage.Text } };
                                        }
                                        lstSubObject.Add(oSubObject);
                                    }
                                }

                                // A null or empty message passes text "", code -1 and type
                                // (ErrorType)(-1); a null or empty ProcessDesc is passed as "".
                                // Each call passes the status value taken from
                                // ResponseProcessStatus for this id.
                                FillProcessDetails(lstProcessDetail, lstMsgDetail[i].ProcessId, oProcessStatus.Value,
                                                    (!string.IsNullOrEmpty(lstMsgDetail[i].ProcessDesc) ? lstMsgDetail[i].ProcessDesc : ""),
                                                    lstMsgDetail[i].ObjectType, lstMsgDetail[i].ObjectId, lstMsgDetail[i].ObjectDesc,
                                                    ((lstMsgDetail[i].Message != null && !string.IsNullOrEmpty((string)lstMsgDetail[i].Message)) ? (string)lstMsgDetail[i].Message : ""),
                                                    ((lstMsgDetail[i].Message != null && !string.IsNullOrEmpty((string)lstMsgDetail[i].Message)) ? (int)lstMsgDetail[i].Message : -1),
                                                    ((lstMsgDetail[i].Message != null && !string.IsNullOrEmpty((string)lstMsgDetail[i].Message)) ? lstMsgDetail[i].Message.Type : (CEnumerator.ErrorType)(-1)),
                                                    lstSubObject);
                            }
                        }
                        else  // if no messages exists
                        {
                            // Placeholder values: -1 for object type, object id, code and error
                            // type, empty strings for the texts, and null instead of a sub-object
                            // list.
                            FillProcessDetails(lstProcessDetail, oProcessStatus.Key, oProcessStatus.Value,
                                                "", (CEnumerator.Objects)(-1), -1, "", "", -1, (CEnumerator.ErrorType)(-1), null);
                        }
                    }
                }

                // Clearing here is why the ProcessDetail ExitHandler overload calls this before
                // the main ExitHandler.
                if (bClearMessages)
                    moBaton.Messages.Clear();

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                lstMsgDetail = null;
            }

            return lstProcessDetail;
        }

        /// <summary>
        /// Returns a DataTable chosen by eMessageType: FORCE and RESPONSE read the messages grouped
        /// under ResponseProcessStatus, while DETAIL reads the baton's ProcessDetails list and then
        /// clears DETAIL messages. When the chosen source has no data, a new DataTable with no
        /// columns is returned instead of null.
        /// </summary>
        private DataTable ManageProcessDetails(CEnumerator.MessageType eMessageType = CEnumerator.MessageType.FORCE)
        {
            KeyValuePair<int, int> oProcessStatus = new KeyValuePair<int, int>();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable dtProcessDetails = null;
            List<CMessageDetail> lstMsgDetail = new List<CMessageDetail>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Unlike ManageProcessResponse, a process id with no messages adds no row here,
                // and the response messages are left on the baton for ExitHandler to copy.
                if (new[] { CEnumerator.MessageType.FORCE, CEnumerator.MessageType.RESPONSE }.Contains(eMessageType) && moBaton.Messages.ResponseProcessStatus.Count > 0)
                {
                    //prepare process detail structure
                    dtProcessDetails = CreateTableProcessDetails();

                    foreach (int iProcessId in moBaton.Messages.ResponseProcessStatus.Keys)
                    {
                        oProcessStatus = moBaton.Messages.ResponseProcessStatus.Where(x => x.Key == iProcessId).FirstOrDefault();

                        if (oProcessStatus.Key > 0)
                        {
                            //Get messages related to ProcessId
                            lstMsgDetail = moBaton.Messages.MessageDetails.Where(x => x.ProcessId == oProcessStatus.Key).ToList();

                            //Get sub messages exists corresponding to main message
                            if (lstMsgDetail != null && lstMsgDetail.Count > 0)
                            {
                                for (int i = 0; i < lstMsgDetail.Count; i++)
                                {
                                    // The int status is cast to ReturnCode for the row, and each
                                    // message's text and code come from casting the message object
                                    // to string and int.
                                    FillProcessDetails(dtProcessDetails, lstMsgDetail[i].ProcessId,
                                                        lstMsgDetail[i].ProcessDesc, lstMsgDetail[i].ObjectType, lstMsgDetail[i].ObjectId, lstMsgDetail[i].ObjectDesc,
                                                        (CEnumerator.ReturnCode)oProcessStatus.Value,
                                                        (string)lstMsgDetail[i].Message, (int)lstMsgDetail[i].Message, lstMsgDetail[i].Message.Type);
                                }
                            }
                        }
                    }
                }

                // Only one branch can match per call because eMessageType holds one value; each
                // branch starts its own table from CreateTableProcessDetails.
                if (new[] { CEnumerator.MessageType.DETAIL }.Contains(eMessageType) && moBaton.Messages.ProcessDetails != null
                    && moBaton.Messages.ProcessDetails.Count > 0)
                {
                    //prepare process detail structure
                    dtProcessDetails = CreateTableProcessDetails();

                    foreach (CProcessDetail oProcessDetail in moBaton.Messages.ProcessDetails)
                    {
                        FillProcessDetails(dtProcessDetails, oProcessDetail.ProcessId,
                                            oProcessDetail.ProcessDesc, oProcessDetail.ObjectType, oProcessDetail.ObjectId, oProcessDetail.ObjectDesc,
                                            oProcessDetail.ProcessStatus,
                                            oProcessDetail.Message.Text, oProcessDetail.Message.Code, oProcessDetail.Message.Type);
                    }

                    // Only DETAIL messages are cleared, through the typed Clear overload.
                    moBaton.Messages.Clear(CEnumerator.MessageType.DETAIL);
                }
            }
            finally
            {
                // Runs on every path, but after an exception the error still propagates, so the
                // empty table is returned only on a normal exit.
                if (dtProcessDetails == null)
                    dtProcessDetails = new DataTable();
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                lstMsgDetail = null;
            }
            return dtProcessDetails;
        }


        #region FUNCTION_ZIP_&_UNZIP_EXTERSION

        /// <summary>
        /// Serializes the DataSet with BinaryFormatter after switching it to XML remoting format,
        /// then deflates those bytes into a second MemoryStream and returns them; UnzipToDataSet
        /// reverses these steps. Setting RemotingFormat changes the caller's DataSet object itself.
        /// </summary>
        public byte[] ZipDataSet(DataSet vdsData)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            byte[] baRetVal = null;
            BinaryFormatter oBinaryFormatterV = null;
            MemoryStream oUnZippedMemoryStream = null,
                         oZippedMemoryStream = null;
            DeflateStream oDeflateStream = null;
            byte[] baUnZippedData = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oBinaryFormatterV = new BinaryFormatter();
                oUnZippedMemoryStream = new MemoryStream();

                vdsData.RemotingFormat = SerializationFormat.Xml;
                oBinaryFormatterV.Serialize(oUnZippedMemoryStream, vdsData);
                // Clears only the local parameter; the caller's reference still points at the
                // DataSet.
                vdsData = null;

                baUnZippedData = oUnZippedMemoryStream.ToArray();
                oZippedMemoryStream = new MemoryStream();

                oDeflateStream = new DeflateStream(oZippedMemoryStream, CompressionMode.Compress);

                oDeflateStream.Write(baUnZippedData, 0, baUnZippedData.Length);
                oDeflateStream.Flush();
                // Close writes the final compressed block into the memory stream, so it must come
                // before ToArray; MemoryStream.ToArray still returns the bytes after the stream
                // has been closed.
                oDeflateStream.Close();

                baRetVal = oZippedMemoryStream.ToArray();
            }
            finally
            {
                oBinaryFormatterV = null;
                oUnZippedMemoryStream = null;
                oZippedMemoryStream = null;
                oDeflateStream = null;
                baUnZippedData = null;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                vdsData = null;
            }
            return baRetVal;
        }

        /// <summary>
        /// Expects bytes produced by ZipDataSet: inflates them, deserializes with a binder limited
        /// to data set types, and stores the result in rdsRetVal. rdsRetVal is set to null first,
        /// so if any step throws the caller's variable is left null.
        /// </summary>
        public void UnzipToDataSet(byte[] baData, ref DataSet rdsRetVal)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            MemoryStream oZippedMemoryStreamV = null, oUnZippedMemoryStreamV = null;
            DeflateStream oDeflateStreamV = null;
            BinaryFormatter oBinaryFormatterV = null;

            rdsRetVal = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oZippedMemoryStreamV = new MemoryStream(baData);
                oZippedMemoryStreamV.Seek(0, SeekOrigin.Begin);

                // leaveOpen is true, so closing the deflate stream leaves oZippedMemoryStreamV
                // open; ReadFullStream receives oUnZippedMemoryStreamV by ref and is what sets it
                // before the Seek below.
                oDeflateStreamV = new DeflateStream(oZippedMemoryStreamV, CompressionMode.Decompress, true);
                ReadFullStream(oDeflateStreamV, ref oUnZippedMemoryStreamV);

                oDeflateStreamV.Flush();
                oDeflateStreamV.Close();

                // Rewinds the inflated bytes so deserialization starts at the first byte.
                oUnZippedMemoryStreamV.Seek(0, SeekOrigin.Begin);

                // This new DataSet is replaced by the deserialized object a few lines below.
                rdsRetVal = new DataSet();
                rdsRetVal.RemotingFormat = SerializationFormat.Xml;

                oBinaryFormatterV = new BinaryFormatter();
                // The binder is consulted for each type named in the stream, so any type it
                // rejects stops deserialization with a SerializationException.
                oBinaryFormatterV.Binder = new DataSetOnlyBinder();
                rdsRetVal = (DataSet)oBinaryFormatterV.Deserialize(oUnZippedMemoryStreamV);
            }
            finally
            {
                oZippedMemoryStreamV = null;
                oUnZippedMemoryStreamV = null;
                oDeflateStreamV = null;
                oBinaryFormatterV = null;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
        }

        /// <summary>
        /// Restricts deserialization to data set types.
        /// </summary>
        private sealed class DataSetOnlyBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type from "typeName, assemblyName" and accepts DataSet or any class
            /// derived from it, plus SerializationFormat, Version and SchemaSerializationMode; any
            /// other type, or a name that does not resolve, throws SerializationException naming
            /// it. For example a typed data set class passes through IsAssignableFrom, while a
            /// standalone DataTable entry is rejected.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type oType = Type.GetType(typeName + ", " + assemblyName);
                if (oType == null || !(typeof(DataSet).IsAssignableFrom(oType) || oType == typeof(SerializationFormat) || oType == typeof(Version) || oType == typeof(SchemaSerializationMode)))
                    throw new SerializationException("Unexpected type in data set stream: " + typeName);
                return oType;
            }
        }
        #endregion
    }
}
