namespace BeldaLix {
	/// <summary>
	/// A command name and the handler that answers it.
	/// </summary>
	public class DotLangAction {
		private string name;
		private CmdDotLangAction action;

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public CmdDotLangAction Action {
			get { return action; }
			set { action = value; }
		}

		public DotLangAction(string name, CmdDotLangAction action) {
			Name = name;
			Action = action;
		}
	}
}
