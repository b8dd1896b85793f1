/*
 * Most methods here copy results that _PedServices has left in its publisher objects into the
 * form: each one reads one publisher's Out properties, fills the matching text boxes, and passes
 * that publisher's DiagRequestOut to DisplayDiagRequestResult. Several of them also switch tabs
 * and show a modal message box. The handlers for terminal events start
 * _PedServices.WaitTerminalEvent on a new WaitEventThread when none is alive, so the form keeps
 * listening for the next event. Amounts that arrive as digit strings with a separate exponent are
 * turned into decimal-comma text by one repeated pad-and-insert pattern. The file also appends
 * print-job lines to a rich text box, writes that text to a file, sets the window title from the
 * transaction status, and disposes the form's components.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Sybeno.ECRTestApplication.ECRUtil;
using System.Drawing.Printing;

namespace ECRTestApplication
{
	/// <summary>
	/// MainECRWindow is a C# Windows Forms window. It has been written to
	/// emulate part of a point-of-sale (POS) or Ecr application to control a PED in ECR mode.
	/// Rather than show a flat browser style of the facilities, this Ecr app has been
	/// organised according to task. It can be seen that general services can be accessed
	/// before, during or after a transaction. The transaction section will only
	/// be selectable from the General Service page as there are only a few operations
	/// that can be performed afterwards.
	/// </summary>
	/// <remarks>The application design  
	/// There is one base pages and one tab page in the Ecr application. The main page has
	/// the title, System Services and Link/Unlink command buttons and status messages.
	/// The General Services tab page has buttons for PED control, Graphics and Licences, 
	/// Reporting Configuration and Diagnostics etc. </remarks>
	public	partial class MainECRWindow : System.Windows.Forms.Form
	{

		#region    event methods

		/// <summary>
		/// Display Receipt Information result
		/// </summary>
		private void DisplayReceiptInformationResult()
		{
			// Signature Pane
			TB_DoTxnResp_EntryMethod.Text = Util.GetEntryMethodString(_PedServices._SignaturePublisher.EntryMethodOut);
			// Nothing is cleared before these assignments, so every box in the signature pane is
			// overwritten with whatever _SignaturePublisher holds at this moment.
			TB_DoTxnResp_AcquirerMerchantID.Text = _PedServices._SignaturePublisher.AcquirerMerchantIDOut;
			TB_DoTxnResp_DateTime.Text = _PedServices._SignaturePublisher.DateTimeOut;
			TB_DoTxnResp_CardSchemeName.Text = _PedServices._SignaturePublisher.CardSchemeNameOut;
			TB_DoTxnResp_PAN.Text = _PedServices._SignaturePublisher.PANOut;
			TB_DoTxnResp_StartDate.Text = _PedServices._SignaturePublisher.StartDateOut;
			TB_DoTxnResp_ExpiryDate.Text = _PedServices._SignaturePublisher.ExpiryDateOut;
			TB_DoTxnResp_AuthorisationCode.Text = _PedServices._SignaturePublisher.AuthorisationCodeOut;
			TB_DoTxnResp_AcquirerResponseCode.Text = _PedServices._SignaturePublisher.AcquirerResponseCodeOut;
			TB_DoTxnResp_MerchantName.Text = _PedServices._SignaturePublisher.MerchantNameOut;
			TB_DoTxnResp_MerchantAddress1.Text = _PedServices._SignaturePublisher.MerchantAddress1Out;
			TB_DoTxnResp_MerchantAddress2.Text = _PedServices._SignaturePublisher.MerchantAddress2Out;
			TB_DoTxnResp_MerchantAddress3.Text = _PedServices._SignaturePublisher.MerchantAddress3Out;
			TB_DoTxnResp_MerchantAddress4.Text = _PedServices._SignaturePublisher.MerchantAddress4Out;
			// Currency codes go through Util.GetCurrencySymbol, while the matching exponents are
			// shown as plain numbers through ToString.
			TB_DoTxnResp_TransactionCurrencyCode.Text = Util.GetCurrencySymbol(_PedServices._SignaturePublisher.TransactionCurrencyCodeOut);
			TB_DoTxnResp_TransactionCurrencyExp.Text= _PedServices._SignaturePublisher.TransactionCurrencyExponentOut.ToString();
			TB_DoTxnResp_CardCurrencyCode.Text = Util.GetCurrencySymbol(_PedServices._SignaturePublisher.CardCurrencyCodeOut);
			TB_DoTxnResp_CardCurrencyExp.Text = _PedServices._SignaturePublisher.CardCurrencyExponentOut.ToString();
			TB_DoTxnResp_TotalAmount.Text = _PedServices._SignaturePublisher.TotalAmountOut;
			TB_DoTxnResp_AdditionalAmount.Text = _PedServices._SignaturePublisher.AdditionalAmountOut;
			TB_DoTxnResp_EMVCardExpiryDate.Text = _PedServices._SignaturePublisher.EMVCardExpirationDateOut;
			TB_DoTxnResp_AppEffectiveDate.Text = _PedServices._SignaturePublisher.AppEffectiveDateOut;
			TB_DoTxnResp_AID.Text = _PedServices._SignaturePublisher.AIDOut;
			TB_DoTxnResp_AppPreferredName.Text = _PedServices._SignaturePublisher.AppPreferredNameOut;
			TB_DoTxnResp_AppLabel.Text = _PedServices._SignaturePublisher.AppLabelOut;
			TB_DoTxnResp_TerminalIdentifier.Text = _PedServices._SignaturePublisher.TerminalIdentifierOut;
			TB_DoTxnResp_EMVTransactionType.Text = _PedServices._SignaturePublisher.EMVTransactionTypeOut;
			TB_DoTxnResp_AppCryptogram.Text = _PedServices._SignaturePublisher.AppCryptogramOut;
			TB_DoTxnResp_RetrievalReferenceNum.Text = _PedServices._SignaturePublisher.RetrievalReferenceNumberOut;
			TB_DoTxnResp_InvoiceNumber.Text = _PedServices._SignaturePublisher.InvoiceNumberOut;
			TB_DoTxnResp_BatchNumber.Text = _PedServices._SignaturePublisher.BatchNumberOut;
			TB_DoTxnResp_AcquirerName.Text = _PedServices._SignaturePublisher.AcquirerNameOut;
			TB_DoTxnResp_CustomLine1.Text = _PedServices._SignaturePublisher.CustomLine1Out;
			TB_DoTxnResp_CustomLine2.Text = _PedServices._SignaturePublisher.CustomLine2Out;
			TB_DoTxnResp_CustomLine3.Text = _PedServices._SignaturePublisher.CustomLine3Out;
			TB_DoTxnResp_CustomLine4.Text = _PedServices._SignaturePublisher.CustomLine4Out;
			// The DCC flag is a boolean, so Util.GetBoolString turns it into text before it is
			// shown.
			TB_DoTxnResp_IsDCCTransaction.Text = Util.GetBoolString(_PedServices._SignaturePublisher.IsDCCTransactionOut);
			TB_DoTxnResp_DCCAmount.Text = _PedServices._SignaturePublisher.DCCAmountOut;
		    // The conversion rate arrives as a digit string with FXExponentAppliedOut implied
		    // decimals. If the string is shorter than the exponent, it is zero-padded and prefixed
		    // with "0,". If its length equals the exponent, "0," is inserted at position 0. If it
		    // is longer, "," is inserted that many digits from the end. For example, "845210" with
		    // exponent 4 becomes "84,5210", "1234" with exponent 4 becomes "0,1234", and exponent
		    // 0 gives "845210,". An empty string skips the whole block, so the box keeps its
		    // previous text.
		    if (_PedServices._SignaturePublisher.ConversionRateOut.Length != 0) {
        if (_PedServices._SignaturePublisher.ConversionRateOut.Length < _PedServices._SignaturePublisher.FXExponentAppliedOut) {
          // This is the number of leading zeros needed. For example, "7" with exponent 3 gives 2
          // zeros, then "007", then "0,007".
          int shiftingcount = _PedServices._SignaturePublisher.FXExponentAppliedOut - _PedServices._SignaturePublisher.ConversionRateOut.Length;

          string pom = _PedServices._SignaturePublisher.ConversionRateOut;
          // Each pass inserts a single "0" at the front, so the loop runs exactly shiftingcount
          // times.
          for (int i = 0; i < shiftingcount; i++) pom = pom.Insert(0, "0");
          pom = pom.Insert(0, "0,");
          TB_DoTxnResp_ConversionRate.Text = pom;
        }
        else if (_PedServices._SignaturePublisher.ConversionRateOut.Length == _PedServices._SignaturePublisher.FXExponentAppliedOut)
          TB_DoTxnResp_ConversionRate.Text = _PedServices._SignaturePublisher.ConversionRateOut.Insert(_PedServices._SignaturePublisher.ConversionRateOut.Length - _PedServices._SignaturePublisher.FXExponentAppliedOut, "0,");
        else
          TB_DoTxnResp_ConversionRate.Text = _PedServices._SignaturePublisher.ConversionRateOut.Insert(_PedServices._SignaturePublisher.ConversionRateOut.Length - _PedServices._SignaturePublisher.FXExponentAppliedOut, ",");
				  }

			// The exponent is also shown on its own, so the raw value used to place the comma can
			// be checked against the formatted rate above it.
			TB_DoTxnResp_FXExponentApplied.Text = _PedServices._SignaturePublisher.FXExponentAppliedOut.ToString();

        // Commission uses the same three-case formatting as the rate, but with
        // TerminalCurrencyExponentOut rather than the FX exponent. For example, "5" with exponent
        // 2 becomes "0,05", and "1250" with exponent 2 becomes "12,50". An empty commission leaves
        // TB_DoTxnResp_Commision unchanged.
        if (_PedServices._SignaturePublisher.CommissionOut.Length != 0) {
        if (_PedServices._SignaturePublisher.CommissionOut.Length < _PedServices._SignaturePublisher.TerminalCurrencyExponentOut) {
          // This is the number of zeros needed to fill the gap between the digits and the
          // exponent. For example, a length of 1 with exponent 2 needs 1 zero.
          int shiftingcount = _PedServices._SignaturePublisher.TerminalCurrencyExponentOut - _PedServices._SignaturePublisher.CommissionOut.Length;

          string pom = _PedServices._SignaturePublisher.CommissionOut;
          for (int i = 0; i < shiftingcount; i++) pom = pom.Insert(0, "0");
          pom = pom.Insert(0, "0,");
          TB_DoTxnResp_Commision.Text = pom;
        }
        else if (_PedServices._SignaturePublisher.CommissionOut.Length == _PedServices._SignaturePublisher.TerminalCurrencyExponentOut)
          TB_DoTxnResp_Commision.Text = _PedServices._SignaturePublisher.CommissionOut.Insert(_PedServices._SignaturePublisher.CommissionOut.Length - _PedServices._SignaturePublisher.TerminalCurrencyExponentOut, "0,");
        else
          TB_DoTxnResp_Commision.Text = _PedServices._SignaturePublisher.CommissionOut.Insert(_PedServices._SignaturePublisher.CommissionOut.Length - _PedServices._SignaturePublisher.TerminalCurrencyExponentOut, ",");
      }

			TB_DoTxnResp_TerminalCountryCode.Text = _PedServices._SignaturePublisher.TerminalCountryCodeOut;
			// The terminal currency code goes through GetCurrencySymbol like the other codes. Its
			// exponent is the one used for the commission and the FX markup.
			TB_DoTxnResp_TerminalCurrencyCode.Text = Util.GetCurrencySymbol(_PedServices._SignaturePublisher.TerminalCurrencyCodeOut);
			TB_DoTxnResp_TerminalCurrencyExp.Text = _PedServices._SignaturePublisher.TerminalCurrencyExponentOut.ToString();

        // FX markup is formatted in the same way with the terminal currency exponent. For example,
        // "150" with exponent 2 becomes "1,50", and "9" with exponent 3 becomes "0,009". An empty
        // value skips formatting and leaves the box as it was.
        if (_PedServices._SignaturePublisher.FXMarkupOut.Length != 0) {
        if (_PedServices._SignaturePublisher.FXMarkupOut.Length < _PedServices._SignaturePublisher.TerminalCurrencyExponentOut) {
          // The zero count is the exponent minus the digit count. For example, exponent 3 and "9"
          // gives 2 zeros.
          int shiftingcount = _PedServices._SignaturePublisher.TerminalCurrencyExponentOut - _PedServices._SignaturePublisher.FXMarkupOut.Length;

          string pom = _PedServices._SignaturePublisher.FXMarkupOut;
          for (int i = 0; i < shiftingcount; i++) pom = pom.Insert(0, "0");
          pom = pom.Insert(0, "0,");
          TB_DoTxnResp_FXMarkup.Text = pom;
        }
        else if (_PedServices._SignaturePublisher.FXMarkupOut.Length == _PedServices._SignaturePublisher.TerminalCurrencyExponentOut)
          TB_DoTxnResp_FXMarkup.Text = _PedServices._SignaturePublisher.FXMarkupOut.Insert(_PedServices._SignaturePublisher.FXMarkupOut.Length - _PedServices._SignaturePublisher.TerminalCurrencyExponentOut, "0,");
        else
          TB_DoTxnResp_FXMarkup.Text = _PedServices._SignaturePublisher.FXMarkupOut.Insert(_PedServices._SignaturePublisher.FXMarkupOut.Length - _PedServices._SignaturePublisher.TerminalCurrencyExponentOut, ",");
      }

			TB_DoTxnResp_PANSequenceNumber.Text = _PedServices._SignaturePublisher.PANSequenceNumberOut;
			TB_DoTxnResp_CashierID.Text = _PedServices._SignaturePublisher.CashierIdentifierOut;
			TB_DoTxnResp_Table_ID.Text = _PedServices._SignaturePublisher.TableIdentifierOut;
			TB_DoTxnResp_CardholderName.Text = _PedServices._SignaturePublisher.CardholderNameOut;
			TB_DoTxnResp_AvailableBalance.Text = _PedServices._SignaturePublisher.AvailableBalanceOut;
			TB_DoTxnResp_PreAuthRefNum.Text = _PedServices._SignaturePublisher.PreAuthRefNumOut;
			TB_DoTxnResp_HostText.Text = _PedServices._SignaturePublisher.HostTextOut;
			TB_DoTxnResp_ApplicationID.Text = _PedServices._SignaturePublisher.ApplicationIDOut; 					 									
			TB_DoTxnResp_CommercialCodeData.Text = _PedServices._SignaturePublisher.CommercialCodeDataOut;
			TB_DoTxnResp_DonationAmount.Text = _PedServices._SignaturePublisher.DonationAmountOut;
			TB_DoTxnResp_AVSResponse.Text = _PedServices._SignaturePublisher.AVSResponseOut;
			TB_DoTxnResp_PartialAuthAmount.Text = _PedServices._SignaturePublisher.PartialAuthAmountOut;
			
			// The diagnostic output is filled only after every receipt field, so it describes the
			// same request that was just displayed.
			this.DisplayDiagRequestResult(_PedServices._SignaturePublisher.DiagRequestOut);

			// The outer tab is selected first, so the inner result tab is visible before the modal
			// box blocks the UI thread.
			TABC_Main_ECR_Tab_Contol.SelectedTab = TAB_Transaction;
			TAB_TxnResultContainer.SelectedTab = TAB_TransactionResult;

			// short.Parse throws a FormatException if TransactionTypeOut is not a whole number, so
			// such a value stops the method here, after the fields are already filled. The box is
			// modal and returns only after OK.
			MessageBox.Show("A signature verification request is received\nTransaction type = "+ Util.GetTransactionTypeString(short.Parse(_PedServices._SignaturePublisher.TransactionTypeOut)),
				"Signature Verification", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// Display Signature Status result
		/// </summary>
		private void DisplaySignatureStatusResult()
		{
			// Only the diagnostic output changes for a signature status; the receipt fields shown
			// earlier stay as they are.
			this.DisplayDiagRequestResult(_PedServices._SignaturePublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Voice Referral Request
		/// </summary>
		private void DisplayVoiceReferralInformationResult()
		{
			//
			// Display voice referral message
			//
			String strMessage = _PedServices._VoiceReferralPublisher.HostMessageOut + "\r\n";			
			// The message is built from three lines: the host message, then the merchant ID, then
			// the phone number, separated by CRLF.
			strMessage += "Merchant ID: " + _PedServices._VoiceReferralPublisher.AcquirerMerchantIDOut + "\r\n";
			strMessage += "Call: " + _PedServices._VoiceReferralPublisher.PhoneNumberOut;

			// The diagnostic output is shown and the tabs are switched before the modal box, so
			// the user can read the transaction result while deciding.
			DisplayDiagRequestResult(_PedServices._VoiceReferralPublisher.DiagRequestOut);
			TABC_Main_ECR_Tab_Contol.SelectedTab = TAB_Transaction;
			TAB_TxnResultContainer.SelectedTab = TAB_TransactionResult;		


			// The user's choice decides whether an authorisation is sent from here. Any result
			// other than OK, including closing the box, takes the branch below.
			DialogResult result = MessageBox.Show(strMessage, "Voice Referral", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
			// The guard only checks that no earlier SetVoiceReferralThread is still running, so
			// two authorisation calls never overlap. WaitEventThread is not checked in this
			// branch.
			if(result != DialogResult.OK && (SetVoiceReferralThread==null || SetVoiceReferralThread.IsAlive == false))
			{
				// The diagnostic output is cleared first, so a result from the authorisation call
				// is not mixed with the request shown just above.
				ClearForm(DIAG_REQUEST_OUTPUT);
				// The inputs are set on the publisher before the thread starts, because
				// SetVoiceReferralAuthorisation runs on that thread and reads them there. The code
				// comes from TB_VoiceRefAuthCode and the status is fixed at 0.
				_PedServices._VoiceReferralPublisher.AuthorisationCodeIn = TB_VoiceRefAuthCode.Text;
				_PedServices._VoiceReferralPublisher.AuthorisationStatusIn = 0; 

				SetVoiceReferralThread = null;
				// The authorisation call runs on its own thread, so the UI thread does not wait
				// for the terminal's reply.
				SetVoiceReferralThread = new Thread(new ThreadStart(_PedServices.SetVoiceReferralAuthorisation));
				SetVoiceReferralThread.Start();

				// A new wait for terminal events starts right after the authorisation thread,
				// without checking whether an earlier WaitEventThread is still alive.
				WaitEventThread = new Thread(new ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
		}

		/// <summary>
		/// Display Voice Referral result
		/// </summary>
		private void DisplayVoiceReferralAuthorisationResult()
		{
			// Only the diagnostic output is updated once the voice referral authorisation
			// completes.
			this.DisplayDiagRequestResult(_PedServices._VoiceReferralPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Server Operation result
		/// </summary>
		private void DisplayServerOperationResult()
		{
			// The diagnostic output here comes from _TerminalEventPublisher rather than from an
			// operation-specific publisher.
			this.DisplayDiagRequestResult(_PedServices._TerminalEventPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Adjust Tip Amount Result
		/// </summary>
		private void AdjustTipAmountResult()
		{
			// Only 0 and 1 are handled. Any other TipUpdateResultOut leaves TB_ATA_UpdateStatus
			// with its previous text and colour.
			switch(_PedServices._AdjustTipAmountPublisher.TipUpdateResultOut)
			{
				case 0:
					TB_ATA_UpdateStatus.ForeColor = Color.Red;
					TB_ATA_UpdateStatus.Text = "Update Failed";
					break;

				case 1:
					TB_ATA_UpdateStatus.ForeColor = Color.Green;
					TB_ATA_UpdateStatus.Text = "Update Succeeded";
					break;
		}	//switch		
			// The diagnostic output is shown for every result, including the unhandled values.
			this.DisplayDiagRequestResult(_PedServices._AdjustTipAmountPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display DCC Quotation Result
		/// </summary>
		private void DCCQuotationResult()
		{
			// Both output areas are cleared before filling, so a quotation value that the code
			// below leaves unset does not show data from an earlier quotation.
			ClearForm(DIAG_REQUEST_OUTPUT);
			ClearForm(DCC_QUOTATION_OUTPUT);
			TB_DCCQuot_MerchantName.Text = _PedServices._DCCQuotationPublisher.MerchantNameOut;
			TB_DCCQuot_ReferenceRateProvider.Text = _PedServices._DCCQuotationPublisher.ReferenceRateProviderOut;
      // The mark-up value uses the terminal currency exponent with the same three cases. For
      // example, "325" with exponent 2 becomes "3,25", and "3" with exponent 2 becomes "0,03". An
      // empty value skips formatting.
      if (_PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Length != 0) {
        if (_PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Length < _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut) {
          int shiftingcount = _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut - _PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Length;

          string pom = _PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut;
          for (int i = 0; i < shiftingcount; i++) pom = pom.Insert(0, "0");
          pom = pom.Insert(0, "0,");
          TB_DCCQuot_ExchangeRateMarkUpValue.Text = pom;
        }
        else if (_PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Length == _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut)
          TB_DCCQuot_ExchangeRateMarkUpValue.Text = _PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Insert(_PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Length - _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut, "0,");
        else
          TB_DCCQuot_ExchangeRateMarkUpValue.Text = _PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Insert(_PedServices._DCCQuotationPublisher.ExchangeRateMarkUpValueOut.Length - _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut, ",");
      }


      // The commission value uses the same rules and the same exponent as the mark-up. For
      // example, "10" with exponent 2 becomes "0,10" through the equal-length case.
      if (_PedServices._DCCQuotationPublisher.CommissionValueOut.Length != 0) {
        if (_PedServices._DCCQuotationPublisher.CommissionValueOut.Length < _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut) {
          int shiftingcount = _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut - _PedServices._DCCQuotationPublisher.CommissionValueOut.Length;

          string pom = _PedServices._DCCQuotationPublisher.CommissionValueOut;
          for (int i = 0; i < shiftingcount; i++) pom = pom.Insert(0, "0");
          pom = pom.Insert(0, "0,");
          TB_DCCQuot_CommisionValue.Text = pom;
        }
        else if (_PedServices._DCCQuotationPublisher.CommissionValueOut.Length == _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut)
          TB_DCCQuot_CommisionValue.Text = _PedServices._DCCQuotationPublisher.CommissionValueOut.Insert(_PedServices._DCCQuotationPublisher.CommissionValueOut.Length - _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut, "0,");
        else
          TB_DCCQuot_CommisionValue.Text = _PedServices._DCCQuotationPublisher.CommissionValueOut.Insert(_PedServices._DCCQuotationPublisher.CommissionValueOut.Length - _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut, ",");
      }


      // The conversion rate uses FXExponentAppliedOut instead of the terminal exponent. For
      // example, "845210" with exponent 4 becomes "84,5210", and "7" with exponent 3 becomes
      // "0,007".
      if (_PedServices._DCCQuotationPublisher.ConversionRateValueOut.Length != 0) {
        if (_PedServices._DCCQuotationPublisher.ConversionRateValueOut.Length < _PedServices._DCCQuotationPublisher.FXExponentAppliedOut) {
          int shiftingcount = _PedServices._DCCQuotationPublisher.FXExponentAppliedOut - _PedServices._DCCQuotationPublisher.ConversionRateValueOut.Length;

          string pom = _PedServices._DCCQuotationPublisher.ConversionRateValueOut;
          for (int i = 0; i < shiftingcount; i++) pom = pom.Insert(0, "0");
          pom = pom.Insert(0, "0,");
          TB_DCCQuot_ConversionRateValue.Text = pom;
        }
        else if (_PedServices._DCCQuotationPublisher.ConversionRateValueOut.Length == _PedServices._DCCQuotationPublisher.FXExponentAppliedOut)
          TB_DCCQuot_ConversionRateValue.Text = _PedServices._DCCQuotationPublisher.ConversionRateValueOut.Insert(_PedServices._DCCQuotationPublisher.ConversionRateValueOut.Length - _PedServices._DCCQuotationPublisher.FXExponentAppliedOut, "0,");
        else
          TB_DCCQuot_ConversionRateValue.Text = _PedServices._DCCQuotationPublisher.ConversionRateValueOut.Insert(_PedServices._DCCQuotationPublisher.ConversionRateValueOut.Length - _PedServices._DCCQuotationPublisher.FXExponentAppliedOut, ",");
      }

			// Unlike the receipt pane, the currency codes in this pane are shown as received,
			// without GetCurrencySymbol.
			TB_DCCQuot_TerminalCurrencyExp.Text = _PedServices._DCCQuotationPublisher.TerminalCurrencyExponentOut.ToString();
			TB_DCCQuot_TerminalCurrencyCode.Text = _PedServices._DCCQuotationPublisher.TerminalCurrencyCodeOut;
			TB_DCCQuot_LocalCurrencyAmountValue.Text = _PedServices._DCCQuotationPublisher.LocalCurrencyAmountValueOut;
			TB_DCCQuot_DCCTxnCurrencyName.Text = _PedServices._DCCQuotationPublisher.DCCTransactionCurrencyNameOut;
			TB_DCCQuot_CurrentDCCTime.Text = _PedServices._DCCQuotationPublisher.CurrentDCCTimeOut;
			TB_DCCQuot_CurrentDCCDate.Text = _PedServices._DCCQuotationPublisher.CurrentDCCDateOut;
			TB_DCCQuot_CardExpiryDate.Text = _PedServices._DCCQuotationPublisher.CardExpiryDateOut;
			TB_DCCQuot_Last4DigitsCard.Text = _PedServices._DCCQuotationPublisher.Last4DigitsCardOut;
			TB_DCCQuot_SchemeLabel.Text = _PedServices._DCCQuotationPublisher.SchemeLabelOut;
			TB_DCCQuot_TerminalIdentifier.Text = _PedServices._DCCQuotationPublisher.TerminalIdentifierOut;
			TB_DCCQuot_AcquirerMerchantID.Text = _PedServices._DCCQuotationPublisher.AcquirerMerchantIdOut;
			TB_DCCQuot_MerchantAddress1.Text = _PedServices._DCCQuotationPublisher.MerchantAddress1Out;
			TB_DCCQuot_MerchantAddress2.Text = _PedServices._DCCQuotationPublisher.MerchantAddress2Out;
			TB_DCCQuot_MerchantAddress3.Text = _PedServices._DCCQuotationPublisher.MerchantAddress3Out;
			TB_DCCQuot_MerchantAddress4.Text = _PedServices._DCCQuotationPublisher.MerchantAddress4Out;
			TB_DCCQuot_CardCurrencyExp.Text = _PedServices._DCCQuotationPublisher.CardCurrencyExpOut.ToString();
			TB_DCCQuot_CardCurrencyCode.Text = _PedServices._DCCQuotationPublisher.CardCurrencyCodeOut;
			TB_DCCQuot_DCCAmount.Text = _PedServices._DCCQuotationPublisher.DCCAmountOut;
			TB_DCCQuot_CurrencyConversionProvider.Text = _PedServices._DCCQuotationPublisher.CurrencyConversionProviderOut;
			// The FX exponent is shown next to the formatted conversion rate so the placement of
			// the comma can be checked.
			TB_DCCQuot_FXExponentApplied.Text = _PedServices._DCCQuotationPublisher.FXExponentAppliedOut.ToString();

			this.DisplayDiagRequestResult(_PedServices._DCCQuotationPublisher.DiagRequestOut);

			// The inner tab selected here is TAB_DCCQuotation, not the transaction result tab.
			TABC_Main_ECR_Tab_Contol.SelectedTab = TAB_Transaction;
			TAB_TxnResultContainer.SelectedTab = TAB_DCCQuotation;

			// The modal box blocks the UI thread, so the wait for the next terminal event starts
			// only after the user presses OK.
			MessageBox.Show("DCC quotation request is received",
				"DCC Quotation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

			// A new wait thread is created only when none is running, so two waits never listen
			// for the terminal at the same time.
			if(WaitEventThread==null || WaitEventThread.IsAlive == false)
			{
				WaitEventThread = new Thread(new ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
		}

		/// <summary>
		/// Display Exchange Rate Update Result
		/// </summary>
		private void ExchangeRateUpdateResult()
		{
			// TB_ERU_ConversionExponent is also written by DisplayCurrencyDetailsRecord, so
			// whichever method runs last decides what the box shows.
			this.TB_ERU_ConversionExponent.Text = _PedServices._ExchangeRateUpdatePublisher.ConversionExponentOut.ToString();
			// The operation status and the currency count are shown as raw numbers.
			this.TB_ERU_OperationStatus.Text = _PedServices._ExchangeRateUpdatePublisher.OperationStatusOut.ToString();
			this.TB_ERU_AuthorisationResponse.Text = _PedServices._ExchangeRateUpdatePublisher.AuthorisationResponseOut;
			this.TB_ERU_MerchantName.Text = _PedServices._ExchangeRateUpdatePublisher.MerchantNameOut;
			this.TB_ERU_MerchantAddress1.Text = _PedServices._ExchangeRateUpdatePublisher.MerchantAddress1Out;
			this.TB_ERU_MerchantAddress2.Text = _PedServices._ExchangeRateUpdatePublisher.MerchantAddress2Out;
			this.TB_ERU_MerchantAddress3.Text = _PedServices._ExchangeRateUpdatePublisher.MerchantAddress3Out;
			this.TB_ERU_MerchantAddress4.Text = _PedServices._ExchangeRateUpdatePublisher.MerchantAddress4Out;
			this.TB_ERU_ProfileId.Text = _PedServices._ExchangeRateUpdatePublisher.ProfileIDOut;
			this.TB_ERU_DateTime.Text = _PedServices._ExchangeRateUpdatePublisher.DateTimeOut;
			this.TB_ERU_NumberOfAvailableCurrencies.Text = _PedServices._ExchangeRateUpdatePublisher.NumberOfAvailableCurrenciesOut.ToString();

			// The diagnostic output is filled after all the exchange-rate fields.
			this.DisplayDiagRequestResult(_PedServices._ExchangeRateUpdatePublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Set Password Result
		/// </summary>
		private void SetPasswordResult()
		{
			// A set-password result shows only its diagnostic output from _PasswordPublisher.
			this.DisplayDiagRequestResult(_PedServices._PasswordPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Tax Free Result
		/// </summary>
		private void TaxFreeResult()
		{
			// A tax-free refund result shows only its diagnostic output.
			this.DisplayDiagRequestResult(_PedServices._TaxFreeRefundPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Pennies Configuration Mode Result
		/// </summary>
		private void SetPenniesConfigModeResult()
		{
			// A pennies configuration result shows only its diagnostic output.
			this.DisplayDiagRequestResult(_PedServices._PenniesConfigurationPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Currency Details Record
		/// </summary>
		private void DisplayCurrencyDetailsRecord()
		{
			// Each currency record overwrites the same three ERU boxes, so only the most recent
			// record stays visible.
			this.TB_ERU_CurrencyCode.Text = Util.GetCurrencySymbol(_PedServices._ExchangeRateUpdatePublisher.CurrencyCodeOut);
			this.TB_ERU_ConversionExponent.Text = _PedServices._ExchangeRateUpdatePublisher.ConversionExponentOut.ToString();
			this.TB_ERU_ConversionRate.Text = _PedServices._ExchangeRateUpdatePublisher.ConversionRateOut;
		}

		/// <summary>
		/// Display PasswordRequestResult
		/// </summary>
		private void PasswordRequestResult()
		{
			// The General Services tab is shown before the message box appears.
			TABC_Main_ECR_Tab_Contol.SelectedTab = TAB_General_Services;
			String strPasswordType;
			String strAttempt;

			// Types 0 to 3 have names. Any other value, including a negative one, is shown as
			// "Unknown".
			switch(_PedServices._PasswordPublisher.PasswordTypeOut)
			{
				case 0:
					strPasswordType = "Password Type: User Password";
					break;
				case 1:
					strPasswordType = "Password Type: Supervisor Password";
					break;
				case 2:
					strPasswordType = "Password Type: Refund Password";
					break;
				case 3:
					strPasswordType = "Password Type: Void Password";
					break;
				default:
					strPasswordType = "Password Type: Unknown";
					break;
			}
			// The attempt line shows the current attempt over the maximum. For example,
			// AttemptNumberOut 2 and MaximumAttemptOut 3 give "Attempt: 2 / 3".
			strAttempt = "Attempt: " + _PedServices._PasswordPublisher.AttemptNumberOut.ToString()+ " / " + _PedServices._PasswordPublisher.MaximumAttemptOut.ToString();

			// The box only informs the user; nothing is sent back to the terminal from this
			// method.
			MessageBox.Show("Password entry request is received\r\n" + strPasswordType + "\r\n" + strAttempt, 
				"Password", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// Display Suspected Fraud Result
		/// </summary>
		private void SetSuspectedFraudResult()
		{
			// A suspected fraud result shows only its diagnostic output.
			this.DisplayDiagRequestResult(_PedServices._SuspectedFraudPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display AVS Rejection Result
		/// </summary>
		private void SetAVSRejectionResult()
		{
			// An AVS rejection result shows only its diagnostic output.
			this.DisplayDiagRequestResult(_PedServices._AVSRejectionPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Partial Authorisation Result
		/// </summary>
		private void SetPartialAuthorisationResult()
		{
			// A partial authorisation result shows only its diagnostic output.
			this.DisplayDiagRequestResult(_PedServices._PartialAuthorisationPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Mobile Top Up Configuration Result
		/// </summary>
		private void MobileTopUpConfigurationResult()
		{
			if(_PedServices._MobileTopUpConfigPublisher.MobileTopUpProductsNumberOut > 0)
			{
				for (int i = 1; i <=_PedServices._MobileTopUpConfigPublisher.MobileTopUpProductsNumberOut; i++) 
				{

				}
			}

			// The diagnostic output is shown whatever the product count is, including zero.
			this.DisplayDiagRequestResult(_PedServices._MobileTopUpConfigPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Mobile Top Up Transaction Result
		/// </summary>
		private void MobileTopUpTransactionResult()
		{
			// A mobile top-up transaction result shows only its diagnostic output.
			this.DisplayDiagRequestResult(_PedServices._MobileTopUpPublisher.DiagRequestOut);
		}

		/// <summary>
		/// Display Mobile Top Up Settlement Result
		/// </summary>
		private void MobileTopUpSettlementResult()
		{
			this.DisplayDiagRequestResult(_PedServices._MobileTopUpSettlementPublisher.DiagRequestOut);
			// After a settlement result, listening for terminal events resumes unless a wait
			// thread is already alive.
			if(WaitEventThread==null || WaitEventThread.IsAlive == false)
			{
				WaitEventThread = new Thread(new ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
		}
		/// <summary>
		/// Display AutomaticSettlementResult
		/// </summary>
		private void AutomaticSettlementResult()
		{
			// The message box is modal, so the next event wait starts only after the user presses
			// OK.
			MessageBox.Show("An automatic settlement event was received",
				"Automatic Settlement", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

			// This uses the same guard as the other event handlers, so at most one WaitEventThread
			// is started from here.
			if(WaitEventThread==null || WaitEventThread.IsAlive == false)
			{
				WaitEventThread = new Thread(new ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
		}
			
		/// <summary>
		/// Display Automatic MTU Settlement Result
		/// </summary>
		private void AutomaticMTUSettlementResult()
		{
			// The text differs from the plain automatic settlement message, but the box title is
			// the same.
			MessageBox.Show("An automatic MTU settlement event was received",
				"Automatic Settlement", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

			if(WaitEventThread==null || WaitEventThread.IsAlive == false)
			{
				WaitEventThread = new Thread(new ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
		}
			
		/// <summary>
		/// Display Batch Auto Close Result
		/// </summary>
		private void BatchAutoCloseResult()
		{
			// The pattern is the same as for the settlements: inform the user first, then resume
			// waiting for events.
			MessageBox.Show("An automatic batch close event was received",
				"Automatic batch close", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

			if(WaitEventThread==null || WaitEventThread.IsAlive == false)
			{
				WaitEventThread = new Thread(new ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
		}

		/// <summary>
		/// Display Print Job Result
		/// </summary>
		private void PrintJobResult()
		{
			// The style is set on the selection before text is inserted, because a RichTextBox
			// gives newly inserted SelectedText the current selection font, colour and alignment.
			TB_DoPrintJob.SelectionFont = new Font(this._PedServices._DoPrintJobPublisher._PrintingFontStyle._FontName,this._PedServices._DoPrintJobPublisher._PrintingFontStyle._FontSize,this._PedServices._DoPrintJobPublisher._PrintingFontStyle._FontStyle);
			TB_DoPrintJob.SelectionColor = _PedServices._DoPrintJobPublisher._PrintingFontStyle._FontColor;
			TB_DoPrintJob.SelectionAlignment = _PedServices._DoPrintJobPublisher._PrintingFontStyle._HorizontalAlignment;

			// An empty line inserts nothing, but the style set above still applies at the caret.
			if(_PedServices._DoPrintJobPublisher.LineToPrint!="")
            {
				// Setting SelectedText inserts at the caret. The added "\n" ends the line, so the
				// next job line starts on a new line.
				TB_DoPrintJob.SelectedText = _PedServices._DoPrintJobPublisher.LineToPrint + "\n";
			}
			// Scrolling keeps the newest printed line in view.
			TB_DoPrintJob.ScrollToCaret();
			// The style is dropped after use. Each call therefore needs a fresh _PrintingFontStyle
			// from the publisher, or the Font constructor line above throws a
			// NullReferenceException.
			this._PedServices._DoPrintJobPublisher._PrintingFontStyle = null;
			System.GC.Collect();
			// This call comes last, after the line is in the box and the style has been dropped.
			this._PedServices.UpdatePrintJobSection(false);

		}


        #endregion

        /// <summary>
        /// Every change to the print box, including each appended line, sets textBox3 to the same
        /// fixed text.
        /// </summary>
        private void TB_DoPrintJob_TextChanged(object sender, EventArgs e)
        {
            textBox3.Text = "Wykonano";
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // The StreamWriter constructor creates the file or overwrites an existing one. It
            // throws if the folder does not exist.
            System.IO.StreamWriter swFile = new System.IO.StreamWriter("C:\\TaltavioPinPad\\paragon.txt");

            // Line breaks and all spaces are removed, so the printed lines are written as one
            // continuous run of characters.
            string abc = TB_DoPrintJob.Text.Replace("\n", "");
            abc = abc.Replace("\r\n", "");
            abc = abc.Replace(" ", "");

            swFile.Write(abc);
            // The writer is flushed and closed, so the file is complete and released before the
            // handler returns.
            swFile.Flush();
            swFile.Close();
        }

        /// <summary>
        /// This fires on every change to the status box, including when it is cleared.
        /// </summary>
        private void TB_DoTxnResp_TransactionStatus_TextChanged(object sender, EventArgs e)
        {
            // The window title mirrors the transaction status text.
            this.Text = TB_DoTxnResp_TransactionStatus.Text;
            // The comparison is exact and case-sensitive. Any other text, including an empty
            // string, calls PlikBledu instead of PlikAutoryzacji.
            if (TB_DoTxnResp_TransactionStatus.Text == "Authorised")
                PlikAutoryzacji();
            else
                PlikBledu();
        }



        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void TB_DoPrintJob_TextChanged_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) 
        {
            // disposing is true when called through Dispose(), and only then are the managed
            // designer components released.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            // The base Form is always disposed, whatever the value of disposing.
            base.Dispose( disposing );
        }

    }
}
