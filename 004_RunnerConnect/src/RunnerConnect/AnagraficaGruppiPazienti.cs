/*
 * Shows the patient groups held by Engine.AnagraficaGruppi, each with its members' names, and lets
 * the user add, edit or delete groups through the AnagraficaGruppoPazienti dialog. With
 * SelectionMode set, the editing buttons are disabled, and a double-click or OK stores the chosen
 * group in SelectedGruppoPaziente instead. Engine and SelectionMode must be set before the form is
 * shown, because the Load handler reads both. Rows are rebuilt from the collection after every
 * change, so a row's index is also the group's index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Norrozo;

namespace RunnerConnect
{
    public partial class AnagraficaGruppiPazienti : Form
    {


        public AnagraficaGruppiPazienti()
        {
            InitializeComponent();
        }

        private void AnagraficaGruppiPazienti_Load(object sender, EventArgs e)
        {
            listViewGruppi.Items.Clear();

            // Headers are added only while fewer than two exist, so loading again does not
            // duplicate them.
            if (listViewGruppi.Columns.Count < 2)
            {
                listViewGruppi.Columns.Add(Engine.Dictionary.Text("ID"), -1, HorizontalAlignment.Left);
                listViewGruppi.Columns.Add(Engine.Dictionary.Text("Group Name"), -1, HorizontalAlignment.Left);
                listViewGruppi.Columns.Add(Engine.Dictionary.Text("Patients"), -1, HorizontalAlignment.Left);
            }

            // Forma object dialog box
            this.Text = Engine.Dictionary.Text("Database");

            // Bottoni
            buttonAdd.Text = Engine.Dictionary.Text("Add");
            buttonEdit.Text = Engine.Dictionary.Text("Edit");
            buttonRemove.Text = Engine.Dictionary.Text("Delete");
            buttonOk.Text = Engine.Dictionary.Text("OK");
            buttonCancel.Text = Engine.Dictionary.Text("Cancel");

            UpdateListaGruppi();

            // Only selection remains possible, through a double-click or OK.
            if (SelectionMode)
            {
                buttonAdd.Enabled = false;
                buttonRemove.Enabled = false;
                buttonEdit.Enabled = false;
            }
        }

        RunnerKernel engine = null;
        public RunnerKernel Engine
        {
            get { return engine; }
            set { engine = value; }
        }

        /// <summary>
        /// Clears and refills the list in collection order; the handlers below depend on this to
        /// use a selected row index as an index into AnagraficaGruppi.
        /// </summary>
        private void UpdateListaGruppi()
        {
            listViewGruppi.Items.Clear();

            foreach (GruppoPazienti gp in Engine.AnagraficaGruppi)
            {
                ListViewItem i = new ListViewItem(gp.ID);
                i.ImageIndex = 0;
                i.SubItems.Add(gp.NomeGruppo);
                i.SubItems.Add(ListaGruppiIdToListaDettagliata(gp.ListaPazienti));
                listViewGruppi.Items.Add(i);
            }

            listViewGruppi.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }
        bool selectionMode = false;
        public bool SelectionMode
        {
            get { return selectionMode; }
            set { selectionMode = value; }
        }
        /// <summary>
        /// listaPaz holds patient IDs separated by "|", each looked up in Engine.Anagrafica and
        /// shown as "ID Cognome Nome", joined by "; ". An unknown ID makes the lookup return null,
        /// the formatting throws, and the catch leaves that patient's text out. Null or empty input
        /// gives an empty string.
        /// </summary>
        private string ListaGruppiIdToListaDettagliata(string listaPaz)
        {
            if (!String.IsNullOrEmpty (listaPaz))
            {
                StringBuilder sb = new StringBuilder();
                string sep = string.Empty;

                // Spezza la stringa per i separatori delle persone
                string[] patIds = listaPaz.Split('|');
                if (patIds.Length > 0)
                {
                    foreach (string s in patIds)
                    {
                        try
                        {
                            Paziente p = Engine.Anagrafica.GetPatientFromId(s);
                            sb.Append(sep);
                            sb.Append(String.Format("{0} {1} {2}", p.ID, p.Cognome, p.Nome));
                            sep = "; ";
                        }
                        catch
                        {
                        }
                    }

                    return sb.ToString();
                }
            }

            else return "";
            return "";
        }

        #region Bottoni
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            AnagraficaGruppoPazienti dlg = new AnagraficaGruppoPazienti();
            dlg.EditingGruppo = new GruppoPazienti();
            dlg.Engine = Engine;

            // The new group gets its ID before the dialog opens, but joins the collection only if
            // the dialog returns OK.
            dlg.EditingGruppo.ID = Engine.AnagraficaGruppi.NextID;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Engine.AnagraficaGruppi.Add(dlg.EditingGruppo);
            }
            UpdateListaGruppi();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            EditSelectedItem();
        }

        private void listViewGruppi_DoubleClick(object sender, EventArgs e)
        {
            if (!SelectionMode)
                EditSelectedItem();
            else
            {
                if (listViewGruppi.SelectedIndices.Count > 0)
                {
                    // Row index equals collection index because UpdateListaGruppi fills rows in
                    // collection order; closing with OK hands the choice to the caller.
                    SelectedGruppoPaziente = Engine.AnagraficaGruppi[listViewGruppi.SelectedIndices[0]];
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        GruppoPazienti selectedGruppoPaziente = null;
        public GruppoPazienti SelectedGruppoPaziente
        {
            get { return selectedGruppoPaziente; }
            set { selectedGruppoPaziente = value; }
        }

        /// <summary>
        /// The dialog receives the stored group object itself, and its result is not checked; the
        /// list is refreshed after it closes.
        /// </summary>
        private void EditSelectedItem()
        {
            if (listViewGruppi.SelectedIndices.Count > 0)
            {
                AnagraficaGruppoPazienti dlg = new AnagraficaGruppoPazienti();
                dlg.EditingGruppo = Engine.AnagraficaGruppi[listViewGruppi.SelectedIndices[0]];
                dlg.Engine = Engine;

                dlg.ShowDialog();

                UpdateListaGruppi();
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (listViewGruppi.SelectedIndices.Count > 0)
            {
                if (MessageBox.Show(Engine.Dictionary.Text("Are you sure you want to remove record ?"), Engine.Dictionary.Text("Confirm removal"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Removes by position, and only after a Yes to the confirmation.
                    Engine.AnagraficaGruppi.RemoveAt(listViewGruppi.SelectedIndices[0]);
                    UpdateListaGruppi();
                }
            }
        }

        /// <summary>
        /// The designer sets this button's DialogResult to OK, so the form closes after this runs;
        /// outside selection mode, or with no row selected, SelectedGruppoPaziente keeps its
        /// previous value.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (SelectionMode)
            {
                if (listViewGruppi.SelectedIndices.Count > 0)
                {
                    SelectedGruppoPaziente = Engine.AnagraficaGruppi[listViewGruppi.SelectedIndices[0]];
                }
            }
        }
        #endregion
    }
}
