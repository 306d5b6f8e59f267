/*
 * Checks the one-line audit sentences that moTools.AuditChange appends to moBaton.AuditChange,
 * built from a table, a field, the old and new values and an optional description. Each test makes
 * its calls in order and then compares the whole list. This checks both the position of each
 * sentence and which calls add none. Most tests also expect no messages on the baton.
 */
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class AuditSentenceTests : CToolsTest
    {
        [Fact]
        public void AuditChange_AddsTheSentenceOfAMappedField()
        {
            // Codes "0" and "2" of TASK_DETAILS.PRIORITY are expected to read as Medium and High.
            moTools.AuditChange("TASK_DETAILS", "PRIORITY", "0", "2");

            Assert.Equal("Priority changed from 'Medium' to 'High'.", Assert.Single(moBaton.AuditChange));
        }

        [Fact]
        public void AuditChange_NamesEachFieldAndTakesAnEmptyCodeAsAddedOrRemoved()
        {
            // An empty old code is expected to read as added and an empty new code as removed,
            // with the remaining code shown by its name.
            moTools.AuditChange("ORDER_RULE_SET", "RULE_SET_TYPE", "", "1");
            moTools.AuditChange("ORDER_RULE_SET", "PROGRESS_VALUE_TYPE", "2", "");
            moTools.AuditChange("RELATED_FILE", "REMARKS", "a", "b");
            moTools.AuditChange("ORDER_DETAILS", "COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE", "0", "1");

            Assert.Equal(new[] {
                "Rule set type 'Parallel' added.",
                "Progress calculated on 'Quantity' removed.",
                "Remarks changed from 'a' to 'b'.",
                "Complete task on completion of workflow of linked document is Enabled." }, moBaton.AuditChange);
            Assert.Empty(moBaton.Messages.MessageDetails);
        }

        [Fact]
        public void AuditChange_HidesPasswordsReportsFlagsAndPlacesTheDescription()
        {
            // For MAIL_PASSWORD the values never appear: a change reads as reset, an empty new
            // value as cleared and a null old value as set.
            moTools.AuditChange("ORDER_DETAILS", "MAIL_PASSWORD", "old", "new");
            moTools.AuditChange("ORDER_DETAILS", "MAIL_PASSWORD", "old", "");
            moTools.AuditChange("ORDER_DETAILS", "MAIL_PASSWORD", null, "new");
            moTools.AuditChange("USER_GROUP_MSTR", "IS_PM", "0", "1");
            // The fifth argument is placed after the value. The last call, with an empty old value
            // and a null new value, is expected to add no sentence, so six calls give five lines.
            moTools.AuditChange("TASK_DETAILS", "REMARKS", "", "Checked", "for task T1");
            moTools.AuditChange("TASK_DETAILS", "REMARKS", "", null);

            Assert.Equal(new[] {
                "Correspondence Incoming Mail Password has been reset.",
                "Correspondence Incoming Mail Password has been cleared.",
                "Correspondence Incoming Mail Password has been set.",
                "Project Managers Group is Enabled.",
                "Remarks 'Checked' added for task T1." }, moBaton.AuditChange);
            Assert.Empty(moBaton.Messages.MessageDetails);
        }

        [Fact]
        public void AuditChange_ShowsDatesInTheConfiguredFormat()
        {
            using TestDatabase oDatabase = new TestDatabase();
            // The expected sentence shows the value without a time in the first format and the
            // value with a time in the second.
            oDatabase.Execute("INSERT INTO APPLICATION_CONFIGURATION VALUES ($0, $1)", "dd-MMM-yyyy", "dd-MMM-yyyy HH:mm");

            moTools.AuditChange("TASK_DETAILS", "PLAN_START_DATE", "2024/01/05", "2024/02/10 13:45:00");

            Assert.Equal("Planned start date changed from '05-Jan-2024' to '10-Feb-2024 13:45'.", Assert.Single(moBaton.AuditChange));
            Assert.Empty(moBaton.Messages.MessageDetails);
        }
    }
}
