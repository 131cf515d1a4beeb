/*
 * Builds one command text by appending each quoted name:value pair to a buffer and wrapping it in
 * braces only at Get, in the shape DotLangActions.Parse reads back. Calls chain on the same
 * instance, and Get can be called again after more Param calls.
 */
using System.Globalization;
using System.Text;

namespace BeldaLix {
	/// <summary>
	/// Builds a command text: DotLangCmdFluent.Cmd("CLL").Param("dot", n).Get() gives
	/// {"CLL":{"dot":"n"}}. Quotes and backslashes in values are escaped.
	/// </summary>
	public class DotLangCmdFluent {
		private string command;
		private StringBuilder parameters = new StringBuilder();

		private DotLangCmdFluent(string command) {
			this.command = command;
		}

		public static DotLangCmdFluent Cmd(string command) {
			return new DotLangCmdFluent(command);
		}

		public DotLangCmdFluent Param(string name, string value) {
			if (parameters.Length > 0) {
				parameters.Append(",");
			}

			// From the second pair on, a comma goes first, so Param("a","1").Param("b","2") writes
			// "a":"1","b":"2". A repeated name is written twice, and Parse keeps the last value.
			parameters.AppendFormat("{0}:{1}", Quote(name), Quote(value));
			return this;
		}

		/// <summary>
		/// The invariant culture writes 1.5 with a dot, which IntParameter and DoubleParameter try
		/// first when reading.
		/// </summary>
		public DotLangCmdFluent Param(string name, int value) {
			return Param(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public DotLangCmdFluent Param(string name, float value) {
			return Param(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public DotLangCmdFluent Param(string name, double value) {
			return Param(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public string Get() {
			return "{" + Quote(command) + ":{" + parameters + "}}";
		}

		/// <summary>
		/// Null becomes "". Backslashes are doubled before quotes are escaped, so the backslash
		/// added for a quote is not doubled again: a"b becomes "a\"b".
		/// </summary>
		private static string Quote(string value) {
			return "\"" + (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}
	}
}
