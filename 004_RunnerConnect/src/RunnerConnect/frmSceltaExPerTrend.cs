/*
 * Lets the user pick which of a patient's exercise CSV files feed a trend chart. The paths given
 * to the constructor are filtered by machine, whose name must appear in the path, and, unless All
 * is ticked, by a date range taken from each file name. UpdateListaEsercizi fills the list view
 * and ListaUscita with the matching paths in the same row order. Every control change sets
 * needRefreshList and rebuilds, and setting the date pickers from code also rebuilds through their
 * ValueChanged handlers. Files with fewer than 20 lines are shown in red and can be deleted from
 * disk, after which the list is reloaded from the patient's TestCSV folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Norrozo;



namespace RunnerConnect
{
    public class frmSceltaExPerTrend : Form
    {
        Paziente Paz;
        /// <summary>
        /// Input paths; replaced by a date-sorted copy on each rebuild and reloaded from disk after
        /// a deletion.
        /// </summary>
        public string[] ListaEx;
        /// <summary>
        /// Full paths of the listed files, in the same order as the list view rows, so a row index
        /// is also an index here.
        /// </summary>
        public String[] ListaUscita;
        private RunnerKernel em;
        public RunnerKernel Engine
        {
            get { return em; }
            set { em = value; }
        }
        /// <summary>
        /// Chooses whether a path must contain "BIKE" or "TREADMILL", compared after upper-casing
        /// the path.
        /// </summary>
        public bool isBike = true;

        private Label lblTipo;
        private RadioButton rdbBike;
        private RadioButton rdbTappeto;
        private Label lblA;
        private Label lblDa;
        private DateTimePicker dtpDa;
        private DateTimePicker dtpA;
        private ListView listViewEseriziSel;
        private Button buttonCancel;
        private Button buttonOk;
        private Label lblTitoloLista;
        /// <summary>
        /// True when the last rebuild listed at least one file with fewer than 20 lines; enables
        /// the delete button.
        /// </summary>
        private bool meno20 = false;
        private CheckBox chkTutti;
        private Label lblPeriodo;
        private Button btnCanMeno20;
        /// <summary>
        /// Guard for UpdateListaEsercizi: when false, the rebuild is skipped and the cached meno20
        /// is returned.
        /// </summary>
        private bool needRefreshList = true;
        private Button btnEditFCmax;
        private CheckBox chkUsaSoloSelezionati;
        private System.ComponentModel.IContainer components = null;
        
        public frmSceltaExPerTrend(Paziente _paz, String[] _listaFile, RunnerKernel _myEngine)
        {
            InitializeComponent();
            Paz = _paz;
            ListaEx = _listaFile;
            // Setting Checked raises CheckedChanged, not Click, so isBike keeps its initial true
            // here.
            rdbBike.Checked = true;
            // Stays disabled until a row is selected, because AggiornaFC needs a selected index.
            btnEditFCmax.Enabled = false;
            Engine = _myEngine;

        }

        //carico i valori di default per i controlli
        private void frmSceltaExPerTrend_Load(object sender, EventArgs e)
        {
            
            this.Text = Engine.Dictionary.Text("Select the test to the chart of the TREND");
            lblTipo.Text = Engine.Dictionary.Text("Machine type");
            lblPeriodo.Text = Engine.Dictionary.Text("Period");
            chkTutti.Text = Engine.Dictionary.Text("All");
            lblDa.Text = Engine.Dictionary.Text("From") + ":";
            lblA.Text = Engine.Dictionary.Text("To") + ":";

            lblTitoloLista.Text = Engine.Dictionary.Text("Selected test list");

            btnCanMeno20.Text = Engine.Dictionary.Text("Delete test under 20 seconds");
            btnEditFCmax.Text = Engine.Dictionary.Text("Edit FC max");
            chkUsaSoloSelezionati.Text = Engine.Dictionary.Text("Use olny selected test");

            // The designer already checks this box, so setting it again raises no CheckedChanged.
            chkTutti.Checked = true;
            chkUsaSoloSelezionati.Checked = false;

            // InitPeriodo may already rebuild the list through the pickers' ValueChanged events;
            // if neither value changes, this flag makes the next call do the rebuild, so the list
            // is filled exactly once either way.
            needRefreshList = true;
            InitPeriodo();
            meno20 = UpdateListaEsercizi();
            UpdateVisibleField();
            // The warning appears only when the first fill found short files.
            if (meno20)
            {
                MessageBox.Show(Engine.Dictionary.Text("Gli esercizi marcati di ROSSO hanno una durata inferiore a 20 secondi!") + "\n" +
                                Engine.Dictionary.Text("Nel grafico saranno ignorati.") + "\n" + 
                                Engine.Dictionary.Text("Utilizzare il bottone apposito se si desidera cancellarli in modo definitivo.") + "\n", 
                                Engine.Dictionary.Text("Attention!!!"), 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Asterisk);
            }
        }

        //imposta il periodo (data minima e massima) dei test disponibili per la macchina scelta
        private void InitPeriodo()
        {

            // Despite the names, minDateVal ends as the latest test date and maxDateVal as the
            // earliest.
            DateTime minDateVal = new DateTime(2012, 1, 1, 0, 0, 0);
            DateTime maxDateVal = new DateTime(2200,1,1,0,0,0);
            string strMacchina = "BIKE";
            
            if (isBike)
            {
                strMacchina = "BIKE";
            }
            else
            {
                strMacchina = "TREADMILL";
            }
            ListaEx = MainChart.OrdinaPerData(ListaEx);

            StringBuilder sbListaFile = new StringBuilder();
            string sep = string.Empty;

            // The loop keeps a running latest and earliest date, so it does not depend on the sort
            // order.
            foreach (string source in ListaEx)
            {
                if (source.ToUpper().Contains(strMacchina))
                {
                    FileInfo fi = new FileInfo(source);
                    DateTime testDate = EstraiDataTest(fi);
                    if (testDate >= minDateVal)
                    {
                        minDateVal = testDate;
                    }
                    if (testDate <= maxDateVal)
                    {
                        maxDateVal = testDate;
                    }

                }

            }

            // From gets the earliest date and To the latest. For files dated 2014-03-15 and
            // 2015-06-01, dtpDa becomes 2014-03-15 and dtpA 2015-06-01; with no matching file they
            // get 2200-01-01 and 2012-01-01.
            dtpDa.Value = maxDateVal;
            dtpA.Value = minDateVal;
        }

        private void CancellaEsercizioMeno20()
        {
            string strMacchina = "BIKE";
            if (isBike)
            {
                strMacchina = "BIKE";
            }
            else
            {
                strMacchina = "TREADMILL";
            }
            foreach (string source in ListaEx)
            {
                if (source.ToUpper().Contains(strMacchina))
                {
                    FileInfo fi = new FileInfo(source);
                    DateTime testDate = EstraiDataTest(fi);
                    // Unlike the list rebuild, the raw picker values are compared here, time of
                    // day included.
                    if (chkTutti.Checked || (testDate >= dtpDa.Value && testDate <= dtpA.Value))
                    {
                        string[] RigheFile = FilesManagement.GetRigheFile(source);
                        // Counts lines, the same measure used to mark rows red; files with two or
                        // fewer lines, which the list never shows, are also deleted when in range.
                        if (RigheFile.Length < 20)
                        {
                            // Removes the file from disk permanently.
                            fi.Delete();
                        }
                    }
                }
            }

            // With every file gone the folder gives null, which is an empty list here.
            ListaEx = GetListaEserciziPaziente(Paz) ?? new string[0];
            // The reloaded list needs a forced rebuild, since the cached rows still show the
            // deleted files.
            needRefreshList = true;
            meno20 = UpdateListaEsercizi();

        }

        private void UpdateVisibleField()
        {
            // The date pickers only matter when All is unticked, so they are disabled while it is
            // ticked.
            lblDa.Enabled = !chkTutti.Checked;
            lblA.Enabled = !chkTutti.Checked;
            dtpDa.Enabled = !chkTutti.Checked;
            dtpA.Enabled = !chkTutti.Checked;
            btnCanMeno20.Enabled = meno20;
        }

        //restituisce l'elenco degli esercizi di un paziente. Lo recupera dalla sua directory
        private string[] GetListaEserciziPaziente(Paziente Paz)
        {
            try
            {
                string[] lista;
                // Patient folders sit under TestCSV next to the running executable, one per
                // patient, named "ID-Cognome".
                string BaseDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                string crs = Path.Combine(BaseDirectory, "TestCSV");
                crs = Path.Combine(crs, Paz.ID + "-" + Paz.Cognome);
                string pattern = string.Format("{0:D4}-{1:D2}-*.csv", Paz.ID, Paz.Cognome);
                // Takes every CSV in the folder; the machine and date filters are applied later,
                // on each rebuild.
                lista = Directory.GetFiles(crs, "*.csv");
                if (lista != null && lista.Length > 0)
                {
                    lista = MainChart.OrdinaPerData(lista);
                    return lista;
                }
            }
            catch
            {
            }
            // Null both when the folder is empty and when any step throws, such as a missing
            // folder.
            return null;

        }

        //Riempie la listview con i test disponibili in base alle scelte definite dall'utente
        private bool UpdateListaEsercizi()
        {
            if (!needRefreshList)
                return meno20;
            needRefreshList = false;
            bool blnCanDelete = false;
            string strMacchina = "BIKE";
            if (isBike)
            {
                strMacchina = "BIKE";
            }
            else
            {
                strMacchina = "TREADMILL";
            }
            

            // Clear also removes the columns, so they are added again on every rebuild.
            listViewEseriziSel.Clear();
            listViewEseriziSel.Columns.Add(Engine.Dictionary.Text("Test"), -1, HorizontalAlignment.Left);
            listViewEseriziSel.Columns.Add(Engine.Dictionary.Text("Duration"), -1, HorizontalAlignment.Left);
            listViewEseriziSel.Columns.Add(Engine.Dictionary.Text("FC Max"), -1, HorizontalAlignment.Left);

            ListaEx = MainChart.OrdinaPerData(ListaEx);

            StringBuilder sbListaFile = new StringBuilder();
            string sep = string.Empty;


            foreach (string source in ListaEx)
            {
                
                if (source.ToUpper().Contains(strMacchina))
                {
                    FileInfo fi = new FileInfo(source);
                    DateTime testDate = EstraiDataTest(fi);
                    // Widens the picked days to whole days: a From of 2014-03-15 10:30 gives
                    // 2014-03-15 00:00:00, and a To of 2014-03-20 gives 2014-03-20 23:59:59.999.
                    DateTime dtMin = new DateTime(dtpDa.Value.Year, dtpDa.Value.Month, dtpDa.Value.Day, 0, 0, 0);
                    DateTime dtMax = new DateTime(dtpA.Value.Year, dtpA.Value.Month, dtpA.Value.Day, 23, 59, 59, 999);

                    if (chkTutti.Checked || (testDate >= dtMin && testDate <= dtMax))
                    {
                        string[] RigheFile = FilesManagement.GetRigheFile(source);
                        // Files with fewer than three lines are neither listed nor added to
                        // ListaUscita.
                        if (RigheFile != null && RigheFile.Length > 2)
                        {
                            TestChart testCh = new TestChart(Engine, Paz);
                            testCh.ImportaDatiCSV(source);

                            string FCmax ="";
                            // Duration is the second-to-last entry of the imported time column.
                            string Durata = testCh.csvTimeStr[testCh.csvTimeStr.Length - 2];
                            try
                            {
                                // The maximum heart rate is parsed and truncated, so 152.7 shows
                                // as 152; any failure leaves the cell blank.
                                FCmax = ((int)(double.Parse(MainChart.GetMax(testCh.csvBpm)))).ToString();
                            }
                            catch
                            {
                            }

                            // Short files are still listed and still go into ListaUscita; they are
                            // only coloured red and flag that a deletion is possible.
                            if (RigheFile.Length >= 20)
                            {
                                ListViewItem lvi = new ListViewItem(fi.Name);
                                lvi.SubItems.Add(Durata);
                                lvi.SubItems.Add(FCmax);
                                listViewEseriziSel.Items.Add(lvi);

                                sbListaFile.Append(sep);
                                sbListaFile.Append(fi.FullName);
                                sep = "|";
                            }
                            else
                            {
                                blnCanDelete = true;
                                
                                ListViewItem lvi = new ListViewItem(fi.Name);
                                sbListaFile.Append(sep);
                                sbListaFile.Append(fi.FullName);
                                sep = "|";
                                lvi.SubItems.Add(Durata);
                                lvi.SubItems.Add(FCmax);
                                lvi.BackColor = Color.Red;
                                listViewEseriziSel.Items.Add(lvi);
                            }

                        }
                    }
                }

            }

            // Row order and path order match because both are appended in the same branch. With no
            // listed file, the split yields one empty string.
            ListaUscita = sbListaFile.ToString().Split(new char[] {'|'});
            listViewEseriziSel.Columns[0].Width = listViewEseriziSel.Width -10;
            listViewEseriziSel.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            return blnCanDelete;
        }

        //mi ricava la data della sessione d'esercizio attraverso una sottostringa del file
        private DateTime EstraiDataTest(FileInfo fi)
        {
            // A name that cannot be parsed gets a date one month after now, so it falls outside
            // any date range that ends before then.
            DateTime dt = DateTime.Now.AddMonths(1);
            
            try
            {
                string[] filePrms;
                // The extension is removed and the name split on '-'. Fields 4 to 6 give the date
                // and 7 to 9 give the time. For example, "a-b-c-d-2014-03-15-10-20-30.csv" becomes
                // "15/03/2014 10:20:30". A name with fewer than ten fields, or whose date does not
                // parse, throws and keeps the fallback date.
                filePrms = fi.Name.Replace(fi.Extension, "").Split('-');
                string tmp = string.Format("{0}/{1}/{2} {3}:{4}:{5}", filePrms[6], filePrms[5], filePrms[4],filePrms[7],filePrms[8],filePrms[9]);

                // Parsed as day/month/year under any culture.
                dt = DateTime.ParseExact(tmp, "d/M/yyyy H:m:s", System.Globalization.CultureInfo.InvariantCulture);

            }
            catch
            {
            }

            return dt;
        }
        /// <summary>
        /// Any change of From, including one made by InitPeriodo, rebuilds the list.
        /// </summary>
        private void dtpDa_ValueChanged(object sender, EventArgs e)
        {
            needRefreshList = true;
            meno20 = UpdateListaEsercizi();
            UpdateVisibleField();
        }
        private void dtpA_ValueChanged(object sender, EventArgs e)
        {
            needRefreshList = true;
            meno20 = UpdateListaEsercizi();
            UpdateVisibleField();
        }
        private void chkTutti_CheckedChanged(object sender, EventArgs e)
        {
            // Called before and after the rebuild: first to toggle the pickers, then to apply the
            // new meno20 to the delete button.
            UpdateVisibleField();
            needRefreshList = true;
            meno20 = UpdateListaEsercizi();
            UpdateVisibleField();
            // Ticking All resets the period to the full range of available tests, which rebuilds
            // again through ValueChanged.
            if (chkTutti.Checked)
            {
                InitPeriodo();            
            }
        }



        /// <summary>
        /// The button's DialogResult is OK, so the form closes after this handler runs.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            String[] listaTemp = ListaUscita;
            
            String[] outList = new String[listViewEseriziSel.SelectedItems.Count];
            int coutOut = 0;
            // Narrows ListaUscita to the selected rows; each row name is matched to the first path
            // that contains it. With nothing selected, the result is an empty array. Unticked,
            // every listed path, red ones included, is kept.
            if (chkUsaSoloSelezionati.Checked)
            {
                for (int j = 0; j < listViewEseriziSel.SelectedItems.Count; j++)
                {
                    string nomeFile = listViewEseriziSel.SelectedItems[j].SubItems[0].Text;
                    
                    foreach (String file in ListaUscita)
                    {
                        if (file.Contains(nomeFile))
                        {
                            outList[coutOut] = file;
                            coutOut++;
                            break;
                        }
                    }

                }
                ListaUscita = outList;
            }
        }

        private void btnCanMeno20_Click(object sender, EventArgs e)
        {
            CancellaEsercizioMeno20();

        }

        private void btnEditFCmax_Click(object sender, EventArgs e)
        {
            AggiornaFC();
        }
        /// <summary>
        /// Uses the selected row index directly on ListaUscita, relying on the shared row order;
        /// after an OK, the list is rebuilt so the new FC Max is shown.
        /// </summary>
        private void AggiornaFC()
        {
            if (listViewEseriziSel.SelectedIndices.Count > 0)
            {
                frmModificaFCmax frmAgg = new frmModificaFCmax(Engine, ListaUscita[listViewEseriziSel.SelectedIndices[0]], Paz);
                //Chiama form per edit valore FCmax
                if (DialogResult.OK == frmAgg.ShowDialog())
                {
                    needRefreshList = true;
                    UpdateListaEsercizi(); //Aggiorna la lista dei file disponibili con i nuovi valori di FC Max
                }
            }
        }

        private void listViewEseriziSel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(listViewEseriziSel.SelectedIndices.Count >0)
            {
                // Editing needs a selected row, so the button follows the selection.
                btnEditFCmax.Enabled = true;
            }
            else
            {
                btnEditFCmax.Enabled = false;
            }
        }

        private void listViewEseriziSel_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switching machine rebuilds the list but leaves the period unchanged.
        /// </summary>
        private void rdbBike_Click(object sender, EventArgs e)
        {
            isBike = true;
            needRefreshList = true;
            meno20 = UpdateListaEsercizi();
            UpdateVisibleField();
        }

        private void rdbTappeto_Click(object sender, EventArgs e)
        {
            isBike = false;
            needRefreshList = true;
            meno20 = UpdateListaEsercizi();
            UpdateVisibleField();
        }

        private void rdbTappeto_CheckedChanged(object sender, EventArgs e)
        {
            
        }

        private void rdbBike_CheckedChanged(object sender, EventArgs e)
        {
            
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so with this code only base.Dispose
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTipo = new System.Windows.Forms.Label();
            this.rdbBike = new System.Windows.Forms.RadioButton();
            this.rdbTappeto = new System.Windows.Forms.RadioButton();
            this.lblA = new System.Windows.Forms.Label();
            this.lblDa = new System.Windows.Forms.Label();
            this.dtpDa = new System.Windows.Forms.DateTimePicker();
            this.dtpA = new System.Windows.Forms.DateTimePicker();
            this.listViewEseriziSel = new System.Windows.Forms.ListView();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.lblTitoloLista = new System.Windows.Forms.Label();
            this.chkTutti = new System.Windows.Forms.CheckBox();
            this.lblPeriodo = new System.Windows.Forms.Label();
            this.btnCanMeno20 = new System.Windows.Forms.Button();
            this.btnEditFCmax = new System.Windows.Forms.Button();
            this.chkUsaSoloSelezionati = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblTipo
            // 
            this.lblTipo.AutoSize = true;
            this.lblTipo.Location = new System.Drawing.Point(26, 23);
            this.lblTipo.Name = "lblTipo";
            this.lblTipo.Size = new System.Drawing.Size(81, 13);
            this.lblTipo.TabIndex = 0;
            this.lblTipo.Text = "Tipo Macchina:";
            // 
            // rdbBike
            // 
            this.rdbBike.AutoSize = true;
            this.rdbBike.Checked = true;
            this.rdbBike.Location = new System.Drawing.Point(113, 21);
            this.rdbBike.Name = "rdbBike";
            this.rdbBike.Size = new System.Drawing.Size(46, 17);
            this.rdbBike.TabIndex = 1;
            this.rdbBike.TabStop = true;
            this.rdbBike.Text = "Bike";
            this.rdbBike.UseVisualStyleBackColor = true;
            this.rdbBike.CheckedChanged += new System.EventHandler(this.rdbBike_CheckedChanged);
            this.rdbBike.Click += new System.EventHandler(this.rdbBike_Click);
            // 
            // rdbTappeto
            // 
            this.rdbTappeto.AutoSize = true;
            this.rdbTappeto.Location = new System.Drawing.Point(165, 21);
            this.rdbTappeto.Name = "rdbTappeto";
            this.rdbTappeto.Size = new System.Drawing.Size(67, 17);
            this.rdbTappeto.TabIndex = 2;
            this.rdbTappeto.Text = "Treadmill";
            this.rdbTappeto.UseVisualStyleBackColor = true;
            this.rdbTappeto.CheckedChanged += new System.EventHandler(this.rdbTappeto_CheckedChanged);
            this.rdbTappeto.Click += new System.EventHandler(this.rdbTappeto_Click);
            // 
            // lblA
            // 
            this.lblA.AutoSize = true;
            this.lblA.Location = new System.Drawing.Point(312, 62);
            this.lblA.Name = "lblA";
            this.lblA.Size = new System.Drawing.Size(16, 13);
            this.lblA.TabIndex = 3;
            this.lblA.Text = "a:";
            // 
            // lblDa
            // 
            this.lblDa.AutoSize = true;
            this.lblDa.Location = new System.Drawing.Point(171, 63);
            this.lblDa.Name = "lblDa";
            this.lblDa.Size = new System.Drawing.Size(24, 13);
            this.lblDa.TabIndex = 4;
            this.lblDa.Text = "Da:";
            // 
            // dtpDa
            // 
            this.dtpDa.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDa.Location = new System.Drawing.Point(201, 57);
            this.dtpDa.MinDate = new System.DateTime(2012, 1, 1, 0, 0, 0, 0);
            this.dtpDa.Name = "dtpDa";
            this.dtpDa.Size = new System.Drawing.Size(103, 20);
            this.dtpDa.TabIndex = 5;
            this.dtpDa.ValueChanged += new System.EventHandler(this.dtpDa_ValueChanged);
            // 
            // dtpA
            // 
            this.dtpA.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpA.Location = new System.Drawing.Point(334, 56);
            this.dtpA.MinDate = new System.DateTime(2012, 1, 1, 0, 0, 0, 0);
            this.dtpA.Name = "dtpA";
            this.dtpA.Size = new System.Drawing.Size(103, 20);
            this.dtpA.TabIndex = 6;
            this.dtpA.ValueChanged += new System.EventHandler(this.dtpA_ValueChanged);
            // 
            // listViewEseriziSel
            // 
            this.listViewEseriziSel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewEseriziSel.FullRowSelect = true;
            this.listViewEseriziSel.GridLines = true;
            this.listViewEseriziSel.Location = new System.Drawing.Point(12, 112);
            this.listViewEseriziSel.Name = "listViewEseriziSel";
            this.listViewEseriziSel.Size = new System.Drawing.Size(753, 325);
            this.listViewEseriziSel.TabIndex = 7;
            this.listViewEseriziSel.UseCompatibleStateImageBehavior = false;
            this.listViewEseriziSel.View = System.Windows.Forms.View.Details;
            this.listViewEseriziSel.SelectedIndexChanged += new System.EventHandler(this.listViewEseriziSel_SelectedIndexChanged);
            this.listViewEseriziSel.DoubleClick += new System.EventHandler(this.listViewEseriziSel_DoubleClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(675, 447);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 17;
            this.buttonCancel.Text = "Annulla";
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(594, 447);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 9;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // lblTitoloLista
            // 
            this.lblTitoloLista.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitoloLista.Location = new System.Drawing.Point(12, 93);
            this.lblTitoloLista.Name = "lblTitoloLista";
            this.lblTitoloLista.Size = new System.Drawing.Size(753, 13);
            this.lblTitoloLista.TabIndex = 11;
            this.lblTitoloLista.Text = "Elenco Esercizi Selezionati";
            this.lblTitoloLista.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chkTutti
            // 
            this.chkTutti.AutoSize = true;
            this.chkTutti.Checked = true;
            this.chkTutti.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTutti.Location = new System.Drawing.Point(100, 60);
            this.chkTutti.Name = "chkTutti";
            this.chkTutti.Size = new System.Drawing.Size(47, 17);
            this.chkTutti.TabIndex = 12;
            this.chkTutti.Text = "Tutti";
            this.chkTutti.UseVisualStyleBackColor = true;
            this.chkTutti.CheckedChanged += new System.EventHandler(this.chkTutti_CheckedChanged);
            // 
            // lblPeriodo
            // 
            this.lblPeriodo.AutoSize = true;
            this.lblPeriodo.Location = new System.Drawing.Point(26, 61);
            this.lblPeriodo.Name = "lblPeriodo";
            this.lblPeriodo.Size = new System.Drawing.Size(46, 13);
            this.lblPeriodo.TabIndex = 13;
            this.lblPeriodo.Text = "Periodo:";
            // 
            // btnCanMeno20
            // 
            this.btnCanMeno20.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCanMeno20.Location = new System.Drawing.Point(15, 447);
            this.btnCanMeno20.Name = "btnCanMeno20";
            this.btnCanMeno20.Size = new System.Drawing.Size(200, 23);
            this.btnCanMeno20.TabIndex = 14;
            this.btnCanMeno20.Text = "Elimina Test minori di 20 secondi";
            this.btnCanMeno20.UseVisualStyleBackColor = true;
            this.btnCanMeno20.Click += new System.EventHandler(this.btnCanMeno20_Click);
            // 
            // btnEditFCmax
            // 
            this.btnEditFCmax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditFCmax.Location = new System.Drawing.Point(228, 447);
            this.btnEditFCmax.Name = "btnEditFCmax";
            this.btnEditFCmax.Size = new System.Drawing.Size(200, 23);
            this.btnEditFCmax.TabIndex = 15;
            this.btnEditFCmax.Text = "Correggi FC Max";
            this.btnEditFCmax.UseVisualStyleBackColor = true;
            this.btnEditFCmax.Click += new System.EventHandler(this.btnEditFCmax_Click);
            // 
            // chkUsaSoloSelezionati
            // 
            this.chkUsaSoloSelezionati.AutoSize = true;
            this.chkUsaSoloSelezionati.Checked = true;
            this.chkUsaSoloSelezionati.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUsaSoloSelezionati.Location = new System.Drawing.Point(496, 58);
            this.chkUsaSoloSelezionati.Name = "chkUsaSoloSelezionati";
            this.chkUsaSoloSelezionati.Size = new System.Drawing.Size(145, 17);
            this.chkUsaSoloSelezionati.TabIndex = 16;
            this.chkUsaSoloSelezionati.Text = "Usa solo Test Selezionati";
            this.chkUsaSoloSelezionati.UseVisualStyleBackColor = true;
            // 
            // frmSceltaExPerTrend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(777, 482);
            this.Controls.Add(this.chkUsaSoloSelezionati);
            this.Controls.Add(this.btnEditFCmax);
            this.Controls.Add(this.btnCanMeno20);
            this.Controls.Add(this.lblPeriodo);
            this.Controls.Add(this.chkTutti);
            this.Controls.Add(this.lblTitoloLista);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.listViewEseriziSel);
            this.Controls.Add(this.dtpA);
            this.Controls.Add(this.dtpDa);
            this.Controls.Add(this.lblDa);
            this.Controls.Add(this.lblA);
            this.Controls.Add(this.rdbTappeto);
            this.Controls.Add(this.rdbBike);
            this.Controls.Add(this.lblTipo);
            this.Name = "frmSceltaExPerTrend";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scelta Esercizi per Grafico TREND";
            this.Load += new System.EventHandler(this.frmSceltaExPerTrend_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        


        

    }
}
