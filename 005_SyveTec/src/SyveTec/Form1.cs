/*
 * Runs one card sale on a payment terminal through the esWrap wrapper while the form is loading.
 * Form1_Load reads an array of values from wdt, opens a TCP or serial link, then calls wykonaj
 * repeatedly until it returns an empty string (sale accepted), the rollback message, or more than
 * 30 other answers. wykonaj sets up the terminal, checks its status and drives the sale;
 * emergencyProcedureForTransaction and Batchsummar handle an unfinished previous operation and a
 * completed batch. Results go to "aut" or "blad" files through wdt, and every message passes
 * through Wyświetl, whose label change starts the timer that closes the form.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace SyveTec
{
    public class Form1 : Form
    {
        /// <summary>
        /// Values from wdt, read by index: 0 amount, 1 cash register id, 2 IP address (empty
        /// selects serial), 3 TCP port, 4 TCP timeout, 5 serial port name.
        /// </summary>
        string[] dane;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Timer timer1;

        Wczytywanie_Danych_Transakcji wdt = new Wczytywanie_Danych_Transakcji();

        private System.ComponentModel.IContainer components = null;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All terminal work happens inside the Load handler; each exit either writes a "blad" file
        /// or follows an accepted sale, and the form closes once timer1 ticks.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                FormBorderStyle = FormBorderStyle.FixedSingle;
                StartPosition = FormStartPosition.CenterScreen;
                // Counts answers other than success and rollback; each such answer triggers
                // another full attempt.
                int Licznik_Transakcji = 0;
                Wyświetl("Zaczynam");
                dane = wdt.Wydaj_Dane_z_pliku();
                // The wrapper is initialised and set to the eService protocol before any link is
                // opened.
                esWrap.ES_initialize();
                esWrap.ES_setProtocol(esWrap.ecr_communicationProtocol.PROTOCOL_ESERVICE);
                // A non-empty IP address selects TCP with port dane[3] and timeout dane[4];
                // otherwise the serial port named in dane[5] is used.
                if (!dane[2].Equals(""))
                {
                    // Convert throws on a non-numeric value or one above 65535. The catch below
                    // then writes the error to the "blad" file.
                    ushort port = Convert.ToUInt16(dane[3]);
                    uint timeout = Convert.ToUInt32(dane[4]);
                    string ip = dane[2];
                    esWrap.ecr_status status = esWrap.ES_setTcpIpLink(ip, port, timeout);
                    if(status != esWrap.ecr_status.ECR_OK)
                    {
                        // A failed link is written to "blad" and no sale is attempted.
                        wdt.Create_File("blad", "problem z polaczeniem na ip:" + dane[2] + ":" + dane[3]);
                        return;
                    }
                }
                else
                {
                    // The serial link uses fixed settings: 8N1 at 115200 baud with a timeout value
                    // of 10000.
                    esWrap.ecr_status status = esWrap.ES_setSerialLink(dane[5],
                                    esWrap.comm_SerialDataMode.SERIAL_COM_8N1,
                                    esWrap.comm_SerialBaudrate.SERIAL_COM_BR_115200,
                                    10000);
                    if (status != esWrap.ecr_status.ECR_OK)
                    {
                        wdt.Create_File("blad", "problem z polaczeniem na comm:" + dane[5]);
                        return;
                    }
                }
                Wyświetl("Połaczony");
                // Each pass runs a full sale attempt through wykonaj.
                while (true)
                {
                    string output=wykonaj();
                    // An empty string means the sale was accepted and wykonaj has already written
                    // the "aut" file.
                    if (output.Equals(""))
                        return;
                    Wyświetl("odp:"+output);
                    // A declined or unreadable result is not retried: it is written as a
                    // withdrawal and the loop stops.
                    if(output.Equals("problem z zakonczeniem wykonania transakcji"))
                    {
                        wdt.Create_File("blad", "Wycofano sie z transakcji");
                        return;
                    }
                    else
                    {
                        Licznik_Transakcji ++;
                    }
                    // Example: after 31 retryable answers the counter is 31, so the last answer is
                    // written as "31.<answer>" and the loop ends.
                    if (Licznik_Transakcji>30)
                    {
                        wdt.Create_File("blad", Licznik_Transakcji + "." + output);
                        return;
                    }    
                    else
                        Wyświetl("Zaczynam (" + Licznik_Transakcji + ")");
                }
            }
            catch (Exception ex)
            {
                // Catches conversion errors for the port or timeout as well as wrapper or file
                // failures.
                wdt.Create_File("blad", ex.Message);
            }
        }

        /// <summary>
        /// Returns "" when the terminal accepts the sale, otherwise a message; in several branches
        /// that message is label1.Text, the text Wyświetl set last.
        /// </summary>
        private string wykonaj()
        {
            try {
                // The cash register id is sent as the ASCII bytes of dane[1].
                byte[] POS_id = System.Text.Encoding.ASCII.GetBytes(dane[1]);
                esWrap.ecr_status status = esWrap.ES_setCashRegisterId(POS_id);
                if (status != esWrap.ecr_status.ECR_OK)
                    return "problem z ustawieniem id terminala";
                esWrap.ecr_HandlingTerminalRequestsMode terminalRequestsMode = 
                    esWrap.ecr_HandlingTerminalRequestsMode.REQUESTS_HANDLE_CHOSEN_BY_TERMINAL;
                status = esWrap.ES_setHandleTerminalRequests(terminalRequestsMode);
                if (status != esWrap.ecr_status.ECR_OK)
                    return "problem z ustawieniem zapytania terminala";
                // ES_getTerminalStatus requests the status; ES_readTerminalStatus below fetches it
                // and is retried until it succeeds.
                status = esWrap.ES_getTerminalStatus();
                if (status != esWrap.ecr_status.ECR_OK)
                    return "problem z wywołaniem odczytu statusu terminala";
                int LICZNIK = 0;
                esWrap.ecr_terminalStatus terminalStatus = esWrap.ecr_terminalStatus.STATUS_UNKNOWN;
                // Retries without delay; after the 51st failed read it gives up.
                while (true)
                {
                    terminalStatus = esWrap.ecr_terminalStatus.STATUS_UNKNOWN;
                    status = esWrap.ES_readTerminalStatus(out terminalStatus);
                    if (status == esWrap.ecr_status.ECR_OK)
                        break;
                    LICZNIK++;
                    if (LICZNIK > 50)
                    {
                        if (status != esWrap.ecr_status.ECR_OK)
                            return "problem z odczytem statusu terminala";
                    }
                }
                // Ready proceeds; a completed batch proceeds only after Batchsummar succeeds; any
                // status not listed, including unknown, first goes through
                // emergencyProcedureForTransaction; the others end this attempt with the displayed
                // text.
                switch (terminalStatus)
                {
                    case esWrap.ecr_terminalStatus.STATUS_READY_FOR_NEW_TRAN:
                        Wyświetl("Wykonuje transakcje");
                        break;
                    case esWrap.ecr_terminalStatus.STATUS_RECON_NEEDED:
                        Wyświetl("Konieczna rekonfiguracja terminala");
                        return label1.Text;
                    case esWrap.ecr_terminalStatus.STATUS_BATCH_COMPLETED:
                        Wyświetl("terminal zablokowany wykonaj raport sumaryczny.");
                        if (!Batchsummar())
                            return label1.Text;
                        break;
                    case esWrap.ecr_terminalStatus.STATUS_BUSY:
                        Wyświetl("Terminal zajety");
                        return label1.Text;
                    case esWrap.ecr_terminalStatus.STATUS_APP_ERROR:
                        Wyświetl("nieznany problem ");
                        return label1.Text;

                    default:
                        Wyświetl("poprzednia operacja nie zakonczona");
                        if (!emergencyProcedureForTransaction(false))
                            return label1.Text;
                        break;
                }
                // Every attempt sets the sale type and amount afresh.
                status = esWrap.ES_setTransactionType(esWrap.ecr_transactionType.TRANS_SALE);
                if (status != esWrap.ecr_status.ECR_OK)
                    return "problem z ustawieniem typu transakcji";

                Wyświetl("Wysyłam Kwotę "+dane[0]);
                // Strips the currency text and comma before sending; for example "12,50PLN"
                // becomes "1250".
                string kwota=dane[0].Replace("PLN", "");
                kwota = kwota.Replace(",", "");
                status = esWrap.ES_setTransactionAmount(kwota);
                if (status != esWrap.ecr_status.ECR_OK)
                    return "problem z ustawieniem kwoty transakcji:"+ dane[0];
                Wyświetl("Oczekuje na kartę(zapłatę)");
                // A failed start is retried once before giving up.
                status = esWrap.ES_startTransaction();
                if (status != esWrap.ecr_status.ECR_OK)
                {
                    status = esWrap.ES_startTransaction();
                    if (status != esWrap.ecr_status.ECR_OK)
                        return "problem z wykonaniem transakcji";
                }
                Wyświetl("Sprawdzam status płatności");
                esWrap.ecr_transactionResult transactionResult;
                status = esWrap.ES_readTransactionResult(out transactionResult);
                // A result that could not be read is taken from the terminal's last transaction,
                // as for an operation left unfinished.
                if (status != esWrap.ecr_status.ECR_OK)
                    transactionResult = emergencyProcedureForTransaction(false) ? esWrap.ecr_transactionResult.RESULT_TRANS_ACCEPTED : esWrap.ecr_transactionResult.RESULT_NO_CONNECTION;
                // Only an accepted result writes "aut" with OK; every other result becomes the
                // rollback message that stops Form1_Load's loop.
                if (transactionResult == esWrap.ecr_transactionResult.RESULT_TRANS_ACCEPTED)
                {
                    Wyświetl("Zapłacone");
                    wdt.Create_File("aut", "OK");
                    return "";
                }
                else
                {
                    Wyświetl("Wycofane");
                    return "problem z zakonczeniem wykonania transakcji";

                }
            }
            catch(Exception ex)
            {
                // The exception text is shown and returned as the answer, so Form1_Load counts it
                // and tries again.
                Wyświetl("Nastapil problem z inicjalizacja transakcji:"+ex.ToString());
                return label1.Text;
            }
            
        }

        /// <summary>
        /// Any change to label1 text starts timer1; when it ticks after its 1000 ms interval the
        /// form closes.
        /// </summary>
        private void Label1_TextChanged(object sender, EventArgs e)
        {
            timer1.Start();
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Decides whether the terminal's last or pending operation ended in an accepted
        /// transaction. Makes up to 33 attempts (i from 0 to 32); a failed status request or read
        /// moves to the next attempt, and so does a failed result read after
        /// ES_continueTransaction, whose break leaves only the switch. Returns false when attempts
        /// run out.
        /// </summary>
        private bool emergencyProcedureForTransaction(bool anotherTry)
        {
            esWrap.ecr_status status;
            for (uint i = 0; i <= 32; i++)
            {
                status = esWrap.ES_getTerminalStatus();
                if (status != esWrap.ecr_status.ECR_OK)
                {
                    Wyświetl("emergencyProcedureForTransaction:ES_getTerminalStatus:status nie OK");
                    continue;
                }

                esWrap.ecr_terminalStatus terminalStatus = esWrap.ecr_terminalStatus.STATUS_UNKNOWN;
                status = esWrap.ES_readTerminalStatus(out terminalStatus);
                if (status != esWrap.ecr_status.ECR_OK)
                {
                    Wyświetl("emergencyProcedureForTransaction:ES_readTerminalStatus2:status nie OK");
                    continue;
                }
                Wyświetl("emergencyProcedureForTransaction:ES_readTerminalStatus:"+ terminalStatus);

                esWrap.ecr_transactionResult transactionResult;
                switch (terminalStatus)
                {
                    // An idle terminal has finished its last operation, so its stored result is
                    // fetched and true is returned only for an accepted one.
                    case esWrap.ecr_terminalStatus.STATUS_READY_FOR_NEW_TRAN:
                        Wyświetl("emergencyProcedureForTransaction:terminalStatus:STATUS_READY_FOR_NEW_TRAN");
                        status = esWrap.ES_getLastTransactionData();
                        if (status != esWrap.ecr_status.ECR_OK)
                        {
                            Wyświetl("emergencyProcedureForTransaction:ES_getLastTransactionData3:Status NIE ok");
                            return false;
                        }
                        status = esWrap.ES_readTransactionResult(out transactionResult);
                        if(status != esWrap.ecr_status.ECR_OK)
                        {
                            Wyświetl("emergencyProcedureForTransaction:ES_readTransactionResult:Status NIE ok");
                            return false;
                        }
                        if (transactionResult == esWrap.ecr_transactionResult.RESULT_TRANS_ACCEPTED) //trans ok
                        {
                            Wyświetl("emergencyProcedureForTransaction:ES_readTransactionResult:RESULT_TRANS_ACCEPTED");
                            return true;
                        }
                        else
                        {
                            Wyświetl("emergencyProcedureForTransaction:ES_readTransactionResult:inny");
                            return false;
                        }            
                    // These states end the check at once with false, without another attempt.
                    case esWrap.ecr_terminalStatus.STATUS_BUSY:
                    case esWrap.ecr_terminalStatus.STATUS_BATCH_COMPLETED:
                    case esWrap.ecr_terminalStatus.STATUS_APP_ERROR:
                    case esWrap.ecr_terminalStatus.STATUS_RECON_NEEDED:
                    case esWrap.ecr_terminalStatus.STATUS_UNKNOWN:
                        Wyświetl("emergencyProcedureForTransaction:terminalStatus:READY or BUSY");
                        return false;
                    // Any other status means an operation is still in progress, so the terminal is
                    // asked to continue it.
                    default:
                        Wyświetl("emergencyProcedureForTransaction:ES_readTerminalStatus:def");
                        status = esWrap.ES_continueTransaction();
                        if (status == esWrap.ecr_status.ECR_OK) //status communcation == OK, so continue operation - method next try
                        {
                            Wyświetl("emergencyProcedureForTransaction:ES_continueTransaction:Status ok");
                            status = esWrap.ES_readTransactionResult(out transactionResult);
                            if (status != esWrap.ecr_status.ECR_OK)
                                break;

                            // With anotherTry false, as both callers here pass, the result is not
                            // examined and false is returned after reading the transaction type.
                            if (!anotherTry)
                            {
                                esWrap.ecr_transactionType transactionType = esWrap.ecr_transactionType.TRANS_UNKNOWN;
                                status = esWrap.ES_readTransactionType(out transactionType);
                                Wyświetl("emergencyProcedureForTransaction:ES_readTransactionType:negatywne");
                                return false;
                            }
                            // With anotherTry true, only RESULT_NO_CONNECTION counts as success
                            // here.
                            if (esWrap.ecr_transactionResult.RESULT_NO_CONNECTION == transactionResult)
                            {

                                Wyświetl("emergencyProcedureForTransaction:ES_readTransactionType:RESULT_NO_CONNECTION");
                                return true;
                            }
                            else
                            {
                                Wyświetl("emergencyProcedureForTransaction:ES_readTransactionType:NIE RESULT_NO_CONNECTION");
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the terminal's batch by transaction id starting at 1, then requests the batch
        /// summary; returns true only when both steps succeed.
        /// </summary>
        private bool Batchsummar()
        {
            esWrap.ecr_status status;

            uint transactionIdInBatch = 1;
            while (true)
            {
                status = esWrap.ES_setTransactionId(transactionIdInBatch++);
                if (status != esWrap.ecr_status.ECR_OK)
                {
                    Wyświetl("Batchsummar:ECR_OK:Status nie ok");
                    return false;
                }
                Wyświetl("Batchsummar:ECR_OK:Status ok");
                status = esWrap.ES_getSingleTransactionFromBatch();
                if (status != esWrap.ecr_status.ECR_OK)
                {
                    // ECR_NO_TERMINAL_DATA marks the end of the batch; for example with three
                    // stored transactions, ids 1 to 3 succeed and id 4 ends the loop. Any other
                    // error aborts.
                    if (esWrap.ecr_status.ECR_NO_TERMINAL_DATA != status)
                    {
                        Wyświetl("Batchsummar:ECR_NO_TERMINAL_DATA:Status NIE ok");
                        return false;
                    }
                    else
                    {
                        Wyświetl("Batchsummar:ECR_NO_TERMINAL_DATA:Status ok");
                        break;
                    }
                }
            }
            status = esWrap.ES_getBatchSummary();
            if (status != esWrap.ecr_status.ECR_OK)
            {
                Wyświetl("Batchsummar:ECR_OK2:Status NIE ok");
                return false;
            }
            Wyświetl("Batchsummar:ECR_OK2:Status ok");

            Wyświetl("Batchsummar:OK");
            return true;
        }

        /// <summary>
        /// Shows the message, pumps pending window messages so the label repaints during blocking
        /// terminal calls, and appends a timestamped line to the log file only if that file already
        /// exists; blank messages are not logged and write errors are ignored.
        /// </summary>
        private void Wyświetl(string s)
        {
            label1.Text = s;
            Application.DoEvents();
            try
            {
                if(!s.Trim().Equals(""))
                    if(System.IO.File.Exists(@"C:\TALTAVIOPinPad\logiEservice.txt"))
                         System.IO.File.AppendAllText(@"C:\TALTAVIOPinPad\logiEservice.txt", DateTime.Now.ToString() + " " + s + Environment.NewLine);
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Releases components, which owns timer1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the labels and timer and hooks Load, label1.TextChanged and timer1.Tick;
        /// ControlBox is off, so the window has no close button and closes through timer1.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new System.Drawing.Point(27, 164);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 24);
            this.label1.TabIndex = 0;
            this.label1.TextChanged += new System.EventHandler(this.Label1_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 100);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "status transakcji:";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 407);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Taltavio Pin Pad";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
