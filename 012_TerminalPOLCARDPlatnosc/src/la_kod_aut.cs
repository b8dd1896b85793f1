/*
 * Runs one card payment session in a fixed-size window. When shown, it reads the settings array,
 * connects, optionally sends an extra command, starts a card transaction and polls its status for
 * up to 240 seconds. Each status is put into the window title, and the title's TextChanged handler
 * maps final statuses to a coloured message, a recorded result and, for most of them, a 5-second
 * timer that closes the window. The terminal ID and authorisation code returned by the connection
 * are then shown and either saved or recorded as an error. A failed connection leaves a retry
 * button that restarts the application.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace Terminal_POLCARD_Platnosc
{
    public class la_kod_aut : Form
    {
        /// <summary>
        /// Supplies the local address shown in lb_IP once the connection succeeds.
        /// </summary>
        IP ip = new IP();
        Zapis zapis;
        DaneTransakcji daneTransakcji;
        /// <summary>
        /// Created in Form1_Shown only when the settings file exists; every later call goes through
        /// this one instance.
        /// </summary>
        Poloczenie poloczenie;
        Wczytywanie_Danych_Transakcji wdt = new Wczytywanie_Danych_Transakcji();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox TB_Status;
        private System.Windows.Forms.Label la_TID;
        private System.Windows.Forms.Label la_KOD;
        private System.Windows.Forms.Label lb_IP;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button but_pon;

        public la_kod_aut()
        {
            InitializeComponent();
            zapis = new Zapis();
            daneTransakcji = new DaneTransakcji();
            // Delete runs in the constructor, before Form1_Shown calls PlikStartu or stores any
            // result.
            daneTransakcji.Delete();            
        }
        private void Form1_Load(object sender, EventArgs e) { }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // "Brak_Pliku" in the first element means there is no settings file. The other indexes
            // are: 1 amount, 2 IP, 3 cash-back amount, 4 refund amount, 5 port, 6 version, 7
            // version date, 8 response type, which also selects a command.
            if (wdt.Wydaj_Dane_z_pliku()[0] != "Brak_Pliku")
            {
                string Kwota= wdt.Wydaj_Dane_z_pliku()[1];
                string Kwota_CashBack = wdt.Wydaj_Dane_z_pliku()[3];
                string IP = wdt.Wydaj_Dane_z_pliku()[2];
                string Kwota_Zwrotu = wdt.Wydaj_Dane_z_pliku()[4];
                string Adress_Port = wdt.Wydaj_Dane_z_pliku()[5];
                string Wersja = wdt.Wydaj_Dane_z_pliku()[6];
                string Data_Wersji= wdt.Wydaj_Dane_z_pliku()[7];
                string Komenda = wdt.Wydaj_Dane_z_pliku()[8];

                // Examples: "" becomes "8282" and then 8282; "abc" throws FormatException and
                // falls back to 8282; "9000" gives 9000. Only a FormatException falls back here.
                if (Adress_Port.Equals("")) { Adress_Port = "8282"; }
                int Adress_Port_Int = 8282;
                try { Adress_Port_Int = int.Parse(Adress_Port); } catch (FormatException) { Adress_Port_Int = 8282; }


                zapis.Zapiszs("Próbuję łaczyć do:"+ IP+ ":"+ Adress_Port_Int);
                poloczenie = new Poloczenie(Kwota, Kwota_CashBack, IP, Kwota_Zwrotu, Adress_Port_Int, Wersja, Data_Wersji, Komenda);
                string Info=poloczenie.Polacz();
                // Commands 5, 6 and 7 are sent after Polacz whatever Info holds, and before Info
                // is checked; any other value sends nothing extra.
                if (Komenda.Equals("5"))
                {
                    poloczenie.ecr_get_last_transaction();
                }else if (Komenda.Equals("6"))
                {
                    poloczenie.ecr_cutoff_report_start();
                }
                else if (Komenda.Equals("7"))
                {
                    poloczenie.ecr_cutoff_start();
                }
                if (Info != "błąd")
                {                   
                    lb_IP.Text = ip.IP_Adress();
                    daneTransakcji.PlikStartu();
                    poloczenie.TransakcjaKarta();
                  
                    
                    // Upper limit in seconds. It is set to 0 below, so the next while check ends
                    // the loop as soon as a final status arrives.
                    double Czas_Oczek = 240.00;
                    Stopwatch st = new Stopwatch();
                    st.Start();
                    while (st.Elapsed.TotalSeconds < Czas_Oczek)
                    {
                        // Any exception from Czekaj or GetStatus is swallowed, and polling
                        // continues until the time limit.
                        try
                        {
                            poloczenie.Czekaj();
                            string Info_Status = poloczenie.GetStatus();
                            
                            // The status is padded with 39 spaces so Substring(0, 21) cannot run
                            // past the end. "" becomes 39 spaces, and a null status becomes just
                            // the padding; both count as final. Any status not starting with the
                            // 21-character waiting text ends the loop.
                            if (!(Info_Status + "                                       ").Substring(0, "Czekam na autoryzację".Length).Equals("Czekam na autoryzację"))
                            {
                                Czas_Oczek = 0.00;
                            }
                            // Setting Text raises TextChanged only when the value differs, so a
                            // repeated status is handled once, and the switch in Form1_TextChanged
                            // runs during this assignment.
                            this.Text = Info_Status;
                            // Lets the window repaint and process messages while this handler
                            // keeps the UI thread in the loop.
                            Application.DoEvents();

                        }
                        catch { }
                    }                   
                    st.Stop();

                    // Index 0 is shown as the TID and index 1 as the authorisation code.
                    string[] Wydaj_Dane = poloczenie.Zwroc_Dane();
                    la_TID.Text="TID:" + Wydaj_Dane[0];
                    la_KOD.Text = "KOD AUT.:" + Wydaj_Dane[1];
                    // A null code records an error carrying the last status title instead of
                    // saving the returned data.
                    if (Wydaj_Dane[1] == null) { daneTransakcji.Błąd("Brak kodu aktoryzacji," + this.Text); } else { daneTransakcji.ZapiszDane(Wydaj_Dane); }
                    zapis.Zapiszs("koniec sesji");
                    // A final status has started the close timer, which shows it, the TID and the
                    // code until the form closes; without one the process ends here.
                    if (!timer1.Enabled) Environment.Exit(1);

                }
                else
                {
                    // The matching TextChanged case records the error and shows the retry button,
                    // and the form stays open for it.
                    this.Text = "Brak połączenia";
                }
            }
            else
            {
                this.Text = "Brak pliku konfiguracyjnego";
            }
        }
        
        /// <summary>
        /// Statuses not listed change nothing. "Niepoprawny Pin" and "Zatrzymać kartę!" do not
        /// start the timer, so when either ends the poll loop, Form1_Shown exits the process at
        /// once.
        /// </summary>
        private void Form1_TextChanged(object sender, EventArgs e)
        {
            switch (this.Text)
            {
                case "Odmowa":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Zwrot na kartę zakceptowany":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Green;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;
                    
                case "Zadzwoń do Polcard":
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    TB_Status.AppendText("Nastąpił problem z autoryzacją");
                    TB_Status.AppendText("\r\n 1. Spróbuj ponownie wykonać tranzakcję");
                    TB_Status.AppendText("\r\n 2. Skontaktuj się z firmą Polcard +48225153000");
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Kwota traskacji zbyt niska, kwota minimalna kwota to 1 złoty":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Kwota traskacji zbyt wysoka":
                    TB_Status.AppendText(this.Text);
                    TB_Status.AppendText("\r\n Maksymalna kwota to 20000,00 zł");
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Nastąpił błąd podczas realizacji transakcji":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Autoryzacja niemożliwa":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Niepoprawny Pin":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    break;
                    
                // This is the only case that calls Autoryzacja; the other recording cases use
                // Błąd.
                case "Transakcja zakceptowana":
                    TB_Status.AppendText(this.Text);
                    daneTransakcji.Autoryzacja(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Green;
                    timer1.Start();
                    break;

                case "Błędny odczyt karty":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Transakcja została anulowana":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                // Starting the timer here closes the window 5 seconds after a missing settings
                // file is reported.
                case "Brak pliku konfiguracyjnego":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    timer1.Start();
                    break;

                case "Zatrzymać kartę!":
                    TB_Status.AppendText(this.Text);
                    TB_Status.BackColor = System.Drawing.Color.Red;
                    daneTransakcji.Błąd(this.Text);
                    break;

                // No timer is started, so the window stays open until the retry button is used.
                case "Brak połączenia":
                    TB_Status.AppendText(this.Text);
                    TB_Status.AppendText("\r\n 1. Sprawdź połączenie z internetem");
                    TB_Status.AppendText("\r\n 2. Sprawdź ustawienia IP");
                    daneTransakcji.Błąd(this.Text);
                    but_pon.Visible = true;
                    break;

            }

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void TB_Ponow_Click(object sender, EventArgs e)
        {
            // Restart shuts this instance down and starts a new one.
            System.Windows.Forms.Application.Restart();

        }
       
        /// <summary>
        /// Fires 5000 ms after a final status starts the timer; closing the form ends the session.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void log2(string s)
        {
            // A StreamWriter built from a path alone overwrites the file, so it holds only the
            // last string written.
            StreamWriter logCon = new StreamWriter("C:\\TALTAVIOPinPad\\log2.ini");
            logCon.Write(s);
            logCon.Flush();
            logCon.Close();
        }

        private void TB_Status_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Handles but_pon: it closes this window, then starts the application again for a new
        /// connection attempt.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
            System.Windows.Forms.Application.Restart();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns timer1, so disposing it here stops and releases the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is false, so the title bar offers no close button. The initial title is the
        /// waiting text the poll loop compares against, and the timer interval is 5000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(la_kod_aut));
            this.TB_Status = new System.Windows.Forms.TextBox();
            this.la_TID = new System.Windows.Forms.Label();
            this.la_KOD = new System.Windows.Forms.Label();
            this.lb_IP = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.but_pon = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TB_Status
            // 
            this.TB_Status.Location = new System.Drawing.Point(17, 16);
            this.TB_Status.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.TB_Status.Multiline = true;
            this.TB_Status.Name = "TB_Status";
            this.TB_Status.ReadOnly = true;
            this.TB_Status.Size = new System.Drawing.Size(589, 376);
            this.TB_Status.TabIndex = 0;
            this.TB_Status.TextChanged += new System.EventHandler(this.TB_Status_TextChanged);
            // 
            // la_TID
            // 
            this.la_TID.AutoSize = true;
            this.la_TID.Location = new System.Drawing.Point(17, 414);
            this.la_TID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.la_TID.Name = "la_TID";
            this.la_TID.Size = new System.Drawing.Size(34, 17);
            this.la_TID.TabIndex = 1;
            this.la_TID.Text = "TID:";
            this.la_TID.Click += new System.EventHandler(this.label1_Click);
            // 
            // la_KOD
            // 
            this.la_KOD.AutoSize = true;
            this.la_KOD.Location = new System.Drawing.Point(17, 448);
            this.la_KOD.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.la_KOD.Name = "la_KOD";
            this.la_KOD.Size = new System.Drawing.Size(82, 17);
            this.la_KOD.TabIndex = 2;
            this.la_KOD.Text = "KOD AUT. :";
            // 
            // lb_IP
            // 
            this.lb_IP.AutoSize = true;
            this.lb_IP.Location = new System.Drawing.Point(17, 476);
            this.lb_IP.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_IP.Name = "lb_IP";
            this.lb_IP.Size = new System.Drawing.Size(24, 17);
            this.lb_IP.TabIndex = 4;
            this.lb_IP.Text = "IP:";
            // 
            // timer1
            // 
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // but_pon
            // 
            this.but_pon.Location = new System.Drawing.Point(267, 414);
            this.but_pon.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.but_pon.Name = "but_pon";
            this.but_pon.Size = new System.Drawing.Size(125, 50);
            this.but_pon.TabIndex = 5;
            this.but_pon.Text = "Ponów próbę połączenia.";
            this.but_pon.UseVisualStyleBackColor = true;
            this.but_pon.Visible = false;
            this.but_pon.Click += new System.EventHandler(this.button1_Click);
            // 
            // la_kod_aut
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(609, 503);
            this.ControlBox = false;
            this.Controls.Add(this.but_pon);
            this.Controls.Add(this.lb_IP);
            this.Controls.Add(this.la_KOD);
            this.Controls.Add(this.la_TID);
            this.Controls.Add(this.TB_Status);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.Name = "la_kod_aut";
            this.Text = "Czekam na autoryzację";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.TextChanged += new System.EventHandler(this.Form1_TextChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
