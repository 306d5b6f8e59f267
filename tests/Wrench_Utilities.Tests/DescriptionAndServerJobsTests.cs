/*
 * Checks the CTools lookups that turn ids into stored text. These are object descriptions read
 * from each object type's table or from OBJECT_TYPE_MST in the baton's language, server URLs, the
 * path between servers in the SERVER_MST parent tree, decrypted server credentials and the native
 * server id from SYS_CONFIG. Each test fills a fresh TestDatabase and builds a CTools over a new
 * CBaton. Most tests end by calling ExitHandler, which the exit handler tests show clears the
 * messages, ends the login and closes the baton's command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Wrench_MessageBank;
using Wrench_Shared;
using Xunit;

namespace Wrench_Utilities.Tests
{
    public class DescriptionAndServerJobsTests
    {
        /// <summary>
        /// Looks up the text of a message number in a module, so a thrown message can be compared
        /// with the exact text the code raises.
        /// </summary>
        private static string Text(CEnumerator.Modules eModule, int iNumber) => CMsgManager.GetMessage(eModule, iNumber, null, 1);

        [Fact]
        public void GetObjectDescription_ReadsTheStoredTextOfEachObjectType()
        {
            // Each entry pairs an object type with the table, key column and description column
            // its description is read from. Order and Purchase_Contract both read ORDER_MASTER,
            // and Execution_Plan and Execution_Task both read WBS_DETAILS.
            using var db = new TestDatabase();
            (CEnumerator.Objects, string, string, string)[] oLookups =
            {
                (CEnumerator.Objects.Declaration_Document, "DOC_INFO", "IDOC_ID", "DOC_NO"),
                (CEnumerator.Objects.Execution_Plan, "WBS_DETAILS", "TASK_ID", "TASK_NAME"),
                (CEnumerator.Objects.Execution_Task, "WBS_DETAILS", "TASK_ID", "TASK_NAME"),
                (CEnumerator.Objects.Part, "PART_MASTER", "PART_ID", "PART_NO"),
                (CEnumerator.Objects.Change_Request, "CR_MST", "CR_ID", "CR_REF_NO"),
                (CEnumerator.Objects.DCN, "DCN_MST", "DCN_ID", "DCN_REF_NO"),
                (CEnumerator.Objects.Order, "ORDER_MASTER", "ORDER_ID", "ORDER_NO"),
                (CEnumerator.Objects.Project, "WBS_HEADER", "WBS_ID", "WBS_REF_NO"),
                (CEnumerator.Objects.Meeting, "MEETING_HEADER", "MEETING_ID", "MEETING_REF_NO"),
                (CEnumerator.Objects.Workflow_Team, "WF_TEAM_MST", "WF_TEAM_ID", "WF_TEAM_NAME"),
                (CEnumerator.Objects.Trasmittal, "TRANSMITTAL_MST", "TRANS_ID", "TRANS_REF_NO"),
                (CEnumerator.Objects.CBS, "CBS_HEADER", "CBS_ID", "CBS_REF_NO"),
                (CEnumerator.Objects.Blog_Post, "BLOG_POST_DETAILS", "POST_ID", "POST_TITLE"),
                (CEnumerator.Objects.MOM_Item_Report, "MOM_DETAILS", "ITEM_ID", "ITEM_DESCRIPTION"),
                (CEnumerator.Objects.Purchase_Contract, "ORDER_MASTER", "ORDER_ID", "ORDER_NO"),
            };
            // Every table gets row 7 whose description is the table name plus "-7", passed as $0.
            // OR IGNORE skips a repeat insert into a shared table rather than raising a key clash,
            // and both object types then read the same row.
            foreach (var (_, sTable, sKey, sField) in oLookups)
                db.Execute($"INSERT OR IGNORE INTO {sTable} ({sKey}, {sField}) VALUES (7, $0)", sTable + "-7");
            // Part_Type descriptions go through BOM_HDR: BOM 3 names part 40 as its parent, so
            // Part_Type 3 should read back P-40, that part's number.
            db.Execute("INSERT INTO PART_MASTER (PART_ID, PART_NO) VALUES (40, 'P-40')");
            db.Execute("INSERT INTO BOM_HDR (BOM_ID, PARENT_PART_ID) VALUES (3, 40)");

            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);
            foreach (var (eType, sTable, _, _) in oLookups)
            {
                // Id 7 finds the seeded row; id 8 has none and must give an empty string, not an
                // exception.
                Assert.Equal(sTable + "-7", oTools.GetObjectDescription(eType, 7));
                Assert.Equal("", oTools.GetObjectDescription(eType, 8));
            }
            Assert.Equal("P-40", oTools.GetObjectDescription(CEnumerator.Objects.Part_Type, 3));
            Assert.Equal("", oTools.GetObjectDescription(CEnumerator.Objects.Part_Type, 4));
            // Budget gets no seeded row here, so its id 7 also comes back empty.
            Assert.Equal("", oTools.GetObjectDescription(CEnumerator.Objects.Budget, 7));
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void GetObjectDescription_OfAType_ReadsTheColumnOfTheBatonLanguage()
        {
            using var db = new TestDatabase();
            // The row holds a key, the default description and the French description, in the
            // table's column order.
            db.Execute("INSERT INTO OBJECT_TYPE_MST VALUES ('Part', 'Part', 'Pièce')");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            // With msLanguage left unset, the second value is returned.
            Assert.Equal("Part", oTools.GetObjectDescription(CEnumerator.Objects.Part));
            oBaton.msLanguage = "fr-FR";
            // fr-FR switches to the third column; passing true asks for the default text even
            // then.
            Assert.Equal("Pièce", oTools.GetObjectDescription(CEnumerator.Objects.Part));
            Assert.Equal("Part", oTools.GetObjectDescription(CEnumerator.Objects.Part, true));
            oBaton.msLanguage = "de-DE";
            // A language with no column of its own, such as de-DE, falls back to the default text.
            Assert.Equal("Part", oTools.GetObjectDescription(CEnumerator.Objects.Part));
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void ServerURLs_ReadTheServerRow_AndRejectBadIds()
        {
            using var db = new TestDatabase();
            // Server 1 has both URLs, server 2 has a NULL external URL and server 3 an empty one,
            // so the rows cover each external URL case.
            db.Execute("INSERT INTO SERVER_MST (SERVER_ID, SERVER_URL, EXT_SERVER_URL) VALUES (1, 'http://in1', 'http://ext1'), (2, 'http://in2', NULL), (3, 'http://in3', '')");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            Assert.Equal("http://in1", oTools.GetServerURL(1));
            Assert.Equal("http://ext1", oTools.GetExternalServerURL(1));
            // A NULL and an empty external URL both come back as an empty string.
            Assert.Equal(new[] { "", "" }, new[] { oTools.GetExternalServerURL(2), oTools.GetExternalServerURL(3) });
            Assert.Equal(new[] { "http://ext1", "http://in2", "http://in3" }, new[] { oTools.GetServerToServerURL(1), oTools.GetServerToServerURL(2), oTools.GetServerToServerURL(3) });
            // All three lookups share the same checks: id 0 raises the invalid id message, and id
            // 9, which has no row, raises the not-found message.
            foreach (Func<int, string> oJob in new Func<int, string>[] { oTools.GetServerURL, oTools.GetServerToServerURL, oTools.GetExternalServerURL })
            {
                Assert.Equal(Text(CEnumerator.Modules.Module_Utilities, (int)CEnumerator.Wrench_Utilities.Invalid_ServerID), Assert.Throws<NucleusException>(() => oJob(0)).Message);
                Assert.Equal(Text(CEnumerator.Modules.Module_Utilities, (int)CEnumerator.Wrench_Utilities.ServerURL_NOT_FOUND), Assert.Throws<NucleusException>(() => oJob(9)).Message);
            }
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void GetServerPath_GoesUpFromTheSourceAndDownToTheTarget()
        {
            using var db = new TestDatabase();
            // Servers form a tree through PARENT_SERVER_ID: 2 is the root with parent 0, 5 and 3
            // hang under 2, and 7 hangs under 3.
            db.Execute("INSERT INTO SERVER_MST (SERVER_ID, PARENT_SERVER_ID) VALUES (2, 0), (5, 2), (3, 2), (7, 3)");
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            // From 5 to 7 the path climbs from 5 to the shared parent 2, then goes down through 3
            // to 7, and both ends are listed.
            Assert.Equal(new List<int> { 5, 2, 3, 7 }, oTools.GetServerPath(5, 7));
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }

        [Fact]
        public void GetServerCredentials_DecryptsTheStoredPassword()
        {
            using var db = new TestDatabase();
            // CryptographyKey is process-wide, so its value is saved here and put back in finally.
            string sKey = CConfigurator.CryptographyKey;
            try
            {
                CConfigurator.CryptographyKey = "test-key";
                using (Aes oAes = Aes.Create())
                {
                    // The stored value is built in the form the decryption is expected to read.
                    // The AES key is the SHA-256 hash of the key text, and the value is the random
                    // IV followed by the CBC ciphertext, Base64-encoded.
                    oAes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("test-key"));
                    byte[] baStored = oAes.IV.Concat(oAes.EncryptCbc(Encoding.UTF8.GetBytes("s3cret"), oAes.IV)).ToArray();
                    // Row 1 is complete, row 2 lacks a domain and row 3 lacks a user name; all
                    // three share the same encrypted password.
                    db.Execute("INSERT INTO SERVER_MST (SERVER_ID, SERVER_USER_NAME, SERVER_PASSWORD, SERVER_DOMAIN) VALUES (1, 'svc', $0, 'CORP'), (2, 'svc', $0, NULL), (3, NULL, $0, 'CORP')", Convert.ToBase64String(baStored));
                }
                CBaton oBaton = new CBaton();
                CTools oTools = new CTools(ref oBaton);
                NetworkCredential oCredentials = null;

                Assert.Equal(CEnumerator.ReturnCode.Success, oTools.GetServerCredentials(1, ref oCredentials));
                Assert.Equal(("svc", "s3cret", "CORP"), (oCredentials.UserName, oCredentials.Password, oCredentials.Domain));
                Assert.Equal(CEnumerator.ReturnCode.Success, oTools.GetServerCredentials(2, ref oCredentials));
                // A NULL domain becomes an empty string rather than a failure.
                Assert.Equal(("svc", "s3cret", ""), (oCredentials.UserName, oCredentials.Password, oCredentials.Domain));
                oCredentials = null;
                // A missing user name gives NoDataFound, leaves the credentials null and adds no
                // baton message.
                Assert.Equal(CEnumerator.ReturnCode.NoDataFound, oTools.GetServerCredentials(3, ref oCredentials));
                Assert.Null(oCredentials);
                Assert.Equal(0, oBaton.Messages.Count);
                // An id with no row counts as a failure and records exactly one
                // GetServerCredentialsException message on the baton.
                Assert.Equal(CEnumerator.ReturnCode.Failed, oTools.GetServerCredentials(9, ref oCredentials));
                Assert.Equal(Text(CEnumerator.Modules.Nucleus_Utilities, (int)CEnumerator.Messages.GetServerCredentialsException), (string)Assert.Single(oBaton.Messages.MessageDetails).Message);
                List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
            }
            finally
            {
                CConfigurator.CryptographyKey = sKey;
            }
        }

        [Fact]
        public void GetNativeServerID_ReadsSysConfig_AndThrowsWithoutAValue()
        {
            using var db = new TestDatabase();
            CBaton oBaton = new CBaton();
            CTools oTools = new CTools(ref oBaton);

            // With no SYS_CONFIG row the call throws message 242 of the utilities module; once a
            // row holds NATIVE_SERVER_ID 4, that value is returned.
            Assert.Equal(Text(CEnumerator.Modules.WRENCH_UTILITIES, 242), Assert.Throws<NucleusException>(() => oTools.GetNativeServerID()).Message);
            db.Execute("INSERT INTO SYS_CONFIG (NATIVE_SERVER_ID) VALUES (4)");
            Assert.Equal(4, oTools.GetNativeServerID());
            List<string> lstMessages = new List<string>(); oTools.ExitHandler(null, ref lstMessages);
        }
    }
}
