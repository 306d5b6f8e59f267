/*
 * Checks four date helpers of CTools. GetDate gives the current time as text at a chosen accuracy,
 * either for the server or for the client zone in moBaton.clientTimeZone. ManageDateFormat writes
 * a DateTime in a fixed yyyy/MM/dd form. CompareDates compares two DataRow fields down to a chosen
 * precision. ManageTimeDuration adds or subtracts durations written as hours.minutes.
 */
using System;
using System.Data;
using System.Globalization;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class DateTests : CToolsTest
    {
        [Fact]
        public void GetDate_GivesServerTimeAndClientTimeAtEachAccuracy()
        {
            // A fixed zone ten hours behind UTC, with no daylight rules, makes the expected client
            // time a plain conversion of the server time.
            moBaton.clientTimeZone = TimeZoneInfo.CreateCustomTimeZone("Minus10", TimeSpan.FromHours(-10), "Minus10", "Minus10");
            var aCases = new (CEnumerator.TimeAccuracy eAccuracy, string sFormat)[] {
                (CEnumerator.TimeAccuracy.DATE, "yyyy/MM/dd"), (CEnumerator.TimeAccuracy.MIN, "yyyy/MM/dd HH:mm"),
                (CEnumerator.TimeAccuracy.SEC, "yyyy/MM/dd HH:mm:ss"), (CEnumerator.TimeAccuracy.MILLISECOND, "yyyy/MM/dd HH:mm:ss.fff") };

            foreach (var oCase in aCases)
            {
                DateTime dtServer = DateTime.ParseExact(moTools.GetDate(oCase.eAccuracy), oCase.sFormat, CultureInfo.InvariantCulture);
                DateTime dtClient = DateTime.ParseExact(moTools.GetDate(oCase.eAccuracy, true), oCase.sFormat, CultureInfo.InvariantCulture);
                // The client value is checked against the server value converted from the local
                // zone, not against a separate clock read.
                DateTime dtExpected = TimeZoneInfo.ConvertTime(dtServer, TimeZoneInfo.Local, moBaton.clientTimeZone);

                if (oCase.eAccuracy == CEnumerator.TimeAccuracy.DATE)
                {
                    // At DATE accuracy only the day is given, so the server value must equal today
                    // at midnight, and the client value is compared by date only.
                    Assert.Equal(DateTime.Today, dtServer);
                    Assert.Equal(dtExpected.Date, dtClient);
                }
                else
                {
                    // The window of 0 to 61 seconds covers the seconds dropped at MIN accuracy and
                    // the time between the separate clock reads.
                    Assert.InRange((DateTime.Now - dtServer).TotalSeconds, 0, 61);
                    Assert.InRange((dtClient - dtExpected).TotalSeconds, 0, 61);
                }
            }
        }

        [Fact]
        public void ManageDateFormat_WritesWithAndWithoutTime()
        {
            DateTime dtValue = new DateTime(2024, 3, 5, 14, 7, 9);

            // Without the second argument the time is written to the second; false leaves only the
            // date.
            Assert.Equal("2024/03/05 14:07:09", moTools.ManageDateFormat(dtValue));
            Assert.Equal("2024/03/05", moTools.ManageDateFormat(dtValue, false));
        }

        [Fact]
        public void CompareDates_ComparesAtEachPrecision()
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("INPUT_DATE", typeof(object));
            oTable.Columns.Add("OLD_DATE", typeof(object));
            // The columns are typed object, so a row can hold a DateTime, DBNull or an empty
            // string.
            DataRow oInput = oTable.Rows.Add(new DateTime(2024, 3, 5, 14, 7, 9, 123), null);
            DataRow oOld = oTable.Rows.Add(null, null);
            // Compare sets the old row's value and compares it with the fixed input 14:07:09.123
            // at the given precision.
            Func<object, CEnumerator.TimeAccuracy, bool> Compare = (oOldValue, eAccuracy) =>
            {
                oOld["OLD_DATE"] = oOldValue;
                return moTools.CompareDates(oInput, oOld, "INPUT_DATE", "OLD_DATE", eAccuracy);
            };

            // Each pair of asserts shows a value that matches at one precision and one that
            // differs there. For example, 14:07:09.456 matches at seconds but not at milliseconds,
            // and 23:00 on the same day matches at day precision.
            Assert.True(Compare(new DateTime(2024, 3, 5, 14, 7, 9, 123), CEnumerator.TimeAccuracy.MillisecondsPrecision));
            Assert.False(Compare(new DateTime(2024, 3, 5, 14, 7, 9, 456), CEnumerator.TimeAccuracy.MillisecondsPrecision));
            Assert.True(Compare(new DateTime(2024, 3, 5, 14, 7, 9, 456), CEnumerator.TimeAccuracy.SecondPrecision));
            Assert.False(Compare(new DateTime(2024, 3, 5, 14, 7, 30), CEnumerator.TimeAccuracy.SecondPrecision));
            Assert.True(Compare(new DateTime(2024, 3, 5, 14, 7, 30), CEnumerator.TimeAccuracy.MinutePrecision));
            Assert.False(Compare(new DateTime(2024, 3, 5, 14, 20, 0), CEnumerator.TimeAccuracy.MinutePrecision));
            Assert.True(Compare(new DateTime(2024, 3, 5, 23, 0, 0), CEnumerator.TimeAccuracy.DayPrecision));
            Assert.False(Compare(new DateTime(2024, 3, 6), CEnumerator.TimeAccuracy.DayPrecision));
        }

        [Fact]
        public void CompareDates_NullInputMatchesAndOneEmptySideDiffers()
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("D", typeof(object));
            // The three rows hold DBNull, an empty string and a date.
            DataRow oNull = oTable.Rows.Add(DBNull.Value), oEmpty = oTable.Rows.Add(""), oDate = oTable.Rows.Add(new DateTime(2024, 3, 5));

            // A DBNull input matches a date, but an empty-string input does not. A date against
            // either empty form differs, and an empty string against DBNull matches.
            Assert.True(moTools.CompareDates(oNull, oDate, "D", "D"));
            Assert.False(moTools.CompareDates(oEmpty, oDate, "D", "D"));
            Assert.False(moTools.CompareDates(oDate, oNull, "D", "D"));
            Assert.False(moTools.CompareDates(oDate, oEmpty, "D", "D"));
            Assert.True(moTools.CompareDates(oEmpty, oNull, "D", "D"));
        }

        [Fact]
        public void ManageTimeDuration_AddsAndSubtractsHoursAndMinutes()
        {
            // Values are hours.minutes: 1 h 45 min plus 2 h 30 min is 4 h 15 min, written 4.15,
            // and 1 h 10 min minus 50 min is 20 min, written 0.20.
            Assert.Equal(4.15m, moTools.ManageTimeDuration(1.45m, 2.30m, CEnumerator.MathOperator.ADD));
            Assert.Equal(0.20m, moTools.ManageTimeDuration(1.10m, 0.50m, CEnumerator.MathOperator.SUBTRACT));
        }
    }
}
