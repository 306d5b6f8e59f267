using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace WeiHook
{
    /// <summary>
    /// A hook as a caller configures it in WEI_CONFIG; each method answers in one way.
    /// </summary>
    public class OrderHook
    {
        /// <summary>
        /// Succeeds and hands back what it was given, with a response.
        /// </summary>
        public int Succeed(WEIReflection oWEI)
        {
            oWEI.PARAM_NAME = new List<string> { "MODE", "WEI_CONFIG_ID", "TOKEN" };
            oWEI.PARAM_VALUE = new List<object> { oWEI.MODE, oWEI.WEI_CONFIG_ID, oWEI.TOKEN };
            oWEI.OUTPUT_DATA_RESPONSE = "checked";
            return 1;
        }

        /// <summary>
        /// Succeeds without a response.
        /// </summary>
        public int SucceedQuietly(WEIReflection oWEI)
        {
            return 1;
        }

        public int Fail(WEIReflection oWEI)
        {
            oWEI.ERROR.Add(new CMessage { Code = 77, Text = "The order is locked." });
            return -1;
        }

        public int FailQuietly(WEIReflection oWEI)
        {
            return -1;
        }

        public int Throw(WEIReflection oWEI)
        {
            throw new InvalidOperationException("The hook broke.");
        }
    }
}
