/*
 * Reads and writes SetupMacchine lists as text with one machine per line and fields separated by
 * semicolons, in the order Port;Type;Model;Baudrate;. LoadFromFile and SaveToFile use the same
 * order, and FilesManagement does the file access.
 */
using System;
using System.Text;

namespace Norrozo
{
    public class SetupMacchineOnCSV
    {
        private const string fldSeparator = ";";
        private const string lnSeparator = "\n";

        public SetupMacchineOnCSV()
        {
        }

        public SetupMacchine LoadFromFile(string filePath)
        {
            SetupMacchine list = new SetupMacchine();
            string fileContent = FilesManagement.ContentOfFile(filePath);
            if (!string.IsNullOrEmpty(fileContent))
            {
                string[] listOfMachines = FilesManagement.SplitList(fileContent, lnSeparator);
                if (listOfMachines != null && listOfMachines.Length > 0)
                {
                    for (int i = 0; i < listOfMachines.Length; i++)
                    {
                        string[] lineFields = FilesManagement.SplitList(listOfMachines[i], fldSeparator);
                        // At least four fields are required; the empty line after the final
                        // newline has one field and is skipped. The saved form's trailing
                        // separator gives five fields, and the fifth is ignored.
                        if (lineFields != null && lineFields.Length > 3)
                        {
                            SetupMacchina m = new SetupMacchina();
                            m.Port = lineFields[0];
                            m.Type = lineFields[1];
                            m.Model = lineFields[2];
                            try
                            {
                                // A non-numeric baud rate is ignored and leaves Baudrate at 0, but
                                // the machine is still added.
                                m.Baudrate = Convert.ToInt32(lineFields[3]);
                            }
                            catch
                            {
                            }
                            list.Add(m);
                        }
                    }
                }
            }
            return list;
        }

        public void SaveToFile(SetupMacchine list, string filePath)
        {
            StringBuilder buf = new StringBuilder();
            foreach (SetupMacchina m in list)
            {
                AppendSafeField(buf, m.Port);
                AppendSafeField(buf, m.Type);
                AppendSafeField(buf, m.Model);
                AppendSafeField(buf, m.Baudrate.ToString());
                buf.Append(lnSeparator);
            }
            FilesManagement.WriteContentAsFile(filePath, buf.ToString());
        }

        private void AppendSafeField(StringBuilder sb, string inputField)
        {
            // Elimino i delimitatori separatori
            sb.Append(inputField.Replace(fldSeparator, ".").Replace(lnSeparator," "));
            sb.Append(fldSeparator);
        }
    }
}
