/*
 * Dialog for entering details of an imported test: public labels for patient, file and machine
 * type can be filled by whoever opens it, and the user edits the test name and date-time.
 */
using System;

using System.Collections.Generic;


using System.Windows.Forms;
using Norrozo;

namespace RunnerConnect
{
    public partial class frmInfoCsv : Form
    {
		#region // Property varie per form

		RunnerKernel engine;
		public RunnerKernel Engine { get { return engine; } set { engine = value; } }

		#endregion

		public frmInfoCsv()
		{
			InitializeComponent();
		}
        
        /// <summary>
        /// Engine must be set before the form loads, because every caption is translated through
        /// Engine.Dictionary; the default test name is also replaced with its translation.
        /// </summary>
        private void frmInfoCsv_Load(object sender, EventArgs e)
		{
			lblPazienteEtic.Text = Engine.Dictionary.Text("Selected patient");
			lblFileEti.Text = Engine.Dictionary.Text("Test file name");
			lblTipoMacchinaEti.Text = Engine.Dictionary.Text("Machine Type");
			lblNomeTestEti.Text = Engine.Dictionary.Text("Workout name/description");
			lblDataOraNotaEti.Text = Engine.Dictionary.Text("Date and hour");

			this.Text = Engine.Dictionary.Text("Insert info of imported test");
			txtNomeTest.Text = Engine.Dictionary.Text("MANUAL");
			buttonOK.Text = Engine.Dictionary.Text("OK");
			buttonCancel.Text = Engine.Dictionary.Text("Cancel");

		}

	}
}
