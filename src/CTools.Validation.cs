/*
 * Checks and prepares ADO.NET input data for the program's modules. ValidateInputDataTable checks
 * one named table of a DataSet against comma-separated field lists. It confirms the table and its
 * columns exist, that mandatory values are filled for each PROCESS_ID listed in INPUT_MAIN, that
 * values convert to the requested System types and, for some module tables, that key columns are
 * unique, and it collects CMessage entries in the caller's list. ValidateInputData passes a
 * contract object to InputDataValidator and turns each ValidationResult into a message.
 * AddInputDataColumn builds one DataColumn from an enum type name plus optional settings and
 * appends it to a table.
 */
using System;
using System.Linq;
using System.Data;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
namespace Wrench_Utilities
{
	public partial class CTools
	{
		#region Validations

        /// <summary>
        /// Returns true only when every check leaves bReturn set; on false the reasons are appended
        /// to sValidationErrors, which is created if null. The lists are comma-separated, and
        /// sCheckFieldDataTypes pairs with sFieldNames by position, one System type name per field.
        /// Bad preconditions, and a PROCESS_ID in INPUT_MAIN that is not a positive number, are
        /// thrown as NucleusException rather than reported, since the method has no catch. Example:
        /// fields "NAME,AGE", mandatory "NAME", types "String,Int32" checks that both columns
        /// exist, that NAME is filled for each process, and that AGE converts to Int32.
        /// </summary>
        public bool ValidateInputDataTable(CEnumerator.Modules eModule, ref List<CMessage> sValidationErrors, ref DataSet dsInputData, string sTableNameToValidate, string sFieldNames, string sMandatoryFields = null, string sCheckFieldDataTypes = null)
        {
            // The diagnostics object is built over the shared moBaton; its Start call below and
            // its Finish call in the finally block bracket the whole call, including early returns
            // and exceptions.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> sMsgArguments = null;
            bool bReturn = true;

            string[] sFieldsToValidate = null;
            string[] sFieldDataTypeToValidate = null;
            string[] sAllFieldsToValidate = null;
            string[] sReqdFields = null;

            // Messages are collected here first; the finally block appends them to
            // sValidationErrors, so they reach the caller even after an early return or a thrown
            // exception. The mandatory-field messages, which go straight to sValidationErrors,
            // therefore come before these in the list.
            List<CMessage> oValidations = new List<CMessage>();
            String sReqdDataFields = String.Empty;

            DataRow[] droProcIDSelectedInputRecords = null;
            DataTable dtInputTable = new DataTable();
            
            // lProcessID receives each INPUT_MAIN PROCESS_ID parsed as a long; bProcessIDIsInteger
            // records whether parsing worked.
            bool bProcessIDIsInteger = false;
            long lProcessID = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (sValidationErrors == null)
                    sValidationErrors = new List<CMessage>();

                // INPUT_MAIN must exist, hold at least one row and carry a PROCESS_ID column,
                // whatever table is being validated, because the mandatory check below walks its
                // rows; sFieldNames must also be non-blank. Otherwise message 2 is thrown with no
                // arguments, since sMsgArguments is still null here.
                if (!(dsInputData != null && dsInputData.Tables.Contains("INPUT_MAIN") && dsInputData.Tables["INPUT_MAIN"].Rows.Count > 0 &&
                    dsInputData.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID") && sFieldNames != null && sFieldNames.Trim().Length > 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 2, sMsgArguments));
                }

                // A missing target table adds message 23 naming it and skips every other check;
                // control falls through to the finally block, and the method returns false.
                if (!dsInputData.Tables.Contains(sTableNameToValidate))
                {
                    sMsgArguments = new List<string> { sTableNameToValidate };
                    oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 23, sMsgArguments));
                    bReturn = false;
                }
                else
                {
                    // dtInputTable refers to the DataSet's own table, so the scratch column and
                    // primary key set below act on the caller's data.
                    dtInputTable = dsInputData.Tables[sTableNameToValidate];
                    // The target table must also carry PROCESS_ID, because the mandatory check
                    // selects rows by it. Its absence only clears the result and adds no message
                    // of its own, and it stops the method at the column check below.
                    if (!dtInputTable.Columns.Contains("PROCESS_ID"))
                    {
                        bReturn = false;
                    }

                    
                    // Field names are not trimmed here. Later lookups, the type check among them,
                    // trim them.
                    sFieldsToValidate = sFieldNames.Split(",".ToCharArray());
                    if (sCheckFieldDataTypes != null && sCheckFieldDataTypes.Length > 0)
                    {
                        // The type entries pair with sFieldsToValidate by index, so a count
                        // mismatch adds message 34 and returns at once, before any column is
                        // looked up. Example: "NAME,AGE" with "Int32" is 2 entries against 1.
                        sFieldDataTypeToValidate = sCheckFieldDataTypes.Split(",".ToCharArray());

                        if (sFieldsToValidate.Length != sFieldDataTypeToValidate.Length)
                        {
                            oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 34));
                            return false;
                        }
                    }

                    if (sMandatoryFields != null && sMandatoryFields.Trim().Length > 0)
                    {
                        // Mandatory names are split the same way and need not appear in
                        // sFieldNames; they are merged in below so that their columns are checked
                        // too.
                        sReqdFields = sMandatoryFields.Split(",".ToCharArray());
                    }

                    if ((sFieldsToValidate != null && sFieldsToValidate.Length > 0) && (sReqdFields != null && sReqdFields.Length > 0))
                        sAllFieldsToValidate = sFieldsToValidate.Union(sReqdFields).ToArray();
                    else
                        sAllFieldsToValidate = sFieldsToValidate;

                    if (sAllFieldsToValidate == null || sAllFieldsToValidate.Length == 0)
                    {
                        oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 2));
                        return false;
                    }

                    // Every listed or mandatory name, trimmed, must be a column of the target
                    // table. Each missing one adds message 24 with the field and table names, so
                    // all absent columns are reported in one pass, not just the first.
                    for (int iFieldsCount = 0; iFieldsCount < sAllFieldsToValidate.Length; iFieldsCount++)
                    {
                        if (!dtInputTable.Columns.Contains(sAllFieldsToValidate[iFieldsCount].Trim()))
                        {
                            bReturn = false;
                            sMsgArguments = new List<string> { sAllFieldsToValidate[iFieldsCount].Trim() };
                            sMsgArguments.Add(sTableNameToValidate);
                            oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 24, sMsgArguments));
                        }
                    }

                    // Any failure so far (missing columns or no PROCESS_ID column) ends the call
                    // here. The row checks below index those columns by name and would otherwise
                    // throw.
                    if (!bReturn)
                        return bReturn;
                    
                    if (sReqdFields != null && sReqdFields.Length > 0)
                    {
                        // For each INPUT_MAIN row, the target table's rows with the same
                        // PROCESS_ID are checked. One message 31 is added per INPUT_MAIN row that
                        // has a gap, so two processes with blanks give two messages.
                        for (int iRecCount = 0; iRecCount < dsInputData.Tables["INPUT_MAIN"].Rows.Count; iRecCount++)
                        {
                            // The value goes through ToString, so a DBNull or blank PROCESS_ID
                            // fails to parse. Like zero or a negative number, it then reaches the
                            // throw of message 27 below, which aborts the whole call.
                            bProcessIDIsInteger = long.TryParse(dsInputData.Tables["INPUT_MAIN"].Rows[iRecCount]["PROCESS_ID"].ToString(), out lProcessID);
                            if (bProcessIDIsInteger && lProcessID > 0)
                            {
                                // The filter is built from the parsed long, not from the raw cell
                                // text; for example "12" gives "PROCESS_ID=12".
                                droProcIDSelectedInputRecords = dtInputTable.Select("PROCESS_ID=" + lProcessID);
                                // Reset for each process, so gaps found for one process never
                                // trigger a message for the next.
                                sReqdDataFields = string.Empty;
                                if (droProcIDSelectedInputRecords != null && droProcIDSelectedInputRecords.Length > 0)
                                {
                                    for (int iParentDtlRows = 0; iParentDtlRows < droProcIDSelectedInputRecords.Length; iParentDtlRows++)
                                    {
                                        for (int iReqdFieldsCount = 0; iReqdFieldsCount < sReqdFields.Length; iReqdFieldsCount++)
                                        {
                                            // A value counts as missing when it is DBNull or when
                                            // its text is empty after trimming, so a cell of
                                            // spaces fails. Names are collected comma-separated,
                                            // once per child row, giving "NAME, NAME" when two
                                            // rows lack NAME.
                                            if (droProcIDSelectedInputRecords[iParentDtlRows][sReqdFields[iReqdFieldsCount].Trim()] == System.DBNull.Value || droProcIDSelectedInputRecords[iParentDtlRows][sReqdFields[iReqdFieldsCount].Trim()].ToString().Trim().Length == 0)
                                            {
                                                sReqdDataFields = sReqdDataFields.Length > 0 ? sReqdDataFields + ", " + sReqdFields[iReqdFieldsCount].Trim() : sReqdFields[iReqdFieldsCount].Trim();
                                                bReturn = false;
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // With no matching child rows at all, the whole mandatory list
                                    // counts as missing for that process.
                                    sReqdDataFields = sReqdDataFields.Length > 0 ? sReqdDataFields + sMandatoryFields : sMandatoryFields;
                                    bReturn = false;
                                }
                            }
                            else
                            {
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 27));
                            }
                            // Whether a message is added depends only on sReqdDataFields being
                            // non-empty. The message arguments come from the module and table
                            // switch below, and the collected names are not among them.
                            if (sReqdDataFields != null && sReqdDataFields.Length > 0)
                            {
                                sMsgArguments = new List<string>();

                                // Each case picks two arguments for message 31: a table-specific
                                // message or the raw table name first, then a module-specific
                                // message. Modules without a case, and unmatched tables within a
                                // case, pass the raw table name as the first argument.
                                switch (eModule)
                                {
                                    // Exact table-name comparisons; each known table maps to its
                                    // own first argument, and all share message 254 as the second.
                                    case CEnumerator.Modules.PROCESS:
                                        if (sTableNameToValidate == "INPUT_MAIN")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 254));
                                        }
                                        else if (sTableNameToValidate == "INPUT_RESOURCES")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 255));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 254));
                                        }
                                        else if (sTableNameToValidate == "INPUT_STAGES")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 256));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 254));
                                        }
                                        else if (sTableNameToValidate == "INPUT_ROBOS")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 257));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 254));
                                        }
                                        else if (sTableNameToValidate == "INPUT_MAIL")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 258));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 254));
                                        }
                                        else
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 254));
                                        }
                                        break;
                                    // Both recipient tables share message 260 as the first
                                    // argument, and message 259 is the second throughout this
                                    // module.
                                    case CEnumerator.Modules.NOTIFICATION:
                                        if (sTableNameToValidate == "INPUT_MAIN")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 259));
                                        }
                                        else if (sTableNameToValidate == "INPUT_MAIL_RECIPIENTS_INTERNAL")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 260));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 259));
                                        }
                                        else if (sTableNameToValidate == "INPUT_MAIL_RECIPIENTS_EXTERNAL")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 260));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 259));
                                        }
                                        else if (sTableNameToValidate == "INPUT_MAIL_ATTACHMENT")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 261));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 259));
                                        }
                                        else
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 259));
                                        }
                                        break;
                                    // Tests run in order and use case-sensitive substring
                                    // matching. A name containing both "RESOURCES" and "RULE"
                                    // takes the RESOURCES branch. INPUT_RULE_CRITERIA_DTL is
                                    // excluded from the "RULE" test explicitly because it contains
                                    // "RULE"; without that exclusion it would never reach its own
                                    // branch with message 263.
                                    case CEnumerator.Modules.RULE:
                                        if (sTableNameToValidate == "INPUT_MAIN")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("RESOURCES"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 255));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("RULE") && !sTableNameToValidate.Contains("INPUT_RULE_CRITERIA_DTL"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 264));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_RULE_CRITERIA_DTL"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 263));
                                        }
                                        else if (sTableNameToValidate == "INPUT_NOTIFICATION_CONTENTS_CREATE"
                                                || sTableNameToValidate == "INPUT_NOTIFICATION_CONTENTS_UPDATE"
                                                || sTableNameToValidate == "INPUT_NOTIFICATION_CONTENTS_DELETE")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        break;
                                    case CEnumerator.Modules.EDRMS_ACCESS:
                                        if (sTableNameToValidate == "INPUT_MAIN")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_LINK_DOC_DETAILS"))
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_DOC_CUST_CRITERIA_DETAILS"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 265));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_DOC_CRITERIA_DETAILS"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 266));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        break;

                                    case CEnumerator.Modules.RESOURCE:
                                        if (sTableNameToValidate == "INPUT_MAIN")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("ADD_RULE"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 264));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_RULE_CRITERIA_DTL"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 263));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_ADD_RESOURCE_BOOKING"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        break;
                                    case CEnumerator.Modules.SEARCH_QUERY:
                                        // Only INPUT_MAIN gets a table-specific first argument in
                                        // this module.
                                        if (sTableNameToValidate == "INPUT_MAIN")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        break;
                                    case CEnumerator.Modules.ROBO:
                                        if (sTableNameToValidate == "INPUT_MAIN")
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 253));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_CUST_CRITERIA_DETAILS"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 267));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else if (sTableNameToValidate.Contains("INPUT_CRITERIA_DETAILS"))
                                        {
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 266));
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        else
                                        {
                                            sMsgArguments.Add(sTableNameToValidate);
                                            sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        }
                                        break;
                                    default:
                                        sMsgArguments.Add(sTableNameToValidate);
                                        sMsgArguments.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 262));
                                        break;
                                }
                                // Added straight to the caller's list rather than to oValidations.
                                sValidationErrors.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 31, sMsgArguments));
                            }
                        }
                    }

                    // Type checks work through a scratch computed column. Setting a DataColumn
                    // Expression evaluates it against every row, so a value that cannot be
                    // converted makes the assignment throw. The loop runs over sFieldsToValidate,
                    // whose length matches the type list after the count check above.
                    if (sFieldDataTypeToValidate != null && sFieldDataTypeToValidate.Length > 0)
                    {
                        dtInputTable.Columns.Add("$CHECK_DATA_TYPE$", typeof(string));
                        for (int iFieldCount = 0; iFieldCount < sFieldsToValidate.Length; iFieldCount++)
                        {
                            // Only "String", spaces aside, skips the check. Any other entry is
                            // inserted into 'System.{1}' as a type name.
                            if (sFieldDataTypeToValidate[iFieldCount].Trim() != "String")
                            {
                                try
                                {
                                    // For string columns, IIF turns empty strings into NULL so
                                    // that blanks do not count as conversion failures; other
                                    // columns are converted directly. Example: AGE with "Int32"
                                    // gives "IIF(AGE<>'', Convert(AGE, 'System.Int32'),NULL)", and
                                    // a row holding "abc" throws.
                                    if (dtInputTable.Columns[sFieldsToValidate[iFieldCount].Trim()].DataType == typeof(string))
                                        dtInputTable.Columns["$CHECK_DATA_TYPE$"].Expression = string.Format("IIF({0}<>'', Convert({0}, 'System.{1}'),NULL)", sFieldsToValidate[iFieldCount].Trim(), sFieldDataTypeToValidate[iFieldCount].Trim());
                                    else
                                        dtInputTable.Columns["$CHECK_DATA_TYPE$"].Expression = string.Format("Convert({0}, 'System.{1}')", sFieldsToValidate[iFieldCount].Trim(), sFieldDataTypeToValidate[iFieldCount].Trim());
                                }
                                catch
                                {
                                    // The first failing field adds message 20, which does not name
                                    // the field, and stops the loop, so later fields go unchecked.
                                    bReturn = false;
                                    oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 20));
                                    break;
                                }
                            }
                        }
                        // The scratch column is removed so the caller's table ends with its
                        // original columns, including after a failed conversion.
                        if (dtInputTable.Columns.Contains("$CHECK_DATA_TYPE$"))
                            dtInputTable.Columns.Remove("$CHECK_DATA_TYPE$");
                    }

                    // Assigning PrimaryKey makes the DataTable enforce uniqueness over the key
                    // columns, so existing duplicate rows make the assignment throw; this is how
                    // duplicates are detected. The key stays set on the caller's table after the
                    // call.
                    switch (eModule)
                    {
                        case CEnumerator.Modules.PROCESS:
                            try
                            {
                                // The key always includes PROCESS_ID and LOGIN_NAME, plus STAGE_ID
                                // and RESOURCE_TYPE when those columns are present; the four
                                // branches cover each combination of the two.
                                if (sTableNameToValidate == "INPUT_RESOURCES")
                                {
                                    if (dtInputTable.Columns.Contains("STAGE_ID") && dtInputTable.Columns.Contains("RESOURCE_TYPE"))
                                        dtInputTable.PrimaryKey = new DataColumn[] { dtInputTable.Columns["PROCESS_ID"], dtInputTable.Columns["STAGE_ID"], dtInputTable.Columns["LOGIN_NAME"], dtInputTable.Columns["RESOURCE_TYPE"] };
                                    else if (!dtInputTable.Columns.Contains("STAGE_ID") && dtInputTable.Columns.Contains("RESOURCE_TYPE"))
                                        dtInputTable.PrimaryKey = new DataColumn[] { dtInputTable.Columns["PROCESS_ID"], dtInputTable.Columns["LOGIN_NAME"], dtInputTable.Columns["RESOURCE_TYPE"] };
                                    else if (!dtInputTable.Columns.Contains("STAGE_ID") && !dtInputTable.Columns.Contains("RESOURCE_TYPE"))
                                        dtInputTable.PrimaryKey = new DataColumn[] { dtInputTable.Columns["PROCESS_ID"], dtInputTable.Columns["LOGIN_NAME"] };
                                    else if (dtInputTable.Columns.Contains("STAGE_ID") && !dtInputTable.Columns.Contains("RESOURCE_TYPE"))
                                        dtInputTable.PrimaryKey = new DataColumn[] { dtInputTable.Columns["PROCESS_ID"], dtInputTable.Columns["STAGE_ID"], dtInputTable.Columns["LOGIN_NAME"] };
                                }
                                else if (sTableNameToValidate == "INPUT_STAGES")
                                {
                                    dtInputTable.PrimaryKey = new DataColumn[] { dtInputTable.Columns["PROCESS_ID"], dtInputTable.Columns["STAGE_ID"] };
                                }

                            }
                            catch
                            {
                                // INPUT_RESOURCES failures add message 269; INPUT_STAGES failures
                                // add message 270.
                                bReturn = false;
                                if (sTableNameToValidate == "INPUT_RESOURCES")
                                {
                                    oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 269));
                                }
                                else
                                {
                                    oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 270));
                                }
                            }
                            break;
                        case CEnumerator.Modules.RULE:
                            try
                            {
                                // Only INPUT_RULE_DTL with a RULE_DESCRIPTION column gets a key,
                                // made of PROCESS_ID and RULE_DESCRIPTION; a clash adds message
                                // 268.
                                if (sTableNameToValidate == "INPUT_RULE_DTL")
                                {
                                    if (dtInputTable.Columns.Contains("RULE_DESCRIPTION"))
                                        dtInputTable.PrimaryKey = new DataColumn[] { dtInputTable.Columns["PROCESS_ID"], dtInputTable.Columns["RULE_DESCRIPTION"] };
                                }
                            }
                            catch
                            {
                                bReturn = false;
                                oValidations.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 268));
                            }
                            break;
                        // These modules, and any module not listed, get no key check.
                        case CEnumerator.Modules.EDRMS_ACCESS:
                            break;
                        case CEnumerator.Modules.ROBO:
                            break;
                    }
                }
            }
            finally
            {
                // Runs on every exit, so messages from early returns and from thrown exceptions
                // still reach the caller.
                if (oValidations != null && oValidations.Count > 0)
                {
                    sValidationErrors.AddRange(oValidations);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                sMsgArguments = null;
                oDiagnostics = null;
                oValidations = null;
                sFieldsToValidate = null;
                dtInputTable = null;
                droProcIDSelectedInputRecords = null;                
                sFieldDataTypeToValidate = null;
                sAllFieldsToValidate = null;
                sReqdFields = null;
            }
            // Reached when no early return fired; true only if no check cleared bReturn.
            return bReturn;
        }		

		
        /// <summary>
        /// Validates a contract object through InputDataValidator and returns the validator's
        /// result. Each failure becomes message 174, wrapping the ValidationResult's ErrorMessage
        /// and typed VALIDATION, on sValidationErrors, which is created if null. Exceptions are
        /// caught and logged instead, including the message 2 thrown for a null object.
        /// </summary>
        public bool ValidateInputData<T>(T objInputContract, ref List<CMessage> sValidationErrors)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

			List<string> sMsgArguments = null;
			// Starts false, so a call that ends in a caught exception returns false.
			bool bReturn = false;
			CMessage oMessage = null;
			
			List<ValidationResult> validationResults = new List<ValidationResult>();

			InputDataValidator validator;
			

			try
			{
                
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

				if (sValidationErrors == null)
					sValidationErrors = new List<CMessage>();

				if (objInputContract == null)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 2, sMsgArguments));
				}

				validator = new InputDataValidator();
				// validationResults is filled by the validator; the third argument is passed as
				// null.
				bReturn = validator.TryValidateObject(objInputContract, validationResults, null);
				// A false result with an empty list adds no message, so the return value can be
				// false with no new entry.
				if (!bReturn && validationResults != null && validationResults.Count > 0)
				{
					for (int iError = 0; iError < validationResults.Count; iError++)
					{
						oMessage = CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 174, new List<String>() { validationResults[iError].ErrorMessage });
						// Type is set after GetMessage so that these entries are marked
						// VALIDATION.
						oMessage.Type = CEnumerator.ErrorType.VALIDATION;
						sValidationErrors.Add(oMessage);
					}
				}
			}
			catch (Exception objException)
			{
				// The exception text goes into message 1 on moBaton.Messages, not into
				// sValidationErrors, and the exception is not rethrown.
				sMsgArguments = new List<string>();
				sMsgArguments.Add(objException.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 1, sMsgArguments));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

				sMsgArguments = null;
				oMessage = null;
				validationResults = null;
				validator = null;
				
			}
			return bReturn;
		}


		#endregion		

        #region Manipulate DataTable, fields and datatypes

		/// <summary>
		/// Builds a DataColumn whose type is System plus the enum member's name, so DataTypes.Int32
		/// gives System.Int32, applies the optional settings and appends the column to roDtTable. A
		/// null table or blank name throws message 2. The optional flags only switch settings on:
		/// passing false for bUnique or bReadOnly does not undo what auto-increment sets.
		/// </summary>
		public void AddInputDataColumn(ref DataTable roDtTable, string sFieldName, CEnumerator.DBManager.DataTypes eDataType, bool bAllowNull = true, bool bIsAutoIncrement = false, string sDefaultValue = null, string sCaption = null, string sExpression = null, bool bUnique = false, bool bReadOnly = false, int iMaxLength = 0		                       )
		{
             
            DataColumn oDtColumn = null;
            Type oColType;

            int iDefaultValue = 0;
            double dDefaultValue = 0;
            DateTime dtDefaultValue;
            bool bDefaultValue = false;
            try
            {            
                if (roDtTable != null && sFieldName.Trim().Length > 0)
				{

                    oDtColumn = new DataColumn();
                    // The enum member's name must match a System type name exactly for this lookup
                    // to give the intended type.
                    oColType = System.Type.GetType("System." + eDataType.ToString());
					// The name is stored as passed, untrimmed, although only its trimmed length
					// was checked.
					oDtColumn.ColumnName = sFieldName;
					oDtColumn.DataType = oColType;
					oDtColumn.AllowDBNull = bAllowNull;
					oDtColumn.AutoIncrement = bIsAutoIncrement;
					// Auto-increment is allowed only for Int32 columns, which count 1, 2, 3 and
					// are made non-null, read-only and unique. Any other type throws message 21
					// before the column is added.
					if (bIsAutoIncrement) {
						if ((oColType) == typeof(int))
						{
							oDtColumn.AutoIncrementSeed = 1;
							oDtColumn.AutoIncrementStep = 1;
							oDtColumn.AllowDBNull = false;
							oDtColumn.ReadOnly = true;
							oDtColumn.Unique = true;
						} else {
						    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 21));
						}
					}




					// Defaults exist only for the five listed types, and TryParse reads them with
					// the current culture. Text that fails to parse is ignored silently, leaving
					// the column without a default; for an Int32 column "12" gives 12 and "12a"
					// gives none.
					if (sDefaultValue != null && sDefaultValue.Trim().Length > 0)
					{
						switch (eDataType)
						{
							case CEnumerator.DBManager.DataTypes.Int32:
								if (int.TryParse(sDefaultValue, out iDefaultValue))
									oDtColumn.DefaultValue = iDefaultValue;
								break;
							case CEnumerator.DBManager.DataTypes.String:
								oDtColumn.DefaultValue = sDefaultValue;
								break;
							case CEnumerator.DBManager.DataTypes.Double:
								if (double.TryParse(sDefaultValue, out dDefaultValue))
									oDtColumn.DefaultValue = dDefaultValue;
								break;
							case CEnumerator.DBManager.DataTypes.DateTime:
								if (DateTime.TryParse(sDefaultValue, out dtDefaultValue))
									oDtColumn.DefaultValue = dtDefaultValue;
								break;
							case CEnumerator.DBManager.DataTypes.Boolean:
								if (bool.TryParse(sDefaultValue, out bDefaultValue))
									oDtColumn.DefaultValue = bDefaultValue;
								break;
						}
					}

					if (sCaption != null && sCaption.Trim().Length > 0)
						oDtColumn.Caption = sCaption;

					// A non-blank expression makes the column computed from other columns of the
					// table.
					if (sExpression != null && sExpression.Trim().Length > 0)
						oDtColumn.Expression = sExpression;

					if (bUnique)
						oDtColumn.Unique = true;

					if (bReadOnly)
						oDtColumn.ReadOnly = true;

					if (iMaxLength > 0)
						oDtColumn.MaxLength = iMaxLength;



					// AcceptChanges commits pending changes on every row of the table, not just on
					// the new column, so rows added or edited before this call lose their Added or
					// Modified state.
					roDtTable.Columns.Add(oDtColumn);
					roDtTable.AcceptChanges();


				}
				else
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TOOLS, 2));
				}
			}
			finally
			{
				 // Only the local is cleared here; exceptions pass on to the caller.
				 oDtColumn = null;
								}
		}

		#endregion
		  }
}
