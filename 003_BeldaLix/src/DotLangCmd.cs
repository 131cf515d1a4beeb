using System.Collections;
using System.Globalization;

namespace BeldaLix {
	/// <summary>
	/// One parsed command: its name, its string parameters and the text it came from.
	/// </summary>
	public class DotLangCmd {
		private string command;
		private Hashtable parameters;
		private string rawText;

		public string Command {
			get { return command; }
			set { command = value; }
		}

		public Hashtable Parameters {
			get { return parameters; }
			set { parameters = value; }
		}

		public string RawText {
			get { return rawText; }
			set { rawText = value; }
		}

		public DotLangCmd() {
			Parameters = new Hashtable();
		}

		public bool ContainsParameter(string name) {
			return Parameters.ContainsKey(name);
		}

		/// <summary>
		/// Null when the parameter is missing.
		/// </summary>
		public string StringParameter(string name) {
			return (string)Parameters[name];
		}

		/// <summary>
		/// 0 when the parameter is missing or not a whole number; a sign is allowed.
		/// </summary>
		public int IntParameter(string name) {
			int value;
			int.TryParse(StringParameter(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}

		/// <summary>
		/// Read with the invariant culture first, then with the current one; 0 when neither fits.
		/// </summary>
		public double DoubleParameter(string name) {
			double value;
			string text = StringParameter(name);

			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
				double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
			}

			return value;
		}
	}
}
