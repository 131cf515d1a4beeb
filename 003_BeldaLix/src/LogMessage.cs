using System;

namespace BeldaLix {
	/// <summary>
	/// One log entry: when it was written and its text.
	/// </summary>
	public class LogMessage {
		private DateTime timeStamp;
		private string message;

		public DateTime TimeStamp {
			get { return timeStamp; }
			set { timeStamp = value; }
		}

		public string Message {
			get { return message; }
			set { message = value; }
		}

		public LogMessage(DateTime timeStamp, string message) {
			TimeStamp = timeStamp;
			Message = message;
		}
	}
}
