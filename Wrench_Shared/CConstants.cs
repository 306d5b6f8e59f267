using System;

namespace Wrench_Shared
{
    /// <summary>
    /// Settings shared by every call of the process.
    /// </summary>
    public static class CConstants
    {
        public static int miPerfDiagnostics = -1;
        public static int miQueryAnalyse = -1;
        public static int miQueryAnalyseExecTimeInMilliSecs = 100000;
        public static int miOpenDatabaseAnalyse = -1;
        public static int miTransAnalyse = -1;
        public static DateTime mdtDiagnosticsExpiry = DateTime.MinValue;

        public const string COLON = ":";
    }

    /// <summary>
    /// Message and statement numbers of module ModWrenchUtilities (and ModCoreLibrary).
    /// </summary>
    public static class CErrors
    {
        public const int CONST_EXCEPTION_GENERAL = 1;
        public const int CONST_UTILITIES_NULLINSTANCE = 2;
        public const int CONST_MAP_WEI_EXCEPTION = 3;
        public const int CONST_MAP_WEI_CLASS_ASSEMBLY = 4;
        public const int CONST_MAP_WEI = 5;

        public const int CONST_GET_WEI = 1;
        public const int CONST_MAP_GET_WEI = 2;
    }

    /// <summary>
    /// Folders under the application base.
    /// </summary>
    public static class CTempFolders
    {
        public const string BIN = "bin";
    }

    public class NucleusException : Exception
    {
        public NucleusException(string sMessage) : base(sMessage)
        {
        }
    }
}
