/*
 * Dialog that lists the test protocols held in Engine.Test, optionally narrowed to one type, and
 * either reports the chosen one through SelectedTest or lets the user duplicate, edit and delete
 * protocols. Each protocol lives as "<name>.pro" beside the executable, so every change writes or
 * deletes that file and then refreshes the list. Engine must be set before the form loads, because
 * loading, filling the list and all buttons dereference it. In selection mode the edit buttons are
 * disabled and an extra manual entry heads the list.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RunnerConnect
{
	using Norrozo;
	
	// Form Protocolli
	public partial class Protocolli : Form
	{
		private Norrozo.RunnerKernel engine;
		private string selectedTest;
		private bool testSelectionMode;

		public Protocolli()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Must be assigned before the dialog is shown; Protocolli_Load reads its Dictionary and
		/// TestFilter at once.
		/// </summary>
		public Norrozo.RunnerKernel Engine {
			get {
				return engine;
			}
			set {
				engine = value;
			}
		}
		
		/// <summary>
		/// Written only when OK or a double-click finds a selected row; it is empty for the manual
		/// entry and otherwise keeps its previous value.
		/// </summary>
		public string SelectedTest {
			get {
				return selectedTest;
			}
			set {
				selectedTest = value;
			}
		}
		
		public bool TestSelectionMode {
			get {
				return testSelectionMode;
			}
			set {
				testSelectionMode = value;
			}
		}
		
		private void Protocolli_Load(object sender, EventArgs e)
		{
			Text = Engine.Dictionary.Text("Protocols");
			labelFiltro.Text = Engine.Dictionary.Text("Filter");
			buttonAdd.Text = Engine.Dictionary.Text("Duplicate");
			buttonEdit.Text = Engine.Dictionary.Text("Edit");
			buttonDelete.Text = Engine.Dictionary.Text("Delete");
			if(listViewProtocolli.Columns.Count < 2)
				listViewProtocolli.Columns.Add(Engine.Dictionary.Text("Protocol"), listViewProtocolli.Width - 40, HorizontalAlignment.Left);
		    
			// An engine-wide filter fixes the type and locks the combo, so the user cannot widen
			// the list.
			if(!String.IsNullOrEmpty(Engine.TestFilter)) {	                
				comboBoxFiltro.Text = Engine.TestFilter;
				comboBoxFiltro.Enabled = false;
			}
			if(TestSelectionMode) {
				buttonAdd.Enabled = false;
				buttonDelete.Enabled = false;
				buttonEdit.Enabled = false;
			}
			FillList();
		}
	    
		/// <summary>
		/// Built from the translated word between asterisks; TestSelection compares against this
		/// exact text to recognise the manual row.
		/// </summary>
		String ManualModeTest
		{
			get {
				return "** " + Engine.Dictionary.Text("MANUAL") + " **";
			}
		}
	    
		/// <summary>
		/// Rebuilds the list from scratch; an empty filter shows every protocol, otherwise Tipo
		/// must match the combo text exactly.
		/// </summary>
		void FillList() {
			listViewProtocolli.Items.Clear();
			if(TestSelectionMode) {
				ListViewItem item0 = new ListViewItem(ManualModeTest);
				listViewProtocolli.Items.Add(item0);
			}
			foreach(Norrozo.TestProtocollo p in Engine.Test) {
				if(String.IsNullOrEmpty(comboBoxFiltro.Text) || comboBoxFiltro.Text == p.Tipo) {
					ListViewItem item = new ListViewItem(p.Nome);
					listViewProtocolli.Items.Add(item);
				}
			}
		}
		
		/// <summary>
		/// The OK button already carries DialogResult.OK, so the form closes on its own after the
		/// selection is recorded.
		/// </summary>
		void buttonOK_Click(object sender, EventArgs e)
		{
			TestSelection();
		}
		
		/// <summary>
		/// A double-click is not a dialog button, so it sets the result and closes the form itself.
		/// </summary>
		void listViewProtocolli_DoubleClick(object sender, EventArgs e)
		{
			TestSelection();
			DialogResult = DialogResult.OK;
			Close();
		}
		
		/// <summary>
		/// Uses only the first selected row; the manual row is mapped back to an empty string.
		/// </summary>
		void TestSelection() {
			if(listViewProtocolli.SelectedItems.Count > 0) {
				SelectedTest = listViewProtocolli.Items[listViewProtocolli.SelectedIndices[0]].Text.Trim();
				if(SelectedTest == ManualModeTest)
					SelectedTest = string.Empty;
			}	
		}
		
		void comboBoxFiltro_SelectedIndexChanged(object sender, EventArgs e)
		{
			FillList();
		}
		
		/// <summary>
		/// Duplicates the selected protocol's file under the first free name "&lt;name&gt;
		/// (n).pro", counting n from 1, e.g. "Ramp (2).pro" when "Ramp (1).pro" exists, then opens
		/// the editor on it.
		/// </summary>
		void buttonAdd_Click(object sender, EventArgs e)
		{
			if(listViewProtocolli.SelectedIndices.Count > 0) {
				
				int i = listViewProtocolli.SelectedIndices[0];
				string RelPath = listViewProtocolli.Items[i].Text.Trim();
				
				string TestPathSorgente = Path.Combine(
					Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
					String.Format("{0}.pro", RelPath));
				
				string TestPathDestinazione;
				int num = 1;
				do {
					TestPathDestinazione = Path.Combine(
						Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
						String.Format("{0} ({1}).pro", RelPath, num++));
				} while(File.Exists(TestPathDestinazione));
				// The source file is read whole and written whole to the new name.
				Norrozo.FilesManagement.WriteContentAsFile(TestPathDestinazione, Norrozo.FilesManagement.ContentOfFile(TestPathSorgente));
				
				try {
					ProtocolliOnCSV bll = new ProtocolliOnCSV();
					Engine.Test.Add(bll.LoadFromFile(TestPathDestinazione));
				} catch {
				}
				
				// Edits the last entry of Engine.Test, which is the copy just appended when its
				// load succeeded.
				EditProtocollo(Engine.Test[Engine.Test.Count - 1]);
			}
		}
		
		void buttonEdit_Click(object sender, EventArgs e)
		{
			if(listViewProtocolli.SelectedIndices.Count > 0) {
				
				int i = listViewProtocolli.SelectedIndices[0];
				string nomeTest = listViewProtocolli.Items[i].Text.Trim();
				// Looks the protocol up by its trimmed name; afterwards the same row index is
				// reselected, even though the edit has refilled the list.
				EditProtocollo(Engine.Test.Find(nomeTest));
				listViewProtocolli.Items[i].Selected = true;
				listViewProtocolli.Focus();
			}			
		}

		/// <summary>
		/// The Protocollo dialog changes pt in place when OK is pressed, so the old name is kept
		/// first to tell a rename from a plain save.
		/// </summary>
		void EditProtocollo(Norrozo.TestProtocollo pt) {
			pt.Nome = pt.Nome.Trim();
			string old = pt.Nome;
			Protocollo p = new Protocollo();
			p.Test = pt;
			p.Engine = Engine;
			if(p.ShowDialog() == DialogResult.OK) {
				string TestPath;
				string OldPath = null;
				if(old != pt.Nome) {
					// Deve rinominare, cancella la vecchia
					TestPath = Path.Combine(
						Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
						String.Format("{0}.pro", old));
					// A rename deletes the old file once the new one is saved, so there is never
					// more than one file per protocol and a name that cannot be saved loses none.
					// A change of case alone may name the same file, so that one goes first.
					if(String.Equals(old, pt.Nome, StringComparison.OrdinalIgnoreCase))
						File.Delete(TestPath);
					else
						OldPath = TestPath;
				}
				
				TestPath = Path.Combine(
					Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
					String.Format("{0}.pro", pt.Nome));

				// A rename to another protocol's name would write over its file: it is refused, and
				// the reload below gives back the protocol as it was saved.
				if(OldPath != null && File.Exists(TestPath)) {
					MessageBox.Show(Engine.Dictionary.Text("A protocol with this name already exists."), Engine.Dictionary.Text("Protocol"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				} else {
					ProtocolliOnCSV bll = new ProtocolliOnCSV();
					bll.SaveToFile(p.Test, TestPath);
					if(OldPath != null && File.Exists(TestPath))
						File.Delete(OldPath);
				}

				// Reloads the protocols from the executable's folder so that Engine.Test matches
				// the files before the list is refilled.
				Engine.LoadProtocolli(Process.GetCurrentProcess().MainModule.FileName);

				FillList();
			}
		}
		
		/// <summary>
		/// After confirmation, deletes the file first and removes the entry from Engine.Test only
		/// if the file existed; any exception is swallowed, leaving the list as it was.
		/// </summary>
		void buttonDelete_Click(object sender, EventArgs e) {
			if(listViewProtocolli.SelectedIndices.Count > 0) {
				
				DialogResult cmd = MessageBox.Show(Engine.Dictionary.Text("Are you sure you want to remove protocol ? The operation cannot be undone."),Engine.Dictionary.Text("Confirm removal"),MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(cmd == DialogResult.Yes) {
					try {
						int i = listViewProtocolli.SelectedIndices[0];
						string nomeTest = listViewProtocolli.Items[i].Text.Trim();
						
						string TestPath = Path.Combine(
							Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
							String.Format("{0}.pro", nomeTest));
						
						if(File.Exists(TestPath)) {
							File.Delete(TestPath);

							Engine.Test.RemoveAt(Engine.Test.FindIndex(nomeTest));

							FillList();
						}
					} catch {
					}
				}
			}	
		}
		/// <summary>
		/// Bound to the label's Click event in the designer, so removing it means removing that
		/// binding too.
		/// </summary>
		void labelFiltro_Click(object sender, EventArgs e)
		{
			
		}
	}
}
