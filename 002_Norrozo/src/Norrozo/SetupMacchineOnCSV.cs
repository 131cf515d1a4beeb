/*
 * Reads and writes the machine setup list as text, one SetupMacchina per line, with fields split
 * by semicolons in the order Port, Type, Model, Baudrate. Saving replaces separators inside
 * values, so each record reloads as the same four fields.
 */
namespace Norrozo
{
    using System;
    using System.Linq;
    using System.Text;
    
    public class SetupMacchineOnCSV
    {
        const string fldSeparator = ";";
        const string lnSeparator = "\n";

        public SetupMacchineOnCSV()
        {
            
        }

        //--------------------------------------------------------------------------------------------
        public SetupMacchine LoadFromFile(string filePath)
        {
            SetupMacchine lista = new SetupMacchine();
            string content = Norrozo.FilesManagement.ContentOfFile(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                string[] lines = Norrozo.FilesManagement.SplitList(content, lnSeparator);

                if ((null != lines) && (lines.Length > 0))
                {
                    for (int idx = 0; idx < lines.Length; idx++)
                    {
                        string[] fields = Norrozo.FilesManagement.SplitList(lines[idx], fldSeparator);

                        // Lines with fewer than four fields are skipped and fields past the fourth
                        // are ignored, which also absorbs the separator SaveToFile writes after
                        // the baud rate.
                        if ((null != fields) && (fields.Length > 3))
                        {
                            SetupMacchina m = new SetupMacchina();

                            m.Port = fields[0];
                            m.Type = fields[1];
                            m.Model = fields[2];


                            
                            try
                            {
                                // A baud rate that is not an integer, such as "fast", throws and
                                // is swallowed. Baudrate is left at 0 and the entry is still
                                // added.
                                m.Baudrate = Convert.ToInt32(fields[3]);
                            }
                            catch
                            {
                            }
                         
                            lista.Add(m);
                        }
                        
                    }
                }

            }

            return lista;

        }

        //--------------------------------------------------------------------------------------------
        public void SaveToFile(SetupMacchine list, string filePath)
        {
            StringBuilder sb = new StringBuilder();

            // For example, Port "COM3", Type "Bike", Model "M1" and Baudrate 9600 are written as
            // "COM3;Bike;M1;9600;" followed by a newline.
            foreach (SetupMacchina m in list)
            {
                AppendSafeField(sb, m.Port);
                AppendSafeField(sb, m.Type);
                AppendSafeField(sb, m.Model);
                AppendSafeField(sb, m.Baudrate.ToString());

                sb.Append(lnSeparator);
            }

            FilesManagement.WriteContentAsFile(filePath, sb.ToString());

        }

        //--------------------------------------------------------------------------------------------
        private void AppendSafeField(StringBuilder sb, string inputField)
        {
            // Replaces ';' with '.' and the newline with a space, so a value cannot open a new
            // field or line: "A;B" is written as "A.B". inputField must not be null, since Replace
            // is called on it.
            sb.Append(inputField.Replace(fldSeparator, ".").Replace(lnSeparator, " "));
            sb.Append(fldSeparator);
        }

    }
        
}
