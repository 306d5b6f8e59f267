/*
 * Utility helpers on CTools, all sharing the moBaton state: each method brackets its work with a
 * Start and a Finish diagnosis, and problems go either into moBaton.Messages or out as a
 * NucleusException. Login and machine lookups and the last-access updates build SQL from numbered
 * CSQLManager templates and run it through CDBManager. GenerateMessageFormat renders fixed-width
 * tab-separated tables, using the private AppendChar to pad cells. The remaining helpers write
 * diagnosis log files, read machine addresses, list catalog messages, do hours.minutes arithmetic,
 * format dates and edit DataTable columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_FileManager;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Sockets;

namespace Wrench_Utilities
{
    public partial class CTools
    {
        #region public methods

        /// <summary>
        /// Retrieves IP Address of a machine on which specified Login has logged.
        /// </summary>
        /// <param name="iLoginID"></param>
        /// <returns></returns>
        public string GetLoginMachineIP(Int64 iLoginID)
        {
            // A positive ID runs the API query and returns IP_ADDRESS from the first row of the
            // first table. -1 with a non-empty msWorkStationID returns that workstation ID. Any
            // other ID, or a query with no rows, throws NucleusException. There is no catch, so
            // exceptions reach the caller, while the finally still records the Finish diagnosis.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDSIPInformation = null;
            List<string> oMessageParams = null;
            List<string> oParameters = null;

            string sReturnValue = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iLoginID > 0)
                {
                    oMessageParams = new List<string>();
                    oParameters = new List<string>();
                    // The login ID, as text, is the only value filled into the SQL template.
                    oParameters.Add(iLoginID.ToString());
                    oMessageParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.API, 47/*Api_Account_GetLoginIP_SP*/, oParameters));//Getting Api_Account_GetLoginIP_SP query for Login ID

                    oDBManager = new CDBManager(ref moBaton);
                    oDSIPInformation = oDBManager.GetData(oMessageParams, false);

                    // Null data, no tables or an empty first table all count as not found. When
                    // several rows come back, only the first is read.
                    if (oDSIPInformation == null || oDSIPInformation.Tables.Count < 1 || oDSIPInformation.Tables[0].Rows.Count < 1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 241/*CTools100000*/, null, 1));//IP Address not found!
                    }
                    else
                    {
                        sReturnValue = oDSIPInformation.Tables[0].Rows[0]["IP_ADDRESS"].ToString();
                    }
                }
                else
                {
                    //this is nativehost cleanup login!

                    if (iLoginID == -1 && moBaton.msWorkStationID.Length > 0)
                    {
                        sReturnValue = moBaton.msWorkStationID;
                        return sReturnValue;
                    }

                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 2, null, 1));
                }
                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oDSIPInformation = null;
                oMessageParams = null;
                oParameters = null;
            }
            return sReturnValue;
        }


        /// <summary>
        /// Checks whether current workstation user is a part of Admin user or not.
        /// </summary>
        /// <param name="sLoginName">Current login loginname</param>
        /// <returns>TRUE if is an Admin user else FALSE.</returns>
        public bool IsAdminUser(string sLoginName)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oParameters = null;
            bool bIsAdmin = false;

            // There is no catch, so database errors propagate to the caller after the Finish
            // diagnosis.
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // An empty name throws NucleusException. A null name would fail on Length before
                // this check.
                if (sLoginName.Length < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 2, null, 1));

                // Comparison is on upper-cased text, so 'admin' or 'System' return true without
                // any database call.
                if (sLoginName.ToUpper().Equals("ADMIN") || sLoginName.ToUpper().Equals("SYSTEM"))
                {
                    bIsAdmin = true;
                }
                else
                {
                    // Counts USERS_IN_GROUP rows whose LOGIN_NAME equals the upper-cased name and
                    // whose GROUP_CODE is 1. One match or more makes the user an admin.
                    CSQLManager.MakeParm(ref oParameters, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sLoginName.ToUpper(), CEnumerator.DBManager.DBOperators.Equalto);
                    CSQLManager.MakeParm(ref oParameters, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int32, "1", CEnumerator.DBManager.DBOperators.Equalto);
                    if ((oDBManager.GetRowCount("USERS_IN_GROUP", "LOGIN_NAME", oParameters)) >= 1)//Reason --> Admin is always admin.
                        bIsAdmin = true;
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oParameters = null;

            }

            return bIsAdmin;
        }


        /// <summary>
        /// To retrieve SERVER_ID mentioned in server configuraiton table as NATIVE_SERVER_ID
        /// </summary>
        /// <returns></returns>
        public int GetNativeServerID()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            int iNativeServerID = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // On success the value read into iNativeServerID by reference is returned. Errors
                // raised inside the database layer propagate, since there is no catch.
                oDBManager = new CDBManager(ref moBaton);
                // Failed from GetFieldValue means no value was found for NATIVE_SERVER_ID. That case
                // throws rather than returning the default of 0.
                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNativeServerID) == (int)CEnumerator.ReturnCode.Failed)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 242/*Missing native server id*/, null, 1));

                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
            }

            return iNativeServerID;
        }

        /// <summary>
        /// Updates login information LAST_ACCESS_TIME field and whether process is being accessed or not.
        /// </summary>
        /// <param name="iLoginID">Login Id ID against which update will take place</param>
        /// <param name="bProcessStatus">If TRUE means is process is accessing system or FALSE</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UpdateLastAccessTimeAndProcessStatus(int iLoginID, bool bProcessStatus)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CTools oTools = null;
            CDBManager oDBManager = null;
            DataSet oParameters = null;
            List<string> oParams = null;
            string sSetStatement = String.Empty;
            string sSQL = String.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Only negative IDs are rejected up front, with CORE message 2. 0 goes on to the
                // update. All failures, exceptions included, come back as Failed with a message
                // rather than as a throw.
                if (iLoginID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 2, null, 1));
                    return eReturnCode;
                }
                oParameters = new DataSet();

                oTools = new CTools(ref moBaton);
                // LAST_ACCESS_TIME is set to the current time from GetDate, at millisecond
                // accuracy in year-month-day order, through a second CTools on the same baton.
                CSQLManager.MakeParm(ref oParameters, "LAST_ACCESS_TIME", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECOND, false, CEnumerator.Utilities.CustomDateFormat.YEAR_MONTH_DAY), CEnumerator.DBManager.DBOperators.Equalto);
                // PROCESS_STATUS is stored as 1 when bProcessStatus is true and 0 otherwise.
                if (bProcessStatus)
                    CSQLManager.MakeParm(ref oParameters, "PROCESS_STATUS", CEnumerator.DBManager.DataTypes.Int32, "1", CEnumerator.DBManager.DBOperators.Equalto);
                else
                    CSQLManager.MakeParm(ref oParameters, "PROCESS_STATUS", CEnumerator.DBManager.DataTypes.Int32, "0", CEnumerator.DBManager.DBOperators.Equalto);

                // Both parameters become one SET clause, built for the local time zone. That
                // clause is the first value given to template CORE 1001 and the login ID the
                // second, so this order has to match the template.
                sSetStatement = CSQLManager.GetSetStatement(TimeZoneInfo.Local, oParameters);

                oParams = new List<string>();
                oParams.Add(sSetStatement);
                oParams.Add(iLoginID.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, 1001, oParams);

                oDBManager = new CDBManager(ref moBaton);
                // An empty SQL text from message 1001 counts as Failed with no message added,
                // because only a non-empty statement is run.
                if (sSQL.Length > 0)
                {
                    // SQLOutOfTrans runs the statement outside any transaction. Any result other
                    // than Success leaves the return code at Failed.
                    if (oDBManager.SQLOutOfTrans(sSQL) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of CORE message 1, and the
                // method returns Failed.
                List<string> oParameter = new List<string>();
                oParameter.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE/*Core*/, 1, oParameter, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oTools = null;
                oDBManager = null;
                oParameters = null;
                oParams = null;
                sSetStatement = String.Empty;
                sSQL = String.Empty;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Updates login information LAST_ACCESS_TIME field.
        /// </summary>
        /// <param name="iLoginID">Login Id ID against which update will take place</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UpdateLastAccessTime(int iLoginID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CTools oTools = null;
            CDBManager oDBManager = null;
            DataSet oParameters = null;
            List<string> oParams = null;
            string sSetStatement = String.Empty;
            string sSQL = String.Empty;

            try
            {
                // These are the same steps as UpdateLastAccessTimeAndProcessStatus, but the SET
                // clause holds only LAST_ACCESS_TIME, so PROCESS_STATUS keeps its stored value.
                // Negative IDs fail early and 0 is let through.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iLoginID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 2, null, 1));
                    return eReturnCode;
                }
                oParameters = new DataSet();

                oTools = new CTools(ref moBaton);
                CSQLManager.MakeParm(ref oParameters, "LAST_ACCESS_TIME", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECOND, false, CEnumerator.Utilities.CustomDateFormat.YEAR_MONTH_DAY), CEnumerator.DBManager.DBOperators.Equalto);

                sSetStatement = CSQLManager.GetSetStatement(TimeZoneInfo.Local, oParameters);

                oParams = new List<string>();
                oParams.Add(sSetStatement);
                oParams.Add(iLoginID.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, 1001, oParams);

                oDBManager = new CDBManager(ref moBaton);
                if (sSQL.Length > 0)
                {
                    if (oDBManager.SQLOutOfTrans(sSQL) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                List<string> oParameter = new List<string>();
                oParameter.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE/*Core*/, 1, oParameter, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oTools = null;
                oDBManager = null;
                oParameters = null;
                oParams = null;
                sSetStatement = String.Empty;
                sSQL = String.Empty;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Logs diagnostic messages throughout the code.
        /// </summary>
        /// <param name="sMessage">Message to be logged</param>
        /// <param name="FilePath">File path </param>
        /// <param name="sMethodName">Method name through which called</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode DiagnosisLog(string sMessage, string FilePath = "", string sMethodName = "", string sFileName = "")
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CFileManager oFileMgr = null;
            string DirStr = string.Empty;
            string DiagFileNamePath = string.Empty;
            string sAppendString = string.Empty;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            try
            {
                // Each call appends one entry and never throws. Any exception, such as a null
                // FilePath or a file error, is swallowed and reported only as Failed, with no
                // message added to the baton.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oFileMgr = new CFileManager(ref moBaton);
                // With no baton nothing is written, yet the method still returns Success.
                if (moBaton != null)
                {
                    // An empty FilePath logs under a NucleusDiagnosisLog folder in the application
                    // base directory. The folder is created when missing.
                    if (FilePath.Length == 0)
                        DirStr = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NucleusDiagnosisLog");
                    else
                        DirStr = FilePath;
                    if (!Directory.Exists(DirStr))
                        Directory.CreateDirectory(DirStr);
                    // Without sFileName, the file name carries the current day in dd-MM-yyyy form,
                    // so entries roll into a new file each day.
                    if (sFileName.Length > 0) DiagFileNamePath = Path.Combine(DirStr, sFileName);
                    else DiagFileNamePath = Path.Combine(DirStr, "NucleusDiagnosisLog_" + DateTime.Now.Date.ToString("dd-MM-yyyy") + ".txt");
                    // When a method name is given, its line starts with a blank line that
                    // separates it from the previous entry.
                    if (sMethodName.Length > 0)
                        sAppendString = "\r\n" + "Method Name : " + sMethodName + "\r\n";
                    // The timestamp uses a 12-hour clock with AM/PM and four fractional-second
                    // digits after a colon.
                    sAppendString = sAppendString + "Date & Time :" + "\t" + DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt") + "\r\n";
                    sAppendString = sAppendString + "Login Name :" + "\t" + moBaton.msLoginName + "\r\n"; // To keep track.                        
                    sAppendString = sAppendString + "Login ID:" + "\t" + moBaton.miLoginId + "\r\n";  // To keep track.                       
                    sAppendString = sAppendString + "Server ID:" + "\t" + moBaton.iServerId + "\r\n";  //Current Server
                    sAppendString = sAppendString + "Message :" + "\t" + sMessage + "\r\n";
                    // A dashed rule and a blank line close each entry.
                    sAppendString += "------------------------------------------------------------------------------------------------------------------------------------------------------";
                    sAppendString += "\r\n\r\n"; // appending new line.
                    oFileMgr.AppendAllTextIntoFile(DiagFileNamePath, sAppendString);
                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch
            {
                eReturnCode = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oFileMgr = null;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Builds a fixed-width, tab-separated table into sAppendMessage. Each row of oDtProperties
        /// gives a column: FIELD_CAPTION is the header and the column name in oDtInformation, and
        /// COLUMN_LENGTH is its width. When oDtInformation is null or empty, a single row of
        /// "&lt;&lt;caption&gt;&gt;" placeholders is written instead. Returns Failed and adds a
        /// message when oDtProperties is null or empty, or when any exception is raised.
        /// sAppendMessage is left untouched when no header or values are produced.
        /// </summary>
        public CEnumerator.ReturnCode GenerateMessageFormat(DataTable oDtProperties, DataTable oDtInformation, ref string sAppendMessage)
        {
            // -------------------------------------------------------------------
            // Description     :       	To log relevant reference data to messages
            // We have used tab delimitation with fixed length for all messages.  
            // Reference message definition: DBMANAGER 1000.
            // -------------------------------------------------------------------

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageParams = null;
  
            int iTempLen = 0;
            int iLengthOfHeader = 0;
            int iMaxLengthValueTable = 0;
            string sValueMessage = string.Empty;
            string sHeaderMessage = string.Empty;
            string sHeaderadd = string.Empty;
            string sValueAppend = string.Empty;
            string sSingleValue = string.Empty;
  
            char cHeaderHeading = ' ';
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if ((oDtProperties == null) || (oDtProperties.Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 2, null, 1));
                    return eReturnCode;
                }
                // One pass over the column definitions builds the header row and, when there is no
                // data, the placeholder row as well, so both share column order and widths.
                for (int iFieldIndex = 0; iFieldIndex < oDtProperties.Rows.Count; iFieldIndex++)
                {
                    sSingleValue = string.Empty;
                    sSingleValue = oDtProperties.Rows[iFieldIndex]["FIELD_CAPTION"].ToString();

                    // A COLUMN_LENGTH that doesn't parse leaves iTempLen at 0. That gives an empty
                    // cell, still followed by a tab.
                    int.TryParse(oDtProperties.Rows[iFieldIndex]["COLUMN_LENGTH"].ToString(), out iTempLen);
                    sHeaderadd = string.Empty;                 
                    iMaxLengthValueTable = iMaxLengthValueTable + iTempLen;

                    cHeaderHeading = ' ';
                    AppendChar(ref sHeaderadd, cHeaderHeading, iTempLen);

                    sValueAppend = string.Empty;
                    // Caption plus iTempLen spaces is at least iTempLen long for any width of zero
                    // or more, so the Substring yields exactly the width. NAME with width 6 gives
                    // 'NAME  ', and DESCRIPTION with width 6 gives 'DESCRI'.
                    sValueAppend = sSingleValue + sHeaderadd;
                    sValueAppend = sValueAppend.Substring(0, iTempLen);
                    // Every header cell, the last one included, is followed by a tab.
                    sHeaderMessage = sHeaderMessage + sValueAppend + "\t";

                    if ((oDtInformation == null) || (oDtInformation.Rows.Count == 0))
                    {
                        sSingleValue = string.Empty;
                        sSingleValue = "<<" + oDtProperties.Rows[iFieldIndex]["FIELD_CAPTION"].ToString() + ">>";

                        sHeaderadd = string.Empty;                        
                        cHeaderHeading = ' ';
                        AppendChar(ref sHeaderadd, cHeaderHeading, iTempLen);

                        sValueAppend = string.Empty;
                        sValueAppend = sSingleValue + sHeaderadd;
                        // Here the padded placeholder is always longer than the width, so it is
                        // cut. AGE with width 4 gives '<<AGE>>' plus four spaces, cut to '<<AG'.
                        if (sValueAppend.Length > iTempLen)
                            sValueAppend = sValueAppend.Substring(0, iTempLen);
                        else
                            sValueAppend = sValueAppend.PadRight(iTempLen - sValueAppend.Length);
                        sValueMessage = sValueMessage + sValueAppend + "\t";
                    }
                }

                if (oDtInformation != null && oDtInformation.Rows.Count > 0)
                {
                    string sValueActual = string.Empty;
                    string sValueAppend2 = string.Empty;
                    string sAddition = string.Empty;
                    string sAllValues = string.Empty;
                    int iTempLen2 = 0;

                    // Each data row is rendered by walking the column definitions in their order,
                    // not the data table's own columns.
                    for (int iInformIndex = 0; iInformIndex < oDtInformation.Rows.Count; iInformIndex++)
                    {
                        sValueAppend2 = string.Empty;
                        sSingleValue = string.Empty;
                        iTempLen2 = 0;

                        for (int iGetPropIndex = 0; iGetPropIndex < oDtProperties.Rows.Count; iGetPropIndex++)
                        {

                            // A defined column with no matching column in oDtInformation is
                            // skipped. That row then gets fewer cells than the header, and later
                            // cells shift left.
                            if (oDtInformation.Columns.Contains(oDtProperties.Rows[iGetPropIndex]["FIELD_CAPTION"].ToString()))
                            {
                                iTempLen2 = 0;
                                int.TryParse(oDtProperties.Rows[iGetPropIndex]["COLUMN_LENGTH"].ToString(), out iTempLen2);
                                // The cell text is the column value's ToString, so DBNull renders
                                // as empty text.
                                sSingleValue = oDtInformation.Rows[iInformIndex][oDtProperties.Rows[iGetPropIndex]["FIELD_CAPTION"].ToString()].ToString();

                                sValueActual = oDtProperties.Rows[iGetPropIndex]["FIELD_CAPTION"].ToString();
                                try
                                {
                                    // An over-long value is cut to width minus 4 and given '...'.
                                    // At width 10, ABCDEFGHIJKL becomes 'ABCDEF...', which the
                                    // padding below turns into 'ABCDEF... '. For widths under 4
                                    // the Substring throws, the empty catch keeps the full value,
                                    // and the cut below trims it to the width.
                                    if (sSingleValue.Length > iTempLen2)
                                        sSingleValue = sSingleValue.Substring(0, iTempLen2 - 4) + "...";

                                }
                                catch { }

                                sAddition = string.Empty;
                                cHeaderHeading = ' ';
                                AppendChar(ref sAddition, cHeaderHeading, iTempLen2);

                                sValueAppend = string.Empty;
                                sValueAppend = sSingleValue + sAddition;
                                // After padding, every value comes out exactly the column width.
                                // AB at width 5 gives 'AB   ', and an empty value is just spaces.
                                if (sValueAppend.Length > iTempLen2)
                                    sValueAppend = sValueAppend.Substring(0, iTempLen2);
                                else
                                    sValueAppend = sValueAppend.PadRight(iTempLen2 - sValueAppend.Length);
                                sValueAppend2 = sValueAppend2 + sValueAppend + "\t";
                            }
                        }

                        // Each row is prefixed with CRLF, so sAllValues is never empty once a data
                        // row exists, even a row with no matching columns.
                        sAllValues = sAllValues + "\r\n" + sValueAppend2;
                    }
                    iLengthOfHeader = 0;
                    // The rule under the header is 15 dashes longer than the header text. Widths 6
                    // and 4 give 'NAME  ' and 'AGE ' plus two tabs, 12 characters, so the rule is
                    // 27 dashes.
                    iLengthOfHeader = sHeaderMessage.Length + 15;  // length of process etc.
                    if ((sAllValues.Length > 0))
                    {
                        if (iLengthOfHeader > 0)
                        {
                            cHeaderHeading = '-';
                            sHeaderadd = string.Empty;                           
                            AppendChar(ref sHeaderadd, cHeaderHeading, iLengthOfHeader);

                            // Output is header, CRLF, rule, CRLF, then the rows. Since the rows
                            // start with CRLF, a blank line sits between the rule and the first
                            // row.
                            sAppendMessage = sHeaderMessage + "\r\n" + sHeaderadd + "\r\n" + sAllValues;
                        }
                    }


                }
                else
                {
                    iLengthOfHeader = 0;
                    // In the no-data branch, the header, the rule and the single placeholder row
                    // are joined with LF line breaks.
                    iLengthOfHeader = sHeaderMessage.Length;
                    if (iLengthOfHeader > 0)
                    {
                        iLengthOfHeader = iLengthOfHeader + 15;  // length of process etc.
                        cHeaderHeading = '-';
                        sHeaderadd = string.Empty;                       
                        AppendChar(ref sHeaderadd, cHeaderHeading, iLengthOfHeader);

                        sAppendMessage = sHeaderMessage + "\n" + sHeaderadd + "\n" + sValueMessage;
                    }

                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception, such as a negative COLUMN_LENGTH reaching Substring, becomes
                // WRENCH_UTILITIES message 1 and the method returns Failed. sAppendMessage keeps
                // its previous value because it is assigned only after all parts are built.
                oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 1, oMessageParams, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Pads sString at the end with cVal until it reaches iLength characters. A string that is
        /// already as long or longer is left as it is and never cut.
        /// </summary>
        private void AppendChar(ref string sString, char cVal, int iLength)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // For example, 'AB' with width 5 and a space gives 'AB   ', and a width of zero or
                // less adds nothing. Callers pad first and cut afterwards to reach an exact width.
                int iLengthOfString = sString.Length;
                if (iLengthOfString < iLength)
                {
                    if (cVal.ToString().Length == 0)
                    {
                        cVal = ' ';
                    }
                    for (int i = 1; i <= (iLength - iLengthOfString); i++)
                    {
                        sString = sString + cVal;
                    }
                }             
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
        }


        /// <summary>
        /// Collects the MAC address of each configuration reported by the WMI class
        /// Win32_NetworkAdapterConfiguration, with no de-duplication. On an error, the exception
        /// text is added as CORE message 1 and the addresses gathered so far are returned, so an
        /// empty list may also mean failure.
        /// </summary>
        public List<string> GetMacIds()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageParams = null;
            List<string> lstMacIds = new List<string>();
            string sMacId = string.Empty;
            ManagementClass oAdapterClass = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oAdapterClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                //Win32_NetworkAdapterConfiguration namespace represnts network adapters configured on the machine (like ethernet adapter, IP-enabled network adaptes, dial-up adapters)
                using ManagementObjectCollection oAdapters = oAdapterClass.GetInstances();
                foreach (ManagementObject oAdapter in oAdapters)
                {
                    try
                    {
                        // Any failure reading the property, including a null value whose ToString
                        // throws, falls into the inner catch. The adapter is then skipped instead
                        // of ending the loop.
                        sMacId = oAdapter["MacAddress"].ToString();
                    }
                    catch
                    {
                        sMacId = "";
                    }
                    if (sMacId.Length > 0)
                        lstMacIds.Add(sMacId);
                    // Each adapter object is released inside the loop. The collection is released
                    // by its using declaration and the class object in the finally.
                    oAdapter.Dispose();
                }
                
            }
            catch (Exception ex)
            {
                oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE/*Core*/, 1, oMessageParams, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oMessageParams = null;
                sMacId = string.Empty;
                oAdapterClass?.Dispose();
                oAdapterClass = null;
            }
            return lstMacIds;
        }          


        /// <summary>
        /// Returns IPAddress of local machine
        /// </summary>
        /// <returns>IP Address of local machine</returns>
        public string GetMachineIp()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oParams = null;
            string sHost = string.Empty;
            string sIP = string.Empty;
            try
            {
                // Resolves the machine's own name through DNS and returns one address as text. On
                // any failure, including an empty address list that makes oAddresses[0] throw,
                // CORE message 1 with the exception text is added and an empty string is returned.
                sHost = Environment.MachineName;
                IPHostEntry host = Dns.GetHostEntry(sHost);
                IPAddress[] oAddresses = host.AddressList;
                // An IPv4 address is preferred; a machine with none gives its first address.
                sIP = (oAddresses.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork) ?? oAddresses[0]).ToString();
            }
            catch (Exception ex)
            {
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE/*Core*/, 1, oParams, 1)); 
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oParams = null;
            }
            return sIP;
        }


        /// <summary>
        /// Gets all the messages to the specific module and its Reserve Values.
        /// </summary>
        /// <param name="iModuleId">Module whose messages are wanted; a negative value takes all known modules.</param>
        /// <param name="oDsMessages">Dataset of messages respective to module</param>
        /// <returns>Managed dataset</returns>
        public CEnumerator.ReturnCode GetMessages(int iModuleId, ref DataSet oDsMessages)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // The start value is Success; the catch sets Failed and adds the exception to the
            // baton messages.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Success;
            List<int> oIntModuleIds = null;
            int MaxCount = 500;
            CMessage oMsg = null;
            DataRow oDRow = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oIntModuleIds = new List<int>();
              
                // A non-negative ID is used as given. A negative one expands to the fixed list of
                // 18 module IDs below, scanned in that order.
                if (iModuleId >= 0)
                {
                    oIntModuleIds.Add(iModuleId);
                }
                else
                {
                    oIntModuleIds.Add(0);
                    oIntModuleIds.Add(12);
                    oIntModuleIds.Add(18);
                    oIntModuleIds.Add(5);
                    oIntModuleIds.Add(3);
                    oIntModuleIds.Add(14);
                    oIntModuleIds.Add(24);
                    oIntModuleIds.Add(13);
                    oIntModuleIds.Add(4);
                    oIntModuleIds.Add(8);
                    oIntModuleIds.Add(9);
                    oIntModuleIds.Add(10);
                    oIntModuleIds.Add(1);
                    oIntModuleIds.Add(15);
                    oIntModuleIds.Add(6);
                    oIntModuleIds.Add(26);
                    oIntModuleIds.Add(7);
                    oIntModuleIds.Add(16);
                }
                // A new dataset replaces whatever the caller passed in. It holds one MESSAGES
                // table with five columns filled per message.
                oDsMessages = new DataSet();
                oDsMessages.Tables.Add();
                oDsMessages.Tables[0].TableName = "MESSAGES";
                oDsMessages.Tables["MESSAGES"].Columns.Add("MODULE_ID", typeof(int));
                oDsMessages.Tables["MESSAGES"].Columns.Add("MSG_ID", typeof(int));
                oDsMessages.Tables["MESSAGES"].Columns.Add("MODULE", typeof(string));
                oDsMessages.Tables["MESSAGES"].Columns.Add("ORIGINAL_MSG", typeof(string));
                oDsMessages.Tables["MESSAGES"].Columns.Add("ERROR_CODE", typeof(Int32));
                foreach (int Module in oIntModuleIds)
                {
                    // Message IDs 1 to MaxCount (500) are probed for each module, so a negative
                    // iModuleId makes 18 × 500 = 9000 lookups.
                    for (int MessageID = 1; MessageID <= MaxCount; MessageID++)
                    {
                        oMsg = CMsgManager.GetMessage((CEnumerator.Modules)Module, MessageID, null, 0);
                        // Undefined, empty and 'Reserved' or 'Reserved.' texts are skipped, so
                        // gaps in the numbering produce no rows.
                        if (oMsg.Contains("Message not defined!") || oMsg.Length == 0 || (string)oMsg == "Reserved" || (string)oMsg == "Reserved.")
                        {
                            continue;
                        }
                        else
                        {
                            oDRow = oDsMessages.Tables["MESSAGES"].NewRow();
                            oDRow["MODULE_ID"] = Module;
                            oDRow["MSG_ID"] = MessageID;
                            oDRow["MODULE"] = ((CEnumerator.Modules)Module).ToString();
                            oDRow["ORIGINAL_MSG"] = oMsg;
                            // ERROR_CODE takes the message's int conversion, and MODULE holds the
                            // enum name of the module ID.
                            oDRow["ERROR_CODE"] = (int)oMsg;
                            oDsMessages.Tables["MESSAGES"].Rows.Add(oDRow);
                        }
                    }
                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                eReturnCode = CEnumerator.ReturnCode.Failed;
                // Here the raw exception text is added, not a catalog message.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Manage time duration.
        /// </summary>
        /// <param name="dValueInHours1">D value in hours1.</param>
        /// <param name="dValueInHours2">D value in hours2.</param>
        /// <param name="eMathOperator">E math operator.</param>
        /// <returns></returns>
        public decimal ManageTimeDuration(decimal dValueInHours1, decimal dValueInHours2, CEnumerator.MathOperator eMathOperator)
        {
            decimal dReturnValue = 0;

            decimal dValueInMinutes = 0;

            try
            {
                // Inputs are hours.minutes values whose two decimal places are minutes, so 1.45
                // means 1 h 45 min. Any operator other than ADD or SUBTRACT leaves the minutes at
                // 0, so the result is 0.
                if (eMathOperator == CEnumerator.MathOperator.ADD)
                {
                    // For ADD 1.45 and 2.30: (1+2)×60 + (0.45+0.30)×100 = 180 + 75 = 255 minutes.
                    dValueInMinutes = (decimal.Truncate(dValueInHours1) + decimal.Truncate(dValueInHours2)) * 60 + ((dValueInHours1 - decimal.Truncate(dValueInHours1)) + (dValueInHours2 - decimal.Truncate(dValueInHours2))) * 100;
                }
                else if (eMathOperator == CEnumerator.MathOperator.SUBTRACT)
                {
                    // For SUBTRACT 3.10 − 1.50: (3−1)×60 + (0.10−0.50)×100 = 120 − 40 = 80
                    // minutes.
                    dValueInMinutes = (decimal.Truncate(dValueInHours1) - decimal.Truncate(dValueInHours2)) * 60 + ((dValueInHours1 - decimal.Truncate(dValueInHours1)) - (dValueInHours2 - decimal.Truncate(dValueInHours2))) * 100;
                }

                // Minutes are turned back into hours.minutes. 255 gives Truncate(4.25) = 4 plus
                // (255 % 60)/100 = 0.15, so 4.15, and 80 gives 1.20. A negative total keeps its
                // sign in both parts, so −90 gives −1 + (−0.30) = −1.30.
                dReturnValue = (decimal.Truncate((dValueInMinutes) / 60) + ((dValueInMinutes) % 60) / 100);
            }
            finally
            {

            }
            return dReturnValue;
        }


        /// <summary>
        /// Manage date format.
        /// </summary>
        /// <param name="dDateTimeValue">D date time value.</param>
        /// <param name="bTimeRequired">if set to <c>true</c> [b time required].</param>
        /// <returns></returns>
        public string ManageDateFormat(DateTime dDateTimeValue, bool bTimeRequired = true)
        {
            string sDateWithTime = "";
            try
            {
                // The en-US culture fixes the output regardless of the thread's culture, rendering
                // each '/' as a slash. HH gives 24-hour time, and with bTimeRequired false only
                // year/month/day is returned.
                if (bTimeRequired)
                    sDateWithTime = dDateTimeValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                else
                    sDateWithTime = dDateTimeValue.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
            }
            catch (Exception ex)
            {
                // A formatting error is recorded as the raw exception text, and an empty string is
                // returned.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {

            }
            return sDateWithTime;
        }


        /// <summary>
        /// Adds the columns with row value.
        /// </summary>
        /// <param name="roDtTable">The ro dt table.</param>
        /// <param name="oDiColumnNameRowValue">The o di column name row value.</param>
        public void AddColumnsWithRowValue(ref DataTable roDtTable, Dictionary<string, string> oDiColumnNameRowValue)
        {
            string sColumnName = "";
            string sColumnValue = "";
            DataColumn oDcColumn;
            try
            {
                // The table is passed by ref, so a null table is replaced by a new one that the
                // caller receives.
                if (roDtTable == null)
                {
                    roDtTable = new DataTable();
                }
                if (oDiColumnNameRowValue != null && oDiColumnNameRowValue.Count > 0)
                {
                    // Each pair adds a string column when missing and writes its value into row 0,
                    // creating that row on first need. Any other rows are left untouched.
                    for (int i = 0; i < oDiColumnNameRowValue.Count; i++)
                    {
                        KeyValuePair<string, string> oKeyValuePair = oDiColumnNameRowValue.ElementAt(i);
                        sColumnName = oKeyValuePair.Key;
                        sColumnValue = oKeyValuePair.Value;

                        // Keys that are empty or whitespace are skipped. The check trims, but the
                        // column is created and written under the untrimmed key.
                        if (sColumnName.Trim().Length > 0)
                        {
                            if (!roDtTable.Columns.Contains(sColumnName))
                            {
                                oDcColumn = new DataColumn(sColumnName, typeof(System.String));
                                roDtTable.Columns.Add(oDcColumn);
                                roDtTable.AcceptChanges();
                            }
                            if (roDtTable.Rows.Count == 0)
                                roDtTable.Rows.Add(roDtTable.NewRow());
                            roDtTable.Rows[0][sColumnName] = sColumnValue;
                        }
                    }
                    // AcceptChanges after the loop marks the written values as unchanged, so they
                    // don't show as pending edits.
                    roDtTable.AcceptChanges();
                }
            }
            finally
            {



            }
        }


        /// <summary>
        /// Changes the name of the column.
        /// </summary>
        /// <param name="roDtTable">The ro dt table.</param>
        /// <param name="oDiOldNewColumns">The o di old new columns.</param>
        public void ChangeColumnName(ref DataTable roDtTable, Dictionary<string, string> oDiOldNewColumns)
        {
            string sOldColumn = "";
            string sNewColumn = "";
            try
            {
                // Nothing happens when the table is null or has no columns, or when the map is
                // null or empty.
                if (roDtTable != null && roDtTable.Columns.Count > 0 && oDiOldNewColumns != null && oDiOldNewColumns.Count > 0)
                {
                    for (int i = 0; i < oDiOldNewColumns.Count; i++)
                    {
                        KeyValuePair<string, string> oKeyValuePair = oDiOldNewColumns.ElementAt(i);
                        sOldColumn = oKeyValuePair.Key;
                        sNewColumn = oKeyValuePair.Value;

                        // Both names are trimmed before use. A pair with either side blank is
                        // skipped, and an old name not in the table is ignored.
                        if (sOldColumn.Trim().Length > 0 && sNewColumn.Trim().Length > 0)
                        {
                            if (roDtTable.Columns.Contains(sOldColumn.Trim()))
                            {
                                // Renames apply one by one, so each pair sees the names left by
                                // earlier pairs. With no catch, an error raised by the rename,
                                // such as a name already taken, reaches the caller.
                                roDtTable.Columns[sOldColumn.Trim()].ColumnName = sNewColumn.Trim();
                                roDtTable.AcceptChanges();
                            }
                        }
                    }
                }
            }
            finally
            {

            }
        }


        #endregion

    }
}
