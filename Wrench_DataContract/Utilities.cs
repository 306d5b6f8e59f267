using System;
using System.Collections.Generic;
using Wrench_Shared;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// A call's request to run the hooks (WEI) configured for it, and what they answer.
    /// </summary>
    public class ManageWEI
    {
        public int? WEI_CONFIG_ID;
        public string CLASS_NAME;
        public string METHOD_NAME;
        public int MODULE_ID;
        public int MODE;
        public string TOKEN;
        public List<string> PARAM_NAME;
        public object PARAM_VALUE;
        public object OUTPUT_DATA_RESPONSE;
    }

    /// <summary>
    /// The one argument that a hook method gets; the hook sets its outputs and errors on it.
    /// </summary>
    public class WEIReflection
    {
        public string TOKEN;
        public int WEI_CONFIG_ID;
        public int MODE;
        public List<string> PARAM_NAME;
        public List<object> PARAM_VALUE;
        public object OUTPUT_DATA_RESPONSE;
        public List<CMessage> ERROR = new List<CMessage>();
    }

    public class ErrorDetail
    {
        public int ErrorCode;
        public int ErrorType;
        public string ErrorMsg;
    }

    public class SubObject
    {
        public int SubObjectType;
        public int SubObjectId;
        public string SubObjectDesc;
        public List<ErrorDetail> ErrorDetails;
    }

    /// <summary>
    /// The result of one process of a call, as its caller gets it.
    /// </summary>
    public class ProcessDetail
    {
        public int ProcessId;
        public string ProcessDesc;
        public int ProcessStatus;
        public int ObjectType;
        public int ObjectId;
        public string ObjectDesc;
        public List<ErrorDetail> ErrorDetails = new List<ErrorDetail>();
        public List<SubObject> SubObjects = new List<SubObject>();
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class DataSetTableAttribute : Attribute
    {
        public string MappedTableName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataSetColumnAttribute : Attribute
    {
        public string MappedColumnName { get; set; }
        public object DefaultValue { get; set; }
    }

    /// <summary>
    /// One field of a row: its name, value and kind (0 Int32, 1 string, 2 decimal, 3 DateTime).
    /// </summary>
    public class BaseDataType
    {
        public string FieldName;
        public object Value;
        public int ValueType;
    }

    /// <summary>
    /// The audit of one stored row.
    /// </summary>
    public class LogDetails
    {
        public int OBJECT_TYPE;
        public int OBJECT_ID;
        public int OPERATION_ID;
        public int INT_REV_NO;
        public int SUB_ITEM_OBJECT_TYPE;
        public int SUB_ITEM_OBJECT_ID;
        public string TABLE_NAME;
        public string LOG_DESCRIPTION;
        public List<LogPropertyDetails> logPropertyDetails;
    }

    public class LogPropertyDetails
    {
        public int ACTION_ID;
        public string FIELD_NAME;
        public string NEW_VALUE;
        public string OLD_VALUE;
        public int PROPERT_ID;
    }
}
