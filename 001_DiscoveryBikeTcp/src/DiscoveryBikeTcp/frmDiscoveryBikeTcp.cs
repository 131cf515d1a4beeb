/*
 * A Windows Forms window that scans a range of IPv4 addresses for machines that answer over TCP
 * and saves the ones it recognises. On load it reads the semicolon-separated model list beside the
 * executable into Modelli, creating the file with default entries if it is missing. Clicking the
 * button builds the address range from the two text boxes, pings each address, opens TCP port 3000
 * on those that answer, and asks IsBikeTCP for an identifying reply. Replies that Modelli turns
 * into a non-empty model become SetupMacchina entries, written to TcpBike.txt beside the
 * executable when the scan ends. The whole scan runs on the UI thread, so the log is refreshed by
 * hand after each ping.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace DiscoveryBikeTcp
{
    /// <summary>
    /// Descrizione di riepilogo per Form1.
    /// </summary>
    public class frmDiscoveryBikeTcp : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblStartAddress;
        private System.Windows.Forms.Label lblEndAddress;
        private System.Windows.Forms.TextBox txtStart;
        private System.Windows.Forms.TextBox txtStop;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Label lblTrovate;

        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Filled by LoadMachineSetup during the Load event and read by btnStart_Click, so a scan
        /// relies on Load having run first.
        /// </summary>
        private Norrozo.ModelliMacchine Modelli;
        
        public frmDiscoveryBikeTcp()
        {
            //
            // Necessario per il supporto di Progettazione Windows Form   
            InitializeComponent();
        }

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
        /// il contenuto del metodo con l'editor del codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblStartAddress = new System.Windows.Forms.Label();
            this.lblEndAddress = new System.Windows.Forms.Label();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.txtStop = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.lblTrovate = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblStartAddress
            // 
            this.lblStartAddress.Location = new System.Drawing.Point(17, 19);
            this.lblStartAddress.Name = "lblStartAddress";
            this.lblStartAddress.Size = new System.Drawing.Size(116, 18);
            this.lblStartAddress.TabIndex = 0;
            this.lblStartAddress.Text = "Start IP address:";
            // 
            // lblEndAddress
            // 
            this.lblEndAddress.Location = new System.Drawing.Point(17, 49);
            this.lblEndAddress.Name = "lblEndAddress";
            this.lblEndAddress.Size = new System.Drawing.Size(116, 13);
            this.lblEndAddress.TabIndex = 1;
            this.lblEndAddress.Text = "End IP Address";
            // 
            // txtStart
            // 
            this.txtStart.Location = new System.Drawing.Point(144, 18);
            this.txtStart.Name = "txtStart";
            this.txtStart.Size = new System.Drawing.Size(106, 20);
            this.txtStart.TabIndex = 2;
            this.txtStart.Text = "10.0.1.150";
            // 
            // txtStop
            // 
            this.txtStop.Location = new System.Drawing.Point(144, 46);
            this.txtStop.Name = "txtStop";
            this.txtStop.Size = new System.Drawing.Size(106, 20);
            this.txtStop.TabIndex = 3;
            this.txtStop.Text = "10.0.1.160";
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(20, 91);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(337, 29);
            this.btnStart.TabIndex = 4;
            this.btnStart.Text = "Start Search";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            //
            //txtLog
            //
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Location = new System.Drawing.Point(20, 160);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(337, 240);
            this.txtLog.TabIndex = 5;
            // 
            // lblTrovate
            // 
            this.lblTrovate.Location = new System.Drawing.Point(17, 144);
            this.lblTrovate.Name = "lblTrovate";
            this.lblTrovate.Size = new System.Drawing.Size(232, 13);
            this.lblTrovate.TabIndex = 6;
            this.lblTrovate.Text = "Machines";
            // 
            // frmDiscoveryBikeTcp
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(379, 412);
            this.Controls.Add(this.lblTrovate);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.txtStop);
            this.Controls.Add(this.txtStart);
            this.Controls.Add(this.lblEndAddress);
            this.Controls.Add(this.lblStartAddress);
            this.Name = "frmDiscoveryBikeTcp";
            this.Text = "Search all Bike WiFi";
            this.Load += new System.EventHandler(this.frmDiscoveryBikeTcp_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #region "LETTURA TCP"

        private void frmDiscoveryBikeTcp_Load(object sender, System.EventArgs e)
        {
            // The folder of the running executable's main module is used, so the list is found
            // beside the program whatever the working directory is.
            string fMachinesList = System.IO.Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"MachinesList.txt");
            LoadMachineSetup(fMachinesList);
        }

        private void btnStart_Click(object sender, System.EventArgs e)
        {
            Norrozo.SetupMacchine list = new Norrozo.SetupMacchine();

            // If either address does not have four parts, a last part fails to parse, or the first or
            // last address of the range is not a valid IP address, this stays a one-element array
            // holding null, which the loop skips, so nothing is scanned.
            string[] addrs = new string[1];
            try
            {
                string start = txtStart.Text;
                string[] partiStart = txtStart.Text.Split('.');
                string[] partiStop = txtStop.Text.Split('.');
                if (partiStart.Length == 4 && partiStop.Length == 4)
                {
                    // int.Parse throws on a non-numeric last octet; the empty catch below then
                    // leaves addrs unchanged.
                    int startMin = int.Parse(partiStart[3]);
                    int stopMax = int.Parse(partiStop[3]);
                    // Both parses only validate: the result is thrown away, but a bad octet or a
                    // value above 255 throws FormatException before the range is built.
                    IPAddress.Parse(String.Format("{0}.{1}.{2}.{3}", partiStart[0], partiStart[1], partiStart[2], startMin));
                    IPAddress.Parse(String.Format("{0}.{1}.{2}.{3}", partiStart[0], partiStart[1], partiStart[2], stopMax));
                    // For 150 and 160 this gives 11 slots; an end octet one below the start gives
                    // an empty array, and anything lower gives a negative size that throws and is
                    // caught.
                    addrs = new string[stopMax - startMin + 1];
                    for (int i = startMin; i <= stopMax; i++)
                    {
                        addrs[i - startMin] = String.Format("{0}.{1}.{2}.{3}", partiStart[0], partiStart[1], partiStart[2], i);    //La stringa che rappresenta l'indirizzo IP del dispositivo
                    }
                }
            }
            catch
            {
            }

            txtLog.Text = "";
            foreach (string addr in addrs)
            {
                if (String.IsNullOrEmpty(addr))
                    continue;
                Ping pingSender = new Ping();
                // A host has 500 ms to answer the ping; one that ignores ICMP is never tried over
                // TCP.
                PingReply reply = pingSender.Send(addr, 500);
                txtLog.AppendText("Ping:" + addr + "\r\n");
                txtLog.Refresh();
                if (reply.Status == IPStatus.Success)
                {
                    Socket hostSocket = null;
                    try
                    {
                        IPAddress remoteIP = IPAddress.Parse(addr);
                        hostSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // These timeouts bound each write and read on the stream; they do not
                        // limit how long Connect waits.
                        hostSocket.SendTimeout = 1000;
                        hostSocket.ReceiveTimeout = 1000;
                        hostSocket.Connect(remoteIP, 3000);
                        NetworkStream networkStream = new NetworkStream(hostSocket);
                        // Verifica valutazione a cicloripetuto
                        string valutazione = "";
                        int timeout = 0;
                        // IsBikeTCP is called at most four times (timeout 0 to 3) and stops at the
                        // first non-empty reply; each call sends the request again.
                        do
                        {
                            valutazione = IsBikeTCP(networkStream);
                            timeout++;
                        } while (timeout <= 3 && valutazione == "");
                        // Both "-1" and an empty string count as no usable answer, and the address
                        // is not recorded.
                        if (valutazione != "-1" && valutazione != "")
                        {
                            Norrozo.SetupMacchina tencard = new Norrozo.SetupMacchina();
                            // The "TCP:" prefix, type "Bike" and baud rate 4800 are fixed for
                            // every machine found this way.
                            tencard.Port = "TCP:" + addr;
                            tencard.Type = "Bike";
                            tencard.Baudrate = 4800;
                            tencard.Model = Modelli.GetSafeModel(valutazione);

                            // The entry is kept only when GetSafeModel returns a non-empty model
                            // for the reply text.
                            if (tencard.Model != String.Empty)
                            {
                                txtLog.AppendText("Porta:" + tencard.Port + " Tipo:" + tencard.Type + " Modello:" + tencard.Model + "\r\n");
                                list.Add(tencard);
                            }
                        }

                        // An exception above skips these lines; the catch then closes the socket.
                        hostSocket.Close();
                        hostSocket.Dispose();
                        networkStream.Close();
                        networkStream.Dispose();
                    }
                    catch
                    {
                        if (hostSocket != null)
                            hostSocket.Close();
                    }
                }
            }
            // The file is written even when no machine was found, replacing any earlier result
            // with an empty file.
            string fileListaMacchineCSV = System.IO.Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"TcpBike.txt");
            Norrozo.SetupMacchineOnCSV csv = new Norrozo.SetupMacchineOnCSV();
            csv.SaveToFile(list, fileListaMacchineCSV);

            txtLog.AppendText("... Discovery terminato ...");
        }

        /// <summary>
        /// Builds Modelli from the list file, writing the default list first if the file does not
        /// exist. Each line is "Treadmill;code;name;speed;inclineMin;inclineMax;" or
        /// "Bike;code;name;n;n;".
        /// </summary>
        public void LoadMachineSetup(string fMachinesList)
        {
            if (!File.Exists(fMachinesList))
            {
                string startList = String.Empty;
                startList += "Treadmill;1;MTR;200;0;160;\n";
                startList += "Treadmill;2;MTJ;200;0;160;\n";
                startList += "Treadmill;3;RUN-7403;250;-30;230;\n";
                startList += "Treadmill;4;RUN-7402;250;0;250;\n";
                startList += "Treadmill;5;MTR-ET;200;0;160;\n";
                startList += "Treadmill;6;MTJ-E;200;0;160;\n";
                startList += "Treadmill;7;RUN-7410-R;250;0;300;\n";
                startList += "Treadmill;8;RUN-7410-J;250;0;300;\n";
                startList += "Treadmill;9;RUN-7410-D;250;0;300;\n";
                startList += "Treadmill;10;RUN-7410-M;250;0;300;\n";
                startList += "Treadmill;11;RUN-7410-PC;250;0;300;\n";
                startList += "Treadmill;12;XR600;250;0;300;\n";
                startList += "Treadmill;13;XR600-P;250;0;300;\n";
                startList += "Treadmill;14;MTR-M;200;0;160;\n";
                startList += "Treadmill;15;RUN-7411-J;250;0;200;\n";
                startList += "Treadmill;16;RUN-7411-R;250;0;200;\n";
                startList += "Treadmill;17;RUN-2011-R;200;0;220;\n";
                startList += "Treadmill;18;RUN-2011-J;200;0;220;\n";
                startList += "Treadmill;19;RUN-2011-CJ;200;0;220;\n";
                startList += "Treadmill;20;RUN-7410-CJ;250;0;300;\n";
                startList += "Treadmill;21;RUN-7402-I;250;-30;230;\n";
                startList += "Treadmill;22;RUN-7411;250;0;200;\n";
                startList += "Treadmill;25;REHARUNNER01;200;0;220;\n";
                startList += "Treadmill;26;XR450M;200;0;220;\n";
                startList += "Treadmill;27;XR450P;200;0;220;\n";
                startList += "Treadmill;28;XR450R;200;0;220;\n";
                startList += "Treadmill;29;RUN-2011;200;0;220;\n";
                startList += "Treadmill;30;REHARUNNER02;250;0;300;\n";
                startList += "Treadmill;31;REHARUNNER02-70;250;0;300;\n";
                startList += "Treadmill;32;RUN-7410;250;0;300;\n";
                startList += "Treadmill;33;RUN-7410-J-XL;250;0;300;\n";
                startList += "Treadmill;34;RUN-7410-R-XL;250;0;300;\n";
                startList += "Treadmill;35;XR600-M;250;0;300;\n";
                startList += "Treadmill;36;RUN-7411;250;0;200;\n";
                startList += "Treadmill;37;RUN-7411-PC;250;0;200;\n";
                startList += "Bike;R 1;bike;0;600;\n";
                startList += "Bike;R 2;jogging;0;600;\n";
                startList += "Bike;R 3;step;0;600;\n";
                startList += "Bike;R 4;step floatting;0;600;\n";
                startList += "Bike;R 5;MoviBras;0;600;\n";
                Norrozo.FilesManagement.WriteContentAsFile(fMachinesList, startList);
            }

            Modelli = new Norrozo.ModelliMacchine();
            // The trailing newline leaves an empty last element, which fails the length checks
            // below and is skipped.
            string[] listaFile = Norrozo.FilesManagement.LinesOfFile(fMachinesList);
            foreach (string modello in listaFile)
            {
                // Any line that does not start with "Treadmill" is parsed as a bike, whatever its
                // first field says.
                if (modello.StartsWith("Treadmill"))
                {
                    string[] t1 = modello.Split(';');
                    if (t1.Length >= 5)
                    {
                        // For "Treadmill;3;RUN-7403;250;-30;230;" this calls AddTreadmill("3",
                        // "RUN-7403", 250, -30, 230). A non-numeric field makes Convert.ToInt32
                        // throw out of this method.
                        Modelli.AddTreadmill(t1[1], t1[2], Convert.ToInt32(t1[3]), Convert.ToInt32(t1[4]), Convert.ToInt32(t1[5]));
                    }
                }
                else
                {
                    string[] t2 = modello.Split(';');
                    if (t2.Length >= 4)
                    {
                        // For "Bike;R 1;bike;0;600;" this calls AddBike("R 1", "bike", 0, 600).
                        Modelli.AddBike(t2[1], t2[2], Convert.ToInt32(t2[3]), Convert.ToInt32(t2[4]));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the models back in the same line format LoadMachineSetup reads, putting SpeedMax
        /// and WattMax in the two numeric positions a bike line has.
        /// </summary>
        public void SaveModelMachineToFile(string fMachinesList, Norrozo.ModelliMacchine ListModelli)
        {
            if (File.Exists(fMachinesList))
            {
                File.Delete(fMachinesList);
            }
            string startList = String.Empty;
            foreach (Norrozo.ModelloMacchina tencard in ListModelli)
            {
                if (tencard.Type == "Treadmill")
                {
                    startList += String.Format("Treadmill;{0};{1};{2};{3};{4};\n", tencard.Code, tencard.Name, tencard.SpeedMax, tencard.InclineMin, tencard.InclineMax);
                }
                else
                {
                    startList += String.Format("Bike;{0};{1};{2};{3};\n", tencard.Code, tencard.Name, tencard.SpeedMax, tencard.WattMax);
                }
            }
            Norrozo.FilesManagement.WriteContentAsFile(fMachinesList, startList);
        }

        /// <summary>
        /// Sends "I" followed by a carriage return and returns the reply up to the next carriage
        /// return, without the CR. Returns an empty string when writing or reading throws.
        /// </summary>
        public string IsBikeTCP(NetworkStream myNet)
        {
            Byte[] chiedi = Encoding.ASCII.GetBytes("I\r");
            Byte[] rispLetta = new Byte[256];
            try
            {
                // Richiesta di I
                myNet.Write(chiedi, 0, chiedi.Length);
                // Riempio il buffer con la ricezione dati
                int byteLetti = 0;
                int letto = 0;
                do
                {
                    // Waits up to ReceiveTimeout for each byte, so a reply in several segments is
                    // read whole; -1 at end of stream is stored here as byte 255 and ends the loop.
                    letto = myNet.ReadByte();
                    // byteLetti is always at least 1 once the loop ends, because the first byte is
                    // stored before the end test.
                    rispLetta[byteLetti++] = (byte)letto;
                } while (letto != -1 && letto != 13);

                if (byteLetti > 0)
                    return Encoding.ASCII.GetString(rispLetta).Substring(0, byteLetti).Replace("\r", "");
            }
            catch
            {
                // A read that outlasts the socket's ReceiveTimeout throws and ends here, so the
                // caller sees an empty string and tries again.
                return "";
            }
            return "";
        }
        #endregion
    }
}
