using System.Collections;

namespace BeldaLix {
	/// <summary>
	/// Typed list of DotData; Find compares names exactly and returns the first match, or null if
	/// there is none.
	/// </summary>
	public class DotDatas : CollectionBase {
		public DotDatas() {
		}

		public void Add(DotData tm) {
			List.Add(tm);
		}

		public DotData this[int index] {
			get { return ((DotData)List[index]); }
			set { List[index] = value; }
		}

		public DotData Find(string dotName) {
			for (int i = 0; i < List.Count; i++) {
				if (this[i].Name == dotName) {
					return this[i];
				}
			}

			return null;
		}
	}

}
