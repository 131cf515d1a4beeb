namespace BeldaLix {
	/// <summary>
	/// Ready-made command texts.
	/// </summary>
	public static class DotLangCmdHelper {
		/// <summary>
		/// Tells target to show the page named page.
		/// </summary>
		public static string PageCmd(string target, string page) {
			return DotLangCmdFluent.Cmd("page").Param("dot", target).Param("name", page).Get();
		}

		/// <summary>
		/// A command with no parameters.
		/// </summary>
		public static string SingleCmd(string command) {
			return DotLangCmdFluent.Cmd(command).Get();
		}
	}
}
