/*
 * Holds the enumerations and number classes that the Wrench modules share; nothing here runs.
 * Other code reads several of these values by number or by name. CBank keys its texts by a Modules
 * member's name plus the number, and CMsgManager builds a message code from a module's value.
 * CMessages keeps ReturnCode values as ints per process, and MakeParm stores DataTypes and
 * DBOperators values as ints in its parameter table. Renaming or renumbering a member therefore
 * changes what those lookups find.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// The enumerations shared by the Wrench modules.
    /// </summary>
    public class CEnumerator
    {
        /// <summary>
        /// CMessages stores these as ints. Setting a ProcessId above 0 starts that process at
        /// Success (1), and a plain Add(CMessage) sets it to Failed (-1). GetFieldValue's -1 for no
        /// matching row has the value of Failed, not of NoDataFound.
        /// </summary>
        public enum ReturnCode
        {
            Failed = -1,
            Success = 1,
            NoDataFound = 2,
            LoopbackSuccess = 3
        }

        /// <summary>
        /// CDBManager passes Start before and Finish after each connection opening and each
        /// statement it runs, so each pair brackets the timed work.
        /// </summary>
        public enum DiagnosisTrigger
        {
            Start = 0,
            Finish = 1
        }

        /// <summary>
        /// The modules whose messages or statements are in the banks take the known module ids (0, 1, 3-10, 12-16, 18, 24, 26).
        /// </summary>
        public enum Modules
        {
            /// <summary>
            /// CBank looks texts up by the member's name, and its dictionary compares case, so
            /// Utilities and UTILITIES find different lines. CMsgManager makes the code from the
            /// value: ModWrenchUtilities (5) with message 3 gives 5 * 10000 + 3 = 50003.
            /// </summary>
            TOOLS = 0,
            Utilities = 1,
            UTILITIES = 3,
            WRENCH_UTILITIES = 4,
            ModWrenchUtilities = 5,
            Module_Utilities = 6,
            Nucleus_Utilities = 7,
            ModCoreLibrary = 8,
            CORE = 9,
            DBMANAGER = 10,
            API = 12,
            DATAFIELDS_ = 13,
            GetObjectDetail = 14,
            Module_PM = 15,
            Module_AdminModule = 16,
            WorkFlow = 18,
            PROCESS = 101,
            NOTIFICATION = 102,
            RULE = 103,
            EDRMS_ACCESS = 104,
            RESOURCE = 105,
            SEARCH_QUERY = 106,
            ROBO = 107,
            Project = 111,
            Enquiry = 112,
            Plan = 113,
            Dtr = 114,
            Mom = 115,
            Cne = 116,
            PersonalFolder = 117,
            TimeSheet = 118,
            Report = 119,
            Masters = 120,
            Post = 121,
            CBS = 122,
            Dashboard = 123,
            PrjStructure = 124,
            Documents = 125,
            Parts = 126,
            Manufacture = 127
        }

        public enum ErrorType
        {
            Error = 1,
            VALIDATION = 2
        }

        /// <summary>
        /// Add sends a DETAIL message to ProcessDetails instead of MessageDetails, and
        /// Clear(DETAIL) empties only that list. The other types are all stored alike.
        /// </summary>
        public enum MessageType
        {
            Error = 1,
            FORCE = 2,
            RESPONSE = 3,
            DETAIL = 4
        }

        public enum Objects
        {
            /// <summary>
            /// The members after Declaration_Document are numbered on from 1 by position, so Part
            /// is 4 and External_Object is 37. Inserting a member shifts every later value.
            /// CMessageDetail's default of -1 has no name here.
            /// </summary>
            Declaration_Document = 1, Execution_Plan, Execution_Task, Part, Change_Request, DCN, Order, Project, Other, Part_Type, Meeting, Item_Report,
            Workflow_Team, Trasmittal, WF_Posting, Update_Notice, CBS, Blog_Post, Workflow_Step, Committee_Item_Report, MOM_Item_Report, Blog, Inventory,
            Store_Issue, Store_Indent, Store_Partpath, Store_Return, Gate_Pass, Discount_Voucher, Purchase_Contract, Supplementary_Contract, Budget,
            Business_Case, Project_Contract_Type, FMSWBSTask, Invalid_Objects, External_Object
        }

        public enum TimeAccuracy
        {
            DATE = 1,
            MIN = 2,
            SEC = 3,
            MILLISECOND = 4,
            /// <summary>
            /// DateTimeSeconds is another name for SEC, and both are 3, so Enum.ToString of 3 may
            /// give either name.
            /// </summary>
            DateTimeSeconds = SEC,
            DayPrecision = 11,
            MinutePrecision = 12,
            SecondPrecision = 13,
            MillisecondsPrecision = 14
        }

        public enum Language
        {
            en_us,
            fr_fr
        }

        public enum CrossModule
        {
            OBJECT_TYPE_DESC
        }

        public enum MathOperator
        {
            ADD = 1,
            SUBTRACT = 2
        }

        public enum CellAlignment
        {
            Left = 1,
            Center = 2,
            Right = 3
        }

        public enum CModuleAudit
        {
            Created = 1,
            Edited = 2,
            Deleted = 3
        }

        /// <summary>
        /// The same number as DBManager.DataTypes for the same kind of value.
        /// </summary>
        public enum CDataType
        {
            /// <summary>
            /// Decimal (2) has no DataTypes member. String, Integer, Double and DateTime match
            /// String, Int32, Double and DateTime there (0, 1, 3, 4).
            /// </summary>
            String = 0,
            Integer = 1,
            Decimal = 2,
            Double = 3,
            DateTime = 4
        }

        public enum WEIMaintenanceMode
        {
            CurrentStatusUpdate = 1
        }

        public enum DocType
        {
            TransferToExisting = 1, TransferToReceipt, TransferToNew, transferfromintransfertostock, TransferToExtendedStock,
            TransferToProvision, transferfromprovisiontotransferorvar, TransferToProvisionFromOriginalControlledSummons,
            InventoryInternal, Disposal, TransferToOriginalControlledSummons, Returns, Cancellation
        }

        public enum AssociationType
        {
            TransferInstats = 1, OtherTransaction, AssociatedProperty, TransferOutStats, TransferOutOriginalControlledSummons, Returns, CancellationReceipt
        }

        /// <summary>
        /// Message numbers of module Module_Utilities.
        /// </summary>
        public enum Wrench_Utilities
        {
            /// <summary>
            /// These are passed as the message number with module Module_Utilities (6), so
            /// Invalid_ServerID gives code 6 * 10000 + 3 = 60003.
            /// </summary>
            AlignText_Exception = 1,
            FillAffectivityDetails_Exception = 2,
            Invalid_ServerID = 3,
            ServerURL_NOT_FOUND = 4
        }

        /// <summary>
        /// Message numbers of module Nucleus_Utilities.
        /// </summary>
        public enum Messages
        {
            /// <summary>
            /// With module Nucleus_Utilities (7), Nucleus_Utilities_InvalidInput (3) gives code
            /// 70003.
            /// </summary>
            GetServerCredentialsException = 1,
            Nucleus_Util_General_Exception = 2,
            Nucleus_Utilities_InvalidInput = 3,
            Nucleus_Utilities_CreateTable_InvalidNonNullable = 4,
            Nucleus_Utilities_CreateTable_AutoIncrement = 5,
            Nucleus_Utilities_CreateTable_InvalidDataType = 6,
            Nucleus_Utilities_FormatDate_Settings = 7
        }

        /// <summary>
        /// Statement numbers of module Nucleus_Utilities.
        /// </summary>
        public enum SQLs
        {
            /// <summary>
            /// GetSQL returns an empty string for a number that the bank does not hold under
            /// Nucleus_Utilities.
            /// </summary>
            Nucleus_Utilities_GetServerCredentials = 1,
            GetDateFormatSetting = 2
        }

        public enum AdminModule
        {
            CLIENT = 1
        }

        public enum WrenchActions
        {
            PM_PROJECT_GET = 1
        }

        public enum AppView
        {
            frmError_Name = 1
        }

        public class Msg
        {
            /// <summary>
            /// This is the same value, 1, as ErrorType.Error and MessageType.Error.
            /// </summary>
            public const int ERROR = 1;
        }

        public class Utilities
        {
            /// <summary>
            /// Each name with time is WithTime and each date-only name is WithOutTime, the two kinds that FormatDate formats.
            /// </summary>
            public enum CustomDateFormat
            {
                None = 0,
                Normal = 1,
                WithOutTime = 2,
                WithTime = 3,
                /// <summary>
                /// The aliases share their kind's value, so DateTime, DateWithTime and the others
                /// equal WithTime (3) in comparisons. A switch cannot hold cases for both WithTime
                /// and DateTime, and ToString of 3 may return any of these names.
                /// </summary>
                DateTime = WithTime,
                MinYearWithTime = WithTime,
                DateWithTime = WithTime,
                ConvertTo_MMM_dd_yyyy_HH_mm_tt = WithTime,
                DateOnly = WithOutTime,
                ConvertTo_MMM_dd_yyyy = WithOutTime,
                YEAR_MONTH_DAY = 4
            }
        }

        public class DBManager
        {
            /// <summary>
            /// The names give the column type as "System." + ToString().
            /// </summary>
            public enum DataTypes
            {
                /// <summary>
                /// MakeParm stores this as an int in its DATATYPE column, and GetSetStatement
                /// converts the time zone only for DateTime (4). The members are declared out of
                /// order: String is 0 and Int32 is 1.
                /// </summary>
                Int32 = 1,
                String = 0,
                Double = 3,
                DateTime = 4,
                Boolean = 5
            }

            public enum DBOperators
            {
                /// <summary>
                /// MakeParm stores this in the OPERATOR column. CDBManager's Where builds every
                /// condition with = and does not read that column.
                /// </summary>
                Equalto = 0
            }
        }

        public class Document
        {
            /// <summary>
            /// This enum has no members, so default(Operations) is 0 with no name.
            /// </summary>
            public enum Operations
            {
            }
        }
    }
}
