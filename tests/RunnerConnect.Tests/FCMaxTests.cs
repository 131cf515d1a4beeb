using System.IO;
using System.Windows.Forms;
using Fixture;
using Xunit;

namespace RunnerConnect.Tests
{
    public class FCMaxTests
    {
        /// <summary>
        /// A new FC max that is no number is shown as not valid and the dialog stays open, so it
        /// does not return OK for a test file that did not change.
        /// </summary>
        [Fact]
        public void NewFCMaxThatIsNoNumberKeepsTheDialogOpenAndTheFile()
        {
            Files.Reset();
            string csv = Files.PathOf("0001-Rossi-BIKE-Short Bike-2026-12-13-10-00-00.csv");
            string content = "Time;Bpm\nh:m:s;bpm\n0:0:1;120\n0:0:2;150\n";
            File.WriteAllText(csv, content);
            File.Delete(csv + ".sav");
            App.Run(app =>
            {
                app.OnMessageBox(DialogResult.OK);
                app.On<frmModificaFCmax>(f =>
                {
                    Assert.Equal("150", App.Get<TextBox>(f, "txtValoreVecchio").Text);
                    App.Get<TextBox>(f, "txtValoreNuovo").Text = "abc";
                    App.Click(f, "buttonOk");
                    Assert.Equal(DialogResult.None, f.DialogResult);
                    App.Click(f, "buttonCancel");
                });
                frmModificaFCmax form = new frmModificaFCmax(app.Engine, csv, app.Engine.Anagrafica[0]);
                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
            });
            Assert.Equal(content, File.ReadAllText(csv));
        }
    }
}
