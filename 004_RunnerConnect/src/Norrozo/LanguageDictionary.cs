/*
 * Loads key-value text pairs from a file and returns the value for a key, falling back to the key
 * itself when none is stored.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Norrozo
{
	public class LanguageDictionary
	{
		private Hashtable MyDictionary;

		public LanguageDictionary()
		{
			MyDictionary = new Hashtable();
		}

		public LanguageDictionary(string fileName) : this()
		{
			string[] lines = FilesManagement.LinesOfFile(fileName);
			if(lines != null){
				foreach (string line in lines){
					string[] splitted = FilesManagement.SplitList(line, ";\r");
					// Lines with fewer than two fields are skipped. A repeated key keeps its last
					// value, and <br/> in a value becomes a line break.
					if (splitted != null && splitted.Length > 1){
						splitted[1] = splitted[1].Replace("<br/>", "\n");
						MyDictionary[splitted[0]] = splitted[1];
					}
				}
			}
		}

		public string Text(string key)
		{
			if (MyDictionary.ContainsKey(key))
				return (string)MyDictionary[key];

			return key;
		}

	}
}
