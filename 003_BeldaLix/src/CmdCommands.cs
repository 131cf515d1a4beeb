using System.Collections;

namespace BeldaLix {
	/// <summary>
	/// Typed queue of command texts. Null texts are never stored; every member locks the list,
	/// so unlocked callers can add while a locked one reads.
	/// </summary>
	public class CmdCommands : CollectionBase {
		public CmdCommands() {
		}

		public void Add(string message) {
			if (message != null) {
				Add(new CmdCommand(message));
			}
		}

		public void Add(CmdCommand cmd) {
			if (cmd != null && cmd.Message != null) {
				lock (this) {
					List.Add(cmd);
				}
			}
		}

		public new int Count {
			get { lock (this) { return List.Count; } }
		}

		public new void RemoveAt(int index) {
			lock (this) {
				List.RemoveAt(index);
			}
		}

		public new void Clear() {
			lock (this) {
				List.Clear();
			}
		}

		public CmdCommand this[int index] {
			get { lock (this) { return ((CmdCommand)List[index]); } }
			set { lock (this) { List[index] = value; } }
		}
	}
}
