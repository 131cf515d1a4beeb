using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BeldaLix;
using Norrozo;
using RunnerConnect;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fixture
{
    /// <summary>
    /// The files beside MainModule (the test output folder) that the program reads and writes.
    /// </summary>
    static class Files
    {
        public static readonly string Folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        public static string PathOf(string name) { return Path.Combine(Folder, name); }

        static readonly Dictionary<string, string> Protocols = new Dictionary<string, string>
        {
            { "Short Treadmill", "Treadmill\nKm/h\n3;2.5;0;\n6;4.5;3;\n" },
            { "Short Bike", "Bike\nWatt\n3;40;\n3;80;\n" },
            { "Long Treadmill", "Treadmill\nKm/h\n60;5.0;2;\n60;6.0;4;\n" },
            { "Long Bike", "Bike\nWatt\n60;100;\n60;150;\n" },
        };

        /// <summary>
        /// setup.txt (Italian, km/h, no password, no sound, auto search off, Borg 6..20, then the
        /// keys of setup, which override those), the shipped comms.txt, MachinesList.txt rebuilt,
        /// the given protocols only (default: Short, of 3 s steps but the treadmill's last of 6 s,
        /// and Long, of 60 s steps, each for Treadmill and Bike), the given patients (people-db.txt
        /// lines; default: 0001 Rossi and 0002 Bianchi) and groups, no notes and no TestCSV folder.
        /// </summary>
        public static void Reset(string setup = "", string people = null, string groups = "", string[] protocols = null)
        {
            Environment.CurrentDirectory = Folder;
            File.WriteAllText(PathOf("setup.txt"),
                "{\"export_type\":\"CSV\",\"language\":\"it\",\"unit\":\"Km/h\",\"setup_password\":\"\",\"beep\":\"\"," +
                "\"auto_search\":\"False\",\"borgmin\":\"6\",\"borgmax\":\"20\"" + setup + "}");
            File.WriteAllText(PathOf("comms.txt"), "COM1;Treadmill;RUN-7410;4800;\nCOM2;Bike;bike;4800;\n");
            File.Delete(PathOf("MachinesList.txt"));
            foreach (string pro in Directory.GetFiles(Folder, "*.pro"))
                File.Delete(pro);
            foreach (string name in protocols ?? Protocols.Keys.ToArray())
                File.WriteAllText(PathOf(name + ".pro"), Protocols[name]);
            File.WriteAllText(PathOf("people-db.txt"), people ?? Patient("0001", "Rossi", "Mario", 95, 135) + Patient("0002", "Bianchi", "Anna", 90, 130));
            File.WriteAllText(PathOf("groups-db.txt"), groups);
            File.WriteAllText(PathOf("peopleNotes-db.txt"), "");
            if (Directory.Exists(PathOf("TestCSV")))
                Directory.Delete(PathOf("TestCSV"), true);
        }

        /// <summary>
        /// A people-db.txt line as PazientiOnCSV reads and writes it (fields 0..24).
        /// </summary>
        public static string Patient(string id, string surname, string name, int cardioMin = 110, int cardioMax = 135,
            string defaultMachine = "", string machineName = "", string defaultTest = "", bool active = true, string city = "Roma")
        {
            return string.Join(";", id, surname, name, "15/03/1960", "M", "64", "80", "175", "kg", "cm",
                cardioMin.ToString(), cardioMax.ToString(), "Via Roma 1", "00100", city, "", "", "", "",
                "False", "0", defaultMachine, defaultTest, machineName, active ? "True" : "False", "") + "\n";
        }
    }

    /// <summary>
    /// Form1 built and shown as Program.Main does, on its own STA thread, with its timer pumped
    /// by Application.DoEvents; the dialogs the program opens are answered by a Dialogs, which
    /// also keeps the run's first failure (test body, UI thread or dialog answer).
    /// </summary>
    sealed class App
    {
        public Form1 Form;
        public RunnerKernel Engine;
        Dialogs dialogs;

        /// <summary>
        /// The App running: an exception thrown on the UI thread outside the test body (timer
        /// ticks) fails it; without this, WinForms would show its own blocking error dialog.
        /// </summary>
        static App running;

        static App()
        {
            Application.ThreadException += (s, e) => running?.dialogs?.Fail(e.Exception);
        }

        public static void Run(Action<App> body, int timeoutSeconds = 90)
        {
            App app = running = new App();
            Thread ui = new Thread(() =>
            {
                app.dialogs = new Dialogs();
                try
                {
                    app.Start();
                    body(app);
                }
                catch (Exception e)
                {
                    app.dialogs.Fail(e);
                }
                finally
                {
                    try { app.Quit(); } catch (Exception e) { app.dialogs.Fail(e); }
                }
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(timeoutSeconds)), "the test did not end within " + timeoutSeconds + " s");
            Exception error = app.dialogs.Error;
            if (error != null)
                throw new Exception(error.Message, error);
        }

        void Start()
        {
            Application.EnableVisualStyles();
            Form = new Form1();
            Engine = (RunnerKernel)typeof(Form1).GetProperty("Engine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            Form.Show();
            Assert.True(Pump(() => PageReady, 15000), "the menu page did not follow the splash page");
        }

        /// <summary>
        /// Disposes the dialogs (which throws the run's failure), then closes Form1 as the program
        /// does once it has decided to close (no confirmation), so that the machines are stopped
        /// and closed.
        /// </summary>
        void Quit()
        {
            try
            {
                dialogs.Dispose();
            }
            finally
            {
                if (Form != null && !Form.IsDisposed)
                {
                    typeof(Form1).GetField("closeForm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, true);
                    Form.Close();
                    Form.Dispose();
                }
            }
        }

        public MenuPage Page
        {
            get { return Engine.VisiblePages.Contains("main") ? Engine.VisiblePages["main"] as MenuPage : null; }
        }

        /// <summary>
        /// The menu page is ready once its Tick has set every machine panel's buttons.
        /// </summary>
        public bool PageReady
        {
            get
            {
                MenuPage page = Page;
                return page != null && Engine.InstalledDots.Cast<Dot>().Where(d => d.Name.StartsWith("COM"))
                    .All(d => page.PageDot.Variables.IntVariable(d.Name + "Started", -1) != -1);
            }
        }

        public RunnerDotBase Machine(string name)
        {
            return (RunnerDotBase)Engine.InstalledDots.Find(name);
        }

        public string Var(string machine, string name)
        {
            return Machine(machine).ReadVariable(name);
        }

        /// <summary>
        /// Pumps messages until the condition holds or the time runs out.
        /// </summary>
        bool Pump(Func<bool> until, int timeoutMs)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                Application.DoEvents();
                if (dialogs.Error != null) throw new Exception("on the UI thread: " + dialogs.Error.Message, dialogs.Error);
                if (until()) return true;
                if (sw.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(10);
            }
        }

        public void Wait(int ms)
        {
            Pump(() => false, ms);
        }

        public void PumpUntil(Func<bool> until, int timeoutMs, string what)
        {
            Assert.True(Pump(until, timeoutMs), what);
        }

        /// <summary>
        /// Sends the command of a page shape as a click on it does (Page.MouseUp).
        /// </summary>
        public void Click(string shapeName)
        {
            Shape shape = Page.PageShapes.FindName(shapeName);
            Assert.True(shape != null, "no shape " + shapeName);
            Assert.False(string.IsNullOrEmpty(shape.Command), shapeName + " has no command");
            Page.PageDot.InQueue.Add(new CmdCommand(shape.Command));
        }

        /// <summary>
        /// Clicks the page's button (unnamed) that sends the given page command (the gear button
        /// sends setupGeneral).
        /// </summary>
        public void ClickButton(string command)
        {
            Shape shape = Page.PageShapes.Cast<Shape>().FirstOrDefault(s => s.Command == DotLangCmdFluent.Cmd(command).Get());
            Assert.True(shape != null, "no button for " + command);
            Page.PageDot.InQueue.Add(new CmdCommand(shape.Command));
        }

        /// <summary>
        /// Runs the action on the UI thread once the given time has passed, from whatever message
        /// loop runs then (a dialog's modal loop, after a click has returned to it).
        /// </summary>
        public void Later(int ms, Action action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = ms };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                try { action(); }
                catch (Exception x) { dialogs.Fail(x); }
            };
            timer.Start();
        }

        /// <summary>Answers the next dialog of type T the program opens.</summary>
        public void On<T>(Action<T> answer) where T : Form
        {
            dialogs.On(answer);
        }

        /// <summary>Answers the next message box with its button of that result.</summary>
        public void OnMessageBox(DialogResult result)
        {
            dialogs.OnMessageBox(result);
        }

        public bool DialogsAnswered { get { return !dialogs.Waiting.Any(); } }

        /// <summary>Every dialog type seen open, in order (MessageBox for a message box).</summary>
        public List<Type> Seen { get { return dialogs.Seen; } }

        /// <summary>
        /// Waits until every queued answer has been given and no dialog is left open.
        /// </summary>
        public void Done(int timeoutMs = 20000)
        {
            Assert.True(Pump(() => DialogsAnswered && !Application.OpenForms.Cast<Form>().Any(f => f != Form && f.Visible), timeoutMs),
                "dialogs left: " + string.Join(", ", dialogs.Waiting.Select(t => t.Name)) + "; open: " +
                string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f != Form).Select(f => f.GetType().Name)));
        }

        /// <summary>
        /// Gear button -> SetupGenerale, answered with the given action.
        /// </summary>
        public void Setup(Action<SetupGenerale> answer)
        {
            On(answer);
            ClickButton("setupGeneral");
            Done();
        }

        /// <summary>
        /// Gear button -> SetupGenerale -> the given button, whose dialog is answered as queued,
        /// then Cancel.
        /// </summary>
        public void SetupButton(string button)
        {
            Setup(f =>
            {
                Click(f, button);
                Click(f, "buttonCancel");
            });
        }

        /// <summary>
        /// Assigns a patient of people-db.txt to a machine through its exercise button.
        /// </summary>
        public void AssignPatient(string machine, string id)
        {
            On<AnagraficaPazienti>(d =>
            {
                if (id != null) Select((ListView)d.Controls["listViewPazienti"], id);
                ((Button)d.Controls["buttonOk"]).PerformClick();
            });
            Click("exerc" + machine);
            // The page sets the patient's variables one by one, PatientAge after the others.
            string age = id == null ? "" : Engine.Anagrafica.GetPatientFromId(id).Eta.ToString();
            PumpUntil(() => Var(machine, "PatientID") == (id ?? "") && Var(machine, "PatientAge") == age, 10000, "patient " + id + " not set on " + machine);
        }

        /// <summary>
        /// START, then the protocol chosen in Protocolli (null: the manual entry), then startTest.
        /// </summary>
        public void StartTest(string machine, string protocol)
        {
            On<Protocolli>(d =>
            {
                ListView list = (ListView)d.Controls["listViewProtocolli"];
                list.Items[protocol == null ? 0 : list.Items.Cast<ListViewItem>().First(x => x.Text == protocol).Index].Selected = true;
                ((Button)d.Controls["buttonOK"]).PerformClick();
            });
            Click("start" + machine);
            PumpUntil(() => Var(machine, "Started") == "1", 10000, "the test did not start on " + machine);
        }

        /// <summary>A private field of an object or of its base types (a dialog's controls).</summary>
        public static T Get<T>(object o, string field)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }

        public static void Click(Form f, string button)
        {
            Get<Button>(f, button).PerformClick();
        }

        /// <summary>Selects the row whose first column is text.</summary>
        public static void Select(ListView list, string text)
        {
            list.SelectedItems.Clear();
            list.Items.Cast<ListViewItem>().First(x => x.Text == text).Selected = true;
        }

        public static string[] Rows(ListView list, int column = 0)
        {
            return list.Items.Cast<ListViewItem>().Select(x => x.SubItems[column].Text).ToArray();
        }

        /// <summary>
        /// Types a value into a grid cell as a user does; commit = leaving the cell.
        /// </summary>
        public static void EditCell(DataGridView grid, int row, string column, string text, bool commit)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            Assert.True(grid.BeginEdit(true), "cell not editable");
            grid.EditingControl.Text = text;
            grid.NotifyCurrentCellDirty(true);
            if (commit)
                Assert.True(grid.EndEdit(), "edit not committed");
        }
    }
}
