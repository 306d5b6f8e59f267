/*
 * Looks up the external handlers configured for a task and runs each one through reflection,
 * passing a parameter object in and copying its outputs back onto the caller's request.
 * Configuration rows come from the database, either by configuration id or by class, method,
 * module and mode. Each row names an assembly in the application's bin folder, a class and a
 * method. Rows run in order, so the last handler returning Success or Failed sets the outcome, and
 * the last row's forward-on-failure flag decides whether a non-success result becomes
 * LoopbackSuccess.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Reflection;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace Wrench_Utilities
{
    /// <summary>
    /// IMS_ID :1133259 : the below class library will be used by WEI mapping module incase there is dependecy with some other
    /// module , as these modules has class and method configured with reflection.
    /// </summary>
    public class CWEIManager
    {
        private CBaton moBaton = null;

        /// <summary>
        /// Only the reference is copied. The manager shares the caller's baton object, so every
        /// message added here lands in its Messages list.
        /// </summary>
        public CWEIManager(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Checks for WEI configured for a task and returns the value.
        /// </summary>
        /// <param name="oManageWEI"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageWEI(ManageWEI oManageWEI)
        {
            //Diagnose
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);

            // Declare Local Variables           
            DataSet loDataSet = null;
            int liIndex = 0;
            int liJIndex = 0;
            int liClassFlag = 0;
            Assembly loAssembly = null;
            Type[] oTypes = null;
            object objClass = null;           
            object[] parameters = new object[1];
            object loReturnValue = null;
            CDBManager oDBManager = null;
            string lsSQLStatement = string.Empty;
            string lsWEI_PATH = string.Empty;
            List<String> loErrorMsgParams = null;
            int iWEI_CONFIG_ID = -1;
            CEnumerator.ReturnCode returnValue = CEnumerator.ReturnCode.Failed;
            List<string> loMsgParams = null;
            // Defaults to 1. When no row is read, or an exception hits before the first row, the
            // finally block therefore treats the run as forwardable.
            int iCAN_FORWARD_ON_FAILURE = 1;
            
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                if (oManageWEI == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModWrenchUtilities, CErrors.CONST_UTILITIES_NULLINSTANCE));
                    // The value returned here is captured before the finally block runs. This
                    // early exit yields Failed even though the finally block reassigns
                    // returnValue.
                    return returnValue;
                }
                // A positive configuration id selects the query by id. A null, zero or negative id
                // falls back to the lookup by class, method, module and mode.
                if (oManageWEI.WEI_CONFIG_ID != null && oManageWEI.WEI_CONFIG_ID >0)
                {
                    loMsgParams = new List<string>();
                    loMsgParams.Add(oManageWEI.WEI_CONFIG_ID.ToString());
                    lsSQLStatement = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, Wrench_Shared.CErrors.CONST_GET_WEI, loMsgParams);
                }
                else
                {
                    loMsgParams = new List<string>();
                    // Single quotes are doubled, the SQL convention for a quote inside a string
                    // literal. A null name stays null through the null-conditional call.
                    loMsgParams.Add(oManageWEI.CLASS_NAME?.Replace("'", "''"));
                    loMsgParams.Add(oManageWEI.METHOD_NAME?.Replace("'", "''"));
                    loMsgParams.Add(oManageWEI.MODULE_ID.ToString());
                    loMsgParams.Add(oManageWEI.MODE.ToString());
                    lsSQLStatement = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, Wrench_Shared.CErrors.CONST_MAP_GET_WEI, loMsgParams);
                }
                loDataSet = oDBManager.GetData(lsSQLStatement);
                lsWEI_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CTempFolders.BIN);
                // An empty or missing result means nothing is configured, which is reported as
                // LoopbackSuccess rather than as a failure.
                if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                {
                    for (liIndex = 0; liIndex < loDataSet.Tables[0].Rows.Count; liIndex++)
                    {
                        // TryParse writes 0 when the column is not a valid integer, so an empty or
                        // non-numeric value disables forwarding. Each row overwrites the flag, so
                        // only the last row's value reaches the finally block.
                        int.TryParse(loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.CAN_FORWARD_ON_FAILURE].ToString(), out iCAN_FORWARD_ON_FAILURE);
                        if (File.Exists(Path.Combine(lsWEI_PATH, loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CLIENT_ASSEMBLY_NAME].ToString())))
                        {
                            loAssembly = Assembly.LoadFrom(Path.Combine(lsWEI_PATH, loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CLIENT_ASSEMBLY_NAME].ToString()));
                            oTypes = loAssembly.GetTypes();
                            // The flag is reset for each row but objClass is not, so only the flag
                            // shows whether this row's class was found.
                            liClassFlag = 0;
                            for (liJIndex = 0; liJIndex < oTypes.Length; liJIndex++)
                            {
                                // The class is matched on its simple type name without regard to
                                // case, ignoring the namespace. The first matching type in the
                                // assembly wins, and CreateInstance needs a parameterless
                                // constructor.
                                if (oTypes[liJIndex].Name.ToUpper().Equals(loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CLIENT_CLASS_NAME].ToString().ToUpper()))
                                {
                                    objClass = Activator.CreateInstance(oTypes[liJIndex]);
                                    liClassFlag = 1;
                                    break;
                                }
                            }

                            if (liClassFlag == 1)
                            {
                                int.TryParse(loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CONFIG_ID].ToString(), out iWEI_CONFIG_ID);
                                // The cast of PARAM_VALUE throws if the value is not a
                                // List<object>. That ends the loop and lands in the catch block.
                                WEIReflection objWEIReflection = new WEIReflection
                                {
                                    TOKEN = oManageWEI.TOKEN,
                                    WEI_CONFIG_ID = iWEI_CONFIG_ID,
                                    MODE = oManageWEI.MODE,
                                    PARAM_NAME = oManageWEI.PARAM_NAME,
                                    PARAM_VALUE = (List<object>)oManageWEI.PARAM_VALUE
                                };
                                parameters[0] = objWEIReflection;
                                // The handler receives the single WEIReflection argument. Because
                                // it is a reference type, changes the handler makes to its members
                                // are visible through parameters[0] afterwards.
                                loReturnValue = objClass.GetType().InvokeMember(loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CLIENT_METHOD_NAME].ToString(),
                                                                                BindingFlags.InvokeMethod,
                                                                                null,
                                                                                objClass,
                                                                                parameters);
                                // The return value's text is parsed as an integer and compared
                                // with the Success and Failed codes. A null result or any other
                                // integer code leaves returnValue as it was.
                                if (loReturnValue != null && int.Parse(loReturnValue.ToString()) == (int)CEnumerator.ReturnCode.Success)
                                {
                                    objWEIReflection = (WEIReflection)parameters[0];
                                    oManageWEI.PARAM_NAME = objWEIReflection.PARAM_NAME;
                                    oManageWEI.PARAM_VALUE = objWEIReflection.PARAM_VALUE;
                                    // A null response from the handler keeps whatever
                                    // OUTPUT_DATA_RESPONSE the request already held.
                                    if (objWEIReflection.OUTPUT_DATA_RESPONSE != null)
                                        oManageWEI.OUTPUT_DATA_RESPONSE = objWEIReflection.OUTPUT_DATA_RESPONSE;
                                    returnValue = CEnumerator.ReturnCode.Success;
                                }
                                else if (loReturnValue != null && int.Parse(loReturnValue.ToString()) == (int)CEnumerator.ReturnCode.Failed)
                                {
                                    // A failure replaces the Success of an earlier row.
                                    returnValue = CEnumerator.ReturnCode.Failed;
                                    // Errors are reported only when this row forbids forwarding.
                                    // The handler's own ERROR list is used if it has entries,
                                    // otherwise a generic mapping message.
                                    if (iCAN_FORWARD_ON_FAILURE == 0)
                                    {
                                        objWEIReflection = (WEIReflection)parameters[0];
                                        if (objWEIReflection.ERROR != null && objWEIReflection.ERROR.Count > 0)
                                        {
                                            moBaton.Messages.AddRange(objWEIReflection.ERROR);
                                        }
                                        else
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, CErrors.CONST_MAP_WEI_EXCEPTION));
                                    }
                                }
                            }
                            else
                            {
                                // A missing class, like a missing assembly below, adds a message
                                // but leaves returnValue unchanged, and the loop goes on with the
                                // next row.
                                loErrorMsgParams = new List<string>();
                                loErrorMsgParams.Add(loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CLIENT_CLASS_NAME].ToString());
                                loErrorMsgParams.Add(loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CLIENT_ASSEMBLY_NAME].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, CErrors.CONST_MAP_WEI_CLASS_ASSEMBLY, loErrorMsgParams));
                            }
                        }
                        else
                        {
                            loErrorMsgParams = new List<string>();
                            loErrorMsgParams.Add(loDataSet.Tables[0].Rows[liIndex][CSQLAttributes.WEI_CLIENT_ASSEMBLY_NAME].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, CErrors.CONST_MAP_WEI, loErrorMsgParams));
                        }
                    }
                }
                else
                    returnValue = CEnumerator.ReturnCode.LoopbackSuccess;
            }
            catch (Exception oException)
            {
                // The exception text is appended to the mapping message and wrapped in the general
                // error message. returnValue keeps whatever an earlier row set, including Success.
                loErrorMsgParams = new List<string>();
                loErrorMsgParams.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModWrenchUtilities, CErrors.CONST_MAP_WEI_EXCEPTION) + oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModWrenchUtilities, CErrors.CONST_EXCEPTION_GENERAL, loErrorMsgParams));
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                loDiag = null;
                loErrorMsgParams = null;
                oDBManager = null;                
                parameters = null;
                loMsgParams = null;

                //When forwarding on failure is allowed, an unsuccessful run lets the flow continue.
                if (iCAN_FORWARD_ON_FAILURE == 1 && returnValue != CEnumerator.ReturnCode.Success)
                {
                    // For example, if the last row has flag 1 and its handler returned Failed, the
                    // run ends as LoopbackSuccess. With flag 0 it stays Failed, and its errors
                    // remain on the baton.
                    returnValue = CEnumerator.ReturnCode.LoopbackSuccess;
                }
            }
            return returnValue;
        }      
      
    }

}
