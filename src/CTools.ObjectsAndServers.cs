/*
 * Helpers on the shared CTools class that turn object ids into short reference text, lay out
 * aligned notification text, collect affectivity rows into a DataTable, read server URLs and hop
 * paths from the server tables, and screen or escape user strings. Database lookups go through a
 * CDBManager built on the moBaton field: CSQLManager.MakeParm adds filter parameters to a DataSet,
 * and GetFieldValue or GetData then uses them. Apart from SplitCamelCaseString, each method opens
 * a CDiagnostics on moBaton, calls WrenchDiagnosis Start on entry and Finish in a finally block,
 * so Finish runs even when the method throws. Failures are reported differently per method: some
 * throw NucleusException, some return a ReturnCode, FillAffectivityDetails adds an error to
 * moBaton.Messages, and the string screeners fall back to returning what they have.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Data;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Management;
using System.Threading.Tasks;
using System.Reflection;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;

namespace Wrench_Utilities
{
    //grouped to Project management utilities as all methods used to support work flow management process
    public partial class CTools
    {
        #region DEPENDENT PARAM (UPLOAD) UTILITIES

        /// <summary>
        /// Maps an object type to the table and column that hold its reference text and reads that
        /// value for iObjectId; for example Part reads PART_NO from PART_MASTER where PART_ID
        /// equals the id. Types whose case is empty, and any type not listed, leave the result
        /// empty. There is no catch, so a database error propagates, but the finally block still
        /// finishes diagnostics and turns a null result into an empty string.
        /// </summary>
        public string GetObjectDescription(CEnumerator.Objects eObjectType, int iObjectId)
        {
            /*
             * This method will generate the object description based on its id
             * */

            //Purpose of using single line return description i.e. instead of including email address in the main info i preferred retrun it as a summary
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // s receives the looked-up value through the ref argument of GetFieldValue; it starts
            // empty so a type with no lookup returns an empty string.
            string s = string.Empty;
            // oDS starts null and goes to MakeParm by ref; whatever MakeParm leaves in it is the
            // filter set that GetFieldValue receives.
            DataSet oDS = null;
            CDBManager oCDBManager = new CDBManager(ref moBaton);

            // These three are used only by the Project case, which runs a stored SQL text instead
            // of a single-field lookup.
            List<string> lstParams = null;
            List<string> lstSql = null;
            DataSet dsResult = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Most cases build one equality filter on an Int32 id column from iObjectId and
                // read one string column; Project and Part_Type differ as noted below.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.Declaration_Document:
                        //PM Document
                        CSQLManager.MakeParm(ref oDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref s, oDS);
                        break;
                    // Plans and tasks share one lookup: both read TASK_NAME from WBS_DETAILS by
                    // TASK_ID.
                    case CEnumerator.Objects.Execution_Plan:
                    case CEnumerator.Objects.Execution_Task:
                        //PM Wbs
                        CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("WBS_DETAILS", "TASK_NAME", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Part:
                        //PM Part
                        CSQLManager.MakeParm(ref oDS, "PART_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("PART_MASTER", "PART_NO", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Change_Request:
                        //PM Cr
                        CSQLManager.MakeParm(ref oDS, "CR_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("CR_MST", "CR_REF_NO", ref s, oDS);
                        break;
                    case CEnumerator.Objects.DCN:
                        //PM Dcn
                        CSQLManager.MakeParm(ref oDS, "DCN_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("DCN_MST", "DCN_REF_NO", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Order:
                        //PM Order
                        CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("ORDER_MASTER", "ORDER_NO", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Project:
                        //PM Project
                        lstParams = new List<string>();
                        lstSql = new List<string>();
                        lstParams.Add(iObjectId.ToString());
                        // The PM_PROJECT_GET SQL is fetched with the id as its only parameter and
                        // then passed through FilterFields with WBS_REF_NO, the one column read
                        // below.
                        lstSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Module_PM, (int)CEnumerator.WrenchActions.PM_PROJECT_GET, lstParams), "WBS_REF_NO"));
                        dsResult = new DataSet();
                        oCDBManager = new CDBManager(ref moBaton);
                        dsResult = oCDBManager.GetData(lstSql, false);
                        // Only the first row of the first table is used; a null result, no tables
                        // or no rows leave s empty.
                        if ((dsResult != null) && (dsResult.Tables.Count > 0) && (dsResult.Tables[0].Rows.Count > 0))
                        {
                            s = dsResult.Tables[0].Rows[0]["WBS_REF_NO"].ToString();
                        }
                        break;
                    case CEnumerator.Objects.Other:
                        //Wrench Task- not required
                        break;
                    // A BOM is described by its parent part's number rather than by a field of its
                    // own.
                    case CEnumerator.Objects.Part_Type:
                        //Bom

                        int iPartId = -1;

                        //Gets the parent part from BOM_HDR and its Part_No from PART_MASTER
                        CSQLManager.MakeParm(ref oDS, "BOM_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        // If this lookup leaves iPartId at its starting -1, the PART_MASTER lookup
                        // below runs with PART_ID -1.
                        oCDBManager.GetFieldValue<int>("BOM_HDR", "PARENT_PART_ID", ref iPartId, oDS);

                        // A fresh DataSet replaces the one holding the BOM_ID filter, so the
                        // PART_MASTER lookup is filtered by PART_ID alone.
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "PART_ID", CEnumerator.DBManager.DataTypes.Int32, iPartId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("PART_MASTER", "PART_NO", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Meeting:
                        //MOM
                        CSQLManager.MakeParm(ref oDS, "MEETING_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("MEETING_HEADER", "MEETING_REF_NO", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Item_Report:
                        //CommitteeItemReport - Not required
                        break;
                    case CEnumerator.Objects.Workflow_Team:
                        //WorkFlowTeams
                        CSQLManager.MakeParm(ref oDS, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("WF_TEAM_MST", "WF_TEAM_NAME", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Trasmittal:
                        //PM Transmittal
                        CSQLManager.MakeParm(ref oDS, "TRANS_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("TRANSMITTAL_MST", "TRANS_REF_NO", ref s, Ds: oDS);
                        break;
                    case CEnumerator.Objects.WF_Posting:
                        //WorkFlow Posting
                        break;
                    case CEnumerator.Objects.Update_Notice:
                        // UpdateWrench
                        break;
                    case CEnumerator.Objects.CBS:
                        //CBS
                        CSQLManager.MakeParm(ref oDS, "CBS_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("CBS_HEADER", "CBS_REF_NO", ref s, oDS);

                        break;
                    case CEnumerator.Objects.Blog_Post:
                        //Blog Posting
                        CSQLManager.MakeParm(ref oDS, "POST_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("BLOG_POST_DETAILS", "POST_TITLE", ref s, Ds: oDS);
                        break;
                    case CEnumerator.Objects.Workflow_Step:
                        //Workflow Template Steps- not required
                        break;
                    case CEnumerator.Objects.Committee_Item_Report:
                        //COMMITTEE_ITEM_REPORT
                        break;
                    case CEnumerator.Objects.MOM_Item_Report:
                        //MomItemReport
                        CSQLManager.MakeParm(ref oDS, "ITEM_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("MOM_DETAILS", "ITEM_DESCRIPTION", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Blog:
                        //Blog
                        break;

                    case CEnumerator.Objects.Inventory:
                        //Store Inventory
                        break;
                    case CEnumerator.Objects.Store_Issue:
                        //Store Issue
                        break;
                    case CEnumerator.Objects.Store_Indent:
                        //Store Indent
                        break;
                    case CEnumerator.Objects.Store_Partpath:
                        //Store Part Path
                        break;
                    case CEnumerator.Objects.Store_Return:
                        //Store Return
                        break;
                    case CEnumerator.Objects.Gate_Pass:
                        //Store Gate Pass
                        break;
                    case CEnumerator.Objects.Discount_Voucher:
                        //DV
                        break;
                    // A purchase contract is described like an Order: ORDER_NO from ORDER_MASTER,
                    // keyed by ORDER_ID.
                    case CEnumerator.Objects.Purchase_Contract:
                        //PC
                        CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int32, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        oCDBManager.GetFieldValue<string>("ORDER_MASTER", "ORDER_NO", ref s, oDS);
                        break;
                    case CEnumerator.Objects.Supplementary_Contract:
                        //SC
                        break;
                    case CEnumerator.Objects.Budget:
                        //Budget
                        break;
                    case CEnumerator.Objects.Business_Case:
                        //BC
                        break;
                    case CEnumerator.Objects.Project_Contract_Type:
                        //Project Order Management - not required
                        break;
                    case CEnumerator.Objects.FMSWBSTask:
                        //FMS WBS task Development Module
                        break;
                    case CEnumerator.Objects.Invalid_Objects:
                        //inavlid objects
                        break;
                    case CEnumerator.Objects.External_Object:
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                s = s ?? string.Empty;  //To Avoid Null exception
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDS = null;
                oCDBManager = null;
            }
            return s;

        }

        /// <summary>
        /// This method prepares the alligned text for email notification
        /// </summary>
        /// <param name="sMessage"></param>
        /// <param name="sSeperator"></param>
        /// <returns></returns>
        public string AlignText(List<string> sMessage, string sSeperator = ":")
        {
            // Builds a newline-joined block in which each label-separator-value line becomes an
            // uppercased label padded to the widest label, the separator in a five-wide column and
            // the value in a fifteen-wide column. Lines without the separator are copied as they
            // are, and empty ones are dropped. Any exception, including Max on an empty or null
            // list, is replaced by a NucleusException carrying the AlignText_Exception message.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sFormatedString = string.Empty;
            string sFormat = string.Empty;
            string[] sTemp;
            int iMaxWidth = 0;
            string sSecondaryString = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
               
                // The width is the length of the text before the last separator, or 0 without one.
                // For ["Name:Bob", "Due Date:10:30"] the widths are 4 and 11, since the second
                // counts up to the colon inside 10:30, so both labels are padded to 11.
                iMaxWidth = sMessage.Max(w => w.Substring(0, w.Contains(sSeperator)
                    ? w.LastIndexOf(sSeperator) : 0).Length);
                for (int iPosition = 0; iPosition < sMessage.Count; iPosition++)
                {

                    if ((sMessage[iPosition].Contains(sSeperator)))
                    {
                        // Split receives the separator as a character array, so with a
                        // multi-character separator each of its characters splits on its own.
                        sTemp = sMessage[iPosition].Split(sSeperator.ToCharArray());
                        if ((sTemp != null) && (sTemp.Length == 2))
                        {
                            //first column left alligned to the widest label, the separator and the value follow in their own columns
                            sFormat = "{0,-" + iMaxWidth + "} {1,-5} {2,-15}";
                            // Only the first formatted line is written without a leading newline;
                            // later ones are appended after "\n". With width 11, "Name:Bob"
                            // becomes NAME padded to 11, a space, ":" padded to 5, a space, then
                            // Bob padded to 15.
                            sFormatedString = (sFormatedString.Length == 0)
                                ? string.Format(sFormat, sTemp[0].ToUpper().Trim(), sSeperator, sTemp[1].Trim())
                                : (sFormatedString + "\n") + string.Format(sFormat, sTemp[0].ToUpper().Trim(), sSeperator, sTemp[1].Trim());
                        }
                        else if ((sTemp != null) && (sTemp.Length > 2))
                        {
                            // Reset for each line so the rejoined value holds only this line's
                            // trailing parts.
                            sSecondaryString = string.Empty;
                            // When there are more than two parts, everything after the first part
                            // is joined again with the separator, so a value such as "10:30" stays
                            // intact.
                            for (int iInnerLoop = 0; iInnerLoop < (sTemp.Length - 1); iInnerLoop++)
                            {
                                if (sSecondaryString.Length == 0)
                                    sSecondaryString = sTemp[(iInnerLoop + 1)];
                                else
                                    sSecondaryString = sSecondaryString + sSeperator + sTemp[(iInnerLoop + 1)];
                            }
                            // Same three-column layout as the two-part case, with the rejoined
                            // remainder as the value column.
                            sFormat = "{0,-" + iMaxWidth + "} {1,-5} {2,-15}";
                            sFormatedString = (sFormatedString.Length == 0)
                                ? string.Format(sFormat, sTemp[0].ToUpper().Trim(), sSeperator, sSecondaryString.Trim())
                                : (sFormatedString + "\n") + string.Format(sFormat, sTemp[0].ToUpper().Trim(), sSeperator, sSecondaryString.Trim());


                        }
                        else
                        {
                            sFormatedString = (sFormatedString.Length == 0)
                                ? sMessage[iPosition]
                                : sFormatedString + "\n" + sMessage[iPosition];
                        }
                    }
                    else if (sMessage[iPosition].Length > 0)
                    {
                        //When the line has no separator
                        sFormatedString = (sFormatedString.Length == 0)
                            ? sMessage[iPosition]
                            : sFormatedString + "\n" + sMessage[iPosition];
                    }

                }
            }
            catch (Exception)
            {
                // The caught exception's details are not carried into the NucleusException;
                // callers see only the AlignText_Exception message.
                throw new NucleusException(CMsgManager.GetMessage(
                    CEnumerator.Modules.Module_Utilities,
                   (int)CEnumerator.Wrench_Utilities.AlignText_Exception));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                sTemp = null;
            }
            return sFormatedString;
        }

        /// <summary>
        /// THIS METHOD WILL SPLIT CAMALCASE STRING - INPUT "CamelCaseString" - "Camel Case String"
        /// </summary>
        /// <param name="sCamelCase"></param>
        /// <returns></returns>
        public string SplitCamelCaseString(string sCamelCase)
        {
            // Null, empty and already spaced input is returned unchanged; only a string with no
            // spaces goes through the regex.
            string sOutput = sCamelCase;

            if ((sCamelCase != null)
                && (sCamelCase.Length > 0)
                && (!sCamelCase.Contains(" ")))
            {
                // Three zero-width alternatives mark where a space goes: after an uppercase run
                // before an uppercase-lowercase pair ("XMLFile" to "XML File"), before any
                // uppercase letter that follows a non-uppercase character ("partNo" to "part No"),
                // and between a letter and a non-letter ("Item2" to "Item 2"). Each lookbehind
                // needs a preceding character, so no space is added at the start.
                // IgnorePatternWhitespace lets the pattern span lines, as its spaces and line
                // breaks are ignored.
                Regex oRegex = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
                sOutput = oRegex.Replace(sCamelCase, " ");
            }

            return sOutput;
        }

        /// <summary>
        /// This method will fill the Affectivity details 
        /// PROCESS ID
        /// AFFECTIVITY DESC
        /// 
        /// </summary>
        /// <param name="oDtAffectivity"></param>
        /// <param name="iProcessID"></param>
        /// <param name="iObjectID"></param>
        /// <param name="eAffectivity"></param>
        /// <param name="eObjectType"></param>
        /// <param name="sAffectivityDesc"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode FillAffectivityDetails(ref DataTable oDtAffectivity, int iProcessID, int iObjectID, CEnumerator.Objects eObjectType,
           CEnumerator.Document.Operations eAffectivity, string sAffectivityDesc)
        {
            // Appends one row describing an object's affectivity for a process to oDtAffectivity,
            // creating the table first when the caller passes null; because the table is a ref
            // parameter, the caller receives that new table and can pass it back to add more rows.
            // Returns Success only after the row is added. Any exception, such as a
            // caller-supplied table lacking one of the five columns, is not rethrown: its message
            // goes into moBaton.Messages as an error and Failed is returned.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataRow drAffectivity = null;
            List<string> lstmessage = null;
            // Starts as Failed so that any exit through the catch block returns Failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDtAffectivity == null)
                {
                    oDtAffectivity = this.CreateTableFillAffectivityDetails();
                }
                // Column names here must match those created in CreateTableFillAffectivityDetails;
                // OBJECT_TYPE and AFFECTIVITY receive enum values for columns added with the Int32
                // type.
                drAffectivity = oDtAffectivity.NewRow();
                drAffectivity["PROCESS_ID"] = iProcessID;
                drAffectivity["OBJECT_ID"] = iObjectID;
                drAffectivity["OBJECT_TYPE"] = eObjectType;
                drAffectivity["AFFECTIVITY"] = eAffectivity;
                drAffectivity["COMMENTS"] = sAffectivityDesc;

                // NewRow only creates a detached row; it becomes part of the table here.
                oDtAffectivity.Rows.Add(drAffectivity);
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                lstmessage = new List<string>();
                lstmessage.Add(e.Message);
                // The exception text is the message argument; the other arguments mark the entry
                // as an Error with ReturnCode Failed and pass the AppView.frmError_Name view id.
                moBaton.Messages.Add(CMsgManager.GetMessage(
                   CEnumerator.Modules.Module_Utilities,
                   (int)CEnumerator.Wrench_Utilities.FillAffectivityDetails_Exception,
                    lstmessage),
                       "",
                       -1,
                       -1,
                       "",
                       (int)CEnumerator.AppView.frmError_Name,
                       null,
                       CEnumerator.MessageType.Error,
                       null,
                       CEnumerator.ReturnCode.Failed,
                       null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                drAffectivity = null;
                lstmessage = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Builds the empty AFFECTIVITY_DETAILS table whose five columns FillAffectivityDetails
        /// fills, each added through AddInputDataColumn with its declared type. It has no catch, so
        /// a failure here propagates into the caller's catch block and FillAffectivityDetails
        /// returns Failed.
        /// </summary>
        private DataTable CreateTableFillAffectivityDetails()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable dtAffectivity = new DataTable();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                dtAffectivity.TableName = "AFFECTIVITY_DETAILS";
                this.AddInputDataColumn(ref dtAffectivity, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int32, true);
                this.AddInputDataColumn(ref dtAffectivity, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int32, true);
                this.AddInputDataColumn(ref dtAffectivity, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int32, true);
                this.AddInputDataColumn(ref dtAffectivity, "AFFECTIVITY", CEnumerator.DBManager.DataTypes.Int32, true);
                this.AddInputDataColumn(ref dtAffectivity, "COMMENTS", CEnumerator.DBManager.DataTypes.String, true);
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
            return dtAffectivity;
        }

        #endregion
        #region SERVER UTILITIES
        /// <summary>
        /// Reads SERVER_URL from SERVER_MST for the given server id. An id of zero or less throws
        /// Invalid_ServerID before any database work; only a Failed code from GetFieldValue throws
        /// ServerURL_NOT_FOUND, so any other code returns whatever value was read, starting from an
        /// empty string. Exceptions are not caught, and the finally block only finishes diagnostics
        /// and drops references.
        /// </summary>
        public string GetServerURL(int iServerId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet oDS = null;
            string sServerURL = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iServerId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(
                                               CEnumerator.Modules.Module_Utilities,
                                               (int)CEnumerator.Wrench_Utilities.Invalid_ServerID));

                }
                else
                {
                    oCDBManager = new CDBManager(ref moBaton);
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.Int32, iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                    // GetFieldValue returns an int code, compared here with the Failed member of
                    // ReturnCode.
                    if (oCDBManager.GetFieldValue<string>("SERVER_MST",
                                                            "SERVER_URL", ref sServerURL,
                                                             Ds: oDS) == (int)CEnumerator.ReturnCode.Failed)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(
                                                               CEnumerator.Modules.Module_Utilities,
                                                               (int)CEnumerator.Wrench_Utilities.ServerURL_NOT_FOUND));
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oCDBManager = null;
                oDS = null;
            }
            return sServerURL;
        }
        /// <summary>
        /// Same id check, lookup and failure handling as GetServerURL; only the requested field
        /// differs.
        /// </summary>
        public string GetServerToServerURL(int iServerId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet oDS = null;
            string sServerURL = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iServerId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(
                                               CEnumerator.Modules.Module_Utilities,
                                               (int)CEnumerator.Wrench_Utilities.Invalid_ServerID));

                }
                else
                {
                    oCDBManager = new CDBManager(ref moBaton);
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.Int32, iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                    // The field argument is a CASE expression rather than a column name: it yields
                    // EXT_SERVER_URL unless that is NULL or an empty string, otherwise SERVER_URL,
                    // and names the result SERVER_URL. A server with an external URL set returns
                    // it; one without returns its SERVER_URL.
                    if (oCDBManager.GetFieldValue<string>("SERVER_MST",
                                                            "CASE WHEN EXT_SERVER_URL IS NULL THEN SERVER_URL WHEN EXT_SERVER_URL = '' THEN SERVER_URL ELSE EXT_SERVER_URL END SERVER_URL", ref sServerURL,
                                                             Ds: oDS) == (int)CEnumerator.ReturnCode.Failed)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(
                                                               CEnumerator.Modules.Module_Utilities,
                                                               (int)CEnumerator.Wrench_Utilities.ServerURL_NOT_FOUND));
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oCDBManager = null;
                oDS = null;
            }
            return sServerURL;
        }
        /// <summary>
        /// Same as GetServerURL but reads EXT_SERVER_URL with no fallback, so a server without an
        /// external URL yields whatever GetFieldValue gives for that field rather than SERVER_URL.
        /// </summary>
        public string GetExternalServerURL(int iServerId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet oDS = null;
            string sServerURL = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iServerId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(
                                               CEnumerator.Modules.Module_Utilities,
                                               (int)CEnumerator.Wrench_Utilities.Invalid_ServerID));

                }
                else
                {
                    oCDBManager = new CDBManager(ref moBaton);
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.Int32, iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                    if (oCDBManager.GetFieldValue<string>("SERVER_MST",
                                                             "EXT_SERVER_URL", ref sServerURL,
                                                             Ds: oDS) == (int)CEnumerator.ReturnCode.Failed)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(
                                                               CEnumerator.Modules.Module_Utilities,
                                                               (int)CEnumerator.Wrench_Utilities.ServerURL_NOT_FOUND));
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oCDBManager = null;
                oDS = null;
            }
            return sServerURL;
        }
        /// <summary>
        /// Builds the ordered list of server ids from the source to the target through their
        /// nearest shared ancestor, following PARENT_SERVER_ID links. The source and its ancestors
        /// come first, up to and including the first one found in the target's result; then the
        /// target's ancestors below that meeting point follow, top-down, ending at the target. For
        /// source 5 (parent 2, parent 1) and target 7 (parent 3, parent 1), with those rows
        /// present, the result is 5, 2, 1, 3, 7.
        /// </summary>
        public List<int> GetServerPath(int iSourceServerID, int iTargerServerID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet oDS = null;
            DataRow[] drServer = null;
            DataRow[] drParent = null;
            List<string> lstSql = null;
            List<string> lstParams = null;
            int iParentServer = -1;
            List<int> lstPath = null;
            List<int> lstTargetPath = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Either id being zero or less throws before any SQL is built.
                if ((iSourceServerID <= 0) || (iTargerServerID <= 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(
                                               CEnumerator.Modules.Module_Utilities,
                                               (int)CEnumerator.Wrench_Utilities.Invalid_ServerID));

                }
                // The same CLIENT SQL is built twice in one batch, once per id; the loops below
                // treat table 0 as the source's rows and table 1 as the target's, matching the
                // order of the statements.
                lstSql = new List<string>();
                lstParams = new List<string>();

                lstParams.Add(iSourceServerID.ToString());

                lstSql.Add(CSQLManager.GetSQL(
                                        CEnumerator.Modules.Module_AdminModule,
                                        (int)CEnumerator.AdminModule.CLIENT, lstParams));
                // A new list is made rather than reusing lstParams, so the second statement gets
                // only the target id.
                lstParams = new List<string>();
                lstParams.Add(iTargerServerID.ToString());
                lstSql.Add(CSQLManager.GetSQL(
                                        CEnumerator.Modules.Module_AdminModule,
                                        (int)CEnumerator.AdminModule.CLIENT, lstParams));

                oCDBManager = new CDBManager(ref moBaton);
                oDS = oCDBManager.GetData(lstSql, false);
                

                // Both the source and the target result tables must have rows.
                if ((oDS == null) || (oDS.Tables.Count < 2) || (oDS.Tables[0].Rows.Count < 1) || (oDS.Tables[1].Rows.Count < 1))
                {
                    throw new NucleusException(CMsgManager.GetMessage(
                                               CEnumerator.Modules.Module_Utilities,
                                               (int)CEnumerator.Wrench_Utilities.ServerURL_NOT_FOUND));
                }
                //GETTING SOURCE SERVER ID ALONG WITH ITS PARENT SERVERS
                iParentServer = iSourceServerID;
                lstPath = new List<int>();
                // Walks up from the source, adding each server before checking it, and stops at
                // the first one present in the target's table, so that shared server is listed
                // here once. A PARENT_SERVER_ID that does not parse as an integer makes TryParse
                // set 0, which ends the walk.
                while (iParentServer != 0)
                {

                    lstPath.Add(iParentServer);
                    // A hit in the target's table means the source walk has reached a server the
                    // target side also lists; in the example this happens at 1.
                    drServer = oDS.Tables[1].Select("SERVER_ID=" + iParentServer);
                    if (drServer.Length > 0)
                    {
                        break;
                    }
                    // The parent link comes from the source's table, so each server on this walk
                    // needs a row there.
                    drParent = oDS.Tables[0].Select("SERVER_ID=" + iParentServer);
                    Int32.TryParse(drParent[0]["PARENT_SERVER_ID"].ToString(), out iParentServer);
                }
                //GETTING TARGET SERVER ID ALONG WITH ITS PARENT SERVERS
                iParentServer = iTargerServerID;
                // Walks up from the target, stopping before adding the first server already in the
                // source's table, so the meeting point is not listed twice. The servers are
                // collected bottom-up, target first; in the example 7 and then 3.
                while (iParentServer != 0)
                {

                    drServer = oDS.Tables[0].Select("SERVER_ID=" + iParentServer);
                    if (drServer.Length > 0)
                    {
                        break;
                    }
                    if (lstTargetPath == null)
                    {
                        lstTargetPath = new List<int>();
                    }
                    lstTargetPath.Add(iParentServer);

                    // The parent link is read from the target's table, so each server on this walk
                    // needs a row there.
                    drServer = oDS.Tables[1].Select("SERVER_ID=" + iParentServer);
                    Int32.TryParse(drServer[0]["PARENT_SERVER_ID"].ToString(), out iParentServer);
                }
                // Stays null when the target itself is in the source's table, leaving the path as
                // the source walk alone.
                if ((lstTargetPath != null) && (lstTargetPath.Count > 0))
                {
                    // Reversed to run top-down, so the combined list descends from the meeting
                    // point to the target; in the example [7, 3] becomes [3, 7].
                    lstTargetPath.Reverse();
                    lstPath.AddRange(lstTargetPath);
                }

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oCDBManager = null;
                oDS = null;
                drServer = null;
                drParent = null;
                lstSql = null;
                lstParams = null;
                lstTargetPath = null;
            }
            return lstPath;
        }
        #endregion
        #region SQL INJECT
        /// <summary>
        /// Doubles each single quote and trims surrounding whitespace, so " it's " becomes "it''s";
        /// a doubled quote is how SQL writes a quote inside a string literal. A null input throws,
        /// and the finally block still finishes diagnostics.
        /// </summary>
        public string CompileSQL(string vsInput)
        {


            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                return vsInput.Replace("'", "''").Trim();
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
        }
        /// <summary>
        /// Returns Failed when the string contains any of / \ : * ? &lt; &gt; | or a double quote,
        /// and Success otherwise, including for an empty string. The chain stops at the first
        /// character found, and every matching branch gives the same Failed result. A null string
        /// throws inside Contains and the catch turns that into Failed.
        /// </summary>
        public CEnumerator.ReturnCode FindIllegalCharacters(string sString)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            string sQuote = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                sQuote = "\"";
                if (sString.Contains("/"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else if (sString.Contains("\\"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else if (sString.Contains(":"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else if (sString.Contains("*"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else if (sString.Contains("?"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else if (sString.Contains("<"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }

                else if (sString.Contains(">"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else if (sString.Contains("|"))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else if (sString.Contains(sQuote))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }

            catch (Exception)
            {
                eReturnCode = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                sQuote = string.Empty;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Replaces each of / \ : * ? " &lt; &gt; | plus tab and line feed with a space, one space
        /// per character, so "a/b:c" becomes "a b c" and the length is unchanged. These are the
        /// nine characters FindIllegalCharacters rejects plus tab and line feed, so a non-null
        /// result passes that check.
        /// </summary>
        public string RemoveIllegalCharacters_In_FileNames(string FileNameToBeCorrected)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            try
            {
                // The empty inner catch swallows any failure, so a null input is returned as null
                // instead of throwing.
                try
                {
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("/", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace(@"\", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace(":", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("*", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("?", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("\"", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("<", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace(">", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("|", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("\t", " ");
                    FileNameToBeCorrected = FileNameToBeCorrected.Replace("\n", " ");

                }
                catch
                {
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
            return FileNameToBeCorrected;
        }
        /// <summary>
        /// Copies the input, wrapping each of ! @ # $ % ^ &amp; * ( ) _ = { } [ ] | \ / in square
        /// brackets and leaving every other character as it is; "50%_off" becomes "50[%][_]off" and
        /// "[a]" becomes "[[]a[]]". If anything throws, including reading Length on a null input,
        /// the catch returns the input unchanged (null for null), and the finally block still
        /// finishes diagnostics.
        /// </summary>
        public string CompileSearchCriteria(string Vsinput)
        {
            StringBuilder os = new StringBuilder();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                char t;
                // Each character is examined once, in order, so the output grows by two characters
                // for every wrapped character.
                for (int iLoop = 0; iLoop < Vsinput.Length; iLoop++)
                {
                    t = Vsinput[iLoop];
                    switch (t)
                    {
                        case '!':
                            os.Append("[" + t + "]");
                            break;
                        case '@':
                            os.Append("[" + t + "]");
                            break;
                        case '#':
                            os.Append("[" + t + "]");
                            break;
                        case '$':
                            os.Append("[" + t + "]");
                            break;
                        case '%':
                            os.Append("[" + t + "]");
                            break;
                        case '^':
                            os.Append("[" + t + "]");
                            break;
                        case '&':
                            os.Append("[" + t + "]");
                            break;
                        case '*':
                            os.Append("[" + t + "]");
                            break;
                        case '(':
                            os.Append("[" + t + "]");
                            break;
                        case ')':
                            os.Append("[" + t + "]");
                            break;
                        case '_':
                            os.Append("[" + t + "]");
                            break;
                        case '=':
                            os.Append("[" + t + "]");
                            break;
                        case '{':
                            os.Append("[" + t + "]");
                            break;
                        case '}':
                            os.Append("[" + t + "]");
                            break;
                        case '[':
                            os.Append("[" + t + "]");
                            break;
                        case ']':
                            os.Append("[" + t + "]");
                            break;
                        case '|':
                            os.Append("[" + t + "]");
                            break;
                        case '\\':
                            os.Append("[" + t + "]");
                            break;
                        case '/':
                            os.Append("[" + t + "]");
                            break;
                        default:
                            os.Append(t);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                return Vsinput;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
            }
            return os.ToString();

        }
        #endregion
    }
}
