/*
 * Loads one saved exercise-test log file into per-column arrays for charting, and keeps a numbered
 * list of such loaded tests. TestChart.ImportaDatiCSV reads the test's facts from the
 * dash-separated file name, finds each known column by name in the first row, takes units from the
 * second row and parses every later row into parallel arrays indexed by row number. TestCharts.Add
 * gives each chart its ID before importing, because the import formats IDs from ID, and keeps the
 * chart only if the import allocated its arrays. The engine given to TestChart is used during
 * import to look up the patient and operator notes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Norrozo;
using System.Windows.Forms.DataVisualization.Charting;

namespace RunnerConnect
{
	public class TestChart
	{
		private Norrozo.RunnerKernel	ek;
		public Norrozo.Paziente Paz;
		public int ID;
		public string IDs;
		public string tipoMacchina = string.Empty;
		public string nomeTest = string.Empty;
		public string nomePaz = string.Empty;
		public string dataTest = string.Empty;
		public string nomeCompleto = string.Empty;
		public DateTime startTestTime;
		public int posTime;
		public int posDistance;
		public int posMets;
		public int posSpeed;
		public int posWork;
		public int posDeltaEx;
		public int posCalories;
		public int posElevation;
		public int posBorg;
		public int posVO2max;
		public int posBpm;
		public int posWatt;
		public int posRpm;
		public int posNote;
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
		public string udmTime = string.Empty;
		public string udmDistance = string.Empty;
		public string udmNote = string.Empty;
		public string udmMets = string.Empty;
		public string udmSpeed = string.Empty;
		public string udmWork = string.Empty;
		public string udmDeltaEx = string.Empty;
		public string udmCalories = string.Empty;
		public string udmElevation = string.Empty;
		public string udmBorg = string.Empty;
		public string udmVO2max = string.Empty;
		public string udmBpm = string.Empty;
		public string udmWatt = string.Empty;
		public string udmRpm = string.Empty;

		/// <summary>
		/// Costruttore sintetico.
		/// </summary>
		/// <param name="_MyEngine"></param>
		/// <param name="_paz"></param>
		public TestChart(RunnerKernel _MyEngine, Paziente _paz)
		{
			// Engine is only read during import; if it is null, the patient lookup throws and is
			// caught, giving the fallback name, and the note lookups fall back to empty text.
			Engine = _MyEngine;
			Paz = _paz;
		}

		/// <summary>
		/// Access to MyEngine
		/// </summary>
		public RunnerKernel Engine
		{
			get { return ek; }
			set { ek = value; }
		}

		/// <summary>
		/// Does nothing unless the file has more than two rows and its name, without the extension,
		/// splits into exactly ten dash-separated fields; otherwise every csv array stays null,
		/// which TestCharts.Add treats as a failed import.
		/// </summary>
		public void ImportaDatiCSV(string fileTest)
		{
			//array righe file
			string[] righe = FilesManagement.GetRigheFile(fileTest);
			if (null != righe)
			{
				System.IO.FileInfo fi = new System.IO.FileInfo(fileTest);
				string nf = fi.Name;
				//IDPAZ-NOMEPAZ-TIPOBIKE-NomeTest-20120126-100322-XXXX-00000-3.txt
				nf = nf.Replace(fi.Extension, "");
				// Field 0 is the patient id, 2 the machine type, 3 the test name, and 4 to 9 the
				// date and time parts; a dash anywhere else in the name changes the count and the
				// file is skipped.
				string[] nomef = nf.Split('-');
				//assegno valori strutturati
				if (righe.Length > 2  && nomef.Length == 10)
				{
					// Three-digit text of the ID assigned by TestCharts.Add, e.g. ID 7 gives
					// "007"; RemoveByName matches on this string.
					this.IDs = this.ID.ToString("000");
					// Arrays are sized to the full row count, so indexes 0 and 1, which belong to
					// the header and units rows, stay 0 or null, and data row i is stored at index
					// i.
					this.csvTime = new double[righe.Length];
					this.csvTimeStr = new string[righe.Length];
					this.csvDistance = new double[righe.Length];
					this.csvMets = new double[righe.Length];
					this.csvSpeed = new double[righe.Length];
					this.csvWork = new double[righe.Length];
					this.csvDeltaEx = new double[righe.Length];
					this.csvCalories = new double[righe.Length];
					this.csvElevation = new double[righe.Length];
					this.csvBorg = new double[righe.Length];
					this.csvVO2max = new double[righe.Length];
					this.csvBpm = new double[righe.Length];
					this.csvWatt = new double[righe.Length];
					this.csvRpm = new double[righe.Length];
					this.csvNote = new string[righe.Length];
					this.tipoMacchina = nomef[2].ToUpper();
					this.nomeTest = nomef[3];
					// Date fields 4, 5 and 6 are reversed into day/month/year, which is read so under
					// any culture. A date that does not parse leaves startTestTime at MinValue, and the
					// test is read all the same.
					this.dataTest = string.Format("{0}/{1}/{2} {3}:{4}:{5}", nomef[6], nomef[5], nomef[4], nomef[7], nomef[8], nomef[9]);
					DateTime.TryParseExact(this.dataTest, "d/M/yyyy H:m:s", CultureInfo.InvariantCulture, DateTimeStyles.None, out this.startTestTime);
					try
					{
						// Any failure here, such as an unknown id or a null engine, gives the
						// fixed fallback name instead.
						Paziente pt = Engine.Anagrafica.GetPatientFromId(nomef[0]);
						this.nomePaz = string.Format("{0} - {1} {2}", pt.ID, pt.Cognome, pt.Nome);
					}
					catch
					{
						this.nomePaz = "Paziente non in Anagrafica";
					}
					//cerco le posizioni esatte dei campi nell'array
					string[] vetIdTestIntestazione = righe[0].Split(';');
					posDistance = GetPosValue(vetIdTestIntestazione, "Distance");
					posNote = GetPosValue(vetIdTestIntestazione, "Note");
					posTime = GetPosValue(vetIdTestIntestazione, "Time");
					posDeltaEx = GetPosValue(vetIdTestIntestazione, "DeltaEx");
					posCalories = GetPosValue(vetIdTestIntestazione, "Calories");
					posWork = GetPosValue(vetIdTestIntestazione, "Work");
					posWatt = GetPosValue(vetIdTestIntestazione, "Watt");
					posBorg = GetPosValue(vetIdTestIntestazione, "Borg");
					posRpm = GetPosValue(vetIdTestIntestazione, "Rpm");
					posBpm = GetPosValue(vetIdTestIntestazione, "Bpm");
					posMets = GetPosValue(vetIdTestIntestazione, "METs");
					posSpeed = GetPosValue(vetIdTestIntestazione, "Speed");
					posElevation = GetPosValue(vetIdTestIntestazione, "Elevation");
					posVO2max = GetPosValue(vetIdTestIntestazione, "VO2Max");

					//leggo l'UDM dalla stringa
					string[] vetIdTestUdm = righe[1].Split(';');
					udmDistance = posDistance >= 0 ? "(" + vetIdTestUdm[posDistance] + ")" : "";
					udmNote = posNote >= 0 ? "(" + vetIdTestUdm[posNote] + ")" : "";
					udmTime = posTime >= 0 ? "(" + vetIdTestUdm[posTime] + ")" : "";
					udmDeltaEx = posDeltaEx >= 0 ? "(" + vetIdTestUdm[posDeltaEx] + ")" : "";
					udmCalories = posCalories >= 0 ? "(" + vetIdTestUdm[posCalories] + ")" : "";
					udmWork = posWork >= 0 ? "(" + vetIdTestUdm[posWork] + ")" : "";
					udmWatt = posWatt >= 0 ? "(" + vetIdTestUdm[posWatt] + ")" : "";
					udmBorg = posBorg >= 0 ? "(" + vetIdTestUdm[posBorg] + ")" : "";
					udmRpm = posRpm >= 0 ? "(" + vetIdTestUdm[posRpm] + ")" : "";
					udmBpm = posBpm >= 0 ? "(" + vetIdTestUdm[posBpm] + ")" : "";
					udmMets = posMets >= 0 ? "(" + vetIdTestUdm[posMets] + ")" : "";
					udmSpeed = posSpeed >= 0 ? "(" + vetIdTestUdm[posSpeed] + ")" : "";
					udmElevation = posElevation >= 0 ? "(" + vetIdTestUdm[posElevation] + ")" : "";
					udmVO2max = posVO2max >= 0 ? "(" + vetIdTestUdm[posVO2max] + ")" : "";

					//salto le prime due righe di testa del file con le intestazioni
					for (int i = 2; i < righe.Length; i++)
					{
						System.Console.WriteLine("i:" + i + " - length:" + righe.Length);
						//converto il tempo in secondi e lo salvo
						string[] vet = righe[i].Split(';');
						try
						{
							// Time is read as hours:minutes:seconds, e.g. "0:1:5" gives 65 seconds
							// and the text "00:01:05"; if this field fails or the Time column is
							// absent, the outer catch skips the whole row, leaving zeros at its
							// index.
							string[] t = vet[posTime].Split(':');
							this.csvTime[i] = new TimeSpan(int.Parse(t[0]), int.Parse(t[1]), int.Parse(t[2])).TotalSeconds;
							this.csvTimeStr[i] = string.Format("{0:00}:{1:00}:{2:00}", int.Parse(t[0]), int.Parse(t[1]), int.Parse(t[2]));
							try
							{
								// A decimal comma is turned into a point and read with the
								// invariant culture, so both read alike under any culture; a bad
								// field becomes 0.
								this.csvDistance[i] = posDistance >= 0 ? double.Parse(vet[posDistance].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvDistance[i] = 0.0d; }
							try
							{
								this.csvMets[i] = posMets >= 0 ? double.Parse(vet[posMets].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvMets[i] = 0.0d; }
							try
							{
								this.csvSpeed[i] = posSpeed >= 0 ? double.Parse(vet[posSpeed].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvSpeed[i] = 0.0d; }
							try
							{
								this.csvWork[i] = posWork >= 0 ? double.Parse(vet[posWork].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvWork[i] = 0.0d; }
							try
							{
								this.csvDeltaEx[i] = posDeltaEx >= 0 ? double.Parse(vet[posDeltaEx].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvDeltaEx[i] = 0.0d; }
							try
							{
								this.csvCalories[i] = posCalories >= 0 ? double.Parse(vet[posCalories].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvCalories[i] = 0.0d; }
							try
							{
								this.csvElevation[i] = posElevation >= 0 ? double.Parse(vet[posElevation].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvElevation[i] = 0.0d; }
							try
							{
								this.csvBorg[i] = posBorg >= 0 ? double.Parse(vet[posBorg].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvBorg[i] = 0.0d; }
							try
							{
								this.csvVO2max[i] = posVO2max >= 0 ? double.Parse(vet[posVO2max].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvVO2max[i] = 0.0d; }
							try
							{
								this.csvBpm[i] = posBpm >= 0 ? double.Parse(vet[posBpm].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvBpm[i] = 0.0d; }
							try
							{
								this.csvWatt[i] = posWatt >= 0 ? double.Parse(vet[posWatt].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvWatt[i] = 0.0d; }
							try
							{
								this.csvRpm[i] = posRpm >= 0 ? double.Parse(vet[posRpm].Replace(",", "."), CultureInfo.InvariantCulture) : 0.0d;
							}
							catch { this.csvRpm[i] = 0.0d; }
							//cerco le note che l'operatore ha inserito durante il test

							try
							{
								// A note field must split on '|' into exactly three parts, with
								// the patient id in part 1 and the note date in part 2; the note
								// text found for them is shown after the row time. Other shapes
								// leave the entry null rather than empty.
								if (posNote >= 0 && !string.IsNullOrEmpty(vet[posNote]))
								{
									string y = vet[posNote];
									string[] vetNotes = y.Split('|');
									if (vetNotes.Length == 3)
									{
										string idPat = vetNotes[1];
										string dtNota = vetNotes[2];
										if (!string.IsNullOrEmpty(idPat) && !string.IsNullOrEmpty(dtNota))
										{
											try
											{
												DateTime dt = DateTime.Parse(dtNota);
												this.csvNote[i] = vet[posTime] + ": " + Engine.NotePazienti.GetFromIdDate(idPat, dt).TestoNota;
											}
											catch
											{
												this.csvNote[i] = "";
											}
										}
									}
								}
								else
								{
									this.csvNote[i] = "";
								}
							}
							catch
							{
								this.csvNote[i] = "";
							}
						}
						catch
						{ }
					}
				}
			}
		}

		/// <summary>
		/// Compares names ignoring case and returns the first match, so a repeated column name
		/// resolves to its leftmost position; -1 means not found.
		/// </summary>
		private int GetPosValue(string[] ar, string vs)
		{
			int valore = -1;
			for (int fase = 0; fase < ar.Length; fase++)
			{
				if (ar[fase].ToUpper() == vs.ToUpper())
				{
					return fase;
				}
			}
			return valore;
		}
	}

	/// <summary>
	/// Holds TestChart items in insertion order, with no two holding the same full file path.
	/// </summary>
	public class TestCharts : System.Collections.CollectionBase
	{
		public TestCharts()
		{
		}

		/// <summary>
		/// Agggiunge i risultati di un test alla lista
		/// </summary>
		/// <param name="tm"></param>
		/// <param name="fileTest"></param>
		/// <returns></returns>
		public bool Add(TestChart tm, string fileTest)
		{
			// Returns true only when the path is new and the import produced data; a chart that
			// fails still has its ID and path set but is not kept, so NextID is unchanged.
			bool result = false;
			if (!FileIsAlreadyImported(fileTest))
			{
				//aggiungo l'id di sistema
				tm.ID = NextID;

				//aggiungo il nome reale del file che viene memorizzato con la struttura
				tm.nomeCompleto = fileTest;

				//recupero i dati delle righe
				tm.ImportaDatiCSV(fileTest);
				//verifico se le righe sono state importate
				if (null != tm.csvTime)
				{
					// csvTime is non-null only when the import passed its row-count and name-field
					// checks.
					List.Add(tm);
					result = true;
				}

			}
			return result;
		}

		/// <summary>
		/// Compares the exact path text, so the same file reached through differently written paths
		/// counts as new.
		/// </summary>
		public bool FileIsAlreadyImported(string fn)
		{
			bool validoFile = false;
			foreach (TestChart t in this)
			{
				if (t.nomeCompleto == fn)
					return true;
			}
			return validoFile;
		}

		public TestChart this[int index]
		{
			get { return (TestChart)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Matches the three-digit IDs string, not the file name, and removes only the first match.
		/// </summary>
		public bool RemoveByName(string nome)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].IDs == nome)
				{
					this.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// One more than the highest ID present, or 1 when the list is empty; e.g. IDs 1 and 4 give
		/// 5. Removing the highest entry lets its ID be given out again.
		/// </summary>
		public int NextID
		{
			get
			{
				int val = 0;
				foreach (TestChart pt in this)
				{
					try { val = Math.Max(val, pt.ID); }
					catch { }
				}
				return (++val);
			}
		}
	}
}
