/*
 * Checks the general setup form and the password that guards it. Tests reset setup.txt with extra
 * settings and queue answers for the password prompt, the setup form and any message boxes. They
 * then compare app.Seen, the windows shown in order, with the sequence expected. Saved values are
 * confirmed by loading setup.txt into a fresh RunnerKernel.
 */
using System.Linq;
using System.Windows.Forms;
using Fixture;
using Norrozo;
using RunnerConnect;
using Xunit;

namespace Registers.Tests
{
    public class SetupTests
    {
        [Fact]
        public void GeneralSetupIsSavedToSetupTxtAndReadBack()
        {
            Files.Reset(",\"borgmin\":\"0\",\"borgmax\":\"10\"");   // so that Borg 6..20 below is a change
            App.Run(app =>
            {
                app.OnMessageBox(DialogResult.OK);   // the unit change needs a restart
                app.OnMessageBox(DialogResult.No);   // the Borg change offers to exit: stay
                app.Setup(f =>
                {
                    // English is saved as the code en, which the reload below checks.
                    App.Get<ComboBox>(f, "comboBoxLingua").SelectedItem = "English";
                    App.Get<ComboBox>(f, "comboBoxUnit").SelectedItem = "Mph";
                    App.Get<TextBox>(f, "textBoxPassword").Text = "1234";
                    App.Get<NumericUpDown>(f, "nupBorgMin").Value = 6;
                    App.Get<NumericUpDown>(f, "nupBorgMax").Value = 20;
                    App.Get<ComboBox>(f, "comboBoxSoundStep").SelectedItem = "ALARM.wav";   // shipped Suoni/ALARM.wav
                    App.Click(f, "buttonOK");
                });
                // In this run, only the setup form and the two message boxes appear, in that
                // order.
                Assert.Equal(new[] { typeof(SetupGenerale), typeof(MessageBox), typeof(MessageBox) }, app.Seen);
                // The chosen sound is already passed to the installed COM1 dot as its Beep
                // variable.
                Assert.Equal("ALARM.wav", app.Engine.InstalledDots.Find("COM1").ReadVariable("Beep"));
            });

            var read = new RunnerKernel();
            read.LoadSetup(Files.PathOf("setup.txt"));
            Assert.Equal("en", read.Lingua);
            Assert.Equal("Mph", read.UnitaDiMisura);
            Assert.Equal("1234", read.SetupPassword);
            Assert.Equal(6, read.BorgMin);
            Assert.Equal(20, read.BorgMax);
            Assert.Equal("ALARM.wav", read.SoundStep);
        }

        [Fact]
        public void SetupPasswordIsAskedAgainWhenWrongAndCancelStops()
        {
            Files.Reset(",\"setup_password\":\"1234\"");
            App.Run(app =>
            {
                // A wrong password shows the prompt again, and Cancel on the second prompt stops
                // before the form opens.
                app.On<SetupPassword>(p => { App.Get<TextBox>(p, "textBoxPassword").Text = "999"; App.Click(p, "buttonOK"); });
                app.On<SetupPassword>(p => App.Click(p, "buttonCancel"));
                app.ClickButton("setupGeneral");
                app.Done();
                Assert.Equal(new[] { typeof(SetupPassword), typeof(SetupPassword) }, app.Seen);

                // With the right password, the next window is the setup form.
                app.On<SetupPassword>(p => { App.Get<TextBox>(p, "textBoxPassword").Text = "1234"; App.Click(p, "buttonOK"); });
                app.Setup(f => App.Click(f, "buttonCancel"));
                Assert.Equal(typeof(SetupGenerale), app.Seen.Last());
            });
        }

        /// <summary>
        /// The built-in code opens setup, showing the configured password, and leaves that
        /// password in place: the next opening asks for it again.
        /// </summary>
        [Fact]
        public void BuiltInCodeOpensSetupAndKeepsTheConfiguredPassword()
        {
            Files.Reset(",\"setup_password\":\"1234\"");
            App.Run(app =>
            {
                // The built-in code is accepted in place of the configured password.
                app.On<SetupPassword>(p => { App.Get<TextBox>(p, "textBoxPassword").Text = "58610"; App.Click(p, "buttonOK"); });
                app.Setup(f =>
                {
                    // The form shows the configured password, not the code that was typed.
                    Assert.Equal("1234", App.Get<TextBox>(f, "textBoxPassword").Text);
                    App.Click(f, "buttonCancel");
                });
                Assert.Equal("1234", app.Engine.SetupPassword);

                // The next opening asks again and is cancelled, which shows the code was not kept
                // as the password.
                app.On<SetupPassword>(p => App.Click(p, "buttonCancel"));
                app.ClickButton("setupGeneral");
                app.Done();
                Assert.Equal(new[] { typeof(SetupPassword), typeof(SetupGenerale), typeof(SetupPassword) }, app.Seen);
            });

            var read = new RunnerKernel();
            read.LoadSetup(Files.PathOf("setup.txt"));
            // The file still holds 1234, so opening setup with the code did not save the code.
            Assert.Equal("1234", read.SetupPassword);
        }
    }
}
