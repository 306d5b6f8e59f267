/*
 * Checks the text helpers of CTools: module and association descriptions, field names with a
 * language suffix, aligned and tabular message layout, SQL and search-pattern escaping, and checks
 * on file names, numbers and email addresses. Each test uses the shared moBaton and moTools from
 * CToolsTest and needs no database. Several asserts also inspect moBaton.Messages, which shows
 * whether a helper reports a problem through the baton or by throwing.
 */
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class TextTests : CToolsTest
    {
        [Fact]
        public void GetModuleDescription_NamesListedModulesOnly()
        {
            Assert.Equal("Project Management", moTools.GetModuleDescription(CEnumerator.Modules.Project));
            Assert.Equal("Factory Order", moTools.GetModuleDescription(CEnumerator.Modules.Manufacture));
            // A module with no listed description gives an empty string, not an exception.
            Assert.Equal("", moTools.GetModuleDescription(CEnumerator.Modules.TOOLS));
        }

        [Fact]
        public void GetAssociationDescription_SetsTypeAndTextForEachGroup()
        {
            // One document type from each group; each must set both the association type and its
            // log text.
            var aCases = new (CEnumerator.DocType eDoc, CEnumerator.AssociationType eAsso, string sText)[] {
                (CEnumerator.DocType.TransferToNew, CEnumerator.AssociationType.TransferInstats, "Transferred in."),
                (CEnumerator.DocType.transferfromprovisiontotransferorvar, CEnumerator.AssociationType.OtherTransaction, "Other transaction."),
                (CEnumerator.DocType.InventoryInternal, CEnumerator.AssociationType.AssociatedProperty, "Associated property."),
                (CEnumerator.DocType.Disposal, CEnumerator.AssociationType.TransferOutStats, "Transferred out."),
                (CEnumerator.DocType.TransferToOriginalControlledSummons, CEnumerator.AssociationType.TransferOutOriginalControlledSummons, "Transferred out to the original controlled summons."),
                (CEnumerator.DocType.Returns, CEnumerator.AssociationType.Returns, "Returned."),
                (CEnumerator.DocType.Cancellation, CEnumerator.AssociationType.CancellationReceipt, "Receipt cancelled.") };

            foreach (var oCase in aCases)
            {
                // Both seeds are replaced by each call, so a stale value would show up in the
                // assert.
                int iAssoType = -1;
                string sLogMessage = "";
                moTools.GetAssociationDescription((int)oCase.eDoc, ref iAssoType, ref sLogMessage);
                Assert.Equal(((int)oCase.eAsso, oCase.sText), (iAssoType, sLogMessage));
            }

            // An unlisted document type leaves both ref values untouched.
            int iUnlisted = 42;
            string sUnlisted = "as given";
            moTools.GetAssociationDescription(99, ref iUnlisted, ref sUnlisted);
            Assert.Equal((42, "as given"), (iUnlisted, sUnlisted));
            Assert.Empty(moBaton.Messages.MessageDetails);
        }

        [Fact]
        public void GetLanguageSpecificField_AddsTheSuffixOfAKnownOtherLanguage()
        {
            // The default language adds no suffix; fr-FR adds _FR_FR, but de-DE is not among the
            // languages that get one.
            Assert.Equal("NAME", moTools.GetLanguageSpecificField("NAME"));
            moBaton.msLanguage = "fr-FR";
            Assert.Equal("NAME_FR_FR", moTools.GetLanguageSpecificField("NAME"));
            moBaton.msLanguage = "de-DE";
            Assert.Equal("NAME", moTools.GetLanguageSpecificField("NAME"));
        }

        [Fact]
        public void AlignText_PadsLabelsToTheWidestAndKeepsValuesWhole()
        {
            // Each line is split at its first colon only, so 10:30 stays whole, and a line without
            // a colon passes through unchanged.
            string[] sLines = moTools.AlignText(new List<string> { "Name:Bob", "Description:Long text", "At:10:30", "plain line" }).Split('\n');

            // Labels are upper-cased and padded to the widest one, DESCRIPTION, plus a space, then
            // come a colon and five spaces; trailing spaces are trimmed before comparing.
            Assert.Equal(new[] { "NAME        :     Bob", "DESCRIPTION :     Long text", "AT          :     10:30", "plain line" },
                System.Array.ConvertAll(sLines, s => s.TrimEnd()));
            // An empty list throws instead of returning an empty string.
            NucleusException oException = Assert.Throws<NucleusException>(() => moTools.AlignText(new List<string>()));
            Assert.Equal("The text could not be aligned.", oException.Message);
        }

        [Fact]
        public void SplitCamelCaseString_SplitsWordsAcronymsAndNumbers()
        {
            // A run of capitals stays whole up to the capital that starts the next word, and
            // digits split off as a word of their own.
            Assert.Equal("XML File Item 2", moTools.SplitCamelCaseString("XMLFileItem2"));
            // Text that already holds a space is returned unchanged.
            Assert.Equal("Has space", moTools.SplitCamelCaseString("Has space"));
        }

        private static DataTable Properties()
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("FIELD_CAPTION");
            oTable.Columns.Add("COLUMN_LENGTH");
            // COLUMN_LENGTH sets the width of each column in the output.
            oTable.Rows.Add("Name", "6");
            oTable.Rows.Add("Description", "8");
            return oTable;
        }

        [Fact]
        public void GenerateMessageFormat_WritesHeaderDashesAndValueRows()
        {
            DataTable oInformation = new DataTable();
            oInformation.Columns.Add("Name");
            oInformation.Columns.Add("Description");
            oInformation.Rows.Add("Bob", "A long description");
            string sMessage = "";

            Assert.Equal(CEnumerator.ReturnCode.Success, moTools.GenerateMessageFormat(Properties(), oInformation, ref sMessage));
            // Headers are cut or padded to the width, so Description becomes Descript at 8; the
            // dash line is 31 long, and a value that is too long ends in ... and is padded back to
            // the width, as in A lo... with one space.
            Assert.Equal("Name  \tDescript\t\r\n" + new string('-', 31) + "\r\n\r\nBob   \tA lo... \t", sMessage);
        }

        [Fact]
        public void GenerateMessageFormat_PlaceholdersWithoutInformationAndFailureWithoutProperties()
        {
            string sMessage = "";

            Assert.Equal(CEnumerator.ReturnCode.Success, moTools.GenerateMessageFormat(Properties(), null, ref sMessage));
            // Without information the lines end in \n instead of \r\n, and each column shows <<
            // plus the caption, cut so the whole fits the width: <<Name in 6, <<Descri in 8.
            Assert.Equal("Name  \tDescript\t\n" + new string('-', 31) + "\n<<Name\t<<Descri\t", sMessage);

            sMessage = "kept";
            // A properties table with no rows fails, leaves the message untouched and adds one
            // baton message.
            Assert.Equal(CEnumerator.ReturnCode.Failed, moTools.GenerateMessageFormat(new DataTable(), null, ref sMessage));
            Assert.Equal("kept", sMessage);
            Assert.Equal("The input is not valid.", (string)Assert.Single(moBaton.Messages.MessageDetails).Message);
        }

        [Fact]
        public void CompileSQL_DoublesQuotesAndTrims()
        {
            // Single quotes are doubled and the outer spaces trimmed.
            Assert.Equal("O''Brien", moTools.CompileSQL("  O'Brien "));
        }

        [Fact]
        public void FindIllegalCharacters_FailsOnEachReservedCharacter()
        {
            Assert.Equal(CEnumerator.ReturnCode.Success, moTools.FindIllegalCharacters("report 1.txt"));
            // Each of these nine characters alone makes the name fail, and a null name fails as
            // well.
            foreach (string sChar in new[] { "/", "\\", ":", "*", "?", "<", ">", "|", "\"" })
                Assert.Equal(CEnumerator.ReturnCode.Failed, moTools.FindIllegalCharacters("a" + sChar + "b"));
            Assert.Equal(CEnumerator.ReturnCode.Failed, moTools.FindIllegalCharacters(null));
        }

        [Fact]
        public void RemoveIllegalCharacters_In_FileNames_ReplacesEachWithASpace()
        {
            // Tab and newline are replaced as well as the reserved characters.
            Assert.Equal("a b c d e f g h i j k l", moTools.RemoveIllegalCharacters_In_FileNames("a/b\\c:d*e?f\"g<h>i|j\tk\nl"));
        }

        [Fact]
        public void CompileSearchCriteria_BracketsPatternCharacters()
        {
            // %, _, !, [ and ] are each wrapped in brackets, and a null input gives null.
            Assert.Equal("50[%][_]off[!] [[]x[]]", moTools.CompileSearchCriteria("50%_off! [x]"));
            Assert.Null(moTools.CompileSearchCriteria(null));
        }

        [Fact]
        public void IsValidFilename_RejectsThePlatformsInvalidCharacters()
        {
            Assert.True(moTools.IsValidFilename("report 1.txt"));
            Assert.False(moTools.IsValidFilename("dir/report.txt"));
            // The NUL character also makes a name invalid.
            Assert.False(moTools.IsValidFilename("a\0b"));
        }

        [Fact]
        public void IsNumeric_AcceptsAnyInvariantNumber()
        {
            // Parentheses and group separators are accepted, and so are values that are not
            // strings; null is not.
            Assert.True(moTools.IsNumeric("(1,234.5)"));
            Assert.True(moTools.IsNumeric(1e3));
            Assert.False(moTools.IsNumeric("12a"));
            Assert.False(moTools.IsNumeric(null));
        }

        [Fact]
        public void IsValidEmailAddress_NeedsOneAtBetweenAllowedCharacters()
        {
            Assert.True(moTools.IsValidEmailAddress("john.doe-1@example.com"));
            // One @ with allowed characters on both sides is enough, with no dot needed after it,
            // while a doubled @ or a space fails.
            Assert.True(moTools.IsValidEmailAddress("a@b"));
            Assert.False(moTools.IsValidEmailAddress("a@@b"));
            Assert.False(moTools.IsValidEmailAddress("john doe@example.com"));
        }
    }
}
