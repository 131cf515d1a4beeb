namespace BeldaLix {
	/// <summary>
	/// One queued command text.
	/// </summary>
	public class CmdCommand {
		private string message;

		public string Message {
			get { return message; }
			set { message = value; }
		}

		public CmdCommand(string message) {
			Message = message;
		}
	}
}
