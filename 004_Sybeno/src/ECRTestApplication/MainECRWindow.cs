/*
 * The form's Load handler connects a test cash-register window to a payment terminal through one
 * PedServices object. It subscribes a handler on this form to each PedServices result event, then
 * starts the waiting-for-events and print-job loops on their own threads. It then reads request
 * defaults and connection settings from an ini file into the form's text boxes. Each value a
 * PedServices method needs is written to one of its publisher objects before the thread that runs
 * that method is started. A missing terminal address or certificate path makes the form call
 * PlikBledu and close; with both present it ends by calling Platnosc.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using Sybeno.ECRTestApplication.Services;
using Sybeno.ECRTestApplication.ECRUtil;

namespace ECRTestApplication
{
    /// <summary>
    /// Summary description for MainECRWindow.
    /// </summary>
    public partial class MainECRWindow : System.Windows.Forms.Form
    {
        // Members
        
        private const byte
            DIAG_REQUEST_OUTPUT = 0x00,
            CHECK_ELIGIBILITY_OUTPUT = 0x01,
            TRANSACTION_OUTPUT = 0x02,
            SETTLEMENT_OUTPUT = 0x03,
            SETTLEMENT_RECORD_OUTPUT = 0x04,
            SET_DATE_TIME_OUTPUT = 0x05,
            GET_PED_STATUS_OUTPUT = 0x06,
            READ_TRACKS_OUTPUT = 0x07,
            PRINT_INFORMATION_OUTPUT = 0x08,
            PED_AUTHENTICATION_OUTPUT = 0x09,
            CHECK_APP_ENABLEMENT_OUTPUT = 0x0A,
            GET_LAST_TXN_OUTPUT = 0x0B,
            DO_TAX_FREE_REFUND_OUTPUT = 0x0C,
            ADJUST_TIP_AMOUNT_OUTPUT = 0x0D,
            EXCHANGE_RATE_UPDATE_OUTPUT = 0x0E,
            MOBILE_TOP_UP_CONFIGURATION_OUTPUT = 0x0F,
            DO_MOBILE_TOP_UP_TRANSACTION_OUTPUT = 0x10,
            DO_MOBILE_TOP_UP_SETTLEMENT_OUTPUT = 0x11,
            DCC_QUOTATION_OUTPUT = 0x12;


        /// <summary>
        /// Stays null unless Load finds a non-empty terminal address; only that branch creates it
        /// and calls serverstart and then certyfikat on it.
        /// </summary>
        private Konfiguracja konfiguracja = null;
       
        /// <summary>
        /// Created at the start of Load, before any event is attached or any thread is started. Its
        /// publisher objects (_SetTerminalIPAddressPublisher, _SSLCertificatePublisher) carry input
        /// values from this form to the methods that run on the threads below.
        /// </summary>
        private PedServices _PedServices = null;

        /// <summary>
        /// Each field holds the thread for one terminal operation so the thread can be referenced
        /// after it starts. A field stays null until Load or other form code assigns it a new
        /// thread; Load assigns WaitEventThread, DoPrintJobThread, SetTerminalIPAddressThread and
        /// SetSSLCertificateThread.
        /// </summary>
        private System.Threading.Thread
            TransactionEligibilityThread = null,
            TransactionThread = null,
            SettlementThread = null,
            PedDateTimeThread = null,
            PedStateThread = null,
            PeriodicPedStateThread = null,
            MagnaticCardTracksThread = null,
            PrintingInformationThread = null,
            PedAuthenticationThread = null,
            GetLastTxnThread = null,
            CheckAppEnablementThread = null,
            SetTerminalIPAddressThread = null,
            SetSSLCertificateThread = null,
            InitTxnReceiptPrintThread = null,
            StartTerminalEventServerThread = null,
            StopTerminalEventServerThread = null,
            WaitEventThread = null,
            SetSignatureStatusThread = null,
            SetVoiceReferralThread = null,
            AdjustTipAmountThread = null,
            ExchangeRateUpdateThread = null,
            SetPasswordThread = null,
            DoTaxFreeRefundThread = null,
            GetPenniesConfigurationThread = null,
            SetPenniesDonationModeThread = null,
            DisplaySuspectedFraudMsgThread = null,
            DisplayAVSRejectionMsgThread = null,
            DisplayPartialAuthMsgThread = null,
            SetSuspectedFraudStatusThread = null,
            SetAVSRejectionStatusThread = null,
            SetPartialAuthStatusThread = null,
            GetMobileTopUpConfigThread = null,
            DoMobileTopUpTransaction = null,
            DoMobileTopUpSettlement = null,
            DoPrintJobThread = null;

        /// <summary>
        /// Runs as a field initializer, so the file is opened when the form is constructed, before
        /// the constructor body and InitializeComponent. The StreamWriter(string) constructor
        /// creates the file or truncates an existing one. It throws if the directory does not
        /// exist, which makes construction of the form fail.
        /// </summary>
        public StreamWriter WrtText = new StreamWriter("C:\\TaltavioPinPad\\paragon1.txt");
        
        //********************************************************
        // GUI Members
        //********************************************************
       
        private System.ComponentModel.IContainer components=null;
        
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.StatusStrip SSTR_ECR_Status_Stripe;
        ToolStripStatusLabel Lab_CurrentPedIPAddress;
        /// <summary>
        /// Load sets this label from the address PedServices holds right after construction: red
        /// text when there is none, green text showing the address otherwise.
        /// </summary>
        ToolStripStatusLabel Lab_CurrentPedIPAddressVal;
        ToolStripStatusLabel Lab_WaitEventStatus;
        ToolStripStatusLabel Lab_WaitEventStatusVal;
        ToolStripStatusLabel Lab_ServerStatus;
        ToolStripStatusLabel Lab_ServerStatusVal;
		private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label73;
        /// <summary>
        /// Besides any print-job text, Load writes a connection-problem message here when assigning
        /// the terminal address to PedServices throws.
        /// </summary>
        private System.Windows.Forms.RichTextBox TB_DoPrintJob;
        private System.Windows.Forms.TextBox TB_ERU_OperationStatus;
        private System.Windows.Forms.TextBox TB_ERU_AuthorisationResponse;
        private System.Windows.Forms.TextBox TB_ERU_MerchantName;
        private System.Windows.Forms.TextBox TB_ERU_MerchantAddress1;
        private System.Windows.Forms.TextBox TB_ERU_MerchantAddress2;
        private System.Windows.Forms.TextBox TB_ERU_MerchantAddress3;
        private System.Windows.Forms.TextBox TB_ERU_MerchantAddress4;
        private System.Windows.Forms.TextBox TB_ERU_ProfileId;
        private System.Windows.Forms.TextBox TB_ERU_DateTime;
        private System.Windows.Forms.TextBox TB_ERU_NumberOfAvailableCurrencies;
        private System.Windows.Forms.GroupBox GB_CurrencyDetails;
        private System.Windows.Forms.TextBox TB_ERU_CurrencyCode;
        private System.Windows.Forms.TextBox TB_ERU_ConversionExponent;
        private System.Windows.Forms.TextBox TB_ERU_ConversionRate;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.TabPage TAB_General_Services;
        private System.Windows.Forms.GroupBox GB_SetPassword;
        private System.Windows.Forms.GroupBox GB_SetSSLCertificate;
        /// <summary>
        /// Filled from the Configuration/CertificationPath ini key. An empty value after loading
        /// sends Load down the PlikBledu-and-Close path.
        /// </summary>
        private System.Windows.Forms.TextBox TB_PathOfSSLCertificate;
        private System.Windows.Forms.GroupBox GB_TerminalStatus;
        private System.Windows.Forms.TextBox TB_TerminalStatus;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TextBox TB_CheckAppEnablementResult;
        private System.Windows.Forms.GroupBox GB_SetTerminalIPAddress;
        /// <summary>
        /// Filled from the Configuration/TerminalIPAddress ini key. Whether it is empty after
        /// loading decides whether Load configures the terminal or closes the form.
        /// </summary>
        private System.Windows.Forms.TextBox TB_TerminalIP_Address;
        private System.Windows.Forms.GroupBox GB_PrintInformation;
        private System.Windows.Forms.Label LAB_RemainingCharacters;
        private System.Windows.Forms.TextBox TB_PrintInformationStatus;
        private System.Windows.Forms.Label LAB_PrintingBuffer;
        private System.Windows.Forms.TextBox TB_PrintingBuffer;
        private System.Windows.Forms.GroupBox GB_ReadMagCardTracks;
        private System.Windows.Forms.TextBox TB_Track3Status;
        private System.Windows.Forms.TextBox TB_Track2Status;
        private System.Windows.Forms.TextBox TB_Track1Status;
        private System.Windows.Forms.TextBox TB_Track1;
        private System.Windows.Forms.TextBox TB_Track2;
        private System.Windows.Forms.TextBox TB_Track3;
        private System.Windows.Forms.GroupBox GB_CheckAuthenticity;
        private System.Windows.Forms.TextBox TB_PedAuthenticationStatus;
        private System.Windows.Forms.Label label144;
        private System.Windows.Forms.TextBox TB_PEDSerialNumber;
        private System.Windows.Forms.TabPage TAB_Transaction;
        private System.Windows.Forms.GroupBox GB_Transaction_Options;
        private System.Windows.Forms.Label LAB_TransactionType;
        private System.Windows.Forms.TabControl TABC_TransactionOptContainer;
        private System.Windows.Forms.TabPage DoTransactionTab;
        private System.Windows.Forms.GroupBox GB_VoiceReferral;
        private System.Windows.Forms.TextBox TB_VoiceRefAuthCode;
        private System.Windows.Forms.RadioButton RB_VoiceRefCancelled;
        private System.Windows.Forms.RadioButton RB_VoiceRefDeclined;
        private System.Windows.Forms.RadioButton RB_VoiceRefAccepted;
        private System.Windows.Forms.Label LAB_VoiceRefAuthCode;
        private System.Windows.Forms.GroupBox GB_SignVerif;
        private System.Windows.Forms.RadioButton RB_SignNok;
        private System.Windows.Forms.RadioButton RB_SignOk;
        private System.Windows.Forms.GroupBox GB_PrintReceipt;
        private System.Windows.Forms.RadioButton RB_EnablePrintReceipt;
        private System.Windows.Forms.RadioButton RB_DisablePrintReceipt;
        private System.Windows.Forms.GroupBox GB_TransactionInput;
        private System.Windows.Forms.Label St;
        private System.Windows.Forms.Label LAB_Authorisation_Code;
        private System.Windows.Forms.TextBox TB_DoTxnReq_AuthorisationCode;
        private System.Windows.Forms.Label LAB_Table_ID;
        private System.Windows.Forms.Label LAB_Suspected_Fraud_Indicator;
        private System.Windows.Forms.TextBox TB_DoTxnReq_Suspected_Fraud;
        private System.Windows.Forms.TextBox TB_Table_ID;
        private System.Windows.Forms.Label LAB_DoTxnReq_PreAuthRefNum;
        private System.Windows.Forms.Label LAB_DoTxnReq_CommercialCode;
        private System.Windows.Forms.Label LAB_DoTxnReq_CashierID;
        private System.Windows.Forms.Label LAB_DoTxnReq_InvoiceNumber;
        private System.Windows.Forms.Label LAB_DoTxnReq_CustomLine1;
        private System.Windows.Forms.TextBox TB_DoTxnReq_PreAuthRefNum;
        private System.Windows.Forms.TextBox TB_DoTxnReq_CommercialCode;
        private System.Windows.Forms.TextBox TB_DoTxnReq_CashierID;
        private System.Windows.Forms.TextBox TB_DoTxnReq_InvoiceNumber;
        private System.Windows.Forms.TextBox TB_DoTxnReq_CustomLine1;
        /// <summary>
        /// Load fills this label from the ini file, or sets a fixed default when the ini file is
        /// absent.
        /// </summary>
        private System.Windows.Forms.TextBox TB_DoTxnReq_Amount1Label;
        private System.Windows.Forms.TextBox TB_DoTxnReq_Amount1;
        private System.Windows.Forms.TextBox TB_DoTxnReq_MessageNumber;
        private System.Windows.Forms.Label label4;
        private Button BTN_DoTransaction;
        private TabPage CheckEligibilityTab;
        private TextBox TB_TxnEligib_IsCommercialCodeRequired;
        private TextBox TB_TxnEligib_CashCeilingLimit;
        private TextBox TB_TxnEligib_CashBackEligibility;
        private TextBox TB_TxnEligib_CeilingLimit;
        private TextBox TB_TxnEligib_CurrencySymbol;
        private TextBox TB_TxnEligib_EligibilityResult;
        private Button BTN_CheckEligibility;
        private TabPage AdjustTipAmountTab;
        private TextBox TB_ATA_UpdateStatus;
        private TextBox TB_ATA_CashierId;
        private Label Lab_ATA_UpdateStatus;
        private TextBox TB_ATA_NewTipAmount;
        private TextBox TB_ATA_OldTipAmount;
        private TextBox TB_ATA_TotalAmount;
        private TextBox TB_ATA_InvoiceNumber;
        private Button BTN_AdjustTipAmount;
        private TabPage GetLastTxnDataTab;
        private GroupBox groupBox2;
        private TextBox TB_GLTD_SuspectedFraudIndicator;
        private TextBox TB_GLTD_CommercialCode;
        private TextBox TB_GLTD_Amount4Label;
        private TextBox TB_GLTD_Amount3Label;
        private TextBox TB_GLTD_Amount2Label;
        private TextBox TB_GLTD_Amount1Label;
        private TextBox TB_GLTD_Amount4;
        private TextBox TB_GLTD_Amount3;
        private TextBox TB_GLTD_Amount2;
        private TextBox TB_GLTD_Amount1;
        private TextBox TB_GLTD_TransactionType;
        private Label label10;
        private Button BTN_GetLastTxnData;
        /// <summary>
        /// Load selects index 0, so the list must contain at least one item when
        /// InitializeComponent finishes. Otherwise setting SelectedIndex throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private ComboBox COMB_TransactionType;
        private TabControl TABC_Main_ECR_Tab_Contol;
        private TabControl TAB_TxnResultContainer;
        private TabPage TAB_TransactionResult;
        private TextBox textBox;
        private TextBox textBox4;
        private TextBox TB_DoTxnResp_PartialAuthAmount;
        private TextBox TB_DoTxnResp_AVSResponse;
        private TextBox TB_DoTxnResp_DonationAmount;
        private TextBox TB_DoTxnResp_CommercialCodeData;
        private TextBox TB_DoTxnResp_Table_ID;
        private TextBox TB_DoTxnResp_ApplicationID;
        private TextBox TB_DoTxnResp_IsExchangeRateUpdateRequired;
        private TextBox TB_DoTxnResp_IsTaxFreeRequired;
        private TextBox TB_DoTxnResp_HostText;
        private TextBox TB_DoTxnResp_PreAuthRefNum;
        private TextBox TB_DoTxnResp_AvailableBalance;
        private TextBox TB_DoTxnResp_CardholderName;
        private TextBox TB_DoTxnResp_CashierID;
        private TextBox TB_DoTxnResp_PANSequenceNumber;
        private TextBox TB_DoTxnResp_FXMarkup;
        private TextBox TB_DoTxnResp_TerminalCurrencyExp;
        private TextBox TB_DoTxnResp_TerminalCurrencyCode;
        private TextBox TB_DoTxnResp_TerminalCountryCode;
        private TextBox TB_DoTxnResp_Commision;
        private TextBox TB_DoTxnResp_FXExponentApplied;
        private TextBox TB_DoTxnResp_ConversionRate;
        private TextBox TB_DoTxnResp_DCCAmount;
        private TextBox TB_DoTxnResp_IsDCCTransaction;
        private TextBox TB_DoTxnResp_CustomLine4;
        private TextBox TB_DoTxnResp_CustomLine3;
        private TextBox TB_DoTxnResp_CustomLine2;
        private TextBox TB_DoTxnResp_CustomLine1;
        private TextBox TB_DoTxnResp_AcquirerName;
        private TextBox TB_DoTxnResp_BatchNumber;
        private TextBox TB_DoTxnResp_InvoiceNumber;
        private TextBox TB_DoTxnResp_RetrievalReferenceNum;
        private TextBox TB_DoTxnResp_AppCryptogram;
        private TextBox TB_DoTxnResp_EMVTransactionType;
        private TextBox TB_DoTxnResp_TerminalIdentifier;
        private TextBox TB_DoTxnResp_AppLabel;
        private TextBox TB_DoTxnResp_AppPreferredName;
        private TextBox TB_DoTxnResp_AID;
        private TextBox TB_DoTxnResp_AppEffectiveDate;
        private TextBox TB_DoTxnResp_EMVCardExpiryDate;
        private TextBox TB_DoTxnResp_AdditionalAmount;
        private TextBox TB_DoTxnResp_TotalAmount;
        private TextBox TB_DoTxnResp_CardCurrencyExp;
        private TextBox TB_DoTxnResp_CardCurrencyCode;
        private TextBox TB_DoTxnResp_TransactionCurrencyExp;
        private TextBox TB_DoTxnResp_TransactionCurrencyCode;
        private TextBox TB_DoTxnResp_MerchantAddress4;
        private TextBox TB_DoTxnResp_MerchantAddress3;
        private TextBox TB_DoTxnResp_MerchantAddress2;
        private TextBox TB_DoTxnResp_MerchantAddress1;
        private TextBox TB_DoTxnResp_MerchantName;
        private TextBox TB_DoTxnResp_AcquirerResponseCode;
        private TextBox TB_DoTxnResp_AuthorisationCode;
        private TextBox TB_DoTxnResp_ExpiryDate;
        private TextBox TB_DoTxnResp_StartDate;
        private TextBox TB_DoTxnResp_PAN;
        private TextBox TB_DoTxnResp_CardSchemeName;
        private TextBox TB_DoTxnResp_DateTime;
        private TextBox TB_DoTxnResp_AcquirerMerchantID;
        private TextBox TB_DoTxnResp_EntryMethod;
        private TextBox TB_DoTxnResp_TransactionStatus;
        private TextBox TB_DoTxnResp_MessageNumber;
        private Label Lab_PartialAuthAmount;
        private Label Lab_AVSResponse;
        private Label Lab_DonationAmount;
        private Label Lab_DoTxnResp_CommercialCodeData;
        private Label Lab_DoTxnResp_ApplicationID;
        private Label Lab_DoTxnResp_IsExchRateUpdate;
        private Label Lab_DoTxnResp_IsTaxFreeRequired;
        private Label Lab_DoTxnResp_HostText;
        private Label Lab_DoTxnResp_PreAuthRefNum;
        private Label Lab_DoTxnResp_AvailableBalance;
        private Label Lab_DoTxnResp_CardholderName;
        private Label Lab_DoTxnResp_RetrievalReferenceNum;
        private Label Lab_DoTxnResp_AppCryptogram;
        private Label Lab_DoTxnResp_EMVTransactionType;
        private Label Lab_DoTxnResp_TerminalIdentifier;
        private Label Lab_DoTxnResp_AppLabel;
        private Label Lab_DoTxnResp_AppPreferredName;
        private Label Lab_DoTxnResp_AID;
        private Label Lab_DoTxnResp_AppEffectiveDate;
        private Label Lab_DoTxnResp_EMVCardExpiryDate;
        private Label Lab_DoTxnResp_AdditionalAmount;
        private Label Lab_DoTxnResp_TotalAmount;
        private Label Lab_DoTxnResp_CardCurrencyExponent;
        private Label Lab_DoTxnResp_CardCurrencyCode;
        private Label Lab_DoTxnResp_TransactionCurrencyExp;
        private Label Lab_DoTxnResp_TransactionCurrencyCode;
        private TabPage TAB_DCCQuotation;
        private TextBox TB_DCCQuot_FXExponentApplied;
        private TextBox TB_DCCQuot_CardCurrencyExp;
        private TextBox TB_DCCQuot_CardCurrencyCode;
        private TextBox TB_DCCQuot_DCCAmount;
        private TextBox TB_DCCQuot_CurrencyConversionProvider;
        private TextBox TB_DCCQuot_MerchantName;
        private TextBox TB_DCCQuot_ReferenceRateProvider;
        private TextBox TB_DCCQuot_ExchangeRateMarkUpValue;
        private TextBox TB_DCCQuot_CommisionValue;
        private TextBox TB_DCCQuot_ConversionRateValue;
        private TextBox TB_DCCQuot_TerminalCurrencyExp;
        private TextBox TB_DCCQuot_TerminalCurrencyCode;
        private TextBox TB_DCCQuot_LocalCurrencyAmountValue;
        private TextBox TB_DCCQuot_DCCTxnCurrencyName;
        private TextBox TB_DCCQuot_CurrentDCCTime;
        private TextBox TB_DCCQuot_CurrentDCCDate;
        private TextBox TB_DCCQuot_CardExpiryDate;
        private TextBox TB_DCCQuot_Last4DigitsCard;
        private TextBox TB_DCCQuot_SchemeLabel;
        private TextBox TB_DCCQuot_TerminalIdentifier;
        private TextBox TB_DCCQuot_AcquirerMerchantID;
        private TextBox TB_DCCQuot_MerchantAddress4;
        private TextBox TB_DCCQuot_MerchantAddress3;
        private TextBox TB_DCCQuot_MerchantAddress2;
        private TextBox TB_DCCQuot_MerchantAddress1;

        #region Constructor

        /// <summary>
        /// Only builds the controls. PedServices, the event wiring and every thread are created
        /// later, in Load, so no terminal work starts until the form is loaded. The WrtText
        /// initializer has already run before this body executes.
        /// </summary>
        public MainECRWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region OnLoad event

        /// <summary>
        /// Steps run in a fixed order: clear the leftover files, hide the window, create
        /// PedServices and attach the handlers, start the two long-running loops, wait, read the
        /// ini file, then configure the address and the certificate. Each PedServices input is
        /// assigned before the thread that reads it is started.
        /// </summary>
        private void MainECRWindow_Load(object sender, System.EventArgs e)
        {
                // Removes these two files before any terminal work starts, so a file found later
                // was written during this run. File.Delete does nothing when the file is missing,
                // but it throws if the directory is missing.
                System.IO.File.Delete("c:/TaltavioPinPad/aut.ini");
                System.IO.File.Delete("c:/TaltavioPinPad/blad.ini");
                // Minimized, hidden from the taskbar and fully transparent, the window never
                // shows. Its controls still exist, so the handlers and the code below can read and
                // write them as usual.
                this.WindowState = FormWindowState.Minimized;
                this.ShowInTaskbar = false;
                this.Opacity = 0;
                this.COMB_TransactionType.SelectedIndex = 0;
                // The object must exist before the += lines below. Each of them dereferences
                // _PedServices, so any reordering would throw NullReferenceException.
                _PedServices = new PedServices();
                // All handlers are attached here, before WaitTerminalEvent and DoPrintJob start at
                // the end of this block. An event raised by those loops therefore always finds its
                // handler on this form.
                _PedServices.OnTransactionEligibilityOutput += new System.EventHandler(this.OnCheckEligibilityResult);
                _PedServices.OnTransactionOutput += new System.EventHandler(this.OnDoTransactionResult);
                _PedServices.OnSettlementOutput += new System.EventHandler(this.OnSettlementResult);
                _PedServices.OnPedStateOutput += new System.EventHandler(this.OnGetPedStateResult);
                _PedServices.OnPedDateTimeOutput += new System.EventHandler(this.OnSetPedDateTimeResult);
                _PedServices.OnMagCardTracksOutput += new System.EventHandler(this.OnReadMagnaticCardTracksResult);
                _PedServices.OnPrintingInformationOutput += new System.EventHandler(this.OnPrintInformationResult);
                _PedServices.OnTerminalAuthenticationOutput += new System.EventHandler(this.OnPedAuthenticationResult);
                _PedServices.OnGetLastTxnDataOutput += new System.EventHandler(this.OnGetLastTransactionDataResult);
                _PedServices.OnApplicationEnablementOutput += new System.EventHandler(this.OnCheckApplicationEnablementResult);
                _PedServices.OnSetTerminalIPAddressOutput += new System.EventHandler(this.OnSetTerminalIPAddressResult);
                _PedServices.OnSetSSLCertificateOutput += new System.EventHandler(this.OnSetSSLCertificateResult);
                _PedServices.OnInitTxnReceiptPrintOutput += new System.EventHandler(this.OnInitTxnReceiptPrintResult);
                _PedServices.OnGetServerStateOutput += new System.EventHandler(this.OnGetServerStateResult);
                _PedServices.OnWaitTerminalEventOutput += new System.EventHandler(this.OnWaitTerminalEventResult);
                _PedServices.OnClearWaitTerminalEvent += new System.EventHandler(this.OnClearWaitTerminalEventStatus);
                _PedServices.OnSignatureRequestOutput += new System.EventHandler(this.OnSignatureReceiptInformationResult);
                _PedServices.OnSetSignatureStatusOutput += new System.EventHandler(this.OnSetSignatureStatusResult);
                _PedServices.OnVoiceRefRequestOutput += new System.EventHandler(this.OnVoiceReferralInformationResult);
                _PedServices.OnSetVoiceRefAuthOutput += new System.EventHandler(this.OnSetVoiceReferralAuthorisationResult);
                _PedServices.OnStartServerOutput += new System.EventHandler(this.OnStartServerResult);
                _PedServices.OnStopServerOutput += new System.EventHandler(this.OnStopServerResult);
                _PedServices.OnAdjustTipAmountOutput += new System.EventHandler(this.OnAdjustTipAmountResult);
                _PedServices.OnDCCQuotationOutput += new System.EventHandler(this.OnDCCQuotationResult);
                _PedServices.OnExchangeRateUpdateOutput += new System.EventHandler(this.OnExchangeRateUpdateResult);
                _PedServices.OnSetPasswordOutput += new System.EventHandler(this.OnSetPasswordResult);
                _PedServices.OnTaxFreeOutput += new System.EventHandler(this.OnTaxFreeResult);
                _PedServices.OnSetPenniesConfigModeOutput += new System.EventHandler(this.OnSetPenniesConfigModeResult);
                _PedServices.OnPasswordRequestOutput += new System.EventHandler(this.OnPasswordRequestResult);
                _PedServices.OnPartialAuthEvent += new System.EventHandler(this.OnPartialAuthResult);
                _PedServices.OnAVSRejectionEvent += new System.EventHandler(this.OnAVSRejectionResult);
                _PedServices.OnSuspectedFraudEvent += new System.EventHandler(this.OnSuspectedFraudResult);
                _PedServices.OnSetSuspectedFraudOutput += new System.EventHandler(this.OnSetSuspectedFraudResult);
                _PedServices.OnSetAVSRejectionOutput += new System.EventHandler(this.OnSetAVSRejectionResult);
                _PedServices.OnSetPartialAuthorisationOutput += new System.EventHandler(this.OnSetPartialAuthorisationResult);
                _PedServices.OnMobileTopUpConfigurationOutput += new System.EventHandler(this.OnMobileTopUpConfigurationResult);
                _PedServices.OnDoMobileTopUpTransactionOutput += new System.EventHandler(this.OnDoMobileTopUpTransactionResult);
                _PedServices.OnMobileTopUpSettlementOutput += new System.EventHandler(this.OnMobileTopUpSettlementResult);
                _PedServices.OnAutomaticSettlementEvent += new System.EventHandler(this.OnAutomaticSettlementResult);
                _PedServices.OnAutomaticMTUSettlementEvent += new System.EventHandler(this.OnAutomaticMTUSettlementResult);
                _PedServices.OnBatchAutoCloseEvent += new System.EventHandler(this.OnBatchAutoCloseResult);
                _PedServices.OnDoPrintJobOutput += new System.EventHandler(this.OnDoPrintJobResult);
                // Equivalent to string.IsNullOrEmpty. It reads whatever address PedServices
                // already holds, before the ini value is applied further down, so the label shows
                // the previous state. For example, an empty stored address makes the label red
                // with the "No IP Address Is Set" text.
                if (_PedServices._SetTerminalIPAddressPublisher.IPAddressOut == null || _PedServices._SetTerminalIPAddressPublisher.IPAddressOut == "")
                {
                    Lab_CurrentPedIPAddressVal.ForeColor = Color.Red;
                    Lab_CurrentPedIPAddressVal.Text = "No IP Address Is Set";
                }
                else
                {
                    Lab_CurrentPedIPAddressVal.ForeColor = Color.Green;
                    Lab_CurrentPedIPAddressVal.Text = _PedServices._SetTerminalIPAddressPublisher.IPAddressOut;
                }
                // Starts the loop that waits for events from the terminal. IsBackground is never
                // set, so this is a foreground thread: the process keeps running until
                // WaitTerminalEvent returns, even after the form has closed.
                WaitEventThread = new Thread(new ThreadStart(_PedServices.WaitTerminalEvent));
                WaitEventThread.Start();
                // The print-job loop gets its own thread, so it runs alongside the event wait.
                // Like the thread above, it is a foreground thread.
                DoPrintJobThread = new Thread(new ThreadStart(_PedServices.DoPrintJob));
                DoPrintJobThread.Start();
                // Blocks the UI thread for 2000 ms before the ini file is read. Window messages
                // are not processed during that time, while the two threads just started are
                // already running.
                Thread.Sleep(2000);
                // Without the ini file, only the amount label gets a default.
                // TB_TerminalIP_Address keeps the text it was given by InitializeComponent, so in
                // that case the address check below decides between configuring the terminal and
                // closing.
                if (!System.IO.File.Exists("c:\\TaltavioPinPad\\ECRConf.ini"))
                {
                    TB_DoTxnReq_Amount1Label.Text = "Wartosc";
                }
                else
                {
                    // The using block disposes the IniFile when the reads end, including when a
                    // read throws. Each read fills one text box. The Transaction keys give request
                    // defaults; the two Configuration keys decide the branches below.
                    using (IniFile IniFile = new IniFile("c:\\TaltavioPinPad\\ECRConf.ini"))
                    {


                        TB_DoTxnReq_Amount1Label.Text = IniFile.IniReadValue("Transaction", "Amount1Label");
                        TB_DoTxnReq_Amount1.Text = IniFile.IniReadValue("Transaction", "Amount1");
                        TB_DoTxnReq_CustomLine1.Text = IniFile.IniReadValue("Transaction", "CustomLine1");
                        TB_DoTxnReq_CashierID.Text = IniFile.IniReadValue("Transaction", "CashierID");
                        TB_Table_ID.Text = IniFile.IniReadValue("Transaction", "TableID");
                        TB_TerminalIP_Address.Text = IniFile.IniReadValue("Configuration", "TerminalIPAddress");
                        TB_PathOfSSLCertificate.Text = IniFile.IniReadValue("Configuration", "CertificationPath");
                    }
                }


                // Configuration continues only when an address is present. An empty string, for
                // example from a missing key, leads to the error path that returns early.
                if (TB_TerminalIP_Address.Text != "")
                {
                    // An exception from the setter is caught and reported in TB_DoPrintJob, but
                    // execution goes on. The IP-address thread below is still started with
                    // whatever value the publisher then holds.
                    try
                    {
                        _PedServices._SetTerminalIPAddressPublisher.IPAddressIn = this.TB_TerminalIP_Address.Text;
                    }
                    catch
                    {
                        TB_DoPrintJob.Text = "Problem z nawiązaniem połączenia, sprawdź konfiguracje połączenia";
                    }
                    // Started only after IPAddressIn has been assigned, so SetTerminalIPAddress
                    // sees the address from the text box. Load does not wait for the thread to
                    // finish.
                    SetTerminalIPAddressThread = new Thread(new ThreadStart(_PedServices.SetTerminalIPAddress));
                    SetTerminalIPAddressThread.Start();
                    // Created only in this branch. serverstart and then certyfikat run on the UI
                    // thread right after the IP-address thread starts, without waiting for it, so
                    // they may run while the address is still being set.
                    konfiguracja = new Konfiguracja();
                    konfiguracja.serverstart();
                    konfiguracja.certyfikat();


                }
                else
                {
                    // With no terminal address, the error routine runs before Close, and the rest
                    // of this method is skipped.
                    PlikBledu();
                    Close();
                    return;
                }
                // This check is reached only when the address branch above did not return. So here
                // the IP-address thread and konfiguracja already exist, whichever branch runs
                // next.
                if (TB_PathOfSSLCertificate.Text != "")
                {
                    // PathIn is assigned before SetSSLCertificate starts, for the same reason the
                    // address is assigned before its thread starts.
                    _PedServices._SSLCertificatePublisher.PathIn = this.TB_PathOfSSLCertificate.Text;
                    SetSSLCertificateThread = new Thread(new ThreadStart(_PedServices.SetSSLCertificate));
                    SetSSLCertificateThread.Start();
                    // Called on the UI thread right after the certificate thread starts, with no
                    // Join. Platnosc can therefore begin before SetSSLCertificate has finished.
                    Platnosc();
                }
                else
                {


                    // Same error handling as for a missing address. No return is needed because
                    // nothing follows in this method. The threads and konfiguracja started above
                    // are not stopped here.
                    PlikBledu();
                    Close();
                }

        }

        #endregion
    }
}
