namespace BeldaLix {
	/// <summary>
	/// Handler signature for parser actions: takes the parsed command and returns reply text.
	/// </summary>
	public delegate string CmdDotLangAction(DotLangCmd cmdParameters);
}
