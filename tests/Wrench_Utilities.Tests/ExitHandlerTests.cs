/*
 * Checks what CTools.ExitHandler does when a call ends. It turns the baton's messages into the
 * caller's chosen form (strings, ProcessDetail objects or a PROCESS_DETAILS table), clears them,
 * ends the login and closes the database command. Messages that share a process and object are
 * merged into one detail, and here each error code equals the TOOLS message number. Every test
 * uses the baton and tools inherited from CToolsTest.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.Sqlite;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;
using static Wrench_Shared.CEnumerator;

namespace Wrench_Utilities.Tests
{
    public class ExitHandlerTests : CToolsTest
    {
        /// <summary>
        /// Receives the formatted messages from the string overload of ExitHandler.
        /// </summary>
        private List<string> mlstMessages = new List<string>();

        [Fact]
        public void ExitHandler_PilesUpTheMessagesAndEndsTheLogin()
        {
            using var db = new TestDatabase();
            db.Execute("INSERT INTO LOGIN_DETAILS (LOGIN_ID, PROCESS_STATUS) VALUES (5, 1)");
            moBaton.miLoginId = 5;
            // This message is added before ProcessId is set, so it is tagged with process 0, while
            // the next one gets process 3.
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TOOLS, 2));
            moBaton.Messages.ProcessId = 3;
            moBaton.Messages.Add("second");

            Assert.Equal(ReturnCode.Success, moTools.ExitHandler(null, ref mlstMessages));

            // Each string takes the form "<ID : process> text".
            Assert.Equal(new[] { "<ID : 0> The input data is not valid.", "<ID : 3> second" }, mlstMessages);
            Assert.Equal(0, moBaton.Messages.Count);
            // Ending the login sets PROCESS_STATUS to 0 and writes LAST_ACCESS_TIME as text.
            Assert.Equal(0L, db.Scalar("SELECT PROCESS_STATUS FROM LOGIN_DETAILS"));
            Assert.NotNull(db.Scalar("SELECT LAST_ACCESS_TIME FROM LOGIN_DETAILS") as string);
        }

        [Fact]
        public void ExitHandler_WithAnOpenTransactionAddsUtilities19AndClosesTheDatabase()
        {
            SqliteConnection oConnection = new SqliteConnection("Data Source=:memory:");
            oConnection.Open();
            // Leaves a command with an open transaction still attached at exit.
            moBaton.moCMD = oConnection.CreateCommand();
            moBaton.moCMD.Transaction = oConnection.BeginTransaction();

            // ExitHandler still reports Success, but it closes the connection, drops the command
            // and leaves one error message behind.
            Assert.Equal(ReturnCode.Success, moTools.ExitHandler(null, ref mlstMessages));

            Assert.Null(moBaton.moCMD);
            Assert.Equal(ConnectionState.Closed, oConnection.State);
            CMessage oMessage = Assert.Single(moBaton.Messages.ToArray());
            Assert.Equal((10019, ErrorType.Error, CMsgManager.GetMessage(Modules.Utilities, 19).Text), (oMessage.Code, oMessage.Type, oMessage.Text));
        }

        [Fact]
        public void ExitHandler_GivesOneProcessDetailPerProcessAndObject()
        {
            using var db = new TestDatabase();
            db.Execute("INSERT INTO OBJECT_TYPE_MST VALUES ('Part', 'Part item', 'Article')");
            DataSet oInput = new DataSet();
            // GetSingleProcessInputDataSet reads an INPUT_MAIN table with a PROCESS_ID column and
            // registers process 7. That process then owns the message added without a process of
            // its own.
            oInput.Tables.Add("INPUT_MAIN").Columns.Add("PROCESS_ID", typeof(int));
            oInput.Tables[0].Rows.Add(7);
            moTools.GetSingleProcessInputDataSet(7, oInput);
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TOOLS, 20));
            Wrench_Shared.SubObject oSub = new Wrench_Shared.SubObject { SubObjectId = 4, SubObjectDesc = "Task" };
            // Both Part messages carry method CreatePart, process 9 and object 3; the first also
            // names sub-object 4, with its own message 34.
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TOOLS, 2), "CreatePart", 9, 3, "", (int)Objects.Part, null, MessageType.Error, oSub, ReturnCode.Failed, CMsgManager.GetMessage(Modules.TOOLS, 34));
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TOOLS, 21), "CreatePart", 9, 3, "", (int)Objects.Part, null, MessageType.Error, null, ReturnCode.Failed);
            List<ProcessDetail> lstDetails = null;

            Assert.Equal(ReturnCode.Success, moTools.ExitHandler(null, ref lstDetails));

            // Process 7 and the Part object of process 9 each give one detail, in that order.
            Assert.Equal(new[] { 7, 9 }, lstDetails.Select(x => x.ProcessId));
            Assert.Equal(((int)ReturnCode.Failed, 20), (lstDetails[0].ProcessStatus, Assert.Single(lstDetails[0].ErrorDetails).ErrorCode));
            ProcessDetail oPart = lstDetails[1];
            // The method name CreatePart comes back split as "Create Part", and the object
            // description is read from the second column of OBJECT_TYPE_MST.
            Assert.Equal(("Create Part", (int)Objects.Part, 3, "Part item"), (oPart.ProcessDesc, oPart.ObjectType, oPart.ObjectId, oPart.ObjectDesc));
            // The two messages for the same process and object merge into one detail with error
            // codes 2 and 21; code 34 appears only under the sub-object.
            Assert.Equal(new[] { 2, 21 }, oPart.ErrorDetails.Select(x => x.ErrorCode));
            Wrench_DataContract.Utilities.SubObject oSubObject = Assert.Single(oPart.SubObjects);
            Assert.Equal((4, "Task", 34), (oSubObject.SubObjectId, oSubObject.SubObjectDesc, Assert.Single(oSubObject.ErrorDetails).ErrorCode));
        }

        [Fact]
        public void ExitHandler_GivesTheProcessDetailsTableForEachMessageType()
        {
            using var db = new TestDatabase();
            DataTable oTable = null;

            // With no messages, the returned table has no columns at all.
            moTools.ExitHandler(null, ref mlstMessages, ref oTable, MessageType.FORCE);
            Assert.Empty(oTable.Columns);

            foreach (MessageType eType in new[] { MessageType.FORCE, MessageType.RESPONSE })
            {
                moBaton.Messages.ProcessId = 4;
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TOOLS, 20));
                // Each pass adds one message and gets a one-row table back, which shows the
                // previous call cleared its message.
                Assert.Equal(ReturnCode.Success, moTools.ExitHandler(null, ref mlstMessages, ref oTable, eType));
                DataRow oRow = Assert.Single(oTable.Rows.Cast<DataRow>());
                Assert.Equal(("PROCESS_DETAILS", 4, (int)ReturnCode.Failed, 20), (oTable.TableName, oRow["PROCESS_ID"], oRow["PROCESS_STATUS"], oRow["ERROR_CODE"]));
            }

            // This DETAIL message carries process 6, object 8 named Bolt and status NoDataFound.
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TOOLS, 21), "", 6, 8, "Bolt", (int)Objects.Part, null, MessageType.DETAIL, null, ReturnCode.NoDataFound);
            moTools.ExitHandler(null, ref mlstMessages, ref oTable, MessageType.DETAIL);
            DataRow oDetail = Assert.Single(oTable.Rows.Cast<DataRow>());
            Assert.Equal((6, "Bolt", (int)ReturnCode.NoDataFound, 21), (oDetail["PROCESS_ID"], oDetail["OBJECT_DESC"], oDetail["PROCESS_STATUS"], oDetail["ERROR_CODE"]));
            // The baton's process details are emptied once the table is built.
            Assert.Empty(moBaton.Messages.ProcessDetails);
        }
    }
}
