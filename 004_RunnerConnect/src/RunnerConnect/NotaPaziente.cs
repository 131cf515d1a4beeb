/*
 * Dialog for creating or editing a patient note held in the engine's NotePazienti list. Before it
 * is shown, the caller sets Engine, PazienteAttivo and EditMode, plus Nota when editing or
 * TimeStampNota and TimeSecEsercizio when adding. Load fills the read-only labels from those
 * values and translates captions through Engine.Dictionary. OK copies the labels and text box back
 * into Nota and either updates the matching list entry or appends the note and saves the list to
 * disk.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Norrozo;

namespace RunnerConnect
{
    public partial class NotaPaziente : Form
    {
        public NotaPaziente()
        {
            InitializeComponent();
        }

        public RunnerKernel Engine
        {
            get { return _engine; }
            set { _engine = value; }
        }
        private RunnerKernel _engine;

        public Paziente PazienteAttivo
        {
            get { return _pazienteattivo; }
            set { _pazienteattivo = value; }
        }
        private Paziente _pazienteattivo;

        public PatientNote Nota
        {
            get { return _patientnote; }
            set { _patientnote = value; }
        }
        private PatientNote _patientnote;

        public DateTime TimeStampNota
        {
            get { return _timestampnota; }
            set { _timestampnota = value; }
        }
        private DateTime _timestampnota;

        public string TimeSecEsercizio
        {
            get { return _timesecesercizio; }
            set { _timesecesercizio = value; }
        }
        private string _timesecesercizio;

        public bool EditMode
        {
            get { return _editmode; }
            set { _editmode = value; }
        }
        private bool _editmode;

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // An empty note text, or no patient to file the note under, does nothing here, but
            // the OK button's DialogResult still closes the dialog with OK.
            if (txtNota.Text != string.Empty && PazienteAttivo != null)
            {
                try
                {
                    // The timestamp is parsed back from the label text, so it keeps only the
                    // precision that ToString wrote in Load; if parsing fails, the note keeps its
                    // previous DataOraNota.
                    Nota.DataOraNota = Convert.ToDateTime(lblDataOraNota.Text);
                }
                catch { }

                Nota.IdPaziente = PazienteAttivo.ID;
                Nota.Practice = lblEsercizio.Text;
                Nota.PracticeTime = lblStepEsercizio.Text;
                Nota.TestoNota = PatientNote.NormalizzaNota(txtNota.Text);

                if (EditMode)
                {
                    for (int i = 0; i < Engine.NotePazienti.Count; i++)
                    {
                        // A note is identified by patient ID plus timestamp; only the first match
                        // is updated, only its text changes, and nothing is written to file in
                        // this branch.
                        if (Engine.NotePazienti[i].IdPaziente == Nota.IdPaziente && Engine.NotePazienti[i].DataOraNota == Nota.DataOraNota)
                        {
                            Engine.NotePazienti[i].TestoNota = Nota.TestoNota;
                            break;
                        }
                    }
                }
                else
                {
                    // The whole list, including the new note, is rewritten to peopleNotes-db.txt
                    // in the executable's folder.
                    Engine.NotePazienti.Add(Nota);
                    PatientNotesOnCSV PatNoteCSV = new PatientNotesOnCSV();
                    string fileDestination = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "peopleNotes-db.txt");
                    PatNoteCSV.SaveToFile(Engine.NotePazienti, fileDestination);
                }
            }
        }

        private void NotaPaziente_Load(object sender, EventArgs e)
        {
            if (EditMode)
            {
                // Edit mode requires Nota to be set beforehand, otherwise this dereference throws.
                lblDataOraNota.Text = Nota.DataOraNota.ToString();
                lblEsercizio.Text = Nota.Practice;
                lblStepEsercizio.Text = Nota.PracticeTime;
                txtNota.Text = Nota.TestoNota;
            }
            else
            {
                // A Nota supplied without EditMode leaves these labels empty, so OK would copy
                // empty practice fields into it.
                if (null == Nota)
                {
                    Nota = new PatientNote();
                    lblDataOraNota.Text = TimeStampNota.ToString();
                    if (null != Engine.SelectedTest)
                    {
                        lblEsercizio.Text = Engine.SelectedTest.Nome;
                        // The step label is filled only when a test is selected and
                        // TimeSecEsercizio is non-empty.
                        if (TimeSecEsercizio != null && TimeSecEsercizio != string.Empty)
                        {
                            lblStepEsercizio.Text = TimeSecEsercizio;
                        }
                    }
                }
            }
            //Set text language
            this.Text = Engine.Dictionary.Text("Patient Note");
            // Engine must be assigned before the dialog loads because it is used here
            // unconditionally.
            buttonOK.Text = Engine.Dictionary.Text("OK");
            buttonCancel.Text = Engine.Dictionary.Text("Cancel");
            //Set patient Data
            if (null != PazienteAttivo)
            {
                // Shows first name, surname and short birth date separated by a dash.
                lblPaziente.Text = string.Format("{0} {1} - {2}", PazienteAttivo.Nome, PazienteAttivo.Cognome, PazienteAttivo.Nascita.ToShortDateString());
            }
        }
    }
}
