/*
 * Holds one dot's name, description, inbound and outbound command queues and variable table. The
 * constructor creates both queues and the table, so Dot's pass-through properties find them set
 * unless a setter replaces them.
 */
namespace BeldaLix {
	public class DotData {
		private CmdCommands inQueue;
		private CmdCommands outQueue;
		private VariablesTable variables;
		private string name;
		private string description;

		public CmdCommands InQueue {
			get { return inQueue; }
			set { inQueue = value; }
		}

		public CmdCommands OutQueue {
			get { return outQueue; }
			set { outQueue = value; }
		}

		public VariablesTable Variables {
			get { return variables; }
			set { variables = value; }
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public string Description {
			get { return description; }
			set { description = value; }
		}


		public DotData(string dotName) {
			Name = dotName;

			InQueue = new CmdCommands();
			OutQueue = new CmdCommands();
			Variables = new VariablesTable();
		}

	}
}
