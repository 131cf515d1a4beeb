namespace RunnerConnect
{
    partial class NotaPaziente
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
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.lblPazienteEtic = new System.Windows.Forms.Label();
            this.lblPaziente = new System.Windows.Forms.Label();
            this.lblDataOraNotaEtic = new System.Windows.Forms.Label();
            this.txtNota = new System.Windows.Forms.TextBox();
            this.lblNota = new System.Windows.Forms.Label();
            this.lblEsercizioEtic = new System.Windows.Forms.Label();
            this.lblEsercizio = new System.Windows.Forms.Label();
            this.lblStepEsercizio = new System.Windows.Forms.Label();
            this.lblStepEsercizioEtic = new System.Windows.Forms.Label();
            this.lblDataOraNota = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(516, 139);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 13;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(435, 139);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 14;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // lblPazienteEtic
            // 
            this.lblPazienteEtic.Location = new System.Drawing.Point(12, 20);
            this.lblPazienteEtic.Name = "lblPazienteEtic";
            this.lblPazienteEtic.Size = new System.Drawing.Size(68, 17);
            this.lblPazienteEtic.TabIndex = 6;
            this.lblPazienteEtic.Text = "Paziente:";
            this.lblPazienteEtic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblPaziente
            // 
            this.lblPaziente.BackColor = System.Drawing.Color.White;
            this.lblPaziente.Location = new System.Drawing.Point(86, 17);
            this.lblPaziente.Name = "lblPaziente";
            this.lblPaziente.Size = new System.Drawing.Size(200, 18);
            this.lblPaziente.TabIndex = 18;
            // 
            // lblDataOraNotaEtic
            // 
            this.lblDataOraNotaEtic.Location = new System.Drawing.Point(292, 20);
            this.lblDataOraNotaEtic.Name = "lblDataOraNotaEtic";
            this.lblDataOraNotaEtic.Size = new System.Drawing.Size(69, 17);
            this.lblDataOraNotaEtic.TabIndex = 19;
            this.lblDataOraNotaEtic.Text = "Data e Ora:";
            this.lblDataOraNotaEtic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtNota
            // 
            this.txtNota.Location = new System.Drawing.Point(12, 105);
            this.txtNota.Name = "txtNota";
            this.txtNota.Size = new System.Drawing.Size(579, 20);
            this.txtNota.TabIndex = 0;
            // 
            // lblNota
            // 
            this.lblNota.Location = new System.Drawing.Point(12, 85);
            this.lblNota.Name = "lblNota";
            this.lblNota.Size = new System.Drawing.Size(579, 17);
            this.lblNota.TabIndex = 22;
            this.lblNota.Text = "Nota:";
            this.lblNota.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblEsercizioEtic
            // 
            this.lblEsercizioEtic.Location = new System.Drawing.Point(15, 53);
            this.lblEsercizioEtic.Name = "lblEsercizioEtic";
            this.lblEsercizioEtic.Size = new System.Drawing.Size(65, 17);
            this.lblEsercizioEtic.TabIndex = 23;
            this.lblEsercizioEtic.Text = "Esercizio:";
            this.lblEsercizioEtic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblEsercizio
            // 
            this.lblEsercizio.BackColor = System.Drawing.Color.White;
            this.lblEsercizio.Location = new System.Drawing.Point(83, 51);
            this.lblEsercizio.Name = "lblEsercizio";
            this.lblEsercizio.Size = new System.Drawing.Size(203, 18);
            this.lblEsercizio.TabIndex = 24;
            // 
            // lblStepEsercizio
            // 
            this.lblStepEsercizio.BackColor = System.Drawing.Color.White;
            this.lblStepEsercizio.Location = new System.Drawing.Point(398, 51);
            this.lblStepEsercizio.Name = "lblStepEsercizio";
            this.lblStepEsercizio.Size = new System.Drawing.Size(179, 18);
            this.lblStepEsercizio.TabIndex = 26;
            // 
            // lblStepEsercizioEtic
            // 
            this.lblStepEsercizioEtic.Location = new System.Drawing.Point(292, 52);
            this.lblStepEsercizioEtic.Name = "lblStepEsercizioEtic";
            this.lblStepEsercizioEtic.Size = new System.Drawing.Size(80, 17);
            this.lblStepEsercizioEtic.TabIndex = 25;
            this.lblStepEsercizioEtic.Text = "Step Esercizio:";
            this.lblStepEsercizioEtic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDataOraNota
            // 
            this.lblDataOraNota.BackColor = System.Drawing.Color.White;
            this.lblDataOraNota.Location = new System.Drawing.Point(367, 17);
            this.lblDataOraNota.Name = "lblDataOraNota";
            this.lblDataOraNota.Size = new System.Drawing.Size(210, 18);
            this.lblDataOraNota.TabIndex = 27;
            // 
            // NotaPaziente
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(597, 173);
            this.Controls.Add(this.lblDataOraNota);
            this.Controls.Add(this.lblStepEsercizio);
            this.Controls.Add(this.lblStepEsercizioEtic);
            this.Controls.Add(this.lblEsercizio);
            this.Controls.Add(this.lblEsercizioEtic);
            this.Controls.Add(this.lblNota);
            this.Controls.Add(this.txtNota);
            this.Controls.Add(this.lblDataOraNotaEtic);
            this.Controls.Add(this.lblPaziente);
            this.Controls.Add(this.lblPazienteEtic);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "NotaPaziente";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NotaPaziente";
            this.Load += new System.EventHandler(this.NotaPaziente_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label lblPazienteEtic;
        private System.Windows.Forms.Label lblPaziente;
        private System.Windows.Forms.Label lblDataOraNotaEtic;
        private System.Windows.Forms.TextBox txtNota;
        private System.Windows.Forms.Label lblNota;
        private System.Windows.Forms.Label lblEsercizioEtic;
        private System.Windows.Forms.Label lblEsercizio;
        private System.Windows.Forms.Label lblStepEsercizio;
        private System.Windows.Forms.Label lblStepEsercizioEtic;
        private System.Windows.Forms.Label lblDataOraNota;

    }
}
