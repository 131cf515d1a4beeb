/*
 * Loads a patient's exercise test CSV files and turns each accepted file into one point per
 * measure for a trend chart. ImportaDatiCSV uses the file list given to the constructor or,
 * without one, the patient's files from a TestCSV folder beside the executable, ordered by
 * MainChart.OrdinaPerData. For each file the name supplies machine type, test name and start time,
 * the first row gives column positions, the second gives units, and later rows give values. The
 * csv*, udm*, pos* and header-text fields are overwritten per file and end up describing only the
 * last file read, while the max* arrays and labelTest gain one entry per accepted file.
 */
using System;
using System.Globalization;
using Norrozo;
using System.IO;
using System.Diagnostics;
using System.Linq;

namespace RunnerConnect
{   
    public class TrendChart
    {
        public Paziente Paz;
        /// <summary>
        /// When non-null, this list replaces the directory scan in ImportaDatiCSV.
        /// </summary>
        private string[] listaSel = null;

        public int ID = 0;
        public string IDs = null;

        public string tipoMacchina = String.Empty;
        public string nomeTest = String.Empty;
        public string nomePaz = String.Empty;
        public string dataTest = String.Empty;
        public string nomeCompleto = String.Empty;

        /// <summary>
        /// Parsed from the file name; TryParseExact leaves it at DateTime.MinValue when the text
        /// does not match.
        /// </summary>
        public DateTime startTestTime;

        /// <summary>
        /// Column indices found in the header row by GetPosValue, or -1 when the column is absent;
        /// an absent column makes its values read as 0 and its unit as empty.
        /// </summary>
        private int posTime;
        private int posDistance;
        private int posMets;
        private int posSpeed;
        private int posWork;
        private int posDeltaEx;
        private int posCalories;
        private int posElevation;
        private int posBorg;
        private int posVO2max;
        private int posBpm;
        private int posWatt;
        private int posRpm;
        private int posNote;

        /// <summary>
        /// Unit text from the second row wrapped in parentheses, for example "(km/h)", or empty
        /// when the column is absent.
        /// </summary>
        public string udmTime = String.Empty;
        public string udmDistance = String.Empty;
        public string udmNote = String.Empty;
        public string udmMets = String.Empty;
        public string udmSpeed = String.Empty;
        public string udmWork = String.Empty;
        public string udmDeltaEx = String.Empty;
        public string udmCalories = String.Empty;
        public string udmElevation = String.Empty;
        public string udmBorg = String.Empty;
        public string udmVO2max = String.Empty;
        public string udmBpm = String.Empty;
        public string udmWatt = String.Empty;
        public string udmRpm = String.Empty;

        /// <summary>
        /// One slot per line of the current file, including the two header lines; slots 0 and 1 are
        /// never written, so they stay 0 or null.
        /// </summary>
        public string[] csvTimeStr;
        public double[] csvTime;
        public double[] csvDistance;
        public double[] csvMets;
        public double[] csvSpeed;
        public double[] csvWork;
        public double[] csvDeltaEx;
        public double[] csvCalories;
        public double[] csvElevation;
        public double[] csvBorg;
        public double[] csvVO2max;
        public double[] csvBpm;
        public double[] csvWatt;
        public double[] csvRpm;
        public string[] csvNote;

        /// <summary>
        /// One slot per file in the list; index i counts only accepted files, so files skipped for
        /// being short or badly named leave trailing zeros and nulls at the end.
        /// </summary>
        public double[] maxDistanca;
        public double[] maxMets;
        public double[] maxSpeed;
        public double[] maxCalories;
        public double[] maxElevation;
        public double[] maxBorg;
        public double[] maxVO2;
        public double[] maxBpm;
        public double[] maxWatt;
        public double[] maxRpm;
        public string[] labelTest;

        /// <summary>
        /// Backing field for Engine, whose NotePazienti resolves note references found in the CSV
        /// rows.
        /// </summary>
        RunnerKernel br;
        public RunnerKernel Engine
        {
            get { return br; }
            set { br = value; }
        }

        /// <summary>
        /// Without a selection list, ImportaDatiCSV scans the patient's folder.
        /// </summary>
        public TrendChart(RunnerKernel _MyEngine, Paziente _paz)
        {
            Engine = _MyEngine;			
            Paz = _paz;
        }

        public TrendChart(RunnerKernel _MyEngine, Paziente _paz, string[] _listaSel)
        {
            Engine = _MyEngine;			
            Paz = _paz;           
            listaSel = _listaSel;
        }

        /// <summary>
        /// Builds the path as the executable's folder, then TestCSV, then a folder named
        /// "&lt;ID&gt;-&lt;Cognome&gt;", and returns its .csv files ordered by
        /// MainChart.OrdinaPerData. An empty folder gives null, and so does any exception, such as
        /// a missing folder or a null patient, so callers only need a null check.
        /// </summary>
        private string[] GetListaEserciziPaziente(Paziente Paz)
        {
            try
            {
                string[] listaTest = null;
              
                string sDocPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                sDocPath = Path.Combine(sDocPath, "TestCSV");
                sDocPath = Path.Combine(sDocPath, Paz.ID + "-" + Paz.Cognome);
                listaTest = Directory.GetFiles(sDocPath, "*.csv");
                if (listaTest != null && listaTest.Length > 0)
                {
                    listaTest = MainChart.OrdinaPerData(listaTest);

                    return listaTest;
                }
            }
            catch
            {
            }
            return null;
        }

        public void ImportaDatiCSV(Paziente _paz)
        {
            Paz = _paz;
            try
            {
                // A null patient throws here and is caught, giving the fallback text instead of a
                // name.
                nomePaz = String.Format("{0} - {1} {2}", Paz.ID, Paz.Cognome, Paz.Nome);
            }
            catch
            {
                nomePaz = "Paziente non in Anagrafica";
            }

            string[] listaTest = null;

            if (null == listaSel)
            {
                listaTest = GetListaEserciziPaziente(Paz);
            }
            else
                listaTest = listaSel;

            // With no file list nothing is allocated, so the max* arrays and labelTest keep
            // whatever an earlier call left.
            if (null != listaTest)
            {
                maxDistanca = new double[listaTest.Length];
                maxMets = new double[listaTest.Length];
                maxSpeed = new double[listaTest.Length];
                maxCalories = new double[listaTest.Length];
                maxElevation = new double[listaTest.Length];
                maxBorg = new double[listaTest.Length];
                maxVO2 = new double[listaTest.Length];
                maxBpm = new double[listaTest.Length];
                maxWatt = new double[listaTest.Length];
                maxRpm = new double[listaTest.Length];
                labelTest = new string[listaTest.Length];
                
                int i = 0;							
                foreach (string s in listaTest)
                {
                    
                    string[] righeFile = Norrozo.FilesManagement.GetRigheFile(s);

	                // Files that cannot be read or have fewer than 20 lines are skipped without
	                // using up an entry in the max* arrays.
	                if (righeFile != null && righeFile.Length >= 20)
	                {
		                string[] infoHeader;
		                string[] infoU;
                        FileInfo fi = new FileInfo(s);
                        string nomeFile2 = fi.Name.Replace(fi.Extension, "");
                        // Only names of exactly ten dash-separated parts are accepted: part 2 is
                        // the machine type, part 3 the test name, parts 4 to 6 the date and parts
                        // 7 to 9 the time.
                        infoHeader = nomeFile2.Split('-');
		                if (infoHeader.Length == 10)
		                {
                            // Fresh arrays per file, sized to the whole line count, so values from
                            // a previous file never leak into this one.
                            csvTime = new double[righeFile.Length];
                            csvTimeStr = new string[righeFile.Length];
                            csvDistance = new double[righeFile.Length];
                            csvMets = new double[righeFile.Length];
                            csvSpeed = new double[righeFile.Length];
                            csvWork = new double[righeFile.Length];
                            csvDeltaEx = new double[righeFile.Length];
                            csvCalories = new double[righeFile.Length];
                            csvElevation = new double[righeFile.Length];
                            csvBorg = new double[righeFile.Length];
                            csvVO2max = new double[righeFile.Length];
                            csvBpm = new double[righeFile.Length];
                            csvWatt = new double[righeFile.Length];
                            csvRpm = new double[righeFile.Length];
                            csvNote = new string[righeFile.Length];		 

                            tipoMacchina = infoHeader[2].ToUpper();
                            nomeTest = infoHeader[3];
                            // Date parts 6, 5 and 4 are written in that reversed order, which is
                            // read as day/month/year under any culture. A date that does not parse
                            // leaves startTestTime at MinValue, and the file is read all the same.
                            dataTest = String.Format("{0}/{1}/{2} {3}:{4}:{5}", infoHeader[6], infoHeader[5], infoHeader[4], infoHeader[7], infoHeader[8], infoHeader[9]);
                            DateTime.TryParseExact(dataTest, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture, DateTimeStyles.None, out startTestTime);

                            // The first row is the header; matching is case-insensitive and
                            // ignores a trailing carriage return.
                            infoU = righeFile[0].Split(';');
                            posDistance = GetPosValue(infoU, "Distance");
                            posNote = GetPosValue(infoU, "Note");

                            posTime = GetPosValue(infoU, "Time");
                            posDeltaEx = GetPosValue(infoU, "DeltaEx");
                            posCalories = GetPosValue(infoU, "Calories");
                            posWork = GetPosValue(infoU, "Work");
                            posWatt = GetPosValue(infoU, "Watt");
                            posBorg = GetPosValue(infoU, "Borg");
                            posRpm = GetPosValue(infoU, "Rpm");
                            posBpm = GetPosValue(infoU, "Bpm");
                            posMets = GetPosValue(infoU, "METs");
                            posSpeed = GetPosValue(infoU, "Speed");
                            posElevation = GetPosValue(infoU, "Elevation");
                            posVO2max = GetPosValue(infoU, "VO2Max");

                            // The second row holds units at the same positions as the header
                            // names.
                            infoU = righeFile[1].Split(';');

                            udmDistance = posDistance >= 0 ? "(" + infoU[posDistance] + ")" : "";
                            udmNote = posNote >= 0 ? "(" + infoU[posNote] + ")" : "";

                            udmTime = posTime >= 0 ? "(" + infoU[posTime] + ")" : "";
                            udmDeltaEx = posDeltaEx >= 0 ? "(" + infoU[posDeltaEx] + ")" : "";
                            udmCalories = posCalories >= 0 ? "(" + infoU[posCalories] + ")" : "";
                            udmWork = posWork >= 0 ? "(" + infoU[posWork] + ")" : "";
                            udmWatt = posWatt >= 0 ? "(" + infoU[posWatt] + ")" : "";
                            udmBorg = posBorg >= 0 ? "(" + infoU[posBorg] + ")" : "";
                            udmRpm = posRpm >= 0 ? "(" + infoU[posRpm] + ")" : "";
                            udmBpm = posBpm >= 0 ? "(" + infoU[posBpm] + ")" : "";
                            udmMets = posMets >= 0 ? "(" + infoU[posMets] + ")" : "";
                            udmSpeed = posSpeed >= 0 ? "(" + infoU[posSpeed] + ")" : "";
                            udmElevation = posElevation >= 0 ? "(" + infoU[posElevation] + ")" : "";
                            udmVO2max = posVO2max >= 0 ? "(" + infoU[posVO2max] + ")" : "";

                            // Each data row is parsed in an outer try: if the time cell is missing
                            // or is not three colon-separated integers, the whole row is skipped
                            // and its slots stay 0 or null. For example "0:5:3" gives 303 seconds
                            // and "00:05:03". If the Time column is absent, every row fails this
                            // way.
                            for (int j = 2; j < righeFile.Length; j++)
			                {
				                string[] datiTest = righeFile[j].Split(';');
                                try
                                {
                                    string[] timeStr = datiTest[posTime].Split(':');
                                    csvTime[j] = new TimeSpan(int.Parse(timeStr[0]), int.Parse(timeStr[1]), int.Parse(timeStr[2])).TotalSeconds;
                                    csvTimeStr[j] = String.Format("{0:00}:{1:00}:{2:00}", int.Parse(timeStr[0]), int.Parse(timeStr[1]), int.Parse(timeStr[2]));
                                    try
                                    {
                                        // A comma is swapped for a dot before parsing with the
                                        // invariant culture, so both read alike under any culture.
                                        // A value that fails to parse, or a missing column, reads
                                        // as 0.
                                        csvDistance[j] = posDistance >= 0 ? double.Parse(datiTest[posDistance].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvDistance[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvMets[j] = posMets >= 0 ? double.Parse(datiTest[posMets].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvMets[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvSpeed[j] = posSpeed >= 0 ? double.Parse(datiTest[posSpeed].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvSpeed[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvWork[j] = posWork >= 0 ? double.Parse(datiTest[posWork].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvWork[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvDeltaEx[j] = posDeltaEx >= 0 ? double.Parse(datiTest[posDeltaEx].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvDeltaEx[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvCalories[j] = posCalories >= 0 ? double.Parse(datiTest[posCalories].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvCalories[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvElevation[j] = posElevation >= 0 ? double.Parse(datiTest[posElevation].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvElevation[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvBorg[j] = posBorg >= 0 ? double.Parse(datiTest[posBorg].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvBorg[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvVO2max[j] = posVO2max >= 0 ? double.Parse(datiTest[posVO2max].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvVO2max[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvBpm[j] = posBpm >= 0 ? double.Parse(datiTest[posBpm].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvBpm[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvWatt[j] = posWatt >= 0 ? double.Parse(datiTest[posWatt].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvWatt[j] = 0.0D;
                                    }
                                    try
                                    {
                                        csvRpm[j] = posRpm >= 0 ? double.Parse(datiTest[posRpm].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0D;
                                    }
                                    catch
                                    {
                                        csvRpm[j] = 0.0D;
                                    }
                                    try
                                    {
                                        // A note cell must split on '|' into exactly three parts,
                                        // with part 1 an id and part 2 a date parsed under the
                                        // current culture; the text comes from Engine.NotePazienti
                                        // and is prefixed with the row's raw time. A cell with
                                        // another number of parts, or an empty id or date, leaves
                                        // the slot null rather than empty.
                                        if (posNote >= 0 && !String.IsNullOrEmpty(datiTest[posNote]))
                                        {
                                            string datanota = datiTest[posNote];
                                            string[] datiNota = datanota.Split('|');
                                            if (datiNota.Length == 3)
                                            {
                                                string idNota = datiNota[1];
                                                string dataNota = datiNota[2];
                                                if (!String.IsNullOrEmpty(idNota) && !String.IsNullOrEmpty(dataNota))
                                                {
                                                    try
                                                    {
                                                        DateTime datanotaData = DateTime.Parse(dataNota);
                                                        csvNote[j] = (datiTest[posTime] + ": " + Engine.NotePazienti.GetFromIdDate(idNota, datanotaData).TestoNota);
                                                    }
                                                    catch
                                                    {
                                                        csvNote[j] = "";
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            csvNote[j] = "";
                                        }
                                    }
                                    catch
                                    {
                                        csvNote[j] = "";
                                    }
                                }
                                catch
                                {
                                }
			                }

                            // Each maximum covers the whole array, including the unwritten slots 0
                            // and 1 and any skipped rows, all 0, so a column whose values are all
                            // negative reports 0. Example: speeds 0, 0, 3.5 and 4.2 give a maximum
                            // of 4.2.
                            labelTest[i] = dataTest;
                            maxDistanca[i] = csvDistance.Max();
                            maxMets[i] = csvMets.Max();
                            maxSpeed[i] = csvSpeed.Max();
                            maxCalories[i] = csvCalories.Max();
                            maxElevation[i] = csvElevation.Max();
                            maxBorg[i] = csvBorg.Max();
                            maxVO2[i] = csvVO2max.Max();
                            maxBpm[i] = csvBpm.Max();
                            maxWatt[i] = csvWatt.Max();
                            maxRpm[i] = csvRpm.Max();

                            i++;
		                }
	                   }
                }                                
            }                  
        }

        /// <summary>
        /// Returns the index of the first header cell that equals vs ignoring case, after removing
        /// carriage returns from the cell, or -1 when none matches. For a header
        /// "Time;Speed;Bpm\r", a search for "bpm" returns 2.
        /// </summary>
        private int GetPosValue(string[] ar, string vs)
        {
            int pos = -1;
            for (int n = 0; n < ar.Length; n++)
            {
                if (ar[n].ToUpper().Replace("\r", "") == vs.ToUpper())
                {
                    return n;
                }
            }
            return pos;
        }

    }
}
