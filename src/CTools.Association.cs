/*
 * Maps a document type code to an association type and a log message from the utilities message
 * bank, and hands both back through ref parameters. Diagnostics start before the lookup and finish
 * on every path. Any exception becomes a general-error message on the shared baton instead of
 * being thrown to the caller.
 */
using System;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_Shared;

namespace Wrench_Utilities
{
    public partial class CTools
    {
        /// <summary>
        /// Both ref arguments are outputs. For a document type with no matching case, neither is
        /// touched, so the caller's values come back as passed in. Several transfer types share one
        /// association type and message: for example, TransferToNew and TransferToReceipt both
        /// yield TransferInstats with the same log text.
        /// </summary>
        public void GetAssociationDescription(int iDocType, ref int iAssoType, ref string sLogMessage)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            List<String> loMsgParams = null;

            try
            {
                // This Start pairs with the Finish in the finally block, so the two always
                // balance, even when the switch throws.
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                
                switch (iDocType)
                {
                    case (int)Wrench_Shared.CEnumerator.DocType.TransferToExisting:
                    case (int)Wrench_Shared.CEnumerator.DocType.TransferToReceipt:
                    case (int)Wrench_Shared.CEnumerator.DocType.TransferToNew:
                    case (int)Wrench_Shared.CEnumerator.DocType.transferfromintransfertostock:
                    case (int)Wrench_Shared.CEnumerator.DocType.TransferToExtendedStock:
                        {
                            // Each case assigns the association type before looking up the
                            // message. If GetMessage or ToString throws, iAssoType already holds
                            // the new value while sLogMessage keeps the caller's value.
                            iAssoType = (int)Wrench_Shared.CEnumerator.AssociationType.TransferInstats;
                            sLogMessage = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, 330, null).ToString();
                            break;
                        }
                    // These provision-related transfers map to OtherTransaction rather than to the
                    // incoming-stock association used by the cases above.
                    case (int)Wrench_Shared.CEnumerator.DocType.TransferToProvision:
                    case (int)Wrench_Shared.CEnumerator.DocType.transferfromprovisiontotransferorvar:
                    case (int)Wrench_Shared.CEnumerator.DocType.TransferToProvisionFromOriginalControlledSummons: //TT ID 51714
                        {
                            iAssoType = (int)Wrench_Shared.CEnumerator.AssociationType.OtherTransaction;
                            sLogMessage = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, 332, null).ToString();
                            break;
                        }
                    case (int)Wrench_Shared.CEnumerator.DocType.InventoryInternal:
                        {
                            iAssoType = (int)Wrench_Shared.CEnumerator.AssociationType.AssociatedProperty;
                            sLogMessage = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, 328, null).ToString();
                            break;
                        }
                    case (int)Wrench_Shared.CEnumerator.DocType.Disposal:
                        {
                            iAssoType = (int)Wrench_Shared.CEnumerator.AssociationType.TransferOutStats;
                            sLogMessage = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, 331, null).ToString();
                            break;
                        }
                    case (int)Wrench_Shared.CEnumerator.DocType.TransferToOriginalControlledSummons:
                        {
                            iAssoType = (int)Wrench_Shared.CEnumerator.AssociationType.TransferOutOriginalControlledSummons;
                            sLogMessage = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, 329, null).ToString();
                            break;
                        }
                    case (int)Wrench_Shared.CEnumerator.DocType.Returns: //TT ID 52067
                        {
                            iAssoType = (int)Wrench_Shared.CEnumerator.AssociationType.Returns;
                            sLogMessage = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, 333, null).ToString();
                            break;
                        }
                    case (int)Wrench_Shared.CEnumerator.DocType.Cancellation: //IMS_ID 1323752
                        {
                            iAssoType = (int)Wrench_Shared.CEnumerator.AssociationType.CancellationReceipt;
                            sLogMessage = CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModWrenchUtilities, 1416, null).ToString();
                            break;
                        }
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes the single parameter of the general error message,
                // which is added to the baton's message list. The method itself still returns
                // normally.
                loMsgParams = new List<String>() { oException.Message };

                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ModCoreLibrary, CErrors.CONST_EXCEPTION_GENERAL, loMsgParams));
            }
            finally
            {
                // Finish runs whether or not the lookup failed. Nulling the locals afterwards only
                // drops references.
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Finish);
                loDiag = null;
                loMsgParams = null;
            }
        }
    }
}
