using System;
using System.Text;

namespace BeldaLix {
	/// <summary>
	/// The process-wide log that the broker reads back.
	/// </summary>
	public static class Logger {
		private static LogMessages messages = new LogMessages();

		public static void Log(string message) {
			lock (messages) {
				messages.add(DateTime.Now, message);
			}
		}

		/// <summary>
		/// The newest entries, at most numMaxMessages, oldest first and a line each.
		/// </summary>
		public static string GetMessages(int numMaxMessages) {
			StringBuilder sb = new StringBuilder();

			lock (messages) {
				for (int i = Math.Max(0, messages.Count - numMaxMessages); i < messages.Count; i++) {
					sb.AppendFormat("{0} {1}\n", messages[i].TimeStamp, messages[i].Message);
				}
			}

			return sb.ToString();
		}
	}
}
