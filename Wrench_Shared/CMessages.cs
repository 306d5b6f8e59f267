/*
 * Carries the messages of one call. CMessage pairs a code and text with a type, and converts to
 * string implicitly and to int explicitly. CMessages files each message under a process id,
 * defaulting to the current ProcessId, and keeps the latest status of each process in
 * ResponseProcessStatus. DETAIL messages go to a separate ProcessDetails list. Set ProcessId
 * before adding messages that give no process of their own; otherwise they fall under process 0
 * and record no status.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wrench_Shared
{
    public class CMessage
    {
        public int Code;
        public string Text = string.Empty;
        public CEnumerator.ErrorType Type { get; set; } = CEnumerator.ErrorType.Error;

        /// <summary>
        /// Both Length and Contains read Text, which starts as an empty string rather than null.
        /// </summary>
        public int Length => Text.Length;

        public bool Contains(string sValue)
        {
            return Text.Contains(sValue);
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// A null message converts to a null string without throwing, while the int cast below
        /// throws on null.
        /// </summary>
        public static implicit operator string(CMessage oMessage)
        {
            return oMessage?.Text;
        }

        public static explicit operator int(CMessage oMessage)
        {
            return oMessage.Code;
        }
    }

    /// <summary>
    /// A sub-object of a process that a message is about.
    /// </summary>
    public class SubObject
    {
        public int SubObjectType;
        public int SubObjectId;
        public string SubObjectDesc = string.Empty;
        public CMessage oErrorMessage;
    }

    public class CMessageDetail
    {
        public int ProcessId;
        public string ProcessDesc = string.Empty;
        /// <summary>
        /// -1 is not a named Objects member, and the plain Add overloads pass -1 for object type
        /// and object id as well.
        /// </summary>
        public CEnumerator.Objects ObjectType = (CEnumerator.Objects)(-1);
        public int ObjectId = -1;
        public string ObjectDesc = string.Empty;
        public CMessage Message;
        public List<SubObject> SubObject = new List<SubObject>();
    }

    public class CProcessDetail
    {
        public int ProcessId;
        public string ProcessDesc = string.Empty;
        public CEnumerator.Objects ObjectType;
        public int ObjectId;
        public string ObjectDesc = string.Empty;
        public CEnumerator.ReturnCode ProcessStatus;
        public CMessage Message;
    }

    /// <summary>
    /// The messages of one call, each under the process it belongs to, with the status of each process.
    /// </summary>
    public class CMessages
    {
        /// <summary>
        /// This starts at 0, so messages added before ProcessId is set fall under process 0.
        /// </summary>
        private int miProcessId;

        public List<CMessageDetail> MessageDetails = new List<CMessageDetail>();
        public Dictionary<int, int> ResponseProcessStatus = new Dictionary<int, int>();
        public List<CProcessDetail> ProcessDetails = new List<CProcessDetail>();
        public int ProcessStatus;

        /// <summary>
        /// The process that the following messages belong to; a process above 0 is reported with its status.
        /// </summary>
        public int ProcessId
        {
            get { return miProcessId; }
            set
            {
                miProcessId = value;
                // TryAdd keeps an existing entry. ProcessId = 2 records {2: 1}, Add(message) makes
                // it {2: -1}, and setting ProcessId = 2 again leaves it at -1.
                if (value > 0)
                    ResponseProcessStatus.TryAdd(value, (int)CEnumerator.ReturnCode.Success);
            }
        }

        public int Count => MessageDetails.Count;

        public void Add(CMessage oMessage)
        {
            // Each plain message is recorded as an Error that marks the current process Failed.
            Add(oMessage, string.Empty, miProcessId, -1, string.Empty, -1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
        }

        public void Add(string sMessage)
        {
            Add(new CMessage { Text = sMessage });
        }

        public void AddRange(IEnumerable<CMessage> lstMessages)
        {
            foreach (CMessage oMessage in lstMessages)
                Add(oMessage);
        }

        /// <summary>
        /// Records a message under a process and object; a DETAIL message becomes a process detail instead.
        /// A sub-object given on its own joins the list, carrying oSubObjectError when it has no error of its own.
        /// </summary>
        public void Add(CMessage oMessage, string sProcessDesc, int iProcessId, int iObjectId, string sObjectDesc, int iObjectType,
                        List<SubObject> lstSubObject, CEnumerator.MessageType eMessageType, SubObject oSubObject,
                        CEnumerator.ReturnCode eProcessStatus, CMessage oSubObjectError = null)
        {
            // A process id of 0 or below means the current one.
            if (iProcessId <= 0)
                iProcessId = miProcessId;

            // DETAIL entries do not change ResponseProcessStatus, and the sub-object arguments are
            // ignored for them.
            if (eMessageType == CEnumerator.MessageType.DETAIL)
            {
                ProcessDetails.Add(new CProcessDetail
                {
                    ProcessId = iProcessId, ProcessDesc = sProcessDesc, ObjectType = (CEnumerator.Objects)iObjectType,
                    ObjectId = iObjectId, ObjectDesc = sObjectDesc, ProcessStatus = eProcessStatus, Message = oMessage
                });
                return;
            }

            CMessageDetail oDetail = new CMessageDetail
            {
                ProcessId = iProcessId, ProcessDesc = sProcessDesc, ObjectType = (CEnumerator.Objects)iObjectType,
                ObjectId = iObjectId, ObjectDesc = sObjectDesc, Message = oMessage
            };
            if (lstSubObject != null)
                oDetail.SubObject.AddRange(lstSubObject);
            if (oSubObject != null)
            {
                // The given SubObject is changed in place: its own error wins, and oSubObjectError
                // only fills a null one.
                oSubObject.oErrorMessage ??= oSubObjectError;
                oDetail.SubObject.Add(oSubObject);
            }
            MessageDetails.Add(oDetail);

            // The last message of a process sets its status, so a later Success overwrites an
            // earlier Failed. Process 0 gets no entry.
            if (iProcessId > 0)
                ResponseProcessStatus[iProcessId] = (int)eProcessStatus;
        }

        /// <summary>
        /// ProcessDetails, the current ProcessId and ProcessStatus are left as they are. A process
        /// id set again after this starts at Success, because its old entry is gone.
        /// </summary>
        public void Clear()
        {
            MessageDetails.Clear();
            ResponseProcessStatus.Clear();
        }

        public void Clear(CEnumerator.MessageType eMessageType)
        {
            // Any type but DETAIL clears the messages and statuses, not the process details.
            if (eMessageType == CEnumerator.MessageType.DETAIL)
                ProcessDetails.Clear();
            else
                Clear();
        }

        public CMessage[] ToArray()
        {
            // Only MessageDetails are returned, in the order they were added; process details are
            // not included.
            return MessageDetails.Select(x => x.Message).ToArray();
        }
    }
}
