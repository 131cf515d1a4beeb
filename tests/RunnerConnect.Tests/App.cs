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

namespace RunnerConnect.Tests
{
    /// <summary>
    /// Files beside MainModule that the program reads; each test writes the ones it needs.
    /// </summary>
    static class Files
    {
        public static readonly string Folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        public static string PathOf(string name) { return Path.Combine(Folder, name); }

        /// <summary>
        /// setup.txt (Italian, km/h, no sound, Borg 6..20, plus setupExtra keys), the shipped
        /// comms.txt, protocols of 3 s steps (Short) and 60 s steps (Long), patients 0001 Rossi and
        /// 0002 Bianchi, and empty group and note registers.
        /// </summary>
        public static void Reset(string setupExtra = "")
        {
            Environment.CurrentDirectory = Folder;
            File.WriteAllText(PathOf("setup.txt"),
                "{\"export_type\":\"CSV\",\"language\":\"it\",\"unit\":\"Km/h\",\"setup_password\":\"\",\"beep\":\"\"," +
                "\"borgmin\":\"6\",\"borgmax\":\"20\"" + setupExtra + "}");
            File.WriteAllText(PathOf("comms.txt"), "COM1;Treadmill;RUN-7410;4800;\nCOM2;Bike;bike;4800;\n");
            File.WriteAllText(PathOf("Short Treadmill.pro"), "Treadmill\nKm/h\n3;2.5;1;\n3;4.5;3;\n");
            File.WriteAllText(PathOf("Short Bike.pro"), "Bike\nWatt\n3;40;\n3;80;\n");
            File.WriteAllText(PathOf("Long Treadmill.pro"), "Treadmill\nKm/h\n60;5.0;2;\n60;6.0;4;\n");
            File.WriteAllText(PathOf("Long Bike.pro"), "Bike\nWatt\n60;100;\n60;150;\n");
            File.WriteAllText(PathOf("people-db.txt"), Patient("0001", "Rossi", "Mario", 95, 135) + Patient("0002", "Bianchi", "Anna", 90, 130));
            File.WriteAllText(PathOf("groups-db.txt"), "");
            File.WriteAllText(PathOf("peopleNotes-db.txt"), "");
            if (Directory.Exists(PathOf("TestCSV")))
                Directory.Delete(PathOf("TestCSV"), true);
        }

        /// <summary>
        /// A people-db.txt line as PazientiOnCSV reads it (fields 0..24).
        /// </summary>
        public static string Patient(string id, string surname, string name, int cardioMin, int cardioMax,
            string defaultMachine = "", string machineName = "", string defaultTest = "")
        {
            return string.Join(";", id, surname, name, "15/03/1960", "M", "64", "80", "175", "kg", "cm",
                cardioMin.ToString(), cardioMax.ToString(), "Via Roma 1", "00100", "Roma", "", "", "", "",
                "False", "0", defaultMachine, defaultTest, machineName, "True", "") + "\n";
        }
    }

    /// <summary>
    /// Form1 built and shown as Program.Main does, on its own STA thread, with its timer pumped
    /// by Application.DoEvents. Dialogs the program opens are answered by handlers run from a
    /// second WinForms timer (which keeps firing inside their modal loops).
    /// </summary>
    sealed class App
    {
        public Form1 Form;
        public RunnerKernel Engine;
        readonly List<KeyValuePair<Type, Action<Form>>> handlers = new List<KeyValuePair<Type, Action<Form>>>();
        readonly HashSet<Form> handled = new HashSet<Form>();

        /// <summary>
        /// An exception thrown on the UI thread outside the test body (timer ticks, dialog
        /// answers); without this, WinForms would show its own blocking error dialog.
        /// </summary>
        static Exception uiError;

        static App()
        {
            Application.ThreadException += (s, e) => { if (uiError == null) uiError = e.Exception; };
        }

        public static void Run(Action<App> body, int timeoutSeconds = 90)
        {
            Exception error = null;
            uiError = null;
            App app = new App();
            Thread ui = new Thread(() =>
            {
                try
                {
                    app.Start();
                    body(app);
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    try { app.Quit(); } catch (Exception e) { if (error == null) error = e; }
                }
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(timeoutSeconds)), "the test did not end within " + timeoutSeconds + " s");
            if (error == null) error = uiError;
            if (error != null)
                throw new Exception(error.Message, error);
        }

        void Start()
        {
            Application.EnableVisualStyles();
            Form = new Form1();
            Engine = (RunnerKernel)typeof(Form1).GetProperty("Engine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            var driver = new System.Windows.Forms.Timer { Interval = 100 };
            driver.Tick += (s, e) => AnswerDialogs();
            driver.Start();
            Form.Show();
            Assert.True(Pump(() => PageReady, 15000), "the menu page did not follow the splash page");
        }

        /// <summary>
        /// Closes Form1 without its confirmation, so that the machines are stopped and closed.
        /// </summary>
        void Quit()
        {
            if (Form == null || Form.IsDisposed) return;
            typeof(Form1).GetField("closeForm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, true);
            Form.Close();
            Form.Dispose();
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
        public bool Pump(Func<bool> until, int timeoutMs)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                Application.DoEvents();
                if (uiError != null) throw new Exception("on the UI thread: " + uiError.Message, uiError);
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
        /// Clicks the page's button (unnamed) that sends the given page command.
        /// </summary>
        public void ClickButton(string command)
        {
            Shape shape = Page.PageShapes.Cast<Shape>().FirstOrDefault(s => s.Command == DotLangCmdFluent.Cmd(command).Get());
            Assert.True(shape != null, "no button for " + command);
            Page.PageDot.InQueue.Add(new CmdCommand(shape.Command));
        }

        /// <summary>
        /// Answers the next dialog of type T the program opens. The answer runs through
        /// BeginInvoke, so a dialog it opens in turn can be answered as well.
        /// </summary>
        public void OnDialog<T>(Action<T> answer) where T : Form
        {
            handlers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => answer((T)f)));
        }

        /// <summary>
        /// Answers the next message box with the button of that result.
        /// </summary>
        public void OnMessageBox(DialogResult result)
        {
            // Mono's message box returns its form's DialogResult, which also ends its modal loop.
            handlers.Add(new KeyValuePair<Type, Action<Form>>(typeof(MessageBox), f => f.DialogResult = result));
        }

        /// <summary>
        /// Assigns a patient of people-db.txt to a machine through its exercise button.
        /// </summary>
        public void AssignPatient(string machine, string id)
        {
            OnDialog<AnagraficaPazienti>(d =>
            {
                if (id != null) Select((ListView)d.Controls["listViewPazienti"], id);
                ((Button)d.Controls["buttonOk"]).PerformClick();
            });
            Click("exerc" + machine);
            PumpUntil(() => Var(machine, "PatientID") == (id ?? ""), 10000, "patient " + id + " not set on " + machine);
        }

        /// <summary>
        /// START, then the protocol chosen in Protocolli (null: the manual entry), then startTest.
        /// </summary>
        public void StartTest(string machine, string protocol)
        {
            OnDialog<Protocolli>(d =>
            {
                ListView list = (ListView)d.Controls["listViewProtocolli"];
                list.Items[protocol == null ? 0 : list.Items.Cast<ListViewItem>().First(x => x.Text == protocol).Index].Selected = true;
                ((Button)d.Controls["buttonOK"]).PerformClick();
            });
            Click("start" + machine);
            PumpUntil(() => Var(machine, "Started") == "1", 10000, "the test did not start on " + machine);
        }

        public bool DialogsAnswered { get { return handlers.Count == 0; } }

        void AnswerDialogs()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f == Form || handled.Contains(f) || !f.Visible || !f.IsHandleCreated) continue;
                bool isMessageBox = f.GetType().FullName.Contains("MessageBox");
                int i = handlers.FindIndex(h => isMessageBox ? h.Key == typeof(MessageBox) : h.Key.IsInstanceOfType(f));
                if (i < 0) continue;
                Action<Form> answer = handlers[i].Value;
                handlers.RemoveAt(i);
                handled.Add(f);
                f.BeginInvoke(new Action(() =>
                {
                    try { answer(f); }
                    catch (Exception e) { if (uiError == null) uiError = e; f.Close(); }
                }));
            }
        }

        public static IEnumerable<Control> AllControls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in AllControls(child)) yield return d;
            }
        }

        public static T Get<T>(object o, string field, Type declaring = null)
        {
            return (T)(declaring ?? o.GetType()).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Selects the row whose first column is text in a dialog's list view.
        /// </summary>
        public static void Select(ListView list, string text)
        {
            ListViewItem item = list.Items.Cast<ListViewItem>().First(x => x.Text == text);
            item.Selected = true;
        }
    }
}
