/*
 * Modal password prompt with one masked text box and OK and Cancel buttons. Each button sets the
 * dialog result itself, so no click handlers are needed, and Enter and Escape reach them through
 * AcceptButton and CancelButton. The caller shows the dialog, checks the result and then reads
 * SelectedPassword.
 */
using System.Windows.Forms;

namespace RunnerConnect
{
	/// <summary>
	/// Modal prompt for a password; SelectedPassword is the text typed.
	/// </summary>
	public class SetupPassword : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public string SelectedPassword
		{
			// Reads the box as it is now, so the typed text is returned whatever the dialog result
			// was, even after Cancel.
			get { return textBoxPassword.Text; }
		}

		public SetupPassword()
		{
			textBoxPassword = new System.Windows.Forms.TextBox();
			buttonOK = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();

			textBoxPassword.Location = new System.Drawing.Point(12, 12);
			textBoxPassword.Size = new System.Drawing.Size(176, 20);
			textBoxPassword.UseSystemPasswordChar = true;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(32, 44);
			buttonOK.Text = "OK";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(113, 44);
			buttonCancel.Text = "Cancel";

			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(200, 79);
			Controls.AddRange(new Control[] { textBoxPassword, buttonOK, buttonCancel });
			// A fixed dialog border, with no maximize or minimize box, keeps the form at the
			// hard-coded control positions.
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Password";
		}
	}
}
