namespace RunnerConnect
{
    partial class AnagraficaGruppoPazienti
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listViewPazienti = new System.Windows.Forms.ListView();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.lblNomeGruppo = new System.Windows.Forms.Label();
            this.txtNomeGruppo = new System.Windows.Forms.TextBox();
            this.lblGruppoId = new System.Windows.Forms.Label();
            this.txtGruppoId = new System.Windows.Forms.TextBox();
            this.lblMostraPazienti = new System.Windows.Forms.Label();
            this.rdbDisattivi = new System.Windows.Forms.RadioButton();
            this.rdbAttivi = new System.Windows.Forms.RadioButton();
            this.rdbTutti = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // listViewPazienti
            // 
            this.listViewPazienti.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewPazienti.FullRowSelect = true;
            this.listViewPazienti.Location = new System.Drawing.Point(0, 0);
            this.listViewPazienti.Name = "listViewPazienti";
            this.listViewPazienti.Size = new System.Drawing.Size(379, 340);
            this.listViewPazienti.TabIndex = 0;
            this.listViewPazienti.UseCompatibleStateImageBehavior = false;
            this.listViewPazienti.View = System.Windows.Forms.View.Details;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOk.Location = new System.Drawing.Point(97, 451);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(203, 451);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // lblNomeGruppo
            // 
            this.lblNomeGruppo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNomeGruppo.Location = new System.Drawing.Point(12, 379);
            this.lblNomeGruppo.Name = "lblNomeGruppo";
            this.lblNomeGruppo.Size = new System.Drawing.Size(145, 17);
            this.lblNomeGruppo.TabIndex = 4;
            this.lblNomeGruppo.Text = "Nome Gruppo";
            this.lblNomeGruppo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNomeGruppo
            // 
            this.txtNomeGruppo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtNomeGruppo.Location = new System.Drawing.Point(162, 379);
            this.txtNomeGruppo.Name = "txtNomeGruppo";
            this.txtNomeGruppo.Size = new System.Drawing.Size(205, 20);
            this.txtNomeGruppo.TabIndex = 5;
            // 
            // lblGruppoId
            // 
            this.lblGruppoId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblGruppoId.Location = new System.Drawing.Point(12, 357);
            this.lblGruppoId.Name = "lblGruppoId";
            this.lblGruppoId.Size = new System.Drawing.Size(145, 17);
            this.lblGruppoId.TabIndex = 6;
            this.lblGruppoId.Text = "Id Gruppo";
            this.lblGruppoId.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtGruppoId
            // 
            this.txtGruppoId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtGruppoId.BackColor = System.Drawing.SystemColors.Control;
            this.txtGruppoId.Location = new System.Drawing.Point(162, 356);
            this.txtGruppoId.Name = "txtGruppoId";
            this.txtGruppoId.ReadOnly = true;
            this.txtGruppoId.Size = new System.Drawing.Size(205, 20);
            this.txtGruppoId.TabIndex = 7;
            // 
            // lblMostraPazienti
            // 
            this.lblMostraPazienti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMostraPazienti.AutoSize = true;
            this.lblMostraPazienti.Location = new System.Drawing.Point(15, 419);
            this.lblMostraPazienti.Name = "lblMostraPazienti";
            this.lblMostraPazienti.Size = new System.Drawing.Size(82, 13);
            this.lblMostraPazienti.TabIndex = 12;
            this.lblMostraPazienti.Text = "Mostra Pazienti:";
            // 
            // rdbDisattivi
            // 
            this.rdbDisattivi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rdbDisattivi.AutoSize = true;
            this.rdbDisattivi.Location = new System.Drawing.Point(245, 419);
            this.rdbDisattivi.Name = "rdbDisattivi";
            this.rdbDisattivi.Size = new System.Drawing.Size(71, 17);
            this.rdbDisattivi.TabIndex = 11;
            this.rdbDisattivi.Text = "Non Attivi";
            this.rdbDisattivi.UseVisualStyleBackColor = true;
            this.rdbDisattivi.CheckedChanged += new System.EventHandler(this.rdbDisattivi_CheckedChanged);
            // 
            // rdbAttivi
            // 
            this.rdbAttivi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rdbAttivi.AutoSize = true;
            this.rdbAttivi.Checked = true;
            this.rdbAttivi.Location = new System.Drawing.Point(175, 419);
            this.rdbAttivi.Name = "rdbAttivi";
            this.rdbAttivi.Size = new System.Drawing.Size(48, 17);
            this.rdbAttivi.TabIndex = 10;
            this.rdbAttivi.TabStop = true;
            this.rdbAttivi.Text = "Attivi";
            this.rdbAttivi.UseVisualStyleBackColor = true;
            this.rdbAttivi.CheckedChanged += new System.EventHandler(this.rdbAttivi_CheckedChanged);
            // 
            // rdbTutti
            // 
            this.rdbTutti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rdbTutti.AutoSize = true;
            this.rdbTutti.Location = new System.Drawing.Point(111, 419);
            this.rdbTutti.Name = "rdbTutti";
            this.rdbTutti.Size = new System.Drawing.Size(46, 17);
            this.rdbTutti.TabIndex = 9;
            this.rdbTutti.Text = "Tutti";
            this.rdbTutti.UseVisualStyleBackColor = true;
            this.rdbTutti.CheckedChanged += new System.EventHandler(this.rdbTutti_CheckedChanged);
            // 
            // AnagraficaGruppoPazienti
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(383, 486);
            this.Controls.Add(this.lblMostraPazienti);
            this.Controls.Add(this.rdbDisattivi);
            this.Controls.Add(this.rdbAttivi);
            this.Controls.Add(this.rdbTutti);
            this.Controls.Add(this.txtGruppoId);
            this.Controls.Add(this.lblGruppoId);
            this.Controls.Add(this.txtNomeGruppo);
            this.Controls.Add(this.lblNomeGruppo);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.listViewPazienti);
            this.Name = "AnagraficaGruppoPazienti";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AnagraficaGruppoPazienti";
            this.Load += new System.EventHandler(this.AnagraficaGruppoPazienti_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListView listViewPazienti;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label lblNomeGruppo;
        private System.Windows.Forms.TextBox txtNomeGruppo;
        private System.Windows.Forms.Label lblGruppoId;
        private System.Windows.Forms.TextBox txtGruppoId;
        private System.Windows.Forms.Label lblMostraPazienti;
        private System.Windows.Forms.RadioButton rdbDisattivi;
        private System.Windows.Forms.RadioButton rdbAttivi;
        private System.Windows.Forms.RadioButton rdbTutti;
    }
}
