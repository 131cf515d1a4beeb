/*
 * Dialog for editing one SetupMacchina. Callers must set Engine and Macchina before showing it,
 * since Load reads both. Load lists serial ports, localises the labels through Engine.Dictionary,
 * copies the machine's values into the combo boxes and fills the model list for the chosen type.
 * Changing the type refills the models, and OK copies the controls back into the same
 * SetupMacchina object.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using Norrozo;

namespace RunnerConnect
{
	public partial class SetupMacchinaForm : System.Windows.Forms.Form{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ComboBox comboBoxModel;
		private System.Windows.Forms.Label labelModel;
		private System.Windows.Forms.ComboBox comboBoxTipo;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.ComboBox comboBoxPort;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.ComboBox comboBoxBaudrate;
		private System.Windows.Forms.Label labelBaudrate;
		private Norrozo.RunnerKernel fc;
		private Norrozo.SetupMacchina fd;
	
		public SetupMacchinaForm()
		{
			InitializeComponent();
		}

		//***********************************
		// CARICAMENTO FORM
		//***********************************
		private void SetupMacchina_Load(object sender, System.EventArgs e)
		{
			String strPort;
						
			// Only ports present when the dialog loads are listed, but the port box is not a
			// drop-down list, so a name can also be typed.
			String[] names = SerialPort.GetPortNames();		
			
			for (int i = 0; i < names.Length; i++) {
				strPort = names[i];
				comboBoxPort.Items.Add(strPort);
			}
			
			//aggiornamento con sistema multilingua
			this.Text = Engine.Dictionary.Text("Machine");
			labelBaudrate.Text = Engine.Dictionary.Text("Baudrate");
			labelModel.Text = Engine.Dictionary.Text("Machine Model");
			labelPort.Text = Engine.Dictionary.Text("Serial Port");
			labelType.Text =  Engine.Dictionary.Text("Machine Type");
			buttonOK.Text = Engine.Dictionary.Text("OK");
			buttonCancel.Text = Engine.Dictionary.Text("Cancel");
			
			// The type must be set before RiempiListaModelli, which filters by comboBoxTipo.Text.
			// The model is set only after that list is filled, because a drop-down list does not
			// take a text that is not among its items.
			comboBoxPort.Text = Macchina.Port;
			comboBoxTipo.Text = Macchina.Type;
			comboBoxBaudrate.Text = Macchina.Baudrate.ToString();
			RiempiListaModelli( );
			comboBoxModel.Text = Macchina.Model;
		}

		#region Funzioni e proprietà
		public Norrozo.RunnerKernel Engine {
			get { return fc; }
			set { fc = value; }
		}
		#endregion
		
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Macchina is changed in place before the dialog closes with OK; Cancel has no
			// handler, so it leaves the object as it was.
			Macchina.Port = comboBoxPort.Text;
			Macchina.Type = comboBoxTipo.Text;
			Macchina.Model = comboBoxModel.Text;
			try{
				// A baud rate that does not parse keeps the previous value.
				Macchina.Baudrate = Convert.ToInt32(comboBoxBaudrate.Text);
			}catch{}
		}
		
		public Norrozo.SetupMacchina Macchina {
			get { return fd; }
			set { fd = value; }
		}
		
		//***********************************
		// RIEMPII LISTA MODELLI
		//***********************************
		private void RiempiListaModelli()
		{
			// The list is cleared first so models of the previous type do not remain.
			comboBoxModel.Items.Clear();
			foreach (Norrozo.ModelloMacchina mm in Engine.Modelli){
				// Each model's Type must match the selected type text exactly, case included.
				if (mm.Type == comboBoxTipo.Text){
					comboBoxModel.Items.Add(mm.Name);
				}
			}
		}
		
		//***********************************
		// CAMBIO TIPO LISTA MODELLI
		//***********************************
		private void comboBoxTipo_SelectedIndexChanged(object sender, EventArgs e)
		{
			RiempiListaModelli();
			// Going back to the machine's saved type restores its saved model; any other type gets
			// the first model that Engine.Modelli gives for it.
			if (comboBoxTipo.Text == Macchina.Type){
				comboBoxModel.Text = Macchina.Model;
			}else{
				comboBoxModel.Text = Engine.Modelli.GetFirstModel( comboBoxTipo.Text);
			}
		}
	}
}
