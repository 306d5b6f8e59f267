/*
 * Checks the overload of CTools.AuditChange that reads the stored row of a table and compares it
 * with the values about to be written. It adds a LogDetails entry, with one property line per
 * change, to the caller's list. NewValues builds the parameter DataSet through
 * CSQLManager.MakeParm. Changes flattens a log into one string, so a single Assert.Equal checks
 * field, old value, new value and action together. Each test seeds a TestDatabase first, because
 * the audit reads the stored row from it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class AuditStoredRowsTests
    {
        private static DataSet NewValues(params (string, CEnumerator.DBManager.DataTypes, string)[] oValues)
        {
            // odsParams starts null and is passed by ref, so the first MakeParm call has to create
            // the set and later calls add to it.
            DataSet odsParams = null;
            foreach (var (sField, eType, sValue) in oValues)
                CSQLManager.MakeParm(ref odsParams, sField, eType, sValue, CEnumerator.DBManager.DBOperators.Equalto);
            return odsParams;
        }

        private static string Changes(LogDetails oLog) =>
            string.Join("; ", oLog.logPropertyDetails.Select(p => $"{p.FIELD_NAME}:{p.OLD_VALUE ?? "null"}>{p.NEW_VALUE ?? "null"}:{(CEnumerator.CModuleAudit)p.ACTION_ID}"));

        [Fact]
        public void AuditChange_LogsTheChangedFieldsOfTheStoredRow()
        {
            using var db = new TestDatabase();
            // The configured date-time format turns the stored and new LAST_ACCESS_TIME into
            // 05-Mar-2024 14:07 and 06-Mar-2024 09:30 in the expected log.
            db.Execute("INSERT INTO APPLICATION_CONFIGURATION VALUES ('dd-MMM-yyyy', 'dd-MMM-yyyy HH:mm')");
            // The last column is left NULL, so the PROCESS_STATUS value 1 is expected as a Created
            // line rather than an Edited one.
            db.Execute("INSERT INTO LOGIN_DETAILS VALUES (7, '10.0.0.1', '2024-03-05 14:07:00', NULL)");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);
            List<LogDetails> lstLogs = new List<LogDetails>();

            oTools.AuditChange(lstLogs, CEnumerator.Objects.Other, 7, 2, 5, sTableName: "LOGIN_DETAILS", sKeyFieldName: "LOGIN_ID",
                odSetParams: NewValues(("IP_ADDRESS", CEnumerator.DBManager.DataTypes.String, "10.0.0.2"), ("LOGIN_ID", CEnumerator.DBManager.DataTypes.Int32, "7"),
                    ("LAST_ACCESS_TIME", CEnumerator.DBManager.DataTypes.DateTime, "2024-03-06 09:30:00"), ("PROCESS_STATUS", CEnumerator.DBManager.DataTypes.Int32, "1"),
                    ("CREATED_BY", CEnumerator.DBManager.DataTypes.String, "ADMIN")));

            LogDetails oLog = Assert.Single(lstLogs);
            Assert.Equal(("LOGIN_DETAILS", 7, 2, 5), (oLog.TABLE_NAME, oLog.OBJECT_ID, oLog.INT_REV_NO, oLog.OPERATION_ID));
            // LOGIN_ID, sent with its stored value 7, is expected to give no line; CREATED_BY does
            // not appear in the expected changes either.
            Assert.Equal("IP_ADDRESS:10.0.0.1>10.0.0.2:Edited; LAST_ACCESS_TIME:05-Mar-2024 14:07>06-Mar-2024 09:30:Edited; PROCESS_STATUS:null>1:Created", Changes(oLog));

            // With a filter and no new values, each stored column that holds a value is expected
            // as Deleted with a null new value. The date keeps its stored text instead of the
            // configured format.
            oTools.AuditChange(lstLogs, CEnumerator.Objects.Other, 7, 2, 6, sTableName: "LOGIN_DETAILS", sFilterCondition: "IP_ADDRESS = '10.0.0.1'");
            Assert.Equal("LOGIN_ID:7>null:Deleted; IP_ADDRESS:10.0.0.1>null:Deleted; LAST_ACCESS_TIME:2024-03-05 14:07:00>null:Deleted", Changes(lstLogs[1]));
            // int.MinValue sent as LOGIN_ID is expected to be logged as a null new value.
            oTools.AuditChange(lstLogs, CEnumerator.Objects.Other, 7, 2, 7, sTableName: "LOGIN_DETAILS", sKeyFieldName: "LOGIN_ID",
                odSetParams: NewValues(("LOGIN_ID", CEnumerator.DBManager.DataTypes.Int32, int.MinValue.ToString())));
            Assert.Equal("LOGIN_ID:7>null:Edited", Changes(lstLogs[2]));
            Assert.Equal(0, oBaton.Messages.Count);
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void AuditChange_WithNoChange_AddsAnEmptyLogUnlessAskedToDropIt()
        {
            using var db = new TestDatabase();
            db.Execute("INSERT INTO LOGIN_DETAILS (LOGIN_ID, IP_ADDRESS) VALUES (7, '10.0.0.1')");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);
            List<LogDetails> lstLogs = new List<LogDetails>();
            DataSet odsSame = NewValues(("IP_ADDRESS", CEnumerator.DBManager.DataTypes.String, "10.0.0.1"));

            // The set value equals the stored one, so nothing changed. With
            // bRemoveHeaderDetailNotExist the log is not added at all.
            oTools.AuditChange(lstLogs, CEnumerator.Objects.Other, 7, 0, 5, sTableName: "LOGIN_DETAILS", sKeyFieldName: "LOGIN_ID", odSetParams: odsSame, bRemoveHeaderDetailNotExist: true);
            Assert.Empty(lstLogs);
            // Without that flag the same call adds a log whose property list is empty.
            oTools.AuditChange(lstLogs, CEnumerator.Objects.Other, 7, 0, 5, sTableName: "LOGIN_DETAILS", sKeyFieldName: "LOGIN_ID", odSetParams: odsSame);
            Assert.Empty(Assert.Single(lstLogs).logPropertyDetails);
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }
    }
}
