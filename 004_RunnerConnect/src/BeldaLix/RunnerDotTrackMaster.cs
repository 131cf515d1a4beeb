/*
 * Drives a treadmill over a serial port through a ProtocolTrackMaster instance. It copies the
 * device's readings into the shared Variables store and sends setpoints back to the device. Each
 * constructor opens the port and sets Started to "0", and OnInstall seeds the default variables.
 * OnTick holds a lock on Variables while it polls the device, at most once per 200 ms, and while
 * Started is 1 it resends the cached speed and elevation every 5 s. The OnSet* handlers clamp
 * their values, store them in SpeedValueToWrite/ElevationValueToWrite and SpeedSet/ElevationSet,
 * and send them at once. OnStartTest sets Started to 1, OnPauseTest to 2 and OnStopTest to 0, and
 * the other handlers branch on that value.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Diagnostics;

namespace BeldaLix
{
    public class RunnerDotTrackMaster : RunnerDotBase
    {
        /// <summary>
        /// Time of the last poll, or of the last user action. OnTick polls only once more than 200
        /// ms have passed, so each setter that resets this value pushes the next poll back.
        /// </summary>
        private DateTime LastRead = DateTime.Now;
        private DateTime LastRead2 = DateTime.Now;
        private DateTime LastWrite = DateTime.Now;
        private DateTime LastCalc = DateTime.Now;

        /// <summary>
        /// Default serial speed. Only the six-argument constructor replaces it, and it must be set
        /// before OpenPort runs because OpenPort reads it.
        /// </summary>
        int baudRate = 4800;

        int lastDistance = 0;

        /// <summary>
        /// Gates the periodic resend in OnTick to once per 5000 ms. The setters reset it, so a
        /// resend never follows a manual change too closely.
        /// </summary>
        private DateTime LastSendSpeedTime = DateTime.Now;

        /// <summary>
        /// The single device channel. The constructors open it and OnUninstall closes it.
        /// </summary>
        ProtocolTrackMaster comm = new ProtocolTrackMaster();

        /// <summary>
        /// Cached setpoints, in the same integer units that IC_SetSpeed/IC_SetElevation receive.
        /// OnTick resends them and copies SpeedValueToWrite into "Speed" on each running poll.
        /// </summary>
        int SpeedValueToWrite = 0;
        int ElevationValueToWrite = 0;

        public RunnerDotTrackMaster(string dotName)
            : base(dotName)
        {
            // The port name comes from the dot name and the baud rate from the default of 4800.
            OpenPort();

            WriteVariable("Started", "0");

        }

        public RunnerDotTrackMaster(string dotName, string tipoMacchina)
            : base(dotName)
        {
            // tipoBelt is published as the "Model" variable by OnInstall.
            this.tipoBelt = tipoMacchina;

            OpenPort();

            WriteVariable("Started", "0");
        }

        /// <summary>
        /// costruttore
        /// </summary>
        /// <param name="dotName"></param>
        /// <param name="tipoMacchina"></param>
        /// <param name="baudRate"></param>
        /// <param name="speedMax"></param>
        /// <param name="elevationMin"></param>
        /// <param name="elevationMax"></param>
        public RunnerDotTrackMaster(string dotName, string tipoMacchina, int baudRate, int speedMax, int elevationMin, int elevationMax)
            : base(dotName)
        {
            // The fields are assigned before OpenPort so that the given baudRate is the one used.
            // speedMax and the elevation limits bound every clamp in the setters.
            this.tipoBelt = tipoMacchina;

            this.baudRate = baudRate;

            this.speedMax = speedMax;
            this.elevationMin = elevationMin;
            this.elevationMax = elevationMax;

            OpenPort();

            WriteVariable("Started", "0");
        }

        /// <summary>
        /// Configures 8 data bits, one stop bit and no parity at baudRate, on the port named after
        /// this dot.
        /// </summary>
        private void OpenPort()
        {
            comm.ComName = Name;
            comm.ComDataBits = 8;
            comm.ComBaudRate = baudRate;
            comm.ComStopBits = System.IO.Ports.StopBits.One;
            comm.ComParity = System.IO.Ports.Parity.None;

            comm.OpenComPort();
        }

        /// <summary>
        /// Inizializza il tappeto
        /// </summary>
        public override void OnInstall()
        {
            base.OnInstall();
            // The fixed-width zero strings are placeholder readings shown until the first poll
            // replaces them.
            Variables.Add("Type", "Treadmill");
            Variables.Add("Model", this.tipoBelt);

            Variables.Add("State", "00");
            Variables.Add("Speed", "0000");
            Variables.Add("SpeedSet", "0000");
            Variables.Add("Elevation", "000");
            Variables.Add("ElevationSet", "000");

            Variables.Add("Bpm", "000");

            Variables.Add("Distance", "0.000");
            Variables.Add("Calories", "0000");
            Variables.Add("Note", "0");

            comm.ComName = this.Name;
        }

        public override void OnUninstall()
        {
            // The pause, reset and stop commands are sent before the port is closed. Afterwards
            // nothing can reach the device.
            comm.IC_SetAutoCoolDown_Pausa();
            comm.IC_ResetDistanceTimeEnergy();
            comm.IC_SetAutoStop();

            comm.CloseComPort();
        }

        protected override void OnTick()
        {
            // Locking Variables keeps the setters and the UI from seeing a poll half-written.
            lock (Variables)
            {
                try
                {
                    // The whole tick is skipped unless more than 200 ms have passed since
                    // LastRead. This throttles both the reads and the 5 s resend check below.
                    if (( DateTime.Now - LastRead).TotalMilliseconds > 200)
                    {
                        // When "NoConnect" is "1", the device reads are skipped, but the resend
                        // block further down still runs.
                        bool noConnect = Variables.Contains("NoConnect") && Variables["NoConnect"].ToString() == "1";
                        if (noConnect == false)
                        {
                            // LastRead is updated before the reads, so a poll that fails still
                            // waits the full 200 ms before the next try.
                            LastRead = System.DateTime.Now;
                            string read = string.Empty;

                            try
                            {
                                // This state is read on every poll whatever the value of Started.
                                // A reply of "-2" raises the alarm, and any other reply clears it.
                                read = comm.StateReq_CurrFungo();
                                Debug.WriteLine("0xCF->" + read + " - Stato:" + Variables.IntVariable("Started", 0));
                                if (read == "-2")
                                {
                                    SetAllarmeFungo(true);
                                }
                                else
                                {
                                    SetAllarmeFungo(false);
                                }



                                // The remaining reads happen only while Started is above 0, which
                                // covers both 1 and 2.
                                if (Variables.IntVariable("Started", 0) > 0)
                                {
                                    read = comm.StateReq_CurrLapTimeOrstageTime(); 

                                    Debug.WriteLine("0xC5->" + read + " - Stato:" + Variables.IntVariable("Started", 0));
                                    // Example: "01:02:03" gives 3 + 2*60 + 1*3600 = 3723.
                                    // TimeSecReg gets 3723 and TimeSec gets 3723 + TimeExOffset. A
                                    // non-numeric part throws to the outer catch, and the rest of
                                    // that poll is lost.
                                    if (read.Contains(":"))
                                    {
                                        string[] lista = read.Split(':');
                                        if (lista.Length == 3)
                                        {
                                            string sec = read.Split(':')[2];
                                            string min = read.Split(':')[1];
                                            string hou = read.Split(':')[0];
                                            int secInt = Convert.ToInt32(sec);
                                            int minInt = Convert.ToInt32(min);
                                            int houInt = Convert.ToInt32(hou);

                                            int totalSec = secInt + (minInt * 60) + (houInt * 3600);
                                            WriteVariable("TimeSec", (totalSec + TimeExOffset));
                                            WriteVariable("TimeSecReg", totalSec);
                                            WriteVariable("Time", read);
                                        }
                                    }

                                    // Each read has its own try, so one failed read leaves its
                                    // variable unchanged without stopping the others.
                                    try
                                    {
                                        // "Speed" shows the cached setpoint here, not a device
                                        // reading. The actual speed is read only in the 5 s block
                                        // below.
                                        WriteVariable("Speed", SpeedValueToWrite);
                                    }
                                    catch { }
                                    try
                                    {
                                        read = comm.StateReq_CurrActualElevation();
                                        WriteVariable("Elevation", read);
                                    }
                                    catch { }


                                    try
                                    {
                                        read = comm.IC_GetBPM();
                                        WriteVariable("Bpm", read);
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        read = comm.StateReq_CurrDistance(); 

                                        // Adds a point after the first character, so "1234"
                                        // becomes "1.234". An empty reply throws and leaves
                                        // Distance unchanged.
                                        read = read.Insert(1, ".");

                                        WriteVariable("Distance", read);

                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        read = comm.StateReq_CurrCalories();
                                        WriteVariable("Calories", read);

                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        read = comm.StateReq_BeltStatus();

                                        WriteVariable("State", read);
                                    }
                                    catch
                                    {
                                    }

                                    // Runs after the new readings are stored, so the alarm and
                                    // work figures use this poll's values.
                                    RecalcCardioAlarm();
                                    RecalcLavoroIstantaneo();


                                    if (Variables.Contains("Speed"))
                                    {
                                        double distance = Variables.DoubleVariable("Speed", 0);
                                        bool needRead = true;

                                        if (needRead)
                                        {
                                            // VO2Max and METs are recalculated on each running
                                            // poll while "Speed" exists, just before the values
                                            // are logged.
                                            RecalcVO2Max();

                                            RecalcMETs();

                                            // Logging needs a Log to be attached. One row of the
                                            // listed variables is written per poll.
                                            if (null != Log)
                                            {
                                                LogVariable("TimeSecReg", "TimeSecReg", "sec");
                                                LogVariable("Bpm", "Bpm", "Bpm");
                                                LogVariable("Speed", "Speed", "km/h");
                                                LogVariable("Elevation", "Elevation", "%");
                                                LogVariable("Distance", "Distance", "Km.mt");
                                                LogVariable("Calories", "Calories", "kcal");
                                                LogVariable("Borg", "Borg", "Borg");
                                                LogVariable("DeltaEx", "DeltaEx", "DeltaEx");
                                                LogVariable("Work", "Work", "Work");
                                                LogVariable("VO2Max", "VO2Max", "ml/min/kg");
                                                LogVariable("METs", "METs", "MET");
                                                LogVariable("Note", "Note", "Note");
                                            }
                                        }

                                    }
                                }
                            }
                            catch { }
                        }

                        // Every 5 s, and only while Started is exactly 1 (not 2), both setpoints
                        // are pushed again and the actual speed is read back. The next poll
                        // overwrites that reading with SpeedValueToWrite.
                        if ((DateTime.Now - LastSendSpeedTime).TotalMilliseconds > 5000)
                        {
                            if (Variables.IntVariable("Started", 0) == 1)
                            {
                                try
                                {
                                    // The timer is reset first, so a failing send is not retried
                                    // before another 5 s have passed.
                                    LastSendSpeedTime = DateTime.Now;

                                    comm.IC_SetSpeed(SpeedValueToWrite);
                                    comm.IC_SetElevation(ElevationValueToWrite);
                                    try
                                    {
                                        string readValue = comm.StateReq_CurrActualSpeed();
                                        WriteVariable("Speed", readValue);
                                    }
                                    catch { }

                                }
                                catch { }
                            }
                        }
                    }
                }
                finally 
                {
                }
            } 


        }

        /// <summary>
        /// The unit names are compared without regard to case. Only Km/h to Mph (×0.62) and Mph to
        /// Km/h (×1.61) convert; every other pair returns the input unchanged. Example: 10 Km/h
        /// gives 6.2 Mph.
        /// </summary>
        public float ConvertiSpeedTo(float speedValue, string fromUnitaDiMisura, string toUnitaDiMisura)
        {
            //Km/h,Mph,
            if (fromUnitaDiMisura.ToUpper() != toUnitaDiMisura.ToUpper())
            {
                if (fromUnitaDiMisura.ToUpper() == "Km/h".ToUpper() && toUnitaDiMisura.ToUpper() == "Mph".ToUpper())
                {
                    speedValue = speedValue * 0.62f;
                }
                else if (fromUnitaDiMisura.ToUpper() == "Mph".ToUpper() && toUnitaDiMisura.ToUpper() == "Km/h".ToUpper())
                {
                    speedValue = speedValue * 1.61f;
                }
            }
            return speedValue;
        }

        /// <summary>
        /// Starts from SpeedSet, not from the cache, and clamps to [0, speedMax]. Example: SpeedSet
        /// 50, delta +5, speedMax 120 gives 55, and +80 gives 120. Both timers are reset, which
        /// pushes back the next poll and resend.
        /// </summary>
        public override void OnSetSpeedDelta(int deltaValue)
        {
            LastRead = DateTime.Now;
            LastSendSpeedTime = System.DateTime.Now;

            int newValue = Variables.IntVariable("SpeedSet", 0);
            newValue = Variables.IntVariable("SpeedSet", 0) + deltaValue;

            newValue = Math.Min(newValue, speedMax);
            newValue = Math.Max(newValue, 0);

            SpeedValueToWrite = newValue;
            Debug.Print("Speed:" + SpeedValueToWrite);
            // "Speed" is written at once so the display changes before the next poll.
            WriteVariable("Speed", newValue);
            WriteVariable("SpeedSet", newValue);

            comm.IC_SetSpeed(newValue);

        }

        /// <summary>
        /// Clamps to [0, speedMax]. Unlike the delta version it leaves "Speed" alone, and the next
        /// running poll copies the new cache into it.
        /// </summary>
        public override void OnSetSpeed(int newValue)
        {
            LastRead = DateTime.Now;
            LastSendSpeedTime = System.DateTime.Now;

            newValue = Math.Min(newValue, speedMax);
            newValue = Math.Max(newValue, 0);

            SpeedValueToWrite = newValue;
            WriteVariable("SpeedSet", newValue);
            comm.IC_SetSpeed(newValue);
        }

        /// <summary>
        /// Clamps to [elevationMin, elevationMax], so a negative minimum allows negative values.
        /// </summary>
        public override void OnSetElevationDelta(int deltaValue)
        {
            LastRead = DateTime.Now;
            LastSendSpeedTime = System.DateTime.Now;          
                
            int newValue = Variables.IntVariable("ElevationSet", 0) + deltaValue;
            
            newValue = Math.Min(newValue, elevationMax);
            newValue = Math.Max(newValue, elevationMin);

            ElevationValueToWrite = newValue;
            WriteVariable("ElevationSet", newValue);
            comm.IC_SetElevation(newValue);
        }

        /// <summary>
        /// Stores the value without a clamp. It only delays the poll and sends nothing to the
        /// device.
        /// </summary>
        public override void OnSetBorg(int newValue)
        {
            LastRead = DateTime.Now;
            WriteVariable("BorgSet", newValue.ToString());
        }

        /// <summary>
        /// Acts only when "BorgSet" already exists. It clamps to Engine.BorgMin..BorgMax and
        /// mirrors the value into "Borg". A non-numeric BorgSet is caught, and nothing changes.
        /// </summary>
        public override void OnSetBorgDelta(int deltaValue)
        {
            if (Variables.Contains("BorgSet"))
            {
                try
                {
                    int valoreAttuale = Convert.ToInt32(Variables["BorgSet"].ToString());
                    valoreAttuale += deltaValue;
                    valoreAttuale = Math.Max(valoreAttuale, Engine.BorgMin);
                    valoreAttuale = Math.Min(valoreAttuale, Engine.BorgMax);
                    LastRead = DateTime.Now;
                    WriteVariable("BorgSet", valoreAttuale.ToString());
                    WriteVariable("Borg", valoreAttuale.ToString());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Toggles the limit. Any value other than "--", including an empty one, turns it off by
        /// writing "--" and 0. The value "--" turns it on at the current SpeedSet.
        /// </summary>
        public override void OnSetLimiteMaxOffOn()
        {
            if (Variables.Contains("LimiteMax"))
            {
                try
                {

                    string valString = Variables.StringVariable("LimiteMax");
                    if (string.IsNullOrEmpty(valString) || valString != "--")
                    {
                        WriteVariable("LimiteMax", "--");
                        WriteVariable("LimiteMaxSet", 0);
                    }
                    else
                    {
                        if (Variables.Contains("SpeedSet"))
                        {
                            int val = Variables.IntVariable("SpeedSet", 0);
                            WriteVariable("LimiteMax", val);
                            WriteVariable("LimiteMaxSet", val);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Works only while the limit is on. The limit is clamped to [0, speedMax], and if it falls
        /// below SpeedSet the speed is lowered to match. Example: limit 80, SpeedSet 78, delta −5
        /// gives 75 &lt; 78, so OnSetSpeed(75) runs.
        /// </summary>
        public override void OnSetLimiteMaxDelta(int deltaValue)
        {
            if (Variables.Contains("LimiteMaxSet") && Variables.Contains("LimiteMax"))
            {
                try
                {
                    string valString = Variables.StringVariable("LimiteMax");
                    if (valString != "--")
                    {

                        int valoreAttuale = Variables.IntVariable("LimiteMaxSet", -1);

                        valoreAttuale = Convert.ToInt32(Variables["LimiteMaxSet"].ToString());
                        valoreAttuale += deltaValue;
                        valoreAttuale = Math.Max(valoreAttuale, 0);
                        valoreAttuale = Math.Min(valoreAttuale, speedMax);

                        WriteVariable("LimiteMax", valoreAttuale.ToString());
                        WriteVariable("LimiteMaxSet", valoreAttuale.ToString());

                        if (Variables.Contains("SpeedSet"))
                        {
                            int valoreCorrente = Variables.IntVariable("SpeedSet", 0);
                            if (valoreAttuale < valoreCorrente)
                            {
                                OnSetSpeed(valoreAttuale);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The base class handles the value; this override only pushes back the next poll.
        /// </summary>
        public override void OnSetDeltaEx(int newValue)
        {
            base.OnSetDeltaEx(newValue);
            LastRead = DateTime.Now;
        }

        public override void OnSetDeltaExDelta(int deltaValue)
        {
            base.OnSetDeltaExDelta(deltaValue);
            LastRead = DateTime.Now;
        }

        /// <summary>
        /// The reset and the device commands run only if a test is running or paused, but
        /// base.OnStopTest runs in every case.
        /// </summary>
        public override void OnStopTest()
        {
            if (Variables.IntVariable("Started", 0) != 0)
            {
                ResetTimeEsercizio();
                WriteVariable("Started", "0");
                WriteVariable("SpeedSet", "0000");
                WriteVariable("ElevationSet", "0000");
                WriteVariable("AlarmCardio", "");
                WriteVariable("LimiteMax", "--");
                WriteVariable("LimiteMaxSet", "0");
                WriteVariable("Borg", Engine.BorgMin);
                WriteVariable("DeltaEx", "0");
                OnSetBorg(Engine.BorgMin);
                OnSetDeltaEx(0);

                float speed = 0;
                float elevation = 0;
                // The summary lines take the first step's speed and load when a test is loaded,
                // and 0 otherwise.
                if (null != MyTest)
                {
                    speed = MyTest.Step[0].Speed;
                    elevation = MyTest.Step[0].Load;
                }


                string calorie = GetCaloriesForRiepilogo();
                string distanza = GetDistanceForRiepilogo();
                string bpm = GetBpmForRiepilogo();
                string velocita = GetSpeedForRiepilogo(speed);
                string pendenza = GetElevationForRiepilogo(elevation);

                // The five summary lines, in this order, are joined with "\n" into one variable.
                WriteVariable("RiepilogoEx", calorie + "\n" + distanza + "\n" + bpm + "\n" + velocita + "\n" + pendenza);


                // The cache is cleared so a later poll cannot report the old setpoint as "Speed".
                SpeedValueToWrite = 0;
                ElevationValueToWrite = 0;

                // Speed and elevation are commanded to zero first. Then the counters are reset,
                // pause and stop are sent, and the counters are reset once more.
                comm.IC_SetSpeed(0);
                comm.IC_SetElevation(0);
                comm.IC_ResetDistanceTimeEnergy();
                comm.IC_SetAutoCoolDown_Pausa();
                comm.IC_SetAutoStop();
                comm.IC_ResetDistanceTimeEnergy();

            }
            base.OnStopTest();
        }

        /// <summary>
        /// Does nothing if Started is already 1. Started is read after base.OnStartTest runs: "0"
        /// is a fresh start and "2" is a resume. Any other value only marks the test as started.
        /// </summary>
        public override void OnStartTest()
        {
            if (Variables.IntVariable("Started", 0) != 1)
            {
                base.OnStartTest();

                string started = Variables["Started"];
                string speed = Variables["SpeedSet"].ToString();
                string elevation = Variables["ElevationSet"].ToString();
                int intSpeed = 0;
                int intElevation = 0;
                // If the parse fails, the values parsed so far are kept and the rest stay 0.
                try
                {
                    intSpeed = Convert.ToInt32(speed);
                    intElevation = Convert.ToInt32(elevation);
                }
                catch { }

                if (started == "0")
                {
                    // A fresh start clears the exercise time and the device counters. A resume
                    // skips both, so its totals keep going.
                    ExTime = TimeSpan.Zero;
                    comm.IC_StartBelt1_CDS_Enabled2();

                    //imposto il tappeto
                    comm.IC_SetSpeed(intSpeed);
                    comm.IC_SetElevation(intElevation);

                    comm.IC_ResetDistanceTimeEnergy();


                    // Patient data is sent only when PatientMaxCardio is positive. Weight and age
                    // are sent only when they are positive as well.
                    int maxCardio = Variables.IntVariable("PatientMaxCardio", -1);
                    if (maxCardio > 0)
                    {
                        comm.IC_SetFCMax(maxCardio);
                        int patWeight = Variables.IntVariable("PatientWeight", -1);
                        if (patWeight > 0)
                        {
                            comm.IC_SetPatientWeight(patWeight);
                        }
                        // "M" maps to 0, and any other value, including a missing one, maps to 1.
                        int gender = Variables.StringVariable("PatientGender") == "M" ? 0 : 1;
                        if (gender >= 0)
                        {
                            comm.IC_SetPatientGender(gender);
                        }
                        int age = Variables.IntVariable("PatientAge", -1);
                        if (age > 0)
                        {
                            comm.IC_SetPatientAge(age);
                        }
                    }

                }
                else if (started == "2")
                {
                    // A resume restarts the belt and then sends the setpoints twice.
                    comm.IC_StartBelt1_CDS_Enabled2();
                    
                    //imposto il tappeto
                    comm.IC_SetSpeed(intSpeed);
                    comm.IC_SetElevation(intElevation);

                    comm.IC_SetSpeed(intSpeed);
                    comm.IC_SetElevation(intElevation);
                }


                WriteVariable("Started", "1");
                WriteVariable("AlarmCardio", "");
                WriteVariable("Stopped", "0");

            }
        }

        public override void OnPauseTest()
        {
            base.OnPauseTest();

            // base.OnPauseTest always runs. Any state other than 2, including 0, becomes 2, and
            // the pause command is sent.
            if (Variables.IntVariable("Started", 0) != 2)
            {
                WriteVariable("Started", "2");
                WriteVariable("AlarmCardio", "");
                WriteVariable("Stopped", "0");

                comm.IC_SetAutoCoolDown_Pausa();
            }

        }

        public override void OnSetTestStep(int step, double speedValue, double elevationValue)
        {
            // Acts only while running, and only when the step differs from the saved TestStep or
            // NeedRefreshStep is set. The flag is cleared so the same step is not applied twice.
            if (Variables.IntVariable("Started", 0) == 1)
            {
                int savedStep = Variables.IntVariable("TestStep", -1);
                if (savedStep != step || NeedRefreshStep == true)
                {
                    NeedRefreshStep = false;

                    //suono di fine step
                    string beep = string.Empty;
                    // The sound file is taken from ./Suoni/, relative to the working directory.
                    // Play() does not wait for the sound to finish.
                    if ((beep = ReadVariable("Beep")) != "")
                    {
                        beep = "./Suoni/" + beep;
                        System.Media.SoundPlayer player = new System.Media.SoundPlayer(beep);
                        player.Play();
                    }

                    // The cast truncates. For example, 5.55 becomes 55. DeltaExSet is a percentage
                    // applied before the clamps, using integer division: 80 with 10 gives 88, and
                    // with -15 gives 68. Both values are then clamped to their ranges; the LimiteMax
                    // cap below applies to speed only.
                    int speedOfStep = (int)(speedValue * 10);
                    int elevationOfStep = (int)(elevationValue * 10);
                    int intenzone = Variables.IntVariable("DeltaExSet", 0);
                    try
                    {
                        speedOfStep = speedOfStep + (speedOfStep * intenzone / 100);
                        elevationOfStep = elevationOfStep + (elevationOfStep * intenzone / 100);
                    }
                    catch { }

                    speedOfStep = Math.Min(speedOfStep, speedMax);
                    speedOfStep = Math.Max(speedOfStep, 0);

                    elevationOfStep = Math.Min(elevationOfStep, elevationMax);
                    elevationOfStep = Math.Max(elevationOfStep, elevationMin);

                    //LimiteMax
                    int valoreMax = Variables.IntVariable("LimiteMaxSet", 0);
                    // The cap applies only when Engine.LimiteMaxBPM is set and LimiteMaxSet is
                    // positive. A limit turned off with "--" stores 0, so it never caps.
                    if (Engine.LimiteMaxBPM && valoreMax > 0)
                    {
                        if (speedOfStep > valoreMax)
                        {
                            speedOfStep = valoreMax;
                        }
                    }

                    // The cache and variables are updated before sending, so the 5 s resend and
                    // the polls already use this step's values.
                    SpeedValueToWrite = speedOfStep;
                    ElevationValueToWrite = elevationOfStep;

                    WriteVariable("TestStep", step);
                    WriteVariable("SpeedSet", speedOfStep.ToString());
                    WriteVariable("ElevationSet", elevationOfStep.ToString());
                    WriteVariable("Stopped", "0");

                    comm.IC_SetSpeed(speedOfStep);
                    comm.IC_SetElevation(elevationOfStep);
                }
            }                   
            
        }

        /// <summary>
        /// Stops the belt without changing Started. TestStep becomes "-1", so the next
        /// OnSetTestStep treats any real step as new.
        /// </summary>
        public override void OnStopMachine()
        {
            comm.IC_SetSpeed(0);
            comm.IC_ResetDistanceTimeEnergy();
            comm.IC_SetAutoStop();

            WriteVariable("Stopped", "1");

            WriteVariable("Speed", "0");
            WriteVariable("Elevation", "0");
            WriteVariable("TestStep", "-1");
        }
    }
}
