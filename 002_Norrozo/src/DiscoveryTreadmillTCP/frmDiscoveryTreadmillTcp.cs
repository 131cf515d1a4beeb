/*
 * Discovers treadmills on a range of IPv4 addresses and saves what it finds to a settings file. On
 * load, the form reads a semicolon-separated list of machine models from a file beside the
 * executable, first writing a default list if the file is missing. The button handler builds
 * addresses from the last octet of the two text boxes and pings each one. Each host that answers
 * is asked for its model over TCP, and the matching models are written to another file next to the
 * executable. The Modelli list filled by the load step must exist before the button is used,
 * because discovery resolves each model code against it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.NetworkInformation;

using Norrozo;
using BeldaLix;

namespace DiscoveryTreadmillTCP
{
    /// <summary>
    /// Form di ricerca dei tapis roulant Wi.Fi
    /// </summary>
    public partial class frmDiscoveryTreadmillTcp : Form
    {
        /// <summary>
        /// Oggetto per i modelli di macchine definiti
        /// </summary>
        ModelliMacchine Modelli;
        /// <summary>
        /// Oggetto per il protocollo dei treadmill  monitorati attraverso la protocollo TCP TrackMaster
        /// </summary>
        ProtocolTrackMasterTCP protTappeto;
        
        /// <summary>
        /// Costruttore del form
        /// </summary>
        public frmDiscoveryTreadmillTcp()
        {
            // Modelli stays null until the Load event runs LoadMachineSetup; btnStart_Click
            // depends on that order.
            InitializeComponent();
        }

       
        #region Rotaine dell'interfaccia grafica
     
        /// <summary>
        /// Evento di caricamento del form
        /// </summary>
        private void frmDiscoveryTreadmillTcp_Load(object sender, EventArgs e)
        {
            // The list is looked up in the folder of the running executable, not in the current
            // working directory.
            string machinesFile = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "MachinesList.txt");
            LoadMachineSetup(machinesFile);

        }

        /// <summary>
        /// Effettua caricamento della configurazione iniziale dei macchinari
        /// </summary>
        /// <param name="fMachinesList">Nome e percorso del file di configurazione dei macchinari</param>
        public void LoadMachineSetup(string fMachinesList)
        {
            // ########################################################
            // ########################################################
            // INTRODUCE MODELLI DI DEFAULT AMMESSI PER QUESTO STUDIO
            // ########################################################
            if(!System.IO.File.Exists(fMachinesList))
            {
                // The defaults are written only when the file is absent, so an existing file is
                // never overwritten. Treadmill lines hold code, name, maximum speed, minimum
                // incline and maximum incline. Bike lines hold code, name, maximum speed and
                // maximum watts, the same order SaveModelMachineToFile writes.
                string fContent = String.Empty;
                fContent += "Treadmill;1;MTR;200;0;160;\n";
                fContent += "Treadmill;2;MTJ;200;0;160;\n";
                fContent += "Treadmill;3;RUN-7403;250;-30;230;\n";
                fContent += "Treadmill;4;RUN-7402;250;0;250;\n";
                fContent += "Treadmill;5;MTR-ET;200;0;160;\n";
                fContent += "Treadmill;6;MTJ-E;200;0;160;\n";
                fContent += "Treadmill;7;RUN-7410-R;250;0;300;\n";
                fContent += "Treadmill;8;RUN-7410-J;250;0;300;\n";
                fContent += "Treadmill;9;RUN-7410-D;250;0;300;\n";
                fContent += "Treadmill;10;RUN-7410-M;250;0;300;\n";
                fContent += "Treadmill;11;RUN-7410-PC;250;0;300;\n";
                fContent += "Treadmill;12;XR600;250;0;300;\n";
                fContent += "Treadmill;13;XR600-P;250;0;300;\n";
                fContent += "Treadmill;14;MTR-M;200;0;160;\n";
                fContent += "Treadmill;15;RUN-7411-J;250;0;200;\n";
                fContent += "Treadmill;16;RUN-7411-R;250;0;200;\n";
                fContent += "Treadmill;17;RUN-2011-R;200;0;220;\n";
                fContent += "Treadmill;18;RUN-2011-J;200;0;220;\n";
                fContent += "Treadmill;19;RUN-2011-CJ;200;0;220;\n";
                fContent += "Treadmill;20;RUN-7410-CJ;250;0;300;\n";
                fContent += "Treadmill;21;RUN-7402-I;250;-30;230;\n";
                fContent += "Treadmill;22;RUN-7411;250;0;200;\n";
                fContent += "Treadmill;25;REHARUNNER01;200;0;220;\n";
                fContent += "Treadmill;26;XR450M;200;0;220;\n";
                fContent += "Treadmill;27;XR450P;200;0;220;\n";
                fContent += "Treadmill;28;XR450R;200;0;220;\n";
                fContent += "Treadmill;29;RUN-2011;200;0;220;\n";
                fContent += "Treadmill;30;REHARUNNER02;250;0;300;\n";
                fContent += "Treadmill;31;REHARUNNER02-70;250;0;300;\n";
                fContent += "Treadmill;32;RUN-7410;250;0;300;\n";
                fContent += "Treadmill;33;RUN-7410-J-XL;250;0;300;\n";
                fContent += "Treadmill;34;RUN-7410-R-XL;250;0;300;\n";
                fContent += "Treadmill;35;XR600-M;250;0;300;\n";
                fContent += "Treadmill;36;RUN-7411;250;0;200;\n";
                fContent += "Treadmill;37;RUN-7411-PC;250;0;200;\n";
                fContent += "Bike;R 1;bike;0;600;\n";
                fContent += "Bike;R 2;jogging;0;600;\n";
                fContent += "Bike;R 3;step;0;600;\n";
                fContent += "Bike;R 4;step floatting;0;600;\n";
                fContent += "Bike;R 5;MoviBras;0;600;\n";
                FilesManagement.WriteContentAsFile(fMachinesList, fContent);
            }

            // ########################################################
            // INTRODUCE MODELLI DI DEFAULT AMMESSI PER QUESTO STUDIO
            // ########################################################

            Modelli = new ModelliMacchine();

            // Lines are split on '\n' alone. If the file cannot be read, the result is a single
            // empty string, which both branches below skip.
            string[] eventsTreads = FilesManagement.LinesOfFile(fMachinesList);
            foreach (string evento in eventsTreads)
            {
                // Any line not starting with "Treadmill", blank lines included, goes to the bike
                // branch and is filtered only by its field count.
                if (evento.StartsWith("Treadmill"))
                {
                    string[] aEvento = evento.Split(';');
                    // The trailing ';' adds an empty last field. "Treadmill;1;MTR;200;0;160;"
                    // splits into 7 parts, so the check of 6 passes and indexes 1 to 5 hold the
                    // values.
                    if (aEvento.Length >= 6)
                    {
                        Modelli.AddTreadmill(aEvento[1], aEvento[2], Convert.ToInt32(aEvento[3]), Convert.ToInt32(aEvento[4]), Convert.ToInt32(aEvento[5] ));
                    }
                }
                else
                {
                    string[] aEvento = evento.Split(';');
                    // "Bike;R 1;bike;0;600;" splits into 6 parts, and indexes 1 to 4 are used, so
                    // the bike code may be any text while the last two fields must be integers.
                    if (aEvento.Length >= 5)
                    {
                        Modelli.AddBike(aEvento[1], aEvento[2], Convert.ToInt32(aEvento[3]), Convert.ToInt32(aEvento[4] ));
                    }
                }
            }
        }

        /// <summary>
        /// Aggiorna il file di configurazione con i modelli attuali
        /// </summary>
        /// <param name="fMachinesList">Nome e percorso del file di configurazione dei macchinari</param>
        public void SaveModelMachineToFile(string fMachinesList, ModelliMacchine ListModelli)
        {
            // AGGIORNA IL FILE CON I MODELLI ATTUALI
            //
            if (System.IO.File.Exists(fMachinesList))
            {
                System.IO.File.Delete(fMachinesList);
            }
            string fContent = String.Empty;
            // Every model whose Type is not exactly "Treadmill" is written in the bike layout,
            // which LoadMachineSetup can read back.
            foreach (ModelloMacchina model in ListModelli)
            {
                if (model.Type == "Treadmill")
                {
                    fContent += string.Format("Treadmill;{0};{1};{2};{3};{4};\n", model.Code, model.Name, model.SpeedMax, model.InclineMin, model.InclineMax);
                }
                else
                {
                    fContent += string.Format("Bike;{0};{1};{2};{3};\n", model.Code, model.Name, model.SpeedMax, model.WattMax);
                }
            }
            FilesManagement.WriteContentAsFile(fMachinesList, fContent);
        }
        #endregion

        private void btnStart_Click(object sender, EventArgs e)
        {
            SetupMacchine listaMacchine = new SetupMacchine();
            // A one-slot array of null is kept when the range is not built, so the ping loop
            // simply does nothing.
            string[] ListaIndirizzi = new string[1];
            try
            {
                // Only the fourth octet varies. The first three octets always come from the start
                // address, and those of the end address are ignored.
                string[] Start = txtStart.Text.Split('.');
                string[] End = txtStop.Text.Split('.');
                if (Start.Length == 4 && End.Length == 4)
                {
                    int numStart = int.Parse(Start[3]);
                    int numEnd = int.Parse(End[3]);
                    // A first or last address that is not a valid IP address throws here, and an
                    // end octet below the start gives a negative size that throws below; the
                    // exception is swallowed, leaving the one-slot array holding a null address,
                    // which the loop skips.
                    System.Net.IPAddress.Parse(String.Format("{0}.{1}.{2}.{3}", Start[0], Start[1], Start[2], numStart));
                    System.Net.IPAddress.Parse(String.Format("{0}.{1}.{2}.{3}", Start[0], Start[1], Start[2], numEnd));
                    ListaIndirizzi = new string[numEnd - numStart + 1];
                    for (int ip4 = numStart; ip4 <= numEnd; ip4++)
                    {
                        ListaIndirizzi[ip4-numStart] = String.Format("{0}.{1}.{2}.{3}",Start[0],Start[1],Start[2], ip4);
                    }
                         
                }
            }
            catch { }


            // Ping
            //
            this.txtLog.Text = "";
            foreach (string ipAddress in ListaIndirizzi)
            {
                if (String.IsNullOrEmpty(ipAddress))
                    continue;
                Ping pingSender = new Ping(); 
                // The ping is synchronous with a 1000 ms timeout and runs on the UI thread, so the
                // form stays busy until the whole range is scanned.
                PingReply reply = pingSender.Send(ipAddress, 1000);

                this.txtLog.AppendText("Ping:" + ipAddress + "\r\n");
                // Refresh repaints the log box after each address, since the loop does not return
                // control to the message loop.
                this.txtLog.Refresh();
                
                // Passed ??
                if (reply.Status == IPStatus.Success)
                {
                    protTappeto = new ProtocolTrackMasterTCP(ipAddress, 3000);
                    int ndMaxEf = 0;
                    string modelTappeto = "-1";
                    // IsTrackMasterTCP is tried up to three times while it returns "-1", and the
                    // socket is closed once afterwards.
                    do
                    {
                        modelTappeto = protTappeto.IsTrackMasterTCP();
                        ndMaxEf++;
                    } while (modelTappeto == "-1" && ndMaxEf < 3);
                    protTappeto.CloseSocketTCP();
                    // Both "-1" and an empty reply mean no model was recognised, so the host is
                    // not listed.
                    if (modelTappeto != "-1" && modelTappeto != "")
                    {
                        // Leading zeros are stripped so that a reply such as "007" becomes "7",
                        // matching the codes in the machine list.
                        modelTappeto = modelTappeto.Trim().TrimStart("0".ToCharArray());

                        SetupMacchina tappeto_xx = new SetupMacchina();
                        // The "TCP:" prefix is put on the address and stored as the port of the
                        // machine.
                        tappeto_xx.Port = "TCP:" + ipAddress;
                        tappeto_xx.Type = "Treadmill";
                        tappeto_xx.Baudrate = 4800;
                        tappeto_xx.Model = Modelli.GetSafeModel(modelTappeto);
                        this.txtLog.AppendText("Porta:" + tappeto_xx.Port + " Tipo:" + tappeto_xx.Type + " Modello:" + tappeto_xx.Model + "\r\n");
                        listaMacchine.Add(tappeto_xx);
                    }
                }
            }


            // Salva la lista
            //
            string fMachinesList = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TcpTreadMill.txt");
            // The file is written even when nothing was found, so a previous result is replaced by
            // an empty list.
            SetupMacchineOnCSV setupToCsv = new SetupMacchineOnCSV();
            setupToCsv.SaveToFile(listaMacchine, fMachinesList);

            this.txtLog.AppendText("... Discovery terminato ...");
        }

        
               
    }
}
