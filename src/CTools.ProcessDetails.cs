/*
 * Utility members of the CTools partial class: a formatted server or client-zone clock string,
 * per-process filtering of bulk input DataSets, small generic array and list builders, object and
 * module description lookups, and the standard process-details records. Most methods pair a
 * CDiagnostics Start call with a Finish call in a finally block, so Finish runs even when the
 * method returns from inside the try or throws. The process-details flow has two shapes.
 * CreateTableProcessDetails builds the table that the public FillProcessDetails merges rows into,
 * while the private FillProcessDetails merges into a list of ProcessDetail objects. Both fill
 * paths call GetObjectDescription when no object description is given, and both record their own
 * failures as messages on moBaton rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Linq;

using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace Wrench_Utilities
{
    public partial class CTools
    {
        #region Functions

        /// <summary>
        /// Get the current Date.
        /// </summary>
        /// <param name="TimeAccuracy">The Time Accuracy</param>
        /// <param name="bConvertTimeZoneToClient">Convert to the Client/User Time Zone (True) or Leave as Server</param>
        /// <param name="customDateFormat">The Custom date Format</param>
        /// <returns>The Current Date and Time on the Server. Based on the Accuracy</returns>
        public string GetDate(CEnumerator.TimeAccuracy TimeAccuracy = CEnumerator.TimeAccuracy.SEC, bool bConvertTimeZoneToClient = false, CEnumerator.Utilities.CustomDateFormat customDateFormat = CEnumerator.Utilities.CustomDateFormat.None)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A custom format takes priority over both other parameters: for DateTime or
                // MinYearWithTime, TimeAccuracy and bConvertTimeZoneToClient are ignored. The
                // current time reaches FormatDate as a string in the default DateTime.ToString
                // form of the thread's current culture.
                if (customDateFormat == CEnumerator.Utilities.CustomDateFormat.DateTime)
                {
                    return FormatDate(DateTime.Now.ToString(), CEnumerator.Utilities.CustomDateFormat.DateTime);
                }
                else if (customDateFormat == CEnumerator.Utilities.CustomDateFormat.MinYearWithTime)
                {
                    return FormatDate(DateTime.Now.ToString(), CEnumerator.Utilities.CustomDateFormat.MinYearWithTime);
                }
                else if (bConvertTimeZoneToClient)
                { 
                    // The local server time is first written in a fixed en-US year/month/day
                    // pattern at the requested accuracy. CSQLManager.ConvertTimeZone then moves it
                    // from the server's local zone to the client zone held on the baton. Any
                    // accuracy other than DATE, MIN or SEC falls through to the millisecond
                    // pattern.
                    if (TimeAccuracy == CEnumerator.TimeAccuracy.DATE)
                        return CSQLManager.ConvertTimeZone(DateTime.Now.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), TimeZoneInfo.Local, moBaton.clientTimeZone);
                    else if (TimeAccuracy == CEnumerator.TimeAccuracy.MIN)
                        return CSQLManager.ConvertTimeZone(DateTime.Now.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), TimeZoneInfo.Local, moBaton.clientTimeZone);
                    else if (TimeAccuracy == CEnumerator.TimeAccuracy.SEC)
                        return CSQLManager.ConvertTimeZone(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), TimeZoneInfo.Local, moBaton.clientTimeZone);
                    else
                        return CSQLManager.ConvertTimeZone(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), TimeZoneInfo.Local, moBaton.clientTimeZone);
                }
                else
                {
                    // Without conversion the server's local time is returned directly. SEC writes
                    // year/month/day followed by a 24-hour time such as 14:07:09, MIN drops the
                    // seconds, and DATE keeps only the day part. The en-US culture keeps the slash
                    // separator whatever the server's regional settings are.
                    if (TimeAccuracy == CEnumerator.TimeAccuracy.DATE)
                        return DateTime.Now.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    else if (TimeAccuracy == CEnumerator.TimeAccuracy.MIN)
                        return DateTime.Now.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    else if (TimeAccuracy == CEnumerator.TimeAccuracy.SEC)
                        return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    else
                        return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                }
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDia = null;
            }
        }

        /// <summary>
        /// Populates the Input dataset for a particular Process (the Dataset will have just one record)
        /// </summary>
        /// <param name="iProcessId">The Process Id used to return the full dataset </param>
        /// <param name="oDsInputData">The Input Dataset</param>
        /// <param name="bSetBatonProcessID"><b>true</b> Sets the Process Id to the Baton (Default = true)</param>
        /// <returns>This method returns a Input Dataset for a particular Process (the Dataset will have just one record)</returns>
        public DataSet GetSingleProcessInputDataSet(long iProcessId, DataSet oDsInputData, bool bSetBatonProcessID = true)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            // Every path that does not throw assigns this, so the method never returns null.
            DataSet oDsFinal = null;
            DataRow[] oDRows;
            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The guard checks only that the first table has rows, so later tables may be
                // empty. A negative process id, a null or table-less DataSet, or an empty first
                // table throws the WorkFlow module's message 2 as a NucleusException.
                if (oDsInputData != null && oDsInputData.Tables.Count > 0 && oDsInputData.Tables[0].Rows.Count > 0 && iProcessId >= 0)
                {
                    // Clone copies the schema of every table but no rows. Table index i in the
                    // result therefore matches table index i in the input, and tables without a
                    // PROCESS_ID column come back empty.
                    oDsFinal = oDsInputData.Clone();
                    for (int i = 0; i < oDsInputData.Tables.Count; i++)
                    {
                        if (oDsInputData.Tables[i].Columns.Contains("PROCESS_ID"))
                        {
                            // The id is compared as a quoted literal, so for process 7 the filter
                            // reads PROCESS_ID = '7'. Every matching row is copied, not just the
                            // first, so a table holding several rows for the same process yields
                            // all of them.
                            oDRows = oDsInputData.Tables[i].Select("PROCESS_ID = '" + iProcessId + "'");

                            if (oDRows != null && oDRows.Length > 0)
                            {
                                for (int j = 0; j < oDRows.Length; j++)
                                {
                                    // ImportRow copies the row's values and row state into the
                                    // result table without removing the row from the input.
                                    oDsFinal.Tables[i].ImportRow(oDRows[j]);
                                }
                            }
                        }
                    }

                    // Marks every imported row Unchanged, so change tracking on the result starts
                    // from this filtered snapshot.
                    oDsFinal.AcceptChanges();

                    if (bSetBatonProcessID)
                    {
                        // The process id is narrowed from long to int when it is stored on the
                        // baton's message container.
                        moBaton.Messages.ProcessId = (int)iProcessId;
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlow, 2));
                }
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDRows = null;
                oDia = null;
            }

            return oDsFinal;
        }

        /// <summary>
        /// Builds a typed array from any enumerable held in a dynamic, dropping null elements. The
        /// sequence is walked twice: first to count the non-null items, then to fill an array of
        /// exactly that size. The source must therefore yield the same items on both passes. For
        /// items {a, null, b} the count is 2 and the result is [a, b]. A null source returns null
        /// rather than an empty array, and for a non-nullable value type T no element counts as
        /// null.
        /// </summary>
        public T[] CreateGenericArray<T>(ref dynamic oObject)
        {
            int iCount = 0;
            T[] oResult = null;
            try
            {
                if (oObject != null)
                {
                    foreach (var oVal in oObject)
                    {
                        T oValue = (T)oVal;
                        if (oValue != null)
                        {
                            iCount++;
                        }
                    }

                    // If an item cannot be cast to T, the exception reaches the caller.
                    oResult = new T[iCount];

                    // The counter is reset so it now serves as the write position into the array.
                    iCount = 0;
                    foreach (var oVal in oObject)
                    {
                        T oValue = (T)oVal;
                        if (oValue != null)
                        {
                            oResult[iCount] = oValue;
                            iCount++;
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            return oResult;
        }

        /// <summary>
        /// Appends the non-null items of oType to oCollection in order, creating the list when
        /// oCollection is null, and returns it. Duplicates are appended again rather than merged.
        /// Any exception is swallowed, so the caller gets the list in whatever state it had
        /// reached.
        /// </summary>
        public List<T> CreateGenericCollectionObject<T>(List<T> oCollection, T[] oType)
        {
            try
            {
                if (oCollection == null) oCollection = new List<T>();
                if (oType != null && oType.Length > 0)
                {
                    foreach (var oT in oType) if (oT != null) oCollection.Add(oT);
                }
            }
            catch (Exception)
            {

            }
            return oCollection;
        }

        /// <summary>
        /// Populates the Input Dataset for a Particular Process
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="iProcessId">The Process Id</param>
        /// <param name="oBulkProcessData">The input datacontract</param>
        /// <param name="bSetBatonProcessId">True/False (True) - Sets the Process Id to the Baton</param>
        /// <returns>This method returns a Input Dataset for a particular Process (the Dataset will have just one record)</returns>
        public T GetSingleProcessInputData<T>(long iProcessId, T oBulkProcessData, bool bSetBatonProcessId = true)
        {
            // T needs a public parameterless constructor. When T is not DataSet, this fresh
            // default instance is returned unchanged and oBulkProcessData is never read.
            var oReturnObj = Activator.CreateInstance<T>();
            DataSet oDsInput = new DataSet();
            DataSet oDsSelect = new DataSet();

            try
            {
                if (typeof(T) == typeof(DataSet))
                {
                    // Convert.ChangeType to the object's own type returns it unconverted, so
                    // oDsSelect refers to the caller's DataSet. The filtered copy comes from
                    // GetSingleProcessInputDataSet, which only reads from its input.
                    oDsSelect = (DataSet)Convert.ChangeType(oBulkProcessData, typeof(DataSet));

                    // Failures from the single-process filter, including the WorkFlow exception
                    // for empty input, reach the caller.
                    oDsInput = GetSingleProcessInputDataSet(iProcessId, oDsSelect, bSetBatonProcessId);

                    oReturnObj = (T)Convert.ChangeType(oDsInput, typeof(T));

                }
            }
            catch (Exception)
            {
                throw;
            }

            return oReturnObj;
        }

        /// <summary>
        /// Gets the Object Description
        /// </summary>
        /// <param name="eObject">The Object</param>
        /// <param name="bFromMail">True when the call comes from mail</param>
        /// <returns>Object Description</returns>
        public string GetObjectDescription(CEnumerator.Objects eObject, bool bFromMail = false)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            string sObjectTypeDesc = string.Empty;
            List<string> lstParams = null;
            string sSQL = string.Empty;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            DataSet ods = new DataSet();

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The SQL template takes two values: the object enum's name and the description
                // column to read. That column is the default one for mail and the
                // language-specific one otherwise.
                lstParams = new List<string>();
                lstParams.Add(eObject.ToString()); // Add the object to the SQL statement
                if(bFromMail)
                {
                    lstParams.Add(CEnumerator.CrossModule.OBJECT_TYPE_DESC.ToString()); // if the call comes from mail then always picks the default column
                }
                else
                {
                    lstParams.Add(GetLanguageSpecificField(CEnumerator.CrossModule.OBJECT_TYPE_DESC.ToString())); // For multilanguage support, this statement returns a language specific column
                }
                // Template 295 of the GetObjectDetail module is filled with those values and run.
                // Only the first returned row is read, from the column named OBJECT_TYPE_DESC.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.GetObjectDetail, 295, lstParams);
                ods = oDBMgr.GetData(sSQL);
                // No rows leaves the description as the empty string. Database errors are not
                // caught here and reach the caller after the Finish diagnostic runs.
                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                {
                    sObjectTypeDesc = ods.Tables[0].Rows[0][CEnumerator.CrossModule.OBJECT_TYPE_DESC.ToString()].ToString();
                }
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDia = null;
            }

            return sObjectTypeDesc;
        }

        /// <summary>
        /// Gets the Module Description
        /// </summary>
        /// <param name="eModule">The particular Module</param>
        /// <returns>Module Description</returns>
        public string GetModuleDescription(CEnumerator.Modules eModule)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            string sModDesc = string.Empty;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A fixed mapping from module to display name; any module not listed here returns
                // the empty string.
                switch (eModule)
                {
                    case CEnumerator.Modules.Project: sModDesc = "Project Management"; break;
                    case CEnumerator.Modules.Enquiry: sModDesc = "Enquiry Management"; break;
                    case CEnumerator.Modules.Plan: sModDesc = "Work Break Down Structure"; break;
                    case CEnumerator.Modules.Dtr: sModDesc = "Document Transmittal"; break;
                    case CEnumerator.Modules.Mom: sModDesc = "Minutes of Meeting"; break;
                    case CEnumerator.Modules.Cne: sModDesc = "Change Management"; break;
                    case CEnumerator.Modules.PersonalFolder: sModDesc = "Personal Folder"; break;
                    case CEnumerator.Modules.WorkFlow: sModDesc = "WorkFlow"; break;
                    case CEnumerator.Modules.TimeSheet: sModDesc = "TimeSheet"; break;
                    case CEnumerator.Modules.Report: sModDesc = "Report"; break;
                    case CEnumerator.Modules.Masters: sModDesc = "Masters"; break;
                    case CEnumerator.Modules.Post: sModDesc = "Post"; break;
                    case CEnumerator.Modules.CBS: sModDesc = "Certification Breakdown Structure"; break;
                    case CEnumerator.Modules.Dashboard: sModDesc = "Dashboard"; break;
                    case CEnumerator.Modules.PrjStructure: sModDesc = "Product Structure"; break;
                    case CEnumerator.Modules.Documents: sModDesc = "Document"; break;
                    case CEnumerator.Modules.Parts: sModDesc = "Part"; break;
                    case CEnumerator.Modules.Manufacture: sModDesc = "Factory Order"; break;
                }
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDia = null;
            }

            return sModDesc;
        }

        /// <summary>
        /// Creating a Table with standard Process Details
        /// </summary>
        /// <returns>DataTable with Standard Process Details Columns</returns>
        public DataTable CreateTableProcessDetails()
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            DataTable oDT = new DataTable();

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The table has nine columns: three strings (PROCESS_DESC, OBJECT_DESC,
                // NUCLEUS_ERRORS_WARNINGS) and six Int32 columns. The DataTable overload of
                // FillProcessDetails reads and writes these names directly, so renaming a column
                // requires changing both methods.
                oDT.TableName = "PROCESS_DETAILS";
                AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "PROCESS_DESC", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "OBJECT_DESC", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "PROCESS_STATUS", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "ERROR_CODE", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "NUCLEUS_ERRORS_WARNINGS", CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                AddInputDataColumn(ref oDT, "ERROR_TYPE", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);

                // The five-column key is the same combination the DataTable FillProcessDetails
                // filters on, so each process, object and error code has at most one row. Key
                // columns are unique as a set and cannot hold DBNull, and adding a row with a
                // duplicate key directly through Rows.Add throws a ConstraintException.
                oDT.PrimaryKey = new DataColumn[5] { oDT.Columns["PROCESS_ID"], oDT.Columns["OBJECT_TYPE"], oDT.Columns["OBJECT_ID"], oDT.Columns["OBJECT_DESC"], oDT.Columns["ERROR_CODE"] };
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDia = null;
            }
            return oDT;
        }

        /// <summary>
        /// Filling the Standard Process Details List
        /// </summary>
        /// <param name="oMainProcessDetail">The Main Standard Process Details List</param>
        /// <param name="iProcessId">The Process Id</param>
        /// <param name="iProcessStatus">The Process Status</param>
        /// <param name="sProcessDesc">The Process Description</param>
        /// <param name="eObjectType">The Object Type</param>
        /// <param name="iObjectId">The Object Id</param>
        /// <param name="sObjectDesc">The Object Description</param>
        /// <param name="sErrorMsg">Error Message, if any</param>
        /// <param name="iErrorCode">Error Code, if any</param>
        /// <param name="eErrorType">Error/Warning Type, if Error or Warning is generated</param>
        /// <param name="oSubObject">The Sub Object if any</param>
        /// <returns>Filled in Process Details List(Standard)</returns>
        private List<ProcessDetail> FillProcessDetails(List<ProcessDetail> oMainProcessDetail, int iProcessId, int iProcessStatus, string sProcessDesc, CEnumerator.Objects eObjectType, int iObjectId, string sObjectDesc, string sErrorMsg, int iErrorCode, CEnumerator.ErrorType eErrorType, List<Wrench_DataContract.Utilities.SubObject> oSubObject = null)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            ProcessDetail oProcess = new ProcessDetail();
            ErrorDetail oError = new ErrorDetail();
            List<string> lstParams = null;
            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null list is replaced by a new one, which is what the caller gets back.
                if (oMainProcessDetail == null) oMainProcessDetail = new List<ProcessDetail>();
                if (oMainProcessDetail != null)
                {
                    // An empty description is looked up before matching, so an entry stored with a
                    // looked-up description is found again by a later call that passes an empty
                    // one. A null sObjectDesc throws here and ends in the catch below.
                    if (sObjectDesc.Length == 0) sObjectDesc = GetObjectDescription(eObjectType);
                    // Entries are merged on process id, object type, object id and object
                    // description. The error code is not part of the key, so several errors for
                    // one object collect under one entry.
                    var oExistingProcess = oMainProcessDetail.Where(x => x.ProcessId == iProcessId && x.ObjectType == (int)eObjectType && x.ObjectId == iObjectId && x.ObjectDesc == sObjectDesc).FirstOrDefault();
                    if (oExistingProcess != null)
                    {
                        // A status of -1 leaves the existing status in place; any other value
                        // replaces it, whether higher or lower.
                        if (iProcessStatus != -1) oExistingProcess.ProcessStatus = iProcessStatus;
                        if ((int)eErrorType != -1)
                        {
                            oError = new ErrorDetail();
                            oError.ErrorType = (int)eErrorType;
                            oError.ErrorCode = iErrorCode;
                            oError.ErrorMsg = sErrorMsg;
                        }

                        // An error entry is added only when eErrorType is not -1.
                        if ((int)eErrorType != -1) oExistingProcess.ErrorDetails.Add(oError);
                        // Sub-objects are appended without checking for ones already present.
                        if (oSubObject != null && oSubObject.Count > 0)
                        {
                            oExistingProcess.SubObjects.AddRange(oSubObject);
                        }
                    }
                    else
                    {
                        oProcess = new ProcessDetail();
                        oProcess.ProcessId = iProcessId;
                        // The description goes through SplitCamelCaseString only when a new entry
                        // is created; later merges keep the first description. A new entry stores
                        // iProcessStatus as given, including -1.
                        oProcess.ProcessDesc = SplitCamelCaseString(sProcessDesc);
                        oProcess.ProcessStatus = iProcessStatus;
                        oProcess.ObjectType = (int)eObjectType;
                        oProcess.ObjectId = iObjectId;
                        // If the lookup at the start already ran and came back empty, it runs
                        // again here.
                        oProcess.ObjectDesc = sObjectDesc.Length > 0 ? sObjectDesc : GetObjectDescription(eObjectType);
                        if ((int)eErrorType != -1)
                        {
                            oError = new ErrorDetail();
                            oError.ErrorType = (int)eErrorType;
                            oError.ErrorCode = iErrorCode;
                            oError.ErrorMsg = sErrorMsg;
                            oProcess.ErrorDetails.Add(oError);
                        }

                        if (oSubObject != null && oSubObject.Count > 0)
                        {
                            oProcess.SubObjects.AddRange(oSubObject);
                        }

                        oMainProcessDetail.Add(oProcess);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are not rethrown. The exception message becomes the parameter of
                // GetObjectDetail message 1 on the baton, and the list is returned as far as it
                // was filled.
                lstParams = new List<string>();
                lstParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GetObjectDetail, 1, lstParams));
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDia = null; lstParams = null; oProcess = null; oError = null;
            }
            return oMainProcessDetail;
        }

        /// <summary>
        /// Filling the Standard Process Details DataTable
        /// </summary>
        /// <param name="oDtErrorsWarnings">The Main Standard Process Details DataTable (compiled by CreateTableProcessDetails method)</param>
        /// <param name="iProcessId">The Process Id</param>
        /// <param name="sProcessDesc">The Process Description</param>
        /// <param name="eObjectType">The Object Type</param>
        /// <param name="iObjectId">The Object Id</param>
        /// <param name="sObjectDesc">The Object Description</param>
        /// <param name="eProcessStatus">The Process Status</param>
        /// <param name="sErrorsWarnings">Error or Warning Message, if any</param>
        /// <param name="iErrorCode">Error Code, if any</param>
        /// <param name="eErrorType">Error/Warning Type, if Error or Warning is generated</param>
        /// <returns>Filled in Process Details DataTable(Standard)</returns>
        public CEnumerator.ReturnCode FillProcessDetails(DataTable oDtErrorsWarnings, int iProcessId, string sProcessDesc, CEnumerator.Objects eObjectType, int iObjectId, string sObjectDesc, CEnumerator.ReturnCode eProcessStatus, string sErrorsWarnings, int iErrorCode = -1, CEnumerator.ErrorType eErrorType = CEnumerator.ErrorType.Error)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            // This starts as Failed, so the null-table return and every exception path report
            // failure. Only a completed merge sets Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CEnumerator.ReturnCode eTempProcessStatus = CEnumerator.ReturnCode.Success;
            DataRow[] oDrRows;
            DataRow oDrNewRow;
            List<string> lstParams = null;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null table adds no message to the baton; the finally block still runs.
                if (oDtErrorsWarnings == null)
                {
                    return eReturnCode;
                }

                if (sObjectDesc.Length == 0) sObjectDesc = GetObjectDescription(eObjectType);
                // The filter matches the five primary-key columns of CreateTableProcessDetails.
                // For process 3, object id 10 and the default error code -1 it reads PROCESS_ID=3
                // AND OBJECT_TYPE =<type> AND OBJECT_ID=10 AND OBJECT_DESC ='<desc>' AND
                // ERROR_CODE=-1. The description passes through CompileSQL before it is placed
                // between the quotes.
                oDrRows = oDtErrorsWarnings.Select("PROCESS_ID=" + iProcessId + " AND OBJECT_TYPE =" + (int)eObjectType + " AND OBJECT_ID=" + iObjectId + " AND OBJECT_DESC ='" + CompileSQL(sObjectDesc) + "' AND ERROR_CODE=" + iErrorCode);
                if (oDrRows.Length > 0)
                {
                    // On a match, the stored status and the new one are compared by their
                    // ReturnCode values and the higher one is kept. An existing 2 with a new 1
                    // stays 2; an existing 1 with a new 2 becomes 2.
                    eTempProcessStatus = (CEnumerator.ReturnCode)oDrRows[0]["PROCESS_STATUS"];
                    if (eTempProcessStatus > eProcessStatus)
                    {
                        eProcessStatus = eTempProcessStatus;
                    }

                    oDrRows[0]["PROCESS_STATUS"] = (int)eProcessStatus;
                    // Messages for the same key accumulate, joined by a single space. The row's
                    // ERROR_TYPE and PROCESS_DESC keep the values from when the row was first
                    // added.
                    oDrRows[0]["NUCLEUS_ERRORS_WARNINGS"] = oDrRows[0]["NUCLEUS_ERRORS_WARNINGS"] + " " + sErrorsWarnings;
                }
                else
                {
                    oDrNewRow = oDtErrorsWarnings.NewRow();
                    oDrNewRow["PROCESS_ID"] = iProcessId;
                    // Only new rows get the split-camel-case description.
                    oDrNewRow["PROCESS_DESC"] = SplitCamelCaseString(sProcessDesc);
                    oDrNewRow["OBJECT_TYPE"] = (int)eObjectType;
                    oDrNewRow["OBJECT_ID"] = iObjectId;
                    oDrNewRow["OBJECT_DESC"] = sObjectDesc.Length > 0 ? sObjectDesc : GetObjectDescription(eObjectType);
                    oDrNewRow["PROCESS_STATUS"] = (int)eProcessStatus;
                    oDrNewRow["ERROR_CODE"] = iErrorCode;
                    oDrNewRow["NUCLEUS_ERRORS_WARNINGS"] = sErrorsWarnings;
                    oDrNewRow["ERROR_TYPE"] = (int)eErrorType;

                    oDtErrorsWarnings.Rows.Add(oDrNewRow);
                }

                // Commits the added or edited row so the table has no pending changes before the
                // method reports Success.
                oDtErrorsWarnings.AcceptChanges();
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception, including one from a null sObjectDesc, is recorded on the baton
                // as GetObjectDetail message 1, and the method returns Failed.
                lstParams = new List<string>();
                lstParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GetObjectDetail, 1, lstParams));
            }
            finally
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDia = null;
                oDrRows = null;
                oDrNewRow = null;
                lstParams = null;
            }

            return eReturnCode;
        }

        #endregion
    }
}
