/*
 * Builds one readable audit sentence from a single field change and appends it to
 * moBaton.AuditChange; moBaton is shared state that CDiagnostics also receives by reference.
 * AuditChange first turns null values into empty text and rewrites values in yyyy/MM/dd or
 * yyyy/MM/dd HH:mm:ss form through FormatDate, blanking the year-1 placeholder date. A switch on
 * table name, then on field name, picks a caption, may swap stored codes for labels, and marks a
 * field as hidden or as an on/off setting. Those marks and which values are empty choose the
 * sentence shape, and an optional description goes before the final period. Errors go to
 * moBaton.Messages instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using System.IO;
using System.Net.Mail;
using System.Net.Mime;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_SQLBank;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.CSharp.RuntimeBinder;
using Wrench_FileManager;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;


namespace Wrench_Utilities
{
    public partial class CTools
    {
        #region "Public Methods..."
            #region "Audit Log..."
        /// <summary>
        /// Function to capture the log message into the CBaton
        /// </summary>
        public void AuditChange(string sTableName, string sFieldName,string sOldValue, string sNewValue, string sDescription="")
            {
                // The diagnostics helper receives moBaton by reference, so it works on the same
                // baton that later receives the audit sentence or the error message. It is created
                // before the try block so that the finally block can call Finish on it even when
                // the Start call or any later step throws.
                CDiagnostics objWDiagnostics = new CDiagnostics(ref moBaton);
                // Stays null on the success path. It is only filled in the catch block, where it
                // carries the exception text as the single parameter of the error message added to
                // moBaton.Messages.
                List<string> loMsgParam = null;
                // The caption starts empty and is only replaced by a matching table and field case
                // or by a default branch. In a table whose field switch has no default, an
                // unlisted field keeps this empty caption. RELATED_ITEMS sets it to empty on
                // purpose for OBJECT. The composition step at the end gives an empty caption its
                // own form of the add sentence.
                string sFieldCaption = string.Empty;
            // No step before the composition block assigns sMsg, so it is still empty when that
            // block starts. If it is still empty after composition, no sentence is recorded and
            // the description is ignored.
            string sMsg = string.Empty;
            // Set by the on/off setting cases. When true, the sentence reports only the new state,
            // as in "Edit WBS is Enabled.", and the old value plays no part even if it holds a
            // code.
            bool bDisableEnable = false;
            // Set only for the four password-style fields. When true, neither value is written
            // into the sentence. The sentence only says whether a value was set, cleared or reset,
            // which depends on which of the two values is empty.
            bool bHidden = false;
            // Shared by the old-value and new-value parses. Each branch reads it only right after
            // a TryParseExact call that returned true, so a result from the first value never
            // leaks into the second.
            DateTime dtResult;
            // The placeholder date is year 1, January 1, at midnight. Day and month are both 01,
            // so parsing it with the current culture gives the same value whichever order that
            // culture uses for the two. A stored date equal to it is treated as no date and
            // becomes empty text. A change from the placeholder to a real date therefore reads as
            // an added value, not as a change.
            DateTime dtCmp = DateTime.Parse("01-01-0001 00:00:00");
            // In a custom format string '/' stands for the culture's date separator, and for en-US
            // that is '/' itself. The exact parses below therefore expect a literal slash,
            // whatever the regional settings of the machine running the code.
            CultureInfo oEnUsCulture = CultureInfo.CreateSpecificCulture("en-US");

            try
                {
                // Opens a diagnosis for this call. The matching Finish call sits in the finally
                // block, so the pair is closed on every exit, including an exception thrown by
                // this call itself.
                objWDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Null becomes empty text. Every later step relies on this: the date checks
                // compare with "", the code-to-label switches match on text, and the composition
                // step reads Length, which would throw on null.
                if (sOldValue == null)
                    { sOldValue = ""; }
                // Because of these two replacements, passing null for either side is the same as
                // passing empty text. For example, a null old value and a new value "x" produce an
                // "added" sentence.
                if (sNewValue == null)
                    { sNewValue = ""; }

                // Date normalization for the old value. A value that is not a date in either exact
                // form, such as the code "1" or free text, fails both parses and reaches the field
                // switch unchanged. Only a whole-string match counts: with DateTimeStyles.None, a
                // leading or trailing space makes both parses fail, and the text stays as given.
                if(sOldValue!="")
                { 
                    // The form with time is tried first and the date-only form second. A value can
                    // match at most one of them, because each format must cover the whole string.
                    // A match goes to FormatDate as dtResult.ToString(), with DateWithTime here
                    // and DateOnly for the shorter form, so the text in the sentence is whatever
                    // FormatDate makes of it.
                    if ( DateTime.TryParseExact(sOldValue, "yyyy/MM/dd HH:mm:ss", oEnUsCulture, DateTimeStyles.None, out dtResult))
                    {
                        // Example: "0001/01/01 00:00:00" parses to the same instant as dtCmp, so
                        // the old value becomes empty text. Any other parsed value is reformatted.
                        // With a real new date, the final sentence is then an "added" one rather
                        // than a "changed from" one.
                        if(!(dtResult.Equals(dtCmp)))
                            sOldValue = FormatDate(dtResult.ToString(), CEnumerator.Utilities.CustomDateFormat.DateWithTime);
                        else
                            sOldValue = "";

                    }
                    else if (DateTime.TryParseExact(sOldValue, "yyyy/MM/dd", oEnUsCulture, DateTimeStyles.None, out dtResult))
                    {
                        // The date-only form gets the same placeholder test. A date-only parse
                        // yields midnight, so "0001/01/01" also equals dtCmp and becomes empty
                        // text.
                        if (!(dtResult.Equals(dtCmp)))
                            sOldValue = FormatDate(dtResult.ToString(), CEnumerator.Utilities.CustomDateFormat.DateOnly);
                        else
                            sOldValue = "";
                    }
                }

                // The new value goes through the same two parses as the old one, on its own. Both
                // steps run before the table switch, so the code-to-label switches below only see
                // text that was not a date in these forms. Numeric codes such as "0" or "3" never
                // match a date format and arrive unchanged.
                if (sNewValue != "")
                {
                    // The with-time form is tried first here too, so a new value with a time part
                    // keeps its time after FormatDate, while a date-only value gets the DateOnly
                    // format.
                    if (DateTime.TryParseExact(sNewValue, "yyyy/MM/dd HH:mm:ss", oEnUsCulture, DateTimeStyles.None, out dtResult))
                    {
                        // As with the old value, the placeholder date becomes empty text. With a
                        // real old date, the final sentence becomes a "removed" one: the caption,
                        // the old formatted date in quotes, then "removed".
                        if (!(dtResult.Equals(dtCmp)))
                            sNewValue = FormatDate(dtResult.ToString(), CEnumerator.Utilities.CustomDateFormat.DateWithTime);
                        else
                            sNewValue = "";
                    }
                    else if (DateTime.TryParseExact(sNewValue, "yyyy/MM/dd", oEnUsCulture, DateTimeStyles.None, out dtResult))
                    {
                        // A date-only placeholder is blanked the same way. A value that parses as
                        // a date is never passed through unchanged: it is either reformatted or
                        // emptied.
                        if (!(dtResult.Equals(dtCmp)))
                            sNewValue = FormatDate(dtResult.ToString(), CEnumerator.Utilities.CustomDateFormat.DateOnly);
                        else
                            sNewValue = "";
                    }
                }

                // Table and field names are matched by C#'s ordinal, case-sensitive string switch.
                // A lower-case or differently spelled name falls to a default branch, or, inside a
                // table without a default, to no case at all. A null table name matches no case
                // and takes the outer default branch, which uses the field name as caption.
                switch (sTableName)
                    {

                    #region "Task..."
                    // TASK_DETAILS fields. This field switch has no default, so an unlisted field
                    // keeps the empty caption set at the start of the method. Several cases also
                    // swap numeric codes for labels. Each such switch changes only the exact texts
                    // it lists and leaves any other value, empty included, as it was.
                    case "TASK_DETAILS":
                        switch (sFieldName)
                        {
                            // Plain caption cases only set the display name. The old and new
                            // values go into the sentence as received, apart from the earlier date
                            // reformatting.
                            case "TASK_NAME":
                                sFieldCaption = "Task name";
                                break;
                            // The caption depends on the table as well as the field. GENO_KEY
                            // reads "Task genealogy" here, but "Document Genealogy" under DOC_INFO
                            // and "Project Genealogy" under ORDER_DETAILS.
                            case "GENO_KEY":
                                sFieldCaption = "Task genealogy";
                                break;
                            case "TASK_CODE":
                                sFieldCaption = "Task code";
                                break;
                            case "REMARKS":
                                sFieldCaption = "Remarks";
                                break;
                            case "WF_TEAM_ID":
                                sFieldCaption = "Workflow";
                                break;
                            case "CONTRIBUTION_TO_PROJECT":
                                sFieldCaption = "Contribution to project";
                                break;
                            case "CHECKLIST_ID":
                                sFieldCaption = "Check list";
                                break;
                            case "SYSTEM_ID":
                                sFieldCaption = "System";
                                break;
                            case "AREACODE_ID":
                                sFieldCaption = "Area";
                                break;
                            // Stored priority codes map as 0 Medium, 1 Low, 2 High. Example: old
                            // "0" and new "2" give "Priority changed from 'Medium' to 'High'." An
                            // unlisted code such as "5" is not mapped and appears as '5'. The
                            // order here differs from the correspondence ageing priority below,
                            // where 1 means High.
                            case "PRIORITY":
                                sFieldCaption = "Priority";
                                switch (sOldValue)
                                { case "0": sOldValue = "Medium"; break; case "1": sOldValue = "Low"; break; case "2": sOldValue = "High"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Medium"; break; case "1": sNewValue = "Low"; break; case "2": sNewValue = "High"; break; }
                                break;
                            // The caption is just "Task", so the labels carry the meaning. Old "0"
                            // and new "1" give "Task changed from 'Non Milestone' to 'Milestone'."
                            // IS_CUST_SCH and IS_DOCUMENTTASK follow the same pattern with their
                            // own labels.
                            case "IS_MILESTONE":
                                sFieldCaption = "Task";
                                switch (sOldValue)
                                { case "0": sOldValue = "Non Milestone"; break; case "1": sOldValue = "Milestone"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Non Milestone"; break; case "1": sNewValue = "Milestone"; break; }
                                break;
                            case "IS_CUST_SCH":
                                sFieldCaption = "Task";
                                switch (sOldValue)
                                { case "0": sOldValue = "Non Customer schedule"; break; case "1": sOldValue = "Customer schedule"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Non Customer schedule"; break; case "1": sNewValue = "Customer schedule"; break; }
                                break;
                            case "CUST_WEIGHTAGE":
                                sFieldCaption = "Customer weightage";
                                break;
                            // The date fields from FORECAST_START_DATE to CONSTRAINT_FINISH only
                            // set captions. They rely on the earlier normalization: a value in
                            // yyyy/MM/dd or yyyy/MM/dd HH:mm:ss form has already been through
                            // FormatDate, and the placeholder date has already become empty text.
                            case "FORECAST_START_DATE":
                                sFieldCaption = "Forecasted start date";
                                break;
                            case "FORECAST_FINISH_DATE":
                                sFieldCaption = "Forecasted finish date";
                                break;
                            case "INTR_START_DATE":
                                sFieldCaption = "Internal start date";
                                break;
                            case "INTR_FINISH_DATE":
                                sFieldCaption = "Internal finish date";
                                break;
                            case "PLAN_START_DATE":
                                sFieldCaption = "Planned start date";
                                break;
                            case "PLAN_FINISH_DATE":
                                sFieldCaption = "Planned finish date";
                                break;
                            case "CONSTRAINT_START":
                                sFieldCaption = "Constraint start date";
                                break;
                            case "CONSTRAINT_FINISH":
                                sFieldCaption = "Constraint finish date";
                                break;

                            // Document-task flag with the same 0/1 label pattern as the milestone
                            // flag. Old "1" and new "0" give "Task changed from 'Document Task' to
                            // 'Non Document Task'."
                            case "IS_DOCUMENTTASK":
                                sFieldCaption = "Task";
                                switch (sOldValue)
                                { case "0": sOldValue = "Non Document Task"; break; case "1": sOldValue = "Document Task"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Non Document Task"; break; case "1": sNewValue = "Document Task"; break; }
                                break;
                            // The document-related task fields from DOC_GENO_KEY to APR_REQ_CODE
                            // only set captions. Their values, codes included, go into the
                            // sentence unchanged.
                            case "DOC_GENO_KEY":
                                sFieldCaption = "Document genealogy";
                                break;
                            case "DOC_NO":
                                sFieldCaption = "Reserved document number";
                                break;
                            // SHEET_NO and DOC_NO are captioned "Reserved ..." under TASK_DETAILS
                            // but "Sheet Number" and "Document Number" under DOC_INFO. Changing
                            // one table's caption does not affect the other.
                            case "SHEET_NO":
                                sFieldCaption = "Reserved sheet no";
                                break;
                            case "CLIENT_DOC_NO":
                                sFieldCaption = "Reserved client document number";
                                break;
                            case "VENDOR_DOC_NO":
                                sFieldCaption = "Reserved vendor document number";
                                break;
                            case "DOC_CREATED_ON":
                                sFieldCaption = "Document created date";
                                break;
                            case "DOC_ORGIN_CODE":
                                sFieldCaption = "Document origin type";
                                break;
                            case "ORGIN_NAME_CODE":
                                sFieldCaption = "Document origin name";
                                break;
                            case "APR_REQ_CODE":
                                sFieldCaption = "Approval requirement code";
                                break;
                            case "PART_GENO_KEY":
                                sFieldCaption = "Part genealogy";
                                break;
                            // PERCENT_COMPLETED is written as received, with no percent sign or
                            // rounding added, so a new value "40" appears as '40'.
                            case "PERCENT_COMPLETED":
                                sFieldCaption = "Completed percentage";
                                break;
                            case "ACT_START_DATE":
                                sFieldCaption = "Actual Start Date";
                                break;
                            case "ACT_FINISH_DATE":
                                sFieldCaption = "Actual Finish Date";
                                break;
                            // Progress type codes 0 to 3 map to Date, Percentage, Quantity and
                            // Hybrid. These are text matches, unlike the integer conversion in
                            // ORDER_RULE_SET below. A value such as " 1" or "01" is therefore not
                            // mapped here, and non-numeric text passes through without throwing.
                            case "PROGRESS_VALUE_TYPE":
                                sFieldCaption = "Progress captured";
                                switch (sOldValue)
                                { case "0": sOldValue = "Date"; break; case "1": sOldValue = "Percentage"; break; case "2": sOldValue = "Quantity"; break; case "3": sOldValue = "Hybrid"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Date"; break; case "1": sNewValue = "Percentage"; break; case "2": sNewValue = "Quantity"; break; case "3": sNewValue = "Hybrid"; break; }
                                break;

                            // APP_STATUS_CODE and CLIENT_REF have fixed captions. The
                            // INT_STATUS_CODE caption below comes from the message store, so only
                            // that one changes when the stored text changes.
                            case "APP_STATUS_CODE":
                                sFieldCaption = "Approval Status Code (Internal)";
                                break;

                            case "INT_STATUS_CODE":
                                // The caption is looked up in the DATAFIELDS_ message module with
                                // key 219. The same lookup is used for WBS_TASK_RULES
                                // INTR_STAT_CODE and DOC_INFO INT_APPR_STATUS_CODE, and
                                // ORDER_INT_STATUS_CODE puts "Project " in front of it. If the
                                // lookup throws, the catch block reports the error and no audit
                                // sentence is added.
                                sFieldCaption = CMsgManager.GetMessage(CEnumerator.Modules.DATAFIELDS_, 219);
                                break;

                            case "CLIENT_REF":
                                sFieldCaption = "Approval Status Code(Client)";
                                break;

                            case "RECIVE_BACK_ON":
                                sFieldCaption = "Received Back On";
                                break;

                            // Yes/No flags such as REV_REQ map both values, so they give full
                            // change sentences. For example, old "0" and new "1" give "Revision
                            // Required changed from 'No' to 'Yes'." The Enabled/Disabled settings
                            // of the order tables differ: they report only the new state.
                            case "REV_REQ":
                                sFieldCaption = "Revision Required";
                                switch (sOldValue)
                                { case "0": sOldValue = "No"; break; case "1": sOldValue = "Yes"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "No"; break; case "1": sNewValue = "Yes"; break; }
                                break;

                            // PARENT_ID and the budgeted, forecast and actual figures that follow
                            // only set captions. Numbers are written as received, with no
                            // rounding, unit or currency added.
                            case "PARENT_ID":
                                sFieldCaption = "Parent WBS Level Code";
                                break;

                            case "BUDGETED_QUANTITY":
                                sFieldCaption = "Budgeted Quantity";
                                break;

                            case "BUDGETED_DURATION":
                                sFieldCaption = "Budgeted Duration";
                                break;

                            case "BUDGETED_COST":
                                sFieldCaption = "Budgeted Cost";
                                break;

                            case "FORECAST_COST":
                                sFieldCaption = "Forecasted Cost";
                                break;

                            case "FORECAST_QUANTITY":
                                sFieldCaption = "Forecasted Quantity";
                                break;

                            case "FORECAST_DURATION":
                                sFieldCaption = "Forecasted Duration";
                                break;

                            case "ACTUAL_QUANTITY":
                                sFieldCaption = "Actual Quantity";
                                break;

                            case "ACTUAL_COST":
                                sFieldCaption = "Actual Cost";
                                break;

                            case "ACTUAL_DURATION":
                                sFieldCaption = "Actual Duration";
                                break;

                            case "UOM":
                                sFieldCaption = "Task UOM";
                                break;

                            case "WEIGHTAGE":
                                sFieldCaption = "Weightage";
                                break;

                            case "CONVERSION_FACTOR":
                                sFieldCaption = "Conversion Factor";
                                break;

                            case "AS_BUILT_QUANTITY":
                                sFieldCaption = "As Build Quantity";
                                break;

                            case "WBS_CODE":
                                sFieldCaption = "WBS Code";
                                break;

                            // The schedule dates from DISTRIBUTION_DATE to LATE_FINISH_DATE are
                            // captions only. Before the switch, their values were already
                            // reformatted, or blanked if they held the placeholder date.
                            case "DISTRIBUTION_DATE":
                                sFieldCaption = "Distribution date";
                                break;

                            case "EARLY_FINISH_DATE":
                                sFieldCaption = "Early finish date";
                                break;

                            case "EARLY_START_DATE":
                                sFieldCaption = "Early start date";
                                break;

                            case "LATE_START_DATE":
                                sFieldCaption = "Late start date";
                                break;

                            case "LATE_FINISH_DATE":
                                sFieldCaption = "Late finish date";
                                break;

                            // PLANNING_MODE, IGNORE_CHILD_SUMMARY_WEIGHTAGE, BOOK_RESOURCE and
                            // EDIT_ACTUAL share the 0 No / 1 Yes mapping on both values. If only
                            // one side is non-empty, its label still appears. For example, old ""
                            // and new "1" give "Edit Schedule Dates 'Yes' added."
                            case "PLANNING_MODE":
                                sFieldCaption = "Edit Schedule Dates";
                                switch (sOldValue)
                                {
                                    case "0": sOldValue = "No"; break; case "1": sOldValue = "Yes"; break;
                                }
                                switch (sNewValue)
                                {
                                    case "0": sNewValue = "No"; break; case "1": sNewValue = "Yes"; break;
                                }
                                break;

                            case "IGNORE_CHILD_SUMMARY_WEIGHTAGE":
                                sFieldCaption = "Ignore Child Summary Weigthage";
                                switch (sOldValue)
                                {
                                    case "0": sOldValue = "No"; break; case "1": sOldValue = "Yes"; break;
                                }
                                switch (sNewValue)
                                {
                                    case "0": sNewValue = "No"; break; case "1": sNewValue = "Yes"; break;
                                }
                                break;
                            case "BOOK_RESOURCE":
                                sFieldCaption = "Book Resource";
                                switch (sOldValue)
                                {
                                    case "0": sOldValue = "No"; break; case "1": sOldValue = "Yes"; break;
                                }
                                switch (sNewValue)
                                {
                                    case "0": sNewValue = "No"; break; case "1": sNewValue = "Yes"; break;
                                }
                                break;

                            // Loading codes 0 to 3 map to linear, front, back and bell-shaped
                            // loading. Example: old "1" and new "3" give "Loading Type changed
                            // from 'Front loading' to 'Bell shaped'."
                            case "LOADING_TYPE":
                                sFieldCaption = "Loading Type";
                                switch (sOldValue)
                                { case "0": sOldValue = "Linear loading"; break; case "1": sOldValue = "Front loading"; break; case "2": sOldValue = "Back loading"; break; case "3": sOldValue = "Bell shaped"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Linear loading"; break;  case "1": sNewValue = "Front loading"; break; case "2": sNewValue = "Back loading"; break; case "3": sNewValue = "Bell shaped"; break; }
                                break;

                            // Weightage source codes are 0 Manual, 1 Budgeted duration, 2 Budgeted
                            // quantity and 3 Budgeted cost. Any other text passes through
                            // unchanged on either side.
                            case "CAPTURE_WEIGHTAGE_AS":
                                sFieldCaption = "Capture weigthage as";
                                switch (sOldValue)
                                { case "0": sOldValue = "Manual"; break; case "1": sOldValue = "Budgeted duration"; break; case "2": sOldValue = "Budgeted quantity"; break; case "3": sOldValue = "Budgeted cost"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Manual"; break;  case "1": sNewValue = "Budgeted duration"; break; case "2": sNewValue = "Budgeted quantity"; break; case "3": sNewValue = "Budgeted cost"; break; }
                                break;

                            case "EDIT_ACTUAL":
                                sFieldCaption = "Edit Actual Dates";
                                switch (sOldValue)
                                {
                                    case "0": sOldValue = "No"; break; case "1": sOldValue = "Yes"; break;
                                }
                                switch (sNewValue)
                                {
                                    case "0": sNewValue = "No"; break; case "1": sNewValue = "Yes"; break;
                                }
                                break;
                        }
                        break;
                    #endregion

                    #region "Task Access Resources..."
                    // Only LOGIN_NAME is listed for task access. An old value alone gives
                    // "Privileged Task user(s) 'name' removed." and a new value alone gives the
                    // same caption with "added". Any other field of this table leaves the caption
                    // empty.
                    case "TASK_ACCESS_RESOURCES":
                        switch (sFieldName)
                        {
                            case "LOGIN_NAME":
                                sFieldCaption = "Privileged Task user(s)";
                                break;
                        }
                        break;
                    #endregion
                        
                    #region "Task Resources..."
                    // LOGIN_NAME reports a resource added to or removed from a task. DURATION
                    // reports a change in the resource's duration and is written as received.
                    case "TASK_RESOURCES":
                        switch (sFieldName)
                        {
                            case "LOGIN_NAME":
                                sFieldCaption = "Task resource(s)";
                                break;
                            case "DURATION":
                                sFieldCaption = "Resource duration";
                                break;
                        }
                        break;
                    #endregion

                    #region "Related Items..."
                    case "RELATED_ITEMS":
                        switch (sFieldName)
                        {
                            // The caption is emptied on purpose, so a new value alone is written
                            // as the bare value plus "added". For example, new "X" gives "X
                            // added." WEIGHTAGE below keeps a normal caption and uses the usual
                            // sentence forms.
                            case "OBJECT":
                                sFieldCaption = "";
                                break;
                            case "WEIGHTAGE":
                                sFieldCaption = "Linked object weightage";
                                break;
                        }
                        break;
                    #endregion

                    #region "Rules..."
                    // Only RULE_SET_ID is listed. The value is written as the stored id, since no
                    // name lookup happens in this method.
                    case "WBS_TASK_RULE_SET":
                        switch (sFieldName)
                        {
                            case "RULE_SET_ID":
                                sFieldCaption = "Rule set";
                                break;
                        }
                        break;

                    // WBS_TASK_RULES reuses some TASK_DETAILS field names, such as
                    // FORECAST_FINISH_DATE and REMARKS. The table name decides which caption
                    // applies, so each table's list has to be edited on its own. The dates here
                    // were also normalized before the switch.
                    case "WBS_TASK_RULES":
                        switch (sFieldName)
                        {
                            case "RULE_ID":
                                sFieldCaption = "Rule";
                                break;
                            case "COMPLETION_PERCENTAGE":
                                sFieldCaption = "Completion of percentage";
                                break;
                            case "FORECAST_FINISH_DATE":
                                sFieldCaption = "Forecasted finish date";
                                break;
                            case "PLAN_FINISH_DATE":
                                sFieldCaption = "Planned finish date";
                                break;
                            case "ACT_FINISH_DATE":
                                sFieldCaption = "Actual finish date";
                                break;
                            case "SL_NO":
                                sFieldCaption = "Serial number";
                                break;
                            case "RULE_TEXT":
                                sFieldCaption = "Rule criteria";
                                break;
                            case "WF_TEAM_ID":
                                sFieldCaption = "Work flow";
                                break;
                            case "STAGE_NAME":
                                sFieldCaption = "Work flow stage";
                                break;
                            // STATUS_CODE is captioned "LCS" and its value is written as stored;
                            // no status lookup happens here.
                            case "STATUS_CODE":
                                sFieldCaption = "LCS";
                                break;
                            case "APP_STAT_CODE":
                                sFieldCaption = "Approval status code";
                                break;
                            case "INTR_STAT_CODE":
                                // Uses the same message-store caption as TASK_DETAILS
                                // INT_STATUS_CODE, under a different field name.
                                sFieldCaption = CMsgManager.GetMessage(CEnumerator.Modules.DATAFIELDS_, 219);
                                break;
                            case "USER_REV_NO":
                                sFieldCaption = "Revision number";
                                break;
                            case "SCHEDULE_CODE":
                                sFieldCaption = "Schedule";
                                break;
                            case "PREVIOUS_ACTUAL_VALUE":
                                sFieldCaption = "Previous achieved cumulative quantity";
                                break;
                            case "RULE_DESCRIPTION":
                                sFieldCaption = "Rule description";
                                break;
                            case "FORECASTED_VALUE":
                                sFieldCaption = "Forecasted value";
                                break;
                            case "CUST_PLANNED_VALUE":
                                sFieldCaption = "Customer percentage";
                                break;
                            case "REMARKS":
                                sFieldCaption = "Remarks";
                                break;
                            case "EARLY_FINISH_DATE":
                                sFieldCaption = "Early finish date";
                                break;
                            case "LATE_FINISH_DATE":
                                sFieldCaption = "Late finish date";
                                break;
                        }
                        break;
                    #endregion

                    #region "Related Files..."
                    // FILE reports a related file added or removed. The GPS fields are written as
                    // received, with no number formatting. An unlisted field keeps the empty
                    // caption.
                    case "RELATED_FILE":
                        switch (sFieldName)
                        {
                            case "FILE":
                                sFieldCaption = "Related file";
                                break;
                            case "GPS_LATITUDE":
                                sFieldCaption = "GPS latitude";
                                break;
                            case "GPS_LONGITUDE":
                                sFieldCaption = "GPS longitude";
                                break;
                            case "GPS_ALTITUDE":
                                sFieldCaption = "GPS altitude";
                                break;
                            case "GPS_LOCATION":
                                sFieldCaption = "GPS location";
                                break;
                            case "REMARKS":
                                sFieldCaption = "Remarks";
                                break;
                            case "PURPOSE_ID":
                                sFieldCaption = "Purpose";
                                break;
                        }
                        break;
                    #endregion

                    #region "Correspondence - Files..."
                    // OBJECT keeps the caption "Object" here. The RELATED_ITEMS OBJECT case uses
                    // an empty caption instead, so the same field name gives different sentences
                    // in the two tables.
                    case "CORRESPONDENCE":
                        switch (sFieldName)
                        {
                            case "OBJECT":
                                sFieldCaption = "Object";
                                break;
                            case "GROUP_CAPTION":
                                sFieldCaption = "Group Caption";
                                break;
                        }
                        break;
                    #endregion

                    #region "Document Info..."
                    // DOC_INFO has no code mapping at all. REV_REQ_INTERNAL is written as its
                    // stored value, whereas TASK_DETAILS REV_REQ maps 0 and 1 to No and Yes. An
                    // unlisted DOC_INFO field keeps the empty caption.
                    case "DOC_INFO":
                        switch (sFieldName)
                        {
                            case "REV_NO_VALUE":
                                sFieldCaption = "Internal Revision Number";
                                break;
                            case "DOC_DESCRIPTION":
                                sFieldCaption = "Document Description";
                                break;
                            // SHEET_NO, NO_OF_SHEETS and the other document fields are written as
                            // received. Only the date fields, such as EXPECTED_RCPT_DATE, were
                            // reshaped earlier by the date step.
                            case "SHEET_NO":
                                sFieldCaption = "Sheet Number";
                                break;
                            case "SHEET_SIZE":
                                sFieldCaption = "Sheet Size";
                                break;
                            case "END_OF_LIFE":
                                sFieldCaption = "End of Life";
                                break;
                            case "LCS_CODE":
                                sFieldCaption = "Life Cycle Status/Issue Purpose";
                                break;
                            case "DOC_NO":
                                sFieldCaption = "Document Number";
                                break;
                            case "EXPECTED_RCPT_DATE":
                                sFieldCaption = "Expected receipt Date";
                                break;
                            case "GENO_KEY":
                                sFieldCaption = "Document Genealogy";
                                break;
                            case "REV_SERIES_ID":
                                sFieldCaption = "Revision Series";
                                break;
                            case "NO_OF_SHEETS":
                                sFieldCaption = "Number of Sheets";
                                break;
                            case "ORDER_ID":
                                sFieldCaption = "Project Id";
                                break;
                            case "TEMPLATE_ID":
                                sFieldCaption = "Template";
                                break;
                            case "CLIENT_DOC_NO":
                                sFieldCaption = "Client Document Number";
                                break;
                            case "VENDOR_DOC_NO":
                                sFieldCaption = "Vendor Document Number";
                                break;
                            case "AUTOCAD_SPACE":
                                sFieldCaption = "AutoCAD Space";
                                break;
                            case "INT_APPR_STATUS_CODE":
                                // Uses the message-store caption shared with the task and rule
                                // tables.
                                sFieldCaption = CMsgManager.GetMessage(CEnumerator.Modules.DATAFIELDS_, 219);
                                break;
                            case "REV_REQ_INTERNAL":
                                sFieldCaption = "Revision Required";
                                break;
                            case "APR_REQ_CODE":
                                sFieldCaption = "Approval Requirement Code";
                                break;
                            case "DOC_STATUS":
                                sFieldCaption = "Status";
                                break;
                            case "DOC_WF_TEAM_ID":
                                sFieldCaption = "Workflow";
                                break;
                            case "USER_REV_NO_VALUE":
                                sFieldCaption = "Revision Number";
                                break;
                            case "DOC_ORIGIN_TYPE":
                                sFieldCaption = "Origin Type";
                                break;
                            case "DOC_ORIGIN":
                                sFieldCaption = "Origin Name";
                                break;
                            case "EXT_AGENCY_TRN_NO":
                                sFieldCaption = "External Agency Transmittal Number";
                                break;
                            case "EXT_AGENCY_TRN_RCPT_DATE":
                                sFieldCaption = "External Agency Transmittal Receipt Date";
                                break;

                            // APP_STAT_CODE and CLIENT_REF use DOC_INFO's own captions. CLIENT_REF
                            // reads "Client Reference" here but "Approval Status Code(Client)"
                            // under TASK_DETAILS.
                            case "APP_STAT_CODE":
                                sFieldCaption = "Approval Status Code(Internal)";
                                break;
                            case "CLIENT_REF":
                                sFieldCaption = "Client Reference";
                                break;
                        }
                        break;
                    #endregion

                    #region "Correspondence..."
                    // The date fields in DOC_CORRESPONDENCE arrive already reformatted.
                    // REPLY_REQUIRED and MAIL_DIRECTION are written as stored, while FETCH_MODE
                    // and AGEING_DAYS_PRIORITY map codes to labels on both sides.
                    case "DOC_CORRESPONDENCE":
                        switch (sFieldName)
                        {
                            case "EXPECTED_REPLY_RECEIPT_DATE":
                                sFieldCaption = "Expected Recieve Back Date";
                                break;
                            case "REPLY_REQUIRED":
                                sFieldCaption = "Reply Required";
                                break;
                            case "LETTER_DATE":
                                sFieldCaption = "Letter Date";
                                break;
                            case "CORR_ISSUE_DATE":
                                sFieldCaption = "Issue Date";
                                break;
                            case "REPLY_RECEIVED_BY":
                                sFieldCaption = "Reply To be Recieved by";
                                break;
                            case "REPLAY_EXPECTED_FROM":
                                sFieldCaption = "Reply Expected from";
                                break;
                            case "MAIL_DIRECTION":
                                sFieldCaption = "Correspondence Type";
                                break;
                            // Fetch mode codes are 0 Manual, 1 Auto and 2 Project. Both values are
                            // mapped, so a change reads, for example, "Fetch mode changed from
                            // 'Manual' to 'Auto'."
                            case "FETCH_MODE":
                                sFieldCaption = "Fetch mode";
                                switch (sOldValue)
                                { case "0": sOldValue = "Manual"; break; case "1": sOldValue = "Auto"; break; case "2": sOldValue = "Project"; break; }
                                switch (sNewValue)
                                { case "0": sNewValue = "Manual"; break; case "1": sNewValue = "Auto"; break; case "2": sNewValue = "Project"; break; }
                                break;
                            // Ageing priority codes run 1 High, 2 Medium, 3 Low. This is not the
                            // order of TASK_DETAILS PRIORITY (0 Medium, 1 Low, 2 High), so the
                            // same text "1" reads High here and Low there. A "0" is not listed
                            // here and appears as '0'.
                            case "AGEING_DAYS_PRIORITY":
                                sFieldCaption = "Priority";
                                switch (sOldValue)
                                { case "1": sOldValue = "High"; break; case "2": sOldValue = "Medium"; break; case "3": sOldValue = "Low"; break; }
                                switch (sNewValue)
                                { case "1": sNewValue = "High"; break; case "2": sNewValue = "Medium"; break; case "3": sNewValue = "Low"; break; }
                                break;

                        }
                        break;
                    #endregion

                    #region "Time Sheet..."
                    // STATUS is the only listed time-log field, and its value is written as
                    // stored. Other TSHT_TIME_LOGS fields leave the caption empty.
                    case "TSHT_TIME_LOGS":
                        switch (sFieldName)
                        {
                            case "STATUS":
                                sFieldCaption = "Status";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order..."
                    // ORDER_DETAILS is one of the few field switches with a default. An unlisted
                    // field uses its own name as caption, so a field "NEW_FIELD" going from "a" to
                    // "b" gives "NEW_FIELD changed from 'a' to 'b'." Most cases here are on/off
                    // project settings that set bDisableEnable.
                    case "ORDER_DETAILS":
                            switch (sFieldName)
                            {
                                case "ORDER_NO":
                                    sFieldCaption = "Project ID";
                                    break;
                                case "ORDER_DESCRIPTION":
                                    sFieldCaption = "Project Description";
                                    break;
                                case "ORDER_SHORT_DESCRIPTION":
                                    sFieldCaption = "Project Short Description";
                                    break;
                                case "REMARKS":
                                    sFieldCaption = "Remarks";
                                    break;
                                case "START_DATE":
                                    sFieldCaption = "Project Start date";
                                    break;
                                case "END_DATE":
                                    sFieldCaption = "Project End date";
                                    break;
                                case "CUSTOMER":
                                    sFieldCaption = "Project Client(Code)";
                                    break;
                                case "CUSTOMER_NAME":
                                    sFieldCaption = "Project Client";
                                    break;
                                case "PROJECT_MANAGER":
                                    sFieldCaption = "Project Manager";
                                    break;
                                case "PM_DESIGNATION":
                                    sFieldCaption = "Project Manager Designation";
                                    break;
                                case "MAN_HOUR_RATE":
                                    sFieldCaption = "Man Hour rate";
                                    break;
                                case "AGING_DAYS":
                                    sFieldCaption = "Ageing days";
                                    break;
                                case "PERCENTAGE_COMPLETED_ORDER":
                                    sFieldCaption = "Percentage Completion";
                                    break;
                                case "MAIL_ID":
                                    sFieldCaption = "Correspondence Incoming Email Address";
                                    break;
                                case "MAIL_GENO_KEY":
                                    sFieldCaption = "Correspondence Genealogy";
                                    break;
                                // The mail password is hidden, so the sentence never contains
                                // either value. Both values non-empty give "Correspondence
                                // Incoming Mail Password has been reset."; only old gives "has
                                // been cleared."; only new gives "has been set."; both empty
                                // record nothing.
                                case "MAIL_PASSWORD":
                                    bHidden = true;
                                    sFieldCaption = "Correspondence Incoming Mail Password";
                                    break;
                                // Most ORDER_DETAILS cases follow this on/off pattern.
                                // bDisableEnable is set, an empty new value is treated as "0",
                                // then 0 and 1 become Disabled and Enabled; only the new value is
                                // mapped and used. New "1" gives "Delete server copy after
                                // fetching correspondence mails is Enabled.", new "" gives "... is
                                // Disabled.", and new "2" gives "... is 2."
                                case "DELETE_MAILS":
                                    bDisableEnable = true;
                                    sFieldCaption = "Delete server copy after fetching correspondence mails";
                                    // Setting "0" before the switch is what turns an empty new
                                    // value into Disabled. Since the new value can no longer be
                                    // empty, every call for such a field records a sentence.
                                    if(sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    { case "0": sNewValue = "Disabled";break; case "1": sNewValue = "Enabled";break; }
                                    break;
                                case "AUTO_FETCH_MAILS":
                                    bDisableEnable = true;
                                    sFieldCaption = "Fetch correspondence mails automatically";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "CALC_PROGRESS_BASED_ON":
                                    bDisableEnable = true;
                                    sFieldCaption = "Calculate progress in terms of Customer Weightage factor";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "GENO_KEY":
                                    sFieldCaption = "Project Genealogy";
                                    break;
                                case "DOC_REV_SERIES_ID":
                                    sFieldCaption = "Project Document Revision series";
                                    break;
                                case "AGEING_DAYS_HIGH":
                                    sFieldCaption = "Ageing Days(High)";
                                    break;
                                case "AGEING_DAYS_MEDIUM":
                                    sFieldCaption = "Ageing Days(Medium)";
                                    break;
                                case "AGEING_DAYS_LOW":
                                    sFieldCaption = "Ageing Days(Low)";
                                    break;
                                case "CALENDAR_ID":
                                    sFieldCaption = "Project Calendar";
                                    break;
                                case "BLOCK_MANUAL_REPLICATION":
                                    bDisableEnable = true;
                                    sFieldCaption = "Block File Replication";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "ORDER_VIEW_ALL_RESOURCES":
                                    bDisableEnable = true;
                                    sFieldCaption = "Project View Resources(Select All)";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "USE_MINOR_TILL_FIRST_APPROVAL":
                                    bDisableEnable = true;
                                    sFieldCaption = "Use minor revision series only up to the first approval";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "XREF_ENABLED":
                                    bDisableEnable = true;
                                    sFieldCaption = "Enable Xref";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "IS_PACKAGE_BASED_PROGRESS":
                                    bDisableEnable = true;
                                    sFieldCaption = "Package based progress measurement";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                // ACT_DUR_BASED_ON is not an on/off setting. Both values are
                                // mapped (0 Project and WBS Tasks, 1 WBS Tasks only) and the
                                // normal change sentence is used, for example "Calculate actual
                                // duration based on changed from 'Project and WBS Tasks' to 'WBS
                                // Tasks only'."
                                case "ACT_DUR_BASED_ON":
                                    sFieldCaption = "Calculate actual duration based on";
                                    switch (sOldValue)
                                    {
                                        case "0": sOldValue = "Project and WBS Tasks"; break; case "1": sOldValue = "WBS Tasks only"; break;
                                    }
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Project and WBS Tasks"; break; case "1": sNewValue = "WBS Tasks only"; break;
                                    }
                                    break;
                                case "ALLOW_DUPLICATE_FILE_NAME":
                                    bDisableEnable = true;
                                    sFieldCaption = "Allow duplicate File Name";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "RESTRICT_TIMELOG_FOR_PROJ_RES":
                                    bDisableEnable = true;
                                    sFieldCaption = "Restrict Timelog entry to only Project resources";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE":
                                    bDisableEnable = true;
                                    sFieldCaption = "Complete task on completion of workflow of linked document";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "ALLOW_MULT_DOC_REV":
                                    bDisableEnable = true;
                                    sFieldCaption = "Allow Document Revision Number duplication";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "RETAIN_MANUALLY_ADDED_WF_RES":
                                    bDisableEnable = true;
                                    sFieldCaption = "Retain manually added resource on Refresh Workflow";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                // Plain ORDER_DETAILS captions such as the currency symbol and
                                // decimal precision write their values as received, with no
                                // formatting or range handling.
                                case "CURRENCY_SYMBOL":
                                    sFieldCaption = "Currency Symbol";
                                    break;

                                case "CAN_EDIT_SCHEDULE_AFTER_APPROVAL":
                                    bDisableEnable = true;
                                    sFieldCaption = "Allow editing Task schedule after approval";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;

                                case "COMPLETE_TASK_ON_PERCENTAGE_COMPLETION":
                                    bDisableEnable = true;
                                    sFieldCaption = "Update actual finish date when task achieves 100%";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;

                                case "LINK_REPLY":
                                    bDisableEnable = true;
                                    sFieldCaption = "Link replies to source correspondences";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                break;

                                // TIME_BOOKING_MODE and TIME_BOOKING_LEVEL use the same on/off
                                // mapping, so only the codes 0 and 1 get labels. Any other stored
                                // value appears as is; for example, new "2" gives "Time Booking
                                // Mode is 2."
                                case "TIME_BOOKING_MODE":
                                    bDisableEnable = true;
                                    sFieldCaption = "Time Booking Mode";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "ALLOW_TIME_LOG":
                                    bDisableEnable = true;
                                    sFieldCaption = "Allow time log entry only for work resources";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "APPROVAL_MANDATORY_FOR_MEETING":
                                    bDisableEnable = true;
                                    sFieldCaption = "Approver is required for Meetings";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "RESTRICT_EDIT_RECEIVE_BACK_DATE":
                                    bDisableEnable = true;
                                    sFieldCaption = "Restrict the editing of Client Comment Updated On";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "TIME_BOOKING_LEVEL":
                                    bDisableEnable = true;
                                    sFieldCaption = "Time Booking Level";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                // IS_CONFIDENTIAL reports only the new state, such as
                                // "Confidential Project is Enabled.", so the sentence does not
                                // show what the setting was before.
                                case "IS_CONFIDENTIAL":
                                    bDisableEnable = true;
                                    sFieldCaption = "Confidential Project";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "DECIMAL_PRECISION":
                                    sFieldCaption = "Decimal places for percentage(%) values";
                                    break;
                                case "FETCH_CORRES_AS_DRAFT":
                                    bDisableEnable = true;
                                    sFieldCaption = "Fetch mails as Work In Progress status";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT":
                                    bDisableEnable = true;
                                    sFieldCaption = "Inherit task custom properties to linked documents";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "SYNCH_INHERITED_CUSTOM_PROPERTY":
                                    bDisableEnable = true;
                                    sFieldCaption = "Synchronize Changes to inherited custom property values";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                // Here the labels come from codes 1 and 4 rather than 0 and 1. New
                                // "1" gives "Risk analysis with cause and consequence is
                                // Disabled." and "4" gives "... is Enabled.". Any other value,
                                // including the "0" set for empty input, is shown unchanged.
                                case "RISK_ANALYSIS_MODE":
                                    bDisableEnable = true;
                                    sFieldCaption = "Risk analysis with cause and consequence";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "1": sNewValue = "Disabled"; break; case "4": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                // PF_FOLDER_ID is a caption only, and the stored folder id is
                                // written as received.
                                case "PF_FOLDER_ID":
                                    sFieldCaption = "Project Linked Smart Folder";
                                    break;
                                case "MIN_RULE_DATE_AS_SCH_START":
                                    bDisableEnable = true;
                                    sFieldCaption = "Use lowest scheduled finish date of rules as task scheduled start date";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "ENABLE_PREVIOUS_ACTUAL_VALUE":
                                    bDisableEnable = true;
                                    sFieldCaption = "Enable Previous Cumulative Achieved Quantity";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "ENABLE_PLANNED_PROGRESS_AS_ON":
                                    bDisableEnable = true;
                                    sFieldCaption = "Allow Planned Progress on Specific Dates";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS":
                                    bDisableEnable = true;
                                    sFieldCaption = "Normal timelogs cannot exceed resource booking in project";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "IS_APPROVAL_REQURIED_FOR_OVERTIME":
                                    bDisableEnable = true;
                                    sFieldCaption = "Approval required for logging overtime";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                case "ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE":
                                    bDisableEnable = true;
                                    sFieldCaption = "Prefix ruleset names with rule name in the templates";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                // Timesheet locking is an on/off setting. The related
                                // LOCKING_INTERVAL_TYPE and LOCKING_INTERVAL_VALUE fields below
                                // are plain captions, so their values use the normal change, add
                                // or remove sentences.
                                case "ENABLE_TIMESHEET_LOCKING":
                                    bDisableEnable = true;
                                    sFieldCaption = "Enable time sheet locking";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    {
                                        case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break;
                                    }
                                    break;
                                // The overtime approver, locking interval and rollup fields only
                                // set captions, so their values appear as stored.
                                case "TIME_SHEET_OVER_TIME_APPROVER":
                                    sFieldCaption = "Time sheet overtime approver";
                                    break;
                                case "LOCKING_INTERVAL_TYPE":
                                    sFieldCaption = "Locking interval type";
                                    break;
                                case "LOCKING_INTERVAL_VALUE":
                                    sFieldCaption = "Locking interval value";
                                    break;
                                case "ROLLUP_WBS_WEIGHTAGE":
                                    sFieldCaption = "Rollup wbs weightage";
                                    break;
                                // An unlisted ORDER_DETAILS field falls back to the raw field name
                                // as caption. Only this table, USER_GROUP_MSTR, the "Master" case
                                // and the outer default branch do this.
                                default:
                                    sFieldCaption = sFieldName;
                                    break;
                            }
                            break;
                    #endregion

                    #region "Order - System..."
                    // ORDER_SYSTEM mixes plain captions with one on/off setting. An unlisted field
                    // keeps the empty caption.
                    case "ORDER_SYSTEM":
                        switch (sFieldName)
                        {
                            case "SYSTEM_CODE":
                                sFieldCaption = "Project System";
                                break;
                            case "UOM":
                                sFieldCaption = "UOM";
                                break;
                            case "QTY":
                                sFieldCaption = "Quantity";
                                break;
                            // Follows the project-setting pattern: an empty new value becomes "0",
                            // then Disabled or Enabled, and the old value is ignored.
                            case "FILTER_TASK_RES_SYSTEM":
                                bDisableEnable = true;
                                sFieldCaption = "Filter task resources based on system";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "WF_TEAM_ID":
                                sFieldCaption = "Workflow Team";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - System Resource..."
                    case "ORDER_SYSTEM_RESOURCES":
                        switch (sFieldName)
                        {
                            case "LOGIN_NAME":
                                sFieldCaption = "Project System Resource";
                                break;
                        }
                        break;
                            #endregion

                    #region "Order - System Vendor..."
                    case "ORDER_SYSTEM_VENDORS":
                        switch (sFieldName)
                        {
                            case "VENDOR_CODE":
                                sFieldCaption = "Project System Vendor";
                                break;
                        }
                        break;
                        #endregion

                    #region "Order - Area..."
                    // AREA_CODE and DELETE_SUB_AREA are both captioned as the project area, so
                    // adding or removing either reads as a Project Area entry. EXTEND_TO_CHILD and
                    // FILTER_TASK_RES_AREA are on/off settings.
                    case "ORDER_AREA":
                        switch (sFieldName)
                        {
                            case "AREA_CODE":
                                sFieldCaption = "Project Area";
                                break;
                            case "DELETE_SUB_AREA":
                                sFieldCaption = "Project Area ";
                                break;
                            case "AREA_DESCRIPTION":
                                sFieldCaption = "Area Description";
                                break;
                            case "WEIGHTAGE":
                                sFieldCaption = "Weightage";
                                break;
                            case "EXTEND_TO_CHILD":
                                bDisableEnable = true;
                                sFieldCaption = "Extend Area Resources to child level";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "FILTER_TASK_RES_AREA":
                                bDisableEnable = true;
                                sFieldCaption = "Filter task resources based on Area";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "WF_TEAM_ID":
                                sFieldCaption = "Workflow Team";
                                break;
                        }
                        break;
                            #endregion

                    #region "Order - Area Resources..."
                    case "ORDER_AREA_RESOURCES":
                        switch (sFieldName)
                        {
                            case "LOGIN_NAME":
                                sFieldCaption = "Project Area Resource";
                                break;
                        }
                        break;
                        #endregion

                    #region "Order - Rule Set..."
                    // The type and progress fields in this table convert the text to an integer
                    // before matching, unlike the text matches used in TASK_DETAILS.
                    case "ORDER_RULE_SET":
                        switch (sFieldName)
                        {
                            // The caption "Rule set" matches WBS_TASK_RULE_SET RULE_SET_ID, but
                            // here the field holds the name.
                            case "RULE_SET_NAME":
                                sFieldCaption = "Rule set";
                                break;
                            case "RULE_SET_TYPE":
                                sFieldCaption = "Rule set type";
                                // The value is converted to an integer before the switch, so
                                // numeric text such as " 1" is accepted, but text that is not a
                                // number throws and goes to the catch block. Empty text and
                                // values other than 0 or 1 are kept as stored.
                                switch (sOldValue == "" ? -1 : System.Convert.ToInt32(sOldValue))
                                {
                                    case 0: sOldValue = "Sequential"; break;
                                    case 1: sOldValue = "Parallel"; break;
                                }
                                // The new value is converted on its own after the old one. A
                                // non-numeric old value therefore throws before the new value is
                                // examined, and the catch block records an error instead of a
                                // sentence.
                                switch (sNewValue == "" ? -1 : System.Convert.ToInt32(sNewValue))
                                {
                                    case 0: sNewValue = "Sequential"; break;
                                    case 1: sNewValue = "Parallel"; break;
                                }
                                break;
                            // Uses the same integer conversion as the rule set type; 0 to 3 map to
                            // Date, Percentage, Quantity and Hybrid. The -1 used for empty text
                            // matches no case, so empty stays empty. Example: old "" and new "2"
                            // give "Progress calculated on 'Quantity' added."
                            case "PROGRESS_VALUE_TYPE":
                                sFieldCaption = "Progress calculated on";
                                switch (sOldValue == "" ? -1 : System.Convert.ToInt32(sOldValue))
                                {
                                    case 0: sOldValue = "Date"; break;
                                    case 1: sOldValue = "Percentage"; break;
                                    case 2: sOldValue = "Quantity"; break;
                                    case 3: sOldValue = "Hybrid"; break;
                                }
                                switch (sNewValue == "" ? -1 : System.Convert.ToInt32(sNewValue))
                                {
                                    case 0: sNewValue = "Date"; break;
                                    case 1: sNewValue = "Percentage"; break;
                                    case 2: sNewValue = "Quantity"; break;
                                    case 3: sNewValue = "Hybrid"; break;
                                }
                                break;
                        }
                        break;
                        #endregion

                    #region "Order - Rule..."
                    // Rule dates arrive reformatted. APPLY_ONLY_WHILE_ROUTING is an on/off
                    // setting, and the two percentages are written as received.
                    case "ORDER_RULE":
                        switch (sFieldName)
                        {
                            case "RULE_DESCRIPTION":
                                sFieldCaption = "Project Rule";
                                break;
                            case "FORECAST_FINISH_DATE":
                                sFieldCaption = "Rule Forcast Finish Date";
                                break;
                            case "PLAN_FINISH_DATE":
                                sFieldCaption = "Rule Planned Finish Date";
                                break;
                            case "APPLY_ONLY_WHILE_ROUTING":
                                bDisableEnable = true;
                                sFieldCaption = "Enable rule only during workflow send operation";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; } 
                                break;
                            case "COMPLETION_PERCENTAGE_RULE":
                                sFieldCaption = "Rule Percentage";
                                break;
                            case "COMPLETION_CUST_PERCENTAGE_RULE":
                                sFieldCaption = "Rule Customer Percentage";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order Rule Detail..."
                    // The property name and value are written as received. The sentence does not
                    // name the rule they belong to; sDescription is the only way to add that
                    // context.
                    case "ORDER_RULE_DETAIL":
                        switch (sFieldName)
                        {
                            case "ATTRIBUTE_NAME":
                                sFieldCaption = "Rule Property";
                                break;
                            case "ATTRIBUTE_VALUE":
                                sFieldCaption = "Property value";
                                break;
                        }
                        break;
                        #endregion

                    #region "Order Procurement Status..."
                    // Status definitions for a project are captions only, so every value, the
                    // effort and ageing day counts included, is written as stored.
                    case "ORDER_LCS":
                        switch (sFieldName)
                        {
                            case "STATUS_CODE":
                                sFieldCaption = "Project Life cycle Status/Issue purpose Code";
                                break;
                            case "STATUS_DESC":
                                sFieldCaption = "Description";
                                break;
                            case "REV_SERIES_ID":
                                sFieldCaption = "Revision Series";
                                break;
                            case "ESTIMATED_EFFORT":
                                sFieldCaption = "Estimated Effort";
                                break;
                            case "TRANS_TYPE_CODE":
                                sFieldCaption = "Recommended Transmittal Type";
                                break;
                            case "AGING_DAYS":
                                sFieldCaption = "Ageing Days";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order Procurement Status Distribution..."
                    // Distribution list entries read, for example, "Distribution List User 'name'
                    // added." or "Distribution List Group 'code' removed.".
                    case "ORDER_LCS_DIST":
                        switch (sFieldName)
                        {
                            case "LOGIN_NAME":
                                sFieldCaption = "Distribution List User";
                                break;
                            case "GROUP_CODE":
                                sFieldCaption = "Distribution List Group";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order Transmittal Type..."
                    // Most ORDER_TRANS_TYPE cases are on/off settings with the empty-to-"0"
                    // default. TRANS_CATEGORY maps numeric categories, and the template ids and
                    // serial numbers are written as stored.
                    case "ORDER_TRANS_TYPE":
                        switch (sFieldName)
                        {
                            case "TRANS_TYPE_CODE":
                                sFieldCaption = "Project Transmittal/Submittal/Package Type";
                                break;
                            case "NUM_TEMPLATE_ID":
                                sFieldCaption = "Numbering Template";
                                break;
                            case "REV_REQ_EXT_AGENCY_DOCS":
                                bDisableEnable = true;
                                sFieldCaption = "Revision Required for external agency Documents";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "IS_CLIENT_DOC_NO_MANDATORY":
                                bDisableEnable = true;
                                sFieldCaption = "Client Document Number Mandatory on Transmittal Release";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "CONVERT_RPT_TO_PDF":
                                bDisableEnable = true;
                                sFieldCaption = "Attach Transmittal Report in PDF format";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            // START_SERIAL_NO and LAST_GENERATED_NO are written as stored, so a
                            // change reads "Last Generated Number changed from 'n' to 'm'."
                            case "START_SERIAL_NO":
                                sFieldCaption = "Starting Serial Number";
                                break;
                            case "LAST_GENERATED_NO":
                                sFieldCaption = "Last Generated Number";
                                break;
                            case "IS_LCS_MANDATORY":
                                bDisableEnable = true;
                                sFieldCaption = "Life cycle status/Issue purpose Mandatory";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch(sNewValue)
                                { case "0" : sNewValue = "Disabled" ;break;case "1" : sNewValue = "Enabled"  ;break; }
                                break;
                            case "OVERRIDE_DISTR_OPTION":
                                bDisableEnable = true;
                                sFieldCaption = "Override Distribution Option in Transmittal";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "REQ_MAIL_ATTACH_DISTR_USERS":
                                bDisableEnable = true;
                                sFieldCaption = "Send Attachments For Distribution Users as well";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "ROUTE_ON_RELEASE":
                                bDisableEnable = true;
                                sFieldCaption = "Send on Release";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "AGING_DAYS":
                                sFieldCaption = "Ageing days";
                                break;
                            case "FILTER_RESOURCES":
                                bDisableEnable = true;
                                sFieldCaption = "Filter Resources";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV":
                                bDisableEnable = true;
                                sFieldCaption = "Allow multiple transmittal for a Document Revision";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "SEND_MAILS_IN_BCC":
                                bDisableEnable = true;
                                sFieldCaption = "Send Mails to Recipients in BCC";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "REPORT_TEMPLATE_ID":
                                sFieldCaption = "Report template";
                                break;

                            // Both values default to "0" and then go through an integer
                            // conversion. Codes 1 General, 2 Release and 3 Final Release get
                            // labels; any other number, 0 included, becomes empty text. Old "" and
                            // new "2" give "Transmittal Category 'Release' added."; old "1" and
                            // new "9" give "Transmittal Category 'General' removed.". Non-numeric
                            // text throws and ends in the catch block.
                            case "TRANS_CATEGORY":
                                sFieldCaption = "Transmittal Category";
                                if (sOldValue == "")
                                    sOldValue = "0";
                                if (sNewValue == "")
                                    sNewValue = "0";

                                // Convert.ToInt32 also throws for numbers outside the Int32 range.
                                // Either exception records the error message instead of an audit
                                // sentence.
                                switch(Convert.ToInt32(sOldValue))
                                {
                                    case 1: sOldValue = "General"; break;
                                    case 2: sOldValue = "Release";break;
                                    case 3: sOldValue = "Final Release"; break;
                                    // Clearing unknown codes makes an unrecognised category count
                                    // as empty, so the sentence reads as an addition or a removal
                                    // rather than a change.
                                    default :sOldValue = ""; break;
                                }
                                switch (Convert.ToInt32(sNewValue))
                                {
                                    case 1: sNewValue = "General"; break;
                                    case 2: sNewValue = "Release"; break;
                                    case 3: sNewValue = "Final Release"; break;
                                    default: sNewValue = ""; break;
                                }
                                break;
                            case "ALLOW_DOC_WITH_TRANS_LCS":
                                bDisableEnable = true;
                                sFieldCaption = "Issue purpose of  documents and transmittal must be same";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "ALLOW_DOC_WITH_SAME_LCS":
                                bDisableEnable = true;
                                sFieldCaption = "Allow documents with same issue purpose only";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            // The OTP setting follows the same on/off pattern as the other
                            // transmittal type flags and reports only the new state.
                            case "ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK":
                                bDisableEnable = true;
                                sFieldCaption = "Enable OTP authentication in Transmittal distribution link";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;

                        }
                        break;
                    #endregion

                    #region "Order Approval Status..."
                        // The two flags in this table use the on/off pattern. The code,
                        // description, client code and percentage are captions only.
                        case "ORDER_APP_STATUS_CODE":
                            switch (sFieldName)
                            {
                                case "APP_STAT_CODE":
                                    sFieldCaption = "Project Approval Status Code";
                                    break;
                                case "DESCRIPTION":
                                    sFieldCaption = "Description";
                                    break;
                                case "CLIENT_CODE":
                                    sFieldCaption = "Client Approval Code";
                                    break;
                                case "PERCENTAGE_APPROVAL":
                                    sFieldCaption = "Percentage";
                                    break;
                                case "FIRST_ANTICIPATED":
                                    // FIRST_ANTICIPATED reads, for example, "First anticipated is
                                    // Enabled." for new "1".
                                    bDisableEnable = true;
                                    sFieldCaption = "First anticipated";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; } 
                                    break;
                                case "REVISION_REQUIRED":
                                    bDisableEnable = true;
                                    sFieldCaption = "Revision Required";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                    break;
                            }
                            break;
                    #endregion

                    #region "Order - Internal Status..."
                        case "ORDER_INT_STATUS_CODE":
                            switch (sFieldName)
                            {
                                // The caption is "Project " followed by the message-store text
                                // used for internal status fields elsewhere.
                                case "INT_STATUS_CODE":
                                    sFieldCaption = "Project " + CMsgManager.GetMessage(CEnumerator.Modules.DATAFIELDS_, 219);
                                    break;
                                case "INT_STATUS_DESC":
                                    sFieldCaption = "Description";
                                    break;
                                // REVISION_REQUIRED is an on/off setting in the status tables. The
                                // task flag REV_REQ instead maps both values to No/Yes and gives a
                                // change sentence.
                                case "REVISION_REQUIRED":
                                    bDisableEnable = true;
                                    sFieldCaption = "Revision Required";
                                    if (sNewValue == "")
                                        sNewValue = "0";
                                    switch (sNewValue)
                                    { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; } 
                                    break;
                            }
                            break;
                    #endregion

                    #region "Order - Meeting Broad..."
                    // In the meeting board table, IS_DEFAULT is on/off and NEXT_SERIAL_NO is
                    // written as stored.
                    case "ORDER_MOM_BOARD":
                        switch (sFieldName)
                        {
                            case "BOARD_CODE":
                                sFieldCaption = "Project Meeting Broard";
                                break;
                            case "INT_STATUS_DESC":
                                sFieldCaption = "Description";
                                break;
                            case "NEXT_SERIAL_NO":
                                sFieldCaption = "Next Serial Number";
                                break;
                            case "IS_DEFAULT":
                                bDisableEnable = true;
                                sFieldCaption = "Is Default";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; } 
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Type..."
                    // ORDER_TYPE through ORDER_CORRESPONDENCE each list one to three fields with
                    // fixed captions. Their sentences mostly record items added to or removed from
                    // a project, such as "Project Document 'number' removed."
                    case "ORDER_TYPE":
                        switch (sFieldName)
                        {
                            case "ORDER_TYPE_ID":
                                sFieldCaption = "Project Type";
                                break;
                            case "SITE_NAME":
                                sFieldCaption = "Site Name";
                                break;
                            case "ITEM_NAME":
                                sFieldCaption = "Item Name";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Reference..."
                    case "ORDER_REF":
                        switch (sFieldName)
                        {
                            case "ORDER_NO":
                                sFieldCaption = "Project Reference";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Template..."
                    case "ORDER_DOC_TEMPLATES":
                        switch (sFieldName)
                        {
                            case "TEMPLATE_NAME":
                                sFieldCaption = "Project Document Temaplate";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Document..."
                    case "ORDER_DOCUMENT":
                        switch (sFieldName)
                        {
                            case "DOC_NO":
                                sFieldCaption = "Project Document";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Correspondence..."
                    case "ORDER_CORRESPONDENCE":
                        switch (sFieldName)
                        {
                            case "DOC_NO":
                                sFieldCaption = "Project Correspondence";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - View Resource..."
                    case "ORDER_VIEW_RESOURCES":
                        switch (sFieldName)
                        {
                            case "LOGIN_NAME":
                                sFieldCaption = "Project View Resource(s)";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - File Options..."
                    // File matching positions, characters and counts are written as stored, so a
                    // change reads "From(Position) changed from 'a' to 'b'."
                    case "ORDER_FILE_OPTIONS":
                        switch (sFieldName)
                        {
                            case "FILE_MATCHING_DESC":
                                sFieldCaption = "File Matching Option";
                                break;
                            case "PROPERTY_CAPTION":
                                sFieldCaption = "File Matching Option Property";
                                break;
                            case "FROM_POSITION":
                                sFieldCaption = "From(Position)";
                                break;
                            case "FROM_CHARACTER":
                                sFieldCaption = "From(Character)";
                                break;
                            case "TO_POSITION":
                                sFieldCaption = "To(Position)";
                                break;
                            case "TO_CHARACTER":
                                sFieldCaption = "To(Character)";
                                break;
                            case "NO_OF_CHARACTER":
                                sFieldCaption = "No. of Characters";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Resources..."
                    // ORDER_RESOURCES mixes on/off rights (EDIT_WBS, ALLOW_TIMELOG, EDIT_PROJECT),
                    // which report only the new state, with plain fields such as calendar and cost
                    // per hour.
                    case "ORDER_RESOURCES":
                        switch (sFieldName)
                        {
                            case "LOGIN_NAME":
                                sFieldCaption = "Project Resource(s)";
                                break;
                            case "EDIT_WBS":
                                bDisableEnable = true;
                                sFieldCaption = "Edit WBS";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; } 
                                break;
                            case "ALLOW_TIMELOG":
                                bDisableEnable = true;
                                sFieldCaption = "Allow Time Logs";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; } 
                                break;
                            case "POSITION_CODE":
                                sFieldCaption = "Position Code";
                                break;
                            // If MAIL_FETCH_ON holds a date in one of the two exact forms, it was
                            // reformatted before the switch; any other text is written as stored.
                            case "MAIL_FETCH_ON":
                                sFieldCaption = "Mail fetched on";
                                break;
                            case "BUDGETED_DURATION":
                                sFieldCaption = "Budgeted Duration";
                                break;
                            case "EDIT_PROJECT":
                                bDisableEnable = true;
                                sFieldCaption = "Edit Project";
                                if (sNewValue == "")
                                    sNewValue = "0";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; } 
                                break;
                            case "CALENDAR_ID":
                                sFieldCaption = "Calendar";
                                break;
                            case "COST_PER_HOUR":
                                sFieldCaption = "Cost/Hour";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Role..."
                    case "ORDER_USER_ROLE":
                        switch (sFieldName)
                        {
                            case "GROUP_DESC":
                                sFieldCaption = "Role";
                                break;
                            case "BUDGETED_DURATION":
                                sFieldCaption = "Budgeted Duration";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - User Discipline..."
                    case "ORDER_USER_DISCIPLINE":
                        switch (sFieldName)
                        {
                            case "DISCIPLINE_CODE":
                                sFieldCaption = "Discipline Code";
                                break;
                        }
                        break;
                    #endregion

                     #region "Order - Timesheet Users..."
                    // The timesheet users and activity tables list one field each, so entries read
                    // "Project Resource 'name' added." or "Timesheet Activity 'text' removed.".
                    case "ORDER_TIMESHEET_USERS":
                        switch (sFieldName)
                        {
                            case "USER":
                                sFieldCaption = "Project Resource";
                                break;
                        }
                        break;
                    #endregion

                     #region "Order - Timesheet Activity..."
                    case "ORDER_TIMESHEET_ACTIVITY":
                        switch (sFieldName)
                        {
                            case "ACTIVITY_DESCRIPTION":
                                sFieldCaption = "Timesheet Activity";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order - Replicated Server..."
                    case "ORDER_REPLICATION_SERVER":
                        switch (sFieldName)
                        {
                            case "SERVER_NAME":
                                sFieldCaption = "Replication Server";
                                break;
                        }
                        break;
                    #endregion

                    #region "Transmittal Type Code Author Group..."
                    // The three GROUP_WISE tables all use the caption "User Group", and the table
                    // name is not part of the sentence. "User Group 'code' added." therefore reads
                    // the same for a transmittal type, a submittal type or a status; only
                    // sDescription can tell them apart.
                    case "GROUP_WISE_TRANS_TYPE_CODE":
                        switch (sFieldName)
                        {
                            case "GROUP_CODE":
                                sFieldCaption = "User Group";
                                break;
                        }
                        break;
                    #endregion
                        
                    #region "Submittal Type Code Author Group..."
                    case "GROUP_WISE_SUBMITTAL_TYPE_CODE":
                        switch (sFieldName)
                        {
                            case "GROUP_CODE":
                                sFieldCaption = "User Group";
                                break;
                        }
                        break;
                    #endregion

                    #region "Procurement Status Author Group..."
                    case "GROUP_WISE_LCS":
                        switch (sFieldName)
                        {
                            case "GROUP_CODE":
                                sFieldCaption = "User Group";
                                break;
                        }
                        break;
                    #endregion


                    #region "Doc Num Template..."
                    case "DOC_NUM_TEMPLATE":
                        switch (sFieldName)
                        {
                            case "DOC_NUM_TEMPLATE_ID":
                                sFieldCaption = "Document numbering template";
                                break;
                        }
                        break;
                    #endregion


                    #region "Ageing days priority..."
                    // GENO_KEY is captioned "Ageing days priority" here, and the three day counts
                    // are written as stored.
                    case "ORDER_GENO_AGEING_DAYS":
                        switch (sFieldName)
                        {
                            case "GENO_KEY":
                                sFieldCaption = "Ageing days priority";
                                break;
                            case "AGEING_DAYS_LOW":
                                sFieldCaption = "Ageing days low";
                                break;
                            case "AGEING_DAYS_MEDIUM":
                                sFieldCaption = "Ageing days medium";
                                break;
                            case "AGEING_DAYS_HIGH":
                                sFieldCaption = "Ageing days high";
                                break;
                        }
                        break;
                    #endregion

                    #region "Genealogy..."
                    // The genealogy key and workflow team id are written as stored ids.
                    case "ORDER_GENEALOGY":
                        switch (sFieldName)
                        {
                            case "GENO_KEY":
                                sFieldCaption = "Genealogy";
                                break;
                            case "WF_TEAM_ID":
                                sFieldCaption = "Worflow team";
                                break;
                        }
                        break;
                    #endregion

                    #region "Order Group..."
                    // Role, currency, cost and overtime rate are written as received, with no
                    // currency formatting added.
                    case "ORDER_GROUP":
                        switch (sFieldName)
                        {
                            case "GROUP_ID":
                                sFieldCaption = "Role";
                                break;
                            case "CURRENCY_ID":
                                sFieldCaption = "Currency";
                                break;
                            case "COST":
                                sFieldCaption = "Cost";
                                break;
                            case "OVERTIME_RATE":
                                sFieldCaption = "Overtime Rate";
                                break;
                        }
                        break;
                    #endregion


                    #region "User Master..."
                    // USER_MSTR has no default, so an unlisted user field keeps the empty caption.
                    // Three password fields are hidden, and IS_VIP_USER and IS_USER_DISABLED map
                    // both values. All other fields are written as received after the date step.
                    case "USER_MSTR":
                            switch (sFieldName)
                            {
                                case "USER_NAME":
                                    sFieldCaption = "User Name";
                                    break;
                                // Hidden field: the sentence reads "Password has been reset." when
                                // both values are non-empty, and the password text never reaches
                                // it.
                                case "PASSWORD":
                                    bHidden = true;
                                    sFieldCaption = "Password";
                                    break;
                                case "STAMP_PASSWORD":
                                    bHidden = true;
                                    sFieldCaption = "Stamp Password";
                                    break;
                                case "SIGN_FILE_NAME":
                                    sFieldCaption = "Signature file";
                                    break;
                                case "IMAGE_FILE_NAME":
                                    sFieldCaption = "Image file";
                                    break;
                                // The validity dates were reformatted before the switch if they
                                // matched one of the exact forms, so the sentence shows
                                // FormatDate's text, not the stored form.
                                case "VALID_FROM":
                                    sFieldCaption = "Valid From";
                                    break;
                                case "VALID_TO":
                                    sFieldCaption = "Valid To";
                                    break;
                                case "WITH_VALID_FROM":
                                    sFieldCaption = "With Effect From";
                                    break;
                                case "COST_PER_HR":
                                    sFieldCaption = "Cost Per Hour";
                                    break;
                                case "STAFF_CODE":
                                    sFieldCaption = "Staff Code";
                                    break;
                                case "DESIGNATION":
                                    sFieldCaption = "Designation";
                                    break;
                                case "ORIGIN":
                                    sFieldCaption = "Origin";
                                    break;
                                case "DISCIPLINE_CODE":
                                    sFieldCaption = "Disciple";
                                    break;
                                case "ADDRESS1":
                                    sFieldCaption = "Address1";
                                    break;
                                case "ADDRESS2":
                                    sFieldCaption = "Address2";
                                    break;
                                case "ADDRESS3":
                                    sFieldCaption = "Address3";
                                    break;
                                case "ADDRESS4":
                                    sFieldCaption = "Address4";
                                    break;
                                case "CITY":
                                    sFieldCaption = "City";
                                    break;
                                case "PIN":
                                    sFieldCaption = "PIN";
                                    break;
                                case "NATIONALITY":
                                    sFieldCaption = "Nationality";
                                    break;
                                case "PHONE":
                                    sFieldCaption = "PHONE";
                                    break;
                                case "MOBILE":
                                    sFieldCaption = "MOBILE";
                                    break;
                                case "FAX":
                                    sFieldCaption = "FAX";
                                    break;
                                case "SHORT_NAME":
                                    sFieldCaption = "Short Name";
                                    break;
                                case "EXTERNAL_EMAIL_ID":
                                    sFieldCaption = "External Email ID";
                                    break;
                                // The external mail password is the fourth hidden field, alongside
                                // MAIL_PASSWORD, PASSWORD and STAMP_PASSWORD.
                                case "EXTERNAL_EMAIL_PASSWORD":
                                    bHidden = true;
                                    sFieldCaption = "External Email Password";
                                    break;
                                // The caption "User" is paired with descriptive labels. Old "0"
                                // and new "1" give "User changed from 'Non VIP User' to 'VIP
                                // User'."
                                case "IS_VIP_USER":
                                    sFieldCaption = "User";
                                    switch (sOldValue)
                                    { case "0": sOldValue = "Non VIP User"; break; case "1": sOldValue = "VIP User"; break; }
                                    switch (sNewValue)
                                    { case "0": sNewValue = "Non VIP User"; break; case "1": sNewValue = "VIP User"; break; }
                                    break;
                                // In this flag, 1 means Disabled User and 0 Active User. Old "0"
                                // and new "1" give "User changed from 'Active User' to 'Disabled
                                // User'."
                                case "IS_USER_DISABLED":
                                    sFieldCaption = "User";
                                    switch (sOldValue)
                                    { case "0": sOldValue = "Active User"; break; case "1": sOldValue = "Disabled User"; break; }
                                    switch (sNewValue)
                                    { case "0": sNewValue = "Active User"; break; case "1": sNewValue = "Disabled User"; break; } 
                                    break;
                            }
                            break;
                    #endregion

                    #region "User Group..."
                    // These user group flags set bDisableEnable and map only 0 and 1. Unlike the
                    // order settings, they do not turn an empty new value into "0" first, so any
                    // other new value, empty included, is used as is.
                    case "USER_GROUP_MSTR":
                        switch (sFieldName)
                        {
                            case "IS_PM":
                                bDisableEnable = true;
                                sFieldCaption = "Project Managers Group";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "IS_VEND":
                                bDisableEnable = true;
                                sFieldCaption = "Vendors Group";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "IS_CUST":
                                bDisableEnable = true;
                                sFieldCaption = "Customers Group";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "IS_OU":
                                bDisableEnable = true;
                                sFieldCaption = "Other Units Group";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;
                            case "ENABLE_SELF_REGISTRATION":
                                bDisableEnable = true;
                                sFieldCaption = "User group for new self registering vendors";
                                switch (sNewValue)
                                { case "0": sNewValue = "Disabled"; break; case "1": sNewValue = "Enabled"; break; }
                                break;

                            // An unlisted user group field uses its own field name as caption.
                            default:
                                sFieldCaption = sFieldName;
                                break;
                        }
                        break;
                    #endregion
                        // The "Master" table has no field cases, so the field name is the caption
                        // for every field. Table "Master", field "Region", old "A" and new "B"
                        // give "Region changed from 'A' to 'B'."
                        case "Master":
                            sFieldCaption = sFieldName;
                            break;
                    // Any other table, or a null table name, uses the field name as caption, so a
                    // table not listed here still produces a sentence.
                    default:
                        sFieldCaption = sFieldName;
                        break;
                }

                    // The sentence form is chosen first by bHidden, then by bDisableEnable, then
                    // by which of the two converted values is empty. Every sentence built below
                    // ends with a period, and the description step relies on that.
                    if (sMsg == "")
                    {
                        if (bHidden == true)
                        {
                            // Hidden fields: both values present means an existing value was
                            // replaced, only old means it was removed, and only new means it was
                            // first set. Both empty leaves sMsg empty, so nothing is recorded.
                            if (sOldValue.Length > 0 && sNewValue.Length > 0)
                            {
                                sMsg = sFieldCaption + " has been reset" + ".";
                            }
                            else if (sOldValue.Length > 0)
                            {
                                sMsg = sFieldCaption + " has been cleared" + ".";
                            }
                            else if (sNewValue.Length > 0)
                            {
                                sMsg = sFieldCaption + " has been set" + ".";
                            }
                        }
                        else if (bDisableEnable == true)
                            {
                                // Only the new state is reported and the old value is ignored.
                                // Caption "Edit WBS" with new "Enabled" gives "Edit WBS is
                                // Enabled.". This branch builds a sentence whatever the new value
                                // holds.
                                sMsg = sFieldCaption + " is " + sNewValue + ".";
                            }
                        else
                            {
                                // With both values present the sentence is "Caption changed from
                                // 'old' to 'new'." The values are not compared, so old "5" and new
                                // "5" still give "... changed from '5' to '5'."
                                if (sOldValue.Length > 0  && sNewValue.Length > 0)
                                {
                                    sMsg = sFieldCaption + " changed from '" + sOldValue + "' to '"  + sNewValue +"'" + ".";
                                }
                                else if (sOldValue.Length > 0)
                                {
                                    // With only the old value, the value counts as removed, for
                                    // example "Remarks 'draft' removed.".
                                    sMsg = sFieldCaption + " '" + sOldValue + "' removed" + ".";
                                }
                                else if (sNewValue.Length > 0 && sFieldCaption.Length == 0)
                                {
                                    // An empty caption with a new value gives just the value, as
                                    // in "X added." for RELATED_ITEMS OBJECT. This test has to
                                    // come before the general add case below, which would
                                    // otherwise put the empty caption in front.
                                    sMsg = sNewValue + " added" + ".";
                                }
                                else if (sNewValue.Length > 0)
                                {
                                    // A new value with a caption gives "Caption 'new' added.".
                                    // When both values are empty, no branch matches and sMsg stays
                                    // empty.
                                    sMsg = sFieldCaption + " '" + sNewValue + "' added" + ".";
                                }
                               
                            }
                                                
                    }
                    // The description is added only when a sentence exists. "Remarks changed from
                    // 'a' to 'b'." with description "on task T" becomes "Remarks changed from 'a'
                    // to 'b' on task T.". A null sDescription is not checked and throws here,
                    // which ends in the catch block.
                    if (sDescription.Length > 0 && sMsg.Length > 0)
                    {
                        // Remove(Length - 1, 1) drops the last character, which is always the
                        // period added by the branches above.
                        sMsg = sMsg.Remove(sMsg.Length - 1, 1);
                        sMsg = sMsg + " " + sDescription + ".";
                    }

                    // An empty sMsg means there is nothing to report, such as both values empty
                    // for a hidden or normal field. Nothing is then added to the audit list, even
                    // when a description was given.
                    if (sMsg.Length > 0)
                    {
                        // The finished sentence is appended to the baton's AuditChange list, the
                        // only place this method writes it.
                        moBaton.AuditChange.Add(sMsg);
                    }
            }
            catch (Exception objException)
                {
                // Any exception in the try block lands here, for example a FormatException from
                // Convert.ToInt32 on non-numeric text in ORDER_RULE_SET or TRANS_CATEGORY. The
                // exception is not rethrown. Its message becomes the parameter of the error
                // message, and no audit sentence is added for this call.
                loMsgParam = new List<string>();
                loMsgParam.Add(objException.Message);
                // The failure is reported through moBaton.Messages with the UTILITIES module's
                // ERROR message, so it shows up in Messages and not in AuditChange.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, CEnumerator.Msg.ERROR, loMsgParam));
            }
            finally
                {
                    // Closes the Start diagnosis that was opened at the start, on both the
                    // success path and the failure path.
                    objWDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                    objWDiagnostics = null;
                    loMsgParam = null;
                }
            }
            #endregion
        #endregion
    }
}
