/*
 * Loads and saves a PatientNotes collection as semicolon-separated text, one note per line, with
 * the fields id, date-time, practice, practice time and note text. Reading and writing go through
 * FilesManagement helpers. SaveToFile rewrites separators found inside fields so that each line
 * splits back into the same field order that LoadFromFile reads.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Norrozo
{
	/// <summary>
	/// Lettura e scrittura delle note di paziente su file CSV.
	/// </summary>
	public class PatientNotesOnCSV
	{
		#region // Constant declarations

		private const string fldSeparator = ";";
		private const string lnSeparator = "\n";

		#endregion
		
		#region // Constructors

		public PatientNotesOnCSV ()
		{ }

		#endregion

		public PatientNotes LoadFromFile (string filePath)
		{
			PatientNotes list =  new PatientNotes ();

			if (File.Exists (filePath))
			{
				string [] arrLines = FilesManagement.GetRigheFile (filePath);

				if (arrLines != null && arrLines.Length > 0)
				{
					for (int i = 0; i < arrLines.Length; i++)
					{
						string[] flds =  FilesManagement.SplitList (arrLines[i], fldSeparator);

						// Lines with fewer than four fields are skipped without error, and a line
						// without a fifth field gets empty note text.
						if (flds != null && flds.Length >= 4)
						{
							PatientNote tm = new PatientNote ();

							tm.IdPaziente = flds[0];

							try
							{
								// A date that fails to parse is ignored and the note is still
								// added, keeping whatever DataOraNota the new object already had.
								tm.DataOraNota = Convert.ToDateTime (flds[1]);
							}
							catch {}

							tm.Practice = flds[2];
							tm.PracticeTime = flds[3];
							tm.TestoNota = flds.Length > 4 ? flds[4] : string.Empty;

							list.Add (tm);
						}
					}
				}
			}

			return list;
		}

		public void SaveToFile (PatientNotes list, string filePath)
		{
			StringBuilder sb = new StringBuilder ();

			foreach (PatientNote pn in list)
			{
				AppendSafeField (sb, pn.IdPaziente);
				AppendSafeField (sb, pn.DataOraNota.ToString ());
				AppendSafeField (sb, pn.Practice);
				AppendSafeField (sb, pn.PracticeTime);
				AppendSafeField (sb, pn.TestoNota);

				sb.Append (lnSeparator);
			}

			FilesManagement.WriteListAsFile (filePath, sb.ToString ());
		}

		/// <summary>
		/// Scrive il campo (stringa) nello string builder, tramite il quale si costruisce 
		/// riga per riga il file CSV
		/// </summary>
		/// <param name="sb">String Builder</param>
		/// <param name="inputField">Campo da inserire</param>
		private void AppendSafeField (StringBuilder sb, string inputField)
		{
			// Every field, the last included, ends with a semicolon; an embedded semicolon becomes
			// a dot and a newline becomes a space, so no field can split a field or a line.
			sb.Append (inputField.Replace (fldSeparator, ".").Replace (lnSeparator, " "));

			sb.Append (fldSeparator);
		}
	}
}
