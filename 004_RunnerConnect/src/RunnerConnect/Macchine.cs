using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Norrozo;

namespace RunnerConnect
{
	/// <summary>
	/// Edits the catalogue of machine models, Engine.Modelli, and saves it to MachinesList.txt
	/// beside the exe on OK. Engine must be set before the form loads.
	/// </summary>
	public class Macchine : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGridView dataGridViewTreadmill;
		private System.Windows.Forms.DataGridView dataGridViewBike;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Editable copies of the catalogue; Engine.Modelli is untouched until OK, and Cancel
		/// discards every edit.
		/// </summary>
		private DatiMacchine treadmills = new DatiMacchine();
		private DatiMacchineBike bikes = new DatiMacchineBike();

		public RunnerKernel Engine { get; set; }

		public Macchine()
		{
			dataGridViewTreadmill = new System.Windows.Forms.DataGridView();
			dataGridViewBike = new System.Windows.Forms.DataGridView();
			buttonOK = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();

			dataGridViewTreadmill.Name = "dataGridViewTreadmill";
			dataGridViewTreadmill.Location = new System.Drawing.Point(12, 12);
			dataGridViewTreadmill.Size = new System.Drawing.Size(560, 250);
			dataGridViewBike.Name = "dataGridViewBike";
			dataGridViewBike.Location = new System.Drawing.Point(12, 270);
			dataGridViewBike.Size = new System.Drawing.Size(560, 150);
			buttonOK.Name = "buttonOK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(416, 430);
			buttonOK.Text = "OK";
			buttonOK.Click += new System.EventHandler(buttonOK_Click);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(497, 430);
			buttonCancel.Text = "Cancel";

			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(584, 462);
			Controls.AddRange(new Control[] { dataGridViewTreadmill, dataGridViewBike, buttonOK, buttonCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			Load += new System.EventHandler(Macchine_Load);
		}

		private void Macchine_Load(object sender, System.EventArgs e)
		{
			// Engine is dereferenced here, so a form shown with Engine unset throws on load.
			Text = Engine.Dictionary.Text("Machines");
			buttonOK.Text = Engine.Dictionary.Text("OK");
			buttonCancel.Text = Engine.Dictionary.Text("Cancel");

			foreach (ModelloMacchina mm in Engine.Modelli)
			{
				// The match is exact and case-sensitive. Any other type, including null, goes to
				// the bike grid and is saved as a bike on OK.
				if (mm.Type == "Treadmill")
				{
					DatiMacchina t = new DatiMacchina();
					t.Code = mm.Code;
					t.Name = mm.Name;
					t.SpeedMax = mm.SpeedMax;
					t.InclineMin = mm.InclineMin;
					t.InclineMax = mm.InclineMax;
					treadmills.Add(t);
				}
				else
				{
					DatiMacchinaBike b = new DatiMacchinaBike();
					b.Code = mm.Code;
					b.Name = mm.Name;
					b.WattMin = mm.WattMin;
					b.WattMax = mm.WattMax;
					bikes.Add(b);
				}
			}

			// Mono's DataGridView throws when a row is typed into the new row of a bound grid, so
			// each grid keeps an empty last row of its own instead: once it is typed into, another
			// follows it, and OK leaves out the rows without a code.
			dataGridViewTreadmill.AllowUserToAddRows = false;
			dataGridViewBike.AllowUserToAddRows = false;
			treadmills.Add(new DatiMacchina());
			bikes.Add(new DatiMacchinaBike());
			dataGridViewTreadmill.DataSource = new BindingSource(treadmills, null);
			dataGridViewBike.DataSource = new BindingSource(bikes, null);
			// Adding through the BindingSource puts the row into the list and refreshes the grid.
			// Edits in any row but the last add nothing.
			dataGridViewTreadmill.CellValueChanged += (s, a) => { if (a.RowIndex == treadmills.Count - 1) ((BindingSource)dataGridViewTreadmill.DataSource).Add(new DatiMacchina()); };
			dataGridViewBike.CellValueChanged += (s, a) => { if (a.RowIndex == bikes.Count - 1) ((BindingSource)dataGridViewBike.DataSource).Add(new DatiMacchinaBike()); };
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Commits the cell still being edited, so its value is in the lists before they are
			// read.
			dataGridViewTreadmill.EndEdit();
			dataGridViewBike.EndEdit();

			ModelliMacchine modelli = new ModelliMacchine();
			foreach (DatiMacchina t in treadmills)
			{
				// Rows without a code are dropped, including the spare empty last row.
				if (string.IsNullOrEmpty(t.Code)) continue;
				modelli.AddTreadmill(t.Code, t.Name, t.SpeedMax, t.InclineMin, t.InclineMax);
			}
			foreach (DatiMacchinaBike b in bikes)
			{
				if (string.IsNullOrEmpty(b.Code)) continue;
				modelli.AddBike(b.Code, b.Name, b.WattMin, b.WattMax);
			}

			// The catalogue is replaced before saving, so if saving throws, the new one still
			// stays in memory.
			Engine.Modelli = modelli;
			// The path is beside the running executable, not in the working directory.
			Engine.SaveModelMachineToFile(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "MachinesList.txt"), Engine.Modelli);
		}
	}
}
