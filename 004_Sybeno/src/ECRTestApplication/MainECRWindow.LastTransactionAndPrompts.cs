/*
 * Fills this form's controls from the result objects held by _PedServices and collects operator
 * answers to terminal prompts. The last-transaction display copies each field from
 * _GetLastTxnDataPublisher into its text box. Some codes go through Util helpers first, and three
 * scaled digit strings get a comma inserted as a decimal separator. The partial-authorisation,
 * AVS-rejection and suspected-fraud prompts show a modal dialog and store 0 or 1 in the matching
 * publisher's input field. They then start a background thread that calls the service's
 * Set...Status method, unless the previous thread for that prompt is still running. The smaller
 * methods show the enablement, IP address, server and wait-event states with green or red text,
 * and several pass their publisher's diagnostic code to DisplayDiagRequestResult.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Sybeno.ECRTestApplication.ECRUtil;
using Sybeno.ECRTestApplication.Services;

namespace ECRTestApplication
{
    public partial class MainECRWindow : Form
    {
        /// <summary>
        /// Reads _GetLastTxnDataPublisher field by field and assigns the text boxes of the
        /// last-transaction and transaction-response panels. It sets control properties directly,
        /// so under WinForms rules it must run on the thread that created the form. Fields whose
        /// conversion can throw are wrapped one by one, so one bad field does not stop the rest of
        /// the panel from being filled.
        /// </summary>
        private void DisplayGetLastTxnDataResult()
        {
            //GetLastTransactionData Response

            try
            {
                // short.Parse throws on a null, empty, non-numeric or out-of-range string. The
                // catch only writes the message to the console, so the text box keeps whatever it
                // showed before.
                TB_GLTD_TransactionType.Text = Util.GetTransactionTypeString(short.Parse(_PedServices._GetLastTxnDataPublisher.TransactionTypeOut));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            TB_GLTD_Amount1.Text = _PedServices._GetLastTxnDataPublisher.Amount1Out;
            TB_GLTD_Amount1Label.Text = _PedServices._GetLastTxnDataPublisher.Amount1LabelOut;
            TB_GLTD_CommercialCode.Text = _PedServices._GetLastTxnDataPublisher.CommercialCodeOut;
            TB_GLTD_SuspectedFraudIndicator.Text = _PedServices._GetLastTxnDataPublisher.SuspectedFraudIndicatorOut.ToString();

            //DoTransaction Response

            try
            {
                // Same parse-and-catch pattern as the transaction type. A status that fails to
                // parse leaves the previous text in place.
                TB_DoTxnResp_TransactionStatus.Text = Util.GetTransactionStatusString(short.Parse(_PedServices._GetLastTxnDataPublisher.TransactionStatusOut));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }


            TB_DoTxnResp_MessageNumber.Text = _PedServices._GetLastTxnDataPublisher.MessageNumberOut;

            TB_DoTxnResp_EntryMethod.Text = Util.GetEntryMethodString(_PedServices._GetLastTxnDataPublisher.EntryMethodOut);

            TB_DoTxnResp_AcquirerMerchantID.Text = _PedServices._GetLastTxnDataPublisher.AcquirerMerchantIDOut;

            TB_DoTxnResp_DateTime.Text = _PedServices._GetLastTxnDataPublisher.DateTimeOut;

            TB_DoTxnResp_CardSchemeName.Text = _PedServices._GetLastTxnDataPublisher.CardSchemeNameOut;

            TB_DoTxnResp_PAN.Text = _PedServices._GetLastTxnDataPublisher.PANOut;

            TB_DoTxnResp_StartDate.Text = _PedServices._GetLastTxnDataPublisher.StartDateOut;

            TB_DoTxnResp_ExpiryDate.Text = _PedServices._GetLastTxnDataPublisher.ExpiryDateOut;

            TB_DoTxnResp_AuthorisationCode.Text = _PedServices._GetLastTxnDataPublisher.AuthorisationCodeOut;

            TB_DoTxnResp_AcquirerResponseCode.Text = _PedServices._GetLastTxnDataPublisher.AcquirerResponseCodeOut;

            TB_DoTxnResp_MerchantName.Text = _PedServices._GetLastTxnDataPublisher.MerchantNameOut;

            TB_DoTxnResp_MerchantAddress1.Text = _PedServices._GetLastTxnDataPublisher.MerchantAddress1Out;

            TB_DoTxnResp_MerchantAddress2.Text = _PedServices._GetLastTxnDataPublisher.MerchantAddress2Out;

            TB_DoTxnResp_MerchantAddress3.Text = _PedServices._GetLastTxnDataPublisher.MerchantAddress3Out;

            TB_DoTxnResp_MerchantAddress4.Text = _PedServices._GetLastTxnDataPublisher.MerchantAddress4Out;

            TB_DoTxnResp_TransactionCurrencyCode.Text = Util.GetCurrencySymbol(_PedServices._GetLastTxnDataPublisher.TransactionCurrencyCodeOut);

            TB_DoTxnResp_TransactionCurrencyExp.Text = _PedServices._GetLastTxnDataPublisher.TransactionCurrencyExponentOut.ToString();

            TB_DoTxnResp_CardCurrencyCode.Text = Util.GetCurrencySymbol(_PedServices._GetLastTxnDataPublisher.CardCurrencyCodeOut);

            TB_DoTxnResp_CardCurrencyExp.Text = _PedServices._GetLastTxnDataPublisher.CardCurrencyExponentOut.ToString();

            TB_DoTxnResp_TotalAmount.Text = _PedServices._GetLastTxnDataPublisher.TotalAmountOut;

            TB_DoTxnResp_AdditionalAmount.Text = _PedServices._GetLastTxnDataPublisher.AdditionalAmountOut;

            TB_DoTxnResp_EMVCardExpiryDate.Text = _PedServices._GetLastTxnDataPublisher.EMVCardExpirationDateOut;

            TB_DoTxnResp_AppEffectiveDate.Text = _PedServices._GetLastTxnDataPublisher.AppEffectiveDateOut;

            TB_DoTxnResp_AID.Text = _PedServices._GetLastTxnDataPublisher.AIDOut;

            TB_DoTxnResp_AppPreferredName.Text = _PedServices._GetLastTxnDataPublisher.AppPreferredNameOut;

            TB_DoTxnResp_AppLabel.Text = _PedServices._GetLastTxnDataPublisher.AppLabelOut;

            TB_DoTxnResp_TerminalIdentifier.Text = _PedServices._GetLastTxnDataPublisher.TerminalIdentifierOut;

            TB_DoTxnResp_EMVTransactionType.Text = _PedServices._GetLastTxnDataPublisher.EMVTransactionTypeOut;

            TB_DoTxnResp_AppCryptogram.Text = _PedServices._GetLastTxnDataPublisher.AppCryptogramOut;

            TB_DoTxnResp_RetrievalReferenceNum.Text = _PedServices._GetLastTxnDataPublisher.RetrievalReferenceNumberOut;

            TB_DoTxnResp_InvoiceNumber.Text = _PedServices._GetLastTxnDataPublisher.InvoiceNumberOut;

            TB_DoTxnResp_BatchNumber.Text = _PedServices._GetLastTxnDataPublisher.BatchNumberOut;

            TB_DoTxnResp_AcquirerName.Text = _PedServices._GetLastTxnDataPublisher.AcquirerNameOut;

            TB_DoTxnResp_CustomLine1.Text = _PedServices._GetLastTxnDataPublisher.CustomLine1Out;

            TB_DoTxnResp_CustomLine2.Text = _PedServices._GetLastTxnDataPublisher.CustomLine2Out;

            TB_DoTxnResp_CustomLine3.Text = _PedServices._GetLastTxnDataPublisher.CustomLine3Out;

            TB_DoTxnResp_CustomLine4.Text = _PedServices._GetLastTxnDataPublisher.CustomLine4Out;

            TB_DoTxnResp_IsDCCTransaction.Text = Util.GetBoolString(_PedServices._GetLastTxnDataPublisher.IsDCCTransactionOut);

            TB_DoTxnResp_DCCAmount.Text = _PedServices._GetLastTxnDataPublisher.DCCAmountOut;

            // ConversionRateOut holds the rate as plain digits scaled by FXExponentAppliedOut
            // decimal places. When the string is empty, this block is skipped and the box keeps
            // its earlier text. The three branches below cover digits fewer than, equal to, or
            // more than the exponent.
            if (_PedServices._GetLastTxnDataPublisher.ConversionRateOut.Length != 0)
            {
                // When there are fewer digits than decimal places, leading zeros are added first.
                // For example, "5" with exponent 3 gets 3 - 1 = 2 zeros, giving "005", and then
                // "0," in front gives "0,005".
                if (_PedServices._GetLastTxnDataPublisher.ConversionRateOut.Length < _PedServices._GetLastTxnDataPublisher.FXExponentAppliedOut)
                {
                    int ConversionRateDigitsRequired = _PedServices._GetLastTxnDataPublisher.FXExponentAppliedOut - _PedServices._GetLastTxnDataPublisher.ConversionRateOut.Length;
                    string ConversionRateRawvalue = _PedServices._GetLastTxnDataPublisher.ConversionRateOut;
                    for (int i = 0; i < ConversionRateDigitsRequired; i++)
                    {
                        ConversionRateRawvalue = ConversionRateRawvalue.Insert(0, "0");
                    }
                    ConversionRateRawvalue = ConversionRateRawvalue.Insert(0, "0,");
                    TB_DoTxnResp_ConversionRate.Text = ConversionRateRawvalue;
                }
                else if (_PedServices._GetLastTxnDataPublisher.ConversionRateOut.Length == _PedServices._GetLastTxnDataPublisher.FXExponentAppliedOut)
                {
                    // Equal lengths make the insert index 0, so the digits all become the
                    // fraction. For example, "123" with exponent 3 becomes "0,123".
                    TB_DoTxnResp_ConversionRate.Text = _PedServices._GetLastTxnDataPublisher.ConversionRateOut.Insert(_PedServices._GetLastTxnDataPublisher.ConversionRateOut.Length - _PedServices._GetLastTxnDataPublisher.FXExponentAppliedOut, "0,");
                }
                else
                {
                    // When there are more digits than decimal places, the comma goes exponent
                    // places from the right. For example, "12345" with exponent 4 is split at
                    // index 1, giving "1,2345". The separator is always a literal comma, whatever
                    // the current culture.
                    TB_DoTxnResp_ConversionRate.Text = _PedServices._GetLastTxnDataPublisher.ConversionRateOut.Insert(_PedServices._GetLastTxnDataPublisher.ConversionRateOut.Length - _PedServices._GetLastTxnDataPublisher.FXExponentAppliedOut, ",");
                }
            }

            TB_DoTxnResp_FXExponentApplied.Text = _PedServices._GetLastTxnDataPublisher.FXExponentAppliedOut.ToString();

            // The commission uses the same three-way formatting, scaled by
            // TerminalCurrencyExponentOut rather than the FX exponent.
            if (_PedServices._GetLastTxnDataPublisher.CommissionOut.Length != 0)
            {
                // For example, with exponent 2, "7" becomes "0,07", "75" becomes "0,75" and "1250"
                // becomes "12,50".
                if (_PedServices._GetLastTxnDataPublisher.CommissionOut.Length < _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut)
                {
                    int CommissionOutDigitsRequired = _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut - _PedServices._GetLastTxnDataPublisher.CommissionOut.Length;
                    string CommissionOutrawvalue = _PedServices._GetLastTxnDataPublisher.CommissionOut;
                    for (int i = 0; i < CommissionOutDigitsRequired; i++)
                    {
                        CommissionOutrawvalue = CommissionOutrawvalue.Insert(0, "0");
                    }
                    CommissionOutrawvalue = CommissionOutrawvalue.Insert(0, "0,");
                    TB_DoTxnResp_Commision.Text = CommissionOutrawvalue;
                }
                else if (_PedServices._GetLastTxnDataPublisher.CommissionOut.Length == _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut)
                {
                    TB_DoTxnResp_Commision.Text = _PedServices._GetLastTxnDataPublisher.CommissionOut.Insert(_PedServices._GetLastTxnDataPublisher.CommissionOut.Length - _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut, "0,");
                }
                else
                {
                    TB_DoTxnResp_Commision.Text = _PedServices._GetLastTxnDataPublisher.CommissionOut.Insert(_PedServices._GetLastTxnDataPublisher.CommissionOut.Length - _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut, ",");
                }
            }

            TB_DoTxnResp_TerminalCountryCode.Text = _PedServices._GetLastTxnDataPublisher.TerminalCountryCodeOut;

            TB_DoTxnResp_TerminalCurrencyCode.Text = Util.GetCurrencySymbol(_PedServices._GetLastTxnDataPublisher.TerminalCurrencyCodeOut);

            TB_DoTxnResp_TerminalCurrencyExp.Text = _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut.ToString();

            // The FX markup is also scaled by the terminal currency exponent, so the same examples
            // apply: "7" becomes "0,07" and "1250" becomes "12,50" at exponent 2.
            if (_PedServices._GetLastTxnDataPublisher.FXMarkupOut.Length != 0)
            {
                if (_PedServices._GetLastTxnDataPublisher.FXMarkupOut.Length < _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut)
                {
                    int FXMarkupDigitsRequired = _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut - _PedServices._GetLastTxnDataPublisher.FXMarkupOut.Length;
                    string FXMarkuprawvalue = _PedServices._GetLastTxnDataPublisher.FXMarkupOut;
                    for (int i = 0; i < FXMarkupDigitsRequired; i++)
                    {
                        FXMarkuprawvalue = FXMarkuprawvalue.Insert(0, "0");
                    }
                    FXMarkuprawvalue = FXMarkuprawvalue.Insert(0, "0,");
                    TB_DoTxnResp_FXMarkup.Text = FXMarkuprawvalue;
                }
                else if (_PedServices._GetLastTxnDataPublisher.FXMarkupOut.Length == _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut)
                {
                    TB_DoTxnResp_FXMarkup.Text = _PedServices._GetLastTxnDataPublisher.FXMarkupOut.Insert(_PedServices._GetLastTxnDataPublisher.FXMarkupOut.Length - _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut, "0,");
                }
                else
                {
                    TB_DoTxnResp_FXMarkup.Text = _PedServices._GetLastTxnDataPublisher.FXMarkupOut.Insert(_PedServices._GetLastTxnDataPublisher.FXMarkupOut.Length - _PedServices._GetLastTxnDataPublisher.TerminalCurrencyExponentOut, ",");
                }
            }

            TB_DoTxnResp_PANSequenceNumber.Text = _PedServices._GetLastTxnDataPublisher.PANsequenceNumberOut;

            TB_DoTxnResp_CashierID.Text = _PedServices._GetLastTxnDataPublisher.CashierIdentifierOut;

            TB_DoTxnResp_Table_ID.Text = _PedServices._GetLastTxnDataPublisher.TableIdentifierOut;

            TB_DoTxnResp_CardholderName.Text = _PedServices._GetLastTxnDataPublisher.CardholderNameOut;

            TB_DoTxnResp_AvailableBalance.Text = _PedServices._GetLastTxnDataPublisher.AvailableBalanceOut;

            TB_DoTxnResp_PreAuthRefNum.Text = _PedServices._GetLastTxnDataPublisher.PreAuthRefNumOut;

            TB_DoTxnResp_HostText.Text = _PedServices._GetLastTxnDataPublisher.HostTextOut;

            // Any exception from the bool conversion is logged to the console, and the box keeps
            // its previous text.
            try
            {
                TB_DoTxnResp_IsTaxFreeRequired.Text = Util.GetBoolString(_PedServices._GetLastTxnDataPublisher.IsTaxFreeRequiredOut);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            try
            {

                TB_DoTxnResp_IsExchangeRateUpdateRequired.Text = Util.GetBoolString(_PedServices._GetLastTxnDataPublisher.IsExchangeRateUpdateRequired);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            TB_DoTxnResp_ApplicationID.Text = _PedServices._GetLastTxnDataPublisher.ApplicationIDOut;

            TB_DoTxnResp_CommercialCodeData.Text = _PedServices._GetLastTxnDataPublisher.CommercialCodeDataOut;

            TB_DoTxnResp_DonationAmount.Text = _PedServices._GetLastTxnDataPublisher.DonationAmountOut;

            TB_DoTxnResp_AVSResponse.Text = _PedServices._GetLastTxnDataPublisher.AVSResponseOut;

            TB_DoTxnResp_PartialAuthAmount.Text = _PedServices._GetLastTxnDataPublisher.PartialAuthAmountOut;

            // Called after all the fields are set, so the diagnostic outcome of the request is
            // shown alongside the data it came with.
            DisplayDiagRequestResult(_PedServices._GetLastTxnDataPublisher.DiagRequestOut);
        }

        /// <summary>
        /// Handles the terminal's partial-authorisation prompt in three steps. It fetches the
        /// prompt data, asks the operator to accept or decline, then sends the answer back on a
        /// separate thread so the UI thread is not blocked by the send.
        /// </summary>
        private void DisplayPartialAuthMsg()
        {
            // Loads the publisher's output fields first, so the dialog below shows the current
            // merchant ID and partially authorised amount.
            _PedServices.GetPartialAuthorisationData();

				AcceptDeclineDilog dlg = new AcceptDeclineDilog("Partial Authorisation", "Host Partial Authorisation\nMID: " + _PedServices._PartialAuthorisationPublisher.AcquirerMerchantIDOut + "\nAmount: " + _PedServices._PartialAuthorisationPublisher.PartialAuthAmountOut);
				// Only OK counts as acceptance and is stored as 0. Any other result, such as
				// cancelling or closing the dialog, is stored as 1.
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					_PedServices._PartialAuthorisationPublisher.PartialAuthStatusIn = 0;
				}
				else
				{
					_PedServices._PartialAuthorisationPublisher.PartialAuthStatusIn = 1;
				}
				// A form shown with ShowDialog is only hidden when it closes, not disposed, so it
				// is disposed explicitly here.
				dlg.Dispose();

				// A new sender thread is started only when none exists yet or the last one has
				// finished. If one is still alive, the status just stored stays in the publisher
				// and no second send is started.
				if (SetPartialAuthStatusThread == null || !SetPartialAuthStatusThread.IsAlive)
				{
					SetPartialAuthStatusThread = null;
					SetPartialAuthStatusThread = new Thread(new ThreadStart(_PedServices.SetPartialAuthStatus));
					SetPartialAuthStatusThread.Start();
				}
        }

        /// <summary>
        /// Follows the same pattern as the partial-authorisation prompt, using the AVS response
        /// from the terminal.
        /// </summary>
        private void DisplayAVSRejectionMsg()
        {
            _PedServices.GetAVSRejectionData();

            AcceptDeclineDilog dlg = new AcceptDeclineDilog("AVS Rejection", "AVS Rejection\n\nAVS Resp: " + _PedServices._AVSRejectionPublisher.AVSResponseOut);
            // OK stores 0, and every other dialog result stores 1.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _PedServices._AVSRejectionPublisher.AVSRejectionStatusIn = 0;
            }
            else
            {
                _PedServices._AVSRejectionPublisher.AVSRejectionStatusIn = 1;
            }
            dlg.Dispose();

			// Guards against overlapping sends in the same way as SetPartialAuthStatusThread.
			if (SetAVSRejectionStatusThread == null || !SetAVSRejectionStatusThread.IsAlive)
			{
				SetAVSRejectionStatusThread = null;
				SetAVSRejectionStatusThread = new Thread(new ThreadStart(_PedServices.SetAVSRejectionStatus));
				SetAVSRejectionStatusThread.Start();
			}
        }

        /// <summary>
        /// Unlike the other two prompts, this one fetches no data before asking. It uses a standard
        /// MessageBox, so there is nothing to dispose.
        /// </summary>
        private void DisplaySuspectedFraudMsg()
        {
            DialogResult drst = MessageBox.Show("Void due to suspected Fraud?", "Suspected Fraud", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            // Yes, meaning void the transaction, is stored as 0, and No is stored as 1.
            if (drst == DialogResult.Yes)
            {
                _PedServices._SuspectedFraudPublisher.SuspectedFrdStatusIn = 0;
            }
            else
            {
                _PedServices._SuspectedFraudPublisher.SuspectedFrdStatusIn = 1;
            }

            // Only one sender thread runs at a time for this prompt, just as for the other two.
            if (SetSuspectedFraudStatusThread == null || !SetSuspectedFraudStatusThread.IsAlive)
            {
                SetSuspectedFraudStatusThread = null;
                SetSuspectedFraudStatusThread = new Thread(new ThreadStart(_PedServices.SetSuspectedFraudStatus));
                SetSuspectedFraudStatusThread.Start();
            }
        }

        /// <summary>
        /// Green is used only for result 1. A result of 0 or any unexpected value is shown in red.
        /// </summary>
        private void DisplayCheckApplicationEnablementResult()
        {
            TB_CheckAppEnablementResult.ForeColor = (_PedServices._ApplicationEnablementPublisher.EnablementResultOut == 1) ? Color.Green : Color.Red;

            switch (_PedServices._ApplicationEnablementPublisher.EnablementResultOut)
            {
                case 0: TB_CheckAppEnablementResult.Text = "Application Not Enabled"; break;
                case 1: TB_CheckAppEnablementResult.Text = "Application Enabled"; break;
                // Values other than 0 and 1 show as "Unknown" rather than throwing.
                default: TB_CheckAppEnablementResult.Text = "Unknown"; break;
            }

            DisplayDiagRequestResult(_PedServices._ApplicationEnablementPublisher.DiagRequestOut);
        }

        private void DisplaySetTerminalIPAddressResult()
        {
            // A null and an empty address are treated the same, and both show the red "No IP
            // Address Is Set" text.
            if ((_PedServices._SetTerminalIPAddressPublisher.IPAddressOut == null) || (_PedServices._SetTerminalIPAddressPublisher.IPAddressOut == ""))
            {
                Lab_CurrentPedIPAddressVal.ForeColor = System.Drawing.Color.Red;
                Lab_CurrentPedIPAddressVal.Text = "No IP Address Is Set";
            }
            else
            {
                Lab_CurrentPedIPAddressVal.ForeColor = System.Drawing.Color.Green;
                Lab_CurrentPedIPAddressVal.Text = _PedServices._SetTerminalIPAddressPublisher.IPAddressOut;
            }

            DisplayDiagRequestResult(_PedServices._SetTerminalIPAddressPublisher.DiagRequestOut);
        }

        /// <summary>
        /// Only the diagnostic code is shown for the certificate request.
        /// </summary>
        private void DisplaySSLCertificateResult()
        {
            DisplayDiagRequestResult(_PedServices._SSLCertificatePublisher.DiagRequestOut);
        }

        /// <summary>
        /// Only the diagnostic code is shown for the receipt-print initialisation.
        /// </summary>
        private void DisplayInitTxnReceiptPrintResult()
        {
            DisplayDiagRequestResult(_PedServices._InitTxnReceiptPrintPublisher.DiagRequestOut);
        }

        /// <summary>
        /// Reads the status from _TerminalEventPublisher. Only status 1 turns the label green.
        /// </summary>
        private void DisplayServerStateResult()
        {
            Lab_ServerStatusVal.ForeColor = (_PedServices._TerminalEventPublisher.ServerStatusOut == 1) ? System.Drawing.Color.Green : System.Drawing.Color.Red;
            switch (_PedServices._TerminalEventPublisher.ServerStatusOut)
            {
                case 0: Lab_ServerStatusVal.Text = "Server Down"; break;
                case 1: Lab_ServerStatusVal.Text = "Server Started"; break;
                default: Lab_ServerStatusVal.Text = "Unknown Status"; break;
            }
        }

        /// <summary>
        /// A diagnostic code of 0 is treated as success and shown in green, and any other code is
        /// shown in red. The wording comes from Util.GetDiagRequestString.
        /// </summary>
        private void DisplayWaitTerminalEventResult()
        {
            Lab_WaitEventStatusVal.ForeColor = (_PedServices._TerminalEventPublisher.DiagRequestOut == 0) ? System.Drawing.Color.Green : System.Drawing.Color.Red;
            Lab_WaitEventStatusVal.Text = Util.GetDiagRequestString(_PedServices._TerminalEventPublisher.DiagRequestOut);
        }

        /// <summary>
        /// Only the text is cleared. The colour set by the last DisplayWaitTerminalEventResult
        /// stays on the label.
        /// </summary>
        private void ClearWaitTerminalEventStatus()
        {
            Lab_WaitEventStatusVal.Text = "";
        }
    }
}
