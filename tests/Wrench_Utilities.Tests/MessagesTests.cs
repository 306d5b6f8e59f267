/*
 * Checks how CTools reads the baton's message list grouped by process id, and how it lists the
 * message bank as a DataSet. Each message takes whatever ProcessId the list holds when it is
 * added, so the order of setting ProcessId and calling Add decides which process owns it.
 */
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;
using static Wrench_Shared.CEnumerator;

namespace Wrench_Utilities.Tests
{
    public class MessagesTests : CToolsTest
    {
        [Fact]
        public void ManageMessage_JoinsTheMessagesAndCodesOfOneProcess()
        {
            moBaton.Messages.ProcessId = 4;
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, 19));
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkFlow, 2));
            moBaton.Messages.ProcessId = 5;
            // The CR LF pair is expected to vanish from the text that is read back.
            moBaton.Messages.Add("other\r\nprocess");
            string sText = "", sOnlyText = "", sCodes = "";

            // Texts are joined by a newline and a space, and codes by commas.
            moTools.ManageMessage(4, ref sText, ref sCodes);
            moTools.ManageMessage(5, ref sOnlyText);

            Assert.Equal(CMsgManager.GetMessage(Modules.Utilities, 19) + "\n " + CMsgManager.GetMessage(Modules.WorkFlow, 2), sText);
            // The codes match the ERROR_CODE column that GetMessages reports, for example 10019
            // for Utilities message 19.
            Assert.Equal(("10019,180002", "otherprocess"), (sCodes, sOnlyText));
        }

        [Fact]
        public void GetMessages_ListsTheBankOfOneOrAllModules()
        {
            DataSet oMessages = null;

            Assert.Equal(ReturnCode.Success, moTools.GetMessages((int)Modules.Utilities, ref oMessages));
            DataRow[] oRows = oMessages.Tables["MESSAGES"].Rows.Cast<DataRow>().ToArray();
            // For Utilities only messages 1 and 19 are expected, each row holding the module id
            // and message id, the module name, the text and the error code.
            Assert.Equal(new object[] { 1, 1, "Utilities", "An unexpected error occurred: {0}", 10001 }, oRows[0].ItemArray);
            Assert.Equal(new object[] { 1, 19, "Utilities", CMsgManager.GetMessage(Modules.Utilities, 19).Text, 10019 }, Assert.Single(oRows.Skip(1)).ItemArray);

            // -1 lists every module; the first three messages listed for module 0 are 1, 2 and 20.
            moTools.GetMessages(-1, ref oMessages);
            oRows = oMessages.Tables["MESSAGES"].Rows.Cast<DataRow>().ToArray();
            Assert.Contains(oRows, x => (string)x["MODULE"] == "WorkFlow" && (int)x["MSG_ID"] == 2 && (int)x["ERROR_CODE"] == 180002);
            Assert.Equal(new object[] { 1, 2, 20 }, oRows.Where(x => (int)x["MODULE_ID"] == 0).Take(3).Select(x => x["MSG_ID"]));
            Assert.Equal(0, moBaton.Messages.Count);
        }
    }
}
