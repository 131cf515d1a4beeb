/*
 * Runs the general setup dialog. On load it fills the language, export and sound lists and the
 * option controls from the RunnerKernel held in Engine, and translates every caption through
 * Engine.Dictionary. Its buttons open child dialogs that share the same Engine. For the patient,
 * group and connection editors, OK saves the edited collection to a text file beside the
 * executable, and any other result reloads the collection from that file. The OK button writes the
 * choices back to Engine and sends the step sound to the machine connections. Engine must be set
 * before the form is shown, and the caller can read ComunicazioniChanged afterwards.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Norrozo;
using System.IO;

namespace RunnerConnect
{
	/// <summary>
	/// Summary description for SetupGenerale.
	/// </summary>
	public class SetupGenerale : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonAnagrafica;
		private System.Windows.Forms.Label labelLingua;
		private System.Windows.Forms.ComboBox comboBoxLingua;
		private System.Windows.Forms.Label labelUnit;
		private System.Windows.Forms.ComboBox comboBoxUnit;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonProtocolli;
		private System.Windows.Forms.ComboBox comboBoxExport;
		private System.Windows.Forms.Label labelExport;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Button buttonComm;
		private System.Windows.Forms.CheckBox checkBoxSearch;
		private System.Windows.Forms.Button buttonLicenza;
		private System.Windows.Forms.Button buttonMacchine;
		/// <summary>
		/// Maps each translated language name shown in comboBoxLingua back to its two-letter code.
		/// LinguaExtended is the reverse map, from code to translated name.
		/// </summary>
		private Hashtable LinguaCode=new Hashtable();
		private Hashtable LinguaExtended=new Hashtable();
		/// <summary>
		/// Same pair of maps for export types: keyed by translated name here, and by the internal
		/// type name in ExportExtended.
		/// </summary>
		private Hashtable ExportCode=new Hashtable();
		private Hashtable ExportExtended=new Hashtable();
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Backing field for Engine.
        /// </summary>
        private Norrozo.RunnerKernel en;
        /// <summary>
        /// Backing field for ComunicazioniChanged. Nothing in this form resets it, so once it is
        /// set it stays true for the life of the form.
        /// </summary>
        private bool eo;
        private ComboBox comboBoxSoundStep;
        private Label labelSoundStep;
        private Button btnGruppiPazienti;
        private NumericUpDown nupBorgMin;
        private Label label1;
        private Label label2;
        private NumericUpDown nupBorgMax;
        private CheckBox checkBoxLimiteEx;
        private CheckBox chkAbilitaDisconnetti;

		public SetupGenerale()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            buttonAnagrafica = new System.Windows.Forms.Button();
            labelLingua = new System.Windows.Forms.Label();
            comboBoxLingua = new System.Windows.Forms.ComboBox();
            labelUnit = new System.Windows.Forms.Label();
            comboBoxUnit = new System.Windows.Forms.ComboBox();
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            buttonProtocolli = new System.Windows.Forms.Button();
            comboBoxExport = new System.Windows.Forms.ComboBox();
            labelExport = new System.Windows.Forms.Label();
            textBoxPassword = new System.Windows.Forms.TextBox();
            labelPassword = new System.Windows.Forms.Label();
            buttonComm = new System.Windows.Forms.Button();
            checkBoxSearch = new System.Windows.Forms.CheckBox();
            buttonLicenza = new System.Windows.Forms.Button();
            buttonMacchine = new System.Windows.Forms.Button();
            comboBoxSoundStep = new System.Windows.Forms.ComboBox();
            labelSoundStep = new System.Windows.Forms.Label();
            btnGruppiPazienti = new System.Windows.Forms.Button();
            nupBorgMin = new System.Windows.Forms.NumericUpDown();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            nupBorgMax = new System.Windows.Forms.NumericUpDown();
            checkBoxLimiteEx = new System.Windows.Forms.CheckBox();
            chkAbilitaDisconnetti = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(nupBorgMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nupBorgMax)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonAnagrafica
            // 
            buttonAnagrafica.Location = new System.Drawing.Point(33, 291);
            buttonAnagrafica.Name = "buttonAnagrafica";
            buttonAnagrafica.Size = new System.Drawing.Size(254, 23);
            buttonAnagrafica.TabIndex = 9;
            buttonAnagrafica.Text = "Anagrafica";
            buttonAnagrafica.UseVisualStyleBackColor = true;
            buttonAnagrafica.Click += new System.EventHandler(this.buttonAnagrafica_Click);
            // 
            // labelLingua
            // 
            labelLingua.Location = new System.Drawing.Point(82, 18);
            labelLingua.Name = "labelLingua";
            labelLingua.Size = new System.Drawing.Size(100, 17);
            labelLingua.TabIndex = 0;
            labelLingua.Text = "Lingua";
            labelLingua.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxLingua
            // 
            comboBoxLingua.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxLingua.FormattingEnabled = true;
            comboBoxLingua.Location = new System.Drawing.Point(188, 14);
            comboBoxLingua.Name = "comboBoxLingua";
            comboBoxLingua.Size = new System.Drawing.Size(67, 21);
            comboBoxLingua.TabIndex = 1;
            // 
            // labelUnit
            // 
            labelUnit.Location = new System.Drawing.Point(82, 44);
            labelUnit.Name = "labelUnit";
            labelUnit.Size = new System.Drawing.Size(100, 17);
            labelUnit.TabIndex = 2;
            labelUnit.Text = "Unita di Misura";
            labelUnit.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxUnit
            // 
            comboBoxUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxUnit.FormattingEnabled = true;
            comboBoxUnit.Items.AddRange(new object[] {
            "Km/h",
            "Mph"});
            comboBoxUnit.Location = new System.Drawing.Point(188, 41);
            comboBoxUnit.Name = "comboBoxUnit";
            comboBoxUnit.Size = new System.Drawing.Size(67, 21);
            comboBoxUnit.TabIndex = 3;
            comboBoxUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxUnit_SelectedIndexChanged);
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(51, 470);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 13;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(198, 470);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 14;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonProtocolli
            // 
            buttonProtocolli.Location = new System.Drawing.Point(33, 349);
            buttonProtocolli.Name = "buttonProtocolli";
            buttonProtocolli.Size = new System.Drawing.Size(254, 23);
            buttonProtocolli.TabIndex = 10;
            buttonProtocolli.Text = "Protocolli";
            buttonProtocolli.UseVisualStyleBackColor = true;
            buttonProtocolli.Click += new System.EventHandler(this.buttonProtocolli_Click);
            // 
            // comboBoxExport
            // 
            comboBoxExport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxExport.FormattingEnabled = true;
            comboBoxExport.Items.AddRange(new object[] {
            "CSV",
            "Print"});
            comboBoxExport.Location = new System.Drawing.Point(188, 68);
            comboBoxExport.Name = "comboBoxExport";
            comboBoxExport.Size = new System.Drawing.Size(67, 21);
            comboBoxExport.TabIndex = 5;
            comboBoxExport.Visible = false;
            // 
            // labelExport
            // 
            labelExport.Location = new System.Drawing.Point(82, 71);
            labelExport.Name = "labelExport";
            labelExport.Size = new System.Drawing.Size(100, 17);
            labelExport.TabIndex = 4;
            labelExport.Text = "Export";
            labelExport.TextAlign = System.Drawing.ContentAlignment.TopRight;
            labelExport.Visible = false;
            // 
            // textBoxPassword
            // 
            textBoxPassword.Location = new System.Drawing.Point(188, 95);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.Size = new System.Drawing.Size(67, 20);
            textBoxPassword.TabIndex = 7;
            textBoxPassword.UseSystemPasswordChar = true;
            // 
            // labelPassword
            // 
            labelPassword.Location = new System.Drawing.Point(85, 98);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new System.Drawing.Size(97, 17);
            labelPassword.TabIndex = 6;
            labelPassword.Text = "Password";
            labelPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // buttonComm
            // 
            buttonComm.Location = new System.Drawing.Point(33, 378);
            buttonComm.Name = "buttonComm";
            buttonComm.Size = new System.Drawing.Size(254, 23);
            buttonComm.TabIndex = 11;
            buttonComm.Text = "Connessioni";
            buttonComm.UseVisualStyleBackColor = true;
            buttonComm.Click += new System.EventHandler(this.buttonComm_Click);
            // 
            // checkBoxSearch
            // 
            checkBoxSearch.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            checkBoxSearch.Location = new System.Drawing.Point(33, 151);
            checkBoxSearch.Name = "checkBoxSearch";
            checkBoxSearch.Size = new System.Drawing.Size(222, 24);
            checkBoxSearch.TabIndex = 8;
            checkBoxSearch.Text = "Ricerca Automatica Macchine";
            checkBoxSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            checkBoxSearch.UseVisualStyleBackColor = true;
            // 
            // buttonLicenza
            // 
            buttonLicenza.Location = new System.Drawing.Point(33, 434);
            buttonLicenza.Name = "buttonLicenza";
            buttonLicenza.Size = new System.Drawing.Size(254, 23);
            buttonLicenza.TabIndex = 12;
            buttonLicenza.Text = "Licenza";
            buttonLicenza.UseVisualStyleBackColor = true;
            buttonLicenza.Click += new System.EventHandler(this.buttonLicenza_Click);
            // 
            // buttonMacchine
            // 
            buttonMacchine.Location = new System.Drawing.Point(33, 405);
            buttonMacchine.Name = "buttonMacchine";
            buttonMacchine.Size = new System.Drawing.Size(254, 23);
            buttonMacchine.TabIndex = 16;
            buttonMacchine.Text = "Macchine";
            buttonMacchine.UseVisualStyleBackColor = true;
            buttonMacchine.Click += new System.EventHandler(this.buttonMacchine_Click);
            // 
            // comboBoxSoundStep
            // 
            comboBoxSoundStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxSoundStep.FormattingEnabled = true;
            comboBoxSoundStep.Items.AddRange(new object[] {
            "CSV",
            "Print"});
            comboBoxSoundStep.Location = new System.Drawing.Point(150, 254);
            comboBoxSoundStep.Name = "comboBoxSoundStep";
            comboBoxSoundStep.Size = new System.Drawing.Size(137, 21);
            comboBoxSoundStep.TabIndex = 17;
            // 
            // labelSoundStep
            // 
            labelSoundStep.Location = new System.Drawing.Point(30, 257);
            labelSoundStep.Name = "labelSoundStep";
            labelSoundStep.Size = new System.Drawing.Size(114, 17);
            labelSoundStep.TabIndex = 18;
            labelSoundStep.Text = "Sound Step";
            labelSoundStep.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnGruppiPazienti
            // 
            btnGruppiPazienti.Location = new System.Drawing.Point(33, 320);
            btnGruppiPazienti.Name = "btnGruppiPazienti";
            btnGruppiPazienti.Size = new System.Drawing.Size(254, 23);
            btnGruppiPazienti.TabIndex = 19;
            btnGruppiPazienti.Text = "Anagrafica Gruppi Pazienti";
            btnGruppiPazienti.UseVisualStyleBackColor = true;
            btnGruppiPazienti.Click += new System.EventHandler(this.btnGruppiPazienti_Click);
            // 
            // nupBorgMin
            // 
            nupBorgMin.Location = new System.Drawing.Point(99, 215);
            nupBorgMin.Name = "nupBorgMin";
            nupBorgMin.Size = new System.Drawing.Size(46, 20);
            nupBorgMin.TabIndex = 20;
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(31, 217);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(62, 17);
            label1.TabIndex = 21;
            label1.Text = "Borg Min:";
            label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(173, 217);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(62, 17);
            label2.TabIndex = 23;
            label2.Text = "Borg Max:";
            label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // nupBorgMax
            // 
            nupBorgMax.Location = new System.Drawing.Point(241, 215);
            nupBorgMax.Name = "nupBorgMax";
            nupBorgMax.Size = new System.Drawing.Size(46, 20);
            nupBorgMax.TabIndex = 22;
            // 
            // checkBoxLimiteEx
            // 
            checkBoxLimiteEx.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            checkBoxLimiteEx.Location = new System.Drawing.Point(34, 121);
            checkBoxLimiteEx.Name = "checkBoxLimiteEx";
            checkBoxLimiteEx.Size = new System.Drawing.Size(222, 24);
            checkBoxLimiteEx.TabIndex = 24;
            checkBoxLimiteEx.Text = "Imposta Limite Massimo Esercizio";
            checkBoxLimiteEx.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            checkBoxLimiteEx.UseVisualStyleBackColor = true;
            // 
            // chkAbilitaDisconnetti
            // 
            chkAbilitaDisconnetti.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            chkAbilitaDisconnetti.Location = new System.Drawing.Point(34, 181);
            chkAbilitaDisconnetti.Name = "chkAbilitaDisconnetti";
            chkAbilitaDisconnetti.Size = new System.Drawing.Size(222, 24);
            chkAbilitaDisconnetti.TabIndex = 25;
            chkAbilitaDisconnetti.Text = "Abilita funzione disconneti macchina";
            chkAbilitaDisconnetti.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            chkAbilitaDisconnetti.UseVisualStyleBackColor = true;
            chkAbilitaDisconnetti.CheckedChanged += new System.EventHandler(this.chkAbilitaDisconnetti_CheckedChanged);
            // 
            // SetupGenerale
            // 
            this.AcceptButton = buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = buttonCancel;
            this.ClientSize = new System.Drawing.Size(325, 512);
            this.Controls.Add(chkAbilitaDisconnetti);
            this.Controls.Add(checkBoxLimiteEx);
            this.Controls.Add(label2);
            this.Controls.Add(nupBorgMax);
            this.Controls.Add(label1);
            this.Controls.Add(nupBorgMin);
            this.Controls.Add(btnGruppiPazienti);
            this.Controls.Add(labelSoundStep);
            this.Controls.Add(comboBoxSoundStep);
            this.Controls.Add(buttonMacchine);
            this.Controls.Add(buttonLicenza);
            this.Controls.Add(checkBoxSearch);
            this.Controls.Add(buttonComm);
            this.Controls.Add(textBoxPassword);
            this.Controls.Add(labelPassword);
            this.Controls.Add(comboBoxExport);
            this.Controls.Add(labelExport);
            this.Controls.Add(buttonProtocolli);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(buttonOK);
            this.Controls.Add(comboBoxUnit);
            this.Controls.Add(labelUnit);
            this.Controls.Add(comboBoxLingua);
            this.Controls.Add(labelLingua);
            this.Controls.Add(buttonAnagrafica);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SetupGenerale";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SetupGenerale";
            this.Load += new System.EventHandler(this.SetupGenerale_Load);
            ((System.ComponentModel.ISupportInitialize)(nupBorgMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nupBorgMax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Shared kernel that every child dialog receives. Load and OK dereference it, so it must
		/// be assigned before the form is shown.
		/// </summary>
		public Norrozo.RunnerKernel Engine
		{
			set{en=value;}
			get{return(en);}
		}
		/// <summary>
		/// Becomes true when the connections are saved or automatic machine search is toggled, so
		/// the caller can tell that connection settings changed.
		/// </summary>
		public bool ComunicazioniChanged
		{
			get{return(eo);}
			set{eo=value;}
		}
		private void buttonAnagrafica_Click(object sender, System.EventArgs e)
		{
			// The patient editor works on Engine.Anagrafica. OK writes the list to people-db.txt,
			// while any other result discards the edits by reloading the list from that same file.
			AnagraficaPazienti ap=new AnagraficaPazienti("actives");
			ap.Engine=Engine;
			string appPath=Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
			string DBpath=Path.Combine(appPath,"people-db.txt");
			PazientiOnCSV PazCSVManager=new PazientiOnCSV();
			if(ap.ShowDialog()==DialogResult.OK)
			PazCSVManager.SaveToFile(Engine.Anagrafica,DBpath);
			else
			Engine.Anagrafica=PazCSVManager.LoadFromFile(DBpath);
		}

		private void buttonProtocolli_Click(object sender, System.EventArgs e)
		{
			// The protocol editor gets the same Engine. Its dialog result is ignored, and nothing
			// is saved here.
			Protocolli p=new Protocolli();
			p.Engine=Engine;

			p.ShowDialog();
		}

		private void buttonComm_Click(object sender, System.EventArgs e)
		{
			SetupComunicazioni ap=new SetupComunicazioni();
			ap.Engine=Engine;
			string appPath=Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
			string DBpath=Path.Combine(appPath,"comms.txt");
			Norrozo.SetupMacchineOnCSV CommCSVManager=new SetupMacchineOnCSV();
			// Same save-or-reload pattern with comms.txt, and a saved change also raises
			// ComunicazioniChanged.
			if(ap.ShowDialog()==DialogResult.OK)
			{
				CommCSVManager.SaveToFile(Engine.Comunicazioni,DBpath);
				ComunicazioniChanged=true;
			}
			else
			Engine.Comunicazioni=CommCSVManager.LoadFromFile(DBpath);
		}

		private void buttonLicenza_Click(object sender, System.EventArgs e)
		{
			RegistraProdotto ap=new RegistraProdotto();
			ap.Engine=Engine;
			ap.ShowDialog();
		}

		private void SetupGenerale_Load(object sender, System.EventArgs e)
		{
			// Names are resolved through the current dictionary, so the combo shows them in the
			// active language.
			LinguaExtended["it"]=Engine.Dictionary.Text("Italian");
			LinguaExtended["en"]=Engine.Dictionary.Text("English");
			LinguaExtended["fr"]=Engine.Dictionary.Text("French");
			LinguaExtended["de"]=Engine.Dictionary.Text("Deutsch");
			LinguaExtended["es"]=Engine.Dictionary.Text("Spanish");
			LinguaExtended["pl"]=Engine.Dictionary.Text("Polish");

			LinguaCode[Engine.Dictionary.Text("Italian")]="it";
			LinguaCode[Engine.Dictionary.Text("English")]="en";
			LinguaCode[Engine.Dictionary.Text("French")]="fr";
			LinguaCode[Engine.Dictionary.Text("Deutsch")]="de";
			LinguaCode[Engine.Dictionary.Text("Spanish")]="es";
			LinguaCode[Engine.Dictionary.Text("Polish")]="pl";

			comboBoxLingua.Items.Clear();
			// Items appear in Hashtable enumeration order, not in the order the codes were added
			// above.
			foreach(object k in LinguaExtended.Keys)
			{
				string ke=(string)k;
				comboBoxLingua.Items.Add(LinguaExtended[ke].ToString());
			}
	
			ExportExtended["Print"]=Engine.Dictionary.Text("Print");
			ExportExtended["CSV"]=Engine.Dictionary.Text("CSV");

			ExportCode[Engine.Dictionary.Text("Print")]="Print";
			ExportCode[Engine.Dictionary.Text("CSV")]="CSV";

			comboBoxExport.Items.Clear();
			foreach(object k in ExportExtended.Keys)
			{
				string ke=(string)k;
				comboBoxExport.Items.Add(ExportExtended[ke].ToString());
			}
	
			this.Text=Engine.Dictionary.Text("Setup");
			labelLingua.Text=Engine.Dictionary.Text("Language");
			labelUnit.Text=Engine.Dictionary.Text("Measure Unit");
			labelExport.Text=Engine.Dictionary.Text("Export");
			// Captions are looked up by English key in Engine.Dictionary and replace the Italian
			// text set by the designer.
			buttonAnagrafica.Text=Engine.Dictionary.Text("Database");
            btnGruppiPazienti.Text = Engine.Dictionary.Text("Patients Groups");
			buttonProtocolli.Text=Engine.Dictionary.Text("Protocols");
			buttonComm.Text=Engine.Dictionary.Text("Connections");
			buttonMacchine.Text=Engine.Dictionary.Text("Machines");
			buttonLicenza.Text=Engine.Dictionary.Text("License");
			checkBoxSearch.Text=Engine.Dictionary.Text("Automatic Search Machines");
            labelSoundStep.Text = Engine.Dictionary.Text("Step Sound"); 
            checkBoxLimiteEx.Text = Engine.Dictionary.Text("Set Max Test Limite");
            chkAbilitaDisconnetti.Text = Engine.Dictionary.Text("Enable disconnect");
			buttonOK.Text=Engine.Dictionary.Text("OK");
			buttonCancel.Text=Engine.Dictionary.Text("Cancel");

			// Engine.Lingua and Engine.ExportType must be codes added above; otherwise the lookup
			// yields null and ToString throws.
			comboBoxLingua.Text=LinguaExtended[Engine.Lingua].ToString();
            comboBoxUnit.Text = Engine.UnitaDiMisura;
			comboBoxExport.Text=ExportExtended[Engine.ExportType].ToString();
			textBoxPassword.Text=Engine.SetupPassword;
            checkBoxSearch.Checked = Engine.RicercaMacchine;
            checkBoxLimiteEx.Checked = Engine.LimiteMaxBPM;
            chkAbilitaDisconnetti.Checked = Engine.EnableDisconnect;
            // The designer leaves both spinners at the default 0 to 100 range, so a stored Borg
            // value outside it makes the Value setter throw.
            nupBorgMin.Value = Engine.BorgMin;
            nupBorgMax.Value = Engine.BorgMax;

            // Lists the .wav files in the Suoni folder beside the executable. GetFiles throws if
            // that folder does not exist.
            DirectoryInfo soundsPath = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "Suoni"));
            FileInfo[] soundFiles = soundsPath.GetFiles("*.wav");
            comboBoxSoundStep.Items.Clear();
            // The empty first entry lets the user choose no step sound.
            comboBoxSoundStep.Items.Add("");
            foreach (FileInfo fi in soundFiles)
            {
                comboBoxSoundStep.Items.Add(fi.Name);
            }
            comboBoxSoundStep.Text = Engine.SoundStep;
            
            // The license button is disabled every time the form loads.
            buttonLicenza.Enabled= false;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			string lingua=(comboBoxLingua.Text==null || comboBoxLingua.Text=="")?"Inglese":comboBoxLingua.Text;
			string export=(comboBoxExport.Text==null || comboBoxExport.Text=="")?"CSV":comboBoxExport.Text;
			// The combo holds the translated name, so it is mapped back to its code before being
			// stored.
			Engine.Lingua=LinguaCode[lingua].ToString();
			Engine.ExportType=ExportCode[export].ToString();
            comboBoxUnit.Text = (comboBoxUnit.Text == null || comboBoxUnit.Text == "") ? "Km/h" : comboBoxUnit.Text;
            // The comparison happens before the assignment below, so the restart notice appears
            // only when the unit really changes, for example from Km/h to Mph.
            if (Engine.UnitaDiMisura != comboBoxUnit.Text)
            {
                MessageBox.Show(Engine.Dictionary.Text("Restart RunnerConnect to apply change."), Engine.Dictionary.Text("Attention!!!"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            Engine.UnitaDiMisura = comboBoxUnit.Text;

            Engine.SetupPassword = textBoxPassword.Text;

            Engine.BorgMin = (int)nupBorgMin.Value;
            Engine.BorgMax = (int)nupBorgMax.Value;
            Engine.LimiteMaxBPM = checkBoxLimiteEx.Checked;
            Engine.EnableDisconnect = chkAbilitaDisconnetti.Checked;

            // Toggling automatic machine search counts as a connection change for the caller.
            if (Engine.RicercaMacchine != checkBoxSearch.Checked)
			{
				Engine.RicercaMacchine=checkBoxSearch.Checked;
				ComunicazioniChanged=true;
			}
			if(Engine.SoundStep!=comboBoxSoundStep.Text)
			{
				Engine.SoundStep=comboBoxSoundStep.Text;
			}

            // Each installed dot whose name starts with COM or TCP gets its Beep variable set to
            // the chosen sound file name, or to an empty string when no sound is selected.
            if (Engine.SoundStep != "")
            {
                foreach (BeldaLix.Dot d in Engine.InstalledDots)
                {
                    if (d.Name.StartsWith("COM") || d.Name.StartsWith("TCP"))
                        d.WriteVariable("Beep", Engine.SoundStep);                    
                }
            }
            else
            {
                foreach (BeldaLix.Dot d in Engine.InstalledDots)
                {
                    if (d.Name.StartsWith("COM") || d.Name.StartsWith("TCP"))
                        d.WriteVariable("Beep", "");
                }
            }    
		}

		private void buttonMacchine_Click(object sender, System.EventArgs e)
		{
                // Controllo la password prima di caricare le macchine
                if (AskSetupMachinePassword())
                {
                    Macchine m = new Macchine();
                    m.Engine = Engine;
                    m.ShowDialog();
                }
		}

        /// <summary>
        /// Shows the SetupPassword dialog in a loop. A wrong password confirmed with OK reopens the
        /// dialog, the expected password returns true, and closing with any other result returns
        /// false.
        /// </summary>
        private bool AskSetupMachinePassword()
        {
            bool granted = false;
            DialogResult result;
            do
            {
                SetupPassword setupPasswordDlg = new SetupPassword();
                result = setupPasswordDlg.ShowDialog();
                if (result == DialogResult.OK && setupPasswordDlg.SelectedPassword == "58610") granted = true;
            }
            while (result == DialogResult.OK && !granted);

            return granted;
        }

        private void btnGruppiPazienti_Click(object sender, EventArgs e)
        {
            AnagraficaGruppiPazienti ap = new AnagraficaGruppiPazienti();
            ap.Engine = Engine;
            string appPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // Same save-or-reload pattern for Engine.AnagraficaGruppi, backed by groups-db.txt.
            string DBpath = Path.Combine(appPath, "groups-db.txt");
            GruppiPazientiOnCSV GruppiCSVManager = new GruppiPazientiOnCSV();
            if (ap.ShowDialog() == DialogResult.OK)
                GruppiCSVManager.SaveToFile(Engine.AnagraficaGruppi, DBpath);
            else
                Engine.AnagraficaGruppi = GruppiCSVManager.LoadFromFile(DBpath);
        }

        private void comboBoxUnit_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void chkAbilitaDisconnetti_CheckedChanged(object sender, EventArgs e)
        {

        }
	}
}
