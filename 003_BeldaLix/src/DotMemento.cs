/*
 * Broker-side record of one dot: the variables from its last sync, commands waiting for delivery
 * to it, and the raw text of its last SYN.
 */
using System.Collections;

namespace BeldaLix {
	public class DotMemento {
		private Hashtable variables;
		private CmdCommands commands;
		private string lastCommand;

		public Hashtable Variables {
			get { return variables; }
			set { variables = value; }
		}

		public CmdCommands Commands {
			get { return commands; }
			set { commands = value; }
		}

		public string LastCommand {
			get { return lastCommand; }
			set { lastCommand = value; }
		}

		public DotMemento() {
			Variables = new Hashtable();
			Commands = new CmdCommands();
		}
	}
}
