/*
 * Shows the patient register held by the engine in a list view. The user can filter it by active
 * state and by name prefixes, then add, edit or delete entries, or in selection mode pick one
 * patient for the caller. Engine and SelectionMode must be set before the form loads, because the
 * Load handler reads the engine's dictionary for every caption and enables buttons by mode. Every
 * change of status, filter or data goes through UpdateListaPazienti, which rebuilds all rows from
 * Engine.Anagrafica using PazientiDaMostrare and the two stored filter fields. The chosen patient
 * is returned through SelectedPaziente.
 */
using Norrozo;
namespace RunnerConnect {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class AnagraficaPazienti : Form {
        /// <summary>
        /// Supplies the patient register and the translated captions; Load reads it, so it must be
        /// assigned before the form is shown.
        /// </summary>
        private RunnerKernel engine;
        /// <summary>
        /// When true, Add, Edit and Delete are disabled at load, and double-click or OK returns a
        /// patient instead of editing it.
        /// </summary>
        private bool selectionMode;
        /// <summary>
        /// Stays unchanged, possibly null, unless a patient is picked in selection mode; callers
        /// read it after the dialog closes.
        /// </summary>
        private Paziente selectedPaziente;
        private IContainer components = null;
        /// <summary>
        /// Name and surname filters applied on every refresh. They change only when the Filtra
        /// button is pressed, so text typed in the boxes has no effect until then; empty strings
        /// match every patient.
        /// </summary>
        private string filtroNome = "";
        private string filtroCognome = "";

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and their layout. The Actives radio button starts checked to agree
        /// with the default status string. Each CheckedChanged handler is attached after the
        /// initial Checked value is set, so no refresh runs here, before Engine exists.
        /// </summary>
        private void InitializeComponent() {
            this.listViewPazienti = new System.Windows.Forms.ListView();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.chkUseDefaultTest = new System.Windows.Forms.CheckBox();
            this.rdbTutti = new System.Windows.Forms.RadioButton();
            this.rdbAttivi = new System.Windows.Forms.RadioButton();
            this.rdbDisattivi = new System.Windows.Forms.RadioButton();
            this.lblMostraPazienti = new System.Windows.Forms.Label();
            this.lblFiltraCognome = new System.Windows.Forms.Label();
            this.txtFiltraCognome = new System.Windows.Forms.TextBox();
            this.txtFiltraNome = new System.Windows.Forms.TextBox();
            this.lblFiltraNome = new System.Windows.Forms.Label();
            this.btnFiltra = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // listViewPazienti
            //
            this.listViewPazienti.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewPazienti.FullRowSelect = true;
            this.listViewPazienti.Location = new System.Drawing.Point(0, 0);
            this.listViewPazienti.Name = "listViewPazienti";
            this.listViewPazienti.Size = new System.Drawing.Size(768, 388);
            this.listViewPazienti.TabIndex = 0;
            this.listViewPazienti.UseCompatibleStateImageBehavior = false;
            this.listViewPazienti.View = System.Windows.Forms.View.Details;
            this.listViewPazienti.SelectedIndexChanged += new System.EventHandler(this.listViewPazienti_SelectedIndexChanged);
            this.listViewPazienti.DoubleClick += new System.EventHandler(this.listViewPazienti_DoubleClick);
            //
            // buttonAdd
            //
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.Location = new System.Drawing.Point(89, 461);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(75, 26);
            this.buttonAdd.TabIndex = 0;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            //
            // buttonOk
            //
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(407, 461);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 26);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            //
            // buttonCancel
            //
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(513, 461);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 26);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            //
            // buttonEdit
            //
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEdit.Location = new System.Drawing.Point(195, 461);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(75, 26);
            this.buttonEdit.TabIndex = 1;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            //
            // buttonRemove
            //
            this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRemove.Location = new System.Drawing.Point(301, 461);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(75, 26);
            this.buttonRemove.TabIndex = 1;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            //
            // chkUseDefaultTest
            //
            this.chkUseDefaultTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkUseDefaultTest.AutoSize = true;
            this.chkUseDefaultTest.Checked = true;
            this.chkUseDefaultTest.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseDefaultTest.Location = new System.Drawing.Point(482, 406);
            this.chkUseDefaultTest.Name = "chkUseDefaultTest";
            this.chkUseDefaultTest.Size = new System.Drawing.Size(106, 17);
            this.chkUseDefaultTest.TabIndex = 4;
            this.chkUseDefaultTest.Text = "Use Default Test";
            this.chkUseDefaultTest.UseVisualStyleBackColor = true;
            //
            // rdbTutti
            //
            this.rdbTutti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rdbTutti.AutoSize = true;
            this.rdbTutti.Location = new System.Drawing.Point(195, 406);
            this.rdbTutti.Name = "rdbTutti";
            this.rdbTutti.Size = new System.Drawing.Size(46, 17);
            this.rdbTutti.TabIndex = 5;
            this.rdbTutti.Text = "Tutti";
            this.rdbTutti.UseVisualStyleBackColor = true;
            this.rdbTutti.CheckedChanged += new System.EventHandler(this.rdbTutti_CheckedChanged);
            //
            // rdbAttivi
            //
            this.rdbAttivi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rdbAttivi.AutoSize = true;
            this.rdbAttivi.Checked = true;
            this.rdbAttivi.Location = new System.Drawing.Point(267, 406);
            this.rdbAttivi.Name = "rdbAttivi";
            this.rdbAttivi.Size = new System.Drawing.Size(48, 17);
            this.rdbAttivi.TabIndex = 6;
            this.rdbAttivi.TabStop = true;
            this.rdbAttivi.Text = "Attivi";
            this.rdbAttivi.UseVisualStyleBackColor = true;
            this.rdbAttivi.CheckedChanged += new System.EventHandler(this.rdbAttivi_CheckedChanged);
            //
            // rdbDisattivi
            //
            this.rdbDisattivi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rdbDisattivi.AutoSize = true;
            this.rdbDisattivi.Location = new System.Drawing.Point(352, 406);
            this.rdbDisattivi.Name = "rdbDisattivi";
            this.rdbDisattivi.Size = new System.Drawing.Size(71, 17);
            this.rdbDisattivi.TabIndex = 7;
            this.rdbDisattivi.Text = "Non Attivi";
            this.rdbDisattivi.UseVisualStyleBackColor = true;
            this.rdbDisattivi.CheckedChanged += new System.EventHandler(this.rdbDisattivi_CheckedChanged);
            //
            // lblMostraPazienti
            //
            this.lblMostraPazienti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMostraPazienti.AutoSize = true;
            this.lblMostraPazienti.Location = new System.Drawing.Point(95, 408);
            this.lblMostraPazienti.Name = "lblMostraPazienti";
            this.lblMostraPazienti.Size = new System.Drawing.Size(82, 13);
            this.lblMostraPazienti.TabIndex = 8;
            this.lblMostraPazienti.Text = "Mostra Pazienti:";
            this.lblMostraPazienti.Click += new System.EventHandler(this.lblMostraPazienti_Click);
            //
            // lblFiltraCognome
            //
            this.lblFiltraCognome.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblFiltraCognome.AutoSize = true;
            this.lblFiltraCognome.Location = new System.Drawing.Point(95, 436);
            this.lblFiltraCognome.Name = "lblFiltraCognome";
            this.lblFiltraCognome.Size = new System.Drawing.Size(80, 13);
            this.lblFiltraCognome.TabIndex = 9;
            this.lblFiltraCognome.Text = "Filtra Cognome:";
            //
            // txtFiltraCognome
            //
            this.txtFiltraCognome.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtFiltraCognome.Location = new System.Drawing.Point(178, 432);
            this.txtFiltraCognome.Name = "txtFiltraCognome";
            this.txtFiltraCognome.Size = new System.Drawing.Size(120, 20);
            this.txtFiltraCognome.TabIndex = 10;
            //
            // txtFiltraNome
            //
            this.txtFiltraNome.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtFiltraNome.Location = new System.Drawing.Point(390, 432);
            this.txtFiltraNome.Name = "txtFiltraNome";
            this.txtFiltraNome.Size = new System.Drawing.Size(116, 20);
            this.txtFiltraNome.TabIndex = 12;
            //
            // lblFiltraNome
            //
            this.lblFiltraNome.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblFiltraNome.AutoSize = true;
            this.lblFiltraNome.Location = new System.Drawing.Point(324, 436);
            this.lblFiltraNome.Name = "lblFiltraNome";
            this.lblFiltraNome.Size = new System.Drawing.Size(63, 13);
            this.lblFiltraNome.TabIndex = 11;
            this.lblFiltraNome.Text = "Filtra Nome:";
            //
            // btnFiltra
            //
            this.btnFiltra.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnFiltra.Location = new System.Drawing.Point(514, 428);
            this.btnFiltra.Name = "btnFiltra";
            this.btnFiltra.Size = new System.Drawing.Size(74, 26);
            this.btnFiltra.TabIndex = 13;
            this.btnFiltra.Text = "Filtra";
            this.btnFiltra.UseMnemonic = false;
            this.btnFiltra.UseVisualStyleBackColor = true;
            this.btnFiltra.Click += new System.EventHandler(this.btnFiltra_Click);
            //
            // AnagraficaPazienti
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(768, 499);
            this.Controls.Add(this.btnFiltra);
            this.Controls.Add(this.txtFiltraNome);
            this.Controls.Add(this.lblFiltraNome);
            this.Controls.Add(this.txtFiltraCognome);
            this.Controls.Add(this.lblFiltraCognome);
            this.Controls.Add(this.lblMostraPazienti);
            this.Controls.Add(this.rdbDisattivi);
            this.Controls.Add(this.rdbAttivi);
            this.Controls.Add(this.rdbTutti);
            this.Controls.Add(this.chkUseDefaultTest);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.listViewPazienti);
            this.Name = "AnagraficaPazienti";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AnagraficaPazienti";
            this.Load += new System.EventHandler(this.AnagraficaPazienti_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ListView listViewPazienti;
        private Button buttonAdd;
        private Button buttonOk;
        private Button buttonCancel;
        private Button buttonEdit;
        private Button buttonRemove;
        private CheckBox chkUseDefaultTest;
        private RadioButton rdbTutti;
        private RadioButton rdbAttivi;
        private RadioButton rdbDisattivi;
        private Label lblMostraPazienti;
        private Label lblFiltraCognome;
        private TextBox txtFiltraCognome;
        private TextBox txtFiltraNome;
        private Label lblFiltraNome;
        private Button btnFiltra;

        /// <summary>
        /// Status selector shared by the radio buttons and the list builder: "all", "actives" or
        /// "inactives". Any other text is treated as inactive by both UpdateCampiMostraPazienti and
        /// UpdateListaPazienti.
        /// </summary>
        public string PazientiDaMostrare = "actives";

        public RunnerKernel Engine {
            get { return engine; }
            set { engine = value; }
        }

        public bool SelectionMode {
            get { return selectionMode; }
            set { selectionMode = value; }
        }

        public Paziente SelectedPaziente {
            get { return selectedPaziente; }
            set { selectedPaziente = value; }
        }


        /// <summary>
        /// The status passed in decides both which radio button is checked and which patients are
        /// listed when the form loads.
        /// </summary>
        public AnagraficaPazienti(string _PazDaMostrare) {
            this.InitializeComponent();
            this.PazientiDaMostrare = _PazDaMostrare;
        }

        /// <summary>
        /// Assigning the sorter makes the list view re-sort its rows at once, using a comparer
        /// built for the clicked column index.
        /// </summary>
        void ColumnClick(object o, ColumnClickEventArgs e)
        {
            listViewPazienti.ListViewItemSorter = new ListViewItemComparer(e.Column);
        }

        private void AnagraficaPazienti_Load(object sender, EventArgs e) {
            listViewPazienti.Items.Clear();
            listViewPazienti.Sorting = SortOrder.None;

            listViewPazienti.ColumnClick += new ColumnClickEventHandler(ColumnClick);
            // The headers are added only if the list hasn't got them yet, so the header set isn't
            // duplicated. Their order must match the sub-item order in UpdateListaPazienti: the
            // item text is the ID and twelve sub-items follow, giving thirteen columns.
            if (listViewPazienti.Columns.Count < 2) {
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("ID"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Surname"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Name"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Gender"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Age"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("City"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Address"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Notes"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Use FC Max Real"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Default Machine"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Use Default Test"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Machine Name"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(this.Engine.Dictionary.Text("Active"), -1, HorizontalAlignment.Left);
            }

            this.Text = this.Engine.Dictionary.Text("Database");
            this.buttonAdd.Text = this.Engine.Dictionary.Text("Add");
            this.buttonEdit.Text = this.Engine.Dictionary.Text("Edit");
            this.buttonRemove.Text = this.Engine.Dictionary.Text("Delete");
            this.buttonOk.Text = this.Engine.Dictionary.Text("OK");
            this.buttonCancel.Text = this.Engine.Dictionary.Text("Cancel");
            this.chkUseDefaultTest.Text = this.Engine.Dictionary.Text("Use Default Test");
            this.lblMostraPazienti.Text = this.Engine.Dictionary.Text("Show Patients");
            this.rdbTutti.Text = this.Engine.Dictionary.Text("All");
            this.rdbAttivi.Text = this.Engine.Dictionary.Text("Actives");
            this.rdbDisattivi.Text = this.Engine.Dictionary.Text("Inactives");

            // Setting the radio buttons may raise their CheckedChanged handlers, which refresh the
            // list themselves. The explicit refresh below fills the list even when no radio state
            // changes, as with the default "actives".
            this.UpdateCampiMostraPazienti(this.PazientiDaMostrare);
            this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
            
            // In selection mode only the Use Default Test checkbox is enabled; otherwise it is
            // disabled, and buttonOk_Click reads it only in selection mode.
            if (this.SelectionMode) {
                buttonAdd.Enabled = false;
                buttonRemove.Enabled = false;
                buttonEdit.Enabled = false;
                this.chkUseDefaultTest.Enabled = true;
            }
            else
                this.chkUseDefaultTest.Enabled = false;
        }

        private void UpdateCampiMostraPazienti(String _PazToShow)
        {
            if (_PazToShow == "all") {
                this.rdbAttivi.Checked = false;
                this.rdbDisattivi.Checked = false;
                this.rdbTutti.Checked = true;
            }
            else if (_PazToShow == "actives") {
                this.rdbAttivi.Checked = true;
                this.rdbDisattivi.Checked = false;
                this.rdbTutti.Checked = false;
            }
            else {
                this.rdbAttivi.Checked = false;
                this.rdbDisattivi.Checked = true;
                this.rdbTutti.Checked = false;
            }
        }
        /// <summary>
        /// Rebuilds every row from scratch. A patient is shown when the status is "all" or its
        /// StatoPaziente equals true for "actives" and false otherwise, and when its name and
        /// surname both start with the filters after upper-casing. For example, surname filter "ro"
        /// with status "inactives" shows an inactive "Rossi", since "ROSSI" starts with "RO", but
        /// hides an active one.
        /// </summary>
        private void UpdateListaPazienti(string stato, string _fc, string _fn) {
            bool statmostra = false;
            if (stato == "actives") statmostra = true;
            listViewPazienti.Items.Clear();
            foreach (Paziente tp in this.Engine.Anagrafica) {

                if ((stato=="all") || (statmostra == tp.StatoPaziente))
                {
                    if (tp.Nome.ToUpper().StartsWith(_fn.ToUpper()) && tp.Cognome.ToUpper().StartsWith(_fc.ToUpper()))
                    {
                        // The item text holds the ID. Edit, delete and selection later look the
                        // patient up again by this text, so it must stay in the first column.
                        ListViewItem e = new ListViewItem(tp.ID);
                        e.ImageIndex = 0;
                        e.SubItems.Add(tp.Cognome);
                        e.SubItems.Add(tp.Nome);
                        e.SubItems.Add(tp.Sesso);
                        e.SubItems.Add(tp.Eta.ToString());
                        e.SubItems.Add(tp.Citta);
                        e.SubItems.Add(tp.Indirizzo);
                        e.SubItems.Add(tp.Note);
                        e.SubItems.Add(tp.UseFCReal.ToString());
                        e.SubItems.Add(tp.DefaultMachine);
                        e.SubItems.Add(tp.DefaultTest);

                        e.SubItems.Add(tp.NomeMacchinaAssegnata.Trim());
                        e.SubItems.Add(tp.StatoPaziente.ToString());
                        listViewPazienti.Items.Add(e);
                    }
                }
            }
            // Widths are fitted to the header captions, not to cell contents.
            listViewPazienti.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }
        /// <summary>
        /// The new record gets default height and weight units and the register's next ID before
        /// the dialog opens. It joins the register only if the dialog returns OK, and the list is
        /// refreshed in either case.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e) {
            AnagraficaPaziente p = new AnagraficaPaziente();
            p.EditingPaziente = new Paziente();
            p.Engine = this.Engine;
            p.EditingPaziente.AltezzaUnit = p.EditingPaziente.DefaultAltezzaUnit();
            p.EditingPaziente.PesoUnit = p.EditingPaziente.DefaultPesoUnit();
            p.EditingPaziente.ID = this.Engine.Anagrafica.NextID;
            if (p.ShowDialog() == DialogResult.OK) {
                this.Engine.Anagrafica.Add(p.EditingPaziente);
            }
            this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
        }
        private void buttonEdit_Click(object sender, EventArgs e) {
            this.EditSelectedItem();
        }
        /// <summary>
        /// Outside selection mode a double-click edits the row. In selection mode it returns the
        /// first selected patient and closes with OK; unlike buttonOk_Click, this path doesn't copy
        /// the checkbox into UseDefaultTest.
        /// </summary>
        private void listViewPazienti_DoubleClick(object sender, EventArgs e) {
            if (!this.SelectionMode) {
                this.EditSelectedItem();
            }
            else if (listViewPazienti.SelectedIndices.Count > 0) {
                this.SelectedPaziente = this.Engine.Anagrafica.GetPatientFromId(listViewPazienti.SelectedItems[0].Text);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        /// <summary>
        /// Edits the register's own patient object returned by GetPatientFromId. The dialog result
        /// isn't checked, and the list is rebuilt afterwards so any change shows up.
        /// </summary>
        private void EditSelectedItem() {
            if (listViewPazienti.SelectedIndices.Count > 0) {
                AnagraficaPaziente o = new AnagraficaPaziente();
                o.EditingPaziente = this.Engine.Anagrafica.GetPatientFromId(listViewPazienti.SelectedItems[0].Text);
                o.Engine = this.Engine;
                o.ShowDialog();
                this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
            }
        }
        /// <summary>
        /// Removal is keyed on the ID in the first column of the first selected row. It happens
        /// only after the user answers Yes to a prompt showing that ID.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e) {
            if (listViewPazienti.SelectedIndices.Count > 0) {
                string id = listViewPazienti.SelectedItems[0].Text;
                if (MessageBox.Show(this.Engine.Dictionary.Text("Are you sure you want to remove record ?") + 
                    "\n " + id, this.Engine.Dictionary.Text("Confirm removal"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.Engine.Anagrafica.RemovePatientFromId(id);
                    this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
                }
            }
        }
        /// <summary>
        /// The button's DialogResult is OK, so the form closes with OK after this runs.
        /// SelectedPaziente is set only in selection mode with a row selected, and the checkbox
        /// value is then written onto that patient object.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e) {
            if (this.SelectionMode && (listViewPazienti.SelectedIndices.Count > 0)) {
                this.SelectedPaziente = this.Engine.Anagrafica.GetPatientFromId(listViewPazienti.SelectedItems[0].Text);
                this.SelectedPaziente.UseDefaultTest = this.chkUseDefaultTest.Checked;
            }            
        }

        /// <summary>
        /// Each status radio handler stores its own status string and rebuilds the list with the
        /// current name and surname filters.
        /// </summary>
        private void rdbTutti_CheckedChanged(object sender, EventArgs e)
        {
            this.PazientiDaMostrare = "all";
            this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
        }

        private void rdbAttivi_CheckedChanged(object sender, EventArgs e)
        {
            this.PazientiDaMostrare = "actives";
            this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
        }

        private void rdbDisattivi_CheckedChanged(object sender, EventArgs e)
        {
            this.PazientiDaMostrare = "inactives";
            this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
        }

        private void lblMostraPazienti_Click(object sender, EventArgs e)
        {

        }

        private void listViewPazienti_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Copies both text boxes into the stored filters, so later refreshes from the radio
        /// buttons, Add, Edit or Delete keep applying them.
        /// </summary>
        private void btnFiltra_Click(object sender, EventArgs e)
        {
            this.filtroCognome = txtFiltraCognome.Text;
            this.filtroNome = txtFiltraNome.Text;
            this.UpdateListaPazienti(this.PazientiDaMostrare, this.filtroCognome, this.filtroNome);
        }
    }
}
