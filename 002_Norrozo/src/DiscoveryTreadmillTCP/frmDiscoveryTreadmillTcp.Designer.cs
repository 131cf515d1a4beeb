namespace DiscoveryTreadmillTCP
{
    partial class frmDiscoveryTreadmillTcp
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
            this.lblTrovate = new System.Windows.Forms.Label();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.txtStop = new System.Windows.Forms.TextBox();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.lblEndAddress = new System.Windows.Forms.Label();
            this.lblStartAddress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTrovate
            // 
            this.lblTrovate.Location = new System.Drawing.Point(19, 141);
            this.lblTrovate.Name = "lblTrovate";
            this.lblTrovate.Size = new System.Drawing.Size(232, 13);
            this.lblTrovate.TabIndex = 13;
            this.lblTrovate.Text = "Machines";
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Location = new System.Drawing.Point(22, 157);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(337, 240);
            this.txtLog.TabIndex = 12;
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(22, 88);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(337, 29);
            this.btnStart.TabIndex = 11;
            this.btnStart.Text = "Start Search";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // txtStop
            // 
            this.txtStop.Location = new System.Drawing.Point(146, 43);
            this.txtStop.Name = "txtStop";
            this.txtStop.Size = new System.Drawing.Size(106, 20);
            this.txtStop.TabIndex = 10;
            this.txtStop.Text = "10.0.1.160";
            // 
            // txtStart
            // 
            this.txtStart.Location = new System.Drawing.Point(146, 15);
            this.txtStart.Name = "txtStart";
            this.txtStart.Size = new System.Drawing.Size(106, 20);
            this.txtStart.TabIndex = 9;
            this.txtStart.Text = "10.0.1.150";
            // 
            // lblEndAddress
            // 
            this.lblEndAddress.Location = new System.Drawing.Point(19, 46);
            this.lblEndAddress.Name = "lblEndAddress";
            this.lblEndAddress.Size = new System.Drawing.Size(116, 13);
            this.lblEndAddress.TabIndex = 8;
            this.lblEndAddress.Text = "End IP address:";
            // 
            // lblStartAddress
            // 
            this.lblStartAddress.Location = new System.Drawing.Point(19, 16);
            this.lblStartAddress.Name = "lblStartAddress";
            this.lblStartAddress.Size = new System.Drawing.Size(116, 18);
            this.lblStartAddress.TabIndex = 7;
            this.lblStartAddress.Text = "Start IP address:";
            // 
            // frmDiscoveryTreadmillTcp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(379, 412);
            this.Controls.Add(this.lblTrovate);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.txtStop);
            this.Controls.Add(this.txtStart);
            this.Controls.Add(this.lblEndAddress);
            this.Controls.Add(this.lblStartAddress);
            this.Name = "frmDiscoveryTreadmillTcp";
            this.Text = "Search all Treadmill WiFi";
            this.Load += new System.EventHandler(this.frmDiscoveryTreadmillTcp_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblTrovate;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.TextBox txtStop;
        private System.Windows.Forms.TextBox txtStart;
        private System.Windows.Forms.Label lblEndAddress;
        private System.Windows.Forms.Label lblStartAddress;
    }
}
