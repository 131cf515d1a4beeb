/*
 * Charts a patient's exercise tests stored as CSV files, previews and prints those charts, and
 * imports external CSV exports into that storage. Choosing a patient fills the test list from the
 * patient's folder, and the Add buttons load files into ListaGrafici. AggiornaGrafici then
 * rebuilds every Chart control: the optional trend charts go on top and one chart per test
 * follows, stacked downwards. After each rebuild ChartMultipleAxis is applied again to turn the
 * extra Y axes on or off. Preview hands all on-screen charts to one print document, whose page
 * handler draws three charts per page and tracks its progress in ng.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using System.Runtime.InteropServices;
using System.Text;
using Norrozo;

namespace RunnerConnect
{
    public partial class MainChart : Form
    {
        /// <summary>
        /// Win32 call that sets the system default printer; btnSelectPrinter_Click uses it so later
        /// print documents go to the printer the user picked.
        /// </summary>
        [DllImport("Winspool.drv", EntryPoint = "SetDefaultPrinter")]
        static extern bool SetDefaultPrinter(string printerName);
        /// <summary>
        /// Tests currently charted. Each one is drawn as a Chart control named after its IDs, which
        /// ChartRemove and ChartMultipleAxis use to link a control back to its entry.
        /// </summary>
        TestCharts ListaGrafici = new TestCharts();
        /// <summary>
        /// Optional trend chart built from several chosen tests. While it is null no TREND charts
        /// are drawn; ChartTrendRemove sets it back to null.
        /// </summary>
        TrendChart GraficoTrend;
        /// <summary>
        /// Shared engine that supplies the patient registry and the translation dictionary. It must
        /// be assigned before the form loads, because MainChart_Load reads Engine.Dictionary at
        /// once.
        /// </summary>
        private RunnerKernel ej;
        public RunnerKernel Engine
        {
            get { return this.ej; }
            set { this.ej = value; }
        }
        /// <summary>
        /// Selects the trend layout for the next rebuild: several line or column charts when true,
        /// one grouped column chart when false.
        /// </summary>
        public bool IsLine = true;
        /// <summary>
        /// Full paths of the current patient's test files, in the same order as the cmbEsercizio
        /// items, so a combo index also indexes this array. It is null when the patient has no
        /// folder.
        /// </summary>
        string[] listaFileEsercizi;
        /// <summary>
        /// Patient chosen in cmbPazienti. It is passed to new charts and is also used for trend
        /// data and CSV import.
        /// </summary>
        public Paziente PazCorrete;
        /// <summary>
        /// Charts collected by the preview button, in control order; pd_PrintPage reads them in
        /// that order.
        /// </summary>
        Chart[] ccs;
        /// <summary>
        /// Layout constants in pixels. Chart n is placed at Y = cTopMargin + n * (height +
        /// cDistance), so with 600-pixel charts the tops fall at 120, 740, 1360 and so on.
        /// </summary>
        private int cLeftMargin = 10;
        private int cTopMargin = 120;
        private int cDistance = 20;
        private int cWith = 1250;
        private int cHeight = 600;
        private int cHeightTrendLine = 600;
        /// <summary>
        /// Index of the next chart to print, shared across PrintPage calls so that each page
        /// continues where the previous one stopped.
        /// </summary>
        private int ng = 0;
        /// <summary>
        /// Patient filter passed to UpdateListaPazienti: "all", "actives" or any other value, which
        /// shows patients whose status is false.
        /// </summary>
        public String PazientiDaMostrare = "all";

        public MainChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Translates the captions through the engine dictionary, resets the controls and then
        /// fills the patient list. Filling that list selects the first patient, which in turn loads
        /// that patient's tests.
        /// </summary>
        private void MainChart_Load(object sender, EventArgs e)
        {
            lblMostraPazienti.Text = Engine.Dictionary.Text("Show Patients");
            rdbTutti.Text = Engine.Dictionary.Text("All");
            rdbAttivi.Text = Engine.Dictionary.Text("Actives");
            rdbDisattivi.Text = Engine.Dictionary.Text("Not Actives");
            btnSelectPrinter.Text = Engine.Dictionary.Text("Select Printer");
            btnAnteprima.Text = Engine.Dictionary.Text("Preview");
            btnAdd.Text = Engine.Dictionary.Text("Add");
            btnAddAll.Text = Engine.Dictionary.Text("Add all Test");
            btnTrend.Text = Engine.Dictionary.Text("Add Trend Chart");
            lblPaziente.Text = Engine.Dictionary.Text("Patient");
            lblEsercizio.Text = Engine.Dictionary.Text("Test");
            chkIsLine.Text = Engine.Dictionary.Text("Line Trend Chart");
            chkUseMultipleYAxis.Text = Engine.Dictionary.Text("Multi Axes");
            chkMarker.Text = Engine.Dictionary.Text("Show Marker");
            btnImportaCsv.Text = Engine.Dictionary.Text("Import CSV");


            // Setting Checked also raises chkIsLine_CheckedChanged, which writes the same value
            // back to IsLine.
            IsLine = true;
            chkIsLine.Checked = IsLine;

            // Add stays off until cmbEsercizio_SelectedIndexChanged sees a non-empty selection.
            btnAdd.Enabled = false;
            chkUseMultipleYAxis.Enabled = false;
            cmbEsercizio.Items.Clear();
            UpdateListaPazienti(PazientiDaMostrare);
        }

        /// <summary>
        /// Rebuilds the patient combo from the registry. "all" lists everyone; "actives" lists
        /// patients whose StatoPaziente is true; any other filter lists those whose StatoPaziente
        /// is false. Each entry has the form "ID - Cognome Nome", and
        /// cmbPazienti_SelectedIndexChanged depends on that form.
        /// </summary>
        private void UpdateListaPazienti(String filtro)
        {
            bool status = false;
            if (filtro == "actives")
                status = true;
            cmbPazienti.Items.Clear();
            foreach (Paziente p in Engine.Anagrafica)
            {
                if (filtro == "all" || status == p.StatoPaziente)
                    cmbPazienti.Items.Add(p.ID + " - " + p.Cognome + " " + p.Nome);
            }
            // The list was just cleared, so SelectedIndex is -1 here. Setting it to 0 raises
            // SelectedIndexChanged and loads the first patient's tests; an empty list leaves the
            // test combo unchanged.
            if (cmbPazienti.Items.Count > 0)
                cmbPazienti.SelectedIndex = 0;
        }

        /// <summary>
        /// Recovers the patient ID as the text before the first '-' of the entry built by
        /// UpdateListaPazienti. For example, "12 - Cognome Nome" gives "12". It then looks the
        /// patient up, stores it as current and reloads the test list.
        /// </summary>
        private void cmbPazienti_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(cmbPazienti.Text))
            {
                string[] split = cmbPazienti.Text.Split(new Char[] { '-' });

                string pid = split[0].Trim();
                Paziente p = Engine.Anagrafica.GetPatientFromId(pid);
                PazCorrete = p;
                AggiornaListaEsercizi(p);
            }
        }

        /// <summary>
        /// Returns the paths sorted by the timestamp in each file name. The last 23 characters of a
        /// name are taken to be a 19-character "yyyy-MM-dd-HH-mm-ss" stamp followed by ".csv". The
        /// stamp's fixed-width fields make an ordinal sort chronological. The input array is copied
        /// first, so the caller's array keeps its order.
        /// </summary>
        public static string[] OrdinaPerData(string[] lista)
        {
            string[] copia = new string[lista.Length];
            Array.Copy(lista, copia, lista.Length);
            for (int i = 0; i < copia.Length; i++)
            {
                // Keeps only the stamp: it starts 23 characters from the end and is 19 long, which
                // drops the 4-character ".csv". Any name shorter than 23 characters makes
                // Substring throw here.
                copia[i] = copia[i].Substring(copia[i].Length - 23, 19);
            }
            Array.Sort(copia);
            string[] listaFinale = new string[copia.Length];
            int count = 0;
            // Maps each sorted stamp back to its full path by substring match, so the returned
            // array is in ascending date order with the original paths. Paths of one stamp are
            // all taken at its first copy, so each path is taken once.
            foreach (string f in copia)
            {
                for (int i = 0; i < lista.Length; i++)
                {
                    if (lista[i].Contains(f) && Array.IndexOf(listaFinale, lista[i]) < 0)
                    {
                        listaFinale[count] = lista[i];
                        count++;
                    }
                }
            }
            return listaFinale;
        }
        /// <summary>
        /// Lists the CSV files in the TestCSV\ID-Cognome folder next to the running executable. The
        /// files are sorted by date and their bare names are shown in cmbEsercizio, while the full
        /// paths stay in listaFileEsercizi at the same indices. A missing folder sets the array to
        /// null; an empty folder leaves it as an empty array. Any exception just empties the combo.
        /// </summary>
        private void AggiornaListaEsercizi(Paziente Paz)
        {
            try
            {
                string PathTestCSV = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV");
                PathTestCSV = Path.Combine(PathTestCSV, Paz.ID + "-" + Paz.Cognome);
                if (Directory.Exists(PathTestCSV))
                {
                    listaFileEsercizi = Directory.GetFiles(PathTestCSV, "*.csv");
                    if (listaFileEsercizi.Length > 0)
                    {
                        cmbEsercizio.Items.Clear();
                        listaFileEsercizi = OrdinaPerData(listaFileEsercizi);
                        foreach (string s in listaFileEsercizi)
                        {
                            FileInfo fi = new FileInfo(s);
                            cmbEsercizio.Items.Add(fi.Name);
                        }
                        // Selecting the first test raises cmbEsercizio_SelectedIndexChanged, which
                        // enables the Add button.
                        if (cmbEsercizio.Items.Count > 0)
                            cmbEsercizio.SelectedIndex = 0;
                    }
                    else
                    {
                        cmbEsercizio.Items.Clear();
                    }
                }
                else
                {
                    listaFileEsercizi = null;
                    cmbEsercizio.Items.Clear();
                }
            }
            catch
            {
                cmbEsercizio.Items.Clear();
            }
        }

        /// <summary>
        /// Any change of test enables the multi-axis option, while Add is enabled only when an item
        /// is actually selected. Clearing the items leaves Add in its previous state, because this
        /// handler only runs when the index changes.
        /// </summary>
        private void cmbEsercizio_SelectedIndexChanged(object sender, EventArgs e)
        {
            chkUseMultipleYAxis.Enabled = true;
            if (!String.IsNullOrEmpty(cmbEsercizio.Text))
                btnAdd.Enabled = true;
            else
                btnAdd.Enabled = false;
        }

        /// <summary>
        /// Loads the selected file into a new TestChart and adds it to ListaGrafici. A false result
        /// from Add means the test is already charted and produces a warning instead of a rebuild.
        /// Multi-axis mode is applied again in either case, so it also covers charts rebuilt by
        /// this click.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (listaFileEsercizi != null)
            {
                if (cmbEsercizio.SelectedIndex >= 0 && cmbEsercizio.SelectedIndex < cmbEsercizio.Items.Count)
                {
                    TestChart tch = new TestChart(Engine, PazCorrete);
                    // The combo index doubles as the index into listaFileEsercizi;
                    // AggiornaListaEsercizi fills both in the same order.
                    bool esito = ListaGrafici.Add(tch, listaFileEsercizi[cmbEsercizio.SelectedIndex]);
                    if (esito) { AggiornaGrafici(ListaGrafici); }
                    else {
                        MessageBox.Show(
                            Engine.Dictionary.Text("Il Test selezionato è già presente nei grafici mostrati"),
                            Engine.Dictionary.Text("ATTENZIONE!!! Test già presente!")
                            , MessageBoxButtons.OK
                            , MessageBoxIcon.Asterisk);
                    }
                }
            }
            ChartMultipleAxis(chkUseMultipleYAxis.Checked, ListaGrafici);
        }

        /// <summary>
        /// Removes every Chart control and draws everything again from scratch. Trend charts, if
        /// any, come first, and each test in _grafici follows on the next slot down. Every chart
        /// comes back with one chart area, so callers must run ChartMultipleAxis afterwards to
        /// restore extra axes.
        /// </summary>
        private void AggiornaGrafici(TestCharts _grafici)
        {
            // Walks the controls backwards so that removing one does not shift the indices still
            // to be visited.
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                if (this.Controls[i] is Chart)
                    this.Controls.RemoveAt(i);
            }

            int num = 0;
            if (null != GraficoTrend)
            {
                if (IsLine)
                    AddControlChartTrendLineToForm(GraficoTrend, num);
                else
                    AddControlChartTrendIstoToForm(GraficoTrend, num);
            }
            // Counts the TREND charts just added so that test charts start below them. The line
            // layout adds three charts for a bike and four otherwise; the column layout adds one.
            foreach (Control c in this.Controls)
            {
                if (c is Chart)
                {
                    if (c.Name.StartsWith("TREND"))
                        num++;
                }
            }

            foreach (TestChart tc in _grafici)
            {
                AddControlChartToForm(tc, num++);
            }
        }

        /// <summary>
        /// Double-clicking a test chart removes its test from ListaGrafici, found by the chart's
        /// name, which equals the test's IDs. All charts are then rebuilt.
        /// </summary>
        private void ChartRemove(object sender, EventArgs e)
        {
            if (sender is Chart)
            {
                string name = ((Chart)sender).Name;
                ListaGrafici.RemoveByName(name);
                AggiornaGrafici(ListaGrafici);
                ChartMultipleAxis(chkUseMultipleYAxis.Checked, ListaGrafici);
            }
        }

        /// <summary>
        /// Double-clicking any trend chart drops the whole trend, so every TREND chart disappears
        /// on the rebuild.
        /// </summary>
        private void ChartTrendRemove(object sender, EventArgs e)
        {
            if (sender is Chart)
            {
                GraficoTrend = null;
                AggiornaGrafici(ListaGrafici);
                ChartMultipleAxis(chkUseMultipleYAxis.Checked, ListaGrafici);
            }
        }

        /// <summary>
        /// Draws the trend as one chart per measure, stacked from slot num downwards, each named
        /// "TRENDLINE" plus its series name. Bpm and Borg always come first. A bike then adds Watt
        /// in slot num+2; any other machine adds Speed and Elevation in slots num+2 and num+3. Each
        /// point takes the test's maximum value and is labelled with the first word of the test
        /// label.
        /// </summary>
        private void AddControlChartTrendLineToForm(TrendChart tc, int num)
        {
            // Loads the values for the current patient; the maxBpm, maxBorg and related arrays
            // read below come from this call.
            tc.ImportaDatiCSV(PazCorrete);
            tc.IDs = "TRENDLINE";

            Chart chartBPM = new Chart();
            string nomeserie = "Bpm";
            chartBPM.BackColor = Color.Transparent;
            chartBPM.BackgroundImageLayout = ImageLayout.Center;
            chartBPM.BorderlineColor = Color.OrangeRed;
            // Unlike test charts, trend line charts use cHeightTrendLine for both height and
            // spacing.
            chartBPM.Location = new Point(cLeftMargin, cTopMargin + num * (cHeightTrendLine + cDistance));
            chartBPM.Name = tc.IDs + nomeserie;
            chartBPM.Size = new Size(cWith, cHeightTrendLine);
            chartBPM.DoubleClick += new EventHandler(ChartTrendRemove);
            this.Controls.Add(chartBPM);
            // The area is named after the series, and the axis and series helpers below look it up
            // by that same name.
            InitChartAreaTrendLine(nomeserie, chartBPM);
            AddChartTitle(tc, chartBPM);
            AddChartAxisX(nomeserie, chartBPM);
            AddChartAxisY(nomeserie, chartBPM);
            chartBPM.Series.Clear();
            AddChartSerie(chartBPM, nomeserie, nomeserie, tc.udmBpm, Color.Red, true);
            AddLegendSeriesTrendLine(chartBPM);
            for (int i = 0; i < tc.maxBpm.Length; i++)
            {
                try
                {
                    // A label containing a space is shortened to its first word; a label without
                    // spaces is used whole.
                    string[] split = tc.labelTest[i].Split(new Char[] { ' ' });
                    string nomebreve;
                    if (split.Length > 1)
                        nomebreve = split[0];
                    else
                        nomebreve = tc.labelTest[i];
                    // Each point goes in by AddY and is then labelled through Points[i]. A point
                    // whose label or value throws is skipped by the empty catch.
                    chartBPM.Series[nomeserie].Points.AddY(tc.maxBpm[i]);
                    chartBPM.Series[nomeserie].Points[i].AxisLabel = nomebreve;

                }
                catch { }
            }
            Chart chartBORG = new Chart();
            nomeserie = "Borg";
            chartBORG.BackColor = Color.Transparent;
            chartBORG.BackgroundImageLayout = ImageLayout.Center;
            chartBORG.BorderlineColor = Color.OrangeRed;
            chartBORG.Location = new Point(cLeftMargin, cTopMargin + (num + 1) * (cHeightTrendLine + cDistance));
            chartBORG.Name = tc.IDs + nomeserie;
            chartBORG.Size = new Size(cWith, cHeightTrendLine);
            chartBORG.DoubleClick += new EventHandler(ChartTrendRemove);
            this.Controls.Add(chartBORG);
            // Borg uses the plain area setup and column bars from AddChartSerieIsto, while the
            // other trend measures are line series.
            InitChartArea(nomeserie, chartBORG);
            AddChartAxisX(nomeserie, chartBORG);
            AddChartAxisY(nomeserie, chartBORG);
            chartBORG.Series.Clear();
            AddChartSerieIsto(chartBORG, nomeserie, nomeserie, tc.udmBorg, Color.CadetBlue, true);
            AddLegendSeriesTrendLine(chartBORG);
            for (int i = 0; i < tc.maxBorg.Length; i++)
            {
                try
                {
                    string[] split = tc.labelTest[i].Split(new Char[] { ' ' });
                    string nomebreve;
                    if (split.Length > 1)
                        nomebreve = split[0];
                    else
                        nomebreve = tc.labelTest[i];
                    chartBORG.Series[nomeserie].Points.AddY(tc.maxBorg[i]);
                    chartBORG.Series[nomeserie].Points[i].AxisLabel = nomebreve;
                }
                catch { }
            }
            // The machine type decides the third measure: Watt for a bike, Speed plus Elevation
            // for any other machine. The comparison ignores letter case.
            if (tc.tipoMacchina.ToUpper() == "BIKE")
            {
                Chart chartWATT = new Chart();
                nomeserie = "Watt";
                chartWATT.BackColor = Color.Transparent;
                chartWATT.BackgroundImageLayout = ImageLayout.Center;
                chartWATT.BorderlineColor = Color.OrangeRed;
                chartWATT.Location = new Point(cLeftMargin, cTopMargin + (num + 2) * (cHeightTrendLine + cDistance));
                chartWATT.Name = tc.IDs + nomeserie;
                chartWATT.Size = new Size(cWith, cHeightTrendLine);
                chartWATT.DoubleClick += new EventHandler(ChartTrendRemove);
                this.Controls.Add(chartWATT);
                InitChartAreaTrendLine(nomeserie, chartWATT);
                AddChartAxisX(nomeserie, chartWATT);
                AddChartAxisY(nomeserie, chartWATT);
                chartWATT.Series.Clear();
                AddChartSerie(chartWATT, nomeserie, nomeserie, tc.udmWatt, Color.Green, true);
                AddLegendSeriesTrendLine(chartWATT);
                for (int i = 0; i < tc.maxWatt.Length; i++)
                {
                    try
                    {
                        string[] split = tc.labelTest[i].Split(new Char[] { ' ' });
                        string nomebreve;
                        if (split.Length > 1)
                            nomebreve = split[0];
                        else
                            nomebreve = tc.labelTest[i];
                        chartWATT.Series[nomeserie].Points.AddY(tc.maxWatt[i]);
                        chartWATT.Series[nomeserie].Points[i].AxisLabel = nomebreve;
                    }
                    catch { }
                }
            }
            else
            {
                Chart chartSPEED = new Chart();
                nomeserie = "Speed";
                chartSPEED.BackColor = Color.Transparent;
                chartSPEED.BackgroundImageLayout = ImageLayout.Center;
                chartSPEED.BorderlineColor = Color.OrangeRed;
                chartSPEED.Location = new Point(cLeftMargin, cTopMargin + (num + 2) * (cHeightTrendLine + cDistance));
                chartSPEED.Name = tc.IDs + nomeserie;
                chartSPEED.Size = new Size(cWith, cHeightTrendLine);
                chartSPEED.DoubleClick += new EventHandler(ChartTrendRemove);
                this.Controls.Add(chartSPEED);
                InitChartAreaTrendLine(nomeserie, chartSPEED);
                AddChartAxisX(nomeserie, chartSPEED);
                AddChartAxisY(nomeserie, chartSPEED);
                chartSPEED.Series.Clear();
                AddChartSerie(chartSPEED, nomeserie, nomeserie, tc.udmSpeed, Color.Green, true);
                AddLegendSeriesTrendLine(chartSPEED);
                for (int i = 0; i < tc.maxSpeed.Length; i++)
                {
                    try
                    {
                        string[] split = tc.labelTest[i].Split(new Char[] { ' ' });
                        string nomebreve;
                        if (split.Length > 1)
                            nomebreve = split[0];
                        else
                            nomebreve = tc.labelTest[i];
                        chartSPEED.Series[nomeserie].Points.AddY(tc.maxSpeed[i]);
                        chartSPEED.Series[nomeserie].Points[i].AxisLabel = nomebreve;
                    }
                    catch { }
                }
                Chart chartELEVATION = new Chart();
                nomeserie = "Elevation";
                chartELEVATION.BackColor = Color.Transparent;
                chartELEVATION.BackgroundImageLayout = ImageLayout.Center;
                chartELEVATION.BorderlineColor = Color.OrangeRed;
                chartELEVATION.Location = new Point(cLeftMargin, cTopMargin + (num + 3) * (cHeightTrendLine + cDistance));
                chartELEVATION.Name = tc.IDs + nomeserie;
                chartELEVATION.Size = new Size(cWith, cHeightTrendLine);
                chartELEVATION.DoubleClick += new EventHandler(ChartTrendRemove);
                this.Controls.Add(chartELEVATION);
                InitChartAreaTrendLine(nomeserie, chartELEVATION);
                AddChartAxisX(nomeserie, chartELEVATION);
                AddChartAxisY(nomeserie, chartELEVATION);
                chartELEVATION.Series.Clear();
                AddChartSerie(chartELEVATION, nomeserie, nomeserie, tc.udmElevation, Color.Violet, true);
                AddLegendSeriesTrendLine(chartELEVATION);
                for (int i = 0; i < tc.maxElevation.Length; i++)
                {
                    try
                    {
                        string[] split = tc.labelTest[i].Split(new Char[] { ' ' });
                        string nomebreve;
                        if (split.Length > 1)
                            nomebreve = split[0];
                        else
                            nomebreve = tc.labelTest[i];
                        chartELEVATION.Series[nomeserie].Points.AddY(tc.maxElevation[i]);
                        chartELEVATION.Series[nomeserie].Points[i].AxisLabel = nomebreve;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Draws the trend as a single chart named "TRENDISTO", in which each chosen test is a
        /// group of cylinder columns. A bike gets the Watt, Borg and Bpm series; any other machine
        /// gets Speed, Elevation, Borg and Bpm. Each group is labelled with the first word of the
        /// test label.
        /// </summary>
        private void AddControlChartTrendIstoToForm(TrendChart tc, int num)
        {
            Chart chtBar = new Chart();
            chtBar.BackColor = Color.Transparent;
            chtBar.BackgroundImageLayout = ImageLayout.Center;
            chtBar.BorderlineColor = Color.OrangeRed;
            chtBar.Location = new Point(cLeftMargin, cTopMargin + num * (cHeight + cDistance));
            chtBar.Name = "TRENDISTO";
            chtBar.Size = new Size(cWith, cHeight);
            chtBar.DoubleClick += new EventHandler(ChartTrendRemove);
            this.Controls.Add(chtBar);
            // Data is loaded only after the chart has been added to the form; the series are built
            // and attached to the chart below.
            tc.ImportaDatiCSV(PazCorrete);
            tc.IDs = "TRENDISTO";
            InitChartArea(tc.IDs, chtBar);
            AddChartTitleTrend(tc, chtBar);
            chtBar.Series.Clear();

            chtBar.ChartAreas[0].AxisX.IsLabelAutoFit = true;

            if (tc.tipoMacchina.ToUpper() == "BIKE")
            {
                Series sWatt = new Series();
                Series sBorg = new Series();
                Series sBpm = new Series();

                sWatt.IsValueShownAsLabel = true;
                sBorg.IsValueShownAsLabel = true;
                sBpm.IsValueShownAsLabel = true;

                sBorg.Name = "Borg";
                sBpm.Name = "Bpm";
                sWatt.Name = "Watt";

                // Custom attributes understood by the chart library: labels are centred on the
                // bars and the bars are drawn as cylinders.
                sWatt["LabelStyle"] = "Center";
                sBpm["LabelStyle"] = "Center";
                sBorg["LabelStyle"] = "Center";

                sWatt.LabelBackColor = Color.FromArgb(30, Color.Transparent);
                sBorg.LabelBackColor = Color.FromArgb(30, Color.Transparent);
                sBpm.LabelBackColor = Color.FromArgb(30, Color.Transparent);

                sWatt.Font = new Font("Arial", 6);
                sBorg.Font = new Font("Arial", 6);
                sBpm.Font = new Font("Arial", 6);

                sWatt.ChartType = SeriesChartType.Column;
                sWatt["BarLabelStyle"] = "Center";
                sWatt["DrawingStyle"] = "Cylinder";
                sWatt.Color = Color.Red;

                sBorg.ChartType = SeriesChartType.Column;
                sBorg["BarLabelStyle"] = "Center";
                sBorg["DrawingStyle"] = "Cylinder";
                sBorg.Color = Color.Green;

                sBpm.ChartType = SeriesChartType.Column;
                sBpm["BarLabelStyle"] = "Center";
                sBpm["DrawingStyle"] = "Cylinder";
                sBpm.Color = Color.LightSteelBlue;

                chtBar.ChartAreas[0].AxisX.LabelStyle.Enabled = true;
                // Labels are rotated upright and every category is shown, because Interval is 1,
                // so that each test is named even when the groups are crowded.
                chtBar.ChartAreas[0].AxisX.LabelStyle.Angle = 90;
                chtBar.ChartAreas[0].AxisX.Interval = 1;
                chtBar.ChartAreas[0].AxisX.LabelAutoFitMaxFontSize = 5;
                chtBar.ChartAreas[0].AxisX.LabelAutoFitMaxFontSize = 5;

                // The maxWatt length sets the number of groups. The Borg and Bpm arrays are read
                // at the same index, and a point whose read throws is skipped by the empty catch.
                for (int i = 0; i < tc.maxWatt.Length; i++)
                {
                    try
                    {
                        string[] split = tc.labelTest[i].Split(new Char[] { ' ' });
                        string nomebreve;
                        if (split.Length > 1)
                            nomebreve = split[0];
                        else
                            nomebreve = tc.labelTest[i];
                        sWatt.Points.AddY(tc.maxWatt[i]);
                        sBorg.Points.AddY(tc.maxBorg[i]);
                        sBpm.Points.AddY(tc.maxBpm[i]);
                        // Only the Borg series carries the axis label; the other series share the
                        // same point positions, so one label per group is enough.
                        sBorg.Points[i].AxisLabel = nomebreve;
                    }
                    catch { }
                }
                chtBar.Series.Add(sWatt);
                chtBar.Series.Add(sBorg);
                chtBar.Series.Add(sBpm);
                chtBar.ChartAreas[0].AxisY.MajorGrid.Enabled = false;
                chtBar.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
                chtBar.ChartAreas[0].AxisY.LabelStyle.Enabled = true;
                // A scale break lets the axis cut out a gap between very different value ranges,
                // such as heart rate against Borg.
                chtBar.ChartAreas[0].AxisY.ScaleBreakStyle.Enabled = true;
                chtBar.ChartAreas[0].AxisY.IsLogarithmic = false;
            }
            else
            {
                Series sSpeed = new Series();
                Series sElevation = new Series();
                Series sBorg = new Series();
                Series sBpm = new Series();

                sSpeed.IsValueShownAsLabel = true;
                sElevation.IsValueShownAsLabel = true;
                sBorg.IsValueShownAsLabel = true;
                sBpm.IsValueShownAsLabel = true;

                sBorg.Name = "Borg";
                sBpm.Name = "Bpm";
                sSpeed.Name = "Speed";
                sElevation.Name = "Elevation";

                sSpeed["LabelStyle"] = "Center";
                sElevation["LabelStyle"] = "Center";
                sBpm["LabelStyle"] = "Center";
                sBorg["LabelStyle"] = "Center";

                sSpeed.LabelBackColor = Color.FromArgb(30, Color.Transparent);
                sElevation.LabelBackColor = Color.FromArgb(30, Color.Transparent);
                sBorg.LabelBackColor = Color.FromArgb(30, Color.Transparent);
                sBpm.LabelBackColor = Color.FromArgb(30, Color.Transparent);

                sSpeed.Font = new Font("Arial", 6);
                sElevation.Font = new Font("Arial", 6);
                sBorg.Font = new Font("Arial", 6);
                sBpm.Font = new Font("Arial", 6);

                sSpeed.IsValueShownAsLabel = true;
                sElevation.IsValueShownAsLabel = true;
                sBorg.IsValueShownAsLabel = true;
                sBpm.IsValueShownAsLabel = true;

                sSpeed.ChartType = SeriesChartType.Column;
                sSpeed["BarLabelStyle"] = "Center";
                sSpeed["DrawingStyle"] = "Cylinder";
                sSpeed.Color = Color.Red;

                sElevation.ChartType = SeriesChartType.Column;
                sElevation["BarLabelStyle"] = "Center";
                sElevation["DrawingStyle"] = "Cylinder";
                sElevation.Color = Color.Lime;

                sBorg.ChartType = SeriesChartType.Column;
                sBorg["BarLabelStyle"] = "Center";
                sBorg["DrawingStyle"] = "Cylinder";
                sBorg.Color = Color.Green;

                sBpm.ChartType = SeriesChartType.Column;
                sBpm["BarLabelStyle"] = "Center";
                sBpm["DrawingStyle"] = "Cylinder";
                sBpm.Color = Color.LightSteelBlue;

                chtBar.ChartAreas[0].AxisX.LabelStyle.Enabled = true;
                chtBar.ChartAreas[0].AxisX.LabelStyle.Angle = 90;
                chtBar.ChartAreas[0].AxisX.Interval = 1;
                chtBar.ChartAreas[0].AxisX.LabelAutoFitMaxFontSize = 5;
                chtBar.ChartAreas[0].AxisX.LabelAutoFitMaxFontSize = 5;
                chtBar.ChartAreas[0].AxisX.IsMarginVisible = false;

                for (int i = 0; i < tc.maxSpeed.Length; i++)
                {
                    try
                    {
                        string[] split = tc.labelTest[i].Split(new Char[] { ' ' });
                        string nomebreve;
                        if (split.Length > 1)
                            nomebreve = split[0];
                        else
                            nomebreve = tc.labelTest[i];
                        // Here the label goes in as the X value of every series, so the groups are
                        // aligned by category instead of by the single AxisLabel used in the bike
                        // branch.
                        sSpeed.Points.AddXY(nomebreve, tc.maxSpeed[i]);
                        sElevation.Points.AddXY(nomebreve, tc.maxElevation[i]);
                        sBorg.Points.AddXY(nomebreve, tc.maxBorg[i]);
                        sBpm.Points.AddXY(nomebreve, tc.maxBpm[i]);
                    }
                    catch { }
                }
                chtBar.Series.Add(sSpeed);
                chtBar.Series.Add(sElevation);
                chtBar.Series.Add(sBorg);
                chtBar.Series.Add(sBpm);
                chtBar.ChartAreas[0].AxisY.MajorGrid.Enabled = false;
                chtBar.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
                chtBar.ChartAreas[0].AxisY.LabelStyle.Enabled = true;
                chtBar.ChartAreas[0].AxisY.ScaleBreakStyle.Enabled = true;
                chtBar.ChartAreas[0].AxisY.IsLogarithmic = false;
            }
            AddLegendSeriesIsto(chtBar);
        }

        /// <summary>
        /// Draws one test as a line chart named after its IDs and placed in slot num. Series are
        /// added per machine: Watt, Borg and Bpm for a bike; Speed, Elevation, Borg and Bpm
        /// otherwise. The points are plotted against the time text and the chart is finished with
        /// three legends. ChartMultipleAxis relies on these exact series names and on this order of
        /// series.
        /// </summary>
        private void AddControlChartToForm(TestChart tc, int num)
        {
            Chart chtBar = new Chart();
            chtBar.BackColor = Color.Transparent;
            chtBar.BackgroundImageLayout = ImageLayout.Center;
            chtBar.BorderlineColor = Color.OrangeRed;
            chtBar.Location = new Point(cLeftMargin, cTopMargin + num * (cHeight + cDistance));
            chtBar.Name = tc.IDs;
            chtBar.Size = new Size(cWith, cHeight);
            chtBar.DoubleClick += new EventHandler(ChartRemove);
            this.Controls.Add(chtBar);
            InitChartArea(tc.IDs, chtBar);
            AddChartTitle(tc, chtBar);
            // AddLegendSeries clears all legends, so it must run before AddLegendMedie and
            // AddLegendNote add theirs.
            AddLegendSeries(chtBar);
            AddChartAxisX(tc.IDs, chtBar);
            AddChartAxisY(tc.IDs, chtBar);
            if (tc.tipoMacchina.ToUpper() == "BIKE")
            {
                chtBar.Series.Clear();
                AddChartSerie(chtBar, tc.IDs, "Watt", tc.udmWatt, Color.Green, chkMarker.Checked);
                AddChartSerie(chtBar, tc.IDs, "Borg", tc.udmBorg, Color.CadetBlue, chkMarker.Checked);
                AddChartSerie(chtBar, tc.IDs, "Bpm", tc.udmBpm, Color.Red, chkMarker.Checked);
                // The loop stops one short of the csvTime length, so the last sample is never
                // plotted. Rows whose time text is null are skipped.
                for (int i = 0; i < tc.csvTime.Length - 1; i++)
                {
                    if (tc.csvTimeStr[i] != null)
                    {
                        string time = (tc.csvTimeStr[i] != null) ? tc.csvTimeStr[i] : "0:0:0";
                        chtBar.Series["Watt"].Points.AddXY(time, tc.csvWatt[i]);
                        chtBar.Series["Borg"].Points.AddXY(time, tc.csvBorg[i]);
                        chtBar.Series["Bpm"].Points.AddXY(time, tc.csvBpm[i]);
                    }
                }
            }
            else
            {
                chtBar.Series.Clear();
                AddChartSerie(chtBar, tc.IDs, "Speed", tc.udmSpeed, Color.Green, chkMarker.Checked);
                AddChartSerie(chtBar, tc.IDs, "Elevation", tc.udmElevation, Color.Violet, chkMarker.Checked);
                AddChartSerie(chtBar, tc.IDs, "Borg", tc.udmBorg, Color.CadetBlue, chkMarker.Checked);
                AddChartSerie(chtBar, tc.IDs, "Bpm", tc.udmBpm, Color.Red, chkMarker.Checked);
                for (int i = 0; i < tc.csvTime.Length - 1; i++)
                {
                    if (tc.csvTimeStr[i] != null)
                    {
                        string time = (tc.csvTimeStr[i] != null) ? tc.csvTimeStr[i] : "0:0:0";
                        chtBar.Series["Speed"].Points.AddXY(time, tc.csvSpeed[i]);
                        chtBar.Series["Elevation"].Points.AddXY(time, tc.csvElevation[i]);
                        chtBar.Series["Borg"].Points.AddXY(time, tc.csvBorg[i]);
                        chtBar.Series["Bpm"].Points.AddXY(time, tc.csvBpm[i]);
                    }
                }
            }
            AddLegendMedie(chtBar, tc);
            AddLegendNote(chtBar, tc);
        }

        /// <summary>
        /// Adds a line series into the named area; the legend text shows the name and the unit.
        /// When showLabel is true, values are printed at each point and small diamond markers are
        /// drawn in the series colour. The tooltip uses the chart's #VALY and #VALX keywords, which
        /// show the point's Y value and X value.
        /// </summary>
        private void AddChartSerie(Chart cc, string nomeArea, string nomeSerie, string udm, Color colore, bool showLabel)
        {
            cc.Series.Add(nomeSerie);
            cc.Series[nomeSerie].ChartArea = nomeArea;
            cc.Series[nomeSerie].LegendText = nomeSerie + " " + udm;
            cc.Series[nomeSerie].Color = colore;
            cc.Series[nomeSerie].ChartType = SeriesChartType.Line;
            cc.Series[nomeSerie].XValueType = ChartValueType.Auto;
            cc.Series[nomeSerie].IsValueShownAsLabel = showLabel;
            if (showLabel)
            {
                cc.Series[nomeSerie].MarkerStyle = MarkerStyle.Diamond;
                cc.Series[nomeSerie].MarkerSize = 2;
                cc.Series[nomeSerie].MarkerColor = colore;
            } else
            {
                cc.Series[nomeSerie].MarkerStyle = MarkerStyle.None;
            }
            cc.Series[nomeSerie].LabelForeColor = colore;
            cc.Series[nomeSerie].Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
            cc.Series[nomeSerie].ToolTip = nomeSerie + ": #VALY " + udm + "\nTime: #VALX (hh:mm:ss)";
        }
        /// <summary>
        /// Column version of AddChartSerie, used for the Borg trend chart. It draws centred
        /// cylinder bars, and its markers are black at size 1 whatever the series colour is.
        /// </summary>
        private void AddChartSerieIsto(Chart cc, string nomeArea, string nomeSerie, string udm, Color colore, bool showLabel)
        {
            cc.Series.Add(nomeSerie);
            cc.Series[nomeSerie].ChartArea = nomeArea;
            cc.Series[nomeSerie].LegendText = nomeSerie + " " + udm;
            cc.Series[nomeSerie].Color = colore;
            cc.Series[nomeSerie].ChartType = SeriesChartType.Column;
            cc.Series[nomeSerie]["BarLabelStyle"] = "Center";
            cc.Series[nomeSerie]["DrawingStyle"] = "Cylinder";
            cc.Series[nomeSerie].XValueType = ChartValueType.Auto;
            cc.Series[nomeSerie].IsValueShownAsLabel = showLabel;
            if (showLabel)
                cc.Series[nomeSerie].MarkerStyle = MarkerStyle.Diamond;
            else
                cc.Series[nomeSerie].MarkerStyle = MarkerStyle.None;
            cc.Series[nomeSerie].MarkerSize = 1;
            cc.Series[nomeSerie].MarkerColor = Color.Black;
        }

        /// <summary>
        /// Creates the area if it is missing and gives it the fixed layout from ResetAreaSize.
        /// Fixed positions matter because CreateYAxis copies them to overlay extra areas exactly on
        /// this one.
        /// </summary>
        private void InitChartArea(string nomeChart, Chart cc)
        {
            if (null == cc.ChartAreas.FindByName(nomeChart))
                cc.ChartAreas.Add(nomeChart);
            cc.ChartAreas[nomeChart].BackColor = Color.Transparent;

            cc.ChartAreas[nomeChart].Position.Auto = false; //corregge il problema degli assi y
            cc.ChartAreas[nomeChart].InnerPlotPosition.Auto = false; //corregge il problema degli assi y

            ResetAreaSize(cc, nomeChart);

            cc.ChartAreas[nomeChart].Visible = true;
        }

        /// <summary>
        /// Variant for trend line charts: it adds upright, one-per-category X labels and the taller
        /// plot from ResetAreaSizeTrendLine, which leaves room for the rotated labels and the
        /// legend.
        /// </summary>
        private void InitChartAreaTrendLine(string nomeChart, Chart cc)
        {
            if (null == cc.ChartAreas.FindByName(nomeChart))
                cc.ChartAreas.Add(nomeChart);
            cc.ChartAreas[nomeChart].BackColor = Color.Transparent;

            cc.ChartAreas[nomeChart].Position.Auto = false; //corregge il problema degli assi y
            cc.ChartAreas[nomeChart].InnerPlotPosition.Auto = false; //corregge il problema degli assi y

            cc.ChartAreas[nomeChart].AxisX.LabelStyle.Enabled = true;
            cc.ChartAreas[nomeChart].AxisX.LabelStyle.Angle = 90;
            cc.ChartAreas[nomeChart].AxisX.Interval = 1;
            cc.ChartAreas[nomeChart].AxisX.LabelAutoFitMaxFontSize = 5;
            cc.ChartAreas[nomeChart].AxisX.LabelAutoFitMaxFontSize = 5;


            ResetAreaSizeTrendLine(cc, nomeChart);

            cc.ChartAreas[nomeChart].Visible = true;
        }


        /// <summary>
        /// ElementPosition values are percentages of the chart: the area nearly fills it, and the
        /// plot starts 6% in and 12% down and spans 92% by 62%.
        /// </summary>
        private void ResetAreaSizeTrendLine(Chart cc, string nomeArea)
        {
            cc.ChartAreas[nomeArea].Position = new ElementPosition(0, 0, 99, 95);
            cc.ChartAreas[nomeArea].InnerPlotPosition = new ElementPosition(6, 12, 92, 62);
        }

        /// <summary>
        /// The test-chart layout leaves the bottom part of the chart free: the plot ends at 12 + 48
        /// = 60% of the height, and the legends sit at 80% and below.
        /// </summary>
        private void ResetAreaSize(Chart cc, string nomeArea)
        {
            cc.ChartAreas[nomeArea].Position = new ElementPosition(0, 0, 100, 100);
            cc.ChartAreas[nomeArea].InnerPlotPosition = new ElementPosition(6, 12, 90, 48);
        }

        /// <summary>
        /// Builds the title from the patient name, the birth date, the test date, the machine and
        /// the translated test name. The patient ID is taken as the first four characters of
        /// nomePaz. If that lookup throws, the empty catch leaves empty parentheses in place of the
        /// birth date.
        /// </summary>
        private void AddChartTitle(TestChart tc, Chart cc)
        {
            cc.Titles.Clear();
            string TitoloChart = "Titolo" + tc.IDs;
            Title Tit = new Title(TitoloChart);
            Tit.Name = TitoloChart;
            cc.Titles.Add(Tit);
            string data = string.Empty;
            try
            {
                String pid = tc.nomePaz.Substring(0, 4);
                data = Engine.Anagrafica.GetPatientFromId(pid).Nascita.ToShortDateString();
            }
            catch { }
            // A test stored as "MANUALE" is translated under the key "MANUAL"; any other name is
            // used as the dictionary key as it stands.
            string test = (tc.nomeTest == "MANUALE") ? "MANUAL" : tc.nomeTest;
            cc.Titles[TitoloChart].Text = tc.nomePaz + " (" + data + ") - " + tc.dataTest + " - " + tc.tipoMacchina + " - " + Engine.Dictionary.Text(test);
            cc.Titles[TitoloChart].Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Underline);
            cc.Titles[TitoloChart].ForeColor = System.Drawing.Color.Black;
            cc.Titles[TitoloChart].Alignment = System.Drawing.ContentAlignment.BottomCenter;
            cc.Titles[TitoloChart].Position.Auto = false;
            cc.Titles[TitoloChart].Position = new ElementPosition(0, 0, 100, 6);
        }
        /// <summary>
        /// Trend overload, chosen when a TrendChart is passed as the argument, as
        /// AddControlChartTrendLineToForm does. The birth date comes from the chart's own Paz
        /// object, with no ID parsing.
        /// </summary>
        private void AddChartTitle(TrendChart tc, Chart cc)
        {
            cc.Titles.Clear();
            string TitoloChart = "Titolo" + tc.IDs;
            Title Tit = new Title(TitoloChart);
            Tit.Name = TitoloChart;
            cc.Titles.Add(Tit);

            string test = (tc.nomeTest == "MANUALE") ? "MANUAL" : tc.nomeTest;
            cc.Titles[TitoloChart].Text = tc.nomePaz + " (" + tc.Paz.Nascita.ToShortDateString() + ") - " + tc.dataTest + " - " + tc.tipoMacchina + " - " + Engine.Dictionary.Text(test);
            cc.Titles[TitoloChart].Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Underline);
            cc.Titles[TitoloChart].ForeColor = System.Drawing.Color.Black;
            cc.Titles[TitoloChart].Alignment = System.Drawing.ContentAlignment.BottomCenter;
            cc.Titles[TitoloChart].Position.Auto = false;
            cc.Titles[TitoloChart].Position = new ElementPosition(0, 0, 100, 6);
        }
        /// <summary>
        /// Gives the same title as the TrendChart overload of AddChartTitle; the column trend chart
        /// calls this one.
        /// </summary>
        private void AddChartTitleTrend(TrendChart tc, Chart cc)
        {
            cc.Titles.Clear();
            string TitoloChart = "Titolo" + tc.IDs;
            Title Tit = new Title(TitoloChart);
            Tit.Name = TitoloChart;
            cc.Titles.Add(Tit);
            string test = (tc.nomeTest == "MANUALE") ? "MANUAL" : tc.nomeTest;
            cc.Titles[TitoloChart].Text = tc.nomePaz + " (" + tc.Paz.Nascita.ToShortDateString() + ") - " + tc.dataTest + " - " + tc.tipoMacchina + " - " + Engine.Dictionary.Text(test);
            cc.Titles[TitoloChart].Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Underline);
            cc.Titles[TitoloChart].ForeColor = System.Drawing.Color.Black;
            cc.Titles[TitoloChart].Alignment = System.Drawing.ContentAlignment.BottomCenter;
            cc.Titles[TitoloChart].Position.Auto = false;
            cc.Titles[TitoloChart].Position = new ElementPosition(0, 0, 100, 6);
        }

        /// <summary>
        /// Styles the primary Y axis of the named area: green, starting from zero, with dashed grey
        /// grid lines. It is static because, unlike the X axis, it needs no translated title.
        /// </summary>
        private static void AddChartAxisY(string nomeChart, Chart cc)
        {
            cc.ChartAreas[nomeChart].AxisY.Name = nomeChart;
            cc.ChartAreas[nomeChart].AxisY.LineColor = Color.Green;
            cc.ChartAreas[nomeChart].AxisY.LineDashStyle = ChartDashStyle.Solid;
            cc.ChartAreas[nomeChart].AxisY.LineWidth = 2;
            cc.ChartAreas[nomeChart].AxisY.IntervalAutoMode = IntervalAutoMode.VariableCount;
            cc.ChartAreas[nomeChart].AxisY.IsMarginVisible = false;
            cc.ChartAreas[nomeChart].AxisY.IsStartedFromZero = true;
            cc.ChartAreas[nomeChart].AxisY.Enabled = AxisEnabled.True;
            cc.ChartAreas[nomeChart].AxisY.LabelStyle.Enabled = true;
            cc.ChartAreas[nomeChart].AxisY.MajorGrid.Enabled = true;
            cc.ChartAreas[nomeChart].AxisY.MajorGrid.LineWidth = 1;
            cc.ChartAreas[nomeChart].AxisY.MajorGrid.LineColor = Color.LightGray;
            cc.ChartAreas[nomeChart].AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            cc.ChartAreas[nomeChart].AxisY.MajorTickMark.Enabled = true;
            cc.ChartAreas[nomeChart].AxisY.MajorTickMark.LineWidth = 1;
            cc.ChartAreas[nomeChart].AxisY.MajorTickMark.LineColor = Color.Black;
        }

        /// <summary>
        /// Styles the X axis of the named area with a translated time title. The axis does not
        /// start from zero, so the time labels begin at the first sample.
        /// </summary>
        private void AddChartAxisX(string nomeChart, Chart cc)
        {
            cc.ChartAreas[nomeChart].AxisX.Name = "Tempo";
            cc.ChartAreas[nomeChart].AxisX.LineColor = Color.Black;
            cc.ChartAreas[nomeChart].AxisX.LineDashStyle = ChartDashStyle.Solid;
            cc.ChartAreas[nomeChart].AxisX.LineWidth = 2;
            cc.ChartAreas[nomeChart].AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
            cc.ChartAreas[nomeChart].AxisX.IsMarginVisible = false;
            cc.ChartAreas[nomeChart].AxisX.IsStartedFromZero = false;
            cc.ChartAreas[nomeChart].AxisX.Title = Engine.Dictionary.Text("Time (hh:mm:ss)");
            cc.ChartAreas[nomeChart].AxisX.TitleForeColor = System.Drawing.Color.Black;
            cc.ChartAreas[nomeChart].AxisX.Enabled = AxisEnabled.True;
            cc.ChartAreas[nomeChart].AxisX.LabelStyle.Enabled = true;
            cc.ChartAreas[nomeChart].AxisX.MajorGrid.Enabled = true;
            cc.ChartAreas[nomeChart].AxisX.MajorGrid.LineWidth = 1;
            cc.ChartAreas[nomeChart].AxisX.MajorGrid.LineColor = Color.LightGray;
            cc.ChartAreas[nomeChart].AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            cc.ChartAreas[nomeChart].AxisX.MajorTickMark.Enabled = true;
            cc.ChartAreas[nomeChart].AxisX.MajorTickMark.LineWidth = 1;
            cc.ChartAreas[nomeChart].AxisX.MajorTickMark.LineColor = Color.Black;
            cc.ChartAreas[nomeChart].AxisX.MajorTickMark.LineDashStyle = ChartDashStyle.Solid;
        }

        /// <summary>
        /// Replaces all legends with a table that lists each series' colour and name and its
        /// minimum, maximum and average. The values come from the chart keywords #MIN, #MAX and
        /// #AVG, which the chart computes per series. This version is used for trend line charts,
        /// with a smaller minimum font.
        /// </summary>
        private void AddLegendSeriesTrendLine(Chart cc)
        {
            cc.Legends.Clear();
            cc.Legends.Add("Riepilogo");
            cc.Legends["Riepilogo"].ItemColumnSeparator = LegendSeparatorStyle.Line;
            cc.Legends["Riepilogo"].Alignment = StringAlignment.Near;
            cc.Legends["Riepilogo"].IsTextAutoFit = true;
            cc.Legends["Riepilogo"].AutoFitMinFontSize = 5;
            cc.Legends["Riepilogo"].Position.Auto = false;
            cc.Legends["Riepilogo"].Position.X = 1;
            cc.Legends["Riepilogo"].Position.Y = 100;
            cc.Legends["Riepilogo"].Position.Width = 35;
            cc.Legends["Riepilogo"].Position.Height = 10;
            cc.Legends["Riepilogo"].TitleFont = new Font("Arial", 6, FontStyle.Bold);
            cc.Legends["Riepilogo"].BackColor = Color.White;
            cc.Legends["Riepilogo"].BorderColor = Color.LightGray;
            cc.Legends["Riepilogo"].BorderDashStyle = ChartDashStyle.Solid;
            cc.Legends["Riepilogo"].BorderWidth = 1;
            cc.Legends["Riepilogo"].LegendStyle = LegendStyle.Table;
            cc.Legends["Riepilogo"].TableStyle = LegendTableStyle.Tall;
            cc.Legends["Riepilogo"].MaximumAutoSize = 50;
            cc.Legends["Riepilogo"].HeaderSeparator = LegendSeparatorStyle.Line;
            cc.Legends["Riepilogo"].HeaderSeparatorColor = Color.Gray;

            // Column order in the table: colour symbol, legend text, then Min, Max and Avg.
            LegendCellColumn SymbolColumn = new LegendCellColumn();
            SymbolColumn.ColumnType = LegendCellColumnType.SeriesSymbol;
            SymbolColumn.HeaderText = Engine.Dictionary.Text("Color"); ;
            SymbolColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(SymbolColumn);

            LegendCellColumn legNameColumn = new LegendCellColumn();
            legNameColumn.ColumnType = LegendCellColumnType.Text;
            legNameColumn.HeaderText = Engine.Dictionary.Text("Name");
            legNameColumn.Text = "#LEGENDTEXT";
            legNameColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legNameColumn);

            LegendCellColumn legColumn = new LegendCellColumn();
            legColumn.Text = "#MIN{N1}";
            legColumn.HeaderText = Engine.Dictionary.Text("Min");
            legColumn.Name = "MinColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);

            legColumn = new LegendCellColumn();
            legColumn.Text = "#MAX{N1}";
            legColumn.HeaderText = Engine.Dictionary.Text("Max");
            legColumn.Name = "MaxColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);

            legColumn = new LegendCellColumn();
            legColumn.Text = "#AVG{N2}";
            legColumn.HeaderText = Engine.Dictionary.Text("Avg");
            legColumn.Name = "AvgColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);
        }

        /// <summary>
        /// Same summary table for test charts, placed bottom-left at 80% of the height, under the
        /// plot area set by ResetAreaSize.
        /// </summary>
        private void AddLegendSeries(Chart cc)
        {
            cc.Legends.Clear();
            cc.Legends.Add("Riepilogo");
            cc.Legends["Riepilogo"].ItemColumnSeparator = LegendSeparatorStyle.Line;
            cc.Legends["Riepilogo"].Alignment = StringAlignment.Near;
            cc.Legends["Riepilogo"].IsTextAutoFit = true;
            cc.Legends["Riepilogo"].AutoFitMinFontSize = 6;
            cc.Legends["Riepilogo"].Position.Auto = false;
            cc.Legends["Riepilogo"].Position.X = 1;
            cc.Legends["Riepilogo"].Position.Y = 80;
            cc.Legends["Riepilogo"].Position.Width = 25;
            cc.Legends["Riepilogo"].Position.Height = 25;
            cc.Legends["Riepilogo"].BackColor = Color.White;
            cc.Legends["Riepilogo"].BorderColor = Color.LightGray;
            cc.Legends["Riepilogo"].BorderDashStyle = ChartDashStyle.Solid;
            cc.Legends["Riepilogo"].BorderWidth = 1;
            cc.Legends["Riepilogo"].LegendStyle = LegendStyle.Table;
            cc.Legends["Riepilogo"].TableStyle = LegendTableStyle.Tall;
            cc.Legends["Riepilogo"].MaximumAutoSize = 50;
            cc.Legends["Riepilogo"].HeaderSeparator = LegendSeparatorStyle.Line;
            cc.Legends["Riepilogo"].HeaderSeparatorColor = Color.Gray;

            LegendCellColumn SymbolColumn = new LegendCellColumn();
            SymbolColumn.ColumnType = LegendCellColumnType.SeriesSymbol;
            SymbolColumn.HeaderText = Engine.Dictionary.Text("Color");
            SymbolColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(SymbolColumn);

            LegendCellColumn legNameColumn = new LegendCellColumn();
            legNameColumn.ColumnType = LegendCellColumnType.Text;
            legNameColumn.HeaderText = Engine.Dictionary.Text("Name");
            legNameColumn.Text = "#LEGENDTEXT";
            legNameColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legNameColumn);

            LegendCellColumn legColumn = new LegendCellColumn();
            legColumn.Text = "#MIN{N1}";
            legColumn.HeaderText = Engine.Dictionary.Text("Min");
            legColumn.Name = "MinColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);

            legColumn = new LegendCellColumn();
            legColumn.Text = "#MAX{N1}";
            legColumn.HeaderText = Engine.Dictionary.Text("Max");
            legColumn.Name = "MaxColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);

            legColumn = new LegendCellColumn();
            legColumn.Text = "#AVG{N2}";
            legColumn.HeaderText = Engine.Dictionary.Text("Avg");
            legColumn.Name = "AvgColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);
        }

        /// <summary>
        /// Same summary table for the column trend chart, placed slightly lower, at 85% of the
        /// height.
        /// </summary>
        private void AddLegendSeriesIsto(Chart cc)
        {
            cc.Legends.Clear();
            cc.Legends.Add("Riepilogo");
            cc.Legends["Riepilogo"].ItemColumnSeparator = LegendSeparatorStyle.Line;
            cc.Legends["Riepilogo"].Alignment = StringAlignment.Near;
            cc.Legends["Riepilogo"].IsTextAutoFit = true;
            cc.Legends["Riepilogo"].AutoFitMinFontSize = 5;
            cc.Legends["Riepilogo"].Position.Auto = false;
            cc.Legends["Riepilogo"].Position.X = 1;
            cc.Legends["Riepilogo"].Position.Y = 85;
            cc.Legends["Riepilogo"].Position.Width = 25;
            cc.Legends["Riepilogo"].Position.Height = 20;
            cc.Legends["Riepilogo"].BackColor = Color.White;
            cc.Legends["Riepilogo"].BorderColor = Color.LightGray;
            cc.Legends["Riepilogo"].BorderDashStyle = ChartDashStyle.Solid;
            cc.Legends["Riepilogo"].BorderWidth = 1;
            cc.Legends["Riepilogo"].LegendStyle = LegendStyle.Table;
            cc.Legends["Riepilogo"].TableStyle = LegendTableStyle.Tall;
            cc.Legends["Riepilogo"].MaximumAutoSize = 50;
            cc.Legends["Riepilogo"].HeaderSeparator = LegendSeparatorStyle.Line;
            cc.Legends["Riepilogo"].HeaderSeparatorColor = Color.Gray;

            LegendCellColumn SymbolColumn = new LegendCellColumn();
            SymbolColumn.ColumnType = LegendCellColumnType.SeriesSymbol;
            SymbolColumn.HeaderText = Engine.Dictionary.Text("Color"); ;
            SymbolColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(SymbolColumn);

            LegendCellColumn legNameColumn = new LegendCellColumn();
            legNameColumn.ColumnType = LegendCellColumnType.Text;
            legNameColumn.HeaderText = Engine.Dictionary.Text("Name");
            legNameColumn.Text = "#LEGENDTEXT";
            legNameColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legNameColumn);

            LegendCellColumn legColumn = new LegendCellColumn();
            legColumn.Text = "#MIN{N1}";
            legColumn.HeaderText = Engine.Dictionary.Text("Min");
            legColumn.Name = "MinColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);

            legColumn = new LegendCellColumn();
            legColumn.Text = "#MAX{N1}";
            legColumn.HeaderText = Engine.Dictionary.Text("Max");
            legColumn.Name = "MaxColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);

            legColumn = new LegendCellColumn();
            legColumn.Text = "#AVG{N2}";
            legColumn.HeaderText = Engine.Dictionary.Text("Avg");
            legColumn.Name = "AvgColumn";
            legColumn.HeaderBackColor = Color.Transparent;
            cc.Legends["Riepilogo"].CellColumns.Add(legColumn);
        }

        /// <summary>
        /// Adds a second legend beside the summary table, with four text rows worked out here from
        /// the test's arrays. A bike gets calories and distance plus two blank rows, so its box has
        /// the same four rows as the other layout. Other machines get calories, distance, VO2max
        /// and METs. Distance shows only the largest value, which is the covered distance if that
        /// array grows over time.
        /// </summary>
        private void AddLegendMedie(Chart cc, TestChart tc)
        {
            cc.Legends.Add("Riepilogo2");
            cc.Legends["Riepilogo2"].Alignment = StringAlignment.Near;
            cc.Legends["Riepilogo2"].Position.Auto = false;
            cc.Legends["Riepilogo2"].Position.X = 27;
            cc.Legends["Riepilogo2"].Position.Y = 80;
            cc.Legends["Riepilogo2"].Position.Width = 28;
            cc.Legends["Riepilogo2"].Position.Height = 25;
            cc.Legends["Riepilogo2"].IsEquallySpacedItems = true;
            cc.Legends["Riepilogo2"].IsTextAutoFit = true;
            cc.Legends["Riepilogo2"].AutoFitMinFontSize = 6;
            cc.Legends["Riepilogo2"].ItemColumnSpacing = 0;
            cc.Legends["Riepilogo2"].MaximumAutoSize = 50;
            cc.Legends["Riepilogo2"].TextWrapThreshold = 50;
            cc.Legends["Riepilogo2"].Title = Engine.Dictionary.Text("Data other summary"); //riepilogo dati Calorie/VO2Max
            cc.Legends["Riepilogo2"].BackColor = Color.White;
            cc.Legends["Riepilogo2"].BorderColor = Color.LightGray;
            cc.Legends["Riepilogo2"].BorderDashStyle = ChartDashStyle.Solid;
            cc.Legends["Riepilogo2"].BorderWidth = 1;
            cc.Legends["Riepilogo2"].LegendStyle = LegendStyle.Column;
            cc.Legends["Riepilogo2"].TableStyle = LegendTableStyle.Tall;
            LegendItem li = new LegendItem();
            if (tc.tipoMacchina == "BIKE")
            {
                li.Cells.Add(LegendCellType.Text, Engine.Dictionary.Text("Calories") + " " + tc.udmCalories + " - min: " + GetMin(tc.csvCalories) + "; max: " + GetMax(tc.csvCalories) + "; avg: " + GetAvg(tc.csvCalories), ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);

                li = new LegendItem();
                li.Cells.Add(LegendCellType.Text, Engine.Dictionary.Text("Distance") + " " + tc.udmDistance + ": " + GetMax(tc.csvDistance), ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);

                li = new LegendItem();
                li.Cells.Add(LegendCellType.Text, " ", ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);

                li = new LegendItem();
                li.Cells.Add(LegendCellType.Text, " ", ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);
            }
            else
            {
                li.Cells.Add(LegendCellType.Text, Engine.Dictionary.Text("Calories") + " " + tc.udmCalories + " - min: " + GetMin(tc.csvCalories) + "; max: " + GetMax(tc.csvCalories) + "; avg: " + GetAvg(tc.csvCalories), ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);

                li = new LegendItem();
                li.Cells.Add(LegendCellType.Text, Engine.Dictionary.Text("Distance") + " " + tc.udmDistance + ": " + GetMax(tc.csvDistance), ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);
                li = new LegendItem();
                li.Cells.Add(LegendCellType.Text, Engine.Dictionary.Text("VO2Max") + " " + tc.udmVO2max + " - min: " + GetMin(tc.csvVO2max) + "; max: " + GetMax(tc.csvVO2max) + "; avg: " + GetAvg(tc.csvVO2max), ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);

                li = new LegendItem();
                li.Cells.Add(LegendCellType.Text, Engine.Dictionary.Text("METs") + " " + tc.udmMets + " - min: " + GetMin(tc.csvMets) + "; max: " + GetMax(tc.csvMets) + "; avg: " + GetAvg(tc.csvMets), ContentAlignment.TopLeft);
                cc.Legends["Riepilogo2"].CustomItems.Add(li);
            }
        }

        /// <summary>
        /// Adds a third legend, at the right, with one row for each non-empty note of the test.
        /// </summary>
        private void AddLegendNote(Chart cc, TestChart tc)
        {
            cc.Legends.Add("Riepilogo3");
            cc.Legends["Riepilogo3"].Alignment = StringAlignment.Near;
            cc.Legends["Riepilogo3"].Position.Auto = false;
            cc.Legends["Riepilogo3"].Position.X = 57;
            cc.Legends["Riepilogo3"].Position.Y = 87;
            cc.Legends["Riepilogo3"].Position.Width = 44;
            cc.Legends["Riepilogo3"].Position.Height = 25;
            cc.Legends["Riepilogo3"].IsEquallySpacedItems = false;
            cc.Legends["Riepilogo3"].IsTextAutoFit = true;
            cc.Legends["Riepilogo3"].ItemColumnSpacing = 0;
            cc.Legends["Riepilogo3"].MaximumAutoSize = 50;
            cc.Legends["Riepilogo3"].TextWrapThreshold = 65;
            cc.Legends["Riepilogo2"].AutoFitMinFontSize = 5;
            cc.Legends["Riepilogo3"].Title = Engine.Dictionary.Text("NOTE");
            cc.Legends["Riepilogo3"].BackColor = Color.White;
            cc.Legends["Riepilogo3"].BorderColor = Color.LightGray;
            cc.Legends["Riepilogo3"].BorderDashStyle = ChartDashStyle.Solid;
            cc.Legends["Riepilogo3"].BorderWidth = 1;
            cc.Legends["Riepilogo3"].LegendStyle = LegendStyle.Column;
            cc.Legends["Riepilogo3"].TableStyle = LegendTableStyle.Tall;

            foreach (string s in tc.csvNote)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    LegendItem li = new LegendItem();
                    li.Cells.Add(LegendCellType.Text, s, ContentAlignment.TopLeft);
                    cc.Legends["Riepilogo3"].CustomItems.Add(li);
                }
            }
        }

        /// <summary>
        /// Plot the chart using an additional y-axis but keeping the same x axis.
        /// </summary>
        /// <param name="chart">he chart to 'crib' the x axis from</param>
        /// <param name="area">The chart area containing the original axes</param>
        /// <param name="series">The series to plot alongside that area and above it</param>
        /// <param name="axisOffset">Offset of the y axis from the left of the plot, into the existing plot</param>
        /// <param name="colore">The colour of the new y-axis</param>
        public void CreateYAxis(Chart chart, ChartArea area, Series series, float axisOffset, Color colore)
        {
            //create a chartarea to draw the new axis
            ChartArea axisArea = chart.ChartAreas.Add("ChartArea_" + series.Name);
            axisArea.BackColor = Color.Transparent;
            axisArea.BorderColor = Color.Transparent;
            axisArea.Position.FromRectangleF(area.Position.ToRectangleF());
            axisArea.InnerPlotPosition.FromRectangleF(area.InnerPlotPosition.ToRectangleF());

            // disable grid lines and tick marks
            axisArea.AxisX.MajorGrid.Enabled = false;
            axisArea.AxisX.MajorTickMark.Enabled = false;
            axisArea.AxisX.LabelStyle.Enabled = false;

            axisArea.AxisY.MajorGrid.Enabled = false;
            axisArea.AxisY.MajorTickMark.Enabled = false;
            axisArea.AxisY.LabelStyle.Enabled = false;
            axisArea.AxisY.IsStartedFromZero = area.AxisY.IsStartedFromZero;

            // Moving the series into its own area gives it an independent Y scale, while the axes
            // of that area stay hidden.
            series.ChartArea = axisArea.Name;

            // create a new chart area to draw the (invisible) series and axes
            ChartArea dataArea = chart.ChartAreas.Add("AxisY_" + series.ChartArea);
            dataArea.AxisY.LineColor = colore;
            dataArea.AxisY.LineWidth = 2;
            dataArea.BackColor = Color.Transparent;
            dataArea.BorderColor = Color.Transparent;
            dataArea.Position.Auto = false;
            dataArea.InnerPlotPosition.Auto = false;
            dataArea.Position.FromRectangleF(chart.ChartAreas[series.ChartArea].Position.ToRectangleF());
            dataArea.InnerPlotPosition.FromRectangleF(chart.ChartAreas[series.ChartArea].InnerPlotPosition.ToRectangleF());
            // The copy is transparent and hidden from the legend. It only gives dataArea the same
            // value range, so the coloured Y axis drawn there matches the scale of the real
            // series.
            Series copy = chart.Series.Add(series.Name + "_Copy");
            copy.ChartType = series.ChartType;
            foreach (DataPoint point in series.Points)
            {
                // The first Y value of each point is copied together with its XValue.
                copy.Points.AddXY(point.XValue, point.YValues[0]);
            }

            copy.IsVisibleInLegend = false;
            copy.Color = Color.Transparent;
            copy.BorderColor = Color.Transparent;

            copy.ChartArea = dataArea.Name;

            dataArea.AxisX.LineWidth = 0;
            dataArea.AxisX.MajorGrid.Enabled = false;
            dataArea.AxisX.MajorTickMark.Enabled = false;
            dataArea.AxisX.LabelStyle.Enabled = false;

            dataArea.AxisY.MajorGrid.Enabled = false;
            dataArea.AxisY.IsStartedFromZero = area.AxisY.IsStartedFromZero;

            // Example: a bike's main area starts at X = 8. Borg with offset 4 gets its axis at 4
            // and Bpm with offset 8 gets it at 0, so the axes stand side by side in the margin
            // freed by ChartMultipleAxis.
            dataArea.Position.X -= axisOffset; // shift the new area into  the 'black' area of the original plot
        }

        /// <summary>
        /// Turns the extra Y axes on or off for every charted test. Charts come from
        /// AggiornaGrafici with a single area, so calling this with multi true on a fresh chart
        /// adds one axis per secondary series. Calling it with false moves the series back into the
        /// main area and drops the "_Copy" series and all areas after the first. A chart whose
        /// lookup or series access throws is skipped by the empty catch. Trend charts are not in
        /// the list and are never touched.
        /// </summary>
        private void ChartMultipleAxis(bool multi, TestCharts tcs)
        {
            foreach (TestChart tc in tcs)
            {
                try
                {
                    // Looks the control up by the test's IDs among the form's direct children. A
                    // missing chart throws on [0] and ends up in the catch.
                    Chart c = (Chart)this.Controls.Find(tc.IDs, false)[0];
                    if (multi)
                    {

                        if (!string.IsNullOrEmpty(tc.tipoMacchina.ToUpper()))
                        {
                            if (tc.tipoMacchina.ToUpper() == "BIKE")
                            {
                                // Moves the main area 8% to the right and narrows the plot to make
                                // room for two extra axes at offsets 4 and 8.
                                c.ChartAreas[tc.IDs].Position = new ElementPosition(8, 0, 100, 100);
                                c.ChartAreas[tc.IDs].InnerPlotPosition = new ElementPosition(3, 12, 88, 50);
                                this.CreateYAxis(c, c.ChartAreas[tc.IDs], c.Series["Borg"], 4, Color.CadetBlue);
                                this.CreateYAxis(c, c.ChartAreas[tc.IDs], c.Series["Bpm"], 8, Color.Red);
                            }
                            else
                            {
                                // Non-bike charts have three secondary series, so the main area
                                // moves 12% to the right to hold axes at offsets 4, 8 and 12.
                                c.ChartAreas[tc.IDs].Position = new ElementPosition(12, 0, 100, 100);
                                c.ChartAreas[tc.IDs].InnerPlotPosition = new ElementPosition(3, 12, 84, 50);
                                this.CreateYAxis(c, c.ChartAreas[tc.IDs], c.Series["Borg"], 4, Color.CadetBlue);
                                this.CreateYAxis(c, c.ChartAreas[tc.IDs], c.Series["Bpm"], 8, Color.Red);
                                this.CreateYAxis(c, c.ChartAreas[tc.IDs], c.Series["Elevation"], 12, Color.Violet);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tc.tipoMacchina.ToUpper()))
                        {
                            if (tc.tipoMacchina.ToUpper() == "BIKE")
                            {
                                c.Series["Borg"].ChartArea = tc.IDs;
                                c.Series["Bpm"].ChartArea = tc.IDs;
                                // A bike chart owns three original series (Watt, Borg and Bpm);
                                // everything after them is a copy added by CreateYAxis.
                                while (c.Series.Count > 3)
                                    c.Series.RemoveAt(3);
                                while (c.ChartAreas.Count > 1)
                                    c.ChartAreas.RemoveAt(1);
                            }
                            else
                            {
                                c.Series["Borg"].ChartArea = tc.IDs;
                                c.Series["Bpm"].ChartArea = tc.IDs;
                                c.Series["Elevation"].ChartArea = tc.IDs;
                                // Other machines own four original series, so removal starts at
                                // index 4.
                                while (c.Series.Count > 4)
                                    c.Series.RemoveAt(4);
                                while (c.ChartAreas.Count > 1)
                                    c.ChartAreas.RemoveAt(1);
                            }
                        }
                        this.ResetAreaSize(c, tc.IDs);
                    }
                }
                catch
                {
                }
            }
        }

        private void chkUseMultipleYAxis_CheckedChanged(object sender, EventArgs e)
        {
            ChartMultipleAxis(chkUseMultipleYAxis.Checked, ListaGrafici);
        }

        /// <summary>
        /// Minimum of the values formatted with one decimal, for the summary legend.
        /// </summary>
        private string GetMin(double[] vs)
        {
            double min = double.MaxValue;
            foreach (double v in vs)
            {
                min = Math.Min(min, v);
            }
            return min.ToString("0.0");
        }

        /// <summary>
        /// Maximum of the values formatted with one decimal; it also serves as the distance figure
        /// in AddLegendMedie.
        /// </summary>
        public static string GetMax(double[] vs)
        {
            double max = double.MinValue;
            foreach (double v in vs)
            {
                max = Math.Max(max, v);
            }
            return max.ToString("0.0");
        }

        /// <summary>
        /// Arithmetic mean formatted with one decimal, for example {2, 3, 5} gives "3.3".
        /// </summary>
        private string GetAvg(double[] vs)
        {
            double avg = 0;
            foreach (double v in vs)
            {
                avg += v;
            }
            avg /= vs.Length;
            return avg.ToString("0.0");
        }
        /// <summary>
        /// Collects every Chart on the form into ccs, in control order, which is trend charts first
        /// and then the tests. It attaches a print document to the first chart only and opens its
        /// preview. The break makes that first document the only one; its PrintPage handler then
        /// paints all the collected charts across pages.
        /// </summary>
        private void btnAnteprima_Click(object sender, EventArgs e)
        {
            try
            {
                if (PrinterSettings.InstalledPrinters.Count > 0)
                {
                    int numTrend = 0;
                    if (null != GraficoTrend)
                    {
                        foreach (object ob in this.Controls)
                        {
                            Control c = (Control)ob;
                            if (c is Chart)
                            {
                                if (c.Name.StartsWith("TREND"))
                                    numTrend++;
                            }
                        }
                    }
                    // The array size is the number of tests plus the TREND charts counted above,
                    // which equals the number of Chart controls the form holds after a rebuild.
                    ccs = new Chart[ListaGrafici.Count + numTrend];
                    int k = 0;
                    foreach (object ob in this.Controls)
                    {
                        Control c = (Control)ob;
                        if (c is Chart)
                        {
                            ccs[k++] = (Chart)c;
                        }
                    }
                    // Printing starts from the first chart.
                    ng = 0;
                    foreach (Chart cc in ccs)
                    {
                        cc.Printing.PrintDocument = new PrintDocument();
                        cc.Printing.PrintDocument.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);
                        cc.Printing.PrintDocument.OriginAtMargins = false;
                        cc.Printing.PrintDocument.DefaultPageSettings.Landscape = false;
                        cc.Printing.PrintDocument.PrintPage += new PrintPageEventHandler(pd_PrintPage);
                        cc.Printing.PrintPreview();
                        break;
                    }
                }
                else
                {
                    MessageBox.Show(
                        Engine.Dictionary.Text("No Printer Found!"),
                        Engine.Dictionary.Text("Attention!!!"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prints the next ChartsInPage charts from ccs under a "page x/y" header, scaling each
        /// chart to fit. ng carries over between pages, and HasMorePages is set while charts
        /// remain. When a new run starts after ng has passed the end, as when printing from the
        /// preview window, ng goes back to 0.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            int ChartsInPage = 3;
            try
            {
                if (ng >= ccs.Length)
                {
                    ng = 0;
                }
                int numTrend = 0;
                if (null != GraficoTrend)
                {
                    foreach (Control c in this.Controls)
                    {
                        if (c is Chart)
                        {
                            if (c.Name.StartsWith("TREND"))
                                numTrend++;
                        }
                    }
                }

                Rectangle tmpClientRectangle2 = new Rectangle(ev.PageBounds.X + 20, ev.PageBounds.Y + 20, ev.PageBounds.Width - 20, ev.PageBounds.Height - 20);
                Font ft = new Font("Arial", 16, FontStyle.Bold);
                // The page count rounds up: with 7 charts, (7 + 3 - 1) / 3 = 3 pages, and page
                // numbers come from ng / 3 + 1.
                String s = Engine.Dictionary.Text("Stampa Test - pag.") + " " + (ng / ChartsInPage + 1).ToString() + "/" + ((ListaGrafici.Count + numTrend + ChartsInPage - 1) / ChartsInPage).ToString();
                SizeF sfHead = ev.Graphics.MeasureString(s, ft);
                tmpClientRectangle2.Height = (int)sfHead.Height;
                StringFormat sFormat = new StringFormat();
                sFormat.Alignment = StringAlignment.Center;
                ev.Graphics.DrawString(s, ft, Brushes.Black, tmpClientRectangle2, sFormat);
                // The size of the chart at ng is used for every chart on the page; all charts
                // share the width cWith and the same 600-pixel height.
                Rectangle tmpClientRectangle = new Rectangle(ev.PageBounds.X + 40, tmpClientRectangle2.Bottom + 10, ccs[ng].Size.Width, ccs[ng].Size.Height);
                float rapportoX = ((float)ev.PageBounds.Width - 40) / tmpClientRectangle.Width;
                // Each chart gets a third of the page height less 150 units. Example: a 1100-high
                // page and a 600-pixel chart give 950 / 3 / 600 ≈ 0.53, while an 850-wide page
                // gives 810 / 1250 ≈ 0.65. The smaller factor, 0.53, is used for both sides so the
                // proportions are kept.
                float rapportoY = ((float)ev.PageBounds.Height - 150) / ((float)ChartsInPage * 1.0f) / tmpClientRectangle.Height;
                tmpClientRectangle.Width = (int)(tmpClientRectangle.Width * Math.Min(rapportoX, rapportoY));
                tmpClientRectangle.Height = (int)(tmpClientRectangle.Height * Math.Min(rapportoX, rapportoY));

                int p = 0;
                while (ng < (ListaGrafici.Count + numTrend) && p < ChartsInPage)
                {
                    ccs[ng].Printing.PrintPaint(ev.Graphics, tmpClientRectangle);
                    // Moves down by one chart plus the gap; if the next chart would pass the page
                    // bottom, Y goes back to 20.
                    if ((tmpClientRectangle.Y + tmpClientRectangle.Height + cDistance) < ev.PageBounds.Height)
                        tmpClientRectangle.Y = tmpClientRectangle.Y + tmpClientRectangle.Height + cDistance;
                    else
                        tmpClientRectangle.Y = 20;
                    ng++;
                    p++;
                }
                if (ng < (ListaGrafici.Count + numTrend))
                {
                    ev.HasMorePages = true;
                }
                else
                {
                    ev.HasMorePages = false;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Replaces the charted tests with every file of the current patient and rebuilds once at
        /// the end. A selected test is required only as a sign that the list is loaded. Any trend
        /// chart is kept and redrawn above the tests.
        /// </summary>
        private void btnAddAll_Click(object sender, EventArgs e)
        {
            if (listaFileEsercizi != null)
            {
                if (cmbEsercizio.SelectedIndex >= 0 && cmbEsercizio.SelectedIndex < cmbEsercizio.Items.Count)
                {
                    ListaGrafici.Clear();
                    foreach (String s in listaFileEsercizi)
                    {
                        TestChart tch = new TestChart(Engine, PazCorrete);
                        ListaGrafici.Add(tch, s);
                    }
                    AggiornaGrafici(ListaGrafici);
                }
            }
            ChartMultipleAxis(chkUseMultipleYAxis.Checked, ListaGrafici);
        }

        /// <summary>
        /// Each filter radio saves its filter and reloads the patient list, which in turn selects
        /// the first matching patient.
        /// </summary>
        private void rdbTutti_CheckedChanged(object sender, EventArgs e)
        {
            PazientiDaMostrare = "all";
            UpdateListaPazienti(PazientiDaMostrare);
        }

        private void rdbAttivi_CheckedChanged(object sender, EventArgs e)
        {
            PazientiDaMostrare = "actives";
            UpdateListaPazienti(PazientiDaMostrare);
        }

        private void rdbDisattivi_CheckedChanged(object sender, EventArgs e)
        {
            PazientiDaMostrare = "inactives";
            UpdateListaPazienti(PazientiDaMostrare);
        }

        /// <summary>
        /// Opens the dialog for choosing tests for the trend and, if the user confirms a non-empty
        /// choice, builds a new TrendChart from those files. That trend replaces any earlier one
        /// and is drawn in the style chosen by IsLine at this moment.
        /// </summary>
        private void btnTrend_Click(object sender, EventArgs e)
        {
            if (listaFileEsercizi != null)
            {
                if (cmbEsercizio.SelectedIndex >= 0 && cmbEsercizio.SelectedIndex < cmbEsercizio.Items.Count)
                {
                    frmSceltaExPerTrend lf = new frmSceltaExPerTrend(PazCorrete, listaFileEsercizi, Engine);
                    if (lf.ShowDialog() == DialogResult.OK)
                    {
                        if (lf.ListaUscita.Length > 0)
                        {
                            GraficoTrend = new TrendChart(Engine, PazCorrete, lf.ListaUscita);
                            AggiornaGrafici(ListaGrafici);
                            ChartMultipleAxis(chkUseMultipleYAxis.Checked, ListaGrafici);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The printer name is read before the dialog opens so that SetDefaultPrinter runs only
        /// when the user actually picked a different printer. That changes the system default
        /// printer, which new PrintDocument objects such as the preview's use.
        /// </summary>
        private void btnSelectPrinter_Click(object sender, EventArgs e)
        {
            PrintDialog pDialog = new PrintDialog();

            string pname = pDialog.PrinterSettings.PrinterName;
            DialogResult dr = pDialog.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                if (pname != pDialog.PrinterSettings.PrinterName)
                    SetDefaultPrinter(pDialog.PrinterSettings.PrinterName);
            }
            pDialog.Dispose();
        }

        /// <summary>
        /// Only the flag is updated; the new style applies at the next rebuild, for example when a
        /// trend or test is added.
        /// </summary>
        private void chkIsLine_CheckedChanged(object sender, EventArgs e)
        {
            IsLine = chkIsLine.Checked;
        }

        /// <summary>
        /// Converts one chosen CSV export into the program's own CSV layout and saves it in the
        /// current patient's TestCSV folder. It then reloads the test list so the new file appears.
        /// The machine type is guessed from the first line, and the test name and date come from
        /// the frmInfoCsv dialog. Files of 22 lines or fewer are rejected with a message.
        /// PazCorrete must be set, because the target folder and the file name are built from it.
        /// </summary>
        private void ImportaCSV()
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.InitialDirectory = "c:\\";
            openFileDialog1.Filter = "csv files (*.csv)|*.csv";
            openFileDialog1.FilterIndex = 0;
            openFileDialog1.Multiselect = false;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Multiselect is off, so this array holds the single chosen file.
                string[] nomifile = openFileDialog1.FileNames;
                string PathTestCSV = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV");
                PathTestCSV = Path.Combine(PathTestCSV, PazCorrete.ID + "-" + PazCorrete.Cognome);
                if (!Directory.Exists(PathTestCSV))
                    Directory.CreateDirectory(PathTestCSV);
                foreach (string f in nomifile)
                {
                    string[] righe = FilesManagement.GetRigheFile(f);
                    if (righe != null && righe.Length > 22)
                    {
                        string macchina = "Treadmill";
                        // A first line that contains "watt" marks a bike export; anything else is
                        // treated as a treadmill.
                        if (righe[0].Contains("watt"))
                            macchina = "Bike";
                        frmInfoCsv fic = new frmInfoCsv();
                        fic.Engine = this.Engine;
                        fic.lblPaziente.Text = PazCorrete.ID + "-" + PazCorrete.Cognome;
                        fic.lblFile.Text = f;
                        fic.lblTipoMacchina.Text = macchina;
                        fic.dtpDataOraTest.Value = DateTime.Now;

                        if (fic.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The name ends with the 19-character timestamp plus ".csv", which is
                            // the 23-character tail that OrdinaPerData sorts on. '-' in the test
                            // name is replaced by '_' so that the name's dash-separated fields
                            // stay unambiguous.
                            String fileout = String.Format("{0}-{1}-{2}-{3}-{4}.csv",
                                   PazCorrete.ID,
                                   PazCorrete.Cognome,
                                   macchina,
                                   (string.IsNullOrEmpty(fic.txtNomeTest.Text)) ? "MANUALE" : fic.txtNomeTest.Text.Replace('-', '_'),
                                   fic.dtpDataOraTest.Value.ToString("yyyy-MM-dd-HH-mm-ss"));
                            StringBuilder sb = new StringBuilder();
                            string scrivere = "";
                            if (macchina == "Bike")
                            {
                                // Two header rows, one with column names and one with units,
                                // followed by one row per sample. Borg, Work and DeltaEx are
                                // written as 0 and Note is left empty.
                                scrivere = "Distance;Borg;Work;Time;DeltaEx;Watt;Note;Calories;Rpm;Bpm;\n" +
                                    "mt;Borg;Work;hh:mm:ss;DeltaEx;Watt;Note;kcal;Rpm;Bpm;\n";
                                sb.Append(scrivere);

                                // The loop starts at 1 to skip the source header, and only rows
                                // with exactly ten fields are converted. Decimal commas become
                                // points.
                                for (int i = 1; i < righe.Length; i++)
                                {
                                    string[] split = righe[i].Split(new Char[] { ';' });
                                    if (split.Length == 10)
                                    {
                                        // The first field is read as elapsed seconds and written
                                        // as a time span: 75 becomes 00:01:15.
                                        double newTimeSeconds = Double.Parse(split[0]);

                                        TimeSpan time = TimeSpan.FromSeconds(newTimeSeconds);

                                        // Source fields go to output columns as follows: 6 to
                                        // Distance, 2 to Watt, 4 to Calories, 3 to Rpm and 5 to
                                        // Bpm.
                                        scrivere = String.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}\n",
                                            split[6].Replace(',', '.'),
                                            0,
                                            0,
                                            time.ToString(),
                                            0,
                                            split[2].Replace(',', '.'),
                                            "",
                                            split[4].Replace(',', '.'),
                                            split[3].Replace(',', '.'),
                                            split[5].Replace(',', '.'));
                                        sb.Append(scrivere);
                                    }
                                }
                                FilesManagement.WriteContentAsFile(Path.Combine(PathTestCSV, fileout), sb.ToString());
                            }
                            else
                            {
                                // The treadmill layout has twelve columns. Work, DeltaEx and Borg
                                // are written as 0 and Note is left empty.
                                scrivere = "Distance;Speed;METs;Work;VO2Max;Time;DeltaEx;Calories;Elevation;Note;Borg;Bpm;\n" +
                                    "Km.mt;km/h;MET;Work;ml/min/kg;hh:mm:ss;DeltaEx;kcal;%;Note;Borg;Bpm;\n";
                                sb.Append(scrivere);

                                for (int i = 1; i < righe.Length; i++)
                                {
                                    string[] split = righe[i].Split(new Char[] { ';' });
                                    // Only rows with exactly nine fields are converted.
                                    if (split.Length == 9)
                                    {
                                        double newTimeSeconds = Double.Parse(split[0]);

                                        TimeSpan time = TimeSpan.FromSeconds(newTimeSeconds);

                                        // Source fields go to output columns as follows: 5 to
                                        // Distance, 1 to Speed, 6 to METs, 7 to VO2Max, 3 to
                                        // Calories, 2 to Elevation and 4 to Bpm.
                                        scrivere = String.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}\n",
                                            split[5].Replace(',', '.'),
                                            split[1].Replace(',', '.'),
                                            split[6].Replace(',', '.'),
                                            0,
                                            split[7].Replace(',', '.'),
                                            time.ToString(),
                                            0,
                                            split[3].Replace(',', '.'),
                                            split[2].Replace(',', '.'),
                                            "",
                                            0,
                                            split[4].Replace(',', '.')
                                            );
                                        sb.Append(scrivere);
                                    }
                                }
                                FilesManagement.WriteContentAsFile(Path.Combine(PathTestCSV, fileout), sb.ToString());
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(
                            Engine.Dictionary.Text("Test troppo corto per essere importato!"),
                            "ATTENZIONE!!!",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    }
                }
                // The list is re-read from the folder, so the imported file appears in date order.
                AggiornaListaEsercizi(PazCorrete);
            }
        }
        private void btnImportaCsv_Click(object sender, EventArgs e)
        {
            ImportaCSV();
        }


    }
}
