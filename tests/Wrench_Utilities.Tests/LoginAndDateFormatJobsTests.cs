/*
 * Exercises CTools jobs that read and write login rows and that format dates from stored patterns,
 * each against a fresh TestDatabase where one is needed. Each test builds a CBaton, hands it by
 * ref to a new CTools, seeds only the rows the job reads, then checks the returned values and the
 * texts of any NucleusException thrown. Expected texts come from the message bank through Text
 * instead of copied literals. Stored times are parsed with invariant culture, so the checks do not
 * depend on the machine's locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class LoginAndDateFormatJobsTests
    {
        /// <summary>
        /// Looks up the expected text in the message bank, so assertions compare against the same
        /// text the library throws.
        /// </summary>
        private static string Text(CEnumerator.Modules eModule, int iNumber) => CMsgManager.GetMessage(eModule, iNumber, null, 1);

        [Fact]
        public void GetLoginMachineIP_ReadsTheLoginsAddress()
        {
            using var db = new TestDatabase();
            // Only login 7 is seeded, so login 8 has no row and must throw WRENCH_UTILITIES
            // message 241.
            db.Execute("INSERT INTO LOGIN_DETAILS (LOGIN_ID, IP_ADDRESS) VALUES (7, '10.1.2.3')");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            Assert.Equal("10.1.2.3", oTools.GetLoginMachineIP(7));
            Assert.Equal(Text(CEnumerator.Modules.WRENCH_UTILITIES, 241), Assert.Throws<NucleusException>(() => oTools.GetLoginMachineIP(8)).Message);
            // A negative login id is expected to skip the table and return the baton's workstation
            // id, so that id is set first.
            oBaton.msWorkStationID = "WS-12";
            Assert.Equal("WS-12", oTools.GetLoginMachineIP(-1));
            // Runs before the using block disposes TestDatabase, which deletes the file.
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void IsAdminUser_KnowsAdminSystemAndGroupOne()
        {
            using var db = new TestDatabase();
            // JOE is in group 1 and ANN in group 2; the asserts show that only group 1 counts,
            // that names match regardless of case, and that admin and System pass with no row at
            // all.
            db.Execute("INSERT INTO USERS_IN_GROUP (LOGIN_NAME, GROUP_CODE) VALUES ('JOE', 1), ('ANN', 2)");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            Assert.True(oTools.IsAdminUser("admin"));
            Assert.True(oTools.IsAdminUser("System"));
            Assert.True(oTools.IsAdminUser("joe"));
            Assert.False(oTools.IsAdminUser("ann"));
            Assert.False(oTools.IsAdminUser("bob"));
            // An empty login name throws DBManager message 2 rather than returning false.
            Assert.Equal(Text(CEnumerator.Modules.DBMANAGER, 2), Assert.Throws<NucleusException>(() => oTools.IsAdminUser("")).Message);
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void UpdateLastAccessTime_WritesTheLoginRow()
        {
            using var db = new TestDatabase();
            // The seeded time lies far in the past, so the InRange check proves a fresh write;
            // PROCESS_STATUS starts at 0.
            db.Execute("INSERT INTO LOGIN_DETAILS (LOGIN_ID, LAST_ACCESS_TIME, PROCESS_STATUS) VALUES (7, '2000/01/01 00:00:00.000', 0)");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);
            // LAST_ACCESS_TIME is stored as text in this pattern, so it is parsed back before
            // comparing.
            DateTime StoredTime() => DateTime.ParseExact((string)db.Scalar("SELECT LAST_ACCESS_TIME FROM LOGIN_DETAILS WHERE LOGIN_ID = 7"), "yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.UpdateLastAccessTimeAndProcessStatus(7, true));
            // SQLite hands integers back as long, hence 1L.
            Assert.Equal(1L, db.Scalar("SELECT PROCESS_STATUS FROM LOGIN_DETAILS WHERE LOGIN_ID = 7"));
            Assert.InRange(StoredTime(), DateTime.Now.AddSeconds(-2), DateTime.Now);

            // Only the time is reset: UpdateLastAccessTime must refresh it while leaving the
            // status of 1 in place.
            db.Execute("UPDATE LOGIN_DETAILS SET LAST_ACCESS_TIME = '2000/01/01 00:00:00.000'");
            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.UpdateLastAccessTime(7));
            Assert.Equal(1L, db.Scalar("SELECT PROCESS_STATUS FROM LOGIN_DETAILS WHERE LOGIN_ID = 7"));
            Assert.InRange(StoredTime(), DateTime.Now.AddSeconds(-2), DateTime.Now);

            // false writes status 0, and none of these calls adds a baton message.
            Assert.Equal(CEnumerator.ReturnCode.Success, oTools.UpdateLastAccessTimeAndProcessStatus(7, false));
            Assert.Equal(0L, db.Scalar("SELECT PROCESS_STATUS FROM LOGIN_DETAILS WHERE LOGIN_ID = 7"));
            Assert.Equal(0, oBaton.Messages.Count);
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void UpdateLastAccessTime_OfANegativeLogin_FailsWithAMessage()
        {
            // No TestDatabase here; a negative login id must return Failed and record CORE message
            // 2 on the baton instead of throwing.
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            Assert.Equal(CEnumerator.ReturnCode.Failed, oTools.UpdateLastAccessTimeAndProcessStatus(-3, true));
            Assert.Equal(CEnumerator.ReturnCode.Failed, oTools.UpdateLastAccessTime(-3));
            Assert.All(oBaton.Messages.MessageDetails, d => Assert.Equal(Text(CEnumerator.Modules.CORE, 2), (string)d.Message));
            // One message for each failed call, two in all.
            Assert.Equal(2, oBaton.Messages.Count);
        }

        [Fact]
        public void FormatDate_UsesTheStoredFormats()
        {
            using var db = new TestDatabase();
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            // With APPLICATION_CONFIGURATION still empty, a custom format throws the FormatDate
            // settings message.
            Assert.Equal(Text(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.Nucleus_Utilities_FormatDate_Settings),
                Assert.Throws<NucleusException>(() => oTools.FormatDate("2024-03-05 14:07:09", CEnumerator.Utilities.CustomDateFormat.WithTime)).Message);
            // The first column is the date pattern and the second the date-and-time pattern; hh
            // and tt turn 14:07 into 02:07 PM.
            db.Execute("INSERT INTO APPLICATION_CONFIGURATION VALUES ('dd-MMM-yyyy', 'MMM dd, yyyy hh:mm tt')");
            // All five of these formats use the second, date-and-time column.
            foreach (CEnumerator.Utilities.CustomDateFormat eFormat in new[] { CEnumerator.Utilities.CustomDateFormat.WithTime, CEnumerator.Utilities.CustomDateFormat.DateTime,
                CEnumerator.Utilities.CustomDateFormat.MinYearWithTime, CEnumerator.Utilities.CustomDateFormat.DateWithTime, CEnumerator.Utilities.CustomDateFormat.ConvertTo_MMM_dd_yyyy_HH_mm_tt })
                Assert.Equal("Mar 05, 2024 02:07 PM", oTools.FormatDate("2024-03-05 14:07:09", eFormat));
            // These three use the first, date-only column, so 14:07:09 is dropped.
            foreach (CEnumerator.Utilities.CustomDateFormat eFormat in new[] { CEnumerator.Utilities.CustomDateFormat.WithOutTime,
                CEnumerator.Utilities.CustomDateFormat.DateOnly, CEnumerator.Utilities.CustomDateFormat.ConvertTo_MMM_dd_yyyy })
                Assert.Equal("05-Mar-2024", oTools.FormatDate("2024-03-05 14:07:09", eFormat));
            // Without a format argument the result uses the fixed yyyy/MM/dd HH:mm:ss form, not a
            // stored pattern.
            Assert.Equal("2024/03/05 14:07:09", oTools.FormatDate("2024-03-05 14:07:09"));
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void FormatDate_OfNoDate_GivesTheClientsTimeNow()
        {
            CBaton oBaton = new CBaton();
            // A fixed UTC+5 zone with no daylight rules makes the expected client time UtcNow plus
            // five hours.
            oBaton.clientTimeZone = TimeZoneInfo.CreateCustomTimeZone("Plus5", TimeSpan.FromHours(5), "Plus5", "Plus5");
            CTools oTools = new CTools(ref oBaton);

            // An empty date string gives the current time in the baton's client zone, in the same
            // fixed pattern.
            DateTime dtClient = DateTime.ParseExact(oTools.FormatDate(""), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            // The window allows two seconds before and one after, because the pattern drops the
            // fraction of a second.
            Assert.InRange(dtClient, DateTime.UtcNow.AddHours(5).AddSeconds(-2), DateTime.UtcNow.AddHours(5).AddSeconds(1));
        }

        [Fact]
        public void GetCustomDateFormat_UsesTheApplicationConfiguration()
        {
            using var db = new TestDatabase();
            // Here the date-and-time column uses HH, so 14:07 stays in 24-hour form.
            db.Execute("INSERT INTO APPLICATION_CONFIGURATION VALUES ('yyyy.MM.dd', 'dd MMMM yyyy HH:mm')");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);
            DateTime dtValue = new DateTime(2024, 3, 5, 14, 7, 9);

            Assert.Equal("2024.03.05", oTools.GetCustomDateFormat(dtValue, CEnumerator.Utilities.CustomDateFormat.WithOutTime));
            Assert.Equal("05 March 2024 14:07", oTools.GetCustomDateFormat(dtValue, CEnumerator.Utilities.CustomDateFormat.WithTime));
            // Without a format the value comes out in a general date-and-time form; \s accepts
            // whatever space character comes before PM.
            Assert.Matches(@"^3/5/2024 2:07:09\sPM$", oTools.GetCustomDateFormat(dtValue));
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }
    }
}
