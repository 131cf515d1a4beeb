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
                    App.EditCell(bikes, 0, "WattMin", "25", commit: false);
                    App.Click(m, "buttonOK");
                });
                app.SetupButton("buttonMacchine");
                Assert.Equal(25, app.Engine.Modelli.FindModel("bike").WattMin);
            });

            var read = new RunnerKernel();
            read.LoadMachineSetup(Files.PathOf("MachinesList.txt"));
            Assert.Equal(25, read.Modelli.FindModel("bike").WattMin);
            Assert.Equal(600, read.Modelli.FindModel("bike").WattMax);
            Assert.Equal(0, read.Modelli.FindModel("jogging").WattMin);
            Assert.Equal(250, read.Modelli.FindModel("RUN-7410").SpeedMax);
        }
    }
}
