/*
 * Exercises two validators of the shared tools object against hand-built data. Input builds a
 * DataSet whose INPUT_MAIN holds processes 1 and 2, plus one extra table. Validate runs
 * ValidateInputDataTable on that DataSet, checks the returned flag and reduces the collected
 * messages to their codes. The table tests read codes and texts from mlstErrors, which Validate
 * clears before each call. The annotation test also checks the baton, which is where a failure of
 * the validation itself is logged.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;
using static Wrench_Shared.CEnumerator;

namespace Wrench_Utilities.Tests
{
    public class ValidationTests : CToolsTest
    {
        public class Contract
        {
            [Required(ErrorMessage = "Name is needed.")]
            public string Name { get; set; }

            [Range(1, 10, ErrorMessage = "Count is out of range.")]
            public int Count { get; set; }
        }

        /// <summary>
        /// Filled by the validator through its ref parameter; it holds only the latest call's
        /// messages, because Validate sets it back to null first.
        /// </summary>
        private List<CMessage> mlstErrors = null;

        /// <summary>
        /// INPUT_MAIN of processes 1 and 2 (process 2 without AGE) and a table of the given columns and rows.
        /// </summary>
        private static DataSet Input(string sTable = "INPUT_X", string sColumns = "PROCESS_ID", params object[][] oRows)
        {
            DataSet oInput = new DataSet();
            DataTable oMain = oInput.Tables.Add("INPUT_MAIN");
            oMain.Columns.Add("PROCESS_ID", typeof(int));
            oMain.Columns.Add("NAME");
            oMain.Columns.Add("AGE");
            oMain.Rows.Add(1, "A", "30");
            // Process 2 has a blank AGE, which the mandatory check flags and the Int32 type check
            // lets pass.
            oMain.Rows.Add(2, "B", "");
            DataTable oTable = oInput.Tables.Add(sTable);
            // PROCESS_ID is typed int so process ids are numbers; every other column is a string,
            // so values reach the type check as text.
            foreach (string sColumn in sColumns.Split(','))
                oTable.Columns.Add(sColumn, sColumn == "PROCESS_ID" ? typeof(int) : typeof(string));
            // Each row's values must line up with sColumns, e.g. { 1, "ann" } for
            // PROCESS_ID,LOGIN_NAME.
            foreach (object[] oRow in oRows)
                oTable.Rows.Add(oRow);
            return oInput;
        }

        /// <summary>
        /// sFields, sMandatory and sTypes are comma lists; sTypes pairs with sFields by position,
        /// so "PROCESS_ID,AGE" with "Int32,Int32" checks both columns as integers.
        /// </summary>
        private int[] Validate(Modules eModule, DataSet oInput, string sTable, string sFields, string sMandatory = null, string sTypes = null, bool bExpected = false)
        {
            mlstErrors = null;
            // The flag must match bExpected, which defaults to false, so tests that expect errors
            // need not pass it.
            Assert.Equal(bExpected, moTools.ValidateInputDataTable(eModule, ref mlstErrors, ref oInput, sTable, sFields, sMandatory, sTypes));
            // Relies on the validator having set mlstErrors, since it is null when the call
            // starts.
            return mlstErrors.Select(x => x.Code).ToArray();
        }

        [Fact]
        public void ValidateInputDataTable_AcceptsAGoodTable()
        {
            DataSet oInput = Input();

            Assert.Empty(Validate(Modules.PROCESS, oInput, "INPUT_MAIN", "PROCESS_ID,AGE", "NAME", "Int32,Int32", true));
            // Spaces after the commas are accepted in both the field list and the type list.
            Assert.Empty(Validate(Modules.PROCESS, oInput, "INPUT_MAIN", "PROCESS_ID, AGE", "NAME", "Int32, Int32", true));
            // Validation leaves INPUT_MAIN with its three columns.
            Assert.Equal(3, oInput.Tables["INPUT_MAIN"].Columns.Count);
        }

        [Fact]
        public void ValidateInputDataTable_ReportsBadStructureAndValues()
        {
            // Code 23: the named table is not in the DataSet.
            Assert.Equal(new[] { 23 }, Validate(Modules.PROCESS, Input(), "INPUT_STAGES", "PROCESS_ID"));
            // Code 34: two fields but only one type.
            Assert.Equal(new[] { 34 }, Validate(Modules.PROCESS, Input(), "INPUT_MAIN", "NAME,AGE", null, "Int32"));
            // Code 20: NAME holds "A" and "B", neither an Int32, yet only one message comes back.
            Assert.Equal(new[] { 20 }, Validate(Modules.PROCESS, Input(), "INPUT_MAIN", "NAME,AGE", null, "Int32,Int32"));
            Validate(Modules.PROCESS, Input(), "INPUT_MAIN", "NAME,CITY", "ZIP");
            // A missing field column is reported before a missing mandatory column, each by name.
            Assert.Equal(new[] { "The column CITY is missing from the input table INPUT_MAIN.", "The column ZIP is missing from the input table INPUT_MAIN." }, mlstErrors.Select(x => x.Text));

            DataSet oInput = Input();
            oInput.Tables["INPUT_MAIN"].Rows[1]["PROCESS_ID"] = -2;
            // A negative process id is not collected as a message but thrown as a NucleusException
            // carrying TOOLS message 27.
            Assert.Equal(CMsgManager.GetMessage(Modules.TOOLS, 27).Text, Assert.Throws<NucleusException>(() => Validate(Modules.PROCESS, oInput, "INPUT_MAIN", "NAME", "NAME")).Message);
        }

        [Fact]
        public void ValidateInputDataTable_ReportsMandatoryFieldsMissingForAProcess()
        {
            // Process 2's blank AGE gives a single code 31 that names the main data.
            Validate(Modules.PROCESS, Input(), "INPUT_MAIN", "NAME", "AGE");
            CMessage oBlank = Assert.Single(mlstErrors);
            // INPUT_RESOURCES has a row only for process 1, so process 2 lacks mandatory
            // resources.
            Validate(Modules.PROCESS, Input("INPUT_RESOURCES", "PROCESS_ID,LOGIN_NAME", new object[] { 1, "ann" }), "INPUT_RESOURCES", "LOGIN_NAME", "LOGIN_NAME");
            CMessage oNoRows = Assert.Single(mlstErrors);

            // Both failures share code 31; only the text differs, naming which part of the input
            // is missing.
            Assert.Equal((31, "Mandatory main data is missing for the process."), (oBlank.Code, oBlank.Text));
            Assert.Equal((31, "Mandatory resources is missing for the process."), (oNoRows.Code, oNoRows.Text));
        }

        [Fact]
        public void ValidateInputDataTable_ReportsDuplicateKeys()
        {
            object[] oRow1 = { 1, "r" }, oRow2 = { 2, "r" };

            // The same PROCESS_ID and LOGIN_NAME twice gives 269; stages and rule details have
            // their own codes, 270 and 268.
            Assert.Equal(new[] { 269 }, Validate(Modules.PROCESS, Input("INPUT_RESOURCES", "PROCESS_ID,LOGIN_NAME", oRow1, oRow1), "INPUT_RESOURCES", "LOGIN_NAME"));
            Assert.Equal(new[] { 270 }, Validate(Modules.PROCESS, Input("INPUT_STAGES", "PROCESS_ID,STAGE_ID", oRow1, oRow1), "INPUT_STAGES", "STAGE_ID"));
            Assert.Equal(new[] { 268 }, Validate(Modules.RULE, Input("INPUT_RULE_DTL", "PROCESS_ID,RULE_DESCRIPTION", oRow2, oRow2), "INPUT_RULE_DTL", "RULE_DESCRIPTION"));
            // Rows of different processes with the same description are not duplicates, so the key
            // includes PROCESS_ID.
            Assert.Empty(Validate(Modules.RULE, Input("INPUT_RULE_DTL", "PROCESS_ID,RULE_DESCRIPTION", oRow1, oRow2), "INPUT_RULE_DTL", "RULE_DESCRIPTION", bExpected: true));
        }

        [Fact]
        public void ValidateInputData_TurnsEachFailedAnnotationIntoAValidationMessage()
        {
            Assert.True(moTools.ValidateInputData(new Contract { Name = "a", Count = 2 }, ref mlstErrors));
            Assert.Empty(mlstErrors);
            // Name is missing and 11 is above the range 1 to 10, so both attributes fail.
            Assert.False(moTools.ValidateInputData(new Contract { Count = 11 }, ref mlstErrors));

            // Each message keeps its attribute's ErrorMessage, in the order the properties are
            // declared.
            Assert.Equal(new[] { "Name is needed.", "Count is out of range." }, mlstErrors.Select(x => x.Text));
            // Every annotation failure gets code 174 and type VALIDATION, whichever attribute
            // failed.
            Assert.All(mlstErrors, x => Assert.Equal((174, ErrorType.VALIDATION), (x.Code, x.Type)));
            // Annotation failures go to the list, not to the baton.
            Assert.Equal(0, moBaton.Messages.Count);

            // A null object cannot be validated at all: the call returns false and logs code 1 on
            // the baton instead.
            Assert.False(moTools.ValidateInputData<Contract>(null, ref mlstErrors));
            CMessage oMessage = Assert.Single(moBaton.Messages.ToArray());
            Assert.Equal((1, "The input data could not be validated: The input data is not valid."), (oMessage.Code, oMessage.Text));
        }
    }
}
