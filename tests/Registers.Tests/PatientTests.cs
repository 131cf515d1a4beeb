/*
 * Drives the patient register through its dialogs and then checks the people database file. Each
 * test resets the data files, then inside App.Run queues answers for the dialogs it expects and
 * performs the click that opens them. OpenRegister wraps the menu click that shows the register,
 * and EditPatient0001 reuses it to open one patient and confirm. After App.Run returns, the tests
 * reload people-db.txt with a fresh PazientiOnCSV, so the asserts check what was written to disk
 * and not only what the form showed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Fixture;
using Norrozo;
using RunnerConnect;
using Xunit;

namespace Registers.Tests
{
    public class PatientTests
    {
        /// <summary>Right click -> Database, as Form1's context menu opens the register.</summary>
        static void OpenRegister(App app, Action<AnagraficaPazienti> answer)
        {
            // The answer must be queued before PerformClick, because the register opens from that
            // click.
            app.On(answer);
            App.Get<ToolStripMenuItem>(app.Form, "setupToolStripMenuItem").PerformClick();
            app.Done();
        }

        /// <summary>Opens patient 0001 from the register with Edit, then closes the register with OK.</summary>
        static void EditPatient0001(App app)
        {
            // Callers queue their own AnagraficaPaziente answer first, since Edit opens that
            // dialog from inside this register answer.
            OpenRegister(app, f =>
            {
                App.Select(App.Get<ListView>(f, "listViewPazienti"), "0001");
                App.Click(f, "buttonEdit");
                App.Click(f, "buttonOk");
            });
        }

        [Fact]
        public void PatientAddedEditedDeletedIsSavedToPeopleDbAndReadBack()
        {
            // Two patients exist, so the Add below is expected to propose the next ID, 0003.
            Files.Reset(people: Files.Patient("0001", "Bianchi", "Anna") + Files.Patient("0002", "Verdi", "Paolo"));
            App.Run(app =>
            {
                // The first queued patient answer goes with buttonAdd, whose ID box shows 0003.
                // The second goes with buttonEdit on 0001, following the order of the clicks in
                // the register answer.
                app.On<AnagraficaPaziente>(p =>
                {
                    Assert.Equal("0003", App.Get<TextBox>(p, "textBoxID").Text);
                    App.Get<TextBox>(p, "textBoxCognome").Text = "Rossi";
                    App.Get<TextBox>(p, "textBoxNome").Text = "Mario";
                    // Born today, cardio 0/0: OK is refused, and back in its loop the dialog stays
                    // open with what was typed.
                    App.Click(p, "buttonOk");
                    // The refusal keeps the dialog in its own loop, so the rest runs 500 ms later
                    // while the dialog is still shown.
                    app.Later(500, () =>
                    {
                        Assert.True(p.Visible, "the refused patient dialog closed");
                        Assert.Equal("Rossi", App.Get<TextBox>(p, "textBoxCognome").Text);
                        // A 1970 birth date gives a real age, which the refused attempt lacked.
                        App.Get<DateTimePicker>(p, "dateTimePicker1").Value = new DateTime(1970, 5, 20);
                        // A typed Cardio Max %, validated on leaving the box, uses that date's age.
                        TextBox maxPerc = App.Get<TextBox>(p, "textBoxCardioMaxPerc");
                        // Focusing the box and then moving focus to another box makes the Cardio
                        // Max % box validate its value, as leaving it by hand would.
                        maxPerc.Focus();
                        maxPerc.Text = "85";
                        App.Get<TextBox>(p, "textBoxCognome").Focus();
                        App.Click(p, "buttonOk");
                    });
                });
                app.On<AnagraficaPaziente>(p =>
                {
                    Assert.Equal("Bianchi", App.Get<TextBox>(p, "textBoxCognome").Text);
                    App.Get<TextBox>(p, "textBoxCitta").Text = "Milano";
                    App.Click(p, "buttonOk");
                });
                // Yes is the only message box answer queued, for the box expected when
                // buttonRemove is clicked.
                app.OnMessageBox(DialogResult.Yes);
                OpenRegister(app, f =>
                {
                    ListView list = App.Get<ListView>(f, "listViewPazienti");
                    App.Click(f, "buttonAdd");
                    App.Select(list, "0001");
                    App.Click(f, "buttonEdit");
                    App.Select(list, "0002");
                    App.Click(f, "buttonRemove");
                    // 0002 is gone from the list, and the Add placed 0003 after 0001.
                    Assert.Equal(new[] { "0001", "0003" }, App.Rows(list));
                    App.Click(f, "buttonOk");
                });
                // The engine's register must match the list before the file is reread.
                Assert.Equal(new[] { "0001", "0003" }, app.Engine.Anagrafica.Cast<Paziente>().Select(p => p.ID));
            });

            Pazienti read = new PazientiOnCSV().LoadFromFile(Files.PathOf("people-db.txt"));
            Assert.Equal(new[] { "0001", "0003" }, read.Cast<Paziente>().Select(p => p.ID));
            Assert.Equal("Milano", read[0].Citta);
            Assert.Equal("Rossi", read[1].Cognome);
            Assert.Equal("Mario", read[1].Nome);
            Assert.Equal(new DateTime(1970, 5, 20), read[1].Nascita.Date);
            Assert.True(read[1].StatoPaziente);
            // The cardio limits were derived and not left at the 0/0 that got the first OK
            // refused.
            Assert.True(read[1].CardioMax > read[1].CardioMin && read[1].CardioMin > 0);
            // CardioMax must equal the value computed from the age for 1970-05-20 and 85 %, so the
            // percentage typed earlier was applied with the corrected birth date.
            Assert.Equal(Paziente.CalcolaCardioMax(Paziente.CalcolaEta(new DateTime(1970, 5, 20)), 85), read[1].CardioMax);
        }

        /// <summary>
        /// Opening a patient who uses the measured FC max shows and keeps the stored cardio
        /// limits.
        /// </summary>
        [Fact]
        public void PatientUsingMeasuredFCMaxKeepsItsCardioLimitsWhenOpened()
        {
            // Replace turns on the line's use-measured flag with an FC max of 150 and keeps the
            // stored limits 95 and 135.
            Files.Reset(people: Files.Patient("0001", "Rossi", "Mario", 95, 135).Replace(";False;0;", ";True;150;"));
            App.Run(app =>
            {
                app.On<AnagraficaPaziente>(p =>
                {
                    // The dialog shows the stored limits, not values recomputed from the measured
                    // 150.
                    Assert.Equal("95", App.Get<TextBox>(p, "textBoxCardioMin").Text);
                    Assert.Equal("135", App.Get<TextBox>(p, "textBoxCardioMax").Text);
                    App.Click(p, "buttonOk");
                });
                EditPatient0001(app);
            });

            Paziente read = new PazientiOnCSV().LoadFromFile(Files.PathOf("people-db.txt"))[0];
            Assert.True(read.UseFCReal);
            Assert.Equal(150, read.FCMaxReal);
            Assert.Equal(95, read.CardioMin);
            Assert.Equal(135, read.CardioMax);
        }

        /// <summary>
        /// OK with a height that is no number shows it as not valid and keeps the dialog open with
        /// the patient unchanged; a Cardio Max refused on leaving its box is not stored by OK.
        /// </summary>
        [Fact]
        public void HeightThatIsNoNumberAndRefusedCardioValueAreNotStored()
        {
            Files.Reset(people: Files.Patient("0001", "Rossi", "Mario", 95, 135));
            App.Run(app =>
            {
                // There are two OK answers: one for the height that is no number and one for the
                // refused Cardio Max. The count check below expects both.
                app.OnMessageBox(DialogResult.OK);
                app.OnMessageBox(DialogResult.OK);
                app.On<AnagraficaPaziente>(p =>
                {
                    App.Get<TextBox>(p, "textBoxCognome").Text = "Bianchi";
                    // An empty height is the value that is no number here.
                    App.Get<TextBox>(p, "textBoxAltezza").Text = "";
                    App.Click(p, "buttonOk");
                    // DialogResult None means OK did not close the dialog, and the engine still
                    // holds the old surname.
                    Assert.Equal(DialogResult.None, p.DialogResult);
                    Assert.Equal("Rossi", app.Engine.Anagrafica[0].Cognome);

                    App.Get<TextBox>(p, "textBoxAltezza").Text = "180";
                    TextBox max = App.Get<TextBox>(p, "textBoxCardioMax");
                    max.Focus();
                    // 300 is refused when focus leaves the box, so the OK that follows must keep
                    // the stored 135.
                    max.Text = "300";
                    App.Get<TextBox>(p, "textBoxNome").Focus();
                    // Both message boxes have appeared before OK is clicked, so the refusal
                    // happened on leaving the box.
                    Assert.Equal(2, app.Seen.Count(t => t == typeof(MessageBox)));
                    App.Click(p, "buttonOk");
                });
                EditPatient0001(app);
            });

            Paziente read = new PazientiOnCSV().LoadFromFile(Files.PathOf("people-db.txt"))[0];
            Assert.Equal("Bianchi", read.Cognome);
            Assert.Equal(180f, read.Altezza);
            Assert.Equal(135, read.CardioMax);
        }

        [Fact]
        public void RegisterFiltersByActiveStateAndByName()
        {
            // 0002 is inactive, so the default view of active patients hides it.
            Files.Reset(people: Files.Patient("0001", "Bianchi", "Anna") + Files.Patient("0002", "Bianchi", "Luca", active: false) +
                Files.Patient("0003", "Verdi", "Paolo"));
            App.Run(app => OpenRegister(app, f =>
            {
                ListView list = App.Get<ListView>(f, "listViewPazienti");
                Assert.Equal(new[] { "0001", "0003" }, App.Rows(list));
                App.Get<RadioButton>(f, "rdbDisattivi").PerformClick();
                Assert.Equal(new[] { "0002" }, App.Rows(list));
                App.Get<RadioButton>(f, "rdbTutti").PerformClick();
                Assert.Equal(new[] { "0001", "0002", "0003" }, App.Rows(list));
                // Lower-case bia matches both Bianchi rows, so the surname filter ignores case.
                App.Get<TextBox>(f, "txtFiltraCognome").Text = "bia";
                App.Click(f, "btnFiltra");
                Assert.Equal(new[] { "0001", "0002" }, App.Rows(list));
                App.Get<TextBox>(f, "txtFiltraNome").Text = "lu";
                App.Click(f, "btnFiltra");
                Assert.Equal(new[] { "0002" }, App.Rows(list));
                // The filters combine: the only name match, 0002, is inactive, so the active view
                // is empty.
                App.Get<RadioButton>(f, "rdbAttivi").PerformClick();
                Assert.Empty(App.Rows(list));
                App.Click(f, "buttonCancel");
            }));
        }

        [Fact]
        public void ColumnClickSortsThePatientListByThatColumn()
        {
            Files.Reset(people: Files.Patient("0001", "Verdi", "Paolo", city: "Bari") + Files.Patient("0002", "Bianchi", "Anna", city: "Torino") +
                Files.Patient("0003", "Neri", "Luca", city: "Ancona"));
            App.Run(app => OpenRegister(app, f =>
            {
                ListView list = App.Get<ListView>(f, "listViewPazienti");
                // OnColumnClick is not public, so it is called by reflection to raise ColumnClick
                // as a header click would.
                var click = typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                click.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
                // Column 1 holds the surname and column 5 the city, and each single click sorts
                // that column in ascending order.
                Assert.Equal(new[] { "Bianchi", "Neri", "Verdi" }, App.Rows(list, 1));
                click.Invoke(list, new object[] { new ColumnClickEventArgs(5) });
                Assert.Equal(new[] { "Ancona", "Bari", "Torino" }, App.Rows(list, 5));
                App.Click(f, "buttonCancel");
            }));
        }
    }
}
