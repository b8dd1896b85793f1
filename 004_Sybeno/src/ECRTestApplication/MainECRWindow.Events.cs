/*
 * Connects the window to the PED in both directions. Result events arrive on worker threads;
 * PokazWynik hands each one to the UI thread, where the matching Display or result method shows
 * it. Button and radio handlers write request inputs into the _PedServices publishers. Uruchom
 * starts each operation on its own thread, held in a per-operation field, and ignores a second
 * click until that thread has ended. Platnosc copies the form into the transaction publisher
 * before DoTransaction starts, and ZapiszPlikWyniku writes the transaction status with a timestamp
 * to aut.ini or blad.ini.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Sybeno.ECRTestApplication.ECRUtil;

namespace ECRTestApplication
{
    public partial class MainECRWindow : System.Windows.Forms.Form
    {
        #region PED event handlers

        /// <summary>
        /// The initializer runs while the form is being constructed, and Program.Main builds the
        /// window on the thread that then calls Application.Run, so this holds the thread that owns
        /// the window's handle.
        /// </summary>
        private readonly Thread watekOkna = Thread.CurrentThread;

        // The PED raises its events on worker threads, so each handler hands its method to the UI thread
        // and waits for it; once the window has closed there is nothing left to show. The call is queued
        // with BeginInvoke: Mono's Invoke runs it on the calling thread once Load has recreated the handle.
        private void PokazWynik(MethodInvoker metoda)
        {
            // BeginInvoke needs a created handle, so results that arrive before the handle exists
            // or after disposal are dropped without being shown.
            if (!IsHandleCreated || IsDisposed)
                return;
            // A call made on the window's own thread runs the method at once instead of queuing it
            // behind the message that is being handled.
            if (Thread.CurrentThread == watekOkna)
                metoda();
            else
                EndInvoke(BeginInvoke(metoda));
        }

        /// <summary>
        /// DiagRequestOut is read inside the lambda, so the value shown is the one present when the
        /// UI thread runs it, not when the event was raised.
        /// </summary>
        private void OnCheckEligibilityResult(object sender, EventArgs e) { PokazWynik(() => DisplayDiagRequestResult(_PedServices._TransactionEligibilityPublisher.DiagRequestOut)); }
        private void OnDoTransactionResult(object sender, EventArgs e) { PokazWynik(DisplayDoTransactionResult); }
        private void OnSettlementResult(object sender, EventArgs e) { PokazWynik(DisplaySettlementResult); }
        private void OnGetPedStateResult(object sender, EventArgs e) { PokazWynik(DisplayPedStateResult); }
        private void OnSetPedDateTimeResult(object sender, EventArgs e) { PokazWynik(DisplaySetPedDateTimeResult); }
        private void OnReadMagnaticCardTracksResult(object sender, EventArgs e) { PokazWynik(DisplayReadMagneticCardTracksResult); }
        private void OnPrintInformationResult(object sender, EventArgs e) { PokazWynik(DisplayPrintInformationResult); }
        private void OnPedAuthenticationResult(object sender, EventArgs e) { PokazWynik(DisplayPedAuthenticationResult); }
        private void OnGetLastTransactionDataResult(object sender, EventArgs e) { PokazWynik(DisplayGetLastTxnDataResult); }
        private void OnCheckApplicationEnablementResult(object sender, EventArgs e) { PokazWynik(DisplayCheckApplicationEnablementResult); }
        private void OnSetTerminalIPAddressResult(object sender, EventArgs e) { PokazWynik(DisplaySetTerminalIPAddressResult); }
        private void OnSetSSLCertificateResult(object sender, EventArgs e) { PokazWynik(DisplaySSLCertificateResult); }
        private void OnInitTxnReceiptPrintResult(object sender, EventArgs e) { PokazWynik(DisplayInitTxnReceiptPrintResult); }
        private void OnGetServerStateResult(object sender, EventArgs e) { PokazWynik(DisplayServerStateResult); }
        private void OnWaitTerminalEventResult(object sender, EventArgs e) { PokazWynik(DisplayWaitTerminalEventResult); }
        /// <summary>
        /// This event clears the wait-terminal status instead of showing a result.
        /// </summary>
        private void OnClearWaitTerminalEventStatus(object sender, EventArgs e) { PokazWynik(ClearWaitTerminalEventStatus); }
        private void OnSignatureReceiptInformationResult(object sender, EventArgs e) { PokazWynik(DisplayReceiptInformationResult); }
        private void OnSetSignatureStatusResult(object sender, EventArgs e) { PokazWynik(DisplaySignatureStatusResult); }
        private void OnVoiceReferralInformationResult(object sender, EventArgs e) { PokazWynik(DisplayVoiceReferralInformationResult); }
        private void OnSetVoiceReferralAuthorisationResult(object sender, EventArgs e) { PokazWynik(DisplayVoiceReferralAuthorisationResult); }
        /// <summary>
        /// Start and stop share one display method, so both results appear the same way.
        /// </summary>
        private void OnStartServerResult(object sender, EventArgs e) { PokazWynik(DisplayServerOperationResult); }
        private void OnStopServerResult(object sender, EventArgs e) { PokazWynik(DisplayServerOperationResult); }
        private void OnAdjustTipAmountResult(object sender, EventArgs e) { PokazWynik(AdjustTipAmountResult); }
        private void OnDCCQuotationResult(object sender, EventArgs e) { PokazWynik(DCCQuotationResult); }
        private void OnExchangeRateUpdateResult(object sender, EventArgs e) { PokazWynik(ExchangeRateUpdateResult); }
        private void OnSetPasswordResult(object sender, EventArgs e) { PokazWynik(SetPasswordResult); }
        private void OnTaxFreeResult(object sender, EventArgs e) { PokazWynik(TaxFreeResult); }
        private void OnSetPenniesConfigModeResult(object sender, EventArgs e) { PokazWynik(SetPenniesConfigModeResult); }
        private void OnPasswordRequestResult(object sender, EventArgs e) { PokazWynik(PasswordRequestResult); }
        private void OnPartialAuthResult(object sender, EventArgs e) { PokazWynik(DisplayPartialAuthMsg); }
        private void OnAVSRejectionResult(object sender, EventArgs e) { PokazWynik(DisplayAVSRejectionMsg); }
        private void OnSuspectedFraudResult(object sender, EventArgs e) { PokazWynik(DisplaySuspectedFraudMsg); }
        private void OnSetSuspectedFraudResult(object sender, EventArgs e) { PokazWynik(SetSuspectedFraudResult); }
        private void OnSetAVSRejectionResult(object sender, EventArgs e) { PokazWynik(SetAVSRejectionResult); }
        private void OnSetPartialAuthorisationResult(object sender, EventArgs e) { PokazWynik(SetPartialAuthorisationResult); }
        private void OnMobileTopUpConfigurationResult(object sender, EventArgs e) { PokazWynik(MobileTopUpConfigurationResult); }
        private void OnDoMobileTopUpTransactionResult(object sender, EventArgs e) { PokazWynik(MobileTopUpTransactionResult); }
        private void OnMobileTopUpSettlementResult(object sender, EventArgs e) { PokazWynik(MobileTopUpSettlementResult); }
        private void OnAutomaticSettlementResult(object sender, EventArgs e) { PokazWynik(AutomaticSettlementResult); }
        private void OnAutomaticMTUSettlementResult(object sender, EventArgs e) { PokazWynik(AutomaticMTUSettlementResult); }
        private void OnBatchAutoCloseResult(object sender, EventArgs e) { PokazWynik(BatchAutoCloseResult); }
        private void OnDoPrintJobResult(object sender, EventArgs e) { PokazWynik(PrintJobResult); }

        #endregion

        #region Designer handlers

        private void Amount1_KeyPress(object sender, KeyPressEventArgs e)
        {
            Util.FormatAmount(TB_DoTxnReq_Amount1, e);
        }

        private void BTN_DoTransaction_Click(object sender, EventArgs e)
        {
            Platnosc();
        }

        private void BTN_CheckEligibility_Click(object sender, EventArgs e)
        {
            // While the previous eligibility check's thread is alive, the click does nothing; the
            // same holds for the next two buttons and their own thread fields.
            Uruchom(ref TransactionEligibilityThread, _PedServices.CheckTransactionEligibility);
        }

        private void BTN_AdjustTipAmount_Click(object sender, EventArgs e)
        {
            Uruchom(ref AdjustTipAmountThread, _PedServices.AdjustTipAmount);
        }

        private void BTN_GetLastTxnData_Click(object sender, EventArgs e)
        {
            Uruchom(ref GetLastTxnThread, _PedServices.GetLastTransactionData);
        }

        private void RB_EnablePrintReceipt_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged also fires on the button being unchecked, and the Checked test keeps
            // that button from overwriting the value. Here 1 enables receipt printing and the
            // other button sets 0.
            if (RB_EnablePrintReceipt.Checked) _PedServices._InitTxnReceiptPrintPublisher.ReceiptPrintStatusIn = 1;
        }

        private void RB_DisablePrintReceipt_CheckedChanged(object sender, EventArgs e)
        {
            if (RB_DisablePrintReceipt.Checked) _PedServices._InitTxnReceiptPrintPublisher.ReceiptPrintStatusIn = 0;
        }

        private void RB_SignOk_CheckedChanged(object sender, EventArgs e)
        {
            // The polarity is the reverse of receipt printing: 0 means the signature is accepted
            // and 1 means it is refused.
            if (RB_SignOk.Checked) _PedServices._SignaturePublisher.SignatureStatusIn = 0;
        }

        private void RB_SignNok_CheckedChanged(object sender, EventArgs e)
        {
            if (RB_SignNok.Checked) _PedServices._SignaturePublisher.SignatureStatusIn = 1;
        }

        private void RB_VoiceRefAccepted_CheckedChanged(object sender, EventArgs e)
        {
            // Choosing Declined or Cancelled unchecks this button, which raises this handler again
            // and disables the authorisation-code box. The box is therefore enabled only while
            // Accepted is chosen.
            TB_VoiceRefAuthCode.Enabled = RB_VoiceRefAccepted.Checked;
            // The codes are 0 for accepted, 1 for declined and 2 for cancelled.
            if (RB_VoiceRefAccepted.Checked) _PedServices._VoiceReferralPublisher.AuthorisationStatusIn = 0;
        }

        private void RB_VoiceRefDeclined_CheckedChanged(object sender, EventArgs e)
        {
            if (RB_VoiceRefDeclined.Checked) _PedServices._VoiceReferralPublisher.AuthorisationStatusIn = 1;
        }

        private void RB_VoiceRefCancelled_CheckedChanged(object sender, EventArgs e)
        {
            if (RB_VoiceRefCancelled.Checked) _PedServices._VoiceReferralPublisher.AuthorisationStatusIn = 2;
        }

        private void TB_PrintingBuffer_TextChanged(object sender, EventArgs e)
        {
            // For example, a MaxLength of 200 with 150 characters typed shows 50.
            LAB_RemainingCharacters.Text = (TB_PrintingBuffer.MaxLength - TB_PrintingBuffer.TextLength).ToString();
        }

        #endregion

        /// <summary>
        /// Shows the PED's diagnostic result of the last request.
        /// </summary>
        private void DisplayDiagRequestResult(short DiagRequest)
        {
            // Only 0 is shown in green; any other diagnostic code is shown in red.
            textBox.ForeColor = (DiagRequest == 0) ? Color.Green : Color.Red;
            textBox.Text = Util.GetDiagRequestString(DiagRequest);
        }

        /// <summary>
        /// Clears the output boxes of one kind (the *_OUTPUT constants).
        /// </summary>
        private void ClearForm(byte Output)
        {
            // An Output value that matches none of the cases leaves the form unchanged.
            switch (Output)
            {
                case DIAG_REQUEST_OUTPUT:
                    textBox.Text = "";
                    break;
                case SETTLEMENT_RECORD_OUTPUT:
                    TB_DoTxnResp_ConversionRate.Text = "";
                    TB_DoTxnResp_FXExponentApplied.Text = "";
                    break;
                case DCC_QUOTATION_OUTPUT:
                    // Controls lists only direct children, so text boxes inside a panel or group
                    // box on this tab are not cleared.
                    foreach (Control control in TAB_DCCQuotation.Controls)
                        if (control is TextBox) control.Text = "";
                    break;
            }
        }

        /// <summary>
        /// Puts the request into the transaction inputs and runs the PED's transaction on its thread.
        /// </summary>
        private void Platnosc()
        {
            // The inputs are read from the controls here on the UI thread, so the worker thread
            // never touches the form.
            _PedServices._TransactionPublisher.TransactionTypeIn = Util.GetTransactionTypeNum(COMB_TransactionType.Text);
            _PedServices._TransactionPublisher.Amount1In = TB_DoTxnReq_Amount1.Text;
            _PedServices._TransactionPublisher.Amount1LabelIn = TB_DoTxnReq_Amount1Label.Text;
            _PedServices._TransactionPublisher.CustomLine1In = TB_DoTxnReq_CustomLine1.Text;
            _PedServices._TransactionPublisher.CashierIDIn = TB_DoTxnReq_CashierID.Text;
            _PedServices._TransactionPublisher.TableIdentifierIn = TB_Table_ID.Text;
            // The inputs above are written even when Uruchom finds the previous transaction still
            // running and starts nothing.
            Uruchom(ref TransactionThread, _PedServices.DoTransaction);
        }

        /// <summary>
        /// Starts an operation's thread unless the previous one is still running.
        /// </summary>
        private void Uruchom(ref Thread watek, ThreadStart operacja)
        {
            // The field is passed by ref so that the new thread replaces it. It is null before the
            // first run.
            if (watek == null || !watek.IsAlive)
            {
                // A thread that has ended cannot be started again, so each run gets a new one. New
                // threads are foreground threads, so a running operation keeps the process alive
                // after the window closes.
                watek = new Thread(operacja);
                watek.Start();
            }
        }

        /// <summary>
        /// Prints the receipt on the default printer.
        /// </summary>
        private void Wydruk()
        {
            // The text is taken before printing, and the handler draws all of it at the top-left
            // corner of the margins. HasMorePages is never set, so anything that overflows the
            // page is not printed on a second page.
            string paragon = TB_DoPrintJob.Text;
            PrintDocument dokument = new PrintDocument();
            dokument.PrintPage += (sender, e) => e.Graphics.DrawString(paragon, new Font("Courier New", 10), Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top);
            // A new PrintDocument uses the default printer settings.
            dokument.Print();
        }

        /// <summary>
        /// These are the same result-file paths that DaneTransakcji uses.
        /// </summary>
        private void PlikAutoryzacji()
        {
            ZapiszPlikWyniku("C:\\TaltavioPinPad\\aut.ini");
        }

        private void PlikBledu()
        {
            ZapiszPlikWyniku("C:\\TaltavioPinPad\\blad.ini");
        }

        private void ZapiszPlikWyniku(string sciezka)
        {
            // An existing file is overwritten. The folder must already exist, or the StreamWriter
            // throws.
            using (StreamWriter sw = new StreamWriter(sciezka))
            {
                // DateTime.Now is formatted using the current culture.
                sw.WriteLine("Data:{0}", DateTime.Now);
                sw.WriteLine(TB_DoTxnResp_TransactionStatus.Text);
            }
        }
    }
}
