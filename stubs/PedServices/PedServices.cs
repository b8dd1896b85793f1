// Stand-in for the PED vendor's service library (Sybeno.ECRTestApplication.Services) and for the PED, a
// device: it simulates one PED, shared by every PedServices object. Only the members that 004 calls.
// The address and certificate calls answer OK for a valid IP address and an existing file, an error
// otherwise. DoTransaction authorises a sale of a valid positive amount (minor units after "PLN", "," and
// "." are dropped) for an object given a valid address and declines otherwise, filling the transaction outputs from
// the inputs; before its answer it hands its receipt lines to DoPrintJob, one line per UpdatePrintJobSection
// hand-shake. WaitTerminalEvent and DoPrintJob wait for the transaction within a bound, then return.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Sybeno.ECRTestApplication.ECRUtil;

namespace Sybeno.ECRTestApplication.Services
{
    public class Publisher
    {
        public short DiagRequestOut;
    }

    public class TransactionPublisher : Publisher
    {
        public short TransactionTypeIn;
        public string Amount1In = "", Amount1LabelIn = "", CustomLine1In = "", CashierIDIn = "", TableIdentifierIn = "";
        public string MessageNumberOut = "", TransactionStatusOut = "", EntryMethodOut = "", AcquirerMerchantIDOut = "", DateTimeOut = "",
            CardSchemeNameOut = "", PANOut = "", StartDateOut = "", ExpiryDateOut = "", AuthorisationCodeOut = "", AcquirerResponseCodeOut = "",
            MerchantNameOut = "", MerchantAddress1Out = "", MerchantAddress2Out = "", MerchantAddress3Out = "", MerchantAddress4Out = "",
            TransactionCurrencyCodeOut = "", CardCurrencyCodeOut = "", TotalAmountOut = "", AdditionalAmountOut = "", EMVCardExpiryDateOut = "",
            AppEffectiveDateOut = "", AIDOut = "", AppPreferredNameOut = "", AppLabelOut = "", TerminalIdentifierOut = "", EMVTransactionTypeOut = "",
            AppCryptogramOut = "", RetrievalReferenceNumOut = "", InvoiceNumberOut = "", BatchNumberOut = "", AcquirerNameOut = "",
            CustomLine1Out = "", CustomLine2Out = "", CustomLine3Out = "", CustomLine4Out = "", DCCAmountOut = "", ConversionRateOut = "",
            CommissionOut = "", TerminalCountryCodeOut = "", TerminalCurrencyCodeOut = "", FXMarkupOut = "", PANSequenceNumberOut = "",
            CashierIDOut = "", TableIdentifierOut = "", CardholderNameOut = "", AvailableBalanceOut = "", PreAuthRefNumOut = "", HostTextOut = "",
            ApplicationIDOut = "", CommercialCodeDataOut = "", DonationAmountOut = "", AVSResponseOut = "", PartialAuthAmountOut = "";
        public int TransactionCurrencyExpOut, CardCurrencyExpOut, FXExponentAppliedOut, TerminalCurrencyExpOut;
        public short IsDCCTransactionOut, IsTaxFreeRequiredOut, IsExchangeRateUpdateRequiredOut;
    }

    /// <summary>The card transaction fields that the last-transaction and signature requests share.</summary>
    public class CardTransactionPublisher : Publisher
    {
        public string TransactionTypeOut = "", EntryMethodOut = "", AcquirerMerchantIDOut = "", DateTimeOut = "", CardSchemeNameOut = "", PANOut = "",
            StartDateOut = "", ExpiryDateOut = "", AuthorisationCodeOut = "", AcquirerResponseCodeOut = "", MerchantNameOut = "",
            MerchantAddress1Out = "", MerchantAddress2Out = "", MerchantAddress3Out = "", MerchantAddress4Out = "", TransactionCurrencyCodeOut = "",
            CardCurrencyCodeOut = "", TotalAmountOut = "", AdditionalAmountOut = "", EMVCardExpirationDateOut = "", AppEffectiveDateOut = "",
            AIDOut = "", AppPreferredNameOut = "", AppLabelOut = "", TerminalIdentifierOut = "", EMVTransactionTypeOut = "", AppCryptogramOut = "",
            RetrievalReferenceNumberOut = "", InvoiceNumberOut = "", BatchNumberOut = "", AcquirerNameOut = "", CustomLine1Out = "",
            CustomLine2Out = "", CustomLine3Out = "", CustomLine4Out = "", DCCAmountOut = "", ConversionRateOut = "", CommissionOut = "",
            TerminalCountryCodeOut = "", TerminalCurrencyCodeOut = "", FXMarkupOut = "", CashierIdentifierOut = "",
            TableIdentifierOut = "", CardholderNameOut = "", AvailableBalanceOut = "", PreAuthRefNumOut = "", HostTextOut = "",
            ApplicationIDOut = "", CommercialCodeDataOut = "", DonationAmountOut = "", AVSResponseOut = "", PartialAuthAmountOut = "";
        public int TransactionCurrencyExponentOut, CardCurrencyExponentOut, FXExponentAppliedOut, TerminalCurrencyExponentOut;
        public short IsDCCTransactionOut;
    }

    public class GetLastTxnDataPublisher : CardTransactionPublisher
    {
        public string Amount1Out = "", Amount1LabelOut = "", CommercialCodeOut = "", TransactionStatusOut = "", MessageNumberOut = "", PANsequenceNumberOut = "";
        public int SuspectedFraudIndicatorOut;
        public short IsTaxFreeRequiredOut, IsExchangeRateUpdateRequired;
    }

    public class SignaturePublisher : CardTransactionPublisher
    {
        public string PANSequenceNumberOut = "";
        public short SignatureStatusIn;
    }

    public class DCCQuotationPublisher : Publisher
    {
        public string MerchantNameOut = "", ReferenceRateProviderOut = "", ExchangeRateMarkUpValueOut = "", CommissionValueOut = "",
            ConversionRateValueOut = "", TerminalCurrencyCodeOut = "", LocalCurrencyAmountValueOut = "", DCCTransactionCurrencyNameOut = "",
            CurrentDCCTimeOut = "", CurrentDCCDateOut = "", CardExpiryDateOut = "", Last4DigitsCardOut = "", SchemeLabelOut = "",
            TerminalIdentifierOut = "", AcquirerMerchantIdOut = "", MerchantAddress1Out = "", MerchantAddress2Out = "", MerchantAddress3Out = "",
            MerchantAddress4Out = "", CardCurrencyCodeOut = "", DCCAmountOut = "", CurrencyConversionProviderOut = "";
        public int TerminalCurrencyExponentOut, FXExponentAppliedOut, CardCurrencyExpOut;
    }

    public class ExchangeRateUpdatePublisher : Publisher
    {
        public string AuthorisationResponseOut = "", MerchantNameOut = "", MerchantAddress1Out = "", MerchantAddress2Out = "", MerchantAddress3Out = "",
            MerchantAddress4Out = "", ProfileIDOut = "", DateTimeOut = "", CurrencyCodeOut = "", ConversionRateOut = "";
        public int ConversionExponentOut, OperationStatusOut, NumberOfAvailableCurrenciesOut;
    }

    public class SettlementPublisher : Publisher { public string ConversionRateOut = ""; public int FXExponentAppliedOut; }
    public class PedStatePublisher : Publisher { public int StateOut; }
    public class ReadMagnaticCardPublisher : Publisher
    {
        public short Track1StatusOut, Track2StatusOut, Track3StatusOut;
        public string Track1Out = "", Track2Out = "", Track3Out = "";
    }
    public class PrintInformationPublisher : Publisher { public int StatusOut; }
    public class PedAuthenticityPublisher : Publisher { public int AuthStateOut; }
    public class ApplicationEnablementPublisher : Publisher { public int EnablementResultOut; }
    public class SetTerminalIPAddressPublisher : Publisher { public string IPAddressIn = "", IPAddressOut = ""; }
    public class SSLCertificatePublisher : Publisher { public string PathIn = ""; }
    public class InitTxnReceiptPrintPublisher : Publisher { public short ReceiptPrintStatusIn; }
    public class TerminalEventPublisher : Publisher { public int ServerStatusOut; }
    public class VoiceReferralPublisher : Publisher
    {
        public string HostMessageOut = "", AcquirerMerchantIDOut = "", PhoneNumberOut = "", AuthorisationCodeIn = "";
        public int AuthorisationStatusIn;
    }
    public class AdjustTipAmountPublisher : Publisher { public int TipUpdateResultOut; }
    public class PasswordPublisher : Publisher { public int PasswordTypeOut, AttemptNumberOut, MaximumAttemptOut; }
    public class PartialAuthorisationPublisher : Publisher { public string AcquirerMerchantIDOut = "", PartialAuthAmountOut = ""; public int PartialAuthStatusIn; }
    public class AVSRejectionPublisher : Publisher { public string AVSResponseOut = ""; public int AVSRejectionStatusIn; }
    public class SuspectedFraudPublisher : Publisher { public int SuspectedFrdStatusIn; }
    public class MobileTopUpConfigPublisher : Publisher { public int MobileTopUpProductsNumberOut; }
    public class DoPrintJobPublisher
    {
        public string LineToPrint = "";
        public PrintingFontStyle _PrintingFontStyle;
    }

    public class PedServices
    {
        // The one simulated PED.
        static readonly ManualResetEvent transactionDone = new ManualResetEvent(false);
        static readonly Queue<string> receiptLines = new Queue<string>();
        static readonly AutoResetEvent receiptReady = new AutoResetEvent(false), receiptPrinted = new AutoResetEvent(false), lineTaken = new AutoResetEvent(false);
        static readonly TimeSpan Bound = TimeSpan.FromSeconds(10);
        static readonly Random random = new Random();
        static TransactionPublisher lastTransaction;

        public event EventHandler OnTransactionEligibilityOutput, OnTransactionOutput, OnSettlementOutput, OnPedStateOutput, OnPedDateTimeOutput,
            OnMagCardTracksOutput, OnPrintingInformationOutput, OnTerminalAuthenticationOutput, OnGetLastTxnDataOutput, OnApplicationEnablementOutput,
            OnSetTerminalIPAddressOutput, OnSetSSLCertificateOutput, OnInitTxnReceiptPrintOutput, OnGetServerStateOutput, OnWaitTerminalEventOutput,
            OnClearWaitTerminalEvent, OnSignatureRequestOutput, OnSetSignatureStatusOutput, OnVoiceRefRequestOutput, OnSetVoiceRefAuthOutput,
            OnStartServerOutput, OnStopServerOutput, OnAdjustTipAmountOutput, OnDCCQuotationOutput, OnExchangeRateUpdateOutput, OnSetPasswordOutput,
            OnTaxFreeOutput, OnSetPenniesConfigModeOutput, OnPasswordRequestOutput, OnPartialAuthEvent, OnAVSRejectionEvent, OnSuspectedFraudEvent,
            OnSetSuspectedFraudOutput, OnSetAVSRejectionOutput, OnSetPartialAuthorisationOutput, OnMobileTopUpConfigurationOutput,
            OnDoMobileTopUpTransactionOutput, OnMobileTopUpSettlementOutput, OnAutomaticSettlementEvent, OnAutomaticMTUSettlementEvent,
            OnBatchAutoCloseEvent, OnDoPrintJobOutput;

        public Publisher _TransactionEligibilityPublisher = new Publisher(), _PedDateTimePublisher = new Publisher(), _TaxFreeRefundPublisher = new Publisher(),
            _PenniesConfigurationPublisher = new Publisher(), _MobileTopUpPublisher = new Publisher(), _MobileTopUpSettlementPublisher = new Publisher();
        public TransactionPublisher _TransactionPublisher = new TransactionPublisher();
        public GetLastTxnDataPublisher _GetLastTxnDataPublisher = new GetLastTxnDataPublisher();
        public SignaturePublisher _SignaturePublisher = new SignaturePublisher();
        public DCCQuotationPublisher _DCCQuotationPublisher = new DCCQuotationPublisher();
        public ExchangeRateUpdatePublisher _ExchangeRateUpdatePublisher = new ExchangeRateUpdatePublisher();
        public SettlementPublisher _SettlementPublisher = new SettlementPublisher();
        public PedStatePublisher _PedStatePublisher = new PedStatePublisher();
        public ReadMagnaticCardPublisher _ReadMagnaticCardPublisher = new ReadMagnaticCardPublisher();
        public PrintInformationPublisher _PrintInformationPublisher = new PrintInformationPublisher();
        public PedAuthenticityPublisher _PedAuthenticityPublisher = new PedAuthenticityPublisher();
        public ApplicationEnablementPublisher _ApplicationEnablementPublisher = new ApplicationEnablementPublisher();
        public SetTerminalIPAddressPublisher _SetTerminalIPAddressPublisher = new SetTerminalIPAddressPublisher();
        public SSLCertificatePublisher _SSLCertificatePublisher = new SSLCertificatePublisher();
        public InitTxnReceiptPrintPublisher _InitTxnReceiptPrintPublisher = new InitTxnReceiptPrintPublisher();
        public TerminalEventPublisher _TerminalEventPublisher = new TerminalEventPublisher();
        public VoiceReferralPublisher _VoiceReferralPublisher = new VoiceReferralPublisher();
        public AdjustTipAmountPublisher _AdjustTipAmountPublisher = new AdjustTipAmountPublisher();
        public PasswordPublisher _PasswordPublisher = new PasswordPublisher();
        public PartialAuthorisationPublisher _PartialAuthorisationPublisher = new PartialAuthorisationPublisher();
        public AVSRejectionPublisher _AVSRejectionPublisher = new AVSRejectionPublisher();
        public SuspectedFraudPublisher _SuspectedFraudPublisher = new SuspectedFraudPublisher();
        public MobileTopUpConfigPublisher _MobileTopUpConfigPublisher = new MobileTopUpConfigPublisher();
        public DoPrintJobPublisher _DoPrintJobPublisher = new DoPrintJobPublisher();

        void Raise(EventHandler handler) => handler?.Invoke(this, EventArgs.Empty);

        // Requests reach the PED at the address given to this object.
        bool Linked() => IPAddress.TryParse(_SetTerminalIPAddressPublisher.IPAddressIn, out _);

        public void SetTerminalIPAddress()
        {
            var p = _SetTerminalIPAddressPublisher;
            if (Linked())
            {
                p.IPAddressOut = p.IPAddressIn;
                p.DiagRequestOut = 0;
            }
            else p.DiagRequestOut = 1;
            Raise(OnSetTerminalIPAddressOutput);
        }

        public void SetSSLCertificate()
        {
            _SSLCertificatePublisher.DiagRequestOut = (short)(File.Exists(_SSLCertificatePublisher.PathIn) ? 0 : 3);
            Raise(OnSetSSLCertificateOutput);
        }

        public void StartECREventServer()
        {
            _TerminalEventPublisher.ServerStatusOut = 1;
            _TerminalEventPublisher.DiagRequestOut = 0;
            Raise(OnStartServerOutput);
        }

        /// <summary>Waits for the PED's next event, the end of a transaction, within the bound.</summary>
        public void WaitTerminalEvent()
        {
            _TerminalEventPublisher.DiagRequestOut = (short)(transactionDone.WaitOne(Bound) ? 0 : 5);
        }

        /// <summary>Hands each receipt line of the transaction to the form, waiting within the bound for them.</summary>
        public void DoPrintJob()
        {
            if (!receiptReady.WaitOne(Bound)) return;
            while (true)
            {
                string line;
                lock (receiptLines)
                {
                    if (receiptLines.Count == 0) break;
                    line = receiptLines.Dequeue();
                }
                _DoPrintJobPublisher.LineToPrint = line;
                _DoPrintJobPublisher._PrintingFontStyle = new PrintingFontStyle();
                Raise(OnDoPrintJobOutput);
                if (!lineTaken.WaitOne(Bound)) break;
            }
            receiptPrinted.Set();
        }

        /// <summary>The form's hand-shake after it took a line.</summary>
        public void UpdatePrintJobSection(bool busy)
        {
            if (!busy) lineTaken.Set();
        }

        public void DoTransaction()
        {
            var t = _TransactionPublisher;
            var digits = t.Amount1In.Replace("PLN", "").Replace(",", "").Replace(".", "").Trim();
            long amount;
            bool valid = digits.All(char.IsDigit) && long.TryParse(digits, out amount) && amount > 0;
            var now = DateTime.Now;
            t.MessageNumberOut = random.Next(1, 10000).ToString("D4");
            t.TransactionStatusOut = !Linked() ? "5" : valid ? "0" : "1";
            t.EntryMethodOut = "3";
            t.AcquirerMerchantIDOut = "000000012345";
            t.TerminalIdentifierOut = "PED00001";
            t.DateTimeOut = now.ToString("yyyyMMddHHmmss");
            t.CardSchemeNameOut = t.AppLabelOut = t.AppPreferredNameOut = "VISA";
            t.PANOut = "************4242";
            t.AIDOut = "A0000000031010";
            t.AuthorisationCodeOut = t.TransactionStatusOut == "0" ? random.Next(100000, 1000000).ToString() : "";
            t.MerchantNameOut = "SKLEP TESTOWY";
            t.MerchantAddress1Out = "ul. Testowa 1";
            t.MerchantAddress2Out = "00-001 Warszawa";
            t.TransactionCurrencyCodeOut = t.CardCurrencyCodeOut = t.TerminalCurrencyCodeOut = "985";
            t.TransactionCurrencyExpOut = t.CardCurrencyExpOut = t.TerminalCurrencyExpOut = 2;
            t.TotalAmountOut = valid ? digits.TrimStart('0') : "";
            t.CustomLine1Out = t.CustomLine1In;
            t.CashierIDOut = t.CashierIDIn;
            t.TableIdentifierOut = t.TableIdentifierIn;
            t.TerminalCountryCodeOut = "616";
            t.DiagRequestOut = 0;
            lastTransaction = t;

            lock (receiptLines)
            {
                foreach (var line in new[] { t.MerchantNameOut, t.MerchantAddress1Out, t.MerchantAddress2Out, "TID: " + t.TerminalIdentifierOut,
                                             now.ToString("yyyy-MM-dd HH:mm:ss"), "SPRZEDAZ", t.CardSchemeNameOut + " " + t.PANOut,
                                             "KWOTA: " + t.Amount1In, t.TransactionStatusOut == "0" ? "KOD AUT.: " + t.AuthorisationCodeOut : "ODMOWA" })
                    receiptLines.Enqueue(line);
            }
            receiptReady.Set();
            receiptPrinted.WaitOne(Bound);
            transactionDone.Set();
            Raise(OnTransactionOutput);
        }

        public void CheckTransactionEligibility()
        {
            _TransactionEligibilityPublisher.DiagRequestOut = (short)(Linked() ? 0 : 1);
            Raise(OnTransactionEligibilityOutput);
        }

        public void GetLastTransactionData()
        {
            var g = _GetLastTxnDataPublisher;
            g.DiagRequestOut = (short)(lastTransaction == null ? 10 : 0);
            if (lastTransaction != null)
            {
                g.TransactionTypeOut = "0";
                g.TransactionStatusOut = lastTransaction.TransactionStatusOut;
                g.TotalAmountOut = lastTransaction.TotalAmountOut;
                g.AuthorisationCodeOut = lastTransaction.AuthorisationCodeOut;
                g.DateTimeOut = lastTransaction.DateTimeOut;
                g.PANOut = lastTransaction.PANOut;
                g.TerminalIdentifierOut = lastTransaction.TerminalIdentifierOut;
            }
            Raise(OnGetLastTxnDataOutput);
        }

        // No transaction of this PED takes a tip.
        public void AdjustTipAmount()
        {
            _AdjustTipAmountPublisher.TipUpdateResultOut = 0;
            Raise(OnAdjustTipAmountOutput);
        }

        // This PED never asks for partial authorisation, AVS or fraud decisions, so their answers change nothing.
        public void GetPartialAuthorisationData() { }
        public void GetAVSRejectionData() { }
        public void SetPartialAuthStatus() => Raise(OnSetPartialAuthorisationOutput);
        public void SetAVSRejectionStatus() => Raise(OnSetAVSRejectionOutput);
        public void SetSuspectedFraudStatus() => Raise(OnSetSuspectedFraudOutput);
        public void SetVoiceReferralAuthorisation() => Raise(OnSetVoiceRefAuthOutput);
    }
}
