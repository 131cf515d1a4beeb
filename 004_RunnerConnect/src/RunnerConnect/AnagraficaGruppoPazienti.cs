using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Norrozo;

namespace RunnerConnect
{
    public partial class AnagraficaGruppoPazienti : Form
    {
        /// <summary>
        /// modifica/crea un gruppo
        /// </summary>
        public GruppoPazienti EditingGruppo { get; set; }

        /// <summary>
        /// gestione anagrafica
        /// </summary>
        public RunnerKernel Engine { get; set; }

        /// <summary>
        /// modalità selezione paziente nella scheda
        /// </summary>
        public bool SelectionMode { get; set; }

        /// <summary>
        /// il paziente selezionato nella scheda
        /// </summary>
        public Paziente SelectedPaziente { get; set; }

        /// <summary>
        /// Filter key read by UpdateListaPazienti: only "all" and "actives" are tested there, so
        /// any other value, "inactives" included, shows patients whose StatoPaziente is false.
        /// </summary>
        public string PazientiDaMostrare = "actives";

        /// <summary>
        /// The members as ticked so far, IDs joined by '|' like EditingGruppo.ListaPazienti; the
        /// group gets them only on OK.
        /// </summary>
        private string listaPazienti = "";

        public AnagraficaGruppoPazienti()
        {
            InitializeComponent();
        }

        /// <summary>
        /// aggiorna la lista dei pazienti
        /// </summary>
        private void AnagraficaGruppoPazienti_Load(object sender, EventArgs e)
        {
            // Load may run again if the form is shown more than once, so the list is cleared and
            // columns are only added while fewer than two exist.
            listViewPazienti.Items.Clear();

            listViewPazienti.CheckBoxes = true;

            if (listViewPazienti.Columns.Count < 2)
            {
                listViewPazienti.Columns.Add(Engine.Dictionary.Text("ID"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(Engine.Dictionary.Text("Surname"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(Engine.Dictionary.Text("Name"), -1, HorizontalAlignment.Left);
                listViewPazienti.Columns.Add(Engine.Dictionary.Text("Machine Name"), -1, HorizontalAlignment.Left);
            }

            this.Text = Engine.Dictionary.Text("Patients Groups");
            lblGruppoId.Text = Engine.Dictionary.Text("Group ID");
            lblNomeGruppo.Text = Engine.Dictionary.Text("Group Name");
            lblMostraPazienti.Text = Engine.Dictionary.Text("Show Patients");
            rdbTutti.Text = Engine.Dictionary.Text("All");
            rdbAttivi.Text = Engine.Dictionary.Text("Actives");
            rdbDisattivi.Text = Engine.Dictionary.Text("Not Actives");

            // EditingGruppo must be set before the form loads; a null group throws here.
            txtGruppoId.Text = EditingGruppo.ID;
            // A group that already has a name keeps it: the name box becomes read-only and OK only
            // rewrites the member list.
            if (!String.IsNullOrEmpty(EditingGruppo.NomeGruppo))
            {
                txtNomeGruppo.Text = EditingGruppo.NomeGruppo;
                txtNomeGruppo.ReadOnly = true;
            }
            else
            {
                txtNomeGruppo.Text = "";
                txtNomeGruppo.ReadOnly = false;
            }

            buttonOk.Text = Engine.Dictionary.Text("OK");
            buttonCancel.Text = Engine.Dictionary.Text("Cancel");


            // Filled with the current filter, which starts as "actives" to match rdbAttivi being
            // checked in the designer.
            listaPazienti = EditingGruppo.ListaPazienti ?? "";
            UpdateListaPazienti(PazientiDaMostrare);
        }

        private void UpdateListaPazienti(string stato)
        {
            // Stays false for "inactives" and for any unknown key, so those select patients whose
            // StatoPaziente is false.
            bool statoBene = false;
            if (stato == "actives")
            {
                statoBene = true;
            }

            // The ticks of the rows shown so far are kept before the rows are rebuilt.
            List<string> ids = new List<string>(listaPazienti.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (ListViewItem item in listViewPazienti.Items)
            {
                ids.Remove(item.Text);
                if (item.Checked)
                    ids.Add(item.Text);
            }
            listaPazienti = String.Join("|", ids.ToArray());

            listViewPazienti.Items.Clear();

            foreach (Paziente p in Engine.Anagrafica)
            {
                // "all" skips the state test; otherwise the patient state must equal the wanted
                // flag.
                if (stato == "all" || statoBene == p.StatoPaziente)
                {
                    var i = new ListViewItem(p.ID);

                    i.ImageIndex = 0;
                    // Ticks are rebuilt from the members ticked so far, so a filter change keeps
                    // the ticks changed on screen.
                    i.Checked = IsPatientInGroup(p);

                    i.SubItems.Add(p.Cognome);
                    i.SubItems.Add(p.Nome);
                    // Throws if a patient has no assigned machine name, since Trim is called on it
                    // directly.
                    i.SubItems.Add(p.NomeMacchinaAssegnata.Trim());

                    listViewPazienti.Items.Add(i);
                }
            }

            // Columns fit their header text, not the row contents.
            listViewPazienti.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        private bool IsPatientInGroup(Paziente p)
        {
            // Members are stored as IDs joined by '|', e.g. "P1|P7|P9"; an exact match of the
            // whole ID is needed, so "P1" does not match "P10".
            if (String.IsNullOrEmpty(listaPazienti))
                return false;
            else if (Array.IndexOf(listaPazienti.Split('|'), p.ID) >= 0)
                return true;

            return false;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // buttonOk has no DialogResult of its own: a name sets OK and closes the dialog. An
            // empty name is refused: the message is shown and the dialog stays open, since a
            // group without a name cannot be saved to groups-db.txt.
            if (!String.IsNullOrEmpty(txtNomeGruppo.Text))
            {
                // Every patient is listed, with the ticks kept, so that members hidden by the
                // current filter stay in the group.
                UpdateListaPazienti("all");
                if (!String.IsNullOrEmpty(EditingGruppo.NomeGruppo))
                {
                    // Builds "A|B|C" from the checked rows.
                    StringBuilder ids = new StringBuilder();
                    string delimiter = string.Empty;

                    foreach (var item in listViewPazienti.Items)
                    {
                        ListViewItem item1 = (ListViewItem)item;
                        if (item1.Checked)
                        {
                            ids.Append(delimiter);
                            ids.Append(item1.Text);
                            delimiter = "|";
                        }
                    }

                    EditingGruppo.ListaPazienti = ids.ToString();
                }
                else
                {
                    StringBuilder ids = new StringBuilder();
                    string delimiter = string.Empty;

                    foreach (var item in listViewPazienti.Items)
                    {
                        ListViewItem item1 = (ListViewItem)item;
                        if (item1.Checked)
                        {
                            ids.Append(delimiter);
                            ids.Append(item1.Text);
                            delimiter = "|";
                        }
                    }

                    EditingGruppo.NomeGruppo = txtNomeGruppo.Text;
                    EditingGruppo.ListaPazienti = ids.ToString();
                }
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(Engine.Dictionary.Text("Group name is empty."), Engine.Dictionary.Text("Attention!!!"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void rdbTutti_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the button turning on and the one turning off, so the
            // list may be rebuilt twice per click.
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
    }
}
