/*
 * Shows the machine identification key and lets the user enter an activation key and a machine
 * count, then validates them or opens an order page. The Load handler reads every label text, the
 * stored key and the stored count from Engine, so Engine must be set before the form is shown.
 * Text changes in the key or count boxes re-run both button-enabling checks. Register and Order
 * both use GetNumMachines and the same machine identifier shown in the read-only box, so the key
 * is checked against exactly what the user sees. Only a successful check writes the key and count
 * back into Engine and closes the form with OK.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using Norrozo;
using BeldaLix;


namespace RunnerConnect
{
	public class RegistraProdotto : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxMachineId;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.Label labelInfoMachineId;
		private System.Windows.Forms.Label labelEnterKey;
		private System.Windows.Forms.MaskedTextBox maskedTextBoxKey;
		private System.Windows.Forms.Label labelNumMachines;
		private System.Windows.Forms.TextBox textBoxNumMachines;
		private System.Windows.Forms.Button buttonOrder;

        /// <summary>
        /// Backing field for Engine; it stays null until a caller assigns it, and the form
        /// dereferences it in every handler.
        /// </summary>
        private RunnerKernel br;
        public RunnerKernel Engine
        {
            get { return br; }
            set { br = value; }
        }		

		private System.ComponentModel.IContainer components = null;

		public RegistraProdotto()
		{
			InitializeComponent();
		}

		private void RegistraProdotto_Load(object sender, System.EventArgs e)
		{
			labelInfoMachineId.Text = this.Engine.Dictionary.Text("This is the 32 digit Identification Key you need to provide your vendor in order to activate this product.");
			labelNumMachines.Text = this.Engine.Dictionary.Text("This is the maximum number of machines you can connect to this product.");
			labelEnterKey.Text = this.Engine.Dictionary.Text("Please enter here the 24 digit Activation Key provided by your vendor.");
			buttonOrder.Text = this.Engine.Dictionary.Text("Order");
			this.Text = buttonRegister.Text = this.Engine.Dictionary.Text("Register");

			// Computed fresh on each load rather than stored, so it reflects the current machine;
			// the same call is repeated wherever the identifier is needed.
			textBoxMachineId.Text = KeyReadability.MakeReadableKey(ProductMachineIdentification.Get32MachineIdentification("RUN2"));
			textBoxNumMachines.Text = this.Engine.NumConnectableMachines.ToString();

			// The explicit calls below set both button states even if assigning the stored key
			// raises no TextChanged, for example when it equals the current text.
			maskedTextBoxKey.Text = this.Engine.RegistrationKey;
			AbilitaRegisterButton();
			AbilitaOrderButton();
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			int nummachines = GetNumMachines();

			// The count is passed as two digits: 5 becomes "05" and 12 stays "12"; a count of 100
			// or more gives three digits.
			if (ProductRegistration.IsProductRegistered(maskedTextBoxKey.Text, "RunnerConnect", ProductMachineIdentification.Get32MachineIdentification("RUN2"), Convert.ToInt32(nummachines).ToString("00")) == true)
			{
                // Engine is only updated after a successful check, so a rejected key leaves the
                // stored key and count untouched.
                this.Engine.RegistrationKey = maskedTextBoxKey.Text;
                this.Engine.NumConnectableMachines = nummachines;
				DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				MessageBox.Show(this.Engine.Dictionary.Text("Invalid Activation Key"), this.Engine.Dictionary.Text("Register"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Falls back to Engine's count when the box does not parse, then raises the result to at
		/// least 3: "7" gives 7, "1" gives 3, and "abc" with a stored count of 2 gives 3.
		/// </summary>
		private int GetNumMachines()
		{
			int nummachines = this.Engine.NumConnectableMachines;

			try
			{
				nummachines = Convert.ToInt32(textBoxNumMachines.Text);
			}
			catch
			{
				nummachines = this.Engine.NumConnectableMachines;
			}
			nummachines = Math.Max(3, nummachines);
			return nummachines;
		}

		private void maskedTextBoxKey_TextChanged(object sender, System.EventArgs e)
		{
			AbilitaRegisterButton();
			AbilitaOrderButton();
		}

		private void textBoxNumMachines_TextChanged(object sender, System.EventArgs e)
		{
			AbilitaRegisterButton();
			AbilitaOrderButton();
		}

		private void AbilitaRegisterButton()
		{
			try
			{
				// Requires a non-empty key, a count of at least 3, and a key or count that differs
				// from what Engine holds. An empty, non-numeric or overflowing count throws inside
				// the expression and lands in the catch, which disables the button. Because the
				// mask format excludes prompts and literals, Text is empty until a character is
				// typed.
				buttonRegister.Enabled = (!String.IsNullOrEmpty(maskedTextBoxKey.Text) && (Convert.ToInt32(textBoxNumMachines.Text) >= 3) && ((maskedTextBoxKey.Text != this.Engine.RegistrationKey) || (Convert.ToInt32(textBoxNumMachines.Text) != this.Engine.NumConnectableMachines)));
			}
			catch
			{
				buttonRegister.Enabled = false;
			}
		}

		private void AbilitaOrderButton()
		{
			try
			{
				// Order is offered only while no activation key has been entered; typing any key
				// character disables it.
				buttonOrder.Enabled = (String.IsNullOrEmpty(maskedTextBoxKey.Text));				
			}
			catch
			{
				buttonOrder.Enabled = false;
			}
		}

		private void buttonOrder_Click(object sender, System.EventArgs e)
		{
			int nummachines = GetNumMachines();

			// The query carries the machine identifier, the product name and the count, formatted
			// to two digits as in the Register check; Process.Start hands the address to the
			// system's default handler.
			string stringaurl=String.Format("http://shop.example/ProductOrder.aspx?key={0}&prod={1}&sub={2}", ProductMachineIdentification.Get32MachineIdentification("RUN2"), "RunnerConnect", Convert.ToInt32(nummachines).ToString("00"));
			Process.Start(stringaurl);
		}

		/// <summary>
		/// Releases the designer container's components only on explicit disposal, then lets the
		/// base Form finish.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.textBoxMachineId = new System.Windows.Forms.TextBox();
            this.buttonRegister = new System.Windows.Forms.Button();
            this.labelInfoMachineId = new System.Windows.Forms.Label();
            this.labelEnterKey = new System.Windows.Forms.Label();
            this.maskedTextBoxKey = new System.Windows.Forms.MaskedTextBox();
            this.labelNumMachines = new System.Windows.Forms.Label();
            this.textBoxNumMachines = new System.Windows.Forms.TextBox();
            this.buttonOrder = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxMachineId
            // 
            this.textBoxMachineId.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMachineId.Location = new System.Drawing.Point(53, 73);
            this.textBoxMachineId.Name = "textBoxMachineId";
            this.textBoxMachineId.ReadOnly = true;
            this.textBoxMachineId.Size = new System.Drawing.Size(325, 21);
            this.textBoxMachineId.TabIndex = 1;
            // 
            // buttonRegister
            // 
            this.buttonRegister.Location = new System.Drawing.Point(90, 255);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.Size = new System.Drawing.Size(111, 23);
            this.buttonRegister.TabIndex = 6;
            this.buttonRegister.Text = "Register";
            this.buttonRegister.UseVisualStyleBackColor = true;
            this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
            // 
            // labelInfoMachineId
            // 
            this.labelInfoMachineId.Location = new System.Drawing.Point(50, 30);
            this.labelInfoMachineId.Name = "labelInfoMachineId";
            this.labelInfoMachineId.Size = new System.Drawing.Size(328, 40);
            this.labelInfoMachineId.TabIndex = 0;
            this.labelInfoMachineId.Text = "This is the 32 digit Identification Key you need to provide your vendor in order" +
    " to activate this product.";
            // 
            // labelEnterKey
            // 
            this.labelEnterKey.Location = new System.Drawing.Point(50, 160);
            this.labelEnterKey.Name = "labelEnterKey";
            this.labelEnterKey.Size = new System.Drawing.Size(328, 40);
            this.labelEnterKey.TabIndex = 4;
            this.labelEnterKey.Text = "Please enter here the 24 digit Activation Key provided by your vendor.";
            // 
            // maskedTextBoxKey
            // 
            this.maskedTextBoxKey.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBoxKey.Location = new System.Drawing.Point(53, 203);
            this.maskedTextBoxKey.Mask = "AAAA-AAAA-AAAA-AAAA-AAAA-AAAA";
            this.maskedTextBoxKey.Name = "maskedTextBoxKey";
            this.maskedTextBoxKey.Size = new System.Drawing.Size(216, 21);
            this.maskedTextBoxKey.TabIndex = 5;
            this.maskedTextBoxKey.TextMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
            this.maskedTextBoxKey.TextChanged += new System.EventHandler(this.maskedTextBoxKey_TextChanged);
            // 
            // labelNumMachines
            // 
            this.labelNumMachines.Location = new System.Drawing.Point(50, 107);
            this.labelNumMachines.Name = "labelNumMachines";
            this.labelNumMachines.Size = new System.Drawing.Size(285, 30);
            this.labelNumMachines.TabIndex = 2;
            this.labelNumMachines.Text = "This is the maximum number of machines you can connect to this product.";
            // 
            // textBoxNumMachines
            // 
            this.textBoxNumMachines.Location = new System.Drawing.Point(334, 107);
            this.textBoxNumMachines.Name = "textBoxNumMachines";
            this.textBoxNumMachines.Size = new System.Drawing.Size(44, 20);
            this.textBoxNumMachines.TabIndex = 3;
            this.textBoxNumMachines.TextChanged += new System.EventHandler(this.textBoxNumMachines_TextChanged);
            // 
            // buttonOrder
            // 
            this.buttonOrder.Location = new System.Drawing.Point(249, 255);
            this.buttonOrder.Name = "buttonOrder";
            this.buttonOrder.Size = new System.Drawing.Size(111, 23);
            this.buttonOrder.TabIndex = 7;
            this.buttonOrder.Text = "Order";
            this.buttonOrder.UseVisualStyleBackColor = true;
            this.buttonOrder.Click += new System.EventHandler(this.buttonOrder_Click);
            // 
            // RegistraProdotto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 290);
            this.Controls.Add(this.buttonOrder);
            this.Controls.Add(this.textBoxNumMachines);
            this.Controls.Add(this.labelNumMachines);
            this.Controls.Add(this.maskedTextBoxKey);
            this.Controls.Add(this.labelEnterKey);
            this.Controls.Add(this.labelInfoMachineId);
            this.Controls.Add(this.buttonRegister);
            this.Controls.Add(this.textBoxMachineId);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistraProdotto";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Registra Prodotto";
            this.Load += new System.EventHandler(this.RegistraProdotto_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
