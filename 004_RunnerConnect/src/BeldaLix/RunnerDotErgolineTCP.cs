/*
 * Drives an exercise bike reached over TCP as a runner: a name of the form TCP: followed by the
 * address supplies the device, and a ProtocolErgolineTCP on port 3000 carries every command.
 * OnTick polls the bike at most about once per 300 ms while holding a lock on Variables. It copies
 * time, distance, calories, watts, rpm and heart rate into the variables table and logs them while
 * a test runs. The handlers turn user and test-program requests into variable updates and load
 * commands. The Started variable holds 0 for stopped, 1 for running and 2 for paused, and it
 * decides which commands reach the bike. LastSentWatt holds the load that is re-sent every five
 * seconds while running.
 */
using System;
using Norrozo;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Net.NetworkInformation;
using System.Media;
using System.Threading;

namespace BeldaLix
{
    public class RunnerDotErgolineTCP : RunnerDotBase
    {        
        /// <summary>
        /// Created once in the constructor and shared by every handler; reconnects replace only its
        /// inner socket.
        /// </summary>
        ProtocolErgolineTCP tcpErgo = null;
        /// <summary>
        /// Time of the last poll; the set handlers also reset it, which pushes the next poll at
        /// least 300 ms past a user command.
        /// </summary>
        DateTime LastRead = DateTime.Now;
        DateTime LastCalc = DateTime.Now;
        /// <summary>
        /// Paces the five-second re-send of LastSentWatt in OnTick.
        /// </summary>
        DateTime LastSendWattTime = DateTime.Now;
        DateTime LastPing = DateTime.Now;
        string _ip = String.Empty;
        int TickTimeOut = 1;
        /// <summary>
        /// Previous distance reading, compared with each new one in OnTick.
        /// </summary>
        int lastDistance = 0;
        /// <summary>
        /// Load most recently set by start, step or user changes; OnTick re-sends it every five
        /// seconds while Started is 1.
        /// </summary>
        int LastSentWatt = 0;

        /// <summary>
        /// Strips the TCP: prefix to get the address; a name without it leaves _ip empty, which the
        /// protocol constructor cannot parse.
        /// </summary>
        public RunnerDotErgolineTCP(string dotName, string tipoMacchina)
            : base(dotName)
        {
            this.tipoBike = tipoMacchina;
            if (dotName.Contains("TCP:"))
            {
                _ip = dotName.Replace("TCP:", "");
            }            
            // Port 3000 is fixed for every bike.
            this.tcpErgo = new ProtocolErgolineTCP(_ip, 3000);
            OpenPort();            
        }

        /// <summary>
        /// Same as the other constructor, but also sets the load range that OnSetWatt,
        /// OnSetWattDelta and OnSetLimiteMaxDelta clamp to.
        /// </summary>
        public RunnerDotErgolineTCP(string dotName, string tipoMacchina, int minWatt, int maxWatt)
            : base(dotName)
        {
            this.tipoBike = tipoMacchina;
            this.minWatt = minWatt;
            this.maxWatt = maxWatt;
            if (dotName.Contains("TCP:"))
            {
                _ip = dotName.Replace("TCP:", "");
            }
            this.tcpErgo = new ProtocolErgolineTCP(_ip, 3000);
            OpenPort();
        }

        /// <summary>
        /// Reconnects when the last connect failed or the socket has dropped; when both report
        /// connected it does nothing.
        /// </summary>
        private void OpenPort()
        {            
            this.tcpErgo.PortName = Name;
            if (!this.tcpErgo.IsConnected || !this.tcpErgo.sok.Connected)
            {
                this.tcpErgo.OpenSocketTCP();
            }
        }

        /// <summary>
        /// Seeds the variables that the tick and the handlers read, with zero strings until the
        /// first poll fills them.
        /// </summary>
        public override void OnInstall()
        {
            base.OnInstall();
            base.Variables.Add("Type", "Bike");
            base.Variables.Add("Model", this.tipoBike);
            base.Variables.Add("Rpm", "000");
            base.Variables.Add("Watt", "0");
            base.Variables.Add("WattSet", "0");
            base.Variables.Add("Bpm", "000");
            base.Variables.Add("Distance", "000");
            base.Variables.Add("Calories", "000");
            base.Variables.Add("Note", "0");
        }

        /// <summary>
        /// The stop command goes out while the socket is still open, and only then is the link
        /// closed.
        /// </summary>
        public override void OnUninstall()
        {
            this.tcpErgo.IC_StopEx();
            this.tcpErgo.CloseSocketTCP();
        }

        /// <summary>
        /// The Variables table stays locked for the whole poll, including every network round trip,
        /// and each round trip can block up to the 1.5 s socket timeout.
        /// </summary>
        protected override void OnTick()
        {            
            VariablesTable variables = Variables;
            Monitor.Enter(variables);
            try
            {                
                // Ticks within 300 ms of LastRead do nothing.
                if ((DateTime.Now - LastRead).TotalMilliseconds > 300.0)
                {
                    //VERIFICO SE CI SONO
                    bool controllaCarichi = false;
                    // With NoConnect set to 1 the bike is not polled at all, and the tick only
                    // pings the address.
                    if ((Variables.Contains("NoConnect")) && (Variables["NoConnect"].ToString() == "1"))
                    {
                        controllaCarichi = true;
                    }
                    if (controllaCarichi == false)
                    {
                        LastRead = DateTime.Now;
                        if (this.tcpErgo != null)
                        {
                            // IsConnected reflects the last connect attempt; a link dropped since
                            // then is reconnected by the protocol on the next send instead.
                            if (this.tcpErgo.IsConnected)
                            {                                
                                //LEGGO I DATI                                                                                    
                                    if (Variables.Contains("Started"))
                                    {
                                        if (Variables.IntVariable("Started") == 1)
                                        {
                                            //Tempo
                                            string tempVal;
                                            // Time, distance and calories are read only while a
                                            // test runs.
                                            tempVal = tcpErgo.StateReq_Time();
                                            // A reply shorter than four characters or with
                                            // non-digits throws inside this block, and the
                                            // previous time values stay as they were.
                                            try
                                            {
                                                if (tempVal != String.Empty)
                                                {
                                                    string val3;
                                                    string val2;
                                                    // The first two digits are minutes and the next two
                                                    // are seconds. 1234 gives 754 s and Time 00:12:34,
                                                    // while 7505 gives 4505 s and 01:15:05.
                                                    val3 = tempVal.Substring(2, 2);
                                                    val2 = tempVal.Substring(0, 2);
                                                    int val3i;
                                                    int val2i;
                                                    int val1i;
                                                    val3i = Convert.ToInt32(val3);
                                                    val2i = Convert.ToInt32(val2);
                                                    val1i = val2i / 60;
                                                    int secondi = val3i + (val2i * 60);
                                                    // TimeSec carries TimeExOffset on top, while
                                                    // TimeSecReg keeps the bike's own count, which is
                                                    // the one logged.
                                                    WriteVariable("TimeSec", secondi + TimeExOffset);
                                                    WriteVariable("TimeSecReg", secondi);
                                                    //Ricalcolo tempo per la presentazione sul gifino
                                                    tempVal = string.Format("{0:00}:{1:00}:{2:00}", val1i, val2i % 60, val3i);
                                                    WriteVariable("Time", tempVal);                                                    
                                                }
                                            }
                                            catch { }
                                            //Distanza
                                            string distValue;
                                            
                                            distValue = tcpErgo.StateReq_Distance();
                                            try
                                            {
                                                if (distValue != String.Empty)
                                                {
                                                    int d = 0;
                                                    d = Convert.ToInt32(distValue);
                                                    // Both branches format the same way: a point goes
                                                    // after the first two digits, so 1234 becomes 12.34,
                                                    // and a one-digit reply throws and is skipped.
                                                    if (d < lastDistance)   //HA AZZERATO
                                                    {
                                                        distValue = distValue.Insert(2, ".");
                                                    }
                                                    else
                                                    {
                                                        distValue = distValue.Insert(2, ".");
                                                    }
                                                    lastDistance = d;
                                                    Debug.Print("Distanza:" + d);
                                                    WriteVariable("Distance", distValue);
                                                }
                                            }
                                            catch { }
                                            //Calorie
                                            string calValue;
                                            calValue = tcpErgo.StateReq_Calories();
                                            // Written as returned, so a failed or mistagged reply
                                            // blanks Calories.
                                            WriteVariable("Calories", calValue);
                                        }
                                    }
                                try
                                {
                                    // Watts are polled on every tick, whether a test is running or
                                    // not.
                                    string wattUltimo = tcpErgo.StateReq_Watt();        //SOLO IN CICLO...
                                    WriteVariable("Watt", wattUltimo);
                                }
                                catch { }
                                //RINVIO I DATI                                                                            
                                if ((DateTime.Now - LastSendWattTime).TotalMilliseconds > 5000)
                                {
                                    try
                                    {
                                        LastSendWattTime = DateTime.Now;
                                        if (Variables.IntVariable("Started") == 1)
                                        {
                                            tcpErgo.IC_TrasmittWatt(LastSentWatt);
                                        }
                                    }
                                    catch { }
                                }                                
                                // An empty reply from either query is written as is, clearing Rpm
                                // or Bpm until the next good read.
                                WriteVariable("Rpm", tcpErgo.StateReq_RPM());
                                WriteVariable("Bpm", tcpErgo.StateReq_FC());
                                RecalcCardioAlarm();
                                RecalcLavoroIstantaneo();
                                if (Variables.Contains("Started"))
                                {
                                    if (Variables.IntVariable("Started") == 1)
                                    {
                                        if (Variables.Contains("Rpm"))
                                        {
                                            if (Log != null)
                                            {
                                                // While running, one row of values is logged per
                                                // poll, at about the 300 ms poll rate, when a log is
                                                // attached.
                                                LogVariable("TimeSecReg", "TimeSecReg", "sec");
                                                LogVariable("Bpm", "Bpm", "bpm");
                                                LogVariable("Rpm", "Rpm", "Rpm");
                                                LogVariable("Watt", "Watt", "Watt");
                                                LogVariable("Borg", "Borg", "Borg");
                                                LogVariable("Work", "Work", "Work");
                                                LogVariable("DeltaEx", "DeltaEx", "DeltaEx");
                                                LogVariable("Distance", "Distance", "mt");
                                                LogVariable("Calories", "Calories", "kcal");
                                                LogVariable("Note", "Note", "Note");                                            
                                            }
                                        }
                                    }
                                }
                                TickTimeOut = 1;
                                LastRead = DateTime.Now;                                
                            }                            
                            else
                            {
                                // A bike that was off or unreachable is looked for again.
                                OpenPort();
                            }
                        }
                    }
                    else
                    {
                        // Ping.Send blocks until a reply or its default timeout while the
                        // Variables lock is held.
                        Ping pingSender = new Ping();                        
                        
                        string ipAddr = _ip;
                        PingReply reply = pingSender.Send(ipAddr);
                    }
                    
                }
            }
            finally
            {
                Monitor.Exit(variables);
            }
        }

        /// <summary>
        /// Clamps to minWatt..maxWatt, so with a 25 to 400 range a request of 500 becomes 400.
        /// WattSet is always updated, but the bike gets the load, and LastSentWatt changes, only
        /// while Started is 1; a load set before start is sent by OnStartTest.
        /// </summary>
        public override void OnSetWatt(int newValue)
        {
            TickTimeOut = 3;
            LastRead = DateTime.Now;
            newValue = Math.Max(newValue, this.minWatt);
            newValue = Math.Min(newValue, this.maxWatt);
            WriteVariable("WattSet", newValue.ToString());
            if (Variables["Started"].ToString() == "1")
            {
                LastSentWatt = newValue;
                this.tcpErgo.IC_TrasmittWatt(newValue);
            }
        }

        /// <summary>
        /// Adds the delta to WattSet and clamps: WattSet 100 with -10 gives 90, and with +400 under
        /// a 400 maximum gives 400. LastSentWatt takes the value even when the test is not running.
        /// </summary>
        public override void OnSetWattDelta(int deltaValue)
        {
            if (Variables.Contains("WattSet"))
            {
                try
                {
                    int newValue;
                    newValue = Variables.IntVariable("WattSet") + deltaValue;
                    newValue = Math.Max(newValue, this.minWatt);
                    newValue = Math.Min(newValue, this.maxWatt);
                    LastSentWatt = newValue;
                    TickTimeOut = 3;
                    LastRead = DateTime.Now;
                    WriteVariable("WattSet", newValue.ToString());
                    if (Variables["Started"].ToString() == "1")
                    {
                        this.tcpErgo.IC_TrasmittWatt(newValue);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Stores the requested Borg value only; unlike OnSetBorgDelta it neither clamps nor
        /// updates Borg.
        /// </summary>
        public override void OnSetBorg(int newValue)
        {
            LastRead = DateTime.Now;
            WriteVariable("BorgSet", newValue.ToString());
        }

        /// <summary>
        /// Clamps to Engine.BorgMin..BorgMax and writes both BorgSet and Borg; a non-numeric
        /// BorgSet throws and changes nothing.
        /// </summary>
        public override void OnSetBorgDelta(int deltaValue)
        {
            if (Variables.Contains("BorgSet"))
            {
                try
                {
                    int newValue = Convert.ToInt32(Variables["BorgSet"].ToString());
                    newValue += deltaValue;
                    newValue = Math.Max(newValue, Engine.BorgMin);
                    newValue = Math.Min(newValue, Engine.BorgMax);
                    LastRead = DateTime.Now;
                    WriteVariable("BorgSet", newValue.ToString());
                    WriteVariable("Borg", newValue.ToString());
                }
                catch { }
            }
        }

        /// <summary>
        /// Toggles the watt ceiling. Any LimiteMax other than -- (a number or empty) switches it
        /// off by writing -- and 0, while -- switches it on at the current WattSet; for example,
        /// WattSet 120 gives LimiteMax and LimiteMaxSet 120.
        /// </summary>
        public override void OnSetLimiteMaxOffOn()
        {
            if (Variables.Contains("LimiteMax"))
            {
                try
                {
                    string valore;
                    valore = Variables.StringVariable("LimiteMax");
                    if (String.IsNullOrEmpty(valore) || valore != "--")
                    {
                        WriteVariable("LimiteMax", "--");
                        WriteVariable("LimiteMaxSet", 0);
                    }
                    else
                    {
                        if (Variables.Contains("WattSet"))
                        {
                            int newValue;
                            newValue = Variables.IntVariable("WattSet");
                            WriteVariable("LimiteMax", newValue);
                            WriteVariable("LimiteMaxSet", newValue);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Moves an active ceiling by the delta within minWatt..maxWatt and, if the new ceiling
        /// falls below WattSet, lowers the load through OnSetWatt. For example, ceiling 150, delta
        /// -10 and WattSet 145 give a ceiling of 140 and OnSetWatt(140); nothing happens while
        /// LimiteMax is --.
        /// </summary>
        public override void OnSetLimiteMaxDelta(int deltaValue)
        {
            if (Variables.Contains("LimiteMaxSet") && Variables.Contains("LimiteMax"))
            {
                try
                {
                    string valore;
                    valore = Variables.StringVariable("LimiteMax");
                    if (valore != "--")
                    {
                        int wattPrima;
                        wattPrima = Variables.IntVariable("LimiteMaxSet", -1);
                        int newValue = Convert.ToInt32(Variables["LimiteMaxSet"].ToString());
                        newValue += deltaValue;
                        newValue = Math.Max(newValue, this.minWatt);
                        newValue = Math.Min(newValue, this.maxWatt);
                        WriteVariable("LimiteMax", newValue.ToString());
                        WriteVariable("LimiteMaxSet", newValue.ToString());
                        if (Variables.Contains("WattSet"))
                        {
                            int wattCorrente;
                            wattCorrente = Variables.IntVariable("WattSet");
                            if (newValue < wattCorrente)
                            {
                                OnSetWatt(newValue);
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Delegates to the base class and only delays the next poll.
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
        /// Returns at once if Started is already 0. Otherwise it resets the test variables, then
        /// builds RiepilogoEx as five newline-separated lines: calories, distance, heart rate,
        /// watts and rpm. Finally it stops the bike and lets the base class finish.
        /// </summary>
        public override void OnStopTest()
        {
            if (Variables.IntVariable("Started") != 0)
            {                
                ResetTimeEsercizio();

                WriteVariable("Started", "0");

                WriteVariable("WattSet", "0");
                WriteVariable("AlarmCardio", "");
                WriteVariable("TestStep", "-1");
                WriteVariable("LimiteMax", "--");
                WriteVariable("LimiteMaxSet", "0");
                WriteVariable("Borg", Engine.BorgMin);
                WriteVariable("DeltaEx", "0");                
                OnSetBorg(Engine.BorgMin);
                OnSetDeltaEx(0);
                float testLoad = 0f;
                // The watt summary uses the first step's load, or 0 when no test is loaded.
                if (MyTest != null)
                {
                    testLoad = MyTest.Step[0].Load;
                }
                string calo, dist, hrt, watt, rpm;
                calo = GetCaloriesForRiepilogo();
                dist = GetDistanceForRiepilogo();
                hrt = GetBpmForRiepilogo();
                watt = GetWattForRiepilogo((float)testLoad);
                rpm = GetRpmForRiepilogo();                
                WriteVariable("RiepilogoEx", calo + "\n" + dist + "\n" + hrt + "\n" + watt + "\n" + rpm);
                tcpErgo.IC_StopEx();
                base.OnStopTest();
            }
        }

        /// <summary>
        /// Base start runs first and Started is read afterwards. From 0 the exercise time is
        /// zeroed, the exercise started and WattSet sent; from 2 only WattSet is re-sent, restoring
        /// the load that OnPauseTest set to 0. In both cases LastSentWatt matches what was sent,
        /// and Started becomes 1.
        /// </summary>
        public override void OnStartTest()
        {
            if (Variables.IntVariable("Started") != 1)            
            {
                base.OnStartTest();
                string startedValue = Variables["Started"];
                string wattValue = Variables["WattSet"].ToString();
                int wattVal = 0;
                try
                {
                    // A non-numeric WattSet leaves wattVal at 0.
                    wattVal = Convert.ToInt32(wattValue);
                }
                catch { }
                if (startedValue == "0")
                {
                    ExTime = TimeSpan.Zero;
                    tcpErgo.IC_StartExWithFC();                                        
                    tcpErgo.IC_TrasmittWatt(wattVal);
                    LastSentWatt = wattVal;
                }
                else
                {
                    if (startedValue == "2")
                    {
                        tcpErgo.IC_TrasmittWatt(wattVal);
                        LastSentWatt = wattVal;
                    }
                }
                WriteVariable("Started", "1");
                WriteVariable("AlarmCardio", "");
            }
        }

        /// <summary>
        /// Sets the commanded load to 0 while paused; LastSentWatt is kept, but the five-second
        /// re-send only runs while Started is 1.
        /// </summary>
        public override void OnPauseTest()
        {
            base.OnPauseTest();
            if (Variables.IntVariable("Started") != 2)
            {
                WriteVariable("Started", "2");
                WriteVariable("AlarmCardio", "");
                tcpErgo.IC_TrasmittWatt(0);
            }
        }

        /// <summary>
        /// Acts only while running, and only on a new step or when NeedRefreshStep is set, so
        /// repeated calls for the same step send nothing.
        /// </summary>
        public override void OnSetTestStep(int step, double speedValue, double caricoValue)
        {
            TickTimeOut = 3;
            LastRead = DateTime.Now;
            if (Variables.IntVariable("Started") == 1)
            {
                int numberCurrStep = Variables.IntVariable("TestStep", -1);
                if (numberCurrStep != step || NeedRefreshStep == true)        
                {
                    NeedRefreshStep = false;
                    string spath = String.Empty;
                    // A non-empty Beep variable names a sound file under ./Suoni/, which is played
                    // while the method carries on.
                    if ((spath = ReadVariable("Beep")) != "")
                    {
                        spath = "./Suoni/" + spath;
                        SoundPlayer player = new SoundPlayer(spath);
                        player.Play();
                    }                    
                    WriteVariable("TestStep", step);
                    // The step load is truncated to int, then scaled by DeltaExSet percent with
                    // integer arithmetic: 100 W with 15 gives 115, 100 W with -10 gives 90, and 33
                    // W with 10 gives 36.
                    int newCarico = (int)caricoValue;

                    int deltaEx = Variables.IntVariable("DeltaExSet", 0);
                    try
                    {
                        newCarico = newCarico + ((newCarico * deltaEx) / 100);
                    }
                    catch { }
                    int limiteMax = Variables.IntVariable("LimiteMaxSet", 0);
                    // The ceiling applies only when Engine.LimiteMaxBPM is on and LimiteMaxSet is
                    // positive; the step load is not clamped to minWatt..maxWatt here.
                    if (Engine.LimiteMaxBPM == true)
                    {
                        if (limiteMax > 0)
                        {
                            if (newCarico > limiteMax)
                            {
                                newCarico = limiteMax;
                            }
                        }
                    }
                    // LastSentWatt always follows the step, but the bike gets a command only when
                    // the value differs from WattSet as a string.
                    LastSentWatt = newCarico;
                    if (Variables["WattSet"].ToString() != newCarico.ToString())
                    {
                        WriteVariable("WattSet", newCarico.ToString());
                        tcpErgo.IC_TrasmittWatt(newCarico);
                    }
                }
            }
        }

        /// <summary>
        /// Sends only the stop command; unlike OnStopTest it changes no variables.
        /// </summary>
        public override void OnStopMachine()
        {
            tcpErgo.IC_StopEx();
        }
    }
}
