/*
 * Shows and edits the notes of one patient, held for all patients in Engine.NotePazienti. Load
 * reloads that list from peopleNotes-db.txt beside the executable. Add, edit and delete change
 * only the in-memory list, and OK writes the whole list back to that file. A note has no key of
 * its own. Edit and delete find it by matching the patient ID and the date parsed from the first
 * two list columns. Clicking the patient label picks a different patient, and with no patient
 * chosen the note buttons are disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Norrozo;

namespace RunnerConnect
{
    public class NotePaziente : Form
    {
        private Button buttonOK;
        private Button buttonCancel;
        private Label labelPaziente;
        private Button btnAddNota;
        private Button btnDelNota;
        private Label lblPaziente;
        private ListView listViewNote;
        private Button btnEditNota;
        private System.ComponentModel.IContainer components = null;

        #region Property Methods
        private RunnerKernel Engine_;
        public RunnerKernel Engine { get { return Engine_; } set { Engine_ = value; } }

        /// <summary>
        /// Null means no patient is chosen. It can be set by the caller before showing the form, or
        /// later by clicking the patient label.
        /// </summary>
        private Paziente PazienteAttivoValue;
        public Paziente PazienteAttivo { get { return PazienteAttivoValue; } set { PazienteAttivoValue = value; } }

        /// <summary>
        /// TimeStampNota and TimeSecEsercizio are passed only to the add-note editor, as starting
        /// values for a new note.
        /// </summary>
        private DateTime TimeStampNotaValue;
        public DateTime TimeStampNota { get { return TimeStampNotaValue; } set { TimeStampNotaValue = value; } }

        private string TimeSecEsercizioVal;
        public string TimeSecEsercizio { get { return TimeSecEsercizioVal; } set { TimeSecEsercizioVal = value; } }
        #endregion

        public NotePaziente()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Saves the notes of every patient, not just the shown one. The button's DialogResult.OK
        /// then closes the form. Cancel skips this save, but Engine.NotePazienti keeps the unsaved
        /// changes in memory.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            string fullPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string filename = Path.Combine(fullPath, "peopleNotes-db.txt");

            PatientNotesOnCSV db = new PatientNotesOnCSV();
            db.SaveToFile(Engine.NotePazienti, filename);
        }

        /// <summary>
        /// Opens the patient register in selection mode. Only on OK are the chosen patient, list
        /// and buttons replaced; otherwise nothing changes.
        /// </summary>
        private void lblPaziente_Click(object sender, EventArgs e)
        {
            AnagraficaPazienti Ana = new AnagraficaPazienti("actives");
            Ana.Engine = Engine;
            string fullPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string filename = Path.Combine(fullPath, "people-db.txt");
            PazientiOnCSV db = new PazientiOnCSV();
            Ana.SelectionMode = true;
            if (Ana.ShowDialog() == DialogResult.OK)
            {
                this.PazienteAttivo = Ana.SelectedPaziente;
                UpdateListaNote();
                AggiornaBottoni();
            }
        }

        /// <summary>
        /// Replaces Engine.NotePazienti with the file's contents on every load, which drops any
        /// unsaved in-memory changes.
        /// </summary>
        private void NotePaziente_Load(object sender, EventArgs e)
        {
            // carico le note
            string fullPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string filename = Path.Combine(fullPath, "peopleNotes-db.txt");
            // creo un oggetto per la gestione del db note CSV
            PatientNotesOnCSV db = new PatientNotesOnCSV();
            // carico le note nel campo del motore
            Engine.NotePazienti = db.LoadFromFile(filename);

            listViewNote.Items.Clear();
            // Adds the five columns only when they are missing, so a second set is never added.
            if (listViewNote.Columns.Count < 2)
            {
                listViewNote.Columns.Add(Engine.Dictionary.Text("ID"), -1, HorizontalAlignment.Left);
                listViewNote.Columns.Add(Engine.Dictionary.Text("Note Date"), -1, HorizontalAlignment.Left);
                listViewNote.Columns.Add(Engine.Dictionary.Text("Practice"), -1, HorizontalAlignment.Left);
                listViewNote.Columns.Add(Engine.Dictionary.Text("PracticeTime"), -1, HorizontalAlignment.Left);
                listViewNote.Columns.Add(Engine.Dictionary.Text("Note"), -1, HorizontalAlignment.Left);
            }
            this.Text = Engine.Dictionary.Text("Patient Notes");
            btnAddNota.Text = Engine.Dictionary.Text("Add Note");
            btnEditNota.Text = Engine.Dictionary.Text("Edit Note");
            btnDelNota.Text = Engine.Dictionary.Text("Delete Note");
            buttonOK.Text = Engine.Dictionary.Text("OK");
            buttonCancel.Text = Engine.Dictionary.Text("Cancel");

            listViewNote.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            // With no patient chosen, the list stays empty and the buttons are disabled.
            if (PazienteAttivo != null)
            {
                UpdateListaNote();
            }
            AggiornaBottoni();
        }

        /// <summary>
        /// Keeps the note buttons in step with PazienteAttivo. The label reads "Nome Cognome nato
        /// il date".
        /// </summary>
        void AggiornaBottoni()
        {
            // se non ho selezionato alcun paziente disabilito i bottoni
            if (PazienteAttivo == null)
            {
                btnAddNota.Enabled = false;
                btnDelNota.Enabled = false;
                btnEditNota.Enabled = false;
                lblPaziente.Text = "";
            }
            else
            {
                btnAddNota.Enabled = true;
                btnDelNota.Enabled = true;
                btnEditNota.Enabled = true;
                lblPaziente.Text = string.Format("{0} {1} nato il {2}", PazienteAttivo.Nome, PazienteAttivo.Cognome, PazienteAttivo.Nascita.ToShortDateString());
            }
        }

        /// <summary>
        /// Requires PazienteAttivo to be non-null, because each note's IdPaziente is compared with
        /// its ID. Column 0 holds the patient ID and column 1 DataOraNota.ToString(); these two
        /// texts are later parsed back to find the note.
        /// </summary>
        void UpdateListaNote()
        {
            listViewNote.Items.Clear();
            ListViewItem item;
            foreach (PatientNote nota in Engine.NotePazienti)
            {
                if (nota.IdPaziente == PazienteAttivo.ID)
                {
                    item = new ListViewItem(nota.IdPaziente);
                    item.ImageIndex = 0;
                    item.SubItems.Add(nota.DataOraNota.ToString());
                    item.SubItems.Add(nota.Practice);
                    item.SubItems.Add(nota.PracticeTime);
                    item.SubItems.Add(nota.TestoNota);
                    listViewNote.Items.Add(item);
                }
            }
            listViewNote.Sorting = System.Windows.Forms.SortOrder.Descending;
            listViewNote.Sort();
            listViewNote.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        private void btnEditNota_Click(object sender, EventArgs e)
        {
            EditSelectedItem();
        }

        /// <summary>
        /// Does nothing without a selection. The editor is shown whatever the dialog result is, and
        /// the list is refreshed afterwards.
        /// </summary>
        void EditSelectedItem()
        {
            // verifico di avere un elemento selezionato nella lista
            if (listViewNote.SelectedIndices.Count > 0)
            {
                NotaPaziente notaPaz = new NotaPaziente();

                // imposto i dati sulla maschera selezionando dal db la nota selezionata
                ListViewItem item = listViewNote.SelectedItems[0];
                string IdPaziente = item.SubItems[0].Text;
                string DataNota = item.SubItems[1].Text;
                // If the text does not parse, d stays DateTime.MinValue. Then no note matches, and
                // notaPaz.Nota is left unset.
                DateTime d=new DateTime();
                try{
                    d = Convert.ToDateTime(DataNota);
                }
                catch{ }
                for (int i = 0; i < Engine.NotePazienti.Count; i++)
                {
                    // Takes only the first note with the same patient ID and date.
                    if (IdPaziente == Engine.NotePazienti[i].IdPaziente && d == Engine.NotePazienti[i].DataOraNota)
                    {
                        notaPaz.Nota = Engine.NotePazienti[i];
                        break;
                    }
                }
                notaPaz.PazienteAttivo = this.PazienteAttivo;
                notaPaz.Engine = this.Engine;
                notaPaz.EditMode = true;
                notaPaz.ShowDialog();
                UpdateListaNote();
            }
        }

        /// <summary>
        /// This dialog stays open after the editor returns, and lists the added note; its OK then
        /// saves the notes.
        /// </summary>
        private void btnAddNota_Click(object sender, EventArgs e)
        {
            NotaPaziente notaPaz = new NotaPaziente();
            notaPaz.PazienteAttivo = this.PazienteAttivo;
            notaPaz.Engine = this.Engine;
            notaPaz.TimeSecEsercizio = this.TimeSecEsercizio;
            notaPaz.TimeStampNota = this.TimeStampNota;
            notaPaz.EditMode = false;
            DialogResult result = notaPaz.ShowDialog();
            if (result == DialogResult.OK)
            {
                UpdateListaNote();
            }
        }

        private void listViewNote_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            EditSelectedItem();
        }

        /// <summary>
        /// Removes only the first matching note, and only from memory; it stays in the file until
        /// OK saves.
        /// </summary>
        private void btnDelNota_Click(object sender, EventArgs e)
        {
            // verifico di avere un elemento selezionato nella lista
            if (listViewNote.SelectedIndices.Count > 0)
            {
                // individuo nel db la nota selezionata
                ListViewItem item = listViewNote.SelectedItems[0];
                string IdPaziente = item.SubItems[0].Text;
                string DataNota = item.SubItems[1].Text;
                DateTime d = new DateTime();
                try
                {
                    d = Convert.ToDateTime(DataNota);
                }
                catch { }
                for (int i = 0; i < Engine.NotePazienti.Count; i++)
                {
                    if (IdPaziente == Engine.NotePazienti[i].IdPaziente && d == Engine.NotePazienti[i].DataOraNota)
                    {
                        Engine.NotePazienti.RemoveAt(i);
                        break;
                    }
                }
                UpdateListaNote();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// OK is also the AcceptButton, so pressing Enter saves and closes; Cancel is the
        /// CancelButton, so Escape closes without saving.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelPaziente = new System.Windows.Forms.Label();
            this.btnAddNota = new System.Windows.Forms.Button();
            this.btnDelNota = new System.Windows.Forms.Button();
            this.lblPaziente = new System.Windows.Forms.Label();
            this.listViewNote = new System.Windows.Forms.ListView();
            this.btnEditNota = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(518, 413);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 13;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(437, 413);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 14;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelPaziente
            // 
            this.labelPaziente.Location = new System.Drawing.Point(3, 20);
            this.labelPaziente.Name = "labelPaziente";
            this.labelPaziente.Size = new System.Drawing.Size(97, 17);
            this.labelPaziente.TabIndex = 6;
            this.labelPaziente.Text = "Paziente:";
            this.labelPaziente.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnAddNota
            // 
            this.btnAddNota.Location = new System.Drawing.Point(12, 413);
            this.btnAddNota.Name = "btnAddNota";
            this.btnAddNota.Size = new System.Drawing.Size(121, 23);
            this.btnAddNota.TabIndex = 16;
            this.btnAddNota.Text = "Aggiungi Nota";
            this.btnAddNota.UseVisualStyleBackColor = true;
            this.btnAddNota.Click += new System.EventHandler(this.btnAddNota_Click);
            // 
            // btnDelNota
            // 
            this.btnDelNota.Location = new System.Drawing.Point(266, 413);
            this.btnDelNota.Name = "btnDelNota";
            this.btnDelNota.Size = new System.Drawing.Size(121, 23);
            this.btnDelNota.TabIndex = 17;
            this.btnDelNota.Text = "Cancella Nota";
            this.btnDelNota.UseVisualStyleBackColor = true;
            this.btnDelNota.Click += new System.EventHandler(this.btnDelNota_Click);
            // 
            // lblPaziente
            // 
            this.lblPaziente.BackColor = System.Drawing.Color.White;
            this.lblPaziente.Location = new System.Drawing.Point(106, 18);
            this.lblPaziente.Name = "lblPaziente";
            this.lblPaziente.Size = new System.Drawing.Size(486, 18);
            this.lblPaziente.TabIndex = 18;
            this.lblPaziente.Click += new System.EventHandler(this.lblPaziente_Click);
            // 
            // listViewNote
            // 
            this.listViewNote.FullRowSelect = true;
            this.listViewNote.Location = new System.Drawing.Point(12, 56);
            this.listViewNote.Name = "listViewNote";
            this.listViewNote.Size = new System.Drawing.Size(585, 341);
            this.listViewNote.TabIndex = 19;
            this.listViewNote.UseCompatibleStateImageBehavior = false;
            this.listViewNote.View = System.Windows.Forms.View.Details;
            this.listViewNote.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewNote_MouseDoubleClick);
            // 
            // btnEditNota
            // 
            this.btnEditNota.Location = new System.Drawing.Point(139, 413);
            this.btnEditNota.Name = "btnEditNota";
            this.btnEditNota.Size = new System.Drawing.Size(121, 23);
            this.btnEditNota.TabIndex = 20;
            this.btnEditNota.Text = "Nodifica Nota";
            this.btnEditNota.UseVisualStyleBackColor = true;
            this.btnEditNota.Click += new System.EventHandler(this.btnEditNota_Click);
            // 
            // NotePaziente
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(609, 448);
            this.Controls.Add(this.btnEditNota);
            this.Controls.Add(this.listViewNote);
            this.Controls.Add(this.lblPaziente);
            this.Controls.Add(this.btnDelNota);
            this.Controls.Add(this.btnAddNota);
            this.Controls.Add(this.labelPaziente);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "NotePaziente";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NotePaziente";
            this.Load += new System.EventHandler(this.NotePaziente_Load);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
