/*
 * Models a patient record, a list of patients and their storage as a semicolon-separated text
 * file. Paziente holds personal, body and heart-rate data, plus static formulas that derive an
 * expected maximum heart rate from age and turn it into lower and upper training limits in beats
 * per minute or percent. Pazienti is an untyped CollectionBase list with lookup and removal by ID
 * and generation of the next numeric ID. PazientiOnCSV reads a file into a new Pazienti and writes
 * one back, one patient per line, with fields in a fixed order shared by both methods.
 */
using System;
using System.Collections;
using System.Text;
using System.Globalization;
using System.IO;

namespace Norrozo
{
	/// <summary>
	/// Apart from Eta and PesoAsKg, every property just stores and returns its field with no
	/// checks.
	/// </summary>
	public class Paziente	
	{
		string id;
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

		string cognome;
        public string Cognome
        {
            get { return cognome; }
            set { cognome = value; }
        }

		string nome;
        public string Nome
        {
            get { return nome; }
            set { nome = value; }
        }

		DateTime nascita;
        public DateTime Nascita
        {
            get { return nascita; }
            set { nascita = value; }
        }

		string sesso;
        public string Sesso
        {
            get { return sesso; }
            set { sesso = value; }
        }

        /// <summary>
        /// Recomputed on every read from Nascita and never stored; see CalcolaEta for how days
        /// become years.
        /// </summary>
        public int Eta
        {
            get
            {
                return CalcolaEta(Nascita);
            }
        }

		/// <summary>
		/// The unit is given by PesoUnit; only "lbs" is converted by PesoAsKg.
		/// </summary>
		float peso;
        public float Peso
        {
            get { return peso; }
            set { peso = value; }
        }

		float altezza;
        public float Altezza
        {
            get { return altezza; }
            set { altezza = value; }
        }

        string pesoUnit;
        public string PesoUnit
        {
            get { return pesoUnit; }
            set { pesoUnit = value; }
        }

        string altezzaUnit;
        public string AltezzaUnit
        {
            get { return altezzaUnit; }
            set { altezzaUnit = value; }
        }

		/// <summary>
		/// Heart-rate limit in beats per minute; CardioMinPerc and CardioMaxPerc hold limits as
		/// percent of the expected maximum, and CalcolaCardioMinPerc and CalcolaCardioMaxPerc
		/// convert one form into the other. Neither percentage is among the fields written by
		/// PazientiOnCSV.SaveToFile.
		/// </summary>
		int cardioMin;
        public int CardioMin
        {
            get 
            { 
                return cardioMin; 
            }
            set
            {
                cardioMin = value;
            }
        }

		int cardioMax;
        public int CardioMax
        {
            get 
            { 
                return cardioMax; 
            }
            set
            {
                cardioMax = value;
            }
        }

        /// <summary>
        /// Defaults to false; CalcolaCardioMinReale and CalcolaCardioMaxReale take a value like
        /// FCMaxReal in place of the age formula.
        /// </summary>
        bool useFCReal = false;
        public bool UseFCReal
        {
            get { return useFCReal; }
            set { useFCReal = value; }
        }

        int fcMaxReal;
        public int FCMaxReal
        {
            get { return fcMaxReal; }
            set { fcMaxReal = value; }
        }

		int cardioMinPerc;
        public int CardioMinPerc
        {
            get 
            { 
                return cardioMinPerc; 
            }
            set
            {
                cardioMinPerc = value;
            }
        }

		int cardioMaxPerc;
        public int CardioMaxPerc
        {
            get 
            { 
                return cardioMaxPerc; 
            }
            set
            {
                cardioMaxPerc = value;
            }
        }

		string indirizzo;
        public string Indirizzo
        {
            get { return indirizzo; }
            set { indirizzo = value; }
        }

		string cap;
        public string CAP
        {
            get { return cap; }
            set { cap = value; }
        }

		string citta;
        public string Citta
        {
            get { return citta; }
            set { citta = value; }
        }

		string telefono;
        public string Telefono
        {
            get { return telefono; }
            set { telefono = value; }
        }

		string cellulare;
        public string Cellulare
        {
            get { return cellulare; }
            set { cellulare = value; }
        }

		string email;
        public string EMail
        {
            get { return email; }
            set { email = value; }
        }

		string note;
        public string Note
        {
            get { return note; }
            set { note = value; }
        }

        string defaultMachine;
        public string DefaultMachine
        {
            get { return defaultMachine; }
            set { defaultMachine = value; }
        }

        string defaultTest;
        public string DefaultTest
        {
            get { return defaultTest; }
            set { defaultTest = value; }
        }

		bool useDefaultTest;
        public bool UseDefaultTest
        {
            get { return useDefaultTest; }
            set { useDefaultTest = value; }
        }

        string nomeMacchinaAssegnata;
        public string NomeMacchinaAssegnata
        {
            get { return nomeMacchinaAssegnata; }
            set { nomeMacchinaAssegnata = value; }
        }
        /// <summary>
        /// True after the constructor, but false when the loader finds no field 24.
        /// </summary>
        bool statoPaziente;
        public bool StatoPaziente
        {
            get { return statoPaziente; }
            set { statoPaziente = value; }
        }

        /// <summary>
        /// Starts with today as birth date, so Eta is 0, with sex "M" and an active state; units,
        /// names and contact fields stay null until set.
        /// </summary>
        public Paziente()
		{
			Nascita = DateTime.Today;
			Sesso = "M";
            StatoPaziente = true;
		}

		/// <summary>
		/// Whole days divided by 365 and truncated: 3650 days gives 10 and 3649 gives 9. A future
		/// birth date gives a negative day count, truncated toward zero.
		/// </summary>
		public static int CalcolaEta(DateTime nascita)
		{
			return (int) ((DateTime.Today - nascita).TotalDays / 365);
		}

		/// <summary>
		/// Expected maximum heart rate as 208 minus 0.7 per year of age; at 30 this is 208 - 21 =
		/// 187. Every age-based formula below builds on it.
		/// </summary>
		public static double FCMaxAttesa(int eta)
		{
			return 208 - 0.7f * (double)eta;
		}

		public static int CalcolaCardioMax(int eta)
		{
			// 80 percent of the expected maximum, truncated: at 30, 187 * 0.8 = 149.6 gives 149.
			return (int) (FCMaxAttesa(eta) * (0.8f));
		}

		public static int CalcolaCardioMax(int eta, int cardioMaxPerc)
		{
			// A percentage of 0 falls back to 80, matching the one-argument overload; with 90 at
			// age 30, 187 * 0.9 = 168.3 gives 168.
			return (int) (FCMaxAttesa(eta) * ((cardioMaxPerc!=0)? cardioMaxPerc/100f : 0.8f));
		}

        public static int CalcolaCardioMaxReale(int eta, int FCMaxReal)
        {
            // Scales the given maximum rather than the age formula; 190 gives 152.
            return (int)(FCMaxReal * (0.8f));
        }

        public static int CalcolaFCMaxTeorico(int eta)
        {
            // Same formula as FCMaxAttesa, truncated to int: age 30 gives 187.
            return (int)(208 - 0.7f * (double)eta);
        }

        public static string CalcolaLavoroIstantaneo(int FCReal, int eta)
        {
            // A heart rate as percent of the expected maximum, formatted with one decimal in the
            // current culture: 150 at age 30 gives 150 * 100 / 187, about 80.2.
            return (FCReal * (100f) / FCMaxAttesa(eta)).ToString("0.0");
        }

        public static int CalcolaCardioMin(int eta)
		{
			// 65 percent of the expected maximum, truncated: at 30, 187 * 0.65 = 121.55 gives 121.
			return (int) (FCMaxAttesa(eta) * (0.65f));
		}

		public static int CalcolaCardioMin(int eta, int cardioMinPerc)
		{
			// A percentage of 0 falls back to 65, matching the one-argument overload.
			return (int) (FCMaxAttesa(eta) * ((cardioMinPerc!=0)? cardioMinPerc/100f : 0.65f));
		}

        /// <summary>
        /// Scales the given maximum by 0.65 and truncates; 190 gives 123.
        /// </summary>
        public static int CalcolaCardioMinReale(int eta, int FCMaxReal)
        {
            return (int)(FCMaxReal * (0.65f));
        }

		public static int CalcolaCardioMinPerc(int eta, int cardioMin)
		{
            // Inverse of CalcolaCardioMin as a truncated whole percent: 121 at age 30 gives 121 /
            // 187 * 100 = 64.7, so 64, and CalcolaCardioMin(30, 64) then returns 119, not 121.
            return (int)((cardioMin / (float)FCMaxAttesa(eta)) * 100f);
		}

		public static int CalcolaCardioMaxPerc(int eta, int cardioMax)
		{
            // Same conversion for the upper limit: 149 at age 30 gives 79.
            return (int)((cardioMax / (float)FCMaxAttesa(eta)) * 100f);
		}

        /// <summary>
        /// Picks "kg" when the current culture's region is metric and "lbs" otherwise; if no
        /// RegionInfo can be built from the culture's LCID, the exception is swallowed and "kg" is
        /// kept.
        /// </summary>
        public string DefaultPesoUnit()
        {
            string defUnit = "kg";
            try
            {
                if (new RegionInfo(CultureInfo.CurrentCulture.LCID).IsMetric)
                {
                    defUnit = "kg";
                }
                else
                {
                    defUnit = "lbs";
                }
            }
            catch{}

            return defUnit;
        }

        /// <summary>
        /// Same rule for height: "cm" or "ft", with "cm" kept when the region lookup throws.
        /// </summary>
        public string DefaultAltezzaUnit()
        {
            string defUnit = "cm";
            try
            {
                if (new RegionInfo(CultureInfo.CurrentCulture.LCID).IsMetric)
                {
                    defUnit = "cm";
                }
                else
                {
                    defUnit = "ft";
                }
            }
            catch { }

            return defUnit;
        }

        /// <summary>
        /// Converts only when PesoUnit is exactly "lbs", case-sensitive; any other unit, null
        /// included, returns Peso unchanged. 100 lbs gives about 45.36.
        /// </summary>
        public float PesoAsKg
        {
            get
            {
                if (PesoUnit == "lbs")
                    return Peso * 0.45359236f;
                else return Peso;
            }
        }
    }

    /// <summary>
    /// Keeps insertion order, and callers address patients by position through the indexer.
    /// </summary>
    public class Pazienti : CollectionBase  
	{
		public Pazienti()
		{
		}
        
		public void Add(Paziente tm)
		{
			List.Add(tm);
		}

        public Paziente this[int index]
        {
            get
            {
                return (Paziente)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Linear scan that returns the first patient whose ID equals the string exactly (ordinal,
        /// case-sensitive), or null when none does.
        /// </summary>
        public Paziente GetPatientFromId(string ID)
        {
            foreach (Paziente p in this)
                if (p.ID == ID)
                    return p;

            return null;
        }

        /// <summary>
        /// Removes only the first match; returns false and leaves the list unchanged when no ID
        /// matches.
        /// </summary>
        public bool RemovePatientFromId(string ID)
        {
            int index = -1;

            for (int i = 0; i < Count; i++)
                if (this[i].ID == ID)
                {
                    index = i;
                    break;
                }

            if (index >= 0)
            {
                RemoveAt(index);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Takes the largest ID that parses as an integer, adds one and pads to four digits: IDs
        /// "0003", "0010" and "A7" give "0011", and an empty list gives "0001". IDs that fail to
        /// parse are skipped by the empty catch. Past 9999 the result grows beyond four digits.
        /// </summary>
        public string NextID
        {
            get 
            {
                int newId = 0;
                foreach (Paziente p in this)
                {
                    try
                    {
                        newId = Math.Max(newId, Convert.ToInt32(p.ID));
                    }
                    catch
                    {
                    }
                }

                return (++newId).ToString("0000");
            }
        }
	}

    /// <summary>
    /// A record is one line of fields, each followed by ";" and ended by "\n"; SaveToFile writes 25
    /// fields, indices 0 to 24, in the order LoadFromFile reads them.
    /// </summary>
    public class PazientiOnCSV
    {
        const string fldSeparator = ";";
        const string lnSeparator = "\n";

        public PazientiOnCSV()
        {
        }

        /// <summary>
        /// Returns an empty collection when the file does not exist. Lines with fewer than 19
        /// fields are skipped silently, blank lines included. Fields 0 to 18 are required; fields
        /// 19 to 24 may be absent, and reading one then throws an index exception that its catch
        /// turns into a default.
        /// </summary>
        public Pazienti LoadFromFile(string filePath)
        {
            Pazienti pazienti = new Pazienti();
            if (File.Exists(filePath))
            {
                string content = FilesManagement.ContentOfFile(filePath);
                string[] lines = FilesManagement.SplitList(content, "\n");
                if ((lines != null) && (lines.Length > 0))
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string[] fields = FilesManagement.SplitList(lines[i], ";");
                        if ((fields != null) && (fields.Length > 18))
                        {
                            Paziente p = new Paziente();
                            p.ID = fields[0];
                            p.Cognome = fields[1];
                            p.Nome = fields[2];
                            try
                            {
                                // Parsed with the current culture, as ToShortDateString writes it;
                                // on failure the constructor's default of today remains.
                                p.Nascita = Convert.ToDateTime(fields[3]);
                            }
                            catch
                            {

                            }
                            // Field 5 holds the age written by SaveToFile; it is skipped because
                            // Eta is derived from Nascita.
                            p.Sesso = fields[4];
                            try
                            {
                                // Unparsable numbers leave 0; parsing uses the current culture, as
                                // ToString does in SaveToFile.
                                p.Peso = (float)Convert.ToDouble(fields[6]);
                            }
                            catch { }
                            try
                            {
                                p.Altezza = (float)Convert.ToDouble(fields[7]);
                            }
                            catch { }
                            p.PesoUnit = fields[8];
                            p.AltezzaUnit = fields[9];
                            try
                            {
                                p.CardioMin = Convert.ToInt32(fields[10]);
                            }
                            catch { }
                            try
                            {
                                p.CardioMax = Convert.ToInt32(fields[11]);
                            }
                            catch { }
                            p.Indirizzo = fields[12];
                            p.CAP = fields[13];
                            p.Citta = fields[14];
                            p.Telefono = fields[15];
                            p.Cellulare = fields[16];
                            p.EMail = fields[17];
                            p.Note = fields[18];
                            try
                            {
                                // Both values share one try: if field 19 is missing, both keep
                                // their defaults of false and 0; if only field 20 fails, UseFCReal
                                // is already set. "true" in any letter case counts as true, and
                                // anything else as false.
                                p.UseFCReal = (fields[19].ToLower() == "true") ? true : false;
                                p.FCMaxReal = Convert.ToInt32(fields[20]);
                            }
                            catch { }
                            try
                            {
                                p.DefaultMachine = fields[21];
                            }
                            catch 
                            {
                                p.DefaultMachine = "";
                            }
                            try
                            {
                                p.DefaultTest = fields[22].Trim();
                                // UseDefaultTest is true only when field 22 names a test.
                                p.UseDefaultTest = (p.DefaultTest != "");
                            }
                            catch
                            {
                                p.DefaultTest = "";
                                p.UseDefaultTest = false;
                            }
                            try
                            {
                                p.NomeMacchinaAssegnata = fields[23].Trim();
                            }
                            catch
                            {
                                p.NomeMacchinaAssegnata = "";
                            }
                            try
                            {
                                // A missing field 24 gives false, unlike the constructor's true.
                                p.StatoPaziente = (fields[24].ToLower() == "true") ? true : false;
                            }
                            catch 
                            {
                                p.StatoPaziente = false;
                            }

                            pazienti.Add(p);
                        }
                    }
                }
            }

            return pazienti;
        }

        /// <summary>
        /// Fields go out in the order LoadFromFile reads them, and Eta at index 5 is written but
        /// ignored on load. Every string property, including the trimmed DefaultTest and
        /// NomeMacchinaAssegnata, must be non-null here, since methods are called on each value.
        /// </summary>
        public void SaveToFile(Pazienti list, string filePath)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Paziente p in list)
            {
                AppendSafeField(sb, p.ID);
                AppendSafeField(sb, p.Cognome);
                AppendSafeField(sb, p.Nome);
                AppendSafeField(sb, p.Nascita.ToShortDateString());
                AppendSafeField(sb, p.Sesso);
                AppendSafeField(sb, p.Eta.ToString());
                AppendSafeField(sb, p.Peso.ToString());
                AppendSafeField(sb, p.Altezza.ToString());
                AppendSafeField(sb, p.PesoUnit);
                AppendSafeField(sb, p.AltezzaUnit);
                AppendSafeField(sb, p.CardioMin.ToString());
                AppendSafeField(sb, p.CardioMax.ToString());
                AppendSafeField(sb, p.Indirizzo);
                AppendSafeField(sb, p.CAP);
                AppendSafeField(sb, p.Citta);
                AppendSafeField(sb, p.Telefono);
                AppendSafeField(sb, p.Cellulare);
                AppendSafeField(sb, p.EMail);
                AppendSafeField(sb, p.Note);
                AppendSafeField(sb, p.UseFCReal.ToString());
                AppendSafeField(sb, p.FCMaxReal.ToString());
                AppendSafeField(sb, p.DefaultMachine);
                AppendSafeField(sb, p.DefaultTest.Trim());
                AppendSafeField(sb, p.NomeMacchinaAssegnata.Trim());
                AppendSafeField(sb, p.StatoPaziente.ToString());
                sb.Append(lnSeparator);
            }

            FilesManagement.WriteContentAsFile(filePath, sb.ToString());
        }

        /// <summary>
        /// Replaces ";" with "." and "\n" with " " so that a value cannot add fields or lines, then
        /// appends the separator, so a trailing ";" ends every record. inputField must not be null.
        /// </summary>
        void AppendSafeField(StringBuilder sb, string inputField)
        {
            sb.Append(inputField.Replace(fldSeparator, ".").Replace(lnSeparator, " "));
            sb.Append(fldSeparator);
        }
    }

}
