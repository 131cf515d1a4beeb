/*
 * Lets the user replace the maximum bpm value in a semicolon-separated test file. Load parses the
 * file through TestChart, which also supplies the bpm column index posBpm, and shows the current
 * maximum. OK checks the new value, keeps a one-time .sav copy of the file, and calls SetBpmLimite
 * to rewrite the matching rows in place. The ts field is set only in Load, so SetBpmLimite depends
 * on the form having been shown first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Norrozo;
using System.IO;

namespace RunnerConnect
{
	/// <summary>
	/// Summary description for frmModificaFCmax.
	/// </summary>
	public class frmModificaFCmax : Form
	{
        private Button buttonCancel;
        private Button buttonOk;
        private Label lblValoreAttualeEtic;
        private Label lblValoreNuovoEtic;
        private TextBox txtValoreNuovo;
        private TextBox txtValoreVecchio;
		private System.ComponentModel.IContainer components = null;
		
		private string nomeFile=string.Empty;
		
		/// <summary>
		/// Parsed test set in Load; SetBpmLimite reads its posBpm to know which column of each row
		/// to edit.
		/// </summary>
		private TestChart ts;
		
		private Paziente Paz;

        #region Properties Methods
        private RunnerKernel engineValue;
        public RunnerKernel Engine { get { return engineValue; } set { engineValue = value; } }
        #endregion


		/// <summary>
		/// Only stores its arguments; the file is not read until the Load event.
		/// </summary>
		public frmModificaFCmax(RunnerKernel _myEngine, string _nomeFile, Paziente _Paz)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Engine=_myEngine;
			//
			nomeFile=_nomeFile;
			//
			Paz=_Paz;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code

		void frmModificaFCmax_Load(object sender, EventArgs e)
		{
			// Engine
			this.Text = Engine.Dictionary.Text("Edit FC max");
			//
			lblValoreAttualeEtic.Text = Engine.Dictionary.Text("Actual Value");
			lblValoreNuovoEtic.Text = Engine.Dictionary.Text("New Value");
			//
			ts=new TestChart(Engine, Paz);
			//
			ts.ImportaDatiCSV(nomeFile);
			//
			this.Text=Engine.Dictionary.Text("Patient")+": "+ts.nomePaz+" - "+Engine.Dictionary.Text("Test")+": "+ts.nomeTest+" - "+ts.dataTest;
			//
			// niente testo per i box e lista FC
			//
			try{
			// The current maximum is truncated to an integer. If parsing fails the box stays
			// empty, and OK then shows the error because int.Parse of the old value throws.
			txtValoreVecchio.Text=((int)(double.Parse(MainChart.GetMax(ts.csvBpm)))).ToString();
			}
			catch{}
			//
			txtValoreNuovo.Text="";
			//
			return;
		}
		
		void InitializeComponent()
		{
            buttonCancel = new System.Windows.Forms.Button();
            buttonOk = new System.Windows.Forms.Button();
            lblValoreAttualeEtic = new System.Windows.Forms.Label();
            lblValoreNuovoEtic = new System.Windows.Forms.Label();
            txtValoreNuovo = new System.Windows.Forms.TextBox();
            txtValoreVecchio = new System.Windows.Forms.TextBox();
            SuspendLayout();
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(384, 19);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 26);
            buttonCancel.TabIndex = 5;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            // 
            // buttonOk
            // 
            buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            buttonOk.Location = new System.Drawing.Point(482, 19);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new System.Drawing.Size(75, 26);
            buttonOk.TabIndex = 4;
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new System.EventHandler(buttonOk_Click);
            // 
            // lblValoreAttualeEtic
            // 
            lblValoreAttualeEtic.Location = new System.Drawing.Point(31, 26);
            lblValoreAttualeEtic.Name = "lblValoreAttualeEtic";
            lblValoreAttualeEtic.Size = new System.Drawing.Size(91, 18);
            lblValoreAttualeEtic.TabIndex = 6;
            lblValoreAttualeEtic.Text = "Valore attuale:";
            // 
            // lblValoreNuovoEtic
            // 
            lblValoreNuovoEtic.Location = new System.Drawing.Point(209, 26);
            lblValoreNuovoEtic.Name = "lblValoreNuovoEtic";
            lblValoreNuovoEtic.Size = new System.Drawing.Size(91, 18);
            lblValoreNuovoEtic.TabIndex = 7;
            lblValoreNuovoEtic.Text = "Nuovo valore:";
            // 
            // txtValoreNuovo
            // 
            txtValoreNuovo.Location = new System.Drawing.Point(306, 23);
            txtValoreNuovo.Name = "txtValoreNuovo";
            txtValoreNuovo.Size = new System.Drawing.Size(51, 20);
            txtValoreNuovo.TabIndex = 0;
            // 
            // txtValoreVecchio
            // 
            txtValoreVecchio.BackColor = System.Drawing.Color.White;
            txtValoreVecchio.Location = new System.Drawing.Point(128, 23);
            txtValoreVecchio.Name = "txtValoreVecchio";
            txtValoreVecchio.ReadOnly = true;
            txtValoreVecchio.Size = new System.Drawing.Size(51, 20);
            txtValoreVecchio.TabIndex = 10;
            // 
            // frmModificaFCmax
            // 
            AcceptButton = buttonOk;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(578, 71);
            Controls.Add(txtValoreVecchio);
            Controls.Add(txtValoreNuovo);
            Controls.Add(lblValoreNuovoEtic);
            Controls.Add(lblValoreAttualeEtic);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Name = "frmModificaFCmax";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "frmModificaFCmax";
            TopMost = true;
            Load += new System.EventHandler(frmModificaFCmax_Load);
            ResumeLayout(false);
            PerformLayout();
		}
		#endregion
		
		/// <summary>
		/// Empty on purpose: the Cancel button's DialogResult.Cancel closes the dialog without
		/// touching the file.
		/// </summary>
		void buttonCancel_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// buttonOk has no DialogResult of its own: an exception, from bad input or file I/O, is
		/// shown and the dialog stays open instead of closing with OK.
		/// </summary>
		void buttonOk_Click(object sender, EventArgs e)
		{
			//
			// aggiorno il nuovo valore
			//
			if(txtValoreNuovo.Text!="")
			{
				try{
					int nuovoLimite=int.Parse(txtValoreNuovo.Text);
					// The old value is the truncated maximum shown in the read-only box; it
					// decides which rows SetBpmLimite changes.
					int vecchioLimite=int.Parse(txtValoreVecchio.Text);

					//
					// max e min: fc plausibili tra 0 e 350
					//
					if(nuovoLimite>0 && nuovoLimite<350)
					{
						// The backup is made only once, so repeated edits never overwrite the
						// first copy. A value outside 1..349 skips the edit but still closes with
						// OK.
						string fileSalva=nomeFile+".sav";
						if(!File.Exists(fileSalva))
						File.Copy(nomeFile,fileSalva);
						//
						SetBpmLimite(vecchioLimite, nuovoLimite);
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message, Engine.Dictionary.Text("Attention!!!"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			DialogResult = DialogResult.OK;
		}
		
		/// <summary>
		/// vv is the old maximum and nv the new one. The first two lines are kept as headers, and a
		/// file with two lines or fewer is left unwritten.
		/// </summary>
		void SetBpmLimite(int vv, int nv)
		{
			//
			File.Copy(nomeFile,nomeFile+".tmp",true);
			//
			//leggo il file
			string[] ts1=FilesManagement.GetRigheFile(nomeFile);
			//
			string[] OUT=new string[ts1.Length];
			//
			// se ci sono dati validi
			if(ts1.Length>2)
			{
				// salvo i nomi delle colonne in output
				OUT[0]=ts1[0];
				OUT[1]=ts1[1];
				for(int i=2;i<ts1.Length;i++)
				{
					// controllori su ts1 per mantenere il rispetto della colonna dati
					string[] tstemp;
					// Rows with too few columns to reach posBpm are copied unchanged.
					tstemp=ts1[i].Split(new char[]{';'});
					if(tstemp.Length>ts.posBpm)
					{
					//
					try{	
						//
						int j=0;
						//
						try{
							// An empty bpm cell counts as 0, so it is rewritten only when 0
							// matches the rule below.
							if(tstemp[ts.posBpm]=="")
							{
								tstemp[ts.posBpm]="0";
							}
							
							j=int.Parse(tstemp[ts.posBpm]);
							//
						}
						catch
						{
							// An unparsable cell counts as 500. Because nv is below 350, a lowered
							// limit always replaces such a cell with nv.
							j=500;
						}
						//
						// setto i nuovi dati
						//
						if(nv<vv)
						{
							// Lowering the limit clamps every value at or above nv. With vv=180
							// and nv=170, cells of 175 and 180 become 170, and a cell of 160
							// stays.
							if(j>=nv)
							{
						tstemp[ts.posBpm]=nv.ToString();
						StringBuilder nuovaStringa=new StringBuilder();
						string sep="";
						for(int k=0;k<tstemp.Length;k++)
						{
							nuovaStringa.Append(sep);
							nuovaStringa.Append(tstemp[k]);
							//
							sep=";";
						}
						OUT[i]=nuovaStringa.ToString();
							}
							else
							{
						OUT[i]=ts1[i];
							}
						}
						else
						{
							// Raising, or keeping, the limit changes only cells exactly equal to
							// vv. With vv=180 and nv=190, only cells of 180 become 190.
							if(j==vv)
							{
						tstemp[ts.posBpm]=nv.ToString();
						StringBuilder nuovaStringa=new StringBuilder();
						string sep="";
						for(int k=0;k<tstemp.Length;k++)
						{
							nuovaStringa.Append(sep);
							nuovaStringa.Append(tstemp[k]);
							//
							sep=";";
						}
						OUT[i]=nuovaStringa.ToString();
							}
							else
							{
						OUT[i]=ts1[i];
							}
						}
						//
					}
					catch{}
					}
					else
					{
						OUT[i]=ts1[i];
					}
					//
				}
				//
				StringBuilder sb11=new StringBuilder();
				// Rows are rejoined with "\n" whatever line ending the file had.
				string sep1="";
				foreach(string s1 in OUT)
				{
					sb11.Append(sep1);
					sb11.Append(s1);
					//
					sep1="\n";
				}
				// A failed write becomes an IOException, which buttonOk_Click shows while the
				// dialog stays open.
				if(!FilesManagement.WriteContentAsFile(nomeFile,sb11.ToString()))
					throw new IOException(nomeFile);
			}
		}



	}
}
