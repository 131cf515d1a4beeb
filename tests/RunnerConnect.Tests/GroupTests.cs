/*
 * Assigns a group to the machines and then frees them. A group chosen in AnagraficaGruppiPazienti
 * puts each member on a free machine of that member's default type. Rossi (Treadmill, default test
 * Long Treadmill) goes to COM1 and Bianchi (Bike) to COM2. freeMachines, after its confirmation,
 * empties the patient and test variables of both machines.
 */
using System.Windows.Forms;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class GroupTests
    {
        [Fact]
        public void GroupGoesToFreeMachinesOfDefaultTypeAndAllAreFreed()
        {
            // A groups-db.txt line is id, name and the members' ids separated by '|'. Group 0002
            // "Sera" holds 0001 and 0002, while Verdi, also a Treadmill user, belongs only to
            // group 0001.
            Files.Reset(people: Files.Patient("0001", "Rossi", "Mario", 95, 135, "Treadmill", defaultTest: "Long Treadmill") +
                Files.Patient("0002", "Bianchi", "Anna", 90, 130, "Bike") +
                Files.Patient("0003", "Verdi", "Luca", 92, 128, "Treadmill"),
                groups: "0001;Mattino;0003|0002;\n0002;Sera;0001|0002;\n");
            App.Run(app =>
            {
                app.On<AnagraficaGruppiPazienti>(d =>
                {
                    App.Select((ListView)d.Controls["listViewGruppi"], "0002");
                    ((Button)d.Controls["buttonOk"]).PerformClick();
                });
                app.ClickButton("selectGroup");
                app.PumpUntil(() => app.Var("COM1", "PatientID") == "0001" && app.Var("COM2", "PatientID") == "0002", 10000, "the group was not assigned");
                Assert.Equal("Rossi", app.Var("COM1", "PatientName"));
                // 135 is the cardioMax given to Rossi's Patient line above.
                Assert.Equal("135", app.Var("COM1", "PatientMaxCardio"));
                Assert.Equal("Bianchi", app.Var("COM2", "PatientName"));
                // Rossi's default test is loaded and START starts it at once.
                Assert.Equal("Long Treadmill", app.Var("COM1", "TestName"));
                // With a default test loaded, the START shape already sends startTest instead of
                // opening the protocol list.
                Assert.Contains("startTest", app.Page.PageShapes.FindName("startCOM1").Command);

                // Free all machines, after the confirmation.
                app.OnMessageBox(DialogResult.Yes);
                app.ClickButton("freeMachines");
                app.PumpUntil(() => app.Var("COM1", "PatientID") == "" && app.Var("COM2", "PatientID") == "", 10000, "the machines were not freed");
                Assert.Equal("", app.Var("COM1", "TestName"));
                Assert.Equal("", app.Var("COM2", "PatientName"));
            });
        }
    }
}
