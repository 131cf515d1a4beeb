/*
 * Small fixed window whose only control is a public progress bar filling the client area; the
 * caller moves that bar itself. The title is looked up through the engine's Dictionary.
 */
using System.Windows.Forms;
using Norrozo;

namespace RunnerConnect
{
	/// <summary>
	/// Progress window shown while the machines are searched for.
	/// </summary>
	public class frmDiscover : System.Windows.Forms.Form
	{
		public System.Windows.Forms.ProgressBar progressBar1;

		public frmDiscover(RunnerKernel engine)
		{
			progressBar1 = new System.Windows.Forms.ProgressBar();
			progressBar1.Dock = DockStyle.Fill;
			Controls.Add(progressBar1);
			ClientSize = new System.Drawing.Size(400, 30);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			// Removes the title bar buttons, including close.
			ControlBox = false;
			Text = engine.Dictionary.Text("Searching machines...");
		}
	}
}
