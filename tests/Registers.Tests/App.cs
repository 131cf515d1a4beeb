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

namespace Registers.Tests
{
    /// <summary>
    /// The files beside MainModule (the test output folder) that the program reads and writes.
    /// </summary>
    static class Files
    {
        public static readonly string Folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        public static string PathOf(string name) { return Path.Combine(Folder, name); }

        /// <summary>
        /// setup.txt (Italian, km/h, no password, auto search off unless given), the shipped
        /// comms.txt and MachinesList.txt rebuilt, a short bike protocol, the given patients
        /// (people-db.txt lines) and groups.
        /// </summary>
        public static void Reset(string password = "", string people = "", string groups = "")
        {
            Environment.CurrentDirectory = Folder;
            File.WriteAllText(PathOf("setup.txt"),
                "{\"export_type\":\"CSV\",\"language\":\"it\",\"unit\":\"Km/h\",\"setup_password\":\"" + password +
                "\",\"beep\":\"\",\"auto_search\":\"False\",\"borgmin\":\"0\",\"borgmax\":\"10\"}");
            File.WriteAllText(PathOf("comms.txt"), "COM1;Treadmill;RUN-7410;4800;\nCOM2;Bike;bike;4800;\n");
            File.Delete(PathOf("MachinesList.txt"));
            foreach (string pro in Directory.GetFiles(Folder, "*.pro"))
                File.Delete(pro);
            File.WriteAllText(PathOf("Short Bike.pro"), "Bike\nWatt\n3;40;\n3;80;\n");
            File.WriteAllText(PathOf("people-db.txt"), people);
            File.WriteAllText(PathOf("groups-db.txt"), groups);
            File.WriteAllText(PathOf("peopleNotes-db.txt"), "");
        }

        /// <summary>
        /// A people-db.txt line as PazientiOnCSV writes it (fields 0..24).
        /// </summary>
        public static string Patient(string id, string surname, string name, bool active = true, string city = "Roma")
        {
            return string.Join(";", id, surname, name, "15/03/1960", "M", "66", "80", "175", "kg", "cm",
                "110", "135", "Via Roma 1", "00100", city, "", "", "", "", "False", "0", "", "", "",
                active ? "True" : "False", "") + "\n";
        }
    }

    /// <summary>
    /// Form1 built and shown as Program.Main builds it, on an STA thread pumped with
    /// Application.DoEvents. The dialogs the program opens are answered, in the order they were
    /// queued for their type, by a WinForms timer that keeps firing inside their modal loops.
    /// </summary>
    sealed class App
    {
        public Form1 Form;
        public RunnerKernel Engine;
        /// <summary>Every dialog type seen open, in order.</summary>
        public readonly List<Type> Seen = new List<Type>();
        readonly List<KeyValuePair<Type, Action<Form>>> answers = new List<KeyValuePair<Type, Action<Form>>>();
        readonly HashSet<Form> known = new HashSet<Form>();
        Exception error;

        public static void Run(Action<App> body, int timeoutSeconds = 60)
        {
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
                    app.Fail(e);
                }
                finally
                {
                    try { app.Quit(); } catch (Exception e) { app.Fail(e); }
                }
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(timeoutSeconds)), "the test did not end within " + timeoutSeconds + " s");
            if (app.error != null)
                throw new Exception(app.error.Message, app.error);
        }

        void Fail(Exception e)
        {
            if (error == null) error = e;
            // Close whatever dialog is left open so that the modal loops return.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                if (f != Form && f.Modal) f.DialogResult = DialogResult.Cancel;
        }

        void Start()
        {
            Application.ThreadException += (s, e) => Fail(e.Exception);
            Application.EnableVisualStyles();
            Form = new Form1();
            Engine = (RunnerKernel)typeof(Form1).GetProperty("Engine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            var driver = new System.Windows.Forms.Timer { Interval = 100 };
            driver.Tick += (s, e) => Answer();
            driver.Start();
            Form.Show();
            Assert.True(Pump(() => Engine.VisiblePages.Contains("main") && Engine.VisiblePages["main"] is MenuPage, 15000),
                "the menu page did not follow the splash page");
        }

        /// <summary>
        /// Closes Form1 as the program does once it has decided to close (no confirmation).
        /// </summary>
        void Quit()
        {
            // The program never disposes its dialogs; Mono's finalizer would lay out their owner
            // after GDI+ has shut down and break the runner's exit.
            foreach (Form f in known)
                if (!f.IsDisposed) f.Dispose();
            if (Form == null || Form.IsDisposed) return;
            typeof(Form1).GetField("closeForm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, true);
            Form.Close();
            Form.Dispose();
        }

        public bool Pump(Func<bool> until, int timeoutMs)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                Application.DoEvents();
                if (error != null) throw new Exception("failed while answering a dialog", error);
                if (until()) return true;
                if (sw.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Sends a page command as the page's button does (the gear button sends setupGeneral).
        /// </summary>
        public void Send(string command)
        {
            Engine.VisiblePages["main"].PageDot.InQueue.Add(DotLangCmdFluent.Cmd(command).Get());
        }

        /// <summary>
        /// Gear button -> SetupGenerale, answered with the given action.
        /// </summary>
        public void Setup(Action<SetupGenerale> answer)
        {
            On(answer);
            Send("setupGeneral");
            Done();
        }

        /// <summary>
        /// Waits until every queued answer has been given and no dialog is left open.
        /// </summary>
        public void Done(int timeoutMs = 20000)
        {
            Assert.True(Pump(() => answers.Count == 0 && !Application.OpenForms.Cast<Form>().Any(f => f != Form && f.Visible), timeoutMs),
                "dialogs left: " + string.Join(", ", answers.Select(a => a.Key.Name)) + "; open: " +
                string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f != Form).Select(f => f.GetType().Name)));
        }

        /// <summary>
        /// Answers the next dialog of type T the program opens.
        /// </summary>
        public void On<T>(Action<T> answer) where T : Form
        {
            answers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => answer((T)f)));
        }

        /// <summary>
        /// Answers the next message box with its button of that result.
        /// </summary>
        public void OnMessageBox(DialogResult result)
        {
            answers.Add(new KeyValuePair<Type, Action<Form>>(typeof(MessageBox), f =>
                AllControls(f).OfType<Button>().First(b => b.DialogResult == result || b.Text == result.ToString()).PerformClick()));
        }

        void Answer()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f == Form || known.Contains(f) || !f.Visible || !f.IsHandleCreated) continue;
                known.Add(f);
                bool isMessageBox = f.GetType().FullName.Contains("MessageBox");
                Seen.Add(isMessageBox ? typeof(MessageBox) : f.GetType());
                int i = answers.FindIndex(a => isMessageBox ? a.Key == typeof(MessageBox) : a.Key == f.GetType());
                if (i < 0)
                {
                    Fail(new Exception("unexpected dialog " + f.GetType().Name + " " + f.Text));
                    continue;
                }
                Action<Form> answer = answers[i].Value;
                answers.RemoveAt(i);
                // Run outside the timer tick, so that a dialog the answer opens is answered too.
                f.BeginInvoke(new Action(() =>
                {
                    try { answer(f); }
                    catch (Exception e) { Fail(e); }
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

        /// <summary>A private field of a dialog (its controls).</summary>
        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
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
