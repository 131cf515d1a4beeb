namespace RunnerConnect
{
    partial class frmInfoCsv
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
            this.lblPaziente = new System.Windows.Forms.Label();
            this.lblPazienteEtic = new System.Windows.Forms.Label();
            this.lblDataOraNotaEti = new System.Windows.Forms.Label();
            this.dtpDataOraTest = new System.Windows.Forms.DateTimePicker();
            this.lblTipoMacchina = new System.Windows.Forms.Label();
            this.lblTipoMacchinaEti = new System.Windows.Forms.Label();
            this.lblNomeTestEti = new System.Windows.Forms.Label();
            this.lblFile = new System.Windows.Forms.Label();
            this.lblFileEti = new System.Windows.Forms.Label();
            this.txtNomeTest = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(302, 197);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 16;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(383, 197);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 15;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // lblPaziente
            // 
            this.lblPaziente.BackColor = System.Drawing.Color.White;
            this.lblPaziente.Location = new System.Drawing.Point(169, 9);
            this.lblPaziente.Name = "lblPaziente";
            this.lblPaziente.Size = new System.Drawing.Size(289, 18);
            this.lblPaziente.TabIndex = 20;
            // 
            // lblPazienteEtic
            // 
            this.lblPazienteEtic.Location = new System.Drawing.Point(12, 9);
            this.lblPazienteEtic.Name = "lblPazienteEtic";
            this.lblPazienteEtic.Size = new System.Drawing.Size(151, 17);
            this.lblPazienteEtic.TabIndex = 19;
            this.lblPazienteEtic.Text = "Paziente Selezionato:";
            this.lblPazienteEtic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDataOraNotaEti
            // 
            this.lblDataOraNotaEti.Location = new System.Drawing.Point(12, 148);
            this.lblDataOraNotaEti.Name = "lblDataOraNotaEti";
            this.lblDataOraNotaEti.Size = new System.Drawing.Size(151, 17);
            this.lblDataOraNotaEti.TabIndex = 28;
            this.lblDataOraNotaEti.Text = "Data e Ora:";
            this.lblDataOraNotaEti.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // dtpDataOraTest
            // 
            this.dtpDataOraTest.CustomFormat = "dd/MM/yyyy HH:mm:ss";
            this.dtpDataOraTest.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDataOraTest.Location = new System.Drawing.Point(169, 145);
            this.dtpDataOraTest.Name = "dtpDataOraTest";
            this.dtpDataOraTest.RightToLeftLayout = true;
            this.dtpDataOraTest.Size = new System.Drawing.Size(154, 20);
            this.dtpDataOraTest.TabIndex = 32;
            // 
            // lblTipoMacchina
            // 
            this.lblTipoMacchina.BackColor = System.Drawing.Color.White;
            this.lblTipoMacchina.Location = new System.Drawing.Point(169, 84);
            this.lblTipoMacchina.Name = "lblTipoMacchina";
            this.lblTipoMacchina.Size = new System.Drawing.Size(289, 18);
            this.lblTipoMacchina.TabIndex = 34;
            // 
            // lblTipoMacchinaEti
            // 
            this.lblTipoMacchinaEti.Location = new System.Drawing.Point(15, 84);
            this.lblTipoMacchinaEti.Name = "lblTipoMacchinaEti";
            this.lblTipoMacchinaEti.Size = new System.Drawing.Size(148, 17);
            this.lblTipoMacchinaEti.TabIndex = 33;
            this.lblTipoMacchinaEti.Text = "Tipo Macchina";
            this.lblTipoMacchinaEti.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNomeTestEti
            // 
            this.lblNomeTestEti.Location = new System.Drawing.Point(15, 114);
            this.lblNomeTestEti.Name = "lblNomeTestEti";
            this.lblNomeTestEti.Size = new System.Drawing.Size(148, 17);
            this.lblNomeTestEti.TabIndex = 35;
            this.lblNomeTestEti.Text = "Nome/Descrizione Eserzio";
            this.lblNomeTestEti.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblFile
            // 
            this.lblFile.BackColor = System.Drawing.Color.White;
            this.lblFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFile.Location = new System.Drawing.Point(169, 47);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(289, 18);
            this.lblFile.TabIndex = 38;
            // 
            // lblFileEti
            // 
            this.lblFileEti.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileEti.Location = new System.Drawing.Point(15, 47);
            this.lblFileEti.Name = "lblFileEti";
            this.lblFileEti.Size = new System.Drawing.Size(148, 17);
            this.lblFileEti.TabIndex = 37;
            this.lblFileEti.Text = "Nome File Test";
            this.lblFileEti.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtNomeTest
            // 
            this.txtNomeTest.Location = new System.Drawing.Point(169, 111);
            this.txtNomeTest.Name = "txtNomeTest";
            this.txtNomeTest.Size = new System.Drawing.Size(289, 20);
            this.txtNomeTest.TabIndex = 39;
            this.txtNomeTest.Text = "MANUALE";
            // 
            // frmInfoCsv
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(475, 232);
            this.Controls.Add(this.txtNomeTest);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.lblFileEti);
            this.Controls.Add(this.lblNomeTestEti);
            this.Controls.Add(this.lblTipoMacchina);
            this.Controls.Add(this.lblTipoMacchinaEti);
            this.Controls.Add(this.dtpDataOraTest);
            this.Controls.Add(this.lblDataOraNotaEti);
            this.Controls.Add(this.lblPaziente);
            this.Controls.Add(this.lblPazienteEtic);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Name = "frmInfoCsv";
            this.Text = "Inserire le informazioni del Test Importato";
            this.Load += new System.EventHandler(this.frmInfoCsv_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;

        public System.Windows.Forms.Label lblPaziente;
        private System.Windows.Forms.Label lblPazienteEtic;
        private System.Windows.Forms.Label lblDataOraNotaEti;
        public System.Windows.Forms.DateTimePicker dtpDataOraTest;
        public System.Windows.Forms.Label lblTipoMacchina;
        private System.Windows.Forms.Label lblTipoMacchinaEti;
        private System.Windows.Forms.Label lblNomeTestEti;

        public System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.Label lblFileEti;
        public System.Windows.Forms.TextBox txtNomeTest;
    }
}
