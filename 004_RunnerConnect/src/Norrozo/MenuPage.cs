/*
 * Hosts the menu page: the constructor binds each command name to its Exec_ handler, and Init
 * builds the fixed buttons and one panel per machine. Init seeds the per-machine "<dot>Started"
 * cache with -1 before the panels exist, so the first status refresh redraws every button. Tick
 * runs per frame. For each COM or TCP dot it copies live machine variables into the panel shapes
 * and refreshes the buttons. About every two seconds it also updates heartbeat, alarm colour,
 * test-step driving, labels and the heart graph. It ends by turning the page background yellow
 * while any machine reports AlarmCardio. SizeChanged rebuilds the whole page through Init.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Linq;

using Norrozo;
using BeldaLix;


namespace Norrozo {
    public partial class MenuPage : RunnerPage {

        /// <summary>
        /// The command names here are the ones buttons and callbacks put into their commands; a
        /// name not listed reaches no handler on this page.
        /// </summary>
        public MenuPage(Kernel core, Rectangle clientRectangle)
            : base(core, clientRectangle) {

            // Connect executors
            this.PageDot.Parser.Actions.Add(new DotLangAction("exit", new CmdDotLangAction(Exec_EXIT)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("print", new CmdDotLangAction(Exec_PRINT)));
      
            this.PageDot.Parser.Actions.Add(new DotLangAction("selectAthlete", new CmdDotLangAction(Exec_SELECT_PATIENT)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("selectedAthlete", new CmdDotLangAction(Exec_SELECTED_PATIENT)));

            this.PageDot.Parser.Actions.Add(new DotLangAction("selectTest", new CmdDotLangAction(Exec_SELECTTEST)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("startTest", new CmdDotLangAction(Exec_STARTTEST)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("stopTest", new CmdDotLangAction(Exec_STOPTEST)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("endTest", new CmdDotLangAction(Exec_ENDTEST)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("pauseTest", new CmdDotLangAction(Exec_PAUSETEST)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setSpeed", new CmdDotLangAction(Exec_SETSPEED)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setElevation", new CmdDotLangAction(Exec_SETELEVATION)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setWatt", new CmdDotLangAction(Exec_SETWATT)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setBorg", new CmdDotLangAction(Exec_SETBORG)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setDeltaEx", new CmdDotLangAction(Exec_SETDELTAEX)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setDeltaExZero", new CmdDotLangAction(Exec_SETDELTAEXZERO)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setLimiteMax", new CmdDotLangAction(Exec_SETLIMITEMAX)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("setLimiteMaxOffOn", new CmdDotLangAction(Exec_SETLIMITEMAXOFFON)));

            this.PageDot.Parser.Actions.Add(new DotLangAction("setupGeneral", new CmdDotLangAction(Exec_SETUPGENERAL)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("openChart", new CmdDotLangAction(Exec_OPENCHART)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("note", new CmdDotLangAction(Exec_NOTE_PATIENT)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("selectGroup", new CmdDotLangAction(Exec_SELECT_GROUP)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("selectedGroup", new CmdDotLangAction(Exec_SELECTED_GROUP)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("freeMachines", new CmdDotLangAction(Exec_FREE_MACHINES)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("freedMachines", new CmdDotLangAction(Exec_FREED_MACHINES)));
            this.PageDot.Parser.Actions.Add(new DotLangAction("SetMachineConnectionOffOn", new CmdDotLangAction(Exec_SETMACHINECONNECTIONOFFON)));
        }

        /// <summary>
        /// Time of the last slow update in Tick.
        /// </summary>
        DateTime LastBeat = DateTime.Now;

        /// <summary>
        /// True only while SizeChanged rebuilds the page, so the rebuilt shapes appear without
        /// fade-in.
        /// </summary>
        bool HideFades = false;

        /// <summary>
        /// Page background used while any machine reports AlarmCardio "1".
        /// </summary>
        Color alarmBackColor = Color.Yellow;
        
        /// <summary>
        /// Builds the page in a fixed order. The setup, group, free and chart buttons each stack on
        /// PageShapes.Last, so their order decides their positions.
        /// </summary>
        public override void Init() {
            this.Name = "Main Menu";
            this.BackgroundColor = Color.LightGray;

            Shape shape;

            // Each image shape has its own try, so a failing image drops only that shape and the
            // rest of the page still builds.
            try {
                shape = new Shape();
                shape.Name = "logo";
                shape.SetImage(".\\cardio-logo.png");
                shape.ShapePositioners.Add(new AlignToRightPositioner(ClientRectangle));
                shape.ShapePositioners.Add(new AlignToBottomPositioner(ClientRectangle));
                if (!HideFades) {
                    shape.ShapeAnimations.Add(new FadeInAnimation(0.1f));
                }
                this.PageShapes.add(shape);
            } catch {   
            }

            try {
                shape = new Shape();
                shape.Name = "banner";
                shape.SetImage(".\\banner-logo.png");
                shape.ShapePositioners.Add(new AlignToBottomPositioner(ClientRectangle));
                if (!HideFades) {
                    shape.ShapeAnimations.Add(new FadeInAnimation(0.1f));
                }
                this.PageShapes.add(shape);
            } catch {
            }

            try {
                shape = new Shape();
                shape.Width = 36;
                shape.Height = 36;
                shape.SetImage(".\\change.png");
                shape.ImagePosX = 6;
                shape.ImagePosY = 6;
                shape.BackColor = Color.Gray;
                shape.HoverColor = Color.Orange;
                shape.CanHover = true;
                shape.IsOpaque = true;
                // Setup button at the bottom-right corner. It opens setup only when every machine
                // is idle.
                shape.Command = DotLangCmdFluent.Cmd("setupGeneral").Get().ToString();
                shape.ShapePositioners.Add(new AlignToRightPositioner(ClientRectangle));
                shape.ShapePositioners.Add(new AlignToBottomPositioner(ClientRectangle));
                this.PageShapes.add(shape);
            } catch {
            }

            //Bottone per l'avvio degli esercizi di gruppo
            try {
                // Right-aligned with the previous shape and raised by its own height plus 10 px.
                // Setup, group, free and chart therefore form a column growing upward.
                shape = new Shape();
                shape.Width = 65;
                shape.Height = 36;
                shape.SetImage(".\\startGroup.png");
                shape.ImagePosX = 6;
                shape.ImagePosY = 6;
                shape.BackColor = Color.Gray;
                shape.HoverColor = Color.Orange;
                shape.CanHover = true;
                shape.IsOpaque = true;
                shape.Command = DotLangCmdFluent.Cmd("selectGroup").Get();
                shape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
                shape.ShapePositioners.Add(new AlignToTopPositioner(this.PageShapes.Last, -shape.Height - 10));
                this.PageShapes.add(shape);
            } catch {
            }

            //Bottone per liberare le macchine assegnate
            try {
                shape = new Shape();
                shape.Width = 65;
                shape.Height = 36;
                shape.SetImage(".\\freeMachines.png");
                shape.ImagePosX = 6;
                shape.ImagePosY = 6;
                shape.BackColor = Color.Gray;
                shape.HoverColor = Color.Orange;
                shape.CanHover = true;
                shape.IsOpaque = true;
                shape.Command = DotLangCmdFluent.Cmd("freeMachines").Get();
                shape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
                shape.ShapePositioners.Add(new AlignToTopPositioner(this.PageShapes.Last, -shape.Height - 10));
                this.PageShapes.add(shape);
            } catch {
            }

            //Bottone per aprire il chart manager
            try {
                shape = new Shape();
                shape.Width = 65;
                shape.Height = 36;
                shape.SetImage(".\\openChart.png");
                shape.ImagePosX = 6;
                shape.ImagePosY = 6;
                shape.BackColor = Color.Gray;
                shape.HoverColor = Color.Orange;
                shape.CanHover = true;
                shape.IsOpaque = true;
                shape.Command = DotLangCmdFluent.Cmd("openChart").Get();
                shape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
                shape.ShapePositioners.Add(new AlignToTopPositioner(this.PageShapes.Last, -shape.Height - 10));
                this.PageShapes.add(shape);
            } catch {
            }            

            // Machine panels start at (10, 20) and sit 340 px apart. Rows are 705 px high, or 750
            // when the maximum-limit row is shown.
            int fromX = 10, fromY = 20, deltaX = 340, deltaY = 705;

            // Zona dedicata ai test da avviare
            if (MyEngine.LimiteMaxBPM) {
                deltaY = 750;
            } else {
                deltaY = 705;
            }
            
            // Seeds "<dot>Started" with -1 in PageDot's variables, adding or overwriting it under
            // the variables lock. -1 differs from 0, 1 and 2, so SetActionButtonsStatus treats
            // every machine as changed on its first pass.
            foreach (Dot dotExc in Engine.InstalledDots) {
                if (dotExc.Name.StartsWith("COM") || dotExc.Name.StartsWith("TCP")) {
                    bool hTaken = false;
                    try {
                        Monitor.Enter(PageDot.Variables, ref hTaken);

                        if (!PageDot.Variables.Contains((dotExc.Name + "Started").ToString()))
                            this.PageDot.Variables.Add(((dotExc.Name + "Started").ToString()), -1);
                        else
                            this.PageDot.WriteVariable((dotExc.Name + "Started").ToString(), -1);

                    } finally {
                        if (hTaken) Monitor.Exit(PageDot.Variables);
                    }
                }
            }

            foreach (Dot dot in Engine.InstalledDots) {
                if (dot.Name.StartsWith("COM") || dot.Name.StartsWith("TCP")) {
                    bool lockWasTaken = false;
                    try {
                        Monitor.Enter(dot.Variables, ref lockWasTaken);

                        // The dot's variables lock is held while its panel is built, because
                        // CreateDotShapes reads Type, Started, NoConnect and Model.
                        CreateDotShapes(dot, fromX, fromY);
                    } finally {
                        if (lockWasTaken) Monitor.Exit(dot.Variables);
                    }
                    fromX += deltaX;
                    // Wrap rule: after each panel x advances by 340, and once x passes Right - 410
                    // the next panel starts a new row. With Right at 1920, x runs 10, 350, 690,
                    // 1030, 1370, then 1710 passes 1510, so five panels fit per row.
                    if (fromX > this.ClientRectangle.Right - (deltaX + 70)) {
                        fromY += deltaY + 10;
                        fromX = 10;
                    }
                }
            }

            // Vertical view size
            MyEngine.VerticalViewSize = (fromY + deltaY);

                // Load the demo banner
            try {
                // Demo banner at the top-right, drawn from the embedded resource; a failure skips
                // it.
                using (Bitmap bitmapLogo = new Bitmap(RunnerConnect.Properties.Resources.Demo_button)) {
                    shape = new Shape();
                    shape.SetImage(bitmapLogo);
                    shape.ShapePositioners.Add(new AlignToRightPositioner(ClientRectangle, 0));
                    shape.ShapePositioners.Add(new AlignToTopPositioner(ClientRectangle, 0));
                    if (!HideFades) {
                        shape.ShapeAnimations.Add(new FadeInAnimation(0.05f));
                    }
                    this.PageShapes.add(shape);
                }
            } catch {
            }
        }

        /// <summary>
        /// Machines split by alarm state by CreateOrderedDotLists.
        /// </summary>
        Dots dotAlarmed = new Dots();
        Dots dotNormal = new Dots();

        /// <summary>
        /// Rebuilds both lists from the machines' live AlarmCardio: "1" goes to dotAlarmed and
        /// anything else to dotNormal.
        /// </summary>
        private void CreateOrderedDotLists() {
            dotAlarmed.Clear();
            dotNormal.Clear();

            foreach (Dot dot in Engine.InstalledDots) {
                if (dot.Name.StartsWith("COM") || dot.Name.StartsWith("TCP")) {
                    string alarm = SendGetVariable(dot.Name + "/" + "AlarmCardio");
                    if (alarm == "1") {
                        dotAlarmed.Add(dot);
                    } else {
                        dotNormal.Add(dot);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any machine has changed side since the last split: an alarmed
        /// one no longer at "1", or a normal one now at "1".
        /// </summary>
        private bool CheckOrderedDotLists() {
            foreach (Dot dot in dotAlarmed) {
                string alarm = SendGetVariable(dot.Name + "/" + "AlarmCardio");
                if (alarm != "1") {
                    return true;
                }
            }

            foreach (Dot dot in dotNormal) {
                string alarm = SendGetVariable(dot.Name + "/" + "AlarmCardio");
                if (alarm == "1") {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On entering the page, each machine receives the current speed unit; these writes do not
        /// wait for an echo.
        /// </summary>
        public override void Enter() {
            
            foreach (Dot dot in Engine.InstalledDots) {
                if (dot.Name.StartsWith("COM") || dot.Name.StartsWith("TCP")) {
                    SendSetVariable(dot.Name, "SpeedUnit", MyEngine.UnitaDiMisura);
                }
            }
        }

        /// <summary>
        /// Clears every shape before the base resize, then runs Init with fades off so the rebuild
        /// shows at once.
        /// </summary>
        public override void SizeChanged(Rectangle clientRectangle) {
            this.PageShapes.Clear();
            base.SizeChanged(clientRectangle);
            
            this.HideFades = true;
            Init();
            this.HideFades = false;
        }

        /// <summary>
        /// Returns true when any shape changed and needs drawing. AggiornaGraficoTest returns true
        /// whenever a machine has a test map, so with machines present the result is true on every
        /// tick.
        /// </summary>
        public override bool Tick() {
            bool ret = base.Tick();
            bool beat = false;
            // TimeSpan.Seconds is the whole-seconds component, so the slow updates run once at
            // least two whole seconds have passed since LastBeat.
            if ((DateTime.Now - LastBeat).Seconds > 1) {
                beat = true;
                LastBeat = DateTime.Now;
            }
            string testName = string.Empty;
            int macStartato = 0;
            foreach (Dot dot in Engine.InstalledDots) {
                if (dot.Name.StartsWith("COM") || dot.Name.StartsWith("TCP")) {
                    RunnerDotBase m = (RunnerDotBase)dot;

                    testName = SendGetVariable(dot.Name + "/" + "TestName");
                    string Started = string.Empty;
                    string TimeSec = string.Empty;
                    // NoConnect "1" later turns the backdrop slate gray regardless of alarm.
                    bool noConnect_NoCom = SendGetVariable(dot.Name + "/" + "NoConnect") == "1";
                    Started = SendGetVariable(dot.Name + "/" + "Started");

                    if (AggiornaGraficoTest(m)) {
                        ret = true;
                    }

                    if (RiepilogoToShape("exgraph", "RiepilogoEx", dot)) {
                        ret = true;
                    }

                    if (VariableToShape("time", "Time", dot)) {
                        ret = true;
                    }
                    // Speed is sent by the machine without a decimal point and shown with one
                    // digit after it, for example "125" becomes "12.5".
                    if (VariableOneDecToShape("speed", "SpeedSet", dot)) {
                        ret = true;
                    }
                    if (VariableElevationToShape("elevation", "ElevationSet", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("watt", "WattSet", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("bpm", "Bpm", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("rpm", "Rpm", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("distance", "Distance", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("calories", "Calories", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("borg", "BorgSet", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("deltaex", "DeltaExSet", dot)) {
                        ret = true;
                    }
                    if (VariableToShape("work", "Work", dot)) {
                        ret = true;
                    }
                    // The maximum limit is shown as an integer when the dot's tipoBelt is empty,
                    // and with one decimal otherwise.
                    if (MyEngine.LimiteMaxBPM) {
                        if (string.IsNullOrEmpty(m.tipoBelt)) {
                            if (VariableToShape("limitemax", "LimiteMax", dot)) {
                                ret = true;
                            }
                        } else {
                            if (VariableOneDecToShape("limitemax", "LimiteMax", dot)) {
                                ret = true;
                            }
                        }
                    }
                   
                    // Buttons are refreshed on every tick, not only on the beat.
                    SetActionButtonsStatus(dot); ;
                                      
                    if (beat) {
                        if (VariableToHeartbeat("heartbeat", "Bpm", dot)) {
                            ret = true;
                        }
                        if (AlarmCardioToShape("alarm", dot, noConnect_NoCom)) {
                            ret = true;
                        }

                        //Aggiorno lo step del test in corso, applico i cambiamenti in stepetest
                        if (!string.IsNullOrEmpty(testName) &&
                            (testName.ToUpper() != "MANUALE") &&
                            (testName != "#") &&
                            (m.MyTest != null) &&
                            (m.MyTest.Step != null) &&
                            (m.MyTest.Step.Count > 0)
                            ) {
                            // On the beat, a running machine (Started "1") with a loaded,
                            // non-manual protocol is kept on the right step. Elapsed TimeSec is
                            // mapped to a step with FindStepIndex, and that step's speed and load
                            // are sent. This repeats each beat even when the step has not changed.
                            try {
                                if (Started == "1") {
                                    TimeSec = SendGetVariable(dot.Name + "/" + "TimeSec");
                                    if (!string.IsNullOrEmpty(TimeSec) && (TimeSec != "#")) {
                                        int seconds = System.Convert.ToInt32(TimeSec);

                                        int step = m.MyTest.FindStepIndex(seconds);
                                        if (step >= 0 && step < m.MyTest.Step.Count) {
                                            FaseTest fase = m.MyTest.Step[step];
                                            SendCommand(
                                                dot.Name,
                                                DotLangCmdFluent.Cmd("CLL")
                                                    .Param("dot", dot.Name)
                                                    .Param("method", "SetTestStep")
                                                    .Param("speed", fase.Speed)
                                                    .Param("elevation", fase.Load)
                                                    .Param("step", step)
                                                    .Get());
                                        } else {
                                            // Outside the step range, once the elapsed seconds
                                            // reach TotalTestTime, StopTest is sent three times to
                                            // end the test.
                                            if (seconds >= m.MyTest.TotalTestTime) {

                                                SendCallMethod(dot.Name, "StopTest");
                                                SendCallMethod(dot.Name, "StopTest");
                                                SendCallMethod(dot.Name, "StopTest");
                                            }
                                        }
                                    }
                                }
                            } catch { }
                        }

                        // The header text is rebuilt on the beat from the machine's patient,
                        // cardio range and test name.
                        if (ExerciseToShape("exerc", dot)) {
                            ret = true;
                        }

                        string BPM = SendGetVariable(dot.Name + "/" + "Bpm");
                        string Speed = SendGetVariable(dot.Name + "/" + "Speed");
   
                        // The heart graph is redrawn only while the machine reports a non-empty,
                        // non-zero Bpm and Speed.
                        if (!String.IsNullOrEmpty(BPM) && BPM != "0") {
                            if (!String.IsNullOrEmpty(Speed) && Speed != "0") {
                                if (VariableToHeartgraph("heartgraph", "Bpm", dot)) {
                                    ret = true;
                                }
                            }
                        }
                    }
                    macStartato++;
                }
            }

            // Background follows the machines' AlarmCardio. A full redraw is requested only when
            // the colour actually changes.
            bool fTrovato = false;
            foreach (Dot dot in Engine.InstalledDots) {
                if (dot.Name.StartsWith("COM") || dot.Name.StartsWith("TCP")) {
                    string AllarmeFungo = SendGetVariable(dot.Name + "/" + "AlarmCardio");
                    if (AllarmeFungo == "1") {
                        fTrovato = true;
                    }
                }
            }

            if (fTrovato) {
                if (this.BackgroundColor != alarmBackColor) {
                    this.BackgroundColor = alarmBackColor;
                    this.Engine.UpdateAreas.DrawAll = true;
                }
            } else {
                if (this.BackgroundColor != Color.LightGray) {
                    this.BackgroundColor = Color.LightGray;
                    this.Engine.UpdateAreas.DrawAll = true;
                }

            }

            return ret;
        }

        /// <summary>
        /// Sets the header text from four live variables in the long format and returns true only
        /// when the text changed.
        /// </summary>
        private bool ExerciseToShape(string shapePrefix, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            Shape shape = this.PageShapes.FindName(shapeName);
            if (null != shape) {
                string patientText = SendGetVariable(dot.Name + "/" + "PatientName");
                string testText = SendGetVariable(dot.Name + "/" + "TestName");
                string patientMinCardio = SendGetVariable(dot.Name + "/" + "PatientMinCardio");
                string patientMaxCardio = SendGetVariable(dot.Name + "/" + "PatientMaxCardio");

                string newText = MachineTestToButton(patientText, testText, patientMinCardio, patientMaxCardio);

                if (shape.Text != newText) {
                    shape.Text = newText;
                    this.Engine.UpdateAreas.AddShapeArea(shape);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Short label: "name - test". With no test it becomes "name - [ MANUAL ]", or "[ MANUAL ]"
        /// with no name. Empty and "#" both count as missing.
        /// </summary>
        private string MachineTestToButton(string patientText, string testText) {

            string res = "";
            if (!string.IsNullOrEmpty(patientText) && patientText != "#") {
                res = patientText;
            }

            if (!string.IsNullOrEmpty(testText) && testText != "#") {
                res = res + " - " + testText;
            } else {
                if (!string.IsNullOrEmpty(res)) {
                    res = res + " - ";
                }
                res = res + "[ " + MyEngine.Dictionary.Text("MANUAL") + " ]";
            }

            return res;
        }

        /// <summary>
        /// Long label: four spaces, the first 9 characters of the name, then " min/max", then " - "
        /// and the first 11 characters of the translated test name. For example, name
        /// "Abcdefghijk", min "100", max "150" and test "Ramp" give "    Abcdefghi 100/150 - Ramp",
        /// assuming the dictionary returns "Ramp" unchanged. "MANUALE" is translated as "MANUAL".
        /// </summary>
        private string MachineTestToButton(string patientText, string testText, string patientMinCardio, string patientMaxCardio) {

            string res = "";
            if (!string.IsNullOrEmpty(patientText) && patientText != "#") {
                res = "    " + (patientText.Length >= 9 ? patientText.Substring(0, 9) : patientText);
            }

            if (!string.IsNullOrEmpty(patientMinCardio) && patientMinCardio != "#") {
                res = res + " " + patientMinCardio + "/";
            }
            if (!string.IsNullOrEmpty(patientMaxCardio) && patientMaxCardio != "#") {
                res = res + patientMaxCardio;
            }

            if (!string.IsNullOrEmpty(testText) && testText != "#") {
                if (testText == "MANUALE") {
                    testText = "MANUAL";
                }
                res = res + " - " + ((MyEngine.Dictionary.Text(testText).Length >= 11) ? MyEngine.Dictionary.Text(testText).Substring(0, 11) : MyEngine.Dictionary.Text(testText));
            } else {
                if (!string.IsNullOrEmpty(res)) {
                    res = res + " - ";
                }
                res = res + "[" + MyEngine.Dictionary.Text("MANUAL") + "]";
            }

            return res;
        }

        /// <summary>
        /// Copies a machine variable into the shape text. A "#" read leaves the previous text in
        /// place; otherwise the shape is redrawn only if the text changed.
        /// </summary>
        private bool VariableToShape(string shapePrefix, string dotVariable, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            Shape shape = this.PageShapes.FindName(shapeName);
            if (null != shape) {
                string value = SendGetVariable(dot.Name + "/" + dotVariable);

                if (value != "#") {
                    if (shape.Text != value) {
                        shape.Text = value;
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Like VariableToShape, but a value also makes the shape visible. A "#" read blanks the
        /// text without queuing a redraw.
        /// </summary>
        private bool RiepilogoToShape(string shapePrefix, string dotVariable, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            Shape shape = this.PageShapes.FindName(shapeName);
            if (null != shape) {
                string value = SendGetVariable(dot.Name + "/" + dotVariable);

                if (value != "#") {
                    shape.Visible = true;
                    if (shape.Text != value) {
                        shape.Text = value;
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                        ret = true;
                    }                                        
                } else {
                    shape.Text = "";
                }
            }
            return ret;
        }

        /// <summary>
        /// Drives the heart icon from Bpm. Zero removes the animation and hides the icon. Otherwise
        /// the speed is (bpm - 30) / 200, clamped to 0.01–0.3, and stays 0 for bpm of 30 or less.
        /// For example, 70 gives 0.2 and 100 gives 0.3. A non-numeric value is ignored.
        /// </summary>
        private bool VariableToHeartbeat(string shapePrefix, string dotVariable, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            Shape shape = this.PageShapes.FindName(shapeName);
            if (null != shape) {
                string value = SendGetVariable(dot.Name + "/" + dotVariable);

                try {
                    double speed = 0;
                    int bpm = System.Convert.ToInt32(value);

                    if (bpm == 0) {
                        if (shape.ShapeAnimations.Count > 0) {
                            shape.ShapeAnimations.Clear();
                            shape.Visible = false;
                            this.Engine.UpdateAreas.AddShapeArea(shape);
                            ret = true;
                        }
                    } else {
                        if (bpm > 30) {
                            speed = ((float)bpm - 30f) / 200;
                            speed = Math.Min(speed, 0.3);
                            speed = Math.Max(speed, 0.01);
                        }

                        if (shape.ShapeAnimations.Count == 0) {
                            shape.ShapeAnimations.Add(new HeartbeatAnimation(0.0f));
                            shape.Visible = true;
                        }

                        // The animation is created once and afterwards only its AlphaSpeed
                        // changes, so the pulse rate follows the heart rate without restarting.
                        HeartbeatAnimation hAnim = (HeartbeatAnimation)shape.ShapeAnimations[0];

                        if (Math.Abs(hAnim.AlphaSpeed) != Math.Abs(speed)) {
                            hAnim.AlphaSpeed = (float)speed;
                            ret = true;
                        }
                    }
                } catch { }
            }
            return ret;
        }

        /// <summary>
        /// Feeds the logged Bpm points and the measure's min, max and time span to the heart graph.
        /// The patient cardio range is taken from the dot's local variables, or 0/0 when it is
        /// missing or not numeric. It queues a redraw but returns false.
        /// </summary>
        private bool VariableToHeartgraph(string shapePrefix, string dotVariable, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            ShapeRunner shape = (ShapeRunner)this.PageShapes.FindName(shapeName);

            if (null != shape) {
                shape.Text = "";
                Measure mis = MyEngine.GetLoggedMeasure(dotVariable, dot.Name);
                if (null != mis) {
                    PointF[] points = MyEngine.GetLogPoints(dotVariable, dot.Name);

                    if (points != null && points.Length > 0) {
                        int fcMin = 0, fcMax = 0;

                        if ((dot.Variables.Contains("PatientMinCardio")) &&
                            (dot.Variables.Contains("PatientMaxCardio"))
                        ) {
                            try {
                                fcMin = System.Convert.ToInt32(dot.Variables["PatientMinCardio"]);
                                fcMax = System.Convert.ToInt32(dot.Variables["PatientMaxCardio"]);
                            } catch { }
                        }

                        shape.SetBpmGraphValues(
                            points,
                            mis.Values.Min,
                            mis.Values.Max,
                            mis.Values.First.Time,
                            mis.Values.Last.Time,
                            fcMin,
                            fcMax
                        );
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same steps as VariableToHeartgraph for whatever shape prefix is given.
        /// </summary>
        private bool VariableToTestgraph(string shapePrefix, string dotVariable, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            ShapeRunner shape = (ShapeRunner)this.PageShapes.FindName(shapeName);

            if (null != shape) {
                shape.Text = "";
                Measure mis = MyEngine.GetLoggedMeasure(dotVariable, dot.Name);
                if (null != mis) {
                    PointF[] points = MyEngine.GetLogPoints(dotVariable, dot.Name);

                    if (points != null && points.Length > 0) {
                        int fcMin = 0, fcMax = 0;

                        if ((dot.Variables.Contains("PatientMinCardio")) &&
                            (dot.Variables.Contains("PatientMaxCardio"))
                        ) {
                            try {
                                fcMin = System.Convert.ToInt32(dot.Variables["PatientMinCardio"]);
                                fcMax = System.Convert.ToInt32(dot.Variables["PatientMaxCardio"]);
                            } catch { }
                        }

                        shape.SetBpmGraphValues(
                            points,
                            mis.Values.Min,
                            mis.Values.Max,
                            mis.Values.First.Time,
                            mis.Values.Last.Time,
                            fcMin,
                            fcMax
                        );
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Redraws the test map from the dot's protocol on every call and reports true whenever the
        /// shape exists.
        /// </summary>
        private bool AggiornaGraficoTest(RunnerDotBase dot) {
            bool ret = false;
            string shapeName = "exgraph" + dot.Name;
            ShapeRunner shape = (ShapeRunner)this.PageShapes.FindName(shapeName);

            if (null != shape) {
                shape.SetTestGraphValues(dot);
                this.Engine.UpdateAreas.AddShapeArea(shape);

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Backdrop colour: light blue normally, dark orange when AlarmCardio is "1", and dark
        /// slate gray when the machine is disconnected, which overrides the alarm.
        /// </summary>
        private bool AlarmCardioToShape(string shapePrefix, Dot dot, bool machineNoConnect) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            Shape shape = this.PageShapes.FindName(shapeName);
            if (null != shape) {
                string value = SendGetVariable(dot.Name + "/" + "AlarmCardio");

                Color bkColor = Color.LightBlue;
                if (value == "1") {
                    bkColor = Color.DarkOrange;
                }

                if (machineNoConnect) {
                    bkColor = Color.DarkSlateGray;
                }

                if (shape.BackColor != bkColor) {
                    shape.BackColor = bkColor;
                    this.Engine.UpdateAreas.AddShapeArea(shape);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Inserts the separator indice characters from the end: "125" with 1 gives "12.5" and "5"
        /// gives ".5". An empty string makes Insert throw ArgumentOutOfRangeException.
        /// </summary>
        private static string AddDecimalSeparator(string valore, int indice, string separatore) {
            return valore.Insert(valore.Length - indice, separatore);
        }

        /// <summary>
        /// Shows a value with one decimal via AddDecimalSeparator and redraws only on change. "#"
        /// is not filtered out here.
        /// </summary>
        private bool VariableOneDecToShape(string shapePrefix, string dotVariable, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            Shape shape = this.PageShapes.FindName(shapeName);
            if (null != shape) {
                string value = SendGetVariable(dot.Name + "/" + dotVariable);
                string txtValue = AddDecimalSeparator(value, 1, ".");

                if (shape.Text != txtValue) {
                    shape.Text = txtValue;
                    this.Engine.UpdateAreas.AddShapeArea(shape);
                    ret = true;
                }
            }
            return ret;
        }

        private bool VariableElevationToShape(string shapePrefix, string dotVariable, Dot dot) {
            bool ret = false;
            string shapeName = shapePrefix + dot.Name;
            Shape shape = this.PageShapes.FindName(shapeName);
            if (null != shape) {
                string value = SendGetVariable(dot.Name + "/" + dotVariable);
                string txtValue = "";

                try {
                    // Integer division by 10 with two digits: "55" shows as "05" and "120" as
                    // "12". A non-numeric value is ignored and the old text stays.
                    txtValue = (System.Convert.ToInt32(value) / 10).ToString("00");
                    if (shape.Text != txtValue) {
                        shape.Text = txtValue;
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                        ret = true;
                    }
                } catch { }
            }
            return ret;
        }
    }
}
