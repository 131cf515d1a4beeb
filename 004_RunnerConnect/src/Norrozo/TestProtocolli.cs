/*
 * Holds treadmill and bike test protocols as ordered lists of timed steps, and reads and writes
 * them as small semicolon-separated text files. TestProtocollo keeps a name, type, unit and its
 * FasiTest list. Its lookups turn an elapsed time in seconds into a step by adding step durations
 * in order. TestProtocolli finds protocols by exact name, and ProtocolliOnCSV builds a
 * TestProtocollo from a file whose first two lines are the type and unit, then writes the same
 * layout back. DatiMacchina and DatiMacchine hold per-machine limits and raise change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Norrozo
{
    /// <summary>
    /// A protocol whose steps run back to back, each lasting Duration seconds.
    /// </summary>
    public class TestProtocollo
    {
        public string Nome
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Tipo
        {
            get { return m_tipo; }
            set { m_tipo = value; }
        }
        public string FilePath
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }

        public FasiTest Step
        {
            get { return m_step; }
            set { m_step = value; }
        }

        public string UnitaDiMisura
        {
            get { return m_unitaDiMisura; }
            set { m_unitaDiMisura = value; }
        }

        public TestProtocollo()
        {
            Step = new FasiTest();
        }

        /// <summary>
        /// Returns the step whose interval [start, start+Duration) contains the time. With
        /// durations 60 and 120, a time of 59 gives 0 and 60 gives 1, while 180 gives -1, as does
        /// any time past the end or an empty list.
        /// </summary>
        public int FindStepIndex(int timeSeconds)
        {
            int accumulatedSeconds = 0;

            for (int i = 0; i < Step.Count; i++)
            {
                if (accumulatedSeconds + Step[i].Duration > timeSeconds)
                {
                    return i;
                }

                accumulatedSeconds += Step[i].Duration;
            }

            return -1;
        }

        /// <summary>
        /// Sums the durations of the steps before stepIndex, so index 0 gives 0; with durations 60
        /// and 120, index 2 gives 180, the same as TotalTestTime.
        /// </summary>
        public int StepStartTime(int stepIndex)
        {
            int ret = 0;
            for (int i = 0; i < stepIndex; i++)
            {
                ret += Step[i].Duration;
            }
            return ret;
        }

        public int TotalTestTime
        {
            get
            {
                int ret = 0;
                for (int i = 0; i < Step.Count; i++)
                {
                    ret += Step[i].Duration;
                }
                return ret;
            }
        }

        /// <summary>
        /// Converts from this protocol's own UnitaDiMisura to the given unit, using
        /// case-insensitive names and the factors 0.62 and 1.61; 10 mph to km/h gives 16.1, and any
        /// other pair returns the input.
        /// </summary>
        public float ConvertiSpeedTo(float speedValue, string unitaDiMisura)
        {
            if (UnitaDiMisura.ToUpper() != unitaDiMisura.ToUpper())
            {
                if (UnitaDiMisura.ToUpper() == "Km/h".ToUpper() && unitaDiMisura.ToUpper() == "Mph".ToUpper())
                {
                    speedValue = speedValue * 0.62f;
                }
                else if (UnitaDiMisura.ToUpper() == "Mph".ToUpper() && unitaDiMisura.ToUpper() == "Km/h".ToUpper())
                {
                    speedValue = speedValue * 1.61f;
                }
            }
            return speedValue;
        }

        private string m_name;
        private string m_tipo;
        private string m_filePath;
        private FasiTest m_step;
        private string m_unitaDiMisura;
    }

    /// <summary>
    /// Protocols are matched by Nome with an exact, case-sensitive comparison.
    /// </summary>
    public class TestProtocolli : System.Collections.CollectionBase
    {
        public TestProtocolli()
        {
        }

        public void Add(TestProtocollo tm)
        {
            List.Add(tm);
        }
        public TestProtocollo this[int index]
        {
            get
            {
                return (TestProtocollo)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Uses the same cumulative walk as TestProtocollo.FindStepIndex, but returns the step
        /// itself. If the time lies past the end of a protocol with that name, later protocols with
        /// the same name are tried before returning null.
        /// </summary>
        public FaseTest FindStep(string testName, int timeSeconds)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Nome == testName)
                {
                    int accumulatedSeconds = 0;

                    for (int sIndex = 0; sIndex < this[i].Step.Count; sIndex++)
                    {
                        if (accumulatedSeconds + this[i].Step[sIndex].Duration > timeSeconds)
                        {
                            return this[i].Step[sIndex];
                        }

                        accumulatedSeconds += this[i].Step[sIndex].Duration;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as FindStep, but returns the step's index within its protocol, or -1.
        /// </summary>
        public int FindStepIndex(string testName, int timeSeconds)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Nome == testName)
                {
                    int accumulatedSeconds = 0;

                    for (int sIndex = 0; sIndex < this[i].Step.Count; sIndex++)
                    {
                        if (accumulatedSeconds + this[i].Step[sIndex].Duration > timeSeconds)
                        {
                            return sIndex;
                        }

                        accumulatedSeconds += this[i].Step[sIndex].Duration;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first protocol with the name, or null.
        /// </summary>
        public TestProtocollo Find(string testName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Nome == testName)
                {
                    return this[i];
                }
            }

            return null;
        }

        public int FindIndex(string testName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Nome == testName)
                {
                    return i;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// Every setter raises PropertyChanged, even when the value is unchanged.
    /// </summary>
    public class FaseTest : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Duration
        {
            //If change it, update the xml file and relating mapping table
            get { return m_durata; }
            set
            {
                m_durata = value;
                this.NotifyPropertyChanged("Duration");
            }
        }

        public float Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                m_speed = value;
                this.NotifyPropertyChanged("Speed");
            }
        }

        public float Load
        {
            get
            {
                return m_carico;
            }
            set
            {
                m_carico = value;
                this.NotifyPropertyChanged("Load");
            }
        }

        public FaseTest()
        {
        }

        private void NotifyPropertyChanged(String name)
        {
            if (null != this.PropertyChanged)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private int m_durata;
        private float m_speed;
        private float m_carico;
    }

    public class FasiTest : System.Collections.CollectionBase
    {
        public FasiTest()
        {
        }

        public void Add(FaseTest tm)
        {
            List.Add(tm);
        }
        public FaseTest this[int index]
        {
            get
            {
                return (FaseTest)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
    }

    /// <summary>
    /// The file holds the type on its first line and the unit on its second, then one step per line
    /// as fields split on ';'.
    /// </summary>
    public class ProtocolliOnCSV
    {
        const string fldSeparator = ";";
        const string lnSeparator = "\n";

        public ProtocolliOnCSV()
        {
        }

        /// <summary>
        /// A missing file returns an empty protocol with no name or path.
        /// </summary>
        public TestProtocollo LoadFromFile(string filePath)
        {//Create an empty test
            TestProtocollo ret = new TestProtocollo();

            if (File.Exists(filePath))
            {
                // The name comes from the file name, so "Ramp.csv" becomes "Ramp".
                ret.Nome = Path.GetFileNameWithoutExtension(filePath);
                ret.FilePath = filePath;

                string filecontent = FilesManagement.ContentOfFile(filePath);
                string[] linesList = FilesManagement.SplitList(filecontent, lnSeparator);

                if (linesList != null && linesList.Length > 0)
                {
                    ret.Tipo = linesList[0].Trim();

                    if (linesList.Length > 1)
                        ret.UnitaDiMisura = linesList[1].Trim();

                    // Step lines start at the third line. A line with fewer than two fields, or
                    // whose numbers fail to convert, is skipped without error.
                    for (int index1 = 2; index1 < linesList.Length; index1++)
                    {
                        string[] vSplit1 = FilesManagement.SplitList(linesList[index1], fldSeparator);

                        if (vSplit1 != null && vSplit1.Length >= 2)
                        {
                            FaseTest ft = new FaseTest();

                            try
                            {
                                int seconds = Convert.ToInt32(vSplit1[0]);

                                ft.Duration = seconds;

                                // A Bike protocol or a two-field line reads only Load. Otherwise
                                // the second field is Speed, parsed with the invariant culture so
                                // "8.5" works in any locale, and the third is Load, read as a
                                // whole number.
                                if (ret.Tipo == "Bike" || vSplit1.Length == 2)
                                {

                                    ft.Load = Convert.ToInt32(vSplit1[1]);
                                }
                                else
                                {
                                    ft.Speed = (float)Convert.ToDouble(vSplit1[1], System.Globalization.CultureInfo.InvariantCulture);
                                    ft.Load = Convert.ToInt32(vSplit1[2]);
                                }

                                ret.Step.Add(ft);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Treadmill protocols write duration, speed and load on each line, and other types write
        /// duration and load. Each field ends with ';', so a treadmill step reads "60;8.5;2;".
        /// </summary>
        public void SaveToFile(TestProtocollo pr, string filePath)
        {
            StringBuilder filecontent = new StringBuilder();

            filecontent.Append(pr.Tipo);
            filecontent.Append(lnSeparator);

            filecontent.Append(pr.UnitaDiMisura);
            filecontent.Append(lnSeparator);

            foreach (FaseTest ft in pr.Step)
            {
                if (pr.Tipo == "Treadmill")
                {
                    AppendSafeField(filecontent, ft.Duration.ToString());
                    // Speed is formatted in the current culture, so a comma decimal is turned into
                    // a point to match the invariant-culture parse in LoadFromFile.
                    AppendSafeField(filecontent, ft.Speed.ToString().Replace(",", "."));
                    AppendSafeField(filecontent, ft.Load.ToString());
                }
                else
                {
                    AppendSafeField(filecontent, ft.Duration.ToString());
                    AppendSafeField(filecontent, ft.Load.ToString());
                }

                filecontent.Append(lnSeparator);
            }

            FilesManagement.WriteContentAsFile(filePath, filecontent.ToString());
        }
        /// <summary>
        /// Replaces ';' with '.' and newline with a space inside the value so it cannot split a
        /// field or a line, then ends the field with ';'.
        /// </summary>
        private void AppendSafeField(StringBuilder sb, String inputField)
        {
            sb.Append(inputField.Replace(fldSeparator, ".").Replace(lnSeparator, " "));
            sb.Append(fldSeparator);
        }
    }

    /// <summary>
    /// Per-machine limits; each setter raises PropertyChanged with the property name.
    /// </summary>
    public class DatiMacchina : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
                this.NotifyPropertyChanged("Code");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        public int SpeedMax
        {
            get
            {
                return speedMax;
            }
            set
            {
                speedMax = value;
                this.NotifyPropertyChanged("SpeedMax");
            }
        }
        public int InclineMin
        {
            get
            {
                return inclineMin;
            }
            set
            {
                inclineMin = value;
                this.NotifyPropertyChanged("InclineMin");
            }
        }

        public int InclineMax
        {
            get
            {
                return inclineMax;
            }
            set
            {
                inclineMax = value;
                this.NotifyPropertyChanged("InclineMax");
            }
        }

        public DatiMacchina()
        {
        }

        private void NotifyPropertyChanged(String name)
        {
            if (null != this.PropertyChanged)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private string code;
        private string name;
        private int speedMax;
        private int inclineMin;
        private int inclineMax;
    }

    public class DatiMacchine : System.Collections.CollectionBase
    {
        public DatiMacchine()
        {
        }

        public void Add(DatiMacchina tm)
        {
            List.Add(tm);
        }
        public DatiMacchina this[int index]
        {
            get
            {
                return (DatiMacchina)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
    }
}
