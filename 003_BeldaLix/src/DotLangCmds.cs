using System.Collections;

namespace BeldaLix {
	/// <summary>
	/// Typed list of parsed commands, in the order of the text.
	/// </summary>
	public class DotLangCmds : CollectionBase {
		public DotLangCmds() {
		}

		public void Add(DotLangCmd cmd) {
			List.Add(cmd);
		}

		public DotLangCmd this[int index] {
			get { return ((DotLangCmd)List[index]); }
			set { List[index] = value; }
		}
	}
}
