/*
 * Runs the patient-group dialogs through the Fixture App helper. Files.Reset seeds the patients
 * and groups-db.txt, where each line holds an id, a name and the member ids joined by '|'.
 * Handlers for AnagraficaGruppoPazienti answer the add and edit dialogs in the order they open.
 * The list-form handler clicks Add, Edit, Remove and OK, and the resulting file is then compared.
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
    public class GroupTests
    {
        [Fact]
        public void GroupAddedEditedDeletedIsSavedToGroupsDb()
        {
            Files.Reset(people: Files.Patient("0001", "Bianchi", "Anna") + Files.Patient("0002", "Verdi", "Paolo"),
                groups: "0001;Mattino;0001;\n0002;Sera;0002;\n");
            App.Run(app =>
            {
                app.On<AnagraficaGruppoPazienti>(g =>
                {
                    // The seed already holds groups 0001 and 0002, so the new group is offered id
                    // 0003.
                    Assert.Equal("0003", App.Get<TextBox>(g, "txtGruppoId").Text);
                    App.Get<TextBox>(g, "txtNomeGruppo").Text = "Pomeriggio";
                    // Ticking every listed patient makes the new group's members 0001|0002.
                    foreach (ListViewItem i in App.Get<ListView>(g, "listViewPazienti").Items) i.Checked = true;
                    App.Click(g, "buttonOk");
                });
                app.On<AnagraficaGruppoPazienti>(g =>
                {
                    ListView patients = App.Get<ListView>(g, "listViewPazienti");
                    // Group 0001 opens with only its member 0001 ticked. The ticks are then
                    // swapped, so the group's member becomes 0002.
                    Assert.Equal(new[] { true, false }, patients.Items.Cast<ListViewItem>().Select(i => i.Checked));
                    patients.Items[0].Checked = false;
                    patients.Items[1].Checked = true;
                    App.Click(g, "buttonOk");
                });
                // Yes confirms removing group 0002.
                app.OnMessageBox(DialogResult.Yes);
                app.On<AnagraficaGruppiPazienti>(f =>
                {
                    ListView list = App.Get<ListView>(f, "listViewGruppi");
                    App.Click(f, "buttonAdd");
                    App.Select(list, "0001");
                    App.Click(f, "buttonEdit");
                    App.Select(list, "0002");
                    App.Click(f, "buttonRemove");
                    Assert.Equal(new[] { "0001", "0003" }, App.Rows(list));
                    App.Click(f, "buttonOk");
                });
                app.SetupButton("btnGruppiPazienti");
            });

            Assert.Equal("0001;Mattino;0002;\n0003;Pomeriggio;0001|0002;\n", File.ReadAllText(Files.PathOf("groups-db.txt")));
            // Loading the file back through GruppiPazientiOnCSV shows that the text parses into
            // the two expected group names.
            GruppiPazienti read = new GruppiPazientiOnCSV().LoadFromFile(Files.PathOf("groups-db.txt"));
            Assert.Equal(new[] { "Mattino", "Pomeriggio" }, read.Cast<GruppoPazienti>().Select(g => g.NomeGruppo));
        }

        /// <summary>
        /// With the default filter (active patients), an inactive member stays in the group on
        /// OK, and a tick made before switching the filter is kept.
        /// </summary>
        [Fact]
        public void GroupKeepsMembersHiddenByTheFilterAndTicksMadeBeforeAFilterChange()
        {
            Files.Reset(people: Files.Patient("0001", "Bianchi", "Anna") + Files.Patient("0002", "Verdi", "Paolo", active: false) +
                Files.Patient("0003", "Neri", "Luca"),
                groups: "0001;Mattino;0001|0002;\n0002;Sera;0003;\n");
            App.Run(app =>
            {
                app.On<AnagraficaGruppoPazienti>(g =>
                {
                    // Patient 0002 is inactive and hidden by the default filter. Pressing OK must
                    // still keep 0002 as a member of group 0001.
                    Assert.Equal(new[] { "0001", "0003" }, App.Rows(App.Get<ListView>(g, "listViewPazienti")));
                    App.Click(g, "buttonOk");
                });
                app.On<AnagraficaGruppoPazienti>(g =>
                {
                    ListView patients = App.Get<ListView>(g, "listViewPazienti");
                    // Patient 0001 is ticked while the filter still hides 0002. After switching to
                    // all patients, 0001 and the existing member 0003 are ticked, and 0002 is not.
                    patients.Items[0].Checked = true;
                    App.Get<RadioButton>(g, "rdbTutti").PerformClick();
                    Assert.Equal(new[] { true, false, true }, patients.Items.Cast<ListViewItem>().Select(i => i.Checked));
                    App.Click(g, "buttonOk");
                });
                app.On<AnagraficaGruppiPazienti>(f =>
                {
                    ListView list = App.Get<ListView>(f, "listViewGruppi");
                    // The two edits open one dialog each. The first handler above serves group
                    // 0001 and the second serves group 0002.
                    App.Select(list, "0001");
                    App.Click(f, "buttonEdit");
                    App.Select(list, "0002");
                    App.Click(f, "buttonEdit");
                    App.Click(f, "buttonOk");
                });
                app.SetupButton("btnGruppiPazienti");
            });
            Assert.Equal("0001;Mattino;0001|0002;\n0002;Sera;0001|0003;\n", File.ReadAllText(Files.PathOf("groups-db.txt")));
        }

        /// <summary>
        /// OK with no group name shows "Group name is empty." and, back in its loop, the dialog
        /// stays open with the ticked patients; a nameless group would make the save to
        /// groups-db.txt throw.
        /// </summary>
        [Fact]
        public void GroupWithoutNameIsRefusedUntilANameIsTyped()
        {
            // The seed has one patient and no groups.
            Files.Reset(people: Files.Patient("0001", "Bianchi", "Anna"));
            App.Run(app =>
            {
                // OK dismisses the warning about the empty group name.
                app.OnMessageBox(DialogResult.OK);
                app.On<AnagraficaGruppoPazienti>(g =>
                {
                    ListView patients = App.Get<ListView>(g, "listViewPazienti");
                    patients.Items[0].Checked = true;
                    App.Click(g, "buttonOk");
                    // The check runs 500 ms after the refused OK, leaving time for the warning and
                    // the dialog's loop to return.
                    app.Later(500, () =>
                    {
                        Assert.True(g.Visible, "the refused group dialog closed");
                        Assert.True(patients.Items[0].Checked);
                        App.Get<TextBox>(g, "txtNomeGruppo").Text = "Sera";
                        App.Click(g, "buttonOk");
                    });
                });
                app.On<AnagraficaGruppiPazienti>(f =>
                {
                    App.Click(f, "buttonAdd");
                    App.Click(f, "buttonOk");
                });
                app.SetupButton("btnGruppiPazienti");
            });
            // Only the group saved after a name was typed reaches the file.
            Assert.Equal("0001;Sera;0001;\n", File.ReadAllText(Files.PathOf("groups-db.txt")));
        }
    }
}
