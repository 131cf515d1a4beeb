namespace RunnerConnect
{
	partial class SetupMacchinaForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.comboBoxModel = new System.Windows.Forms.ComboBox();
			this.labelModel = new System.Windows.Forms.Label();
			this.comboBoxTipo = new System.Windows.Forms.ComboBox();
			this.labelType = new System.Windows.Forms.Label();
			this.comboBoxPort = new System.Windows.Forms.ComboBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.comboBoxBaudrate = new System.Windows.Forms.ComboBox();
			this.labelBaudrate = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(174, 231);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 19;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(71, 231);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 18;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// comboBoxModel
			// 
			this.comboBoxModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxModel.FormattingEnabled = true;
			this.comboBoxModel.Location = new System.Drawing.Point(147, 115);
			this.comboBoxModel.Name = "comboBoxModel";
			this.comboBoxModel.Size = new System.Drawing.Size(103, 21);
			this.comboBoxModel.TabIndex = 17;
			// 
			// labelModel
			// 
			this.labelModel.Location = new System.Drawing.Point(41, 118);
			this.labelModel.Name = "labelModel";
			this.labelModel.Size = new System.Drawing.Size(100, 17);
			this.labelModel.TabIndex = 16;
			this.labelModel.Text = "Modello";
			this.labelModel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// comboBoxTipo
			// 
			this.comboBoxTipo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTipo.FormattingEnabled = true;
			this.comboBoxTipo.Items.AddRange(new object[] {
									"Bike",
									"Treadmill"});
			this.comboBoxTipo.Location = new System.Drawing.Point(147, 74);
			this.comboBoxTipo.Name = "comboBoxTipo";
			this.comboBoxTipo.Size = new System.Drawing.Size(103, 21);
			this.comboBoxTipo.TabIndex = 15;
			this.comboBoxTipo.SelectedIndexChanged += new System.EventHandler(this.comboBoxTipo_SelectedIndexChanged);
			// 
			// labelType
			// 
			this.labelType.Location = new System.Drawing.Point(41, 78);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(100, 17);
			this.labelType.TabIndex = 14;
			this.labelType.Text = "Tipo";
			this.labelType.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// comboBoxPort
			// 
			this.comboBoxPort.FormattingEnabled = true;
			this.comboBoxPort.Location = new System.Drawing.Point(147, 32);
			this.comboBoxPort.Name = "comboBoxPort";
			this.comboBoxPort.Size = new System.Drawing.Size(103, 21);
			this.comboBoxPort.TabIndex = 21;
			// 
			// labelPort
			// 
			this.labelPort.Location = new System.Drawing.Point(41, 36);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(100, 17);
			this.labelPort.TabIndex = 20;
			this.labelPort.Text = "Porta";
			this.labelPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// comboBoxBaudrate
			// 
			this.comboBoxBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBaudrate.FormattingEnabled = true;
			this.comboBoxBaudrate.Items.AddRange(new object[] {
									"2400",
									"4800",
									"9600",
									"19200",
									"38400",
									"57600",
									"115200"});
			this.comboBoxBaudrate.Location = new System.Drawing.Point(147, 159);
			this.comboBoxBaudrate.Name = "comboBoxBaudrate";
			this.comboBoxBaudrate.Size = new System.Drawing.Size(103, 21);
			this.comboBoxBaudrate.TabIndex = 23;
			// 
			// labelBaudrate
			// 
			this.labelBaudrate.Location = new System.Drawing.Point(41, 162);
			this.labelBaudrate.Name = "labelBaudrate";
			this.labelBaudrate.Size = new System.Drawing.Size(100, 17);
			this.labelBaudrate.TabIndex = 22;
			this.labelBaudrate.Text = "Baudrate";
			this.labelBaudrate.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// SetupMacchinaForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(320, 277);
			this.Controls.Add(this.comboBoxBaudrate);
			this.Controls.Add(this.labelBaudrate);
			this.Controls.Add(this.comboBoxPort);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.comboBoxModel);
			this.Controls.Add(this.labelModel);
			this.Controls.Add(this.comboBoxTipo);
			this.Controls.Add(this.labelType);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupMacchinaForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SetupMacchina";
			this.Load += new System.EventHandler(this.SetupMacchina_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
