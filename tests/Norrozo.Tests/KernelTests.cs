/*
 * Builds RunnerKernel, MenuPage and patient lists in memory and checks what they write to files or
 * hold as state. Log data, dots and patients are installed first. Dot variables are then set or
 * read with SYN and GET commands through MainBroker. Non-public MenuPage methods are reached
 * through Call, which uses reflection. Each test that uses a file gives it a random or
 * test-specific name.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using BeldaLix;
using Xunit;

namespace Norrozo.Tests
{
    public class KernelTests
    {
        /// <summary>
        /// Call looks up a public or non-public instance method by name and argument count. Single
        /// throws if no method or more than one overload with that count matches, so two overloads
        /// of equal arity cannot be reached this way. An exception thrown by the method arrives
        /// wrapped in TargetInvocationException.
        /// </summary>
        static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Single(x => x.Name == method && x.GetParameters().Length == args.Length);
            return m.Invoke(target, args);
        }

        static MenuPage NewMenuPage(RunnerKernel engine)
        {
            return new MenuPage(engine, new Rectangle(0, 0, 1280, 1024));
        }

        [Fact]
        public void ExportLog3WritesEachSampleOnce()
        {
            RunnerKernel engine = new RunnerKernel();
            RunnerDotBase dot = new RunnerDotBase("ExportProbe");
            dot.Variables.Add("PatientID", "0042");
            dot.Variables.Add("PatientName", "ExportProbe");
            engine.InstallDot(dot);
            Measure time = new Measure("TimeSecReg", "hh:mm:ss");
            Measure speed = new Measure("Speed", "Km/h");
            // The loop adds four samples, with times 0 to 3 s and speeds 10, 20, 30 and 40.
            for (int s = 0; s < 4; s++)
            {
                time.Values.add(new Sample(DateTime.Now, s));
                speed.Values.add(new Sample(DateTime.Now, 10 * (s + 1)));
            }
            dot.Log["TimeSecReg"] = time;
            dot.Log["Speed"] = speed;
            string dir = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV");
            Directory.CreateDirectory(dir);
            // The expected name is PatientID-PatientName followed by the dot's start time. The
            // year is padded to four digits and every other part to two.
            string csv = Path.Combine(dir, string.Format("0042-ExportProbe-{0:D4}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}.csv",
                dot.StartTime.Year, dot.StartTime.Month, dot.StartTime.Day, dot.StartTime.Hour, dot.StartTime.Minute, dot.StartTime.Second));

            engine.ExportLog3("ExportProbe", "");

            string[] lines = File.ReadAllLines(csv);
            // The Time column is found by its header in the first line, and data rows start at the
            // third line. Exactly "0:0:0" to "0:0:3" means each sample is written once, in order,
            // with unpadded parts.
            int col = Array.IndexOf(lines[0].Split(';'), "Time");
            Assert.Equal(new[] { "0:0:0", "0:0:1", "0:0:2", "0:0:3" }, lines.Skip(2).Select(l => l.Split(';')[col]).ToArray());
        }

        [Fact]
        public void SavedMachineModelsAreTheListPassed()
        {
            // The random name points to a file that does not exist yet when LoadMachineSetup reads
            // it.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            RunnerKernel engine = new RunnerKernel();
            engine.LoadMachineSetup(file);
            ModelliMacchine edited = new ModelliMacchine();
            edited.AddBike("R 9", "probe", 5, 50);

            engine.SaveModelMachineToFile(file, edited);

            RunnerKernel reloaded = new RunnerKernel();
            reloaded.LoadMachineSetup(file);
            Assert.Equal(50, reloaded.Modelli.FindModel("probe").WattMax);
            // Finding no "bike" model after the reload shows that the saved file holds only the
            // list passed in, not engine.Modelli.
            Assert.Null(reloaded.Modelli.FindModel("bike"));
        }

        [Fact]
        public void ReloadedPatientUsesDefaultTestOnlyWhenOneIsNamed()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Pazienti list = new Pazienti();
            // An empty DefaultTest becomes patient 0001 and "Short Bike" becomes 0002. After the
            // CSV round trip, UseDefaultTest must be true only for the one with a test name.
            foreach (string test in new[] { "", "Short Bike" })
            {
                Paziente p = new Paziente();
                p.ID = test == "" ? "0001" : "0002";
                p.Cognome = "Rossi"; p.Nome = "Mario";
                p.PesoUnit = "Kg"; p.AltezzaUnit = "cm";
                // The chained assignment sets every contact field to an empty string in one step.
                p.Indirizzo = p.CAP = p.Citta = p.Telefono = p.Cellulare = p.EMail = p.Note = "";
                p.DefaultMachine = "Bike"; p.DefaultTest = test; p.NomeMacchinaAssegnata = "";
                list.Add(p);
            }
            new PazientiOnCSV().SaveToFile(list, file);

            Pazienti read = new PazientiOnCSV().LoadFromFile(file);

            Assert.False(read.GetPatientFromId("0001").UseDefaultTest);
            Assert.True(read.GetPatientFromId("0002").UseDefaultTest);
        }

        [Fact]
        public void ExerciseButtonShowsShortTranslationOfLongTestName()
        {
            string dict = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Each dictionary line has the form key;translation, so "PROTOCOLLO LUNGO" translates
            // to "Breve".
            File.WriteAllText(dict, "PROTOCOLLO LUNGO;Breve\n");
            RunnerKernel engine = new RunnerKernel();
            engine.SetLanguage(dict);

            string text = (string)Call(NewMenuPage(engine), "MachineTestToButton", "Rossi", "PROTOCOLLO LUNGO", "90", "140");

            // The button text is four spaces, the surname, the two values joined by '/', " - ",
            // and the translated test name.
            Assert.Equal("    Rossi 90/140 - Breve", text);
        }

        [Fact]
        public void HeartShowsAgainWhenPulseReturns()
        {
            RunnerKernel engine = new RunnerKernel();
            MenuPage page = NewMenuPage(engine);
            Shape heart = new Shape();
            heart.Name = "heartbeatCOM1";
            page.PageShapes.add(heart);
            Dot dot = new Dot("COM1");

            // A zero pulse in the middle comes before a valid one, so the heart shape must be
            // visible again after the last call.
            foreach (string pulse in new[] { "80", "0", "85" })
            {
                // The global variable key is the dot name followed by "/Bpm".
                engine.MainBroker.GlobalVariables["COM1/Bpm"] = pulse;
                Call(page, "VariableToHeartbeat", "heartbeat", "Bpm", dot);
            }

            Assert.True(heart.Visible);
        }

        [Fact]
        public void ConnectionToggleHidesOnlyThatMachinesShapes()
        {
            RunnerKernel engine = new RunnerKernel();
            MenuPage page = NewMenuPage(engine);
            // "COM1" is a prefix of "COM10", so matching shapes by name prefix or substring would
            // hide both of them.
            foreach (string name in new[] { "speedCOM1", "speedCOM10" })
            {
                Shape shape = new Shape();
                shape.Name = name;
                page.PageShapes.add(shape);
            }
            // SYN sets NoConnect, NeedAggiorna and Started on COM1 through the broker, so the page
            // reads the state a disconnected machine would have.
            engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("SYN").Param("dot", "COM1")
                .Param("var_NoConnect", "1").Param("var_NeedAggiorna", "1").Param("var_Started", "0").Get());

            Call(page, "SetActionButtonsStatus", new Dot("COM1"));

            Assert.False(page.PageShapes.FindName("speedCOM1").Visible);
            Assert.True(page.PageShapes.FindName("speedCOM10").Visible);
        }

        [Fact]
        public void GroupPatientGoesToTheMachineNamedForHim()
        {
            RunnerKernel engine = new RunnerKernel();
            engine.Anagrafica = new Pazienti();
            Paziente paz = new Paziente();
            paz.ID = "0001"; paz.Cognome = "Rossi"; paz.Nome = "Mario";
            // The patient is assigned to "COM10 - RUN-7410". The dot named COM1 is a prefix of
            // that text, and it must not receive the patient.
            paz.DefaultMachine = "Treadmill"; paz.DefaultTest = ""; paz.NomeMacchinaAssegnata = "COM10 - RUN-7410";
            engine.Anagrafica.Add(paz);
            engine.SelectedGroup = new GruppoPazienti();
            engine.SelectedGroup.ListaPazienti = "0001";
            MenuPage page = NewMenuPage(engine);
            foreach (string name in new[] { "COM1", "COM10" })
            {
                RunnerDotBase dot = new RunnerDotBase(name);
                dot.Variables.Add("Type", "Treadmill");
                dot.Variables.Add("Started", "0");
                engine.InstallDot(dot);
                engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("SYN").Param("dot", name).Param("var_PatientID", "").Get());
                // Each dot gets a start shape and an exerc shape named after it, in the same way
                // as the page's other shapes.
                foreach (string prefix in new[] { "start", "exerc" })
                {
                    Shape shape = new Shape();
                    shape.Name = prefix + name;
                    page.PageShapes.add(shape);
                }
            }

            page.Exec_SELECTED_GROUP(new DotLangCmd());

            // GET returns the variable's current value. Only COM10 should carry patient 0001, and
            // COM1 keeps the empty PatientID set by SYN.
            Assert.Equal("0001", engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("GET").Param("dot", "COM10").Param("var", "PatientID").Get()));
            Assert.Equal("", engine.MainBroker.SendCommand(DotLangCmdFluent.Cmd("GET").Param("dot", "COM1").Param("var", "PatientID").Get()));
        }
    }
}
