/*
 * A modal Windows Forms dialog that edits one Paziente in place. Callers must set Engine and
 * EditingPaziente before it is shown, because Load reads both without a null check. Load
 * translates the captions, copies the patient into the controls and fills the machine and test
 * combos. While the dialog is open, the Validating handlers on the four cardio boxes write
 * accepted values straight into the patient, and AggiornaCampiFC recomputes the limits from the
 * age of the picker's date. OK parses height and weight, checks that max exceeds min, copies the
 * remaining fields and returns DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Norrozo;
using System.Drawing;
using System.Windows.Forms;

namespace RunnerConnect
{
    /// <summary>
    /// Dialog per l'anagrafica del paziente
    /// </summary>
    public class AnagraficaPaziente : Form
    {

        #region Private Fields
        private Label labelCognome;

        private Label labelNome;

        private Label labelID;

        private Label labelNascita;

        private Label labelSesso;

        private Label labelAltezza;

        private Label labelPeso;

        private Label labelEta;

        private Label labelCardioMin;

        private Label labelCardioMax;

        private Label labelIndirizzo;

        private Label labelCAP;

        private Label labelCitta;

        private Label labelTelefono;

        private Label labelCellulare;

        private Label labelEmail;

        private Label labelNote;

        private TextBox textBoxCognome;

        private TextBox textBoxNome;

        private TextBox textBoxID;

        /// <summary>
        /// AcceptButton of the form. It has no DialogResult, so Enter or a click closes the dialog
        /// only when button1_Click sets OK.
        /// </summary>
        private Button buttonOk;

        private Button buttonCancel;

        /// <summary>
        /// Disabled in the designer, so it is display only. dateTimePicker1_ValueChanged also
        /// compares against this box's text to tell whether the age really changed.
        /// </summary>
        private TextBox textBoxEta;

        /// <summary>
        /// Its date is the age source for every recalculation in the validating handlers and
        /// AggiornaCampiFC, not the stored Eta.
        /// </summary>
        private DateTimePicker dateTimePicker1;

        private TextBox textBoxAltezza;

        private TextBox textBoxPeso;

        private TextBox textBoxCardioMin;

        private TextBox textBoxCardioMax;

        private GroupBox groupBox1;

        private GroupBox groupBox2;

        private GroupBox groupBox3;

        private TextBox textBoxCitta;

        private TextBox textBoxCAP;

        private TextBox textBoxIndirizzo;

        private TextBox textBoxCellulare;

        private TextBox textBoxTelefono;

        private TextBox textBoxEmail;

        private TextBox textBoxNote;

        /// <summary>
        /// All three unit and gender combos are DropDownList, so setting Text selects an item only
        /// when the text matches one exactly.
        /// </summary>
        private ComboBox comboBoxHeightUnit;

        private ComboBox comboBoxWeightUnit;

        private ComboBox comboBoxGender;

        private Label labelCardioMinPerc;

        private Label labelCardioMaxPerc;

        private TextBox textBoxCardioMaxPerc;

        private TextBox textBoxCardioMinPerc;

        /// <summary>
        /// Read with Convert.ToInt32 in both AggiornaCampiFC and button1_Click. Text that is not a
        /// number is ignored at each of those places.
        /// </summary>
        private TextBox textBoxFCMaxReale;

        private Label labelFCMaxReale;

        private CheckBox checkBoxFCMaxReal;

        /// <summary>
        /// Disabled and recomputed from age each time, so anything typed here is never read.
        /// </summary>
        private TextBox textBoxFCMaxTeorico;

        private Label labelFCMaxTeorico;

        private GroupBox groupBox4;

        private Label lblStandardTest;

        /// <summary>
        /// Uses the DropDown style, so free text is allowed. Only a change of selection refills the
        /// test list.
        /// </summary>
        private ComboBox cmbMachineType;

        private ComboBox cmbTestList;

        private CheckBox chkStato;

        /// <summary>
        /// DropDownList whose first item is blank, meaning no assigned machine.
        /// </summary>
        private ComboBox cmbMacchinaAssegnata;

        private Label lblNomeMacchina;

        #endregion

        /// <summary>
        /// The patient being edited. Load reads it, and the validating handlers and OK write it, so
        /// it must be non-null before the form loads.
        /// </summary>
        private Paziente editingPaziente = null;

        /// <summary>
        /// Paziente da passare alla dialog per modifica
        /// </summary>
        public Paziente EditingPaziente
        {
            get { return editingPaziente; }
            set { editingPaziente = value; }
        }

        /// <summary>
        /// Supplies Dictionary for every caption and message, Comunicazioni for the machine names
        /// and Test for the protocol list.
        /// </summary>
        private RunnerKernel engine = null;

        /// <summary>
        /// Motore dell'applicazione (dizionario, test, comunicazioni)
        /// </summary>
        public RunnerKernel Engine
        {
            get { return engine; }
            set { engine = value; }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Richiesta di implementazione della dialog
        /// </summary>
        public AnagraficaPaziente()
        {
            // Builds the controls and wires Load, ValueChanged, Validating, Validated,
            // CheckedChanged, SelectedIndexChanged and the OK Click handler.
            InitializeComponent();
        }

        /// <summary>
        /// Inizializza la Dialog (dati del paziente)
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void AnagraficaPaziente_Load(object sender, EventArgs e)
        {

            // Must run before SetNomeMacchina near the end of Load, which can only select an item
            // already in the list.
            CaricaListaNomiMacchine();

            // Each caption is looked up by an English key, replacing the designer text. A key must
            // match an entry of the dictionary.
            chkStato.Text = Engine.Dictionary.Text("Active");
            this.labelCognome.Text = Engine.Dictionary.Text("Surname");
            this.labelNome.Text = Engine.Dictionary.Text("Name");
            this.labelID.Text = Engine.Dictionary.Text("ID");
            this.labelNascita.Text = Engine.Dictionary.Text("Born");
            this.labelSesso.Text = Engine.Dictionary.Text("Gender");
            this.labelAltezza.Text = Engine.Dictionary.Text("Height");
            this.labelPeso.Text = Engine.Dictionary.Text("Weight");
            this.labelEta.Text = Engine.Dictionary.Text("Age");
            this.labelCardioMin.Text = Engine.Dictionary.Text("Cardio Min");
            this.labelCardioMax.Text = Engine.Dictionary.Text("Cardio Max");
            this.labelIndirizzo.Text = Engine.Dictionary.Text("Address");
            this.labelCAP.Text = Engine.Dictionary.Text("Postal Code");
            this.labelCitta.Text = Engine.Dictionary.Text("City");
            this.labelTelefono.Text = Engine.Dictionary.Text("Phone");
            this.labelCellulare.Text = Engine.Dictionary.Text("Mobile");
            this.labelEmail.Text = Engine.Dictionary.Text("Email");
            this.labelNote.Text = Engine.Dictionary.Text("Notes");

            this.labelCardioMinPerc.Text = Engine.Dictionary.Text("%");
            this.labelCardioMaxPerc.Text = Engine.Dictionary.Text("%");
            this.labelFCMaxReale.Text = Engine.Dictionary.Text("FC Max Real");
            this.labelFCMaxTeorico.Text = Engine.Dictionary.Text("FC Max Theoretic");
            this.checkBoxFCMaxReal.Text = Engine.Dictionary.Text("Use FC Max Real");

            // Numbers are shown with the current culture's ToString. button1_Click parses height
            // and weight back with the same culture, so a shown value parses back as it was
            // written.
            this.textBoxCognome.Text = EditingPaziente.Cognome;
            this.textBoxNome.Text = EditingPaziente.Nome;
            this.textBoxID.Text = EditingPaziente.ID;
            this.textBoxAltezza.Text = EditingPaziente.Altezza.ToString();
            // On a DropDownList, a stored unit that matches no item leaves SelectedItem null.
            // button1_Click then falls back to the default unit.
            this.comboBoxHeightUnit.Text = EditingPaziente.AltezzaUnit;
            this.textBoxPeso.Text = EditingPaziente.Peso.ToString();
            this.comboBoxWeightUnit.Text = EditingPaziente.PesoUnit;
            this.comboBoxGender.Text = EditingPaziente.Sesso;
            this.textBoxEta.Text = EditingPaziente.Eta.ToString();
            this.textBoxCardioMin.Text = EditingPaziente.CardioMin.ToString();
            this.textBoxCardioMax.Text = EditingPaziente.CardioMax.ToString();

            this.textBoxFCMaxReale.Text = EditingPaziente.FCMaxReal.ToString();

            // Stored percentages are recomputed from the stored age and limits, so the nonzero
            // tests when the percentage boxes are filled below see these fresh values rather than
            // the saved ones.
            this.EditingPaziente.CardioMinPerc = Paziente.CalcolaCardioMinPerc(
                this.EditingPaziente.Eta, this.EditingPaziente.CardioMin);
            this.EditingPaziente.CardioMaxPerc = Paziente.CalcolaCardioMaxPerc(
               this.EditingPaziente.Eta, this.EditingPaziente.CardioMax);

            // Set without raising CheckedChanged: its AggiornaCampiFC would overwrite the stored
            // cardio limits, and with the age of the picker's current value, as the birth date is
            // not set yet. The lines below do the rest of that handler.
            checkBoxFCMaxReal.CheckedChanged -= checkBoxFCMaxReal_CheckedChanged;
            checkBoxFCMaxReal.Checked = EditingPaziente.UseFCReal;
            checkBoxFCMaxReal.CheckedChanged += checkBoxFCMaxReal_CheckedChanged;
            textBoxFCMaxReale.Enabled =
                this.checkBoxFCMaxReal.Checked;
            labelFCMaxReale.Enabled =
                this.checkBoxFCMaxReal.Checked;
            // Uses the stored Eta here, while AggiornaCampiFC later uses the picker's age.
            textBoxFCMaxTeorico.Text = Paziente.CalcolaFCMaxTeorico(
               this.EditingPaziente.Eta).ToString();

            this.textBoxFCMaxReale.Text = EditingPaziente.FCMaxReal.ToString();
            this.textBoxCardioMinPerc.Text = (EditingPaziente.CardioMinPerc != 0) ? EditingPaziente.CardioMinPerc.ToString() : Paziente.CalcolaCardioMinPerc(
                this.EditingPaziente.Eta, this.EditingPaziente.CardioMin).ToString();
            this.textBoxCardioMaxPerc.Text = (EditingPaziente.CardioMaxPerc != 0) 
                ? EditingPaziente.CardioMaxPerc.ToString() : Paziente.CalcolaCardioMaxPerc(
               this.EditingPaziente.Eta, this.EditingPaziente.CardioMax).ToString();

            // Raises ValueChanged when the date differs from the picker's current value. Because
            // textBoxEta was filled first, the handler acts only if the birth date yields a
            // different age. For example, with a stored Eta of 40 and a date now giving 41, it
            // sets the percentages to 65/80 and recomputes both limits.
            this.dateTimePicker1.Value = EditingPaziente.Nascita;
            this.textBoxIndirizzo.Text = EditingPaziente.Indirizzo;
            this.textBoxCitta.Text = EditingPaziente.Citta;
            this.textBoxCAP.Text = EditingPaziente.CAP;
            this.textBoxTelefono.Text = EditingPaziente.Telefono;
            this.textBoxCellulare.Text = EditingPaziente.Cellulare;
            this.textBoxEmail.Text = EditingPaziente.EMail;
            this.textBoxNote.Text = EditingPaziente.Note;

            this.lblStandardTest.Text = Engine.Dictionary.Text("Standard Test");
            this.lblNomeMacchina.Text = Engine.Dictionary.Text("Machine Name");

            // Inserimento Tipo delle Macchine
            FillListMachineType();

            // Inserimento standar test
            FillListTest();
            // A matching text selects that item. The resulting SelectedIndexChanged refills the
            // test list for the type. The test is set only afterwards, because FillListTest blanks
            // cmbTestList.Text.
            cmbMachineType.Text = GetPatientDefaultMachine();
            cmbTestList.Text = GetPatientDefaultTest();

            chkStato.Checked = EditingPaziente.StatoPaziente;
            // Selects the saved entry by its exact "port - model" text. If the text matches
            // nothing, the selection from CaricaListaNomiMacchine stays.
            SetNomeMacchina(EditingPaziente.NomeMacchinaAssegnata);

            this.Text = Engine.Dictionary.Text("Patient");
            this.buttonOk.Text = Engine.Dictionary.Text("OK");
            this.buttonCancel.Text = Engine.Dictionary.Text("Cancel");
        }

        /// <summary>
        /// Imposta il nome della macchina selezionata (se c'è).
        /// </summary>
        /// <param name="nome"></param>
        private void SetNomeMacchina(string nome)
        {
            // Linear exact comparison with no break, so if names repeat, the last match is
            // selected. A null name matches nothing, and an empty name selects the blank first
            // entry.
            for (int pos = 0; pos < cmbMacchinaAssegnata.Items.Count; pos++)
            {
                if (((cmbMacchinaAssegnata.Items[pos] as string) == nome))
                {
                    cmbMacchinaAssegnata.SelectedIndex = pos;
                }
            }
        }

        /// <summary>
        /// Carica la lista delle macchine assegnabili
        /// </summary>
        private void CaricaListaNomiMacchine()
        {
            // Clearing first keeps a repeated call from duplicating entries.
            cmbMacchinaAssegnata.Items.Clear();

            int tot = this.Engine.Comunicazioni.Count;

            // Blank first entry. Left selected, it is stored as an empty machine name on OK.
            cmbMacchinaAssegnata.Items.Add("");

            // Caricamento nomi delle macchine, se ci sono.
            for (int pos = 0; pos < this.Engine.Comunicazioni.Count; pos++)
            {
                // Each entry is "<Port> - <Model>". Stored names are this composite text, so a
                // saved assignment is found again only while both port and model are unchanged.
                cmbMacchinaAssegnata.Items.Add(this.Engine.Comunicazioni[pos].Port
                    + " - " + this.Engine.Comunicazioni[pos].Model);
            }
        }

        /// <summary>
        /// Seleziona il tipo di macchina se esiste
        /// </summary>
        string GetPatientDefaultMachine()
        {
            // Only these two exact, case-sensitive values pass. Any other stored value shows blank
            // and is saved back as empty on OK.
            if (EditingPaziente.DefaultMachine == "Bike" || EditingPaziente.DefaultMachine == "Treadmill")
            {
                return EditingPaziente.DefaultMachine;
            }

            return string.Empty;
        }

        /// <summary>
        /// Seleziona il test di default per il paziente
        /// </summary>
        string GetPatientDefaultTest()
        {
            // Returns the stored name only if some protocol in Engine.Test has exactly that name,
            // whatever its type. Otherwise it returns an empty string.
            foreach (TestProtocollo test in this.Engine.Test)
            {
                if (EditingPaziente.DefaultTest == test.Nome)
                {
                    return EditingPaziente.DefaultTest;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Inserisce le itemizzazione della tipologia delle macchine nella combo box
        /// </summary>
        void FillListMachineType()
        {
            // The fixed labels must match GetPatientDefaultMachine and the Tipo strings compared
            // in FillListTest.
            cmbMachineType.Items.Clear();
            cmbMachineType.Items.Add("");
            cmbMachineType.Items.Add("Bike");
            cmbMachineType.Items.Add("Treadmill");
        }

        /// <summary>
        /// Inserisce le itemizzazioni dei test nella combo box
        /// </summary>

        void FillListTest()
        {
            // Blanking the text stops a test of the previous type from staying selected after the
            // type changes.
            cmbTestList.Text = "";
            cmbTestList.Items.Clear();
            foreach (TestProtocollo test in this.Engine.Test)
            {
                // A blank type yields an empty list. Type matching is exact and case-sensitive.
                if (!string.IsNullOrEmpty(cmbMachineType.Text) && cmbMachineType.Text == test.Tipo)
                {
                    cmbTestList.Items.Add(test.Nome);
                }
            }
        }

        /// <summary>
        /// Gestione del clic sul bottone di OK per la validazione, e la memorizzazione
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Height and weight are read before anything is stored: a box that is not a number
            // is shown as not valid, and the dialog stays open with the patient unchanged.
            double altezza, peso;
            // An empty box also fails TryParse, and the warning then shows empty brackets.
            if (!Double.TryParse(this.textBoxAltezza.Text, out altezza))
            {
                Messaggio(this.textBoxAltezza.Text);
                return;
            }
            if (!Double.TryParse(this.textBoxPeso.Text, out peso))
            {
                Messaggio(this.textBoxPeso.Text);
                return;
            }

            // Equal percentages would fail the check below. Bumping max by one lets it pass; for
            // example, 70 and 70 become 70 and 71. CardioMax is not recomputed, and the bump stays
            // on the patient even if the check then fails.
            if (EditingPaziente.CardioMaxPerc == EditingPaziente.CardioMinPerc)
            {
                EditingPaziente.CardioMaxPerc += 1;
            }

            // The check uses the values already stored in the patient by the Validating handlers,
            // not the text boxes. buttonOk has no DialogResult of its own: only a passed check sets
            // OK and closes the dialog; on failure it stays None and the dialog stays open.
            if (EditingPaziente.CardioMax > EditingPaziente.CardioMin
                && EditingPaziente.CardioMaxPerc > EditingPaziente.CardioMinPerc)
            {
                // From here on, each assignment is a straight copy of the control text.
                EditingPaziente.Cognome = this.textBoxCognome.Text;
                EditingPaziente.Nome = this.textBoxNome.Text;
                EditingPaziente.ID = this.textBoxID.Text;
                EditingPaziente.Altezza = (float)altezza;
                // SelectedItem is null when no unit is selected. ToString then throws
                // NullReferenceException, and the catch stores the patient's default unit.
                try { EditingPaziente.AltezzaUnit = comboBoxHeightUnit.SelectedItem.ToString(); }
                catch { EditingPaziente.AltezzaUnit = EditingPaziente.DefaultAltezzaUnit(); }
                EditingPaziente.Peso = (float)peso;
                try { EditingPaziente.PesoUnit = comboBoxWeightUnit.SelectedItem.ToString(); }
                catch { EditingPaziente.PesoUnit = EditingPaziente.DefaultPesoUnit(); }

                // Empty when no gender is selected, since the combo is DropDownList.
                EditingPaziente.Sesso = comboBoxGender.Text;
                EditingPaziente.Nascita = this.dateTimePicker1.Value;
                // CardioMin and CardioMax keep the values the Validating handlers accepted; a
                // rejected value left in its box is not stored.

                EditingPaziente.Indirizzo = this.textBoxIndirizzo.Text;
                EditingPaziente.Citta = this.textBoxCitta.Text;
                EditingPaziente.CAP = this.textBoxCAP.Text;
                EditingPaziente.Telefono = this.textBoxTelefono.Text;
                EditingPaziente.Cellulare = this.textBoxCellulare.Text;
                EditingPaziente.EMail = this.textBoxEmail.Text;
                EditingPaziente.Note = this.textBoxNote.Text;
                EditingPaziente.UseFCReal = this.checkBoxFCMaxReal.Checked;
                // An empty or non-numeric box throws FormatException, and a huge number throws
                // OverflowException. The catch keeps the previous FCMaxReal.
                try
                {
                    EditingPaziente.FCMaxReal = Convert.ToInt32(this.textBoxFCMaxReale.Text);
                }
                catch { }

                // Trimmed, so a blank selection or spaces typed in the free-text combos are stored
                // as empty strings.
                EditingPaziente.DefaultMachine = this.cmbMachineType.Text.Trim();
                EditingPaziente.DefaultTest = this.cmbTestList.Text.Trim();

                EditingPaziente.StatoPaziente = chkStato.Checked;
                EditingPaziente.NomeMacchinaAssegnata = cmbMacchinaAssegnata.Text.Trim();
                // Setting DialogResult on a modal form closes it and returns OK to ShowDialog.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                // No message is shown on this path. The dialog simply stays open.
                this.DialogResult = System.Windows.Forms.DialogResult.None;
            }
        }

        /// <summary>
        /// Quando è cambiato il valore della "Data di Nascita", aggiorna il campo dell'età
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {

            // Age comes from Paziente.CalcolaEta on the picked date. A date change that keeps the
            // same age changes nothing here.
            int eta = Paziente.CalcolaEta(this.dateTimePicker1.Value);
            if (this.textBoxEta.Text != eta.ToString())
            {
                this.textBoxEta.Text = eta.ToString();
                // These percentages are reset before AggiornaCampiFC, which writes them into the
                // percentage boxes.
                this.EditingPaziente.CardioMinPerc = 65;
                this.EditingPaziente.CardioMaxPerc = 80;
                AggiornaCampiFC();
            }
        }

        /// <summary>
        /// Come cambiare il valore di "Cardio Min %"?
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMinPerc_Validating(object sender, CancelEventArgs e)
        {
            // Runs only when the text differs from the stored value, so rewriting the box with the
            // same number triggers nothing. The accepted range is 0 to 100, strictly below the max
            // percentage. Setting the percentage also derives the absolute minimum from age. In this
            // handler and the next three, age is that of the picker's date, as in AggiornaCampiFC.
            if (EditingPaziente.CardioMinPerc.ToString() != this.textBoxCardioMinPerc.Text)
            {
                // No handler sets e.Cancel. Rejection shows the warning and calls Focus, and the
                // typed text stays in the box without being stored. For example, with max 80,
                // typing 85 is rejected, while typing 70 stores 70 and recomputes CardioMin.
                int valori = 0;
                if (Int32.TryParse(this.textBoxCardioMinPerc.Text, out valori))
                {
                    if (valori <= 100 && valori >= 0 && valori < EditingPaziente.CardioMaxPerc)
                    {
                        this.EditingPaziente.CardioMinPerc = valori;
                        this.EditingPaziente.CardioMin = Paziente.CalcolaCardioMin(
                            Paziente.CalcolaEta(this.dateTimePicker1.Value), valori);
                        // Writing the box does not raise Validating. When the box later validates,
                        // its text equals the stored value, so the guard skips it.
                        this.textBoxCardioMin.Text = EditingPaziente.CardioMin.ToString();
                    }
                    else
                    {
                        Messaggio(valori.ToString());
                        this.textBoxCardioMinPerc.Focus();

                    }
                }
                else
                {
                    Messaggio(this.textBoxCardioMinPerc.Text);
                    this.textBoxCardioMinPerc.Focus();
                }
            }
        }

        /// <summary>
        /// Come cambiare il valore di "Cardio Max %"?
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMaxPerc_Validating(object sender, CancelEventArgs e)
        {
            // Mirrors the minimum-percentage handler: 0 to 100 and strictly above the stored
            // minimum percentage. For example, with a minimum of 65, the value 65 is rejected and
            // 66 is accepted.
            if (EditingPaziente.CardioMaxPerc.ToString() != this.textBoxCardioMaxPerc.Text)
            {
                int valori = 0;
                if (Int32.TryParse(this.textBoxCardioMaxPerc.Text, out valori))
                {
                    if (valori <= 100 && valori >= 0 && valori > EditingPaziente.CardioMinPerc)
                    {
                        EditingPaziente.CardioMaxPerc = valori;
                        EditingPaziente.CardioMax = Paziente.CalcolaCardioMax(
                            Paziente.CalcolaEta(this.dateTimePicker1.Value), valori);
                        this.textBoxCardioMax.Text = EditingPaziente.CardioMax.ToString();
                    }
                    else
                    {
                        Messaggio(valori.ToString());
                        this.textBoxCardioMaxPerc.Focus();
                    }
                }
                else
                {
                    Messaggio(this.textBoxCardioMaxPerc.Text);
                    this.textBoxCardioMaxPerc.Focus();
                }
            }
        }

        /// <summary>
        /// Come cambiare il valore di "Cardio Min"?
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMin_Validating(object sender, CancelEventArgs e)
        {
            // Accepts 40 to 220 inclusive and strictly below CardioMax. With CardioMax 150, values
            // 40 to 149 pass and 150 is rejected. The percentage is then derived from the new
            // value.
            if (EditingPaziente.CardioMin.ToString() != this.textBoxCardioMin.Text)
            {
                int valori = 0;
                if (Int32.TryParse(this.textBoxCardioMin.Text, out valori))
                {
                    if (valori <= 220 && valori >= 40 && valori < EditingPaziente.CardioMax)
                    {
                        EditingPaziente.CardioMin = valori;
                        EditingPaziente.CardioMinPerc = Paziente.CalcolaCardioMinPerc(
                            Paziente.CalcolaEta(this.dateTimePicker1.Value), valori);
                        this.textBoxCardioMinPerc.Text = EditingPaziente.CardioMinPerc.ToString();
                    }
                    else
                    {
                        Messaggio(valori.ToString());
                        this.textBoxCardioMin.Focus();
                    }
                }
                else
                {
                    Messaggio(this.textBoxCardioMin.Text);
                    this.textBoxCardioMin.Focus();
                }
            }
        }

        /// <summary>
        /// Come cambiare il valore di "Cardio Max"?
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMax_Validating(object sender, CancelEventArgs e)
        {
            // Accepts 40 to 220 inclusive and strictly above CardioMin. The matching percentage is
            // then derived and shown.
            if (EditingPaziente.CardioMax.ToString() != this.textBoxCardioMax.Text)
            {
                int valori = 0;
                if (Int32.TryParse(this.textBoxCardioMax.Text, out valori))
                {
                    if (valori <= 220 && valori >= 40 && valori > EditingPaziente.CardioMin)
                    {
                        EditingPaziente.CardioMax = valori;
                        EditingPaziente.CardioMaxPerc = Paziente.CalcolaCardioMaxPerc(
                            Paziente.CalcolaEta(this.dateTimePicker1.Value), valori);
                        this.textBoxCardioMaxPerc.Text = EditingPaziente.CardioMaxPerc.ToString();
                    }
                    else
                    {
                        Messaggio(valori.ToString());
                        this.textBoxCardioMax.Focus();
                    }
                }
                else
                {
                    Messaggio(this.textBoxCardioMax.Text);
                    this.textBoxCardioMax.Focus();
                }
            }
        }

        /// <summary>
        /// Mostra un messaggio di errore di validazione
        /// </summary>
        /// <param name="s"></param>
        private void Messaggio(string s)
        {
            // The body and title both come from the dictionary, with the offending text in angle
            // brackets. For example, typing "abc" shows "<abc>" between the translated phrases.
            MessageBox.Show(Engine.Dictionary.Text("Attention!!!") + Engine.Dictionary.Text("Typed value")
                + " <" + s + "> " + Engine.Dictionary.Text("is not valid!"), Engine.Dictionary.Text("Attention!!!"),
                MessageBoxButtons.OK, MessageBoxIcon.Warning);

        }

        /// <summary>
        /// TextBoxCardioMin_TextChanged
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMin_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// TextBoxCardioMax_TextChanged
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMax_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// TextBoxCardioMinPerc_TextChanged
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMinPerc_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// TextBoxCardioMaxPerc_TextChanged
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxCardioMaxPerc_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cambiata la propietà "uso FC Max Reale"
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void checkBoxFCMaxReal_CheckedChanged(object sender, EventArgs e)
        {
            // The real-FC box and label are usable only while the checkbox is ticked.
            this.textBoxFCMaxReale.Enabled =
                this.checkBoxFCMaxReal.Checked;
            this.labelFCMaxReale.Enabled =
                this.checkBoxFCMaxReal.Checked;
            // Toggling switches the limits between the real-FC and theoretical formulas,
            // overwriting any values typed by hand.
            AggiornaCampiFC();
        }

        /// <summary>
        /// Cambiato il valore della FCMax reale
        /// </summary>
        /// <param name="sender">Chi ha richiesto l'Evento</param>
        /// <param name="e">Parametro</param>
        private void textBoxFCMaxReale_Validated(object sender, EventArgs e)
        {
            // Validated runs after focus leaves the box, even when the checkbox is unticked. In
            // that case the theoretical branch still resets both limits.
            AggiornaCampiFC();
        }

        /// <summary>
        /// Calcola ed aggiorna i valori del FTCardiaco
        /// </summary>
        private void AggiornaCampiFC()
        {
            // Age comes from the picker's current date, so a birth date not yet set gives the age
            // of whatever date the picker holds.
            int eta = Paziente.CalcolaEta(this.dateTimePicker1.Value);

            if (this.checkBoxFCMaxReal.Checked)
            {
                // Stays 0 when the box is empty or not a number, and that 0 is what the real-FC
                // formulas receive.
                int fcMaxReale = 0;
                try 
                {
                    fcMaxReale = Convert.ToInt32(this.textBoxFCMaxReale.Text);
                }
                catch { }
                EditingPaziente.CardioMin = Paziente.CalcolaCardioMinReale(eta,fcMaxReale);
                EditingPaziente.CardioMax = Paziente.CalcolaCardioMaxReale(eta, fcMaxReale);
            }
            else
            {
                EditingPaziente.CardioMin = Paziente.CalcolaCardioMin(eta);
                EditingPaziente.CardioMax = Paziente.CalcolaCardioMax(eta);
            }
            // The box text is set equal to the stored values, so the text-differs guards in the
            // validating handlers skip these boxes until the user edits them.
            this.textBoxCardioMin.Text = EditingPaziente.CardioMin.ToString();
            this.textBoxCardioMax.Text = EditingPaziente.CardioMax.ToString();

            this.textBoxFCMaxTeorico.Text =
                 Paziente.CalcolaFCMaxTeorico(eta).ToString();
            
            // Shows the stored percentages without recomputing them from the new limits.
            this.textBoxCardioMinPerc.Text = 
                EditingPaziente.CardioMinPerc.ToString();
            this.textBoxCardioMaxPerc.Text =
                EditingPaziente.CardioMaxPerc.ToString();
        }

        private void cmbMachineType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refills the tests for the newly picked type and blanks the chosen test.
            FillListTest();
        }

        #region codice generato

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose. The base class
            // handles the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Metodo di implementazione di WinOrm
        /// </summary>
        private void InitializeComponent()
        {
            this.labelCognome = new System.Windows.Forms.Label();
            this.labelNome = new System.Windows.Forms.Label();
            this.labelID = new System.Windows.Forms.Label();
            this.labelNascita = new System.Windows.Forms.Label();
            this.labelSesso = new System.Windows.Forms.Label();
            this.labelAltezza = new System.Windows.Forms.Label();
            this.labelPeso = new System.Windows.Forms.Label();
            this.labelEta = new System.Windows.Forms.Label();
            this.labelCardioMin = new System.Windows.Forms.Label();
            this.labelCardioMax = new System.Windows.Forms.Label();
            this.labelIndirizzo = new System.Windows.Forms.Label();
            this.labelCAP = new System.Windows.Forms.Label();
            this.labelCitta = new System.Windows.Forms.Label();
            this.labelTelefono = new System.Windows.Forms.Label();
            this.labelCellulare = new System.Windows.Forms.Label();
            this.labelEmail = new System.Windows.Forms.Label();
            this.labelNote = new System.Windows.Forms.Label();
            this.textBoxCognome = new System.Windows.Forms.TextBox();
            this.textBoxNome = new System.Windows.Forms.TextBox();
            this.textBoxID = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxEta = new System.Windows.Forms.TextBox();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.textBoxAltezza = new System.Windows.Forms.TextBox();
            this.textBoxPeso = new System.Windows.Forms.TextBox();
            this.textBoxCardioMin = new System.Windows.Forms.TextBox();
            this.textBoxCardioMax = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkStato = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxFCMaxTeorico = new System.Windows.Forms.TextBox();
            this.labelFCMaxTeorico = new System.Windows.Forms.Label();
            this.checkBoxFCMaxReal = new System.Windows.Forms.CheckBox();
            this.textBoxFCMaxReale = new System.Windows.Forms.TextBox();
            this.labelFCMaxReale = new System.Windows.Forms.Label();
            this.labelCardioMinPerc = new System.Windows.Forms.Label();
            this.labelCardioMaxPerc = new System.Windows.Forms.Label();
            this.textBoxCardioMaxPerc = new System.Windows.Forms.TextBox();
            this.textBoxCardioMinPerc = new System.Windows.Forms.TextBox();
            this.comboBoxGender = new System.Windows.Forms.ComboBox();
            this.comboBoxWeightUnit = new System.Windows.Forms.ComboBox();
            this.comboBoxHeightUnit = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBoxNote = new System.Windows.Forms.TextBox();
            this.textBoxEmail = new System.Windows.Forms.TextBox();
            this.textBoxCellulare = new System.Windows.Forms.TextBox();
            this.textBoxTelefono = new System.Windows.Forms.TextBox();
            this.textBoxCitta = new System.Windows.Forms.TextBox();
            this.textBoxCAP = new System.Windows.Forms.TextBox();
            this.textBoxIndirizzo = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cmbMacchinaAssegnata = new System.Windows.Forms.ComboBox();
            this.lblNomeMacchina = new System.Windows.Forms.Label();
            this.cmbMachineType = new System.Windows.Forms.ComboBox();
            this.cmbTestList = new System.Windows.Forms.ComboBox();
            this.lblStandardTest = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelCognome
            // 
            this.labelCognome.Location = new System.Drawing.Point(15, 51);
            this.labelCognome.Name = "labelCognome";
            this.labelCognome.Size = new System.Drawing.Size(72, 13);
            this.labelCognome.TabIndex = 0;
            this.labelCognome.Text = "Surname";
            this.labelCognome.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelNome
            // 
            this.labelNome.Location = new System.Drawing.Point(255, 51);
            this.labelNome.Name = "labelNome";
            this.labelNome.Size = new System.Drawing.Size(57, 14);
            this.labelNome.TabIndex = 1;
            this.labelNome.Text = "Name";
            this.labelNome.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelID
            // 
            this.labelID.Location = new System.Drawing.Point(240, 22);
            this.labelID.Name = "labelID";
            this.labelID.Size = new System.Drawing.Size(69, 17);
            this.labelID.TabIndex = 3;
            this.labelID.Text = "ID";
            this.labelID.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelNascita
            // 
            this.labelNascita.Location = new System.Drawing.Point(15, 22);
            this.labelNascita.Name = "labelNascita";
            this.labelNascita.Size = new System.Drawing.Size(70, 13);
            this.labelNascita.TabIndex = 0;
            this.labelNascita.Text = "Born";
            this.labelNascita.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelSesso
            // 
            this.labelSesso.Location = new System.Drawing.Point(12, 83);
            this.labelSesso.Name = "labelSesso";
            this.labelSesso.Size = new System.Drawing.Size(73, 17);
            this.labelSesso.TabIndex = 4;
            this.labelSesso.Text = "Gender";
            this.labelSesso.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelAltezza
            // 
            this.labelAltezza.Location = new System.Drawing.Point(19, 122);
            this.labelAltezza.Name = "labelAltezza";
            this.labelAltezza.Size = new System.Drawing.Size(66, 13);
            this.labelAltezza.TabIndex = 6;
            this.labelAltezza.Text = "Height";
            this.labelAltezza.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelPeso
            // 
            this.labelPeso.Location = new System.Drawing.Point(19, 156);
            this.labelPeso.Name = "labelPeso";
            this.labelPeso.Size = new System.Drawing.Size(66, 20);
            this.labelPeso.TabIndex = 9;
            this.labelPeso.Text = "Weight";
            this.labelPeso.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelEta
            // 
            this.labelEta.Location = new System.Drawing.Point(7, 50);
            this.labelEta.Name = "labelEta";
            this.labelEta.Size = new System.Drawing.Size(70, 17);
            this.labelEta.TabIndex = 2;
            this.labelEta.Text = "Age";
            this.labelEta.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCardioMin
            // 
            this.labelCardioMin.Location = new System.Drawing.Point(277, 120);
            this.labelCardioMin.Name = "labelCardioMin";
            this.labelCardioMin.Size = new System.Drawing.Size(93, 17);
            this.labelCardioMin.TabIndex = 12;
            this.labelCardioMin.Text = "Cardio Min";
            this.labelCardioMin.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCardioMax
            // 
            this.labelCardioMax.Location = new System.Drawing.Point(273, 158);
            this.labelCardioMax.Name = "labelCardioMax";
            this.labelCardioMax.Size = new System.Drawing.Size(93, 17);
            this.labelCardioMax.TabIndex = 14;
            this.labelCardioMax.Text = "Cardio Max";
            this.labelCardioMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelIndirizzo
            // 
            this.labelIndirizzo.Location = new System.Drawing.Point(7, 20);
            this.labelIndirizzo.Name = "labelIndirizzo";
            this.labelIndirizzo.Size = new System.Drawing.Size(82, 17);
            this.labelIndirizzo.TabIndex = 0;
            this.labelIndirizzo.Text = "Address";
            this.labelIndirizzo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCAP
            // 
            this.labelCAP.Location = new System.Drawing.Point(7, 60);
            this.labelCAP.Name = "labelCAP";
            this.labelCAP.Size = new System.Drawing.Size(82, 17);
            this.labelCAP.TabIndex = 4;
            this.labelCAP.Text = "Postal Code";
            this.labelCAP.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCitta
            // 
            this.labelCitta.Location = new System.Drawing.Point(255, 23);
            this.labelCitta.Name = "labelCitta";
            this.labelCitta.Size = new System.Drawing.Size(71, 14);
            this.labelCitta.TabIndex = 2;
            this.labelCitta.Text = "City";
            this.labelCitta.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelTelefono
            // 
            this.labelTelefono.Location = new System.Drawing.Point(14, 94);
            this.labelTelefono.Name = "labelTelefono";
            this.labelTelefono.Size = new System.Drawing.Size(75, 13);
            this.labelTelefono.TabIndex = 6;
            this.labelTelefono.Text = "Phone";
            this.labelTelefono.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCellulare
            // 
            this.labelCellulare.Location = new System.Drawing.Point(253, 94);
            this.labelCellulare.Name = "labelCellulare";
            this.labelCellulare.Size = new System.Drawing.Size(73, 13);
            this.labelCellulare.TabIndex = 8;
            this.labelCellulare.Text = "Mobile";
            this.labelCellulare.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelEmail
            // 
            this.labelEmail.Location = new System.Drawing.Point(7, 126);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(82, 17);
            this.labelEmail.TabIndex = 10;
            this.labelEmail.Text = "EMail";
            this.labelEmail.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelNote
            // 
            this.labelNote.Location = new System.Drawing.Point(7, 156);
            this.labelNote.Name = "labelNote";
            this.labelNote.Size = new System.Drawing.Size(82, 20);
            this.labelNote.TabIndex = 12;
            this.labelNote.Text = "Notes";
            this.labelNote.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxCognome
            // 
            this.textBoxCognome.Location = new System.Drawing.Point(89, 48);
            this.textBoxCognome.Name = "textBoxCognome";
            this.textBoxCognome.Size = new System.Drawing.Size(149, 20);
            this.textBoxCognome.TabIndex = 0;
            // 
            // textBoxNome
            // 
            this.textBoxNome.Location = new System.Drawing.Point(316, 48);
            this.textBoxNome.Name = "textBoxNome";
            this.textBoxNome.Size = new System.Drawing.Size(149, 20);
            this.textBoxNome.TabIndex = 2;
            // 
            // textBoxID
            // 
            this.textBoxID.Location = new System.Drawing.Point(316, 19);
            this.textBoxID.Name = "textBoxID";
            this.textBoxID.Size = new System.Drawing.Size(149, 20);
            this.textBoxID.TabIndex = 4;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(183, 588);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(282, 588);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxEta
            // 
            this.textBoxEta.Enabled = false;
            this.textBoxEta.Location = new System.Drawing.Point(92, 48);
            this.textBoxEta.Name = "textBoxEta";
            this.textBoxEta.Size = new System.Drawing.Size(50, 20);
            this.textBoxEta.TabIndex = 3;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new System.Drawing.Point(93, 19);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(104, 20);
            this.dateTimePicker1.TabIndex = 1;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // textBoxAltezza
            // 
            this.textBoxAltezza.Location = new System.Drawing.Point(93, 118);
            this.textBoxAltezza.Name = "textBoxAltezza";
            this.textBoxAltezza.Size = new System.Drawing.Size(50, 20);
            this.textBoxAltezza.TabIndex = 7;
            // 
            // textBoxPeso
            // 
            this.textBoxPeso.Location = new System.Drawing.Point(93, 156);
            this.textBoxPeso.Name = "textBoxPeso";
            this.textBoxPeso.Size = new System.Drawing.Size(50, 20);
            this.textBoxPeso.TabIndex = 10;
            // 
            // textBoxCardioMin
            // 
            this.textBoxCardioMin.Location = new System.Drawing.Point(372, 118);
            this.textBoxCardioMin.Name = "textBoxCardioMin";
            this.textBoxCardioMin.Size = new System.Drawing.Size(50, 20);
            this.textBoxCardioMin.TabIndex = 13;
            this.textBoxCardioMin.TextChanged += new System.EventHandler(this.textBoxCardioMin_TextChanged);
            this.textBoxCardioMin.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCardioMin_Validating);
            // 
            // textBoxCardioMax
            // 
            this.textBoxCardioMax.Location = new System.Drawing.Point(372, 156);
            this.textBoxCardioMax.Name = "textBoxCardioMax";
            this.textBoxCardioMax.Size = new System.Drawing.Size(50, 20);
            this.textBoxCardioMax.TabIndex = 15;
            this.textBoxCardioMax.TextChanged += new System.EventHandler(this.textBoxCardioMax_TextChanged);
            this.textBoxCardioMax.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCardioMax_Validating);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkStato);
            this.groupBox1.Controls.Add(this.textBoxID);
            this.groupBox1.Controls.Add(this.labelCognome);
            this.groupBox1.Controls.Add(this.labelNome);
            this.groupBox1.Controls.Add(this.labelID);
            this.groupBox1.Controls.Add(this.textBoxCognome);
            this.groupBox1.Controls.Add(this.textBoxNome);
            this.groupBox1.Location = new System.Drawing.Point(12, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(493, 77);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // chkStato
            // 
            this.chkStato.AutoSize = true;
            this.chkStato.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkStato.Location = new System.Drawing.Point(41, 21);
            this.chkStato.Name = "chkStato";
            this.chkStato.Size = new System.Drawing.Size(97, 17);
            this.chkStato.TabIndex = 24;
            this.chkStato.Text = "Paziente Attivo";
            this.chkStato.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.textBoxFCMaxTeorico);
            this.groupBox2.Controls.Add(this.labelFCMaxTeorico);
            this.groupBox2.Controls.Add(this.checkBoxFCMaxReal);
            this.groupBox2.Controls.Add(this.textBoxFCMaxReale);
            this.groupBox2.Controls.Add(this.labelFCMaxReale);
            this.groupBox2.Controls.Add(this.labelCardioMinPerc);
            this.groupBox2.Controls.Add(this.labelCardioMaxPerc);
            this.groupBox2.Controls.Add(this.textBoxCardioMaxPerc);
            this.groupBox2.Controls.Add(this.textBoxCardioMinPerc);
            this.groupBox2.Controls.Add(this.comboBoxGender);
            this.groupBox2.Controls.Add(this.comboBoxWeightUnit);
            this.groupBox2.Controls.Add(this.comboBoxHeightUnit);
            this.groupBox2.Controls.Add(this.textBoxPeso);
            this.groupBox2.Controls.Add(this.labelNascita);
            this.groupBox2.Controls.Add(this.labelSesso);
            this.groupBox2.Controls.Add(this.textBoxCardioMax);
            this.groupBox2.Controls.Add(this.labelAltezza);
            this.groupBox2.Controls.Add(this.textBoxCardioMin);
            this.groupBox2.Controls.Add(this.labelPeso);
            this.groupBox2.Controls.Add(this.labelEta);
            this.groupBox2.Controls.Add(this.textBoxAltezza);
            this.groupBox2.Controls.Add(this.labelCardioMin);
            this.groupBox2.Controls.Add(this.labelCardioMax);
            this.groupBox2.Controls.Add(this.dateTimePicker1);
            this.groupBox2.Controls.Add(this.textBoxEta);
            this.groupBox2.Location = new System.Drawing.Point(12, 86);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(493, 192);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            // 
            // textBoxFCMaxTeorico
            // 
            this.textBoxFCMaxTeorico.Enabled = false;
            this.textBoxFCMaxTeorico.Location = new System.Drawing.Point(370, 81);
            this.textBoxFCMaxTeorico.Name = "textBoxFCMaxTeorico";
            this.textBoxFCMaxTeorico.Size = new System.Drawing.Size(50, 20);
            this.textBoxFCMaxTeorico.TabIndex = 25;
            // 
            // labelFCMaxTeorico
            // 
            this.labelFCMaxTeorico.Location = new System.Drawing.Point(171, 83);
            this.labelFCMaxTeorico.Name = "labelFCMaxTeorico";
            this.labelFCMaxTeorico.Size = new System.Drawing.Size(189, 17);
            this.labelFCMaxTeorico.TabIndex = 24;
            this.labelFCMaxTeorico.Text = "FC Max Teorico";
            this.labelFCMaxTeorico.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // checkBoxFCMaxReal
            // 
            this.checkBoxFCMaxReal.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxFCMaxReal.Location = new System.Drawing.Point(221, 21);
            this.checkBoxFCMaxReal.Name = "checkBoxFCMaxReal";
            this.checkBoxFCMaxReal.Size = new System.Drawing.Size(201, 17);
            this.checkBoxFCMaxReal.TabIndex = 23;
            this.checkBoxFCMaxReal.Text = "Use FC Max Real";
            this.checkBoxFCMaxReal.UseVisualStyleBackColor = true;
            this.checkBoxFCMaxReal.CheckedChanged += new System.EventHandler(this.checkBoxFCMaxReal_CheckedChanged);
            // 
            // textBoxFCMaxReale
            // 
            this.textBoxFCMaxReale.Location = new System.Drawing.Point(370, 52);
            this.textBoxFCMaxReale.Name = "textBoxFCMaxReale";
            this.textBoxFCMaxReale.Size = new System.Drawing.Size(50, 20);
            this.textBoxFCMaxReale.TabIndex = 21;
            this.textBoxFCMaxReale.Validated += new System.EventHandler(this.textBoxFCMaxReale_Validated);
            // 
            // labelFCMaxReale
            // 
            this.labelFCMaxReale.Location = new System.Drawing.Point(199, 54);
            this.labelFCMaxReale.Name = "labelFCMaxReale";
            this.labelFCMaxReale.Size = new System.Drawing.Size(161, 17);
            this.labelFCMaxReale.TabIndex = 20;
            this.labelFCMaxReale.Text = "FC Max Reale";
            this.labelFCMaxReale.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCardioMinPerc
            // 
            this.labelCardioMinPerc.Location = new System.Drawing.Point(463, 122);
            this.labelCardioMinPerc.Name = "labelCardioMinPerc";
            this.labelCardioMinPerc.Size = new System.Drawing.Size(16, 13);
            this.labelCardioMinPerc.TabIndex = 18;
            this.labelCardioMinPerc.Text = "%";
            this.labelCardioMinPerc.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCardioMaxPerc
            // 
            this.labelCardioMaxPerc.Location = new System.Drawing.Point(463, 158);
            this.labelCardioMaxPerc.Name = "labelCardioMaxPerc";
            this.labelCardioMaxPerc.Size = new System.Drawing.Size(16, 17);
            this.labelCardioMaxPerc.TabIndex = 19;
            this.labelCardioMaxPerc.Text = "%";
            this.labelCardioMaxPerc.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxCardioMaxPerc
            // 
            this.textBoxCardioMaxPerc.Location = new System.Drawing.Point(428, 156);
            this.textBoxCardioMaxPerc.Name = "textBoxCardioMaxPerc";
            this.textBoxCardioMaxPerc.Size = new System.Drawing.Size(37, 20);
            this.textBoxCardioMaxPerc.TabIndex = 17;
            this.textBoxCardioMaxPerc.TextChanged += new System.EventHandler(this.textBoxCardioMaxPerc_TextChanged);
            this.textBoxCardioMaxPerc.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCardioMaxPerc_Validating);
            // 
            // textBoxCardioMinPerc
            // 
            this.textBoxCardioMinPerc.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.textBoxCardioMinPerc.Location = new System.Drawing.Point(428, 118);
            this.textBoxCardioMinPerc.Name = "textBoxCardioMinPerc";
            this.textBoxCardioMinPerc.Size = new System.Drawing.Size(37, 20);
            this.textBoxCardioMinPerc.TabIndex = 16;
            this.textBoxCardioMinPerc.TextChanged += new System.EventHandler(this.textBoxCardioMinPerc_TextChanged);
            this.textBoxCardioMinPerc.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxCardioMinPerc_Validating);
            // 
            // comboBoxGender
            // 
            this.comboBoxGender.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxGender.FormattingEnabled = true;
            this.comboBoxGender.Items.AddRange(new object[] {
            "M",
            "F"});
            this.comboBoxGender.Location = new System.Drawing.Point(93, 81);
            this.comboBoxGender.Name = "comboBoxGender";
            this.comboBoxGender.Size = new System.Drawing.Size(50, 21);
            this.comboBoxGender.TabIndex = 5;
            // 
            // comboBoxWeightUnit
            // 
            this.comboBoxWeightUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWeightUnit.FormattingEnabled = true;
            this.comboBoxWeightUnit.Items.AddRange(new object[] {
            "kg",
            "lbs"});
            this.comboBoxWeightUnit.Location = new System.Drawing.Point(149, 156);
            this.comboBoxWeightUnit.Name = "comboBoxWeightUnit";
            this.comboBoxWeightUnit.Size = new System.Drawing.Size(93, 21);
            this.comboBoxWeightUnit.TabIndex = 11;
            // 
            // comboBoxHeightUnit
            // 
            this.comboBoxHeightUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHeightUnit.FormattingEnabled = true;
            this.comboBoxHeightUnit.Items.AddRange(new object[] {
            "m",
            "cm",
            "ft"});
            this.comboBoxHeightUnit.Location = new System.Drawing.Point(149, 118);
            this.comboBoxHeightUnit.Name = "comboBoxHeightUnit";
            this.comboBoxHeightUnit.Size = new System.Drawing.Size(93, 21);
            this.comboBoxHeightUnit.TabIndex = 8;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.textBoxNote);
            this.groupBox3.Controls.Add(this.textBoxEmail);
            this.groupBox3.Controls.Add(this.textBoxCellulare);
            this.groupBox3.Controls.Add(this.textBoxTelefono);
            this.groupBox3.Controls.Add(this.textBoxCitta);
            this.groupBox3.Controls.Add(this.textBoxCAP);
            this.groupBox3.Controls.Add(this.textBoxIndirizzo);
            this.groupBox3.Controls.Add(this.labelCAP);
            this.groupBox3.Controls.Add(this.labelIndirizzo);
            this.groupBox3.Controls.Add(this.labelCitta);
            this.groupBox3.Controls.Add(this.labelTelefono);
            this.groupBox3.Controls.Add(this.labelCellulare);
            this.groupBox3.Controls.Add(this.labelNote);
            this.groupBox3.Controls.Add(this.labelEmail);
            this.groupBox3.Location = new System.Drawing.Point(12, 281);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(493, 197);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            // 
            // textBoxNote
            // 
            this.textBoxNote.Location = new System.Drawing.Point(93, 156);
            this.textBoxNote.Name = "textBoxNote";
            this.textBoxNote.Size = new System.Drawing.Size(386, 20);
            this.textBoxNote.TabIndex = 13;
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.Location = new System.Drawing.Point(93, 123);
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.Size = new System.Drawing.Size(149, 20);
            this.textBoxEmail.TabIndex = 11;
            // 
            // textBoxCellulare
            // 
            this.textBoxCellulare.Location = new System.Drawing.Point(330, 91);
            this.textBoxCellulare.Name = "textBoxCellulare";
            this.textBoxCellulare.Size = new System.Drawing.Size(149, 20);
            this.textBoxCellulare.TabIndex = 9;
            // 
            // textBoxTelefono
            // 
            this.textBoxTelefono.Location = new System.Drawing.Point(93, 91);
            this.textBoxTelefono.Name = "textBoxTelefono";
            this.textBoxTelefono.Size = new System.Drawing.Size(149, 20);
            this.textBoxTelefono.TabIndex = 7;
            // 
            // textBoxCitta
            // 
            this.textBoxCitta.Location = new System.Drawing.Point(330, 20);
            this.textBoxCitta.Name = "textBoxCitta";
            this.textBoxCitta.Size = new System.Drawing.Size(149, 20);
            this.textBoxCitta.TabIndex = 3;
            // 
            // textBoxCAP
            // 
            this.textBoxCAP.Location = new System.Drawing.Point(93, 57);
            this.textBoxCAP.Name = "textBoxCAP";
            this.textBoxCAP.Size = new System.Drawing.Size(149, 20);
            this.textBoxCAP.TabIndex = 5;
            // 
            // textBoxIndirizzo
            // 
            this.textBoxIndirizzo.Location = new System.Drawing.Point(93, 17);
            this.textBoxIndirizzo.Name = "textBoxIndirizzo";
            this.textBoxIndirizzo.Size = new System.Drawing.Size(149, 20);
            this.textBoxIndirizzo.TabIndex = 1;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cmbMacchinaAssegnata);
            this.groupBox4.Controls.Add(this.lblNomeMacchina);
            this.groupBox4.Controls.Add(this.cmbMachineType);
            this.groupBox4.Controls.Add(this.cmbTestList);
            this.groupBox4.Controls.Add(this.lblStandardTest);
            this.groupBox4.Location = new System.Drawing.Point(12, 480);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(493, 91);
            this.groupBox4.TabIndex = 5;
            this.groupBox4.TabStop = false;
            // 
            // cmbMacchinaAssegnata
            // 
            this.cmbMacchinaAssegnata.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMacchinaAssegnata.FormattingEnabled = true;
            this.cmbMacchinaAssegnata.Location = new System.Drawing.Point(229, 55);
            this.cmbMacchinaAssegnata.Name = "cmbMacchinaAssegnata";
            this.cmbMacchinaAssegnata.Size = new System.Drawing.Size(250, 21);
            this.cmbMacchinaAssegnata.TabIndex = 4;
            // 
            // lblNomeMacchina
            // 
            this.lblNomeMacchina.Location = new System.Drawing.Point(11, 58);
            this.lblNomeMacchina.Name = "lblNomeMacchina";
            this.lblNomeMacchina.Size = new System.Drawing.Size(212, 13);
            this.lblNomeMacchina.TabIndex = 3;
            this.lblNomeMacchina.Text = "Nome Macchina Assegnata:";
            this.lblNomeMacchina.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbMachineType
            // 
            this.cmbMachineType.FormattingEnabled = true;
            this.cmbMachineType.Location = new System.Drawing.Point(95, 19);
            this.cmbMachineType.Name = "cmbMachineType";
            this.cmbMachineType.Size = new System.Drawing.Size(128, 21);
            this.cmbMachineType.TabIndex = 2;
            this.cmbMachineType.SelectedIndexChanged += new System.EventHandler(this.cmbMachineType_SelectedIndexChanged);
            // 
            // cmbTestList
            // 
            this.cmbTestList.FormattingEnabled = true;
            this.cmbTestList.Location = new System.Drawing.Point(229, 19);
            this.cmbTestList.Name = "cmbTestList";
            this.cmbTestList.Size = new System.Drawing.Size(250, 21);
            this.cmbTestList.TabIndex = 1;
            // 
            // lblStandardTest
            // 
            this.lblStandardTest.Location = new System.Drawing.Point(11, 22);
            this.lblStandardTest.Name = "lblStandardTest";
            this.lblStandardTest.Size = new System.Drawing.Size(78, 13);
            this.lblStandardTest.TabIndex = 0;
            this.lblStandardTest.Text = "Test di default";
            this.lblStandardTest.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // AnagraficaPaziente
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(519, 622);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AnagraficaPaziente";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AnagraficaPaziente";
            this.Load += new System.EventHandler(this.AnagraficaPaziente_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
