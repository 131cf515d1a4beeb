/*
 * Runs one device-side agent on its own thread. In each pass the loop runs queued InQueue commands
 * through a parser that knows only SET and CLL, then calls OnTick. It then queues a SYN status
 * message in OutQueue when the variables have changed. Queues and variables live in a DotData, and
 * each access locks the collection object itself, as Broker.GetCommands also does for InQueue.
 * Subclasses hook in through the virtual methods. A write to a "dot/var" name that is not local
 * turns into a SET sent out for the broker.
 */
using System;
using System.Text;
using System.Threading;

namespace BeldaLix {
	public class Dot {
		private DotData data;
		private Thread MainThread;
		private DotLangRunner parser;

		private int CommandId=0;
		/// <summary>
		/// The last status text queued; UploadStatus compares against it to avoid sending the same
		/// status twice.
		/// </summary>
		private string LastStatusCommand;

		public DotData Data {
			get { return data; }
			set { data = value; }
		}
		public DotLangRunner Parser {
			get { return parser; }
			set { parser = value; }
		}

		public CmdCommands InQueue {
			get { return Data.InQueue; }
		}

		public CmdCommands OutQueue {
			get { return Data.OutQueue; }
		}

		public VariablesTable Variables {
			get { return Data.Variables; }
		}

		public string Name {
			get { return Data.Name; }
			set { Data.Name = value; }
		}

		public string Description {
			get { return Data.Description; }
			set { Data.Description = value; }
		}

		/// <summary>
		/// The thread starts inside this base constructor, so DotProc can call OnTick before a
		/// derived class's constructor body has run.
		/// </summary>
		public Dot(string dotName) {
			Data = new DotData(dotName);

			Parser = new DotLangRunner();
			Parser.Actions.Add(new DotLangAction("SET", new CmdDotLangAction(OnSet)));
			Parser.Actions.Add(new DotLangAction("CLL", new CmdDotLangAction(OnCall)));

			StartThread();
		}

		private void StartThread() {
			MainThread = new Thread(new ThreadStart(DotProc));

			MainThread.Name = Data.Name;
			MainThread.Start();

			MainThread.IsBackground = true;
		}

		/// <summary>
		/// The loop has no exit condition; it stops only when the thread is ended from outside, as
		/// OnClose and ShutDown do.
		/// </summary>
		private void DotProc() {
			while (true) {
				if (InQueue.Count > 0) {
					ExecInQueue();
				}

				OnTick();

				UploadStatus();
				Thread.Sleep(100);
			}
		}


		/**
		 * exec each command in InQueue
		 */
		private void ExecInQueue() {
			// The lock is held only while taking the head, not during Parser.Exec, so other
			// threads can enqueue while a command runs. Commands added during the drain are run in
			// the same pass. Null or empty entries are removed and skipped.
			bool done = false;
			do {
				string cmd = string.Empty;

				lock (InQueue) { //sync queue
					if (InQueue.Count > 0) {
						if (InQueue[0] != null) {
							if (!(string.IsNullOrEmpty(InQueue[0].Message))) {
								cmd = InQueue[0].Message; //get top
							}
						}
						InQueue.RemoveAt(0); //unqueue
					} else {
						done = true; /* end if no commands  */
					}
				}

				if (!(string.IsNullOrEmpty(cmd))) {
					Parser.Exec(cmd); //Exec
				}

			} while (!done);
		}

		/// <summary>
		/// The whole status string is compared, so any change to a name or value yields a new SYN,
		/// and an unchanged table yields nothing.
		/// </summary>
		private void UploadStatus() {
			string str = MakeStatusCommand();

			if (str != LastStatusCommand) {
				lock (OutQueue) { //sync queue
					OutQueue.Add(str);
				}

				LastStatusCommand = str;
			}
		}

		/*******************************  override this functions  *******************************/
		public virtual void OnInstall() {
		}

		public virtual void OnUninstall() {
		}

		/**
		 * Should be used to implement Dot specific actions on a main loop thread
		 */
		protected virtual void OnTick() {
		}

		public virtual void OnClose() {
			if (null != MainThread) {
				MainThread.Abort();
			}
		}

		/*******************************  events  *******************************/

		/**
		 * Creates a string as the following: 
		 * {"SYN":{"dot":"dotName","var_a":"1","var_b":"2"}}
		 * */
		protected string MakeStatusCommand() {
			// For Name "lamp" with a=1 and b=2 this builds
			// {"SYN":{"dot":"lamp","var_a":"1","var_b":"2"}}. The first variable needs no leading
			// separator because the dot entry already ends with a comma.
			StringBuilder sb = new StringBuilder();

			/* JSON sintax: {"SYN":{"dot":"dotNAme2", "var_a":"1", "var_b":"2", "var_c":"3", "var_d":"4", "var_e":"5", "var_f":"6"}} */

			try {
				sb.Append("{\"SYN\":{");
				sb.AppendFormat("\"dot\":\"{0}\",", Name);

				lock (Variables) { //sync queue
					string sep = "";

					foreach (string s in Variables.Names) {
						sb.AppendFormat("{2}\"var_{0}\":\"{1}\"", s, Variables[s], sep);
						if (string.IsNullOrEmpty(sep)) {
							sep = ",";
						}
					}
				}

				sb.Append("}}");
			} catch { }

			return sb.ToString();
		}


		/// <summary>
		/// Only queues the text; whoever drains OutQueue delivers it, and no reply comes back here.
		/// </summary>
		protected void SendAsync(string cmd) {
			lock (OutQueue) { //sync queue
				OutQueue.Add(cmd);
			}
		}

		/************* variables *************/
		public string ReadVariable(string variableName) {

			// A missing name yields an empty string, the same as a variable whose value is empty.
			lock (Variables) { //sync queue

				if (Variables.Contains(variableName)) {
					return Variables[variableName].ToString();
				}
			}
			return string.Empty;
		}

		public void WriteVariable(string variableName, string value) {
			// Only existing local names are updated; an unknown name without "/" is ignored. A
			// name with "/" is split at the first slash, so "pump/speed" with 5 queues SET
			// dot=pump var=speed value=5. A local variable whose name contains "/" takes
			// precedence.
			lock (Variables) { //sync queue
				if (Variables.Contains(variableName)) {
					Variables[variableName] = value;
				} else {
					//check if variableName is external one: variableName = "dotName/varName"
					if (variableName.IndexOf("/") >= 0) {
						string dotName = variableName.Substring(0, variableName.IndexOf("/"));
						string varName = variableName.Substring(variableName.IndexOf("/") + 1);
						SendAsync(DotLangCmdFluent.Cmd("SET").Param("dot", dotName)
							.Param("var", varName).Param("value", value).Get());
					}
				}
			}
		}

		public void WriteVariable(string variableName, int value) {
			WriteVariable(variableName, value.ToString());
		}

		public void WriteVariable(string variableName, double value) {
			// ToString uses the current culture, so the decimal separator can be a comma; bool
			// values become "True" or "False".
			WriteVariable(variableName, value.ToString());
		}

		public void WriteVariable(string variableName, bool value) {
			WriteVariable(variableName, value.ToString());
		}

		/************* commands to do Dot actions *************/
		public virtual string OnSet(DotLangCmd cmd) {
			lock (Variables) {
				// Unlike WriteVariable, this adds the variable if it does not exist yet.
				Variables[cmd.StringParameter("var")] = cmd.StringParameter("value");
			}

			return string.Empty;
		}

		public virtual string OnCall(DotLangCmd cmd) {
			return string.Empty;
		}


		public void ShutDown() {
			if (MainThread.IsAlive) {
				MainThread.Abort();
			}
		}
	}
}
