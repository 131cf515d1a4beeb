/*
 * Exercises the protocol list and the protocol editor, checking both the engine's loaded protocols
 * and the .pro files on disk. Each test resets the files with named protocols and queues answers
 * for the Protocollo editor and the Protocolli list. It then opens the list with the setup button,
 * and each list click that opens the editor uses the next queued Protocollo answer. The .pro text
 * is compared exactly, so its two header lines and its semicolon-ended step rows are part of what
 * the tests pin down.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Fixture;
using Norrozo;
using RunnerConnect;
using Xunit;

namespace Registers.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void ProtocolDuplicatedEditedIsSavedAndReloadedThenDeleted()
        {
            // Short Bike starts with two steps of loads 40 and 80, which the later asserts compare
            // against.
            Files.Reset(protocols: new[] { "Short Bike" });
            string copy = Files.PathOf("Short Bike (1).pro");
            App.Run(app =>
            {
                // Add on a selected protocol opens the editor on a copy whose name carries a (1)
                // suffix.
                app.On<Protocollo>(p =>
                {
                    Assert.Equal("Short Bike (1)", App.Get<TextBox>(p, "textBoxNome").Text);
                    DataGridView grid = App.Get<DataGridView>(p, "dataGridView1");
                    // Row 0's load changes from 40 to 60 in the copy, and row 1 keeps 80.
                    App.EditCell(grid, 0, "Load", "60", commit: true);
                    // A step typed into the empty last row; the empty row that follows is not saved.
                    App.EditCell(grid, 2, "Duration", "5", commit: true);
                    App.EditCell(grid, 2, "Load", "100", commit: true);
                    // Three steps plus the new empty row give four grid rows.
                    Assert.Equal(4, grid.Rows.Count);
                    App.Click(p, "buttonOK");
                });
                // Yes answers the message box expected from Delete.
                app.OnMessageBox(DialogResult.Yes);
                app.On<Protocolli>(f =>
                {
                    ListView list = App.Get<ListView>(f, "listViewProtocolli");
                    App.Select(list, "Short Bike");
                    App.Click(f, "buttonAdd");
                    // The copy is already on disk right after Add, with one duration;load; row for
                    // each step.
                    Assert.Equal("Bike\nWatt\n3;60;\n3;80;\n5;100;\n", File.ReadAllText(copy));
                    TestProtocollo reloaded = app.Engine.Test.Find("Short Bike (1)");
                    Assert.Equal(new[] { 60f, 80f, 100f }, reloaded.Step.Cast<FaseTest>().Select(s => s.Load));
                    // The original keeps 40 and 80, so the edit changed only the copy.
                    Assert.Equal(new[] { 40f, 80f }, app.Engine.Test.Find("Short Bike").Step.Cast<FaseTest>().Select(s => s.Load));
                    // The list order is not fixed, so the rows are sorted before comparing.
                    Assert.Equal(new[] { "Short Bike", "Short Bike (1)" }, App.Rows(list).OrderBy(x => x));

                    App.Select(list, "Short Bike (1)");
                    App.Click(f, "buttonDelete");
                    Assert.Equal(new[] { "Short Bike" }, App.Rows(list));
                    App.Click(f, "buttonOK");
                });
                // The queued list answer runs once buttonProtocolli opens the list.
                app.SetupButton("buttonProtocolli");
                // After Delete, the copy is gone from the engine as well as from the list.
                Assert.Null(app.Engine.Test.Find("Short Bike (1)"));
            });
            Assert.False(File.Exists(copy));
            Assert.True(File.Exists(Files.PathOf("Short Bike.pro")));
        }

        /// <summary>
        /// A rename typed with a stray leading space is saved as " Name.pro"; the reload trims it,
        /// so the protocol is listed, found and edited under its trimmed name.
        /// </summary>
        [Fact]
        public void ProtocolRenamedWithLeadingSpaceIsReloadedUnderTheTrimmedName()
        {
            Files.Reset(protocols: new[] { "Short Bike" });
            App.Run(app =>
            {
                app.On<Protocollo>(p =>
                {
                    App.Get<TextBox>(p, "textBoxNome").Text = " Easy Bike";
                    App.Click(p, "buttonOK");
                });
                app.On<Protocollo>(p =>
                {
                    // When reopened, the editor shows the name without the leading space.
                    Assert.Equal("Easy Bike", App.Get<TextBox>(p, "textBoxNome").Text);
                    App.Click(p, "buttonCancel");
                });
                app.On<Protocolli>(f =>
                {
                    ListView list = App.Get<ListView>(f, "listViewProtocolli");
                    App.Select(list, "Short Bike");
                    // The first Edit performs the rename, after which the list holds only the
                    // trimmed name.
                    App.Click(f, "buttonEdit");
                    Assert.Equal(new[] { "Easy Bike" }, App.Rows(list));
                    App.Select(list, "Easy Bike");
                    App.Click(f, "buttonEdit");
                    App.Click(f, "buttonOK");
                });
                app.SetupButton("buttonProtocolli");
            });
            // The folder ends with a single protocol file, under the trimmed name.
            Assert.Equal(new[] { "Easy Bike.pro" }, Directory.GetFiles(Files.Folder, "*.pro").Select(Path.GetFileName));
        }

        [Fact]
        public void ProtocolEditCancelledLeavesTheProtocolAsItWas()
        {
            Files.Reset(protocols: new[] { "Short Bike" });
            App.Run(app =>
            {
                app.On<Protocollo>(p =>
                {
                    // The committed cell edit reaches the grid, but Cancel must discard it.
                    App.EditCell(App.Get<DataGridView>(p, "dataGridView1"), 0, "Load", "60", commit: true);
                    App.Click(p, "buttonCancel");
                });
                app.On<Protocolli>(f =>
                {
                    App.Select(App.Get<ListView>(f, "listViewProtocolli"), "Short Bike");
                    App.Click(f, "buttonEdit");
                    // Checked right after the editor closes: the engine still has loads 40 and 80.
                    Assert.Equal(new[] { 40f, 80f }, app.Engine.Test.Find("Short Bike").Step.Cast<FaseTest>().Select(s => s.Load));
                    App.Click(f, "buttonOK");
                });
                app.SetupButton("buttonProtocolli");
            });
        }

        /// <summary>
        /// A rename to a name that cannot be saved, and one to another protocol's name, each keep
        /// both protocols' files as they were.
        /// </summary>
        [Fact]
        public void ProtocolRenameThatCannotBeSavedOrTakesAnotherNameLosesNoFile()
        {
            Files.Reset(protocols: new[] { "Short Bike", "Long Bike" });
            App.Run(app =>
            {
                app.On<Protocollo>(p =>
                {
                    // A slash is a path separator, so this name cannot become a file name.
                    App.Get<TextBox>(p, "textBoxNome").Text = "Easy/Bike";
                    App.Click(p, "buttonOK");
                });
                app.On<Protocollo>(p =>
                {
                    // The second rename takes the other protocol's name. The single queued OK
                    // answers a message box raised during these renames.
                    App.Get<TextBox>(p, "textBoxNome").Text = "Long Bike";
                    App.Click(p, "buttonOK");
                });
                app.OnMessageBox(DialogResult.OK);
                app.On<Protocolli>(f =>
                {
                    ListView list = App.Get<ListView>(f, "listViewProtocolli");
                    App.Select(list, "Short Bike");
                    App.Click(f, "buttonEdit");
                    Assert.Equal(new[] { "Long Bike", "Short Bike" }, App.Rows(list).OrderBy(x => x));
                    App.Select(list, "Short Bike");
                    App.Click(f, "buttonEdit");
                    Assert.Equal(new[] { "Long Bike", "Short Bike" }, App.Rows(list).OrderBy(x => x));
                    App.Click(f, "buttonOK");
                });
                app.SetupButton("buttonProtocolli");
            });
            // Both files keep their exact text, so neither rename overwrote or removed a file.
            Assert.Equal("Bike\nWatt\n3;40;\n3;80;\n", File.ReadAllText(Files.PathOf("Short Bike.pro")));
            Assert.Equal("Bike\nWatt\n60;100;\n60;150;\n", File.ReadAllText(Files.PathOf("Long Bike.pro")));
        }
    }
}
