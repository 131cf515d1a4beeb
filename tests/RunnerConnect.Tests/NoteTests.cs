using System.IO;
using System.Linq;
using System.Windows.Forms;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class NoteTests
    {
        [Fact]
        public void NoteAddedFromMachineIsSavedAndReadBack()
        {
            Files.Reset();
            App.Run(app =>
            {
                // Without a patient on the machine, Add Note is disabled: a click on it and OK add
                // no note.
                bool? addEnabled = null;
                app.On<NotePaziente>(d =>
                {
                    Button add = (Button)d.Controls["btnAddNota"];
                    addEnabled = add.Enabled;
                    add.PerformClick();
                    ((Button)d.Controls["buttonOK"]).PerformClick();
                });
                var first = app.Page;
                app.Click("noteCOM1");
                app.PumpUntil(() => app.DialogsAnswered && Application.OpenForms.Count == 1 && app.Page != first && app.PageReady, 10000, "the notes did not close");
                Assert.False(addEnabled);
                Assert.Empty(File.ReadAllText(Files.PathOf("peopleNotes-db.txt")));

                app.AssignPatient("COM1", "0001");
                // After the editor, the notes stay open and list the added note; OK closes them.
                app.On<NotePaziente>(d =>
                {
                    ((Button)d.Controls["btnAddNota"]).PerformClick();
                    Assert.Equal(DialogResult.None, d.DialogResult);
                    Assert.Equal(new[] { "Dolore al ginocchio" },
                        ((ListView)d.Controls["listViewNote"]).Items.Cast<ListViewItem>().Select(i => i.SubItems[4].Text));
                    ((Button)d.Controls["buttonOK"]).PerformClick();
                });
                app.On<NotaPaziente>(d =>
                {
                    d.Controls["txtNota"].Text = "Dolore al ginocchio";
                    ((Button)d.Controls["buttonOK"]).PerformClick();
                });
                var page = app.Page;
                app.Click("noteCOM1");
                // Closing the notes with OK rebuilds the menu page.
                app.PumpUntil(() => app.DialogsAnswered && Application.OpenForms.Count == 1 && app.Page != page && app.PageReady, 10000, "the note dialogs did not close");

                string[] saved = File.ReadAllLines(Files.PathOf("peopleNotes-db.txt"));
                Assert.Single(saved);
                Assert.StartsWith("0001;", saved[0]);
                Assert.EndsWith(";Dolore al ginocchio;", saved[0]);

                // NOTE again lists the saved note of the patient on the machine.
                string[] listed = null;
                app.On<NotePaziente>(d =>
                {
                    listed = ((ListView)d.Controls["listViewNote"]).Items.Cast<ListViewItem>()
                        .Select(i => i.Text + "|" + i.SubItems[4].Text).ToArray();
                    ((Button)d.Controls["buttonCancel"]).PerformClick();
                });
                app.Click("noteCOM1");
                app.PumpUntil(() => listed != null, 10000, "the note list was not shown");
                Assert.Equal(new[] { "0001|Dolore al ginocchio" }, listed);
            });
        }

        /// <summary>
        /// The note editor opened without a patient, as its Load allows, closes on OK with text
        /// typed and files no note.
        /// </summary>
        [Fact]
        public void NoteEditorWithoutPatientClosesOnOkAndFilesNoNote()
        {
            Files.Reset();
            App.Run(app =>
            {
                app.On<NotaPaziente>(d =>
                {
                    d.Controls["txtNota"].Text = "Dolore al ginocchio";
                    ((Button)d.Controls["buttonOK"]).PerformClick();
                });
                NotaPaziente nota = new NotaPaziente();
                nota.Engine = app.Engine;
                Assert.Equal(DialogResult.OK, nota.ShowDialog());
            });
            Assert.Empty(File.ReadAllText(Files.PathOf("peopleNotes-db.txt")));
        }
    }
}
