/*
 * Drives an exercise bike over a serial port through a ProtocolErgoline object. It copies the
 * bike's readings into the base runner's shared Variables table and sends load (watt) commands
 * back. Each constructor opens the port, and OnInstall seeds the variables that the tick and the
 * handlers later overwrite. OnTick works under a lock on Variables and polls the bike at most once
 * per 300 ms while "NoConnect" is not "1"; while running, it also repeats the last load every 5 s
 * and logs the values. "Started" is written as 0 by stop, 1 by start and 2 by pause, and it
 * decides which commands reach the bike.
 */
using System;
using System.Linq;
using System.Timers;
using System.Threading;
using NorrozoEngine;

namespace BeldaLix
{
    public class RunnerDotErgoline : RunnerDotBase
    {
        #region private values

        /// <summary>
        /// Time of the last poll. The setter handlers also reset it, which pushes the next poll
        /// back by a full 300 ms.
        /// </summary>
        private DateTime LastRead = DateTime.Now;
        private DateTime LastCalc = DateTime.Now;
        /// <summary>
        /// Start of the current 5 s keep-alive interval, in which the last load is re-sent.
        /// </summary>
        private DateTime LastSendWattTime = DateTime.Now;

        /// <summary>
        /// Owns the serial link: the constructors open it and OnUninstall closes it.
        /// </summary>
        private ProtocolErgoline commErgo = new ProtocolErgoline();
        private int lastDistance = 0;
        /// <summary>
        /// Load repeated by the keep-alive. The start, delta and step paths update it; OnSetWatt
        /// updates it only while running.
        /// </summary>
        private int LastSentWatt = 0;

        /// <summary>
        /// Used by OpenPort, so the five-argument constructor must assign it before opening the
        /// port.
        /// </summary>
        private int baudRate = 4800;

        #endregion

        #region Methods


        /// <summary>
        /// The port opens here, at construction, with base.Name as the port name and the default
        /// baud rate.
        /// </summary>
        public RunnerDotErgoline(string dotName) : base(dotName)
        {
            OpenPort();
        }

        public RunnerDotErgoline(string dotName, string tipoMacchina)
            : base(dotName)
        {
            tipoBike = tipoMacchina;
            OpenPort();
        }

        /// <summary>
        /// All fields are assigned before OpenPort because it reads baudRate; minWatt and maxWatt
        /// later bound every watt and limit setter.
        /// </summary>
        public RunnerDotErgoline(string dotName, string tipoMacchina,int baudRate, int minWatt, int maxWatt)
            : base(dotName)
        {
            tipoBike = tipoMacchina;
            this.baudRate = baudRate;
            this.minWatt = minWatt;
            this.maxWatt = maxWatt;
            OpenPort();
        }

        /// <summary>
        /// Configures 8 data bits, one stop bit and no parity at the chosen baud rate, then opens
        /// the port.
        /// </summary>
        private void OpenPort()
        {
            commErgo.ComName = base.Name;
            commErgo.ComDataBits = 8;
            commErgo.ComBaudRate = baudRate;
            commErgo.ComStopBits = System.IO.Ports.StopBits.One;
            commErgo.ComParity = System.IO.Ports.Parity.None;
            commErgo.OpenComPort();
        }

        /// <summary>
        /// Seeds the variables shown for the bike with placeholder strings, after the base has
        /// installed its own.
        /// </summary>
        public override void OnInstall()
        {
            base.OnInstall();
            base.Variables.Add("Type", "Bike");
            base.Variables.Add("Model", tipoBike);
            base.Variables.Add("Rpm", "000");
            base.Variables.Add("Watt", "0");
            base.Variables.Add("WattSet", "0");
            base.Variables.Add("Bpm", "000");
            base.Variables.Add("Distance", "000");
            base.Variables.Add("Calories", "000");
            base.Variables.Add("Note", "0");
        }



        /// <summary>
        /// The stop command goes out before the port is closed, while it can still be written.
        /// </summary>
        public override void OnUninstall()
        {
            commErgo.IC_StopEx();
            commErgo.CloseComPort();
        }

        private int TickTimeOut = 1;

        protected override void OnTick()
        {
            lock (base.Variables)
            {
                // Throttles polling to one round every 300 ms; with ticks every 100 ms, only about
                // every third or fourth tick talks to the bike.
                if ((DateTime.Now - LastRead).TotalMilliseconds > 300)
                {
                    // il simulatore e stato scollegato lo visualizzo alla macchina
                    bool isNoConnect = base.Variables.Contains("NoConnect") && (base.Variables["NoConnect"].ToString() == "1");
                    // While disconnected, nothing is polled and LastRead stays old, so polling
                    // resumes on the first tick after NoConnect clears.
                    if (!isNoConnect)
                    {
                        LastRead = DateTime.Now;

                        // se e' stato avviato allora leggo il tempo
                        if (base.Variables.Contains("Started") &&
                            base.Variables.IntVariable("Started", 0) == 1)
                        {
                            // Time is read only while Started is 1, so a pause freezes the shown
                            // time.
                            string Tempo = commErgo.StateReq_Time();
                            try
                            {
                                if (!string.IsNullOrEmpty(Tempo))
                                {
                                    // The bike reports time as four digits, minutes then seconds.
                                    // Minutes can go past 59, so hours are split off below for the
                                    // shown time; for example "7530" gives 1 h 15 min 30 s, 4530 s.
                                    string ssTime = Tempo.Substring(2, 2);
                                    // A reply shorter than four characters or with non-digits
                                    // throws here, and the catch leaves the previous time
                                    // variables as they were.
                                    string mmTime = Tempo.Substring(0, 2);
                                    int sec = Convert.ToInt32(ssTime);
                                    int min = Convert.ToInt32(mmTime);
                                    int hour = min / 60;
                                    if (hour > 0)
                                    {
                                        min -= hour * 60;
                                    }

                                    int tempo_sec = sec + 60 * min + 3600 * hour;

                                    // TimeSec adds the base TimeExOffset, while TimeSecReg keeps
                                    // the bike's raw seconds and is the value logged.
                                    base.WriteVariable("TimeSec", tempo_sec + TimeExOffset);
                                    base.WriteVariable("TimeSecReg", tempo_sec);
                                    // The worked example gives "01:15:30".
                                    Tempo = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
                                    base.WriteVariable("Time", Tempo);
                                }
                            }
                            catch
                            {
                            }
                        }

                        try
                        {
                            // A failed watt read is swallowed and leaves the previous Watt value.
                            string stringWatt = commErgo.StateReq_Watt();
                            // inviamo watt
                            base.WriteVariable("Watt", stringWatt);

                        }
                        catch
                        {
                        }

                        // invio periodico di watt per tenermi in connessione
                        if ((DateTime.Now - LastSendWattTime).TotalMilliseconds > 5000)
                        {
                            try
                            {
                                // The timestamp advances even when not started, so the interval
                                // keeps running during a pause without sending anything.
                                LastSendWattTime = DateTime.Now;
                                // solo se e' in funzione
                                if (base.Variables.IntVariable("Started", 0) == 1)
                                {
                                    // Only while running: a paused bike keeps the 0 W sent by
                                    // OnPauseTest.
                                    commErgo.IC_TrasmittWatt(LastSentWatt);
                                }
                            }
                            catch
                            {
                            }

                        }


                        // These two reads are outside any try. A failure here leaves the tick
                        // early, skipping calories, the checks, logging and the LastRead reset at
                        // the end.
                        base.WriteVariable("Bpm", commErgo.StateReq_FC());
                        base.WriteVariable("Rpm", commErgo.StateReq_RPM());
                        string Distance = commErgo.StateReq_Distance();
                        try
                        {
                            if (!string.IsNullOrEmpty(Distance))
                            {
                                // A non-numeric reply throws and is caught, leaving both Distance
                                // and lastDistance unchanged.
                                int actDist = Convert.ToInt32(Distance);
                                if (actDist < lastDistance)
                                {
                                    // A point is inserted after the first two characters, so
                                    // "0125" is shown as "01.25".
                                    Distance = Distance.Insert(2, ".");

                                }
                                else
                                {
                                    Distance = Distance.Insert(2, ".");
                                }
                                lastDistance = actDist;
                                base.WriteVariable("Distance", Distance);
                            }
                        }
                        catch
                        {
                        }
                        // The same local now holds the calories reply, which is written as
                        // received.
                        Distance = commErgo.StateReq_Calories();
                        base.WriteVariable("Calories", Distance);

                        // controlli
                        RecalcCardioAlarm();
                        RecalcLavoroIstantaneo();

                        // aggiungo al log
                        if (base.Variables.Contains("Started") &&
                            base.Variables.IntVariable("Started", 0) == 1)
                        {

                            // Logging needs both a running test and a base Log. Ten variables are
                            // logged with their units, raw seconds first.
                            if ((base.Variables.Contains("Rpm")))
                            {
                                if (null != base.Log)
                                {
                                    base.LogVariable("TimeSecReg", "TimeSecReg", "sec");
                                    base.LogVariable("Bpm", "Bpm", "bpm");
                                    base.LogVariable("Rpm", "Rpm", "Rpm");
                                    base.LogVariable("Watt", "Watt", "Watt");
                                    base.LogVariable("Borg", "Borg", "Borg");
                                    base.LogVariable("Work", "Work", "Work");
                                    base.LogVariable("DeltaEx", "DeltaEx", "DeltaEx");
                                    base.LogVariable("Distance", "Distance", "mt");
                                    base.LogVariable("Calories", "Calories", "kcal");
                                    base.LogVariable("Note", "Note", "Note");
                                }
                            }
                        }

                        TickTimeOut = 1;

                        // Set again after all serial requests, so the next 300 ms gap counts from
                        // the end of this poll.
                        LastRead = DateTime.Now;

                    }
                }
            }

        }

        #region variable manager

        /// <summary>
        /// Clamps to minWatt..maxWatt: with 25..400, a request of 500 becomes 400 and 10 becomes
        /// 25. WattSet is always stored, but the bike is told only while running; otherwise
        /// OnStartTest sends it later.
        /// </summary>
        public override void OnSetWatt(int newValue)
        {
            TickTimeOut = 3;
            // Delays the next poll so it does not immediately follow this command.
            LastRead = DateTime.Now;

            newValue = Math.Max(newValue, minWatt);
            newValue = Math.Min(newValue, maxWatt);
            base.WriteVariable("WattSet", newValue.ToString());

            if (base.Variables["Started"].ToString() == "1")
            {
                LastSentWatt = newValue;
                commErgo.IC_TrasmittWatt(newValue);
            }
        }

        /// <summary>
        /// Adds the delta to the current WattSet and clamps: WattSet 100 with delta -10 gives 90.
        /// </summary>
        public override void OnSetWattDelta(int deltaValue)
        {
            if (base.Variables.Contains("WattSet"))
            {
                try
                {
                    int newValue = (base.Variables.IntVariable("WattSet", 0)) + deltaValue;
                    newValue = Math.Max(newValue, minWatt);
                    newValue = Math.Min(newValue, maxWatt);

                    // Updated even when not running, so it holds the new target for the
                    // keep-alive.
                    LastSentWatt = newValue;

                    TickTimeOut = 3;
                    LastRead = DateTime.Now;
                    base.WriteVariable("WattSet", newValue.ToString());

                    if (base.Variables["Started"].ToString() == "1")
                    {
                        commErgo.IC_TrasmittWatt(newValue);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Only stores the value; no command goes to the bike.
        /// </summary>
        public override void OnSetBorg(int newValue)
        {
            LastRead = DateTime.Now;
            base.WriteVariable("BorgSet", newValue.ToString());
        }

        /// <summary>
        /// Clamps to Engine.BorgMin..BorgMax and writes both BorgSet and Borg, so the logged Borg
        /// follows the setting.
        /// </summary>
        public override void OnSetBorgDelta(int deltaValue)
        {

            if (base.Variables.Contains("BorgSet"))
            {
                try
                {
                    int newValue = Convert.ToInt32(base.Variables["BorgSet"].ToString()) + deltaValue;
                    newValue = Math.Max(newValue, Engine.BorgMin);
                    newValue = Math.Min(newValue, Engine.BorgMax);
                    LastRead = DateTime.Now;
                    base.WriteVariable("BorgSet", newValue.ToString());
                    base.WriteVariable("Borg", newValue.ToString());
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Toggle in which "--" means off. Any other value, empty included, switches it off and
        /// zeroes LimiteMaxSet. "--" switches it on, using the current WattSet as the limit.
        /// </summary>
        public override void OnSetLimiteMaxOffOn()
        {
            if (base.Variables.Contains("LimiteMax"))
            {
                try
                {
                    string Stato = base.Variables.StringVariable("LimiteMax");
                    if (string.IsNullOrEmpty(Stato) || Stato != "--")
                    {
                        base.WriteVariable("LimiteMax", "--");
                        base.WriteVariable("LimiteMaxSet", 0);
                    }
                    else
                    {
                        if (base.Variables.Contains("WattSet"))
                        {
                            int Val = base.Variables.IntVariable("WattSet", 0);
                            base.WriteVariable("LimiteMax", Val);
                            base.WriteVariable("LimiteMaxSet", Val);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Acts only while the limit is on. The new limit is clamped like a watt value, and if it
        /// drops below WattSet the load is lowered through OnSetWatt: limit 150, WattSet 140 and
        /// delta -20 give 130, so the load becomes 130.
        /// </summary>
        public override void OnSetLimiteMaxDelta(int deltaValue)
        {
            if ((base.Variables.Contains("LimiteMaxSet") &&
                (base.Variables.Contains("LimiteMax"))))
            {
                try
                {
                    string Stato = base.Variables.StringVariable("LimiteMax");
                    if (Stato != "--")
                    {
                        int OldVal = base.Variables.IntVariable("LimiteMaxSet", -1);

                        int newValue = Convert.ToInt32(base.Variables["LimiteMaxSet"].ToString()) + deltaValue;
                        newValue = Math.Max(newValue, minWatt);
                        newValue = Math.Min(newValue, maxWatt);

                        base.WriteVariable("LimiteMax", newValue.ToString());
                        base.WriteVariable("LimiteMaxSet", newValue.ToString());

                        if (base.Variables.Contains("WattSet"))
                        {
                            int watt = base.Variables.IntVariable("WattSet", 0);
                            if (newValue < watt)
                            {
                                OnSetWatt(newValue);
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
        /// The base keeps the DeltaEx state; this override only delays the next poll.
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

        #endregion

        /// <summary>
        /// Acts only when Started is non-zero. It resets time and the test variables, builds the
        /// summary, stops the bike, then runs the base stop.
        /// </summary>
        public override void OnStopTest()
        {
            if (base.Variables.IntVariable("Started", 0) != 0)
            {
                ResetTimeEsercizio();

                base.WriteVariable("Started", "0");

                base.WriteVariable("WattSet", "0");

                base.WriteVariable("AlarmCardio", "");

                base.WriteVariable("TestStep", "-1");

                base.WriteVariable("LimiteMax", "--");
                base.WriteVariable("LimiteMaxSet", "0");
                base.WriteVariable("Borg", Engine.BorgMin);
                base.WriteVariable("DeltaEx", "0");

                // Called after the direct writes so BorgSet and the base DeltaEx state match the
                // reset values.
                OnSetBorg(Engine.BorgMin);
                OnSetDeltaEx(0);

                // riepilogo parametri per visualizzazione
                float Carico = 0.0f;
                // The summary load is the first step's load when a test is loaded, and 0
                // otherwise.
                if (null != MyTest)
                {
                    Carico = MyTest.Step[0].Load;
                }
                string riepilogoCalorie = GetCaloriesForRiepilogo();
                string riepilogoDistanza = GetDistanceForRiepilogo();
                string riepilogoBpm = GetBpmForRiepilogo();
                string riepilogoWatt = GetWattForRiepilogo(Carico);
                string riepilogoRpm = GetRpmForRiepilogo();

                // Summary lines are joined with newlines in the order calories, distance, heart
                // rate, watt, rpm.
                base.WriteVariable("RiepilogoEx", riepilogoCalorie + "\n" + riepilogoDistanza + "\n" + riepilogoBpm + "\n" + riepilogoWatt + "\n" + riepilogoRpm);


                commErgo.IC_StopEx();

                base.OnStopTest();
            }
        }

        /// <summary>
        /// Skipped when already running. "Started" is read after the base start and before being
        /// set to 1, so its old value picks the path.
        /// </summary>
        public override void OnStartTest()
        {
            if (!(base.Variables.IntVariable("Started", 0) == 1))
            {
                base.OnStartTest();

                // invio watt e calcolo e invio parametri di avvio

                string paramStart = base.Variables["Started"];
                string WattSet = base.Variables["WattSet"].ToString();
                int Carico = 0;

                try
                {
                    // A non-numeric WattSet leaves the start load at 0.
                    Carico = Convert.ToInt32(WattSet);
                }
                catch
                {
                }

                if (paramStart == "0")
                {
                    // Only a fresh start from 0 resets ExTime and sends the start command, so
                    // resuming from 2 keeps the elapsed time.
                    ExTime = TimeSpan.Zero;
                    commErgo.IC_StartExWithFC();
                    // Blocks the calling thread for 300 ms between the start command and the first
                    // load command.
                    Thread.Sleep(300);
                    commErgo.IC_TrasmittWatt(Carico);
                    LastSentWatt = Carico;
                }
                else if (paramStart == "2")
                {
                    // Resuming re-sends the stored load, replacing the 0 W sent by the pause. Any
                    // other Started value sends nothing but still becomes 1 below.
                    commErgo.IC_TrasmittWatt(Carico);
                    LastSentWatt = Carico;
                }
                base.WriteVariable("Started", "1"); // in ogni caso iniziamo
                base.WriteVariable("AlarmCardio", "");

            }
        }


        /// <summary>
        /// The base pause always runs. The bike gets 0 W only on the change into state 2, and
        /// LastSentWatt is kept for the resume.
        /// </summary>
        public override void OnPauseTest()
        {
            base.OnPauseTest();

            if (!(base.Variables.IntVariable("Started", 0) == 2))
            {
                base.WriteVariable("Started", "2");
                base.WriteVariable("AlarmCardio", "");
                // invio watt=0 per mandare in pausa la bici
                commErgo.IC_TrasmittWatt(0);
            }
        }

        /// <summary>
        /// Forces the next step call to be applied even when the step number has not changed; it is
        /// cleared once applied.
        /// </summary>
        private bool NeedRefreshStep = false;

        /// <summary>
        /// Applies a step only while running and only when the step differs from TestStep or a
        /// refresh is pending.
        /// </summary>
        public override void OnSetTestStep(int step, double speedValue, double caricoValue)
        {

            TickTimeOut = 3;

            LastRead = DateTime.Now;

            // solo se e' in funzione
            if (base.Variables.IntVariable("Started", 0) == 1)
            {
                // testo che sia diverso
                int oldStep = base.Variables.IntVariable("TestStep", -1);
                if ((oldStep != step) || (NeedRefreshStep))
                {
                    NeedRefreshStep = false;
                    string paramBeep = string.Empty;

                    // se c'e' un suono da riprodurre lo suono
                    if ((paramBeep = base.ReadVariable("Beep")) != "")
                    {
                        // The file name read from "Beep" is resolved under the relative ./Suoni/
                        // folder; SoundPlayer.Play returns without waiting for the sound to
                        // finish.
                        paramBeep = "./Suoni/" + paramBeep;
                        System.Media.SoundPlayer myPlayer = new System.Media.SoundPlayer(paramBeep);
                        myPlayer.Play();
                    }

                    base.WriteVariable("TestStep", step);

                    // imposto il carico per lo step
                    int valueWatt = (int)caricoValue;

                    int DeltaExSet = base.Variables.IntVariable("DeltaExSet", 0);

                    try
                    {
                        // Raises the load by DeltaExSet percent with integer arithmetic: 120 W at
                        // 10 gives 132, and 125 W at 7 gives 125 + 875/100 = 133.
                        valueWatt = valueWatt + valueWatt * DeltaExSet / 100;
                    }
                    catch
                    {
                    }

                    int LimiteMaxSet = base.Variables.IntVariable("LimiteMaxSet", 0);
                    // Caps the load at LimiteMaxSet when Engine.LimiteMaxBPM is set and the limit
                    // is positive: 132 with a limit of 130 becomes 130. This path does not clamp
                    // to minWatt or maxWatt.
                    if (Engine.LimiteMaxBPM && LimiteMaxSet > 0)
                    {
                        if (valueWatt > LimiteMaxSet)
                        {
                            valueWatt = LimiteMaxSet;
                        }
                    }
                    // Recorded even when no command follows, so the keep-alive repeats this step's
                    // load.
                    LastSentWatt = valueWatt;

                    // The bike is sent a load only when it differs from the stored WattSet text,
                    // which avoids repeating an identical command.
                    if (base.Variables["WattSet"].ToString() != valueWatt.ToString())
                    {
                        base.WriteVariable("WattSet", valueWatt.ToString());

                        commErgo.IC_TrasmittWatt(valueWatt);
                    }
                }
            }

        }

        /// <summary>
        /// Sends only the stop command; the variables and the port are left as they are.
        /// </summary>
        public override void OnStopMachine()
        {
            commErgo.IC_StopEx();
        }
  
        #endregion
    }
}
