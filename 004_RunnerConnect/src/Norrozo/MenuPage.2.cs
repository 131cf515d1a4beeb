/*
 * Runs the menu page's DotLang commands. Each Exec_ method is bound to a command name in the
 * constructor, receives the parsed DotLangCmd (usually with "dot" and "index" parameters naming
 * one machine) and returns an empty string. The selection commands do not pick anything
 * themselves: they clear the matching selection on MyEngine, raise a flag such as SelectPaziente
 * or SelectTest, and store a CallbackCommand like "selectedAthlete", "selectedGroup" or
 * "startTest" that names the handler which later applies the choice. Machine commands forward to
 * the dot through SendCommand or SendCallMethod. Patient data is written with
 * SendSetVariableSicura, which blocks until the machine reads each value back. The MakeButton*
 * helpers set the active, disabled and stop looks that the per-machine status refresh also uses.
 */
using System;
using System.Threading;

using BeldaLix;
using Norrozo;
using System.Windows.Forms;
using System.Drawing;

using System.Diagnostics;

namespace Norrozo {
    public partial class MenuPage : RunnerPage {

        #region Commands

        /// <summary>
        /// Does not close anything itself; it posts "exit" to the GUI command queue, and cmd is not
        /// read.
        /// </summary>
        public string Exec_EXIT(DotLangCmd cmd) {
            this.PostGuiCommand("exit");
            return "";
        }

        /// <summary>
        /// Opens test selection for one machine. Nothing happens unless both "dot" and "index" are
        /// present and no test selection is already pending.
        /// </summary>
        public string Exec_SELECTTEST(DotLangCmd cmd) {
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");

                // While SelectTest is true, a second click on any machine's start button is
                // ignored until the flag is cleared elsewhere.
                if (( ! MyEngine.SelectTest)) {
                    this.MyEngine.SelectedTest = null;  
                    this.MyEngine.SelectTest = true;
                    // The stored callback is a startTest command with the same dot and index, so
                    // once a test is picked Exec_STARTTEST runs for this machine and reads
                    // MyEngine.SelectedTest.
                    this.MyEngine.CallbackCommand = DotLangCmdFluent.Cmd("startTest").Param("dot", dotName).Param("index", index).Get();

                    // TestFilter is set to the machine's "Type" variable text, for example
                    // "Treadmill", taken from the dot found in Engine.InstalledDots under dotName.
                    Dot dotv = Engine.InstalledDots.Find(dotName);
                    MyEngine.TestFilter = dotv.Variables["Type"].ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Opens patient selection for one machine, guarded by SelectPaziente so only one choice
        /// can be open. SelectedPaziente and SelectedTest are both cleared first, and the
        /// selectedAthlete callback makes the choice land in Exec_SELECTED_PATIENT with the same
        /// dot and index.
        /// </summary>
        public string Exec_SELECT_PATIENT(DotLangCmd cmd) {
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");
              
                if ((! MyEngine.SelectPaziente)) {
                    this.MyEngine.SelectedPaziente = null;
                    this.MyEngine.SelectedTest = null;
                    this.MyEngine.SelectPaziente = true;
                    this.MyEngine.CallbackCommand = DotLangCmdFluent.Cmd("selectedAthlete").Param("dot", dotName).Param("index", index).Get();
                }
            }
            return "";
        }

        /// <summary>
        /// Applies the chosen patient to one machine. With a patient, it writes name, ID, weight,
        /// gender, cardio range and age to the dot, each write blocking until echoed. If the
        /// patient's DefaultMachine equals the dot's Type, it also loads the default test and
        /// retargets the start button. With no patient, it blanks the patient fields and TestName.
        /// Either way, the exerc header is relabelled and SelectedPaziente is consumed.
        /// Exec_FREED_MACHINES calls it with no patient to blank idle machines.
        /// </summary>
        public string Exec_SELECTED_PATIENT(DotLangCmd cmd) {
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");
                if (this.MyEngine.SelectedPaziente != null) {
                    SendSetVariableSicura(dotName, "PatientName", this.MyEngine.SelectedPaziente.Cognome);
                    SendSetVariableSicura(dotName, "PatientID", this.MyEngine.SelectedPaziente.ID);
                    SendSetVariableSicura(dotName, "PatientWeight", this.MyEngine.SelectedPaziente.PesoAsKg.ToString());
                    SendSetVariableSicura(dotName, "PatientGender", this.MyEngine.SelectedPaziente.Sesso);
                    SendSetVariableSicura(dotName, "PatientMinCardio", this.MyEngine.SelectedPaziente.CardioMin.ToString());
                    // UseFCReal decides which value becomes PatientMaxCardio: FCMaxReal when set,
                    // otherwise CardioMax.
                    if (MyEngine.SelectedPaziente.UseFCReal) {
                        SendSetVariableSicura(dotName, "PatientMaxCardio", this.MyEngine.SelectedPaziente.FCMaxReal.ToString());
                    } else {
                        SendSetVariableSicura(dotName, "PatientMaxCardio", this.MyEngine.SelectedPaziente.CardioMax.ToString());
                    }
                    
                    SendSetVariableSicura(dotName, "PatientAge", this.MyEngine.SelectedPaziente.Eta.ToString());
                  
                    //Carico di default il test per il paziente e cambia macchina
                    if (!string.IsNullOrEmpty(MyEngine.SelectedPaziente.DefaultMachine)) {
                        RunnerDotBase dotv = (RunnerDotBase)MyEngine.InstalledDots.Find(dotName);
                        // The default test is applied only when the patient's default machine type
                        // matches this dot's Type, so a patient placed on a machine of another
                        // type gets the patient fields but no test.
                        if (dotv.Variables["Type"].ToString() == MyEngine.SelectedPaziente.DefaultMachine) {
                            string btnCommand = MyEngine.SelectedPaziente.DefaultTest.Trim();

                            // An empty default test gives the dot fresh, empty TestProtocollo
                            // objects rather than null, and blank TestName and RiepilogoEx.
                            if (string.IsNullOrEmpty(btnCommand)) {
                                SendSetVariableSicura(dotName, "TestName", "");
                                SendSetVariableSicura(dotName, "RiepilogoEx", "");
                                dotv.MyTest = new TestProtocollo();
                                dotv.MyTestDelta = new TestProtocollo();
                            } else {                            
                                SendSetVariableSicura(dotName, "TestName", MyEngine.SelectedPaziente.DefaultTest.Trim());                          
                                SendSetVariableSicura(dotName, "RiepilogoEx", "");                                
                                // MyTest and MyTestDelta come from two separate Find calls on the
                                // same trimmed name. Whether they end up as one shared object
                                // depends on Test.Find.
                                dotv.MyTest = MyEngine.Test.Find(MyEngine.SelectedPaziente.DefaultTest.Trim());
                                dotv.MyTestDelta = MyEngine.Test.Find(MyEngine.SelectedPaziente.DefaultTest.Trim());                            
                            }
                            
                            // "start" plus the dot name is the start button created in
                            // CreateDotShapes.
                            Shape shape = this.PageShapes.FindName("start" + dotName);
                            
                            // With UseDefaultTest, the start button runs startTest directly with
                            // the loaded test; otherwise it runs selectTest so the operator picks
                            // a test first. Both carry dot and index equal to the machine name.
                            if (MyEngine.SelectedPaziente.UseDefaultTest) {
                                shape.Command = DotLangCmdFluent.Cmd("startTest").Param("dot", dotv.Name).Param("index", dotName).Get();
                            } else {
                                shape.Command = DotLangCmdFluent.Cmd("selectTest").Param("dot", dotv.Name).Param("index", dotName).Get();
                            }
                        }
                    }
                    
                } else {
                    // No patient chosen: every patient field is blanked. RiepilogoEx and the dot's
                    // test objects are left as they were.
                    SendSetVariableSicura(dotName, "PatientName", "");
                    SendSetVariableSicura(dotName, "PatientID", "");
                    SendSetVariableSicura(dotName, "PatientWeight", "");
                    SendSetVariableSicura(dotName, "PatientGender", "");                   
                    SendSetVariableSicura(dotName, "PatientMinCardio", "");                   
                    SendSetVariableSicura(dotName, "PatientMaxCardio", "");                   
                    SendSetVariableSicura(dotName, "PatientAge", "");
                    
                    SendSetVariableSicura(dotName, "TestName", "");
                    
                }

                // The header text is the patient surname, then " - " and the selected test name
                // when one is set. For example, surname S and test T give "S - T"; with no patient
                // and no test it becomes empty.
                Shape exerciseShape = this.PageShapes.FindName("exerc" + dotName);

                if (null != exerciseShape) {
                    string text = "";

                    if (this.MyEngine.SelectedPaziente != null) {
                        text = this.MyEngine.SelectedPaziente.Cognome;
                    }

                    if (this.MyEngine.SelectedTest != null) {
                        text = text + " - " + MyEngine.SelectedTest.Nome;                  
                    }

                    exerciseShape.Text = text;
                    // AddShapeArea queues the shape's area for redraw; changing Text alone does
                    // not repaint it.
                    this.Engine.UpdateAreas.AddShapeArea(exerciseShape);
                }
                // Clearing SelectedPaziente consumes the choice, so a later callback without a
                // fresh selection takes the blanking branch.
                this.MyEngine.SelectedPaziente = null;
            }
            return "";
        }

        /// <summary>
        /// Returns true only if every COM or TCP dot has no PatientID, no TestName and a Started
        /// value other than 1. The first machine that fails ends the scan with false. It reads the
        /// dots' local Variables, not the machines, and passes 1 as the IntVariable default for
        /// Started.
        /// </summary>
        private bool isMachinesEmtyAndStoppped() {
            foreach (Dot dot in Engine.InstalledDots) {
                if (dot.Name.StartsWith("COM") || dot.Name.StartsWith("TCP")) {
                    RunnerDotBase m = (RunnerDotBase)dot;
                    string patientId = m.Variables.StringVariable("PatientID");
                    bool started = (m.Variables.IntVariable("Started", 1) == 1);
                    string testName = m.Variables.StringVariable("TestName");
                    if (!string.IsNullOrEmpty(patientId) || started || !string.IsNullOrEmpty(testName)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Opens general setup only when all machines are idle. If any machine holds a patient, a
        /// test or is started, it raises SelectedOpenPopupMacchineNonFerme instead. A setup that is
        /// already flagged makes the click do nothing.
        /// </summary>
        public string Exec_SETUPGENERAL(DotLangCmd cmd) {
            if (!this.MyEngine.SelectedSetupButton) {
                if (isMachinesEmtyAndStoppped()) {
                    this.MyEngine.SelectedSetupButton = true;
                } else {
                    this.MyEngine.SelectedOpenPopupMacchineNonFerme = true;
                }
            }

            return "";
        }

        /// <summary>
        /// Same gate as setup: the chart manager flag is set only when every machine is idle,
        /// otherwise the not-stopped popup flag is raised.
        /// </summary>
        public string Exec_OPENCHART(DotLangCmd cmd) {
            if (!this.MyEngine.SelectedOpenChartButton) {
                if (isMachinesEmtyAndStoppped()) {
                    this.MyEngine.SelectedOpenChartButton = true;
                } else {
                    this.MyEngine.SelectedOpenPopupMacchineNonFerme = true;
                }
            }

            return "";
        }

        //ATTIVA LA FINESTRA PER AGGIUNGERE UNA NOTA AL PAZIENTE
        public string Exec_NOTE_PATIENT(DotLangCmd cmd) {
            // Records which machine the note is for in NotePazienteDotName and raises
            // NotePaziente. The flag ends up true whether or not a test is selected, and the guard
            // ignores clicks while a note is already pending.
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");

                if ((!MyEngine.NotePaziente)) {                    
                    if (this.MyEngine.SelectedTest != null) {
                        this.MyEngine.NotePaziente = true;
                    }
                    this.MyEngine.NotePazienteDotName = dotName;
                    this.MyEngine.NotePaziente = true;                    
                }
            }
            return "";
        }

        /// <summary>
        /// Disabled look: dark gray and no hover. HoverColor and Command are left unchanged, so
        /// callers clear the command themselves.
        /// </summary>
        void MakeButtonDisabled(Shape buttShape) {
            buttShape.BackColor = Color.DarkGray;
            buttShape.CanHover = false;
        }

        /// <summary>
        /// Normal active look: dim gray with orange hover.
        /// </summary>
        void MakeButtonActive(Shape buttShape) {
            buttShape.BackColor = Color.DimGray;
            buttShape.HoverColor = Color.Orange;
            buttShape.CanHover = true;
        }

        /// <summary>
        /// Active look for the delta-ex plus and minus buttons: a black background so they match
        /// the value fields beside them.
        /// </summary>
        void MakeButtonActiveDeltaEx(Shape buttShape) {
            buttShape.BackColor = Color.Black;
            buttShape.HoverColor = Color.Orange;
            buttShape.CanHover = true;
        }

        /// <summary>
        /// Same look as MakeButtonDisabled, kept apart for the delta-ex buttons.
        /// </summary>
        void MakeButtonDisabledDeltaEx(Shape buttShape) {
            buttShape.BackColor = Color.DarkGray;
            buttShape.CanHover = false;
        }

        /// <summary>
        /// Red with orange hover. The status refresh uses it for stop, pause and recovery while a
        /// test runs.
        /// </summary>
        void MakeButtonActiveStop(Shape buttShape) {
            buttShape.BackColor = Color.Red;
            buttShape.HoverColor = Color.Orange;
            buttShape.CanHover = true;
        }
        #endregion
              

        //SELEZIONA UN GRUPPO DI MACCHINE: CARICA IL PRIMO GRUPPO TROVATO O IL GRUPPO PRECEDENTE
        //ASSEGANDO AD OGNI MACCHINA UN PAZIENTE DEL GRUPPO
        public string Exec_SELECT_GROUP(DotLangCmd cmd) {
            // The guard is SelectPaziente, so a group choice cannot be opened while a patient
            // choice is pending. It raises SelectGroupToMachine and stores the selectedGroup
            // callback that leads to Exec_SELECTED_GROUP.
            if ((!MyEngine.SelectPaziente)) {
                this.MyEngine.SelectedGroup = null;
                this.MyEngine.SelectGroupToMachine = true;
                this.MyEngine.CallbackCommand = DotLangCmdFluent.Cmd("selectedGroup").Get();
            }
            return "";
        }

        //LIBERO TUTTE LE MACCHINE DALL'UTILIZZO
        public string Exec_FREE_MACHINES(DotLangCmd cmd) {
            // Starts freeing machines unless a free is already pending. It drops any chosen group,
            // cancels group assignment and stores the FreedMachines callback; the blanking itself
            // happens in Exec_FREED_MACHINES.
            if ((!MyEngine.FreeMachines)) {
                this.MyEngine.SelectedGroup = null;
                this.MyEngine.SelectGroupToMachine = false;
                this.MyEngine.FreeMachines = true;
                this.MyEngine.CallbackCommand = DotLangCmdFluent.Cmd("FreedMachines").Get();
            }
            return "";
        }

        //LIBERO LE MACCHINE (sono liberate solo se non sono da esercizio)
        public string Exec_FREED_MACHINES(DotLangCmd cmd) {
            // Walks every installed dot by index. Only dots that have a "Type" variable and whose
            // local Started text is exactly "0" are blanked. Running machines, or any other
            // Started value, keep their patient and test.
            for (int i = 0; i < MyEngine.InstalledDots.Count; i++) {
                Dot d = (Dot)MyEngine.InstalledDots[i];
                string macType;
                if (null != (macType = d.Variables.StringVariable("Type"))) {
                    string startato = d.Variables.StringVariable("Started");
                    if (startato == "0") {
                        // Clearing the three selections before each call makes
                        // Exec_SELECTED_PATIENT take its no-patient branch and write an empty
                        // header.
                        this.MyEngine.SelectedGroup = null;
                        this.MyEngine.SelectedPaziente = null;
                        this.MyEngine.SelectedTest = null;
                        DotLangCmd cmd_1 = new DotLangCmd();
                        cmd_1.Command = "selectedAthlete";
                        // Dot and index are both set to the machine name, the same shape the
                        // buttons use for their commands.
                        cmd_1.Parameters.Add("dot", d.Name);
                        cmd_1.Parameters.Add("index", d.Name);

                        Exec_SELECTED_PATIENT(cmd_1);
                    }
                }
            }
            return "";
        }

        //Imposta il paziente su ogni singola macchina,
        //imposta il primo test trovato della macchina
        public string Exec_SELECTED_GROUP(DotLangCmd cmd) {
            // Applies a chosen group. ListaPazienti is a '|' separated list of patient IDs, for
            // example "12|15|20". The first pass gives each patient the idle machine (Started "0")
            // of their DefaultMachine type whose name NomeMacchinaAssegnata begins with. The
            // second pass places the leftover patients on any idle machine of the right type. Each
            // machine is taken at most once, and the chosen pairs are then written with
            // AssegnaPaziente.
            this.MyEngine.SelectGroupToMachine = false;
            this.MyEngine.SelectedTest = null;
            if (this.MyEngine.SelectedGroup != null && !string.IsNullOrEmpty(this.MyEngine.SelectedGroup.ListaPazienti)) {
                
                string[] pazList = this.MyEngine.SelectedGroup.ListaPazienti.Split('|');
                if (pazList.Length > 0) {
                    int j = 0;
                    Pazienti pazScelti = new Pazienti();
                    // macIndexScelte holds InstalledDots indexes in the order pairs were chosen,
                    // with -1 in unused slots. pazScelti holds the patients in the same order, and
                    // j is the next free slot.
                    int[] macIndexScelte = new int[pazList.Length];
                    for(int p = 0; p < macIndexScelte.Length; p++){
                        macIndexScelte[p] = -1;
                    }
                    // macAssegnate lists taken machine names, each followed by '|', for example
                    // "COM3|COM4|". Membership is tested with Contains(name + "|").
                    string macAssegnate = string.Empty;
                    int macAssegn = 0;
                    foreach (string pazIdName in pazList) {
                        Paziente paz = this.MyEngine.Anagrafica.GetPatientFromId(pazIdName);
                        
                        // An ID that Anagrafica does not know ends the first pass, so later IDs
                        // are not placed in this pass. The second pass looks them up again.
                        if (null == paz) {
                            break;
                        }

                        for (int i = 0; i < MyEngine.InstalledDots.Count; i++) {
                            Dot d = (Dot)MyEngine.InstalledDots[i];
                            string macType;
                            if(null != (macType = d.Variables.StringVariable("Type"))) {
                                string startato = d.Variables.StringVariable("Started");
                                if (startato == "0") {
                                    if (macType == paz.DefaultMachine) {
                                        // The preferred machine must match the stored assignment
                                        // prefix: NomeMacchinaAssegnata "COM3 - ..." matches the
                                        // dot named COM3.
                                        if (paz.NomeMacchinaAssegnata.StartsWith(d.Name + " - ")) {
                                            if (!macAssegnate.Contains(d.Name + "|")) {
                                                pazScelti.Add(paz);
                                                macIndexScelte[j++] = i;
                                                macAssegnate = macAssegnate + d.Name + "|";
                                                macAssegn++;
                                                // One machine per patient: the inner loop stops at
                                                // the first free match.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }                            
                        }                                                
                    }

                    // The second pass runs only when fewer machines were assigned than IDs were
                    // listed.
                    if (macAssegn < pazList.Length) {
                        foreach (string pazIdName in pazList) {
                            Paziente paz = this.MyEngine.Anagrafica.GetPatientFromId(pazIdName);
                            if (paz != null) {
                                // Patients already placed in the first pass are skipped by looking
                                // up their ID in pazScelti.
                                if (null == pazScelti.GetPatientFromId(paz.ID)) {
                                    for (int i = 0; i < MyEngine.InstalledDots.Count; i++) {
                                        Dot d = (Dot)MyEngine.InstalledDots[i];
                                        string macType;
                                        if (null != (macType = d.Variables.StringVariable("Type"))) {
                                            string startato = d.Variables.StringVariable("Started");
                                            if (startato == "0") {
                                                if (macType == paz.DefaultMachine) {
                                                    if (!macAssegnate.Contains(d.Name + "|")) {
                                                        pazScelti.Add(paz);
                                                        macIndexScelte[j++] = i;
                                                        macAssegnate = macAssegnate + d.Name + "|";
                                                        macAssegn++;
                                                        break;
                                                    }                                                    
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Slots are filled from 0 without gaps, so the k-th non-negative slot pairs
                    // with pazScelti[k]. Example: three IDs with two placed give slots [4, 1, -1];
                    // patients 0 and 1 go to dots 4 and 1, and the third slot is skipped.
                    int pn = 0;
                    for (int i = 0; i < macIndexScelte.Length; i++) {
                        if (macIndexScelte[i] >= 0 && pn < pazScelti.Count) {
                            // Each assignment blocks until every field is echoed by that machine,
                            // so a large group is written one machine after another.
                            AssegnaPaziente(pazScelti[pn], (Dot)MyEngine.InstalledDots[macIndexScelte[i]]);

                            Shape exerciseShape = this.PageShapes.FindName("exerc" + ((Dot)MyEngine.InstalledDots[macIndexScelte[i]]).Name);
                            if (null != exerciseShape) {
                                string text = "";

                                // Here the header shows surname and first name, unlike
                                // Exec_SELECTED_PATIENT, which shows surname and test name.
                                text = pazScelti[pn].Cognome;                               
                                text = text + " - " + pazScelti[pn].Nome;

                                exerciseShape.Text = text;
                                this.Engine.UpdateAreas.AddShapeArea(exerciseShape);
                            }
                            pn++;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Writes a dot variable and then polls every 50 ms until the read-back equals the value.
        /// There is no retry limit, so the caller blocks until the machine confirms the write. A
        /// read of "#" counts as empty, so clearing to "" can return.
        /// </summary>
        private void SendSetVariableSicura(string dotName, string varName, string valore) {
            // The first write is followed by an immediate read. The loop only runs while the
            // read-back differs.
            SendSetVariable(dotName, varName, valore);
            string pv = SendGetVariable(dotName, varName);
            if (pv == "#") pv = "";
            // The comparison is exact string equality. For example, writing "72" returns only once
            // the machine reads back "72", or once "#" is read back when clearing to "".
            while (pv != valore) {
                SendSetVariable(dotName, varName, valore);
                // Each retry rewrites the value and waits 50 ms before reading again.
                System.Threading.Thread.Sleep(50);

                pv = SendGetVariable(dotName, varName);
                if (pv == "#") pv = "";
            }
        }

        //Assegna un paziente ad una macchina
        private void AssegnaPaziente(Paziente paz, Dot dot) {
            // Writes one group member to one machine, each field blocking until echoed. TestName
            // and RiepilogoEx are written before the type check and written again inside it. When
            // the dot's Type equals the patient's DefaultMachine, the dot's test objects and start
            // button follow the default test.
            SendSetVariableSicura(dot.Name, "PatientName", paz.Cognome);
            SendSetVariableSicura(dot.Name, "PatientID", paz.ID);
            SendSetVariableSicura(dot.Name, "PatientWeight", paz.PesoAsKg.ToString());
            SendSetVariableSicura(dot.Name, "PatientGender", paz.Sesso);
            SendSetVariableSicura(dot.Name, "PatientMinCardio", paz.CardioMin.ToString());
            // The same choice as in Exec_SELECTED_PATIENT: FCMaxReal when UseFCReal is set,
            // otherwise CardioMax.
            if (paz.UseFCReal) {
                SendSetVariableSicura(dot.Name, "PatientMaxCardio", paz.FCMaxReal.ToString());
            } else {
                SendSetVariableSicura(dot.Name, "PatientMaxCardio", paz.CardioMax.ToString());
            }

            SendSetVariableSicura(dot.Name, "PatientAge", paz.Eta.ToString());
            SendSetVariableSicura(dot.Name, "TestName", paz.DefaultTest.Trim());
            SendSetVariableSicura(dot.Name, "RiepilogoEx", "");

            //Carico di default il test per il paziente e cambia macchina
            RunnerDotBase m = (RunnerDotBase)dot;
            // The test and the start button change only when the machine type matches the
            // patient's default machine; otherwise only the fields above are written.
            if (m.Variables["Type"].ToString() == paz.DefaultMachine) {
                Shape shape = this.PageShapes.FindName("start" + dot.Name);
                string btnCommand = paz.DefaultTest.Trim();
                // With no default test, the dot gets empty protocols and the start button opens
                // test selection.
                if (string.IsNullOrEmpty(btnCommand)) {
                    SendSetVariableSicura(dot.Name, "TestName", "");
                    SendSetVariableSicura(dot.Name, "RiepilogoEx", "");
                    m.MyTest = new TestProtocollo();
                    m.MyTestDelta = new TestProtocollo();
                    shape.Command = DotLangCmdFluent.Cmd("selectTest").Param("dot", m.Name).Param("index", dot.Name).Get();
                } else {
                    SendSetVariableSicura(dot.Name, "TestName", paz.DefaultTest.Trim());
                    SendSetVariableSicura(dot.Name, "RiepilogoEx", "");
                    m.MyTest = MyEngine.Test.Find(paz.DefaultTest.Trim());
                    m.MyTestDelta = MyEngine.Test.Find(paz.DefaultTest.Trim());
                    shape.Command = DotLangCmdFluent.Cmd("startTest").Param("dot", m.Name).Param("index", dot.Name).Get();
                }
            }
        }

        //AVVIA IL TEST SU UNA SINGOLA MACCHINA
        public string Exec_STARTTEST(DotLangCmd cmd) {
            // Starts the test on one machine, reached either from the start button or from the
            // startTest callback after a test was picked. A picked test that differs from the
            // dot's TestName is written locally and to the machine, and the pick is consumed.
            // StartTest is then called, and the dot's local Started is polled every 500 ms,
            // calling StartTest again each time, for at most 8 retries. That is up to 9 calls and
            // about 4.5 s during which this handler blocks.
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");
                string Started = string.Empty;

                Dot dot = MyEngine.InstalledDots.Find(dotName);
                if (null != dot) {

                    RunnerDotBase m = (RunnerDotBase)dot;
                                        
                    //Se è stato selezionato un test precedememnte diverso da quello selezionato prima dell'avvio
                    //della macchina viene salvato il nome del test corrente
                    if (null != MyEngine.SelectedTest) {
                        if (MyEngine.SelectedTest.Nome != m.Variables["TestName"]) {
                            // WriteVariable updates the local copy at once; SendSetVariable sends
                            // to the machine without waiting for an echo.
                            m.WriteVariable("TestName", MyEngine.SelectedTest.Nome);      
                            SendSetVariable(dotName, "TestName", MyEngine.SelectedTest.Nome);                            
                            MyEngine.SelectedTest = null;
                        }
                    }

                    SendCallMethod(dotName, "StartTest");

                    // The first check comes after 500 ms. If Started becomes 1 after the third
                    // retry, j is 3 and the loop ends.
                    System.Threading.Thread.Sleep(500);
                    int j = 0;
                    while ((j<8) && (m.Variables.IntVariable("Started", 0) != 1)) {
                        SendCallMethod(dotName, "StartTest");
                        System.Threading.Thread.Sleep(500);
                        j++;
                    }

                    // Only a debug message marks a start that did not confirm; the handler still
                    // returns "".
                    if (j > 6) {
                        Debug.Print("Fallito lo start del test!!!");
                    }
                }
            }
            return "";
        }

        //STOPPA IL TEST SU UNA SINGOLA MACCHINA
        public string Exec_STOPTEST(DotLangCmd cmd) {
            // Sends StopTest three times in a row, with no pause and no read-back. Pause and the
            // automatic end of a test in Tick repeat their calls the same way.
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");
                SendCallMethod(dotName, "StopTest");
                SendCallMethod(dotName, "StopTest");
                SendCallMethod(dotName, "StopTest");
            }
            return "";
        }

        //ENDTEST SU UNA SINGOLA MACCHINA
        public string Exec_ENDTEST(DotLangCmd cmd) {
            // Jumps a running test to its last step, using the machine's TestName and TimeSec. It
            // sends SetTestStep with that step's speed and load and a timeoffset equal to the last
            // step's start time minus the elapsed seconds. Example: the last step starts at 600 s
            // and the test is at 450 s, so the offset is 150; at 700 s the offset is -100. The
            // command is sent three times, identical each time.
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");

                    // "#" from SendGetVariable is treated like an empty value: no test means
                    // nothing is sent.
                    string testName = SendGetVariable(dotName + "/" + "TestName");
                    if (!string.IsNullOrEmpty(testName) && (testName != "#")) {
                        try {
                            TestProtocollo tst = MyEngine.Test.Find(testName);
                            if (null != tst) {
                                string seconds = SendGetVariable(dotName + "/" + "TimeSec");
                                if (!string.IsNullOrEmpty(seconds) && (seconds != "#")) {
                                    // A non-numeric TimeSec makes Convert.ToInt32 throw, which
                                    // also lands in the empty catch.
                                    int secs = System.Convert.ToInt32(seconds);

                                    // A protocol with no steps makes lastFase -1; the Step indexer
                                    // then throws and the empty catch ends the handler.
                                    int lastFase = tst.Step.Count - 1;
                                    int offset = tst.StepStartTime(lastFase) - secs;

                                    FaseTest fase = tst.Step[lastFase];
                                    SendCommand(
                                        dotName, 
                                        DotLangCmdFluent.Cmd("CLL")
                                        .Param("dot", dotName)
                                        .Param("method", "SetTestStep")
                                        .Param("speed", fase.Speed)
                                        .Param("elevation", fase.Load)
                                        .Param("step", lastFase)
                                        .Param("timeoffset", offset)
                                        .Get());

                                    SendCommand(
                                        dotName,
                                        DotLangCmdFluent.Cmd("CLL")
                                        .Param("dot", dotName)
                                        .Param("method", "SetTestStep")
                                        .Param("speed", fase.Speed)
                                        .Param("elevation", fase.Load)
                                        .Param("step", lastFase)
                                        .Param("timeoffset", offset)
                                        .Get());

                                    SendCommand(
                                        dotName,
                                        DotLangCmdFluent.Cmd("CLL")
                                        .Param("dot", dotName)
                                        .Param("method", "SetTestStep")
                                        .Param("speed", fase.Speed)
                                        .Param("elevation", fase.Load)
                                        .Param("step", lastFase)
                                        .Param("timeoffset", offset)
                                        .Get());


                                }
                            }
                        } catch { }
                    }
            }
            return "";
        }

        //METTE IN PAUSA IL TEST SU UNA SINGOLA MACCHINA
        public string Exec_PAUSETEST(DotLangCmd cmd) {
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");

                // PauseTest is sent three times without checking the result, the same pattern as
                // stop.
                SendCallMethod(dotName, "PauseTest");
                SendCallMethod(dotName, "PauseTest");
                SendCallMethod(dotName, "PauseTest");
            }
            return "";
        }

        //INVIA I DATI DI UNA MACCHINA ALLA STAMPANTE
        public string Exec_PRINT(DotLangCmd cmd) {            
            // Records the machine to print in PrintDot and raises PrintMachine, unless a print is
            // already pending. Nothing is printed in this handler.
            if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                string dotName = cmd.StringParameter("dot");
                string index = cmd.StringParameter("index");

                if ((!MyEngine.PrintMachine)) {
                    this.MyEngine.PrintDot = dotName;                  
                    this.MyEngine.PrintMachine = true;         
                }

            }
            return "";
        }

        //AGGIORNA LA VELOCITA' DI UNA SINGOLA MACCHINA
        public string Exec_SETSPEED(DotLangCmd cmd) {
            // Forwards the button's delta text unchanged as a CLL SetSpeed call to the machine.
            // The speed buttons send "-1"/"+1" on click and "-2"/"+2" as their auto-repeat
            // command. The following set handlers follow the same pattern with a different method
            // name.
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string delta = cmd.StringParameter("delta");
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetSpeed").Param("delta", delta).Get());
            }
            return "";
        }
        
        //AGGIORNA L'ELEVAZIONE DI UNA SINGOLA MACCHINA
        public string Exec_SETELEVATION(DotLangCmd cmd) {
            // Elevation buttons send ±10 on click and ±20 on repeat. The display shows
            // ElevationSet divided by 10.
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string delta = cmd.StringParameter("delta");
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetElevation").Param("delta", delta).Get());
            }
            return "";
        }

        //AGGIORNA IL WATT DI UNA SINGOLA MACCHINA
        public string Exec_SETWATT(DotLangCmd cmd) {
            // Watt buttons send ±5 both on click and on repeat.
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string delta = cmd.StringParameter("delta");
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetWattDelta").Param("delta", delta).Get());
            }
            return "";
        }

        //AGGIORNA IL BORG DI UNA SINGOLA MACCHINA
        public string Exec_SETBORG(DotLangCmd cmd) {
            // Borg buttons send ±1 on click and ±5 on repeat.
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string delta = cmd.StringParameter("delta");
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetBorgDelta").Param("delta", delta).Get());
            }
            return "";
        }

        //AGGIORNA IL DELTA EX DI UNA SINGOLA MACCHINA
        public string Exec_SETDELTAEX(DotLangCmd cmd) {
            // Delta-ex buttons send ±5 and ±10. After each status refresh with a test loaded, the
            // plus button carries "5" and "10" without a sign.
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string delta = cmd.StringParameter("delta");
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetDeltaExDelta").Param("delta", delta).Get());
            }
            return "";
        }

        //AGGIORNA IL LIMITE MASSIMO DI UNA SINGOLA MACCHINA
        public string Exec_SETLIMITEMAX(DotLangCmd cmd) {
            // Maximum-limit buttons send ±1 on click and ±5 on repeat.
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string delta = cmd.StringParameter("delta");
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetLimiteMaxDelta").Param("delta", delta).Get());
            }
            return "";
        }

        //AGGIORNA IL DELTA EX DI UNA SINGOLA MACCHINA
        public string Exec_SETDELTAEXZERO(DotLangCmd cmd) {
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string delta = cmd.StringParameter("delta");
                // Always sends SetDeltaEx with deltaex 0, whatever delta the command carried.
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetDeltaEx").Param("deltaex", 0).Get());
            }
            return "";
        }

        //AGGIORNA IL LIMITE MASSIMO DI UNA SINGOLA MACCHINA
        public string Exec_SETLIMITEMAXOFFON(DotLangCmd cmd) {
            if (cmd.ContainsParameter("dot")) {
                string dotName = cmd.StringParameter("dot");
                string onOff = cmd.StringParameter("onoff");
                // The call carries only dot and method; onoff is not passed to the machine.
                SendCommand(dotName, DotLangCmdFluent.Cmd("CLL").Param("dot", dotName).Param("method", "SetLimiteMaxOffOn").Get());
            }
            return "";
        }

        public string Exec_SETMACHINECONNECTIONOFFON(DotLangCmd cmd) {
            // Does nothing unless MyEngine.EnableDisconnect is set.
            if (MyEngine.EnableDisconnect) {
                if (cmd.ContainsParameter("dot") && cmd.ContainsParameter("index")) {
                    string dotName = cmd.StringParameter("dot");
                    string index = cmd.StringParameter("index");
                    string noConnect = SendGetVariable(dotName, "NoConnect");

                    // Only "0" turns into "1"; any other read-back, including "1" or "#", writes
                    // "0".
                    if (noConnect == "0") {
                        SendSetVariableSicura(dotName, "NoConnect", "1");
                    } else {
                        SendSetVariableSicura(dotName, "NoConnect", "0");
                    }

                    // Raising NeedAggiorna makes the next SetActionButtonsStatus show or hide this
                    // machine's shapes and reset the flag to "0".
                    SendSetVariableSicura(dotName, "NeedAggiorna", "1");

                    noConnect = SendGetVariable(dotName, "NoConnect");
                }
            }
            return "";
        }
    }
}
