/*
 * Each test gives a fresh ChartWindow a patient ID of its own, writes test files into that
 * patient's folder with WriteTest, shows the form and presses its buttons. Dialogs that a click
 * opens are driven by handlers registered beforehand, with Dialogs.On for a form type or
 * OnFileDialog for the file to open. A chart is checked by comparing each series' Y values with
 * the same column read back from the file, so the file's own numbers are the expected ones. Trend
 * charts are named TRENDLINE plus the value, and their points are each test's maximum of that
 * column.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Fixture;
using RunnerConnect;
using Xunit;

namespace Charts.Tests
{
    /// <summary>
    /// The chart window's jobs, driven through its buttons, each on a patient of its own.
    /// </summary>
    public class ChartJobTests
    {
        /// <summary>
        /// The treadmill test is a week before the bike one, so it comes first by date; with 30
        /// samples 5 s apart, each runs from 00:00:05 to 00:02:30.
        /// </summary>
        static readonly DateTime TreadmillStart = new DateTime(2024, 3, 5, 10, 15, 0);
        static readonly DateTime BikeStart = new DateTime(2024, 3, 12, 9, 0, 30);

        [Fact]
        public void AddingATestChartsItsSpeedElevationOrWattAndBpm()
        {
            using (var w = new ChartWindow("0101", "Bianchi"))
            {
                string treadmill = w.WriteTest("Treadmill", "Cardio", TreadmillStart, 30);
                string bike = w.WriteTest("Bike", "Cardio", BikeStart, 30);
                w.Show();

                // The list is in date order: the treadmill test, then the bike one.
                w.Control<ComboBox>("cmbEsercizio").SelectedIndex = 0;
                w.Control<Button>("btnAdd").PerformClick();
                w.Control<ComboBox>("cmbEsercizio").SelectedIndex = 1;
                w.Control<Button>("btnAdd").PerformClick();

                // Charts are named in the order they were added.
                Assert.Equal(new[] { "001", "002" }, w.Charts.Select(c => c.Name));
                Chart first = w.Charts[0], second = w.Charts[1];
                // The file holds Speed as tenths divided by ten, 30 + i giving 3.0 to 5.9, and the
                // chart shows those same values.
                Assert.Equal(ChartWindow.Column(treadmill, "Speed"), ChartWindow.Values(first, "Speed"));
                Assert.Equal(ChartWindow.Column(treadmill, "Elevation"), ChartWindow.Values(first, "Elevation"));
                Assert.Equal(ChartWindow.Column(treadmill, "Bpm"), ChartWindow.Values(first, "Bpm"));
                Assert.Equal(ChartWindow.Column(bike, "Watt"), ChartWindow.Values(second, "Watt"));
                Assert.Equal(ChartWindow.Column(bike, "Bpm"), ChartWindow.Values(second, "Bpm"));
                // The X axis carries each sample's time as text: the first bike sample, at 5 s, is
                // labelled 00:00:05.
                Assert.Equal("00:00:05", second.Series["Watt"].Points[0].AxisLabel);
            }
        }

        [Fact]
        public void TrendOfEachMachineGivesOnePointATest()
        {
            using (var w = new ChartWindow("0102", "Verdi"))
            using (var dialogs = new Dialogs())
            {
                string treadmill = w.WriteTest("Treadmill", "Cardio", TreadmillStart, 30);
                string bike = w.WriteTest("Bike", "Cardio", BikeStart, 30);
                w.Show();

                // The dialog lists one machine's tests, Bike first; the trend has a point for each.
                dialogs.On<frmSceltaExPerTrend>(d => ((Button)d.Controls["buttonOk"]).PerformClick());
                w.Control<Button>("btnTrend").PerformClick();
                // Single also proves there is exactly one trend chart of that name.
                Chart chart(string name) => w.Charts.Single(c => c.Name == "TRENDLINE" + name);
                // The only bike test's point is its largest Watt, 40 + 5·29 = 185, and its largest
                // Bpm, 95 + 2·29 = 153.
                Assert.Equal(new[] { ChartWindow.Column(bike, "Watt").Max() }, ChartWindow.Values(chart("Watt"), "Watt"));
                Assert.Equal(new[] { ChartWindow.Column(bike, "Bpm").Max() }, ChartWindow.Values(chart("Bpm"), "Bpm"));
                // The point is labelled with the date from the file name, day first.
                Assert.Equal("12/03/2024", chart("Bpm").Series["Bpm"].Points[0].AxisLabel);

                // The treadmill radio button switches the list to the treadmill tests before OK.
                dialogs.On<frmSceltaExPerTrend>(d =>
                {
                    ((RadioButton)d.Controls["rdbTappeto"]).PerformClick();
                    ((Button)d.Controls["buttonOk"]).PerformClick();
                });
                w.Control<Button>("btnTrend").PerformClick();
                // Treadmill maxima: Speed (30 + 29)/10 = 5.9 and Elevation 5·3/10 = 1.5.
                Assert.Equal(new[] { ChartWindow.Column(treadmill, "Speed").Max() }, ChartWindow.Values(chart("Speed"), "Speed"));
                Assert.Equal(new[] { ChartWindow.Column(treadmill, "Elevation").Max() }, ChartWindow.Values(chart("Elevation"), "Elevation"));
                // Both tests peak at Bpm 153, so the values can't tell them apart; Single shows
                // only one TRENDLINEBpm chart is left after the second trend.
                Assert.Equal(new[] { ChartWindow.Column(treadmill, "Bpm").Max() }, ChartWindow.Values(chart("Bpm"), "Bpm"));
            }
        }

        [Fact]
        public void FcMaxEditRewritesTheBpmColumnAndKeepsTheOriginal()
        {
            using (var w = new ChartWindow("0103", "Neri"))
            using (var dialogs = new Dialogs())
            {
                w.WriteTest("Treadmill", "Cardio", TreadmillStart, 30);
                string bike = w.WriteTest("Bike", "Cardio", BikeStart, 30);
                string original = File.ReadAllText(bike);
                w.Show();
                // Items[0] is the bike test, as the dialog opens on the bike tests; the edit is
                // kept although the trend dialog is then cancelled.
                dialogs.On<frmSceltaExPerTrend>(d =>
                {
                    ((ListView)d.Controls["listViewEseriziSel"]).Items[0].Selected = true;
                    ((Button)d.Controls["btnEditFCmax"]).PerformClick();
                    ((Button)d.Controls["buttonCancel"]).PerformClick();
                }).On<frmModificaFCmax>(d =>
                {
                    // This handler runs when the edit button, inside the trend dialog, opens the
                    // FC dialog.
                    d.Controls["txtValoreNuovo"].Text = "140";
                    ((Button)d.Controls["buttonOk"]).PerformClick();
                });

                w.Control<Button>("btnTrend").PerformClick();

                // The file as it was before the edit is kept beside it with .sav appended.
                Assert.Equal(original, File.ReadAllText(bike + ".sav"));
                // Bpm above 140 becomes 140: samples 95 + 2i reach 141 at i = 23, so the last
                // seven of 30 are capped; lower values and the Watt column are unchanged.
                Assert.Equal(ChartWindow.Column(bike + ".sav", "Bpm").Select(v => Math.Min(v, 140)), ChartWindow.Column(bike, "Bpm"));
                Assert.Equal(ChartWindow.Column(bike + ".sav", "Watt"), ChartWindow.Column(bike, "Watt"));
            }
        }

        [Fact]
        public void ImportingACsvWritesItConvertedUnderTestCsv()
        {
            using (var w = new ChartWindow("0104", "Russo"))
            using (var dialogs = new Dialogs())
            {
                // A bike's own export: seconds, then watt, rpm, kcal, bpm and distance in fields
                // 2 to 6, with decimal commas.
                string export = Path.Combine(ChartWindow.Folder, "export-0104.csv");
                // First row, i = 1: 5;2;41;61;1,5;91;12,4;0;0;0.
                File.WriteAllLines(export, new[] { "sec;level;watt;rpm;kcal;bpm;distance;a;b;c" }
                    .Concat(Enumerable.Range(1, 24).Select(i => $"{5 * i};2;{40 + i};{60 + i % 3};{i},5;{90 + i};{i * 12},4;0;0;0")));
                w.Show();
                // The file dialog gets the export's path, then the info dialog gives the test name
                // and start time that go into the imported file's name.
                dialogs.OnFileDialog(export).On<frmInfoCsv>(d =>
                {
                    d.txtNomeTest.Text = "Importato";
                    d.dtpDataOraTest.Value = new DateTime(2024, 4, 2, 8, 30, 0);
                    ((Button)d.Controls["buttonOK"]).PerformClick();
                });

                w.Control<Button>("btnImportaCsv").PerformClick();

                // Patient, Bike as the machine, the typed name and the picked date and time, in
                // WriteTest's naming pattern.
                string imported = Path.Combine(w.PatientFolder, "0104-Russo-Bike-Importato-2024-04-02-08-30-00.csv");
                string[] lines = File.ReadAllLines(imported);
                // The header keeps a trailing ';' that the data lines lack.
                Assert.Equal("Distance;Borg;Work;Time;DeltaEx;Watt;Note;Calories;Rpm;Bpm;", lines[0]);
                // The i = 1 row with fields reordered to the header and decimal commas turned into
                // points: 5 s becomes 00:00:05, 12,4 becomes 12.4, and Note stays empty.
                Assert.Equal("12.4;0;0;00:00:05;0;41;;1.5;61;91", lines[2]);
                // Column-name line, unit line and the 24 samples.
                Assert.Equal(26, lines.Length);
                Assert.Equal(Enumerable.Range(1, 24).Select(i => 90.0 + i), ChartWindow.Column(imported, "Bpm"));
                // The imported test is left selected in the list.
                Assert.Equal(Path.GetFileName(imported), w.Control<ComboBox>("cmbEsercizio").Text);
            }
        }

        [Fact]
        public void TestsOfOneStampAreBothListed()
        {
            using (var w = new ChartWindow("0105", "Gallo"))
            {
                // Two machines started at the same second give two files with one stamp.
                string treadmill = w.WriteTest("Treadmill", "Cardio", TreadmillStart, 30);
                string bike = w.WriteTest("Bike", "Cardio", TreadmillStart, 30);
                w.Show();

                // Sorted ordinally because the list's own order isn't checked; Bike sorts before
                // Treadmill.
                Assert.Equal(new[] { Path.GetFileName(bike), Path.GetFileName(treadmill) },
                    w.Control<ComboBox>("cmbEsercizio").Items.Cast<string>().OrderBy(x => x, StringComparer.Ordinal));
            }
        }

        /// <summary>
        /// Under a culture with a decimal point and the month first, a test of the 25th and its
        /// trend are read as under the program's own culture; a test whose name has a date that
        /// does not parse is charted too.
        /// </summary>
        [Fact]
        public void ChartAndTrendReadTheFilesAlikeUnderAnotherCulture()
        {
            CultureInfo own = CultureInfo.CurrentCulture;
            // en-US writes decimals with a point and puts the month first, where 25 can't be a
            // month; finally restores the culture for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                using (var w = new ChartWindow("0106", "Costa"))
                using (var dialogs = new Dialogs())
                {
                    string treadmill = w.WriteTest("Treadmill", "Cardio", new DateTime(2024, 3, 25, 10, 15, 0), 30);
                    w.Show();
                    // With one test listed and no index set, Add charts that test.
                    w.Control<Button>("btnAdd").PerformClick();
                    Chart test = w.Charts.Single();
                    Assert.Equal(ChartWindow.Column(treadmill, "Speed"), ChartWindow.Values(test, "Speed"));
                    Assert.Equal(ChartWindow.Column(treadmill, "Elevation"), ChartWindow.Values(test, "Elevation"));

                    dialogs.On<frmSceltaExPerTrend>(d =>
                    {
                        ((RadioButton)d.Controls["rdbTappeto"]).PerformClick();
                        ((Button)d.Controls["buttonOk"]).PerformClick();
                    });
                    w.Control<Button>("btnTrend").PerformClick();
                    Chart chart(string name) => w.Charts.Single(c => c.Name == "TRENDLINE" + name);
                    Assert.Equal(new[] { ChartWindow.Column(treadmill, "Speed").Max() }, ChartWindow.Values(chart("Speed"), "Speed"));
                    Assert.Equal(new[] { ChartWindow.Column(treadmill, "Elevation").Max() }, ChartWindow.Values(chart("Elevation"), "Elevation"));
                    // The label stays day first, 25/03/2024, under en-US too.
                    Assert.Equal("25/03/2024", chart("Speed").Series["Speed"].Points[0].AxisLabel);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = own;
            }
        }

        [Fact]
        public void TestWithAnUnreadableDateInItsNameIsChartedAndTrended()
        {
            using (var w = new ChartWindow("0107", "Fontana"))
            using (var dialogs = new Dialogs())
            {
                string bike = w.WriteTest("Bike", "Cardio", BikeStart, 30);
                // Day 1x can't be parsed as a date; the rest of the name keeps the pattern.
                string odd = Path.Combine(w.PatientFolder, "0107-Fontana-Bike-Cardio-2024-03-1x-09-00-30.csv");
                File.Move(bike, odd);
                w.Show();
                w.Control<Button>("btnAdd").PerformClick();
                // The renamed test is still charted, with the file's Watt values.
                Assert.Equal(ChartWindow.Column(odd, "Watt"), ChartWindow.Values(w.Charts.Single(), "Watt"));

                dialogs.On<frmSceltaExPerTrend>(d => ((Button)d.Controls["buttonOk"]).PerformClick());
                w.Control<Button>("btnTrend").PerformClick();
                // The trend still gives it a point, its largest Watt, 185; the label isn't
                // checked.
                Assert.Equal(new[] { ChartWindow.Column(odd, "Watt").Max() }, ChartWindow.Values(w.Charts.Single(c => c.Name == "TRENDLINEWatt"), "Watt"));
            }
        }

        [Fact]
        public void TrendDialogDeletesShortTestsAndListsTheRest()
        {
            using (var w = new ChartWindow("0108", "Ricci"))
            using (var dialogs = new Dialogs())
            {
                // The short test is a treadmill one, so the dialog opens on the bike tests without a warning.
                w.WriteTest("Bike", "Cardio", BikeStart, 30);
                string treadmill = w.WriteTest("Treadmill", "Cardio", TreadmillStart, 30);
                // Five samples, up to 25 s, against 30 for the other treadmill test; a day later,
                // so it is the later treadmill test.
                string shortTreadmill = w.WriteTest("Treadmill", "Breve", TreadmillStart.AddDays(1), 5);
                w.Show();
                dialogs.On<frmSceltaExPerTrend>(d =>
                {
                    ListView list = (ListView)d.Controls["listViewEseriziSel"];
                    ((RadioButton)d.Controls["rdbTappeto"]).PerformClick();
                    // Both treadmill tests are listed before the delete.
                    Assert.Equal(2, list.Items.Count);
                    // The short file is deleted from disk and only the full test stays listed;
                    // ListaUscita holds its full path, not just its file name.
                    App.Click(d, "btnCanMeno20");
                    Assert.False(File.Exists(shortTreadmill));
                    Assert.Equal(new[] { Path.GetFileName(treadmill) }, App.Rows(list));
                    Assert.Equal(new[] { treadmill }, d.ListaUscita);
                    ((Button)d.Controls["buttonCancel"]).PerformClick();
                });
                w.Control<Button>("btnTrend").PerformClick();
            }
        }

        [Fact]
        public void TrendDialogFiltersByPeriodOnceAllIsUnchecked()
        {
            using (var w = new ChartWindow("0109", "Marino"))
            using (var dialogs = new Dialogs())
            {
                // The period starts as the bike tests' one, which leaves out the earlier treadmill test.
                w.WriteTest("Bike", "Cardio", BikeStart, 30);
                string treadmill = w.WriteTest("Treadmill", "Cardio", TreadmillStart, 30);
                w.Show();
                dialogs.On<frmSceltaExPerTrend>(d =>
                {
                    ListView list = (ListView)d.Controls["listViewEseriziSel"];
                    ((RadioButton)d.Controls["rdbTappeto"]).PerformClick();
                    Assert.Equal(new[] { Path.GetFileName(treadmill) }, App.Rows(list));
                    ((CheckBox)d.Controls["chkTutti"]).Checked = false;
                    // The treadmill test of 5 March falls outside the period of the bike test of
                    // 12 March, so none is left.
                    Assert.Empty(App.Rows(list));
                    ((Button)d.Controls["buttonCancel"]).PerformClick();
                });
                w.Control<Button>("btnTrend").PerformClick();
            }
        }
    }
}
