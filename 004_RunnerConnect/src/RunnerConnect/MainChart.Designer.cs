namespace RunnerConnect
{
    partial class MainChart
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
            this.cmbPazienti = new System.Windows.Forms.ComboBox();
            this.lblPaziente = new System.Windows.Forms.Label();
            this.cmbEsercizio = new System.Windows.Forms.ComboBox();
            this.lblEsercizio = new System.Windows.Forms.Label();
            this.chkUseMultipleYAxis = new System.Windows.Forms.CheckBox();
            this.btnAnteprima = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnAddAll = new System.Windows.Forms.Button();
            this.lblMostraPazienti = new System.Windows.Forms.Label();
            this.rdbDisattivi = new System.Windows.Forms.RadioButton();
            this.rdbAttivi = new System.Windows.Forms.RadioButton();
            this.rdbTutti = new System.Windows.Forms.RadioButton();
            this.btnTrend = new System.Windows.Forms.Button();
            this.btnSelectPrinter = new System.Windows.Forms.Button();
            this.chkIsLine = new System.Windows.Forms.CheckBox();
            this.btnImportaCsv = new System.Windows.Forms.Button();
            this.chkMarker = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cmbPazienti
            // 
            this.cmbPazienti.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPazienti.FormattingEnabled = true;
            this.cmbPazienti.Location = new System.Drawing.Point(69, 50);
            this.cmbPazienti.Name = "cmbPazienti";
            this.cmbPazienti.Size = new System.Drawing.Size(213, 21);
            this.cmbPazienti.TabIndex = 4;
            this.cmbPazienti.SelectedIndexChanged += new System.EventHandler(this.cmbPazienti_SelectedIndexChanged);
            // 
            // lblPaziente
            // 
            this.lblPaziente.AutoSize = true;
            this.lblPaziente.Location = new System.Drawing.Point(12, 53);
            this.lblPaziente.Name = "lblPaziente";
            this.lblPaziente.Size = new System.Drawing.Size(51, 13);
            this.lblPaziente.TabIndex = 3;
            this.lblPaziente.Text = "Paziente:";
            // 
            // cmbEsercizio
            // 
            this.cmbEsercizio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEsercizio.FormattingEnabled = true;
            this.cmbEsercizio.Location = new System.Drawing.Point(351, 50);
            this.cmbEsercizio.Name = "cmbEsercizio";
            this.cmbEsercizio.Size = new System.Drawing.Size(391, 21);
            this.cmbEsercizio.TabIndex = 6;
            this.cmbEsercizio.SelectedIndexChanged += new System.EventHandler(this.cmbEsercizio_SelectedIndexChanged);
            // 
            // lblEsercizio
            // 
            this.lblEsercizio.AutoSize = true;
            this.lblEsercizio.Location = new System.Drawing.Point(294, 53);
            this.lblEsercizio.Name = "lblEsercizio";
            this.lblEsercizio.Size = new System.Drawing.Size(52, 13);
            this.lblEsercizio.TabIndex = 5;
            this.lblEsercizio.Text = "Esercizio:";
            // 
            // chkUseMultipleYAxis
            // 
            this.chkUseMultipleYAxis.AutoSize = true;
            this.chkUseMultipleYAxis.Enabled = false;
            this.chkUseMultipleYAxis.Location = new System.Drawing.Point(1037, 52);
            this.chkUseMultipleYAxis.Name = "chkUseMultipleYAxis";
            this.chkUseMultipleYAxis.Size = new System.Drawing.Size(80, 17);
            this.chkUseMultipleYAxis.TabIndex = 7;
            this.chkUseMultipleYAxis.Text = "Multi Assi Y";
            this.chkUseMultipleYAxis.UseVisualStyleBackColor = true;
            this.chkUseMultipleYAxis.CheckedChanged += new System.EventHandler(this.chkUseMultipleYAxis_CheckedChanged);
            // 
            // btnAnteprima
            // 
            this.btnAnteprima.Location = new System.Drawing.Point(488, 10);
            this.btnAnteprima.Name = "btnAnteprima";
            this.btnAnteprima.Size = new System.Drawing.Size(119, 23);
            this.btnAnteprima.TabIndex = 8;
            this.btnAnteprima.Text = "Anteprima";
            this.btnAnteprima.UseVisualStyleBackColor = true;
            this.btnAnteprima.Click += new System.EventHandler(this.btnAnteprima_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(748, 48);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(93, 23);
            this.btnAdd.TabIndex = 10;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnAddAll
            // 
            this.btnAddAll.Location = new System.Drawing.Point(847, 46);
            this.btnAddAll.Name = "btnAddAll";
            this.btnAddAll.Size = new System.Drawing.Size(171, 23);
            this.btnAddAll.TabIndex = 11;
            this.btnAddAll.Text = "Add All Test";
            this.btnAddAll.UseVisualStyleBackColor = true;
            this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
            // 
            // lblMostraPazienti
            // 
            this.lblMostraPazienti.AutoSize = true;
            this.lblMostraPazienti.Location = new System.Drawing.Point(12, 17);
            this.lblMostraPazienti.Name = "lblMostraPazienti";
            this.lblMostraPazienti.Size = new System.Drawing.Size(82, 13);
            this.lblMostraPazienti.TabIndex = 15;
            this.lblMostraPazienti.Text = "Mostra Pazienti:";
            // 
            // rdbDisattivi
            // 
            this.rdbDisattivi.AutoSize = true;
            this.rdbDisattivi.Location = new System.Drawing.Point(251, 13);
            this.rdbDisattivi.Name = "rdbDisattivi";
            this.rdbDisattivi.Size = new System.Drawing.Size(71, 17);
            this.rdbDisattivi.TabIndex = 14;
            this.rdbDisattivi.TabStop = true;
            this.rdbDisattivi.Text = "Non Attivi";
            this.rdbDisattivi.UseVisualStyleBackColor = true;
            this.rdbDisattivi.CheckedChanged += new System.EventHandler(this.rdbDisattivi_CheckedChanged);
            // 
            // rdbAttivi
            // 
            this.rdbAttivi.AutoSize = true;
            this.rdbAttivi.Location = new System.Drawing.Point(179, 13);
            this.rdbAttivi.Name = "rdbAttivi";
            this.rdbAttivi.Size = new System.Drawing.Size(48, 17);
            this.rdbAttivi.TabIndex = 13;
            this.rdbAttivi.TabStop = true;
            this.rdbAttivi.Text = "Attivi";
            this.rdbAttivi.UseVisualStyleBackColor = true;
            this.rdbAttivi.CheckedChanged += new System.EventHandler(this.rdbAttivi_CheckedChanged);
            // 
            // rdbTutti
            // 
            this.rdbTutti.AutoSize = true;
            this.rdbTutti.Checked = true;
            this.rdbTutti.Location = new System.Drawing.Point(112, 13);
            this.rdbTutti.Name = "rdbTutti";
            this.rdbTutti.Size = new System.Drawing.Size(46, 17);
            this.rdbTutti.TabIndex = 12;
            this.rdbTutti.TabStop = true;
            this.rdbTutti.Text = "Tutti";
            this.rdbTutti.UseVisualStyleBackColor = true;
            this.rdbTutti.CheckedChanged += new System.EventHandler(this.rdbTutti_CheckedChanged);
            // 
            // btnTrend
            // 
            this.btnTrend.Location = new System.Drawing.Point(847, 10);
            this.btnTrend.Name = "btnTrend";
            this.btnTrend.Size = new System.Drawing.Size(171, 23);
            this.btnTrend.TabIndex = 16;
            this.btnTrend.Text = "Add TREND";
            this.btnTrend.UseVisualStyleBackColor = true;
            this.btnTrend.Click += new System.EventHandler(this.btnTrend_Click);
            // 
            // btnSelectPrinter
            // 
            this.btnSelectPrinter.Location = new System.Drawing.Point(351, 10);
            this.btnSelectPrinter.Name = "btnSelectPrinter";
            this.btnSelectPrinter.Size = new System.Drawing.Size(119, 23);
            this.btnSelectPrinter.TabIndex = 17;
            this.btnSelectPrinter.Text = "Select Printer";
            this.btnSelectPrinter.UseVisualStyleBackColor = true;
            this.btnSelectPrinter.Click += new System.EventHandler(this.btnSelectPrinter_Click);
            // 
            // chkIsLine
            // 
            this.chkIsLine.AutoSize = true;
            this.chkIsLine.Checked = true;
            this.chkIsLine.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsLine.Location = new System.Drawing.Point(1037, 14);
            this.chkIsLine.Name = "chkIsLine";
            this.chkIsLine.Size = new System.Drawing.Size(129, 17);
            this.chkIsLine.TabIndex = 18;
            this.chkIsLine.Text = "Grafico Trend a Linee";
            this.chkIsLine.UseVisualStyleBackColor = true;
            this.chkIsLine.CheckedChanged += new System.EventHandler(this.chkIsLine_CheckedChanged);
            // 
            // btnImportaCsv
            // 
            this.btnImportaCsv.Location = new System.Drawing.Point(623, 10);
            this.btnImportaCsv.Name = "btnImportaCsv";
            this.btnImportaCsv.Size = new System.Drawing.Size(218, 23);
            this.btnImportaCsv.TabIndex = 20;
            this.btnImportaCsv.Text = "Importa CSV";
            this.btnImportaCsv.UseVisualStyleBackColor = true;
            this.btnImportaCsv.Click += new System.EventHandler(this.btnImportaCsv_Click);
            // 
            // chkMarker
            // 
            this.chkMarker.AutoSize = true;
            this.chkMarker.BackColor = System.Drawing.SystemColors.Control;
            this.chkMarker.Location = new System.Drawing.Point(1141, 50);
            this.chkMarker.Name = "chkMarker";
            this.chkMarker.Size = new System.Drawing.Size(89, 17);
            this.chkMarker.TabIndex = 21;
            this.chkMarker.Text = "Show Marker";
            this.chkMarker.UseVisualStyleBackColor = false;
            this.chkMarker.Visible = false;
            // 
            // MainChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1304, 749);
            this.Controls.Add(this.chkMarker);
            this.Controls.Add(this.btnImportaCsv);
            this.Controls.Add(this.chkIsLine);
            this.Controls.Add(this.btnSelectPrinter);
            this.Controls.Add(this.btnTrend);
            this.Controls.Add(this.lblMostraPazienti);
            this.Controls.Add(this.rdbDisattivi);
            this.Controls.Add(this.rdbAttivi);
            this.Controls.Add(this.rdbTutti);
            this.Controls.Add(this.btnAddAll);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnAnteprima);
            this.Controls.Add(this.chkUseMultipleYAxis);
            this.Controls.Add(this.cmbEsercizio);
            this.Controls.Add(this.lblEsercizio);
            this.Controls.Add(this.cmbPazienti);
            this.Controls.Add(this.lblPaziente);
            this.Name = "MainChart";
            this.Text = "MainChart";
            this.Load += new System.EventHandler(this.MainChart_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox cmbPazienti;
        private System.Windows.Forms.Label lblPaziente;
        private System.Windows.Forms.ComboBox cmbEsercizio;
        private System.Windows.Forms.Label lblEsercizio;
        private System.Windows.Forms.CheckBox chkUseMultipleYAxis;
        private System.Windows.Forms.Button btnAnteprima;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnAddAll;
        private System.Windows.Forms.Label lblMostraPazienti;
        private System.Windows.Forms.RadioButton rdbDisattivi;
        private System.Windows.Forms.RadioButton rdbAttivi;
        private System.Windows.Forms.RadioButton rdbTutti;
        private System.Windows.Forms.Button btnTrend;
        private System.Windows.Forms.Button btnSelectPrinter;
        private System.Windows.Forms.CheckBox chkIsLine;
        private System.Windows.Forms.Button btnImportaCsv;
        private System.Windows.Forms.CheckBox chkMarker;
    }
}
