using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Wrench_Shared
{
    /// <summary>
    /// The state of one service call, handed from class to class by reference.
    /// </summary>
    public class CBaton
    {
        public CMessages Messages = new CMessages();

        public List<string> Diagnosis = new List<string>();
        public List<string> OpenDatabaseAnalyser = new List<string>();
        public List<string> QueryAnalyser = new List<string>();
        public List<string> TransAnalyser = new List<string>();
        public List<string> AuditChange = new List<string>();

        public string msLoginName = string.Empty;
        public string sUserName = string.Empty;
        public string msWorkStationID = string.Empty;
        public string msLanguage = "en-US";
        public int miLoginId;
        public int iServerId;

        /// <summary>
        /// The command of the open database connection, if any.
        /// </summary>
        public DbCommand moCMD;

        public TimeZoneInfo clientTimeZone = TimeZoneInfo.Local;
    }
}
