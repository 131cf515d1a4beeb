/*
 * Typed list of Broker objects, reached by index.
 */
using System.Collections;

namespace BeldaLix {
	public class Brokers : CollectionBase {
		public Brokers() {
		}

		public void Add(Broker tm) {
			List.Add(tm);
		}

		public Broker this[int index] {
			get { return ((Broker)List[index]); }
			set { List[index] = value; }
		}
	}
}
