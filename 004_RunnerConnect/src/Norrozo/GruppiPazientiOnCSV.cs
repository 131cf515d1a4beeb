/*
 * Loads and saves patient groups as text, with one group per line separated by "\n" and fields
 * separated by ";". Loading a missing file returns an empty collection. Lines with fewer than
 * three fields are skipped, and fields after the third are ignored. Saving writes ID, name and
 * patient list, each followed by ";", so every line ends with a separator.
 */
using System;
using System.Linq;
using System.Text;

namespace Norrozo
{
    public class GruppiPazientiOnCSV
    {
        private const string fldSeparator = ";";
        private const string lnSeparator = "\n";

        /// <summary>
        /// Costruttore
        /// </summary>
        public GruppiPazientiOnCSV()
        { }

        public GruppiPazienti LoadFromFile(string filePath)
        {
            GruppiPazienti elencoGruppiLetti = new GruppiPazienti();

            if (System.IO.File.Exists(filePath))
            {
                string datiFile = FilesManagement.ContentOfFile(filePath);
                string[] righe = FilesManagement.SplitList(datiFile, lnSeparator);
                if (righe != null && righe.Length > 0)
                {
                    for (int rigaAttuale = 0; rigaAttuale < righe.Length; rigaAttuale++)
                    {
                        string[] campi = FilesManagement.SplitList(righe[rigaAttuale], fldSeparator);
                        // With the trailing separator a saved line can split into more than three
                        // fields, and the check still accepts it.
                        if (campi != null && campi.Length >= 3)
                        {
                            GruppoPazienti gp = new GruppoPazienti();
                            gp.ID = campi[0];
                            gp.NomeGruppo = campi[1];
                            gp.ListaPazienti = campi[2];

                            elencoGruppiLetti.Add(gp);
                        }
                    }
                }
            }

            return elencoGruppiLetti;
        }

        public void SaveToFile(GruppiPazienti list, string filePath)
        {
            StringBuilder datiDaScrivere = new StringBuilder();
            foreach (GruppoPazienti gp in list)
            {
                AppendSafeField(datiDaScrivere, gp.ID);
                AppendSafeField(datiDaScrivere, gp.NomeGruppo);
                AppendSafeField(datiDaScrivere, gp.ListaPazienti);                
                datiDaScrivere.Append(lnSeparator);
            }
            FilesManagement.WriteContentAsFile(filePath, datiDaScrivere.ToString());

        }
        
        /// <summary>
        /// Replaces ";" with "." and "\n" with a space so a value cannot break a record. Example:
        /// "a;b\nc" is written as "a.b c;". A null field throws when Replace is called.
        /// </summary>
        private void AppendSafeField(StringBuilder sb, string inputField)
        {
            sb.Append(inputField.Replace(fldSeparator, ".").Replace(lnSeparator, " "));
            sb.Append(fldSeparator);
        }
    }
}
