/*
 * Runs one service call end to end against a fresh SQLite file. It builds the schema and two seed
 * rows, makes one baton with one CTools on it, and reads two lookups. It then validates an input
 * table, copies the errors onto the baton's messages, calls ExitHandler and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;
using Wrench_Shared;
using Wrench_Utilities;

// A service call as the system makes one: a database, a baton, a few jobs, then ExitHandler.
string sDbPath = Path.Combine(Path.GetTempPath(), "wrench_example.db");
// File.Delete does not throw on a missing file, so each run starts from an empty database.
File.Delete(sDbPath);
// This must be set before any connection opens, because CDBManager reads it each time it opens
// one.
CConfigurator.ConnectionString = "Data Source=" + sDbPath;
using (SqliteConnection oConnection = new SqliteConnection(CConfigurator.ConnectionString))
{
    oConnection.Open();
    SqliteCommand oCommand = oConnection.CreateCommand();
    // Server 1 and login 42 are the rows that the two lookups below ask for.
    oCommand.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"))
        + "INSERT INTO SERVER_MST (SERVER_ID, SERVER_URL) VALUES (1, 'https://wrench.example/server1');"
        + "INSERT INTO LOGIN_DETAILS (LOGIN_ID, IP_ADDRESS) VALUES (42, '127.0.0.1');";
    oCommand.ExecuteNonQuery();
}

CBaton oBaton = new CBaton();
CTools oTools = new CTools(ref oBaton);

Console.WriteLine("Server URL of server 1: " + oTools.GetServerURL(1));
Console.WriteLine("Machine IP of login 42: " + oTools.GetLoginMachineIP(42));

DataSet dsInput = new DataSet();
DataTable dtMain = dsInput.Tables.Add("INPUT_MAIN");
dtMain.Columns.Add("PROCESS_ID", typeof(int));
dtMain.Columns.Add("NAME", typeof(string));
dtMain.Rows.Add(1, "");
List<CMessage> lstErrors = null;
bool bValid = oTools.ValidateInputDataTable(CEnumerator.Modules.PROCESS, ref lstErrors, ref dsInput, "INPUT_MAIN", "PROCESS_ID,NAME", "NAME");
Console.WriteLine("INPUT_MAIN valid: " + bValid);
foreach (CMessage oError in lstErrors)
{
    Console.WriteLine("  " + oError.Code + ": " + oError);
    oBaton.Messages.Add(oError);
}

List<string> lstMessages = new List<string>();
oTools.ExitHandler(null, ref lstMessages);
Console.WriteLine("Messages at the end of the call:");
lstMessages.ForEach(s => Console.WriteLine("  " + s));
// Pooled connections keep the file open, and clearing them lets it be deleted.
SqliteConnection.ClearAllPools();
File.Delete(sDbPath);
