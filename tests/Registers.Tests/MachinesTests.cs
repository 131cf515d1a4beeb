/*
 * Edits the bike and treadmill model grids in the Macchine dialog, which opens only after the
 * setup password is entered. The test then checks the kernel in memory, a fresh kernel loaded from
 * MachinesList.txt, and the raw file text.
 */
using System.IO;
using System.Windows.Forms;
using Fixture;
using Norrozo;
using RunnerConnect;
using Xunit;

namespace Registers.Tests
{
    public class MachinesTests
    {
        [Fact]
        public void BikeWattMinEditedInMachinesIsSavedToMachinesListAndReadBack()
        {
            Files.Reset();
            App.Run(app =>
            {
                app.On<SetupPassword>(p => { App.Get<TextBox>(p, "textBoxPassword").Text = "58610"; App.Click(p, "buttonOK"); });
                app.On<Macchine>(m =>
                {
                    DataGridView bikes = App.Get<DataGridView>(m, "dataGridViewBike");
                    Assert.Equal("bike", bikes.Rows[0].Cells["Name"].Value);
                    // The WattMin edit is left uncommitted, but the saved value must still be 25
                    // after OK.
                    App.EditCell(bikes, 0, "WattMin", "25", commit: false);
                    // A new model is typed into the empty last row of each grid; another follows it.
                    int row = bikes.Rows.Count - 1;
                    // The new model is typed into the last, empty row. After the commits, the grid
                    // has gained both that row and a fresh empty one.
                    App.EditCell(bikes, row, "Code", "R 8", commit: true);
                    App.EditCell(bikes, row, "Name", "TestBike", commit: true);
                    App.EditCell(bikes, row, "WattMin", "10", commit: true);
                    App.EditCell(bikes, row, "WattMax", "900", commit: true);
                    Assert.Equal(row + 2, bikes.Rows.Count);
                    DataGridView treadmills = App.Get<DataGridView>(m, "dataGridViewTreadmill");
                    row = treadmills.Rows.Count - 1;
                    App.EditCell(treadmills, row, "Code", "43", commit: true);
                    App.EditCell(treadmills, row, "Name", "TestRun", commit: true);
                    App.EditCell(treadmills, row, "SpeedMax", "180", commit: true);
                    App.Click(m, "buttonOK");
                });
                app.SetupButton("buttonMacchine");
                // The running engine's model list must already hold the edit before App.Run
                // returns.
                Assert.Equal(25, app.Engine.Modelli.FindModel("bike").WattMin);
            });

            var read = new RunnerKernel();
            read.LoadMachineSetup(Files.PathOf("MachinesList.txt"));
            Assert.Equal(25, read.Modelli.FindModel("bike").WattMin);
            // Fields that were not edited keep their earlier values, such as 600 for bike and 250
            // for RUN-7410.
            Assert.Equal(600, read.Modelli.FindModel("bike").WattMax);
            Assert.Equal(0, read.Modelli.FindModel("jogging").WattMin);
            Assert.Equal(250, read.Modelli.FindModel("RUN-7410").SpeedMax);
            Assert.Equal(900, read.Modelli.FindModel("TestBike").WattMax);
            Assert.Equal(10, read.Modelli.FindModel("TestBike").WattMin);
            Assert.Equal(180, read.Modelli.FindModel("TestRun").SpeedMax);
            // Blank cells, such as the power limits of the treadmill model, must not be written as
            // empty fields between two separators.
            Assert.DoesNotContain(";;", File.ReadAllText(Files.PathOf("MachinesList.txt")));
        }
    }
}
