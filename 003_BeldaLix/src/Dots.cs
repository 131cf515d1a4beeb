/*
 * Typed list of Dot with lookups by exact name, returning the first match; FindIndex returns -1
 * when there is no match.
 */
using System.Collections;

namespace BeldaLix {
	public class Dots : CollectionBase {
		public Dots() {
		}

		public void Add(Dot tm) {
			List.Add(tm);

			// Runs after the dot is listed, and exceptions are swallowed, so a dot whose OnInstall
			// fails stays in the list.
			try {
			    tm.OnInstall();
			} catch { }
		}

		public Dot this[int index] {
			get { return ((Dot)List[index]); }
			set { List[index] = value; }
		}

		public Dot Find(string dotName) {
			for (int i = 0; i < List.Count; i++) {
				if (this[i].Name == dotName) {
					return this[i];

				}
			}

			return null;
		}

		public int FindIndex(string dotName) {
			for (int i = 0; i < List.Count; i++) {
				if (this[i].Name == dotName) {
					return i;
				}
			}

			return -1;
		}

	}
}
