/*
 * Fills the form's result boxes from the publisher objects held by _PedServices after each
 * terminal operation: transaction, settlement, PED date and time, PED state, magnetic card read,
 * print information and PED authentication. The transaction path copies every field into a text
 * box and writes a chosen subset as lines to WrtText. It appends the status to a daily log file,
 * then flushes and closes WrtText and calls Close on the form. Only then does it format the DCC
 * amounts, restart the event-wait thread, print, and write either the authorisation file or the
 * error file. Most methods end by passing their publisher's DiagRequestOut to
 * DisplayDiagRequestResult. Amounts that arrive as digit strings with a separate exponent are
 * turned into comma-decimal text using the same three-case rule throughout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sybeno.ECRTestApplication.Services;
using System.IO;
using ECRUtil = Sybeno.ECRTestApplication.ECRUtil;

namespace ECRTestApplication
{
	public partial class MainECRWindow : System.Windows.Forms.Form
	{
        #region Method updates fields getting data from respective methods

        /// <summary>
        /// The order matters here: the record lines are written to WrtText before it is closed
        /// further down, so any field that must appear in the record has to be written above the
        /// Flush/Close pair.
        /// </summary>
        private void DisplayDoTransactionResult()
		{
            // All statement updates fields in the UI with data received from the response.
            TB_DoTxnResp_MessageNumber.Text = _PedServices._TransactionPublisher.MessageNumberOut;
            // The only use of operacje is formatting the date-time line written to the record; the
            // text box itself keeps the raw DateTimeOut value.
            Operacje_na_znakach operacje = new Operacje_na_znakach();
             try
             {
                 // Int16.Parse throws on an empty or non-numeric status. The exception is
                 // written to the console and the status box shows the raw status, which is
                 // then written to the log and the record.
                 TB_DoTxnResp_TransactionStatus.Text = ECRUtil.Util.GetTransactionStatusString(Int16.Parse(_PedServices._TransactionPublisher.TransactionStatusOut));
             
            }
            catch (Exception e)
             {
                Console.WriteLine(e.Message);
                TB_DoTxnResp_TransactionStatus.Text = _PedServices._TransactionPublisher.TransactionStatusOut;
             }

            // The log file name carries the day, so each day gets its own file under
            // ApplicationData\posdata. File.AppendAllText creates a missing file but throws if the
            // posdata folder does not exist, and nothing here catches that.
            string logPath = String.Format(@"{0}\posdata\LogiPinPad{1}.txt", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DateTime.Now.ToString("dd.MM.yyy"));
            // The log line records whatever the status box holds after the parse attempt above, so
            // it can be either the mapped status text or the raw status string.
            string logEntry = String.Format(Environment.NewLine + " Status {0} data {1})", TB_DoTxnResp_TransactionStatus.Text, DateTime.Now.ToString());    //Zawartość, jaką chcemy wstawić do pliku
            // AppendAllText opens, writes and closes the file on each call, so no handle stays
            // open between transactions.
            File.AppendAllText(logPath, logEntry);
           

            // Only some fields go into the record, one labelled line each, in the order written
            // below; fields such as expiry dates and custom lines are shown on screen but not
            // recorded.
            WrtText.WriteLine("Status Transakcji:" + TB_DoTxnResp_TransactionStatus.Text);
            TB_DoTxnResp_EntryMethod.Text = ECRUtil.Util.GetEntryMethodString(_PedServices._TransactionPublisher.EntryMethodOut);
            WrtText.WriteLine("Metoda: " + TB_DoTxnResp_EntryMethod.Text);
            TB_DoTxnResp_AcquirerMerchantID.Text = _PedServices._TransactionPublisher.AcquirerMerchantIDOut;
            WrtText.WriteLine("MID: " + TB_DoTxnResp_AcquirerMerchantID.Text);
            TB_DoTxnResp_DateTime.Text = _PedServices._TransactionPublisher.DateTimeOut;
            // The record gets the date passed through operacje.dataczas, while the box shows it
            // unchanged.
            WrtText.WriteLine("Data i czas: " + operacje.dataczas(TB_DoTxnResp_DateTime.Text));
            TB_DoTxnResp_CardSchemeName.Text = _PedServices._TransactionPublisher.CardSchemeNameOut;
            TB_DoTxnResp_PAN.Text = _PedServices._TransactionPublisher.PANOut;
            WrtText.WriteLine("PAN: " + TB_DoTxnResp_PAN.Text);
            TB_DoTxnResp_StartDate.Text = _PedServices._TransactionPublisher.StartDateOut;
            TB_DoTxnResp_ExpiryDate.Text = _PedServices._TransactionPublisher.ExpiryDateOut;
            TB_DoTxnResp_AuthorisationCode.Text = _PedServices._TransactionPublisher.AuthorisationCodeOut;
            WrtText.WriteLine("Kod autoryzacji: " + TB_DoTxnResp_AuthorisationCode.Text);
            TB_DoTxnResp_AcquirerResponseCode.Text = _PedServices._TransactionPublisher.AcquirerResponseCodeOut;
            TB_DoTxnResp_MerchantName.Text = _PedServices._TransactionPublisher.MerchantNameOut;
            WrtText.WriteLine("Nazwa Merchant: " + TB_DoTxnResp_MerchantName.Text);
            TB_DoTxnResp_MerchantAddress1.Text = _PedServices._TransactionPublisher.MerchantAddress1Out;
            TB_DoTxnResp_MerchantAddress2.Text = _PedServices._TransactionPublisher.MerchantAddress2Out;
            TB_DoTxnResp_MerchantAddress3.Text = _PedServices._TransactionPublisher.MerchantAddress3Out;
            TB_DoTxnResp_MerchantAddress4.Text = _PedServices._TransactionPublisher.MerchantAddress4Out;
            // The four address lines are joined with single spaces, so empty lines leave runs of
            // spaces in the record.
            WrtText.WriteLine("Adres punktu: " + TB_DoTxnResp_MerchantAddress1.Text + " " + TB_DoTxnResp_MerchantAddress2.Text + " " + TB_DoTxnResp_MerchantAddress3.Text + " " + TB_DoTxnResp_MerchantAddress4.Text);
            // Currency codes are shown through GetCurrencySymbol, while the exponents beside them
            // are shown as plain numbers.
            TB_DoTxnResp_TransactionCurrencyCode.Text = ECRUtil.Util.GetCurrencySymbol(_PedServices._TransactionPublisher.TransactionCurrencyCodeOut);
            TB_DoTxnResp_TransactionCurrencyExp.Text = _PedServices._TransactionPublisher.TransactionCurrencyExpOut.ToString();
            WrtText.WriteLine("Waluta: " + TB_DoTxnResp_TransactionCurrencyCode.Text);
            // The amount line uses TotalAmountOut directly, because TB_DoTxnResp_TotalAmount is
            // not filled until a few lines later.
            WrtText.WriteLine("Kwota: " + _PedServices._TransactionPublisher.TotalAmountOut);
            TB_DoTxnResp_CardCurrencyCode.Text = ECRUtil.Util.GetCurrencySymbol(_PedServices._TransactionPublisher.CardCurrencyCodeOut);
            TB_DoTxnResp_CardCurrencyExp.Text = _PedServices._TransactionPublisher.CardCurrencyExpOut.ToString();
            TB_DoTxnResp_TotalAmount.Text = _PedServices._TransactionPublisher.TotalAmountOut;
            TB_DoTxnResp_AdditionalAmount.Text = _PedServices._TransactionPublisher.AdditionalAmountOut;
            TB_DoTxnResp_EMVCardExpiryDate.Text = _PedServices._TransactionPublisher.EMVCardExpiryDateOut;
            TB_DoTxnResp_AppEffectiveDate.Text = _PedServices._TransactionPublisher.AppEffectiveDateOut;
            TB_DoTxnResp_AID.Text = _PedServices._TransactionPublisher.AIDOut;
            WrtText.WriteLine("AID: " + TB_DoTxnResp_AID.Text);
            TB_DoTxnResp_AppPreferredName.Text = _PedServices._TransactionPublisher.AppPreferredNameOut;
            WrtText.WriteLine("AppPreferredName: " + TB_DoTxnResp_AppPreferredName.Text);
            TB_DoTxnResp_AppLabel.Text = _PedServices._TransactionPublisher.AppLabelOut;
            WrtText.WriteLine("Application Label: " + TB_DoTxnResp_AppLabel.Text);
            TB_DoTxnResp_TerminalIdentifier.Text = _PedServices._TransactionPublisher.TerminalIdentifierOut;
            WrtText.WriteLine("TID: " + TB_DoTxnResp_TerminalIdentifier.Text);
            TB_DoTxnResp_EMVTransactionType.Text = _PedServices._TransactionPublisher.EMVTransactionTypeOut;
            TB_DoTxnResp_AppCryptogram.Text = _PedServices._TransactionPublisher.AppCryptogramOut;
            WrtText.WriteLine("Kryptogram: " + TB_DoTxnResp_AppCryptogram.Text);
            TB_DoTxnResp_RetrievalReferenceNum.Text = _PedServices._TransactionPublisher.RetrievalReferenceNumOut;
            TB_DoTxnResp_InvoiceNumber.Text = _PedServices._TransactionPublisher.InvoiceNumberOut;
            TB_DoTxnResp_BatchNumber.Text = _PedServices._TransactionPublisher.BatchNumberOut;
            TB_DoTxnResp_AcquirerName.Text = _PedServices._TransactionPublisher.AcquirerNameOut;
            TB_DoTxnResp_CustomLine1.Text = _PedServices._TransactionPublisher.CustomLine1Out;
            TB_DoTxnResp_CustomLine2.Text = _PedServices._TransactionPublisher.CustomLine2Out;
            TB_DoTxnResp_CustomLine3.Text = _PedServices._TransactionPublisher.CustomLine3Out;
            TB_DoTxnResp_CustomLine4.Text = _PedServices._TransactionPublisher.CustomLine4Out;
            TB_DoTxnResp_IsDCCTransaction.Text = ECRUtil.Util.GetBoolString(_PedServices._TransactionPublisher.IsDCCTransactionOut);
            TB_DoTxnResp_DCCAmount.Text = _PedServices._TransactionPublisher.DCCAmountOut;

            
            // Variables which may not be received hence they are in TRY CATCH block
            try
			{
				// Both values are computed again here. If either call throws, the boxes keep what
				// the earlier lines set, and only the print-job box gets the connection message.
				TB_DoTxnResp_IsDCCTransaction.Text = ECRUtil.Util.GetBoolString(_PedServices._TransactionPublisher.IsDCCTransactionOut);
				 TB_DoTxnResp_TransactionStatus.Text = ECRUtil.Util.GetTransactionStatusString(Int16.Parse(_PedServices._TransactionPublisher.TransactionStatusOut));
			}
			catch
			{
                TB_DoPrintJob.Text = "Problem z nawiązaniem połączenia, sprawdź konfiguracje połączenia";
            }
            //Zamyka plik z danymi transakcji
            WrtText.Flush();
            // After this Close, nothing else in this method writes to WrtText, so record lines
            // added below this point would not reach it.
            WrtText.Close();
            //Przerwa i zamknięcie programu
            System.Threading.Thread.Sleep(0);
            // Close on the form returns and the method carries on, so everything below still runs
            // in this call.
            this.Close();
            // An empty rate leaves the box with its previous text. Otherwise the digits are split
            // FXExponentAppliedOut places from the right.
            if (_PedServices._TransactionPublisher.ConversionRateOut.Length != 0)
			{
				// Shorter than the exponent: pad with leading zeros to exponent length, then
				// prefix "0,". For example, "123" with exponent 5 gets 2 zeros, giving "00123",
				// then "0,00123".
				if (_PedServices._TransactionPublisher.ConversionRateOut.Length < _PedServices._TransactionPublisher.FXExponentAppliedOut)
				{
					int padding = _PedServices._TransactionPublisher.FXExponentAppliedOut - _PedServices._TransactionPublisher.ConversionRateOut.Length;
					string convString = _PedServices._TransactionPublisher.ConversionRateOut;
					for (int _i = 0; _i < padding; _i++)
					{
						convString = convString.Insert(0, "0");
					}
					convString = convString.Insert(0, "0,");
					TB_DoTxnResp_ConversionRate.Text = convString;
				}
				else if (_PedServices._TransactionPublisher.ConversionRateOut.Length == _PedServices._TransactionPublisher.FXExponentAppliedOut)
				{
					// Equal lengths make the insert index 0, so this just prefixes "0,". For
					// example, "12345" with exponent 5 gives "0,12345".
					TB_DoTxnResp_ConversionRate.Text = _PedServices._TransactionPublisher.ConversionRateOut.Insert(_PedServices._TransactionPublisher.ConversionRateOut.Length - _PedServices._TransactionPublisher.FXExponentAppliedOut, "0,");
				}
				else
				{
					// Longer than the exponent: the comma goes exponent places from the right. For
					// example, "123456" with exponent 4 inserts at index 2, giving "12,3456".
					TB_DoTxnResp_ConversionRate.Text = _PedServices._TransactionPublisher.ConversionRateOut.Insert(_PedServices._TransactionPublisher.ConversionRateOut.Length - _PedServices._TransactionPublisher.FXExponentAppliedOut, ",");
				}
			}
			// The exponent is shown even when the rate is empty.
			TB_DoTxnResp_FXExponentApplied.Text = _PedServices._TransactionPublisher.FXExponentAppliedOut.ToString();
			
			// Commission uses the terminal currency exponent, not the FX exponent. For example,
			// "5" with exponent 2 pads to "05" and shows "0,05", while "1234" with exponent 2
			// shows "12,34".
			if (_PedServices._TransactionPublisher.CommissionOut.Length != 0)
			{
				if (_PedServices._TransactionPublisher.CommissionOut.Length < _PedServices._TransactionPublisher.TerminalCurrencyExpOut)
				{
					int padding = _PedServices._TransactionPublisher.TerminalCurrencyExpOut - _PedServices._TransactionPublisher.CommissionOut.Length;
					string comString = _PedServices._TransactionPublisher.CommissionOut;
					for (int _i = 0; _i < padding; _i++)
					{
						comString = comString.Insert(0, "0");
					}
					comString = comString.Insert(0, "0,");
					TB_DoTxnResp_Commision.Text = comString;
				}
				else if (_PedServices._TransactionPublisher.CommissionOut.Length == _PedServices._TransactionPublisher.TerminalCurrencyExpOut)
				{
					TB_DoTxnResp_Commision.Text = _PedServices._TransactionPublisher.CommissionOut.Insert(_PedServices._TransactionPublisher.CommissionOut.Length - _PedServices._TransactionPublisher.TerminalCurrencyExpOut, "0,");
				}
				else
				{
					TB_DoTxnResp_Commision.Text = _PedServices._TransactionPublisher.CommissionOut.Insert(_PedServices._TransactionPublisher.CommissionOut.Length - _PedServices._TransactionPublisher.TerminalCurrencyExpOut, ",");
				}
			}
			TB_DoTxnResp_TerminalCountryCode.Text = _PedServices._TransactionPublisher.TerminalCountryCodeOut;
			TB_DoTxnResp_TerminalCurrencyCode.Text = ECRUtil.Util.GetCurrencySymbol(_PedServices._TransactionPublisher.TerminalCurrencyCodeOut);
			TB_DoTxnResp_TerminalCurrencyExp.Text = _PedServices._TransactionPublisher.TerminalCurrencyExpOut.ToString();
			// FX markup follows the same three cases, also scaled by the terminal currency
			// exponent.
			if (_PedServices._TransactionPublisher.FXMarkupOut.Length != 0)
			{
				if (_PedServices._TransactionPublisher.FXMarkupOut.Length < _PedServices._TransactionPublisher.TerminalCurrencyExpOut)
				{
					int padding = _PedServices._TransactionPublisher.TerminalCurrencyExpOut - _PedServices._TransactionPublisher.FXMarkupOut.Length;
					string convString = _PedServices._TransactionPublisher.FXMarkupOut;
					for (int _i = 0; _i < padding; _i++)
					{
						convString = convString.Insert(0, "0");
					}
					convString = convString.Insert(0, "0,");
					TB_DoTxnResp_FXMarkup.Text = convString;
				}
				else if (_PedServices._TransactionPublisher.FXMarkupOut.Length == _PedServices._TransactionPublisher.TerminalCurrencyExpOut)
				{
					TB_DoTxnResp_FXMarkup.Text = _PedServices._TransactionPublisher.FXMarkupOut.Insert(_PedServices._TransactionPublisher.FXMarkupOut.Length - _PedServices._TransactionPublisher.TerminalCurrencyExpOut, "0,");
				}
				else
				{
					TB_DoTxnResp_FXMarkup.Text = _PedServices._TransactionPublisher.FXMarkupOut.Insert(_PedServices._TransactionPublisher.FXMarkupOut.Length - _PedServices._TransactionPublisher.TerminalCurrencyExpOut, ",");
				}
			}
			TB_DoTxnResp_PANSequenceNumber.Text = _PedServices._TransactionPublisher.PANSequenceNumberOut;
			TB_DoTxnResp_CashierID.Text = _PedServices._TransactionPublisher.CashierIDOut;
			TB_DoTxnResp_Table_ID.Text = _PedServices._TransactionPublisher.TableIdentifierOut;
			TB_DoTxnResp_CardholderName.Text = _PedServices._TransactionPublisher.CardholderNameOut;
			TB_DoTxnResp_AvailableBalance.Text = _PedServices._TransactionPublisher.AvailableBalanceOut;
			TB_DoTxnResp_PreAuthRefNum.Text = _PedServices._TransactionPublisher.PreAuthRefNumOut;
			TB_DoTxnResp_HostText.Text = _PedServices._TransactionPublisher.HostTextOut;
			// A failure converting either optional flag below is only written to the console and
			// leaves that box unchanged, so one missing flag does not stop the rest of the
			// display.
			try
			{
				TB_DoTxnResp_IsTaxFreeRequired.Text = ECRUtil.Util.GetBoolString(_PedServices._TransactionPublisher.IsTaxFreeRequiredOut);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
			try
			{
				TB_DoTxnResp_IsExchangeRateUpdateRequired.Text = ECRUtil.Util.GetBoolString(_PedServices._TransactionPublisher.IsExchangeRateUpdateRequiredOut);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
			TB_DoTxnResp_ApplicationID.Text = _PedServices._TransactionPublisher.ApplicationIDOut;
			TB_DoTxnResp_CommercialCodeData.Text = _PedServices._TransactionPublisher.CommercialCodeDataOut;
			TB_DoTxnResp_DonationAmount.Text = _PedServices._TransactionPublisher.DonationAmountOut;
			TB_DoTxnResp_AVSResponse.Text = _PedServices._TransactionPublisher.AVSResponseOut;
			TB_DoTxnResp_PartialAuthAmount.Text = _PedServices._TransactionPublisher.PartialAuthAmountOut;
			// The transaction's diagnostic output is handed on here, after all result boxes are
			// filled.
			DisplayDiagRequestResult(_PedServices._TransactionPublisher.DiagRequestOut);
			
			// A new waiting thread is started only when none exists or the previous one has
			// finished, so a second one is not launched while one is still alive.
			if (WaitEventThread == null || !WaitEventThread.IsAlive)
			{
				// The thread runs _PedServices.WaitTerminalEvent. It is not marked as background,
				// so it keeps the process alive until that method returns.
				WaitEventThread = new System.Threading.Thread(new System.Threading.ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
        //metoda automatycznego wydruku
           
            Wydruk();
            
            // The authorised-or-failed decision compares the displayed status text with the exact
            // string "Authorised". If status parsing failed above, the box holds the raw status,
            // which is never "Authorised" here.
            if (TB_DoTxnResp_TransactionStatus.Text == "Authorised")
            {
                PlikAutoryzacji();
            }
            else
            {
                PlikBledu();
            }
               
        }
        /// <summary>
        /// Settlement results show only the diagnostic output here and re-arm the event-wait thread
        /// the same way as the transaction path. The record fields are filled by
        /// DisplaySettlementRecord.
        /// </summary>
        private void DisplaySettlementResult()
		{
			DisplayDiagRequestResult(_PedServices._SettlementPublisher.DiagRequestOut);

			if (WaitEventThread == null || !WaitEventThread.IsAlive)
			{
				WaitEventThread = new System.Threading.Thread(new System.Threading.ThreadStart(_PedServices.WaitTerminalEvent));
				WaitEventThread.Start();
			}
		}

		/// <summary>
		/// The handler ignores the sender and the selected index and simply redraws from
		/// _SettlementPublisher, so the publisher must already hold the record for the new
		/// selection.
		/// </summary>
		private void COMB_SettlementRecordNumber_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Show current Settlement record ///////

			DisplaySettlementRecord();
		}

		/// <summary>
		/// The settlement record reuses TB_DoTxnResp_ConversionRate, the same box the transaction
		/// path fills.
		/// </summary>
		private void DisplaySettlementRecord()
		{
			// ClearForm runs before any box is set, so an empty rate in the new record leaves the
			// box as ClearForm left it rather than showing the previous record's rate.
			ClearForm(SETTLEMENT_RECORD_OUTPUT);
			//Show conversion rate and FX exponent applied ...
			if (_PedServices._SettlementPublisher.ConversionRateOut.Length != 0)
			{
				// The same three cases as for a transaction: padded, a leading "0," or a comma
				// exponent places from the right.
				if (_PedServices._SettlementPublisher.ConversionRateOut.Length < _PedServices._SettlementPublisher.FXExponentAppliedOut)
				{
					int padding = _PedServices._SettlementPublisher.FXExponentAppliedOut - _PedServices._SettlementPublisher.ConversionRateOut.Length;
					string convString = _PedServices._SettlementPublisher.ConversionRateOut;
					for (int _i = 0; _i < padding; _i++)
					{
						convString = convString.Insert(0, "0");
					}
					convString = convString.Insert(0, "0,");
					TB_DoTxnResp_ConversionRate.Text = convString;
				}
				else if (_PedServices._SettlementPublisher.ConversionRateOut.Length == _PedServices._SettlementPublisher.FXExponentAppliedOut)
				{
					// This inserts "0," at index 0 directly, which gives the same text as the
					// transaction path's Length-minus-exponent index in the equal case.
					TB_DoTxnResp_ConversionRate.Text = _PedServices._SettlementPublisher.ConversionRateOut.Insert(0, "0,");
				}
				else
				{
					TB_DoTxnResp_ConversionRate.Text = _PedServices._SettlementPublisher.ConversionRateOut.Insert(_PedServices._SettlementPublisher.ConversionRateOut.Length - _PedServices._SettlementPublisher.FXExponentAppliedOut, ",");
				}
			}
		}

		/// <summary>
		/// Setting the PED date and time has no result fields of its own, so only the diagnostic
		/// output is shown.
		/// </summary>
		private void DisplaySetPedDateTimeResult()
		{
			DisplayDiagRequestResult(_PedServices._PedDateTimePublisher.DiagRequestOut);
		}

		private void DisplayPedStateResult()
		{
			// Codes 0 to 19 map to fixed labels; any other value falls to the default and reads
			// "Unknown", the same as code 0.
			switch (_PedServices._PedStatePublisher.StateOut)
			{
				case 0: TB_TerminalStatus.Text = "Unknown"; break;
				case 1: TB_TerminalStatus.Text = "Idle"; break;
				case 2: TB_TerminalStatus.Text = "Busy"; break;
				case 3: TB_TerminalStatus.Text = "Card Insert"; break;
				case 4: TB_TerminalStatus.Text = "Pin Entry First Attempt"; break;
				case 5: TB_TerminalStatus.Text = "Pin Entry Second Attempt"; break;
				case 6: TB_TerminalStatus.Text = "Pin Entry Third Attempt"; break;
				case 7: TB_TerminalStatus.Text = "Pin Entry Failed"; break;
				case 8: TB_TerminalStatus.Text = "Tip Entry"; break;
				case 9: TB_TerminalStatus.Text = "Authorising"; break;
				case 10: TB_TerminalStatus.Text = "Completion"; break;
				case 11: TB_TerminalStatus.Text = "Cancelled"; break;
				case 12: TB_TerminalStatus.Text = "Amount Confirmation"; break;
				case 13: TB_TerminalStatus.Text = "Sending"; break;
				case 14: TB_TerminalStatus.Text = "Receiving"; break;
				case 15: TB_TerminalStatus.Text = "Unspecified"; break;
				case 16: TB_TerminalStatus.Text = "Processing"; break;
				case 17: TB_TerminalStatus.Text = "Card Removal"; break;
                case 18: TB_TerminalStatus.Text = "Printing Merchant Copy"; break;
				case 19: TB_TerminalStatus.Text = "Printing Customer Copy"; break;
				default: TB_TerminalStatus.Text = "Unknown"; break;
			}
			// Taking 1 as a state for displaying terminal idle ie, 1==idle. Changed color to green and else red -- can take any color
			TB_TerminalStatus.ForeColor = (_PedServices._PedStatePublisher.StateOut == 1) ? Color.Green : Color.Red;
			// The diagnostic display runs after the label and colour are set.
			DisplayDiagRequestResult(_PedServices._PedStatePublisher.DiagRequestOut);
		}

		/// <summary>
		/// Each of the three tracks is handled the same way: status 0 turns its status box green
		/// and any other value red. The track text is shown whatever the status.
		/// </summary>
		private void DisplayReadMagneticCardTracksResult()
		{
			if (_PedServices._ReadMagnaticCardPublisher.Track1StatusOut == 0)
				TB_Track1Status.ForeColor = Color.Green;
			else
				TB_Track1Status.ForeColor = Color.Red;
			TB_Track1Status.Text = ECRUtil.Util.GetReadTrackStatusString(_PedServices._ReadMagnaticCardPublisher.Track1StatusOut);
			TB_Track1.Text = _PedServices._ReadMagnaticCardPublisher.Track1Out;

			if (_PedServices._ReadMagnaticCardPublisher.Track2StatusOut == 0)
				TB_Track2Status.ForeColor = Color.Green;
			else
				TB_Track2Status.ForeColor = Color.Red;
			TB_Track2Status.Text = ECRUtil.Util.GetReadTrackStatusString(_PedServices._ReadMagnaticCardPublisher.Track2StatusOut);
			TB_Track2.Text = _PedServices._ReadMagnaticCardPublisher.Track2Out;

			if (_PedServices._ReadMagnaticCardPublisher.Track3StatusOut == 0)
				TB_Track3Status.ForeColor = Color.Green;
			else
				TB_Track3Status.ForeColor = Color.Red;
			TB_Track3Status.Text = ECRUtil.Util.GetReadTrackStatusString(_PedServices._ReadMagnaticCardPublisher.Track3StatusOut);
			TB_Track3.Text = _PedServices._ReadMagnaticCardPublisher.Track3Out;
			DisplayDiagRequestResult(_PedServices._ReadMagnaticCardPublisher.DiagRequestOut);
		}

		private void DisplayPrintInformationResult()
		{
			// Only status 0 is green; 1 and every other value are red, with 1 read as "Printing
			// NOK" and the rest as "Unknown".
			switch (_PedServices._PrintInformationPublisher.StatusOut)
			{
				case 0: TB_PrintInformationStatus.ForeColor = Color.Green; TB_PrintInformationStatus.Text = "Printing OK"; break;
				case 1: TB_PrintInformationStatus.ForeColor = Color.Red; TB_PrintInformationStatus.Text = "Printing NOK"; break;
				default: TB_PrintInformationStatus.ForeColor = Color.Red; TB_PrintInformationStatus.Text = "Unknown"; break;
			}
			DisplayDiagRequestResult(_PedServices._PrintInformationPublisher.DiagRequestOut);
		}

		private void DisplayPedAuthenticationResult()
		{
			// Colour and text both depend on AuthStateOut: 0 is green and authenticated, 1 is red
			// and not authenticated, and any other value is red and "Unknown".
			if (_PedServices._PedAuthenticityPublisher.AuthStateOut == 0)
				TB_PedAuthenticationStatus.ForeColor = Color.Green;
			else
				TB_PedAuthenticationStatus.ForeColor = Color.Red;
			switch (_PedServices._PedAuthenticityPublisher.AuthStateOut)
			{
				case 0: TB_PedAuthenticationStatus.Text = "PED Authenticated"; break;
				case 1: TB_PedAuthenticationStatus.Text = "PED Not Authenticated"; break;
				default: TB_PedAuthenticationStatus.Text = "Unknown"; break;
			}
			DisplayDiagRequestResult(_PedServices._PedAuthenticityPublisher.DiagRequestOut);
		}
        #endregion

    }
}
