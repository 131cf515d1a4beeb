/*
 * Routes text commands to per-dot state kept by the broker. A DotLangRunner dispatches each
 * command by its action name (GET, SET, SYN, CLL, UPD, CON) to a handler here. DotMementos holds
 * one DotMemento per dot name, with the dot's last reported variables and a queue of commands
 * waiting for it. Each variable is also copied into GlobalVariables under "dotName/varName". A dot
 * gets a memento through CON or SYN, and SET and CLL queue work only for known dots. Queued
 * commands leave one at a time through GetCommand, which UPD uses and GetCommands repeats to fill
 * a Dot's InQueue.
 */
using System;
using System.Collections;



namespace BeldaLix {
	public class Broker {
		private CmdCommands commands;
		private DotLangRunner parser;
		/// <summary>
		/// Keyed by dot name; the table itself is also the outer lock in GetCommand.
		/// </summary>
		private Hashtable dotMementos;
		/// <summary>
		/// Keys are "dotName/varName", so one table covers every dot; GET res reads it.
		/// </summary>
		private VariablesTable globalVariables;

		public CmdCommands Commands {
			get { return commands; }
			set { commands = value; }
		}

		public DotLangRunner Parser {
			get { return parser; }
			set { parser = value; }
		}

		public Hashtable DotMementos {
			get { return dotMementos; }
			set { dotMementos = value; }
		}

		public VariablesTable GlobalVariables {
			get { return globalVariables; }
			set { globalVariables = value; }
		}

		public Broker() {
			Parser = new DotLangRunner();
			Commands = new CmdCommands();
			DotMementos = new Hashtable();
			GlobalVariables = new VariablesTable();

			// Each registration pairs an action name with a handler, so a command named SYN
			// reaches OnSync.
			Parser.Actions.Add(new DotLangAction("GET", new CmdDotLangAction(OnGet)));
			Parser.Actions.Add(new DotLangAction("SET", new CmdDotLangAction(OnSet)));
			Parser.Actions.Add(new DotLangAction("SYN", new CmdDotLangAction(OnSync)));
			Parser.Actions.Add(new DotLangAction("CLL", new CmdDotLangAction(OnCall)));
			Parser.Actions.Add(new DotLangAction("UPD", new CmdDotLangAction(OnUpdate)));
			Parser.Actions.Add(new DotLangAction("CON", new CmdDotLangAction(OnConnect)));
		}

		public string SendCommand(string command) {
			return Parser.Exec(command);
		}

		/// <summary>
		/// Runs and removes entries from the front until the list is empty; a null entry is removed
		/// without being run.
		/// </summary>
		public void ExecCommands() {
			while (commands.Count > 0) {

				if (commands[0] != null) {
					string ret = Parser.Exec(commands[0].Message);
				}
				commands.RemoveAt(0);
			}
		}

		public string GetLog(int numMaxMessages) {
			return Logger.GetMessages(numMaxMessages);
		}

		/*******************************  actions  *******************************/
		public string OnSync(DotLangCmd cmd) {
			string dotName = cmd.Parameters["dot"].ToString();
			int n = 0;
			// A fresh memento replaces the stored one below; it keeps the commands queued for the dot.
			DotMemento m = new DotMemento();
			if (DotMementos.ContainsKey(dotName)) {
				m.Commands = ((DotMemento)DotMementos[dotName]).Commands;
			}

			// Only "var_" parameters become variables, with the prefix cut off: from dot "lamp",
			// var_a=1 sets m.Variables["a"]="1" and GlobalVariables["lamp/a"]="1". A variable
			// missing from this message drops out of the memento but keeps its old GlobalVariables
			// entry.
			foreach (string p in cmd.Parameters.Keys) {
				if (p.StartsWith("var_")) {
					string var = p.Substring(4);
					string varNameFull = dotName + "/" + var;
					string varValue = cmd.Parameters[p].ToString();
					m.Variables[var] = varValue;
					GlobalVariables[varNameFull] = varValue;
					n++;
				}
			}

			m.LastCommand = cmd.RawText;
			// Stores the memento even for a dot never seen before, so SYN also registers a dot.
			DotMementos[dotName] = m; //update current DoDot state
			return "{\"RET\":\"ok\"}";
		}

		/// <summary>
		/// Queues the raw SET text so the dot receives it on its next UPD, and updates the broker's
		/// copies at once so GET sees the value before the dot syncs. If reading var or value
		/// throws, the command stays queued and the copies stay as they were. An unknown dot gets
		/// "ok" with nothing done.
		/// </summary>
		public virtual string OnSet(DotLangCmd cmd) {
			string dotName = cmd.Parameters["dot"].ToString();

			if (DotMementos.ContainsKey(dotName)) {
				DotMemento m = (DotMemento)DotMementos[dotName];
				m.Commands.Add(new CmdCommand(cmd.RawText));

				//update inner variables
				try {
					string varName = cmd.StringParameter("var");
					string value = cmd.StringParameter("value");
					m.Variables[varName] = value;
					GlobalVariables[dotName + "/" + varName] = value;
				} catch { }
			}

			return "{\"RET\":\"ok\"}";
		}

		/// <summary>
		/// Returns the bare value rather than JSON, and "#" when the dot, variable or global key is
		/// not found.
		/// </summary>
		public virtual string OnGet(DotLangCmd cmd) {
			//GET dot=dotName var=varName
			if ((cmd.Parameters.ContainsKey("dot")) && (cmd.Parameters.ContainsKey("var"))) {
				string dotName = cmd.Parameters["dot"].ToString();
				string varName = cmd.Parameters["var"].ToString();

				if (DotMementos.ContainsKey(dotName)) {
					DotMemento m = (DotMemento)DotMementos[dotName];

					if ((m != null) && (m.Variables.ContainsKey(varName))) {
						return m.Variables[varName].ToString();
					}
				}
			} else {
				// GET res=xxxxxx
				if (cmd.Parameters.ContainsKey("res")) {
					string resVar = cmd.Parameters["res"].ToString();

					// Here the key is the full "dotName/varName" name, as stored by OnSync and
					// OnSet.
					if (GlobalVariables.Contains(resVar)) {
						return GlobalVariables[resVar];
					}
				}
			}

			return "#";
		}

		/// <summary>
		/// Registers the dot only once; a repeat CON keeps the existing memento with its queue and
		/// variables.
		/// </summary>
		public string OnConnect(DotLangCmd cmd) {
			string dotName = cmd.Parameters ["dot"].ToString ();

			if (!DotMementos.ContainsKey (dotName)) {
				DotMementos [dotName] = new DotMemento (); //register new Dot
				Logger.Log (String.Format ("Registered Dot: {0}", dotName));
			}

			return "{\"RET\":\"ok\"}"; //always OK
		}

		/// <summary>
		/// Queues the raw CLL text for the dot, where the Dot's own parser sends it to its OnCall.
		/// </summary>
		public virtual string OnCall(DotLangCmd cmd) {
			string dotName = cmd.Parameters ["dot"].ToString ();

			if (DotMementos.ContainsKey (dotName)) {
				DotMemento m = (DotMemento)DotMementos [dotName];
				m.Commands.Add (new CmdCommand (cmd.RawText));
			}

			return "{\"RET\":\"ok\"}";
		}

		/// <summary>
		/// Polling entry for a dot: replies with its next queued command, or an empty string when
		/// none is waiting.
		/// </summary>
		public virtual string OnUpdate(DotLangCmd cmd) {
			string dotName = cmd.Parameters["dot"].ToString();
			return GetCommand(dotName);
		}

		/*******************************  commands to send to Dots  *******************************/

		public string GetCommand(string dotName) {
			string cmd = string.Empty;

			// The table is locked first and the dot's queue second, so removing the head cannot
			// interleave with another GetCommand call.
			lock (DotMementos) { //sync queue
				if (DotMementos.ContainsKey(dotName)) {
					DotMemento m = (DotMemento)DotMementos[dotName];

					lock (m.Commands) { //sync queue
						if (m.Commands.Count > 0) {
							cmd = m.Commands[0].Message; //get top                
							m.Commands.RemoveAt(0); //unqueue
						}
					}
				}
			}

			return cmd;
		}

		/// <summary>
		/// Pops commands until GetCommand returns empty and appends each to destDot.InQueue under
		/// the same lock that Dot.ExecInQueue takes.
		/// </summary>
		public void GetCommands(String dotName, Dot destDot) {
			string cmd = string.Empty;

			do {
				cmd = GetCommand(dotName);

				if (!(string.IsNullOrEmpty(cmd))) {
					lock (destDot.InQueue) { //sync queue
						destDot.InQueue.Add(cmd);
					}
				}
			} while (!(string.IsNullOrEmpty(cmd)));
		}
	}
		
}
