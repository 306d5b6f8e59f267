/*
 * Utility members of CTools cover several jobs. They render tabular data as styled HTML tables,
 * flatten a DataSet into name-keyed lists, load and decrypt a server's network credentials, format
 * dates with stored settings, test text as numeric or as an email address, detect cycles in a
 * parent/child table, and append log text to files. Every method works against the instance's
 * moBaton: helper objects such as CDiagnostics, CDBManager, CFileManager and CCryptography receive
 * it by reference, and many methods report errors by adding to its Messages. Most methods signal
 * Start on a CDiagnostics at the top of a try and Finish in its finally. The public
 * CheckCyclicRefExists drives the private recursive overload, which shares a visited-id list, a
 * running serial number and the table with it through ref parameters.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Wrench_DataContract;
using System.Globalization;
using System.Text;
using Wrench_MessageBank;
using System.Net;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using System.Text.RegularExpressions;

#endregion
namespace Wrench_Utilities
{
    /// <summary>
    /// Purpose: This class is used to call all Utility methods 
    /// </summary>
    public partial class CTools
    {
        #region Public Methods
        /// <summary>
        ///  * Purpose : This method is to generate  HTML table
        /// </summary>
        public string CreateHTMLTable(DataTable oDtDetails, bool IsHeaderRequired = true)
        {
            // The diagnostics object is bound to the instance's baton. Start is signalled inside
            // the try and Finish in the finally, so Finish is reached even when the body throws.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            string sHTMLTable = string.Empty; string sContent = string.Empty; ;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null table, or one with no rows, yields an empty string rather than an empty
                // table element, so callers can test the result's length to skip the section.
                if (oDtDetails != null && oDtDetails.Rows.Count > 0)
                {
                    // The outer table uses collapsed one-pixel black borders and Calibri 11pt.
                    // Header and data cells repeat the border so every cell is outlined.
                    sHTMLTable = "<table style='font-size: 11pt;font-style: normal;font-family: Calibri; border: 1px solid black ;border-collapse: collapse;'>";

                    if (IsHeaderRequired)
                    {
                        sHTMLTable += "<tr>";

                        for (int i = 0; i < oDtDetails.Columns.Count; i++)
                        {

                            // Column names shorter than 20 characters stay on one line, and a name
                            // of 20 or more may break between words. This length test uses the raw
                            // name before encoding, unlike the cell test below, which measures
                            // encoded text.
                            sHTMLTable = sHTMLTable + "<th  style = 'color : #000 ; background-color : #C0E4FF;padding:5px 10px; border: 1px solid black;'><b style='" + ((oDtDetails.Columns[i].ColumnName.Length < 20) ? "white-space:nowrap;" : "word-break: normal;") + "'> " + WebUtility.HtmlEncode(oDtDetails.Columns[i].ColumnName) + " <b></th>";
                        }

                        sHTMLTable += "</tr>";
                    }

                    // Cells are read by column index, so the output column order follows the
                    // table's column order and matches the header row.
                    for (int i = 0; i < oDtDetails.Rows.Count; i++)
                    {
                        sHTMLTable += "<tr>";
                        // Empty and whitespace-only values are written as a line break so the cell
                        // keeps its height. This includes DBNull, whose text is empty. The
                        // four-character "<br>" always takes the nowrap branch.
                        for (int j = 0; j < oDtDetails.Columns.Count; j++)
                        {
                            // replace null values with "<BR>"
                            if (oDtDetails.Rows[i][j].ToString().Trim().Length > 0) // to check blank string
                                sContent = WebUtility.HtmlEncode(oDtDetails.Rows[i][j].ToString());
                            else
                                sContent = "<br>";

                            // Encoded content longer than 15 characters may wrap, and shorter
                            // content stays on one line. The length is measured after encoding, so
                            // "a&b" counts as 7 characters ("a&amp;b").
                            sHTMLTable = sHTMLTable + "<td style = 'padding:5px 10px; border: 1px solid black; white-space: " + ((sContent.Length > 15) ? "pre-wrap" : "nowrap") + "; '><span style='white-space: " + ((sContent.Length > 15) ? "pre-wrap" : "nowrap") + "; '>" + sContent + "</span></td>";
                        }
                        sHTMLTable += "</tr>";
                    }
                    sHTMLTable += "</table>";
                }
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnosis = null;

            }
            return sHTMLTable;

        }

        /// <summary>
        ///  * Purpose : This method is to generate  HTML table (column name as vertical)
        /// </summary>
        public string CreateHTMLTableVertical(DataTable oDtDetails, string sSeperator = ":")
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            string sHTMLTable = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Only the first row is read and any further rows are ignored. A table with no
                // rows gives an empty string.
                if (oDtDetails != null && oDtDetails.Rows.Count > 0)
                {
                    sHTMLTable = "<table style='font-size: 11pt;font-style: normal;font-family: Calibri;'>";

                    // Each column becomes one table row of three cells: the encoded column name,
                    // the separator, and the encoded value from the first data row. With columns
                    // Name and Age and the default separator, the output has two rows, "Name :
                    // value" and "Age : value".
                    for (int i = 0; i < oDtDetails.Columns.Count; i++)
                    {
                        sHTMLTable += "<tr>";
                        sHTMLTable = sHTMLTable + "<td style = 'padding:2px 10px;'>" + WebUtility.HtmlEncode(oDtDetails.Columns[i].ColumnName) + "</td>";
                        // The separator is inserted as given, without HTML encoding, so a caller
                        // may pass markup but must escape any literal "<" or "&" itself.
                        sHTMLTable = sHTMLTable + "<td >" + sSeperator + "</td>";
                        sHTMLTable = sHTMLTable + "<td style = 'padding:2px 10px;'>" + WebUtility.HtmlEncode(oDtDetails.Rows[0][oDtDetails.Columns[i].ColumnName].ToString()) + "</td>";
                        sHTMLTable += "</tr>";
                    }
                    sHTMLTable += "</table>";
                }
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnosis = null;

            }
            return sHTMLTable;

        }

        /// <summary>
        ///  * Purpose : This method is to generate  HTML table (column name as vertical)
        /// </summary>
        public string CreateHTMLTableVertical(Dictionary<string, string> oDiDetails, string sSeperator = ":")
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            string sHTMLTable = string.Empty;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null or empty dictionary gives an empty string, the same as the DataTable
                // overload does for a table with no rows.
                if (oDiDetails != null && oDiDetails.Count > 0)
                {
                    sHTMLTable = "<table style='font-size: 11pt;font-style: normal;font-family: Calibri;'>";
                    for (int i = 0; i < oDiDetails.Count; i++)
                    {
                        // ElementAt walks the dictionary in its enumeration order, so rows appear
                        // in that order. The index loop does not sort the keys.
                        var item = oDiDetails.ElementAt(i);
                        sHTMLTable += "<tr>";
                        // Keys use white-space pre, so their spacing is kept and never wrapped.
                        // Values use pre-line, so newline characters in a value render as line
                        // breaks while runs of spaces collapse.
                        sHTMLTable = sHTMLTable + "<td style = 'padding:2px 10px;'><span style='white-space: pre;'>" + WebUtility.HtmlEncode(item.Key) + "</span></td>";
                        sHTMLTable = sHTMLTable + "<td >" + sSeperator + "</td>";
                        sHTMLTable = sHTMLTable + "<td style = 'padding:2px 10px;'><span style='white-space: pre-line;'>" + WebUtility.HtmlEncode(item.Value) + "</span></td>";
                        sHTMLTable += "</tr>";
                    }
                    sHTMLTable += "</table>";
                }
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnosis = null;
            }
            return sHTMLTable;
        }

        /// <summary>
        /// Purpose : This method is to write to log 
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="vsMsg"></param>
        public void WriteLog(string FilePath, string vsMsg)
        {
            CFileManager oFlMgr = null;
            // Each call appends one line: the current local time as day, abbreviated month, year
            // and hours:minutes, then a tab, the message and a newline. Any exception from
            // creating the file manager or appending is caught and dropped, so WriteLog never
            // throws and gives no sign when nothing was written.
            try
            {
                oFlMgr = new CFileManager(ref moBaton);
                oFlMgr.AppendAllTextIntoFile(FilePath, DateTime.Now.ToString("dd-MMM-yyyy HH:mm") + "\t" + vsMsg + Environment.NewLine);
            }
            catch (Exception)
            { }
            finally
            {
                oFlMgr = null;
            }
        }

        /// <summary>
        /// Purpose : This method is to convert all data set to a Dictionary list
        /// </summary>
        public Dictionary<string, List<List<BaseDataType>>> DataSetToList(DataSet oDsData)
        {

            // A baton is made only when the instance holds none, so the caller's baton is kept.
            if (moBaton == null) moBaton = new CBaton();
            // These first instances are replaced inside the loops, where each cell, row and table
            // gets a fresh object, so no list is shared between two entries.
            BaseDataType item = new BaseDataType();
            List<BaseDataType> ListRow = new List<BaseDataType>();
            List<List<BaseDataType>> ListTable = new List<List<BaseDataType>>();
            Dictionary<string, List<List<BaseDataType>>> DictionaryList = new Dictionary<string, List<List<BaseDataType>>>();
            try
            {
                // A null data set throws on Tables, and the catch below rethrows it unchanged to
                // the caller.
                for (int iTables = 0; iTables < oDsData.Tables.Count; iTables++)
                {
                    ListTable = new List<List<BaseDataType>>();
                    for (int iRows = 0; iRows < oDsData.Tables[iTables].Rows.Count; iRows++)
                    {
                        ListRow = new List<BaseDataType>();
                        for (int iCols = 0; iCols < oDsData.Tables[iTables].Columns.Count; iCols++)
                        {
                            item = new BaseDataType();
                            // FieldName takes the column Caption, which DataColumn reports as the
                            // column name unless a separate caption was set.
                            item.FieldName = oDsData.Tables[iTables].Columns[iCols].Caption;
                            // Value is the raw cell object. A database null stays DBNull.Value and
                            // does not become null.
                            item.Value = oDsData.Tables[iTables].Rows[iRows][iCols];
                            // Type codes are Int32 to 0, string to 1, decimal to 2 and DateTime to
                            // 3. Any other column type, such as Int64 or bool, leaves ValueType as
                            // a new BaseDataType holds it.
                            if (oDsData.Tables[iTables].Columns[iCols].DataType == typeof(Int32))
                            {
                                item.ValueType = 0;

                            }
                            if (oDsData.Tables[iTables].Columns[iCols].DataType == typeof(string))
                            {
                                item.ValueType = 1;
                            }
                            if (oDsData.Tables[iTables].Columns[iCols].DataType == typeof(DateTime))
                            {
                                item.ValueType = 3;
                            }
                            if (oDsData.Tables[iTables].Columns[iCols].DataType == typeof(decimal))
                            {
                                item.ValueType = 2;
                            }
                            ListRow.Add(item);
                        }
                        // Items are added in column order, so the Nth item of every row in one
                        // table describes the same column.
                        ListTable.Add(ListRow);
                    }
                    // Tables are keyed by name. A second table with the same name makes Add throw,
                    // and the exception reaches the caller.
                    DictionaryList.Add(oDsData.Tables[iTables].TableName, ListTable);
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {

            }
            return DictionaryList;
        }
        /// <summary>
        /// Purpose : This method will retrieve the network credentials of a server based on its ID
        /// </summary>
        /// <param name="iServerId">Id of the server</param>
        /// <param name="oCredentials">Network Credentials for destination server</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode GetServerCredentials(int iServerId, ref NetworkCredential oCredentials)
        {

            // Failed is the starting result, so every exception path returns Failed. Success and
            // NoDataFound are set only at the end of the try.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            CCryptography oCrypto = null;
            List<string> lsSQLS = null;
            List<string> lsParam = null;
            DataSet odsServers = new DataSet();
            string sServUsName = string.Empty;
            string sDecrypPwd = string.Empty;
            string sDomain = string.Empty;
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);


                oDbMgr = new CDBManager(ref moBaton);
                lsSQLS = new List<string>();
                lsParam = new List<string>();

                // The server id is the single parameter substituted into the stored SQL text,
                // which is looked up by module and query id.
                lsParam.Add(iServerId.ToString());


                lsSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.SQLs.Nucleus_Utilities_GetServerCredentials, lsParam));
                odsServers = oDbMgr.GetData(lsSQLS, false);

                // A null result, or an empty first table, raises the credentials message. A
                // dataset with no tables at all fails on Tables[0] below instead. Both cases end
                // in the catch, which returns Failed.
                if (odsServers == null || (odsServers != null && odsServers.Tables.Count > 0 && odsServers.Tables[0].Rows.Count == 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.GetServerCredentialsException));
                }
                // Each column is read only when it is non-null and non-blank after trimming.
                // Otherwise its local value stays empty, and a blank user name turns the whole
                // result into NoDataFound below.
                if (odsServers.Tables[0].Rows[0]["SERVER_USER_NAME"] != DBNull.Value && odsServers.Tables[0].Rows[0]["SERVER_USER_NAME"].ToString().Trim().Length > 0)
                    sServUsName = odsServers.Tables[0].Rows[0]["SERVER_USER_NAME"].ToString().Trim();
                if (odsServers.Tables[0].Rows[0]["SERVER_PASSWORD"] != DBNull.Value && odsServers.Tables[0].Rows[0]["SERVER_PASSWORD"].ToString().Trim().Length > 0)
                {
                    oCrypto = new CCryptography(ref moBaton);
                    // The stored password is decrypted before use. A row with no password leaves
                    // an empty password string, which is still passed to NetworkCredential.
                    sDecrypPwd = oCrypto.DecryptString(odsServers.Tables[0].Rows[0]["SERVER_PASSWORD"].ToString().Trim());
                }
                if (odsServers.Tables[0].Rows[0]["SERVER_DOMAIN"] != DBNull.Value && odsServers.Tables[0].Rows[0]["SERVER_DOMAIN"].ToString().Trim().Length > 0)
                    sDomain = odsServers.Tables[0].Rows[0]["SERVER_DOMAIN"].ToString().Trim();

                // Without a user name, the ref argument is left as the caller passed it and
                // NoDataFound is returned. With a user name, the three-argument constructor is
                // used only when a domain is present.
                if (sServUsName.Length > 0)
                {
                    if (sDomain.Length == 0)
                        oCredentials = new NetworkCredential(sServUsName, sDecrypPwd);
                    else
                        oCredentials = new NetworkCredential(sServUsName, sDecrypPwd, sDomain);

                    eRetCode = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    eRetCode = CEnumerator.ReturnCode.NoDataFound;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are reported only through the baton messages. The method then returns
                // Failed without rethrowing.
                moBaton.Messages.Add(ex.Message);

            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
                oDbMgr = null;
                odsServers = null;
                oCrypto = null;
                lsParam = null;
                lsSQLS = null;
            }
            return eRetCode;
        }
        /// <summary>
        /// Purpose : This method is to get customized date format from settings to convert input date time
        /// </summary>
        public string GetCustomDateFormat(DateTime dtCustomDateFormat,
                    CEnumerator.Utilities.CustomDateFormat customDateFormat = CEnumerator.Utilities.CustomDateFormat.Normal)
        {
            string sFormattedDate = string.Empty;
            // WithOutTime and WithTime each read a format string from APPLICATION_CONFIGURATION
            // through a fresh CDBManager. If that lookup does not return Success, the method
            // returns an empty string.
            if (customDateFormat == CEnumerator.Utilities.CustomDateFormat.WithOutTime)
            {
                string sDefaultFormat = "";
                CDBManager oDBManager = new CDBManager(ref moBaton);

                if (oDBManager.GetFieldValue<string>("APPLICATION_CONFIGURATION",
                    "CUSTOM_DATE_FORMAT_WITH_OUT_TIME", ref sDefaultFormat) == (int)CEnumerator.ReturnCode.Success)
                {
                    // Formatting uses the en-US culture, so month names, day names and AM/PM
                    // designators are English whatever the thread culture is.
                    sFormattedDate = dtCustomDateFormat.ToString(sDefaultFormat, CultureInfo.CreateSpecificCulture("en-US"));
                }
            }

            else if (customDateFormat == CEnumerator.Utilities.CustomDateFormat.WithTime)
            {
                string sDefaultFormat = "";
                CDBManager oDBManager = new CDBManager(ref moBaton);

                if (oDBManager.GetFieldValue<string>("APPLICATION_CONFIGURATION",
                    "CUSTOM_DATE_FORMAT_WITH_TIME", ref sDefaultFormat) == (int)CEnumerator.ReturnCode.Success)
                {
                    sFormattedDate = dtCustomDateFormat.ToString(sDefaultFormat, CultureInfo.CreateSpecificCulture("en-US"));
                }
            }
            else
            {
                // An empty format string acts as the general "G" pattern. In en-US this gives the
                // short date as month/day/year, followed by hours:minutes:seconds and AM or PM.
                sFormattedDate = dtCustomDateFormat.ToString("", CultureInfo.CreateSpecificCulture("en-US"));
            }

            return sFormattedDate;
        }

        /// <summary>
        /// Copies everything left in voStream, from its current position, into a newly created
        /// MemoryStream assigned to roMSUnzipped. Whatever roMSUnzipped referred to before is
        /// replaced, not appended to.
        /// </summary>
        private void ReadFullStream(Stream voStream, ref MemoryStream roMSUnzipped)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            byte[] bytes = null;
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Reads go through a 32 KB buffer. Only the count each Read returns is written,
                // because a Read may fill less than the whole buffer.
                bytes = new byte[32768];
                roMSUnzipped = new MemoryStream();
                while (true)
                {
                    int iReadLength = voStream.Read(bytes, 0, bytes.Length);
                    // Read returns 0 only at the end of the stream, which ends the loop. The
                    // result's Position is left at its end, so a reader must set Position to 0
                    // first.
                    if (iReadLength <= 0)
                    {
                        break;
                    }
                    roMSUnzipped.Write(bytes, 0, iReadLength);
                }
            }
            finally
            {
                bytes = null;
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
            }
        }


        /// <summary>
        /// Returns true when the object's text parses as a double under the invariant culture with
        /// NumberStyles.Any. That allows surrounding whitespace, a leading or trailing sign,
        /// parentheses for negatives, comma thousands separators, a dot decimal point and an
        /// exponent. So "(1,234.5)" and " 1e3 " are numeric while "1.234,5" is not. Null becomes an
        /// empty string through Convert.ToString and returns false.
        /// </summary>
        public bool IsNumeric(object Expression)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                double dTestDouble;

                return Double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any,
                   System.Globalization.NumberFormatInfo.InvariantInfo, out dTestDouble);
            }
            catch (Exception ex)
            {
                // Any exception is rethrown as a plain Exception carrying only the original
                // message, so the original type and stack trace are not kept.
                throw new Exception(ex.Message);
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
            }
        }
        /// <summary>
        /// Purpose : This method is to check the valid email address
        /// </summary>
        public bool IsValidEmailAddress(object Expression)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The pattern needs exactly one "@" with at least one character on each side,
                // drawn only from letters, digits, underscore, hyphen and dot. "a.b@host" passes,
                // "user@host" with no dot passes, and "a+b@host" and "a@b@c" fail.
                Regex r = new Regex(@"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)$");
                // A null Expression throws on ToString and reaches the caller as a plain Exception
                // from the catch.
                return r.IsMatch(Expression.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Purpose : This method will check cyclic reference by recursion
        /// </summary>
        /// <param name="sParentName">Column Name of Parent</param>
        /// <param name="sChildName">Column Name of Child</param>
        /// <param name="sParentID">Parent ID</param>
        /// <param name="sChildID">Child ID</param>
        /// <param name="iSlNo">Incrementing serial number to the parent </param>
        /// <param name="sParentList">List of all parents which is used to detected cyclic relation ship</param>
        /// <param name="oDtInput">Input Data Table</param>
        /// <param name="bCyclicRefExists">TRUE: If cyclic reference exists</param>
        /// <returns>Return Code</returns>
        private CEnumerator.ReturnCode CheckCyclicRefExists(string sParentName, string sChildName, string sParentID,
        string sChildID, ref int iSlNo, ref List<string> sParentList, ref DataTable oDtInput, ref bool bCyclicRefExists)
        {
            // Follows one chain depth first. sChildID is recorded in sParentList, the next
            // unnumbered row whose parent column equals sChildID is found, and the call recurses
            // on that row's child. A cycle is reported when a child id appears that is already in
            // sParentList. On the way back out, each level numbers one row of its sParentID, so
            // the deepest link gets the lowest LINK_SL_NO.
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            // NoDataFound means the chain ended without a cycle. Success is returned only together
            // with the cycle flag set true, and Failed means an exception.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NoDataFound;
            List<string> lsParam = null;
            DataRow[] drChildIdRows = null;
            DataRow[] drParentIdRows = null;
            string sNextChild = string.Empty;
            bool bCyclicRef = false;
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Take rows A→B, B→C and C→A, started at (A, B). The list grows to B, C, A as the
                // walk follows B→C, C→A and A→B. The call for child B then finds B already listed,
                // so every level returns Success with the flag set.
                if (sParentList.Contains(sChildID))
                {
                    bCyclicRefExists = true;
                    eRetCode = CEnumerator.ReturnCode.Success;
                    return eRetCode;
                }
                else
                    sParentList.Add(sChildID);

                // Only unnumbered rows are followed, so a row already numbered by an earlier chain
                // ends the walk. Single quotes in the id are doubled to keep the filter literal
                // valid, and the column names are inserted unquoted.
                drChildIdRows = oDtInput.Select(sParentName + "='" + sChildID.Replace("'", "''") + "' AND LINK_SL_NO IS NULL");

                if (drChildIdRows != null && drChildIdRows.Length > 0)
                {
                    // When several unnumbered rows share this parent, only the first is followed
                    // in this pass. The others are reached later by the public method's outer
                    // loop.
                    sNextChild = drChildIdRows[0][sChildName].ToString();
                    eRetCode = CheckCyclicRefExists(sParentName, sChildName, sChildID, sNextChild, ref iSlNo, ref sParentList,
                        ref oDtInput, ref bCyclicRef);

                    if (eRetCode == CEnumerator.ReturnCode.Success && bCyclicRef)
                    {
                        bCyclicRefExists = true;
                        eRetCode = CEnumerator.ReturnCode.Success;
                        return eRetCode;
                    }
                }
                // The first row of sParentID not yet numbered gets the number, so a second child of
                // the same parent does not number the first child's row again.
                drParentIdRows = oDtInput.Select(sParentName + "='" + sParentID.Replace("'", "''") + "' AND LINK_SL_NO IS NULL");

                if (drParentIdRows != null && drParentIdRows.Length > 0)
                {
                    // Take rows A→B and B→C, started at (A, B). The inner level finds nothing for
                    // C and numbers B→C as 1. The outer level then numbers A→B as 2, leaving iSlNo
                    // at 3 and the result NoDataFound.
                    drParentIdRows[0]["LINK_SL_NO"] = iSlNo;
                    iSlNo = iSlNo + 1;
                }
                return eRetCode;
            }
            catch (Exception ex)
            {

                // Failed is returned and the exception text is added to the baton messages.
                // Callers must check the return code, because the cycle flag stays unchanged.
                eRetCode = CEnumerator.ReturnCode.Failed;
                lsParam = new List<string>();
                lsParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities,
                    (int)CEnumerator.Messages.Nucleus_Util_General_Exception, lsParam), "", -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);

            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
                lsParam = null;


            }
            return eRetCode;

        }
        #endregion
        #region Obsolete Methods
        /// <summary>
        /// * Purpose : This method will check cyclic reference 
        /// </summary>
        /// <param name="oDtInput">Input Data Table</param>
        /// <param name="bCyclicRefExists">TRUE: If cyclic reference exists</param>
        /// <param name="sParentName">Column Name of Parent</param>
        /// <param name="sChildName">Column Name of Child</param>
        /// <returns>Return Code</returns>
        public CEnumerator.ReturnCode CheckCyclicRefExists(ref DataTable oDtInput, ref bool bCyclicRefExists,
            string sParentName, string sChildName)
        {
            // Entry point for cycle detection on a parent/child id table. It numbers rows in
            // LINK_SL_NO while walking chains, and adds that int column to the caller's table when
            // absent, so the table is changed even when no cycle is found.
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NoDataFound;
            List<string> lsParam = null;
            DataRow[] drUnnumberedRows = null;
            string sParentID = string.Empty;
            string sChildID = string.Empty;
            int iSlNo = 1;
            int iLoopControl = 0;
            List<string> sParentList = new List<string>();
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // An empty table returns NoDataFound without adding a message or the column. A
                // null table throws and is reported through the general exception message as
                // Failed.
                if (oDtInput.Rows.Count == 0)
                {
                    eRetCode = CEnumerator.ReturnCode.NoDataFound;
                    return eRetCode;
                }
                // Blank column names and names missing from the table both add the InvalidInput
                // message and return Failed. A null name throws instead and is reported through
                // the general exception message.
                if (sParentName.Length == 0 || sChildName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities,
                   (int)CEnumerator.Messages.Nucleus_Utilities_InvalidInput), "", -1, -1, string.Empty,
                   1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                    eRetCode = CEnumerator.ReturnCode.Failed;
                    return eRetCode;
                }
                if (!oDtInput.Columns.Contains(sParentName) || !oDtInput.Columns.Contains(sChildName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities,
                    (int)CEnumerator.Messages.Nucleus_Utilities_InvalidInput), "", -1, -1, string.Empty,
                    1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                    eRetCode = CEnumerator.ReturnCode.Failed;
                    return eRetCode;
                }
                if (!oDtInput.Columns.Contains("LINK_SL_NO"))
                    oDtInput.Columns.Add("LINK_SL_NO", typeof(int));

                // Each pass starts a chain at the first row still unnumbered. Every pass that ends
                // without a cycle numbers at least one row, so the loop ends once all rows carry a
                // number.
                while (iLoopControl == 0)
                {
                    drUnnumberedRows = oDtInput.Select("LINK_SL_NO IS NULL");

                    if (drUnnumberedRows != null && drUnnumberedRows.Length > 0)
                    {

                        sParentID = drUnnumberedRows[0][sParentName].ToString();
                        sChildID = drUnnumberedRows[0][sChildName].ToString();

                        eRetCode = CheckCyclicRefExists(sParentName, sChildName, sParentID, sChildID, ref iSlNo,
                            ref sParentList, ref oDtInput, ref bCyclicRefExists);

                        // A chain that ends cleanly returns NoDataFound, so the loop goes on.
                        // Success from a found cycle, or Failed, ends the loop at once.
                        if (eRetCode != CEnumerator.ReturnCode.NoDataFound)
                            break;

                    }
                    else
                        iLoopControl = 1;
                    // The visited list is cleared for each new chain, so ids seen in an earlier
                    // chain do not count as a cycle in the next one.
                    sParentList = new List<string>();
                }
                // A table with no cycle ends with NoDataFound, not Success. bCyclicRefExists then
                // keeps whatever value the caller passed in.
                return eRetCode;
            }
            catch (Exception ex)
            {
                eRetCode = CEnumerator.ReturnCode.Failed;
                lsParam = new List<string>();
                lsParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities,
                    (int)CEnumerator.Messages.Nucleus_Util_General_Exception, lsParam), "", -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);

            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
                lsParam = null;
                sParentList = null;

            }
            return eRetCode;

        }

        /// <summary>
        /// * Purpose : This method will create empty temporary table with defined columns
        /// </summary>
        /// <param name="sTable_Name">Table name to create</param>
        /// <param name="sFields">Fields/Column name to add in the table</param>
        /// <param name="sDataTypes">Data types of the columns</param>
        /// <param name="sNonNullableColumns">Comma separated column names which are non nullable (Optaional)</param>
        /// <param name="sAutoIncrementColumn">Column name which is Auto incrementable</param>
        /// <returns>New temporary table</returns>
        [Obsolete("Method not used now. the logic to construct table is now moved to AddColumn Method", true)]
        public DataTable CreateTable(string sTable_Name, string sFields, string sDataTypes, string sNonNullableColumns = null, string sAutoIncrementColumn = null)
        {
            // The Obsolete attribute has error set, so any call to this method is rejected at
            // compile time. The body builds columns from comma-separated lists of names and type
            // names.
            DataTable new_table = null;
            string[] sFieldList = null;
            string[] sDataTypeList = null;
            string[] sNonNullColumnList = null;

            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);

            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Table name, field list and type list must all be non-blank, or InvalidInput is
                // thrown. This method has no catch, so every NucleusException reaches the caller
                // after the finally block.
                if (sTable_Name.Trim().Length > 0 && sFields.Trim().Length > 0 && sDataTypes.Trim().Length > 0)
                {
                    sFieldList = sFields.Split(",".ToCharArray());
                    sDataTypeList = sDataTypes.Split(",".ToCharArray());

                    // validation for sNonNullable Columns !

                    if (sNonNullableColumns != null && sNonNullableColumns.Trim().Length > 0)
                    {
                        sNonNullColumnList = sNonNullableColumns.Split(",".ToCharArray());
                        for (int i = 0; i < sNonNullColumnList.Length; i++)
                        {
                            if (!sFieldList.Contains(sNonNullColumnList[i].ToString()))
                            {
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.Nucleus_Utilities_CreateTable_InvalidNonNullable));
                            }
                        }
                    }
                    // Field and type lists are paired by position, so their counts must match.
                    // "Id,Name" with "Int32,String" gives an Int32 column Id and a String column
                    // Name.
                    if (sFieldList.Length == sDataTypeList.Length)
                    {
                        new_table = new DataTable();
                        new_table.TableName = sTable_Name;

                        for (int i = 0; i < sFieldList.Length; i++)
                        {
                            // Each type name is prefixed with "System." and resolved by
                            // Type.GetType, so only core System types work, written by their CLR
                            // names. "int" becomes "System.int", resolves to null and throws
                            // InvalidDataType.
                            Type oType = System.Type.GetType("System." + sDataTypeList[i].Trim());
                            if (oType != null)
                            {
                                DataColumn data_col = new DataColumn();
                                data_col.ColumnName = sFieldList[i].Trim();
                                data_col.DataType = oType;

                                if (sNonNullableColumns != null && sNonNullableColumns.Trim().Length > 0)
                                {
                                    if (sNonNullColumnList.Length > 0 && sNonNullColumnList.Contains(sFieldList[i].Trim()))
                                    {
                                        data_col.AllowDBNull = false;
                                    }
                                }

                                if (sAutoIncrementColumn != null && sAutoIncrementColumn.Equals(sFieldList[i].Trim()))
                                {
                                    // Only an Int32 column can be the auto-increment column. It is
                                    // made non-null, read-only and unique, counting from 1 in
                                    // steps of 1. Naming a column of any other type throws
                                    // AutoIncrement.
                                    if (data_col.DataType == typeof(System.Int32))
                                    {
                                        //----------------For Auto Increment Field --------------------------------------
                                        data_col.AutoIncrement = true;
                                        data_col.AllowDBNull = false;
                                        data_col.AutoIncrementSeed = 1;
                                        data_col.AutoIncrementStep = 1;
                                        data_col.ReadOnly = true;
                                        data_col.Unique = true;
                                    }
                                    else
                                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.Nucleus_Utilities_CreateTable_AutoIncrement));
                                }

                                new_table.Columns.Add(data_col);
                            }
                            else
                            {
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.Nucleus_Utilities_CreateTable_InvalidDataType));
                            }
                        }
                    }
                    else
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.Nucleus_Utilities_InvalidInput));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.Nucleus_Utilities_InvalidInput));
                }
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                oDiagn = null;

                sFieldList = null;
                sNonNullColumnList = null;
                sDataTypeList = null;
            }
            return new_table;
        }

        /// <summary>
        /// * Purpose : This method will be called to get the number to use the creation of error code
        /// </summary>
        /// <param name="eModule">Enum Module ID</param>
        /// <param name="iIndex">Integer Index value unique for the error</param>
        /// <returns>integer error code</returns>
        [Obsolete("Method not used now. method moved to WrenchMsgBank.CMsgManager", true)]
        public int GetErrorCode(CEnumerator.Modules eModule, int iIndex)
        {
            int iErrorCode = -1;
            List<string> lsParam = null;
            try
            {
                // The module value fills the ten-thousands and the index is added: module 3 with
                // index 25 gives 30025. An index of 10000 or more reaches into the next module's
                // range.
                iErrorCode = (int)eModule * 10000;
                iErrorCode += iIndex;
            }
            catch (Exception ex)
            {

                lsParam = new List<string>();
                lsParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities,
                    (int)CEnumerator.Messages.Nucleus_Util_General_Exception, lsParam), "", -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                lsParam = null;
            }
            return iErrorCode;
        }
        #endregion

        /// <summary>
        /// Formats a date string for display. Null or empty input gives the current local time in
        /// yyyy/MM/dd HH:mm:ss form, passed through CSQLManager.ConvertTimeZone from the local zone
        /// to the baton's client time zone. Any other input is parsed and formatted according to
        /// customDateFormat.
        /// </summary>
        public string FormatDate(string sDateValue, CEnumerator.Utilities.CustomDateFormat customDateFormat = CEnumerator.Utilities.CustomDateFormat.Normal)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            string sDateFormat = string.Empty;
            CDBManager oDbMgr = new CDBManager(ref moBaton);
            string sDateTimeFormat = string.Empty;
            string sFinalDate = string.Empty;
            DataSet odsSettings = null;
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The settings query runs only for non-empty input, so the current-time path never
                // reads settings.
                if (string.IsNullOrEmpty(sDateValue))
                {
                    sFinalDate = CSQLManager.ConvertTimeZone(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), TimeZoneInfo.Local, moBaton.clientTimeZone);
                }
                else
                {
                    odsSettings = new DataSet();
                    odsSettings = oDbMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.SQLs.GetDateFormatSetting), false);
                    // A null settings result, or an empty first table, throws the FormatDate
                    // settings message. There is no catch here, so it reaches the caller.
                    if (odsSettings == null || (odsSettings != null && odsSettings.Tables.Count > 0 && odsSettings.Tables[0].Rows.Count == 0))
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.Nucleus_Utilities_FormatDate_Settings));
                    }
                    // WithOutTime and WithTime format the value with the stored formats. Normal
                    // gives it in the same layout as the current time above.
                    if (customDateFormat == CEnumerator.Utilities.CustomDateFormat.WithOutTime)
                    {
                        sDateFormat = odsSettings.Tables[0].Rows[0]["CUSTOM_DATE_FORMAT_WITH_OUT_TIME"].ToString();
                        // Convert.ToDateTime parses with the current thread culture, so a
                        // day-first string may be read differently under another culture.
                        // Unparseable text throws FormatException to the caller.
                        sFinalDate = Convert.ToDateTime(sDateValue).ToString(sDateFormat, CultureInfo.CreateSpecificCulture("en-US"));
                    }
                    else if (customDateFormat == CEnumerator.Utilities.CustomDateFormat.WithTime)
                    {
                        sDateTimeFormat = odsSettings.Tables[0].Rows[0]["CUSTOM_DATE_FORMAT_WITH_TIME"].ToString();
                        sFinalDate = Convert.ToDateTime(sDateValue).ToString(sDateTimeFormat, CultureInfo.CreateSpecificCulture("en-US"));
                    }
                    else if (customDateFormat == CEnumerator.Utilities.CustomDateFormat.Normal)
                    {
                        // A customDateFormat value other than the three handled here leaves the
                        // result empty.
                        sFinalDate = Convert.ToDateTime(sDateValue).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                    }
                }
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
                oDbMgr = null;
                odsSettings = null;
            }
            return sFinalDate;
        }

        /// <summary>
        /// Purpose : This method is used to write logs into the log file.
        /// </summary>
        /// <param name="sFolderName">Parent Folder Name</param>
        /// <param name="sFileName">Module in which log need to be written</param>
        /// <param name="sFailureFrom">Failure from method/page </param>
        /// <param name="liMessageDetail">MessageDetails</param>
        public void FileWriteMechanism(string sFolderName, string sFileName, string sFailureFrom, List<CMessageDetail> liMessageDetail)
        {
            // Builds one text block for each entry of liMessageDetail that has matching baton
            // messages, then appends all the blocks to a per-day file in a single write.
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            StringBuilder ostrMessage = new StringBuilder();
            List<CMessageDetail> liMessages = new List<CMessageDetail>();
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null liMessageDetail throws here, and the exception reaches the caller after
                // Finish is signalled.
                for (int i = 0; i < liMessageDetail.Count; i++)
                {
                    // Messages are matched by ProcessId against moBaton.Messages.MessageDetails,
                    // so the text comes from the baton, not from the entries in liMessageDetail.
                    // An entry with no match adds nothing, and repeated ProcessIds in
                    // liMessageDetail repeat the same block.
                    liMessages = moBaton.Messages.MessageDetails.Where(x => x.ProcessId == liMessageDetail[i].ProcessId).ToList();
                    if (liMessages != null && liMessages.Count > 0)
                    {
                        ostrMessage.AppendFormat("\r\nMethod = {0}  \r\n", sFailureFrom);
                        ostrMessage.AppendFormat("Login = {0} \t {1} \r\n", moBaton.sUserName, DateTime.Now.ToString("dd-MMM-yyyy h:mm:ss:ffff tt"));
                        ostrMessage.AppendFormat("Process Id = {0} \r\n", liMessageDetail[i].ProcessId);
                        ostrMessage.AppendFormat("Object Id = {0} \r\n", liMessageDetail[i].ObjectId);
                        ostrMessage.AppendFormat("Object Type = {0} \r\n", liMessageDetail[i].ObjectType.ToString());
                        ostrMessage.AppendFormat("Object Desc = {0} \r\n", liMessageDetail[i].ObjectDesc);
                        ostrMessage.AppendFormat("Return Status = {0} \r\n", liMessageDetail[i].ProcessDesc);
                        // All matching messages for one process are joined with semicolons on a
                        // single line.
                        ostrMessage.AppendFormat("Error Message = {0} \r\n", string.Join(";", liMessages.Select(x => x.Message)));
                        ostrMessage.Append("-------------------------------------------------------------------\r\n");
                    }
                }

                // Nothing is created or written when no entry matched, so no empty folder or file
                // appears.
                if (ostrMessage.Length > 0)
                {
                    // The folder sits under the application base directory and is created on first
                    // use.
                    string sFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sFolderName);
                    if (!Directory.Exists(sFolderPath))
                        Directory.CreateDirectory(sFolderPath);

                    // The file name is sFileName, an underscore, the day as dd-MM-yyyy, then
                    // ".txt". Each day gets its own file, and later calls on the same day append
                    // to it.
                    sFolderPath = Path.Combine(sFolderPath, sFileName + "_" + (System.DateTime.Now.ToString("dd-MM-yyyy") + ".txt"));
                    // File.AppendAllText creates the file if it is missing. An I/O failure is not
                    // caught here and reaches the caller after Finish is signalled.
                    File.AppendAllText(sFolderPath, ostrMessage + "\r\n\n ");
                }
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagn = null;
                liMessages = null;
                ostrMessage = null;
            }
        }
    }
}
