/*
 * Dialog listing the machine connections held in the kernel's Comunicazioni list, with one row for
 * each entry showing port, type, model and baudrate. Add, Edit and double-click open
 * SetupMacchinaForm on an entry of that list, and the rows are rebuilt after every change. While
 * the kernel is searching for machines, the list is read-only.
 */
namespace RunnerConnect
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Media;
	using BeldaLix;
	using Norrozo;

	public class SetupComunicazioni : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.ListView listViewMacchine;
		/// <summary>
		/// Must be assigned before the form loads, because Load reads Engine.Dictionary and
		/// Engine.Comunicazioni.
		/// </summary>
		private RunnerKernel ep;

		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.listViewMacchine = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(521, 249);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// buttonOk
			//
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(415, 249);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 8;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			//
			// buttonRemove
			//
			this.buttonRemove.Location = new System.Drawing.Point(309, 249);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(75, 23);
			this.buttonRemove.TabIndex = 7;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.UseVisualStyleBackColor = true;
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			//
			// buttonEdit
			//
			this.buttonEdit.Location = new System.Drawing.Point(203, 249);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(75, 23);
			this.buttonEdit.TabIndex = 6;
			this.buttonEdit.Text = "Edit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			//
			// buttonAdd
			//
			this.buttonAdd.Location = new System.Drawing.Point(97, 249);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.TabIndex = 4;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			//
			// listViewMacchine
			//
			this.listViewMacchine.Dock = System.Windows.Forms.DockStyle.Top;
			this.listViewMacchine.FullRowSelect = true;
			this.listViewMacchine.HideSelection = false;
			this.listViewMacchine.Location = new System.Drawing.Point(0, 0);
			this.listViewMacchine.Name = "listViewMacchine";
			this.listViewMacchine.Size = new System.Drawing.Size(653, 229);
			this.listViewMacchine.TabIndex = 5;
			this.listViewMacchine.UseCompatibleStateImageBehavior = false;
			this.listViewMacchine.View = System.Windows.Forms.View.Details;
			this.listViewMacchine.DoubleClick += new System.EventHandler(this.listViewMacchine_DoubleClick);
            //
            // SetupComunicazioni
            //
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(653, 284);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.listViewMacchine);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupComunicazioni";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SetupComunicazioni";
			this.Load += new System.EventHandler(this.SetupComunicazioni_Load);
			this.ResumeLayout(false);

		}
		#endregion

		public RunnerKernel Engine
		{
			get{return this.ep;}
			set{this.ep=value;}
		}	

		private System.ComponentModel.IContainer components = null;

		public SetupComunicazioni()
		{
			InitializeComponent();
		}

		private void SetupComunicazioni_Load(object sender, System.EventArgs e)
		{
			this.listViewMacchine.Items.Clear();
			// Columns are added only on the first load, so reopening the dialog doesn't duplicate
			// the headers.
			if(listViewMacchine.Columns.Count<2)
			{
				listViewMacchine.Columns.Add(Engine.Dictionary.Text("Serial Port"),-1,HorizontalAlignment.Left);
				listViewMacchine.Columns.Add(Engine.Dictionary.Text("Machine Type"),-1,HorizontalAlignment.Left);
				listViewMacchine.Columns.Add(Engine.Dictionary.Text("Machine Model"),100,HorizontalAlignment.Left);
				listViewMacchine.Columns.Add(Engine.Dictionary.Text("Baudrate"),100,HorizontalAlignment.Left);
			}
			this.Text=Engine.Dictionary.Text("Connections");
			this.buttonAdd.Text=Engine.Dictionary.Text("Add");
			this.buttonEdit.Text=Engine.Dictionary.Text("Edit");
			this.buttonRemove.Text=Engine.Dictionary.Text("Delete");
			this.buttonOk.Text=Engine.Dictionary.Text("OK");
			this.buttonCancel.Text=Engine.Dictionary.Text("Cancel");
			UpdateListaMacchine();
			// During a machine search every button except Cancel is disabled, and the double-click
			// handler ignores edits too.
			if(this.Engine.RicercaMacchine)
			{
				buttonAdd.Enabled=false;
				buttonEdit.Enabled=false;
				buttonRemove.Enabled=false;
				buttonOk.Enabled=false;
			}
		}

		private void UpdateListaMacchine()
		{
			this.listViewMacchine.Items.Clear();
			ListViewItem Elemento;
			// Rows follow the order of Engine.Comunicazioni, so edit and remove use the selected
			// row index directly as the list index.
			foreach(SetupMacchina setup in Engine.Comunicazioni)
			{
				Elemento=new ListViewItem(setup.Port);
				Elemento.ImageIndex=0;
				Elemento.SubItems.Add(setup.Type);
				Elemento.SubItems.Add(setup.Model);
				Elemento.SubItems.Add(setup.Baudrate.ToString());
				this.listViewMacchine.Items.Add(Elemento);
			}			
			this.listViewMacchine.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
		}		

		/// <summary>
		/// Empty; the OK button closes the dialog through its DialogResult.
		/// </summary>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{		
		}

		private void listViewMacchine_DoubleClick(object sender, System.EventArgs e)
		{
			if(!Engine.RicercaMacchine)
			{
				EditSelectedItem();
			}
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			EditSelectedItem();
		}

		private void EditSelectedItem()
		{
			if(listViewMacchine.SelectedIndices.Count>0)
			{
				SetupMacchinaForm macchina=new SetupMacchinaForm();
				// The form gets the list entry itself, and the rows are refreshed only when it
				// returns OK.
				macchina.Macchina=Engine.Comunicazioni[listViewMacchine.SelectedIndices[0]];
				macchina.Engine=Engine;
				if(macchina.ShowDialog()==DialogResult.OK)
				{
					UpdateListaMacchine();
				}
			}
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			if(listViewMacchine.SelectedIndices.Count>0)
			{
				if(MessageBox.Show(
					Engine.Dictionary.Text("Are you sure you want to remove machine ?"),
					Engine.Dictionary.Text("Confirm removal"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question)==DialogResult.Yes)
				{
					// The removal takes effect on Engine.Comunicazioni at once, however the dialog
					// is later closed.
					Engine.Comunicazioni.RemoveAt(listViewMacchine.SelectedIndices[0]);					
					UpdateListaMacchine();
				}
			}
		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			SetupMacchina macchina=new SetupMacchina();
			// A new entry copies the last entry's settings, or falls back to COM1 at 4800 baud as
			// a Treadmill with an empty model.
			if(Engine.Comunicazioni.Count>0)
			{
				macchina.Port=Engine.Comunicazioni.Last.Port;
				macchina.Baudrate=Engine.Comunicazioni.Last.Baudrate;
				macchina.Type=Engine.Comunicazioni.Last.Type;
				macchina.Model=Engine.Comunicazioni.Last.Model;
			}
			else
			{
				macchina.Port="COM1";
				macchina.Baudrate=4800;
				macchina.Type="Treadmill";
				macchina.Model="";
			}
			// The entry is added before the dialog opens, and taken out again if the dialog is
			// cancelled.
			Engine.Comunicazioni.Add(macchina);
			SetupMacchinaForm add=new SetupMacchinaForm();
			add.Macchina=Engine.Comunicazioni.Last;
			add.Engine=Engine;
			if(add.ShowDialog()==DialogResult.OK)
			{
				UpdateListaMacchine();
			}			
			else
			{
				// The added entry is still last, so removing the final index undoes the add.
				Engine.Comunicazioni.RemoveAt(Engine.Comunicazioni.Count-1);
			}
		}
	}
}
