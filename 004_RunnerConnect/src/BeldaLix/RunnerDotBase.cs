/*
 * Base for a connected exercise machine. It maps incoming commands to test actions, keeps the test
 * clock, derives values such as VO2Max, METs and heart-rate alarms from the shared Variables, and
 * logs time series that end up in a per-patient CSV file. OnCall sends each method name to a
 * virtual handler, many of them empty in the base class. Start, pause and stop work through
 * ExTime, PauseTime and StartTime: log timestamps are moved back by the paused time, and StartTime
 * names the CSV file. ApplicaDelta scales the remaining protocol steps of MyTest by a percentage
 * into MyTestDelta. OnTick rewrites the CSV about every 30 seconds during a test, and OnStopTest
 * writes it once more and deletes its backup copy.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Norrozo;
using Microsoft.Win32;

namespace BeldaLix
{
    public class RunnerDotBase:Dot
    {
        /// <summary>
        /// Per-test log of measured series keyed by name. OnStartTest replaces it with an empty one
        /// for a fresh test, and ExportCSV writes it out.
        /// </summary>
        public MeasuresLog Log = null;

        /// <summary>
        /// Backing field for Engine. The constructor fills it, and the summaries and the CSV export
        /// read its dictionary, units and time formatting.
        /// </summary>
        RunnerKernel ce=null;
        public RunnerKernel Engine
        {
            get
            {
                return ce;
            }
            set
            {
                ce = value;
            }
        }


        /// <summary>
        /// Running exercise time. RecalcTimeEsercizio grows it and ResetTimeEsercizio clears it.
        /// </summary>
        public TimeSpan ExTime = TimeSpan.Zero;
        /// <summary>
        /// Total time spent paused in this test. LogVariable subtracts it from each sample's
        /// timestamp, so the log shows no gap where the test was paused.
        /// </summary>
        public TimeSpan PauseTime = TimeSpan.Zero;

        /// <summary>
        /// Set by OnPauseTest. On resume, OnStartTest adds the span from this moment to now to
        /// PauseTime.
        /// </summary>
        public DateTime PauseStartTime = DateTime.Now;
        /// <summary>
        /// Point up to which ExTime has been counted. OnStartTest moves it to now, so time before a
        /// start or spent paused is never added to ExTime.
        /// </summary>
        public DateTime LastReadExTime = DateTime.Now;
        /// <summary>
        /// Time of the last autosave check in OnTick.
        /// </summary>
        public DateTime LastSaveExTime = DateTime.Now;
        public DateTime LastLogTime = DateTime.Now;
        /// <summary>
        /// Set at a fresh start and used in the CSV and backup file names, so every export of one
        /// test goes to the same file.
        /// </summary>
        public DateTime StartTime = RunnerConstants.StartTimeZero;
        /// <summary>
        /// Seconds added to TimeSec only, never to TimeSecReg. It is set by SetTestStep when that
        /// command carries timeoffset, and cleared by ResetTimeEsercizio.
        /// </summary>
        public int TimeExOffset = 0;

        public int minWatt = 0;
        /// <summary>
        /// These maxima are the caps ApplicaDelta applies: speedMax for treadmill speed,
        /// elevationMax for treadmill load and maxWatt for bike load.
        /// </summary>
        public int speedMax = 250;
        public int elevationMin = 0;
        public int elevationMax = 160;
        public int maxWatt = 600;
        public string tipoBelt = string.Empty;
        public string tipoBike = string.Empty;

        /// <summary>
        /// Raised by OnSetDeltaExDelta after the remaining steps are rescaled.
        /// </summary>
        public bool NeedRefreshStep = false;

        /// <summary>
        /// MyTest holds the protocol as loaded and is the base that ApplicaDelta reads; MyTestDelta
        /// receives the scaled steps. OnStopTest names both STOPTEST.
        /// </summary>
        public TestProtocollo MyTest = new TestProtocollo();
        public TestProtocollo MyTestDelta = new TestProtocollo();

        public int BorgMin = 0;
        public int BorgMax = 10;



        /// <summary>
        /// Creates the log, then the kernel with setup.txt from the folder of the running
        /// executable, then the language dictionary. The dictionary comes after the setup, so its
        /// file name uses Engine.Lingua as it stands then; with Lingua "it" the file read is
        /// msg-it.txt in the same folder.
        /// </summary>
        public RunnerDotBase(string dotName)
            : base(dotName)
        {
            Log = new MeasuresLog();
            if (Engine == null)
            {
                Engine = new RunnerKernel();
                string fullPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "setup.txt");
                Engine.LoadSetup(fullPath);
            }
            string dictFile = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format("msg-{0}.txt", Engine.Lingua));
            Engine.Dictionary = new Norrozo.LanguageDictionary(dictFile);




        }



        /// <summary>
        /// Registers the dot's variables with their starting text values. Started 0 is what
        /// OnStartTest treats as a fresh test, and TestStep -1 matches the value ResetTimeEsercizio
        /// writes back.
        /// </summary>
        public override void OnInstall()
        {
            base.OnInstall();
            Variables.Add("Port", Name);
            Variables.Add("Time", "00:00:00");
            Variables.Add("StartTime", "00:00:00");
            Variables.Add("TimeSec", "0");
            Variables.Add("TimeSecReg", "0");
            Variables.Add("Started", "0");
            Variables.Add("TestStep", "-1");
            Variables.Add("Stopped", "0");
            Variables.Add("Beep", "0");
            Variables.Add("Borg", "0");
            Variables.Add("BorgSet", "0");
            Variables.Add("DeltaEx", "0");
            Variables.Add("DeltaExSet", "0");
            Variables.Add("Work", "0");

            Variables.Add("RiepilogoEx", "");

            Variables.Add("LimiteMaxSet", "0");
            Variables.Add("LimiteMax", "--");
            Variables.Add("PatientGender", "-");

            Variables.Add("NoConnect", "0");
            Variables.Add("NeedAggiorna", "0");
            Variables.Add("AllarmeFungo", "0");


        }

        /// <summary>
        /// Dispatches on the method parameter to one handler. An unknown name, or a command without
        /// method, runs no handler. base.OnCall runs after the handler in every case, and its
        /// result is returned. Each numeric argument comes from its own named parameter: for
        /// example SetBorg reads borg, SetDeltaEx reads deltaex and SetLimiteMax reads
        /// LimiteMaxSet.
        /// </summary>
        public override string OnCall(DotLangCmd cmd)
        {
            if (cmd.ContainsParameter("method"))
            {
                string method = cmd.StringParameter("method");
                if (method == "StartTest")
                {
                    OnStartTest();
                }
                else
                    if (method == "StopTest")
                    {
                        OnStopTest();
                    }
                    else
                        if (method == "PauseTest")
                        {
                            OnPauseTest();
                        }
                        else
                            if (method == "SetSpeed")
                            {
                                // SetSpeed carries a delta, so it reaches OnSetSpeedDelta;
                                // OnSetSpeed is not reached from here.
                                OnSetSpeedDelta(cmd.IntParameter("delta"));
                            }
                            else
                                if (method == "SetElevation")
                                {
                                    OnSetElevationDelta(cmd.IntParameter("delta"));
                                }
                                else
                                    if (method == "SetWatt")
                                {
                                    OnSetWatt(cmd.IntParameter("watt"));
                                }
                                else
                                    if (method == "SetWattDelta")
                                    {
                                        OnSetWattDelta(cmd.IntParameter("delta"));
                                    }
                                    else
                                        if (method == "SetBorg")
                                        {
                                            OnSetBorg(cmd.IntParameter("borg"));
                                        }
                                        else
                                            if (method == "SetBorgDelta")
                                            {
                                                OnSetBorgDelta(cmd.IntParameter("delta"));
                                            }
                                            else
                                                if (method == "SetDeltaEx")
                                                {
                                                    OnSetDeltaEx(cmd.IntParameter("deltaex"));
                                                }
                                                else
                                                    if (method == "SetDeltaExDelta")
                                                    {
                                                        OnSetDeltaExDelta(cmd.IntParameter("delta"));
                                                    }
                                                    else
                                                        if (method == "SetLimiteMax")
                                                        {
                                                            OnSetLimiteMax(cmd.IntParameter("LimiteMaxSet"));
                                                        }
                                                        else
                                                            if (method == "SetLimiteMaxOffOn")
                                                            {
                                                                OnSetLimiteMaxOffOn();
                                                            }
                                                            else
                                                                if (method == "SetLimiteMaxDelta")
                                                                {
                                                                    OnSetLimiteMaxDelta(cmd.IntParameter("delta"));
                                                                }
                                                                else
                                                                    if (method == "SetTestStep")
                                                                    {

                                                                        // The offset is stored before OnSetTestStep runs and
                                                                        // is kept unchanged when the command has none, so
                                                                        // later RecalcTimeEsercizio calls add it to TimeSec.
                                                                        if (cmd.ContainsParameter("timeoffset"))
                                                                        {
                                                                            this.TimeExOffset = cmd.IntParameter("timeoffset");
                                                                        }
                                                                        OnSetTestStep(cmd.IntParameter("step"), cmd.DoubleParameter("speed"), cmd.DoubleParameter("elevation"));
                                                                    }
                                                                    else
                                                                        if (method == "StopMachine")
                                                                        {
                                                                            OnStopMachine();
                                                                        }
            }
            return base.OnCall(cmd);
        }

        /// <summary>
        /// Adds the time since LastReadExTime to ExTime only once at least 200 ms have passed. A
        /// shorter gap is left to build up, because LastReadExTime stays where it was, so no time
        /// is lost. Example: ExTime 125.7 s and TimeExOffset 60 give Time 00:02:05, TimeSec 185 and
        /// TimeSecReg 125.
        /// </summary>
        protected void RecalcTimeEsercizio()
        {
            if ((DateTime.Now - this.LastReadExTime).TotalMilliseconds >= 200)
            {
                this.ExTime = this.ExTime + (DateTime.Now - this.LastReadExTime);
                this.LastReadExTime = DateTime.Now;
            }
            // Only the Hours, Minutes and Seconds components are shown, so whole days do not
            // appear in Time.
            WriteVariable("Time", string.Format("{0:D2}:{1:D2}:{2:D2}", ExTime.Hours, ExTime.Minutes, ExTime.Seconds));
            WriteVariable("TimeSec", ((int)(ExTime.TotalSeconds) + this.TimeExOffset).ToString());
            WriteVariable("TimeSecReg", ((int)(ExTime.TotalSeconds)).ToString());
        }


        /// <summary>
        /// Clears the clock and offset and writes the idle values back, including Started 0, which
        /// OnStartTest reads as the start of a fresh test.
        /// </summary>
        protected void ResetTimeEsercizio()
        {
            this.ExTime = TimeSpan.Zero;
            this.TimeExOffset = 0;
            WriteVariable("Started", "0");
            WriteVariable("Time", "00:00:00");
            WriteVariable("TimeSec", "0");
            WriteVariable("TimeSecReg", "0");
            WriteVariable("TestStep", "-1");
        }



        protected virtual void RecalcVO2Max()
        {
            // Each Recalc method does its reads and its write while holding the lock on Variables.
            lock (Variables)
            {
                try
                {
                    if (Variables.Contains("TimeSecReg"))
                        if (Variables.Contains("PatientGender"))
                        {
                            string gender = Variables["PatientGender"].ToString().Trim().ToUpper();
                            // The registered time, without TimeExOffset, is converted to minutes.
                            double T_MIN = Convert.ToDouble(Variables["TimeSecReg"]) / 60.0;
                            if (gender == "M")
                            {
                                // Example with 10 minutes: 14.8 - 13.79 + 45.1 - 12 gives 34.110.
                                double VO2Max = 14.8 - 1.379 * T_MIN + 0.451 * T_MIN * T_MIN - 0.012 * T_MIN * T_MIN * T_MIN;
                                Variables["VO2Max"] = VO2Max.ToString("0.000");
                            }
                            else
                                if (gender == "F")
                                {
                                    // Example with 10 minutes: 4.38 * 10 - 3.9 gives 39.900. Any
                                    // gender other than M or F, after trimming and upper-casing,
                                    // gives 0.000, as do a missing variable and a failed
                                    // conversion.
                                    double VO2Max = 4.38 * T_MIN - 3.9;
                                    Variables["VO2Max"] = VO2Max.ToString("0.000");
                                }
                                else
                                    Variables["VO2Max"] = "0.000";
                        }
                        else
                            Variables["VO2Max"] = "0.000";
                    else
                        Variables["VO2Max"] = "0.000";
                }
                catch
                {
                    Variables["VO2Max"] = "0.000";
                }
            }
        }

        /// <summary>
        /// Writes METs as Calories divided by PatientWeight and by minutes of registered time.
        /// Example: 120 kcal, 60 kg and 10 minutes give 0.200. With zero time or weight, or a
        /// missing variable, METs keeps its old value; only a failed conversion sets it to 0.
        /// </summary>
        protected virtual void RecalcMETs()
        {
            lock (Variables)
            {
                try
                {
                    if (Variables.Contains("TimeSecReg"))
                        if (Variables.Contains("Calories"))
                            if (Variables.Contains("PatientWeight"))
                            {
                                double T_MIN = Convert.ToDouble(Variables["TimeSecReg"]) / 60.0;
                                double W = Convert.ToDouble(Variables["PatientWeight"]);
                                double C = Convert.ToDouble(Variables["Calories"]);
                                if (T_MIN > 0 && W > 0)
                                {
                                    double VO2Max = C / W / T_MIN;
                                    Variables["METs"] = VO2Max.ToString("0.000");
                                }
                            }
                }
                catch
                {
                    Variables["METs"] = "0";
                }
            }
        }

        /// <summary>
        /// Sets AlarmCardio to 1 when Bpm is under 40 or above PatientMaxCardio, and otherwise to
        /// an empty string. It acts only when Bpm and both limits are present and above 0;
        /// PatientMinCardio takes part only in that check. Example: with max 150, Bpm 155 gives 1
        /// and Bpm 120 gives an empty string.
        /// </summary>
        protected virtual void RecalcCardioAlarm()
        {
            lock (Variables)
            {
                try
                {
                    if (Variables.Contains("Bpm"))
                        if (Variables.Contains("PatientMinCardio"))
                            if (Variables.Contains("PatientMaxCardio"))
                            {
                                int bpm = Convert.ToInt32(Variables["Bpm"]);
                                int min = Convert.ToInt32(Variables["PatientMinCardio"]);
                                int max = Convert.ToInt32(Variables["PatientMaxCardio"]);
                                if (bpm > 0 && min > 0 && max > 0)
                                {
                                    Variables["AlarmCardio"] = (bpm < 40 || bpm > max) ? "1" : "";
                                }
                            }
                }
                catch
                {
                    Variables["AlarmCardio"] = "";
                }
            }
        }

        /// <summary>
        /// Mirrors the given state into AllarmeFungo as 1 or 0, but only once OnInstall has
        /// registered it. An error only prints to the debug output.
        /// </summary>
        protected virtual void SetAllarmeFungo(bool statoFungo)
        {
            lock (Variables)
            {
                try
                {
                    if (Variables.Contains("AllarmeFungo"))
                    {
                        Variables["AllarmeFungo"] = statoFungo ? "1" : "0";
                    }
                }
                catch
                {
                    Debug.Print("Errore nel SetAllarmeFungo!!!");
                }
            }
        }

        /// <summary>
        /// Writes Work from Paziente.CalcolaLavoroIstantaneo with Bpm and PatientAge. It needs all
        /// four variables present and max and age above 0, and adds Work first if it is missing.
        /// </summary>
        protected virtual void RecalcLavoroIstantaneo()
        {
            lock (Variables)
            {
                try
                {
                    if (Variables.Contains("Bpm"))
                        if (Variables.Contains("PatientMinCardio"))
                            if (Variables.Contains("PatientMaxCardio"))
                                if (Variables.Contains("PatientAge"))
                                {
                                    int bpm = Convert.ToInt32(Variables["Bpm"]);
                                    int min = Convert.ToInt32(Variables["PatientMinCardio"]);
                                    int max = Convert.ToInt32(Variables["PatientMaxCardio"]);
                                    int age = Convert.ToInt32(Variables["PatientAge"]);
                                    if (!Variables.Contains("Work"))
                                    {
                                        Variables.Add("Work");
                                    }
                                    if (max > 0 && age > 0)
                                    {
                                        Variables["Work"] = Paziente.CalcolaLavoroIstantaneo(bpm, age);
                                    }
                                }
                }
                catch
                {
                    Variables["LavoroIstantaneo"] = "0";
                }
            }
        }

        /// <summary>
        /// Appends the current value of a dot variable as a sample to the named log series,
        /// creating the series with its unit on first use. The timestamp is now minus PauseTime.
        /// Each series decides for itself whether a sample is added, through ElapsedFromLastSample
        /// with 400.0. A failed conversion just drops that sample.
        /// </summary>
        public void LogVariable(string logVariableName, string dotVariableName, string logUdm)
        {
            if (Variables.Contains(dotVariableName))
            {
                DateTime time = DateTime.Now;
                time = time.Add(-PauseTime);
                if (!Log.Contains(logVariableName))
                {
                    Log[logVariableName] = new Measure(logVariableName, logUdm);
                }
                try
                {
                    if (Log[logVariableName].ElapsedFromLastSample(time, 400.0))
                    {
                        if (dotVariableName == "Bpm")
                        {
                            // Bpm readings of 30 or less are not logged.
                            if (Convert.ToInt32(Variables[dotVariableName].ToString()) > 30.0)
                            {
                                Log[logVariableName].Values.add(new Sample(time, Convert.ToDouble(Variables[dotVariableName].ToString())));
                            }
                        }
                        else
                            // Serve per la newspeed: velocità su nastro non ferma a 0.0 quando si ferma
                            if (dotVariableName == "Distance")
                            {
                                // A Distance that cannot be read is logged as -999.9; ExportCSV
                                // writes such negative values as 0.000.
                                Log[logVariableName].Values.add(new Sample(time, Variables.DoubleVariable(dotVariableName, -999.9)));
                            }
                            else
                            {
                                Log[logVariableName].Values.add(new Sample(time, Convert.ToDouble(Variables[dotVariableName].ToString())));
                            }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// On every tick, once 30 seconds have passed since the last check, rewrites the CSV if
        /// Started is above 0 and both PatientID and PatientName are set. LastSaveExTime moves on
        /// even when nothing is written, so the next attempt comes 30 seconds later.
        /// </summary>
        protected override void OnTick()
        {
            base.OnTick();




            if ((DateTime.Now - this.LastSaveExTime).TotalSeconds >= 30.0)
            {

                this.LastSaveExTime = DateTime.Now;
                string id = Variables.StringVariable("PatientID");
                string name = Variables.StringVariable("PatientName");
                int started = Variables.IntVariable("Started", 0);
                if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name) && (started > 0))
                {

                    ExportCSV();
                }
            }



        }

        public virtual void OnStartTest()
        {
            // Started 0 means a fresh test. The summary is cleared, pause time is reset, and a new
            // empty log is created, so samples from the previous test are dropped. Started 2 means
            // resuming from a pause, and the time spent paused is added to PauseTime. Either way
            // the exercise time counts on from now.
            this.LastReadExTime = DateTime.Now;
            // A Started value other than 0 or 2 changes nothing here but LastReadExTime.
            if (Variables.IntVariable("Started", 0) == 0)
            {
                WriteVariable("RiepilogoEx", "");

                this.StartTime = DateTime.Now;
                this.PauseTime = TimeSpan.Zero;
                Log = new MeasuresLog();


                string testName = Variables.StringVariable("TestName");
                // Without a TestName the previous MyTest is kept. After an earlier OnStopTest its
                // Nome is STOPTEST, and ExportCSV falls back to MANUALE only when Nome is empty.
                if (!string.IsNullOrEmpty(testName))
                {
                    testName = testName.Trim();
                    ProtocolliOnCSV pr = new ProtocolliOnCSV();
                    // The file is TestName plus .pro and is read once for each field, so MyTest
                    // and MyTestDelta are filled by separate loads.
                    MyTest = pr.LoadFromFile(string.Format("{0}.pro", testName));
                    MyTestDelta = pr.LoadFromFile(string.Format("{0}.pro", testName));
                }

            }
            else if (Variables.IntVariable("Started", 0) == 2)
            {
                PauseTime = PauseTime + (DateTime.Now - this.PauseStartTime);
            }
        }

        /// <summary>
        /// Writes the final CSV, then deletes its .tmp backup, then renames both protocols to
        /// STOPTEST. The rename has to come last: ExportCSV and RemoveTempCSV build the file name
        /// from MyTest.Nome, so renaming first would point both at a different file. A null
        /// protocol is replaced by an empty one before it is renamed.
        /// </summary>
        public virtual void OnStopTest()
        {
            ExportCSV();
            RemoveTempCSV();
            if (null == this.MyTest) this.MyTest = new TestProtocollo();
            this.MyTest.Nome = "STOPTEST";
            if (null == this.MyTestDelta) this.MyTestDelta = new TestProtocollo();
            this.MyTestDelta.Nome = "STOPTEST";
        }

        /// <summary>
        /// Only records when the pause began; OnStartTest adds the pause length on resume when
        /// Started is 2. A second call before resuming moves that start time forward.
        /// </summary>
        public virtual void OnPauseTest()
        {
            PauseStartTime = DateTime.Now;
        }

        /// <summary>
        /// Hook for subclasses that does nothing in the base. OnCall sends SetSpeed here with its
        /// delta parameter.
        /// </summary>
        public virtual void OnSetSpeedDelta(int deltaValue)
        {
        }

        /// <summary>
        /// Hook for subclasses. Nothing in this class calls it.
        /// </summary>
        public virtual void OnSetSpeed(int newValue)
        {
        }

        /// <summary>
        /// Hook for subclasses, reached by SetElevation with its delta parameter.
        /// </summary>
        public virtual void OnSetElevationDelta(int newValue)
        {
        }

        /// <summary>
        /// Hook for subclasses. By the time it runs, OnCall has already stored any timeoffset.
        /// </summary>
        public virtual void OnSetTestStep(int step, double speedValue, double elevationValue)
        {
        }

        /// <summary>
        /// Hook for SetWatt, which passes an absolute watt value.
        /// </summary>
        public virtual void OnSetWatt(int newValue)
        {
        }

        /// <summary>
        /// Hook for SetWattDelta.
        /// </summary>
        public virtual void OnSetWattDelta(int deltaValue)
        {
        }

        /// <summary>
        /// The base only marks Stopped as 1.
        /// </summary>
        public virtual void OnStopMachine()
        {
            WriteVariable("Stopped", "1");
        }
        /// <summary>
        /// Hook for SetBorg. The base stores nothing.
        /// </summary>
        public virtual void OnSetBorg(int newValue)
        {
        }
        /// <summary>
        /// Rescales the protocol by delta percent from the step at totaleSec to the end. It always
        /// starts from MyTest, so repeated calls do not compound, and earlier steps in MyTestDelta
        /// keep their values. Example: Load 100 with delta 20 gives 120, and with delta -30 gives
        /// 70. Only the upper end is capped. MyTestDelta must have at least as many steps as
        /// MyTest.
        /// </summary>
        public void ApplicaDelta(int delta, int totaleSec)
        {
            if (null == this.MyTest) return;

            int stepVero = MyTest.FindStepIndex(totaleSec);
            for (int i = stepVero; i < MyTest.Step.Count; i++)
            {
                float v;
                // A BIKE protocol scales only Load, capped at maxWatt. Any other Tipo scales Load
                // capped at elevationMax and Speed capped at speedMax. Example: Speed 240 with
                // delta 10 gives 264, which is written as 250.
                if (MyTest.Tipo.ToUpper() == "BIKE")
                {
                    v = MyTest.Step[i].Load + ((MyTest.Step[i].Load * delta) / 100.0f);
                    if (v > maxWatt)
                    {
                        v = maxWatt;
                    }

                    MyTestDelta.Step[i].Load = v;
                }
                else
                {
                    v = MyTest.Step[i].Load + ((MyTest.Step[i].Load * delta) / 100.0f);
                    if (v > elevationMax)
                    {
                        v = elevationMax;
                    }
                    MyTestDelta.Step[i].Load = v;


                    v = MyTest.Step[i].Speed + ((MyTest.Step[i].Speed * delta) / 100.0f);
                    if (v > speedMax)
                    {
                        v = speedMax;
                    }
                    MyTestDelta.Step[i].Speed = v;
                }
            }
        }
        /// <summary>
        /// Stores the absolute percentage and applies it from the current TimeSec, which includes
        /// TimeExOffset. NeedRefreshStep is not touched here.
        /// </summary>
        public virtual void OnSetDeltaEx(int newValue)
        {
            WriteVariable("DeltaExSet", newValue.ToString());
            ApplicaDelta(newValue, Variables.IntVariable("TimeSec", 0));
        }

        public virtual void OnSetLimiteMaxOffOn()
        {
        }

        /// <summary>
        /// A negative value clears LimiteMaxSet to an empty string. Zero and above are stored as
        /// given, with no upper clamp here.
        /// </summary>
        public virtual void OnSetLimiteMax(int newValue)
        {
            if (newValue < 0)
            {
                WriteVariable("LimiteMaxSet", "");

            }
            else
            {
                WriteVariable("LimiteMaxSet", newValue.ToString());
            }
        }


        /// <summary>
        /// Adds the delta and clamps the result to 0..100; for example, 95 plus 10 stores 100. When
        /// LimiteMaxSet is empty after a negative OnSetLimiteMax, the conversion fails, the catch
        /// absorbs the error and nothing changes.
        /// </summary>
        public virtual void OnSetLimiteMaxDelta(int deltaValue)
        {
            if (Variables.Contains("LimiteMaxSet"))
            {
                try
                {
                    int old = Convert.ToInt32(Variables["LimiteMaxSet"].ToString());
                    old = old + deltaValue;
                    old = Math.Max(old, 0);
                    old = Math.Min(old, 100);
                    WriteVariable("LimiteMaxSet", old.ToString());
                }
                catch
                {
                }
            }
        }


        public virtual void OnSetBorgDelta(int deltaValue)
        {
        }
        /// <summary>
        /// Adds the delta to DeltaExSet, clamps the result to -100..100, rescales the remaining
        /// steps with it and raises NeedRefreshStep. Example: 95 plus 10 gives 100, while -100
        /// brings every remaining load and speed to 0. A stored value that does not parse leaves
        /// everything unchanged.
        /// </summary>
        public virtual void OnSetDeltaExDelta(int deltaValue)
        {
            if (Variables.Contains("DeltaExSet"))
            {
                try
                {
                    int old = Convert.ToInt32(Variables["DeltaExSet"].ToString());
                    old = old + deltaValue;
                    old = Math.Max(old, -100);
                    old = Math.Min(old, 100);
                    WriteVariable("DeltaExSet", old.ToString());
                    ApplicaDelta(old, Variables.IntVariable("TimeSec", 0));
                    NeedRefreshStep = true;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Deletes the .tmp backup that ExportCSV leaves beside the CSV. To find it, it must use
        /// the same patient folder, test name and type, and StartTime as that export.
        /// </summary>
        public void RemoveTempCSV()
        {
            string id = Variables.StringVariable("PatientID");
            string name = Variables.StringVariable("PatientName");
            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name))
            {
                string directory = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV");
                directory = Path.Combine(directory, id + "-" + name);
                string testName = this.MyTest.Nome;
                string testType = this.MyTest.Tipo;
                if (string.IsNullOrEmpty(testName))
                {
                    testName = "MANUALE";
                }
                if (string.IsNullOrEmpty(testType))
                {
                    testType = "NONE";
                }
                // id and name are strings, so D4 and D2 leave them as they are. The result is
                // id-name-type-test-year-month-day-hour-minute-second.csv, with month, day and
                // time parts padded to two digits.
                string fileName = Path.Combine(directory, string.Format("{0:D4}-{1:D2}-{2}-{3}-{4:D2}-{5:D2}-{6:D2}-{7:D2}-{8:D2}-{9:D2}.csv", id, name, testType, testName, StartTime.Year, StartTime.Month, StartTime.Day, StartTime.Hour, StartTime.Minute, StartTime.Second));

                if (File.Exists(fileName + ".tmp"))
                {
                    File.Delete(fileName + ".tmp");
                }
            }
        }

        /// <summary>
        /// A copy of a logged series (null when it is not logged), which the summary filters
        /// without changing the samples that ExportCSV writes row by row.
        /// </summary>
        Measure CopyOfLog(string key)
        {
            Measure measure = Log[key];
            if (measure == null) return null;
            Measure copy = new Measure(measure.Name, measure.Udm);
            foreach (Sample sample in measure.Values)
                copy.Values.add(sample);
            return copy;
        }

        /// <summary>
        /// Builds the heart-rate summary line as the translated name and unit, then min, max and
        /// average. Example: readings 35, 80 and 120 give min 80, max 120 and avg 100, because the
        /// 35 is dropped.
        /// </summary>
        public string GetBpmForRiepilogo()
        {
            if (Log.Contains("Bpm"))
            {
                var bpm = CopyOfLog("Bpm");
                if (bpm != null)
                    if (bpm.Values.Count > 0)
                    {
                        // Readings below 40 are removed from a copy of the series before min,
                        // max and average are taken, so the log that ExportCSV writes keeps them.
                        for (int i = bpm.Values.Count - 1; i >= 0; i--)
                        {
                            if (bpm.Values[i].Value < 40)
                            {
                                bpm.Values.RemoveAt(i);
                            }
                        }

                        // The average is already text from ToString("0"), so the 0.0 in the format
                        // string has no effect and it shows without decimals.
                        return string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(bpm.Name), bpm.CalcMinValue().ToString("0"), bpm.CalcMaxValue().ToString("0"), bpm.CalcAverageValue().ToString("0"), Engine.Dictionary.Text("bpm"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                    }
            }
            return ("Bpm value non found");
        }

        public string GetSpeedForRiepilogo(float minVal)
        {
            if (Log.Contains("Speed"))
            {
                var speed = CopyOfLog("Speed");
                if (speed != null)
                    if (speed.Values.Count > 0)
                    {
                        // Values under minVal are removed from the copy. Speed is shown in tenths,
                        // so a stored 125 is shown as 12.5.
                        for (int i = speed.Values.Count - 1; i >= 0; i--)
                        {
                            if (speed.Values[i].Value < minVal)
                            {
                                speed.Values.RemoveAt(i);
                            }
                        }
                        // The unit label is Engine.UnitaDiMisura passed through the dictionary,
                        // and the min, max and average labels are translated as well.
                        return string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(speed.Name), (speed.CalcMinValue() / 10.0).ToString("0.0"), (speed.CalcMaxValue() / 10.0).ToString("0.0"), (speed.CalcAverageValue() / 10.0).ToString("0.0"), Engine.Dictionary.Text(Engine.UnitaDiMisura), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                    }
            }
            return ("Speed value not found");
        }

        /// <summary>
        /// Uses the same filtering and tenths scaling as the speed summary, with % as the unit: a
        /// stored 35 shows as 3.5.
        /// </summary>
        public string GetElevationForRiepilogo(float minVal)
        {
            if (Log.Contains("Elevation"))
            {
                var elev = CopyOfLog("Elevation");
                if (elev != null)
                    if (elev.Values.Count > 0)
                    {
                        for (int i = elev.Values.Count - 1; i >= 0; i--)
                        {
                            if (elev.Values[i].Value < minVal)
                            {
                                elev.Values.RemoveAt(i);
                            }
                        }
                        return string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(elev.Name), (elev.CalcMinValue() / 10.0).ToString("0.0"), (elev.CalcMaxValue() / 10.0).ToString("0.0"), (elev.CalcAverageValue() / 10.0).ToString("0.0"), Engine.Dictionary.Text("%"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                    }
            }
            return ("Elevation value not found");
        }

        public string GetRpmForRiepilogo()
        {
            if (Log.Contains("Rpm"))
            {
                var rpm = CopyOfLog("Rpm");
                if (rpm != null)
                    if (rpm.Values.Count > 0)
                    {
                        // Zero and negative rpm are removed from the copy before the statistics
                        // are computed.
                        for (int i = rpm.Values.Count - 1; i >= 0; i--)
                        {
                            if (rpm.Values[i].Value <= 0)
                            {
                                rpm.Values.RemoveAt(i);
                            }
                        }

                        // The average keeps one decimal, while min and max are whole numbers.
                        return string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(rpm.Name), rpm.CalcMinValue().ToString("0"), rpm.CalcMaxValue().ToString("0"), rpm.CalcAverageValue().ToString("0.0"), Engine.Dictionary.Text("rpm"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                    }
            }
            return ("Rpm value not found");
        }

        /// <summary>
        /// Calories are summarised from the log itself, with no filtering and so no copy.
        /// </summary>
        public string GetCaloriesForRiepilogo()
        {
            if (Log.Contains("Calories"))
            {
                var ber = Log["Calories"];
                if (ber != null)
                    return string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text(ber.Name), ber.CalcMinValue().ToString("0.0"), ber.CalcMaxValue().ToString("0.0"), ber.CalcAverageValue().ToString("0.0"), Engine.Dictionary.Text("kcal"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
            }
            return ("Calories value not found");
        }

        /// <summary>
        /// Only the largest Distance sample is shown, under the untranslated series name. Unlike
        /// the other summaries, this one does not check Log.Contains first.
        /// </summary>
        public string GetDistanceForRiepilogo()
        {
            var dist = Log["Distance"];
            if (dist != null)
                return string.Format("{0} ({2}) - {1}", dist.Name, dist.CalcMaxValue().ToString("0.0"), Engine.Dictionary.Text("Km.mt"));
            else return ("Distance value not found");
        }

        /// <summary>
        /// The line is labelled with the translated words Load and Watt rather than with the series
        /// name.
        /// </summary>
        public string GetWattForRiepilogo(float minVal)
        {
            var watt = CopyOfLog("Watt");
            if (watt != null)
            {
                if (watt.Values.Count > 0)
                {
                    // Loads under minVal are removed from the copy before the statistics are
                    // computed.
                    for (int i = watt.Values.Count - 1; i >= 0; i--)
                    {
                        if (watt.Values[i].Value < minVal)
                        {
                            watt.Values.RemoveAt(i);
                        }
                    }
                    return string.Format("{0} ({4}) - {5}: {1} {6}: {2} {7}: {3:0.0}", Engine.Dictionary.Text("Load"), watt.CalcMinValue().ToString("0.0"), watt.CalcMaxValue().ToString("0.0"), watt.CalcAverageValue().ToString("0.0"), Engine.Dictionary.Text("Watt"), Engine.Dictionary.Text("min"), Engine.Dictionary.Text("max"), Engine.Dictionary.Text("avg"));
                }
            }
            return ("Watt value not found");
        }

        /// <summary>
        /// Rewrites the whole CSV for the current test from the log: a header row of series names,
        /// a row of translated units, then data rows driven by the TimeSecReg series. Cells are
        /// separated by ';', so any ';' in a name or unit becomes '_', and decimal commas in values
        /// become dots. Nothing is written while the log is empty or PatientID or PatientName is
        /// missing.
        /// </summary>
        public void ExportCSV()
        {
            string id = Variables.StringVariable("PatientID");
            string name = Variables.StringVariable("PatientName");
            if (Log.Count > 0 && !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name))
            {
                // The log's lock is held while it is read and while Distance samples are clamped.
                lock (Log)
                {
                    // Intestazione nomi

                    var stb = new StringBuilder();
                    var stbRighe = new StringBuilder();

                    string ultimaChiave = string.Empty;
                    foreach (string key in Log.Keys)
                    {
                        // The registered time series is headed Time and written as hh:mm:ss
                        // through Engine.GetFormattedTime.
                        if (key.Contains("TimeSecReg"))
                        {

                            stb.Append("Time;");
                        }
                        else
                            // 06/05/2019 Aggiunto sostituzione di ";" con "_".
                        {
                            stb.Append(key.Replace(";", "_"));
                            stb.Append(";");
                        }
                        ultimaChiave = key;
                    }
                    // Rows end with a bare newline, and every cell, the last one included, is
                    // followed by ';'.
                    stb.Append("\n");


                    // Intestazione UdM
                    foreach (string key in Log.Keys)
                    {
                        if (key.Contains("TimeSecReg"))
                        {

                            stb.Append("hh:mm:ss;");
                        }
                        else
                            // 06/05/2019 Aggiunto sostituzione di ";" con "_"
                            // 22/09/2019 Aggiunto sostituzione con la traduzione dell'Udm.
                        {
                            stb.Append(Engine.Dictionary.Text(Log[key].Udm).Replace(";", "_"));
                            stb.Append(";");
                        }
                    }
                    stb.Append("\n");


                    // Scrittura linee

                    string riga = string.Empty;
                    double nuovoValore = 0;
                    double vecchioValore = 0;

                    // Con note
                    string strUltimoVal200 = "0.0";
                    string strNuovoVal200 = "0.0";
                    string ultimoCod = string.Empty;


                    // Each row is built for one sample index but written only when the next
                    // TimeSecReg is larger than the one before; otherwise it is overwritten. The
                    // last row is appended after the loop. Example: times 0, 0, 1, 1, 2 keep the
                    // rows for samples 1, 3 and 4, the last one of each second.
                    for (int i = 0; i < Log["TimeSecReg"].Values.Count; i++)
                    {
                        vecchioValore = nuovoValore;
                        nuovoValore = Log["TimeSecReg"].Values[i].Value;


                        //scrivi riga
                        if (nuovoValore > vecchioValore)
                        {
                            stb.Append(riga);

                            // When a row is written, the current note marker becomes the one later
                            // markers are compared with, and the note header is cleared.
                            ultimoCod = string.Empty;
                            strUltimoVal200 = strNuovoVal200;

                            riga = string.Empty;
                        }
                        riga = string.Empty;

                        // Cells come from the same index i in every series, not from matching
                        // timestamps. A shorter series leaves an empty cell, but ';' is still
                        // added, so the columns stay under their headers.
                        foreach (string key in Log.Keys)
                        {
                            if (i < Log[key].Values.Count)
                            {
                                switch (key)
                                {
                                    case "TimeSecReg":
                                        riga += Engine.GetFormattedTime(Log[key].Values[i].Value);
                                        break;
                                    case "VO2Max":
                                        riga += ((Log[key].Values[i].Value).ToString("0.000").Replace(",", "."));
                                        break;
                                    case "Elevation":
                                        // Elevation and Speed are stored in tenths, so a stored
                                        // 125 is written as 12.5. Speed always gets one decimal.
                                        riga += (((Log[key].Values[i].Value) * 0.1).ToString()).Replace(",", ".");
                                        break;
                                    case "Speed":
                                        riga += (((Log[key].Values[i].Value) * 0.1).ToString("0.0")).Replace(",", ".");
                                        break;
                                    case "METs":
                                        riga += ((Log[key].Values[i].Value).ToString("0.000")).Replace(",", "."); ;
                                        break;
                                    case "Distance":
                                        // Negative distances, such as the -999.9 that LogVariable
                                        // stores for an unreadable value, are set to 0 in the log
                                        // itself, not only in the text.
                                        if (Log[key].Values[i].Value < 0.0)
                                            Log[key].Values[i].Value = 0.0;
                                        riga += ((Log[key].Values[i].Value).ToString("0.000")).Replace(",", ".");
                                        break;
                                    case "Work":
                                        riga += ((Log[key].Values[i].Value).ToString("0.0")).Replace(",", "."); ;
                                        break;
                                    case "Note":

                                        // The Note series holds a marker value. A cell gets a note
                                        // header only when the marker is not 0.0 and differs from
                                        // the one current when the last row was written.
                                        strNuovoVal200 = ((Log[key].Values[i].Value).ToString("0.0")).Replace(",", ".");

                                        // Con note
                                        bool cond7;
                                        if (strNuovoVal200 != "0.0")
                                        {
                                            cond7 = (strNuovoVal200 == strUltimoVal200);
                                        }
                                        else
                                            cond7 = true;


                                        if (!cond7)
                                        {
                                            //scrivi riga Header
                                            string notId = PatientNote.GetNotaIdFromSegnaPostoNota(strNuovoVal200);
                                            DateTime notData = PatientNote.GetNotaDataFromSegnaPostoNota(strNuovoVal200);
                                            string notHead = string.Empty;
                                            try
                                            {
                                                // The header is Cod|, then the note id padded to
                                                // four digits with zeros (7 becomes 0007), then |,
                                                // then the note date. If building it fails, the
                                                // previous header is reused.
                                                notHead = "Cod|" + notId.PadLeft(4, '0') + "|" + notData.ToString();
                                            }
                                            catch
                                            {
                                            }
                                            if (notHead != "")
                                            {
                                                ultimoCod = notHead;
                                            }
                                            riga += (ultimoCod);

                                        }
                                        break;
                                    default:
                                        riga += Log[key].Values[i].Value.ToString().Replace(",", "."); ;
                                        break;
                                }
                            }
                            riga += ";";
                        }
                        riga += "\n";

                    }
                    stb.Append(riga);

                    // Files go to TestCSV/id-name beside the executable, and the folder is created
                    // when missing.
                    string directory = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV");
                    directory = Path.Combine(directory, id + "-" + name);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    string testName = this.MyTest.Nome;
                    string testType = this.MyTest.Tipo;
                    if (string.IsNullOrEmpty(testName))
                    {
                        testName = "MANUALE";
                    }
                    if (string.IsNullOrEmpty(testType))
                    {
                        testType = "NONE";
                    }
                    // Uses the same pattern as RemoveTempCSV, which depends on it to find the
                    // backup.
                    string fileName = Path.Combine(directory, string.Format("{0:D4}-{1:D2}-{2}-{3}-{4:D2}-{5:D2}-{6:D2}-{7:D2}-{8:D2}-{9:D2}.csv", id, name, testType, testName, StartTime.Year, StartTime.Month, StartTime.Day, StartTime.Hour, StartTime.Minute, StartTime.Second));
                    // The existing file is copied to .tmp, overwriting any older copy, before the
                    // new content is written. RemoveTempCSV deletes that copy when the test stops.
                    if (File.Exists(fileName))
                    {
                        File.Copy(fileName, fileName + ".tmp", true);
                    }
                    string res = stb.ToString();
                    Norrozo.FilesManagement.WriteContentAsFile(fileName,  stb.ToString());
                }
            }
        }



    }
}
