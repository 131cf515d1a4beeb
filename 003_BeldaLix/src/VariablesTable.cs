using System.Collections;
using System.Globalization;

namespace BeldaLix {
	/// <summary>
	/// Named string variables in insertion order. Every member locks the table, since dot threads
	/// and the UI use it at once.
	/// </summary>
	public class VariablesTable {
		private Hashtable values = new Hashtable();
		private ArrayList names = new ArrayList();

		public VariablesTable() {
		}

		/// <summary>
		/// A missing name reads as null; setting one adds it. Null is stored as "".
		/// </summary>
		public string this[string name] {
			get { lock (this) { return (string)values[name]; } }
			set {
				lock (this) {
					if (!values.ContainsKey(name)) {
						names.Add(name);
					}
					values[name] = value ?? "";
				}
			}
		}

		/// <summary>
		/// A copy of the names, in the order they were added.
		/// </summary>
		public string[] Names {
			get { lock (this) { return (string[])names.ToArray(typeof(string)); } }
		}

		public bool Contains(string name) {
			lock (this) {
				return values.ContainsKey(name);
			}
		}

		/// <summary>
		/// Adding an existing name sets its value.
		/// </summary>
		public void Add(string name) {
			this[name] = "";
		}

		public void Add(string name, string value) {
			this[name] = value;
		}

		public void Add(string name, int value) {
			this[name] = value.ToString(CultureInfo.InvariantCulture);
		}

		public string StringVariable(string name) {
			return this[name];
		}

		/// <summary>
		/// Throws when the name is missing; a value that is not a whole number reads as 0.
		/// </summary>
		public int IntVariable(string name) {
			if (!Contains(name)) {
				throw new System.Collections.Generic.KeyNotFoundException(name);
			}

			return IntVariable(name, 0);
		}

		public int IntVariable(string name, int defaultValue) {
			int value;
			return int.TryParse(this[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Reads either "," or "." as the decimal mark.
		/// </summary>
		public double DoubleVariable(string name, double defaultValue) {
			string text = this[name];
			double value;

			if (text != null && double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
				return value;
			}

			return defaultValue;
		}
	}
}
