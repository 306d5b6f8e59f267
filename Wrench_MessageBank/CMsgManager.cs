using System.Collections.Generic;
using System.Reflection;
using Wrench_Shared;

namespace Wrench_MessageBank
{
    /// <summary>
    /// Gives the messages of the message bank (Messages.txt, shipped in this assembly).
    /// </summary>
    public static class CMsgManager
    {
        private static readonly CBank moBank = new CBank(Assembly.GetExecutingAssembly(), "Messages.txt");

        /// <summary>
        /// The message of a module by number, its code being module * 10000 + number. With iFillParams 1 the
        /// places {0}, {1}, ... take the parameters (a place without one is left empty); with 0 the text stays as stored.
        /// </summary>
        public static CMessage GetMessage(CEnumerator.Modules eModule, int iMessageNo, List<string> lstParams = null, int iFillParams = 1)
        {
            string sText = moBank.Get(eModule, iMessageNo);
            if (sText == null)
                sText = "Message not defined!";
            else if (iFillParams == 1)
                sText = CBank.Fill(sText, lstParams);
            return new CMessage { Code = (int)eModule * 10000 + iMessageNo, Text = sText };
        }

        /// <summary>
        /// A critical error message with the given text.
        /// </summary>
        public static CMessage MakeMessageCritical(string sMessage)
        {
            return new CMessage { Text = sMessage, Type = CEnumerator.ErrorType.Error };
        }

        /// <summary>
        /// A critical error message made from a message of the bank, keeping its code.
        /// </summary>
        public static CMessage MakeMessageCritical(CMessage oMessage)
        {
            return new CMessage { Code = oMessage.Code, Text = oMessage.Text, Type = CEnumerator.ErrorType.Error };
        }
    }
}
