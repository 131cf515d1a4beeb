using System.Collections;
using System.Text;

namespace BeldaLix {
	/// <summary>
	/// Typed list of actions, and the parser of command texts:
	/// {"NAME":{"key":"value",...},...}. Every value is kept as the exact string sent.
	/// </summary>
	public class DotLangActions : CollectionBase {
		public DotLangActions() {
		}

		public void Add(DotLangAction action) {
			lock (this) {
				List.Add(action);
			}
		}

		public DotLangAction this[int index] {
			get { lock (this) { return ((DotLangAction)List[index]); } }
			set { lock (this) { List[index] = value; } }
		}

		/// <summary>
		/// The first action whose name equals the command exactly, or null.
		/// </summary>
		public DotLangAction Find(string command) {
			lock (this) {
				foreach (DotLangAction action in List) {
					if (action.Name == command) {
						return action;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The commands of the text; an empty list when the text is empty or broken.
		/// </summary>
		public DotLangCmds Parse(string text) {
			DotLangCmds cmds = new DotLangCmds();
			int pos = 0;

			if (string.IsNullOrEmpty(text) || !Expect(text, ref pos, '{')) {
				return cmds;
			}

			while (!Expect(text, ref pos, '}')) {
				DotLangCmd cmd = new DotLangCmd();
				cmd.RawText = text;
				cmd.Command = ReadValue(text, ref pos);

				if (cmd.Command == null || !Expect(text, ref pos, ':')) {
					return new DotLangCmds();
				}

				if (Expect(text, ref pos, '{')) {
					while (!Expect(text, ref pos, '}')) {
						string name = ReadValue(text, ref pos);
						string value = null;

						if (name == null || !Expect(text, ref pos, ':') || (value = ReadValue(text, ref pos)) == null) {
							return new DotLangCmds();
						}

						cmd.Parameters[name] = value;
						Expect(text, ref pos, ',');
					}
				} else if (ReadValue(text, ref pos) == null) {
					return new DotLangCmds();
				}

				cmds.Add(cmd);
				Expect(text, ref pos, ',');
			}

			return cmds;
		}

		/// <summary>
		/// Skips white space and takes c when it comes next.
		/// </summary>
		private static bool Expect(string text, ref int pos, char c) {
			while (pos < text.Length && char.IsWhiteSpace(text[pos])) {
				pos++;
			}

			if (pos < text.Length && text[pos] == c) {
				pos++;
				return true;
			}

			return false;
		}

		/// <summary>
		/// A quoted string (raw line feeds allowed, unknown escapes kept as written) or a bare
		/// word up to the next separator; null when there is none.
		/// </summary>
		private static string ReadValue(string text, ref int pos) {
			StringBuilder sb = new StringBuilder();

			if (!Expect(text, ref pos, '"')) {
				while (pos < text.Length && ",:{}\"".IndexOf(text[pos]) < 0) {
					sb.Append(text[pos++]);
				}

				string word = sb.ToString().Trim();
				return word.Length > 0 ? word : null;
			}

			while (pos < text.Length && text[pos] != '"') {
				if (text[pos] == '\\' && pos + 1 < text.Length) {
					char c = text[++pos];
					int unicode;

					if (c == 'n') {
						sb.Append('\n');
					} else if (c == 'r') {
						sb.Append('\r');
					} else if (c == 't') {
						sb.Append('\t');
					} else if (c == 'u' && pos + 4 < text.Length && int.TryParse(text.Substring(pos + 1, 4), System.Globalization.NumberStyles.HexNumber, null, out unicode)) {
						sb.Append((char)unicode);
						pos += 4;
					} else if (c == '"' || c == '\\' || c == '/') {
						sb.Append(c);
					} else {
						sb.Append('\\').Append(c);
					}
				} else {
					sb.Append(text[pos]);
				}

				pos++;
			}

			if (pos >= text.Length) {
				return null;
			}

			pos++;
			return sb.ToString();
		}
	}
}
