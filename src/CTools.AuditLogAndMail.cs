/*
 * Turns audit, mail and failure data into durable output: comparisons of old and new field values
 * become audit log entries, data tables become HTML tables for mail bodies, and failure details go
 * to a daily text file. Every method reads or writes through the shared moBaton, which carries the
 * user name, the language and the message list that failures are added to. ManageThread writes the
 * failure log before it calls ExitHandler. AuditChange reads the stored row first and then
 * compares each new value against it. Most methods pair a Start diagnosis call with a Finish call
 * in their finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
namespace Wrench_Utilities
{
    public partial class CTools
    {
        /// <summary>
        /// Writes one text block to the daily thread log for each entry in liMessageDetail that has
        /// at least one matching message in moBaton.Messages.MessageDetails, matched by ProcessId.
        /// Entries with no match are skipped. If nothing matched, no file or folder is created.
        /// There is no catch block, so any IO exception goes to the caller, after the Finish
        /// diagnosis in finally has run.
        /// </summary>
        public void FileWriteMechanism(string sFailureFrom, List<CMessageDetail> liMessageDetail, StringBuilder sbMessage)
        {
            CDiagnostics _Diagnostics = new CDiagnostics(ref moBaton);
            StringBuilder sbDetailMessage = new StringBuilder();
            List<CMessageDetail> _CMessageDetail = new List<CMessageDetail>();
            try
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (liMessageDetail != null && liMessageDetail.Count > 0)
                {
                    for (int iIndex = 0; iIndex < liMessageDetail.Count; iIndex++)
                    {
                        // Collects every logged message with this entry's ProcessId. All of their
                        // texts are joined with semicolons into the block's single Error Message
                        // line.
                        _CMessageDetail = moBaton.Messages.MessageDetails.Where(x => x.ProcessId == liMessageDetail[iIndex].ProcessId).ToList();
                        if (_CMessageDetail != null && _CMessageDetail.Count > 0)
                        {
                            sbDetailMessage.AppendFormat("Method = {0}  \r\n", sFailureFrom);
                            sbDetailMessage.AppendFormat("Login = {0} \t {1} \r\n", moBaton.sUserName, DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt"));
                            sbDetailMessage.AppendFormat("Process Id = {0} \r\n", liMessageDetail[iIndex].ProcessId);
                            sbDetailMessage.AppendFormat("Object Id = {0} \r\n", liMessageDetail[iIndex].ObjectId);
                            sbDetailMessage.AppendFormat("Object Type = {0} \r\n", liMessageDetail[iIndex].ObjectType.ToString());
                            sbDetailMessage.AppendFormat("Object Desc = {0} \r\n", liMessageDetail[iIndex].ObjectDesc);
                            sbDetailMessage.AppendFormat("Return Status = {0} \r\n", liMessageDetail[iIndex].ProcessDesc);
                            sbDetailMessage.AppendFormat("Error Message = {0} \r\n", string.Join(";", _CMessageDetail.Select(x => x.Message)));
                            // When sbMessage is given, it is repeated in every block written in
                            // this call, not only the first one.
                            if (sbMessage != null && sbMessage.Length > 0)
                            {
                                sbDetailMessage.AppendFormat("Thread Exception = {0} \r\n", sbMessage);
                            }
                            sbDetailMessage.Append("-------------------------------------------------------------------\r\n");
                        }
                    }
                }
                // The folder sits under the application base directory and the file name carries
                // the current day, so all calls on the same day append to one file, and a new file
                // starts each day.
                if (sbDetailMessage.Length > 0)
                {
                    string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Thread Analyser");
                    if (!System.IO.Directory.Exists(path))
                        System.IO.Directory.CreateDirectory(path);
                    path = Path.Combine(path, "ThreadAnalyser" + "_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt");
                    // AppendAllText creates the file when it is missing and otherwise appends to
                    // it. The trailing line breaks separate this call's output from the next one.
                    File.AppendAllText(path, sbDetailMessage + "\r\n\n ");
                }
            }
            finally
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                _Diagnostics = null;
                _CMessageDetail = null;
                sbDetailMessage = null;

            }
        }


        /// <summary>
        /// Works on a separate CTools built from the same moBaton. It writes the failure blocks
        /// first and then calls ExitHandler with a fresh empty list and true. If the file write
        /// throws, ExitHandler is not reached, because there is no catch here.
        /// </summary>
        public void ManageThread(string sFailureFrom, List<CMessageDetail> liMessageDetail, StringBuilder sbMessage)
        {
            CTools _CTools = null;
            List<string> _lstmessages = null;

            try
            {
                _CTools = new CTools(ref moBaton);
                _CTools.FileWriteMechanism(sFailureFrom, liMessageDetail, sbMessage);
                _lstmessages = new List<string>();
                _CTools.ExitHandler(null, ref _lstmessages, true);
            }
            finally
            {
                _CTools = null;
                _lstmessages = null;
            }
        }

        /// <summary>
        /// Returns true when the two date fields count as equal at the chosen precision. A DBNull
        /// input is an immediate match. A null row on either side leaves both validity flags false,
        /// which also gives true. When exactly one side holds a usable value the result is false.
        /// Convert.ToDateTime is not guarded, so a value it cannot parse throws out of this method.
        /// </summary>
        public bool CompareDates(DataRow oDrInputDate, DataRow oDrOldDate, string sInputField, string sOldField, CEnumerator.TimeAccuracy TimeAccuracy = CEnumerator.TimeAccuracy.MillisecondsPrecision)
        {
            CDiagnostics _Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager _CDBManager = new CDBManager(ref moBaton);
            bool bRet = true;
            bool bValidInput = false;
            bool bValidOld = false;
            string sFormat = string.Empty;

            try
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Both rows must be present before either field is read. Otherwise the method
                // falls through with both flags false and returns true.
                if (oDrInputDate != null && oDrOldDate != null)
                {
                    ///If the input value is null, it is treated as a match
                    if (oDrInputDate[sInputField] == DBNull.Value)
                        return bRet;

                    ///Check input value is valid data
                    if (oDrInputDate[sInputField].ToString() != string.Empty)
                    {
                        // An input that is not DBNull but converts to an empty string stays
                        // invalid. If the old value is valid, the mismatch check then returns
                        // false.
                        bValidInput = true;
                    }

                    ///Check old value is valid data
                    if (oDrOldDate[sOldField] != DBNull.Value && oDrOldDate[sOldField].ToString() != string.Empty)
                    {
                        bValidOld = true;
                    }
                }

                ///Check the valid values
                if (bValidInput & bValidOld)
                {
                    // Both dates are formatted with the same pattern and compared as strings, so
                    // any detail below the chosen precision is ignored. For example, 10:15:30.250
                    // and 10:15:30.900 on the same day give equal strings under SecondPrecision
                    // and different ones under the default millisecond pattern. DayPrecision
                    // ignores the time entirely.
                    if (TimeAccuracy == CEnumerator.TimeAccuracy.DayPrecision)
                        sFormat = "yyyy/MM/dd";
                    else if (TimeAccuracy == CEnumerator.TimeAccuracy.MinutePrecision)
                        sFormat = "yyyy/MM/dd HH:mm";
                    else if (TimeAccuracy == CEnumerator.TimeAccuracy.SecondPrecision)
                        sFormat = "yyyy/MM/dd HH:mm:ss";
                    else
                        sFormat = "yyyy/MM/dd HH:mm:ss.fff";

                    ///----------Compare Date------
                    if (Convert.ToDateTime(oDrInputDate[sInputField]).ToString(sFormat) != Convert.ToDateTime(oDrOldDate[sOldField]).ToString(sFormat))
                        bRet = false;
                }

                ///If any one of the value is null if returned as flase
                if (bValidInput != bValidOld)
                    bRet = false;
            }

            finally
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                _Diagnostics = null;
                _CDBManager = null;
            }
            return bRet;
        }

        /// <summary>
        /// Builds a bordered HTML table with one header row followed by one row per record in
        /// oDtPropertyDtls. The columns and their order come from the rows of oDtPropertyStructure,
        /// which supply FIELD_NAME, FIELD_CAPTION and ALIGNMENT. On any exception the message is
        /// added to moBaton.Messages and an empty string is returned. This happens, for example,
        /// when the structure table is null while the detail table has rows.
        /// </summary>
        public string CreateHTMLTableForConfiguredMail(DataTable oDtPropertyStructure, DataTable oDtPropertyDtls)
        {
            int iColumnLength = 0;
            string sFieldCaption = string.Empty;
            string sResult = string.Empty;
            string fieldValue = string.Empty;
            int iAlignment = -1;
            string sAlignment = string.Empty;
            string sTextAlignment = string.Empty;
            string sFinalReq = string.Empty;

            try
            {
                string sFinalOutput = string.Empty;
                string templateStart = string.Empty;
                string templateMiddle = string.Empty;
                string templateEnd = "</tr>";
                string sHeaderRowsEnd = string.Empty;
                string sEnd = "</table>";
                templateStart = "<style type='text/css'>*{font-family:'Segoe UI', Tahoma, Geneva, Verdana, sans-serif;}</style>";
                templateMiddle = "<table style='font-size: 11pt;font-style: normal;font-family: Calibri; border: 1px solid black ;border-collapse: collapse;'> <tr> ";
                // Each structure row adds one header cell. Captions shorter than 20 characters are
                // kept on one line, and longer ones may wrap.
                if (oDtPropertyStructure != null && oDtPropertyStructure.Rows.Count > 0)
                {
                    for (int i = 0; i < oDtPropertyStructure.Rows.Count; i++)
                    {
                        // When ALIGNMENT cannot be parsed, TryParse sets iAlignment to 0. That
                        // value then takes whichever CellAlignment case equals 0, or the centred
                        // default.
                        int.TryParse(oDtPropertyStructure.Rows[i]["ALIGNMENT"].ToString(), out iAlignment);
                        switch (iAlignment)
                        {
                            case (int)CEnumerator.CellAlignment.Center: sTextAlignment = "text-align: center;"; sAlignment = "center"; break;
                            case (int)CEnumerator.CellAlignment.Left: sTextAlignment = "text-align: left;"; sAlignment = "left"; break;
                            case (int)CEnumerator.CellAlignment.Right: sTextAlignment = "text-align: right;"; sAlignment = "right"; break;
                            default: sTextAlignment = "text-align: center;"; sAlignment = "center"; break;
                        }
                        sFieldCaption = string.Empty;
                        sFieldCaption = oDtPropertyStructure.Rows[i]["FIELD_CAPTION"].ToString();
                        int.TryParse(oDtPropertyStructure.Rows[i]["COLUMN_LENGTH"].ToString(), out iColumnLength);
                        ///Differential white space for header displaying
                        sHeaderRowsEnd += string.Format("<th style='color:#000;background-color:#C0E4FF;padding:5px 10px; border: 1px solid black;{0} {1}' ><span>{2}</span></th>", (sFieldCaption.Length < 20 ? "white-space:nowrap;" : "word-break: normal;"), sTextAlignment, sFieldCaption);
                    }
                    // The header cells are closed into the opening tr that templateMiddle already
                    // started.
                    templateMiddle = templateMiddle + sHeaderRowsEnd + templateEnd;
                }
                string templateMiddle2 = string.Empty;
                string templateBody = string.Empty;
                if (oDtPropertyDtls != null && oDtPropertyDtls.Rows.Count > 0)
                {
                    for (int m = 0; m < oDtPropertyDtls.Rows.Count; m++)
                    {
                        fieldValue = string.Empty;
                        templateBody = templateBody + "<tr>";

                        // Walks the structure rows in the same order as the header, so that every
                        // cell lines up under its caption.
                        for (int j = 0; j < oDtPropertyStructure.Rows.Count; j++)
                        {
                            // A configured field that the detail table lacks still gets an empty
                            // cell, which keeps later columns aligned.
                            if (oDtPropertyDtls.Rows[m].Table.Columns.Contains(oDtPropertyStructure.Rows[j]["FIELD_NAME"].ToString()))
                            {
                                ///Header Alignment
                                int.TryParse(oDtPropertyStructure.Rows[j]["ALIGNMENT"].ToString(), out iAlignment);
                                switch (iAlignment)
                                {
                                    case (int)CEnumerator.CellAlignment.Center: sTextAlignment = "text-align: center;"; sAlignment = "center"; break;
                                    case (int)CEnumerator.CellAlignment.Left: sTextAlignment = "text-align: left;"; sAlignment = "left"; break;
                                    case (int)CEnumerator.CellAlignment.Right: sTextAlignment = "text-align: right;"; sAlignment = "right"; break;
                                    default: sTextAlignment = "text-align: center;"; sAlignment = "center"; break;
                                }

                                fieldValue = oDtPropertyDtls.Rows[m][oDtPropertyStructure.Rows[j]["FIELD_NAME"].ToString()].ToString();
                                // Newlines become br tags before the length test below, so the
                                // tags count towards the length. For example, "Line1\nLine2"
                                // becomes 15 characters, which is not over 15, so the cell stays
                                // nowrap.
                                fieldValue = fieldValue.Replace("\n", "<br/>");
                                string sTDStyle = string.Format("padding:5px 10px; border: 1px solid black;{0} {1};", sTextAlignment, " white-space:" + (fieldValue.Length > 15 ? "pre-wrap" : "nowrap"));
                                // Only columns typed DateTime with a non-blank value are
                                // reformatted. Other values are written as their ToString text,
                                // without HTML escaping.
                                if (oDtPropertyDtls.Columns[oDtPropertyStructure.Rows[j]["FIELD_NAME"].ToString()].DataType.ToString() == "System.DateTime" && !string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = FormatDate(fieldValue, CEnumerator.Utilities.CustomDateFormat.ConvertTo_MMM_dd_yyyy);
                                }
                                sResult = string.Format("<td style='{0}'><span>{1}</span></td>", sTDStyle, fieldValue);

                                templateBody = templateBody + sResult;
                            }
                            else
                            {
                                templateBody = templateBody + "<td></td>";
                            }
                        }
                        templateBody = templateBody + "</tr>";
                    }
                    templateMiddle2 = templateBody;
                }
                // templateStart adds a font style block ahead of the table.
                sFinalOutput = templateStart + templateMiddle + templateMiddle2 + sEnd;
                sFinalReq = sFinalOutput;
            }
            catch (Exception err)
            {
                moBaton.Messages.Add(err.Message);
            }
            finally
            {

            }
            return sFinalReq;
        }

        /// <summary>
        /// Returns the field name with a language suffix when moBaton.msLanguage, lower-cased and
        /// with hyphens turned into underscores, names a member of CEnumerator.Language and is not
        /// exactly "en-US". For example, "fr-FR" is checked as "fr_fr", and if that member exists
        /// the result is sFieldName + "_FR_FR". The plain name is returned otherwise, including
        /// when an exception is caught, because sReqField starts as sFieldName.
        /// </summary>
        public string GetLanguageSpecificField(string sFieldName)
        {
            CDiagnostics _Diagnostics = new CDiagnostics(ref moBaton);
            string sReqField = sFieldName;
            List<string> lstMessage = null;
            string sLanguage = string.Empty;
            try
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                sLanguage = moBaton.msLanguage.Trim();
                if ((Enum.IsDefined(typeof(CEnumerator.Language), sLanguage.ToLower().Replace("-", "_"))) && (sLanguage != "en-US"))
                {
                    sReqField = sFieldName + "_" + sLanguage.ToUpper().Replace("-", "_");
                }
                else
                    sReqField = sFieldName;
            }
            catch (Exception err)
            {
                lstMessage = new List<string>();
                lstMessage.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lstMessage, 1));
            }
            finally
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                _Diagnostics = null;
                lstMessage = null;

            }
            return sReqField;
        }

        /// <summary>
        /// Builds a borderless HTML table with one row for each configured field that exists in the
        /// detail table. Each row holds three cells: caption, colon and value. The rows for all
        /// records are joined into one table with no header row and no separator between records.
        /// Fields missing from the detail table are left out rather than given empty cells. Errors
        /// are handled as in the horizontal version: the message is recorded and an empty string is
        /// returned.
        /// </summary>
        public string CreateVerticalHTMLTableForConfiguredMail(DataTable oDtPropertyStructure, DataTable oDtPropertyDtls)
        {
            string sResult = string.Empty;
            string fieldValue = string.Empty;
            int iAlignment = -1;
            string sAlignment = string.Empty;
            string sTextAlignment = string.Empty;
            string sFinalReq = string.Empty;
            try
            {
                string sFinalOutput = string.Empty;
                string templateStart = string.Empty;
                string templateMiddle = string.Empty;
                string templateEnd = string.Empty;
                string sHeaderRowsEnd = string.Empty;
                string sEnd = "</table>";
                templateMiddle = "<table style='font-size: 11pt;font-style: normal;font-family: Calibri; border: none ;border-collapse: collapse;'> ";
                // sHeaderRowsEnd stays empty in this method, so this step adds nothing to the
                // table.
                if (oDtPropertyStructure != null && oDtPropertyStructure.Rows.Count > 0)
                {
                    templateMiddle = templateMiddle + sHeaderRowsEnd;
                }
                string templateMiddle2 = string.Empty;
                string templateBody = string.Empty;
                if (oDtPropertyDtls != null && oDtPropertyDtls.Rows.Count > 0)
                {
                    string RowText = string.Empty;
                    for (int m = 0; m < oDtPropertyDtls.Rows.Count; m++)
                    {
                        fieldValue = string.Empty;
                        // Accessing oDtPropertyStructure.Rows here throws when the structure table
                        // is null. The catch then turns that into an empty result.
                        for (int j = 0; j < oDtPropertyStructure.Rows.Count; j++)
                        {
                            if (oDtPropertyDtls.Rows[m].Table.Columns.Contains(oDtPropertyStructure.Rows[j]["FIELD_NAME"].ToString()))
                            {
                                ///Header Alignment
                                int.TryParse(oDtPropertyStructure.Rows[j]["ALIGNMENT"].ToString(), out iAlignment);
                                switch (iAlignment)
                                {
                                    case (int)CEnumerator.CellAlignment.Center: sTextAlignment = "text-align: center;"; sAlignment = "center"; break;
                                    case (int)CEnumerator.CellAlignment.Left: sTextAlignment = "text-align: left;"; sAlignment = "left"; break;
                                    case (int)CEnumerator.CellAlignment.Right: sTextAlignment = "text-align: right;"; sAlignment = "right"; break;
                                    default: sTextAlignment = "text-align: center;"; sAlignment = "center"; break;
                                }

                                fieldValue = oDtPropertyDtls.Rows[m][oDtPropertyStructure.Rows[j]["FIELD_NAME"].ToString()].ToString();
                                fieldValue = fieldValue.Replace("\n", "<br/>");
                                // All three cells of a row share this style. It is chosen by the
                                // value's length after the br replacement, so a long value also
                                // lets the caption and the colon wrap.
                                string sTDStyle = string.Format("padding:5px 10px;{0} {1};", sTextAlignment, " white-space:" + (fieldValue.Length > 15 ? "pre-wrap" : "nowrap"));
                                if (oDtPropertyDtls.Columns[oDtPropertyStructure.Rows[j]["FIELD_NAME"].ToString()].DataType.ToString() == "System.DateTime" && !string.IsNullOrWhiteSpace(fieldValue))
                                {
                                    fieldValue = FormatDate(fieldValue, CEnumerator.Utilities.CustomDateFormat.ConvertTo_MMM_dd_yyyy);
                                }
                                RowText += string.Format("<tr><td style='{0}'><span>{1}</span></td>", sTDStyle, oDtPropertyStructure.Rows[j]["FIELD_CAPTION"].ToString());
                                RowText += string.Format("<td style='{0}'><span>{1}</span></td>", sTDStyle, ":");
                                RowText += string.Format("<td style='{0}'><span>{1}</span></td></tr>", sTDStyle, fieldValue);
                            }
                        }
                    }
                    // RowText keeps growing across all records, so every record's fields are
                    // placed in the same table.
                    templateMiddle2 = RowText;
                }
                // templateStart is still empty here, so unlike the horizontal table no style block
                // comes before the table.
                sFinalOutput = templateStart + templateMiddle + templateMiddle2 + sEnd;
                sFinalReq = sFinalOutput;
            }
            catch (Exception err)
            {
                // Only the raw exception text is recorded, with no module code. An empty string is
                // returned.
                moBaton.Messages.Add(err.Message);
            }
            finally
            {

            }
            return sFinalReq;
        }

        /// <summary>
        /// Builds one LogDetails header for the object and, when sTableName is given, one
        /// LogPropertyDetails entry for each non-audit field whose value changed. The header is
        /// appended to olstlogDetails, which the caller owns. Old values come from the first row
        /// the stored-data query returns. New values come from odSetParams.Tables[0], which needs
        /// the columns FIELDNAME, VALUE and Datatype. If any exception reaches the outer catch,
        /// nothing is appended and a Utilities message is added instead.
        /// </summary>
        public void AuditChange(List<LogDetails> olstlogDetails,
              CEnumerator.Objects eObjectType, int iObjectID, int iObjRevNo, int iOperationID,
              CEnumerator.Objects eSubItemObjectType = (CEnumerator.Objects)(-1), int iSubItemObjectID = -1, int eSubActivityID = -1,
              string sTableName = "", string sKeyFieldName = "", string sFilterCondition = "",
              DataSet odSetParams = null, string sLogDecription = "", bool bRemoveHeaderDetailNotExist = false)
        {
            CDiagnostics _Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager _CDBManager = new CDBManager(ref moBaton);
            DataSet _DsTable;
            List<string> lstMessage;
            LogDetails _LogDetails = new LogDetails();
            string sFieldName = string.Empty;
            string strOldValue = null;
            string strNewValue = null;
            int iPropId = -1;
            int iActionId = -1;
            int iFieldType = -1;
            bool bChangeExists = false;
            try
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                _LogDetails.OBJECT_TYPE = (int)eObjectType;
                _LogDetails.OBJECT_ID = iObjectID;

                _LogDetails.OPERATION_ID = iOperationID;
                _LogDetails.TABLE_NAME = sTableName;
                _LogDetails.LOG_DESCRIPTION = sLogDecription;

                // A negative revision number leaves INT_REV_NO unset.
                if (iObjRevNo >= 0)
                    _LogDetails.INT_REV_NO = iObjRevNo;

                // The sub-item type and id are copied only when a sub-item type is passed. The id
                // may still be -1 if the caller omits it.
                if ((int)eSubItemObjectType != -1)
                {
                    _LogDetails.SUB_ITEM_OBJECT_TYPE = (int)eSubItemObjectType;
                    _LogDetails.SUB_ITEM_OBJECT_ID = iSubItemObjectID;
                }

                ///Old Value
                if (sTableName != null && sTableName.Length > 0)
                {
                    ///Get only records specified in the filter. Else the primary key field value is specified
                    if (sFilterCondition.Length > 0)
                    {
                        // With a filter, query 317 selects the rows matching sTableName and
                        // sFilterCondition. A null filter throws at the Length check just above,
                        // which the outer catch handles.
                        lstMessage = new List<string>();
                        lstMessage.Add(sTableName);
                        lstMessage.Add(sFilterCondition);
                        _DsTable = _CDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, 317, lstMessage));
                    }
                    else
                    {
                        // Without a filter, query 237 looks the row up by sKeyFieldName. The
                        // sub-item id is used when it is positive, and the object id otherwise.
                        lstMessage = new List<string>();
                        lstMessage.Add(sTableName);
                        lstMessage.Add(sKeyFieldName);
                        lstMessage.Add(iSubItemObjectID > 0 ? iSubItemObjectID.ToString() : iObjectID.ToString());
                        _DsTable = _CDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, 237, lstMessage));
                    }

                    // The list exists only on this table path. Without a table name it stays null,
                    // and bRemoveHeaderDetailNotExist then drops the header.
                    _LogDetails.logPropertyDetails = new List<LogPropertyDetails>();

                    ///New Value exists
                    if (odSetParams != null && odSetParams.Tables.Count > 0 && odSetParams.Tables[0].Rows.Count > 0)
                    {
                        for (int iRowIndex = 0; iRowIndex < odSetParams.Tables[0].Rows.Count; iRowIndex++)
                        {
                            sFieldName = string.Empty;
                            strOldValue = null;
                            strNewValue = null;
                            bChangeExists = false;
                            // The FIELDNAME value also indexes the stored row below, so it must
                            // match a column of the queried table. If it does not, the lookup
                            // throws and the whole audit is abandoned through the outer catch.
                            sFieldName = odSetParams.Tables[0].Rows[iRowIndex]["FIELDNAME"].ToString();
                            // Creation, edit, attach, submit and approval stamp fields are never
                            // audited.
                            if (sFieldName.Equals("CREATED_BY") || sFieldName.Equals("CREATED_ON") ||
                                sFieldName.Equals("LAST_EDITED_BY") || sFieldName.Equals("LAST_EDITED_ON") ||
                                sFieldName.Equals("ATTACHED_BY") || sFieldName.Equals("ATTACHED_ON") ||
                                sFieldName.Equals("SUBMITTED_BY") || sFieldName.Equals("SUBMITTED_ON") ||
                                sFieldName.Equals("APPROVED_BY") || sFieldName.Equals("APPROVED_ON") ||
                                sFieldName.Equals("LAST_MODIFIED_BY") || sFieldName.Equals("LAST_MODIFIED_ON"))
                                continue;

                            // DBNull in the stored row leaves the old value null, which is
                            // different from an empty string.
                            if (_DsTable != null && _DsTable.Tables.Count > 0 && _DsTable.Tables[0].Rows.Count > 0
                                && _DsTable.Tables[0].Rows[0][sFieldName] != DBNull.Value)
                                strOldValue = _DsTable.Tables[0].Rows[0][sFieldName].ToString();

                            // The ToString of a DataRow value is never null, because DBNull
                            // becomes "". So at the action choice below strNewValue is always
                            // non-null.
                            strNewValue = odSetParams.Tables[0].Rows[iRowIndex]["VALUE"].ToString();
                            int.TryParse(odSetParams.Tables[0].Rows[iRowIndex]["Datatype"].ToString(), out iFieldType);

                            // An explicit sub-activity overrides the derived action. Otherwise,
                            // since the new value is non-null here, the action is Edited when a
                            // stored value exists and Created when it does not. The choice is made
                            // before the sentinel values below are turned into null.
                            if (eSubActivityID != -1)
                                iActionId = eSubActivityID;
                            else
                                iActionId = (strOldValue != null && strNewValue != null) ? (int)CEnumerator.CModuleAudit.Edited : (strOldValue != null) ? (int)CEnumerator.CModuleAudit.Deleted : (int)CEnumerator.CModuleAudit.Created;

                            // When both sides are non-empty, they are compared by their declared
                            // type. Any conversion failure is swallowed by the inner catch, and
                            // that field is simply not logged.
                            if (strOldValue != null && strNewValue != null && strOldValue.Length > 0 && strNewValue.Length > 0)
                            {
                                try
                                {
                                    ///Conver the values to actual type. Else null or empty will be shown as converting towards oldvalue
                                    switch (iFieldType)
                                    {
                                        // The empty check can never succeed here, because this
                                        // branch already requires a non-empty new value. The
                                        // result is a plain ordinal string comparison.
                                        case (int)CEnumerator.CDataType.String:
                                            {
                                                if (string.IsNullOrEmpty(strNewValue))
                                                    strNewValue = null;
                                                if (strOldValue != strNewValue)
                                                    bChangeExists = true;
                                                break;
                                            }
                                        // int.MinValue marks "no value" and always counts as a
                                        // change, with a null new value. Otherwise the values are
                                        // compared as numbers, so "5" and "05" count as equal.
                                        case (int)CEnumerator.CDataType.Integer:
                                            {
                                                if (System.Convert.ToInt32(strNewValue) == int.MinValue)
                                                    strNewValue = null;
                                                if (strNewValue == null || !(System.Convert.ToInt32(strNewValue) == System.Convert.ToInt32(strOldValue)))
                                                    bChangeExists = true;
                                                break;
                                            }
                                        // Compared as decimals, so "1.50" and "1.5" count as
                                        // equal. Decimal.MinValue marks a cleared value and is
                                        // logged as a change to null.
                                        case (int)CEnumerator.CDataType.Decimal:
                                            {
                                                if (System.Convert.ToDecimal(strNewValue) == System.Decimal.MinValue)
                                                    strNewValue = null;
                                                if (strNewValue == null || System.Convert.ToDecimal(strNewValue) != System.Convert.ToDecimal(strOldValue))
                                                    bChangeExists = true;
                                                break;
                                            }
                                        // double.MinValue is the cleared marker here. Other values
                                        // are compared with exact double equality after parsing.
                                        case (int)CEnumerator.CDataType.Double:
                                            {
                                                if (System.Convert.ToDouble(strNewValue) == double.MinValue)
                                                    strNewValue = null;
                                                if (strNewValue == null || !(System.Convert.ToDouble(strNewValue) == System.Convert.ToDouble(strOldValue)))
                                                    bChangeExists = true;
                                                break;
                                            }
                                        // DateTime.MinValue nulls the new value and records no
                                        // change. A real difference reformats both values to the
                                        // MMM dd yyyy HH mm tt display form before they are stored
                                        // in the entry.
                                        case (int)CEnumerator.CDataType.DateTime:
                                            {
                                                if (System.Convert.ToDateTime(strNewValue) == DateTime.MinValue)
                                                    strNewValue = null;
                                                if (strNewValue != null && System.Convert.ToDateTime(strNewValue) != System.Convert.ToDateTime(strOldValue))
                                                {
                                                    strOldValue = FormatDate(strOldValue, CEnumerator.Utilities.CustomDateFormat.ConvertTo_MMM_dd_yyyy_HH_mm_tt);
                                                    strNewValue = FormatDate(strNewValue, CEnumerator.Utilities.CustomDateFormat.ConvertTo_MMM_dd_yyyy_HH_mm_tt);
                                                    bChangeExists = true;
                                                }

                                                break;
                                            }
                                        // Any other Datatype code, including an unparsed one that
                                        // becomes 0 and matches no case above, falls back to
                                        // string comparison.
                                        default:
                                            {
                                                if (strOldValue != strNewValue)
                                                    bChangeExists = true;
                                                break;
                                            }
                                    }
                                }
                                catch (Exception)
                                {
                                    ///Means not proper new/old value
                                }
                            }
                            else
                            {
                                ///Conver the values to actual type. Else null or empty will be shown as converting towards oldvalue
                                if (strNewValue != null && strNewValue.Length > 0)
                                {
                                    // When one side is missing or empty, sentinel new values
                                    // become null before the string comparison. These conversions
                                    // have no local catch, so an unparseable new value abandons
                                    // the whole audit through the outer catch.
                                    switch (iFieldType)
                                    {
                                        case (int)CEnumerator.CDataType.String:
                                            {
                                                if (string.IsNullOrEmpty(strNewValue))
                                                    strNewValue = null;
                                                break;
                                            }
                                        case (int)CEnumerator.CDataType.Integer:
                                            {
                                                if (System.Convert.ToInt32(strNewValue) == int.MinValue)
                                                    strNewValue = null;
                                                break;
                                            }
                                        case (int)CEnumerator.CDataType.Decimal:
                                            {
                                                if (System.Convert.ToDecimal(strNewValue) == System.Decimal.MinValue)
                                                    strNewValue = null;
                                                break;
                                            }
                                        case (int)CEnumerator.CDataType.Double:
                                            {
                                                if (System.Convert.ToDouble(strNewValue) == double.MinValue)
                                                    strNewValue = null;
                                                break;
                                            }
                                        case (int)CEnumerator.CDataType.DateTime:
                                            {
                                                if (System.Convert.ToDateTime(strNewValue) == DateTime.MinValue)
                                                    strNewValue = null;
                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    // A missing or empty new value is treated as null. So a null
                                    // old value with "" as the new value is equal and not logged,
                                    // while "abc" changed to "" is logged with a null new value.
                                    if (string.IsNullOrEmpty(strNewValue))
                                        strNewValue = null;
                                }
                                if (strOldValue != strNewValue)
                                    bChangeExists = true;
                            }
                            // PROPERT_ID is always -1, because iPropId is never reassigned.
                            if (bChangeExists)
                            {
                                _LogDetails.logPropertyDetails.Add(new LogPropertyDetails {
                                    ACTION_ID = iActionId,
                                    FIELD_NAME = sFieldName,
                                    NEW_VALUE = strNewValue,
                                    OLD_VALUE = strOldValue,
                                    PROPERT_ID = iPropId
                                });
                            }
                        }
                    }
                    ///Only Record Delete Exists
                    else if (_DsTable != null && _DsTable.Tables.Count > 0 && _DsTable.Tables[0].Rows.Count > 0)
                    {
                        // Reached only when no new values were supplied but a stored row exists.
                        // Every non-audit column is then logged with a null new value, which
                        // records a deletion.
                        for (int iColIndex = 0; iColIndex < _DsTable.Tables[0].Columns.Count; iColIndex++)
                        {
                            strNewValue = null;
                            strOldValue = null;
                            sFieldName = _DsTable.Tables[0].Columns[iColIndex].ColumnName;
                            if (sFieldName.Equals("CREATED_BY") || sFieldName.Equals("CREATED_ON") ||
                               sFieldName.Equals("LAST_EDITED_BY") || sFieldName.Equals("LAST_EDITED_ON") ||
                               sFieldName.Equals("ATTACHED_BY") || sFieldName.Equals("ATTACHED_ON") ||
                               sFieldName.Equals("SUBMITTED_BY") || sFieldName.Equals("SUBMITTED_ON") ||
                               sFieldName.Equals("APPROVED_BY") || sFieldName.Equals("APPROVED_ON") ||
                               sFieldName.Equals("LAST_MODIFIED_BY") || sFieldName.Equals("LAST_MODIFIED_ON"))
                                continue;

                            // Columns already DBNull give a null old value, which equals the null
                            // new value, so they are skipped.
                            if (_DsTable.Tables[0].Rows[0][sFieldName] != DBNull.Value)
                                strOldValue = _DsTable.Tables[0].Rows[0][sFieldName].ToString();

                            // With no new value the derived action is always Deleted, unless a
                            // sub-activity id overrides it.
                            if (eSubActivityID != -1)
                                iActionId = eSubActivityID;
                            else
                                iActionId = (strOldValue != null && strNewValue != null) ? (int)CEnumerator.CModuleAudit.Edited : (strOldValue != null) ? (int)CEnumerator.CModuleAudit.Deleted : (int)CEnumerator.CModuleAudit.Created;

                            if (strOldValue != strNewValue)
                            {
                                _LogDetails.logPropertyDetails.Add(new LogPropertyDetails {
                                    ACTION_ID = iActionId,
                                    FIELD_NAME = sFieldName,
                                    NEW_VALUE = strNewValue,
                                    OLD_VALUE = strOldValue,
                                    PROPERT_ID = iPropId
                                });
                            }
                        }
                    }
                }

                // With the flag set, a header is kept only if at least one field change was found.
                // Without the flag, every header is kept, even one with an empty or null detail
                // list.
                if (bRemoveHeaderDetailNotExist)
                {
                    if (_LogDetails != null)
                    {
                        if (_LogDetails.logPropertyDetails != null && _LogDetails.logPropertyDetails.Count() > 0)
                            olstlogDetails.Add(_LogDetails);
                    }
                }
                else
                {
                    if (_LogDetails != null)
                        olstlogDetails.Add(_LogDetails);
                }
            }
            catch (Exception err)
            {
                // The partial header is discarded, so the caller's list is left as it was before
                // this call.
                lstMessage = new List<string>();
                lstMessage.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lstMessage, 1));
            }
            finally
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                _Diagnostics = null;
                lstMessage = null;
            }
        }

        /// <summary>
        /// Forwards the request to CWEIManager.ManageWEI after forcing MODE to CurrentStatusUpdate,
        /// so any mode set by the caller is overwritten. A null request counts as Success without
        /// any call.
        /// </summary>
        public CEnumerator.ReturnCode EntryHandler(Wrench_DataContract.Utilities.ManageWEI oManangeWEI)
        {
            CDiagnostics _Diagnostics = new CDiagnostics(ref moBaton);

            // Failed is the default result, so it is what the method returns when an exception is
            // caught.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;

            List<string> lstMessage = null;

            CWEIManager _CWEIManager = null;

            try
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                _CWEIManager = new CWEIManager(ref moBaton);

                ///Set default values
                if (oManangeWEI != null)
                {
                    ///Always update the status to Current  
                    oManangeWEI.MODE = (int)CEnumerator.WEIMaintenanceMode.CurrentStatusUpdate;

                    ///Call WEI
                    eRetVal = _CWEIManager.ManageWEI(oManangeWEI);
                }
                else
                    eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception err)
            {
                lstMessage = new List<string>();
                lstMessage.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lstMessage, 1));
            }
            finally
            {
                _Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                _Diagnostics = null;
                lstMessage = null;
                _CWEIManager = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Returns false when the name contains any character from Path.GetInvalidFileNameChars,
        /// escaped into a single regex character class. That set depends on the operating system.
        /// An empty string returns true, and a null string makes IsMatch throw
        /// ArgumentNullException.
        /// </summary>
        public bool IsValidFilename(string sString)
        {
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");
            if (containsABadCharacter.IsMatch(sString))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
