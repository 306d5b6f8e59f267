/*
 * Drives the WEI hook runner end to end. Each test writes rows into WEI_CONFIG of a throwaway
 * TestDatabase, then runs CWEIManager.ManageWEI or the CTools entry and exit handlers. It reads
 * back the ManageWEI instance and the messages. A row names the class and method it applies to, a
 * mode, the assembly, class and method of the hook, and a forward flag. Run gives each call a
 * fresh CBaton and collects its messages through ExitHandler, so expected texts carry the "<ID :
 * 0> " prefix that Message also adds.
 */
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    /// <summary>
    /// Hooks configured in WEI_CONFIG, run from the test's own hook assembly (tests/WeiHook, copied into bin).
    /// </summary>
    public class WEITests
    {
        /// <summary>
        /// Hook assembly file name written into each row by default and reused in expected error
        /// texts.
        /// </summary>
        private const string HOOK = "WeiHook.dll";

        /// <summary>
        /// The module id is fixed at 5 in these rows, so lookups by class and method must pass
        /// MODULE_ID = 5 to match.
        /// </summary>
        private static void AddHook(TestDatabase oDb, int iId, string sClass, string sMethod, int iMode, string sHookClass, string sHookMethod, int iForward, string sAssembly = HOOK)
        {
            // $0 to $7 take the arguments in the order given, with iForward last.
            oDb.Execute("INSERT INTO WEI_CONFIG VALUES ($0, $1, $2, 5, $3, $4, $5, $6, $7)", iId, sClass, sMethod, iMode, sAssembly, sHookClass, sHookMethod, iForward);
        }

        /// <summary>
        /// Runs ManageWEI as a service does and ends the call with ExitHandler, which hands back the messages.
        /// </summary>
        private static CEnumerator.ReturnCode Run(ManageWEI oManageWEI, out List<string> lstMessages)
        {
            // A new baton per call keeps messages of earlier runs out of the result.
            CBaton oBaton = new CBaton();
            CEnumerator.ReturnCode eResult = new CWEIManager(ref oBaton).ManageWEI(oManageWEI);
            lstMessages = new List<string>();
            // ExitHandler with a null instance is used here to copy the baton's messages into
            // lstMessages.
            new CTools(ref oBaton).ExitHandler(null, ref lstMessages);
            return eResult;
        }

        private static string Message(int iNumber, params string[] sParams)
        {
            // Builds the expected text: module message iNumber with sParams filled in, behind the
            // same prefix the handed-back messages carry.
            return "<ID : 0> " + (string)CMsgManager.GetMessage(CEnumerator.Modules.ModWrenchUtilities, iNumber, new List<string>(sParams));
        }

        [Fact]
        public void ManageWEI_RunsTheConfiguredHookAndHandsBackItsOutputs()
        {
            using TestDatabase oDb = new TestDatabase();
            // The hook class is written "orderhook", yet the run succeeds like the "OrderHook"
            // rows, so the hook class lookup does not depend on case.
            AddHook(oDb, 7, "COrder", "Save", 1, "orderhook", "Succeed", 0);
            // Row 8 is reached only by class, method, module and mode, and its class name contains
            // a quote.
            AddHook(oDb, 8, "COrder's", "Save", 3, "OrderHook", "SucceedQuietly", 0);

            // By WEI_CONFIG_ID: the hook gets the row's id and the caller's token and mode.
            ManageWEI oManageWEI = new ManageWEI { WEI_CONFIG_ID = 7, MODE = 4, TOKEN = "T1", OUTPUT_DATA_RESPONSE = "old" };
            Assert.Equal(CEnumerator.ReturnCode.Success, Run(oManageWEI, out List<string> lstMessages));
            Assert.Empty(lstMessages);
            // The hook receives the caller's MODE 4 rather than the row's mode 1, along with the
            // row id and the token.
            Assert.Equal(new List<string> { "MODE", "WEI_CONFIG_ID", "TOKEN" }, oManageWEI.PARAM_NAME);
            Assert.Equal(new List<object> { 4, 7, "T1" }, (List<object>)oManageWEI.PARAM_VALUE);
            // The hook overwrote the response: "old" became "checked".
            Assert.Equal("checked", oManageWEI.OUTPUT_DATA_RESPONSE);

            // By class, method, module and mode, with a quote in the class name; the response stays when the hook sets none.
            oManageWEI = new ManageWEI { CLASS_NAME = "COrder's", METHOD_NAME = "Save", MODULE_ID = 5, MODE = 3, PARAM_NAME = new List<string> { "A" }, OUTPUT_DATA_RESPONSE = "old" };
            Assert.Equal(CEnumerator.ReturnCode.Success, Run(oManageWEI, out lstMessages));
            Assert.Empty(lstMessages);
            // A PARAM_NAME set by the caller is left as given, and SucceedQuietly sets no
            // response, so "old" remains.
            Assert.Equal(new List<string> { "A" }, oManageWEI.PARAM_NAME);
            Assert.Equal("old", oManageWEI.OUTPUT_DATA_RESPONSE);
        }

        [Fact]
        public void ManageWEI_HookFailure_IsReportedOnlyWhenForwardingIsOff()
        {
            using TestDatabase oDb = new TestDatabase();
            // Rows 1 to 3 differ in hook method and forward flag; rows 4 and 5 both match
            // CInvoice/Post.
            AddHook(oDb, 1, "COrder", "Save", 1, "OrderHook", "Fail", 0);
            AddHook(oDb, 2, "COrder", "Save", 1, "OrderHook", "FailQuietly", 0);
            AddHook(oDb, 3, "COrder", "Save", 1, "OrderHook", "Fail", 1);
            AddHook(oDb, 4, "CInvoice", "Post", 1, "OrderHook", "Succeed", 0);
            AddHook(oDb, 5, "CInvoice", "Post", 1, "OrderHook", "Fail", 0);

            Assert.NotEqual(CEnumerator.ReturnCode.Success, Run(new ManageWEI { WEI_CONFIG_ID = 1 }, out List<string> lstMessages));
            // Fail with forwarding off: the hook's own message comes back.
            Assert.Equal(new List<string> { "<ID : 0> The order is locked." }, lstMessages);

            Assert.NotEqual(CEnumerator.ReturnCode.Success, Run(new ManageWEI { WEI_CONFIG_ID = 2 }, out lstMessages));
            // FailQuietly supplies no text, so the generic CONST_MAP_WEI_EXCEPTION message is
            // reported.
            Assert.Equal(new List<string> { Message(CErrors.CONST_MAP_WEI_EXCEPTION) }, lstMessages);

            // With forwarding on, the same failing hook yields LoopbackSuccess and no message.
            Assert.Equal(CEnumerator.ReturnCode.LoopbackSuccess, Run(new ManageWEI { WEI_CONFIG_ID = 3 }, out lstMessages));
            Assert.Empty(lstMessages);

            // A later row's failure is not hidden by an earlier row's success.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, Run(new ManageWEI { CLASS_NAME = "CInvoice", METHOD_NAME = "Post", MODULE_ID = 5, MODE = 1 }, out lstMessages));
            // Both CInvoice rows run, and row 5's failure decides the result despite row 4's
            // success.
            Assert.Equal(new List<string> { "<ID : 0> The order is locked." }, lstMessages);
        }

        [Fact]
        public void ManageWEI_ReportsWhatIsMissingOrBroken()
        {
            using TestDatabase oDb = new TestDatabase();
            // Hook class not found in the assembly: the message names both the class and the
            // assembly.
            AddHook(oDb, 1, "COrder", "Save", 1, "NoSuchHook", "Succeed", 0);
            AddHook(oDb, 2, "COrder", "Save", 1, "OrderHook", "Succeed", 0, "Missing.dll");
            AddHook(oDb, 3, "COrder", "Save", 1, "OrderHook", "Throw", 0);

            Assert.NotEqual(CEnumerator.ReturnCode.Success, Run(new ManageWEI { WEI_CONFIG_ID = 1 }, out List<string> lstMessages));
            Assert.Equal(new List<string> { Message(CErrors.CONST_MAP_WEI_CLASS_ASSEMBLY, "NoSuchHook", HOOK) }, lstMessages);

            Assert.NotEqual(CEnumerator.ReturnCode.Success, Run(new ManageWEI { WEI_CONFIG_ID = 2 }, out lstMessages));
            // Assembly file absent: the message names only the file.
            Assert.Equal(new List<string> { Message(CErrors.CONST_MAP_WEI, "Missing.dll") }, lstMessages);

            // No row has id 9: nothing runs and the result is LoopbackSuccess, not an error.
            Assert.Equal(CEnumerator.ReturnCode.LoopbackSuccess, Run(new ManageWEI { WEI_CONFIG_ID = 9 }, out lstMessages));
            Assert.Empty(lstMessages);

            // A null instance fails outright with the null-instance message.
            Assert.Equal(CEnumerator.ReturnCode.Failed, Run(null, out lstMessages));
            Assert.Equal(new List<string> { Message(CErrors.CONST_UTILITIES_NULLINSTANCE) }, lstMessages);

            Assert.NotEqual(CEnumerator.ReturnCode.Success, Run(new ManageWEI { WEI_CONFIG_ID = 3 }, out lstMessages));
            string sGeneral = Message(CErrors.CONST_EXCEPTION_GENERAL, (string)CMsgManager.GetMessage(CEnumerator.Modules.ModWrenchUtilities, CErrors.CONST_MAP_WEI_EXCEPTION));
            // A hook that throws is reported through the general exception message wrapping the
            // WEI exception text, possibly followed by more, hence StartsWith.
            Assert.StartsWith(sGeneral, Assert.Single(lstMessages));
        }

        [Fact]
        public void EntryAndExitHandler_RunTheHookOfTheirMode()
        {
            using TestDatabase oDb = new TestDatabase();
            // EntryHandler picks this CurrentStatusUpdate row even though the instance's MODE is
            // 2.
            AddHook(oDb, 1, "COrder", "Save", (int)CEnumerator.WEIMaintenanceMode.CurrentStatusUpdate, "OrderHook", "Succeed", 0);
            AddHook(oDb, 2, "COrder", "Save", 2, "OrderHook", "Fail", 0);
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);
            ManageWEI oManageWEI = new ManageWEI { CLASS_NAME = "COrder", METHOD_NAME = "Save", MODULE_ID = 5, MODE = 2 };

            // With no instance EntryHandler has nothing to run and still succeeds.
            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.EntryHandler(null));
            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.EntryHandler(oManageWEI));
            // The hook ran with row 1's id and no token.
            Assert.Equal(new List<object> { 1, 1, null }, (List<object>)oManageWEI.PARAM_VALUE);

            List<string> lstMessages = new List<string>();
            // ExitHandler runs the row of the instance's mode 2, whose hook fails, yet returns
            // Success and hands the failure text back in lstMessages.
            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.ExitHandler(oManageWEI, ref lstMessages));
            // The instance's MODE still reads 2 after both handlers.
            Assert.Equal(2, oManageWEI.MODE);
            Assert.Equal(new List<string> { "<ID : 0> The order is locked." }, lstMessages);
        }
    }
}
