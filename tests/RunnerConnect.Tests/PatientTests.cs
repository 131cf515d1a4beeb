/*
 * Sets Bianchi on COM1 through the patient list and checks the name and cardio limits copied into
 * the machine's variables. Then it clears the machine by confirming with no row selected.
 */
using System.IO;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class PatientTests
    {
        [Fact]
        public void AssignAndClearPatientOnMachine()
        {
            Files.Reset();
            App.Run(app =>
            {
                app.AssignPatient("COM1", "0002");
                Assert.Equal("Bianchi", app.Var("COM1", "PatientName"));
                // 90 and 130 are the cardio limits Files.Reset gives Bianchi.
                Assert.Equal("90", app.Var("COM1", "PatientMinCardio"));
                Assert.Equal("130", app.Var("COM1", "PatientMaxCardio"));
                // Assigning to COM1 leaves COM2 empty.
                Assert.Equal("", app.Var("COM2", "PatientID"));

                // OK with no row selected clears the machine.
                app.AssignPatient("COM1", null);
                Assert.Equal("", app.Var("COM1", "PatientName"));
                Assert.Equal("", app.Var("COM1", "PatientMaxCardio"));
            });
        }
    }
}
