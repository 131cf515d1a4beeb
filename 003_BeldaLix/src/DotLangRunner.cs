using System;

namespace BeldaLix {
	/// <summary>
	/// Parses a command text and hands each command to the first action of the same name.
	/// Keeps no parse state, so several threads may call Exec at once.
	/// </summary>
	public class DotLangRunner {
		private DotLangActions actions;

		public DotLangActions Actions {
			get { return actions; }
			set { actions = value; }
		}

		public DotLangRunner() {
			Actions = new DotLangActions();
		}

		/// <summary>
		/// The reply of the last handled command; "" when no action matches, the text holds no
		/// command or a handler throws.
		/// </summary>
		public string Exec(string text) {
			string ret = string.Empty;
			DotLangCmds cmds = Actions.Parse(text);

			for (int i = 0; i < cmds.Count; i++) {
				DotLangAction action = Actions.Find(cmds[i].Command);

				if (action != null) {
					try {
						ret = action.Action(cmds[i]);
					} catch (Exception e) {
						Logger.Log(String.Format("{0}: {1}", cmds[i].Command, e.Message));
						ret = string.Empty;
					}
				}
			}

			return ret;
		}
	}
}
