/*
 * Starts the Windows Forms application only when no other process with the same name is running;
 * otherwise it just shows a message.
 */
using System;
using Norrozo;
using System.Diagnostics;
using System.Windows.Forms;

namespace RunnerConnect
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			Process[] processes;
			// The current process is itself in the list, so a length of 1 means no other copy is
			// running; command-line arguments reach Form1 only when present.
			if (args.Length > 0){
				processes = Process.GetProcessesByName("RunnerConnect");
				if ((processes != null) && (processes.Length <= 1)){
					Application.Run(new Form1(args));
				}else{
					MessageBox.Show("RunnerConnect già in esecuzione!");
				}
			}else{
				processes = Process.GetProcessesByName("RunnerConnect");
				if ((processes != null) && (processes.Length <= 1)){
					Application.Run(new Form1());
				}else{
					MessageBox.Show("RunnerConnect già in esecuzione!");
				}
			}
		}
	}
}
