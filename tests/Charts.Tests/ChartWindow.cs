using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Norrozo;
using RunnerConnect;

namespace Charts.Tests
{
    /// <summary>
    /// The chart window opened as the main page's chart button opens it (Form1.OpenChartForm: a
    /// MainChart with the engine whose Anagrafica comes from people-db.txt), on tests written
    /// beside the program in TestCSV/ID-Cognome as RunnerDotBase.ExportCSV writes them.
    /// </summary>
    public sealed class ChartWindow : IDisposable
    {
        public static readonly string Folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        public readonly RunnerKernel Engine = new RunnerKernel();
        public readonly Paziente Patient;
        public readonly MainChart Form;

        /// <summary>
        /// Starts from an empty TestCSV folder for the patient, who is the only one in people-db.txt.
        /// </summary>
        public ChartWindow(string id, string cognome)
        {
            // A line as PazientiOnCSV.SaveToFile writes it: ID, Cognome, Nome, birth date, sex,
            // age, weight, height and units, FC min and max, address to note, FC real, machine,
            // test, assigned machine, active.
            string db = Path.Combine(Folder, "people-db.txt");
            File.WriteAllText(db, id + ";" + cognome + ";Test;15/03/1960;M;64;70;175;kg;cm;60;150;;;;;;;;False;0;;;;True;\n");
            Engine.Anagrafica = new PazientiOnCSV().LoadFromFile(db);
            Patient = Engine.Anagrafica.GetPatientFromId(id);
            if (Directory.Exists(PatientFolder))
                Directory.Delete(PatientFolder, true);
            Directory.CreateDirectory(PatientFolder);
            Form = new MainChart();
            Form.Engine = Engine;
        }

        public string PatientFolder => Path.Combine(Folder, "TestCSV", Patient.ID + "-" + Patient.Cognome);

        public void Show()
        {
            Form.Show();
            Application.DoEvents();
        }

        public T Control<T>(string name) where T : Control => (T)Form.Controls[name];

        public Chart[] Charts => Form.Controls.OfType<Chart>().ToArray();

        /// <summary>
        /// Writes a test as ExportCSV does: named ID-Cognome-Tipo-Nome-yyyy-MM-dd-HH-mm-ss.csv, a
        /// line of column names and one of units, each cell followed by ';', then a line per
        /// sample: the time as h:m:s, Speed and Elevation from tenths, decimals with a point.
        /// </summary>
        public string WriteTest(string tipo, string nome, DateTime start, int samples)
        {
            string[] keys = tipo == "Bike"
                ? new[] { "TimeSecReg", "Bpm", "Rpm", "Watt", "Distance", "Calories", "DeltaEx", "Borg", "Work", "Note" }
                : new[] { "TimeSecReg", "Bpm", "Speed", "Elevation", "Distance", "Calories", "Borg", "DeltaEx", "Work", "VO2Max", "METs", "Note" };
            Dictionary<string, string> udm = new Dictionary<string, string>
            {
                { "Bpm", "Bpm" }, { "Rpm", "Rpm" }, { "Watt", "Watt" }, { "Speed", "km/h" }, { "Elevation", "%" },
                { "Distance", tipo == "Bike" ? "mt" : "Km.mt" }, { "Calories", "kcal" }, { "Borg", "Borg" },
                { "DeltaEx", "DeltaEx" }, { "Work", "Work" }, { "VO2Max", "ml/min/kg" }, { "METs", "MET" }, { "Note", "Note" },
            };
            var text = new System.Text.StringBuilder();
            text.Append(string.Concat(keys.Select(k => (k == "TimeSecReg" ? "Time" : k) + ";")) + "\n");
            text.Append(string.Concat(keys.Select(k => (k == "TimeSecReg" ? "hh:mm:ss" : udm[k]) + ";")) + "\n");
            for (int i = 0; i < samples; i++)
                text.Append(string.Concat(keys.Select(k => Cell(k, Sample(k, i)) + ";")) + "\n");
            string file = Path.Combine(PatientFolder, string.Format("{0:D4}-{1:D2}-{2}-{3}-{4:D2}-{5:D2}-{6:D2}-{7:D2}-{8:D2}-{9:D2}.csv",
                Patient.ID, Patient.Cognome, tipo, nome, start.Year, start.Month, start.Day, start.Hour, start.Minute, start.Second));
            File.WriteAllText(file, text.ToString());
            return file;
        }

        // Logged values as the dots keep them (Speed and Elevation in tenths).
        static double Sample(string key, int i)
        {
            switch (key)
            {
                case "TimeSecReg": return 5 * (i + 1);
                case "Bpm": return 95 + 2 * i;
                case "Rpm": return 60 + i % 3;
                case "Watt": return 40 + 5 * i;
                case "Speed": return 30 + i;
                case "Elevation": return 5 * (i % 4);
                case "Distance": return 0.012 * i;
                case "Calories": return 0.5 * i;
                case "Borg": return 6 + i / 4;
                case "VO2Max": return 10.25 + 0.1 * i;
                case "METs": return 3 + 0.05 * i;
                default: return 0;
            }
        }

        // The cell formats of RunnerDotBase.ExportCSV.
        string Cell(string key, double v)
        {
            switch (key)
            {
                case "TimeSecReg": return Engine.GetFormattedTime(v);
                case "VO2Max": case "METs": case "Distance": return v.ToString("0.000").Replace(",", ".");
                case "Elevation": return (v * 0.1).ToString().Replace(",", ".");
                case "Speed": return (v * 0.1).ToString("0.0").Replace(",", ".");
                case "Work": return v.ToString("0.0").Replace(",", ".");
                case "Note": return "";
                default: return v.ToString().Replace(",", ".");
            }
        }

        /// <summary>The values of one column of a test file, from its data lines.</summary>
        public static double[] Column(string file, string name)
        {
            string[] lines = File.ReadAllLines(file);
            int pos = Array.IndexOf(lines[0].Split(';'), name);
            return lines.Skip(2).Where(l => l != "").Select(l => double.Parse(l.Split(';')[pos], CultureInfo.InvariantCulture)).ToArray();
        }

        public static double[] Values(Chart chart, string series) => chart.Series[series].Points.Select(p => p.YValues[0]).ToArray();

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
