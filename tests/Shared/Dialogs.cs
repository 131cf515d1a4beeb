using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Fixture
{
    /// <summary>
    /// Answers the modal dialogs the code opens: a WinForms timer, made on the thread that runs
    /// their modal loops and firing inside them, hands each newly shown dialog to the first answer
    /// queued for its type, and that answer is used up. The answer is posted (BeginInvoke), so that
    /// a dialog it opens in turn is answered as well. A dialog with no answer queued, or an answer
    /// that throws, is a failure: the open dialogs are cancelled, and Dispose throws it. A form
    /// shown without ShowDialog (the main window) is not a dialog.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        /// <summary>Every dialog type seen open, in order (MessageBox for a message box).</summary>
        public readonly List<Type> Seen = new List<Type>();
        readonly List<KeyValuePair<Type, Action<Form>>> answers = new List<KeyValuePair<Type, Action<Form>>>();
        readonly HashSet<Form> known = new HashSet<Form>();
        readonly Timer timer = new Timer { Interval = 100 };

        public Dialogs()
        {
            timer.Tick += (s, e) => Answer();
            timer.Start();
        }

        /// <summary>The first failure.</summary>
        public Exception Error { get; private set; }

        /// <summary>The dialog types answers are still queued for.</summary>
        public IEnumerable<Type> Waiting { get { return answers.Select(a => a.Key); } }

        /// <summary>Answers the next dialog of type T.</summary>
        public Dialogs On<T>(Action<T> answer) where T : Form
        {
            return On(typeof(T), f => answer((T)f));
        }

        /// <summary>Answers the next message box with its button of that result.</summary>
        public Dialogs OnMessageBox(DialogResult result)
        {
            return On(typeof(MessageBox), f =>
                AllControls(f).OfType<Button>().First(b => b.DialogResult == result || b.Text == result.ToString()).PerformClick());
        }

        /// <summary>Mono's file dialogs run in a form of their own; this types the path and opens it.</summary>
        public Dialogs OnFileDialog(string path)
        {
            return On(typeof(FileDialog), f =>
            {
                object dialog = App.Get<object>(f, "owner");
                App.Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
                App.Get<Button>(dialog, "openSaveButton").PerformClick();
            });
        }

        Dialogs On(Type type, Action<Form> answer)
        {
            answers.Add(new KeyValuePair<Type, Action<Form>>(type, answer));
            return this;
        }

        public void Fail(Exception e)
        {
            if (Error == null) Error = e;
            // Close whatever dialog is left open so that the modal loops return.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                if (f.Modal) f.DialogResult = DialogResult.Cancel;
        }

        static IEnumerable<Control> AllControls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in AllControls(child)) yield return d;
            }
        }

        static Type TypeOf(Form f)
        {
            string name = f.GetType().FullName;
            if (name.Contains("MessageBox")) return typeof(MessageBox);
            if (name == "System.Windows.Forms.CommonDialog+DialogForm") return typeof(FileDialog);
            return f.GetType();
        }

        void Answer()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || known.Contains(f) || !f.Visible || !f.IsHandleCreated) continue;
                known.Add(f);
                Type type = TypeOf(f);
                Seen.Add(type);
                int i = answers.FindIndex(a => a.Key.IsAssignableFrom(type));
                if (i < 0)
                {
                    Fail(new Exception("unexpected dialog " + type.Name + " " + f.Text));
                    continue;
                }
                Action<Form> answer = answers[i].Value;
                answers.RemoveAt(i);
                f.BeginInvoke(new Action(() =>
                {
                    try { answer(f); }
                    catch (Exception e) { Fail(e); }
                }));
            }
        }

        public void Dispose()
        {
            timer.Dispose();
            // The code never disposes its dialogs; Mono's finalizer would lay out their owner
            // after GDI+ has shut down and break the runner's exit.
            foreach (Form f in known)
                if (!f.IsDisposed) f.Dispose();
            if (Error != null)
                throw new Exception("answering the dialogs: " + Error.Message, Error);
        }
    }
}
