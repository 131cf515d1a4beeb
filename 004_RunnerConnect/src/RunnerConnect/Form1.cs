using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using Norrozo;
using BeldaLix;

namespace RunnerConnect
{

    public partial class Form1 : Form
    {
        #region Macchine Utility

        RunnerKernel Engine { get; set; }

        Dots RunnerDots { get; set; }
        #endregion

        #region GDI Draw
        private DateTime LastTime = DateTime.Now;
        private bool closeForm = false;

        private bool NeedToStopAllMachines = true;

        bool EscPremuto = false;
        #endregion
        IContainer components;

        private void StopAllMachines()
        {
            foreach (Dot AA in Engine.InstalledDots)
            {
                if (AA.Name.StartsWith("COM") || AA.Name.StartsWith("TCP"))
                {
                    Engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("CLL").Param("dot", AA.Name).Param("method", "StopMachine").Get());
                    AA.OnUninstall();
                }
            }
        }

        #region Dots di Comunicazione

        void CreateCommunicationDots()
        {
            Dot InstalledDot;

            InstallTestDots();

            if (Engine.SoundStep != "")
            {
                foreach (object obj in Engine.InstalledDots)
                {
                    InstalledDot = (Dot)obj;
                    if (InstalledDot.Name.StartsWith("COM") || InstalledDot.Name.StartsWith("TCP"))
                    {
                        InstalledDot.WriteVariable("Beep", Engine.SoundStep);
                    }
                }
            }
            else
            {
                foreach (object obj in Engine.InstalledDots)
                {
                    InstalledDot = (Dot)obj;
                    if (InstalledDot.Name.StartsWith("COM") || InstalledDot.Name.StartsWith("TCP"))
                    {
                        InstalledDot.WriteVariable("Beep", "");
                    }
                }
            }
        }

        private string[] RecuperaNomiComBuone(frmDiscover formDiscover)
        {

            StringBuilder comNames = new StringBuilder();

            var ports = SerialPort.GetPortNames();

            for (int i = 0; i < ports.Length; i++)
            {
                formDiscover.progressBar1.PerformStep();
                formDiscover.Refresh();

                SerialPort p = new SerialPort();
                p.BaudRate = 4800;
                p.Parity = System.IO.Ports.Parity.None;
                p.DataBits = 8;
                p.StopBits = System.IO.Ports.StopBits.One;

                p.WriteTimeout = 2000;
                p.ReadTimeout = 2000;
                try
                {
                    p.PortName = ports[i];
                    p.Open();
                    p.Close();
                }
                catch (Exception ex)
                {
                    ports[i] = "Errore!" + ex.Message + ports[i];
                    if (p.IsOpen)
                    {
                        p.Close();
                        p.Dispose();
                    }
                }

            }

            String typ = string.Empty;
            foreach (var s in ports)
            {
                if (s.ToUpper().StartsWith("COM"))
                {
                    formDiscover.progressBar1.PerformStep();
                    formDiscover.Refresh();
                    comNames.Append(typ);
                    comNames.Append(s);
                    typ = ";";
                }
            }

            string[] comPorts = comNames.ToString().Split(';');

            return comPorts;

        } // END RUN

        public string IsBikeTCP(NetworkStream myNet)
        {
            byte[] queryMsg = Encoding.ASCII.GetBytes("I\r");
            byte[] readMsg = new byte[256];
            try
            {
                int letti = 0;
                byte b;

                // Send the query to the connected TCP bike.
                myNet.Write(queryMsg, 0, queryMsg.Length);

                letti = 0;
                b = 0;
                do
                {
                    b = (byte)myNet.ReadByte();
                    readMsg[letti++] = b;
                }
                while (myNet.DataAvailable && b != 13);

                if (letti > 0)
                    return (
                        Encoding.ASCII.GetString(readMsg)).Substring(0, letti).Replace("\r", "");
            }
            catch
            {
                return "";
            }

            return "";
        } // END Run

        public string IsTreadTCP(NetworkStream myNet)
        {
            string res = "-1";

            byte[] queryMsg = { 0xC8 };
            byte[] readMsg = new byte[256];
            try
            {
                //  Write a message to the connected TCP treadmill - MODELLO
                myNet.Write(queryMsg, 0, queryMsg.Length);

                int letti = 0;
                byte b = 0;
                do
                {
                    b = (byte)myNet.ReadByte();
                    readMsg[letti++] = b;
                }
                while (myNet.DataAvailable && b != 13);

                if (readMsg != null && readMsg[0] == 0xD8)
                {
                    res = "";
                    res += readMsg[1] != 0 ? Convert.ToChar(readMsg[1]) : ' ';
                    res += readMsg[2] != 0 ? Convert.ToChar(readMsg[2]) : ' ';
                    res += readMsg[3] != 0 ? Convert.ToChar(readMsg[3]) : ' ';
                    res += readMsg[4] != 0 ? Convert.ToChar(readMsg[4]) : ' ';
                }
                else
                {
                    res = "-1";
                }
            }
            catch
            {
                queryMsg = new byte[] { 0x0D };
                try
                {
                    myNet.Write(queryMsg, 0, queryMsg.Length);
                    int letti = 0;
                    int b = 0;
                    while (myNet.DataAvailable)
                    {
                        b = (byte)myNet.ReadByte();
                        readMsg[letti++] = (byte)b;
                    }
                }
                catch
                {
                }
                return "-1";
            }


            return res;
        }

        private void AutoInstallDotsTCP()
        {
            frmDiscover frmD = new frmDiscover(Engine);
            frmD.progressBar1.Minimum = 0;
            frmD.progressBar1.Maximum = SerialPort.GetPortNames().Length * 4;
            frmD.progressBar1.Step = 1;
            frmD.Show();
            frmD.progressBar1.PerformStep();

            string[] outputLines = RecuperaNomiComBuone(frmD);

            string[] tipoDispositivo = new string[outputLines.Length];
            string[] modello = new string[outputLines.Length];

            int z = 0;
            int comsUtilizzatiContatore = 0;

            int i;
            for (i = 0; i < tipoDispositivo.Length; i++)
            {
                tipoDispositivo[i] = "No";
                modello[i] = string.Empty;
            }

            Engine.Comunicazioni.Clear();

            foreach (string line in outputLines)
            {
                ProtocolTrackMaster pTrack = new ProtocolTrackMaster();

                var pErgoLine = new ProtocolErgoline();
                var ret = pErgoLine.IsErgoLine(line, 4800, Parity.None, 8, StopBits.One);
                frmD.progressBar1.PerformStep();

                if (ret != "-1")
                {
                    tipoDispositivo[z] = "ErgoLine" + ";" + line;
                    modello[z] = ret;

                    SetupMacchina smErgo = new SetupMacchina();
                    smErgo.Port = line;
                    smErgo.Baudrate = 4800;
                    smErgo.Type = "Bike";
                    smErgo.Model = Engine.Modelli.GetSafeModel(ret);
                    Engine.Comunicazioni.Add(smErgo);

                    comsUtilizzatiContatore++;
                }
                else
                {
                    var trackModel = pTrack.IsTrackMaster(line, 4800, Parity.None, 8, StopBits.One);
                    frmD.progressBar1.PerformStep();

                    if (trackModel != "-1")
                    {
                        trackModel = trackModel.Trim().TrimStart("0".ToCharArray());

                        tipoDispositivo[z] = "TrackMaster" + ";" + line;
                        modello[z] = trackModel;

                        SetupMacchina smTrack = new SetupMacchina();
                        smTrack.Port = line;
                        smTrack.Baudrate = 4800;
                        smTrack.Type = "Treadmill";
                        smTrack.Model = Engine.Modelli.GetSafeModel(trackModel);
                        Engine.Comunicazioni.Add(smTrack);
                        comsUtilizzatiContatore++;
                    }
                }

                pErgoLine = null;
                pTrack = null;

                z++;
            }

            // TCP (Virtuale)
            string fname;
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"TcpTreadmill.txt");
            if (File.Exists(fname))
            {
                SetupMacchineOnCSV smtCsv = new SetupMacchineOnCSV();
                SetupMacchine l = smtCsv.LoadFromFile(fname);

                foreach (object o in l)
                {
                    SetupMacchina m = (SetupMacchina)o;

                    // Verifico che sia accedibile.
                    var tmp = m.Port.Split(':');
                    if (tmp.Length == 2)
                    {
                        string ip = tmp[1];
                        System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
                        byte[] buffer = new byte[100];
                        int timeout = 5000;
                        var reply = myPing.Send(ip, timeout, buffer);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            Engine.Comunicazioni.Add(m);
                        }
                    }
                }
            }
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"TcpBike.txt");
            if (File.Exists(fname))
            {
                SetupMacchineOnCSV smtCsv = new SetupMacchineOnCSV();
                SetupMacchine l = smtCsv.LoadFromFile(fname);
                l = smtCsv.LoadFromFile(fname);

                foreach (object o in l)
                {
                    SetupMacchina m = (SetupMacchina)o;

                    // Verifico che sia accedibile.
                    var tmp = m.Port.Split(':');
                    if (tmp.Length == 2)
                    {
                        string ip = tmp[1];
                        System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
                        byte[] buffer = new byte[100];
                        int timeout = 5000;
                        var reply = myPing.Send(ip, timeout, buffer);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            Engine.Comunicazioni.Add(m);
                        }
                    }
                }
            }
            // END TCP Virtuale

            // Salvo il file aggiornato
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"comms.txt");
            SetupMacchineOnCSV smoCsv = new SetupMacchineOnCSV();
            smoCsv.SaveToFile(Engine.Comunicazioni, fname);

            // ferma progress
            frmD.Hide();

            // Installo
            foreach (SetupMacchina m in Engine.Comunicazioni)
            {
                if (m.Type.ToUpper().StartsWith("BIKE"))
                {
                    string port = m.Port;
                    if (port.Contains("COM"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            RunnerDots.Add(new RunnerDotErgoline(port, m.Model, 4800, mm.WattMin, mm.WattMax));
                        }
                        else
                        {
                            RunnerDots.Add(new RunnerDotErgoline(port, m.Model));
                        }
                    }
                    else if (port.Contains("TCP:"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            RunnerDots.Add(new RunnerDotErgolineTCP(port, m.Model, mm.WattMin, mm.WattMax));
                        }
                        else
                        {
                            RunnerDots.Add(new RunnerDotErgolineTCP(port, m.Model));
                        }
                    }
                }
                else if (m.Type.ToUpper().StartsWith("TREADMILL"))
                {
                    string port = m.Port;
                    if (port.Contains("COM"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            int spd = (int)ConvertiSpeedTo(mm.SpeedMax, "Km/h", Engine.UnitaDiMisura);
                            RunnerDots.Add(new RunnerDotTrackMaster(port, m.Model, 4800, spd, mm.InclineMin, mm.InclineMax));
                        }
                        else
                        {
                            RunnerDots.Add(new RunnerDotTrackMaster(port, m.Model));
                        }
                    }
                    else if (port.Contains("TCP:"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            int spd = (int)ConvertiSpeedTo(mm.SpeedMax, "Km/h", Engine.UnitaDiMisura);
                            RunnerDots.Add(new RunnerDotTrackMasterTCP(port, m.Model, spd, mm.InclineMin, mm.InclineMax));
                        }
                        else
                        {
                            // TCP:
                            RunnerDots.Add(new RunnerDotTrackMasterTCP(port, m.Model));
                        }
                    }
                }
            }

            // ADD ALL DOTS
            foreach (Dot dot in RunnerDots)
            {
                Engine.InstallDot(dot);
            }
        } // END InstallaAuto

        private void ManualInstallDots()
        {
            string fname;

            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"TcpTreadmill.txt");

            if (File.Exists(fname))
            {
                SetupMacchineOnCSV smtCsv = new SetupMacchineOnCSV();
                SetupMacchine l = smtCsv.LoadFromFile(fname);

                foreach (object o in l)
                {
                    SetupMacchina m = (SetupMacchina)o;

                    // Verifico che sia accedibile.
                    var tmp = m.Port.Split(':');
                    if (tmp.Length == 2)
                    {
                        string ip = tmp[1];
                        System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
                        int timeout = 3000;
                        var reply = myPing.Send(ip, timeout);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            Engine.Comunicazioni.Add(m);
                        }
                    }
                }
            }


            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), @"TcpBike.txt");


            if (File.Exists(fname))
            {
                SetupMacchineOnCSV smtCsv = new SetupMacchineOnCSV();
                SetupMacchine l = smtCsv.LoadFromFile(fname);
                l = smtCsv.LoadFromFile(fname);

                foreach (object o in l)
                {
                    SetupMacchina m = (SetupMacchina)o;

                    // Verifico che sia accedibile.
                    var tmp = m.Port.Split(':');
                    if (tmp.Length == 2)
                    {
                        string ip = tmp[1];
                        System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
                        int timeout = 3000;
                        var reply = myPing.Send(ip, timeout);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            Engine.Comunicazioni.Add(m);
                        }
                    }
                }
            }


            // Installo
            foreach (SetupMacchina m in Engine.Comunicazioni)
            {
                
                if (m.Type.ToUpper().StartsWith("BIKE"))
                {
                    string port = m.Port;
                    if (port.Contains("COM"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            RunnerDots.Add(new RunnerDotErgoline(port, m.Model, 4800, mm.WattMin, mm.WattMax));
                        }
                        else
                        {
                            RunnerDots.Add(new RunnerDotErgoline(port, m.Model));
                        }
                    }
                    else if (port.Contains("TCP:"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            RunnerDots.Add(new RunnerDotErgolineTCP(port, m.Model, mm.WattMin, mm.WattMax));
                        }
                        else
                        {
                            RunnerDots.Add(new RunnerDotErgolineTCP(port, m.Model));
                        }
                    }
                }
                else if (m.Type.ToUpper().StartsWith("TREADMILL"))
                {
                    string port = m.Port;
                    if (port.Contains("COM"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            int spd = (int)ConvertiSpeedTo(mm.SpeedMax, "Km/h", Engine.UnitaDiMisura);
                            RunnerDots.Add(new RunnerDotTrackMaster(port, m.Model, 4800, spd, mm.InclineMin, mm.InclineMax));
                        }
                        else
                        {
                            RunnerDots.Add(new RunnerDotTrackMaster(port, m.Model));
                        }
                    }
                    else if (port.Contains("TCP:"))
                    {
                        ModelloMacchina mm = Engine.Modelli.FindModel(m.Model);

                        if (null != mm)
                        {
                            int spd = (int)ConvertiSpeedTo(mm.SpeedMax, "Km/h", Engine.UnitaDiMisura);
                            RunnerDots.Add(new RunnerDotTrackMasterTCP(port, m.Model, spd, mm.InclineMin, mm.InclineMax));
                        }
                        else
                        {
                            // TCP:
                            RunnerDots.Add(new RunnerDotTrackMasterTCP(port, m.Model));
                        }
                    }
                }
            }

            // ADD ALL DOTS
            foreach (Dot dot in RunnerDots)
            {
                Engine.InstallDot(dot);
            }
        } // END ManualInstall

        public float ConvertiSpeedTo(float speedValue, string fromUnitaDiMisura, string toUnitaDiMisura)
        {
            if (fromUnitaDiMisura.ToUpper() != toUnitaDiMisura.ToUpper())
            {
                if (fromUnitaDiMisura.ToUpper() == "Km/h".ToUpper() && toUnitaDiMisura.ToUpper() == "Mph".ToUpper())
                {
                    // km/h a Mph
                    speedValue = speedValue * 0.62f;
                }
                else if (fromUnitaDiMisura.ToUpper() == "Mph".ToUpper() && toUnitaDiMisura.ToUpper() == "Km/h".ToUpper())
                {
                    // Mph a Km/h
                    speedValue = speedValue * 1.61f;
                }
            }
            return speedValue;
        }

        private void InstallTestDots()
        {
            foreach (SetupMacchina m in Engine.Comunicazioni)
            {
                if (m.Type == "Bike")
                {
                    var mm = Engine.Modelli.FindModel(m.Model);
                    if (null != mm)
                    {
                        RunnerDots.Add(new RunnerDotErgolineDemo(m.Port, mm.Code, mm.WattMin, mm.WattMax));
                    }
                    else
                    {
                        RunnerDots.Add(new RunnerDotErgolineDemo(m.Port, "?", 0, 600));
                    }
                }
                else if (m.Type == "Treadmill")
                {
                    var mm = Engine.Modelli.FindModel(m.Model);
                    if (null != mm)
                    {
                        int spd = (int)ConvertiSpeedTo(mm.SpeedMax, "Km/h", Engine.UnitaDiMisura);
                        RunnerDots.Add(new RunnerDotTrackMasterDemo(m.Port, mm.Code, spd, mm.InclineMin, mm.InclineMax));
                    }
                    else
                    {
                        RunnerDots.Add(new RunnerDotTrackMasterDemo(m.Port, "?", 200, 0, 160));
                    }
                }
            }

            Engine.NumConnectableMachines = RunnerDots.Count;

            foreach (Dot dot in RunnerDots)
            {
                Engine.InstallDot(dot);
            }
        }

        #endregion

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        #region Eventi

        #region Eventi Form
        public Form1(string[] args)
            : this()
        {
          
        }

        public Form1()
        {
            #region Create Machine Kernel

            Engine = new RunnerKernel();

            if (!Directory.Exists(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV")))
            {
                Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV"));
            }

            string fname;
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "setup.txt");
            Engine.LoadSetup(fname);

            // Load setup macchine dei Modelli
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "MachinesList.txt");
            Engine.LoadMachineSetup(fname);

            // Lingua
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format("msg-{0}.txt", Engine.Lingua));
            Engine.SetLanguage(fname);

            // Caricamento Anagrafica
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "people-db.txt");
            PazientiOnCSV pcsv = new PazientiOnCSV();
            Engine.Anagrafica = pcsv.LoadFromFile(fname);

            // Caricamento Anagrafica Gruppi
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "groups-db.txt");
            GruppiPazientiOnCSV gpcsv = new GruppiPazientiOnCSV();
            Engine.AnagraficaGruppi = gpcsv.LoadFromFile(fname);

            // Caricamento Anagrafica Note
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "peopleNotes-db.txt");
            PatientNotesOnCSV pncsv = new PatientNotesOnCSV();
            Engine.NotePazienti = pncsv.LoadFromFile(fname);

            // Caricamento Lista protocolli di test
            Engine.LoadProtocolli(Process.GetCurrentProcess().MainModule.FileName);


            // Caricamento SetupMacchineFile (caricamento automatico porte seriali).
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "comms.txt");
            SetupMacchineOnCSV smcsv = new SetupMacchineOnCSV();
            Engine.Comunicazioni = smcsv.LoadFromFile(fname);

            RunnerDots = new Dots();

            foreach (String Arg in Environment.GetCommandLineArgs())
                Engine.MainDot.Variables.Add("CommandLineArgs/" + Arg.ToLower());

            CreateCommunicationDots();

            for (int i = 0; i < Engine.InstalledDots.Count; i++)
            {
                if ((Engine.InstalledDots[i].Name.StartsWith("COM") || Engine.InstalledDots[i].Name.StartsWith("TCP")))
                {
                    ((RunnerDotBase)Engine.InstalledDots[i]).BorgMin = Engine.BorgMin;
                    ((RunnerDotBase)Engine.InstalledDots[i]).BorgMax = Engine.BorgMax;
                    ((RunnerDotBase)Engine.InstalledDots[i]).WriteVariable("BorgSet", Engine.BorgMin);
                }
            }

            Engine.Tick(this);

            #endregion

            InitializeComponent();

            labelReference.Top = 0;

            if (Engine.MainDot.Variables.Contains("CommandLineArgs/test"))
            {
                string v = ProductMachineIdentification.GetVerboseMachineIdentification(true);
                string fn = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "report.log");
                FilesManagement.WriteContentAsFile(fn, v);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Gestori eventi Timer
        private void Form1_Load(object sender, EventArgs e)
        {
            timer1.Enabled = true;
            timer1.Interval = 20;
            Engine.Start();

            contextMenuStrip1.Items["toolStripMenuItem1"].Text = Engine.Dictionary.Text("Setup");
            contextMenuStrip1.Items["closeToolStripMenuItem"].Text = Engine.Dictionary.Text("Close");
            contextMenuStrip1.Items["setupToolStripMenuItem"].Text = Engine.Dictionary.Text("Database");

            this.Text = "RunnerConnect" + " - " + "3.3.52" + " - " + "16/08/2017" + " DEMO";

            // Pinging e inscrizione nel database registro di Accesso.
            ProductPinger pg = new ProductPinger();
            pg.PingBeldaLixService("RunnerConnect", this.PingerFriendlyVersion, "RUN2");
            this.CheckProductRegistration();

            this.Text = this.Text + " - " + "Connected Machine: " + RunnerDots.Count.ToString();
        }

        private string PingerFriendlyVersion
        {
            get
            {
                string ver = "3.3.52";

                ver = ver + "D";

                return ver.Replace("/", "_").Replace(".", "_").Replace(" ", "_");
            }
        } // END PingerFriendlyVersion

        private void CheckProductRegistration()
        {
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (MessageBox.Show(Engine.Dictionary.Text("Are you sure you want to exit ?"), Engine.Dictionary.Text("Confirm exit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    EscPremuto = true;
                    this.Close();
                }
                else
                {
                    return;
                }
            }
        }

        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            Engine.MouseDown(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
        }

        private void Form1_MouseUp(object sender, MouseEventArgs e)
        {
            Engine.MouseUp(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
        }

        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            Engine.MouseMove(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
        }

        private void Form1_Paint(object sender, PaintEventArgs e)
        {
            var x = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, AutoScrollPosition.X, AutoScrollPosition.Y);
            e.Graphics.Transform = x;
            Engine.Draw(e.Graphics);
        }

        private void Form1_SizeChanged(object sender, EventArgs e)
        {
            Engine.SizeChanged(ClientRectangle);
        }

        // Mono does not fire timer1 again while timer1_Tick is still running, so a dialog shown from
        // it would stop the page (protocol steps and ends, panels) until it closes, where Windows
        // goes on ticking inside the dialog's modal loop. timerInDialog ticks the page meanwhile.
        private bool inTimer1Tick;

        private void timerInDialog_Tick(object sender, EventArgs e)
        {
            if (inTimer1Tick)
            {
                Engine.Tick(this);
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {

            Engine.Tick(this);
            inTimer1Tick = true;

            if (Engine.Exit || closeForm)
            {
                Close();
            }

            if (NeedToStopAllMachines)
            {
                StopAllMachines();
                NeedToStopAllMachines = false;
            }
            if (Engine.FreeMachines)
            {
                Engine.FreeMachines = false;
                if (DialogResult.Yes == MessageBox.Show(Engine.Dictionary.Text("Remove all patients from machines?"), Engine.Dictionary.Text("Attention!!!"), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    Engine.VisiblePages["main"].PageDot.InQueue.Add(DotLangCmdFluent.Cmd("freedMachines").Get());
                    Engine.CallbackCommand = null;
                }
            }

            // SELEZIONE TEST
            if (Engine.SelectTest)
            {
                Engine.SelectTest = false;
                Engine.SelectedTest = null;

                var q = new Protocolli();
                q.Engine = Engine;
                q.TestSelectionMode = true;

                if (q.ShowDialog() == DialogResult.OK)
                {
                    DotLangActions act = new DotLangActions();
                    DotLangCmds cmds = act.Parse(Engine.CallbackCommand);
                    if (null != cmds && cmds.Count > 0)
                    {
                        var dotName = cmds[0].StringParameter("dot");
                        var dot = Engine.InstalledDots.Find(dotName);

                        if (string.IsNullOrEmpty(q.SelectedTest))
                        {
                            Engine.SelectedTest = new TestProtocollo();
                            Engine.SelectedTest.Nome = "MANUALE";
                            Engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("TestName", "MANUALE").Get());
                        }
                        else
                        {
                            Engine.SelectedTest = new TestProtocollo();
                            Engine.SelectedTest.Nome = q.SelectedTest;
                            Engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("TestName", q.SelectedTest).Get());
                        }
                    }

                    Engine.VisiblePages["main"].PageDot.InQueue.Add(Engine.CallbackCommand);
                }
                Engine.CallbackCommand = null;
                Engine.TestFilter = string.Empty;
            } // END

            // SELEZIONE PAZIENTE
            if (Engine.SelectPaziente)
            {

                Engine.SelectPaziente = false;
                Engine.SelectedPaziente = null;

                Engine.SelectTest = false;
                Engine.SelectedTest = null;
                var q = new AnagraficaPazienti("actives");
                q.Engine = Engine;
                q.SelectionMode = true;

                if (q.ShowDialog() == DialogResult.OK)
                {
                    if (null != q.SelectedPaziente)
                    {
                        Engine.SelectedPaziente = q.SelectedPaziente;
                    }
                }
                else
                {
                    Engine.SelectedTest = null;
                    Engine.SelectTest = false;
                }

                Engine.VisiblePages["main"].PageDot.InQueue.Add(Engine.CallbackCommand);
                Engine.CallbackCommand = null;
            } // END SELEZIONE PAZIENTE

            // Select PAZIENTE GROUP
            if (Engine.SelectGroupToMachine)
            {

                Engine.SelectGroupToMachine = false;
                Engine.SelectedGroup = null;

                var q = new AnagraficaGruppiPazienti();
                q.Engine = Engine;
                q.SelectionMode = true;

                if (q.ShowDialog() == DialogResult.OK)
                {
                    if (null != q.SelectedGruppoPaziente)
                    {
                        Engine.SelectedGroup = q.SelectedGruppoPaziente;
                    }
                }

                Engine.VisiblePages["main"].PageDot.InQueue.Add(Engine.CallbackCommand);
                Engine.CallbackCommand = null;
            } // END Select PAZIENTE GROUP



            if (Engine.SelectedSetupButton)
            {
                Engine.SelectedSetupButton = false;
                CheckProductRegistration2();
                OpenSetupGeneral();
            }

            if (Engine.SelectedOpenChartButton)
            {
                Engine.SelectedOpenChartButton = false;
                OpenChartForm();
            } // END Open Chart Form

            if (Engine.SelectedOpenPopupMacchineNonFerme)
            {
                Engine.SelectedOpenPopupMacchineNonFerme = false;

                System.Windows.Forms.MessageBox.Show(Engine.Dictionary.Text("Rilevati Pazienti sulle macchine, macchine in funzione o esercizi assegnati!")
                    + "\n" + Engine.Dictionary.Text("Fermare tutte le macchine, far scendere i pazienti (usare il bottone apposito) e riprovare."),
                    Engine.Dictionary.Text("ATTENZIONE!!!"),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            if (Engine.NotePaziente)
            {
                Engine.NotePaziente = false;
                OpenNotePaziente(Engine.NotePazienteDotName);
            } // END NOTE PAZIENTE

            if (Engine.PrintMachine)
            {
                Engine.PrintMachine = false;
                if (Engine.ExportType.ToLower() == "print")
                {
                    printDialog1.Document.DefaultPageSettings.Landscape = true;
                    if (printDialog1.ShowDialog() == DialogResult.OK)
                    {
                        printDocument1.Print();
                    }
                }
                else
                {
                    // Cacellazione export di vecchio
                    DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
                    var filesInfo = dirInfo.GetFiles("export*.csv");
                    foreach (var fileInfo in filesInfo)
                    {
                        if (fileInfo.CreationTime.Date < DateTime.Now.Date.AddDays(-5))
                        {
                            try
                            {
                                fileInfo.Delete();
                            }
                            catch
                            {
                            }
                        }
                    }

                    int filenameNum = 0;
                    string fileName = string.Empty;
                    filenameNum = 0;
                    while (File.Exists(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "export" + filenameNum.ToString() + ".csv")))
                    {
                        filenameNum++;
                    }
                    fileName = string.Empty;
                    Engine.OpenCSV(Engine.PrintDot);
                }
                Engine.PrintDot = null;
            } // END PRINT MACCHINE

            if (Engine.VerticalViewSize != labelReference.Top)
            {
                labelReference.Top = Math.Max(Engine.VerticalViewSize, ClientRectangle.Height - 60);
            }
            inTimer1Tick = false;

        } // END TIMER TICK
        #endregion

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {

            if (EscPremuto)
            {
                ChiudiComunicazioni();
            }
            else if (closeForm)
            {
                ChiudiComunicazioni();
            }
            else
            {
                if (MessageBox.Show(Engine.Dictionary.Text("Are you sure you want to exit ?"), Engine.Dictionary.Text("Confirm exit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ChiudiComunicazioni();
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void ChiudiComunicazioni()
        {
            this.Text = Engine.Dictionary.Text("Stopping machines..");
            Engine.MainDot.InQueue.Add(DotLangCmdHelper.PageCmd("main", "stopping"));

            StopAllMachines();
            Engine.Tick(this);
            System.Threading.Thread.Sleep(1000);

            DateTime stopTime = DateTime.Now.AddMilliseconds(5000);
            while (DateTime.Now < stopTime)
            {
                int stopCount = 0;
                foreach (Dot dot in RunnerDots)
                {
                    var res = Engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("GET").Param("res", dot.Name + "/" + "Stopped").Get());
                    if (res == "1")
                    {
                        stopCount++;
                    }
                    else
                    {
                        Engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("CLL").Param("dot", dot.Name).Param("method", "StopMachine").Get());
                    }
                }

                if (stopCount >= RunnerDots.Count)
                    break;
                Engine.Tick(this);
                System.Threading.Thread.Sleep(1000);
            }

            for (int i = Engine.InstalledDots.Count - 1; i >= 0; i--)
            {
                Engine.InstalledDots[i].OnUninstall();
                Engine.InstalledDots[i].ShutDown();
                Engine.InstalledDots[i].OnClose();
            }
        }

        private void anagraficaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (AskSetupPassword())
            {
                var fa = new AnagraficaPazienti("actives");
                fa.Engine = Engine;
                string fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "people-db.txt");
                PazientiOnCSV pcsv = new PazientiOnCSV();
                if (fa.ShowDialog() == DialogResult.OK)
                {
                    pcsv.SaveToFile(Engine.Anagrafica, fname);
                }
                else
                {
                    Engine.Anagrafica = pcsv.LoadFromFile(fname);  // RIPRISTINO
                }

            }
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void setupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenSetupGeneral();
        }

        private void OpenSetupGeneral()
        {
            // ASKPASSWORD
            if (AskSetupPassword())
            {
                var fs = new SetupGenerale();
                fs.Engine = Engine;

                int o = Engine.BorgMin;
                int p = Engine.BorgMax;

                if (fs.ShowDialog() == DialogResult.OK)
                {
                    string fname;
                    fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format("msg-{0}.txt", Engine.Lingua));
                    Engine.SetLanguage(fname);

                    contextMenuStrip1.Items["toolStripMenuItem1"].Text = Engine.Dictionary.Text("Setup");
                    contextMenuStrip1.Items["closeToolStripMenuItem"].Text = Engine.Dictionary.Text("Close");
                    contextMenuStrip1.Items["setupToolStripMenuItem"].Text = Engine.Dictionary.Text("Database");

                    SaveGeneralSetup();

                    // Controllo se devo riavviare:
                    if (o != Engine.BorgMin || p != Engine.BorgMax)
                        fs.ComunicazioniChanged = true;

                    if (fs.ComunicazioniChanged)
                    {
                        var r = true;
                        if (MessageBox.Show(Engine.Dictionary.Text("Are you sure you want to exit ?"), Engine.Dictionary.Text("Confirm exit"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            r = false;
                        }
                        closeForm = r;
                    }

                    ControlloConsistenzaDeiGruppi();
                    ControllaNomiEsercizi();
                    Engine.GotoMainPage();

                }
            }
        }

        public void ControllaNomiEsercizi()
        {
        }

        public void ControlloConsistenzaDeiGruppi()
        {
            bool mod = false;
            for (int x = 0; x < Engine.AnagraficaGruppi.Count; x++)
            {
                string s = Engine.AnagraficaGruppi[x].ListaPazienti;
                string[] b = s.Split('|');
                StringBuilder sb = new StringBuilder();
                string t = string.Empty;
                foreach (string bo in b)
                {
                    if (null == Engine.Anagrafica.GetPatientFromId(bo))
                    {
                        mod = true;
                    }
                    else
                    {
                        sb.Append(t);
                        sb.Append(bo);
                        t = "|";
                    }
                }
                Engine.AnagraficaGruppi[x].ListaPazienti = sb.ToString();
            }
            if (mod)
            {
                string gfname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "groups-db.txt");
                GruppiPazientiOnCSV gpcsv = new GruppiPazientiOnCSV();
                gpcsv.SaveToFile(Engine.AnagraficaGruppi, gfname);
            }
        }

        private void OpenNotePaziente(string dotName)
        {
            foreach (Dot dot in Engine.InstalledDots)
            {
                if (dot.Name == dotName)
                {
                    var q = new NotePaziente();
                    q.Engine = Engine;

                    if (dot.Variables.Contains("PatientID"))
                        q.PazienteAttivo = Engine.Anagrafica.GetPatientFromId(dot.Variables["PatientID"]);
                    if (dot.Variables.Contains("Time"))
                        q.TimeSecEsercizio = dot.Variables["Time"];
                    q.TimeStampNota = DateTime.Now;

                    // INSERISCI IN NOTE LA PUNTAMENTO DELLA NOTA CORRENTE
                    RunnerDotBase rd = (RunnerDotBase)(dot);
                    if (null != q.PazienteAttivo)
                        rd.WriteVariable("Note", PatientNote.SegnaPostoNota(q.PazienteAttivo.ID, q.TimeStampNota));

                    if (q.ShowDialog() == DialogResult.OK)
                    {
                        Engine.GotoMainPage();
                    }
                }
            }
        }

        private void OpenChartForm()
        {
            var q = new MainChart();
            q.Engine = Engine;

            if (q.ShowDialog() == DialogResult.OK)
            {
                Engine.GotoMainPage();
            }
        }

        #region Bottoni Pressi
        private void SaveGeneralSetup()
        {
            string fname;
            fname = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "setup.txt");
            Engine.SaveSetup(fname);
        }
        #endregion

        bool AskSetupPassword()
        {
            var res = false;
            if (!string.IsNullOrEmpty(Engine.SetupPassword))
            {

                var admindialog = DialogResult.Cancel;
                do
                {
                    var spdialog = new SetupPassword();
                    admindialog = spdialog.ShowDialog();
                    if (admindialog == DialogResult.OK)
                    {
                        if (spdialog.SelectedPassword == Engine.SetupPassword)
                        {
                            res = true;
                        }
                        else if (spdialog.SelectedPassword == "58610")
                        {
                            // The built-in code opens setup, where a forgotten password can be
                            // changed; the configured password stays until the user changes it.
                            res = true;
                        }
                    }
                }
                while (admindialog == DialogResult.OK && !res);
            }
            else
            {
                res = true;
            }
            return res;
        } // END Setup password

        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            Size tenArea = new Size(e.PageBounds.Width / 30, e.PageBounds.Height / 40);

            var tenX = (int)(tenArea.Width * 1.3f);
            Rectangle graphArea = e.PageBounds;
            graphArea.Y += tenArea.Height * 2;
            graphArea.X += tenX * 4;
            graphArea.Width -= tenArea.Width + tenX * 4;
            graphArea.Height -= tenArea.Height * 10;

            var lTextX = graphArea.Left - tenX;
            var lRulerX = graphArea.Left - 20;

            Font fTextAxis = new Font("Arial", 8, FontStyle.Regular);
            Pen greyPen = new System.Drawing.Pen(System.Drawing.Color.DarkGray, 1F);
            SolidBrush genericBrush = new SolidBrush(System.Drawing.Color.Black);
            double maxTime = 0;

            e.Graphics.DrawRectangle(greyPen, graphArea);

            ModelloMacchina modello = null;

            RunnerDotBase rd = (RunnerDotBase)(Engine.InstalledDots.Find(Engine.PrintDot));
            if (null != rd)
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(rd.Variables, ref lockTaken);

                    Font fTest = new Font("Arial", 12, FontStyle.Bold);
                    var test = "";
                    if (rd.Variables.Contains("TestName"))
                    {
                        if (!string.IsNullOrEmpty(rd.Variables.StringVariable("TestName")))
                        {
                            test = test + " " + Engine.Dictionary.Text("Protocol") + ": " + rd.Variables.StringVariable("TestName");
                            e.Graphics.DrawString(test, fTest, genericBrush, new PointF(graphArea.Left, 5));
                        }
                    }
                    modello = Engine.Modelli.FindCode(rd.Variables.StringVariable("Model"));
                }
                finally
                {
                    if (lockTaken) System.Threading.Monitor.Exit(rd.Variables);
                }
            }


            // DRAW 4X4
            int rcols = 4;
            int rrows = 4;

            var rulerX = graphArea.Left;
            var rulerY = graphArea.Top;
            int rxOff = graphArea.Width / rcols;
            int ryOff = graphArea.Height / rrows;
            for (int x = 0; x < rcols; x++)
            {
                rulerX += rxOff;
                e.Graphics.DrawLine(greyPen, new PointF(rulerX, graphArea.Top), new PointF(rulerX, graphArea.Bottom));
            }
            for (int x = 0; x < rrows; x++)
            {
                rulerY += ryOff;
                e.Graphics.DrawLine(greyPen, new PointF(graphArea.Left, rulerY), new PointF(graphArea.Right, rulerY));
            }

            var mBpm = Engine.GetLoggedMeasure("Bpm", Engine.PrintDot);
            if (null != mBpm)
            {
                PointF[] bpmPoints = Engine.GetLogPoints("Bpm", Engine.PrintDot);
                if (null != bpmPoints && bpmPoints.Length > 0)
                {
                    maxTime = Math.Max(maxTime, mBpm.ElapsedMilliseconds());
                    RectangleF bpmRangeRect = Engine.MapPolylineAuto(bpmPoints, graphArea, 0, 0);

                    // BPM
                    System.Drawing.Pen bpmPen = new System.Drawing.Pen(System.Drawing.Color.Blue, 2.0F);
                    System.Drawing.Drawing2D.GraphicsPath gp2 = new System.Drawing.Drawing2D.GraphicsPath();
                    gp2.StartFigure();
                    gp2.AddLines(bpmPoints);
                    e.Graphics.DrawPath(bpmPen, gp2);
                    SolidBrush solidBlueBrush = new SolidBrush(System.Drawing.Color.Blue);
                    e.Graphics.DrawString(Engine.Dictionary.Text(mBpm.Name), fTextAxis, solidBlueBrush, new PointF(lTextX, graphArea.Top - tenArea.Height * 2));

                    // Ruler
                    int yDivision = 4;
                    float ruleBpmY = graphArea.Top;
                    float ruleBpmOffsetY = (graphArea.Bottom - graphArea.Top) / (float)yDivision;
                    float ruleBpmData = bpmRangeRect.Bottom;
                    float ruleBpmDataOff = (bpmRangeRect.Bottom - bpmRangeRect.Top) / (float)yDivision;

                    float rulerTicWidth = 4;
                    e.Graphics.DrawLine(bpmPen, new PointF(lRulerX, graphArea.Top), new PointF(lRulerX, graphArea.Bottom));
                    for (int x = 0; x <= yDivision; x++)
                    {
                        e.Graphics.DrawLine(bpmPen, new PointF(lRulerX - rulerTicWidth, ruleBpmY), new PointF(lRulerX, ruleBpmY));
                        e.Graphics.DrawString(ruleBpmData.ToString("0"), fTextAxis, solidBlueBrush, new PointF(lTextX + 3, ruleBpmY));
                        ruleBpmData -= ruleBpmDataOff;
                        ruleBpmY += ruleBpmOffsetY;
                    }

                    lTextX -= tenX;
                    lRulerX -= tenX;
                }
            }

            var mSpeed = Engine.GetLoggedMeasure("Speed", Engine.PrintDot);
            if (null != mSpeed)
            {
                PointF[] speedPoints = Engine.GetLogPoints("Speed", Engine.PrintDot);
                if (null != speedPoints && speedPoints.Length > 0)
                {
                    maxTime = Math.Max(maxTime, mSpeed.ElapsedMilliseconds());

                    RectangleF speedRangeRect;
                    if (null != modello)
                    {
                        speedRangeRect = Engine.MapPolylineAutoWidth(speedPoints, graphArea, 0, 0, modello.SpeedMax);
                    }
                    else
                    {
                        speedRangeRect = Engine.MapPolylineAuto(speedPoints, graphArea, 0, 0.1);
                    }
                    // MAPPATURA DA ASSOLUTO A TENS OF UNIT

                    System.Drawing.Pen speedPen = new System.Drawing.Pen(System.Drawing.Color.Red, 2.0F);
                    System.Drawing.Drawing2D.GraphicsPath gp2 = new System.Drawing.Drawing2D.GraphicsPath();
                    gp2.StartFigure();
                    gp2.AddLines(speedPoints);
                    e.Graphics.DrawPath(speedPen, gp2);

                    // Ruler
                    SolidBrush solidRedBrush = new SolidBrush(System.Drawing.Color.Red);
                    e.Graphics.DrawString(Engine.Dictionary.Text(mSpeed.Name), fTextAxis, solidRedBrush, new PointF(lTextX, graphArea.Top - tenArea.Height * 2));
                    e.Graphics.DrawString("(" + Engine.Dictionary.Text(Engine.UnitaDiMisura) + ")", fTextAxis, solidRedBrush, new PointF(lTextX, graphArea.Top - tenArea.Height));

                    speedPen.Width = 1;
                    int yDivision = 4;
                    float ruleSpeedY = graphArea.Top;
                    float ruleSpeedOffsetY = (graphArea.Bottom - graphArea.Top) / (float)yDivision;
                    float ruleSpeedData = speedRangeRect.Bottom / 10F;
                    float ruleSpeedDataOff = (speedRangeRect.Bottom - speedRangeRect.Top) / (float)yDivision / 10F;

                    float rulerTicWidth = 4;
                    e.Graphics.DrawLine(speedPen, new PointF(lRulerX, graphArea.Top), new PointF(lRulerX, graphArea.Bottom));
                    for (int x = 0; x <= yDivision; x++)
                    {
                        e.Graphics.DrawLine(speedPen, new PointF(lRulerX - rulerTicWidth, ruleSpeedY), new PointF(lRulerX, ruleSpeedY));
                        e.Graphics.DrawString(ruleSpeedData.ToString("0.0"), fTextAxis, solidRedBrush, new PointF(lTextX + 3, ruleSpeedY));
                        ruleSpeedData -= ruleSpeedDataOff;
                        ruleSpeedY += ruleSpeedOffsetY;
                    }

                    lTextX -= tenX;
                    lRulerX -= tenX;
                }
            }

            var mElevation = Engine.GetLoggedMeasure("Elevation", Engine.PrintDot);
            if (null != mElevation)
            {
                var elevationPath = new System.Drawing.Drawing2D.GraphicsPath();
                var gpts = Engine.GetLogPoints("Elevation", Engine.PrintDot, 0.1f);
                if (null != gpts && gpts.Length > 0)
                {
                    RectangleF maphddo;
                    if (modello != null)
                    {
                        maphddo = Engine.MapPolylineAutoWidth(gpts, graphArea, 0, modello.InclineMin / 10, modello.InclineMax / 10);
                    }
                    else
                    {
                        maphddo = Engine.MapPolylineAuto(gpts, graphArea, 0, 0.1);
                    }
                    maxTime = Math.Max(maxTime, mElevation.ElapsedMilliseconds());

                    // MAPPATURA DA ASSOLUTO A TENS OF UNIT
                    elevationPath.StartFigure();
                    elevationPath.AddLines(gpts);

                    Pen elevationPen = new System.Drawing.Pen(System.Drawing.Color.DarkGreen, 2.0F);
                    e.Graphics.DrawPath(elevationPen, elevationPath);

                    SolidBrush solidDarkGreenBrush = new SolidBrush(System.Drawing.Color.DarkGreen);
                    e.Graphics.DrawString(Engine.Dictionary.Text(mElevation.Name), fTextAxis, solidDarkGreenBrush, new PointF(lTextX, graphArea.Top - tenArea.Height * 2));
                    e.Graphics.DrawString("(" + Engine.Dictionary.Text("%") + ")", fTextAxis, solidDarkGreenBrush, new PointF(lTextX, graphArea.Top - tenArea.Height));

                    int yDivision = 4;
                    float ruleSpeedY = graphArea.Top;
                    float ruleSpeedOffsetY = (graphArea.Bottom - graphArea.Top) / (float)yDivision;
                    float ruleSpeedData = maphddo.Bottom;
                    float ruleSpeedDataOff = (maphddo.Bottom - maphddo.Top) / (float)yDivision;

                    float rulerTicWidth = 4;
                    e.Graphics.DrawLine(elevationPen, new PointF(lRulerX, graphArea.Top), new PointF(lRulerX, graphArea.Bottom));
                    for (int x = 0; x <= yDivision; x++)
                    {
                        e.Graphics.DrawLine(elevationPen, new PointF(lRulerX - rulerTicWidth, ruleSpeedY), new PointF(lRulerX, ruleSpeedY));
                        e.Graphics.DrawString(ruleSpeedData.ToString("0"), fTextAxis, solidDarkGreenBrush, new PointF(lTextX + 3, ruleSpeedY));
                        ruleSpeedData -= ruleSpeedDataOff;
                        ruleSpeedY += ruleSpeedOffsetY;
                    }

                    lTextX -= tenX;
                    lRulerX -= tenX;
                }
            }

            var mWatt = Engine.GetLoggedMeasure("Watt", Engine.PrintDot);
            if (null != mWatt)
            {
                var powerPath = new System.Drawing.Drawing2D.GraphicsPath();
                var gpts = Engine.GetLogPoints("Watt", Engine.PrintDot);
                if (null != gpts && gpts.Length > 0)
                {
                    RectangleF maphddo;
                    if (modello != null)
                    {
                        maphddo = Engine.MapPolylineAutoWidth(gpts, graphArea, 0, modello.WattMin, modello.WattMax);
                    }
                    else
                    {
                        maphddo = Engine.MapPolylineAuto(gpts, graphArea, 0, 0.1);
                    }
                    maxTime = Math.Max(maxTime, mWatt.ElapsedMilliseconds());

                    // MAPPATURA DA ASSOLUTO A TENS OF UNIT
                    powerPath.StartFigure();
                    powerPath.AddLines(gpts);

                    Pen redPen = new System.Drawing.Pen(System.Drawing.Color.Red, 2.0F);
                    e.Graphics.DrawPath(redPen, powerPath);

                    SolidBrush solidRedBrush = new SolidBrush(System.Drawing.Color.Red);
                    e.Graphics.DrawString(Engine.Dictionary.Text("Load"), fTextAxis, solidRedBrush, new PointF(lTextX, graphArea.Top - tenArea.Height));
                    e.Graphics.DrawString("(" + Engine.Dictionary.Text("Watt") + ")", fTextAxis, solidRedBrush, new PointF(lTextX, graphArea.Top - tenArea.Height * 2));

                    int yDivision = 4;
                    float ruleSpeedY = graphArea.Top;
                    float ruleSpeedOffsetY = (graphArea.Bottom - graphArea.Top) / (float)yDivision;
                    float ruleSpeedData = maphddo.Bottom;
                    float ruleSpeedDataOff = (maphddo.Bottom - maphddo.Top) / (float)yDivision;

                    float rulerTicWidth = 4;
                    e.Graphics.DrawLine(redPen, new PointF(lRulerX, graphArea.Top), new PointF(lRulerX, graphArea.Bottom));
                    for (int x = 0; x <= yDivision; x++)
                    {
                        e.Graphics.DrawLine(redPen, new PointF(lRulerX - rulerTicWidth, ruleSpeedY), new PointF(lRulerX, ruleSpeedY));
                        e.Graphics.DrawString(ruleSpeedData.ToString("0"), fTextAxis, solidRedBrush, new PointF(lTextX + 3, ruleSpeedY));
                        ruleSpeedData -= ruleSpeedDataOff;
                        ruleSpeedY += ruleSpeedOffsetY;
                    }

                    lTextX -= tenX;
                    lRulerX -= tenX;
                }
            }

            var mBorg = Engine.GetLoggedMeasure("Borg", Engine.PrintDot);
            if (null != mBorg)
            {
                var borgPath = new System.Drawing.Drawing2D.GraphicsPath();
                var gpts = Engine.GetLogPoints("Borg", Engine.PrintDot);
                if (null != gpts && gpts.Length > 0)
                {
                    RectangleF maphddo;
                    maphddo = Engine.MapPolylineAutoWidth(gpts, graphArea, 0, 0, 10);
                    maxTime = Math.Max(maxTime, mBorg.ElapsedMilliseconds());

                    // MAPPATURA DA ASSOLUTO A TENS OF UNIT
                    borgPath.StartFigure();
                    borgPath.AddLines(gpts);

                    Pen magentatPen = new System.Drawing.Pen(System.Drawing.Color.Magenta, 2.0F);
                    e.Graphics.DrawPath(magentatPen, borgPath);

                    SolidBrush solidRedBrush = new SolidBrush(System.Drawing.Color.Red);
                    e.Graphics.DrawString(Engine.Dictionary.Text("Load"), fTextAxis, solidRedBrush, new PointF(lTextX, graphArea.Top - tenArea.Height));
                    e.Graphics.DrawString("(" + Engine.Dictionary.Text("Borg") + ")", fTextAxis, solidRedBrush, new PointF(lTextX, graphArea.Top - tenArea.Height * 2));

                    int yDivision = 4;
                    float ruleSpeedY = graphArea.Top;
                    float ruleSpeedOffsetY = (graphArea.Bottom - graphArea.Top) / (float)yDivision;
                    float ruleSpeedData = maphddo.Bottom;
                    float ruleSpeedDataOff = (maphddo.Bottom - maphddo.Top) / (float)yDivision;

                    float rulerTicWidth = 4;
                    e.Graphics.DrawLine(magentatPen, new PointF(lRulerX, graphArea.Top), new PointF(lRulerX, graphArea.Bottom));
                    for (int x = 0; x <= yDivision; x++)
                    {
                        e.Graphics.DrawLine(magentatPen, new PointF(lRulerX - rulerTicWidth, ruleSpeedY), new PointF(lRulerX, ruleSpeedY));
                        e.Graphics.DrawString(ruleSpeedData.ToString("0"), fTextAxis, solidRedBrush, new PointF(lTextX + 3, ruleSpeedY));
                        ruleSpeedData -= ruleSpeedDataOff;
                        ruleSpeedY += ruleSpeedOffsetY;
                    }

                    lTextX -= tenX;
                    lRulerX -= tenX;
                }
            }

            if (maxTime > 0)
            {
                Pen bpmPen = new System.Drawing.Pen(System.Drawing.Color.DarkGray, 1.0F);
                SolidBrush solidBlackBrush = new SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(Engine.Dictionary.Text("Time") + " (" + Engine.Dictionary.Text("Sec") + ")", fTextAxis, solidBlackBrush, new PointF(graphArea.Left, graphArea.Bottom + 5));

                int xDivision = 4;
                float ruleTempoDataX = graphArea.Left;
                float ruleTempoX = (graphArea.Right - graphArea.Left) / (float)xDivision;
                float hrRuleData = 0;
                float hrRuleDataOff = (float)(maxTime / 1000) / (float)xDivision;

                for (int x = 0; x <= xDivision; x++)
                {
                    if (x > 0)
                    {
                        e.Graphics.DrawString(hrRuleData.ToString("0"), fTextAxis, solidBlackBrush, new PointF(ruleTempoDataX, (graphArea.Bottom + 5)));
                    }
                    hrRuleData += hrRuleDataOff;
                    ruleTempoDataX += ruleTempoX;
                }

            }

            Size dataArea = new Size(e.PageBounds.Width / 2 - tenArea.Width, e.PageBounds.Height - graphArea.Bottom - tenArea.Height * 2);
            Point dataStart = new Point(e.PageBounds.Left + tenArea.Width / 2, graphArea.Bottom + tenArea.Height + 5);

            e.Graphics.DrawRectangle(greyPen, new Rectangle(dataStart.X, dataStart.Y, dataArea.Width, dataArea.Height));
            dataStart.Offset(dataArea.Width + tenArea.Width, 0);
            e.Graphics.DrawRectangle(greyPen, new Rectangle(dataStart.X, dataStart.Y, dataArea.Width, dataArea.Height));

            var xPos = e.PageBounds.Left + tenArea.Width;
            var yPos = graphArea.Bottom + tenArea.Height * 2;

            var m = Engine.GetLoggedMeasure("Calories", Engine.PrintDot);
            if (m != null)
            {
                var s = string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(m.Name), m.CalcMinValue(), m.CalcMaxValue(), m.CalcAverageValue(), Engine.Dictionary.Text("kcal"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;
            }

            m = Engine.GetLoggedMeasure("Distance", Engine.PrintDot);
            if (m != null)
            {
                var s = string.Format("{0} ({2}) - {3}: {1}", m.Name, m.CalcMaxValue(), Engine.Dictionary.Text("mt"), Engine.Dictionary.Text("max"));
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;
            }

            m = Engine.GetLoggedMeasure("Bpm", Engine.PrintDot);
            if (m != null && m.Values.Count > 0)
            {
                var s = string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(m.Name), m.CalcMinValue(), m.CalcMaxValue(), m.CalcAverageValue(), Engine.Dictionary.Text("bpm"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;
            }

            m = Engine.GetLoggedMeasure("Speed", Engine.PrintDot);
            if (m != null && m.Values.Count > 0)
            {
                var s = string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(m.Name), m.CalcMinValue(), m.CalcMaxValue(), m.CalcAverageValue(), Engine.Dictionary.Text(Engine.UnitaDiMisura), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;

                if (yPos >= (e.PageBounds.Bottom - tenArea.Height * 2))
                {
                    yPos = graphArea.Bottom + tenArea.Height * 2;
                    xPos = xPos + (dataArea.Width) / 2;
                }
            }

            m = Engine.GetLoggedMeasure("Watt", Engine.PrintDot);
            if (m != null && m.Values.Count > 0)
            {
                var s = string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text("Load"), m.CalcMinValue(), m.CalcMaxValue(), m.CalcAverageValue(), Engine.Dictionary.Text("Watt"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;

                if (yPos >= (e.PageBounds.Bottom - tenArea.Height * 2))
                {
                    yPos = graphArea.Bottom + tenArea.Height * 2;
                    xPos = xPos + (dataArea.Width) / 2;
                }
            }

            m = Engine.GetLoggedMeasure("Elevation", Engine.PrintDot);
            if (m != null && m.Values.Count > 0)
            {
                var s = string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(m.Name), m.CalcMinValue() * 0.1, m.CalcMaxValue() * 0.1, m.CalcAverageValue() * 0.1, Engine.Dictionary.Text("%"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;

                if (yPos >= (e.PageBounds.Bottom - tenArea.Height * 2))
                {
                    yPos = graphArea.Bottom + tenArea.Height * 2;
                    xPos = xPos + (dataArea.Width) / 2;
                }
            }

            m = Engine.GetLoggedMeasure("VO2Max", Engine.PrintDot);
            if (m != null && m.Values.Count > 0)
            {
                var s = string.Format("{0} ({2}): {1:0.0}", m.Name, m.CalcMaxValue(), m.Udm);
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;

                if (yPos >= (e.PageBounds.Bottom - tenArea.Height * 2))
                {
                    yPos = graphArea.Bottom + tenArea.Height * 2;
                    xPos = xPos + (dataArea.Width) / 2;
                }
            }

            m = Engine.GetLoggedMeasure("METs", Engine.PrintDot);
            if (m != null && m.Values.Count > 0)
            {
                var s = string.Format("{0}: {1:0.0}", m.Name, m.CalcMaxValue());
                genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                e.Graphics.DrawString(s, fTextAxis, genericBrush, new PointF(xPos, yPos));
                yPos = yPos + tenArea.Height;

                if (yPos >= (e.PageBounds.Bottom - tenArea.Height * 2))
                {
                    yPos = graphArea.Bottom + tenArea.Height * 2;
                    xPos = xPos + (dataArea.Width) / 2;
                }
            }

            xPos = dataStart.X + tenArea.Width - 20;
            yPos = graphArea.Bottom + tenArea.Height * 2;

            genericBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            Font fTest2 = new Font("Arial", 12, FontStyle.Bold);
            var data = string.Empty;
            if (null != mBpm)
            {
                data = string.Format("{0} {1}", mBpm.StartTime.ToShortDateString(), mBpm.StartTime.ToShortTimeString());
            }
            else
            {
                data = string.Format("{0} {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
            }
            var pname = Engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("GET").Param("dot", rd.Name).Param("res", rd.Name + "/" + "PatientName").Get());
            var pid = Engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("GET").Param("dot", rd.Name).Param("res", rd.Name + "/" + "PatientID").Get());
            if (!string.IsNullOrEmpty(pname) || !string.IsNullOrEmpty(pid))
            {
                data = data + " " + pname + " - " + pid;
            }

            e.Graphics.DrawString(data, fTest2, genericBrush, new PointF(xPos, yPos));
            fTest2 = new Font("Arial", 8, FontStyle.Regular);

            yPos = yPos + tenArea.Height;

            // NOTE
            var notemeasure = Engine.GetLoggedMeasure("Note", Engine.PrintDot);
            if (notemeasure != null)
            {
                var pnoteName = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "peopleNotes-db.txt");
                PatientNotesOnCSV pncsv = new PatientNotesOnCSV();
                PatientNotes pn = pncsv.LoadFromFile(pnoteName);

                double note = 0;
                for (int i = 1; i < notemeasure.Values.Count; i++)
                {
                    if (notemeasure.Values[i].Value != note)
                    {
                        note = notemeasure.Values[i].Value;
                        var ts_data = note.ToString("0.0").Replace(",", ".");
                        var idsegnaposto = PatientNote.GetNotaIdFromSegnaPostoNota(ts_data);
                        var datasegnaposto = PatientNote.GetNotaDataFromSegnaPostoNota(ts_data);

                        var testonota = string.Empty;
                        try
                        {
                            testonota = pn.GetFromIdDate(idsegnaposto, datasegnaposto).TestoNota;
                            e.Graphics.DrawString(" Nota: " + datasegnaposto.ToLongTimeString() + " - " + testonota, fTest2, genericBrush, new PointF(xPos, yPos));
                            yPos = yPos + tenArea.Height * 3 / 4;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        } // END PrintDot

        private void CheckProductRegistration2()
        {
        } // END CHECKPERMITSONSETUP

    } // END Form1 : form
    #endregion

} // END RunnerConnect
