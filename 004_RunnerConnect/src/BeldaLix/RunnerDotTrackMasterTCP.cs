/*
 * Drives a treadmill reached over TCP through a ProtocolTrackMasterTCP object. It copies the
 * machine's readings into the shared Variables table and sends the set points chosen by the user
 * or by the test protocol. The constructor opens the socket. OnTick runs under a lock on
 * Variables, polls the machine at most every 500 ms, and resends the stored speed and elevation
 * every 5 seconds while Started is 1. Started is 0 after a stop, 1 after a start and 2 after a
 * pause, and most handlers branch on it. The set-point handlers clamp each value, store it in
 * SpeedSet or ElevationSet and in the resend fields, then call the device at once.
 */
using System;
using System.Management;

namespace BeldaLix
{
    public class RunnerDotTrackMasterTCP : RunnerDotBase
    {
        /// <summary>
        /// Owns the socket to the machine: it is created and opened in each constructor and closed
        /// in OnUninstall.
        /// </summary>
        private ProtocolTrackMasterTCP tcpTrack;
        /// <summary>
        /// Limits the poll in OnTick to one every 500 ms; the command handlers also reset it, which
        /// pushes the next poll back.
        /// </summary>
        DateTime LastRead = DateTime.Now;  //Ultimo istante in cui abbiamo letto i dati dalla macchina
        DateTime LastRead2 = DateTime.Now;
        DateTime LastWrite = DateTime.Now;
        DateTime LastCalc = DateTime.Now;
        DateTime LastPing = DateTime.Now;

        /// <summary>
        /// Limits the resend of SpeedValueToWrite and ElevationValueToWrite in OnTick to one every
        /// 5 seconds; the speed and elevation handlers reset it, so a resend comes no sooner than 5
        /// seconds after a direct command.
        /// </summary>
        DateTime LastSendSpeedTime = DateTime.Now;

        private int lastDistance = 0;

        /// <summary>
        /// The address left after removing the "TCP:" prefix from the dot name; the ping in OnTick
        /// also uses it.
        /// </summary>
        string _ip = string.Empty;

        /// <summary>
        /// The last speed set point, in the same integer units as SpeedSet, which OnTick resends
        /// every 5 seconds while Started is 1; OnStopTest sets it to zero.
        /// </summary>
        private int SpeedValueToWrite = 0;
        private int ElevationValueToWrite = 0;

        public RunnerDotTrackMasterTCP(string dotName, string tipoMacchina)
            : base(dotName)
        {
            // tipoBelt becomes the Model variable in OnInstall.
            this.tipoBelt = tipoMacchina;

            if (dotName.Contains("TCP:"))
            {
                _ip = dotName.Replace("TCP:", "");
            }

            tcpTrack = new ProtocolTrackMasterTCP(_ip,3000);

            OpenPort();
            base.WriteVariable("Started", "0");
        }

        /// <summary>
        /// Same as the shorter constructor, but also sets the limits that every speed and elevation
        /// handler clamps to.
        /// </summary>
        public RunnerDotTrackMasterTCP(string dotName, string tipoMacchina, int speedMax, int elevationMin, int elevationMax) : base(dotName)
        {
            this.tipoBelt = tipoMacchina;

            this.speedMax = speedMax;
            this.elevationMin = elevationMin;
            this.elevationMax = elevationMax;

            if (dotName.Contains("TCP:"))
            {
                _ip = dotName.Replace("TCP:", "");
            }

            tcpTrack = new ProtocolTrackMasterTCP(_ip, 3000);

            OpenPort();
            base.WriteVariable("Started", "0");
        }

        /// <summary>
        /// ComName is set before the socket opens; OnTick calls this method again whenever the
        /// connection is down.
        /// </summary>
        void OpenPort()
        {
            tcpTrack.ComName = base.Name;
            tcpTrack.OpenSocketTCP();
        }

        /// <summary>
        /// Seeds the machine variables with zero-filled default strings; Model takes the machine
        /// type given to the constructor.
        /// </summary>
        public override void OnInstall()
        {
            base.OnInstall();

            base.Variables.Add("Type", "Treadmill");
            base.Variables.Add("Model", tipoBelt);
            base.Variables.Add("State", "00");
            base.Variables.Add("Speed", "0000");
            base.Variables.Add("SpeedSet", "0000");
            base.Variables.Add("Elevation", "000");
            base.Variables.Add("ElevationSet", "000");
            base.Variables.Add("Bpm", "000");
            base.Variables.Add("Distance", "0.000");
            base.Variables.Add("Calories", "0000");

            base.Variables.Add("Note", "0");

            tcpTrack.ComName = base.Name;
        }

        /// <summary>
        /// Before closing the socket, calls IC_SetAutoCoolDown, waits up to 20 seconds for the
        /// reported speed to parse as 0, then calls IC_StopBelt, the same sequence as
        /// OnStopMachine.
        /// </summary>
        public override void OnUninstall()
        {
            tcpTrack.IC_SetAutoCoolDown();
            // The deadline is a full date and time, so a wait that crosses midnight still ends
            // after 20 seconds.
            DateTime timeEnd = DateTime.Now.AddMilliseconds(20000);
            
            // Polls with no pause between reads. A reply that is not a whole number throws, is
            // ignored, and the loop keeps waiting until the deadline, while a null reply converts
            // to 0 and ends the wait.
            while(DateTime.Now < timeEnd)
            {
                //ReadVelocita
                string stringa = tcpTrack.StateReq_CurrActualSpeed();
                try
                {
                    int velocità = Convert.ToInt32(stringa);
                    if (velocità == 0) break;
                }
                catch
                {
                }
            }

            tcpTrack.IC_StopBelt();
            tcpTrack.CloseSocketTCP();
        }

        /// <summary>
        /// Holds the lock on Variables for the whole poll, network calls included.
        /// </summary>
        protected override void OnTick()
        {
            lock (Variables)
            {
                bool _needCalc = true;
                string stringa = string.Empty;

                // LastRead is updated before the reads, so a slow or failing read still waits a
                // full 500 ms interval before the next poll.
                if ((DateTime.Now - LastRead).TotalMilliseconds > 500)
                {
                    LastRead = DateTime.Now;

                    // When the NoConnect variable is "1" all device traffic is skipped and only a
                    // ping to the address is sent.
                    bool _noConnect = Variables.Contains("NoConnect") && (Variables["NoConnect"].ToString() == "1");

                    if (!_noConnect)
                    {
                        // When the socket is not connected the reads are skipped and the else
                        // branch reopens it, so reconnection is retried on every 500 ms poll.
                        if (tcpTrack != null && tcpTrack.IsConnected)
                        {
                            stringa = string.Empty;
                            try
                            {
                                // Time, distance and calories are read only while Started is above
                                // 0, that is while running or paused.
                                if (Variables.IntVariable("Started", 0) > 0)
                                {
                                    stringa = tcpTrack.StateReq_CurrLapTimeOrstageTime();

                                    // A reply like "01:02:03" gives 3 + 2*60 + 1*3600 = 3723
                                    // seconds; a reply without exactly three parts leaves the time
                                    // variables unchanged.
                                    if (stringa.Contains(":"))
                                    {
                                        string[] vettore = stringa.Split(":".ToCharArray());

                                        if (vettore.Length == 3)
                                        {
                                            string sec = stringa.Split(":".ToCharArray())[2];
                                            string min = stringa.Split(":".ToCharArray())[1];
                                            string ore = stringa.Split(":".ToCharArray())[0];

                                            int sec2 = Convert.ToInt32(sec);
                                            int min2 = Convert.ToInt32(min);
                                            int ore2 = Convert.ToInt32(ore);

                                            int _sec = sec2 + 60 * min2 + 60 * 60 * ore2;

                                            // TimeSec adds TimeExOffset to the device time, while
                                            // TimeSecReg keeps the device seconds alone.
                                            WriteVariable("TimeSec", _sec + TimeExOffset);
                                            WriteVariable("TimeSecReg", _sec);
                                            WriteVariable("Time", stringa);
                                        }
                                    }

                                    // Each read has its own try, so a failed read skips only its
                                    // own variable and the rest of the poll still runs.
                                    try
                                    {
                                        stringa = tcpTrack.StateReq_CurrDistance();
                                        // Inserts a point after the first character, so "1234"
                                        // becomes "1.234", matching the Distance default format;
                                        // an empty reply throws and is ignored.
                                        stringa = stringa.Insert(1, ".");
                                        System.Diagnostics.Debug.Print("Distanza Letta:" + stringa);
                                        base.WriteVariable("Distance", stringa);
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        stringa = tcpTrack.StateReq_CurrCalories();
                                        base.WriteVariable("Calories", stringa);
                                    }
                                    catch
                                    {
                                    }
                                }

                                try
                                {
                                    // Speed and elevation share one try, so if the speed read
                                    // fails the elevation is not read on this tick.
                                    stringa = tcpTrack.StateReq_CurrActualSpeed();
                                    base.WriteVariable("Speed", stringa);

                                    stringa = tcpTrack.StateReq_CurrActualElevation();
                                    base.WriteVariable("Elevation", stringa);
                                }
                                catch
                                {
                                }

                                try
                                {
                                    stringa = tcpTrack.IC_GetBPM();
                                    base.WriteVariable("Bpm", stringa);
                                }
                                catch
                                {
                                }

                                try
                                {
                                    stringa = tcpTrack.StateReq_BeltStatus();
                                    base.WriteVariable("State", stringa);
                                }
                                catch
                                {
                                }

                                // Recalculated on every poll while connected, whatever the Started
                                // state.
                                RecalcCardioAlarm();
                                RecalcLavoroIstantaneo();

                                // VO2Max, METs and the log rows are produced only while running,
                                // not while paused.
                                if (Variables.IntVariable("Started", 0) == 1)
                                {
                                    if (Variables.Contains("Speed"))
                                    {
                                        double speed = Variables.DoubleVariable("Speed", 0);

                                        _needCalc = true;
                                        _needCalc = false;
                                        RecalcVO2Max();
                                        RecalcMETs();

                                        if (Log != null)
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
                            catch
                            {
                            }
                        }
                        else
                        {
                            // A treadmill that was off or unreachable is looked for again.
                            OpenPort();
                        }

                        // The resend check runs whether or not the socket was connected at the
                        // start of this tick, but it only sends when Started is 1.
                        if ((DateTime.Now - LastSendSpeedTime).TotalMilliseconds > 5000)
                        {
                            try
                            {
                                LastSendSpeedTime = DateTime.Now;

                                if (Variables.IntVariable("Started", 0) == 1)
                                {
                                    tcpTrack.IC_SetSpeed(SpeedValueToWrite);
                                    tcpTrack.IC_SetElevation(ElevationValueToWrite);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
                        System.Net.NetworkInformation.PingReply reply = myPing.Send(_ip);
                    }
                }
            }
        }

        /// <summary>
        /// Compares unit names without regard to case. Only km/h to mph (times 0.62) and mph to
        /// km/h (times 1.61) change the value, so 10 km/h gives 6.2 mph and any other pair returns
        /// the input unchanged.
        /// </summary>
        public float ConvertiSpeedTo(float speedValue, string fromUnitaDiMisura, string toUnitaDiMisura)
        {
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

        /*
         * Parte aggiunta 16/11/2015
         */
        public override void OnSetSpeedDelta(int deltaValue)
        {
            // Resetting both timers pushes the next poll and the next periodic resend back, so
            // neither follows straight after the command.
            LastRead = DateTime.Now;
            LastSendSpeedTime = DateTime.Now;

            int Value = Variables.IntVariable("SpeedSet", 0);
            
            // Adds the delta to the stored set point and clamps it to 0..speedMax: SpeedSet 50,
            // delta +5 and speedMax 52 give 52. The value is sent at once and kept for the
            // 5-second resend.
            Value = Variables.IntVariable("SpeedSet", 0) + deltaValue;
            Value = Math.Min(Value, speedMax);
            Value = Math.Max(Value, 0);

            SpeedValueToWrite = Value;

            WriteVariable("SpeedSet", Value);

            tcpTrack.IC_SetSpeed(Value);
        }

        /// <summary>
        /// Clamps an absolute speed to 0..speedMax; OnSetLimiteMaxDelta also calls this to pull the
        /// speed under a lowered limit.
        /// </summary>
        public override void OnSetSpeed(int newValue)
        {
            LastRead = DateTime.Now;
            LastSendSpeedTime = DateTime.Now;

            newValue = Math.Min(newValue, speedMax);
            newValue = Math.Max(newValue, 0);

            SpeedValueToWrite = newValue;

            WriteVariable("SpeedSet", newValue);
            tcpTrack.IC_SetSpeed(newValue);
        }

        /// <summary>
        /// Works like the speed delta, but clamps to elevationMin..elevationMax instead of starting
        /// at 0.
        /// </summary>
        public override void OnSetElevationDelta(int deltaValue)
        {
            LastRead = DateTime.Now;
            LastSendSpeedTime = DateTime.Now;

            int Value = Variables.IntVariable("ElevationSet", 0) + deltaValue;
            Value = Math.Min(Value, elevationMax);
            Value = Math.Max(Value, elevationMin);

            ElevationValueToWrite = Value;

            WriteVariable("ElevationSet", Value);
            tcpTrack.IC_SetElevation(Value);
        }

        /// <summary>
        /// Only records BorgSet; Borg itself is written by OnSetBorgDelta and OnStopTest.
        /// </summary>
        public override void OnSetBorg(int newValue)
        {
            LastRead = DateTime.Now;
            WriteVariable("BorgSet", newValue.ToString());
        }

        /// <summary>
        /// Does nothing when BorgSet is missing or not a whole number, since the conversion error
        /// is caught. Otherwise it clamps to Engine.BorgMin..Engine.BorgMax and writes both BorgSet
        /// and Borg.
        /// </summary>
        public override void OnSetBorgDelta(int deltaValue)
        {
            if (Variables.Contains("BorgSet"))
            {
                try
                {
                    Int32 Value = Convert.ToInt32(Variables["BorgSet"].ToString()) + deltaValue;
                    Value = Math.Max(Value, Engine.BorgMin);
                    Value = Math.Min(Value, Engine.BorgMax);

                    LastRead = DateTime.Now;
                    WriteVariable("BorgSet", Value.ToString());

                    WriteVariable("Borg", Value.ToString());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Toggles the speed limit, where "--" means off. Any other value, empty included, is
        /// switched off with LimiteMaxSet 0; when the limit is already off, it is switched on at
        /// the current SpeedSet.
        /// </summary>
        public override void OnSetLimiteMaxOffOn()
        {
            if (Variables.Contains("LimiteMax"))
            {
                try
                {
                    string Value = Variables.StringVariable("LimiteMax");

                    if (string.IsNullOrEmpty(Value) || Value != "--")
                    {
                        WriteVariable("LimiteMax", "--");
                        WriteVariable("LimiteMaxSet", 0);
                    }
                    else
                    {
                        if (Variables.Contains("SpeedSet"))
                        {
                            Int32 speedCorrente = Variables.IntVariable("SpeedSet", 0);
                            WriteVariable("LimiteMax", speedCorrente);
                            WriteVariable("LimiteMaxSet", speedCorrente);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Moves the limit only while it is on, clamped to 0..speedMax, and lowers the speed when
        /// the new limit falls below SpeedSet. For example, limit 80, SpeedSet 80 and delta -5 give
        /// a limit of 75 and a call to OnSetSpeed(75); raising the limit never raises the speed.
        /// </summary>
        public override void OnSetLimiteMaxDelta(int deltaValue)
        {
            if (Variables.Contains("LimiteMaxSet") && Variables.Contains("LimiteMax"))
            {
                try
                {
                    string _LimiteMax = Variables.StringVariable("LimiteMax");
                    if (_LimiteMax != "--")
                    {
                        Int32 _LimiteMaxSet = Variables.IntVariable("LimiteMaxSet", -1);
                        Int32 Value = Convert.ToInt32(Variables["LimiteMaxSet"].ToString()) + deltaValue;
                        Value = Math.Max(Value, 0);
                        Value = Math.Min(Value, speedMax);

                        WriteVariable("LimiteMax", Value.ToString());
                        WriteVariable("LimiteMaxSet", Value.ToString());

                        //Value 1/10 di Km

                        if (Variables.Contains("SpeedSet"))
                        {
                            int SpeedSet = Variables.IntVariable("SpeedSet", 0);
                            if (Value < SpeedSet)
                            {
                                OnSetSpeed(Value);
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
        /// Both DeltaEx handlers defer to the base and only delay the next poll.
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
        /*
         * Fine Aggiunta 17/11/2015
         */

        public override void OnStopTest()
        {
            // Runs only when a test is running or paused, so a second stop in a row does nothing.
            if (Variables.IntVariable("Started", 0) != 0)
            {
                ResetTimeEsercizio();

                // Resetting SpeedSet and ElevationSet means the next OnStartTest from Started 0
                // sends a speed and elevation of zero.
                WriteVariable("Started", "0");
                WriteVariable("SpeedSet", "0000");
                WriteVariable("ElevationSet", "0000");
                WriteVariable("AlarmCardio", "");

                //Aggiunta 17/11/2015
                WriteVariable("LimiteMax", "--");
                WriteVariable("LimiteMaxSet", "0");

                // Borg is reset to Engine.BorgMin directly, and again through OnSetBorg, which
                // also sets BorgSet.
                WriteVariable("Borg", Engine.BorgMin);
                WriteVariable("DeltaEx", "0");

                OnSetBorg(Engine.BorgMin);
                OnSetDeltaEx(0);

                // The summary uses the speed and load of MyTest's first step when a test is
                // loaded, and 0 otherwise.
                float _speedForRiepilogo = 0f;
                float _ElevationForRiepilogo = 0f;
                if (null != MyTest)
                {
                    _speedForRiepilogo = MyTest.Step[0].Speed;
                    _ElevationForRiepilogo = MyTest.Step[0].Load;
                }

                string stringaCaloriesPerRiepilogo = GetCaloriesForRiepilogo();
                string stringaDistancePerRiepilogo = GetDistanceForRiepilogo();
                string stringaBpmPerRiepilogo = GetBpmForRiepilogo();
                string stringaSpeedPerRiepilogo = GetSpeedForRiepilogo(_speedForRiepilogo);
                string stringaElevationPerRiepilogo = GetElevationForRiepilogo(_ElevationForRiepilogo);
                // RiepilogoEx holds the five summary strings joined by newlines, in the order
                // calories, distance, bpm, speed, elevation.
                WriteVariable("RiepilogoEx", stringaCaloriesPerRiepilogo + "\n" + stringaDistancePerRiepilogo + "\n" + stringaBpmPerRiepilogo + "\n" + stringaSpeedPerRiepilogo + "\n" + stringaElevationPerRiepilogo);
                //Fine Aggiunta 17/11/2015

                SpeedValueToWrite = 0;
                // With the stored set points cleared, any later resend from OnTick sends zero
                // until a new step or command sets them.
                ElevationValueToWrite = 0;

                // The device is zeroed and its counters reset before the cool-down wait; then the
                // belt is stopped, and the base stop runs last.
                tcpTrack.IC_SetSpeed(0);
                tcpTrack.IC_SetElevation(0);
                tcpTrack.IC_ResetDistanceTimeEnergy();
                tcpTrack.IC_SetAutoCoolDown();
                DateTime timeEnd = DateTime.Now.AddMilliseconds(20000);
                while (DateTime.Now < timeEnd)
                {
                    string stringa = tcpTrack.StateReq_CurrActualSpeed();
                    try
                    {
                        int velocità = Convert.ToInt32(stringa);
                        if (velocità == 0) break;
                    }
                    catch
                    {
                    }
                }
                tcpTrack.IC_StopBelt();

                base.OnStopTest();
            }
        }

        /// <summary>
        /// Does nothing if already running. The branch depends on the Started value read after
        /// base.OnStartTest: from 0 it starts a fresh session, and from 2 it resumes without
        /// resetting counters. Any other value sends no commands but still marks the test as
        /// running.
        /// </summary>
        public override void OnStartTest()
        {
            if (Variables.IntVariable("Started", 0) != 1)
            {
                base.OnStartTest();

                string _Started = Variables["Started"];
                string _speedSet = Variables["SpeedSet"].ToString();
                string _elevationSet = Variables["ElevationSet"].ToString();

                int iSpeedSet = 0;
                int iElevationSet = 0;
                // If SpeedSet does not parse, both values stay 0; if only ElevationSet fails, the
                // parsed speed is kept.
                try { iSpeedSet = Convert.ToInt32(_speedSet); iElevationSet = Convert.ToInt32(_elevationSet); }
                catch { }

                if (_Started == "0")
                {
                    ExTime = TimeSpan.Zero;

                    // A fresh start sends the current SpeedSet and ElevationSet, then calls
                    // IC_ResetDistanceTimeEnergy.
                    tcpTrack.IC_StartBelt1_CDS_Enabled2();
                    tcpTrack.IC_SetSpeed(iSpeedSet);
                    tcpTrack.IC_SetElevation(iElevationSet);
                    tcpTrack.IC_ResetDistanceTimeEnergy();

                    //Dati Atleta
                    //PatientMaxCardio
                    int maxFC = Variables.IntVariable("PatientMaxCardio", -1);
                    // Patient data is sent only when PatientMaxCardio is positive; weight and age
                    // are then sent only when each is positive.
                    if (maxFC > 0)
                    {
                        tcpTrack.IC_SetFCMax(maxFC);

                        //PatientWeight
                        int patientWeight = Variables.IntVariable("PatientWeight", -1);
                        if (patientWeight > 0)
                        {
                            tcpTrack.IC_SetPatientWeight(patientWeight);
                        }
                        //PatientGender
                        int patientGender = Variables.StringVariable("PatientGender") == "M" ? 0 : 1;
                        // Gender is 0 for "M" and 1 for any other value, a missing one included.
                        if (patientGender >= 0)
                        {
                            tcpTrack.IC_SetPatientGender(patientGender);
                        }
                        //PatientAge
                        int patientAge = Variables.IntVariable("PatientAge", -1);
                        if (patientAge > 0)
                        {
                            tcpTrack.IC_SetPatientAge(patientAge);
                        }
                    }
                }
                else if (_Started == "2")
                {
                    tcpTrack.IC_StartBelt1_CDS_Enabled2();
                    tcpTrack.IC_SetSpeed(iSpeedSet);
                    tcpTrack.IC_SetElevation(iElevationSet);
                }

                // Started is written after the start commands, so the 5-second resend and the
                // running-only work in OnTick begin after them.
                base.WriteVariable("Started", "1");
                WriteVariable("AlarmCardio", "");

                //Aggiunta 17/11/2015
                WriteVariable("Stopped", "0");
                //Fine Aggiunta 17/11/2015
            }
        }

        /// <summary>
        /// base.OnPauseTest runs on every call; the rest runs only when not already paused.
        /// IC_SetAutoCoolDown is called but IC_StopBelt is not, and OnStartTest later resumes from
        /// Started 2.
        /// </summary>
        public override void OnPauseTest()
        {
            base.OnPauseTest();

            if (Variables.IntVariable("Started", 0) != 2)
            {
                base.WriteVariable("Started", "2");
                WriteVariable("AlarmCardio", "");

                //Aggiunta 17/11/2015
                WriteVariable("Stopped", "0");
                //Fine Aggiunta 17/11/2015

                tcpTrack.IC_SetAutoCoolDown();
            }
        }

        /// <summary>
        /// Acts only while running, and only when the step index differs from TestStep or
        /// NeedRefreshStep is set, so repeated calls for the same step send nothing.
        /// </summary>
        public override void OnSetTestStep(int step, double speedValue, double elevationValue)
        {
            if (Variables.IntVariable("Started", 0) == 1)
            {
                int TestStepOld = Variables.IntVariable("TestStep", -1);
                if (TestStepOld != step || NeedRefreshStep)
                {
                    NeedRefreshStep = false;

                    string musica = string.Empty;
                    // A non-empty Beep variable names a sound file under ./Suoni/, and
                    // SoundPlayer.Play plays it without blocking the step change.
                    if ((musica = this.ReadVariable("Beep")) != "")
                    {
                        musica = "./Suoni/" + musica;
                        System.Media.SoundPlayer player = new System.Media.SoundPlayer(musica);
                        player.Play();
                    }

                    // Protocol values are multiplied by ten and truncated to match the integer set
                    // points, so 8.5 becomes 85; with DeltaExSet 10 it becomes 85 + 850/100 = 93
                    // after integer division.
                    int speedValueInt = (int)(speedValue * 10);
                    int elevationValueInt = (int)(elevationValue * 10);

                    int incPercSpeed = Variables.IntVariable("DeltaExSet", 0);
                    try
                    {
                        // DeltaExSet scales speed and elevation by a percentage before clamping, so
                        // the result stays within speedMax. For example, 100 at +10 gives 110.
                        speedValueInt = speedValueInt + ((speedValueInt * incPercSpeed) / 100);
                        elevationValueInt = elevationValueInt + ((elevationValueInt * incPercSpeed) / 100);
                    }
                    catch { }

                    // Clamping comes after the percentage is applied and before the speed limit.
                    speedValueInt = Math.Min(speedValueInt, speedMax);
                    speedValueInt = Math.Max(speedValueInt, 0);

                    elevationValueInt = Math.Min(elevationValueInt, elevationMax);
                    elevationValueInt = Math.Max(elevationValueInt, elevationMin);

                    //Aggiunta 17/11/2015    
                    //LIMITE MASSIMO
                    int limiteMax = Variables.IntVariable("LimiteMaxSet", 0);
                    // The LimiteMaxSet cap applies only when Engine.LimiteMaxBPM is true and the
                    // limit is positive, so the LimiteMaxSet of 0 written when the limit is off
                    // leaves the speed alone.
                    if (Engine.LimiteMaxBPM && limiteMax > 0)
                    {
                        if (speedValueInt > limiteMax)
                        {
                            speedValueInt = limiteMax;
                        }
                    }
                    //Fine Aggiunta 17/11/2015    

                    SpeedValueToWrite = speedValueInt;
                    ElevationValueToWrite = elevationValueInt;

                    // Storing the step index here is what makes the next call for the same step do
                    // nothing.
                    WriteVariable("TestStep", step);

                    WriteVariable("SpeedSet", speedValueInt.ToString());
                    WriteVariable("ElevationSet", elevationValueInt.ToString());

                    WriteVariable("Stopped", "0");

                    tcpTrack.IC_SetSpeed(speedValueInt);
                    tcpTrack.IC_SetElevation(elevationValueInt);
                }
            }
        }

        /// <summary>
        /// Runs the same cool-down wait and stop as OnUninstall, but keeps the socket open and
        /// zeroes the reading variables.
        /// </summary>
        public override void OnStopMachine()
        {
            tcpTrack.IC_SetAutoCoolDown();
            DateTime timeEnd = DateTime.Now.AddMilliseconds(20000);

            while (DateTime.Now < timeEnd)
            {
                //ReadVelocita
                string stringa = tcpTrack.StateReq_CurrActualSpeed();
                try
                {
                    int velocità = Convert.ToInt32(stringa);
                    if (velocità == 0) break;
                }
                catch
                {
                }
            }

            tcpTrack.IC_StopBelt();

            WriteVariable("Stopped", "1");
            WriteVariable("Speed", "0");
            WriteVariable("Elevation", "0");
            // TestStep -1 differs from any real step index, so the next OnSetTestStep while
            // running resends speed and elevation.
            WriteVariable("TestStep", "-1"); //Aggiunto perche quando va in ILLEGAL e fa REW il test va a rovescio
        }
    }
}
